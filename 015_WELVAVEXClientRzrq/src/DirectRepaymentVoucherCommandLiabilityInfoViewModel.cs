/*
 * Keeps a filtered, live list of liability detail rows for a grid and opens confirmation dialogs
 * that return the selected financing or loan liabilities. The constructor loads the saved checkbox
 * settings before it subscribes and takes the first snapshot, so both GetLiabilitieInfos and every
 * pushed row go through FilterOrderInfo with those flags. Pushed rows are matched by row_id and
 * then updated, added or removed on the Dispatcher. The two return commands turn
 * SelectedLiabilityInfos into DirectRepaymentVoucherAccount entries capped by what is available.
 * UnInit detaches every handler and writes the flags back to the server.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.Rzrq
{
    public class DirectRepaymentVoucherCommandLiabilityInfoViewModel : LDWindowViewModel
    {
        #region 属性
        /// <summary>
        /// Bound to the grid. GetLiabilitieInfos replaces the whole collection with a new instance,
        /// while pushed rows edit it in place.
        /// </summary>
        private ObservableCollection<RzrqLiabilityDetailInfoModel> _LiabilityInfos = new ObservableCollection<RzrqLiabilityDetailInfoModel>();
        public ObservableCollection<RzrqLiabilityDetailInfoModel> LiabilityInfos
        {
            get { return _LiabilityInfos; }
            set { SetProperty(ref this._LiabilityInfos, value, "LiabilityInfos"); }
        }

        /// <summary>
        /// Input for ReturnFinaDebts and ReturnLoanDebts. Each of them reads only the entries whose
        /// LiabilityType matches its own.
        /// </summary>
        private ObservableCollection<RzrqLiabilityDetailInfoModel> _SelectedLiabilityInfos = new ObservableCollection<RzrqLiabilityDetailInfoModel>();
        public ObservableCollection<RzrqLiabilityDetailInfoModel> SelectedLiabilityInfos
        {
            get { return _SelectedLiabilityInfos; }
            set { SetProperty(ref this._SelectedLiabilityInfos, value, "SelectedLiabilityInfos"); }
        }

        private RzrqLiabilityDetailInfoModel _SelectedLiabilityInfo = null;
        public RzrqLiabilityDetailInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref this._SelectedLiabilityInfo, value, "SelectedLiabilityInfo"); }
        }

        /// <summary>
        /// FilterOrderInfo reads this flag for every row it checks. The setter only raises the
        /// change, so flipping it has no effect on the rows already shown until OrderSelectCmd
        /// rebuilds the list.
        /// </summary>
        private bool _IsFinancingLiabilitiesCheck = false;
        public bool IsFinancingLiabilitiesCheck
        {
            get { return _IsFinancingLiabilitiesCheck; }
            set { SetProperty(ref this._IsFinancingLiabilitiesCheck, value, "IsFinancingLiabilitiesCheck"); }
        }

        private bool _IsMarginDebtCheck = false;
        public bool IsMarginDebtCheck
        {
            get { return _IsMarginDebtCheck; }
            set { SetProperty(ref this._IsMarginDebtCheck, value, "IsMarginDebtCheck"); }
        }
        #endregion
        private Telerik.Windows.Controls.RadGridView gridView = null;
        /// <summary>
        /// Holds the settings template from the server. The two checkbox flags are stored in its
        /// IsCancel and IsExecuteButNotTraded fields.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.STRZRQLBJXZL_GridView;
        private string ParentName = "DirectRepaymentVoucherCommandLiabilityInfoView";

        public DirectRepaymentVoucherCommandLiabilityInfoViewModel()
        {
            // Loaded and applied before the events are attached, so the first filtered rows
            // already use the saved flags.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();

            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
            // The list event and the single-row event both go through UpdateRzrqPosiLiabilityInfo,
            // so they share the same filter and the same matching rules.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate;
            // Runs last, after the handlers are attached.
            GetLiabilitieInfos();
        }

        /// <summary>
        /// Detaches both data center events and the aggregator subscription so they stop calling
        /// into this instance, then saves the current flags.
        /// </summary>
        public override void UnInit()
        {
            //解除订阅
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Unsubscribe(ForceToSave);

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate;

            SaveSetConfig();
            base.UnInit();
        }

        /// <summary>
        /// Handles each received row on its own. Each call queues its own Dispatcher update.
        /// </summary>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied(List<RzrqPosiLiabilityDetailInfoModel> obj)
        {
            foreach (var item in obj)
            {
                UpdateRzrqPosiLiabilityInfo(item);
            }
        }

        private void InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate(RzrqPosiLiabilityDetailInfoModel obj)
        {
            if (obj != null)
            {
                UpdateRzrqPosiLiabilityInfo(obj);
            }

        }

        /// <summary>
        /// Runs the filter on the calling thread, then queues the change to the collection. If a
        /// known row now fails the filter, for example a FinaBuyDebt row while
        /// IsFinancingLiabilitiesCheck is false, it is removed. A failing row that is not shown yet
        /// is ignored.
        /// </summary>
        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityDetailInfoModel item)
        {
            var pass = FilterOrderInfo(item);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // row_id is the only key that links a pushed row to a displayed one.
                var info = LiabilityInfos.FirstOrDefault(o => o.row_id == item.row_id);
                if (info != null)
                {
                    if (pass)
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
                    if (pass)
                    {
                        // The lookup, model creation and Add all run in the queued call.
                        info = new RzrqLiabilityDetailInfoModel(item);
                        LiabilityInfos.Add(info);
                    }
                }
            }), System.Reflection.MethodBase.GetCurrentMethod().Name, 131);
        }

        private void IntSetConfig()
        {
            if (st != null)
            {
                // Applied only when the template loaded. Otherwise both flags stay false, and
                // FilterOrderInfo then rejects every FinaBuyDebt and LoanSellDebt row.
                IsFinancingLiabilitiesCheck = st.IsCancel;
                IsMarginDebtCheck = st.IsExecuteButNotTraded;
            }
        }

        public void SaveSetConfig()
        {
            // Writes the current flags into the template and sends it to the server under
            // configtype.
            st.IsCancel = IsFinancingLiabilitiesCheck;
            st.IsExecuteButNotTraded = IsMarginDebtCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        /// <summary>
        /// Saves the settings when a StopWorkEventArg is published, not only when UnInit runs.
        /// </summary>
        private void ForceToSave(WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// Clears the shown rows at once and builds the filtered list from the data center
        /// snapshot. It then queues one swap to a new collection, so the grid gets a single
        /// property change and not one per row.
        /// </summary>
        private void GetLiabilitieInfos()
        {
            var c = new List<RzrqLiabilityDetailInfoModel>();
            LiabilityInfos.Clear();
            foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityDetailInfo())
            {
                if (FilterOrderInfo(item))
                {
                    var info = new RzrqLiabilityDetailInfoModel(item);
                    c.Add(info);
                }
            }
            this.Dispatcher.BeginInvoke(new Action(() => { LiabilityInfos = new ObservableCollection<RzrqLiabilityDetailInfoModel>(c); }), System.Reflection.MethodBase.GetCurrentMethod().Name, 198);
        }

        private bool FilterOrderInfo(RzrqPosiLiabilityDetailInfoModel orderInfo)
        {
            // The two type checks come first, so a row of a type whose box is unchecked is
            // rejected before any account lookup.
            if (IsFinancingLiabilitiesCheck == false && orderInfo.debt_type == (int)RzrqDebtType.FinaBuyDebt)
            {
                return false;
            }

            if (IsMarginDebtCheck == false && orderInfo.debt_type == (int)RzrqDebtType.LoanSellDebt)
            {
                return false;
            }

            // The row is kept only when its product, asset account and exchange group resolve to
            // an entry in AccountDC and all three statuses equal "1". A missing entry also rejects
            // the row.
            var data = AccountDC.Ins.FastFindFirst(new DataCenter.Data.AccountKey(orderInfo.pd_no, orderInfo.asset_acco_no, orderInfo.exch_group_no));
            if (data == null || data.Product.Status != "1" || data.ExchGroup.Status != "1" || data.AssetAccount.Status != "1")
                return false;

            return true;
        }

        /// <summary>
        /// gridView stays null until this is called. DoCustomColumn and ExportData pass it on as it
        /// is.
        /// </summary>
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            gridView = grid;
            WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField(ParentName, gridView);
        }

        /// <summary>
        /// 选择要显示的列
        /// </summary>
        private System.Windows.Input.ICommand customColumnsCommand = null;
        public System.Windows.Input.ICommand CustomColumnsCommand
        {
            get
            {
                // The command is created on first read and cached, so every binding gets the same
                // instance.
                if (customColumnsCommand == null) customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // The column dialog works on the shared ParentName, the same key SetRadGridView used
            // to set up the grid fields.
            GridParamDlgViewModel vm = new GridParamDlgViewModel(ParentName, gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        /// <summary>
        /// 导出报表
        /// </summary>
        private System.Windows.Input.ICommand _exportDataCommand = null;
        public System.Windows.Input.ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null) _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            // Exports whatever rows and columns the attached grid currently shows.
            helper.Export(gridView, this);
        }

        private System.Windows.Input.ICommand _OrderSelectCmd = null;
        public System.Windows.Input.ICommand OrderSelectCmd
        {
            get
            {
                if (_OrderSelectCmd == null) _OrderSelectCmd = new DelegateCommand(DoOrderSelect);
                return _OrderSelectCmd;
            }
        }

        private void DoOrderSelect()
        {
            // Re-applies the current checkbox flags by rebuilding the whole list from the data
            // center.
            GetLiabilitieInfos();
        }

        #region 融资负债归还
        public System.Windows.Input.ICommand ReturnFinaDebtsCommand { get { if (_ReturnFinaDebtsCommand == null) _ReturnFinaDebtsCommand = new DelegateCommand(ReturnFinaDebts); return _ReturnFinaDebtsCommand; } }
        private System.Windows.Input.ICommand _ReturnFinaDebtsCommand = null;

        private void ReturnFinaDebts()
        {
            // Stops with an alert unless at least one selected row has LiabilityType 1.
            if (SelectedLiabilityInfos == null || SelectedLiabilityInfos.Where(o => o.LiabilityType == 1).Count() == 0)
            {
                this.Alert("请选择要归还的融资负债！");
                return;
            }
            var UDInfosFina = new List<DirectRepaymentVoucherAccount>();
            foreach (var item in SelectedLiabilityInfos)
            {
                if (item.LiabilityType != 1)
                {
                    continue;
                }
                // Looks up the account by asset account, exchange group and product. Selected rows
                // with no match are skipped without a message, and the dialog still opens even
                // when the list ends up empty.
                var info = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault(o => o.AssetAccoNo == item.AccountNo && o.Exch_group_No == item.ExchangeGroupNo && o.Product_No == item.ProductNo);
                if (info != null)
                {
                    var p = new DirectRepaymentVoucherAccount(info, false, false);
                    p.AssetAccoNo = item.AccountNo;
                    p.AssetAccoName = item.Account;
                    p.Exch_group_No = item.ExchangeGroupNo;
                    p.ExchGroupName = item.ExchangeGroup;
                    p.Product_No = item.ProductNo;
                    p.Product_Name = item.Product;
                    p.Exchange_No = item.ExchangeNo;
                    p.StockCode = item.StockCode;
                    p.StockName = item.StockName;
                    p.Direction = (int)lib_base_def.EntrustBsFlag.Back_Cash;
                    p.ContraNo = item.ContraNo;
                    p.FinancingLiabilities = item.LiabilityAmt;
                    p.Available = p.AvailableCommand;
                    // Caps the quantity at what is available. For example, with LiabilityAmt 5000
                    // and AvailableCommand 3000 both OrderQty and MaxQty become 3000, and with
                    // LiabilityAmt 2000 they become 2000.
                    p.OrderQty = item.LiabilityAmt > p.AvailableCommand ? p.AvailableCommand : item.LiabilityAmt;
                    p.MaxQty = item.LiabilityAmt > p.AvailableCommand ? p.AvailableCommand : item.LiabilityAmt;
                    UDInfosFina.Add(p);
                }
            }

            var vm = new FinaDesignatedReturnConfirmViewModel();
            // Hands the built list to the confirmation view model before the dialog is shown.
            vm.ShowOrderInfoRsps(UDInfosFina, true);
            ShowDialog<FinaDesignatedReturnConfirmView>(vm);
        }
        #endregion

        #region 融券负债归还
        public System.Windows.Input.ICommand ReturnLoanDebtsCommand { get { if (_ReturnLoanDebtsCommand == null) _ReturnLoanDebtsCommand = new DelegateCommand(ReturnLoanDebts); return _ReturnLoanDebtsCommand; } }
        private System.Windows.Input.ICommand _ReturnLoanDebtsCommand = null;

        private void ReturnLoanDebts()
        {
            if (SelectedLiabilityInfos == null || SelectedLiabilityInfos.Where(o => o.LiabilityType == 2).Count() == 0)
            {
                this.Alert("请选择要归还的融券负债！");
                return;
            }
            var UDInfosFina = new List<DirectRepaymentVoucherAccount>();
            foreach (var item in SelectedLiabilityInfos)
            {
                if (item.LiabilityType != 2)
                {
                    continue;
                }
                // Matches the position on six fields: stock code no, exchange group, product,
                // asset account, exchange and stock code. The position list is read again for each
                // selected row.
                var Lock = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(p => p.StockCodeNo == item.StockCodeNo && p.Exch_group_No == item.ExchangeGroupNo && p.Product_No == item.ProductNo
                    && p.AssetAccoNo == item.AccountNo && p.Exchange_no == item.ExchangeNo && p.Stock_code == item.StockCode);
                // Unlike the financing path, every type 2 row is added even when no position
                // matches.
                var p = new DirectRepaymentVoucherAccount();
                p.AssetAccoNo = item.AccountNo;
                p.AssetAccoName = item.Account;
                p.Exch_group_No = item.ExchangeGroupNo;
                p.ExchGroupName = item.ExchangeGroup;
                p.Product_No = item.ProductNo;
                p.Product_Name = item.Product;
                p.Exchange_No = item.ExchangeNo;
                p.StockCode = item.StockCode;
                p.StockName = item.StockName;
                p.Direction = (int)lib_base_def.EntrustBsFlag.Back_Stock;
                p.ContraNo = item.ContraNo;
                p.Order_available_qty = Lock == null ? 0 : Lock.Command_available_qty;
                p.MarginDebt = item.LiabilityQty;
                // With no matching position, both OrderQty and MaxQty are 0. Otherwise they take
                // the smaller of the two, so LiabilityQty 1000 against Command_available_qty 600
                // gives 600.
                p.OrderQty = Lock == null ? 0 : item.LiabilityQty > Lock.Command_available_qty ? Lock.Command_available_qty : item.LiabilityQty;
                p.MaxQty = Lock == null ? 0 : item.LiabilityQty > Lock.Command_available_qty ? Lock.Command_available_qty : item.LiabilityQty;

                UDInfosFina.Add(p);
            }

            // Opens the loan confirmation dialog with the built list, whether or not any row has a
            // quantity above 0.
            var vm = new LoanDesignatedReturnConfirmViewModel();
            vm.ShowOrderInfoRsps(UDInfosFina, true);
            ShowDialog<LoanDesignatedReturnConfirmView>(vm);
        }
        #endregion

        public void RefreshInfos()
        {
            // Only starts the query. In this class the rows change only through the subscribed
            // handlers or GetLiabilitieInfos.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityDetailInfo();
        }
    }
}
