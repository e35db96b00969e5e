/*
 * Keeps a grid-bound list of wait orders in step with the server. The constructor first sends an
 * asynchronous query. It then subscribes to pushed updates. When the query's reply arrives, the
 * whole collection is rebuilt and swapped in. Each later push is merged by RowId: a matching row
 * has its quantities refreshed, and an unknown row is inserted at the top. UnInit must be called
 * to detach the push handler from the shared data center.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuExtensionWaitOrderViewModel : LDWindowViewModel
    {
        /// <summary>
        /// The query callback replaces this collection as a whole. Views must therefore bind
        /// through the property, whose SetProperty raises the change notice, rather than keep the
        /// old instance.
        /// </summary>
        private ObservableCollection<FutuExtensionWaitOrderModel> _FutuExtensionWaitOrderList = new ObservableCollection<FutuExtensionWaitOrderModel>();
        public ObservableCollection<FutuExtensionWaitOrderModel> FutuExtensionWaitOrderList { get { return _FutuExtensionWaitOrderList; } set { SetProperty(ref _FutuExtensionWaitOrderList, value); } }

        private FutuExtensionWaitOrderModel _SelectedFutuExtensionWaitOrder;
        public FutuExtensionWaitOrderModel SelectedFutuExtensionWaitOrder
        {
            get { return _SelectedFutuExtensionWaitOrder; }
            set
            {
                SetProperty(ref _SelectedFutuExtensionWaitOrder, value);
            }
        } 

        public FutuExtensionWaitOrderViewModel()
        {
            // The query goes out before the subscription. The reply and any pushes are then
            // applied in whatever order they reach the UI thread.
            GetFutuExtensionWaitOrderList();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuExtensionWaitOrderUpdate += new Action<FuncpubL_19_424Model>(InStockTradingDataCenter_OnFutuExtensionWaitOrderUpdate);
        }
        void InStockTradingDataCenter_OnFutuExtensionWaitOrderUpdate(FuncpubL_19_424Model obj)
        {
            if (obj != null)
            {
                // Pushes arrive on the data center's thread. The lookup, the field updates and the
                // insert all run on the UI thread, in order with the query's replacement of the
                // list, so a second update for the same RowId finds the row the first inserted.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    // Rows are keyed by RowId alone. Only the first match is updated.
                    FutuExtensionWaitOrderModel model = FutuExtensionWaitOrderList.FirstOrDefault(o => o.RowId == obj.row_id);
                    if (model != null)
                    {
                        // An existing row keeps its RowId and TaskNo. Only the quantities and the
                        // batch string are overwritten by the push.
                        model.OrderQty = (long)obj.order_qty;
                        model.OrderedQty = obj.ordered_qty;
                        model.NearStrikeQty = obj.near_strike_qty;
                        model.FarStrikeQty = obj.far_strike_qty;
                        model.order_batch_no_str = obj.order_batch_no_str;
                    }
                    else
                    {
                        FutuExtensionWaitOrderModel m = new FutuExtensionWaitOrderModel();
                        m.RowId = obj.row_id;
                        m.TaskNo = obj.task_no;
                        m.OrderQty = (long)obj.order_qty;
                        m.OrderedQty = obj.ordered_qty;
                        m.NearStrikeQty = obj.near_strike_qty;
                        m.FarStrikeQty = obj.far_strike_qty; 
                        m.order_batch_no_str = obj.order_batch_no_str;

                        // New rows go to index 0, so the newest pushed order shows first.
                        FutuExtensionWaitOrderList.Insert(0, m); 
                    }
                }), "InStockTradingDataCenter_OnFutuExtensionWaitOrderUpdate");
            }
        }
        public override void UnInit()
        {
            // Removal works with a fresh delegate instance because delegate equality compares the
            // target and the method, not the instance.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnFutuExtensionWaitOrderUpdate -= new Action<FuncpubL_19_424Model>(InStockTradingDataCenter_OnFutuExtensionWaitOrderUpdate);
        }
        private void GetFutuExtensionWaitOrderList()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFuncpubL_19_424DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            // int.Parse throws FormatException or OverflowException if OperatorAccount is not a
            // valid Int32, so the request is never sent in that case.
            req.query_opor_no = int.Parse(op.OperatorAccount);
            string strMsg;
            // AsyncSend registers the callback on the request. On a false return the callback is
            // detached again, so a failed send cannot trigger it later.
            if (!op.TradeLogic.AsyncSend(req, out strMsg, req_OnFutuExtensionWaitOrderReceviedCallBack, 5000))
            {
                req.OnReceviedCallBack -= req_OnFutuExtensionWaitOrderReceviedCallBack;
                LogHelper.Logger.Error("查询期货展期执行订单报错" + strMsg);
                Dispatcher.Invoke((Action)(() => { Alert("查询期货展期执行订单报错" + strMsg); }), "GetFutuExtensionWaitOrderList");

            }
        }

        void req_OnFutuExtensionWaitOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself first, so each request delivers at most one reply to
            // this view model.
            req.OnReceviedCallBack -= req_OnFutuExtensionWaitOrderReceviedCallBack;
            if (req.IsSuccess)
            {
                var resultLst = UserClient.GetFuncpubL_19_424Models(req, unpacker);
                // Rows are built off the UI thread and swapped in with one assignment. The grid
                // therefore sees one reset instead of one insert per row. An empty result yields
                // an empty list.
                List<FutuExtensionWaitOrderModel> tmpList = new List<FutuExtensionWaitOrderModel>();
                foreach (FuncpubL_19_424Model item in resultLst)
                {
                    FutuExtensionWaitOrderModel m = new FutuExtensionWaitOrderModel();
                    m.RowId = item.row_id;
                    m.TaskNo = item.task_no;
                    m.OrderQty = (long)item.order_qty;
                    m.OrderedQty = item.ordered_qty;
                    m.NearStrikeQty = item.near_strike_qty;
                    m.FarStrikeQty = item.far_strike_qty; 
                    m.order_batch_no_str = item.order_batch_no_str;

                    tmpList.Add(m);
                }

                Dispatcher.BeginInvoke((Action)(() =>
                { 
                    // Any row that a push inserted before this runs is dropped, unless the query
                    // result also contains it.
                    FutuExtensionWaitOrderList = new ObservableCollection<FutuExtensionWaitOrderModel>(tmpList); 
                }), "req_OnFutuExtensionWaitOrderReceviedCallBack");


            }
            else
            {
                // On failure the current list is left as it was, and the error is logged and
                // shown.
                LogHelper.Logger.Error("查询期货展期执行订单报错" + req.ErrorMessage);
                Dispatcher.Invoke((Action)(() => { Alert("查询期货展期执行订单报错" + req.ErrorMessage); }), "req_OnFutuExtensionWaitOrderReceviedCallBack");
            }
        }
         
        /// <summary>
        /// The command is created on first access and the same instance is returned afterwards.
        /// </summary>
        private ICommand singleClickCommand;
        public ICommand SingleClickCommand
        {
            get
            {
                if (singleClickCommand == null)
                {
                    singleClickCommand = new DelegateCommand(DoSingleClick);
                }
                return singleClickCommand;
            }
        }

        private void DoSingleClick()
        {
        }

    }

}
