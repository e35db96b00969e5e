/*
 * Picks a text brush from a nullable boolean change flag. Only true yields red, while false or
 * null yield dark grey under the black skin and light grey under other skins, read from
 * ConfigDataCenter.SystemSkin at conversion time. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract.ServiceContracts.MessageContracts;

namespace WELVAVEX.Client.Util.Converters
{
    public class IsChangedFontForgroudColorConverter : IValueConverter
    {

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The nullable cast lets a null value through, and null is not equal to true, so it
            // takes the grey branch.
            bool? isChanged = (bool?)value;
            if (isChanged == true)
            {
                return new SolidColorBrush(Color.FromRgb(255, 0, 0));
            }
            else
            {
                if (ConfigDataCenter.SystemSkin == ESystemSkin.Black)
                {
                    return new SolidColorBrush(Color.FromRgb(34, 34, 34));
                }
                else
                {
                    return new SolidColorBrush(Color.FromRgb(221, 221, 221));
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
