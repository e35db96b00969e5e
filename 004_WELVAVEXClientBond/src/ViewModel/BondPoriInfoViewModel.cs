/*
 * Keeps a grid-bound list of bond positions drawn from the stock trading data center and keeps
 * their market quotations subscribed. Init hooks the single-position and batch-position events,
 * loads a snapshot through GetPositions, then starts a timer that refreshes holdings every 4 to 6
 * seconds. Pushed positions pass through myDispatachInvoke into UpdatePosition, which either
 * updates the matching row or inserts a new one and extends subCodes; the handler then re-sends
 * the whole subCodes list to QuotationDataCenter. Until the second timer tick, quotation callbacks
 * recompute hold P&L for the matching rows. UnInit detaches the subscription, both events and the
 * timer handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Extensions;
using System.Collections.ObjectModel;
using System.Threading;
using System.Timers;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Bond.ViewModel
{
    public class BondPoriInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {

        /// <summary>
        /// Events are attached before the snapshot is read, so positions pushed during loading
        /// still reach UpdatePosition. The timer interval is 4000 plus a random 0 to 1999 ms, which
        /// gives 4000 to 5999 ms.
        /// </summary>
        public bool Init()
        {
            bool res = false;
            try
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnPositionUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += Instance_OnPositionsUpdated;
                GetPositions();
                int i = 0;
                int.TryParse(DateTime.Now.Ticks.ToString(), out i);
                timer.Interval = (4000 + new Random(i).Next(2000));
                timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
                timer.Enabled = true;
                timer.Start();
 
            }
            catch (Exception e)
            {
                LogHelper.Logger.Error("债券持仓初始化失败:" + e);
            }
            return res;
        }
        private int times = 0;
        private bool isfirsttimeer = true;
        /// <summary>
        /// Static, so this busy flag is shared by every instance of this view model rather than
        /// held per window.
        /// </summary>
        private static int intTimer = 0;

        System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Interlocked.Exchange sets the flag and returns its old value, so a tick that starts
        /// while another is still running in any instance is skipped instead of queued. The
        /// dispatcher block drives the first-pass state: on tick 1, times goes from 0 to 1; on tick
        /// 2, times &gt; 0 clears isfirsttimeer, which turns off OnQuotationRecevied's
        /// recalculation.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (Interlocked.Exchange(ref intTimer, 1) == 0)
            {
                for (int i = 0; i < PositionInfos.Count; i++)
                {
                    PositionInfos[i].UpdateHolding();
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (times > 0)
                        isfirsttimeer = false;
                    if (isfirsttimeer)
                        times++;
                }));
                Interlocked.Exchange(ref intTimer, 0);
            }
        }

        private void Instance_OnPositionsUpdated(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in newPositions)
                {
                    UpdatePosition(item);
                }
                // All of subCodes is re-sent after each batch, so codes added by UpdatePosition
                // become subscribed.
                QuotationDataCenter.Instance.SubQuotation(subCodes, this);
            });
        }
        private void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            myDispatachInvoke(() =>
            {
                UpdatePosition(newPosition);
                QuotationDataCenter.Instance.SubQuotation(subCodes, this);
            });
        }
        private List<SubQuotationCode> subCodes = new List<SubQuotationCode>();

        ObservableCollection<StockPositionInfo> positionInfos = new ObservableCollection<StockPositionInfo>();

        /// <summary>
        /// subCodes is cleared first so repeated loads do not pile up duplicate codes. The list is
        /// built off the UI thread, and the collection is then replaced as a whole through
        /// BeginInvoke. The subscription is sent at once and does not wait for that swap.
        /// </summary>
        private void GetPositions()
        {
            subCodes.Clear();
            List<StockPositionInfo> listtemp = new List<StockPositionInfo>();
            var positionInfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo();
            foreach (var item in positionInfos)
            {
                // Keeps Stock_type 21 to 45 inclusive except 27, and drops Exchange_no 5. For
                // example, type 21 and type 45 pass but 27 does not. UpdatePosition repeats this
                // test, and the two must match or pushed rows will differ from loaded ones.
                if (item.Stock_type >=21&& item.Stock_type <= 45 && item.Stock_type != 27 && item.Exchange_no != 5)
                {
                    StockPositionInfo info = new StockPositionInfo(item);
                    listtemp.Add(info);
                    subCodes.Add(new SubQuotationCode() { Code = item.Stock_code, StockCodeNo = item.StockCodeNo, ExchangeNo = item.Exchange_no });
                }
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PositionInfos = new ObservableCollection<StockPositionInfo>(listtemp);
            }));
            QuotationDataCenter.Instance.SubQuotation(subCodes, this);
        }

        /// <summary>
        /// A row is identified by the triple of Exch_group_No, AssetAccoNo and StockCodeNo.
        /// Positions that fail the bond filter are ignored silently.
        /// </summary>
        private void UpdatePosition(StockPositionInfoModel newPosition)
        {
            if (newPosition.Stock_type >=21&& newPosition.Stock_type <= 45 && newPosition.Stock_type != 27 && newPosition.Exchange_no != 5)
            {
                var oldPosition = PositionInfos.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No
                                    && p.AssetAccoNo == newPosition.AssetAccoNo
                                    && p.StockCodeNo == newPosition.StockCodeNo);
                if (oldPosition != null)
                {
                    // An existing row is updated on the UI thread, and the grid's aggregate totals
                    // are then recomputed from gridView.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        oldPosition.Update(newPosition);
                        UpdateCalculateAggregates(gridView);
                    }));
                }
                else
                {
                    StockPositionInfo info = new StockPositionInfo(newPosition);
                    // Invoke is synchronous, so the row is in PositionInfos before the quotation
                    // request and subscription step run. Index 0 places the newest position at the
                    // top.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        PositionInfos.Insert(0, info);
                    }));
                    QuotationDataCenter.Instance.GetLastQuotation(info.StockCodeNo, info.Exchange_no, info.StockCode);
                    // The subscription key is StockCodeNo plus Exchange_no, so the same bond held
                    // in two accounts adds only one code.
                    if (subCodes.FirstOrDefault(o => o.StockCodeNo == info.StockCodeNo && o.ExchangeNo == info.Exchange_no) == null)
                    {
                        subCodes.Add(new SubQuotationCode()
                        {
                            ExchangeNo = info.Exchange_no,
                            StockCodeNo = info.StockCodeNo,
                            Code = info.StockCode
                        });
                    }
                }
            }
        }

        /// <summary>
        /// This runs only while isfirsttimeer is set. The first quotation to arrive clears the flag
        /// itself, so later ticks get no P&amp;L recalculation from this path; after that the
        /// timer's UpdateHolding refreshes the rows.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (isfirsttimeer)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var tmps = PositionInfos.Where(o => o.StockCode == obj.Code && o.Exchange_no == obj.ExchangeNo);
                    foreach (var item in tmps)
                    {
                        item.CalculateHoldPandl();
                    }
                    NeedUpdate = true;
                    isfirsttimeer = false;
                }));
            }
        }

        public ObservableCollection<StockPositionInfo> PositionInfos
        {
            get { return positionInfos; }
            set
            {
                SetProperty(ref positionInfos, value, "PositionInfos");
            }
        }

        private System.Windows.Input.ICommand refreshCmd;
        /// <summary>
        /// 刷新
        /// </summary>
        public System.Windows.Input.ICommand RefreshCmd
        {
            get
            {
                if (refreshCmd == null)
                    refreshCmd = new Microsoft.Practices.Prism.Commands.DelegateCommand(RefreshInfo);
                return refreshCmd;
            }
        }

        /// <summary>
        /// This only asks the data center to re-query. Results come back through
        /// OnStockPositionRecevied into Instance_OnPositionsUpdated.
        /// </summary>
        public void RefreshInfo()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition();
        }

        private System.Windows.Input.ICommand _doubleClickPositionCmd;
        public System.Windows.Input.ICommand DoubleClickPositionCmd
        {
            get
            {
                if (_doubleClickPositionCmd == null)
                    _doubleClickPositionCmd = new Microsoft.Practices.Prism.Commands.DelegateCommand<StockPositionInfo>(DoubleClickPosition);
                return _doubleClickPositionCmd;
            }
        }

        /// <summary>
        /// A null selection does nothing. Otherwise the position's account, group and available
        /// quantity are published with VMType.PAWNBOND for whatever order window listens to
        /// PositionDoubleClickArg.
        /// </summary>
        private void DoubleClickPosition(StockPositionInfo obj)
        {
            if (obj == null)
                return;
            PositionDoubleClickArg arg = new PositionDoubleClickArg()
            {
                Product_No = obj.Product_No,
                Exch_group_No = obj.Exch_group_No,
                Asset_account_No = obj.AssetAccoNo,
                Available_qty = obj.Order_available_qty,
                StockCode = obj.StockCode,
                VMType = VMType.PAWNBOND
            };
            EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickArg>>().Publish(arg);
        }

        private Telerik.Windows.Controls.RadGridView gridView;
        /// <summary>
        /// The layout key "StockHoldInfoView" must match the key in DoCustomColumn, so that saved
        /// column settings and the column dialog refer to the same grid layout.
        /// </summary>
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("StockHoldInfoView", gridView);
        }

        private System.Windows.Input.ICommand customColumnsCommand;
        public System.Windows.Input.ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            GridParamDlgViewModel viewModel  = new GridParamDlgViewModel("StockHoldInfoView", gridView, null);
            ShowDialog<SetParamDlg.GridParamDlgView>(viewModel);
        }

        private System.Windows.Input.ICommand _exportDataCommand;
        public System.Windows.Input.ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
            var helper = new ClientPlugin.GridViewExportHelper();
            helper.Export(gridView, this);
        }
        /// <summary>
        /// Quotation subscriptions are removed first, then both position events and the timer
        /// handler are detached before base cleanup, so no pushes or ticks reach a torn-down view.
        /// </summary>
        public override void UnInit()
        {
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= Instance_OnPositionsUpdated;
            timer.Elapsed -= Timer_Elapsed;
            base.UnInit();
        }
    }
}
