/*
 * Hong Kong variant of LDStockOrderSumInfoViewModel. It rebuilds its rows from the securities
 * sum-order data center and records the first row of each batch in _realOrderInfos. It still
 * batch-subscribes quotations, but quotation callbacks are ignored, so prices stay at the snapshot
 * taken during the build.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Linq;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDStockOrderHKSumInfoViewModel : LDStockOrderSumInfoViewModel
    {
        public LDStockOrderHKSumInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Both lists are replaced on each run, so entries from earlier builds are not
                // kept.
                _realOrderInfos = new List<StockOrderSumInfo>();
                _subList = new List<SubQuotationCode>();
                var tmpList = new List<StockOrderSumInfo>();
                foreach (var item in DC.SumOrderDC.Secu.AllData())
                {
                    if (!Filter(item)) continue;
                    // Uses the two-argument StockOrderSumInfo constructor, passing false.
                    var sumOrder = new StockOrderSumInfo(item, false);
                    sumOrder.LastPrice = item.Code == null ? 0 : (item.Code.Maket.HaveMarket
                            ? item.Code.Maket.Market.LastPrice
                            : 0);
                    tmpList.Add(sumOrder);
                    //保存相关子单
                    if (_realOrderInfos.FirstOrDefault(p => p.Batch_no == sumOrder.Batch_no) == null) //母单
                    {
                        _realOrderInfos.Add(sumOrder);
                    }
                    _subList.Add(new SubQuotationCode
                    {
                        ExchangeNo = sumOrder.Exchange_no,
                        StockCodeNo = sumOrder.StockCodeNo,
                        Code = sumOrder.StockCode
                    });
                }
                Dispatcher.Invoke((() =>
                {
                    // Sorted by Batch_no, highest first, as in the other summary views.
                    InfoList = new ObservableCollectionEx<StockOrderSumInfo>(tmpList.OrderByDescending(p => p.Batch_no));
                }), "GetInfo");
                if (_subList != null && _subList.Count > 0)
                {
                    QuotationDC.Instance.SubBatchQuotation(_subList, this);
                }
            });
        }
        /// <summary>
        /// 港股通板块策略委托单不展示行情
        /// </summary>
        /// <param name="obj"></param>
        public override void OnQuotationRecevied(QuotationData obj)
        {
            // Quotations are dropped, so LastPrice keeps the value set in GetInfo.
            return;
        }
    }
}
