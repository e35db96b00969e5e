/*
 * Keeps a filtered, live list of summary liability rows for a grid, using the same checkbox flags
 * and the same server-saved settings template as the detail view. The constructor applies the
 * saved flags before it subscribes and loads the first snapshot. Pushed rows are matched on a
 * six-field key and updated, added or removed on the Dispatcher. A row is kept only if its type is
 * enabled and its net outstanding amount or quantity is not zero. UnInit detaches every handler
 * and saves the flags.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Rzrq;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.Rzrq
{
    public class DirectRepaymentVoucherCommandLiabilitySumInfoViewModel : LDWindowViewModel
    {
        #region
        /// <summary>
        /// Swapped for a new collection by GetLiabilitieInfos and edited in place by
        /// UpdateRzrqPosiLiabilityInfo.
        /// </summary>
        private ObservableCollection<WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel>();
        public ObservableCollection<WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set { SetProperty(ref this._LiabilitySumInfos, value, "LiabilitySumInfos"); }
        }

        private WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel _SelectedLiabilityInfo = null;
        public WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref this._SelectedLiabilityInfo, value, "SelectedLiabilityInfo"); }
        }

        /// <summary>
        /// FilterOrderInfo reads this flag. Changing it does not refilter the rows until
        /// OrderSelectCmd runs.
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
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// The settings key, separate from the one the detail view uses, so each view saves its own
        /// flags.
        /// </summary>
        private ConfigType configtype = ConfigType.STRZRQLBJXHZ_GridView;
        private string ParentName = "DirectRepaymentVoucherCommandLiabilitySumInfoView";

        public DirectRepaymentVoucherCommandLiabilitySumInfoViewModel()
        {
            // Loaded before the handlers attach and before the first fill, so the filter starts
            // with the saved values.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();

            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Subscribe(ForceToSave);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            GetLiabilitieInfos();
        }

        public override void UnInit()
        {
            //解除订阅
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg>>().Unsubscribe(ForceToSave);

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;

            SaveSetConfig();
            base.UnInit();
        }

        /// <summary>
        /// Queues a single Dispatcher call that applies the whole received list in order.
        /// </summary>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in obj)
                {
                    UpdateRzrqPosiLiabilityInfo(item);
                }
            }));
        }

        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null)
            {
                // Null rows are dropped before any work is queued.
                Dispatcher.BeginInvoke(new Action(() => { UpdateRzrqPosiLiabilityInfo(obj); }));
            }
        }

        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            // A summary row has no single id, so it is matched on asset account, exchange group,
            // product, debt type, exchange and stock code no together.
            var info = LiabilitySumInfos.FirstOrDefault(o => o.AccountNo == item.asset_acco_no && o.ExchangeGroupNo == item.exch_group_no && o.ProductNo == item.pd_no && o.LiabilityType == item.debt_type && o.ExchangeNo == item.exch_no && o.StockCodeNo == item.stock_code_no);
            if (info != null)
            {
                // The handlers queue the whole update to the Dispatcher, so the lookup, the
                // update, the add and the remove all run on the UI thread.
                if (FilterOrderInfo(item))
                {
                    info.Update(item);
                }
                else
                {
                    LiabilitySumInfos.Remove(info);
                }
            }
            else
            {
                // A row that fails the filter and is not already shown is ignored.
                if (FilterOrderInfo(item))
                {
                    info = new WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel(item);
                    LiabilitySumInfos.Add(info);
                }
            }
        }

        private void IntSetConfig()
        {
            if (st != null)
            {
                // Runs only when the template loaded. Otherwise both flags stay false and rows of
                // either debt type are rejected.
                IsFinancingLiabilitiesCheck = st.IsCancel;
                IsMarginDebtCheck = st.IsExecuteButNotTraded;
            }
        }

        public void SaveSetConfig()
        {
            // Writes the flags into the template fields and saves them under this view's
            // configtype.
            st.IsCancel = IsFinancingLiabilitiesCheck;
            st.IsExecuteButNotTraded = IsMarginDebtCheck;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        private void ForceToSave(WELVAVEX.Client.Commom.EventArgs.StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// Clears the list at once, filters the snapshot into a plain list, and queues one
        /// replacement of the whole collection.
        /// </summary>
        private void GetLiabilitieInfos()
        {
            var c = new List<WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel>();
            LiabilitySumInfos.Clear();
            foreach (var item in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo())
            {
                if (FilterOrderInfo(item))
                {
                    var info = new WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel(item);
                    c.Add(info);
                }
            }
            this.Dispatcher.BeginInvoke(new Action(() => { LiabilitySumInfos = new ObservableCollection<WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel>(c); }), System.Reflection.MethodBase.GetCurrentMethod().Name, 185);
        }

        private bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            // The type checks come first. There is no account status lookup here, unlike the
            // detail view's filter.
            if (IsFinancingLiabilitiesCheck == false && orderInfo.debt_type == (int)RzrqDebtType.FinaBuyDebt)
            {
                return false;
            }

            if (IsMarginDebtCheck == false && orderInfo.debt_type == (int)RzrqDebtType.LoanSellDebt)
            {
                return false;
            }

            // Net outstanding amount, made of the current debt minus returns plus new
            // financing-buy fills minus return fills. For example, 10000 - 4000 + 0 - 6000 gives
            // 0.
            var posi = orderInfo.curr_debt_amt
                - orderInfo.debt_return_amt
                + orderInfo.debt_fina_buy_strike_amt
                - orderInfo.fina_return_strike_amt;
            var poqty = orderInfo.curr_debt_qty
                - orderInfo.debt_return_qty
                + orderInfo.debt_loan_sell_strike_qty
                - orderInfo.loan_return_strike_qty;
            // A row is dropped only when both the net amount and the net quantity are 0. If one of
            // them is still open, the row stays.
            if (posi == 0 && poqty == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Must be called before CustomColumnsCommand or ExportDataCommand are used, because both
        /// pass gridView on and it starts as null.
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
                // Created on first read and cached for later bindings.
                if (customColumnsCommand == null) customColumnsCommand = new DelegateCommand(DoCustomColumn);
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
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
            // Exports the current contents of the attached grid.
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
            // Rebuilds the list so that changed checkbox flags take effect.
            GetLiabilitieInfos();
        }

        public void RefreshInfos()
        {
            // Only starts the summary query. In this class the rows change only through the
            // subscribed handlers or GetLiabilitieInfos.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }
    }
}
