/*
 * Keeps an observable list of liability summary rows in step with the liability records held by
 * the trading data center. The constructor subscribes to the data center's batch and single-record
 * events, then loads a filtered snapshot; UnInit detaches those handlers. Incoming records are
 * posted to the dispatcher and matched to existing rows by a six-field key, then updated, removed
 * or added as the filter decides. Commands use a grid handed in from the view for column setup and
 * export, and reload the rows from the data center.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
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
    public class DirectRepaymentVoucherOrderLoanLiabilitySumInfoViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// GetLiabilitieInfos replaces this whole instance rather than refilling it, so bound views
        /// follow the new list only through the change notification raised by SetProperty.
        /// </summary>
        private ObservableCollection<WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel>();

        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set { SetProperty(ref _LiabilitySumInfos, value, "LiabilitySumInfos"); }
        }

        private WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel _SelectedLiabilityInfo;

        public WELVAVEX.Client.TradingInfo.RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref _SelectedLiabilityInfo, value, "SelectedLiabilityInfo"); }
        }



        /// <summary>
        /// The same key is passed to GridFieldManager.InitGridField and to GridParamDlgViewModel,
        /// so the grid setup and the column dialog refer to one name.
        /// </summary>
        string ParentName = "DirectRepaymentVoucherLoanOrderLiabilitySumInfoView";

        /// <summary>
        /// The handlers are attached before the snapshot is read. The data center is a singleton,
        /// so it keeps this view model reachable through these handlers until UnInit removes them.
        /// </summary>
        public DirectRepaymentVoucherOrderLoanLiabilitySumInfoViewModel()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;

            GetLiabilitieInfos();
        }
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            base.UnInit();
        }

        /// <summary>
        /// Each record in the batch takes the same match, update, remove or add path as a single
        /// update, inside one dispatcher call.
        /// </summary>
        void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            Dispatcher.BeginInvoke(() => { foreach (var item in obj) UpdateRzrqPosiLiabilityInfo(item); }, "InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied");
        }
        void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null)
                Dispatcher.BeginInvoke(() => { UpdateRzrqPosiLiabilityInfo(obj); }, "InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate");
        }
        /// <summary>
        /// Rows are matched on account, exchange group, product, liability type, exchange and stock
        /// code. A matched row is updated in place while the record still passes FilterOrderInfo,
        /// and is removed once it fails. An unmatched record becomes a new row only if it passes,
        /// so failing records with no row are ignored.
        /// </summary>
        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            var info = LiabilitySumInfos.FirstOrDefault(o => o.AccountNo == item.asset_acco_no
                                                    && o.ExchangeGroupNo == item.exch_group_no
                                                    && o.ProductNo == item.pd_no
                                                    && o.LiabilityType == item.debt_type
                                                    && o.ExchangeNo == item.exch_no
                                                    && o.StockCodeNo == item.stock_code_no);
            if (info != null)
            {
                if (this.FilterOrderInfo(item))
                {
                    // The handlers queue the whole update to the dispatcher, so the lookup, the
                    // update, the add and the remove all run on the UI thread.
                    info.Update(item);
                }
                else
                {
                    LiabilitySumInfos.Remove(info);
                }
                return;
            }
            if (FilterOrderInfo(item))
            {
                info = new RzrqLiabilitySumInfoModel(item);
                LiabilitySumInfos.Add(info);
            }
        }
        /// <summary>
        /// Clear runs at once on the calling thread, but the filtered list is only installed later
        /// by the posted dispatcher call. It is called from the constructor and from
        /// OrderSelectCmd, and it rebuilds from the data center's current records without querying
        /// again.
        /// </summary>
        private void GetLiabilitieInfos()
        {
            List<RzrqLiabilitySumInfoModel> infos = new List<RzrqLiabilitySumInfoModel>();
            LiabilitySumInfos.Clear();

            foreach (var o in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo())
            {
                if (this.FilterOrderInfo(o))
                {
                    RzrqLiabilitySumInfoModel p = new RzrqLiabilitySumInfoModel(o);
                    infos.Add(p);
                }
            }
            Dispatcher.BeginInvoke(() =>
            {
                this.LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos);
            }, "GetLiabilitieInfos");
        }

        /// <summary>
        /// Rejects every record with debt_type 1, and records with nothing outstanding and no loan
        /// return strike.
        /// </summary>
        private Boolean FilterOrderInfo(WELVAVEX.Client.DataCenter.RzrqPosiLiabilityInfoModel orderInfo)
        {
            if (orderInfo.debt_type == 1)
            {
                return false;
            }

            // With curr_debt_qty 100, debt_return_qty 40, debt_loan_sell_strike_qty 0 and
            // loan_return_strike_qty 60, the sum is 100-40+0-60 = 0, but the record is kept
            // because loan_return_strike_qty is 60. With 100 and 100 returned and both strike
            // quantities 0, the sum is 0 and the record is dropped.
            if (orderInfo.curr_debt_qty - orderInfo.debt_return_qty + orderInfo.debt_loan_sell_strike_qty - orderInfo.loan_return_strike_qty == 0
                && orderInfo.loan_return_strike_qty == 0)
            {
                return false;
            }

            return true;
        }

        #region Command

        private RadGridView gridView;
        /// <summary>
        /// Both the column command and the export command use gridView, so the view must call this
        /// before either one runs.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField(this.ParentName, gridView);
        }
        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Each command is created on first access and then reused for every later binding.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            GridParamDlgViewModel viewModel = new SetParamDlg.GridParamDlgViewModel(this.ParentName, gridView);
            this.ShowDialog<SetParamDlg.GridParamDlgView>(viewModel);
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
            var exportHelper = new WELVAVEX.ClientPlugin.GridViewExportHelper();
            exportHelper.Export(this.gridView, this);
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
        private void DoOrderSelect()
        {
            GetLiabilitieInfos();
        }

        /// <summary>
        /// Unlike DoOrderSelect, this asks the data center to query again and changes no rows
        /// itself. The results come back through the received and update events handled above.
        /// </summary>
        public void RefreshInfos()
        {
            WELVAVEX.Client.DataCenter.TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }
        #endregion
    }
}
