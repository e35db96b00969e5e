// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Symbol
{
    public partial class BaseTradeInfo
    {
        public object AssetAccoName { get; set; }
        public int AssetAccoNo { get; set; }
        public dynamic CodeNo { get; set; }
        public int CoNo { get; set; }
        public int Dir { get; set; }
        public object ExchangeName { get; set; }
        public int ExchangeNo { get; set; }
        public string ExchGroupName { get; set; }
        public int ExchGroupNo { get; set; }
        public double Price { get; set; }
        public object ProductName { get; set; }
        public string ProductNo { get; set; }
        public int SendId { get; set; }
        public object StockCode { get; set; }
        public dynamic StockName { get; set; }
        public void OnPropertyChanged(string arg0) { }
        public bool SetProperty(ref object reMarkInfo, object arg1, string arg2) { return default; }
    }
}
