/*
 * Shows margin-trading liability detail rows in a grid and keeps them in step with the trading
 * data center. It follows the same load, merge and linked-account flow as the summary view. In
 * addition, two check boxes decide which liability types FilterOrderInfo lets through. Their
 * states are read from a server-side setup template when the view model is built, and written back
 * on UnInit and on the stop-work event. Rows are matched by row_id, and grid commands cover column
 * layout, export, reload and double-click publishing of a stock code.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.SetParamDlg;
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
    /// 负债界面
    /// </summary>
    public class MultiRzrqCommandLiabilityInfoViewModel : LDWindowViewModel
    {
        #region 定义绑定的显示数据和命令
        /// <summary>
        /// 负债明细信息界面显示的数据
        /// </summary>
        private ObservableCollection<RzrqLiabilityDetailInfoModel> _LiabilityInfos = new ObservableCollection<RzrqLiabilityDetailInfoModel>();
        /// <summary>
        /// GetLiabilitieInfos replaces this collection as a whole. The setter goes through
        /// SetProperty, so bindings can follow the new instance.
        /// </summary>
        public ObservableCollection<RzrqLiabilityDetailInfoModel> LiabilityInfos
        {
            get { return _LiabilityInfos; }
            set { SetProperty(ref _LiabilityInfos, value); }
        }

        RzrqLiabilityDetailInfoModel _SelectedLiabilityInfo = null;
        public RzrqLiabilityDetailInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref _SelectedLiabilityInfo, value); }
        }

        /// <summary>
        /// When true, rows with debt_type 1 are shown. The value is stored in the template's
        /// IsCancel field.
        /// </summary>
        private bool _IsFinancingLiabilitiesCheck;
        public bool IsFinancingLiabilitiesCheck
        {
            get { return _IsFinancingLiabilitiesCheck; }
            set { SetProperty(ref _IsFinancingLiabilitiesCheck, value); }
        }

        /// <summary>
        /// When true, rows with debt_type 2 are shown. The value is stored in the template's
        /// IsExecuteButNotTraded field.
        /// </summary>
        private bool _IsMarginDebtCheck;
        public bool IsMarginDebtCheck
        {
            get { return _IsMarginDebtCheck; }
            set { SetProperty(ref _IsMarginDebtCheck, value); }
        }
        #endregion

        /// <summary>
        /// Setup template that holds the two check-box states. The constructor replaces it with the
        /// template loaded for configtype.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.MultiRzrqCommandLiabilityInfo;

        public MultiRzrqCommandLiabilityInfoViewModel()
        {
            // The template is loaded before the first GetLiabilitieInfos, so the restored check
            // boxes already shape the initial filter.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            // A stop-work event saves the check-box states without waiting for UnInit.
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);

            //订阅负债数据更新的事件
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate;
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs>>().Subscribe(DoSelectAccountEvent);
            GetLiabilitieInfos();
        }

        public override void UnInit()
        {
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Unsubscribe(ForceToSave);
            //退订负债数据更新
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate;
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs>>().Unsubscribe(DoSelectAccountEvent);
            // The check-box states are saved after all handlers have been detached.
            SaveSetConfig();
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
            // Only command-account selections are handled here; all others are dropped.
            if (!arg.ISCommand)
            {
                return;
            }

            // When IsNotLinkHold is false, the event carries linkage, so the linked command
            // account is copied before the reload.
            if (!arg.IsNotLinkHold)
            {
                SelectedAccountInfo = LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount;
            }
           
            GetLiabilitieInfos();
        }



        /// <summary>
        /// 数据中心收到负债明细回报
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied(List<RzrqPosiLiabilityDetailInfoModel> obj)
        {
            // Each record is merged on the dispatcher, so the bound collection is only changed
            // there.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in obj)
                {
                    UpdateRzrqPosiLiabilityInfo(item);
                }
            }),"InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied");
        }

        /// <summary>
        /// 数据中心收到负债明细更新
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate(RzrqPosiLiabilityDetailInfoModel obj)
        {
            // A null update is dropped before anything is dispatched.
            if (obj == null)
            {
                return;
            }
            Dispatcher.BeginInvoke(new Action(() => { UpdateRzrqPosiLiabilityInfo(obj); }),"InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate");
        }
        /// <summary>
        /// 负债明细
        /// </summary>
        /// <param name="item"></param>
        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityDetailInfoModel item)
        {
            //记录列表中是否有该记录
            var info = LiabilityInfos.FirstOrDefault(o => o.row_id == item.row_id);
            // Detail rows are keyed by row_id alone. A matching row is refreshed while it passes
            // the filter and removed once it fails. This means that after a box is unticked, rows
            // of that type drop out as their updates arrive.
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
                    LiabilityInfos.Remove(info);
                }
                return;
            }

            // New records follow the linked-account rule of GetLiabilitieInfos: while linkage is
            // on, only records of the linked command stock account's accounts are added.
            if (!FilterOrderInfo(item) || (LinkHold && (!LinkHoldAccountDataCenter.Instance.RzrqCommStockAccount
                || LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount.AccountInfo.FirstOrDefault(p =>
                    p.AssetAccoNo == item.asset_acco_no
                    && p.Exch_group_No == item.exch_group_no
                    && p.Product_No == item.pd_no) == null)))
            {
                return;
            }
            // A record that passes both checks becomes a new row at the end of the list.
            info = new RzrqLiabilityDetailInfoModel(item);
            LiabilityInfos.Add(info);
        }

        /// <summary>
        /// 设置界面的初始选中状态
        /// </summary>
        private void IntSetConfig()
        {
            // With a null template both boxes stay false. Rows of debt_type 1 and 2 are then
            // hidden until a box is ticked.
            if (st != null)
            {
                IsFinancingLiabilitiesCheck = st.IsCancel;
                IsMarginDebtCheck = st.IsExecuteButNotTraded;
            }
        }
        /// <summary>
        /// 保存界面的选中状态
        /// </summary>
        public void SaveSetConfig()
        {
            // st is never null: LoadFromServer gives a new template when nothing is saved.
            st.IsCancel = IsFinancingLiabilitiesCheck;
            st.IsExecuteButNotTraded = IsMarginDebtCheck;
            // The states are saved under the same configtype they were loaded from.
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        /// <summary>
        /// Stop-work handler; it saves the check-box states through the same path as UnInit.
        /// </summary>
        private void ForceToSave(WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg obj)
        {
            SaveSetConfig();
        }






        #region 联动执行自码

        /// <summary>
        /// Linkage flag. It is refreshed from the "link_hold" trade setting on every reload, with
        /// false as the fallback value.
        /// </summary>
        private bool LinkHold; //联动执行状态
        /// <summary>
        /// Linked account whose AccountInfo entries limit the rows shown while linkage is on.
        /// </summary>
        WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs SelectedAccountInfo = new WELVAVEX.Client.Commom.EventArgs.SelectRzrqAccountEventArgs();//当前联动账户
        /// <summary>
        /// 初始化账户数据
        /// </summary>
        private void GetLiabilitieInfos()
        {
            // Rebuilds the list from the data center's detail snapshot. Rows that pass the filter
            // are collected, narrowed to the linked account when linkage is on, and swapped in on
            // the dispatcher.
            LinkHold = ConfigCenter.Instance.GetConfigBool(ConfigType.Trade, "link_hold", false);
            List<RzrqLiabilityDetailInfoModel> infos = new List<RzrqLiabilityDetailInfoModel>();//用于存储所筛选出的符合要求的记录
            // The current rows are cleared at once, so the grid is empty while the rebuild runs.
            LiabilityInfos.Clear();//清空负债界面
            //侦查可以统计的账户和产品信息
            foreach (var o in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityDetailInfo())
            {
                if (FilterOrderInfo(o))
                {
                    var info = new RzrqLiabilityDetailInfoModel(o);
                    infos.Add(info);
                }
            }
            // If linkage is on but no linked command stock account is kept, the grid stays empty
            // and the swap is skipped.
            if (LinkHold)
            {
                if (LinkHoldAccountDataCenter.Instance.RzrqCommStockAccount == false)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        LiabilityInfos.Clear();
                    }),"GetLiabilitieInfos");
                    return;
                }
                SelectedAccountInfo = LinkHoldAccountDataCenter.Instance.SelectedRzrqCommAccount;
                SelectedAccountInfo.IsNotLinkHold = false;
                // A row is kept only if its asset account, exchange group and product all match
                // one linked AccountInfo entry.
                infos = infos.Where(pos => SelectedAccountInfo.AccountInfo.FirstOrDefault(p =>
                    p.AssetAccoNo == pos.AccountNo
                    && p.Exch_group_No == pos.ExchangeGroupNo
                    && p.Product_No == pos.ProductNo) != null).ToList();
            }

            // The filtered rows go in through the property setter as a new collection.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LiabilityInfos = new ObservableCollection<RzrqLiabilityDetailInfoModel>(infos);
            }),"GetLiabilitieInfos");
        }


        /// <summary>
        /// 过滤当前账户的信息
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOrderInfo(RzrqPosiLiabilityDetailInfoModel orderInfo)
        {
            // An account that FindAsset cannot find passes this check. Only a found account with
            // CanStatistics false is excluded.
            var account = AccountDC.Ins.FindAsset(orderInfo.asset_acco_no);
            if (account != null && account.CanStatistics == false)//是否允许统计
            {
                return false;
            }
            // Each unticked box removes its liability type. For example, with only
            // IsMarginDebtCheck ticked, a debt_type 1 row returns false here while a debt_type 2
            // row passes. Rows of any other type pass whatever the boxes say.
            if (IsFinancingLiabilitiesCheck == false && orderInfo.debt_type == 1)
            {
                return false;
            }

            if (IsMarginDebtCheck == false && orderInfo.debt_type == 2)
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
        private string ParentName = "MultiRzrqCommandLiabilityInfoView";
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
        /// <summary>
        /// 导出
        /// </summary>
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
            // A reload is how a change to the check boxes reaches rows already in the list. Their
            // setters only store the value and do not refilter.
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
            // Null, or any object that is not a detail row, is ignored.
            if (obj == null)
            {
                return;
            }
            RzrqLiabilityDetailInfoModel re = obj as RzrqLiabilityDetailInfoModel;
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
            // Does not change the list itself; it only asks the data center to run its detail
            // query again.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityDetailInfo();

        }
    }
}
