/*
 * Drives a two-step dialog for cancelling futures and spot orders in bulk. The constructor copies
 * the two caller lists into bound collections and sums TotalCount. The first ConfirmCommand run
 * switches header, panels and button text to the feedback state, marks every row as in progress,
 * and sends one cancel request per row, spot rows first. Each reply arrives in a per-market
 * callback that finds its row by order id, writes the result and bumps SuccessCount or FailCount.
 * A second run of the command closes the window.
 */
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuAndStockOrderCancelDlgViewModel : LDWindowViewModel
    {
        string _HeaderText = "撤单二次确认框";
        public string HeaderText
        {
            get { return this._HeaderText; }
            set
            {
                this.SetProperty(ref this._HeaderText, value);
            }
        }
        private Visibility _IsOrdered = Visibility.Collapsed;
        public Visibility IsOrdered
        {
            get { return this._IsOrdered; }
            set
            {
                this.SetProperty(ref this._IsOrdered, value);
            }
        }
        /// <summary>
        /// Left at the enum default, Visibility.Visible, so the pre-confirmation panel shows until
        /// DoConfirm collapses it and makes IsOrdered, initially Collapsed, visible instead.
        /// </summary>
        private Visibility _IsNotOrdered;
        public Visibility IsNotOrdered
        {
            get { return this._IsNotOrdered; }
            set
            {
                this.SetProperty(ref this._IsNotOrdered, value);
            }
        }
        private bool _HaveOrdered = false;
        public bool HaveOrdered
        {
            get { return this._HaveOrdered; }
            set
            {
                this.SetProperty(ref this._HaveOrdered, value);
            }
        }
        private int _TotalCount;
        /// <summary>
        /// 总数
        /// </summary>
        public int TotalCount
        {
            get { return this._TotalCount; }
            set
            {
                this.SetProperty(ref this._TotalCount, value);
            }
        }
        private int _FailCount;
        /// <summary>
        /// 失败数
        /// </summary>
        public int FailCount
        {
            get { return this._FailCount; }
            set
            {
                this.SetProperty(ref this._FailCount, value);
            }
        }
        private int _SuccessCount;
        /// <summary>
        /// 成功数
        /// </summary>
        public int SuccessCount
        {
            get { return this._SuccessCount; }
            set
            {
                this.SetProperty(ref this._SuccessCount, value);
            }
        }

        private ObservableCollection<FutuAndStockOrderCancelModel> _FutuOrderList = new ObservableCollection<FutuAndStockOrderCancelModel>();
        public ObservableCollection<FutuAndStockOrderCancelModel> FutuOrderList
        {
            get { return this._FutuOrderList; }
            set
            {
                this.SetProperty(ref this._FutuOrderList, value);
            }
        }
        private ObservableCollection<FutuAndStockOrderCancelModel> _SpotOrderList = new ObservableCollection<FutuAndStockOrderCancelModel>();
        public ObservableCollection<FutuAndStockOrderCancelModel> SpotOrderList
        {
            get { return this._SpotOrderList; }
            set
            {
                this.SetProperty(ref this._SpotOrderList, value);
            }
        }
        /// <summary>
        /// Plain field without change notification; it is the switch that makes the same command
        /// send the cancels once and close the dialog on any later run.
        /// </summary>
        public bool HaveConfirm = false;
        string _ConfirmButtonText = "撤单";
        public string ConfirmButtonText
        {
            get { return this._ConfirmButtonText; }
            set
            {
                this.SetProperty(ref this._ConfirmButtonText, value);
            }
        }
        /// <summary>
        /// Both lists must be non-null because Count is read directly; an empty list leaves the
        /// matching collection at its initial empty instance. Example: 2 futures and 3 spot orders
        /// give TotalCount 5, which the replies and send failures later split into SuccessCount and
        /// FailCount.
        /// </summary>
        public FutuAndStockOrderCancelDlgViewModel(List<FutuAndStockOrderCancelModel> futuOrders, List<FutuAndStockOrderCancelModel> spotOrders)
        {
            if (futuOrders.Count > 0)
            {
                this.TotalCount += futuOrders.Count;
                this.FutuOrderList = new ObservableCollection<FutuAndStockOrderCancelModel>(futuOrders);
            }
            if (spotOrders.Count > 0)
            {
                this.TotalCount += spotOrders.Count;
                this.SpotOrderList = new ObservableCollection<FutuAndStockOrderCancelModel>(spotOrders);
            }
        }
        private ICommand _ConfirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command
                // instance.
                return this._ConfirmCommand ?? (this._ConfirmCommand = new DelegateCommand(this.DoConfirm));
            }
        }
        private void DoConfirm()
        {
            // First run: flip the UI to feedback mode before any request goes out, then send the
            // cancels. HaveConfirm is set first, so any later run closes the window instead of
            // sending again.
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = "撤单反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                if (SpotOrderList.Count > 0)
                {
                    // Every row shows the in-progress text before sending; rows whose send fails
                    // at once have it replaced by the error code.
                    foreach (FutuAndStockOrderCancelModel coms in SpotOrderList)
                    {
                        coms.OrderMsg = "撤单中。。。";
                    }
                    DoCancelSpotOrder();
                }
                if (FutuOrderList.Count > 0)
                {
                    foreach (FutuAndStockOrderCancelModel coms in FutuOrderList)
                    {
                        coms.OrderMsg = "撤单中。。。";
                    }
                    DoCancelFutuOrder();
                }
            }
            else
            {
                this.Close(true);
            }
        }
        /// <summary>
        /// 期货撤单
        /// </summary>
        private void DoCancelFutuOrder()
        {
            // One operator serves all rows; its CommonDTO seeds each request and its TradeLogic
            // sends it.
            Operator futuuser = OperatorManager.Instance.GetOperatorInfo();

            foreach (var ord in FutuOrderList)
            {
                //可撤单暂时用1.4.12替代
                ReqFunctdfutuL_4_12DTO req = new ReqFunctdfutuL_4_12DTO(futuuser.CommonDTO);
                // menu_no is looked up from the request's own function_code, so it follows
                // whatever function the DTO type carries.
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_date = ord.Order_Date;
                req.order_id = ord.Order_Id;
                // StrTag carries the order id as text; the callback compares it with
                // Order_Id.ToString() to find the row the reply belongs to.
                req.StrTag = ord.Order_Id.ToString();
                string sErrorCode = null;
                // A false return means the request was not sent: the row gets the error code and
                // counts as failed here rather than in the callback.
                if (!futuuser.TradeLogic.AsyncSend(req, out sErrorCode, this.req_OnFutuOrderReceviedCallBack,
                    5000))
                {
                    ord.OrderMsg = sErrorCode;
                    FailCount++;
                }
            }
        }
        /// <summary>
        /// 期货撤单后回调
        /// </summary>
        private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Unhooking first means a repeated raise of this request's event cannot run this
            // handler again and count the same reply twice.
            req.OnReceviedCallBack -= this.req_OnFutuOrderReceviedCallBack;

            // Matches by order id text; with duplicate ids only the first matching row is updated,
            // and if no row matches, the counter below is still incremented.
            FutuAndStockOrderCancelModel changeOrd = FutuOrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (changeOrd != null)
                {
                    changeOrd.ReturnFlag = req.IsSuccess;
                    changeOrd.OrderMsg = "撤单成功";
                }
                SuccessCount++;
            }
            else
            {
                if (changeOrd != null)
                {
                    changeOrd.ReturnFlag = req.IsSuccess;
                    changeOrd.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }
        /// <summary>
        /// 现货撤单
        /// </summary>
        private void DoCancelSpotOrder()
        {
            // Mirrors DoCancelFutuOrder but builds the spot-side DTO and routes replies to the
            // spot callback, so each market's replies search only its own list.
            Operator secuuser = OperatorManager.Instance.GetOperatorInfo();

            foreach (var ord in SpotOrderList)
            {
                //可撤单暂时用1.4.12替代
                ReqFunctdsecuL_4_12DTO req = new ReqFunctdsecuL_4_12DTO(secuuser.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_date = ord.Order_Date;
                req.order_id = ord.Order_Id;
                req.StrTag = ord.Order_Id.ToString();
                string sErrorCode = null;
                if (!secuuser.TradeLogic.AsyncSend(req, out sErrorCode, this.req_OnSpotOrderReceviedCallBack,
                    5000))
                {
                    ord.OrderMsg = sErrorCode;
                    FailCount++;
                }
            }
        }
        /// <summary>
        /// 现货撤单后回调
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Same unhook-then-match flow as the futures callback, but searching SpotOrderList, so
            // a futures row with the same order id is never touched.
            req.OnReceviedCallBack -= this.req_OnSpotOrderReceviedCallBack;

            FutuAndStockOrderCancelModel changeOrd = SpotOrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (changeOrd != null)
                {
                    changeOrd.ReturnFlag = req.IsSuccess;
                    changeOrd.OrderMsg = "撤单成功";
                }
                SuccessCount++;
            }
            else
            {
                if (changeOrd != null)
                {
                    changeOrd.ReturnFlag = req.IsSuccess;
                    changeOrd.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }
    }
}
