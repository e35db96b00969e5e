/*
 * Carries one cancel-instruction row: the server result (success flag, message, error flag), the
 * product, account and exchange group as display text, and the instruction's id, stock, exchange,
 * direction, open/close kind, quantity and limit price. Setting ReturnFlag also sets IsError to
 * its negation. Setting Exchange_no fills Exchange_name from the exch_no dictionary, so callers
 * set the numbers and read the derived text. Product, Account, ExchangeGroup, StockCode and
 * StockName are plain auto-properties that raise no change notification.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;


namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 股指撤单模型
    /// </summary>
    public class FutuSpotCommandCancelModel : BindableBase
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
                // Keeps IsError as the negation of the result, so a false ReturnFlag marks the row
                // as an error. IsError can still be written on its own, and a direct write can
                // disagree with ReturnFlag until ReturnFlag is set again.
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
        /// Product, Account and ExchangeGroup hold names for display, not numbers, and changing
        /// them raises no notification.
        /// </summary>
        public string Product { get; set; }

        public string Account { get; set; }

        public string ExchangeGroup { get; set; }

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
                    // The != guard means an unchanged id raises no PropertyChanged.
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
                // The name is looked up on every set, even when the number is unchanged; for
                // example, setting 1 queries the exch_no dictionary with key "1". Any
                // Exchange_name written earlier by hand is overwritten.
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
                    // Command_dir and OpenClose are stored as raw ints; this class neither checks
                    // nor translates them.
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
                // Limit_price has no guard of its own and relies on SetProperty's equality check
                // before it notifies.
                SetProperty(ref limit_price, value);
            }
        }
    }
}
