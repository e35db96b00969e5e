/*
 * Backs a view that lists the individual commands of one basket batch and lets the user place a
 * manual order against the selected command. A pub/sub event supplies the chosen batch summary.
 * Refresh then rebuilds OrderInfos from the trading data center, keyed by operator and batch
 * number, and re-attaches the data-center handlers, which update entries already in the list by
 * Command_id. DoOK opens the manual-order dialog, and on confirmation DoOrder sends an
 * asynchronous request whose callback re-queries the data center and alerts on the UI thread.
 * Quotes fill in an execution price where none is set yet. All list edits go through one static
 * lock shared by every instance.
 */
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class TradeOfBasketCommandDetailsViewModel : LDViewModelBase, IQuotaCallBack
    {
        #region 指令委托

        /// <summary>
        /// OrderInfos stays empty until the subscribed event delivers a batch summary, because
        /// nothing else fills it.
        /// </summary>
        public TradeOfBasketCommandDetailsViewModel()
        {
            OKCommand = new DelegateCommand(DoOK);
            this.EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandOrderSumViewModelArgs>>().Subscribe(SetTradeOfBasketCommandOrderSumViewModel);
        }

        /// <summary>
        /// Takes the lock so that a single update cannot run while Refresh is clearing and
        /// refilling the list.
        /// </summary>
        private void InStockTradingDataCenter_OnStockCommandInfoUpdate(StockCommandInfoModel obj)
        {
            lock (orderLock)
            {
                UpdateOldOrderInfo(obj);
            }
        }

        /// <summary>
        /// Holds the lock for the whole batch, so Refresh cannot interleave with the updates
        /// partway through.
        /// </summary>
        private void InStockTradingDataCenter_OnStockCommandInfoRecevied(List<StockCommandInfoModel> obj)
        {
            lock (orderLock)
            {
                foreach (var item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            }
        }

        /// <summary>
        /// Only refreshes commands already in the list; commands that are not there are ignored,
        /// not added. An exception is logged at debug level and swallowed, so in the batch handler
        /// one failing item does not stop the rest.
        /// </summary>
        private void UpdateOldOrderInfo(StockCommandInfoModel obj)
        {
            try
            {

                // Matching uses Command_id alone, and only the first match is updated.
                StockCommandInfo OldInfo = OrderInfos.FirstOrDefault(p => p.Command_id == obj.Command_id);
                if (OldInfo != null)
                {
                    OldInfo.Update(obj);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Debug(ex.Message);
            }
        }
        #endregion


        #region 字段、属性
        public ICommand OKCommand
        {
            get { return okCommand; }
            set
            {
                SetProperty<ICommand>(ref this.okCommand, value, "OKCommand");
            }
        }

        /// <summary>
        /// Needs a selected command, otherwise it only shows an alert. The dialog returns a
        /// nullable bool, and only true places an order; false or null (cancelled or closed) does
        /// nothing.
        /// </summary>
        public void DoOK()
        {
            if (SelectOrderInfo != null)
            {
                TradeOfBasketCommandManualOrderDlgViewModel model = new TradeOfBasketCommandManualOrderDlgViewModel();
                model.SelectOrderInfo = SelectOrderInfo;

                bool? result = this.ShowDialog<TradeOfBasketCommandManualOrderDlgView>(model);
                if (result == true)
                {
                    DoOrder(model);
                }
            }
            else
            {
                this.Alert("请选择一条指令!");
            }


        }

        /// <summary>
        /// Builds the order from the account, exchange, stock, command id and direction of
        /// SelectOrderInfo, read at send time, plus the volume and price entered in the dialog.
        /// </summary>
        private void DoOrder(TradeOfBasketCommandManualOrderDlgViewModel model)
        {
            Operator dataOperator = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_11DTO req = new ReqFunctdsecuL_4_11DTO(dataOperator.CommonDTO);
            // The menu number is looked up from the function code that the DTO already carries.
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.comm_opor = SelectOrderInfo.Command_operator;
            req.exch_group_no = SelectOrderInfo.Exch_group_No;
            req.asset_acco_no = SelectOrderInfo.AssetAccoNo;
            req.exch_no = SelectOrderInfo.Exchange_no;
            req.stock_code = SelectOrderInfo.StockCode;
            req.external_no = 0;
            req.comm_id = SelectOrderInfo.Command_id;
            // A new order batch number is requested from the operator for every order.
            req.order_batch_no = OperatorManager.Instance.GetOperatorInfo().GetOrderBatchNo();
            req.order_dir = SelectOrderInfo.Command_dir;
            req.order_qty = (double)model.Volume.Value;
            req.order_price = (double)model.Price.Value;

            // Price type and order operating way are sent as fixed codes.
            req.price_type = 0;
            req.order_oper_way = "12";
            string error;
            // Instance_OnReceviedCallBack is passed as the response handler. If AsyncSend returns
            // false, the out error text is written to the message log.
            if (!dataOperator.TradeLogic.AsyncSend(req, out error,Instance_OnReceviedCallBack, 5000))
            {
                MessageLogCenter.Instance.AddErrorMessage(error);
            }
        }

        /// <summary>
        /// Detaches itself from the request first, so this handler runs once per request. On
        /// success both the batch summaries and the command details are re-queried. The alert is
        /// marshalled to the UI thread with Dispatcher.Invoke.
        /// </summary>
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Alert("下单成功！");
                }));
            }
            else
            {
                // On failure the request's own error text is logged and no alert is shown.
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            }


        }
        /// <summary>
        /// 详情指令
        /// </summary>
        public ObservableCollection<StockCommandInfo> OrderInfos
        {
            get { return orderInfos; }
            set
            {
                SetProperty<ObservableCollection<StockCommandInfo>>(ref this.orderInfos, value, "OrderInfos");
            }
        }
        /// <summary>
        /// 当前选择的订单
        /// </summary>
        public StockCommandInfo SelectOrderInfo
        {
            get { return selectOrderInfo; }
            set
            {
                SetProperty<StockCommandInfo>(ref this.selectOrderInfo, value, "SelectOrderInfo");
            }
        }

        private ICommand okCommand;

        /// <summary>
        /// 当前选择篮子详情
        /// </summary>
        private StockCommandSumInfo selectedStockCommandSum;
        /// <summary>
        /// Initialised here so that Refresh and the handlers can Clear and search it before any
        /// event has arrived.
        /// </summary>
        private ObservableCollection<StockCommandInfo> orderInfos = new ObservableCollection<StockCommandInfo>();

        /// <summary>
        /// 自己创建的GridView
        /// </summary>
        private RadGridView gridView;

        /// <summary>
        /// 指令详细页面，定制列
        /// </summary>
        private ICommand customColumnsCommand;

        private ICommand _exportDataCommand;

        private StockCommandInfo selectOrderInfo;

        private ICommand refurbishCommand;

        private ICommand dBCommandSumInfoCommand;
        /// <summary>
        /// Static, so one lock object is shared by every instance of this view model.
        /// </summary>
        private static readonly object orderLock = new object();
        #endregion
        /// <summary>
        /// 设置表格控件并初始化列
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("TradeOfBasketCommandDetailsView", gridView);
        }
        #region 指令区

        #region 定制列指令
        /// <summary>
        /// Created on first access and then reused.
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
        /// Opens the column settings dialog for the same grid and the same key used in
        /// SetRadGridView.
        /// </summary>
        private void DoCustomColumn()
        {
            //点击用户自定义功能-->定制列
            GridParamDlgViewModel model = new GridParamDlgViewModel("TradeOfBasketCommandDetailsView", gridView);
            this.ShowDialog<GridParamDlgView>(model);
        }

        #endregion 定制列指令

        #region 导出EXCEL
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
            // Exports whatever gridView currently shows.
            helper.Export(gridView, this);
        }
        #endregion 导出EXCEL

        #region 刷新指令
        public ICommand RefurbishCommand
        {
            get
            {
                if (refurbishCommand == null)
                {
                    refurbishCommand = new DelegateCommand(DoRefurbish);
                }
                return refurbishCommand;
            }
        }

        /// <summary>
        /// Re-queries both the command details and the batch summaries.
        /// </summary>
        private void DoRefurbish()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
        }
        #endregion 刷新指令

        #region 下发实时行情
        /// <summary>
        /// Only the first command whose exchange and stock code match the quote is considered. Its
        /// execution price is filled only while it is effectively zero (below 0.00001), so a price
        /// once set is never overwritten. Example: NewPrice 105000 with PriceUnit 10000 gives 10.5.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            StockCommandInfo stockCommandSumInfo = OrderInfos.Where(p => p.Exchange_no == obj.ExchangeNo && p.StockCode == obj.Code).FirstOrDefault();
            if (stockCommandSumInfo != null)
            {
                if (stockCommandSumInfo.Execution_price < 0.00001)
                {
                    stockCommandSumInfo.Execution_price = (double)obj.stockData.NewPrice / (double)obj.stockData.PriceUnit;
                }
            }
        }
        #endregion 下发实时行情
        #region 下拉框指令

        public ICommand DBCommandSumInfoCommand
        {
            get
            {
                if (dBCommandSumInfoCommand == null)
                {
                    dBCommandSumInfoCommand = new DelegateCommand<StockCommandSumInfo>(DoCommandSumDB);
                }
                return dBCommandSumInfoCommand;
            }
        }

        private void DoCommandSumDB(StockCommandSumInfo obj)
        {
        }
        #endregion 下拉框指令

        private void pTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            DoRefurbish();
        }
        #endregion 指令区
        /// <summary>
        /// Stores the chosen batch summary and rebuilds the list for it.
        /// </summary>
        private void SetTradeOfBasketCommandOrderSumViewModel(TradeOfBasketCommandOrderSumViewModelArgs obj)
        {
            selectedStockCommandSum = obj.SelectedStockCommandSum;
            Refresh();
        }
        /// <summary>
        /// Detaches both data-center handlers before rebuilding, so updates cannot touch the list
        /// mid-rebuild. The -= then += pair also leaves exactly one subscription of each, however
        /// often Refresh runs. selectedStockCommandSum must be non-null here, since it is
        /// dereferenced without a check.
        /// </summary>
        private void Refresh()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= InStockTradingDataCenter_OnStockCommandInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= InStockTradingDataCenter_OnStockCommandInfoUpdate;
            lock (orderLock)
            {
                int operatorId = selectedStockCommandSum.OperatorID;
                // Batch_no is narrowed to int for the lookup.
                int batchNo = (int)selectedStockCommandSum.Batch_no;
                var commandInfoModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(operatorId, batchNo);
                OrderInfos.Clear();
                foreach (var commandInfo in commandInfoModels)
                {
                    // Each data-center model is wrapped in a new StockCommandInfo, so the list
                    // does not hold the data center's objects.
                    StockCommandInfo commandInfo1 = new StockCommandInfo(commandInfo);
                    OrderInfos.Add(commandInfo1);
                }
            }
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += InStockTradingDataCenter_OnStockCommandInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += InStockTradingDataCenter_OnStockCommandInfoUpdate;
        }
    }
}
