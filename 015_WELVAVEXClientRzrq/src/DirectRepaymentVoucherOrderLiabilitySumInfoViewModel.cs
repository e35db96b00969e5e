/*
 * Shows summarized credit-liability rows, one per account, exchange group, product, debt type,
 * exchange and stock code, and keeps them in step with the trading data center. Its lifecycle
 * matches the detail view: the constructor loads the saved flags, subscribes to the bulk and
 * single-row liability events and takes a first snapshot, and UnInit unsubscribes and saves the
 * flags. Unlike the detail view, the lookup, filtering and editing for each event all run inside
 * one dispatcher call. The filter also drops rows whose net amount and net quantity both come to
 * zero.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Rzrq
{
    public class DirectRepaymentVoucherOrderLiabilitySumInfoViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// Replaced as a whole by GetLiabilitieInfos and edited in place by event updates on the
        /// dispatcher.
        /// </summary>
        private ObservableCollection<RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>();
        /// <summary>
        /// 信用负债汇总信息
        /// </summary>
        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set { SetProperty(ref _LiabilitySumInfos, value); }
        }

        private RzrqLiabilitySumInfoModel _SelectedLiabilityInfo;
        /// <summary>
        /// 选中的负债汇总信息
        /// </summary>
        public RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref _SelectedLiabilityInfo, value); }
        }

        /// <summary>
        /// Loaded from st.IsCancel. When false, FinaBuyDebt rows are hidden. Changing it does not
        /// re-filter rows that are already shown.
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
        /// Loaded from st.IsExecuteButNotTraded. When false, LoanSellDebt rows are hidden.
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
        /// This view keeps its template under RzrqLiabilityInfo, separate from the detail view's
        /// RzrqLiabilityList, so the two views store their flags independently.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.RzrqLiabilityInfo;
        private RadGridView gridView;
        private string ParentName = "DirectRepaymentVoucherOrderLiabilitySumInfoView";

        public DirectRepaymentVoucherOrderLiabilitySumInfoViewModel()
            : base()
        {
            // The flags must be loaded before the first GetLiabilitieInfos, because the filter
            // reads them.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;

            GetLiabilitieInfos();
        }

        public override void UnInit()
        {
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            SaveSetConfig();
            base.UnInit();
        }

        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            // A whole batch is handled in a single dispatcher call.
            Dispatcher.BeginInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateRzrqPosiLiabilityInfo(item);
                }
            }, "InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied");
        }

        /// <summary>
        /// 负债汇总更新
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null)
            {
                Dispatcher.BeginInvoke(() => { UpdateRzrqPosiLiabilityInfo(obj); }, "InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate");
            }
        }

        /// <summary>
        /// 更新负债汇总信息
        /// </summary>
        /// <param name="item"></param>
        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            // A summary row is identified by six keys. An update that differs in any one of them
            // adds a new row instead of updating an existing one.
            var info = LiabilitySumInfos.FirstOrDefault((o) => {
                return o.AccountNo == item.asset_acco_no && o.ExchangeGroupNo == item.exch_group_no &&
                o.ProductNo == item.pd_no && o.LiabilityType == item.debt_type && o.ExchangeNo == item.exch_no && o.StockCodeNo == item.stock_code_no;
            });
            if (info != null)
            {
                // A row that stops passing the filter is removed, for example when its net balance
                // reaches zero.
                if (FilterOrderInfo(item))
                {
                    // The handlers queue the whole update to the dispatcher, so the lookup, the
                    // update, the add and the remove all run on the UI thread.
                    info.Update(item);
                }
                else
                {
                    LiabilitySumInfos.Remove(info);
                }
            }
            else
            {
                // New rows are added only when they pass the filter.
                if (FilterOrderInfo(item))
                {
                    info = new RzrqLiabilitySumInfoModel(item);
                    LiabilitySumInfos.Add(info);
                }
            }
        }

        /// <summary>
        /// 设置初始化
        /// </summary>
        private void IntSetConfig()
        {
            if (st != null)
            {
                // If the server returned no template, both flags stay false.
                IsFinancingLiabilitiesCheck = st.IsCancel;
                IsMarginDebtCheck = st.IsExecuteButNotTraded;
            }
        }

        /// <summary>
        /// 保存设置显示的字段到服务器
        /// </summary>
        public void SaveSetConfig()
        {
            // The flags are saved in the template's IsCancel and IsExecuteButNotTraded fields.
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
            // Saves the flags when a StopWorkEventArg is published.
            SaveSetConfig();
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void GetLiabilitieInfos()
        {
            // The list is built from the cached snapshot, then swapped in with one assignment on
            // the dispatcher.
            List<RzrqLiabilitySumInfoModel> infos = new List<RzrqLiabilitySumInfoModel>();
            LiabilitySumInfos.Clear();

            var OrderInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo();
            foreach (var orderInfo in OrderInfo)
            {
                if (FilterOrderInfo(orderInfo))
                {
                    RzrqLiabilitySumInfoModel m = new RzrqLiabilitySumInfoModel(orderInfo);
                    infos.Add(m);
                }
            }
            Dispatcher.BeginInvoke(() =>
            {
                LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos);
            }, "GetLiabilitieInfos");
        }

        /// <summary>
        /// 过滤显示的信息
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            if (IsFinancingLiabilitiesCheck == false && orderInfo.debt_type == (int)WELVAVEX.Client.DataCenter.RzrqDebtType.FinaBuyDebt)
            {
                return false;
            }
            if (IsMarginDebtCheck == false && orderInfo.debt_type == (int)WELVAVEX.Client.DataCenter.RzrqDebtType.LoanSellDebt)
            {
                return false;
            }
            // The net amount is curr_debt_amt - debt_return_amt + debt_fina_buy_strike_amt -
            // fina_return_strike_amt, and the net quantity is formed the same way from the
            // quantity fields. The row is hidden only when both are zero. For example, amounts
            // 1000 - 1000 + 0 - 0 = 0 together with quantities 200 - 0 + 0 - 0 = 200 keeps the
            // row.
            if ((orderInfo.curr_debt_amt - orderInfo.debt_return_amt + orderInfo.debt_fina_buy_strike_amt - orderInfo.fina_return_strike_amt == 0) 
                && (orderInfo.curr_debt_qty - orderInfo.debt_return_qty + orderInfo.debt_loan_sell_strike_qty - orderInfo.loan_return_strike_qty == 0))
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
            // Must be called before export or column setup, because both use gridView.
            gridView = grid;
            GridFieldManager.InitGridField(ParentName, gridView);
        }
        private ICommand customColumnsCommand;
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
            // Edits the column layout stored under this view's ParentName.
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
            // Exports whatever the grid currently shows.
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
            // Rebuilds from the cache with the current flags and sends no server query.
            GetLiabilitieInfos();
        }

        /// <summary>
        /// 刷新信息
        /// </summary>
        public void RefreshInfos()
        {
            // Sends a query. The results arrive through the Recevied and Update events.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }
        #endregion
    }
}
