/*
 * Wraps one liability detail record in a change-notifying view model whose properties copy fields
 * from a RzrqPosiLiabilityDetailInfoModel. The copying constructor fills every mapped property,
 * including the product, trading unit, account and security identity. Update later refreshes only
 * row_id and the deal, order, liability, repayment and remark values, leaving that identity as
 * first set. DealPrice is not copied but derived in both paths as DealAmt divided by DealQty.
 * Every property setter goes through Prism's SetProperty, so bound views hear of a value only when
 * it actually changes.
 */
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.Rzrq
{
    public class RzrqLiabilityDetailInfoModel : BindableBase
    {
        /// <summary>
        /// This is a public field, not a property, so a change to row_id raises no PropertyChanged
        /// notification; both the copying constructor and Update overwrite it from the source
        /// item's row_id.
        /// </summary>
        public ulong row_id;
        /// <summary>
        /// Leaves every property at its default: zero for numbers and null for strings, except
        /// ContraNo, which starts as an empty string.
        /// </summary>
        public RzrqLiabilityDetailInfoModel()
        { }

        /// <summary>
        /// Copies the source item field by field, so the item must not be null or the first member
        /// access throws NullReferenceException. Names differ across the mapping, e.g.
        /// asset_acco_no goes to AccountNo, debt_type to LiabilityType and intrst_base_amt to
        /// InterestAccumulation. Each assignment goes through a setter and raises PropertyChanged,
        /// though nothing can be subscribed yet during construction.
        /// </summary>
        public RzrqLiabilityDetailInfoModel(RzrqPosiLiabilityDetailInfoModel item)
        {
            this.row_id = item.row_id;
            this.AccountNo = item.asset_acco_no;
            this.Account = item.asset_acco_name;
            this.ExchangeGroup = item.exch_group_name;
            this.ExchangeGroupNo = item.exch_group_no;
            this.Product = item.pd_name;
            this.ProductNo = item.pd_no;
            this.StockCodeNo = item.stock_code_no;
            this.StockCode = item.stock_code;
            this.StockName = item.stock_name;
            this.ExchangeNo = item.exch_no;
            this.LiabilityType = item.debt_type;
            this.DealQty = item.strike_qty;
            this.DealAmt = item.strike_amt;
            // This must follow the DealQty and DealAmt assignments because it reads the just-set
            // properties. For example, strike_amt 10500 and strike_qty 1000 give a DealPrice of
            // 10.5. With strike_qty 0 the guard yields 0 instead of the infinity or NaN that
            // double division by zero would produce.
            this.DealPrice = DealQty == 0 ? 0 : this.DealAmt / this.DealQty;
            this.DealFee = item.strike_fee;
            this.OrderNo = item.debt_order_no;
            this.ReportNo = item.report_no;
            this.OrderDate = item.order_date;
            this.OrderTime = item.order_time;
            this.OrderDir = item.order_dir;
            this.OrderPrice = item.order_price;
            this.OrderQty = item.order_qty;
            this.LiabilityAmt = item.debt_amt;
            this.LiabilityQty = item.debt_qty;
            this.LiabilityFee = item.debt_fee;
            this.LiabilityInterest = item.debt_interest;
            this.InterestAccumulation = item.intrst_base_amt;
            this.PaidAmt = item.debt_return_amt;
            this.PaidQty = item.debt_return_qty;
            this.PaidInterest = item.return_interest_amt;
            this.LiabilityStatus = item.debt_status;
            this.RemarkInfo = item.remark_info;
        }

        /// <summary>
        /// Updates the existing object in place from a newer copy of the same record, so views
        /// bound to it see the new values. It does not touch ProductNo, Product, ExchangeGroupNo,
        /// ExchangeGroup, AccountNo, Account, StockCodeNo, StockCode, StockName, ExchangeNo,
        /// LiabilityType or ContraNo; those keep whatever the constructor or a caller set.
        /// Properties whose values are unchanged raise no notification.
        /// </summary>
        public void Update(RzrqPosiLiabilityDetailInfoModel item)
        {
            this.row_id = item.row_id;
            this.DealQty = item.strike_qty;
            this.DealAmt = item.strike_amt;
            // Uses the same derivation as the constructor and is likewise placed after DealQty and
            // DealAmt are refreshed; a quantity of 0 gives a price of 0.
            this.DealPrice = DealQty == 0 ? 0 : this.DealAmt / this.DealQty;
            this.DealFee = item.strike_fee;
            this.OrderNo = item.debt_order_no;
            this.ReportNo = item.report_no;
            this.OrderDate = item.order_date;
            this.OrderTime = item.order_time;
            this.OrderDir = item.order_dir;
            this.OrderPrice = item.order_price;
            this.OrderQty = item.order_qty;
            this.LiabilityAmt = item.debt_amt;
            this.LiabilityQty = item.debt_qty;
            this.LiabilityFee = item.debt_fee;
            this.LiabilityInterest = item.debt_interest;
            this.InterestAccumulation = item.intrst_base_amt;
            this.PaidAmt = item.debt_return_amt;
            this.PaidQty = item.debt_return_qty;
            this.PaidInterest = item.return_interest_amt;
            this.LiabilityStatus = item.debt_status;
            this.RemarkInfo = item.remark_info;
        }

        /// <summary>
        /// Starts as an empty string rather than null, and neither the constructor nor Update
        /// assigns it, so it changes only when a caller sets ContraNo directly.
        /// </summary>
        private string _ContraNo = "";
        public string ContraNo
        {
            get
            {
                return this._ContraNo;
            }
            set
            {
                // Prism's SetProperty stores the value and raises PropertyChanged for this
                // property only when the new value differs from the stored one; every property
                // below repeats this pattern.
                SetProperty(ref this._ContraNo, value);
            }
        }
        #region 基本信息

        // 产品代码
        private int _ProductNo;
        public int ProductNo
        {
            get
            {
                return this._ProductNo;
            }
            set
            {
                SetProperty(ref this._ProductNo, value);
            }
        }
        // 产品名称
        private string _Product;
        public string Product
        {
            get
            {
                return this._Product;
            }
            set
            {
                SetProperty(ref this._Product, value);
            }
        }

        // 交易单元代码
        private int _ExchangeGroupNo;
        public int ExchangeGroupNo
        {
            get
            {
                return this._ExchangeGroupNo;
            }
            set
            {
                SetProperty(ref this._ExchangeGroupNo, value);
            }
        }

        // 交易单元名称
        private string _ExchangeGroup;
        public string ExchangeGroup
        {
            get
            {
                return this._ExchangeGroup;
            }
            set
            {
                SetProperty(ref this._ExchangeGroup, value);
            }
        }

        // 交易账号代码
        private int _AccountNo;
        /// <summary>
        /// Filled from the source's asset_acco_no at construction and never refreshed by Update.
        /// </summary>
        public int AccountNo
        {
            get
            {
                return this._AccountNo;
            }
            set
            {
                SetProperty(ref this._AccountNo, value);
            }
        }
        // 交易账号
        private string _Account;
        public string Account
        {
            get
            {
                return this._Account;
            }
            set
            {
                SetProperty(ref this._Account, value);
            }
        }

        // 证券ID
        private int _StockCodeNo;
        public int StockCodeNo
        {
            get
            {
                return this._StockCodeNo;
            }
            set
            {
                SetProperty(ref this._StockCodeNo, value);
            }
        }

        // 证券代码
        private string _StockCode;
        public string StockCode
        {
            get
            {
                return this._StockCode;
            }
            set
            {
                SetProperty(ref this._StockCode, value);
            }
        }
        // 证券名称
        private string _StockName;
        public string StockName
        {
            get
            {
                return this._StockName;
            }
            set
            {
                SetProperty(ref this._StockName, value);
            }
        }

        // 交易市场
        private int _ExchangeNo;
        public int ExchangeNo
        {
            get
            {
                return this._ExchangeNo;
            }
            set
            {
                SetProperty(ref this._ExchangeNo, value);
            }
        }

        // 负债类型
        private int _LiabilityType;
        /// <summary>
        /// Copied from debt_type once, at construction; Update leaves it unchanged even if the
        /// source's type differs.
        /// </summary>
        public int LiabilityType
        {
            get
            {
                return this._LiabilityType;
            }
            set
            {
                SetProperty(ref this._LiabilityType, value);
            }
        }


        #endregion
        #region 成交信息
        // 成交数量
        private double _DealQty;
        public double DealQty
        {
            get
            {
                return this._DealQty;
            }
            set
            {
                SetProperty(ref this._DealQty, value);
            }
        }
        // 成交价格
        private double _DealPrice;
        /// <summary>
        /// Has a public setter, but the constructor and Update overwrite it with DealAmt / DealQty,
        /// so a value set directly lasts only until the next Update.
        /// </summary>
        public double DealPrice
        {
            get
            {
                return this._DealPrice;
            }
            set
            {
                SetProperty(ref this._DealPrice, value);
            }
        }

        // 成交金额
        private double _DealAmt;
        public double DealAmt
        {
            get
            {
                return this._DealAmt;
            }
            set
            {
                SetProperty(ref this._DealAmt, value);
            }
        }

        // 成交费用
        private double _DealFee;
        public double DealFee
        {
            get
            {
                return this._DealFee;
            }
            set
            {
                SetProperty(ref this._DealFee, value);
            }
        }
        #endregion
        #region 委托信息
        // 委托编码
        private int _OrderNo;
        /// <summary>
        /// Taken from debt_order_no both at construction and on each Update.
        /// </summary>
        public int OrderNo
        {
            get
            {
                return this._OrderNo;
            }
            set
            {
                SetProperty(ref this._OrderNo, value);
            }
        }

        // 申报编码
        private string _ReportNo;
        public string ReportNo
        {
            get
            {
                return this._ReportNo;
            }
            set
            {
                SetProperty(ref this._ReportNo, value);
            }
        }
        // 委托日期
        private int _OrderDate;
        /// <summary>
        /// OrderDate and OrderTime are copied as the integers the source holds, with no parsing or
        /// conversion here.
        /// </summary>
        public int OrderDate
        {
            get
            {
                return this._OrderDate;
            }
            set
            {
                SetProperty(ref this._OrderDate, value);
            }
        }
        // 委托时间
        private int _OrderTime;
        public int OrderTime
        {
            get
            {
                return this._OrderTime;
            }
            set
            {
                SetProperty(ref this._OrderTime, value);
            }
        }

        // 委托方向
        private int _OrderDir;
        public int OrderDir
        {
            get
            {
                return this._OrderDir;
            }
            set
            {
                SetProperty(ref this._OrderDir, value);
            }
        }

        // 委托价格
        private double _OrderPrice;
        public double OrderPrice
        {
            get
            {
                return this._OrderPrice;
            }
            set
            {
                SetProperty(ref this._OrderPrice, value);
            }
        }

        // 委托数量
        private double _OrderQty;
        public double OrderQty
        {
            get
            {
                return this._OrderQty;
            }
            set
            {
                SetProperty(ref this._OrderQty, value);
            }
        }
        #endregion
        #region 合约信息
        // 合约状态
        private int _LiabilityStatus;
        /// <summary>
        /// Copied from debt_status and refreshed by each Update, so a bound view sees status
        /// changes as they arrive.
        /// </summary>
        public int LiabilityStatus
        {
            get
            {
                return this._LiabilityStatus;
            }
            set
            {
                SetProperty(ref this._LiabilityStatus, value);
            }
        }


        // 负债金额
        private double _LiabilityAmt;
        /// <summary>
        /// Copied from debt_amt and refreshed on each Update together with LiabilityQty,
        /// LiabilityFee and LiabilityInterest.
        /// </summary>
        public double LiabilityAmt
        {
            get
            {
                return this._LiabilityAmt;
            }
            set
            {
                SetProperty(ref this._LiabilityAmt, value);
            }
        }

        // 负债数量
        private double _LiabilityQty;
        public double LiabilityQty
        {
            get
            {
                return this._LiabilityQty;
            }
            set
            {
                SetProperty(ref this._LiabilityQty, value);
            }
        }
        // 负债费用
        private double _LiabilityFee;
        public double LiabilityFee
        {
            get
            {
                return this._LiabilityFee;
            }
            set
            {
                SetProperty(ref this._LiabilityFee, value);
            }
        }
        // 负债利息
        private double _LiabilityInterest;
        public double LiabilityInterest
        {
            get
            {
                return this._LiabilityInterest;
            }
            set
            {
                SetProperty(ref this._LiabilityInterest, value);
            }
        }
        // 计息基数
        private double _InterestAccumulation;
        /// <summary>
        /// Holds the source's intrst_base_amt as is; nothing here recomputes it from LiabilityAmt
        /// or the paid values.
        /// </summary>
        public double InterestAccumulation
        {
            get
            {
                return this._InterestAccumulation;
            }
            set
            {
                SetProperty(ref this._InterestAccumulation, value);
            }
        }
        // 已还金额
        private double _PaidAmt;
        /// <summary>
        /// PaidAmt, PaidQty and PaidInterest come from debt_return_amt, debt_return_qty and
        /// return_interest_amt, and no remaining balance is computed from them here.
        /// </summary>
        public double PaidAmt
        {
            get
            {
                return this._PaidAmt;
            }
            set
            {
                SetProperty(ref this._PaidAmt, value);
            }
        }

        // 已还数量
        private double _PaidQty;
        public double PaidQty
        {
            get
            {
                return this._PaidQty;
            }
            set
            {
                SetProperty(ref this._PaidQty, value);
            }
        }
        // 已还利息
        private double _PaidInterest;
        public double PaidInterest
        {
            get
            {
                return this._PaidInterest;
            }
            set
            {
                SetProperty(ref this._PaidInterest, value);
            }
        }

        // 备注
        private string _RemarkInfo;
        /// <summary>
        /// Copied from remark_info and refreshed by Update, so it is null whenever the source's
        /// value is null.
        /// </summary>
        public string RemarkInfo
        {
            get
            {
                return this._RemarkInfo;
            }
            set
            {
                SetProperty(ref this._RemarkInfo, value);
            }
        }

        #endregion

    }
}
