/*
 * Drives a two-stage dialog that cancels a batch of futures and spot orders. The constructor loads
 * the two lists into observable collections and totals their sizes. The first ConfirmCommand run
 * switches the texts and visibility flags to the feedback layout, marks every row as cancelling
 * and sends one cancel request per order, spot orders before futures; later runs close the window.
 * Requests carry only the order date and id, and each reply callback finds its row by the id in
 * StrTag, sets the row's message and raises SuccessCount or FailCount.
 */
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Linq;

using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotOrderCancelDlgViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Defaults to Visible, the enum's zero value, and is collapsed once the cancel requests
        /// are sent; IsOrdered always holds the opposite setting.
        /// </summary>
        private System.Windows.Visibility _IsNotOrdered;

        public System.Windows.Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set { this.SetProperty(ref _IsNotOrdered,value); }
        }

        private bool _HaveOrdered;

        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set { this.SetProperty(ref _HaveOrdered,value); }
        }

        /// <summary>
        /// Futures count plus spot count from the constructor; for example, 1 futures order and 4
        /// spot orders give 5. SuccessCount and FailCount are raised once per order and can be
        /// compared with it.
        /// </summary>
        private int _TotalCount;

        public int TotalCount
        {
            get { return _TotalCount; }
            set { this.SetProperty(ref _TotalCount,value); }
        }

        private int _FailCount;

        public int FailCount
        {
            get { return _FailCount; }
            set { this.SetProperty(ref _FailCount,value); }
        }

        private int _SuccessCount;

        public int SuccessCount
        {
            get { return _SuccessCount; }
            set { this.SetProperty(ref _SuccessCount,value); }
        }

        private string _HeaderText = "撤单二次确认框";

        public string HeaderText
        {
            get { return _HeaderText; }
            set { this.SetProperty(ref _HeaderText, value); }
        }

        private System.Windows.Visibility _IsOrdered = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set { this.SetProperty(ref _IsOrdered, value); }
        }

        private ObservableCollection<FutuSpotOrderCancelModel> _FutuOrderList=new ObservableCollection<FutuSpotOrderCancelModel>();

        public ObservableCollection<FutuSpotOrderCancelModel> FutuOrderList
        {
            get { return _FutuOrderList; }
            set { this.SetProperty(ref _FutuOrderList,value); }
        }

        private ObservableCollection<FutuSpotOrderCancelModel> _SpotOrderList=new ObservableCollection<FutuSpotOrderCancelModel>();

        public ObservableCollection<FutuSpotOrderCancelModel> SpotOrderList
        {
            get { return _SpotOrderList; }
            set { this.SetProperty(ref _SpotOrderList,value); }
        }

        private string _ConfirmButtonText = "撤单";

        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set { this.SetProperty(ref _ConfirmButtonText,value); }
        }

        /// <summary>
        /// Both lists must be non-null. An empty list leaves the empty default collection in place.
        /// Unlike the resubmit dialog, no price-linking handlers are attached to the items.
        /// </summary>
        public FutuSpotOrderCancelDlgViewModel(List<FutuSpotOrderCancelModel> futuOrders, List<FutuSpotOrderCancelModel> spotOrders)
        {
            if (futuOrders.Count > 0)
            {
                TotalCount += futuOrders.Count;
                FutuOrderList = new ObservableCollection<FutuSpotOrderCancelModel>(futuOrders);
            }
            if (spotOrders.Count > 0)
            {
                TotalCount += spotOrders.Count;
                SpotOrderList = new ObservableCollection<FutuSpotOrderCancelModel>(spotOrders);
            }
        }
        #region  命令
        /// <summary>
        /// False until the first confirm; after that, every confirm closes the window, so this
        /// command sends the cancel requests at most once.
        /// </summary>
        public bool HaveConfirm = false;
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                return _ConfirmCommand;
            }
        }
        private DelegateCommand _ConfirmCommand;



        private void DoConfirm()
        {
            if (HaveConfirm == false)
            {
                HaveConfirm = true;
                this.HeaderText = "撤单反馈";
                this.IsOrdered = Visibility.Visible;
                this.IsNotOrdered = Visibility.Collapsed;
                this.HaveOrdered = true;
                this.ConfirmButtonText = "确定";
                // All rows show the cancelling text before any request is sent, so a row whose
                // send fails at once overwrites it with the error.
                if (SpotOrderList.Count > 0)
                {

                    foreach (var item in SpotOrderList)
                    {
                        item.OrderMsg = "撤单中。。。";
                    }
                    DoCancelSpotOrder();
                }
                if (FutuOrderList.Count > 0)
                {
                    foreach (var item in FutuOrderList)
                    {
                        item.OrderMsg = "撤单中。。。";
                    }
                    DoCancelFutuOrder();
                }


            }
            else
            {
                this.Close(true);
            }
        }
        private void DoCancelFutuOrder()
        {
            Operator onlyOp = OperatorManager.Instance.GetOperatorInfo();
            foreach (var order in FutuOrderList)
            {
                // A cancel request needs only the order date and id from the row. The menu number
                // is looked up from the request's function_code field.
                WELVAVEX.Client.Contract.ReqFunctdfutuL_4_12DTO exreq = new ReqFunctdfutuL_4_12DTO(onlyOp.CommonDTO);
                exreq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(exreq.CommonDTO.function_code);
                exreq.order_date = order.Order_Date;
                exreq.order_id = order.Order_Id;
                // The order id as a string lets the callback find this row again.
                exreq.StrTag = order.Order_Id.ToString();
                string errormsg;
                // If sending fails at once, the row shows the returned error and FailCount rises
                // without any callback.
                if (!onlyOp.TradeLogic.AsyncSend(exreq, out errormsg, req_OnFutuOrderReceviedCallBack, 5000))
                {
                    order.OrderMsg = errormsg;
                    FailCount++;
                }
            }
        }

        void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Unsubscribes first, then matches the row by comparing StrTag with each Order_Id
            // string. The first match wins, and the counters change even when no row matches.
            req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;
            var order = FutuOrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = "撤单成功";
                }
                SuccessCount++;
            }
            else
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }
        /// <summary>
        /// Same steps as DoCancelFutuOrder, but with the spot cancel request type, the
        /// SpotOrderList rows and req_OnSpotOrderReceviedCallBack.
        /// </summary>
        private void DoCancelSpotOrder()
        {
            Operator onlyOp = OperatorManager.Instance.GetOperatorInfo();
            foreach (var order in SpotOrderList)
            {
                WELVAVEX.Client.Contract.ReqFunctdsecuL_4_12DTO exreq = new ReqFunctdsecuL_4_12DTO(onlyOp.CommonDTO);
                exreq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(exreq.CommonDTO.function_code);
                exreq.order_date = order.Order_Date;
                exreq.order_id = order.Order_Id;
                exreq.StrTag = order.Order_Id.ToString();
                string errormsg;
                if (!onlyOp.TradeLogic.AsyncSend(exreq, out errormsg, req_OnSpotOrderReceviedCallBack, 5000))
                {
                    order.OrderMsg = errormsg;
                    FailCount++;
                }
            }
        }

        void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detaches itself and finds the spot row the same way the futures callback does.
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            var order = SpotOrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = "撤单成功";
                }
                SuccessCount++;
            }
            else
            {
                if (order != null)
                {
                    order.ReturnFlag = req.IsSuccess;
                    order.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }

        #endregion
    }
}
