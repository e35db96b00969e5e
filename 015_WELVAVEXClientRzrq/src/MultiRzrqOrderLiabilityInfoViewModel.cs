/*
 * Keeps a grid-bound list of individual financing and margin liability rows in step with the
 * trading data center. Two check boxes select which debt types show, and account linking can
 * restrict rows to the selected accounts. The constructor loads the saved check states from the
 * server and applies them before the first build, so the initial filter already uses them. It then
 * subscribes to the data center's row pushes and to the account, parameter and stop-work events.
 * Both full rebuilds and single-row edits run through the dispatcher asynchronously. The check
 * states are written back both when UnInit runs and when a stop-work event arrives.
 */
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace WELVAVEX.Client.Rzrq
{
    public class MultiRzrqOrderLiabilityInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Mutated row by row by pushed updates, but replaced by a new instance through the setter
        /// on every full rebuild.
        /// </summary>
        ObservableCollection<RzrqLiabilityDetailInfoModel> _LiabilityInfos = new ObservableCollection<RzrqLiabilityDetailInfoModel>();

        public ObservableCollection<RzrqLiabilityDetailInfoModel> LiabilityInfos
        {
            get
            {
                return _LiabilityInfos;
            }
            set
            {
                SetProperty(ref _LiabilityInfos, value);
            }
        }

        private RzrqLiabilityDetailInfoModel _SelectedLiabilityInfo;
        public RzrqLiabilityDetailInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set
            {
                SetProperty(ref _SelectedLiabilityInfo, value);
            }
        }

        /// <summary>
        /// When false, FilterOrderInfo hides debt_type 1 rows. Changing it does not refilter by
        /// itself; the list changes on the next GetLiabilitieInfos, such as through OrderSelectCmd,
        /// or on each row's next push.
        /// </summary>
        private bool _IsFinancingLiabilitiesCheck;
        public bool IsFinancingLiabilitiesCheck
        {
            get { return _IsFinancingLiabilitiesCheck; }
            set
            {
                SetProperty(ref _IsFinancingLiabilitiesCheck, value);                
            }
        }

        /// <summary>
        /// When false, debt_type 2 rows are hidden, with the same deferred refiltering as the
        /// financing check box.
        /// </summary>
        private bool _IsMarginDebtCheck;
        public bool IsMarginDebtCheck
        {
            get { return _IsMarginDebtCheck; }
            set
            {
                SetProperty(ref _IsMarginDebtCheck, value);
            }
        }

        /// <summary>
        /// Holds the last account selection and starts as an empty args object, so the
        /// AccountInfoList checks decide what shows before any event arrives.
        /// </summary>
        AccountSelectionChangedEventArgs _selectedAccountInfo = new AccountSelectionChangedEventArgs();

        bool _linkHold;

        /// <summary>
        /// This template's IsCancel and IsExecuteButNotTraded fields hold the two check box states;
        /// configtype is the key used to both load and save it.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.TradingPanelMultiRzrqLiabilityInfo;
        public MultiRzrqOrderLiabilityInfoViewModel()
        {
            _linkHold = ConfigCenter.Instance.GetConfigBool(ConfigType.Option, "link_hold", _linkHold);

            //加载配置数据
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            // Saving on the stop-work event as well as in UnInit writes the settings even when the
            // window is not closed normally.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate;

            GetLiabilitieInfos();

            EventAggregator.GetEvent<PubSubEvent<AccountSelectionChangedEventArgs>>().Subscribe(DoSelectAccountEvent);
            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Subscribe(DoSetParam);
        }

        /// <summary>
        /// Besides detaching every handler, this persists the current check states.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate;
            EventAggregator.GetEvent<PubSubEvent<AccountSelectionChangedEventArgs>>().Unsubscribe(DoSelectAccountEvent);
            EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Unsubscribe(DoSetParam);
            SaveSetConfig();
            base.UnInit();
        }

        /// <summary>
        /// The selection is stored even when linking is off, so it is current if linking is
        /// switched on later.
        /// </summary>
        void DoSelectAccountEvent(AccountSelectionChangedEventArgs args)
        {
            _selectedAccountInfo = args;
            if (_linkHold)
            {
                GetLiabilitieInfos();
            }
        }

        /// <summary>
        /// Rebuilds only when the link_hold option actually changed; other parameter changes are
        /// ignored.
        /// </summary>
        void DoSetParam(OnParamChangedEventArgs args)
        {
            var linkhold = ConfigCenter.Instance.GetConfigBool(ConfigType.Option, "link_hold", _linkHold);

            if (linkhold != _linkHold)
            {
                _linkHold = linkhold;

                GetLiabilitieInfos();
            }
        }

        /// <summary>
        /// Each row in a bulk push is queued as its own dispatcher call.
        /// </summary>
        void InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied(List<RzrqPosiLiabilityDetailInfoModel> obj)
        {
            foreach (var item in obj)
            {
                UpdateRzrqPosiLiabilityInfo(item);
            }
        }

        void InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate(RzrqPosiLiabilityDetailInfoModel obj)
        {
            if (obj != null)
            {
                UpdateRzrqPosiLiabilityInfo(obj);
            }
        }

        /// <summary>
        /// Rows are matched by row_id alone, so a pushed row with a new row_id is always treated as
        /// a new row, and an existing row with that row_id is updated or removed.
        /// </summary>
        void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityDetailInfoModel item)
        {
            // The lookup, update, remove and add all run in one BeginInvoke, so they run in order
            // on the UI thread, after the caller has already returned.
            Dispatcher.BeginInvoke(new Action(() =>
            {
            var info = LiabilityInfos.FirstOrDefault(o => o.row_id == item.row_id);
            if (info != null)
            {
                if (FilterOrderInfo(item))
                {
                    info.Update(item);
                }
                else
                {
                    LiabilityInfos.Remove(info);
                }
            }
            else
            {
                if (FilterOrderInfo(item))
                {
                    LiabilityInfos.Add(new RzrqLiabilityDetailInfoModel(item));
                }
            }
            }),"UpdateRzrqPosiLiabilityInfo");
        }

        /// <summary>
        /// If no template was loaded, both check boxes keep their default of false, which hides
        /// debt types 1 and 2.
        /// </summary>
        private void IntSetConfig()
        {
            if (st != null)
            {
                IsFinancingLiabilitiesCheck = st.IsCancel;
                IsMarginDebtCheck = st.IsExecuteButNotTraded;
            }
        }

        /// <summary>
        /// Saves the current check states to the server.
        /// </summary>
        public void SaveSetConfig()
        {
            //在关闭的时候保存用户设置配置
            st.IsCancel = IsFinancingLiabilitiesCheck;
            st.IsExecuteButNotTraded = IsMarginDebtCheck;
            // Writes under the same configtype key the constructor loads from.
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// Clears the rows at once, stops if linking is on without accounts, and otherwise filters
        /// a data center snapshot into a new collection.
        /// </summary>
        void GetLiabilitieInfos()
        {
            List<RzrqLiabilityDetailInfoModel> infos = new List<RzrqLiabilityDetailInfoModel>();
            LiabilityInfos.Clear();

            if (_linkHold)
            {
                if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null || _selectedAccountInfo.AccountInfoList.Count == 0)
                {
                    return;
                }
            }

            var liableinfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityDetailInfo();
            foreach (var o in liableinfos)
            {
                if (FilterOrderInfo(o))
                {
                    RzrqLiabilityDetailInfoModel item = new RzrqLiabilityDetailInfoModel(o);
                    infos.Add(item);
                }

            }

            // The new collection is assigned later on the dispatcher, after this method returns,
            // while the Clear above has already happened on the calling thread.
            Dispatcher.BeginInvoke(new Action(() => { LiabilityInfos = new ObservableCollection<RzrqLiabilityDetailInfoModel>(infos); }),"GetLiabilitieInfos");
        }

        bool FilterOrderInfo(RzrqPosiLiabilityDetailInfoModel orderInfo)
        {
            // Example: with the financing box unchecked and the margin box checked, only debt_type
            // 2 rows pass this step.
            if (!IsFinancingLiabilitiesCheck && orderInfo.debt_type == 1)
            {
                return false;
            }
            if (!IsMarginDebtCheck && orderInfo.debt_type == 2)
            {
                return false;
            }

            if (_linkHold)
            {
                if (_selectedAccountInfo == null || _selectedAccountInfo.AccountInfoList == null || _selectedAccountInfo.AccountInfoList.Count == 0)
                {
                    return false;
                }

                // An account matches on asset account, exchange group and product together.
                if (_selectedAccountInfo.AccountInfoList.FirstOrDefault(p => p.AssetAccoNo == orderInfo.asset_acco_no && p.Exch_group_No == orderInfo.exch_group_no && p.Product_No == orderInfo.pd_no) == null)
                {
                    return false;
                }
            }

            return true;
        }

        string ParentName = "MultiRzrqOrderLiabilityInfoView";

        RadGridView gridView;
        /// <summary>
        /// gridView stays null until this is called, and the column dialog and export both use it.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField(ParentName, gridView);

        }

        ICommand customColumnsCommand;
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
        void DoCustomColumn()
        {
            GridParamDlgViewModel dlgViewModel = new GridParamDlgViewModel(ParentName, gridView);
            ShowDialog<GridParamDlgView>(dlgViewModel);
        }

        ICommand _exportDataCommand;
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
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);
        }

        ICommand _OrderSelectCmd;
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

        void DoOrderSelect()
        {
           GetLiabilitieInfos();
        }

        ICommand _DBOrderInfoCommand;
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

        /// <summary>
        /// 双击，最新价弹出盘口查价
        /// </summary>
        /// <param name="obj"></param>
        private void DoubleClickSelected(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var item = obj as RzrqLiabilityDetailInfoModel;

            if (item == null)
            {
                return;
            }

            DoubleClickStockPositionEventArgs arg = new DoubleClickStockPositionEventArgs();
            arg.StockCodeNo = item.StockCodeNo;
            arg.IsCheckByCode = false;
            // Financing rows, LiabilityType 1, open with the compensate direction; every other
            // type opens with finance-buy.
            if (item.LiabilityType == 1)
            {
                arg.Dir = RzrqDir.DirCompensate;
            }
            else
            {
                arg.Dir = RzrqDir.DirFinanceBuy;
            }
            arg.ClientType = ClientType.RzrqTrader;
            EventAggregator.GetEvent<PubSubEvent<DoubleClickStockPositionEventArgs>>().Publish(arg);
        }

        /// <summary>
        /// Only issues the detail query; nothing here changes LiabilityInfos directly.
        /// </summary>
        public void RefreshInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityDetailInfo();
        }
    }
}
