/*
 * Shows futures positions from PosiDC.Ins.FutuPosi in a grid through BaseGridViewModelEx, keeping
 * only rows that pass Filter. GetInfo builds the full list on the work dispatcher, and
 * OnDataChanged only refreshes the grid aggregates on the UI dispatcher. A System.Timers.Timer
 * with a 4000 to 5999 ms interval recomputes each row's last price, pre-settle price, average
 * position price, open amount and daily position profit from the latest quotation. Double-clicking
 * a row publishes its key fields, closeable quantity and last price.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using ViewModelBase = WELVAVEX.ClientPlugin.ViewModelBase;


namespace WELVAVEX.Client.GridViewPlugin
{
    [Export]
    public class LDFutuPosiInfoViewModel : BaseGridViewModelEx<FutuPosiInfo, FutuPosiData>, IQuotaCallBack
    {
        /// <summary>
        /// Allowed asset account types, compared by Filter with the account type cast to int.
        /// </summary>
        List<int> _assetTypeList;
        /// <summary>
        /// Allowed exchange numbers, compared by Filter with the code's ExchangeNo.
        /// </summary>
        List<int> _exchangeNoList;
        /// <summary>
        /// The timer is started in the constructor and again in Init, and stopped in UnInit.
        /// </summary>
        System.Timers.Timer _timer = new System.Timers.Timer();

        [ImportingConstructor]
        public LDFutuPosiInfoViewModel(BaseGridViewModelInitParam param, List<int> assetTypeList, List<int> exchangeNoList)
            : base(param)
        {
            _assetTypeList = assetTypeList;
            _exchangeNoList = exchangeNoList;

            int itradedDate = 0;
            // The seed is the current tick count modulo int.MaxValue, so it always fits in an int.
            int.TryParse((DateTime.Now.Ticks % int.MaxValue).ToString(), out itradedDate);


            // Next(2000) returns 0 to 1999, which gives an interval from 4000 to 5999 ms; a value
            // of 1500 gives 5500 ms.
            _timer.Interval = 4000 + new Random(itradedDate).Next(2000);
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            _timer.Enabled = true;
            _timer.Start();
        }

        public override void Init()
        {
            base.Init();
            _timer.Start();
        }

        protected override void Subscribe()
        {
            base.Subscribe();
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                List<FutuPosiInfo> tmpList = new List<FutuPosiInfo>();
                foreach (var i in PosiDC.Ins.FutuPosi.AllData())
                {
                    if (Filter(i))
                    {
                        FutuPosiInfo info = new FutuPosiInfo();
                        info.Create(i);
                        tmpList.Add(info);
                    }
                }

                // The whole list is replaced on the UI thread with rows built from every position
                // that passes Filter.
                Dispatcher.Invoke(() => InfoList = new ObservableCollectionEx<FutuPosiInfo>(tmpList));
            });
        }

        protected override bool Filter(FutuPosiData data)
        {
            if (data.Code == null)
                return false;
            if (data.Code.CodeInfo.StockType == 27)
                return false;
            if (!_exchangeNoList.Contains(data.Code.CodeInfo.ExchangeNo))
                return false;
            if (data.Account == null)
                return false;
            if (!_assetTypeList.Contains((int)data.Account.AssetAccount.Type))
                return false;
            // A position is dropped only when CurQty and StrikeReleasQty are both zero.
            if ((data.CurQty == 0) && (data.StrikeReleasQty == 0))
                return false;
            // The asset account status must be "1", and a status of "2" on the product or exchange
            // group excludes the row.
            if (data.Account.AssetAccount.Status != "1")
                return false;
            if (data.Account.Product.Status == "2" || data.Account.ExchGroup.Status == "2" || data.Account.AssetAccount.Status == "2")
                return false;
            return true;
        }

        public override void Refresh()
        {
            base.Refresh();
            // The base refresh runs first, then the futures position store is asked to refresh.
            PosiDC.Ins.FutuPosi.Refresh();
        }

        public override void UnInit()
        {
            _timer.Stop();
            base.UnInit();
        }

        protected override void DoubleClickSelected(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (!(obj is FutuPosiInfo))
            {
                return;
            }
            var selectInfo = obj as FutuPosiInfo;

            var futuPosiClickArgs = new DoubleClickFutuPositionEventArgs();
            futuPosiClickArgs.ProductNo = selectInfo.ProductNo;
            futuPosiClickArgs.ExchGroupNo = selectInfo.ExchGroupNo;
            futuPosiClickArgs.AssetAccoNo = selectInfo.AssetAccoNo;
            futuPosiClickArgs.CodeNo = selectInfo.CodeNo;
            futuPosiClickArgs.LngshtType = selectInfo.LngshtType;
            futuPosiClickArgs.Code = selectInfo.Code;
            futuPosiClickArgs.HedgeFlag = selectInfo.HedgeType;
            // The cast to long drops any fractional part of CanCloseQty.
            futuPosiClickArgs.CanCloseVolume = (long)selectInfo.CanCloseQty;
            futuPosiClickArgs.LastPrice = selectInfo.LastPrice;
            futuPosiClickArgs.ClientType = _clientType;
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<DoubleClickFutuPositionEventArgs>>().Publish(futuPosiClickArgs);
        }

        public void OnQuotationRecevied(QuotationData obj)
        {
        }

        /// <summary>
        /// The field is static, so it is shared by every instance; a timer pass from one instance
        /// is skipped while another instance's pass is running.
        /// </summary>
        private static int _intTimer;

        protected override void OnDataChanged(List<FutuPosiData> dataList)
        {
            //这里激发统计行更新。
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ViewModelBase.UpdateAggregates(_gridView, this.PluginID, this);
            }));
        }

        //自己定义timer处理基数等
        private  void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                // Exchange returns the old value, so only the caller that changes it from 0 to 1
                // runs the loop; a tick that arrives meanwhile is skipped rather than queued.
                if (Interlocked.Exchange(ref _intTimer, 1) == 0)
                {
                    foreach (var info in this.InfoList)
                    {
                        QuotationData lastQuotationData = QuotationDC.Instance.GetLastQuotationData(info.CodeNo);

                        if (lastQuotationData != null && lastQuotationData.futuData != null)
                        {
                            info.LastPrice = lastQuotationData.futuData.LastPrice;

                            info.PreSettlePrice = lastQuotationData.futuData.PreSettlementPrice;

                            // Adds CurrOpenAmount to (PreCurrQty − PreStrikeCaptQty) valued at
                            // PreSettlePrice times ContrcUnit, then divides by HoldQty and
                            // ContrcUnit; a HoldQty of 0 gives 0. For example, 60000 + 2 * 100 *
                            // 300 = 120000, and 120000 / 4 / 300 = 100.
                            info.PosiAvgPrice = info.HoldQty == 0 ? 0 : (info.CurrOpenAmount + (info.PreCurrQty - info.PreStrikeCaptQty) *
                            info.PreSettlePrice * info.ContrcUnit) / info.HoldQty / info.ContrcUnit;
                            info.OpenAmount = info.CurrOpenAmount + (info.PreCurrQty - info.PreStrikeCaptQty) *
                            info.PreSettlePrice * info.ContrcUnit;

                            // A last price below 0.00001 gives a profit of 0 instead of valuing
                            // the position at that price.
                            if (info.LastPrice < 0.00001)
                            {
                                info.PositionProfitByDate = 0;
                            }
                            else if (info.LngshtType == 1)
                            {
                                // LngshtType 1 takes market value minus open amount, and any other
                                // type takes the reverse. For example, 110 * 4 * 300 − 120000 =
                                // 12000, or −12000 for the other type.
                                info.PositionProfitByDate = info.LastPrice * info.HoldQty * info.ContrcUnit - info.OpenAmount;
                            }
                            else
                            {
                                info.PositionProfitByDate = info.OpenAmount -  info.LastPrice * info.HoldQty * info.ContrcUnit;
                            }
                        }
                    }
                    // The flag is reset so the next tick can run the loop.
                    Interlocked.Exchange(ref _intTimer, 0);
                }
            });
        }
    }
}
