/*
 * Holds one account row for the one-click direct repayment screen, where either cash (direction
 * 14) or securities (direction 15) are returned. The constructor copies identity and margin
 * availability from an AccountModel and sets the starting selection without notifying. Settable
 * properties report changes through the base class SetProperty. Setting Direction updates
 * SmallChange, NumberDecimalDigits, the two mode flags and StrDirection together. Selection
 * changes made through IsSelect call handlers registered with AddEventHandler, while SetIsSelect
 * changes selection without calling them, and Dispose drops those handlers.
 */
using System;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 一键还款,券去还款账户
    /// </summary>
    public class DirectRepaymentVoucherAccount : LDViewModelBase, IDisposable
    {
        #region Default

        /// <summary>
        /// Leaves every field at its initializer: empty strings for codes and most names,
        /// OrderOtyMinUnit 1, Direction 0 with StrDirection "14", both mode flags false and no
        /// selection.
        /// </summary>
        public DirectRepaymentVoucherAccount()
        {
        }

        /// <summary>
        /// accountInfo is dereferenced at once, so it must not be null; ugdm may be null. Available
        /// is taken from the account's MarginAvailable and AvailableCommand from its
        /// MarginAvailableCommand.
        /// </summary>
        public DirectRepaymentVoucherAccount(AccountModel accountInfo, bool isSelect,bool isBuy,UnitGroupDetailModel ugdm = null)
        {
            OperatorID = accountInfo.OperatorID;
            Product_No = accountInfo.Product_No;
            Product_Name = accountInfo.Product_Name;
            AssetAccoNo = accountInfo.AssetAccoNo;
            AssetAccoName = accountInfo.AssetAccoName;
            Exch_group_No = accountInfo.Exch_group_No;
            ExchGroupName = accountInfo.ExchGroupName;
            Available = accountInfo.MarginAvailable;
            AvailableCommand = accountInfo.MarginAvailableCommand;
            Exter_Comm_Flag = accountInfo.Exter_Comm_Flag;
            // Going through SetIsSelect means setting the starting selection never invokes the
            // selection handler.
            SetIsSelect(isSelect);
            // Example: a unit group detail with weight_ratio 0.25 gives WeightRatio 0.25, and a
            // null detail gives 0.
            WeightRatio = ugdm == null ? 0 : ugdm.weight_ratio;
        }
        #endregion

        #region Properity

        private string _ContraNo = "";

        public string ContraNo
        {
            get { return _ContraNo; }
            set { SetProperty(ref _ContraNo, value, "ContraNo"); }
        }

        private int _orderNo;
        public int OrderNo
        {
            get { return _orderNo; }
            set { SetProperty(ref _orderNo, value, "OrderNo"); }
        }

        /// <summary>
        /// Starts at 1, so a minimum order unit is available before anything else assigns one.
        /// </summary>
        private int _OrderOtyMinUnit = 1;
        public int OrderOtyMinUnit
        {
            get { return _OrderOtyMinUnit; }
            set { SetProperty(ref _OrderOtyMinUnit, value, "OrderOtyMinUnit"); }
        }

        private double _OrderQty;
        public double OrderQty
        {
            get { return _OrderQty; }
            set
            {
                // Exact double comparison with !=: SetProperty is reached only when the new value
                // compares unequal, so assigning 100.0 over 100.0 does nothing. The numeric
                // properties below use the same guard.
                if (value != _OrderQty)
                {
                    SetProperty(ref _OrderQty, value, "OrderQty");
                }
            }
        }

        private double _MaxQty;
        public double MaxQty
        {
            get { return _MaxQty; }
            set
            {
                if (value != _MaxQty)
                {
                    SetProperty(ref _MaxQty, value, "MaxQty");
                }

            }
        }


        private int _Exchange_No;
        public int Exchange_No
        {
            get { return _Exchange_No; }
            set { SetProperty(ref _Exchange_No, value, "Exchange_No"); }
        }

        private string _StockCode = "";
        public string StockCode
        {
            get { return _StockCode; }
            set { SetProperty(ref _StockCode, value, "StockCode"); }
        }

        private string _StockName = "";
        public string StockName
        {
            get { return _StockName; }
            set { SetProperty(ref _StockName, value, "StockName"); }
        }

        private int _OperatorID;
        /// <summary>
        /// 操作ID
        /// </summary>
        public int OperatorID
        {
            get { return _OperatorID; }
            set { SetProperty(ref _OperatorID, value, "OperatorID"); }
        }

        private int _Product_No;
        /// <summary>
        /// 产品编号
        /// </summary>
        public int Product_No
        {
            get { return _Product_No; }
            set { SetProperty(ref _Product_No, value, "Product_No"); }
        }

        private string _Product_Name = "";
        /// <summary>
        /// 产品名称
        /// </summary>
        public string Product_Name
        {
            get { return _Product_Name; }
            set { SetProperty(ref _Product_Name, value, "Product_Name"); }
        }

        private int _AssetAccoNo;
        /// <summary>
        /// 资产账户编号
        /// </summary>
        public int AssetAccoNo
        {
            get { return _AssetAccoNo; }
            set { SetProperty(ref _AssetAccoNo, value, "AssetAccoNo"); }
        }

        private string _AssetAccoName;
        /// <summary>
        /// 资产账户名称
        /// </summary>
        public string AssetAccoName
        {
            get { return _AssetAccoName; }
            set { SetProperty(ref _AssetAccoName, value, "AssetAccoName"); }
        }

        private int _Exch_group_No;
        /// <summary>
        /// 交易组号
        /// </summary>
        public int Exch_group_No
        {
            get { return _Exch_group_No; }
            set { SetProperty(ref _Exch_group_No, value, "Exch_group_No"); }
        }

        private string _ExchGroupName = "";
        /// <summary>
        /// 交易组名称
        /// </summary>
        public string ExchGroupName
        {
            get { return _ExchGroupName; }
            set { SetProperty(ref _ExchGroupName, value, "ExchGroupName"); }
        }

        /// <summary>
        /// Computed and not raised as a change of its own: with IsNotShowExchangeGroup set it
        /// returns the product name, otherwise the trading group name. Changing Product_Name or
        /// ExchGroupName raises no change for ExchShowName in this class.
        /// </summary>
        public string ExchShowName
        {
            get
            {
                if (WELVAVEX.Client.Commom.ConfigDataCenter.IsNotShowExchangeGroup)
                {
                    return Product_Name;
                }
                else
                {
                    return ExchGroupName;
                }
            }
        }

        private double _Available = 0;
        /// <summary>
        /// 可用余额
        /// </summary>
        public double Available
        {
            get { return _Available; }
            set
            {
                if (_Available != value)
                {
                    SetProperty(ref _Available, value, "Available");
                }
            }
        }

        private double _AvailableCommand;
        public double AvailableCommand
        {
            get { return _AvailableCommand; }
            set
            {
                if (_AvailableCommand != value)
                {
                    SetProperty(ref _AvailableCommand, value, "AvailableCommand");
                }
            }
        }

        /// <summary>
        /// Copied from the account in the constructor; this class only stores it.
        /// </summary>
        private int _Exter_Comm_Flag;
        /// <summary>
        /// 是否可以委托0不能委托 1可以委托
        /// </summary>
        public int Exter_Comm_Flag
        {
            get { return _Exter_Comm_Flag; }
            set { SetProperty(ref _Exter_Comm_Flag, value, "Exter_Comm_Flag"); }
        }

        private double _Command_available_qty;
        /// <summary>
        /// 普通委托可委托数量
        /// </summary>
        public double Command_available_qty
        {
            get { return _Command_available_qty; }
            set
            {
                if (_Command_available_qty != value)
                {
                    SetProperty(ref _Command_available_qty, value, "Command_available_qty");
                }
            }
        }

        private double _Order_available_qty;
        /// <summary>
        /// 委托可成交数量
        /// </summary>
        public double Order_available_qty
        {
            get { return _Order_available_qty; }
            set
            {
                if (_Order_available_qty != value)
                {
                    SetProperty(ref _Order_available_qty, value, "Order_available_qty");
                }
            }
        }

        private double _MaintainingGuaranteeRatio = 0;
        /// <summary>
        /// 维持担保比例
        /// </summary>
        public double MaintainingGuaranteeRatio
        {
            get { return _MaintainingGuaranteeRatio; }
            set
            {
                if (_MaintainingGuaranteeRatio != value)
                {
                    SetProperty(ref _MaintainingGuaranteeRatio, value, "MaintainingGuaranteeRatio");
                }
            }
        }

        private double _FinancingLiabilities = 0;
        /// <summary>
        /// 融资负债
        /// </summary>
        public double FinancingLiabilities
        {
            get { return _FinancingLiabilities; }
            set
            {
                if (_FinancingLiabilities != value)
                {
                    SetProperty(ref _FinancingLiabilities, value, "FinancingLiabilities");
                }
            }
        }

        private double _MarginDebt = 0;
        /// <summary>
        /// 融券负债
        /// </summary>
        public double MarginDebt
        {
            get { return _MarginDebt; }
            set
            {
                if (_MarginDebt != value)
                {
                    SetProperty(ref _MarginDebt, value, "MarginDebt");
                }
            }
        }

        /// <summary>
        /// Step size for the amount or quantity, assigned in this class only by the Direction
        /// setter: 0.01 for direction 14 and 100 for direction 15.
        /// </summary>
        private double _SmallChange=0;
        public double SmallChange
        {
            get { return _SmallChange; }
            set
            {
                if (_SmallChange != value)
                {
                    SetProperty(ref _SmallChange, value, "SmallChange");
                }
            }
        }

        /// <summary>
        /// Held as a double although it counts decimal places: 2 for cash amounts, 0 for share
        /// quantities, both set by Direction.
        /// </summary>
        private double _NumberDecimalDigits=0;
        public double NumberDecimalDigits
        {
            get { return _NumberDecimalDigits; }
            set
            {
                if (_NumberDecimalDigits != value)
                {
                    SetProperty(ref _NumberDecimalDigits, value, "NumberDecimalDigits");
                }
            }
        }

        /// <summary>
        /// Once Direction has been assigned, exactly one of IsDirectRepayment and IsDirectCoupon is
        /// true, because every switch case sets one and clears the other.
        /// </summary>
        private bool _IsDirectRepayment = false;
        public bool IsDirectRepayment
        {
            get { return _IsDirectRepayment; }
            set { SetProperty(ref _IsDirectRepayment, value, "IsDirectRepayment"); }
        }

        private bool _IsDirectCoupon = false;
        public bool IsDirectCoupon
        {
            get { return _IsDirectCoupon; }
            set { SetProperty(ref _IsDirectCoupon, value, "IsDirectCoupon"); }
        }

        private int _Index;

        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                SetProperty(ref _Index, value, "Index");
            }
        }

        private bool returnFlag;
        /// <summary>
        /// 委托返回信息标志位
        /// </summary>
        public bool ReturnFlag
        {
            get { return returnFlag; }
            set { SetProperty(ref returnFlag, value, "ReturnFlag"); }
        }

        private string orderMsg;
        /// <summary>
        /// 委托返回信息，表头+详细
        /// </summary>
        public string OrderMsg
        {
            get { return orderMsg; }
            set { SetProperty(ref orderMsg, value, "OrderMsg"); }
        }

        /// <summary>
        /// 指令ID
        /// </summary>
        public int SendId { get; set; }

        private int _Direction;
        /// <summary>
        /// 委托方向 14是直接还款,15是直接还券
        /// </summary>
        public int Direction
        {
            get { return _Direction; }
            set
            {
                // The switch below runs on every assignment, even when the value is unchanged, so
                // the dependent fields are always re-derived from the stored value.
                SetProperty(ref _Direction, value, "Direction");
                var d = Direction;
                // Example: Direction = 15 gives StrDirection "15".
                StrDirection = d.ToString();
                switch (d)
                {
                    // 14: cash repayment, amounts stepped by 0.01 and shown with two decimals.
                    case 14:
                        SmallChange = 0.01;
                        NumberDecimalDigits = 2;
                        IsDirectRepayment = true;
                        IsDirectCoupon = false;
                        break;
                    // 15: securities returned, quantities stepped by 100 with no decimals.
                    case 15:
                        SmallChange = 100;
                        NumberDecimalDigits = 0;
                        IsDirectRepayment = false;
                        IsDirectCoupon = true;
                        break;
                    // Any other code, including 0, is handled exactly like 14.
                    default:
                        SmallChange = 0.01;
                        NumberDecimalDigits = 2;
                        IsDirectRepayment = true;
                        IsDirectCoupon = false;
                        break;
                }
            }
        }

        /// <summary>
        /// The "d" format of an int is its plain decimal digits, so this starts as "14" while
        /// _Direction starts at 0; the two differ until Direction is first assigned.
        /// </summary>
        private string _StrDirection = 14.ToString("d");
        public string StrDirection
        {
            get { return _StrDirection; }
            set { SetProperty(ref _StrDirection, value, "StrDirection"); }
        }

        private double _WeightRatio;
        public double WeightRatio
        {
            get { return _WeightRatio; }
            set { SetProperty(ref _WeightRatio, value, "WeightRatio"); }
        }

        #endregion

        #region operator

        /// <summary>
        /// While true, IsSelect changes are stored and reported as property changes but skip the
        /// selection handler. Only SetIsSelect sets it, and it clears it right after the
        /// assignment.
        /// </summary>
        private bool m_IsMultiChangeItemsIsSelect;
        private bool m_isSelect;
        public void SetIsSelect(bool isSelect)
        {
            // Example: SetIsSelect(true) on an unselected row marks it selected and raises the
            // IsSelect property change, but m_IsSelected_ChangedHandler is not called.
            m_IsMultiChangeItemsIsSelect = true;
            IsSelect = isSelect;
            m_IsMultiChangeItemsIsSelect = false;
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelect
        {
            get
            {
                return m_isSelect;
            }
            set
            {
                // Only a real change goes on; assigning the current value neither raises a change
                // nor calls the handler.
                if (m_isSelect != value)
                {
                    SetProperty(ref m_isSelect, value, "IsSelect");
                    // The handler gets this row as sender and a null AccountEventArg, so
                    // subscribers have to read the new state from the sender.
                    if (!m_IsMultiChangeItemsIsSelect && m_IsSelected_ChangedHandler != null)
                    {
                        m_IsSelected_ChangedHandler(this, null);
                    }
                }
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Private event behind the selection callback; filled only by AddEventHandler and cleared
        /// by Dispose.
        /// </summary>
        private event EventHandler<AccountEventArg> m_IsSelected_ChangedHandler;
        public void AddEventHandler(AccountEventType type, EventHandler<AccountEventArg> handler)
        {
            switch (type)
            {
                case AccountEventType.IsSelectEvent:
                    // The first handler is wrapped in a new delegate bound to its Invoke, and
                    // later ones are combined with +=. All registered subscribers are then called
                    // in registration order.
                    if (m_IsSelected_ChangedHandler == null)
                    {
                        m_IsSelected_ChangedHandler = handler.Invoke;
                    }
                    else
                    {
                        m_IsSelected_ChangedHandler += handler;
                    }
                    break;
                // Any other AccountEventType is ignored without error.
                default: break;
            }
        }

        #endregion

        #region IDisposable Members

        //释放内存资源
        public void Dispose()
        {
            // Runs managed cleanup, then SuppressFinalize so the finalizer no longer runs for this
            // object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping the handler list releases the references to subscribers. Selection
                // changes then notify nobody until AddEventHandler is called again.
                m_IsSelected_ChangedHandler = null;
            }
        }

        //析构函数
        ~DirectRepaymentVoucherAccount()
        {
            // The finalizer passes false, so it touches no managed state and leaves the handler
            // list alone.
            Dispose(false);
        }

        #endregion

        public override string ToString()
        {
            if (string.IsNullOrWhiteSpace(Product_Name) && string.IsNullOrWhiteSpace(ExchGroupName) && string.IsNullOrWhiteSpace(AssetAccoName))
            {
                // Example: product "P1", group "G1", account "A1" gives "P1-A1" when groups are
                // hidden and "P1-G1-A1" otherwise. A null name formats as empty text, for example
                // "P1-".
                if (WELVAVEX.Client.Commom.ConfigDataCenter.IsNotShowExchangeGroup)
                {
                    return string.Format("{0}-{1}", Product_Name, AssetAccoName);
                }
                else
                {
                    return string.Format("{0}-{1}-{2}", Product_Name, ExchGroupName, AssetAccoName);
                }
            }
            else
            {
                // Same two formats as above, again chosen only by IsNotShowExchangeGroup.
                if (WELVAVEX.Client.Commom.ConfigDataCenter.IsNotShowExchangeGroup)
                {
                    return string.Format("{0}-{1}", Product_Name, AssetAccoName);
                }
                else
                {
                    return string.Format("{0}-{1}-{2}", Product_Name, ExchGroupName, AssetAccoName);
                }
            }
        }
    }

}
