/*
 * Keeps a window's list of futures-spot synchronized hedge orders that are waiting to execute,
 * with each row labelled by its hedge plan's name. Construction sends the plan query first, and
 * only a successful plan result makes its callback send the order query, so ProMorList is loaded
 * before order rows look up names. After that, pushes from the stock trading data center add or
 * update order rows and plans. Query results replace the whole bound collection through the
 * dispatcher, while order pushes edit it in place. Running SingleClickCommand on a selected row
 * publishes its batch number to other subscribers.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotSyncWaitOrderViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Bound list of rows. The order query's callback swaps in a new collection, and order
        /// pushes add or edit rows in the current one, both through the dispatcher.
        /// </summary>
        private ObservableCollection<FutuSpotSyncWaitOrderModel> _FutuSpotSyncWaitOrderList = new ObservableCollection<FutuSpotSyncWaitOrderModel>();
        public ObservableCollection<FutuSpotSyncWaitOrderModel> FutuSpotSyncWaitOrderList
        {
            get { return _FutuSpotSyncWaitOrderList; }
            set { SetProperty<ObservableCollection<FutuSpotSyncWaitOrderModel>>(ref _FutuSpotSyncWaitOrderList, value); }
        }

        private FutuSpotSyncWaitOrderModel _SelectedFutuSpotSyncWaitOrder;
        public FutuSpotSyncWaitOrderModel SelectedFutuSpotSyncWaitOrder
        {
            get { return _SelectedFutuSpotSyncWaitOrder; }
            set { SetProperty<FutuSpotSyncWaitOrderModel>(ref _SelectedFutuSpotSyncWaitOrder, value); }
        }

        /// <summary>
        /// 协同对冲方案信息
        /// </summary>
        List<FuncpubL_19_408Model> ProMorList = new List<FuncpubL_19_408Model>();

        /// <summary>
        /// The plan query is sent before the push handlers are attached. Its callback then sends
        /// the order query, so the constructor starts the whole load chain.
        /// </summary>
        public FutuSpotSyncWaitOrderViewModel()
            : base()
        {
            GetCommandProjectMonitor();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuSpotSyncWaitOrderUpdate += new Action<FuncpubL_19_412Model>(InStockTradingDataCenter_OnFutuSpotSyncWaitOrderUpdate);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuSpotSyncPlanInfoUpdate += new Action<FuncpubL_19_408Model>(InStockTradingDataCenter_OnFutuSpotSyncPlanInfoUpdate);
        }

        /// <summary>
        /// Detaches both push handlers from the shared data center, which would otherwise keep
        /// calling into this view model.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuSpotSyncWaitOrderUpdate -= InStockTradingDataCenter_OnFutuSpotSyncWaitOrderUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuSpotSyncPlanInfoUpdate -= InStockTradingDataCenter_OnFutuSpotSyncPlanInfoUpdate;
        }

        /// <summary>
        /// 查询期现同步对冲方案信息
        /// </summary>
        private void GetCommandProjectMonitor()
        {
            string strMsg;
            Operator ope = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_408DTO req = new ReqFuncpubL_19_408DTO(ope.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            // The operator account string is parsed as the number sent in query_opor_no. A
            // non-numeric account makes int.Parse throw here.
            req.query_opor_no = int.Parse(ope.OperatorAccount);
            // When AsyncSend returns false, the text in strMsg is logged and shown. When it
            // returns true, the outcome is handled in req_OnProjectMonitorReceviedCallBack.
            if (!ope.TradeLogic.AsyncSend(req, out strMsg, req_OnProjectMonitorReceviedCallBack, 5000))
            {
                LogHelper.Logger.Error("查询期现同步对冲对冲方案报错" + strMsg);
                Dispatcher.Invoke(() =>
                {
                    Alert("查询期现同步对冲对冲方案报错" + strMsg);
                });
            }
        }

        /// <summary>
        /// 查询期现同步对冲方案信息回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnProjectMonitorReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request before looking at the result, on
            // success and on failure alike.
            req.OnReceviedCallBack -= req_OnProjectMonitorReceviedCallBack;
            if (req.IsSuccess)
            {
                // Replaces the plan list wholesale, which also drops plans added earlier by pushes
                // unless the query returns them too. It then sends the order query, so row names
                // resolve against this list.
                ProMorList = UserClient.GetFuncpubL_19_408Models(req, unpacker);
                GetFutuSpotSyncWaitOrderList();
            }
            else
            {
                req.OnReceviedCallBack -= req_OnProjectMonitorReceviedCallBack;
                LogHelper.Logger.Error("查询期现同步对冲对冲方案报错" + req.ErrorMessage);
                Dispatcher.Invoke(() =>
                {
                    Alert("查询期现同步对冲对冲方案报错" + req.ErrorMessage);
                });
            }
        }

        /// <summary>
        /// 获取期现同步对冲执行订单
        /// </summary>
        private void GetFutuSpotSyncWaitOrderList()
        {
            string strMsg;
            Operator ope = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_412DTO req = new ReqFuncpubL_19_412DTO(ope.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.query_opor_no = int.Parse(ope.OperatorAccount);
            if (!ope.TradeLogic.AsyncSend(req, out strMsg, req_OnFutuSpotSyncWaitOrderReceviedCallBack, 5000))
            {
                LogHelper.Logger.Error("查询期现同步对冲执行订单报错" + strMsg);
                Dispatcher.Invoke(() =>
                {
                    Alert("查询期现同步对冲执行订单报错" + strMsg);
                });
            }
        }

        /// <summary>
        /// 查询期现同步对冲执行订单回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnFutuSpotSyncWaitOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnFutuSpotSyncWaitOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                var funcPubL_19_412List = UserClient.GetFuncpubL_19_412Models(req, unpacker);

                List<FutuSpotSyncWaitOrderModel> tmpList = new List<FutuSpotSyncWaitOrderModel>();
                foreach (var funcPub in funcPubL_19_412List)
                {
                    FutuSpotSyncWaitOrderModel model = new FutuSpotSyncWaitOrderModel();
                    // Plans are matched by row_id (cast to long) against the order's hedg_plan_no.
                    // For example, an order with hedg_plan_no 7 takes the name of the plan whose
                    // row_id is 7, and it gets an empty name if no such plan is loaded.
                    FuncpubL_19_408Model proMode = ProMorList.FirstOrDefault(o => (long)o.row_id == funcPub.hedg_plan_no);
                    model.RowId = funcPub.row_id;
                    model.OrderBatchNo = funcPub.order_batch_no;
                    model.ProjectMonitorNo = (ulong)funcPub.hedg_plan_no;
                    model.ProjectMonitorName = proMode == null ? "" : proMode.hedg_plan_name;
                    model.OrderQty = funcPub.order_qty;
                    model.FutuOrderQty = funcPub.futu_qty;
                    model.SpotOrderQty = funcPub.spot_qty;
                    tmpList.Add(model);
                }
                // Rows are built here, and then one new collection is assigned through the
                // dispatcher, so the grid sees a single property change instead of one change per
                // row.
                Dispatcher.BeginInvoke(() =>
                {
                    FutuSpotSyncWaitOrderList = new ObservableCollection<FutuSpotSyncWaitOrderModel>(tmpList);
                });
            }
            else
            {
                LogHelper.Logger.Error("查询期现同步对冲执行订单报错" + req.ErrorMessage);
                Dispatcher.Invoke(() =>
                {
                    Alert("查询期现同步对冲执行订单报错" + req.ErrorMessage);
                });
            }
        }

        /// <summary>
        /// 期现同步对冲执行订单变化
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnFutuSpotSyncWaitOrderUpdate(FuncpubL_19_412Model obj)
        {
            // Null pushes are ignored.
            if (obj != null)
            {
                // Pushes arrive on the data center's thread. The lookup, the field updates and the
                // add all run on the UI thread, in order with the query's replacement of the list,
                // so a second update for the same RowId finds the row the first added. The plan is
                // looked up here, on the thread that adds to ProMorList.
                FuncpubL_19_408Model proMode = ProMorList.FirstOrDefault(o => (long)o.row_id == obj.hedg_plan_no);
                Dispatcher.BeginInvoke(() =>
                {
                    // Rows are keyed by RowId. An existing row gets only its three quantities
                    // refreshed and keeps its batch number, plan number and plan name.
                    var oldOrder = FutuSpotSyncWaitOrderList.FirstOrDefault(o => o.RowId == obj.row_id);
                    if (oldOrder != null)
                    {
                        oldOrder.OrderQty = obj.order_qty;
                        oldOrder.FutuOrderQty = obj.futu_qty;
                        oldOrder.SpotOrderQty = obj.spot_qty;
                    }
                    else
                    {
                        // An unknown RowId appends a new row, built the same way as in the order
                        // query callback.
                        FutuSpotSyncWaitOrderModel model = new FutuSpotSyncWaitOrderModel();
                        model.RowId = obj.row_id;
                        model.OrderBatchNo = obj.order_batch_no;
                        model.ProjectMonitorNo = (ulong)obj.hedg_plan_no;
                        model.ProjectMonitorName = proMode == null ? "" : proMode.hedg_plan_name;
                        model.OrderQty = obj.order_qty;
                        model.FutuOrderQty = obj.futu_qty;
                        model.SpotOrderQty = obj.spot_qty;
                        FutuSpotSyncWaitOrderList.Add(model);
                    }
                });
            }
        }

        /// <summary>
        /// 期现同步对冲方案任务变化
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnFutuSpotSyncPlanInfoUpdate(FuncpubL_19_408Model obj)
        {
            if (obj != null)
            {
                // Plans are keyed by row_id. For a known plan only hedg_plan_name is copied, and a
                // new plan is appended. Order rows already in the list keep the name they were
                // given.
                var oldPlan = ProMorList.FirstOrDefault(o => o.row_id == obj.row_id);
                if (oldPlan != null)
                {
                    oldPlan.hedg_plan_name = obj.hedg_plan_name;
                }
                else
                {
                    ProMorList.Add(obj);
                }
            }
        }

        #region 方案双击 期现同步方案详情查询
        private ICommand singleClickCommand;
        public ICommand SingleClickCommand
        {
            get
            {
                if (singleClickCommand == null)
                {
                    // The command is created on first read and the same instance is reused
                    // afterwards.
                    singleClickCommand = new DelegateCommand(DoSingleClick);
                }
                return singleClickCommand;
            }
        }
        private void DoSingleClick()
        {
            // Nothing is published when no row is selected.
            if (SelectedFutuSpotSyncWaitOrder != null)
            {
                var arg = new SingleClickFutuSpotSyncWaitOrderEventArg { OrderBatchNo = SelectedFutuSpotSyncWaitOrder.OrderBatchNo };
                // Subscribers to this event receive only the selected row's OrderBatchNo.
                this.EventAggregator.GetEvent<PubSubEvent<SingleClickFutuSpotSyncWaitOrderEventArg>>().Publish(arg);
            }
        }
        #endregion
    }
}
