/*
 * Keeps a filtered, bindable list of stock combinations in step with the trading data center, and
 * drives add, modify, delete and refresh on it. Init loads the data center's current list, then
 * subscribes to its bulk and single-item pushes. Every incoming item is matched to the list by
 * RowId and passed through FilterSourceInfo, so deleted combinations and private ones owned by
 * another operator do not stay shown. Selecting a row publishes its ComboCode on the event
 * aggregator. Deletion sends an asynchronous request whose callback re-queries the data center,
 * and UnInit drops the subscriptions made in Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Util;
using System.Reflection;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Model;
using LDsdkDefineEx;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.MessageManager;
using System.Windows.Threading;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.ComposeTrade
{
    /// <summary>
    /// 组合管理的ViewModel
    /// </summary>
    public class ComposeMangerViewModel : LDViewModelBase
    {
        #region 字段
        /// <summary>
        /// 组合数据源
        /// </summary>
        ObservableCollection<StockGroupUnitModel> _StockGroupInfos = new ObservableCollection<StockGroupUnitModel>();
        #endregion

        #region 属性

        /// <summary>
        /// Replaced wholesale on a full load; incremental changes then edit this instance in place,
        /// so bindings see Add and Remove notifications.
        /// </summary>
        public ObservableCollection<StockGroupUnitModel> StockGroupInfos
        {
            get
            {
                return _StockGroupInfos;
            }
            set
            {
                SetProperty(ref _StockGroupInfos, value, "StockGroupInfos");
            }
        }

        StockGroupUnitModel _SelectedItem;

        public StockGroupUnitModel SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            set
            {
                SetProperty(ref _SelectedItem, value, "SelectedItem");
                // Clearing the selection sends no event; any non-null assignment publishes, even
                // re-selecting the same row, since publishing does not depend on SetProperty.
                if (null != value)
                {
                    SelectComposeEventArg eventarg = new SelectComposeEventArg();
                    eventarg.ComboCode = value.ComboCode;
                    this.EventAggregator.GetEvent<PubSubEvent<SelectComposeEventArg>>().Publish(eventarg);
                }
            }
        }
        #endregion

        #region 方法

        public void Init()
        {
            // The snapshot is loaded before the handlers are attached; later pushes are merged
            // into it by RowId rather than replacing it.
            GetStockGroupUnitInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitRecevied += new Action<List<StockGroupUnitModel>>(InStockTradingDataCenter_OnStockGroupUnitRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitUpdate += new Action<StockGroupUnitModel>(InStockTradingDataCenter_OnStockGroupUnitUpdate);
        }

        /// <summary>
        /// 获取组合信息
        /// </summary>
        private void GetStockGroupUnitInfos()
        {
            myDispatachInvoke(() =>
            {
                try
                {
                    // Items are collected in a local list and the bound collection is swapped in
                    // one step, so the view never binds to a half-built list.
                    List<StockGroupUnitModel> _stockgroupunitInfos = new List<StockGroupUnitModel>();
                    List<StockGroupUnitModel> infos = null;
                    infos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockGroupUnitInfos();
                    if (infos != null)
                    {
                        foreach (var item in infos)
                        {
                            if (FilterSourceInfo(item))
                            {
                                // A new instance is passed to CopyTProperty along with item, and
                                // that new instance, not item, is what goes into the list.
                                StockGroupUnitModel info = new StockGroupUnitModel();
                                ClassHelper<StockGroupUnitModel>.CopyTProperty(item, ref info);
                                _stockgroupunitInfos.Add(info);
                            }
                        }
                    }
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Sorted by RowId descending, e.g. RowIds 3, 7, 5 appear as 7, 5, 3;
                        // BeginInvoke queues the swap on the dispatcher without waiting for it.
                        this.StockGroupInfos = new ObservableCollection<StockGroupUnitModel>(_stockgroupunitInfos.OrderByDescending(p => p.RowId));
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error(ex.ToString());
                }
            }); 
        }

        /// <summary>
        /// 组合更新
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnStockGroupUnitUpdate(StockGroupUnitModel obj)
        {
            UpDateStockGroupUnitInfo(obj);
        }

        /// <summary>
        /// 组合推送
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnStockGroupUnitRecevied(List<StockGroupUnitModel> obj)
        {
            // A bulk push goes through the same per-item merge as a single update, so a list of N
            // items makes N separate merges.
            foreach (var item in obj)
            {
                UpDateStockGroupUnitInfo(item);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="obj"></param>
        private void UpDateStockGroupUnitInfo(StockGroupUnitModel obj)
        {
            myDispatachInvoke(() => 
            {
                // RowId is the identity key: the first item with the same RowId is the one updated
                // or removed.
                var findinfo = StockGroupInfos.FirstOrDefault((p) => p.RowId == obj.RowId);
                if (findinfo != null)
                {
                    // An existing row that still passes the filter is updated in place by copying
                    // obj into it, so the same object stays in the collection and in SelectedItem.
                    if (FilterSourceInfo(obj))
                    {
                        ClassHelper<StockGroupUnitModel>.CopyTProperty(obj, ref findinfo);
                    }
                    else
                    {
                        // A row that is now deleted, or has become private to another operator, is
                        // removed; BeginInvoke queues the removal without blocking.
                        this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                this.StockGroupInfos.Remove(findinfo);
                            }));
                    }
                }
                else
                {
                    // An unknown RowId is added only if it passes the filter, so a delete notice
                    // for a row that was never shown is ignored.
                    if (FilterSourceInfo(obj))
                    {
                        var newInfo = new StockGroupUnitModel();
                        ClassHelper<StockGroupUnitModel>.CopyTProperty(obj, ref newInfo);
                        // New rows are appended at the end with a blocking Invoke, so they are not
                        // placed by the descending RowId order used on the full load.
                        this.Dispatcher.Invoke((Action)(() =>
                            {
                                this.StockGroupInfos.Add(newInfo);
                            }));
                    }
                }
            });

        }

        /// <summary>
        /// 过虑掉删除和非本账户私有的组合
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FilterSourceInfo(StockGroupUnitModel obj)
        {
            // Deleted rows are dropped. Public rows (IsPublic equal to 1) are kept. Any other
            // IsPublic value is kept only when OporNo as text equals the current operator account,
            // e.g. OporNo 1001 passes for account "1001" and fails for "1002".
            if (obj.IsDelete)
            {
                return false;
            }
            if (obj.IsPublic != 1)
            {
                if (obj.OporNo.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 命令
        DelegateCommand _refreshCommand;

        public ICommand RefreshCommand
        {
            get
            {
                // Each command is created on the first read of its property, and the same instance
                // is returned afterwards.
                if (_refreshCommand == null)
                {
                    _refreshCommand = new DelegateCommand(RefreshInfo);
                }
                return _refreshCommand;
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void RefreshInfo()
        {
            // Only asks the data center to query again; StockGroupInfos changes afterwards only
            // through the subscribed handlers.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockGroupUnitInfo();
        }

        DelegateCommand _addCommand;

        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    _addCommand = new DelegateCommand(AddStockGroupUnit);
                }
                return _addCommand;
            }
        }

        private void AddStockGroupUnit()
        {
            // Add opens the edit dialog with an empty model and OperType.Add.
            EditComposeDlgViewModel viewModel = new EditComposeDlgViewModel(new StockGroupUnitModel(), OperType.Add);
            this.ShowDialog<EditComposeDlgView>(viewModel);
        }

        DelegateCommand _modCommand;

        public ICommand ModCommand
        {
            get
            {
                if (_modCommand == null)
                {
                    _modCommand = new DelegateCommand(ModStockGroupUnit);
                }
                return _modCommand;
            }
        }

        private void ModStockGroupUnit()
        {
            if (null != SelectedItem)
            {
                // The selected row itself is handed to the dialog, not a copy; with no selection
                // the command does nothing.
                EditComposeDlgViewModel viewModel = new EditComposeDlgViewModel(SelectedItem, OperType.Update);
                this.ShowDialog<EditComposeDlgView>(viewModel);
            }
        }

        DelegateCommand _delCommand;

        public ICommand DelCommand
        {
            get
            {
                if (_delCommand == null)
                {
                    _delCommand = new DelegateCommand(DelStockGroupUnit);
                }
                return _delCommand;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void DelStockGroupUnit()
        {
            if (null == SelectedItem)
            {
                this.Alert("请选择要删除的项!");
                return;
            }
            // Deletion needs one confirmation, plus a second one when GetComboPositionInfo has an
            // entry whose combo_code equals the selected ComboCode.
            if (true == this.Confirm("是否要删除？"))
            {
                if (TraderDataCenterManager.Instance.InStockTradingDataCenter.GetComboPositionInfo().FirstOrDefault((o) => o.combo_code == SelectedItem.ComboCode) != null)
                {
                    if (false == this.Confirm("该组合下存在持仓，是否继续删除？"))
                    {
                        return;
                    }
                }
                var operatorinfo = OperatorManager.Instance.GetOperatorInfo();
                // The request reuses the operator's CommonDTO, takes menu_no from its function
                // code and identifies the combination by RowId; StrTag carries the same id as
                // text.
                ReqFunctdsecuL_1_33DTO req = new ReqFunctdsecuL_1_33DTO(operatorinfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.combo_id = SelectedItem.RowId;
                req.StrTag = req.combo_id.ToString();
                
                string errorMessage;
                // The call returns before the result arrives; the outcome is handled in
                // req_OnDelReceviedCallBack, and the list is not touched here.
                operatorinfo.TradeLogic.AsyncSend(req, out errorMessage, req_OnDelReceviedCallBack, 5000);
            }
        }

        /// <summary>
        /// Handles the reply to the delete request. It detaches itself from req.OnReceviedCallBack,
        /// shows the result through the dispatcher, and on success calls RefreshInfo; the row
        /// leaves the list only when a data-center push reports it.
        /// </summary>
        private void req_OnDelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //取消事件订阅
            req.OnReceviedCallBack -= req_OnDelReceviedCallBack;
            if (req.IsSuccess)
            {
                //提示删除成功
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.Alert("删除成功！");
                }));
                RefreshInfo();
            }
            else
            {
                //提示删除失败
                this.Dispatcher.Invoke((Action)(() =>
                {
                    // The message appends req.ErrorMessage to the fixed prefix; no refresh is
                    // made, so the list stays as it was.
                    this.Alert("删除失败！" + req.ErrorMessage);
                }));
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 注销
        /// </summary>
        public override void UnInit()
        {
            // Handlers are removed with new delegates built from the same methods on this
            // instance; delegate equality matches them to those added in Init, so the data center
            // stops calling into this view model.
            base.UnInit();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitRecevied -= new Action<List<StockGroupUnitModel>>(InStockTradingDataCenter_OnStockGroupUnitRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockGroupUnitUpdate -= new Action<StockGroupUnitModel>(InStockTradingDataCenter_OnStockGroupUnitUpdate);
        }
        #endregion
    }

    /// <summary>
    /// Payload published when a row is selected; it carries only that row's ComboCode.
    /// </summary>
    public class SelectComposeEventArg
    {
        public string ComboCode { get; set; }
    }
}
