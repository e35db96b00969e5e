/*
 * Picks a background brush from a side label: "买入" gets a red tone, "无" an empty brush, and any
 * other text a green tone. ConfigDataCenter.SystemSkin 0 selects the light tints, and any other
 * skin selects the darker shades.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.Client.Util.Converters
{
    public class StringToBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws for a non-string value; a null passes it and takes the green branch.
            if ((string)value == "买入")
            {
                if (ConfigDataCenter.SystemSkin == 0)
                    return new SolidColorBrush(Color.FromRgb(250, 212, 221));//#FAD4DD
                else
                    return new SolidColorBrush(Color.FromRgb(162, 01, 01));
            }
            if ((string)value == "无")
            {
                // A default SolidColorBrush has a fully transparent color, so nothing shows.
                return new SolidColorBrush();
            }
            else
            {
                if (ConfigDataCenter.SystemSkin == 0)
                    return new SolidColorBrush(Color.FromRgb(194, 233, 210));//#C2E9D2
                else
                    return new SolidColorBrush(Color.FromRgb(05, 104, 48));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
