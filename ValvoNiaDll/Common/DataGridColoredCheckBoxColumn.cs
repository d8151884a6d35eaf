/*
 * Wraps each generated check box in a Border. The Border's background is bound to the same path as
 * the column's Binding, through a converter that turns true into light green, false into light
 * pink and any other value into transparent. IsThreeState lets a cell show a null value as the
 * indeterminate state.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ValvoNia.Common
{
    /// <summary>
    /// A check box column whose cells are green for true, red for false and plain for no value.
    /// </summary>
    public class DataGridColoredCheckBoxColumn : DataGridCheckBoxColumn
    {
        public DataGridColoredCheckBoxColumn()
        {
            IsThreeState = true;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var border = new Border { Child = base.GenerateElement(cell, dataItem) };
            // A binding that is not a plain Binding, such as a MultiBinding, leaves the border
            // uncoloured.
            var binding = Binding as Binding;
            if (binding != null)
                border.SetBinding(Border.BackgroundProperty, new Binding { Path = binding.Path, Converter = new BoolToBrushConverter() });
            return border;
        }

        private class BoolToBrushConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is bool)
                    return (bool)value ? Brushes.LightGreen : Brushes.LightPink;
                return Brushes.Transparent;
            }

            /// <summary>
            /// The colour binding is one-way, so this direction is never used.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
