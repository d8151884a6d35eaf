/*
 * Shows a nullable int as text in WPF bindings: null becomes empty, any negative value becomes a
 * dash, and others get group separators. Converting back parses the text as an int.
 */
using System;
using System.Windows.Data;

namespace ValvoNia.Common
{
    [ValueConversion(typeof(int), typeof(string))]
    public class IntConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int? val = (int?)value;
            if (val == null)
                return string.Empty;
            if (val >= 0)
            {
                // Uses the current culture, so in en-US 1234567 becomes 1,234,567 and 0 stays 0.
                return val.Value.ToString("#,##0");
            }

            return "-";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return int.Parse(value.ToString());
        }

        #endregion
    }

}
