/*
 * Holds one security position as a bindable Prism model, built from one of three source records
 * plus an optional StockCodeInfo that supplies the ratio, codes and lot size. Quantities arrive
 * through the constructors and UpdateInfo overloads, and CalcImpawnQty sums the two available
 * quantities into Impawn_Qty. The PutImpawnQty setter clamps and rounds the entered amount against
 * Impawn_Qty, AvaiLQty and ImpawnRatio, then derives ConversionStandardStock from it. After each
 * assignment it invokes the callback registered through GetExpandInfo with this instance.
 * CompareTo orders rows by exchange group, then by stock code number.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Model;
using System.Linq;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.ContractCode;


namespace WELVAVEX.Client.Bond.Model
{
    /// <summary>
    /// 替代补退货模型
    /// </summary>
    public class RestitutionModel : BindableBase, IComparable<RestitutionModel>
    {
        /// <summary>
        /// Invoked by the PutImpawnQty setter with this instance after every assignment, even when
        /// the value did not change, and skipped when null.
        /// </summary>
        public Action<RestitutionModel> OnPutImpawnQtyChange;

        #region 属性

        /// <summary>
        /// 公司编号
        /// </summary>
        public int co_no { set; get; }

        /// <summary>
        /// 交易品种
        /// </summary>
        public int pd_no { set; get; }

        /// <summary>
        /// 交易组
        /// </summary>
        public int exch_group_no { set; get; }

        /// <summary>
        /// 资产账户
        /// </summary>
        public int asset_acco_no { set; get; }

        /// <summary>
        /// 交易所编号
        /// </summary>
        public int exch_no { set; get; }

        /// <summary>
        /// 证券帐号编号
        /// </summary>
        public int stock_acco_no { set; get; }

        /// <summary>
        /// 证券代码编号
        /// </summary>
        public int stock_code_no { set; get; }
        /// <summary>
        /// Stays an empty string unless a StockCodeInfo is passed to a constructor.
        /// </summary>
        public string ImpawnCode = string.Empty;
        public int StockType;

        /// <summary>
        /// 交收可用量
        /// </summary>
        public double trade_avail_qty
        { set; get; }
        /// <summary>
        /// 交易可发量
        /// </summary>
        public double account_avail_qty
        { set; get; }
        /// <summary>
        /// Upper bound for PutImpawnQty. CalcImpawnQty sets it to trade_avail_qty plus
        /// account_avail_qty, except in the position-based constructor.
        /// </summary>
        private double _Impawn_Qty;
        /// <summary>
        /// 交易总数
        /// </summary>
        public double Impawn_Qty
        {
            get { return _Impawn_Qty; }
            set { this.SetProperty(ref _Impawn_Qty, value); }
        }

        /// <summary>
        /// 交易品种名称
        /// </summary>
        public string ProductName { set; get; }
        /// <summary>
        /// 交易组名称
        /// </summary>
        public string ExchGroupName { set; get; }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { set; get; }
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { set; get; }
        /// <summary>
        /// 资产账户
        /// </summary>
        public string AssetAccoName { set; get; }

        /// <summary>
        /// Multiplier from a quantity to standard stock, copied from StockCodeInfo. It stays 0
        /// without one, and AvaiLQty then leaves MaxValue untouched.
        /// </summary>
        public double ImpawnRatio
        { set; get; }
        public string StrImpawnRatio
        { set; get; }
        /// <summary>
        /// Starts at 0, and the setter turns null into 0, so the getter's Value access always finds
        /// a value.
        /// </summary>
        private long? _putImpawnQty = 0;
        public long? PutImpawnQty
        {
            get { return Math.Max(0, _putImpawnQty.Value); }
            set
            {
                if (value == null)
                    value = 0;
                // The cap is the smaller of Impawn_Qty and the number of units AvaiLQty covers at
                // ImpawnRatio, each truncated to whole units. Example: Impawn_Qty 5000, AvaiLQty
                // 300 and ImpawnRatio 0.5 give min(5000, 600) = 600, so an entry of 750 becomes
                // 600.
                MaxValue = Math.Min((long)Impawn_Qty, (long)(AvaiLQty / ImpawnRatio));
                // A negative result, such as from a negative AvaiLQty, floors the cap at 0, which
                // then forces any entry down to 0.
                MaxValue = MaxValue > 0 ? MaxValue : 0;
                if (value > MaxValue)
                    value = MaxValue;
                // Rounds down to a whole lot rather than up, so the result never exceeds MaxValue.
                // Example: MinStep 100 and value 3050 give 3000. A MinStep of zero skips the rounding,
                // and MinStep stays zero when no StockCodeInfo was supplied.
                if (MinStep > 0 && value % MinStep != 0)
                {
                    value = (value - value % MinStep);
                }
                // Derived from the already clamped and rounded value, so with ImpawnRatio 0.5 an
                // entry settled at 600 yields 300 standard stock.
                ConversionStandardStock = value.Value * ImpawnRatio;
                this.SetProperty(ref _putImpawnQty, value);
                //自动计算折换标准券数量
                if (OnPutImpawnQtyChange != null)
                {
                    this.OnPutImpawnQtyChange(this);
                }
            }
        }

        public int ImpawnCodeNo;
        public double ConversionStandardStock
        {
            get { return _ConversionStandardStock; }
            set { this.SetProperty(ref _ConversionStandardStock, value); }
        }

        private double _ConversionStandardStock;
        private double _AvaiLQty;
        /// <summary>
        /// Setting it recomputes MaxValue with the same formula as the PutImpawnQty setter, but
        /// only when ImpawnRatio is positive. It does not re-clamp an already entered PutImpawnQty.
        /// </summary>
        public double AvaiLQty
        {
            get { return _AvaiLQty; }
            set
            {
                //计算
                if (ImpawnRatio > 0)
                {
                    MaxValue = Math.Min((long)Impawn_Qty, (long)(value / this.ImpawnRatio));
                    MaxValue = MaxValue > 0 ? MaxValue : 0;
                }
                this.SetProperty(ref _AvaiLQty, value);
            }
        }

        public int MinStep { set; get; }

        private long _MaxValue;
        /// <summary>
        /// Recomputed whenever PutImpawnQty or AvaiLQty is set. The getter reports 0 for any
        /// negative stored value.
        /// </summary>
        public long MaxValue
        {
            get { return Math.Max(0, _MaxValue); }
            set { this.SetProperty(ref _MaxValue, value); }
        }

        /// <summary>
        /// Copied from StockCodeInfo.MaxQty, with the cast dropping any fraction. The clamping in
        /// PutImpawnQty does not consult it.
        /// </summary>
        public long MaxQty
        {
            get;
            set;
        }


        #endregion


        /// <summary>
        /// Fills account_avail_qty from impawn_qty and leaves trade_avail_qty at 0, so Impawn_Qty
        /// starts equal to that quantity. Names come from DataToNoMap lookups and fall back to
        /// empty strings when a lookup returns null. Without stinfo, ImpawnRatio and MinStep stay 0
        /// and StrImpawnRatio stays null.
        /// </summary>
        public RestitutionModel(FuncpdsecuL_3_37Model baseinfo, StockCodeInfo stinfo)
        {
            co_no = baseinfo.co_no;
            pd_no = baseinfo.pd_no;
            exch_group_no = baseinfo.exch_group_no;
            asset_acco_no = baseinfo.asset_acco_no;
            exch_no = baseinfo.exch_no;
            stock_acco_no = baseinfo.stock_acco_no;
            stock_code_no = baseinfo.stock_code_no;
            this.account_avail_qty = baseinfo.impawn_qty;

            //交易组
            ExchGroupInfoDatasModel exchgroupnamemodel = DataToNoMap.Instance.GetExchGroupByNo(exch_group_no);
            ProductInfoDataModel productnamemodel = DataToNoMap.Instance.GetProductInfoByNo(pd_no);
            AssetInfoModel assetnamemodel = DataToNoMap.Instance.GetAssetAccountByNo(asset_acco_no);

            ExchGroupName = exchgroupnamemodel == null ? "" : exchgroupnamemodel.exch_group_name;
            ProductName = productnamemodel == null ? "" : productnamemodel.pd_name;
            AssetAccoName = assetnamemodel == null ? "" : assetnamemodel.asset_acco_name;
            if (stinfo != null)
            {
                ImpawnCode = stinfo.ImpawnCode;
                ImpawnRatio = stinfo.ImpawnRatio;
                ImpawnCodeNo = stinfo.ImpawnCodeNo;
                // Formats the ratio as a whole percent, so 0.5 becomes 50%.
                StrImpawnRatio = (ImpawnRatio * 100).ToString("N0") + "%";
                StockName = stinfo == null ? "" : stinfo.StockName;
                StockCode = stinfo == null ? "" : stinfo.StockCode;
                StockType = stinfo == null ? 0 : stinfo.StockType;
                MinStep = stinfo == null ? 10 : stinfo.MinUnit;
                MaxQty = (long)stinfo.MaxQty;
            }
            CalcImpawnQty();
        }

        /// <summary>
        /// Mirrors the previous constructor, but fills trade_avail_qty from trade_reback_avail_qty
        /// and leaves account_avail_qty at 0.
        /// </summary>
        public RestitutionModel(FunctdsecuL_2_37Model baseinfo, StockCodeInfo stinfo)
        {
            co_no = baseinfo.co_no;
            pd_no = baseinfo.pd_no;
            exch_group_no = baseinfo.exch_group_no;
            asset_acco_no = baseinfo.asset_acco_no;
            exch_no = baseinfo.exch_no;
            stock_acco_no = baseinfo.stock_acco_no;
            stock_code_no = baseinfo.stock_code_no;
            this.trade_avail_qty = baseinfo.trade_reback_avail_qty;

            //交易组
            ExchGroupInfoDatasModel exchgroupnamemodel = DataToNoMap.Instance.GetExchGroupByNo(exch_group_no);
            ProductInfoDataModel productnamemodel = DataToNoMap.Instance.GetProductInfoByNo(pd_no);
            AssetInfoModel assetnamemodel = DataToNoMap.Instance.GetAssetAccountByNo(asset_acco_no);

            ExchGroupName = exchgroupnamemodel == null ? "" : exchgroupnamemodel.exch_group_name;
            ProductName = productnamemodel == null ? "" : productnamemodel.pd_name;
            AssetAccoName = assetnamemodel == null ? "" : assetnamemodel.asset_acco_name;
            if (stinfo != null)
            {
                ImpawnCode = stinfo.ImpawnCode;
                ImpawnRatio = stinfo.ImpawnRatio;
                ImpawnCodeNo = stinfo.ImpawnCodeNo;
                StrImpawnRatio = (ImpawnRatio * 100).ToString("N0") + "%";
                StockName = stinfo == null ? "" : stinfo.StockName;
                StockCode = stinfo == null ? "" : stinfo.StockCode;
                StockType = stinfo == null ? 0 : stinfo.StockType;
                MinStep = stinfo == null ? 10 : stinfo.MinUnit;
                MaxQty = (long)stinfo.MaxQty;
            }
            CalcImpawnQty();
        }
        /// <summary>
        /// Takes names directly from the position record rather than looking them up. co_no is not
        /// set and stays 0, and StockName and StockCode are overwritten when stinfo is present.
        /// </summary>
        public RestitutionModel(StockPositionInfoModel baseinfo, StockCodeInfo stinfo)
        {
            pd_no = baseinfo.Product_No;
            exch_group_no = baseinfo.Exch_group_No;
            asset_acco_no = baseinfo.AssetAccoNo;
            exch_no = baseinfo.Exchange_no;
            stock_acco_no = baseinfo.StockAccountNo;
            stock_code_no = baseinfo.StockCodeNo;

            ExchGroupName = baseinfo.Exch_group_name;
            ProductName = baseinfo.Product_Name;
            AssetAccoName = baseinfo.Asset_account_name;

            StockName = baseinfo.Stock_name;
            StockCode = baseinfo.Stock_code;
            if (stinfo != null)
            {
                ImpawnCode = stinfo.ImpawnCode;
                ImpawnRatio = stinfo.ImpawnRatio;
                ImpawnCodeNo = stinfo.ImpawnCodeNo;
                StrImpawnRatio = (ImpawnRatio * 100).ToString("N0") + "%";
                StockName = stinfo == null ? "" : stinfo.StockName;
                StockCode = stinfo == null ? "" : stinfo.StockCode;
                StockType = stinfo == null ? 0 : stinfo.StockType;
                MinStep = stinfo == null ? 10 : stinfo.MinUnit;
                MaxQty = (long)stinfo.MaxQty;
            }
            // Set directly instead of through CalcImpawnQty, so both available quantities stay 0
            // and any later UpdateInfo call replaces this value with their sum. Example:
            // Exep_Put_Impawn 1000 and Order_unfrozen_qty 200 give 800.
            Impawn_Qty = baseinfo.Exep_Put_Impawn - baseinfo.Order_unfrozen_qty;
        }

        /// <summary>
        /// 获取可扩展属性
        /// </summary>
        public void GetExpandInfo(Action<RestitutionModel> action)
        {
            // Assignment replaces any earlier callback, so only the last registered action is
            // notified.
            this.OnPutImpawnQtyChange = action;
        }

        /// <summary>
        /// Refreshes only account_avail_qty and recomputes Impawn_Qty. Neither this overload nor
        /// the next one re-clamps an already entered PutImpawnQty.
        /// </summary>
        public void UpdateInfo(FuncpdsecuL_3_37Model newImpawnQty)
        {
            account_avail_qty = newImpawnQty.impawn_qty;

            CalcImpawnQty();
        }
        public void UpdateInfo(FunctdsecuL_2_37Model newImpawnQty)
        {
            trade_avail_qty = newImpawnQty.trade_reback_avail_qty;

            CalcImpawnQty();
        }
        /// <summary>
        /// Lowers PutImpawnQty when it exceeds the new combined available quantity, then recomputes
        /// Impawn_Qty.
        /// </summary>
        public void UpdateInfo(double newtraderqty)
        {
            trade_avail_qty = newtraderqty;

            //交收可用发生变化 这里加逻辑 判断是否需要调整补退货数量
            if (PutImpawnQty > (trade_avail_qty + account_avail_qty))
            {
                // Runs before CalcImpawnQty, so the setter still clamps against the previous
                // Impawn_Qty. Example: PutImpawnQty 800 with trade 300 and account 200 assigns
                // 500, which the setter then caps by MaxValue and rounds down to MinStep.
                PutImpawnQty = (long)(trade_avail_qty + account_avail_qty);
            }

            CalcImpawnQty();
        }
        /// <summary>
        /// Copies both available quantities from another row, then applies the same downward
        /// adjustment and recomputation as the previous overload.
        /// </summary>
        public void UpdateInfo(RestitutionModel newinfo)
        {
            trade_avail_qty = newinfo.trade_avail_qty;
            account_avail_qty = newinfo.account_avail_qty;

            //交收可用发生变化 这里加逻辑 判断是否需要调整补退货数量
            if (PutImpawnQty > (trade_avail_qty + account_avail_qty))
            {
                PutImpawnQty = (long)(trade_avail_qty + account_avail_qty);
            }

            CalcImpawnQty();
        }

        /// <summary>
        /// Sums the two quantities, so 300 and 200 give 500. It does not touch PutImpawnQty or
        /// MaxValue.
        /// </summary>
        public void CalcImpawnQty()
        {
            Impawn_Qty = trade_avail_qty + account_avail_qty;
        }

        /// <summary>
        /// Returns the difference of exch_group_no, falling back to stock_code_no on a tie, and
        /// other must not be null. Example: groups 3 and 5 give -2, so this row sorts first.
        /// </summary>
        public int CompareTo(RestitutionModel other)
        {
            int num = 0;
            //按交易组排
            num = exch_group_no - other.exch_group_no;
            if (num == 0)
            {
                num = stock_code_no - other.stock_code_no;
            }
            return num;
        }

        /// <summary>
        /// Starts as an empty list, while SelectedOperator starts null and NeedOperator starts
        /// true.
        /// </summary>
        private List<OperatorInfoModel> operatorList = new List<OperatorInfoModel>();
        private OperatorInfoModel selectedOperator;
        private bool needOperator = true;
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
    }
}
