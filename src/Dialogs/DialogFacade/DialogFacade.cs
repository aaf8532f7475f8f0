/*
 * Builds a save/cancel view model and shows it modally in a DialogWindow. It then returns the
 * result that the view model recorded.
 */
using LT8277.Dialogs.DialogService;
using LT8277.Dialogs.DialogSaveCancel;
using PeanutButter.INI;
using System.Windows;

namespace LT8277.Dialogs.DialogFacade
{
    internal class DialogFacade : IDialogFacade
    {
        public DialogResult ShowDialogSaveCancel(string message, INIFile settings, Window owner)
        {
            DialogViewModelBase dialogViewModel = new DialogSaveCancelViewModel(message, settings);

            return ShowDialog(dialogViewModel, owner);
        }
        
        private DialogResult ShowDialog(DialogViewModelBase vm, Window owner)
        {
            var dialog = new DialogWindow();

            // Without an owner, the dialog is shown unattached to any window.
            if (owner != null)
            {
                dialog.Owner = owner;
            }

            dialog.DataContext = vm;
            dialog.ShowDialog();

            // The result stays Undefined, the enum's first member, unless the dialog set it
            // through CloseDialogWithResult before closing.
            return (dialog.DataContext as DialogViewModelBase).UserDialogResult;
        }
    }
}
