/*
 * Converts a bound string to a Visibility, hiding the target when the text is blank or zero. The
 * conversion is one-way, and ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace ValvoNia.Common
{
    [ValueConversion(typeof(String), typeof(Visibility))]
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
        {
            // A value that is not a string throws on this cast; null passes the cast and is
            // collapsed.
            var str = (string)value;

            // The exact text "0" collapses, but "0.0" and " 0" stay visible.
            if (string.IsNullOrWhiteSpace(str) ||
                str == "0")
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return null;
        }
    }
}
