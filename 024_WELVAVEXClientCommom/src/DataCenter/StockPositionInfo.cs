using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StockPositionInfo : global::System.ComponentModel.INotifyPropertyChanged
    {
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public StockPositionInfo() { }
        public StockPositionInfo(object tempitem) { }
        public StockPositionInfo(object data, bool displayPinYin) { }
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
        public void CalculateHoldPandl() { }
        public void CalculateHoldPandlHK() { }
        public void NewCalculateHoldPandl() { }
        public void NewUpdateHolding() { }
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
        public void Update(global::WELVAVEX.Client.DataCenter.StockPositionInfoModel position) { }

        /// <summary>Takes the values of the changed position record (every member under the same name).</summary>
        public void Update(global::WELVAVEX.Client.DataCenter.Data.StockPosiData position)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(position, this);
        }
        public void UpdateHolding() { }
        public void CalcTodayPandl() { }
        public bool IsSumByCode { get; set; }
        public string IsExistPreOrder { get; set; }
    }
}
