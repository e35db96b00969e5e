/*
 * Holds one account's identity, asset, position and order figures as view-model properties, each
 * stored through the base class's SetProperty under its own name, with a disposable list of
 * subscribers. Several setters derive other values as they go: quantity times price gives
 * OrderAmt, quantity times last price gives Holding_amt, and holding over NAV gives
 * Hold_nav_ratio. Direction sets a display string and eight calculation flags, and the allocation
 * type picks the parameter text and whether the editor shows. Outside code subscribes through
 * AddEventHandler to four change notifications, and guard flags keep the quantity and parameter
 * handlers from triggering each other in a loop. SetOrderQty and SetIsSelect change a value
 * without notifying, and Dispose drops every subscriber.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using System.Windows;
using Math = System.Math;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// One account row. Its setters keep order amount, holding value, holding ratio, display
    /// strings and calculation flags in step with the inputs they come from. Owners that attach
    /// handlers through AddEventHandler should call Dispose when the row is no longer used so those
    /// delegates are released.
    /// </summary>
    public class Account : WELVAVEX.ClientPlugin.LDViewModelBase, IDisposable
    {
        #region 属性|索引
        /// <summary>
        /// The float literal 0.0f widens to the double 0.
        /// </summary>
        private double _ProductNAV  = 0.0f;
        /// <summary>
        /// 当前产品净值
        /// </summary>
        public double ProductNAV
        {
            get { return _ProductNAV; }
            set
            {
                this.SetProperty(ref _ProductNAV, value, "ProductNAV");
            }
        }
        
        private double _AllAsset = 0.0f;
        public double AllAsset
        {
            get { return _AllAsset; }
            set
            {
                this.SetProperty(ref _AllAsset, value, "AllAsset");
            }
        }
        
        private int _Index;
        /// <summary>
        /// 序号
        /// </summary>
        public int Index
        {
            get { return _Index; }
            set 
            { 
                this.SetProperty(ref _Index,value, "Index"); 
            }
        }

        /// <summary>
        /// Defaults to 1, so the step is one unit until a caller sets another value.
        /// </summary>
        private int _OrderOtyMinUnit = 1;
        /// <summary>
        /// 委托数量调整最小单位
        /// </summary>
        public int OrderOtyMinUnit
        {
            get { return _OrderOtyMinUnit; }
            set { this.SetProperty(ref _OrderOtyMinUnit, value, "OrderOtyMinUnit"); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        private long ? _OrderQty = 0;
        /// <summary>
        /// Setting null is treated as setting 0, so _OrderQty never holds null. OrderPrice depends
        /// on this, because it reads _OrderQty.Value without a check.
        /// </summary>
        public long ? OrderQty
        {
            get { return _OrderQty; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }

                // Assigning the value already stored does nothing at all: OrderAmt is not
                // recomputed and no handler runs.
                if (value.Value != _OrderQty)
                {
                    this.SetProperty(ref _OrderQty, value, "OrderQty");
                    // The order amount is always quantity times the current price. For example,
                    // 300 at a price of 10.5 gives 3150. OrderPrice's setter performs the same
                    // multiplication, so changing either side keeps the amount current.
                    this.OrderAmt = (value.Value) * this.OrderPrice;

                    //判断差值判断需不需要事件通知
                    if (!m_IsMultiChangeItemsOrderQty && m_OrderQty_ChangedHandler != null)
                    {
                        // Skipped while SetOrderQty is running, so a batch update of many rows
                        // does not call the per-row quantity subscribers once for each row. The
                        // handler receives this account as sender and null arguments.
                        m_OrderQty_ChangedHandler(this, null);
                    }

                    //判断差值判断需不需要事件通知
                    if (m_IsNeedChangeOrderQty && m_OrderQtyToQtyParameter_ChangedHandler != null)
                    {
                        // m_IsNeedChangeQtyParameter is cleared for the length of the call. If the
                        // subscriber writes QtyParameter in response, that setter then does not
                        // call its own handler back, which would otherwise come back here and
                        // repeat without end.
                        m_IsNeedChangeQtyParameter = false;
                        m_OrderQtyToQtyParameter_ChangedHandler(this, null);
                        // Reset after the handler returns, so later direct edits of QtyParameter
                        // notify again.
                        m_IsNeedChangeQtyParameter = true;
                    }

                   
                }
            }
        }

        private bool _IsNumEnabled;
        /// <summary>
        /// 参数不可编辑
        /// </summary>
        public bool IsNumEnabled
        {
            get { return _IsNumEnabled; }
            private set { this.SetProperty(ref _IsNumEnabled, value, "IsNumEnabled"); }
        }

        private Visibility isParameterEdit;
        /// <summary>
        /// 输入框与按钮是否可见
        /// </summary>
        public Visibility IsParameterEdit
        {
            get { return isParameterEdit; }
            set
            {
                this.SetProperty(ref isParameterEdit, value, "IsParameterEdit");
            }
        }

        /// <summary>
        /// 数量参数
        /// </summary>
        private double ? _QtyParameter = 0;
        /// <summary>
        /// Like OrderQty, null becomes 0 here, so the stored parameter is never null once set
        /// through this property.
        /// </summary>
        public double ? QtyParameter
        {
            get { return _QtyParameter; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }

                // The change test compares the input before rounding. For example, 12.341 while
                // 12.34 is stored still counts as a change, is rounded to 12.34 and still calls
                // the handler.
                if (value.Value != _QtyParameter)
                {
                    // Rounds to two decimals through decimal, using Math.Round's default to-even
                    // rule for midpoints: 12.345 becomes 12.34 and 12.355 becomes 12.36. The cast
                    // to decimal throws for NaN, infinity or values outside decimal's range.
                    value = (double)Math.Round((decimal)value.Value, 2);
                    this.SetProperty(ref _QtyParameter, value, "QtyParameter");
                    // Reading StrQtyParameter rebuilds the display text from the new value and the
                    // allocation type. The getter also sets IsNumEnabled and IsParameterEdit. The
                    // result is then handed to the private setter, so the stored text and its name
                    // go through SetProperty together with the new parameter.
                    this.StrQtyParameter = this.StrQtyParameter;

                    //判断差值判断需不需要事件通知
                    if (m_IsNeedChangeQtyParameter && m_QtyParameter_ChangedHandler != null)
                    {
                        // This mirrors OrderQty. While the parameter subscriber runs,
                        // m_IsNeedChangeOrderQty is false, so a quantity it writes back does not
                        // call the quantity-to-parameter handler again. It is restored to true
                        // afterwards.
                        m_IsNeedChangeOrderQty = false;
                        m_QtyParameter_ChangedHandler(this, null);
                        m_IsNeedChangeOrderQty = true;
                    }                   
                }
            }
        }

        /// <summary>
        /// The stored text is only written through the private setter. Reads always recompute from
        /// StrQtyTypeInfo and QtyParameter instead of returning this field.
        /// </summary>
        private string _StrQtyParameter = "/";
        /// <summary>
        /// 查看实际生效的参数比例
        /// </summary>
        public string StrQtyParameter
        {
            // Each read also updates the editing state as a side effect. Changing StrQtyTypeInfo
            // alone does not redo this; it takes the next read of this property or the next
            // QtyParameter change.
            get
            {
                // "绝对数量" hides the editor and returns "/". "绝对金额" and "绝对保证金" show the editor and
                // add the suffix 万. Any other type, including the initial "/", shows the editor
                // and adds %, so a parameter of 5 reads "5%".
                switch (this.StrQtyTypeInfo)
                {
                    case "绝对数量":
                        this.IsNumEnabled = false;
                        this.IsParameterEdit = Visibility.Hidden;
                        return "/";

                    case "绝对金额":
                        this.IsNumEnabled = true;
                        this.IsParameterEdit = Visibility.Visible;
                        return this.QtyParameter.ToString() + "万";
                    case "绝对保证金":
                        this.IsNumEnabled = true;
                        this.IsParameterEdit = Visibility.Visible;
                        return this.QtyParameter.ToString() + "万";
                    default:
                        this.IsNumEnabled = true;
                        this.IsParameterEdit = Visibility.Visible;
                        return this.QtyParameter.ToString() + "%";
                }
            }
            private set { this.SetProperty(ref _StrQtyParameter, value, "StrQtyParameter"); }
        }

        private string _StrQtyTypeInfo = "/";
        /// <summary>
        /// 查看实际生效的参数分配方式
        /// </summary>
        public string StrQtyTypeInfo
        {
            get { return _StrQtyTypeInfo; }
            set { this.SetProperty(ref _StrQtyTypeInfo, value, "StrQtyTypeInfo"); }
        }

        /// <summary>
        /// 设置委托数量，控制虚拟滚动条重复刷新
        /// </summary>
        /// <param name="orderQty"></param>
        public void SetOrderQty(long orderQty)
        {
            // The flag is true only for this single assignment. The quantity is stored and
            // OrderAmt and the quantity-to-parameter handler still run; only
            // m_OrderQty_ChangedHandler is skipped.
            this.m_IsMultiChangeItemsOrderQty = true;
            this.OrderQty = orderQty;
            this.m_IsMultiChangeItemsOrderQty = false;
        }

        /// <summary>
        /// 融资维持担保比例(130%)：产品(单元)维持担保比例
        /// </summary>
        private double _FinaMarginLevel;
        public double FinaMarginLevel
        {
            get { return _FinaMarginLevel; }
            set { this.SetProperty(ref _FinaMarginLevel, value, "FinaMarginLevel"); }
        }

        /// <summary>
        /// 融券维持担保比例(140%)：交易类型：融券卖出，划出，卖券还款时用的一个比例值
        /// </summary>
        private double _LoanMarginLevel;
        public double LoanMarginLevel
        {
            get { return _LoanMarginLevel; }
            set { this.SetProperty(ref _LoanMarginLevel, value, "LoanMarginLevel"); }
        }

        /// <summary>
        /// 委托金额
        /// </summary>
        private double _OrderAmt;
        public double OrderAmt
        {
            get { return _OrderAmt; }
            private set 
            { 
                this.SetProperty(ref _OrderAmt, value, "OrderAmt"); 
            }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        private double _OrderPrice;
        /// <summary>
        /// Setting the price it already has is ignored. Otherwise the price is stored and the order
        /// amount is recomputed from the stored quantity.
        /// </summary>
        public double OrderPrice
        {
            get { return _OrderPrice; }
            set
            {
                if (_OrderPrice!=value)
                {
                    this.SetProperty(ref _OrderPrice, value, "OrderPrice");
                    // Reading .Value is safe here because OrderQty's setter turns null into 0 and
                    // the field starts at 0.
                    this.OrderAmt = (_OrderQty.Value)*value;
                }
            }
        }

        private double _assetChange;
        /// <summary>
        /// 资产变化量
        /// </summary>
        public double AssetChange
        {
            get { return _assetChange; }
            set
            {
                this.SetProperty(ref _assetChange, value, "AssetChange");
            }
        }

        private int _OperatorID;
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorID
        {
            get { return _OperatorID; }
            set
            {
                this.SetProperty(ref _OperatorID, value, "OperatorID");
            }
        }

        private int _Product_No;
        /// <summary>
        /// 产品编号
        /// </summary>
        public int Product_No
        {
            get { return _Product_No; }
            set
            {
                this.SetProperty(ref _Product_No, value, "Product_No");
            }
        }

        string _Product_Name = "";
        public string Product_Name
        {
            get
            {
                return _Product_Name;
            }
            set
            {
                this.SetProperty(ref _Product_Name, value, "Product_Name");
            }
        }

        private int _AssetAccoNo;
        /// <summary>
        /// 账户编号
        /// </summary>
        public int AssetAccoNo
        {
            get
            {
                return _AssetAccoNo;
            }
            set
            {
                this.SetProperty(ref _AssetAccoNo, value, "AssetAccoNo");
            }
        }

        private string _AssetAccoName;
        /// <summary>
        /// 账户名称
        /// </summary>
        public string AssetAccoName
        {
            get
            {
                return _AssetAccoName;
            }
            set
            {
                this.SetProperty(ref _AssetAccoName, value, "AssetAccoName");
            }
        }

        private int _Exch_group_No;
        /// <summary>
        /// 交易组编码
        /// </summary>
        public int Exch_group_No
        {
            get
            {
                return _Exch_group_No;
            }
            set
            {
                this.SetProperty(ref _Exch_group_No, value, "Exch_group_No");
            }
        }

        string _ExchGroupName = "";
        public string ExchGroupName
        {
            get
            {
                return _ExchGroupName;
            }
            set
            {
                this.SetProperty(ref _ExchGroupName, value, "ExchGroupName");
            }
        }


        /// <summary>
        /// Computed on every read from the configuration flag: the product name when exchange
        /// groups are hidden, otherwise the group name. No change name is sent for it when either
        /// source property changes.
        /// </summary>
        public string ExchShowName
        {
            get
            {
                if (ConfigDataCenter.IsNotShowExchangeGroup)
                {
                    return this.Product_Name;
                }

                return this.ExchGroupName;
            }
        }

        double _Comm_No_Limit_Price_Ratio;
        public double Comm_No_Limit_Price_Ratio
        {
            get
            {
                return _Comm_No_Limit_Price_Ratio;
            }
            set
            {
                this.SetProperty(ref _Comm_No_Limit_Price_Ratio, value, "Comm_No_Limit_Price_Ratio");
            }
        }

        /// <summary>
        /// A plain field used as a multiplier in the holding ratio. Changing it does not recompute
        /// Hold_nav_ratio; the new rate is only used at the next NAV or Holding_amt change.
        /// </summary>
        public double RMB_Rate = 1;

        /// <summary>
        /// 剩余资产
        /// </summary>
        private double _NAV;
        /// <summary>
        /// Setting the same NAV is ignored. A new NAV recomputes Hold_nav_ratio from the current
        /// holding value.
        /// </summary>
        public double NAV
        {
            get
            {
                return _NAV;
            }
            set
            {
                if (_NAV!=value)
                {
                    this.SetProperty(ref _NAV, value, "NAV");
                    // A NAV of 0 yields a ratio of 0 instead of dividing by zero. For example, a
                    // holding of 50000 at rate 1 and a NAV of 200000 gives 0.25.
                    this.Hold_nav_ratio = this.NAV == 0 ? 0 : this.Holding_amt * this.RMB_Rate / this.NAV;
                }
               
            }
        }

        /// <summary>
        /// 初始剩余资产
        /// </summary>
        private double _Begin_nav;
        public double BeginNAV
        {
            get
            {
                return _Begin_nav;
            }
            set
            {
                if (_Begin_nav!=value)
                {
                    this.SetProperty(ref _Begin_nav, value, "BeginNAV");
                }
               
            }
        }

        double _productFirstAsset = 0;
        /// <summary>
        /// 产品初始资产
        /// </summary>
        public double ProductFirstAsset
        {
            get { return _productFirstAsset; }
            set
            {
                this.SetProperty(ref _productFirstAsset, value, "ProductFirstAsset");
            }
        }

        /// <summary>
        /// YJ-初始评估净值资产
        /// </summary>
        private double _Begin_Evalu_Nav_Asset = 0;
        public double BeginEvaluNAVAsset
        {
            get { return _Begin_Evalu_Nav_Asset; }
            set
            {
                this.SetProperty(ref _Begin_Evalu_Nav_Asset, value, "BeginEvaluNAVAsset");
            }
        }

        /// <summary>
        /// YJ-当日评估净值资产
        /// </summary>
        private double _PD_Evalu_Nav_Asset = 0;
        public double PD_Evalu_Nav_Asset
        {
            get { return _PD_Evalu_Nav_Asset; }
            set
            {
                this.SetProperty(ref _PD_Evalu_Nav_Asset, value, "PD_Evalu_Nav_Asset");
            }
        }

        /// <summary>
        /// YJ-当日初始评估净值资产
        /// </summary>
        private double _PD_Begin_Evalu_Nav_Asset = 0;
        public double PD_Begin_Evalu_Nav_Asset
        {
            get { return _PD_Begin_Evalu_Nav_Asset; }
            set
            {
                this.SetProperty(ref _PD_Begin_Evalu_Nav_Asset, value, "PD_Begin_Evalu_Nav_Asset");
            }
        }

        /// <summary>
        /// 剩余可用
        /// </summary>
        private double _Available = 0;
        public double Available
        {
            get
            {
                return _Available;
            }
            set
            {
                if (_Available!=value)
                {
                    this.SetProperty(ref _Available, value, "Available");
                }
               
            }
        }

         /// <summary>
        /// 剩余可用暂冻
        /// </summary>
        private double _AvailableCommand = 0;
        public double AvailableCommand
        {
            get
            {
                return _AvailableCommand;
            }
            set
            {
                if (_AvailableCommand!=value)
                {
                    this.SetProperty(ref _AvailableCommand, value, "AvailableCommand");
                }
                
            }
        }

        /// <summary>
        /// 初始剩余可用
        /// </summary>
        private double _BeginAvailable;
        public double BeginAvailable
        {
            get
            {
                return _BeginAvailable;
            }
            set
            {
                if (_BeginAvailable!=value)
                {
                    this.SetProperty(ref _BeginAvailable, value, "BeginAvailable");
                }
                
            }
        }

        /// <summary>
        /// 初始剩余可用暂冻结
        /// </summary>
        private double _BeginAvailableCommand;
        public double BeginAvailableCommand
        {
            get
            {
                return _BeginAvailableCommand;
            }
            set
            {
                if (_BeginAvailableCommand!=value)
                {
                    this.SetProperty(ref _BeginAvailableCommand, value, "BeginAvailableCommand");
                }
                
            }
        }
            
        /// <summary>
        /// 初始金额
        /// </summary>
        private double _BeginAmt;
        public double BeginAmt
        {
            get
            {
                return _BeginAmt;
            }
            set
            {
                if (_BeginAmt!=value)
                {
                    this.SetProperty(ref _BeginAmt, value, "BeginAmt");
                }
            }
        }

        /// <summary>
        /// 交易码列表
        /// </summary>
        public List<WELVAVEX.Client.DataCenter.TradeCode> TradeCodes { get; set; }

        int _Exter_Comm_Flag;
        /// <summary>
        /// 额外佣金标志
        /// </summary>
        public int Exter_Comm_Flag
        {
            get
            {
                return _Exter_Comm_Flag;
            }
            set
            {
                this.SetProperty(ref _Exter_Comm_Flag, value, "Exter_Comm_Flag");
            }
        }

        /// <summary>
        /// 限价操作盘口实际价
        /// </summary>
        public double LimitActualPrice { get; set; }

        double _pdAllAsset;
        public double PdAllAsset 
        {
            get { return _pdAllAsset; } 
            set 
            {
                this.SetProperty(ref _pdAllAsset, value, "PdAllAsset");
            } 
        }

        /// <summary>
        /// 暂冻可用数量
        /// </summary>
        private double _Command_available_qty = 0;
        public double Command_available_qty
        {
            get { return _Command_available_qty; }
            set
            {
                if (_Command_available_qty != value)
                {
                    this.SetProperty(ref _Command_available_qty, value, "Command_available_qty");
                }

            }
        }

         /// <summary>
        /// 可用数量
        /// </summary>
        private double _Order_available_qty = 0;
        public double Order_available_qty
        {
            get { return _Order_available_qty; }
            set
            {
                if (_Order_available_qty != value)
                {
                    this.SetProperty(ref _Order_available_qty, value, "Order_available_qty");
                }

            }
        }

         /// <summary>
        /// 暂冻可用数量
        /// </summary>
        private double _Command_begin_available_qty = 0;
        public double Command_begin_available_qty
        {
            get { return _Command_begin_available_qty; }
            set
            {
                if (_Command_begin_available_qty != value)
                {
                    this.SetProperty(ref _Command_begin_available_qty, value, "Command_begin_available_qty");
                }

            }
        }

         /// <summary>
        /// 可用数量
        /// </summary>
        private double _Order_begin_available_qty = 0;
        public double Order_begin_available_qty
        {
            get { return _Order_begin_available_qty; }
            set
            {
                if (_Order_begin_available_qty != value)
                {
                    this.SetProperty(ref _Order_begin_available_qty, value, "Order_begin_available_qty");
                }

            }
        }

        /// <summary>
        /// 持仓数
        /// </summary>
        private double _Current_qty = 0;
        /// <summary>
        /// One end of a chain. A new quantity recomputes Holding_amt, and if that value changes,
        /// Holding_amt's setter recomputes Hold_nav_ratio.
        /// </summary>
        public double Current_qty
        {
            get { return _Current_qty; }
            set
            {
                if (_Current_qty != value)
                {
                    this.SetProperty(ref _Current_qty, value, "Current_qty");
                    // Multiplies by the current Last_Price. For example, 1000 shares at 12.5 give
                    // 12500; with no price set yet the result is 0.
                    this.Holding_amt = this.Current_qty * this.Last_Price;
                }

            }
        }


        /// <summary>
        /// 初始持仓数
        /// </summary>
        private double _Begin_qty = 0;
        public double Begin_qty
        {
            get { return _Begin_qty; }
            set
            {
                if (_Begin_qty != value)
                {
                    this.SetProperty(ref _Begin_qty, value, "Begin_qty");
                }

            }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        private double _Last_Price = 0;
        /// <summary>
        /// Same chain as Current_qty: a new price reprices the holding, which in turn updates the
        /// ratio.
        /// </summary>
        public double Last_Price
        {
            get { return _Last_Price; }
            set
            {
                if (_Last_Price != value)
                {
                    this.SetProperty(ref _Last_Price, value, "Last_Price");
                    this.Holding_amt = this.Current_qty * this.Last_Price;
                }

            }
        }

        /// <summary>
        /// 持仓市值
        /// </summary>
        private double _Holding_amt = 0;
        /// <summary>
        /// Set only when the product actually changes, so an unchanged holding value does not
        /// recompute the ratio.
        /// </summary>
        public double Holding_amt
        {
            get { return _Holding_amt; }
            set
            {
                if (_Holding_amt != value)
                {
                    this.SetProperty(ref _Holding_amt, value, "Holding_amt");
                    // Same formula and zero guard as in NAV's setter, so the ratio follows
                    // whichever of the two changed last.
                    this.Hold_nav_ratio = this.NAV == 0 ? 0 : this.Holding_amt * this.RMB_Rate / this.NAV;
                }

            }
        }

        /// <summary>
        /// 持仓净值占比
        /// </summary>
        private double _Hold_nav_ratio;
        public double Hold_nav_ratio
        {
            get { return _Hold_nav_ratio; }
            set
            {
                if (_Hold_nav_ratio != value)
                {
                    this.SetProperty(ref _Hold_nav_ratio, value, "Hold_nav_ratio");
                }

            }
        }

        /// <summary>
        /// 维持保证金
        /// </summary>
        private double _MaintainingGuaranteeRatio;
        public double MaintainingGuaranteeRatio
        {
            get { return _MaintainingGuaranteeRatio; }
            set
            {
                if (_MaintainingGuaranteeRatio != value)
                {
                    this.SetProperty(ref _MaintainingGuaranteeRatio, value, "MaintainingGuaranteeRatio");
                }
            }
        }

        /// <summary>
        /// 融资负债
        /// </summary>
        private double _FinancingLiabilities;
        public double FinancingLiabilities
        {
            get { return _FinancingLiabilities; }
            set
            {
                if (_FinancingLiabilities != value)
                {
                    this.SetProperty(ref _FinancingLiabilities, value, "FinancingLiabilities");
                }
            }
        }

        /// <summary>
        /// 融券负债
        /// </summary>
        private double _MarginDebt;
        public double MarginDebt
        {
            get { return _MarginDebt; }
            set
            {
                if (_MarginDebt != value)
                {
                    this.SetProperty(ref _MarginDebt, value, "MarginDebt");
                }
            }
        }

        /// <summary>
        /// 融券账户所属产品分配的保证金
        /// </summary>
        private double _FreeMargin;
        public double FreeMargin
        {
            get { return _FreeMargin; }
            set
            {
                if (_FreeMargin != value)
                {
                    this.SetProperty(ref _FreeMargin, value, "FreeMargin");
                }
            }
        }

        /// <summary>
        /// 融券账户保证金占用
        /// </summary>
        private double _AssetAccoFreeMargin;
        public double AssetAccoFreeMargin
        {
            get { return _AssetAccoFreeMargin; }
            set
            {
                if (_AssetAccoFreeMargin != value)
                {
                    this.SetProperty(ref _AssetAccoFreeMargin, value, "AssetAccoFreeMargin");
                }
            }
        }

        /// <summary>
        /// 融资负债是否参与计算
        /// </summary>
        private bool _IsRZFZ;
        public bool IsRZFZ
        {
            get { return _IsRZFZ; }
            set
            {
                this.SetProperty(ref _IsRZFZ, value, "IsRZFZ");
            }
        }

        /// <summary>
        /// 融券负债是否参与计算
        /// </summary>
        private bool _IsRQFZ;
        public bool IsRQFZ
        {
            get { return _IsRQFZ; }
            set
            {
                this.SetProperty(ref _IsRQFZ, value, "IsRQFZ");
            }
        }

        /// <summary>
        /// 融资保证金比例是否参与计算
        /// </summary>
        private bool _IsRZBZJBL;
        public bool IsRZBZJBL
        {
            get { return _IsRZBZJBL; }
            set
            {
                this.SetProperty(ref _IsRZBZJBL, value, "IsRZBZJBL");
            }
        }

        /// <summary>
        /// 融券保证金比例是否参与计算
        /// </summary>
        private bool _IsRQBZJBL;
        public bool IsRQBZJBL
        {
            get { return _IsRQBZJBL; }
            set
            {
                this.SetProperty(ref _IsRQBZJBL, value, "IsRQBZJBL");
            }
        }

        /// <summary>
        /// 可用保证金是否参与计算
        /// </summary>
        private bool _IsKYBZJ;
        public bool IsKYBZJ
        {
            get { return _IsKYBZJ; }
            set
            {
                this.SetProperty(ref _IsKYBZJ, value, "IsKYBZJ");
            }
        }

        /// <summary>
        /// 可卖数量是否参与计算
        /// </summary>
        private bool _IsKYSL;
        public bool IsKYSL
        {
            get { return _IsKYSL; }
            set
            {
                this.SetProperty(ref _IsKYSL, value, "IsKYSL");
            }
        }

        /// <summary>
        /// 可卖金额是否参与计算
        /// </summary>
        private bool _IsKYJE;
        public bool IsKYJE
        {
            get { return _IsKYJE; }
            set
            {
                this.SetProperty(ref _IsKYJE, value, "IsKYJE");
            }
        }

        /// <summary>
        /// 可用金额是否参与计算
        /// </summary>
        private bool _IsAKYJE;
        public bool IsAKYJE
        {
            get { return _IsAKYJE; }
            set
            {
                this.SetProperty(ref _IsAKYJE, value, "IsAKYJE");
            }
        }

        int _Direction;
        /// <summary>
        /// Stores the code, then derives StrDirection and resets all eight calculation flags from
        /// it. Every case assigns every flag, so none is left over from a previous direction.
        /// </summary>
        public int Direction
        {
            get
            {
                return _Direction;
            }
            set
            {
                // The code is stored before the flags are computed, so the switch below reads the
                // new value through the getter.
                this.SetProperty(ref _Direction, value, "Direction");

                //显示用的方向
                if (value == 1001 || value == 1002)
                {
                    // 1001 shows as "1" and 1002 shows as "2". Any other code shows as its own
                    // digits.
                    this.StrDirection = (value - 1000).ToString();
                }
                else
                {
                    // Every other code is shown unchanged, for example 7 as "7".
                    this.StrDirection = this.Direction.ToString();
                }

                // Cases 1, 5, 6, 7 and 8 each select a fixed flag set. Case 5 and the default set
                // the same flags (IsRZBZJBL and IsKYBZJ), so unlisted codes such as 1001 and 1002
                // behave like 5. Case 1 pairs IsRZBZJBL with IsAKYJE, 6 pairs IsRQBZJBL with
                // IsKYBZJ, 7 pairs IsRZFZ with IsKYSL, and 8 pairs IsRQFZ with IsKYJE.
                switch (this.Direction)
                {
                    case 1:
                        this.IsRZFZ = false;
                        this.IsRQFZ = false;
                        this.IsRZBZJBL = true;
                        this.IsRQBZJBL = false;
                        this.IsKYBZJ = false;
                        this.IsKYSL = false;
                        this.IsKYJE = false;
                        this.IsAKYJE = true;
                        break;
                    case 5:
                        this.IsRZFZ = false;
                        this.IsRQFZ = false;
                        this.IsRZBZJBL = true;
                        this.IsRQBZJBL = false;
                        this.IsKYBZJ = true;
                        this.IsKYSL = false;
                        this.IsKYJE = false;
                        this.IsAKYJE = false;
                        break;
                    case 6:
                        this.IsRZFZ = false;
                        this.IsRQFZ = false;
                        this.IsRZBZJBL = false;
                        this.IsRQBZJBL = true;
                        this.IsKYBZJ = true;
                        this.IsKYSL = false;
                        this.IsKYJE = false;
                        this.IsAKYJE = false;
                        break;
                    case 7:
                        this.IsRZFZ = true;
                        this.IsRQFZ = false;
                        this.IsRZBZJBL = false;
                        this.IsRQBZJBL = false;
                        this.IsKYBZJ = false;
                        this.IsKYSL = true;
                        this.IsKYJE = false;
                        this.IsAKYJE = false;
                        break;
                    case 8:
                        this.IsRZFZ = false;
                        this.IsRQFZ = true;
                        this.IsRZBZJBL = false;
                        this.IsRQBZJBL = false;
                        this.IsKYBZJ = false;
                        this.IsKYSL = false;
                        this.IsKYJE = true;
                        this.IsAKYJE = false;
                        break;
                    default:
                        this.IsRZFZ = false;
                        this.IsRQFZ = false;
                        this.IsRZBZJBL = true;
                        this.IsRQBZJBL = false;
                        this.IsKYBZJ = true;
                        this.IsKYSL = false;
                        this.IsKYJE = false;
                        this.IsAKYJE = false;
                        break;

                }

            }
        }

        /// <summary>
        /// Starts as "5" while _Direction starts at 0 and all flags start false. The text and flags
        /// only match the code after Direction has been assigned.
        /// </summary>
        private string _StrDirection = "5";
        public string StrDirection
        {
            get
            {
                return _StrDirection;
            }
            set
            {
                this.SetProperty(ref _StrDirection, value, "StrDirection");
            }
        }

        double _WeightRatio;
        public double WeightRatio
        {
            get { return _WeightRatio; }
            set
            {
                this.SetProperty(ref _WeightRatio, value, "WeightRatio");
            }
        }

        #endregion

        #region 事件模型

        /// <summary>
        /// 投资组合明细和主界面修改单个数量的事件
        /// </summary>
        private EventHandler<AccountEventArg> m_OrderQty_ChangedHandler;

        /// <summary>
        /// 点击三角可用处时，批量修改选中的查询集合
        /// </summary>
        private bool m_IsMultiChangeItemsOrderQty = false;

        /// <summary>
        /// IsSelect修改的事件
        /// </summary>
        private EventHandler<AccountEventArg> m_IsSelected_ChangedHandler;

        /// <summary>
        /// QtyParameter修改的事件
        /// </summary>
        private EventHandler<AccountEventArg> m_QtyParameter_ChangedHandler;
        /// <summary>
        /// Called from OrderQty's setter while m_IsNeedChangeOrderQty is true. It is paired with
        /// m_QtyParameter_ChangedHandler in the opposite direction.
        /// </summary>
        private EventHandler<AccountEventArg> m_OrderQtyToQtyParameter_ChangedHandler;

        /// <summary>
        /// 是否需要QtyParameter和OderQty相互影响
        /// </summary>
        private bool m_IsNeedChangeOrderQty = true;
        /// <summary>
        /// Cleared by OrderQty's setter while its quantity-to-parameter handler runs, so
        /// QtyParameter writes made during that call do not notify back.
        /// </summary>
        private bool m_IsNeedChangeQtyParameter = true;

        /// <summary>
        /// 点击三角可用处时，批量修改选中的查询集合
        /// </summary>
        private bool m_IsMultiChangeItemsIsSelect = false;
        #endregion

        #region 构造函数
        /// <summary>
        /// Copies the model's fields one by one; no handlers are attached yet, so the setters
        /// notify no subscribers here. The Margin* fields of the model feed Available,
        /// AvailableCommand, BeginAvailable and BeginAvailableCommand.
        /// </summary>
        public Account(AccountModel accountInfo, bool isSelect, bool isBuy, UnitGroupDetailModel ugdm = null)
        {
            this.OperatorID = accountInfo.OperatorID;
            this.Product_No = accountInfo.Product_No;
            this.Product_Name = accountInfo.Product_Name;
            this.AssetAccoNo = accountInfo.AssetAccoNo;
            this.AssetAccoName = accountInfo.AssetAccoName;
            this.Exch_group_No = accountInfo.Exch_group_No;
            this.ExchGroupName = accountInfo.ExchGroupName;
            this.Comm_No_Limit_Price_Ratio = accountInfo.Comm_No_Limit_Price_Ratio;
            // Holding_amt is still 0 at this point, so NAV's setter leaves Hold_nav_ratio at 0
            // whatever NAV is.
            this.NAV = accountInfo.NAV;
            this.BeginNAV = accountInfo.BeginNAV;
            this.BeginEvaluNAVAsset = accountInfo.BeginEvaluNAVAsset;
            this.ProductFirstAsset = accountInfo.ProductFirstAsset;
            this.PD_Evalu_Nav_Asset = accountInfo.PD_Evalu_Nav_Asset;
            this.PD_Begin_Evalu_Nav_Asset = accountInfo.PD_Begin_Evalu_Nav_Asset;
            this.Available = accountInfo.MarginAvailable;
            this.AvailableCommand = accountInfo.MarginAvailableCommand;
            this.BeginAvailable = accountInfo.MarginBeginAvailable;
            this.BeginAvailableCommand = accountInfo.MarginBeginAvailableCommand;
            this.BeginAmt = accountInfo.BeginAmt;
            this.TradeCodes = accountInfo.TradeCodes;
            this.Exter_Comm_Flag = accountInfo.Exter_Comm_Flag;
            this.LimitActualPrice = accountInfo.LimitActualPrice;
            // Goes through SetIsSelect so the initial selection is stored without the
            // selection-notification path.
            this.SetIsSelect(isSelect);
            //投资组合
            this.WeightRatio = ugdm == null ? 0 : ugdm.weight_ratio;
            this.AllAsset = accountInfo.AllAsset;
            this.ProductNAV = accountInfo.Pd_Nav;
        } 
        #endregion

        #region 方法
        /// <summary>
        /// 设置IsSelect
        /// </summary>
        /// <param name="isSelect"></param>
        public void SetIsSelect(bool isSelect)
        {
            // Same pattern as SetOrderQty: the flag is raised only around this one assignment, so
            // the value is stored without calling the selection subscribers.
            m_IsMultiChangeItemsIsSelect = true;
            this.IsSelect = isSelect;
            m_IsMultiChangeItemsIsSelect = false;
        }
        bool m_isSelect = false;

        /// <summary>
        /// 交易界面中选择单子
        /// </summary>
        public bool IsSelect
        {
            get
            {
                return m_isSelect;
            }
            set
            {
                // Assigning the current selection does nothing. A real change is stored and then
                // reported to subscribers unless SetIsSelect is running.
                if (m_isSelect!=value)
                {
                    this.SetProperty(ref m_isSelect, value, "IsSelect");

                    //判断差值判断需不需要事件通知
                    if (!m_IsMultiChangeItemsIsSelect && m_IsSelected_ChangedHandler != null)
                    {
                        // Subscribers get this account as sender and null arguments, as with every
                        // handler in this class.
                        m_IsSelected_ChangedHandler(this, null);
                    }
                }

            }
        }

        /// <summary>
        /// 外部事件挂载处理
        /// </summary>
        /// <param name="type"></param>
        /// <param name="handler"></param>
        public void AddEventHandler(AccountEventType type, EventHandler<AccountEventArg> handler)
        {
            // Each event type has its own delegate field, and a type with no case here is ignored.
            // The four branches share the same form.
            switch (type)
            {
                //交易界面和投资组合,修改数量事件
                case AccountEventType.OrderQtyEvent:
                    if (this.m_OrderQty_ChangedHandler == null)
                    {
                        // The first subscriber is stored as a delegate to its Invoke method
                        // instead of the handler itself. A null handler throws here, because
                        // Invoke is read from a null reference.
                        this.m_OrderQty_ChangedHandler = handler.Invoke;
                    }
                    else
                    {
                        // Further subscribers are combined and run in the order they were added;
                        // adding null at this point leaves the list unchanged.
                        this.m_OrderQty_ChangedHandler += handler;
                    }
                    break;

                //交易界面选择
                case AccountEventType.IsSelectEvent:
                    if (this.m_IsSelected_ChangedHandler == null)
                    {
                        this.m_IsSelected_ChangedHandler = handler.Invoke;
                    }
                    else
                    {
                        this.m_IsSelected_ChangedHandler += handler;
                    }
                    break;

                //交易界面和投资组合相互影响修改参数
                case AccountEventType.QtyParameterEvent:
                    if (this.m_QtyParameter_ChangedHandler == null)
                    {
                        this.m_QtyParameter_ChangedHandler = handler.Invoke;
                    }
                    else
                    {
                        this.m_QtyParameter_ChangedHandler += handler;
                    }
                    break;

                //交易界面和投资组合相互影响修改数量
                case AccountEventType.OrderQtyEvent2:
                    if (this.m_OrderQtyToQtyParameter_ChangedHandler == null)
                    {
                        this.m_OrderQtyToQtyParameter_ChangedHandler = handler.Invoke;
                    }
                    else
                    {
                        this.m_OrderQtyToQtyParameter_ChangedHandler += handler;
                    }
                    break;

                // Event types without a branch are dropped without an error.
                default: break;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// 对象释放
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization after an explicit Dispose means the finalizer does not run
            // later for an object already cleaned up.
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit path (disposing true) clears the four delegates, which drops this
        /// object's references to every subscriber. The finalizer path does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //清空所有的事件委托
                this.m_OrderQty_ChangedHandler = null;
                this.m_IsSelected_ChangedHandler = null;
                this.m_QtyParameter_ChangedHandler = null;
                this.m_OrderQtyToQtyParameter_ChangedHandler = null;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called, and passes false, so no state is changed during
        /// finalization.
        /// </summary>
        ~Account()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// 账户ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Whether or not the three names are blank, the result is the product and account
            // names joined by "-", with the exchange group name between them unless the
            // configuration hides groups. Null names format as empty text, so blank names give "-"
            // or "--".
            if (string.IsNullOrWhiteSpace(Product_Name) && string.IsNullOrWhiteSpace(ExchGroupName) && string.IsNullOrWhiteSpace(AssetAccoName))
            {
                if (ConfigDataCenter.IsNotShowExchangeGroup)
                {
                    // For example, product P1 and account A1 give "P1-A1".
                    return string.Format("{0}-{1}", Product_Name, AssetAccoName);
                }

                return string.Format("{0}-{1}-{2}", Product_Name, ExchGroupName, AssetAccoName);
            }

            // With groups shown, product P1, group G1 and account A1 give "P1-G1-A1".
            if (ConfigDataCenter.IsNotShowExchangeGroup)
            {
                return string.Format("{0}-{1}", Product_Name, AssetAccoName);
            }

            return string.Format("{0}-{1}-{2}", Product_Name, ExchGroupName, AssetAccoName);


        }

        #endregion

    }

    /// <summary>
    /// Event argument type for the four account notifications. It carries no data, and the setters
    /// in Account pass null in its place.
    /// </summary>
    public class AccountEventArg : EventArgs
    {
    }
}
