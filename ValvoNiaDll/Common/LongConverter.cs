/*
 * Shows a nullable long as text in WPF bindings: null becomes empty, any negative value becomes a
 * dash, and others get group separators. Converting back parses the text as a long.
 */
using System;
using System.Windows.Data;

namespace ValvoNia.Common
{
    [ValueConversion(typeof(long), typeof(string))]
    public class LongConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long? val = (long?)value;
            if (val == null)
                return string.Empty;
            if (val >= 0)
            {
                // Uses the current culture, so in en-US 9876543210 becomes 9,876,543,210 and 0
                // stays 0.
                return val.Value.ToString("#,##0");
            }

            return "-";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return long.Parse(value.ToString());
        }

        #endregion
    }
}
