/*
 * Dialog outcome; Undefined is the default value (0) until a choice is recorded.
 */
namespace LT8277.Dialogs.DialogService
{
    public enum DialogResult
    {        
        Undefined,        
        Save,
        Cancel
    }
}
