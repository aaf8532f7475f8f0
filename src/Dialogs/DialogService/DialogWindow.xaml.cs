using System.Windows;

namespace LT8277.Dialogs.DialogService
{
    /// <summary>
    /// Shows its DataContext, a DialogViewModelBase, through the DataTemplate for its type.
    /// </summary>
    public partial class DialogWindow : Window
    {
        public DialogWindow()
        {
            InitializeComponent();
        }
    }
}
