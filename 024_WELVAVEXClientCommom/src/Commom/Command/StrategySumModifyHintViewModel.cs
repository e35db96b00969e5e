using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Command
{
    /// <summary>
    /// The feedback of the strategy summaries' batch modify (StrategyOptHintView): it modifies each
    /// strategy given (tdsecuL.11.18, as the T0 mother orders' modify: its quantity, amount,
    /// validity and parameters), marks each reply's row and counts it.
    /// </summary>
    public partial class StrategySumModifyHintViewModel : StrategyOptHintViewModel
    {
        public StrategySumModifyHintViewModel()
            : base("修改")
        {
            this.HeadText = "策略修改反馈";
            this.OnSendOrderInfo += this.Send;
        }

        private void Send(List<MotherOrderModel> strategies)
        {
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            foreach (MotherOrderModel st in strategies)
            {
                var req = new ReqFunctdsecuL_11_18DTO(oper.CommonDTO);
                req.strategy_id = st.strategy_id;
                req.strategy_qty = st.strategy_qty;
                req.strategy_amt = st.strategy_amt;
                req.strategy_valid_type = st.strategy_valid_type;
                req.remark_info = "Modify";
                req.target_strategy_param = st.target_strategy_param;
                req.StrTag = st.strategy_id.ToString();
                RowRequests.Send(oper, req, this.Instance_OnReceviedCallBack);
            }
        }
    }
}
