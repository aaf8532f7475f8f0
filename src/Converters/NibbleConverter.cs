/*
 * Splits a 16-bit register into four hex nibbles chosen by the parameter, and writes one edited
 * nibble back. The top nibble (parameter 3) holds the CRC. The static Register, LastCrcNibble and
 * UserForced are shared by every instance and with RegisterConverter. ConvertBack splices the new
 * nibble into whatever Register the most recent Convert call stored.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LT8277.Converters
{
    public class NibbleConverter : IValueConverter
    {
        public static uint Register { get; set; }
        public static uint LastCrcNibble { get; set; }
        public static bool UserForced { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no parameter there is no nibble to pick, so 0 is returned before any parsing.
            if (parameter == null)
                return 0;

            // Empty text, such as a cleared box, yields 0 instead of reaching ToUInt32.
            if (value as string == string.Empty)
                return 0;

            // The value arrives as a number, or as the decimal string RegisterConverter produces.
            var param = int.Parse(parameter as string ?? string.Empty);

            // a pristine crc nibble doesnt match anything, so we shove back the known value
            if (param == 3 && LastCrcNibble != (Register & 0xF000) >> 12)
            {
                // Register is not refreshed on this path, so later calls still compare against the
                // previously stored value.
                return LastCrcNibble; 
            }

            int mask;
            int shift;
            // Parameter 1, 2 or 3 selects bits 4-7, 8-11 or 12-15; any other number selects bits
            // 0-3.
            switch (param)
            {
                case 1:
                    mask = 0x00F0;
                    shift = 4;
                    break;
                case 2:
                    mask = 0x0F00;
                    shift = 8;
                    break;
                case 3:
                    mask = 0xF000;
                    shift = 12;
                    // Reading the CRC nibble clears the flag that ConvertBack sets when the user
                    // types one.
                    UserForced = false;
                    break;
                default:
                    mask = 0x000F;
                    shift = 0;
                    break;
            }
            
            // Example: value 0x1234 with parameter 2 gives (0x1234 & 0x0F00) >> 8 = 2.
            Register = System.Convert.ToUInt32(value);
            return (byte) ((Register & mask) >> shift);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
                return 0;

            if (value as string == string.Empty)
                return 0;

            var param = int.Parse(parameter as string ?? string.Empty);            
            
            // The edited text is read as hex, so "A" becomes 10.
            var val = uint.Parse(value as string ?? string.Empty, NumberStyles.HexNumber);

            int mask;
            int shift;
            switch (param)
            {
                case 1:
                    mask = 0xFF0F;
                    shift = 4;
                    break;
                case 2:
                    mask = 0xF0FF;
                    shift = 8;
                    break;
                case 3:
                    mask = 0x0FFF;
                    shift = 12;
                    // The typed CRC nibble is remembered, and RegisterConverter later reuses it as
                    // the top nibble.
                    LastCrcNibble = val;
                    UserForced = true;
                    break;
                default:
                    mask = 0xFFF0;
                    shift = 0;
                    break;
            }
            var nibble = val << shift;
            // The mask clears only the chosen nibble. Example: Register 0x1234, parameter 1, text
            // "A" gives 0x1204 + 0xA0 = 0x12A4.
            return (ushort) ((Register & mask) + nibble);
        }
    }
}
