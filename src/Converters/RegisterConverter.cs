/*
 * Packs a voltage and four switches into a register word, returned as a decimal string. Bits 0-6
 * hold the voltage code, bits 7-10 hold pwmOutSel, oEn, defHighL and wdtOnOff, and bits 12-15 hold
 * a CRC nibble. ConvertBack unpacks the same layout back into the bound values.
 */
using LT8277.Models;
using LT8277.Validators;
using System;
using System.Globalization;
using System.Windows.Data;

namespace LT8277.Converters
{
    public class RegisterConverter : IMultiValueConverter
    {
        public static ushort Register { get; set; } = 0;
        public static double Min { get; set; } = 9.0;
        public static double Max { get; set; } = 72.5;
        public static double Counts { get; set; } = 127;

        /// <summary>
        /// Computed once per instance from the static limits: (72.5 - 9.0) / 127 = 0.5 V per count.
        /// </summary>
        private readonly double _voltsPerCount = (RegisterConverter.Max - RegisterConverter.Min) / RegisterConverter.Counts;

        public object Convert(Object[] values, Type targetType, object parameter, CultureInfo culture)
        {            

            if (parameter == null)
                return 0.ToString();

            // The parameter decides whether this call recomputes the CRC or reuses the last
            // nibble.
            var calc = System.Convert.ToBoolean(parameter);

            try
            {
                // values[0] is the double voltage amount in the O text box
                var val       = (ushort) ((((double) values[0]) - RegisterConverter.Min) / _voltsPerCount);
                // The values array holds voltage first, then pwmOutSel, oEn, defHighL and
                // wdtOnOff; ConvertBack returns them in the same order.
                var wdtOnOff  = ((bool) values[4] ? 1 : 0);
                var defHighL  = ((bool) values[3] ? 1 : 0);
                var oEn       = ((bool) values[2] ? 1 : 0);
                var pwmOutSel = ((bool) values[1] ? 1 : 0);
                // Example: 12.0 V gives (12 - 9) / 0.5 = 6; with only pwmOutSel true, sum = 128 +
                // 6 = 134.
                var sum       = (ushort) ((wdtOnOff << 10)
                                        + (defHighL << 9)
                                        + (oEn << 8)
                                        + (pwmOutSel << 7)
                                        + (val));

                // Without a recalculation, the nibble stays the last one stored, which may be a
                // value the user typed.
                var nibble = NibbleConverter.LastCrcNibble;

                if (calc)
                {
                    // only when someone calls it
                    nibble = Lt8277Register.GetCrc(sum);
                    CrcValidationRule.CalculatedCrc = nibble;
                }
                

                // prevent recalcualted crc subsequent calls
                if (Register != sum)
                {
                    // The shared nibble is overwritten only when the packed bits changed, so
                    // repeating the same inputs keeps it.
                    NibbleConverter.LastCrcNibble = nibble;
                }
                
                Register = sum;
                // Example: nibble 5 and sum 134 give 5 * 4096 + 134 = 20614.
                var final = (nibble << 12) + sum;

                return final.ToString();
            }
            catch (Exception)
            {
                // Any failure, such as a missing or wrongly typed value, yields "0".
                return 0.ToString();
            }
            
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The text is parsed as decimal. Bits 11-15, including the CRC, are ignored.
            var val = uint.Parse(value as string ?? string.Empty);
            var wdtOnOff = (val &  0b10000000000) > 0;
            var defHighL = (val &  0b01000000000) > 0;
            var oEn      = (val &  0b00100000000) > 0;
            var pwmOutSel = (val &  0b00010000000) > 0;
            // Only the low 7 bits give the voltage. Example: 20614 has code 6, giving 9 + 6 * 0.5
            // = 12 V; bit 7 is set there, so pwmOutSel is true.
            var voltage  =  RegisterConverter.Min + (val & 0b01111111) * _voltsPerCount;

            // The voltage is clamped to the current static Min and Max.
            if (voltage < Min)
                voltage = Min;

            if (voltage > Max)
                voltage = Max;

            return new object[] { voltage, pwmOutSel, oEn, defHighL, wdtOnOff };
        }
    }
}
