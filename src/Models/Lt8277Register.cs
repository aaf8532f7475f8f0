using System.ComponentModel;
using System.Runtime.CompilerServices;
using LT8277.Annotations;
using LT8277.Converters;

namespace LT8277.Models
{
    /// <summary>
    /// The chip's control register: bits 0–6 the voltage code, 7 PhaseAngle45, 8 ClockOut,
    /// 9 DoNotDrop, 10 FourTimes, and 12–15 the CRC nibble.
    /// </summary>
    public class Lt8277Register : INotifyPropertyChanged
    {
        public static double Min { get; } = 9.0;
        public static double Max { get; } = 72.5;
        public static double Counts { get; } = 127;

        private double _vout;
        private bool _phaseAngle45;
        private bool _clockOut;
        private bool _doNotDrop;
        private bool _fourTimes;
        private ushort _registerValueWithUserCrc;

        public Lt8277Register()
        {
            _vout = DefaultVout;
            _phaseAngle45 = DefaultPhaseAngle45;
            _clockOut = DefaultClockOut;
            _doNotDrop = DefaultDoNotDrop;
            _fourTimes = DefaultFourTimes;
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public double DefaultVout => Min;
        public bool DefaultPhaseAngle45 => false;
        public bool DefaultClockOut => false;
        public bool DefaultDoNotDrop => false;
        public bool DefaultFourTimes => false;

        /// <summary>
        /// Output voltage [V], kept on the 0.5 V grid.
        /// </summary>
        public double Vout
        {
            get => _vout;
            set
            {
                var rounded = ZeroFiveRounder.Round(value);
                if (_vout.Equals(rounded)) return;
                _vout = rounded;
                OnPropertyChanged();
            }
        }

        public bool PhaseAngle45
        {
            get => _phaseAngle45;
            set
            {
                if (_phaseAngle45 == value) return;
                _phaseAngle45 = value;
                OnPropertyChanged();
            }
        }

        public bool ClockOut
        {
            get => _clockOut;
            set
            {
                if (_clockOut == value) return;
                _clockOut = value;
                OnPropertyChanged();
            }
        }

        public bool DoNotDrop
        {
            get => _doNotDrop;
            set
            {
                if (_doNotDrop == value) return;
                _doNotDrop = value;
                OnPropertyChanged();
            }
        }

        public bool FourTimes
        {
            get => _fourTimes;
            set
            {
                if (_fourTimes == value) return;
                _fourTimes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The 12-bit word without CRC.
        /// </summary>
        public ushort ToValue
        {
            get
            {
                var code = (ushort) ((Vout - Min) / ((Max - Min) / Counts));
                return (ushort) (((FourTimes ? 1 : 0) << 10)
                                 + ((DoNotDrop ? 1 : 0) << 9)
                                 + ((ClockOut ? 1 : 0) << 8)
                                 + ((PhaseAngle45 ? 1 : 0) << 7)
                                 + code);
            }
        }

        public ushort RegisterValueWithCrc => (ushort) ((GetCrc(ToValue) << 12) + ToValue);

        /// <summary>
        /// The word that is sent and shown; its nibble may be forced by the user. Raises only on a
        /// change, because the view model sets it again from inside the notification.
        /// </summary>
        public ushort RegisterValueWithUserCrc
        {
            get => _registerValueWithUserCrc;
            set
            {
                if (_registerValueWithUserCrc == value) return;
                _registerValueWithUserCrc = value;
                OnPropertyChanged();
            }
        }

        public override string ToString()
        {
            return $"0x{RegisterValueWithUserCrc:X4}";
        }

        /// <summary>
        /// Bitwise remainder of the 12-bit input, padded by 3 bits. The divisor's top set bit
        /// starts at bit 15 and moves down one place per step.
        /// </summary>
        public static ushort GetCrc(ushort input)
        {
            input &= 0xFFF;
            ushort bit   = 0;
            ushort crc   = 0x9800;    //CRC value is 12bit
            ushort tmp   = (ushort) (input << 3);  // pad for CRC output

            for (; bit < 12; bit++)            // do the 12 bit transmission
            {
                // True exactly when tmp has a 1 at the divisor's top set bit, so the XOR clears
                // it.
                if ((tmp ^ crc) < tmp)    // if MSB = 1
                    tmp ^= crc;           // do xor

                crc >>= 1;                       // shift CRC to next lower bits
            }
  
            // After the 12 steps only bits 0–3 can remain set, so the result fits the CRC nibble.
            return (ushort) (tmp ^ 0x0001u);  // last bit should be set
        }
    }
}
