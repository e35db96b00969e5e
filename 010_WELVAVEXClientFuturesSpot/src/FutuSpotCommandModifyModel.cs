/*
 * Carries one instruction-modify row. It holds the existing instruction (id, batch number, stock,
 * exchange, direction, open/close kind, quantity, limit price), the step, up and down prices, the
 * new quantity and price being entered, the validity dates and times, and the server result.
 * Exchange_no fills Exchange_name from the exch_no dictionary. NewCommand_price is the one setter
 * that reaches outside: after storing the price it passes this model to ChangeAction while
 * IsChangeOthers is true, so a caller can recompute dependent values. Clearing IsChangeOthers
 * around writes made by code stops that callback from firing again.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;
using System;


namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 股指改单模型
    /// </summary>
    public class FutuSpotCommandModifyModel : BindableBase
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        bool returnFlag;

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
                // Here ReturnFlag changes only itself; this model has no error flag derived from
                // it.
                SetProperty(ref returnFlag, value);
            }
        }

        /// <summary>
        /// 返回消息
        /// </summary>
        string orderMsg;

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
        /// Product, Account and ExchangeGroup are display strings without change notification.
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
                    SetProperty(ref command_Id, value);
                }
            }
        }

        int commandBatchNo;
        /// <summary>
        /// 报单批号
        /// </summary>
        public int CommandBatchNo
        {
            get { return commandBatchNo; }
            set
            {
                if (commandBatchNo != value)
                {
                    // CommandBatchNo notifies only when the batch number differs from the stored
                    // one.
                    SetProperty(ref commandBatchNo, value);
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
                // Runs the exch_no dictionary lookup on every set and overwrites Exchange_name,
                // even when the number is unchanged.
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
                    // Command_qty and Limit_price describe the instruction as it stands; the
                    // edited values go into NewCommand_qty and NewCommand_price.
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
                SetProperty(ref limit_price, value);
            }
        }

        double step_price;
        /// <summary>
        /// 步长价格
        /// </summary>
        public double Step_price
        {
            get { return step_price; }
            set
            {
                // Step_price, Up_price and Down_price are only stored; nothing in this class
                // compares NewCommand_price with them.
                SetProperty(ref step_price, value);
            }
        }

        double up_price;
        /// <summary>
        /// 涨价
        /// </summary>
        public double Up_price
        {
            get { return up_price; }
            set
            {
                SetProperty(ref up_price, value);
            }
        }

        double down_price;
        /// <summary>
        /// 跌价
        /// </summary>
        public double Down_price
        {
            get { return down_price; }
            set
            {
                SetProperty(ref down_price, value);
            }
        }

        double newCommand_qty;
        /// <summary>
        /// 新的委托量
        /// </summary>
        public double NewCommand_qty
        {
            get { return newCommand_qty; }
            set
            {
                if (newCommand_qty != value)
                {
                    // The new quantity has no callback, so only edits to the price reach
                    // ChangeAction.
                    SetProperty(ref newCommand_qty, value);
                }
            }
        }

        double newCommand_price;
        /// <summary>
        /// 新的委托价格
        /// </summary>
        public double NewCommand_price
        {
            get { return newCommand_price; }
            set
            {
                SetProperty(ref newCommand_price, value);
                // Runs after SetProperty, so a handler that reads NewCommand_price sees the new
                // value. It runs on every set, even when the price is unchanged, and is skipped
                // while ChangeAction is null. If the handler writes NewCommand_price again with
                // IsChangeOthers still true, the callback fires again.
                if (IsChangeOthers && ChangeAction != null)
                {
                    ChangeAction(this);
                }
            }
        }

        /// <summary>
        /// 委托截止日期
        /// </summary>
        public int Command_end_date { get; set; }

        /// <summary>
        /// 委托起始日期
        /// </summary>
        public int Command_begin_date { get; set; }

        /// <summary>
        /// 委托起始时刻
        /// </summary>
        public int Command_begin_time { get; set; }

        /// <summary>
        /// 委托截止时刻
        /// </summary>
        public int Command_end_time { get; set; }
        /// <summary>
        /// 记录当前值改变引起其他值改变的
        /// </summary>
        public bool IsChangeOthers = true;

        /// <summary>
        /// A public field rather than an event, so assigning it replaces any earlier handler. The
        /// handler receives the model whose new price was set.
        /// </summary>
        public Action<FutuSpotCommandModifyModel> ChangeAction;
    }
}
