using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WELVAVEX.Client.Contract.Symbol
{
    /// <summary>
    /// A trading row's account and code fields (product, asset account, exchange group, code), with
    /// the property-change notice the rows raise.
    /// </summary>
    public partial class BaseTradeInfo : INotifyPropertyChanged
    {
        public string AssetAccoName { get; set; }
        public int AssetAccoNo { get; set; }
        public dynamic CodeNo { get; set; }
        public int CoNo { get; set; }
        public int Dir { get; set; }
        public string ExchangeName { get; set; }
        public int ExchangeNo { get; set; }
        public string ExchGroupName { get; set; }
        public int ExchGroupNo { get; set; }
        public double Price { get; set; }
        public string ProductName { get; set; }
        public int ProductNo { get; set; }
        public int SendId { get; set; }
        public string StockCode { get; set; }
        public dynamic StockName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Stores the value and raises PropertyChanged when it differs; true when it changed.</summary>
        public bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
