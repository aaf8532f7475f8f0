/*
 * The constructor copies five values from the INI section with an empty name into string
 * properties that the dialog edits. Both commands receive the dialog window as their parameter and
 * close it through the base class with a Save or Cancel result.
 */
using System.Windows;
using System.Windows.Input;
using LT8277.Dialogs.DialogService;
using LT8277.ViewModels;
using PeanutButter.INI;

namespace LT8277.Dialogs.DialogSaveCancel
{
    /// <summary>
    /// Edits the five settings in section "". Only Save writes them into the settings and their
    /// file; Cancel leaves the settings as they were.
    /// </summary>
    public class DialogSaveCancelViewModel : DialogViewModelBase
    {
        /// <summary>
        /// This is the same object the caller passed in, so OnSave's writes reach whoever else
        /// holds it.
        /// </summary>
        private readonly INIFile _settings;

        public DialogSaveCancelViewModel(string message, INIFile settings) : base(message)
        {
            _settings = settings;
            PortName = settings.GetValue("", "PortName");
            BaudRate = settings.GetValue("", "BaudRate");
            Sketch = settings.GetValue("", "Sketch");
            UserMin = settings.GetValue("", "UserMin");
            UserMax = settings.GetValue("", "UserMax");
            SaveCommand = new RelayCommand(OnSave);
            CancelCommand = new RelayCommand(OnCancel);
        }

        public string PortName { get; set; }
        public string BaudRate { get; set; }
        public string Sketch { get; set; }
        public string UserMin { get; set; }
        public string UserMax { get; set; }

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        private void OnSave(object window)
        {
            _settings.SetValue("", "PortName", PortName);
            _settings.SetValue("", "BaudRate", BaudRate);
            _settings.SetValue("", "Sketch", Sketch);
            _settings.SetValue("", "UserMin", UserMin);
            _settings.SetValue("", "UserMax", UserMax);
            // Persist runs after all five SetValue calls so that the file gets the whole set, and
            // the dialog closes only after the file is written.
            _settings.Persist();
            // The 'as' cast yields null when the command parameter is not a Window.
            CloseDialogWithResult(window as Window, DialogResult.Save);
        }

        private void OnCancel(object window)
        {
            CloseDialogWithResult(window as Window, DialogResult.Cancel);
        }
    }
}
