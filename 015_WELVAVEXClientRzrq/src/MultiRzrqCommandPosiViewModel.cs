/*
 * Keeps a grid list of stock positions limited to accounts whose AssetAccoType is 5, in step with
 * the trading data center and with live quotations. Init loads the rows and subscribes to
 * account-selection events. DoInit then hooks the position update events and starts a timer that
 * refreshes holdings about every four to six seconds. Account switches, position events, timer
 * ticks and quotation callbacks reach the rows through the dispatcher, and each accepted stock
 * code is added to subLists and resubscribed for quotes. UnInit undoes the subscriptions made by
 * Init and DoInit and closes the timer.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    public class MultiRzrqCommandPosiViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// 可用定时器
        /// </summary>
        private Timer timer = new Timer();

        /// <summary>
        /// Quotation codes for this view, one per StockCodeNo and ExchangeNo pair. Entries are
        /// added but never removed within this class, and the whole list is passed to SubQuotation
        /// on each reload and position update.
        /// </summary>
        private List<SubQuotationCode> subLists = new List<SubQuotationCode>();

        #region variable
        private ObservableCollection<StockPositionInfo> _PositionInfos = new ObservableCollection<StockPositionInfo>();
        private StockPositionInfo _SelectedPosiInfo;
        /// <summary>
        /// Account selection used to narrow the rows when link_hold is on. GetPositions and
        /// UpdatePosition overwrite it from LinkHoldAccountDataCenter and set IsNotLinkHold to
        /// false before matching.
        /// </summary>
        private SelectRzrqAccountEventArgs SelectedAccountInfo = new SelectRzrqAccountEventArgs();
        /// <summary>
        /// Value of the link_hold setting, read again on each GetPositions call; UpdatePosition
        /// uses whatever the last reload read.
        /// </summary>
        bool LinkHold;
        /// <summary>
        /// Reentrancy flag for Timer_Elapsed: 0 when idle, 1 while a tick runs. It is static, so
        /// every instance of this view model shares it, and one instance's tick is skipped while
        /// another instance's tick is in progress.
        /// </summary>
        private static int inTimer = 0;
        /// <summary>
        /// times and isfirsttimeer together end a startup phase. The first timer tick leaves
        /// isfirsttimeer true and raises times to 1. The second tick sees times &gt; 0 and clears
        /// isfirsttimeer for good, which stops OnQuotationRecevied from recalculating rows.
        /// </summary>
        private int times = 0;
        private bool isfirsttimeer = true;
        #endregion

        #region process
        /// <summary>
        /// 构造
        /// </summary>
        public MultiRzrqCommandPosiViewModel()
        {
        }
        #endregion

        #region property
        public ObservableCollection<StockPositionInfo> PositionInfos
        {
            get { return _PositionInfos; }
            // GetPositions replaces the whole collection rather than editing it, so the grid picks
            // up a reload through the change notification raised here.
            set
            {
                SetProperty(ref _PositionInfos, value, "PositionInfos");
            }
        }

        public StockPositionInfo SelectedPosiInfo
        {
            get { return _SelectedPosiInfo; }
            set
            {
                SetProperty(ref _SelectedPosiInfo, value, "SelectedPosiInfo");
            }
        }
        #endregion

        /// <summary>
        /// The account-event subscription comes first, then the initial full load. Only after that
        /// does DoInit hook the incremental position events and start the timer.
        /// </summary>
        public void Init()
        {
            EventAggregator.GetEvent<PubSubEvent<SelectRzrqAccountEventArgs>>().Subscribe(DoSelectAccountEvent);
            GetPositions();
            DoInit();
        }

        /// <summary>
        /// 选择不同账户
        /// </summary>
        private void DoSelectAccountEvent(SelectRzrqAccountEventArgs arg)
        {
            if (arg == null)
            {
                return;
            }
            // Events not flagged ISCommand are ignored. When IsNotLinkHold is false the account is
            // taken from LinkHoldAccountDataCenter; in either case the list is rebuilt from
            // scratch.
            if (!arg.ISCommand)
            {
                return;
            }
            if (!arg.IsNotLinkHold)
            {
                SelectedAccountInfo = LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount;
            }
            GetPositions();
        }

        /// <summary>
        /// 获取持仓数据
        /// </summary>
        private void GetPositions()
        {
            // Rebuilds the rows from every position in the data center. Each position must pass
            // FilterOrderInfo, and its code is added to subLists unless an entry with the same
            // StockCodeNo and ExchangeNo already exists. With link_hold on, only rows that match
            // an entry of the selected account survive.
            LinkHold = ConfigCenter.Instance.GetConfigBool(ConfigType.RzrqCommPostion, "link_hold", false);
            var infos = new List<StockPositionInfo>();
            List<StockPositionInfoModel> positions = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo();
            foreach (var newPosition in positions)
            {
                if (FilterOrderInfo(newPosition))
                {
                    StockPositionInfo positionInfo = new StockPositionInfo(newPosition);
                    infos.Add(positionInfo);
                    if (subLists.FirstOrDefault(p => p.StockCodeNo == newPosition.StockCodeNo && p.ExchangeNo == newPosition.Exchange_no) == null)
                    {
                        subLists.Add(new SubQuotationCode { Code = newPosition.Stock_code, StockCodeNo = newPosition.StockCodeNo, ExchangeNo = newPosition.Exchange_no });
                    }
                }
            }
            if (LinkHold)
            {
                // When link_hold is on but RzrqCommStockAccount is false, the grid is cleared and
                // the method returns before subscribing, though the codes found above are already
                // in subLists.
                if (!LinkHoldAccountDataCenter.Instance.RzrqCommStockAccount)
                {
                    Dispatcher.Invoke((Action)(() =>
                    {
                        PositionInfos.Clear();
                    }), "GetPositions", 122);
                    return;
                }
                SelectedAccountInfo = LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount;
                SelectedAccountInfo.IsNotLinkHold = false;
                // All three keys must match. Example: AccountInfo holds one entry for product 1,
                // asset account A and group G; a position with product 1, account A and group H is
                // dropped.
                infos = infos.Where(pos => SelectedAccountInfo.AccountInfo.FirstOrDefault(p => p.AssetAccoNo == pos.AssetAccoNo && p.Exch_group_No == pos.Exch_group_No && p.Product_No == pos.Product_No) != null).ToList();
            }
            Dispatcher.Invoke((Action)(() =>
            {
                PositionInfos = new ObservableCollection<StockPositionInfo>(infos.ToList());
            }), "GetPositions", 137);
            // Subscribes with the full accumulated list, passing this view model as the
            // IQuotaCallBack whose OnQuotationRecevied receives the quotes.
            QuotationDataCenter.Instance.SubQuotation(subLists, this);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void DoInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += Instance_OnPositionsUpdated;

            //如果先spcalc后LD的话，为了避免CPU出现瞬时高峰期,令timer均匀分布
            int seed = unchecked((int)DateTime.Now.Ticks);
            // Next(2000) returns 0 to 1999, so the interval runs from 4000 to 5999 ms. Seeding
            // from the clock ticks lets views created at different moments tick at different
            // times.
            timer.Interval = 4000 + new Random(seed).Next(2000);
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
            timer.Start();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Exchange returns the old value, so only a caller that finds 0 runs the update. An
            // overlapping tick sees 1 and does nothing rather than queuing.
            if (System.Threading.Interlocked.Exchange(ref inTimer, 1) == 0)
            {
                myDispatachInvoke(() =>
                {
                    // Each row recomputes its holding values in place; no rows are added or
                    // removed here.
                    foreach (var o in PositionInfos)
                    {
                        o.UpdateHolding();
                    }
                    // Queued after the holdings pass; the times field shows how two ticks end the
                    // startup phase.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (times > 0)
                        {
                            isfirsttimeer = false;
                        }

                        if (isfirsttimeer)
                        {
                            times++;
                        }
                    }), "Timer_Elapsed", 171);
                }, "Timer_Elapsed");
                // The flag is released only after myDispatachInvoke returns.
                System.Threading.Interlocked.Exchange(ref inTimer, 0);
            }
        }

        /// <summary>
        /// 更新持仓信息
        /// </summary>
        private void Instance_OnPositionsUpdated(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            // A whole batch goes through UpdatePosition one position at a time, then quotes are
            // resubscribed once for the batch.
            myDispatachInvoke(() =>
            {
                foreach (var newPosition in newPositions)
                {
                    UpdatePosition(newPosition);
                }
                QuotationDataCenter.Instance.SubQuotation(subLists, this);
            });
        }

        /// <summary>
        /// 持仓信息更新
        /// </summary>
        private void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            // A single position is handled like one item of a batch, with its own resubscription.
            myDispatachInvoke(() =>
            {
                UpdatePosition(newPosition);
                QuotationDataCenter.Instance.SubQuotation(subLists, this);
            });
        }

        /// <summary>
        /// 更新持仓信息
        /// </summary>
        private void UpdatePosition(StockPositionInfoModel newPosition)
        {
            // Positions that FilterOrderInfo rejects are ignored, so an existing row for them is
            // neither updated nor removed.
            if (!FilterOrderInfo(newPosition))
            {
                return;
            }
            // Rows are matched on Exch_group_No, AssetAccoNo, Product_No and StockCodeNo;
            // Exchange_no is not part of this key.
            StockPositionInfo item = PositionInfos.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.Product_No == newPosition.Product_No && p.StockCodeNo == newPosition.StockCodeNo);
            // This follows the same link-hold account rule as GetPositions. When no account
            // matches, an existing row is not updated and no new row is added. When
            // RzrqCommStockAccount is false, the update is dropped, as the list is kept empty.
            if (LinkHold)
            {
                if (!LinkHoldAccountDataCenter.Instance.RzrqCommStockAccount)
                {
                    return;
                }
                SelectedAccountInfo = LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount;
                SelectedAccountInfo.IsNotLinkHold = false;
                if (SelectedAccountInfo.AccountInfo.FirstOrDefault(p => p.AssetAccoNo == newPosition.AssetAccoNo && p.Exch_group_No == newPosition.Exch_group_No && p.Product_No == newPosition.Product_No) == null)
                {
                    return;
                }
            }
            if (item != null)
            {
                item.Update(newPosition);
            }
            else
            {
                StockPositionInfo info = new StockPositionInfo(newPosition);
                // New positions go to the top of the grid. The last known quote is looked up so
                // CalculateHoldPandl can run at once when a quote already exists, and the code is
                // added to subLists for later callbacks.
                PositionInfos.Insert(0, info);
                QuotationData quo = QuotationDataCenter.Instance.GetLastQuotation(info.StockCodeNo, info.Exchange_no, info.StockCode);
                UpdateQuoInfo(info, quo);
                if (subLists.FirstOrDefault(o => o.StockCodeNo == info.StockCodeNo && o.ExchangeNo == info.Exchange_no) == null)
                {
                    subLists.Add(new SubQuotationCode { ExchangeNo = info.Exchange_no, StockCodeNo = info.StockCodeNo, Code = info.StockCode });
                }
            }
        }

        #region tool
        private bool FilterOrderInfo(StockPositionInfoModel newPosition)
        {
            // Keeps a position only when all of these hold: Invest_type is 1, Stock_type is not
            // 27, Stock_code is not "888880", and Exchange_no is not 3, 4 or 5. The account with
            // the same Product_No, AssetAccoNo and Exch_group_No must also have AssetAccoType 5.
            // Example: Invest_type 2 returns false without the account lookup, and a missing
            // account also returns false.
            if (!(newPosition.Stock_type == 27 || newPosition.Stock_code == "888880" || newPosition.Exchange_no == 3 || newPosition.Exchange_no == 4 || newPosition.Exchange_no == 5 || newPosition.Invest_type != 1))
            {
                AccountModel account = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault(o => o.Product_No == newPosition.Product_No && o.AssetAccoNo == newPosition.AssetAccoNo && o.Exch_group_No == newPosition.Exch_group_No);
                if (account != null && account.AssetAccoType == 5)
                {
                    return true;
                }
            }
            return false;
        }

        private void UpdateQuoInfo(StockPositionInfo item, QuotationData quo)
        {
            // The quote is only checked for being present with stockData and is not passed on;
            // CalculateHoldPandl runs later on the dispatcher.
            if (quo != null && quo.stockData != null)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    item.CalculateHoldPandl();
                }), "UpdateQuoInfo", 278);
            }
        }
        #endregion

        #region IQuotaCallBack
        public void OnQuotationRecevied(QuotationData obj)
        {
            // A quote triggers recalculation only during startup, before the second timer tick
            // clears isfirsttimeer. After that, the timer's UpdateHolding pass refreshes the rows.
            if (isfirsttimeer)//timer滞后问题
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    List<StockPositionInfo> list = new List<StockPositionInfo>();
                    // Rows are matched on StockCode and Exchange_no and copied to a separate list,
                    // so the loop below doesn't enumerate PositionInfos itself.
                    list.AddRange(PositionInfos.Where(o => o.StockCode == obj.Code && o.Exchange_no == obj.ExchangeNo));
                    foreach (var o in list)
                    {
                        o.CalculateHoldPandl();
                    }
                }), "OnQuotationRecevied", 296);
            }
        }
        #endregion

        #region gridview
        /// <summary>
        /// Both the custom-column and export commands act on the grid stored here, so they depend
        /// on this having been called. The field layout is set up under ParentName.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField(ParentName, gridView);
        }

        private RadGridView gridView;
        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Commands are created on first access and reused after that.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // The dialog is keyed by ParentName, the same key SetRadGridView uses for the grid's
            // field layout.
            GridParamDlgViewModel vm = new GridParamDlgViewModel(ParentName, gridView, null);
            ShowDialog<GridParamDlgView>(vm);
        }

        private ICommand _exportDataCommand;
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

        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }

        private string ParentName = "MultiRzrqCommandPosiView";

        private ICommand collectCmd;
        public ICommand CollectCmd
        {
            get
            {
                if (collectCmd == null)
                {
                    collectCmd = new DelegateCommand(CollectStockCodeCmd);
                }
                return collectCmd;
            }
        }

        /// <summary>
        /// Runs the same full reload as an account change.
        /// </summary>
        private void CollectStockCodeCmd()
        {
            GetPositions();
        }
        #endregion

        #region 公共命令
        private ICommand refreshCmd;
        public ICommand RefreshCmd
        {
            get
            {
                if (refreshCmd == null)
                {
                    refreshCmd = new DelegateCommand(RefreshInfos);
                }
                return refreshCmd;
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshInfos()
        {
            // Only issues the two queries; PositionInfos is not touched here.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }
        #endregion

        #region 双击股票查询行情事件
        private ICommand dBOrderInfoCommand;
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (dBOrderInfoCommand == null)
                {
                    dBOrderInfoCommand = new DelegateCommand<object>(DoubleClickSelected);
                }
                return dBOrderInfoCommand;
            }
        }

        private void DoubleClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }
            StockPositionInfo item = obj as StockPositionInfo;
            if (item == null)
            {
                return;
            }
            // Values other than a StockPositionInfo are ignored. For a row, publishes its
            // StockCodeNo with IsCheckByCode false and the InStockTrading client type.
            DoubleClickStockPositionEventArgs eventArgs = new DoubleClickStockPositionEventArgs();
            eventArgs.StockCodeNo = item.StockCodeNo;
            eventArgs.IsCheckByCode = false;
            eventArgs.ClientType = WELVAVEX.Client.Commom.Enums.ClientType.InStockTrading;
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Publish(eventArgs);
        }
        #endregion

        /// <summary>
        /// Releases what Init and DoInit set up: the timer, the account-event subscription, both
        /// position handlers and the quotation subscription. Then it runs the base cleanup.
        /// </summary>
        public override void UnInit()
        {
            if (timer != null)
            {
                timer.Close();
            }
            EventAggregator.GetEvent<PubSubEvent<SelectRzrqAccountEventArgs>>().Unsubscribe(DoSelectAccountEvent);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= Instance_OnPositionsUpdated;
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }
    }
}
