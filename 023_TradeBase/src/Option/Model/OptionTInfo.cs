/*
 * Holds one row of an option quote table that pairs a call quote and a put quote for one
 * underlying contract and exercise price. Each property raises change notification through
 * LDBindBase.SetProperty with an explicit property name. Setting TargetCodeLastPrice compares the
 * underlying's last price with ExecPrice and writes a label into the Background of both Call and
 * Put. Call and Put must therefore be assigned before price updates arrive, or those updates
 * change no labels. TargetContrcCodeExecPrice is a computed display label whose format depends on
 * the exchange number.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;

namespace TradeBase.Option.Model
{
    public class OptionTInfo : LDBindBase
    {
        private int _targetContrcCodeNo;
        private string _targetContrcCode;
        private int _deliMonth;
        private int _targetExchNo;
        private double _execPrice;
        private double _targetCodeLastPrice;

        public int TargetContrcCodeNo
        {
            get { return _targetContrcCodeNo; }
            set { SetProperty(ref _targetContrcCodeNo, value, "TargetContrcCodeNo"); }
        }
        public string TargetContrcCode
        {
            get { return _targetContrcCode; }
            set { SetProperty(ref _targetContrcCode, value, "TargetContrcCode"); }
        }
        public int DeliMonth
        {
            get { return _deliMonth; }
            set { SetProperty(ref _deliMonth, value, "DeliMonth"); }
        }
        public int TargetExchNo
        {
            get { return _targetExchNo; }
            set { SetProperty(ref _targetExchNo, value, "TargetExchNo"); }
        }
        public double ExecPrice
        {
            get { return _execPrice; }
            set { SetProperty(ref _execPrice, value, "ExecPrice"); }
        }
        public double TargetCodeLastPrice
        {
            get { return _targetCodeLastPrice; }
            set
            {
                SetProperty(ref _targetCodeLastPrice, value, "TargetCodeLastPrice");
                // While either side is null the labels are skipped. Assigning Call or Put later
                // does not apply them; the next price set does.
                if (Call != null && Put != null)
                {
                    // For example, with ExecPrice 3.0, a last price of 3.2 labels Call "买入" and
                    // Put "卖出", while 2.8 swaps them. A last price of exactly 3.0 sets both to
                    // "无". ExecPrice is read as it stands at that moment, so set it before the
                    // last price.
                    if (value > ExecPrice)
                    {
                        Call.Background = "买入";//红
                        Put.Background = "卖出";//绿
                    }
                    else if (value < ExecPrice)
                    {
                        Call.Background = "卖出";//绿
                        Put.Background = "买入";//红

                    }
                    else
                    {
                        Call.Background = "无";
                        Put.Background = "无";

                    }
                }
            }
        }
        /// <summary>
        /// Computed on each read and never raised by name. Changing its inputs does not notify
        /// views bound to it. With TargetExchNo above 1002 it gives code and price, such as
        /// "X-2.5". Otherwise it gives month and price, such as DeliMonth 6 and ExecPrice 2.5
        /// giving "6月-2.5".
        /// </summary>
        public string TargetContrcCodeExecPrice
        {
            get
            {
                if (TargetExchNo > 1002)
                {
                    return string.Format("{0}-{1}", TargetContrcCode, ExecPrice);
                }
                else
                {
                    return string.Format("{0}月-{1}", DeliMonth, ExecPrice);
                }
            }
        }
        private OptionTQuotInfo _call;

        public OptionTQuotInfo Call
        {
            get { return _call; }
            set { SetProperty(ref _call, value, "Call"); }
        }

        private OptionTQuotInfo _put;

        public OptionTQuotInfo Put
        {
            get { return _put; }
            set { SetProperty(ref _put, value, "Put"); }
        }

    }

}
