using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ValvoNia.Common
{
    /// <summary>
    /// A select-all box over many bools: all true gives true, all false gives false, a mix gives
    /// null. Back, every value takes the box's value.
    /// </summary>
    public class CheckAllConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.All(v => v is bool && (bool)v))
                return true;
            if (values.All(v => v is bool && !(bool)v))
                return false;
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return targetTypes.Select(t => value).ToArray();
        }
    }
}
