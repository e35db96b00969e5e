/*
 * Shows credit-liability detail rows for the direct-repayment voucher window and turns the
 * selected rows into designated-return orders. The constructor loads the saved filter flags from
 * the server, subscribes to the trading data center's bulk and single-row liability events, and
 * builds a first list from the data center's current snapshot. UnInit removes those subscriptions
 * and saves the flags. Every row, whether it comes from the snapshot or from an event, must pass
 * FilterOrderInfo, and that method reads the two check flags. Changing a flag therefore only
 * affects rows that arrive afterwards, unless the query command rebuilds the list. The two return
 * commands each gather the selected rows of one liability type into DirectRepaymentVoucherAccount
 * items and open a confirmation dialog.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    public class DirectRepaymentVoucherOrderLiabilityInfoViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// The grid's rows. GetLiabilitieInfos replaces this collection as a whole, while event
        /// updates add, update or remove rows inside it. Both kinds of change run through the
        /// dispatcher.
        /// </summary>
        private ObservableCollection<RzrqLiabilityDetailInfoModel> _LiabilityInfos = new ObservableCollection<RzrqLiabilityDetailInfoModel>();
        /// <summary>
        /// 信用负债明细信息
        /// </summary>
        public ObservableCollection<RzrqLiabilityDetailInfoModel> LiabilityInfos
        {
            get { return _LiabilityInfos; }
            set { SetProperty(ref _LiabilityInfos, value); }
        }

        /// <summary>
        /// The multi-row selection. The two return commands read only this collection and never
        /// read SelectedLiabilityInfo.
        /// </summary>
        private ObservableCollection<RzrqLiabilityDetailInfoModel> _SelectedLiabilityInfos = new ObservableCollection<RzrqLiabilityDetailInfoModel>();
        /// <summary>
        /// 选中的负债明细信息
        /// </summary>
        public ObservableCollection<RzrqLiabilityDetailInfoModel> SelectedLiabilityInfos
        {
            get { return _SelectedLiabilityInfos; }
            set { SetProperty(ref _SelectedLiabilityInfos, value); }
        }

        private RzrqLiabilityDetailInfoModel _SelectedLiabilityInfo;
        public RzrqLiabilityDetailInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref _SelectedLiabilityInfo, value); }
        }

        /// <summary>
        /// Loaded from st.IsCancel and saved back to it. When false, FinaBuyDebt rows are filtered
        /// out. Setting it does not re-filter rows that are already shown.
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
                SetProperty(ref _IsFinancingLiabilitiesCheck, value);
            }
        }

        /// <summary>
        /// Loaded from st.IsExecuteButNotTraded and saved back to it. When false, LoanSellDebt rows
        /// are filtered out.
        /// </summary>
        private bool _IsMarginDebtCheck;
        /// <summary>
        /// 融券负债
        /// </summary>
        public bool IsMarginDebtCheck
        {
            get { return _IsMarginDebtCheck; }
            set
            {
                SetProperty(ref _IsMarginDebtCheck, value);
            }
        }

        /// <summary>
        /// The constructor replaces st with the template loaded for configtype. ParentName is the
        /// key under which the grid's column layout is stored and edited.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.RzrqLiabilityList;
        private RadGridView gridView;
        private string ParentName = "DirectRepaymentVoucherOrderLiabilityInfoView";

        public DirectRepaymentVoucherOrderLiabilityInfoViewModel()
            : base()
        {
            // The flags must be loaded before GetLiabilitieInfos runs, because the filter reads
            // them while building the first list.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate;
            
            GetLiabilitieInfos();
        }

        public override void UnInit()
        {
            // Each subscription made in the constructor is undone here, and the flags are saved
            // one last time before the base class is torn down.
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityDetailInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate;
            SaveSetConfig();
            base.UnInit();
        }

        private void InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoRecevied(List<RzrqPosiLiabilityDetailInfoModel> obj)
        {
            // Each item goes through the same path as a single update, so a batch of n rows queues
            // n separate dispatcher calls.
            foreach (var item in obj)
            {
                UpdateRzrqPosiLiabilityInfo(item);
            }
        }

        /// <summary>
        /// 负债明细更新
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityDetailInfoUpdate(RzrqPosiLiabilityDetailInfoModel obj)
        {
            // Null updates are ignored.
            if (obj != null)
            {
                UpdateRzrqPosiLiabilityInfo(obj);
            }
        }

        /// <summary>
        /// 更新负债明细信息
        /// </summary>
        /// <param name="item"></param>
        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityDetailInfoModel item)
        {
            // The filter runs on the calling thread and only the collection work is queued. Rows
            // are matched by row_id. For example, a FinaBuyDebt row that arrives while
            // IsFinancingLiabilitiesCheck is false removes its existing row, or is not added if no
            // row exists yet.
            bool passed = FilterOrderInfo(item);
            Dispatcher.BeginInvoke(() =>
            {
                // If a row fails the filter and no row with that row_id is shown, nothing happens.
                var info = LiabilityInfos.FirstOrDefault((o) => { return o.row_id == item.row_id; });
                if (info != null)
                {
                    if (passed)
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
                    if (passed)
                    {
                        // The row model is built and added on the UI thread.
                        LiabilityInfos.Add(new RzrqLiabilityDetailInfoModel(item));
                    }
                }
            }, "UpdateRzrqPosiLiabilityInfo");
        }

        /// <summary>
        /// 设置初始化
        /// </summary>
        private void IntSetConfig()
        {
            // If the server returned no template, both flags stay false, and FinaBuyDebt and
            // LoanSellDebt rows are all hidden.
            if (st != null)
            {
                IsFinancingLiabilitiesCheck = st.IsCancel;
                IsMarginDebtCheck = st.IsExecuteButNotTraded;
            }
        }

        /// <summary>
        /// 保存设置显示的字段到服务器
        /// </summary>
        public void SaveSetConfig()
        {
            // The two flags are kept in the template's IsCancel and IsExecuteButNotTraded fields
            // under configtype.
            st.IsCancel = IsFinancingLiabilitiesCheck;
            st.IsExecuteButNotTraded = IsMarginDebtCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="obj"></param>
        private void ForceToSave(StopWorkEventArg obj)
        {
            // Saves the flags when a StopWorkEventArg is published, so they are stored even if
            // UnInit is never reached.
            SaveSetConfig();
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void GetLiabilitieInfos()
        {
            // Rows are built into a plain list first, then swapped in with a single property
            // assignment on the dispatcher, so the grid sees one collection change rather than one
            // add per row.
            List<RzrqLiabilityDetailInfoModel> infos = new List<RzrqLiabilityDetailInfoModel>();
            LiabilityInfos.Clear();

            // This reads the data center's cached rows and sends no new query. RefreshInfos is
            // what asks for fresh data.
            var OrderInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityDetailInfo();
            foreach (var orderInfo in OrderInfo)
            {
                if (FilterOrderInfo(orderInfo))
                {
                    RzrqLiabilityDetailInfoModel m = new RzrqLiabilityDetailInfoModel(orderInfo);
                    infos.Add(m);
                }
            }
            Dispatcher.BeginInvoke(() =>
            {
                LiabilityInfos = new ObservableCollection<RzrqLiabilityDetailInfoModel>(infos);
            }, "GetLiabilitieInfos");
        }

        /// <summary>
        /// 过滤显示的信息
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOrderInfo(RzrqPosiLiabilityDetailInfoModel orderInfo)
        {
            // FinaBuyDebt rows are kept only when IsFinancingLiabilitiesCheck is true, and
            // LoanSellDebt rows only when IsMarginDebtCheck is true. Other debt types pass both
            // checks.
            if (IsFinancingLiabilitiesCheck == false && orderInfo.debt_type == (int)WELVAVEX.Client.DataCenter.RzrqDebtType.FinaBuyDebt)
            {
                return false;
            }
            if (IsMarginDebtCheck == false && orderInfo.debt_type == (int)WELVAVEX.Client.DataCenter.RzrqDebtType.LoanSellDebt)
            {
                return false;
            }
            // The row's account is looked up by product, asset account and exchange group. The row
            // is hidden if no account is found or if any of the three Status values is not "1".
            var accInfo = AccountDC.Ins.FastFindFirst(new WELVAVEX.Client.DataCenter.Data.AccountKey(orderInfo.pd_no, orderInfo.asset_acco_no, orderInfo.exch_group_no));
            if (accInfo == null || accInfo.Product.Status != "1" || accInfo.ExchGroup.Status != "1" || accInfo.AssetAccount.Status != "1")
            {
                return false;
            }
            return true;
        }
        #region 列设置
        /// <summary>
        /// 表格列初始化
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            // Call this before export or column setup, because both pass gridView on.
            gridView = grid;
            GridFieldManager.InitGridField(ParentName, gridView);
        }
        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                // The command is created on first read and reused afterwards. The other commands
                // follow the same pattern.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }

                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // Opens the column settings dialog for the same ParentName key that SetRadGridView
            // used to initialise the grid.
            var model = new GridParamDlgViewModel(ParentName, gridView);
            ShowDialog<GridParamDlgView>(model);
        }

        #endregion

        #region 导出
        /// <summary>
        /// 导出
        /// </summary>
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
            helper.Export(this.gridView, this);
        }
        #endregion
        #region 查询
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

        private void DoOrderSelect()
        {
            // Rebuilds the list from the cached snapshot using the current flags. This is how a
            // flag change reaches rows that are already shown.
            GetLiabilitieInfos();
        }
        #endregion

        private ICommand _ReturnFinaDebtsCommand;
        /// <summary>
        /// 融资指定归还
        /// </summary>
        public ICommand ReturnFinaDebtsCommand
        {
            get
            {
                if (_ReturnFinaDebtsCommand == null)
                {
                    _ReturnFinaDebtsCommand = new DelegateCommand(ReturnFinaDebts);
                }
                return _ReturnFinaDebtsCommand;
            }
        }

        private void ReturnFinaDebts()
        {
            // The action only proceeds if at least one selected row has LiabilityType 1. Rows of
            // other types in the selection are skipped.
            if (SelectedLiabilityInfos == null || SelectedLiabilityInfos.Where(o => o.LiabilityType == 1).Count() == 0)
            {
                Alert("请选择要归还的融资负债！");
                return;
            }
            List<DirectRepaymentVoucherAccount> AccountInfos = new List<DirectRepaymentVoucherAccount>();
            foreach (RzrqLiabilityDetailInfoModel item in SelectedLiabilityInfos)
            {
                if (item.LiabilityType == 1)
                {
                    // The account is matched on asset account, exchange group and product.
                    // Selected rows without a matching account are left out of the dialog without
                    // notice.
                    var m = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault((o) => { return o.AssetAccoNo == item.AccountNo && o.Exch_group_No == item.ExchangeGroupNo && o.Product_No == item.ProductNo; });
                    if (m != null)
                    {
                        // The account object is seeded from the matched account, and its fields
                        // are then overwritten with the row's own values.
                        DirectRepaymentVoucherAccount account = new DirectRepaymentVoucherAccount(m, false, false, null);
                        account.AssetAccoNo = item.AccountNo;
                        account.AssetAccoName = item.Account;
                        account.Exch_group_No = item.ExchangeGroupNo;
                        account.ExchGroupName = item.ExchangeGroup;
                        account.Product_No = item.ProductNo;
                        account.Product_Name = item.Product;
                        account.Exchange_No = item.ExchangeNo;
                        account.StockCode = item.StockCode;
                        account.StockName = item.StockName;
                        account.Direction = (int)DirectRepaymentVoucherDirectionType.FinaDesignatedReturn;
                        account.ContraNo = item.ContraNo;
                        // FinancingLiabilities keeps the full liability amount, while the order
                        // and maximum quantities are capped at account.Available.
                        account.FinancingLiabilities = item.LiabilityAmt;
                        // The order quantity is the smaller of LiabilityAmt and Available. For
                        // example, a liability of 5000 with 3000 available gives 3000, and with
                        // 8000 available gives 5000.
                        account.OrderQty = (item.LiabilityAmt > account.Available) ? account.Available : item.LiabilityAmt;
                        account.MaxQty = (item.LiabilityAmt > account.Available) ? account.Available : item.LiabilityAmt;
                        AccountInfos.Add(account);
                    }
                }
            }
            FinaDesignatedReturnConfirmViewModel m1 = new FinaDesignatedReturnConfirmViewModel();
            // The whole list is passed to the dialog's view model before the dialog is shown.
            m1.ShowOrderInfoRsps(AccountInfos, false);
            ShowDialog<FinaDesignatedReturnConfirmView>(m1);
        }

        private ICommand _ReturnLoanDebtsCommand;
        /// <summary>
        /// 融券指定归还
        /// </summary>
        public ICommand ReturnLoanDebtsCommand
        {
            get
            {
                if (_ReturnLoanDebtsCommand == null)
                {
                    _ReturnLoanDebtsCommand = new DelegateCommand(ReturnLoanDebts);
                }
                return _ReturnLoanDebtsCommand;
            }
        }

        private void ReturnLoanDebts()
        {
            // The action only proceeds if at least one selected row has LiabilityType 2.
            if (SelectedLiabilityInfos == null || SelectedLiabilityInfos.Where(o => o.LiabilityType == 2).Count() == 0)
            {
                Alert("请选择要归还的融券负债！");
                return;
            }
            List<DirectRepaymentVoucherAccount> AccountInfos = new List<DirectRepaymentVoucherAccount>();
            foreach (RzrqLiabilityDetailInfoModel item in SelectedLiabilityInfos)
            {
                if (item.LiabilityType == 2)
                {
                    // The position must match on six keys: stock code number, exchange group,
                    // product, asset account, exchange and stock code.
                    var m = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault((p) =>
                    {
                        return p.StockCodeNo == item.StockCodeNo && p.Exch_group_No == item.ExchangeGroupNo &&
                        p.Product_No == item.ProductNo && p.AssetAccoNo == item.AccountNo && p.Exchange_no == item.ExchangeNo && p.Stock_code == item.StockCode;
                    });
                    // Unlike the financing path, a row is still added when no position matches,
                    // with its available, order and maximum quantities set to 0.
                    DirectRepaymentVoucherAccount account = new DirectRepaymentVoucherAccount();
                    account.AssetAccoNo = item.AccountNo;
                    account.AssetAccoName = item.Account;
                    account.Exch_group_No = item.ExchangeGroupNo;
                    account.ExchGroupName = item.ExchangeGroup;
                    account.Product_No = item.ProductNo;
                    account.Product_Name = item.Product;
                    account.Exchange_No = item.ExchangeNo;
                    account.StockCode = item.StockCode;
                    account.StockName = item.StockName;
                    account.Direction = (int)DirectRepaymentVoucherDirectionType.LoanDesignatedReturn;
                    account.ContraNo = item.ContraNo;
                    account.Order_available_qty = m == null ? 0.0 : m.Order_available_qty;
                    account.MarginDebt = item.LiabilityQty;
                    // The order quantity is the smaller of LiabilityQty and the position's
                    // Order_available_qty. For example, a liability of 1000 against 600 available
                    // gives 600, and no position gives 0.
                    account.OrderQty = m == null ? 0.0 : ((item.LiabilityQty > m.Order_available_qty) ? m.Order_available_qty : item.LiabilityQty);
                    account.MaxQty = m == null ? 0.0 : ((item.LiabilityQty > m.Order_available_qty) ? m.Order_available_qty : item.LiabilityQty);
                    AccountInfos.Add(account);
                }
            }
            LoanDesignatedReturnConfirmViewModel m1 = new LoanDesignatedReturnConfirmViewModel();
            m1.ShowOrderInfoRsps(AccountInfos, false);
            ShowDialog<LoanDesignatedReturnConfirmView>(m1);
        }

        /// <summary>
        /// 刷新信息
        /// </summary>
        public void RefreshInfos()
        {
            // Only sends a query. The results come back through the Recevied and Update events
            // handled above.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityDetailInfo();
        }
    }
}
