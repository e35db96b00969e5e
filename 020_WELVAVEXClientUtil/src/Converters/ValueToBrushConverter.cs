/*
 * Colors a number by its sign: positive values get red and negative values green. Zero gets black
 * for ConfigDataCenter.SystemSkin 0 and white for any other skin. A value that is not a boxed
 * double, null included, keeps the Telerik Windows8 palette marker color.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.Client.Util.Converters
{
    public class ValueToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Brush brush = new SolidColorBrush(Windows8Palette.Palette.MarkerColor);
            // The "as" test matches only a boxed double; a boxed int or decimal yields null and
            // takes the default brush.
            double? d = value as double?;
            if (d.HasValue)
            {
                if (d > 0)
                    brush = Brushes.Red;
                else if (d < 0)
                    brush = new SolidColorBrush(Color.FromRgb(00, 153, 00));
                else
                {
                    if (ConfigDataCenter.SystemSkin == 0)
                        brush = Brushes.Black;
                    else
                        brush = Brushes.White;
                }
            }
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
             throw new NotImplementedException();
        }
    }
}
