/*
 * Backs the switch-order result dialog, which both shows and sends the orders. ShowInfos turns
 * each order marked NeedSend into a NewPendOrderInfo and splits them into buy and sell lists. It
 * seeds the success and fail counters with the totals passed in, then, on a background task,
 * submits buys first and sells after in paced batches. Each submission reports back through
 * AfterOrder, which bumps the counters on the dispatcher thread. Selecting a row in either grid
 * copies its message and row id into Result and Orderid for display.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.ClientPlugin;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace TradeBase
{
    public class DlgSwitchOrderHintViewModel : LDWindowViewModel
    {
        private int _failCount;
        public int FailCount
        {
            get { return _failCount; }
            set { this.SetProperty(ref _failCount, value); }
        }
        private int _successCount;
        public int SuccessCount
        {
            get { return _successCount; }
            set { this.SetProperty(ref _successCount, value); }
        }
        private Visibility _isSellVisi;
        public Visibility IsSellVisi
        {
            get { return _isSellVisi; }
            set { this.SetProperty(ref _isSellVisi, value); }
        }
        private Visibility _isBuyVisi;
        public Visibility IsBuyVisi
        {
            get { return _isBuyVisi; }
            set { this.SetProperty(ref _isBuyVisi, value); }
        }

        private string _orderid;
        public string Orderid
        {
            get { return _orderid; }
            set
            {
                this.SetProperty(ref _orderid, value);
            }
        }
        private string _result;
        public string Result
        {
            get { return _result; }
            set
            {
                this.SetProperty(ref _result, value);
            }
        }

        private ObservableCollection<NewPendOrderInfo> _sellItems = new ObservableCollection<NewPendOrderInfo>();
        public ObservableCollection<NewPendOrderInfo> SellItems
        {
            get { return _sellItems; }
            set
            {
                this.SetProperty(ref _sellItems, value);
            }
        }
        private ObservableCollection<NewPendOrderInfo> _buyItems = new ObservableCollection<NewPendOrderInfo>();
        public ObservableCollection<NewPendOrderInfo> BuyItems
        {
            get { return _buyItems; }
            set
            {
                this.SetProperty(ref _buyItems, value);
            }
        }
        private NewPendOrderInfo _selectedSellItem;
        public NewPendOrderInfo SelectedSellItem
        {
            get { return _selectedSellItem; }
            set
            {
                this.SetProperty(ref _selectedSellItem, value);
                // Clearing the selection to null keeps the last shown message and id rather than
                // blanking them.
                if (value != null)
                {
                    Result = SelectedSellItem.OrderMsg;
                    Orderid = SelectedSellItem.RowId.ToString();
                }
            }
        }
        private NewPendOrderInfo _selectedBuyItem;
        public NewPendOrderInfo SelectedBuyItem
        {
            get { return _selectedBuyItem; }
            set
            {
                this.SetProperty(ref _selectedBuyItem, value);
                if (value != null)
                {
                    Result = SelectedBuyItem.OrderMsg;
                    Orderid = SelectedBuyItem.RowId.ToString();
                }
            }
        }

        public DelegateCommand ConfirmCommand
        {
            get
            {
                // A fresh DelegateCommand wrapping DoConfirm is built on every read of this
                // property.
                return new DelegateCommand(DoConfirm);
            }
        }
        void DoConfirm()
        {
            this.Close(true);
        }

        public void ShowInfos(List<OrderInfo> orderInfos, int sucessTotal, int failTotal, int dir)
        {
            // Unlike the confirm dialog, only dir 2 hides the buy side here; 31, or any value
            // other than 1 or 2, leaves both visible.
            if (dir == 1)
            {
                IsSellVisi = Visibility.Collapsed;
            }
            else if (dir == 2)
            {
                IsBuyVisi = Visibility.Collapsed;
            }

            List<NewPendOrderInfo> tmpBuyList = new List<NewPendOrderInfo>();
            List<NewPendOrderInfo> tmpSellList = new List<NewPendOrderInfo>();
            foreach (var orderInfo in orderInfos)
            {
                // Orders not flagged NeedSend are neither shown nor sent.
                if (!orderInfo.NeedSend)
                    continue;
                NewPendOrderInfo item = new NewPendOrderInfo();
                item.AssetAccoNo = orderInfo.Asset_account_No;
                item.AssetAccoName = orderInfo.Asset_Account_Name;
                item.CommId = orderInfo.Command_id;
                item.CommBatchNo = orderInfo.Command_Batch_no;
                item.ExchGroupNo = orderInfo.Exch_group_No;
                item.ExchGroupName = orderInfo.Exch_Group_Name;
                item.ComboCode = orderInfo.ComboCode;
                item.ExchNo = orderInfo.Exchange_no;
                item.StockCode = orderInfo.StockCode;
                item.StockName = orderInfo.StockName;
                item.ExecPriceType = orderInfo.PriceType;
                item.OrderQty = orderInfo.VolumeTotalOriginal;
                item.PriceOffset = orderInfo.LimitPrice;
                item.OrderDir = orderInfo.Direction;
                item.OrderBatchNo = orderInfo.Batch_no;
                item.OrderOperWay = orderInfo.Order_oper_way;
                item.PriceType = orderInfo.OrderPriceType;
                item.ProductNo = orderInfo.Product_No;
                item.ProductName = orderInfo.Product_Name;
                item.OrderPrice = 0;//0就取价控制
                // Example: a PriceType 6 order that supports switching, on exchange 1, is sent at
                // LPrice with PriceType 1. The same order on exchange 3 or 4 takes the else
                // branch, getting LPrice but keeping OrderPriceType. Without switch support, or
                // with another PriceType, OrderPrice stays 0.
                if (orderInfo.IsSupportSwitchLimit && orderInfo.PriceType == 6 && item.ExchNo != 3 && item.ExchNo != 4)
                {
                    //支持且落地000//对手方都转为限价委托
                    item.OrderPrice = orderInfo.LPrice;
                    item.PriceType = 1;
                }
                else if (orderInfo.IsSupportSwitchLimit && orderInfo.PriceType == 6)
                {
                    item.OrderPrice = orderInfo.LPrice;
                }
                // Everything outside the four buy codes goes to the sell list, so unlike the
                // confirm dialog no order is dropped here.
                if (orderInfo.Direction == 1 || orderInfo.Direction == 5 || orderInfo.Direction == 8 || orderInfo.Direction == 25)
                    tmpBuyList.Add(item);
                else
                    tmpSellList.Add(item);
            }
            BuyItems = new ObservableCollection<NewPendOrderInfo>(tmpBuyList);
            SellItems = new ObservableCollection<NewPendOrderInfo>(tmpSellList);
            // The counters start from the totals passed in, so results from AfterOrder add onto
            // them.
            FailCount = failTotal;
            SuccessCount = sucessTotal;
            // RCount sets the batch size: the number of orders fired before each one-second pause.
            int maxordercount = ConfigCenter.Instance.GridViewReflashTS.RCount;
            // The sending loop runs off the UI thread, so the Thread.Sleep pauses don't block the
            // window and the dialog can show rising counts while orders go out.
            Task.Run(() =>
            {
                //委托发送
                //买一次发送Rcount个委托
                var orders = tmpBuyList;
                // Worked example with RCount 10 and 25 buys: the loop runs 25 / 10 = 2 times,
                // firing items 0-9, sleeping a second, then firing 10-19 and sleeping again. The
                // remainder block then fires items 20-24 with no trailing pause, and the sell list
                // starts right after.
                for (var i = 0; i < orders.Count() / maxordercount; i++)
                {
                    var tmp = orders.Skip(i * maxordercount).Take(maxordercount);
                    if (tmp != null && tmp.Count() > 0)
                    {
                        foreach (var item in tmp)
                        {
                            // Each order gets its own task, so orders within a batch go out
                            // concurrently and the outer loop moves on without waiting for them;
                            // the sleep only spaces the start of batches.
                            Task.Run(() =>
                            {
                                // AddLog runs before DoPendOrder for each order; an exception from
                                // either is caught and discarded inside the task, and the catch
                                // itself changes no counter.
                                try
                                {
                                    item.AddLog();
                                    item.DoPendOrder(AfterOrder);
                                }
                                catch { }
                            });
                        }
                    }
                    Thread.Sleep(1000);
                }
                // The remainder, e.g. 5 of 25, covers the items past the last full batch; with an
                // exact multiple this block is skipped.
                if (orders.Count() % maxordercount > 0)
                {
                    var count = orders.Count() % maxordercount;
                    var tmp = orders.Skip(orders.Count() / maxordercount * maxordercount).Take(count);
                    if (tmp != null && tmp.Count() > 0)
                    {
                        foreach (var item in tmp)
                        {
                            Task.Run(() =>
                            {
                                try
                                {
                                    item.AddLog();
                                    item.DoPendOrder(AfterOrder);
                                }
                                catch { }
                            });
                        }
                    }
                }
                // Sells reuse the same batching with the same size, but only after all buy batches
                // have been started.
                orders = tmpSellList;
                for (var i = 0; i < orders.Count() / maxordercount; i++)
                {
                    var tmp = orders.Skip(i * maxordercount).Take(maxordercount);
                    if (tmp != null && tmp.Count() > 0)
                    {
                        foreach (var item in tmp)
                        {
                            Task.Run(() =>
                            {
                                try
                                {
                                    item.AddLog();
                                    item.DoPendOrder(AfterOrder);
                                }
                                catch { }
                            });
                        }
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                if (orders.Count() % maxordercount > 0)
                {
                    var count = orders.Count() % maxordercount;
                    var tmp = orders.Skip(orders.Count() / maxordercount * maxordercount).Take(count);
                    if (tmp != null && tmp.Count() > 0)
                    {
                        foreach (var item in tmp)
                        {
                            Task.Run(() =>
                            {
                                try
                                {
                                    item.AddLog();
                                    item.DoPendOrder(AfterOrder);
                                }
                                catch { }
                            });
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Passed to DoPendOrder as its completion callback, so it may run on any thread. The
        /// increments are posted to the Dispatcher, so they happen one at a time on the UI thread
        /// and the bound counters update there. The object argument is ignored.
        /// </summary>
        void AfterOrder(bool isSuccess, object obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isSuccess)
                {
                    SuccessCount = SuccessCount + 1;
                }
                else
                {
                    FailCount = FailCount + 1;
                }
            }));
        }
    }
}
