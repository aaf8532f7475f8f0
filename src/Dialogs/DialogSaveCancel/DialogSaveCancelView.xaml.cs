/*
 * Code-behind that only loads the XAML layout of the save/cancel dialog.
 */
using System.Windows.Controls;

namespace LT8277.Dialogs.DialogSaveCancel
{
    public partial class DialogSaveCancelView : UserControl
    {
        public DialogSaveCancelView()
        {
            InitializeComponent();
        }
    }
}
