/*
 * Runs a two-step cancel dialog for a batch of direct-repayment commands. ShowOrderInfoRsps loads
 * the commands and counts them. The first run of ConfirmCommand switches the dialog to feedback
 * mode and sends one cancel request per command through the operator's TradeLogic; the second run
 * closes the window. Each request carries its Command_Id as a tag, so
 * req_OnSpotOrderReceviedCallBack can find the matching row and write the outcome into its
 * OrderMsg and ReturnFlag. A send that AsyncSend rejects at once is recorded on the row and in
 * FailCount, and each reply adds one to either SuccessCount or FailCount.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Rzrq
{
    public class DirectRepaymentVoucherCommandCancelViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    { 
        /// <summary>
        /// Dialog title; DoConfirm replaces it with the feedback title once the cancels are sent.
        /// </summary>
        private string _HeaderText = "撤销二次确认框";
        public string HeaderText
        {
            get
            {
                return _HeaderText;
                 
            }
            set
            {
                SetProperty(ref _HeaderText, value, () => HeaderText);
            }
        }


        /// <summary>
        /// Column label for the command value; ShowOrderInfoRsps switches it to the quantity label
        /// when the first command's Command_Id is 15.
        /// </summary>
        private string _OrderName = "指令金额";
        public string OrderName
        {
            get { return _OrderName; }
            set
            {
                SetProperty(ref _OrderName, value, () => OrderName);
            }
        }


        /// <summary>
        /// IsOrdered and IsNotOrdered hold opposite visibilities. Before confirm, IsOrdered is
        /// Collapsed and IsNotOrdered keeps the enum default, Visible; DoConfirm swaps the two to
        /// show the result view.
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;
        public Visibility IsOrdered
        {
            get
            {
                return _IsOrdered;
            }
            set
            {
                SetProperty(ref _IsOrdered, value, () => IsOrdered);
            }
        }

        private Visibility _IsNotOrdered;
        public Visibility IsNotOrdered
        {
            get
            {
                return _IsNotOrdered;
            }
            set
            {
                SetProperty(ref _IsNotOrdered, value, () => IsNotOrdered);
            }
        }


        private bool _HaveOrdered;
        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set
            {
                SetProperty(ref _HaveOrdered, value, () => HaveOrdered);
            }
        }


        /// <summary>
        /// Number of commands loaded. ShowOrderInfoRsps adds to it rather than replacing it, so two
        /// calls sum both batches while CommandList holds only the last one.
        /// </summary>
        private int _TotalCount = 0;
        public int TotalCount
        {
            get { return _TotalCount; }
            set
            {
                SetProperty(ref _TotalCount, value, () => TotalCount);
            }
        }


        /// <summary>
        /// Raised both for sends that AsyncSend rejects and for replies that report failure.
        /// </summary>
        private int _FailCount = 0;
        public int FailCount
        {
            get { return _FailCount; }
            set
            {
                SetProperty(ref _FailCount, value, () => FailCount);
            }
        }


        private int _SuccessCount = 0;
        public int SuccessCount
        {
            get { return _SuccessCount; }
            set
            {
                SetProperty(ref _SuccessCount, value, () => SuccessCount);
            }
        }


        /// <summary>
        /// Rows shown in the dialog. The reply handler searches this list, so it must still hold
        /// the sent commands when the replies arrive.
        /// </summary>
        private ObservableCollection<MultiRzrqCommandModel> _CommandList = new ObservableCollection<MultiRzrqCommandModel>();
        public ObservableCollection<MultiRzrqCommandModel> CommandList
        {
            get { return _CommandList; }
            set
            {
                SetProperty(ref _CommandList, value, () => CommandList);
            }
        }

        private string _ConfirmButtonText = "撤销";
        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set
            {
                SetProperty(ref _ConfirmButtonText, value, () => ConfirmButtonText);
            }
        }

        /// <summary>
        /// False until the first confirm; DoConfirm uses it to choose between sending the cancels
        /// and closing. It is a plain field, so a change raises no property notification.
        /// </summary>
        public bool HaveConfirm = false;

        private ICommand _ConfirmCommand;

        public DirectRepaymentVoucherCommandCancelViewModel()
        {
        }
        /// <summary>
        /// Loads a batch for display. Example: with TotalCount at 0 and 3 commands whose first has
        /// Command_Id 15, TotalCount becomes 3 and the label becomes the quantity label; with any
        /// other first id the amount label stays.
        /// </summary>
        public void ShowOrderInfoRsps(List<MultiRzrqCommandModel> Commands)
        {
            TotalCount += Commands.Count;
            this.CommandList = new ObservableCollection<MultiRzrqCommandModel>(Commands);  
            var ordercommand = Commands.FirstOrDefault();
            
            if (ordercommand.Command_Id == 15)
            {
                this.OrderName = "指令数量";
            }
        }

        /// <summary>
        /// Built once on first read, so the view binds to one stable command object.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                {
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                }
                return _ConfirmCommand;
            }
        }

        /// <summary>
        /// On the first run this sets the feedback UI, marks every row as cancelling, and then
        /// sends. The rows are marked before sending so that a send error written by
        /// DoCancelSpotOrder replaces the pending text instead of being overwritten by it. On later
        /// runs it closes the window with true.
        /// </summary>
        private void DoConfirm()
        {
            if (HaveConfirm == false)
            {
                HaveConfirm = true;
                this.HeaderText = "撤销反馈";
                this.IsOrdered = Visibility.Visible;
                this.IsNotOrdered = Visibility.Collapsed;
                this.HaveOrdered = true;
                this.ConfirmButtonText = "确定";

                foreach (var one in CommandList)
                {
                    one.OrderMsg = "指令撤销中。。。";
                }

                DoCancelSpotOrder();
            }
            else
            {
                base.Close(true);
            } 
        }

        #region 撤销 

        /// <summary>
        /// Sends one cancel per row for the current operator. Each loop builds a new request from
        /// the operator's common data, sets the menu number looked up from the request's function
        /// code, and sets comm_id; StrTag carries the id as text so the reply can be matched.
        /// </summary>
        private void DoCancelSpotOrder()
        {
            IOperator oper = OperatorManager.Instance.GetOperatorInfo();

            ReqFunctdsecuL_3_67DTO req = null;
            
            foreach (var order in CommandList)
            {
                string strError;
                req = new ReqFunctdsecuL_3_67DTO(oper.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.comm_id = order.Command_Id;
                req.StrTag = order.Command_Id.ToString();
                // When AsyncSend returns false, its error text goes straight onto the row and
                // counts as a failure.
                if (!oper.TradeLogic.AsyncSend(req, out strError, req_OnSpotOrderReceviedCallBack))
                {
                    order.OrderMsg = strError;
                    FailCount += 1;
                }
            }
        }

        /// <summary>
        /// Handles one reply. It first detaches itself from the request's OnReceviedCallBack so the
        /// handler does not stay attached to that request. The row is found by comparing the
        /// Command_Id text with StrTag; if two rows share an id, only the first one gets the
        /// message. A reply with no matching row still changes SuccessCount or FailCount.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            MultiRzrqCommandModel orderInfo = CommandList.FirstOrDefault(o => o.Command_Id.ToString() == req.StrTag);

            if (req.IsSuccess)
            {
                if (orderInfo != null)
                {
                    orderInfo.ReturnFlag = req.IsSuccess;
                    orderInfo.OrderMsg = "撤单成功";
                }
                SuccessCount += 1;
            }
            else
            {
                if (orderInfo != null)
                {
                    orderInfo.ReturnFlag = req.IsSuccess;
                    orderInfo.OrderMsg = req.ErrorInfo;
                }
                FailCount += 1;
            }
        } 

        #endregion
    }
}
