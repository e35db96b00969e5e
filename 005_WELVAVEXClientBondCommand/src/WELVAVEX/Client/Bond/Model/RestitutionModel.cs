/*
 * Holds one row for returning repurchase pledge securities. Each of the three constructors takes
 * identity numbers from a position record (ordinary position, trade position or a
 * StockPositionInfoModel) and looks up display names. The first two also copy the pledge code,
 * ratio and MinStep from the supplied StockCodeInfo. CalcImpawnQty adds the two available
 * quantities, trade_avail_qty and account_avail_qty, into Impawn_Qty, and the UpdateInfo overloads
 * refresh them. Each assignment to PutImpawnQty caps the entry at MaxValue (the smaller of
 * Impawn_Qty and AvaiLQty divided by ImpawnRatio), rounds it down to MinStep, sets
 * ConversionStandardStock and calls the callback set through GetExpandInfo. CompareTo orders rows
 * by group, then stock code.
 */
using System;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;

using WELVAVEX.Client.Contract;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;
namespace WELVAVEX.Client.Bond.Model
{
    /// <summary>
    /// 回购还券--数量
    /// </summary>
    public class RestitutionModel : BindableBase, IComparable<RestitutionModel>
    {
        #region 字段方法
        /// <summary>
        /// Public, so it can be set directly as well as through GetExpandInfo; it is called once at
        /// the end of every PutImpawnQty assignment.
        /// </summary>
        public Action<RestitutionModel> OnPutImpawnQtyChange;//领取修改值发生变化时调用该方法
        private double _Impawn_Qty;//质押券数量
        public string ImpawnCode = string.Empty; //质押券代码
        public int StockType;//证券类别
        public int ImpawnCodeNo; //质押券的代码编码
        private double _ConversionStandardStock = 0;
        private long? _putImpawnQty = 0;//委托端指定数量
        /// <summary>
        /// Shortfall amount; divided by ImpawnRatio it bounds how many pledge units can be entered.
        /// </summary>
        private double _AvaiLQty = 0;//资金不足为多少
        private long _MaxValue = 0;//输入数量的最大值

        /// <summary>
        /// 操作员
        /// </summary>
        private List<OperatorInfoModel> operatorList = new List<OperatorInfoModel>();
        /// <summary>
        /// 指定操作员
        /// </summary>
        private OperatorInfoModel selectedOperator;
        /// <summary>
        /// 是否需要指定操作员
        /// </summary>
        private bool needOperator = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="baseinfo"></param>
        public RestitutionModel(FuncpdsecuL_3_37Model baseinfo, StockCodeInfo stinfo)
        {
            // The ordinary-position record's impawn_qty becomes account_avail_qty. trade_avail_qty
            // stays 0, so Impawn_Qty equals impawn_qty after CalcImpawnQty.
            co_no = baseinfo.co_no;
            pd_no = baseinfo.pd_no;
            exch_group_no = baseinfo.exch_group_no;
            asset_acco_no = baseinfo.asset_acco_no;
            exch_no = baseinfo.exch_no;
            stock_acco_no = baseinfo.stock_acco_no;
            stock_code_no = baseinfo.stock_code_no;
            account_avail_qty = baseinfo.impawn_qty;



            // Lookups by number; a missing group, product or asset account leaves its name as an
            // empty string.
            var exch = DataToNoMap.Instance.GetExchGroupByNo(exch_group_no);
            var product = DataToNoMap.Instance.GetProductInfoByNo(pd_no);
            var asset = DataToNoMap.Instance.GetAssetAccountByNo(asset_acco_no);
            this.ExchGroupName = exch == null ? "" : exch.exch_group_name;
            this.ProductName = product == null ? "" : product.pd_name;
            this.AssetAccoName = asset == null ? "" : asset.asset_acco_name;

            if (stinfo != null)
            {
                ImpawnCode = stinfo.ImpawnCode;
                this.ImpawnRatio = stinfo.ImpawnRatio;
                ImpawnCodeNo = stinfo.ImpawnCodeNo;
                // A ratio of 0.9 is shown as "90%".
                this.StrImpawnRatio = ((this.ImpawnRatio) * 100).ToString("N0") + "%";
                this.StockName = stinfo == null ? "" : stinfo.StockName;
                this.StockCode = stinfo == null ? "" : stinfo.StockCode;
                this.StockType = stinfo == null ? 0 : stinfo.StockType;
                // Inside this block stinfo is never null, so the 10 fallback does not apply.
                // Without stinfo, MinStep stays 0 and PutImpawnQty skips the step rounding.
                this.MinStep = stinfo == null ? 10 : stinfo.MinUnit;
            }
            CalcImpawnQty();
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="baseinfo"></param>
        public RestitutionModel(FunctdsecuL_2_37Model baseinfo, StockCodeInfo stinfo)
        {
            // Same as the ordinary-position constructor, except that comm_reback_avail_qty fills
            // trade_avail_qty and account_avail_qty stays 0.
            co_no = baseinfo.co_no;
            pd_no = baseinfo.pd_no;
            exch_group_no = baseinfo.exch_group_no;
            asset_acco_no = baseinfo.asset_acco_no;
            exch_no = baseinfo.exch_no;
            stock_acco_no = baseinfo.stock_acco_no;
            stock_code_no = baseinfo.stock_code_no;
            trade_avail_qty = baseinfo.comm_reback_avail_qty;

            var exch = DataToNoMap.Instance.GetExchGroupByNo(exch_group_no);
            var product = DataToNoMap.Instance.GetProductInfoByNo(pd_no);
            var asset = DataToNoMap.Instance.GetAssetAccountByNo(asset_acco_no);
            this.ExchGroupName = exch == null ? "" : exch.exch_group_name;
            this.ProductName = product == null ? "" : product.pd_name;
            this.AssetAccoName = asset == null ? "" : asset.asset_acco_name;

            if (stinfo != null)
            {
                ImpawnCode = stinfo.ImpawnCode;
                this.ImpawnRatio = stinfo.ImpawnRatio;
                ImpawnCodeNo = stinfo.ImpawnCodeNo;
                this.StrImpawnRatio = ((this.ImpawnRatio) * 100).ToString("N0") + "%";
                this.StockName = stinfo == null ? "" : stinfo.StockName;
                this.StockCode = stinfo == null ? "" : stinfo.StockCode;
                this.StockType = stinfo == null ? 0 : stinfo.StockType;
                this.MinStep = stinfo == null ? 10 : stinfo.MinUnit;
            }
            CalcImpawnQty();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="baseinfo"></param>
        public RestitutionModel(StockPositionInfoModel baseinfo, StockCodeInfo stinfo)
        {
            // co_no is not set here and stays 0. Names come from the position record, and
            // StockName and StockCode are overwritten below when stinfo is given.
            pd_no = baseinfo.Product_No;
            exch_group_no = baseinfo.Exch_group_No;
            asset_acco_no = baseinfo.AssetAccoNo;
            exch_no = baseinfo.Exchange_no;
            stock_acco_no = baseinfo.StockAccountNo;
            stock_code_no = baseinfo.StockCodeNo;

            this.ExchGroupName = baseinfo.Exch_group_name;
            this.ProductName = baseinfo.Product_Name;
            this.AssetAccoName = baseinfo.Asset_account_name;
            this.StockName = baseinfo.Stock_name;
            this.StockCode = baseinfo.Stock_code;

            if (stinfo != null)
            {
                ImpawnCode = stinfo.ImpawnCode;
                this.ImpawnRatio = stinfo.ImpawnRatio;
                ImpawnCodeNo = stinfo.ImpawnCodeNo;
                this.StrImpawnRatio = ((this.ImpawnRatio) * 100).ToString("N0") + "%";
                this.StockName = stinfo == null ? "" : stinfo.StockName;
                this.StockCode = stinfo == null ? "" : stinfo.StockCode;
                this.StockType = stinfo == null ? 0 : stinfo.StockType;
                this.MinStep = stinfo == null ? 10 : stinfo.MinUnit;
            }

            // Computed directly rather than through CalcImpawnQty, and both available quantities
            // stay 0. Any later UpdateInfo or CalcImpawnQty therefore replaces it with their sum.
            // Example: Exep_Put_Impawn 1000 and Order_unfrozen_qty 200 give 800.
            Impawn_Qty = baseinfo.Exep_Put_Impawn - baseinfo.Order_unfrozen_qty;
        }

        /// <summary>
        /// 获取扩展信息
        /// </summary>
        /// <param name="action"></param>
        public void GetExpandInfo(Action<RestitutionModel> action)
        {
            // Keeps one callback; a later call replaces the earlier one.
            this.OnPutImpawnQtyChange = action;
        }

        /// <summary>
        /// 更新数量信息   普通仓
        /// </summary>
        /// <param name="newImpawnQty"></param>
        public void UpdateInfo(FuncpdsecuL_3_37Model newImpawnQty)
        {
            // Only the ordinary-position part changes; the entered PutImpawnQty is not rechecked
            // against the new total here.
            this.account_avail_qty = newImpawnQty.impawn_qty;
            CalcImpawnQty();
        }
        /// <summary>
        /// 更新数量信息  交易仓
        /// </summary>
        /// <param name="newImpawnQty"></param>
        public void UpdateInfo(FunctdsecuL_2_37Model newImpawnQty)
        {
            this.trade_avail_qty = newImpawnQty.comm_reback_avail_qty;
            CalcImpawnQty();
        }
        /// <summary>
        /// 切换资金账户
        /// </summary>
        /// <param name="newtraderqty"></param>
        public void UpdateInfo(double newtraderqty)
        {
            trade_avail_qty = newtraderqty;
            // This check runs before CalcImpawnQty, so the setter's MaxValue is still built from
            // the previous Impawn_Qty; the new total reaches Impawn_Qty only afterwards.
            if (PutImpawnQty > trade_avail_qty + account_avail_qty)
            {
                // The cast truncates fractions, e.g. 150.7 becomes 150, and the setter then also
                // applies MaxValue and MinStep.
                PutImpawnQty = (long)(trade_avail_qty + account_avail_qty);
            }
            CalcImpawnQty();
        }
        /// <summary>
        /// 更新数量信息
        /// </summary>
        /// <param name="newinfo"></param>
        public void UpdateInfo(RestitutionModel newinfo)
        {
            // Both parts are taken from the other row, and as in the overload above, the cap runs
            // before Impawn_Qty is recomputed.
            this.trade_avail_qty = newinfo.trade_avail_qty;
            this.account_avail_qty = newinfo.account_avail_qty;
            //重新选择用户时，判断一下输入的数量是否符合要求
            if (PutImpawnQty > trade_avail_qty + account_avail_qty)
            {
                PutImpawnQty = (long)(trade_avail_qty + account_avail_qty);
            }
            CalcImpawnQty();
        }

        /// <summary>
        /// 计算数量
        /// </summary>
        public void CalcImpawnQty()
        {
            // Example: 300 in the trade position plus 500 in the ordinary position gives 800.
            Impawn_Qty = trade_avail_qty + account_avail_qty;
        }

        /// <summary>
        /// 排序规则
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(RestitutionModel other)
        {
            int compare = 0;
            // Orders ascending by exch_group_no, then by stock_code_no; other must not be null.
            compare = exch_group_no - other.exch_group_no;
            if (compare == 0)
            {
                compare = stock_code_no - other.stock_code_no;
            }

            return compare;
        }


        #endregion

        #region 属性

        /// <summary>
        /// 公司
        /// </summary>
        public int co_no { get; set; }
        /// <summary>
        /// 产品
        /// </summary>
        public int pd_no { get; set; }
        /// <summary>
        /// 交易组编号
        /// </summary>
        public int exch_group_no { get; set; }
        /// <summary>
        /// 资金账户
        /// </summary>
        public int asset_acco_no { get; set; }
        /// <summary>
        /// 交易所
        /// </summary>
        public int exch_no { get; set; }
        /// <summary>
        /// 股票账户
        /// </summary>
        public int stock_acco_no { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        public int stock_code_no { get; set; }
        /// <summary>
        /// 交易仓位的可用
        /// </summary>
        public double trade_avail_qty { get; set; }
        /// <summary>
        /// 普通仓位的可用
        /// </summary>
        public double account_avail_qty { get; set; }
        /// <summary>
        /// 质押券数量
        /// </summary>
        public double Impawn_Qty
        {
            get { return _Impawn_Qty; }
            set
            {
                SetProperty(ref _Impawn_Qty, value);
            }
        }
        /// <summary>
        /// 操作员
        /// </summary>
        public List<OperatorInfoModel> OperatorList
        {
            get { return operatorList; }
            set { SetProperty(ref operatorList, value); }
        }
        /// <summary>
        /// 指定操作员
        /// </summary>
        public OperatorInfoModel SelectedOperator
        {
            get { return selectedOperator; }
            set { SetProperty(ref selectedOperator, value); }
        }
        /// <summary>
        /// 是否需要指定操作员
        /// </summary>
        public bool NeedOperator
        {
            get { return needOperator; }
            set { SetProperty(ref needOperator, value); }
        }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 交易组名称
        /// </summary>
        public string ExchGroupName { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get; set; }
        /// <summary>
        /// 资金账户名称
        /// </summary>
        public string AssetAccoName { get; set; }
        /// <summary>
        /// 质押折算率
        /// </summary>
        public double ImpawnRatio { get; set; }
        /// <summary>
        /// 质押折算率（百分比显示）
        /// </summary>
        public string StrImpawnRatio { get; set; }
        /// <summary>
        /// 委托端，（可操作的最大）
        /// </summary>
        public long? PutImpawnQty
        {
            get { return _putImpawnQty; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                //系零计算
                this.MaxValue = Math.Min((long)this.Impawn_Qty, (long)(AvaiLQty / ImpawnRatio));
                // A negative bound becomes 0, which then forces any positive entry to 0.
                this.MaxValue = MaxValue > 0 ? MaxValue : 0;
                //判断如果实际输入的数量，超过了最大值
                if (value > MaxValue)
                {
                    value = MaxValue;
                }
                // Rounds the local value toward zero, so no nested assignment happens. Continuing
                // the example, 700 is capped to 625 and then rounded to 620 with MinStep 10. A
                // negative entry such as -15 is not raised by the cap and becomes -10.
                if (MinStep != 0 && value % MinStep != 0)
                {
                    value = value - value % MinStep;

                }
                //确定转化成标准券的数量
                ConversionStandardStock = value.Value * this.ImpawnRatio;
                SetProperty(ref _putImpawnQty, value);
                if (OnPutImpawnQtyChange != null)
                {
                    OnPutImpawnQtyChange(this);
                }
            }
        }
        /// <summary>
        /// 标准券
        /// </summary>
        public double ConversionStandardStock
        {
            get { return _ConversionStandardStock; }
            set { SetProperty(ref _ConversionStandardStock, value); }
        }
        /// <summary>
        /// 资金不足多少
        /// </summary>
        public double AvaiLQty
        {
            get { return _AvaiLQty ; }
            set
            {
                // Without a positive ratio, MaxValue keeps its old value. The bound uses the
                // incoming value before it is stored, and the current PutImpawnQty is not
                // re-capped; the new bound applies at its next assignment.
                if (this.ImpawnRatio > 0)
                {
                    //系零计算
                    this.MaxValue = Math.Min((long)this.Impawn_Qty, (long)(value / ImpawnRatio));
                    this.MaxValue = MaxValue > 0 ? MaxValue : 0;
                }
                SetProperty(ref _AvaiLQty, value);
            }
        }
        /// <summary>
        /// 最小报生量
        /// </summary>
        public int MinStep { get; set;
        }
        /// <summary>
        /// 用户可以输入的最大值
        /// </summary>
        public long MaxValue
        {
            get { return _MaxValue; }
            set
            {
                // Only the PutImpawnQty and AvaiLQty setters recompute this bound; a change to
                // Impawn_Qty alone leaves it unchanged until one of them runs.
                SetProperty(ref _MaxValue , value);
            }
        }
        #endregion

    }

}
