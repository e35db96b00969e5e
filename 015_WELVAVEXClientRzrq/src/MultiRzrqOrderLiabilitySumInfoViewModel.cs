/*
 * Keeps a grid of margin-trading liability rows in step with the trading data centre and lets the
 * user show financing liabilities, securities-lending liabilities, or both. The constructor loads
 * the saved checkbox template, then subscribes to the data centre's bulk and single-row events and
 * builds the first list from its rows. The initial load and each incoming row both pass through
 * FilterOrderInfo, which reads the two checkbox flags, so the flags must be set before any row is
 * judged. UnInit removes the subscriptions and writes the flags back to the server, and a
 * stop-work broadcast writes them too.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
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
    /// 融资融券负债汇总表
    /// </summary>
    public class MultiRzrqOrderLiabilitySumInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Bound to the grid. GetLiabilitieInfos replaces the whole instance, so the grid rebinds
        /// through the setter's change notification rather than through per-item changes.
        /// </summary>
        private ObservableCollection<RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>();

        /// <summary>
        /// 负债汇总信息(融资融券)
        /// </summary>
        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set
            {
                this.SetProperty(ref _LiabilitySumInfos, value, () => LiabilitySumInfos);
            }
        }

        private RzrqLiabilitySumInfoModel _SelectedLiabilityInfo;

        /// <summary>
        /// 选中的负债汇总信息(融资融券)
        /// </summary>
        public RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set 
            {
                this.SetProperty(ref _SelectedLiabilityInfo, value, () => SelectedLiabilityInfo);
            }
        }

        /// <summary>
        /// The template is loaded in the constructor and reused by SaveSetConfig, so one object
        /// carries the checkbox state both ways. configtype is the key for both the load and the
        /// save.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.GridMultiRzrqOrderLiabilitySumInfo;


        /// <summary>
        /// Setting this flag only raises change notification. Rows already shown are refiltered
        /// when OrderSelectCmd reloads, while incoming updates use the new value at once.
        /// </summary>
        private bool _IsFinancingLiabilitiesCheck;
        /// <summary>
        /// 融资负债
        /// </summary>
        public bool IsFinancingLiabilitiesCheck
        {
            get { return _IsFinancingLiabilitiesCheck; }
            set
            {
                SetProperty(ref _IsFinancingLiabilitiesCheck, value, () => IsFinancingLiabilitiesCheck);
            }
        }

        private bool _IsMarginDebtCheck;
        /// <summary>
        /// 融券负债
        /// </summary>
        public bool IsMarginDebtCheck
        {
            get { return _IsMarginDebtCheck; }
            set
            {
                SetProperty(ref _IsMarginDebtCheck, value, () => IsMarginDebtCheck);
            }
        }


        /// <summary>
        /// The same key is passed to the column setup in SetRadGridView and to the column dialog,
        /// so both refer to the same grid settings.
        /// </summary>
        string ParentName = "MultiRzrqOrderLiabilitySumInfoView";

        public MultiRzrqOrderLiabilitySumInfoViewModel()
        {
            // The template must be applied before GetLiabilitieInfos, because the initial filter
            // reads the two checkbox flags.
            st = SetupTemplateHelper.LoadFromServer(this.configtype);
            IntSetConfig();

            // A stop-work broadcast saves the checkbox state through ForceToSave, in addition to
            // the save in UnInit.
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            GetLiabilitieInfos();
        }

        /// <summary>
        /// The data centre is reached through a static singleton, so its events keep this view
        /// model alive and called back until the handlers are removed here. The checkbox state is
        /// saved before base cleanup.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<Commom.EventArgs.StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;

            SaveSetConfig();
            base.UnInit();
        }

        /// <summary>
        /// Each row of a bulk delivery is queued separately on the UI dispatcher. BeginInvoke keeps
        /// the data-centre thread from waiting, and the queued calls run in arrival order.
        /// </summary>
        void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            foreach (var item in obj)
            {
                Dispatcher.BeginInvoke(new Action(() => UpdateRzrqPosiLiabilityInfo(item)));
            }
        }

        /// <summary>
        /// A null single update is dropped before it reaches the dispatcher.
        /// </summary>
        void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null)
            {
                Dispatcher.BeginInvoke(new Action(() => UpdateRzrqPosiLiabilityInfo(obj)));
            }
        }


        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            // A row is identified by six fields: asset account, exchange group, product, debt
            // type, exchange and stock code. Data differing in any one of them becomes a separate
            // row.
            var info = LiabilitySumInfos.FirstOrDefault(o => o.AccountNo == item.asset_acco_no && o.ExchangeGroupNo == item.exch_group_no && o.ProductNo == item.pd_no && o.LiabilityType == item.debt_type && o.ExchangeNo == item.exch_no && o.StockCodeNo == item.stock_code_no);

            if (info != null)
            {
                // An existing row that no longer passes the filter is taken out rather than
                // updated. That happens, for example, when it has been fully repaid or its type is
                // unchecked.
                if (FilterOrderInfo(item))
                {
                    info.Update(item);
                }
                else
                {
                    // This method runs on the dispatcher, so the removal is made inline and
                    // later updates see it.
                    LiabilitySumInfos.Remove(info);
                }
            }
            else
            {
                // An unknown row is added only if it passes the filter, so a zero-balance update
                // for a row never shown is ignored.
                if (FilterOrderInfo(item))
                {
                    info = new RzrqLiabilitySumInfoModel(item);

                    LiabilitySumInfos.Add(info);
                }

            }
        }

        private void IntSetConfig()
        {
            // The financing flag is stored in the template's IsCancel field and the lending flag
            // in IsExecuteButNotTraded. If the template is null, both flags stay false, which
            // hides both debt types.
            if (st != null)
            {
                IsFinancingLiabilitiesCheck = st.IsCancel;
                IsMarginDebtCheck = st.IsExecuteButNotTraded;
            }
        }

        /// <summary>
        /// Copies the flags into the template with the same field pairing IntSetConfig reads, then
        /// saves it under configtype.
        /// </summary>
        public void SaveSetConfig()
        {
            st.IsCancel = IsFinancingLiabilitiesCheck;
            st.IsExecuteButNotTraded = IsMarginDebtCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, this.configtype);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// Rebuilds the list from the data centre's rows. The filtered copies go into a fresh
        /// collection that replaces LiabilitySumInfos on the dispatcher, so the grid sees one swap
        /// rather than one change per row.
        /// </summary>
        private void GetLiabilitieInfos()
        {
            var infos = new List<RzrqLiabilitySumInfoModel>();
            LiabilitySumInfos.Clear();

            var LiabilitySumInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo();

            foreach (var orderInfo in LiabilitySumInfo)
            {
                if (!FilterOrderInfo(orderInfo))
                {
                    continue;
                }
                var o = new RzrqLiabilitySumInfoModel(orderInfo);
                infos.Add(o);
            }

            Dispatcher.BeginInvoke(new Action(() => LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos)));
        }

        /// <summary>
        /// Returns true when a row should be shown. Debt type 1 is financing and type 2 is
        /// securities lending, and each is hidden when its checkbox is off.
        /// </summary>
        private bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            //负债类型：‘1’ 融资负债，‘2’ 融券负债
            if (!IsFinancingLiabilitiesCheck)
            {
                if (orderInfo.debt_type == 1) return false;
            }

            if (!IsMarginDebtCheck)
            {
                if (orderInfo.debt_type == 2)  return false;
            }

            // A row is also hidden when the net amount and the net quantity are both zero.
            // Example: current debt 1000, returned 400, financing buys 0 and financing repayments
            // 600 give 1000 − 400 + 0 − 600 = 0; with a zero net quantity as well, the row is
            // dropped.
            if (orderInfo.curr_debt_amt - orderInfo.debt_return_amt + orderInfo.debt_fina_buy_strike_amt - orderInfo.fina_return_strike_amt == 0 && (orderInfo.curr_debt_qty - orderInfo.debt_return_qty + orderInfo.debt_loan_sell_strike_qty - orderInfo.loan_return_strike_qty == 0)) return false;

            return true;
        }

        #region Grid
        private Telerik.Windows.Controls.RadGridView gridView = null;

        /// <summary>
        /// Stores the grid that DoCustomColumn and ExportData act on, and sets up its columns under
        /// ParentName.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;

            GridFieldManager.InitGridField(ParentName, gridView);
        }

        ICommand customColumnsCommand = null;

        /// <summary>
        /// The command is created on first access and cached, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            var p = new GridParamDlgViewModel(ParentName, gridView);
            base.ShowDialog<GridParamDlgView>(p);
        }

        ICommand _exportDataCommand = null;

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                    _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }
        private void ExportData()
        { 
            var helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }
        #endregion

        #region 

        ICommand _OrderSelectCmd = null;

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

        private void DoOrderSelect()
        {
            // Reapplies the current checkbox flags to the rows the data centre returns.
            GetLiabilitieInfos();
        }

        #endregion

        #region 函数

        /// <summary>
        /// Only asks the data centre to query again. This method does not touch the grid, which
        /// changes only through the subscribed handlers or a reload.
        /// </summary>
        public void RefreshInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }

        #endregion
    }
}
