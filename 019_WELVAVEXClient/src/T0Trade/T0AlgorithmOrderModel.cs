/*
 * Holds one editable T0 algorithm order row built from a T0SourceModel: product, asset account,
 * channel group, contract, quantity limits, current long and short quantities, last price and the
 * exchange's non-trading dates. Each property raises change notification through SetProperty, so a
 * bound form refreshes when any value changes. The constructor copies the identifiers from the
 * source item and derives a default order quantity from the smaller of the buy and sell available
 * quantities, rounded down to a multiple of 100. If that rounds to nothing, it falls back to the
 * source stock quantity. SendId, OrderMsg and ReturnFlag are not set by the constructor and are
 * left to the code that sends the order.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.T0Trade
{
    /// <summary>
    /// Prism's BindableBase.SetProperty assigns the field and raises PropertyChanged only when the
    /// new value differs from the old one.
    /// </summary>
    public class T0AlgorithmOrderModel : BindableBase
    {
        private int _Product_No = 0;
        /// <summary>
        /// 产品编号
        /// </summary>
        public int Product_No
        {
            get { return _Product_No; }
            set { SetProperty(ref _Product_No, value); }
        }

        private string _Product_name = string.Empty;
        /// <summary>
        /// 产品名称
        /// </summary>
        public string Product_Name
        {
            get { return _Product_name; }
            set { SetProperty(ref _Product_name, value); }
        }

        private int _Exch_group_No = 0;
        /// <summary>
        /// 交易通道组编号
        /// </summary>
        public int Exch_group_No
        {
            get { return _Exch_group_No; }
            set { SetProperty(ref _Exch_group_No, value); }
        }

        private string _Exch_group_name = string.Empty;
        /// <summary>
        /// 交易通道组名称
        /// </summary>
        public string Exch_group_name
        {
            get { return _Exch_group_name; }
            set { SetProperty(ref _Exch_group_name, value); }
        }

        private int _Asset_account_No = 0;
        /// <summary>
        /// 资金账户编号
        /// </summary>
        public int Asset_account_No
        {
            get { return _Asset_account_No; }
            set { SetProperty(ref _Asset_account_No, value); }
        }

        private string _Asset_account_Name = string.Empty;
        /// <summary>
        /// 资金账户名称
        /// </summary>
        public string Asset_account_Name
        {
            get { return _Asset_account_Name; }
            set { SetProperty(ref _Asset_account_Name, value); }
        }

        private int _StockCodeNo = 0;
        /// <summary>
        /// 品种编号
        /// </summary>
        public int StockCodeNo
        {
            get { return _StockCodeNo; }
            set { SetProperty(ref _StockCodeNo, value); }
        }

        private string _StockCode = string.Empty;
        /// <summary>
        /// 合约代码
        /// </summary>
        public string StockCode
        {
            get { return _StockCode; }
            set { SetProperty(ref _StockCode, value); }
        }

        private string _StockName = string.Empty;
        /// <summary>
        /// 合约名称
        /// </summary>
        public string StockName
        {
            get { return _StockName; }
            set { SetProperty(ref _StockName, value); }
        }

        private int _ExchNo = 0;
        /// <summary>
        /// 交易所编号
        /// </summary>
        public int ExchNo
        {
            get { return _ExchNo; }
            set { SetProperty(ref _ExchNo, value); }
        }

        /// <summary>
        /// Also used as the upper bound: the constructor sets MaxQty to the same source stock
        /// quantity.
        /// </summary>
        private double _SourceAvailableQty = 0;
        /// <summary>
        /// 可卖手数
        /// </summary>
        public double SourceAvailableQty
        {
            get { return _SourceAvailableQty; }
            set { SetProperty(ref _SourceAvailableQty, value); }
        }
        /// <summary>
        /// 订单手数
        /// </summary>
        private double _OrderQty = 0;
        /// <summary>
        /// Defaults to a multiple of 100 derived in the constructor, or to the whole source stock
        /// quantity when that multiple is zero or negative.
        /// </summary>
        public double OrderQty
        {
            get { return _OrderQty; }
            set { SetProperty(ref _OrderQty, value); }
        }

        /// <summary>
        /// Copied from the contract information carried by the source item (item.StockInfo).
        /// </summary>
        private double _MinQty = 0;
        public double MinQty
        {
            get { return _MinQty; }
            set { SetProperty(ref _MinQty, value); }
        }

        private double _MaxQty = 0;
        public double MaxQty
        {
            get { return _MaxQty; }
            set { SetProperty(ref _MaxQty, value); }
        }

        /// <summary>
        /// Copied from item.StockInfo together with MinQty.
        /// </summary>
        private int _MinUnit = 0;
        public int MinUnit
        {
            get { return _MinUnit; }
            set { SetProperty(ref _MinUnit, value); }
        }

        /// <summary>
        /// Starts as an empty collection so a binding never sees null before the constructor
        /// replaces it with the exchange's dates.
        /// </summary>
        private ObservableCollection<DateTime> _BlackoutDates = new ObservableCollection<DateTime>();
        public ObservableCollection<DateTime> BlackoutDates
        {
            get { return _BlackoutDates; }
            set { SetProperty(ref _BlackoutDates, value); }
        }

        private double _YesterdayUncoveredPositionQty = 0;
        public double YesterdayUncoveredPositionQty
        {
            get { return _YesterdayUncoveredPositionQty; }
            set { SetProperty(ref _YesterdayUncoveredPositionQty, value); }
        }
        private double _TodayAvailableQty = 0;
        public double TodayAvailableQty
        {
            get { return _TodayAvailableQty; }
            set { SetProperty(ref _TodayAvailableQty, value); }
        }
        /// <summary>
        /// A plain auto-property: assigning it raises no PropertyChanged, unlike the other
        /// properties.
        /// </summary>
        public int SendId { get; set; }
        /// <summary>
        /// Starts as null, not string.Empty like the other text fields.
        /// </summary>
        private string _OrderMsg;
        public string OrderMsg
        {
            get { return _OrderMsg; }
            set { SetProperty(ref _OrderMsg, value); }
        }
        private bool _ReturnFlag = false;
        public bool ReturnFlag
        {
            get { return _ReturnFlag; }
            set { SetProperty(ref _ReturnFlag, value); }
        }

        private double _last_price = 0;
        public double Last_price
        {
            get { return _last_price; }
            set { SetProperty(ref _last_price, value); }
        }
        /// <summary>
        /// Copied unchanged from the source item's current long quantity.
        /// </summary>
        private double _long_curr_qty = 0;
        public double long_curr_qty
        {
            get { return _long_curr_qty; }
            set { SetProperty(ref _long_curr_qty, value); }
        }
        /// <summary>
        /// Copied unchanged from the source item's current short quantity.
        /// </summary>
        private double _short_curr_qty = 0;
        public double short_curr_qty
        {
            get { return _short_curr_qty; }
            set { SetProperty(ref _short_curr_qty, value); }
        }

        /// <summary>
        /// The constructor needs item.StockInfo to be non-null, because MinQty and MinUnit are read
        /// from it without a check.
        /// </summary>
        public T0AlgorithmOrderModel(T0SourceModel item)
        {
            Product_No = item.pd_no;
            Product_Name = item.Product_Name;
            Asset_account_No = item.asset_acco_no;
            Asset_account_Name = item.Asset_account_name;
            Exch_group_No = item.exch_group_no;
            Exch_group_name = item.Exch_group_name;
            StockCodeNo = item.stock_code_no;
            StockCode = item.StockCode;
            StockName = item.StockName;
            ExchNo = item.exch_no;
            SourceAvailableQty = item.source_stock_qty;
            Last_price = item.Last_price;
            // Example: buy_avail_qty 350 and sell_avail_qty 1230 give Min = 350; 350 / 100 = 3.5,
            // Floor gives 3, and 3 * 100 = 300. An available quantity under 100 yields 0.
            OrderQty = Math.Floor(Math.Min(item.buy_avail_qty, item.sell_avail_qty) / 100) * 100; //先根据合约计算一个数量
            // A tolerance is used instead of == 0 on a double. Any result below it, zero or
            // negative, is replaced by the full source stock quantity.
            if (OrderQty < 0.000001)
            {
                OrderQty = item.source_stock_qty;
            }
            MinQty = item.StockInfo.MinQty;
            MaxQty = item.source_stock_qty;
            MinUnit = item.StockInfo.MinUnit;
            long_curr_qty = item.long_curr_qty;
            short_curr_qty = item.short_curr_qty;
            // The exchange's non-trading dates from ConfigCenter are copied into a new collection,
            // replacing the initial empty one and raising PropertyChanged.
            BlackoutDates = new ObservableCollection<DateTime>(ConfigCenter.Instance.GetNoTradeDateInfos(ExchNo));
        }
    }
}
