/*
 * Keeps a grid-bound list of margin-trading liability summary rows in step with the trading data
 * center. The constructor subscribes to batch and single-record liability events and to the
 * account-selection event, then loads a snapshot through GetLiabilitieInfos; UnInit removes the
 * same subscriptions. Incoming records are moved onto the dispatcher and merged one by one by
 * UpdateRzrqPosiLiabilityInfo, while a reload rebuilds the whole list. Both paths share
 * FilterOrderInfo and the linked-account rule, which is driven by the "link_hold" trade setting
 * and LinkHoldAccountDataCenter. Grid commands handle column layout, export, reload and
 * double-click publishing of the row's stock code.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券-融资融券负债汇总界面
    /// </summary>
    public class MultiRzrqCommandFinaLiabilitySumInfoViewModel : LDWindowViewModel
    {
        #region 定义绑定的显示数据和命令
        /// <summary>
        /// 负债汇总信息界面显示的汇总数据
        /// </summary>
        private ObservableCollection<RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>();
        /// <summary>
        /// GetLiabilitieInfos replaces this collection as a whole. The setter goes through
        /// SetProperty, so bindings can see the new instance and are not left on the old one.
        /// </summary>
        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set { SetProperty(ref _LiabilitySumInfos, value); }
        }

        RzrqLiabilitySumInfoModel _SelectedLiabilityInfo = null;
        public RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref _SelectedLiabilityInfo, value); }
        }
        #endregion

        public MultiRzrqCommandFinaLiabilitySumInfoViewModel()
        {
            //订阅负债数据更新的事件
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs>>().Subscribe(DoSelectAccountEvent);
            // The initial snapshot is loaded only after the handlers are attached.
            GetLiabilitieInfos();
        }

        /// <summary>
        /// Detaches the three handlers the constructor attached. Otherwise the data center
        /// singleton would keep holding this view model through its events and keep calling it.
        /// </summary>
        public override void UnInit()
        {
            //退订负债数据更新
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs>>().Unsubscribe(DoSelectAccountEvent);
            base.UnInit();
        }
        /// <summary>
        /// 联动执行自码
        /// </summary>
        /// <param name="arg"></param>
        private void DoSelectAccountEvent(WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs arg)
        {
            if (arg == null)
            {
                return;
            }
            // Only events whose ISCommand flag is set concern this command view. All other
            // account-selection events are dropped.
            if (!arg.ISCommand)
            {
                return;
            }

            // When IsNotLinkHold is false, the event carries linkage, so the current linked
            // command account is copied before the reload. GetLiabilitieInfos reads it again
            // itself whenever linkage is on.
            if (!arg.IsNotLinkHold)
            {
                SelectedAccountInfo = LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount;
            }
            GetLiabilitieInfos();

        }



        /// <summary>
        /// 数据中心收到负债信息回报
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            // Each record is merged inside Dispatcher.BeginInvoke, so the bound
            // ObservableCollection is only changed on the dispatcher and not on the thread that
            // raised the event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in obj)
                {
                    UpdateRzrqPosiLiabilityInfo(item);
                }
            }),"InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied");
        }

        /// <summary>
        /// 数据中心收到负债信息更新
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            // A null update is dropped before anything is dispatched.
            if (obj == null)
            {
                return;
            }
            Dispatcher.BeginInvoke(new Action(() => { UpdateRzrqPosiLiabilityInfo(obj); }),"InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate");
        }
        /// <summary>
        /// 负债信息
        /// </summary>
        /// <param name="item"></param>
        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            //记录列表中是否有该记录
            var info = LiabilitySumInfos.FirstOrDefault(o => o.AccountNo == item.asset_acco_no
                                                        && o.ExchangeGroupNo == item.exch_group_no
                                                        && o.ProductNo == item.pd_no
                                                        && o.LiabilityType == item.debt_type
                                                        && o.ExchangeNo == item.exch_no
                                                        && o.StockCodeNo == item.stock_code_no);
            // A row is identified by six fields together: asset account, exchange group, product,
            // liability type, exchange and stock code. A matching row is updated in place while it
            // still passes FilterOrderInfo. It is removed once it fails, for example when all its
            // amounts reach zero.
            if (info != null)
            {
                if (FilterOrderInfo(item))
                {
                    //更新
                    info.Update(item);
                }
                else
                {
                    //清除旧的数据
                    LiabilitySumInfos.Remove(info);
                }
                return;
            }

            // A new record that fails the filter is never added.
            if (!FilterOrderInfo(item))
            {
                return;
            }
            info = new RzrqLiabilitySumInfoModel(item);

            // The setting is read again on each new row, so a change to link_hold affects later
            // merges without a reload.
            LinkHold = ConfigCenter.Instance.GetConfigBool(ConfigType.Trade, "link_hold", false);
            if (LinkHold)
            {
                // New rows are only added when a linked command stock account is kept and they
                // belong to one of its accounts, as in GetLiabilitieInfos; existing rows were
                // already filtered when added.
                if (!LinkHoldAccountDataCenter.Instance.RzrqCommStockAccount
                    || (LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount.AccountInfo.Exists(p =>
                    p.AssetAccoNo == info.AccountNo
                    && p.Exch_group_No == info.ExchangeGroupNo
                    && p.Product_No == info.ProductNo)) == false)
                {
                    return;
                }
            }
            LiabilitySumInfos.Add(info);
        }

        #region 联动执行自码



        /// <summary>
        /// Linkage flag. GetLiabilitieInfos and each new-row merge refresh it from the "link_hold"
        /// trade setting, read with false as the fallback value.
        /// </summary>
        private bool LinkHold; //联动执行状态
        /// <summary>
        /// Linked account whose AccountInfo entries decide which rows are shown while linkage is
        /// on. Each linked reload overwrites it from LinkHoldAccountDataCenter.
        /// </summary>
        WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs SelectedAccountInfo = new WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs();//当前联动账户
        /// <summary>
        /// 初始化账户数据
        /// </summary>
        private void GetLiabilitieInfos()
        {
            // Rebuilds the list from the data center snapshot. Rows that pass FilterOrderInfo are
            // collected in a local list, narrowed to the linked account when linkage is on, and
            // then swapped in as a new collection on the dispatcher.
            LinkHold = ConfigCenter.Instance.GetConfigBool(ConfigType.Trade, "link_hold", false);
            List<RzrqLiabilitySumInfoModel> infos = new List<RzrqLiabilitySumInfoModel>();//用于存储所筛选出的符合要求的记录
            // The current rows are cleared at once, so the grid is empty while the rebuild runs.
            LiabilitySumInfos.Clear();//清空负债汇总界面

            //侦查可以统计的账户和产品信息
            foreach (var o in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo())
            {
                if (FilterOrderInfo(o))
                {
                    var info = new RzrqLiabilitySumInfoModel(o);
                    infos.Add(info);
                }
            }
            // If linkage is on but no linked command stock account is kept, the grid stays empty
            // and the method returns before the swap.
            if (LinkHold)
            {
                if (LinkHoldAccountDataCenter.Instance.RzrqCommStockAccount == false)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        LiabilitySumInfos.Clear();
                    }),"GetLiabilitieInfos");
                    return;
                }
                SelectedAccountInfo = LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount;
                SelectedAccountInfo.IsNotLinkHold = false;
                // A row is kept only if its asset account, exchange group and product all match
                // one AccountInfo entry. For example, a row for account A in group 1 is dropped
                // when A is linked only under group 2.
                infos = infos.Where(pos => SelectedAccountInfo.AccountInfo.FirstOrDefault(p =>
                    p.AssetAccoNo == pos.AccountNo
                    && p.Exch_group_No == pos.ExchangeGroupNo
                    && p.Product_No == pos.ProductNo) != null).ToList();
            }

            // The filtered rows go in through the property setter as a new collection; the cleared
            // one is not refilled.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos);
            }),"GetLiabilitieInfos");
        }


        /// <summary>
        /// 过滤当前账户的信息
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            // An account that FindAsset cannot find passes this check. Only a found account with
            // CanStatistics false is excluded.
            var account = AccountDC.Ins.FindAsset(orderInfo.asset_acco_no);
            if (account != null && account.CanStatistics == false)//是否允许统计
            {
                return false;
            }
            //屏蔽流通券的信息的显示
            if (orderInfo.debt_type == 2)
            {
                return false;
            }
            //不显示空的数据
            double money = 0;
            // Outstanding interest is accrued interest less the prepaid return, plus current
            // interest less returned interest. A row is hidden only when three values are all
            // zero: this interest, the principal balance (current debt less returned debt, plus
            // financed-buy strike less repayment strike) and the repayment strike itself. Example:
            // debt 1000, returned 1000, both strikes 0 and every interest field 0 give 0, 0 and 0,
            // so the row is hidden.
            money = orderInfo.debt_interest_amt - orderInfo.pre_return_interest_amt + orderInfo.debt_interest - orderInfo.return_interest_amt;
            if (orderInfo.curr_debt_amt - orderInfo.debt_return_amt + orderInfo.debt_fina_buy_strike_amt - orderInfo.fina_return_strike_amt == 0 && orderInfo.fina_return_strike_amt == 0 && money == 0)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 网格使用相关属性和命令

        /// <summary>
        /// Name passed to GridFieldManager and GridParamDlgViewModel to identify this grid's column
        /// setup.
        /// </summary>
        private string ParentName = "MultiRzrqCommandFinaLiabilitySumInfoView";
        private RadGridView gridView = null;

        /// <summary>
        /// The column dialog and the export both work on the grid given here, so the view sets it
        /// before either one runs.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField(ParentName, this.gridView);
        }

        private ICommand customColumnsCommand;
        /// <summary>
        /// 定制列
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Each command is created on its first read and the same instance is returned
                // after that.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // The dialog receives this view's grid together with ParentName, so it works on this
            // grid's columns.
            GridParamDlgViewModel gridLayoutViewModel = new GridParamDlgViewModel(ParentName, this.gridView, null);

            ShowDialog<GridParamDlgView>(gridLayoutViewModel, null);

        }

        private ICommand _exportDataCommand;
        /// <summary>
        /// 导出文件命令
        /// </summary>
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
            helper.Export(this.gridView, this);
        }

        private ICommand _OrderSelectCmd;

        public ICommand OrderSelectCmd
        {
            get
            {
                if (_OrderSelectCmd == null)
                {
                    _OrderSelectCmd = new DelegateCommand(DoOrderSelect);
                }
                return _OrderSelectCmd;
            }
        }
        /// <summary>
        /// 过滤信息
        /// </summary>
        private void DoOrderSelect()
        {
            // A reload reruns the full rebuild, so the current filter and linkage settings apply
            // to every row.
            GetLiabilitieInfos();
        }
        private ICommand _DBOrderInfoCommand;
        /// <summary>
        /// 根据证券代码定位到现货交易界面
        /// </summary>
        public ICommand DBOrderInfoCommand
        {
            get
            {
                if (_DBOrderInfoCommand == null)
                {
                    _DBOrderInfoCommand = new DelegateCommand<object>(DoubleClickSelected);
                }
                return _DBOrderInfoCommand;
            }
        }

        private void DoubleClickSelected(object obj)
        {
            // Null, or any object that is not a summary row, is ignored.
            if (obj == null)
            {
                return;
            }
            RzrqLiabilitySumInfoModel re = obj as RzrqLiabilitySumInfoModel;
            if (re == null)
            {
                return;
            }
            // Publishes the row's stock code, with IsCheckByCode false and the EquityRestInfoView
            // client type, to any subscriber of this event.
            WELVAVEX.Client.Commom.EventArgs.DoubleClickStockPositionEventArgs arg = new Commom.EventArgs.DoubleClickStockPositionEventArgs();
            arg.StockCodeNo = re.StockCodeNo; //代码
            arg.IsCheckByCode = false;

            arg.ClientType = Commom.Enums.ClientType.EquityRestInfoView;
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.DoubleClickStockPositionEventArgs>>().Publish(arg);
        }
        #endregion

        public void RefreshInfos()
        {
            // Does not change the list itself; it only asks the data center to run its liability
            // query again.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }
    }

}
