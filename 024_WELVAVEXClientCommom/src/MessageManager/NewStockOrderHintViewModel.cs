using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.EventArgs.Arguments;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// The feedback dialog of a send (NewStockOrderHintView for orders, CommandHintView for
    /// commands): it lists the rows given, hands them to the caller's send (OnSendOrderInfo,
    /// OnSendCommandInfo, with itself as the hint that the requests carry), and as each reply comes
    /// back through the caller's callback, marks its row (matched by Str_Temp, the request's
    /// StrTag) and counts it, from the counts the caller started with.
    /// </summary>
    public partial class NewStockOrderHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<OrderInfoRsp> newStockOrderHints = new ObservableCollection<OrderInfoRsp>();
        private ObservableCollection<StockCommandInfoRsp> commandHints = new ObservableCollection<StockCommandInfoRsp>();

        public NewStockOrderHintViewModel(bool arg0) { }

        public bool IsSwitchCommand { get; set; }

        /// <summary>
        /// The orders of the send, with their outcome.
        /// </summary>
        public ObservableCollection<OrderInfoRsp> NewStockOrderHints
        {
            get { return this.newStockOrderHints; }
            set { this.SetProperty(ref this.newStockOrderHints, value); }
        }

        /// <summary>
        /// The commands of the send, with their outcome.
        /// </summary>
        public ObservableCollection<StockCommandInfoRsp> CommandHints
        {
            get { return this.commandHints; }
            set { this.SetProperty(ref this.commandHints, value); }
        }

        public event Action<List<StockCommandInfoRsp>, object> OnSendCommandInfo;
        public event Action<List<OrderInfoRsp>, object> OnSendOrderInfo;

        /// <summary>
        /// Shows the orders and the counts so far, then has the caller send them.
        /// </summary>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> sendOrderdList, int suceessCount, int failCount, NewStockOrderHintViewModel newHintViewModel)
        {
            this.NewStockOrderHints = new ObservableCollection<OrderInfoRsp>(sendOrderdList);
            this.SuccessCount = suceessCount;
            this.FailCount = failCount;
            this.OnSendOrderInfo?.Invoke(sendOrderdList, newHintViewModel);
        }

        /// <summary>
        /// Shows the commands and the counts so far, then has the caller send them.
        /// </summary>
        public void ShowCommandInfoRsps(List<StockCommandInfoRsp> sendOrderInfos, int suceessCount, int failCount, NewStockOrderHintViewModel viewModel)
        {
            this.CommandHints = new ObservableCollection<StockCommandInfoRsp>(sendOrderInfos);
            this.SuccessCount = suceessCount;
            this.FailCount = failCount;
            this.OnSendCommandInfo?.Invoke(sendOrderInfos, viewModel);
        }

        /// <summary>
        /// The switch screens' commands (IsSwitchCommand), shown and sent as the others.
        /// </summary>
        public void ShowStandardCommandInfoRsps(List<StockCommandInfoRsp> sendCommandList, int suceessCount, int failCount, NewStockOrderHintViewModel by2)
        {
            this.ShowCommandInfoRsps(sendCommandList, suceessCount, failCount, by2);
        }

        /// <summary>
        /// A securities order's reply: the order number, or the server's message when refused.
        /// </summary>
        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            OrderInfoRsp row = this.NewStockOrderHints.FirstOrDefault(p => p.Str_Temp == req.StrTag);
            if (row != null)
            {
                row.ReturnFlag = req.IsSuccess;
                row.OrderMsg = req.ErrorMessage;
                if (req.IsSuccess)
                {
                    row.OrderId = (ulong)unpacker.GetInt64(MessageMapping.TagOf("order_id"));
                    row.OrderMsg = "订单下达成功";
                }
            }
            this.CountReply(req.IsSuccess);
        }

        /// <summary>
        /// A futures order's reply: it went when both the request and the result say so.
        /// </summary>
        public void Instance_OnFutuReceviedCallBack(object req, List<FunctdfutuL_4_11Model> resultinfo, string errormsg, bool result)
        {
            var request = (ReqBaseDTO)req;
            bool success = request.IsSuccess && result;
            OrderInfoRsp row = this.NewStockOrderHints.FirstOrDefault(p => p.Str_Temp == request.StrTag);
            if (row != null)
            {
                row.ReturnFlag = success;
                row.OrderMsg = success ? "订单下达成功" : errormsg;
            }
            this.CountReply(success);
        }

        /// <summary>
        /// A command's reply: the command number, or the server's message when refused.
        /// </summary>
        public void Instance_OnReceviedCommandCallBack(object req, LDFastMessageAdapter unpacker)
        {
            var request = (ReqBaseDTO)req;
            StockCommandInfoRsp row = this.FindCommand(request.StrTag);
            if (row != null)
            {
                row.ReturnFlag = request.IsSuccess;
                row.OrderMsg = request.ErrorMessage;
                if (request.IsSuccess)
                {
                    row.Command_id = (ulong)unpacker.GetInt64(MessageMapping.TagOf("comm_id"));
                    row.OrderMsg = "指令下达成功";
                }
            }
            this.CountReply(request.IsSuccess);
        }

        /// <summary>
        /// A switch command's reply (the switch screens read no command number from it).
        /// </summary>
        public void Instance_OnReceviedSwitchCommandCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            StockCommandInfoRsp row = this.FindCommand(req.StrTag);
            if (row != null)
            {
                row.ReturnFlag = req.IsSuccess;
                row.OrderMsg = req.IsSuccess ? "指令下达成功" : req.ErrorMessage;
            }
            this.CountReply(req.IsSuccess);
        }

        private StockCommandInfoRsp FindCommand(string strTag)
        {
            return this.CommandHints.FirstOrDefault(p => Convert.ToString(p.Str_Temp) == strTag);
        }
    }
}
