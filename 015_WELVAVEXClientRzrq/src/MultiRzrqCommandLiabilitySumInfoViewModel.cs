/*
 * Keeps a filtered, live list of per-position liability rows for the summary grid. On construction
 * it loads saved filter flags from the server and subscribes to the trading data center's bulk and
 * single-row liability events. It then fills the list from the data center's current snapshot.
 * Later events are marshalled to the dispatcher and merged row by row through the same filter used
 * by the snapshot load. UnInit removes the subscriptions and writes the flags back, and a
 * stop-work event also saves them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.RzrqMessageBox;

namespace WELVAVEX.Client.Rzrq
{
    public class MultiRzrqCommandLiabilitySumInfoViewModel : LDWindowViewModel
    {
        private ObservableCollection<RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>();

        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set { SetProperty(ref _LiabilitySumInfos, value, "LiabilitySumInfos"); }
        }

        private RzrqLiabilitySumInfoModel _SelectedLiabilityInfo;
        public RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref _SelectedLiabilityInfo, value, "SelectedLiabilityInfo"); }
        }

        /// <summary>
        /// Setting this does not re-filter rows already shown. The new value applies to later
        /// events and to the next full reload.
        /// </summary>
        private bool _IsFinancingLiabilitiesCheck;
        public bool IsFinancingLiabilitiesCheck
        {
            get { return _IsFinancingLiabilitiesCheck; }
            set
            {
                SetProperty(ref _IsFinancingLiabilitiesCheck, value, "IsFinancingLiabilitiesCheck");
            }
        }

        private bool _IsMarginDebtCheck;
        public bool IsMarginDebtCheck
        {
            get { return _IsMarginDebtCheck; }
            set
            {
                SetProperty(ref _IsMarginDebtCheck, value, "IsMarginDebtCheck");
            }
        }

        /// <summary>
        /// Holds the persisted filter settings. The two checkbox flags are stored in its IsCancel
        /// and IsExecuteButNotTraded members.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.RZRQ_MULTI_WT_WINDOW_LIABILITY_SUM_FILTER_CONFIG;

        public MultiRzrqCommandLiabilitySumInfoViewModel()
        {
            // The flags are read from the loaded settings before the initial load because
            // GetLiabilitieInfos filters with them. If the load yields null, both flags stay
            // false, so every row whose debt type is Fin or Slo is dropped.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Subscribe(this.ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            GetLiabilitieInfos();
        }

        public override void UnInit()
        {
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Unsubscribe(this.ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            SaveSetConfig();
            base.UnInit();
        }

        /// <summary>
        /// The whole batch is merged in one dispatcher callback, one row at a time, through the
        /// same path as single updates.
        /// </summary>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            Dispatcher.BeginInvoke(() =>
            {
                foreach (RzrqPosiLiabilityInfoModel posi in obj)
                {
                    UpdateRzrqPosiLiabilityInfo(posi);
                }
            }, "InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied");
        }

        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null) Dispatcher.BeginInvoke(() => { UpdateRzrqPosiLiabilityInfo(obj); }, "InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate");
        }

        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            // A summary row is matched on account, exchange group, product, liability type,
            // exchange and stock code. Updates that agree on all six overwrite the same row.
            RzrqLiabilitySumInfoModel info = LiabilitySumInfos.FirstOrDefault(o =>
            {
                return o.AccountNo == item.asset_acco_no && o.ExchangeGroupNo == item.exch_group_no && o.ProductNo == item.pd_no && o.LiabilityType == (RzrqType)item.debt_type && o.ExchangeNo == item.exch_no && o.StockCodeNo == item.stock_code_no;
            });
            if (info != null)
            {
                // There are four cases. A known row that still passes the filter is updated in
                // place. A known row that now fails it is removed, for example once both net
                // amount and quantity reach zero. A new row that passes is appended, and a new row
                // that fails is ignored.
                if (FilterOrderInfo(item))
                {
                    info.Update(item);
                }
                else
                {
                    // The handlers queue the whole update, lookup included, on the dispatcher so
                    // the bound collection is only read and changed on the UI thread.
                    LiabilitySumInfos.Remove(info);
                }
            }
            else
            {
                if (FilterOrderInfo(item))
                {
                    info = new RzrqLiabilitySumInfoModel(item);
                    LiabilitySumInfos.Add(info);
                }
            }
        }

        private void IntSetConfig()
        {
            if (st != null)
            {
                IsFinancingLiabilitiesCheck = st.IsCancel;
                IsMarginDebtCheck = st.IsExecuteButNotTraded;
            }
        }

        /// <summary>
        /// Copies the current flags back into the settings object loaded at construction and sends
        /// it to the server under the same config type.
        /// </summary>
        public void SaveSetConfig()
        {
            st.IsCancel = IsFinancingLiabilitiesCheck;
            st.IsExecuteButNotTraded = IsMarginDebtCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        private void GetLiabilitieInfos()
        {
            List<RzrqLiabilitySumInfoModel> infos = new List<RzrqLiabilitySumInfoModel>();
            LiabilitySumInfos.Clear();
            foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo())
            {
                if (!FilterOrderInfo(item)) continue;
                RzrqLiabilitySumInfoModel info = new RzrqLiabilitySumInfoModel(item);                
                infos.Add(info);
            }
            // Assigning through the property raises the change notification, so the grid rebinds
            // to the new collection rather than taking one add per row.
            Dispatcher.BeginInvoke(() => { LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos); }, "GetLiabilitieInfos");
        }

        /// <summary>
        /// Returns true when the row should be shown. Fin rows need IsFinancingLiabilitiesCheck and
        /// Slo rows need IsMarginDebtCheck, while other debt types skip both checks.
        /// </summary>
        private bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            if (!IsFinancingLiabilitiesCheck && orderInfo.debt_type == (int)RzrqType.Fin)
            {
                return false;
            }
            if (!IsMarginDebtCheck && orderInfo.debt_type == (int)RzrqType.Slo)
            {
                return false;
            }
            // The row is hidden only when both net sums are zero: curr_debt_amt − debt_return_amt
            // + debt_fina_buy_strike_amt − fina_return_strike_amt, and the matching quantity sum.
            // For example, amounts 1000, 400, 0, 600 and quantities 500, 200, 0, 300 both give 0,
            // so the row is hidden. A remaining quantity of 100 would keep it.
            if(orderInfo.curr_debt_amt - orderInfo.debt_return_amt + orderInfo.debt_fina_buy_strike_amt - orderInfo.fina_return_strike_amt == 0 &&
               orderInfo.curr_debt_qty - orderInfo.debt_return_qty + orderInfo.debt_loan_sell_strike_qty - orderInfo.loan_return_strike_qty == 0)
            {
                return false;
            }
            return true;
        }

        RadGridView gridView;
        string ParentName = "MultiRzrqCommandLiabilitySumInfoView";
        /// <summary>
        /// This has to run before the column dialog or export commands, since both use the stored
        /// grid. ParentName is the shared key passed to GridFieldManager and to the dialog.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField(ParentName, this.gridView);
        }

        ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                // The command is created once on first read and then cached, so every binding gets
                // the same instance. The export and select commands work the same way.
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return this.customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            GridParamDlgViewModel bvm = new GridParamDlgViewModel(ParentName, this.gridView);
            this.ShowDialog<GridParamDlgView>(bvm);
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
            GridViewExportHelper exphelper = new GridViewExportHelper();
            exphelper.Export(gridView, this);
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

        /// <summary>
        /// Changed filter checkboxes reach rows that are already shown only through this full
        /// reload from the data center snapshot.
        /// </summary>
        private void DoOrderSelect()
        {
            GetLiabilitieInfos();
        }

        /// <summary>
        /// This only asks the data center to query again. The list itself changes only through the
        /// event handlers above or a full reload.
        /// </summary>
        public void RefreshInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }
    }
}
