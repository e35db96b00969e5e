/*
 * Maps an integer price-status code to its Chinese price label for display. It covers the latest,
 * average and previous close prices, the upper and lower limits, market and limit prices, and the
 * five bid and five ask levels. Converting back is not supported.
 */
using WELVAVEX.Client.Contract.ServiceContracts.MessageContracts;
using System;
using System.Windows.Data;

namespace WELVAVEX.Client.Util.Converters
{
    public class PriceStatusConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String str = "";
            // Both value and parameter must be non-null, and either one missing gives N/A.
            if (value == null || parameter == null)
            {
                return "N/A";
            }

            // A non-null value must be a boxed int using the EPriceStatus numbering, because each
            // case compares against an enum member cast to int.
            int state = (int)value;
            string para = parameter.ToString();

            switch (state)
            {
                case (int)EPriceStatus.ENewest:
                    str = "最新价";
                    break;
                case (int)EPriceStatus.EMean:
                    str = "均价";
                    break;
                case (int)EPriceStatus.EPreClose:
                    str = "昨收盘";
                    break;
                case (int)EPriceStatus.EUp:
                    str = "价格上限";
                    break;
                case (int)EPriceStatus.EDown:
                    str = "价格下限";
                    break;
                case (int)EPriceStatus.EMarket:
                    str = "市价";
                    break;
                case (int)EPriceStatus.ELimited:
                    str = "限价";
                    break;
                // Buy levels one to five map to bid one through bid five, and the sell cases below
                // map the same way to ask one through ask five.
                case (int)EPriceStatus.EBuyPriceQueueOp1:
                    str = "买一价";
                    break;
                case (int)EPriceStatus.EBuyPriceQueueOp2:
                    str = "买二价";
                    break;
                case (int)EPriceStatus.EBuyPriceQueueOp3:
                    str = "买三价";
                    break;
                case (int)EPriceStatus.EBuyPriceQueueOp4:
                    str = "买四价";
                    break;
                case (int)EPriceStatus.EBuyPriceQueueOp5:
                    str = "买五价";
                    break;
                case (int)EPriceStatus.ESellPriceQueueOp1:
                    str = "卖一价";
                    break;
                case (int)EPriceStatus.ESellPriceQueueOp2:
                    str = "卖二价";
                    break;
                case (int)EPriceStatus.ESellPriceQueueOp3:
                    str = "卖三价";
                    break;
                case (int)EPriceStatus.ESellPriceQueueOp4:
                    str = "卖四价";
                    break;
                case (int)EPriceStatus.ESellPriceQueueOp5:
                    str = "卖五价";
                    break;
            }
            // A code with no matching case returns an empty string rather than N/A.
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
