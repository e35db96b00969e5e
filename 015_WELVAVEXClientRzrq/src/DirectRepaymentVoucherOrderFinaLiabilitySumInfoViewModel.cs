/*
 * Keeps a grid of liability rows built from the trading data center's position-liability records.
 * It hides records whose debt_type is 2, and records whose remaining amount, returned strike
 * amount and net interest are all zero. The constructor subscribes to a list event and a
 * single-record event and loads the current snapshot. Each pushed record is matched to a row by
 * account, exchange group, product, debt type, exchange and stock code. The row is then updated,
 * removed once it no longer passes the filter, or added. UnInit removes both subscriptions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    ///  负债信息统计
    /// </summary>
    public class DirectRepaymentVoucherOrderFinaLiabilitySumInfoViewModel : LDWindowViewModel
    {
        #region 属性
        /// <summary>
        /// Set by SetRadGridView, and passed to the column dialog and the export helper.
        /// </summary>
        RadGridView gridView;
        ICommand customColumnsCommand;
        ICommand _exportDataCommand;
        private ObservableCollection<RzrqLiabilitySumInfoModel> _LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>();
        private RzrqLiabilitySumInfoModel _SelectedLiabilityInfo;

        /// <summary>
        /// 负债信息
        /// </summary>
        public ObservableCollection<RzrqLiabilitySumInfoModel> LiabilitySumInfos
        {
            get { return _LiabilitySumInfos; }
            set { SetProperty(ref _LiabilitySumInfos, value); }
        }



        /// <summary>
        /// 当前选中的负债数据信息
        /// </summary>
        public RzrqLiabilitySumInfoModel SelectedLiabilityInfo
        {
            get { return _SelectedLiabilityInfo; }
            set { SetProperty(ref _SelectedLiabilityInfo, value); }
        }

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public DirectRepaymentVoucherOrderFinaLiabilitySumInfoViewModel()
        {
            #region 委托
            // Subscribed in the constructor, so records can arrive before any grid is attached.
            // UnInit must run to detach them.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied +=
                  new Action<List<RzrqPosiLiabilityInfoModel>>(InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate +=
                  new Action<RzrqPosiLiabilityInfoModel>(InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate);
            #endregion
            // The snapshot load queues its replacement of LiabilitySumInfos on the dispatcher, so
            // the rows appear after the constructor returns.
            GetLiabilitieInfos();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 取消订阅
        /// </summary>
        public override void UnInit()
        {
            #region 交易响应

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoRecevied -=
                  new Action<List<RzrqPosiLiabilityInfoModel>>(InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRzrqPosiLiabilityInfoUpdate -=
                  new Action<RzrqPosiLiabilityInfoModel>(InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate);
            #endregion
            base.UnInit();
        }

        /// <summary>
        /// 数值型数据查询响应-首次请求查询
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            // Records are merged one at a time, so a list response never removes rows it does not
            // mention.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in obj)
                {
                    UpdateRzrqPosiLiabilityInfo(item);
                }
            }));
        }

        /// <summary>
        /// 数值型数据查询响应-查询推送
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            // A null record is dropped before anything is queued.
            if (obj != null)
            {
                Dispatcher.BeginInvoke(new Action(() => { UpdateRzrqPosiLiabilityInfo(obj); }));
            }
        }

        /// <summary>
        /// 更新负债信息MODEL
        /// </summary>
        /// <param name="item"></param>
        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            //从负债的统计里面找出资产账户、交易组、产品、负债类型、市场、证券代码匹配的负债信息
            RzrqLiabilitySumInfoModel info = LiabilitySumInfos.FirstOrDefault(o =>
                            o.AccountNo == item.asset_acco_no &&
                            o.ExchangeGroupNo == item.exch_group_no &&
                            o.ProductNo == item.pd_no &&
                            o.LiabilityType == item.debt_type &&
                            o.ExchangeNo == item.exch_no &&
                            o.StockCodeNo == item.stock_code_no);


            //找到对应信息则直接更新，不存在则插入
            if (info != null)
            {
                // A matched row is updated in place while it still passes the filter. Once it
                // fails, for example when every amount has dropped to zero, it is removed from the
                // list.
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
                // An unmatched record that fails the filter is ignored, not added.
                if (FilterOrderInfo(item))
                {
                    info = new RzrqLiabilitySumInfoModel(item);
                    // The add runs at once on the UI thread, so a later push for the same key
                    // finds this row in the lookup.
                    LiabilitySumInfos.Add(info);
                }

            }
        }

        /// <summary>
        /// 加载负债信息
        /// </summary>
        private void GetLiabilitieInfos()
        {
            var infos = new List<RzrqLiabilitySumInfoModel>();
            // The clear happens at once on the calling thread, but the new collection is assigned
            // later through BeginInvoke. In between, the grid shows no rows.
            LiabilitySumInfos.Clear();

            var allInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo();
            foreach (var item in allInfo)
            {
                if (FilterOrderInfo(item))
                {
                    RzrqLiabilitySumInfoModel itemInfo = new RzrqLiabilitySumInfoModel(item);
                    infos.Add(itemInfo);
                }
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Assigning a new collection raises a single property change for the whole set.
                LiabilitySumInfos = new ObservableCollection<RzrqLiabilitySumInfoModel>(infos);
            }));
        }

        /// <summary>
        /// 根据当前选中的信息进行显示
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private bool FilterOrderInfo(RzrqPosiLiabilityInfoModel orderInfo)
        {
            // Records with debt_type 2 are never shown.
            if (orderInfo.debt_type == 2)
            {
                return false;
            }
            // Net interest example: debt_interest_amt 10, pre_return_interest_amt 2, debt_interest
            // 1 and return_interest_amt 9 give 10 - 2 + 1 - 9 = 0.
            double debt_interest_amt = orderInfo.debt_interest_amt - orderInfo.pre_return_interest_amt
                                        + orderInfo.debt_interest - orderInfo.return_interest_amt;

            // A row is hidden only when all three values are exactly zero. For example,
            // curr_debt_amt 100, debt_return_amt 40, debt_fina_buy_strike_amt 0 and
            // fina_return_strike_amt 60 give a remaining amount of 0. But fina_return_strike_amt
            // is 60, so the row stays.
            if (orderInfo.curr_debt_amt - orderInfo.debt_return_amt + orderInfo.debt_fina_buy_strike_amt
                    - orderInfo.fina_return_strike_amt == 0 && orderInfo.fina_return_strike_amt == 0 && debt_interest_amt == 0)
            {
                return false;
            }
            return true;
        }
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // ParentName is a field initializer, so it is already set when this method runs.
            GridFieldManager.InitGridField(ParentName, gridView);
        }

        /// <summary>
        /// 自定义列命令
        /// </summary>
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

        /// <summary>
        /// 自定义列实现
        /// </summary>
        void DoCustomColumn()
        {
            var vm = new GridParamDlgViewModel(ParentName, gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        /// <summary>
        /// Key shared by SetRadGridView and the custom-column dialog for the saved column layout.
        /// </summary>
        string ParentName = "DirectRepaymentVoucherFinaOrderLiabilitySumInfoView";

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
            GridViewExportHelper export = new GridViewExportHelper();
            export.Export(gridView, this);
        }

        #region 合计
        ICommand _OrderSelectCmd;

        /// <summary>
        /// 合计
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

        private void DoOrderSelect()
        {
            // Rebuilds the rows from the local snapshot without issuing a new query.
            GetLiabilitieInfos();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void RefreshInfos()
        {
            // Only issues the query and leaves LiabilitySumInfos untouched. The list changes only
            // when the subscribed events deliver records.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryRzrqPosiLiabilityInfo();
        }


        #endregion
        #endregion
    }
}
