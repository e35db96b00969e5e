/*
 * Carries one order-confirmation row. It holds the product, asset account, exchange group and
 * stock numbers, and the instruction's direction, open/close kind, price type, quantity, limit
 * price, margin, operator, date and time, plus the server result. Both the price setter and the
 * quantity setter recompute Command_amt as Limit_price times Command_qty. ReturnFlag sets IsError
 * to its negation, and Exchange_no fills Exchange_name from the exch_no dictionary. Product_No,
 * AssetAccoNo, Exch_group_No, StockCodeNo, StockCode, StockName and SendId are plain properties
 * that raise no change notification.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;


namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 股指委托确认模型
    /// </summary>
    public class FutuSpotCommandConfirmModel : BindableBase
    {
        bool returnFlag;//是否成功
        string orderMsg;//返回消息
        bool isError;//错误单

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool ReturnFlag
        {
            get
            {
                return returnFlag;
            }
            set
            {
                SetProperty(ref returnFlag, value);
                // IsError follows the negation of each ReturnFlag written, so a failed
                // confirmation is flagged as an error row.
                IsError = !value;
            }
        }

        /// <summary>
        /// 返回消息
        /// </summary>
        public string OrderMsg
        {
            get
            {
                return orderMsg;
            }
            set
            {
                SetProperty(ref orderMsg, value);
            }
        }

        /// <summary>
        /// 是否错单
        /// </summary>
        public bool IsError
        {
            get
            {
                return isError;
            }
            set
            {
                SetProperty(ref isError, value);
            }
        }

        /// <summary>
        /// Product_No, AssetAccoNo and Exch_group_No are numbers, unlike the name strings in the
        /// cancel and modify models.
        /// </summary>
        public int Product_No { get; set; }

        public int AssetAccoNo { get; set; }

        public int Exch_group_No { get; set; }

        /// <summary>
        /// 股指代码
        /// </summary>
        public int StockCodeNo { get; set; }

        ulong command_Id;
        /// <summary>
        /// 指令标识
        /// </summary>
        public ulong Command_Id
        {
            get { return command_Id; }
            set
            {
                if (command_Id != value)
                {
                    SetProperty(ref command_Id, value);
                }
            }
        }


        /// <summary>
        /// 股指代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 股指名称
        /// </summary>
        public string StockName { get; set; }

        int _Exchange_no;
        /// <summary>
        /// 交易所编码
        /// </summary>
        public int Exchange_no
        {
            get { return _Exchange_no; }
            set
            {
                this.SetProperty(ref _Exchange_no, value);
                // Looks up the exchange name on every set, for example key "5" for exchange 5, and
                // replaces any name written before.
                Exchange_name = DictSubEntryConverter.GetDictByFiled("exch_no", value.ToString());
            }
        }

        string _Exchange_name;
        /// <summary>
        /// 交易所编码
        /// </summary>
        public string Exchange_name
        {
            get { return _Exchange_name; }
            set
            {
                this.SetProperty(ref _Exchange_name, value);
            }
        }



        int command_dir;
        /// <summary>
        /// 指令方向
        /// </summary>
        public int Command_dir
        {
            get { return command_dir; }
            set
            {
                if (command_dir != value)
                {
                    SetProperty(ref command_dir, value);
                }
            }
        }

        int _OpenClose;
        /// <summary>
        /// 开平方式(开平值枚举)
        /// </summary>
        public int OpenClose
        {
            get { return _OpenClose; }
            set
            {
                if (_OpenClose != value)
                {
                    SetProperty(ref _OpenClose, value);
                }
            }
        }

        int _PriceTypeNo;
        /// <summary>
        /// 委托类型
        /// </summary>
        public int PriceTypeNo
        {
            get
            {
                return _PriceTypeNo;
            }
            set
            {
                if (_PriceTypeNo != value)
                {
                    // PriceTypeNo holds the number only; any name for it comes from elsewhere,
                    // such as a ContractPriceType list.
                    SetProperty(ref _PriceTypeNo, value);
                }
            }
        }

        double command_qty;
        /// <summary>
        /// 指令量
        /// </summary>
        public double Command_qty
        {
            get { return command_qty; }
            set
            {
                if (command_qty != value)
                {
                    SetProperty(ref command_qty, value);
                    // Recomputes the amount only when the quantity really changes. For example, a
                    // price of 12.5 and a quantity of 200 give 2500. Because both setters
                    // recompute, price and quantity can be set in either order.
                    Command_amt = Limit_price * Command_qty;
                }
            }
        }

        double limit_price;
        /// <summary>
        /// 限价
        /// </summary>
        public double Limit_price
        {
            get { return limit_price; }
            set
            {
                SetProperty(ref limit_price, value);
                // Unlike the quantity setter, this recomputes Command_amt on every set, even for
                // an unchanged price. While the quantity is still 0 the amount stays 0.
                Command_amt = Limit_price * Command_qty;
            }
        }

        /// <summary>
        /// Command_amt can be written directly, but the next set of Limit_price, or the next change
        /// of Command_qty, overwrites it with their product.
        /// </summary>
        double command_amt;
        /// <summary>
        /// 委托金额
        /// </summary>
        public double Command_amt
        {
            get
            {
                return command_amt;
            }
            set
            {
                if (command_amt != value)
                {
                    SetProperty(ref command_amt, value);
                }
            }
        }

        /// <summary>
        /// The margin is not derived in this class; it holds whatever the caller sets.
        /// </summary>
        double _MarginFee;

        /// <summary>
        /// 委托保证金
        /// </summary>
        public double MarginFee
        {
            get
            {
                return _MarginFee;
            }
            set
            {
                if (_MarginFee != value)
                {
                    SetProperty(ref _MarginFee, value);
                }
            }
        }

        int _OperatorNo;
        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorNo
        {
            get { return _OperatorNo; }
            set
            {
                SetProperty(ref _OperatorNo, value);
            }
        }

        /// <summary>
        /// CommandDate and CommandTime are plain ints stored as the caller gives them; this class
        /// does not parse or check them.
        /// </summary>
        int _CommandDate;
        /// <summary>
        /// 委托日期
        /// </summary>
        public int CommandDate
        {
            get { return _CommandDate; }
            set
            {
                SetProperty(ref _CommandDate, value);
            }
        }

        int _CommandTime;
        /// <summary>
        /// 委托时间
        /// </summary>
        public int CommandTime
        {
            get { return _CommandTime; }
            set
            {
                SetProperty(ref _CommandTime, value);
            }
        }

        /// <summary>
        /// SendId is a plain string and raises no change notification.
        /// </summary>
        public string SendId { get; set; }
    }
}
