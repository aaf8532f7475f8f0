/*
 * WPF converter between Boolean and Visibility, in both directions. An optional string parameter
 * that parses as "true" inverts the mapping. False maps to Hidden rather than Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LT8277.Converters
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Only a Visibility target is accepted; any other binding target throws.
            if (targetType != typeof(Visibility))
                throw new InvalidOperationException("The target must be a Visibility");

            // A null source keeps the element shown.
            if (value == null)
                return Visibility.Visible;

            var invert = false;

            // TryParse leaves invert false when the text is not a Boolean, so an unrecognised
            // parameter means no inversion.
            if (parameter != null)
                Boolean.TryParse((String)parameter, out invert);
            
            var visible = (Boolean) value;

            if (invert)
                visible = !visible;

            return visible ? Visibility.Visible : Visibility.Hidden;
        }

        public Object ConvertBack(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value == null)
                return false;

            var invert = false;

            if (parameter != null)
                Boolean.TryParse((String)parameter, out invert);

            // Only Visible counts as true; Hidden and Collapsed both give false before the
            // inversion is applied.
            var visible = ((Visibility)(value) == Visibility.Visible);

            if (invert)
                visible = !visible;

            return visible;
        }
    }
}
