using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StockPositionInfo : global::System.ComponentModel.INotifyPropertyChanged
    {
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public StockPositionInfo() { }

        /// <summary>
        /// A row made from what the position screens hand over: a stock position record (PosiDC.StockPosi),
        /// a position row of the trading center (StockPositionInfoModel), or another row, whose members
        /// of the same name are taken.
        /// </summary>
        public StockPositionInfo(object tempitem)
        {
            if (tempitem is global::WELVAVEX.Client.DataCenter.Data.StockPosiData posi)
            {
                Update(posi);
            }
            else if (tempitem is global::WELVAVEX.Client.DataCenter.StockPositionInfoModel model)
            {
                Update(model);
            }
            else
            {
                global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(tempitem, this);
            }
        }

        /// <summary>As StockPositionInfo(data); with displayPinYin the stock is named by its name's first letters (the system setting IsDisplayPinYin).</summary>
        public StockPositionInfo(object data, bool displayPinYin) : this(data)
        {
            if (displayPinYin)
            {
                StockName = global::WELVAVEX.Client.Commom.Behavior.PingYinHelper.GetFirstSpell(StockName);
            }
        }

        /// <summary>The float profit: the market value at the last price less the cost.</summary>
        public double Float_pandl { get; set; }
        public string Asset_account_name { get; set; }
        public int AssetAccoNo { get; set; }
        public int AssetAccoType { get; set; }
        public dynamic AssetChange { get; set; }
        public double Begin_qty { get; set; }
        public dynamic BeginHoldQty { get; set; }
        public double Calc_Price { get; set; }
        public double CalcHolding_amt { get; set; }
        public double CalcLastPrice { get; set; }
        public bool CollectByCode { get; set; }
        public double Command_available_qty { get; set; }
        public dynamic Cost_price { get; set; }
        public dynamic Cur_execution_capture_qty { get; set; }
        public string CurrencyType { get; set; }
        public double Current_cost_amt { get; set; }
        public double Current_qty { get; set; }
        public double Down_price { get; set; }
        public string Exch_group_name { get; set; }
        public int Exch_group_No { get; set; }
        public dynamic Exchange_name { get; set; }
        public int Exchange_no { get; set; }
        public dynamic Execution_release_qty { get; set; }
        public double Hold_nav_ratio { get; set; }
        public double Holding_amt { get; set; }
        public double Holding_amt_RMB { get; set; }
        public dynamic Increase_ratio { get; set; }
        public dynamic Increase_ratio_str { get; set; }
        public int Invest_type { get; set; }
        public bool IsCheckByCode { get; set; }
        public bool IsSumByExch { get; set; }
        public int KCBMin_Qty { get; set; }
        public double Last_price { get; set; }
        public int Min_Qty { get; set; }
        public int OperatorID { get; set; }
        public double Order_available_qty { get; set; }
        public dynamic Pre_close_price { get; set; }
        public long PreOrderSellQty { get; set; }
        public dynamic PreQty { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public double QuotCalcUnit { get; set; }
        public dynamic RealizePandl { get; set; }
        public int Stock_type { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public string StockName { get; set; }
        public string StrHold_nav_ratio { get; set; }
        public dynamic Today_pandl { get; set; }
        public dynamic TodayCostAmt { get; set; }
        public double Up_price { get; set; }
        /// <summary>The values at Last_price: market value (quantity × price) and float profit (value − cost).</summary>
        public void CalculateHoldPandl()
        {
            Holding_amt = Current_qty * Last_price;
            NewCalculateHoldPandl();
            OnPropertyChanged(nameof(Holding_amt));
        }

        /// <summary>As CalculateHoldPandl, and the market value in RMB at the Hong Kong connect middle rate (HKRateDC) of the account.</summary>
        public void CalculateHoldPandlHK()
        {
            CalculateHoldPandl();
            double rate = global::WELVAVEX.Client.DataCenter.DC.HKRateDC.Ins.GetRate(Exchange_no, CurrencyType, Product_No);
            Holding_amt_RMB = rate == 0 ? Holding_amt : Holding_amt * rate;
            OnPropertyChanged(nameof(Holding_amt_RMB));
        }

        /// <summary>The float profit of the market value already set (a sum row's summed values): value − cost.</summary>
        public void NewCalculateHoldPandl()
        {
            Float_pandl = Holding_amt - Current_cost_amt;
            OnPropertyChanged(nameof(Float_pandl));
        }

        /// <summary>UpdateHolding, then today's profit (the position grids' timer).</summary>
        public void NewUpdateHolding()
        {
            UpdateHolding();
            CalcTodayPandl();
        }
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Stores the value and raises PropertyChanged when it differs; true when it changed.</summary>
        public bool SetProperty<T>(ref T storage, T value, [global::System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        /// <summary>Takes the values of the trading center's position row (members of the same name, and its code and name).</summary>
        public void Update(global::WELVAVEX.Client.DataCenter.StockPositionInfoModel position)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(position, this);
            StockCode = position.Stock_code;
            StockName = position.Stock_name;
        }

        /// <summary>Takes the values of the changed position record under the names the position grids read.</summary>
        public void Update(global::WELVAVEX.Client.DataCenter.Data.StockPosiData position)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(position, this);
            if (position.Account != null)
            {
                Product_No = position.PdNo;
                Exch_group_No = (int)position.Account.ExchGroup.No;
                Product_Name = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetProductName(Product_No);
                Asset_account_name = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetAssetName(AssetAccoNo);
                Exch_group_name = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.GetExchGroupName(Exch_group_No);
            }
            StockCodeNo = position.codeNo;
            Exchange_no = position.ExchangeNo != 0 ? position.ExchangeNo : Convert.ToInt32(position.ExchNo ?? 0);
            Invest_type = position.InvestType;
            var code = position.Code as global::WELVAVEX.Client.DataCenter.Data.CodeData;
            if (code != null && code.CodeInfo != null)
            {
                StockName = code.CodeInfo.Name;
                Stock_type = code.CodeInfo.StockType;
                Exchange_name = code.CodeInfo.ExchangeName;
                CurrencyType = code.CodeInfo.CurrencyType;
            }
            Begin_qty = position.BeginQty;
            Current_qty = position.CurQty;
            Order_available_qty = position.OrderAvailableQty;
            Command_available_qty = position.CommAvailableQty;
            Holding_amt = position.MarketValue;
            Holding_amt_RMB = position.RMBMarketValue;
            Current_cost_amt = Convert.ToDouble(position.CostAmt ?? 0.0);
            Cost_price = position.CurQty > 0 ? Current_cost_amt / position.CurQty : 0.0;
            Cur_execution_capture_qty = position.StrikeCaptQty;
            Execution_release_qty = position.StrikeReleasQty;
        }
        /// <summary>
        /// Takes the last price and previous close of the kept quote of the stock
        /// (QuotationDataCenter), then the values at that price; without a quote the row keeps its values.
        /// </summary>
        public void UpdateHolding()
        {
            var quote = global::WELVAVEX.Client.DataCenter.QuotationDataCenter.Instance.GetLastQuotation(StockCodeNo, Exchange_no, StockCode);
            if (quote == null || quote.stockData == null)
            {
                return;
            }
            var stock = quote.stockData;
            Last_price = global::WELVAVEX.Client.Commom.Extensions.QuotationExtensions.Get_Last_price(stock);
            Pre_close_price = stock.PriceUnit == 0 ? 0.0 : (double)stock.PrevClose / stock.PriceUnit;
            OnPropertyChanged(nameof(Last_price));
            CalculateHoldPandl();
        }

        /// <summary>
        /// Today's profit: the market value less what the position was worth at the previous close
        /// (begin quantity × previous close) and less today's cost.
        /// </summary>
        public void CalcTodayPandl()
        {
            double preClose = Pre_close_price == null ? 0.0 : (double)Pre_close_price;
            double todayCost = TodayCostAmt == null ? 0.0 : (double)TodayCostAmt;
            Today_pandl = Holding_amt - Begin_qty * preClose - todayCost;
            OnPropertyChanged(nameof(Today_pandl));
        }
        public bool IsSumByCode { get; set; }
        public string IsExistPreOrder { get; set; }
    }
}
