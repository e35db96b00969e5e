/*
 * Shows the client's open liability rows, as a grid the user can query, export and customise, and
 * keeps those rows in step with the trading data center. The constructor subscribes to the data
 * center's bulk and single-row liability events and loads a first snapshot. Each incoming row goes
 * through the same filter as the snapshot, then updates, adds or removes one entry in
 * LiabilitySumInfos. All changes to the collection are queued to the dispatcher. UnInit must run
 * when the window closes so the data-center singleton drops its handlers.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.Rzrq
{
    ///客户端直接还款凭证委托主界面
    public class DirectRepaymentVoucherCommandLoanLiabilitySumInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// The bound collection; GetLiabilitieInfos replaces the whole instance, so views must bind
        /// to the property rather than keep a reference to one collection.
        /// </summary>
        private ObservableCollection<RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>();
        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set { SetProperty(ref _LiabilitySumInfos, value); }
        }

        private RzrqLiabilitySumInfoModel _SelectedLiabilityInfo;
        public RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref _SelectedLiabilityInfo, value); }
        }

        /// <summary>
        /// Stays null until the view calls SetRadGridView; the custom-column and export commands
        /// pass it on as is.
        /// </summary>
        RadGridView gridView;
        /// <summary>
        /// 界面参数设定
        /// </summary>
        string ParentName = "DirectRepaymentVoucherCommandLoanLiabilitySumInfoView";
        /// <summary>
        /// 构造函数
        /// </summary>
        public DirectRepaymentVoucherCommandLoanLiabilitySumInfoViewModel()
        {
            // These handlers are attached to a long-lived singleton, so UnInit must detach both or
            // this view model stays reachable after its window closes.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;

            // Reads the data center's cached rows; RefreshInfos is what asks for fresh data.
            GetLiabilitieInfos();
        }
        /// <summary>
        /// 窗口销毁相关的事情
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            base.UnInit();
        }
        //初始化数据
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            // A bulk delivery is applied row by row in one dispatcher call, so each row goes
            // through the same match, filter and update path as a single update.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in obj)
                {
                    UpdateRzrqPosiLiabilityInfo(item);
                }
            }));
        }

        //更新数据
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            // A null single update is dropped before anything is queued to the dispatcher.
            if (obj != null)
            {
                Dispatcher.BeginInvoke(new Action(() => { UpdateRzrqPosiLiabilityInfo(obj); }));
            }
        }

        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            // A row is identified by six fields together: account, exchange group, product,
            // liability type, exchange and stock code. Two rows that differ in any one of them are
            // shown as separate entries.
            var info = LiabilitySumInfos.FirstOrDefault(o => o.AccountNo == item.asset_acco_no && o.ExchangeGroupNo == item.exch_group_no && o.ProductNo == item.pd_no && o.LiabilityType == item.debt_type && o.ExchangeNo == item.exch_no && o.StockCodeNo == item.stock_code_no);
            if (info != null)
            {
                // The filter is checked again on every update, so a row that is already shown is
                // removed once its remaining quantity reaches zero.
                if (FilterOrderInfo(item))
                {
                    info.Update(item);
                }
                else
                {
                    // The data-center events may arrive off the UI thread, so the handlers queue
                    // the whole update, lookup included, to the dispatcher.
                    LiabilitySumInfos.Remove(info);
                }
            }
            else
            {
                // An unknown row is added only if it passes the filter, so filtered-out rows never
                // show up through live events either.
                if (FilterOrderInfo(item))
                {
                    info = new RzrqLiabilitySumInfoModel(item);
                    LiabilitySumInfos.Add(info);
                }
            }
        }

        /// <summary>
        /// Builds the filtered list off the bound collection, clears the bound list at once, then
        /// swaps in a new collection on the dispatcher.
        /// </summary>
        private void GetLiabilitieInfos()
        {
            List<RzrqLiabilitySumInfoModel> infos = new List<RzrqLiabilitySumInfoModel>();

            LiabilitySumInfos.Clear();

            List<RzrqPosiLiabilityInfoModel> liabilityInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo();

            foreach (var item in liabilityInfo)
            {
                if (FilterOrderInfo(item))
                {
                    RzrqLiabilitySumInfoModel info = new RzrqLiabilitySumInfoModel(item);
                    infos.Add(info);
                }
            }

            // Assigning a new collection raises a single property change, rather than one change
            // notification for each added row.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos);
            }));
        }

        /// <summary>
        /// Keeps a row unless it is filtered out by type or by a zero remaining quantity. For
        /// example, curr_debt_qty 1000, debt_return_qty 400, debt_loan_sell_strike_qty 0 and
        /// loan_return_strike_qty 600 give 1000-400+0-600 = 0, but the row is still kept because
        /// loan_return_strike_qty is not 0.
        /// </summary>
        private bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            //不显示融资负债
            if (orderInfo.debt_type == 1)
            {
                return false;
            }

            //不显示负债数量为0的记录
            if (orderInfo.curr_debt_qty - orderInfo.debt_return_qty + orderInfo.debt_loan_sell_strike_qty - orderInfo.loan_return_strike_qty == 0 && orderInfo.loan_return_strike_qty == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 传递委托列表
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // ParentName is the key for the saved column layout; DoCustomColumn passes the same
            // key, so the dialog edits the layout applied here.
            GridFieldManager.InitGridField(ParentName, gridView);
        }

        ICommand customColumnsCommand;
        /// <summary>
        /// 自定义列事件
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(this.DoCustomColumn);
                }
                return this.customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            var vm = new GridParamDlgViewModel(ParentName, gridView);
            this.ShowDialog<GridParamDlgView>(vm);
        }
        ICommand _exportDataCommand;
        /// <summary>
        /// 导出表格事件
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (this._exportDataCommand == null)
                {
                    this._exportDataCommand = new DelegateCommand(this.ExportData);
                }
                return this._exportDataCommand;
            }
        }
        private void ExportData()
        {
            // Exports whatever the grid currently shows, so it needs SetRadGridView to have run
            // first.
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }
        ICommand _OrderSelectCmd;
        /// <summary>
        /// 委托查询（参数设置下）
        /// </summary>
        public ICommand OrderSelectCmd
        {
            get
            {
                if (this._OrderSelectCmd == null)
                {
                    this._OrderSelectCmd = new DelegateCommand(this.DoOrderSelect);
                }
                return this._OrderSelectCmd;
            }
        }
        //委托查询(参数设置下)
        private void DoOrderSelect()
        {
            // Rebuilds the list from the data center's cache only; it sends no query to the
            // server.
            GetLiabilitieInfos();
        }

        /// <summary>
        /// 刷新信息
        /// </summary>
        public void RefreshInfos()
        {
            // Only starts a server query; the results come back through the liability events
            // handled above, not through a return value.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }
    }
}
