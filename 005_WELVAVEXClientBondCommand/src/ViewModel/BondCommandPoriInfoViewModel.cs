/*
 * Keeps a grid of bond positions filtered from the trading data center in step with position
 * events and the quotation feed. Init hooks the single and batch position events, loads the
 * current positions through GetPositions, and starts a timer that periodically refreshes holdings.
 * Position handlers and timer ticks share posLock; UpdatePosition merges each qualifying position
 * into PositionInfos by exchange group, asset account and stock code, and records new codes in
 * subCodes, which is re-subscribed for quotes after every event. Changes to the bound collection
 * are marshalled through Dispatcher, and UnInit detaches the events, the timer handler and the
 * quote subscription.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.BondCommand.ViewModel
{
    /// <summary>
    /// 转债持仓
    /// </summary>
    public class BondCommandPoriInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Counts timer ticks seen while isfirsttimeer is still true; once it is above zero, the
        /// next tick clears isfirsttimeer.
        /// </summary>
        private int times = 0;
        /// <summary>
        /// Static, so one lock is shared by every instance of this view model; it serializes timer
        /// ticks with the position event handlers.
        /// </summary>
        private static readonly object posLock = new object();
        ICommand refreshCmd;
        ICommand _doubleClickPositionCmd;

        RadGridView gridView;
        ICommand customColumnsCommand;
        /// <summary>
        /// While true, OnQuotationRecevied recalculates hold P&amp;L for the quoted code; it is
        /// cleared by the first handled quotation or by the second timer tick.
        /// </summary>
        private bool isfirsttimeer = true;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, which is why the tick handler takes
        /// posLock and posts UI work to Dispatcher.
        /// </summary>
        Timer timer = new Timer();
        ICommand _exportDataCommand;
        public bool Init()
        {
            Boolean result = false;
            try
            {
                // The batch handler and the single-position handler both feed UpdatePosition, so
                // either event path applies the same filter and merge rules.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += new Action<StockPositionInfoModel>(Instance_OnPositionUpdated);
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += new Action<string, List<StockPositionInfoModel>>(Instance_OnPositionsUpdated);

                GetPositions();

                int iseed = 0;
                Int32.TryParse(DateTime.Now.Ticks.ToString(), out iseed);
                // Interval is 4000 plus a value from 0 to 1999, so a tick fires every 4000 to 5999
                // ms.
                timer.Interval = 4000 + new Random(iseed).Next(2000);
                timer.Elapsed += Timer_Elapsed;
                timer.Enabled = true;
                timer.Start();


            }
            catch (Exception ex)
            {
                // Any failure during setup is logged at debug level and swallowed, so the caller
                // gets the unchanged result value.
                LogHelper.Logger.Debug("BondCommandPoriInfoViewModel", ex);
            }
            return result;
        }
        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (posLock)
            {
                foreach (StockPositionInfo item in PositionInfos)
                {
                    item.UpdateHolding();
                }
                // Flag handling runs on the UI thread: first tick with times 0 leaves
                // isfirsttimeer true and sets times to 1; the second tick sees times 1 and clears
                // it.
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (times > 0)
                        {
                            isfirsttimeer = false;
                        }
                        if (isfirsttimeer)
                        {
                            times++;
                        }
                    })
                    , "Timer_Elapsed");
            }

        }

        /// <summary>
        /// Quote prices are scaled by 1000 first, then Last_price is recomputed as NewPrice /
        /// PriceUnit, falling back to PrevClose / PriceUnit when NewPrice is 0; e.g. NewPrice
        /// 105230 with PriceUnit 1000 gives 105.23. Up and down limits fall back to the last price
        /// when zero.
        /// </summary>
        void UpdateQuoInfo(StockPositionInfo item, QuotationData quo)
        {
            if (quo != null && quo.stockData != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {

                    item.Last_price = quo.stockData.NewPrice / 1000d;
                    item.Pre_close_price = quo.stockData.PrevClose / 1000d;
                    if (item.Last_price < 1e-5)
                        item.Last_price = item.Pre_close_price;
                    item.Up_price = quo.stockData.UpPrice / 1000d != 0 ? quo.stockData.UpPrice / 1000d : item.Last_price;
                    item.Down_price = quo.stockData.DownPrice / 1000d != 0 ? quo.stockData.DownPrice / 1000d : item.Last_price;

                    item.Last_price = (double)quo.stockData.NewPrice / (double)quo.stockData.PriceUnit;
                    //停牌时最新价取昨收价
                    if (quo.stockData.NewPrice == 0)
                        item.Last_price = (double)quo.stockData.PrevClose / (double)quo.stockData.PriceUnit;

                    // Runs after the prices are set so hold P&L uses the final last price.
                    item.CalculateHoldPandl();

                }), "UpdateQuoInfo");
            }
        }

        void Instance_OnPositionsUpdated(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            lock (posLock)
            {
                foreach (StockPositionInfoModel p in newPositions)
                {
                    UpdatePosition(p);
                }

                // The whole subCodes list is resubscribed after merging so codes added by
                // UpdatePosition start receiving quotes.
                QuotationDataCenter.Instance.SubQuotation(subCodes, this);
            }
        }

        void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            lock (posLock)
            {
                UpdatePosition(newPosition);

                QuotationDataCenter.Instance.SubQuotation(subCodes, this);
            }
        }

        void GetPositions()
        {
            // subCodes is rebuilt from scratch here, so any codes added earlier by UpdatePosition
            // are replaced by the codes of the current snapshot.
            subCodes.Clear();

            List<StockPositionInfo> listtemp = new List<StockPositionInfo>();
            var temp = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo();
            foreach (var o in temp)
            {
                // Keeps only Stock_type 21 to 45 except 27, Invest_type 1 and Exchange_no other
                // than 5; e.g. type 30 passes, type 27 or type 46 does not. UpdatePosition applies
                // the identical test.
                if (o.Stock_type >= 21 && o.Stock_type <= 45 && o.Stock_type != 27
                    && o.Invest_type == 1 && o.Exchange_no != 5)
                {
                    var p = new StockPositionInfo(o);
                    listtemp.Add(p);
                    subCodes.Add(new SubQuotationCode
                    {
                        Code = o.Stock_code,
                        StockCodeNo = o.StockCodeNo,
                        ExchangeNo = o.Exchange_no
                    });
                }
            }
            // On the UI thread, snapshot entries already shown (same group, account and code) are
            // dropped, then the property is replaced with existing rows plus the new ones, which
            // raises a change notification for the binding.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (StockPositionInfo p in PositionInfos)
                {
                    listtemp.RemoveAll(o => o.Exch_group_No == p.Exch_group_No && o.AssetAccoNo == p.AssetAccoNo && o.StockCodeNo == p.StockCodeNo);
                }
                PositionInfos = new ObservableCollection<StockPositionInfo>(PositionInfos.Concat(listtemp));
            }), "GetPositions");
            // Called right after posting the merge, without waiting for it to run on the UI
            // thread.
            QuotationDataCenter.Instance.SubQuotation(subCodes, this);
        }

        void UpdatePosition(StockPositionInfoModel newPosition)
        {
            if (newPosition.Stock_type >= 21 && newPosition.Stock_type <= 45 && newPosition.Stock_type != 27
                    && newPosition.Invest_type == 1 && newPosition.Exchange_no != 5)
            {
                // A position is identified by exchange group, asset account and stock code number
                // together.
                StockPositionInfo existedPosition = PositionInfos.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.StockCodeNo == newPosition.StockCodeNo);

                if (existedPosition != null)
                {
                    existedPosition.Update(newPosition);
                    // 刷新统计项
                    this.UpdateCalculateAggregates(gridView);
                }
                else
                {
                    StockPositionInfo info = new StockPositionInfo(newPosition);                    
                    // Invoke blocks until the row is inserted at the top, so the next lookup under
                    // posLock already finds it and does not add a duplicate.
                    Dispatcher.Invoke(
                        new Action(() =>
                        {
                            PositionInfos.Insert(0, info);
                        }), "UpdatePosition"
                        );

                    QuotationDataCenter.Instance.GetLastQuotation(info.StockCodeNo, info.Exchange_no,info.StockCode);

                    // Codes are de-duplicated by stock code number and exchange, so several
                    // accounts holding one bond share a single subscription entry.
                    if (subCodes.FirstOrDefault(o => o.StockCodeNo == info.StockCodeNo && o.ExchangeNo == info.Exchange_no) == null)
                    {
                        subCodes.Add(new SubQuotationCode
                        {
                            ExchangeNo = info.Exchange_no,
                            StockCodeNo = info.StockCodeNo,
                            Code = info.StockCode
                        });
                    }
                }
            }
        }

        ObservableCollection<StockPositionInfo> positionInfos = new ObservableCollection<StockPositionInfo>();
        /// <summary>
        /// The setter is used by GetPositions to swap in a merged collection; other paths mutate
        /// the existing collection in place.
        /// </summary>
        public ObservableCollection<StockPositionInfo> PositionInfos
        {
            get
            {
                return positionInfos;
            }
            set
            {
                SetProperty(ref positionInfos, value);
            }
        }

        private List<SubQuotationCode> subCodes = new List<SubQuotationCode>();

        public ICommand RefreshCmd
        {
            get
            {
                if (refreshCmd == null)
                {
                    refreshCmd = new DelegateCommand(RefreshInfo);
                }
                return refreshCmd;
            }
        }
        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshInfo()
        {
            // Only asks the trading data center to query positions; nothing in this view model
            // changes here.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition();
        }
        public ICommand DoubleClickPositionCmd
        {
            get
            {
                if (_doubleClickPositionCmd == null)
                {
                    _doubleClickPositionCmd = new DelegateCommand<StockPositionInfo>(DoubleClickPosition);
                }
                return _doubleClickPositionCmd;
            }
        }
        /// <summary>
        /// 双击时触发
        /// </summary>
        /// <param name="obj"></param>
        void DoubleClickPosition(StockPositionInfo obj)
        {
            // A double-click with no row selected is ignored.
            if (obj == null)
            {
                return;
            }
            // Command_available_qty is passed as the available quantity, and VMType marks the
            // sender as the bond command view.
            PositionDoubleClickArg arg = new PositionDoubleClickArg
            {
                Product_No = obj.Product_No,
                Exch_group_No = obj.Exch_group_No,
                Asset_account_No = obj.AssetAccoNo,
                Available_qty = obj.Command_available_qty,
                StockCode = obj.StockCode,
                VMType = VMType.BondCommand,
            };
            EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickArg>>().Publish(arg);
        }
        /// <summary>
        /// Must be called before aggregates, column customization or export, since those all use
        /// gridView.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("BondCommandPoriInfoView", gridView);
        }
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            // Uses the same layout key as InitGridField so the dialog edits the columns set up for
            // this grid.
            GridParamDlgViewModel obj = new GridParamDlgViewModel("BondCommandPoriInfoView", gridView);
            this.ShowDialog<GridParamDlgView>(obj);
        }
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }

        void ExportData()
        {
            GridViewExportHelper exporter = new GridViewExportHelper();
            exporter.Export(gridView, this);
        }

        /// <summary>
        /// Quote callback: only acts while isfirsttimeer is true, recalculating P&amp;L for rows
        /// matching the quote's code and exchange, then clearing the flag so later quotes are
        /// ignored here.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (isfirsttimeer)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (StockPositionInfo item in PositionInfos.Where(o => o.StockCode == obj.Code && o.Exchange_no == obj.ExchangeNo))
                    {
                        item.CalculateHoldPandl();
                    }
                    isfirsttimeer = false;
                }), "OnQuotationRecevied");
            }
        }

        /// <summary>
        /// 反注册
        /// </summary>
        public override void UnInit()
        {
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            // Removing a newly created delegate still detaches the handler, because delegate
            // removal matches by target and method.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= new Action<StockPositionInfoModel>(Instance_OnPositionUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= new Action<string, List<StockPositionInfoModel>>(Instance_OnPositionsUpdated);
            timer.Elapsed -= Timer_Elapsed;
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }

    }
}
