/*
 * Binds a WPF window to one Lt8277Register, lets the user edit its voltage and flag bits, and
 * sends register values over a serial link through IComm. Each register-backed setter zeroes
 * RegisterValueWithUserCrc before changing the register. UpdateRepeatPeriod and the register's
 * change handler then rebuild that value from either the forced CRC nibble or the computed CRC.
 * While IsRepeatedly is set, they stream the register with period RepeatValue. Port, baud rate,
 * sketch name and user Min/Max come from an INI file, and every hardware write is gated on
 * ConnectionStatus equalling "Connected", which only InitializeCommand sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using LT8277.Annotations;
using LT8277.Converters;
using LT8277.Dialogs.DialogFacade;
using LT8277.HAL;
using LT8277.Models;
using PeanutButter.INI;

namespace LT8277.ViewModels
{
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        #region Attributes
        /// <summary>
        /// Holds the Default60 and watchdog modes; its GpioValue is what gets written to the pins
        /// through SetPinVoltageSelection.
        /// </summary>
        private readonly DefaultInputMode _defaultInputMode;

        private readonly IComm _lt8277Comm;
        /// <summary>
        /// When true, register changes are streamed to the device with period RepeatValue instead
        /// of waiting for SendRegisterCommand.
        /// </summary>
        private bool _isRepeatedly;
        private bool _isNotInitializing;

        private RelayCommand _sendRegisterCommand;
        private RelayCommand _enterKeyCommand;
        private RelayCommand _initializeCommand;

        private bool _default60;
        private bool _watchdogOn;
        private uint _repeatValue;
        /// <summary>
        /// Loaded by ReloadIniSettings and read again on every Min, Max and Initialize call, so
        /// edits made in the settings dialog show up without restarting.
        /// </summary>
        private INIFile _settings;

        /// <summary>
        /// Doubles as connection state: "INITIALIZE" means the next click opens the link, anything
        /// else means it closes it.
        /// </summary>
        private string _initializeButtonContent;
        #endregion

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


        /// <summary>
        /// The only register instance; the constructor subscribes to its PropertyChanged, so
        /// replacing it would lose that handler.
        /// </summary>
        public Lt8277Register SelectRegister { get; set; }
        private string _lastSpiText = string.Empty;
        private string _connectionStatus = "Disconnected";

        #region Constructor
        public MainWindowViewModel(IDialogFacade dialogFacade)
        {
            _dialogFacade = dialogFacade;
            SelectRegister = new Lt8277Register();
            SelectRegister.PropertyChanged += SelectRegister_PropertyChanged;

            // RegisterConverter's limits are static, so every converter use shares the register's
            // range.
            RegisterConverter.Max = Lt8277Register.Max;
            RegisterConverter.Min = Lt8277Register.Min;
            RegisterConverter.Counts = Lt8277Register.Counts;

            // This runs before _defaultInputMode and _lt8277Comm exist. WatchdogOn's null check covers
            // this, and Default60 must stay false here because its setter dereferences
            // _defaultInputMode.
            SetValuesToDefault();
            //Defaults
            _defaultInputMode = new DefaultInputMode();

            _lt8277Comm = new Comm();
            _initializeButtonContent = "INITIALIZE";

            IsNotInitializing = true;
            // Sets Port and BaudRate; a failure only shows a message in LastSpiText.
            ReloadIniSettings();
            openDialogCommand = new RelayCommand(OnOpenDialog);
        }

        /// <summary>
        /// Each value goes through the view-model setter rather than the register, so
        /// RegisterValueWithUserCrc is zeroed before each field changes.
        /// </summary>
        private void SetValuesToDefault()
        {
            TheValue = SelectRegister.DefaultVout;
            PhaseAngle45 = SelectRegister.DefaultPhaseAngle45;
            Clkout = SelectRegister.DefaultClockOut;
            DoNotDrop = SelectRegister.DefaultDoNotDrop;
            FourTimes = SelectRegister.DefaultFourTimes;

            // Keeps bits 12–15 of the computed word as the remembered CRC nibble, e.g. 0xA123
            // gives 0xA; NibbleConverter holds it statically.
            NibbleConverter.LastCrcNibble = (uint)((SelectRegister.RegisterValueWithCrc & 0b1111000000000000) >> 12);

            // Makes the value sent by SendRegisterCommand match the freshly computed one.
            SelectRegister.RegisterValueWithUserCrc = SelectRegister.RegisterValueWithCrc;

            IsRepeatedly = false;
            WatchdogOn = true;
            Default60 = false;
            // Changing RepeatValue calls UpdateRepeatPeriod(true), which sends nothing while
            // IsRepeatedly is false, so this reset never reaches the device.
            RepeatValue = 20;
        }

        #endregion
        /// <summary>
        /// The file sits in CommonApplicationData under a folder named after the executable without
        /// its extension. For example, "LT8277.exe" gives ...\LT8277\LT8277.ini.
        /// </summary>
        private void ReloadIniSettings()
        {
            try
            {
                var configurationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName), "LT8277.ini");
                _settings = new INIFile(configurationPath);
                // Only PortName decides whether defaults are written, so a file that has PortName
                // but lacks other keys is left as is.
                if (_settings.HasSetting("", "PortName")==false)
                {
                    CreateDefaultSettings(configurationPath);
                }
                Port = _settings.GetValue("", "PortName", "COM1");
                // Port is assigned before this parse, so a bad BaudRate still updates Port and
                // leaves BaudRate unchanged.
                BaudRate = Convert.ToInt32(_settings.GetValue("", "BaudRate", "115200"));
            }
            catch (Exception)
            {
                LastSpiText = "Error Loading LT8277.ini file";
            }
        }

        /// <summary>
        /// Limits are written in the invariant culture, and the file is persisted to the same path,
        /// so the next load finds PortName.
        /// </summary>
        private void CreateDefaultSettings(string configurationPath)
        {
            _settings.SetValue("","PortName","COM1");
            _settings.SetValue("","BaudRate","115200");
            _settings.SetValue("","Sketch", "LT8277_GUI.ino.standard.hex");
            _settings.SetValue("", "UserMin", Lt8277Register.Min.ToString(System.Globalization.CultureInfo.InvariantCulture));
            _settings.SetValue("", "UserMax", Lt8277Register.Max.ToString(System.Globalization.CultureInfo.InvariantCulture));
            _settings.Persist(configurationPath);
        }

        #region Settings
        public string Port { get; set; }
        public int BaudRate { get; set; }
        private double min;
        /// <summary>
        /// Rereads UserMin on every get. A value below the register minimum is raised to it, a
        /// value above the register maximum resets to the register minimum, and an unparsable value
        /// also gives the register minimum.
        /// </summary>
        public double Min {
            get
            {
                try
                {
                    min = Convert.ToDouble(_settings.GetValue("", "UserMin", Lt8277Register.Min.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    if (min < Lt8277Register.Min)
                    {
                        min = Lt8277Register.Min;
                    }
                    if (min > Lt8277Register.Max)
                    {
                        min = Lt8277Register.Min;
                    }
                }
                catch (Exception)
                {
                    min = Lt8277Register.Min;
                }
                return min;
            }
            // Only changes the cached field and raises a notification; the next get replaces it
            // from the INI file.
            set
            {
                if (Math.Abs(min-value)< Tolerance)
                {
                    return;
                }
                min = value;
                OnPropertyChanged();
            }
        }

        private double max;
        /// <summary>
        /// Mirrors Min: above the register maximum gives the maximum, below the register minimum
        /// resets to the register maximum, and an unparsable value gives the maximum.
        /// </summary>
        public double Max
        {
            get
            {
                try
                {
                    max = Convert.ToDouble(_settings.GetValue("", "UserMax", Lt8277Register.Max.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    if (max > Lt8277Register.Max)
                    {
                        max = Lt8277Register.Max;
                    }
                    if (max < Lt8277Register.Min)
                    {
                        max = Lt8277Register.Max;
                    }
                }
                catch (Exception)
                {
                    max = Lt8277Register.Max;
                }
                return max;
            }
            set
            {
                if (Math.Abs(max-value)<Tolerance)
                {
                    return;
                }
                max = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region User interactions
        /// <summary>
        /// Bound to stay false while a connect attempt is running, and set back to true whether it
        /// succeeds or fails.
        /// </summary>
        public bool IsNotInitializing
        {
            get => _isNotInitializing;
            set
            {
                if (_isNotInitializing == value) return;
                _isNotInitializing = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Enumerates the serial ports anew on each get, so the list reflects ports present at the
        /// time of binding.
        /// </summary>
        public List<string> CommPorts
        {
            get => SerialPort.GetPortNames().ToList();
        }

        public string LastSpiText
        {
            get => _lastSpiText;
            set
            {
                if (_lastSpiText == value) return;
                _lastSpiText = value;
                OnPropertyChanged();
            }
        }

        public string ConnectionStatus
        {
            get => _connectionStatus;
            set
            {
                if (_connectionStatus == value) return;
                _connectionStatus = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Voltage to be set [V]
        /// </summary>
        public double TheValue
        {
            get => SelectRegister.Vout;
            set
            {
                // Cleared before the comparison, so even a value within Tolerance wipes the user
                // CRC word until UpdateRepeatPeriod or the register handler rebuilds it.
                SelectRegister.RegisterValueWithUserCrc = 0;
                // Example: Vout 5.00 and value 5.03 differ by 0.03, which is below 0.05, so the
                // register keeps 5.00.
                if (Math.Abs(SelectRegister.Vout - value) < Tolerance)
                {
                    return;
                }
                SelectRegister.Vout = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shared threshold for voltage and Min/Max comparisons.
        /// </summary>
        public double Tolerance => 0.05;

        /// <summary>
        /// Has no equality check, so every set reaches the device when connected: true starts
        /// streaming the current register, and false sends (0, 0) to stop.
        /// </summary>
        public bool IsRepeatedly
        {
            get => _isRepeatedly;
            set
            {
                _isRepeatedly = value;
                UpdateRepeatPeriod(false);
                UpdateLastSpiText(_isRepeatedly);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// PhaseAngle45 Enable
        /// True : Enabled
        /// False : Disabled
        /// </summary>
        public bool PhaseAngle45
        {
            get => SelectRegister.PhaseAngle45;
            set
            {
                // Same pattern as TheValue: the user CRC word is zeroed even when the flag is
                // unchanged. Clkout, DoNotDrop and FourTimes below work the same way.
                SelectRegister.RegisterValueWithUserCrc = 0;
                if (SelectRegister.PhaseAngle45 == value)
                {
                    return;
                }
                SelectRegister.PhaseAngle45 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// ClockOut Enable
        /// True : Enabled
        /// False : Disabled
        /// </summary>
        public bool Clkout
        {
            get => SelectRegister.ClockOut;
            set
            {
                SelectRegister.RegisterValueWithUserCrc = 0;
                if (SelectRegister.ClockOut == value)
                {
                    return;
                }
                SelectRegister.ClockOut = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// DoNotDrop Enable
        /// True : Enabled
        /// False : Disabled
        /// </summary>
        public bool DoNotDrop
        {
            get => SelectRegister.DoNotDrop;
            set
            {
                SelectRegister.RegisterValueWithUserCrc = 0;
                if (SelectRegister.DoNotDrop == value)
                {
                    return;
                }
                SelectRegister.DoNotDrop = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// FourTimes Enable
        /// True : Enabled
        /// False : Disabled
        /// </summary>
        public bool FourTimes
        {
            get => SelectRegister.FourTimes;
            set
            {
                SelectRegister.RegisterValueWithUserCrc = 0;
                if (SelectRegister.FourTimes == value)
                {
                    return;
                }
                SelectRegister.FourTimes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Because the pin write happens after the change notification and only while connected, a
        /// change made while disconnected is stored in _defaultInputMode but not sent.
        /// </summary>
        public bool Default60
        {
            get => _default60;
            set
            {
                if (_default60 == value)
                {
                    return;
                }

                _default60 = value;
                // Higher is used when Default60 is checked and Lower otherwise. The pins are
                // written only while connected.
                _defaultInputMode.DefaultVoutMode = (_default60==true)? DefaultVoutEnum.Higher: DefaultVoutEnum.Lower;
                OnPropertyChanged();

                if (ConnectionStatus != "Connected")
                {
                    return;
                }
                _lt8277Comm.SetPinVoltageSelection(_defaultInputMode.GpioValue);
            }
        }

        /// <summary>
        /// A single pin write carries both watchdog and voltage-selection bits from
        /// _defaultInputMode.
        /// </summary>
        public bool WatchdogOn
        {
            get => _watchdogOn;
            set
            {
                if (_watchdogOn == value)
                {
                    return;
                }

                _watchdogOn = value;

                if (_watchdogOn == false)
                {
                    // Bypasses the Default60 setter so only one pin write happens below, then
                    // notifies so the checkbox clears.
                    _default60 = false;
                    if (_defaultInputMode != null)
                    {
                        _defaultInputMode.DefaultVoutMode = DefaultVoutEnum.Lower;
                    }
                    OnPropertyChanged(nameof(Default60));
                }

                // _defaultInputMode is readonly and null only during the constructor's call to
                // SetValuesToDefault.
                if (_defaultInputMode == null)
                {
                    return;
                }
                _defaultInputMode.WatchdogMode = _watchdogOn?WatchdogEnum.WdtOn: WatchdogEnum.WdtOff;
                OnPropertyChanged();

                if (ConnectionStatus != "Connected")
                {
                    return;
                }
                _lt8277Comm?.SetPinVoltageSelection(_defaultInputMode.GpioValue);
            }
        }

        public uint RepeatValue
        {
            get => _repeatValue;
            set
            {
                if (_repeatValue == value)
                {
                    return;
                }
                _repeatValue = value;
                OnPropertyChanged();
                // Passes true, so a new period is sent only while streaming.
                UpdateRepeatPeriod(true);
            }
        }

        /// <summary>
        /// Rebuilds RegisterValueWithUserCrc first. When UserForced is set, the forced nibble goes
        /// into bits 12–15, e.g. ToValue 0x0123 with nibble 0xA gives 0xA123; otherwise the
        /// computed word is used. While streaming, it sends the period; otherwise it sends the stop
        /// command unless ignoreOnSingleClick is true.
        /// </summary>
        public void UpdateRepeatPeriod(bool ignoreOnSingleClick)
        {
            if (NibbleConverter.UserForced)
            {
                SelectRegister.RegisterValueWithUserCrc = (ushort)(SelectRegister.ToValue + (NibbleConverter.LastCrcNibble << 12));
            }
            else
            {
                SelectRegister.RegisterValueWithUserCrc = SelectRegister.RegisterValueWithCrc;
            }

            if (IsRepeatedly)
            {
                if (ConnectionStatus != "Connected")
                {
                    return;
                }
                // Streams RegisterValueWithCrc, not the user word.
                _lt8277Comm?.SetRepeatPeriod(SelectRegister.RegisterValueWithCrc, RepeatValue);
            }
            else
            {
                if (ignoreOnSingleClick)
                {
                    return;
                }
                if (ConnectionStatus != "Connected")
                {
                    return;
                }
                _lt8277Comm?.SetRepeatPeriod(0, 0);
            }
        }

        /// <summary>
        /// Repeats UpdateRepeatPeriod's rebuild on every register change. Only while streaming and
        /// connected does it also resend, so otherwise the value waits for SendRegisterCommand.
        /// </summary>
        private void SelectRegister_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (NibbleConverter.UserForced)
            {
                SelectRegister.RegisterValueWithUserCrc = (ushort)(SelectRegister.ToValue + (NibbleConverter.LastCrcNibble << 12));
            }
            else
            {
                SelectRegister.RegisterValueWithUserCrc = SelectRegister.RegisterValueWithCrc;
            }

            if (IsRepeatedly)
            {
                if (ConnectionStatus != "Connected")
                {
                    return;
                }
                UpdateLastSpiText(true);
                _lt8277Comm?.SetRepeatPeriod(SelectRegister.RegisterValueWithCrc, RepeatValue);
            }

        }

        /// <summary>
        /// Created on first access and reused; sends the user word once, including any forced CRC
        /// nibble.
        /// </summary>
        public ICommand SendRegisterCommand
        {
            get
            {
                return _sendRegisterCommand ?? (_sendRegisterCommand = new RelayCommand(x =>
                {
                    if (ConnectionStatus != "Connected")
                    {
                        return;
                    }

                    UpdateLastSpiText(false);
                    _lt8277Comm?.Send(SelectRegister.RegisterValueWithUserCrc);
                }));
            }
        }

        /// <summary>
        /// Only refreshes the status text; nothing is sent to the device.
        /// </summary>
        public ICommand EnterKeyCommand
        {
            get
            {
                return _enterKeyCommand ?? (_enterKeyCommand = new RelayCommand(x =>
                {
                    if (ConnectionStatus != "Connected")
                    {
                        return;
                    }

                    UpdateLastSpiText(false);
                }));
            }
        }

        /// <summary>
        /// Writes nothing unless the link is open; the text is the short local time plus
        /// SelectRegister's string form, prefixed "Streaming: " when streaming.
        /// </summary>
        private void UpdateLastSpiText(bool streaming)
        {
            if ((_lt8277Comm == null) ||
                (_lt8277Comm.IsOpened == false))
            {
                return;
            }
            LastSpiText = streaming?$"Streaming: {DateTime.Now:t} {SelectRegister}" : $"{DateTime.Now:t} {SelectRegister}";
        }

        public string InitializeButtonContent
        {
            get => _initializeButtonContent;
            set
            {
                if (_initializeButtonContent == value)
                {
                    return;
                }

                _initializeButtonContent = value;
                OnPropertyChanged();
            }
        }

        public ICommand InitializeCommand
        {
            get
            {
                // The async lambda lets the UI stay responsive while Open runs.
                return _initializeCommand ?? (_initializeCommand = new RelayCommand(async x =>
                {
                    if (_initializeButtonContent == "INITIALIZE")
                    {
                        IsNotInitializing = false;
                        ConnectionStatus = "Connecting...";
                        // Runs while ConnectionStatus is "Connecting...", so none of the reset
                        // setters write to the device.
                        SetValuesToDefault();
                        var answer = await Initialize();
                        // An empty string from Open means success; any other text is shown as the
                        // error.
                        if (answer.Length == 0)
                        {
                            LastSpiText = string.Empty;
                            ConnectionStatus = "Connected";
                            InitializeButtonContent = "UNINITIALIZE";
                        }
                        else
                        {
                            LastSpiText = answer;
                            ConnectionStatus = "Disconnected";
                        }
                        IsNotInitializing = true;
                    }
                    else
                    {
                        _lt8277Comm.Close();
                        ConnectionStatus = "Disconnected";
                        InitializeButtonContent = "INITIALIZE";
                        IsNotInitializing = true;
                    }
                   
                }));
            }
        }


        /// <summary>
        /// Runs Open on a thread-pool thread; the sketch path is relative, "Configuration\"
        /// followed by the Sketch setting.
        /// </summary>
        private async Task<string> Initialize()
        {
            return await Task.Run(() => _lt8277Comm.Open(Port, BaudRate, $"Configuration\\{_settings.GetValue("", "Sketch")}"));
        }
        #endregion

        #region Dialogs

        private ICommand openDialogCommand;
        private readonly IDialogFacade _dialogFacade;

        /// <summary>
        /// gets or sets the OpenDialogCommand 
        /// </summary>
        public ICommand OpenDialogCommand 
        {
            get { return openDialogCommand; }
            set { openDialogCommand = value; }
        }

        /// <summary>
        /// Hands the live INIFile to the dialog. On Save, it reloads the settings, clamps TheValue
        /// into the new Min..Max, and notifies so the bindings reread Min and Max from the file.
        /// </summary>
        private void OnOpenDialog(object parameter)
        {
            // A parameter that is not a Window arrives as null owner.
            if (_dialogFacade.ShowDialogSaveCancel("Settings", _settings, parameter as Window)== Dialogs.DialogService.DialogResult.Save)
            {
                ReloadIniSettings();
                if (TheValue < Min )
                {
                    TheValue = Min;
                }
                if (TheValue > Max)
                {
                    TheValue = Max;
                }
                OnPropertyChanged(nameof(Min));
                OnPropertyChanged(nameof(Max));
            }
        }
        #endregion
    }
}
