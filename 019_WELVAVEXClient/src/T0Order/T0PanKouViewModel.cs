/*
 * Tracks one selected stock and keeps a short, newest-first list of its quote ticks for display. A
 * PubSubEvent picks the stock, resets the per-stock state and asks QuotationDataCenter to
 * subscribe, passing this instance as the callback. Quotes that arrive through OnQuotationRecevied
 * are filtered by code and exchange. Each accepted quote refreshes RealTimeData. Quotes whose
 * total or time has not moved forward are skipped before a row is added.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.PanKou;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Resources;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    /// T0盘口ViewModel
    /// </summary>
    public class T0PanKouViewModel : LDWindowViewModel, IQuotaCallBack  
    {
        public T0PanKouViewModel()
        {
            // A code number of zero means no stock is selected, and ReqLastQuotation and
            // OnQuotationRecevied do nothing while it stays zero.
            this.StockCodeNo = 0;
            this.Stock_code = string.Empty;
            this.Exchange_no = 0;
            this.Stock_name = string.Empty;

            this.LastTotal = 0;
            this.LastTime = 0;

            this.Quotations = new ObservableCollection<StockQuotationItem>();
            // The subscription is made in the constructor, so each instance follows selection
            // changes from the moment it is created.
            this.EventAggregator.GetEvent<PubSubEvent<SubNewSelectedCodeT0Args>>().Subscribe(this.DoNewSubCodeInfo);
        }

        private void DoNewSubCodeInfo(SubNewSelectedCodeT0Args arg)
        {
            // When the same code is selected again, the list and the duplicate markers are kept,
            // but the subscription is still requested again below.
            if (this.StockCodeNo != arg.StockCodeNo)
            {
                // Clearing is queued on the dispatcher rather than done inline.
                this.Dispatcher.BeginInvoke(new Action(() => Quotations.Clear()), "DoNewSubCodeInfo");

                this.StockCodeNo = arg.StockCodeNo;
                this.Stock_code = arg.Stock_code;
                this.Exchange_no = arg.Exchange_no;
                this.Stock_name = arg.Stock_name;

                // Zeroing both markers lets the first tick of the new stock pass both duplicate
                // checks in UpdateQuotation.
                this.LastTime = 0u;
                this.LastTotal = 0u;
            }
            this.ReqLastQuotation();
        }

        public int StockCodeNo { get; set; }
        public string Stock_code { get; set; }
        public int Exchange_no { get; set; }
        public string Stock_name { get; set; }

        public uint LastTotal { get; set; }
        public uint LastTime { get; set; }

        StockRealTime _realTimeData;
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set { this.SetProperty(ref _realTimeData, value, "RealTimeData"); }
        }

        public ObservableCollection<StockQuotationItem> Quotations { get; set; }

        /// <summary>
        /// 请求最新行情
        /// </summary>
        public void ReqLastQuotation()
        {
            // The snapshot is cleared first, so nothing stale is shown while a new subscription is
            // pending or when no stock is selected.
            this.RealTimeData = null;
            if (this.StockCodeNo == 0)
            {
                return;
            }

           
            QuotationDataCenter.Instance.ResetSubQuotation(this.StockCodeNo, Exchange_no, this.Stock_code, this);
        }

        /// <summary>
        /// 现价行情返回函数
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null || this.StockCodeNo == 0) return;           
            // A quote with the right code but a different exchange number is dropped as well.
            if (obj.Code != this.Stock_code || obj.ExchangeNo != this.Exchange_no) return; 
           
            this.UpdateQuotation(obj.stockData);
        }

        private void UpdateQuotation(StockLevelRealTimeData marketData)
        {
            // The snapshot is refreshed for every quote that passes the filter, including repeats
            // that the checks below reject.
            this.RealTimeData = new StockRealTime(this.StockCodeNo, this.Stock_name, marketData);
            // For example, if LastTotal is 5000, a tick with Total 5000 adds no row. While
            // LastTotal is 0, even a tick with Total 0 is processed.
            if (marketData.Total == this.LastTotal && this.LastTotal > 0) //LastTotal<=0 时仍然继续处理，否则低版本数据加载时无数据
                return;

            // Older ticks are dropped, but a tick with the same TimeTick as the last one still
            // passes.
            if (marketData.TimeTick < this.LastTime)
                return;

            this.LastTime = marketData.TimeTick;
            this.LastTotal = marketData.Total;

            // The current newest row, or null when the list is empty, is handed to the new item as
            // its predecessor.
            var quotationItem = new StockQuotationItem(marketData, this.Quotations.FirstOrDefault());

            Dispatcher.BeginInvoke(DispatcherPriority.Background,
             new Action(() =>
             {
                 
                 // This keeps at most 10 rows. With 10 rows, the oldest (last) row is removed
                 // before the new row is inserted at index 0.
                 if (this.Quotations.Count >= 10)
                     this.Quotations.RemoveAt(this.Quotations.Count - 1);

                 this.Quotations.Insert(0, quotationItem);

             }), "UpdateQuotation");
        }
        

    }
}
