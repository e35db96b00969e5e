/*
 * Keeps one stock's position within a held group, together with its order inputs, and recomputes
 * the derived amounts when their inputs change. The object constructor copies a record by member
 * name, then fills code details from the code table by StockCodeNo. Setting OrderPrice or OrderQty
 * recomputes OrderAmt and raises OrderAmtChanged. CalcPosiByQuo and UpdateByNewInfo both end in
 * CalcFloatPandl, which recomputes FloatPandl and calls OnFloatPandlChange. The callbacks are
 * delegates that the owner sets; a change in the held quantity also calls OnPosiConstChange and
 * HoldingAmtChanged.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// A stock of a held group on the group trade screens, made from the group's position record
    /// (or its detail row where nothing is held yet), with the code's details; a quote sets its
    /// last price and float profit, which the group's sums then take.
    /// </summary>
    public partial class StockGroupPositionModelForTrade
    {
        public StockGroupPositionModelForTrade() { }
        /// <summary>
        /// The copy runs first because it is what sets StockCodeNo. The code table then overwrites
        /// code, name, type, exchange, unit and price step, so these follow the table; a number the
        /// table lacks keeps the copied values.
        /// </summary>
        public StockGroupPositionModelForTrade(object obj)
        {
            ReplyRowCopy.Copy(obj, this);
            StockCodeInfo code = DataToNoMap.Instance.GetStockCodeByNo(StockCodeNo);
            if (code != null)
            {
                StockCode = code.StockCode;
                StockName = code.StockName;
                StockType = code.StockType;
                ExchangeNo = code.Exchange_no;
                ExchangeName = code.Exchange_name;
                MinUnit = code.MinUnit;
                Step_price = code.Step_price;
            }
        }
        /// <summary>
        /// Backing fields of OrderPrice and OrderQty; a null counts as 0 in OrderAmt.
        /// </summary>
        private double? orderPrice;
        private long? orderQty;

        /// <summary>The amount of the order (price × quantity), set anew, with OrderAmtChanged, when either changes.</summary>
        private void CalcOrderAmt()
        {
            // A missing price or quantity counts as 0, so OrderAmt stays 0 until both are set;
            // e.g. price 10.5 and quantity 200 give 2100.0.
            OrderAmt = (orderPrice ?? 0) * (orderQty ?? 0);
            OrderAmtChanged?.Invoke();
        }
        /// <summary>The position's float profit: its quantity at the last price less its cost.</summary>
        public double FloatPandl { get; set; }
        public global::WELVAVEX.Client.DataCenter.Model.AccountInfoModel AccountInfo { get; set; }
        public dynamic Asset_account_name { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public dynamic ComboCode { get; set; }
        public long ComboQty { get; set; }
        public global::WELVAVEX.Client.DataCenter.ConfigType configtype { get; set; }
        public dynamic CoNo { get; set; }
        public dynamic CostAmt { get; set; }
        public dynamic Exch_group_name { get; set; }
        public dynamic ExchangeName { get; set; }
        public dynamic ExchangeNo { get; set; }
        public dynamic ExchGroupNo { get; set; }
        public bool IsDelete { get; set; }
        public bool IsDirEnable { get; set; }
        public dynamic LastPrice { get; set; }
        public dynamic MaxPrice { get; set; }
        public int MaxQty { get; set; }
        public dynamic MinPrice { get; set; }
        public dynamic MinQty { get; set; }
        public long MinUnit { get; set; }
        public double? NewCost { get; set; }
        public long? NewPosiQty { get; set; }
        /// <summary>
        /// Called after every float-profit recomputation, whether or not the value changed.
        /// </summary>
        public global::System.Action OnFloatPandlChange { get; set; }
        public global::System.Action OnHoltNVARatioChange { get; set; }
        /// <summary>
        /// Called, together with HoldingAmtChanged, only when UpdateByNewInfo finds a different
        /// held quantity.
        /// </summary>
        public global::System.Action OnPosiConstChange { get; set; }
        public dynamic OpenPosiDate { get; set; }
        public long Order_available_qty { get; set; }
        public double? OrderAmt { get; set; }
        public string OrderDir { get; set; }
        public int OrderPart { get; set; }
        public double? OrderPrice
        {
            get { return orderPrice; }
            set
            {
                orderPrice = value;
                CalcOrderAmt();
            }
        }
        public bool OrderPriceChangeByIn { get; set; }
        public bool OrderPriceChangeByOut { get; set; }
        public long? OrderQty
        {
            get { return orderQty; }
            set
            {
                orderQty = value;
                CalcOrderAmt();
            }
        }
        /// <summary>
        /// A double here, although the position record's PosiQty is an int; UpdateByNewInfo widens
        /// it when copying.
        /// </summary>
        public double PosiQty { get; set; }
        public dynamic Product_Name { get; set; }
        public dynamic ProductNo { get; set; }
        public dynamic RowId { get; set; }
        public dynamic SelectedTargetAccount { get; set; }
        public global::WELVAVEX.Client.DataCenter.Model.TargetRowIdModel SelectedTargetRowId { get; set; }
        public dynamic Step_price { get; set; }
        public dynamic StockAccoNo { get; set; }
        public dynamic StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public int StockGroupDetailRowId { get; set; }
        public dynamic StockName { get; set; }
        public dynamic StockType { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.TargetAccountModel> TargetAccounts { get; set; }
        /// <summary>
        /// Starts as an empty collection, whereas TargetAccounts stays null until it is set.
        /// </summary>
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.TargetRowIdModel> TargetRowIds { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.TargetRowIdModel>();
        public global::System.Action HoldingAmtChanged { get; set; }
        /// <summary>
        /// Raised on every OrderPrice or OrderQty assignment, even when the value is unchanged.
        /// </summary>
        public event global::System.Action OrderAmtChanged;
        /// <summary>A quote of the stock (QuotationData): the last price, then the float profit.</summary>
        public void CalcPosiByQuo(object obj)
        {
            // Anything other than a QuotationData with stock data is ignored, and LastPrice and
            // FloatPandl stay as they were.
            var quote = obj as QuotationData;
            if (quote == null || quote.stockData == null)
            {
                return;
            }
            LastPrice = quote.stockData.Get_Last_price();
            CalcFloatPandl();
        }
        /// <summary>A changed position record: the held quantity and open date, then the float profit and the screen's refresh.</summary>
        public void UpdateByNewInfo(global::WELVAVEX.Client.DataCenter.Model.StockGroupPositionModel obj)
        {
            if (obj == null)
            {
                return;
            }
            // Compared before the overwrite because the notifications below fire only on a change;
            // the record's int quantity is widened to double for the comparison.
            bool qtyChanged = PosiQty != obj.PosiQty;
            PosiQty = obj.PosiQty;
            OpenPosiDate = obj.OpenPosiDate;
            // Recomputed even when the quantity is unchanged, so OnFloatPandlChange is raised for
            // every record.
            CalcFloatPandl();
            if (qtyChanged)
            {
                OnPosiConstChange?.Invoke();
                HoldingAmtChanged?.Invoke();
            }
        }
        private void CalcFloatPandl()
        {
            // A null LastPrice or CostAmt counts as 0; e.g. 300 held at 12.5 with cost 3600 gives
            // 3750 − 3600 = 150. Before any quote, the result is minus the cost.
            double lastPrice = LastPrice == null ? 0.0 : (double)LastPrice;
            double costAmt = CostAmt == null ? 0.0 : (double)CostAmt;
            FloatPandl = PosiQty * lastPrice - costAmt;
            OnFloatPandlChange?.Invoke();
        }
    }
}
