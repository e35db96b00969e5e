/*
 * Keeps a grid of margin-liability summary rows in step with the liability records held by the
 * trading data center. The constructor subscribes to the data center's pushes and loads the
 * filtered current records; each push is then queued to the UI thread and matched to a row by six
 * key fields. A record is updated in place while it passes the filter, removed once it fails, and
 * added if it is new and passes. The grid column layout and the column dialog share a fixed key,
 * and export works on whichever grid was passed to SetRadGridView.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.Rzrq
{
    public class DirectRepaymentVoucherCommandFinaLiabilitySumInfoViewModel : LDWindowViewModel
    {
        #region ===变量定义
        private ObservableCollection<RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>();

        private RzrqLiabilitySumInfoModel _SelectedLiabilityInfo;

        RadGridView gridView = null;

        /// <summary>
        /// The fixed key for the saved grid column layout, used by both SetRadGridView and
        /// DoCustomColumn.
        /// </summary>
        private string ParentName = "DirectRepaymentVoucherCommandFinaLiabilitySumInfoView";
        #endregion

        #region    ===构造函数===
        /// <summary>
        /// 构造函数
        /// </summary>
        public DirectRepaymentVoucherCommandFinaLiabilitySumInfoViewModel()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate += InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;

            // Subscribing before the initial load means a record pushed during the load is not
            // missed.
            GetLiabilitieInfos();
        }

        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -= InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate;
            base.UnInit();
        }
        #endregion

        #region ===属性定义

        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set { SetProperty(ref _LiabilitySumInfos, value, () => LiabilitySumInfos); }
        }

        public RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref _SelectedLiabilityInfo, value, () => SelectedLiabilityInfo); }
        }

        #endregion

        #region   ===消息处理===

        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            // BeginInvoke returns at once, so the data center's thread does not wait for the UI to
            // apply the list.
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
                Dispatcher.BeginInvoke(new Action(() => { UpdateRzrqPosiLiabilityInfo(obj); }));

            }
        }

        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            // A row matches only when account, exchange group, product, liability type, exchange
            // and stock code all equal the record's fields.
            RzrqLiabilitySumInfoModel info = LiabilitySumInfos.FirstOrDefault(o => o.AccountNo == item.asset_acco_no
                    && o.ExchangeGroupNo == item.exch_group_no
                    && o.ProductNo == item.pd_no
                    && o.LiabilityType == item.debt_type
                    && o.ExchangeNo == item.exch_no
                    && o.StockCodeNo == item.stock_code_no);

            if (info != null)
            {
                // A listed row that no longer passes the filter, such as a liability that is now
                // fully repaid, is removed rather than updated.
                if (FilterOrderInfo(item))
                {
                    info.Update(item);
                    return;
                }
                else
                {
                    // The handlers queue the whole update to the UI thread, so the lookup, the
                    // add and the remove all run there, one push after another.
                    LiabilitySumInfos.Remove(info);
                }
            }
            else
            {
                if (FilterOrderInfo(item))
                {
                    info = new RzrqLiabilitySumInfoModel(item);

                    // New rows are added at the end of the list.
                    LiabilitySumInfos.Add(info);
                }
            }
        }

        #endregion

        #region  ===自定义函数===

        /// <summary>
        /// Reads the data center's current liability records without a new query, keeps the ones
        /// that pass the filter and replaces the collection.
        /// </summary>
        private void GetLiabilitieInfos()
        {
            List<RzrqLiabilitySumInfoModel> infos = new List<RzrqLiabilitySumInfoModel>();
            LiabilitySumInfos.Clear();

            var ss = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo();
            foreach (var o in ss)
            {
                if (FilterOrderInfo(o))
                {
                    RzrqLiabilitySumInfoModel liabilityInfo = new RzrqLiabilitySumInfoModel(o);
                    infos.Add(liabilityInfo);
                }
            }

            // Built off the collection and assigned in one step, so the grid rebinds once instead
            // of once per item. Assigned here on the UI thread, not queued, so a push queued while
            // the list is built updates the new list instead of the old one it replaces.
            LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos);
        }

        /// <summary>
        /// Drops liability type 2, and drops rows whose outstanding amount, financing repayment
        /// strike amount and interest are all zero.
        /// </summary>
        private bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            if (orderInfo.debt_type == 2)
            {
                return false;
            }

            var debt_interest = orderInfo.debt_interest_amt - orderInfo.pre_return_interest_amt
                + orderInfo.debt_interest - orderInfo.return_interest_amt;

            // Example: curr_debt_amt 1000, debt_return_amt 400, debt_fina_buy_strike_amt 0 and
            // fina_return_strike_amt 600 give 1000-400+0-600 = 0, yet the row is kept because
            // fina_return_strike_amt is not zero.
            if (orderInfo.curr_debt_amt - orderInfo.debt_return_amt + orderInfo.debt_fina_buy_strike_amt - orderInfo.fina_return_strike_amt == 0
                && orderInfo.fina_return_strike_amt == 0 && debt_interest == 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region    ===GridView===

        public void SetRadGridView(RadGridView grid)
        {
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
            GridParamDlgViewModel vm = new GridParamDlgViewModel(ParentName, gridView);
            ShowDialog<GridParamDlgView>(vm);
        }


        #region ===导出文件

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
        /// <summary>
        /// 导出Excel数据
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper exportHelper = new GridViewExportHelper();
            exportHelper.Export(gridView, this);

        }
        #endregion
        #endregion

        #region ===功能函数

        private ICommand _OrderSelectCmd;
        /// <summary>
        /// 查询
        /// </summary>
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
        /// Rebuilds from the records already held by the data center; it does not query for new
        /// ones.
        /// </summary>
        private void DoOrderSelect()
        {
            GetLiabilitieInfos();
        }



        /// <summary>
        /// Only asks the data center to query liabilities again; any changed records reach the list
        /// through the subscribed handlers.
        /// </summary>
        public void RefreshInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }

        #endregion
    }
}
