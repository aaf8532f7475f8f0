/*
 * Shows a DialogWindow modally for the given view model without setting an owner, then returns the
 * result that the view model recorded.
 */
namespace LT8277.Dialogs.DialogService
{
    public class DialogService
    {
        public static DialogResult OpenDialog(DialogViewModelBase vm)
        {
            var dialog = new DialogWindow
                         {
                             DataContext = vm
                         };

            dialog.ShowDialog();

            return (dialog.DataContext as DialogViewModelBase).UserDialogResult;
        }
    }
}
