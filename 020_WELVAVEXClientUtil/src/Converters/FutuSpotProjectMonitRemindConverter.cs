/*
 * Turns a boolean into a foreground brush. True gives red, and false gives black under the black
 * system skin or white under any other skin, so the non-flagged colour follows
 * ConfigDataCenter.SystemSkin on every call.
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
    public class FutuSpotProjectMonitRemindConverter : IValueConverter
    {

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool, or this cast fails.
            if ((bool)value)
            {
                return new SolidColorBrush(Color.FromRgb(255, 0, 0));
            }
            else if (ConfigDataCenter.SystemSkin == ESystemSkin.Black)
            {
                return new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }
            else
            {
                return new SolidColorBrush(Color.FromRgb(255, 255, 255));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }

        #endregion
    }
}
