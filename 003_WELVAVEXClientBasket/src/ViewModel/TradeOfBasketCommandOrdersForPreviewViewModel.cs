/*
 * Shows the buy and sell preview rows of the TradeOfBasketCommandViewModel that was last published
 * on the event aggregator. OrderInfos becomes that view model's own OrderPreviewInfos collection,
 * so both views see the same rows. Quotation callbacks fill in prices that are still zero, and
 * selecting a row sends it back to the owning view model. UnInit undoes the quotation and event
 * subscriptions.
 */
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Util;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class TradeOfBasketCommandOrdersForPreviewViewModel : LDViewModelBase, IQuotaCallBack
    {
        #region 定义
        private static readonly object orderLock = new object();
        private TradeOfBasketCommandViewModel myTradeOfBasketCommandViewModel;
        private ObservableCollection<OrdersForPreviewModel> orderInfos = new ObservableCollection<OrdersForPreviewModel>();

        private OrdersForPreviewModel selectOrderInfo;
        #endregion

        public TradeOfBasketCommandOrdersForPreviewViewModel()
            : base()
        {
            EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandViewModel>>().Subscribe(SetTradeOfBasketCommandOrdersForPreview);
        }

        private void SetTradeOfBasketCommandOrdersForPreview(TradeOfBasketCommandViewModel obj)
        {
            // Kept so that the SelectOrderInfo setter can write the selected row back to it.
            myTradeOfBasketCommandViewModel = obj;
            OrderInfos = obj.OrderPreviewInfos;
        }

        public void OnQuotationRecevied(QuotationData obj)
        {
            // A row matches when both its exchange and its stock code match; if several match,
            // only the first one is filled.
            OrdersForPreviewModel ordersForPreviewModel = OrderInfos.Where(p => p.Exchange_no == obj.ExchangeNo && p.StockCode == obj.Code).FirstOrDefault();

            if (ordersForPreviewModel != null)
            {
                // Only a price that is still unset (below 0.00001) is filled, so a price already
                // entered is never overwritten by market data. For example, NewPrice 12345 with
                // PriceUnit 1000 gives 12.345.
                if (ordersForPreviewModel.price.Value < 0.00001)// 补充
                {
                    ordersForPreviewModel.price = (double)obj.stockData.NewPrice / obj.stockData.PriceUnit;
                }
            }
        }

        /// <summary>
        /// 买卖预览的数据
        /// </summary>
        public ObservableCollection<OrdersForPreviewModel> OrderInfos
        {
            get { return orderInfos; }
            set { this.SetProperty(ref orderInfos, value, "OrderInfos"); }
        }

        public OrdersForPreviewModel SelectOrderInfo
        {
            get { return selectOrderInfo; }
            set
            {
                this.SetProperty(ref selectOrderInfo, value, "SelectOrderInfo");
                if (value != null)
                {
                    // Needs a TradeOfBasketCommandViewModel to have been published first; a null
                    // selection is not passed on.
                    myTradeOfBasketCommandViewModel.OrderPreviewInfo = value;
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
        }

        public override void UnInit()
        {
            // Removes this instance as a quotation receiver, so OnQuotationRecevied no longer
            // fires after teardown.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandViewModel>>().Unsubscribe(SetTradeOfBasketCommandOrdersForPreview);
            base.UnInit();
        }
    }
}
