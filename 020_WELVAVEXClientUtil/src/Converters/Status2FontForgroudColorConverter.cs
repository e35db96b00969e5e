/*
 * Chooses a text brush from an order state code. Sent and successful states get an orange tone,
 * returned and stopped states grey, and failed, verification-failed and not-found states blue. Any
 * other state gets black under the black skin and white otherwise.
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
    public class Status2FontForgroudColorConverter : IValueConverter
    {

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int, compared against TradingOrderState members cast to
            // int.
            int state = (int)value;
            if (state == (int)TradingOrderState.Sent || state == (int)TradingOrderState.Success || state == (int)TradingOrderState.BlockSuccess)
            {
                return new SolidColorBrush(Color.FromRgb(255, 89, 0));
            }
            else if (state == (int)TradingOrderState.Return || state == (int)TradingOrderState.Stop)
            {
                return new SolidColorBrush(Color.FromRgb(102, 102, 102));
            }
            else if (state == (int)TradingOrderState.Fail || state == (int)TradingOrderState.Verify_Failed || state == (int)TradingOrderState.OrderNotFind)
            {
                return new SolidColorBrush(Color.FromRgb(0, 136, 204));
            }
            else if (ConfigDataCenter.SystemSkin == ESystemSkin.Black)
            {
                // Only states outside the three groups reach the skin check, so the skin never
                // changes the colour of a listed state.
                return new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }
            else
            {
                return new SolidColorBrush(Color.FromRgb(255, 255, 255));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
