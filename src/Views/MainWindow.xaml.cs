/*
 * Code-behind that accepts only hex digits in text input and, when the repeat slider drag ends,
 * tells the view model to resend the repeat period.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LT8277.ViewModels;

namespace LT8277.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9A-Fa-f]+"); //regex that matches disallowed text
            // Marking the event handled drops the keystroke, e.g. "G" is rejected and "a"
            // accepted.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void OnRepeatSliderDragCompleted(object sender, DragCompletedEventArgs dragCompletedEventArgs)
        {
            var viewmodel = (MainWindowViewModel) DataContext;
            // Passing true sends only while streaming, never the stop command.
            viewmodel.UpdateRepeatPeriod(true);
            dragCompletedEventArgs.Handled = true;
        }
    }
}
