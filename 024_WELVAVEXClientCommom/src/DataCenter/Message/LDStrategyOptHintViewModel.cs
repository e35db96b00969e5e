using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Message
{
    /// <summary>
    /// The feedback of a strategy grid's operation (StrategyOptHintView): it lists the strategies
    /// and carries the operation out on each: a cancel (StrategyInfo.DoCancel), a refill or a
    /// reversal (the new strategy, StrategyInfo.DoOrder), a cancel and refill (the cancel, then the
    /// new strategy), a pause or a restart (tdsecuL.11.12 "Pause", tdsecuL.11.13 "Resume" by the
    /// strategy's id, as the T0 algorithm screen sends them); each reply marks its row (a refusal
    /// keeps the server's message) and is counted.
    /// </summary>
    public partial class LDStrategyOptHintViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<StrategyInfo> stockOrderHints = new ObservableCollection<StrategyInfo>();

        /// <summary>
        /// The dialog's title, as the caller sets it.
        /// </summary>
        public string HeadText
        {
            get { return this.TitilText; }
            set { this.TitilText = value; }
        }

        public ObservableCollection<StrategyInfo> StockOrderHints
        {
            get { return this.stockOrderHints; }
            set { this.SetProperty(ref this.stockOrderHints, value); }
        }

        public void ShowOrderInfoRsps(List<StrategyInfo> strategyInfos, StrategyOperType cANCELANDSUPPLEMENT)
        {
            this.StockOrderHints = new ObservableCollection<StrategyInfo>(strategyInfos);
            this.SuccessCount = 0;
            this.FailCount = 0;
            CommonDTO common = OperatorManager.Instance.GetOperatorInfo().CommonDTO;
            foreach (StrategyInfo strategy in strategyInfos)
            {
                StrategyInfo row = strategy;
                switch (cANCELANDSUPPLEMENT)
                {
                    case StrategyOperType.CANCEL:
                        row.DoCancel((taken, reply) => Cancelled(row, taken));
                        break;
                    case StrategyOperType.CANCELANDSUPPLEMENT:
                        // The rest goes again as a new strategy once the old one is cancelled.
                        row.DoCancel((taken, reply) =>
                        {
                            if (taken)
                            {
                                row.DoOrder((sent, r) => this.CountReply(sent));
                            }
                            else
                            {
                                Cancelled(row, false);
                            }
                        });
                        break;
                    case StrategyOperType.STOP:
                        this.Control(row, new ReqFunctdsecuL_11_12DTO(common) { strategy_id = row.StrategyId, target_strategy_type = row.TargetStrategyType, target_strategy_param = row.TargetStrategyParam, strategy_contr_comm = "Pause" }, "暂停");
                        break;
                    case StrategyOperType.RESTART:
                        this.Control(row, new ReqFunctdsecuL_11_13DTO(common) { strategy_id = row.StrategyId, target_strategy_type = row.TargetStrategyType, target_strategy_param = row.TargetStrategyParam, strategy_contr_comm = "Resume" }, "重启");
                        break;
                    case StrategyOperType.SUPPLEMENT:
                    case StrategyOperType.OPPOSITE:
                    case StrategyOperType.STRIKEOPPOSITE:
                        row.DoOrder((sent, reply) => this.CountReply(sent));
                        break;
                }
            }
        }

        private void Control(StrategyInfo strategy, ReqBaseDTO dto, string operation)
        {
            dto.StrTag = strategy.StrategyId.ToString();
            RowRequests.Send(dto, (req, reply) =>
            {
                strategy.ReturnFlag = req.IsSuccess;
                strategy.OrderMsg = "策略" + operation + (req.IsSuccess ? "成功" : "失败" + req.ErrorInfo);
                this.CountReply(req.IsSuccess);
            });
        }

        private void Cancelled(StrategyInfo strategy, bool taken)
        {
            strategy.ReturnFlag = taken;
            if (taken)
            {
                strategy.OrderMsg = "策略撤销成功";
            }
            this.CountReply(taken);
        }
    }
}
