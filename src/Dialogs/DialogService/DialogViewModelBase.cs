/*
 * Holds a dialog's message and the user's choice, which callers read after ShowDialog returns.
 */
using System.Windows;

namespace LT8277.Dialogs.DialogService
{
    public class DialogViewModelBase
    {
        public string Message { get; }

        public DialogViewModelBase(string message)
        {
            Message = message;
        }

        public DialogResult UserDialogResult { get; private set; }

        public void CloseDialogWithResult(Window dialog, DialogResult result)
        {
            UserDialogResult = result;

            // Setting DialogResult on a window shown with ShowDialog closes it. With a null
            // window, only the result is recorded.
            if (dialog != null)
                dialog.DialogResult = true;
        }
    }
}
