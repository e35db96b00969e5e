using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The feedback of a strategy operation on the T0 mother orders (StrategyOptHintView): it lists
    /// the strategies, hands them to the screen's operation (OnSendOrderInfo), and marks each
    /// reply's row (matched by strategy id, the request's StrTag) and counts it.
    /// </summary>
    public partial class StrategyOptHintViewModel : BaseOrderHintViewModel
    {
        private readonly string operateName;
        private ObservableCollection<MotherOrderModel> stockOrderHints = new ObservableCollection<MotherOrderModel>();

        /// <summary>
        /// operateName names the operation (e.g. "暂停") in the rows' outcome.
        /// </summary>
        public StrategyOptHintViewModel(string arg0)
        {
            this.operateName = arg0;
        }

        /// <summary>
        /// The dialog's title, as the caller sets it.
        /// </summary>
        public string HeadText
        {
            get { return this.TitilText; }
            set { this.TitilText = value; }
        }

        public ObservableCollection<MotherOrderModel> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value); }
        }

        public event Action<List<MotherOrderModel>> OnSendOrderInfo;

        public void ShowOrderInfoRsps(List<MotherOrderModel> arg0)
        {
            this.StockOrderHints = new ObservableCollection<MotherOrderModel>(arg0);
            this.SuccessCount = 0;
            this.FailCount = 0;
            this.OnSendOrderInfo?.Invoke(arg0);
        }

        /// <summary>
        /// An operation's reply: done, or the server's message when refused.
        /// </summary>
        public void Instance_OnReceviedCallBack(object req, LDFastMessageAdapter unpacker)
        {
            var request = (ReqBaseDTO)req;
            MotherOrderModel row = this.StockOrderHints.FirstOrDefault(p => p.strategy_id.ToString() == request.StrTag);
            if (row != null)
            {
                row.ReturnFlag = request.IsSuccess;
                row.OrderMsg = request.IsSuccess ? "策略" + this.operateName + "成功" : request.ErrorMessage;
            }
            this.CountReply(request.IsSuccess);
        }
    }
}
