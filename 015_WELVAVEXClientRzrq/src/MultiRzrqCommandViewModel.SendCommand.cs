/*
 * Builds margin-trading commands for several accounts at once and sends them. DoOK checks the
 * strategy data and the controls, gets batch numbers and a command direction, and then turns each
 * selected account with a nonzero quantity into a MultiRzrqCommandModel. When the call comes back
 * from the risk view, it also applies the risk-check results. The finished list goes either to a
 * confirmation dialog or, shuffled, to SendCommandInfo, which issues one asynchronous request per
 * item and then calls CheckSendCompleted. CheckStrategyData calls GetCalcParam to refresh the
 * shared _calcParam before it validates the algorithmic-trading routing, and DoOK later reads the
 * strategyInfos that this check fills in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.NewDialogViewModel;
using System.Windows.Controls;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using System.Windows;
using WELVAVEX.Client.Commom;
using TradeBase;
using DictSubEntryConverter = WELVAVEX.Client.DataCenter.DictSubEntryConverter;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Handler for the confirm action. Every early return leaves nothing sent. The fromrisk
        /// flag marks a second pass after the risk calculation, and it is set back to false only on
        /// paths that reach the end of this method.
        /// </summary>
        private void DoOK(object obj)
        {            
            //1、检查当前多账户下单中的算法交易策略数据，包括路由到哪些交易单元、各账户的下单数量、价格等是否合法
            if (!CheckStrategyData())
            {
                // CheckStrategyData has already alerted the user whenever the strategy check
                // produced a message.
                return;
            }

            // With pre-order risk enabled, a normal click only starts the risk calculation and
            // stops here. A later call with fromrisk true skips this branch and builds the
            // commands.
            if (!fromrisk && ConfigCenter.Instance.GetConfigBool(configtype, "befor_order_dorisk", false))
            {
                DoRiskCalc();
                return;
            }

            //2、控件校验
            if (ValidateControl())
            {
                // A true result from ValidateControl stops the send before any batch number is
                // fetched.
                return;
            }

            #region 多账户下单
            // When commands need an executing trader and none is chosen, non-PB setups are refused
            // at once. PB setups are refused only if a selected account with a nonzero quantity
            // has a product workflow other than type 4. A missing workflow counts as type 4, so it
            // passes.
            if (ConfigDataCenter.IsCommandNeedTrader && OperatorInfo == null)
            {
                if (!ConfigDataCenter.IsPBSystem)
                {
                    Alert("请选择交易员！");
                    return;
                }
                else
                {
                    foreach (var p in Accounts.Where(p => p.IsSelect == true && Math.Abs(p.OrderQty.Value) > 0))
                    {
                        if (p.IsSelect && (DataToNoMap.Instance.GetProductWorkFlowByNo(p.Product_No)?.workflow_type ?? 4) != 4)
                        {
                            Alert("请选择交易员！");
                            return;
                        }
                    }                    
                }
            }

            // This check counts only positive quantities, while the loops below use the absolute
            // value. A selection whose only quantities are negative or zero therefore stops here
            // with an alert.
            if (Accounts.Where(p => p.IsSelect == true
                && p.OrderQty > 0).Count() <= 0)
            {
                Alert("指令下单数量为0！");
                return;
            }

            // These are running totals of quantity and amount, accumulated over the commands built
            // in the loop below.
            double QtySum = 0;
            double AllAMT = 0;
            List<MultiRzrqCommandModel> sendOrderInfos = new List<MultiRzrqCommandModel>();

            int batch_no_temp = 0;
            // When no operator is returned, no batch is fetched and the batch number stays 0. When
            // an operator is returned, a result of 0 is treated as a failed fetch.
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            if (operatorInfo != null)
            {
                batch_no_temp = operatorInfo.GetMaxCommandBatchNo();
                if (batch_no_temp == 0)
                {
                    Alert("调用获取批号接口失败");
                    return;
                }
            }

            // This second batch serves accounts whose Exter_Comm_Flag is 2 when the
            // is_exter__comm_batch_order setting is on. Otherwise it equals the first batch.
            int batch_no_temp2 = batch_no_temp;

            if (ConfigCenter.Instance.GetConfigBool(configtype, "is_exter__comm_batch_order", false))
            {
                if (Accounts.Where(p => p.IsSelect == true && p.Exter_Comm_Flag == 2) != null)
                {
                    batch_no_temp2 = operatorInfo.GetMaxCommandBatchNo();
                    if (batch_no_temp2 == 0)
                    {
                        Alert("调用获取批号接口失败");
                        return;
                    }
                }
            }
            int batch_no_temp3 = batch_no_temp;

            // The direction code depends on the RZRQ check box and the collateral and buy choices.
            // Collateral buy is 1 and collateral sell is 2 in both modes. Otherwise it is 5 or 6
            // with RZRQ checked and 8 or 7 without, and DirInfo holds the matching label. For
            // example, RZRQ unchecked, no collateral choice and sell selected gives 7.
            // CheckStrategyData repeats this mapping, so the two copies must change together.
            int command_dir = 5;
            string DirInfo = "";
            if (IsRZRQChecked)
            {
                if (IsCollateralSelectBuy)
                {
                    command_dir = 1;
                    DirInfo = "担保品买入";
                }
                else if (IsCollateralSelectSell)
                {
                    command_dir = 2;
                    DirInfo = "担保品卖出";
                }
                else
                {
                    command_dir = IsSelectBuy ? 5 : 6;
                    DirInfo = IsSelectBuy ? "融资买入" : "融券卖出";
                }
            }
            else
            {
                if (IsCollateralSelectBuy)
                {
                    command_dir = 1;
                    DirInfo = "担保品买入";
                }
                else if (IsCollateralSelectSell)
                {
                    command_dir = 2;
                    DirInfo = "担保品卖出";
                }
                else
                {
                    command_dir = IsSelectBuy ? 8 : 7;
                    DirInfo = IsSelectBuy ? "买券还券" : "卖券还款";
                }
            }

            #region 循环账户集合进行下单
            // Builds one command per selected account with a nonzero quantity. A negative quantity
            // is sent as its absolute value.
            foreach (var p in Accounts.Where(p => p.IsSelect == true && Math.Abs(p.OrderQty.Value) > 0))
            {
                if (p.IsSelect == false)
                {
                    continue;
                }

                #region 指令信息赋值

                ProductWorkFlowModel tmpWorkflow = DataToNoMap.Instance.GetProductWorkFlowByNo(p.Product_No);
                // Reset for each account so that a special batch chosen for one account does not
                // carry over to the next.
                batch_no_temp3 = batch_no_temp;
                if (p.Exter_Comm_Flag == 2)
                {
                    batch_no_temp3 = batch_no_temp2;
                }
                //否则指令的批号特殊处理，需要获取新的批号
                if (ConfigDataCenter.IsPBSystem)
                {
                    // In PB mode, every product with workflow type 4 gets its own freshly fetched
                    // batch number. A failed fetch aborts the whole send, and nothing goes out
                    // because sending happens only after this loop.
                    if (tmpWorkflow != null && tmpWorkflow.workflow_type == 4)
                    {
                        batch_no_temp3 = operatorInfo.GetMaxCommandBatchNo();
                        if (batch_no_temp3 == 0)
                        {
                            Alert("调用获取批号接口失败");
                            return;
                        }
                    }
                }

                // The running counter becomes this command's SendId, which SendCommandInfo copies
                // into the request's StrTag.
                TotalCount++;
                var sendorderinfo = new MultiRzrqCommandModel();
                sendorderinfo.OrderMsg = "指令正在发送中。。。";
                sendorderinfo.NeedSend = true;

                if (fromrisk == true)
                {
                    // Looks up the risk result for the same asset account, group, product, stock
                    // and direction. If there is no match, the command keeps NeedSend true and is
                    // sent normally.
                    RiskCalcModel viewmodel = riskCalcViewModel.StockOrderHints.FirstOrDefault(pp => pp.AssetAccoNo == p.AssetAccoNo && pp.Exch_group_No == p.Exch_group_No && pp.Product_No == p.Product_No && pp.Exchange_no == SelectedContractCode.ExchangeNo && pp.StockCode == SelectedContractCode.StockCode && pp.Direction == p.Direction);
                    if (viewmodel != null)
                    {
                        // The account passed the risk check, so the plain command is sent and no
                        // authorization command is sent.
                        if (viewmodel.bRiskStatus)
                        {
                            sendorderinfo.NeedSend = true;
                            sendorderinfo.NeedSendRiskComm = false;
                        }
                        else
                        {
                            bool risk_dorisk = ConfigCenter.Instance.GetConfigBool(configtype, "befor_order_dorisk", false);
                            bool riskCommHandled = false;

                            //启用风控授权时
                            if (ConfigDataCenter.IsRiskRelease)
                            {
                                //存在可以授权的风控规则
                                var ruleCount = viewmodel.RiskList.Count(pp => pp.risk_rule_action == "4" && !pp.risk_release);
                                // Authorization is possible only when every action-4 rule in the
                                // result has already been released.
                                if (ruleCount == 0)
                                {
                                    //用户勾选了发送风控授权指令
                                    if (risk_dorisk || fromrisk)
                                    {
                                        // Marked as handled before the history check, so the
                                        // generic rejection below is skipped whichever way that
                                        // check goes.
                                        riskCommHandled = true;
                                        //增加风控授权检查
                                        bool Exists_RiskData = RiskOrderDC.Ins.Exists(o => o.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount) &&
                                            o.risk_exempt_remark == "延迟补充"
                                            && o.init_date != OperatorManager.Instance.GetOperatorInfo().InitDate);
                                        if (Exists_RiskData)
                                        {
                                            FailCount++;
                                            sendorderinfo.ReturnFlag = false;
                                            sendorderinfo.NeedSend = false;
                                            sendorderinfo.NeedSendRiskComm = false;
                                            var model = viewmodel.RiskList.FirstOrDefault(pp => pp.risk_rule_action == "4");
                                            // The message uses the remark of the first action-4
                                            // rule, released or not, and falls back to generic
                                            // text when there is none.
                                            sendorderinfo.OrderMsg = (model == null ? "触发风控" : model.compli_rules_remark) + "且存在历史风控投资备注没有及时补充";
                                        }
                                        else
                                        {
                                            //发送风控授权指令
                                            sendorderinfo.NeedSendRiskComm = true;
                                            // An authorization command replaces the plain command.
                                            // The search text of the risk view's account box is
                                            // carried as its exemption remark.
                                            sendorderinfo.NeedSend = false;
                                            sendorderinfo.TradeRemark = riskCalcViewModel.CbxAccount?.SearchText;
                                            sendorderinfo.OrderMsg = "风控授权指令正在发送中。。。";
                                        }
                                    }
                                }
                            }

                            // Every failed account not handled by authorization is rejected here.
                            // The message comes from the first unreleased action-4 rule, or is
                            // generic text when there is none. Its risk_tips are shown later by
                            // SendCommandInfo.
                            if (!riskCommHandled)
                            {
                                FailCount++;
                                sendorderinfo.ReturnFlag = false;
                                sendorderinfo.NeedSend = false;
                                sendorderinfo.NeedSendRiskComm = false;
                                var rule = viewmodel.RiskList.FirstOrDefault(pp => pp.risk_rule_action == "4" && !pp.risk_release);
                                sendorderinfo.OrderMsg = (rule == null ? "触发风控" : rule.compli_rules_remark);
                                sendorderinfo.CommandMsg = sendorderinfo.OrderMsg;
                                sendorderinfo.risk_tips = (rule == null ? "" : rule.risk_tips);
                            }
                        }
                    }
                }
                
                sendorderinfo.SendId = TotalCount;
                sendorderinfo.Product_No = p.Product_No;
                sendorderinfo.Exch_group_No = p.Exch_group_No;
                sendorderinfo.AssetAccoNo = p.AssetAccoNo;
                sendorderinfo.Exchange_no = SelectedContractCode.ExchangeNo;
                sendorderinfo.StockCode = SelectedContractCode.StockCode;
                sendorderinfo.Command_dir = command_dir;
                sendorderinfo.Batch_no = batch_no_temp3;
                // The quantity is always stored as an absolute value, matching the loop filter.
                sendorderinfo.Command_qty = Math.Abs(p.OrderQty.Value);
                sendorderinfo.Limit_price = Price.Value;
                sendorderinfo.LimitActualPrice = p.LimitActualPrice;//通过计算获取的价格
                // When no limit price is entered (below 0.00001) but a computed price exists, the
                // amount is computed price × quantity, unrounded. Otherwise it is limit price ×
                // quantity rounded to 2 places. For example, price 0, computed 10.5 and quantity
                // 300 give 3150, while price 10.123 and quantity 100 give 1012.3.
                sendorderinfo.Command_amt = (Price.Value < 0.00001) && p.LimitActualPrice >= 0.00001 ? p.LimitActualPrice * sendorderinfo.Command_qty : Math.Round(sendorderinfo.Limit_price * sendorderinfo.Command_qty, 2);

                // With neither price present, directions 5 and 8 are valued at UpPrice and all
                // other directions at DownPrice. For example, UpPrice 11 × 200 gives 2200.
                if (p.LimitActualPrice < 0.00001 && Price.Value < 0.00001)
                {
                    if (command_dir == 5 || command_dir == 8)
                    {
                        sendorderinfo.Command_amt = UpPrice * sendorderinfo.Command_qty;
                    }
                    else
                    {
                        sendorderinfo.Command_amt = DownPrice * sendorderinfo.Command_qty;
                    }
                }

                sendorderinfo.Product_Name = p.Product_Name;
                sendorderinfo.Asset_Acco_name = p.AssetAccoName;
                sendorderinfo.Exch_group_name = p.ExchGroupName;
                sendorderinfo.StockName = SelectedContractCode.StockName;
                sendorderinfo.OperatorID = p.OperatorID;
                // The value is 0 when no trader is required, or in PB mode when the workflow is
                // missing or of type 4. Otherwise it is the chosen trader's number, and the trader
                // check above ensures that OperatorInfo is set on that path.
                sendorderinfo.OperatorNo = ConfigDataCenter.IsCommandNeedTrader ? (ConfigDataCenter.IsPBSystem && (tmpWorkflow == null ||tmpWorkflow.workflow_type == 4) ? 0 : OperatorInfo.OperatorNo) : 0;
                string CommandEndData = "0", CommandEndTime = "0";

                // The end date and time become ints from yyyyMMdd and HHmmss, so leading zeros
                // drop: 09:05:00 becomes 90500. In PB mode the operator's init date replaces the
                // chosen end date.
                CommandEndData = CommandEndDate.ToString("yyyyMMdd");
                CommandEndTime = CommandEndDate.ToString("HHmmss");
                sendorderinfo.Command_end_date = ConfigDataCenter.IsPBSystem == true ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(CommandEndData);
                sendorderinfo.Command_end_time = int.Parse(CommandEndTime);

                string remarksymbol = ";" + Environment.NewLine;
                // A non-blank remark is prefixed with the current user name and today's yyyyMMdd
                // and ends with ';' plus a newline. A blank remark gives an empty string.
                var remarkstr = (string.IsNullOrWhiteSpace(RemarkInfo) ? "" : (ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + RemarkInfo + remarksymbol));
                sendorderinfo.Remark_info = remarkstr;
                GetAfterNavRatio(p, sendorderinfo);

                #endregion

                #region 指令参数生成JSON解析指令

                // Packs the account group, the account's text, NAV and quantities, the direction
                // label, the quantity and allocation settings and the prices into JSON for the
                // command remark.
                sendorderinfo.Comm_Remark_info = JSONHelper.CommandParamToJSON
                    (
                        AccountGroupInfo.AccountGroupName,
                        p.ToString(),
                        p.NAV,
                        p.Current_qty,
                        p.Begin_qty,
                        p.Command_available_qty,
                        DirInfo,
                        QtyTypeInfo.Name_type,

                        Volume.ToString(),
                        VolumeUnit,
                        AllotTypeInfo.Name_type,

                        sendorderinfo.Limit_price,
                        LastPrice,
                        0
                    );

                // Strategy routing from CheckStrategyData is matched by asset account only.
                // Accounts without a match keep their strategy fields unset.
                if (strategyInfos != null && strategyInfos.Count() > 0)
                {
                    var tempstrategyInfo = strategyInfos.FirstOrDefault(x => x.AssetAccoNo == p.AssetAccoNo);
                    if (tempstrategyInfo != null)
                    {
                        sendorderinfo.strategy_exec_broker = tempstrategyInfo.StrategyExecBroker;
                        sendorderinfo.target_strategy_type = tempstrategyInfo.TargetStrategyType;
                        sendorderinfo.target_strategy_param = tempstrategyInfo.TargetStrategyParam;
                    }
                }

                #endregion

                QtySum += sendorderinfo.Command_qty;
                AllAMT += sendorderinfo.Command_amt;

                sendOrderInfos.Add(sendorderinfo);
            }
            #endregion

            if (sendOrderInfos.Count == 0)
            {
                // The alert is marshalled to the UI thread. The outer return is what actually
                // leaves DoOK.
                Dispatcher.Invoke(() =>
                {
                    Alert("没有可下单的账户！");
                    return;
                }, "DoOK", 3922);
                return;
            }

            // The confirmation dialog is on by default, and a pass coming back from the risk view
            // skips it. On the dialog path this method does not call SendCommandInfo itself. It
            // only hands the commands to the dialog.
            if (fromrisk == false && ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
            {
                //弹出下单确定界面
                var dialog = new MultiRzrqCommandConfirmViewModel();
                dialog.StockCode = SelectedContractCode.StockCode;
                dialog.StockName = SelectedContractCode.StockName;
                dialog.CommandExecutorName = OperatorInfo == null ? "" : OperatorInfo.Operator_name;
                // Outside PB mode this shows the full end date and time. In PB mode the int init
                // date is formatted as 0000/00/00 and followed by the end time.
                dialog.CommandTime = ConfigDataCenter.IsPBSystem == false ? CommandEndDate.ToString() : OperatorManager.Instance.GetOperatorInfo().InitDate.ToString("0000/00/00") + " " + CommandEndDate.ToString("HH:mm:ss");
                dialog.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.ExchangeNo.ToString());
                dialog.ShowCommandInfoRsps(sendOrderInfos);
                var result = base.ShowDialog<MultiRzrqCommandConfirmView>(dialog);
                // After confirmation, the code, price and volume are cleared only when their
                // settings are on. Each account's quantity is always reset to 0 on the UI thread.
                if (result == true)
                {
                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                    {
                        this.CodeText = "";
                        this.RealTimeData = null;
                        this.SelectedContractCode = null;                        
                    }

                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
                    {
                        this.Price = 0;
                    }

                    foreach (var acco in Accounts)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            acco.OrderQty = 0;
                        }, "DoOK", 3952);
                    }

                    if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", false))
                    {
                        this.Volume = 0;
                    }
                    // With continuous auto-calculation on, the cash is re-requested and the
                    // positions of each selected account are re-queried for the current contract.
                    if (st.ContiAutoCalc)
                    {
                        AutoCalcAfterSendInit();
                        AccountDataCenterManager.Instance.InStockAccountDataCenter.ReqMulitSecuCash(this.ThisClientType);
                        myDispatachInvoke(() =>
                        {
                            foreach (var p in Accounts.Where(p=>p.IsSelect==true))
                            {
                                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPositionAffterOrder(this.ThisClientType, SelectedContractCode, p.Exch_group_No, p.Product_No);
                            }
                        });
                    }
                }
            }
            else
            {
                // Shuffles the list by inserting each item at a random index from 0 to the current
                // count. For example, A, B and C with draws 0, 0 and 1 give [A], then [B,A], then
                // [B,C,A]. The seed is the clock ticks truncated to int.
                List<MultiRzrqCommandModel> new_sendOrderInfos = new List<MultiRzrqCommandModel>();
                Random rand = new Random(unchecked((int)(DateTime.Now.Ticks)));
                new_sendOrderInfos.Clear();
                foreach (var item in sendOrderInfos)
                {
                    new_sendOrderInfos.Insert(rand.Next(new_sendOrderInfos.Count + 1), item);
                }
                // The tallies are cleared before sending, and SendCommandInfo then sets TotalCount
                // to the list size.
                TotalCount = 0;
                FailCount = 0;
                SucessCount = 0;
                ErrorMsg = "";
                SendCommandInfo(new_sendOrderInfos);
            }

            fromrisk = false;
            // Returns the focus to the stock code box on the UI thread for the next entry.
            Dispatcher.Invoke(() =>
            {
                ControlFocusEvent.Invoke(StockCodeBox);
            }, "DoOK", 3994);

            #endregion
        }
        
        /// <summary>
        /// Stores the list in _sendOrderInfos and resets sendCompleted, so that later tallying
        /// works against TotalCount, which equals the list count. Each item takes exactly one path:
        /// the plain command if NeedSend is set, otherwise the authorization command if
        /// NeedSendRiskComm is set, otherwise an immediate failure.
        /// </summary>
        private void SendCommandInfo(List<MultiRzrqCommandModel> sendOrderInfos)
        {
            _sendOrderInfos = sendOrderInfos;
            TotalCount = sendOrderInfos.Count;
            sendCompleted = 0;
            Operator tempOperator = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_3_66DTO reqdto;
            ReqFunctdsecuL_3_89DTO reqriskcommdto;
            string errorMsg="", error ="";
            foreach (var sendorderinfo in sendOrderInfos)
            {
                if (sendorderinfo.NeedSend)
                {
                    #region 指令下达

                    // Each request starts from a copy built on the operator's CommonDTO, and its
                    // menu number is looked up from that DTO's function code.
                    reqdto = new ReqFunctdsecuL_3_66DTO(tempOperator.CommonDTO);
                    reqdto.CommonDTO.menu_no = (int)SystemFunctionCenter.Instance.GetMenuNoByFunction(reqdto.CommonDTO.function_code);
                    reqdto.comm_oper_way = "77";//客户端下单
                    reqdto.co_no = reqdto.CommonDTO.opor_co_no;
                    reqdto.pd_no = sendorderinfo.Product_No;
                    reqdto.exch_group_no = sendorderinfo.Exch_group_No;
                    reqdto.asset_acco_no = sendorderinfo.AssetAccoNo;
                    reqdto.exch_no = sendorderinfo.Exchange_no;
                    reqdto.stock_code = sendorderinfo.StockCode;
                    reqdto.comm_dir = sendorderinfo.Command_dir;
                    reqdto.comm_qty = sendorderinfo.Command_qty;
                    reqdto.comm_limit_price = sendorderinfo.Limit_price;
                    reqdto.limit_actual_price = sendorderinfo.LimitActualPrice;
                    reqdto.comm_executor = sendorderinfo.OperatorNo;
                    reqdto.comm_amt = sendorderinfo.Command_amt;
                    reqdto.comm_begin_date = (int)0;
                    reqdto.comm_begin_time = (int)0;
                    reqdto.comm_end_date = sendorderinfo.Command_end_date;
                    reqdto.comm_end_time = sendorderinfo.Command_end_time;
                    reqdto.comm_batch_no = sendorderinfo.Batch_no;
                    reqdto.StrTag = sendorderinfo.SendId.ToString();
                    reqdto.remark_info = sendorderinfo.Remark_info;
                    reqdto.comm_remark_info = sendorderinfo.Comm_Remark_info;
                    reqdto.strategy_exec_broker = sendorderinfo.strategy_exec_broker;
                    reqdto.target_strategy_type = sendorderinfo.target_strategy_type;
                    reqdto.target_strategy_param = sendorderinfo.target_strategy_param;
                    
                    // Replies arrive through Instance_OnReceviedCallBack. This loop counts only
                    // the sends that fail outright, appending the reason to ErrorMsg and to the
                    // log.
                    if (!tempOperator.TradeLogic.AsyncSend(reqdto, ref errorMsg, Instance_OnReceviedCallBack, 5000))
                    {
                        FailCount++;
                        ErrorMsg = ErrorMsg + "融资融券指令下达失败" + errorMsg + Environment.NewLine;
                        LogHelper.Logger.Info("融资融券指令下达失败" + errorMsg);
                    }
                    #endregion
                }
                else if (sendorderinfo.NeedSendRiskComm)
                {
                    #region 风控授权指令下达

                    // Fills the same fields as the plain command and adds the exemption remark and
                    // the RZRQ flag.
                    reqriskcommdto = new ReqFunctdsecuL_3_89DTO(tempOperator.CommonDTO);
                    reqriskcommdto.CommonDTO.menu_no = (int)SystemFunctionCenter.Instance.GetMenuNoByFunction(reqriskcommdto.CommonDTO.function_code);
                    reqriskcommdto.comm_oper_way = "77";//客户端下单
                    reqriskcommdto.co_no = reqriskcommdto.CommonDTO.opor_co_no;
                    reqriskcommdto.pd_no = sendorderinfo.Product_No;
                    reqriskcommdto.exch_group_no = sendorderinfo.Exch_group_No;
                    reqriskcommdto.asset_acco_no = sendorderinfo.AssetAccoNo;
                    reqriskcommdto.exch_no = sendorderinfo.Exchange_no;
                    reqriskcommdto.stock_code = sendorderinfo.StockCode;
                    reqriskcommdto.comm_dir = sendorderinfo.Command_dir;
                    reqriskcommdto.comm_qty = sendorderinfo.Command_qty;
                    reqriskcommdto.comm_limit_price = sendorderinfo.Limit_price;
                    reqriskcommdto.limit_actual_price = sendorderinfo.LimitActualPrice;
                    reqriskcommdto.comm_executor = sendorderinfo.OperatorNo;
                    reqriskcommdto.comm_amt = sendorderinfo.Command_amt;
                    reqriskcommdto.comm_begin_date = (int)0;
                    reqriskcommdto.comm_begin_time = (int)0;
                    reqriskcommdto.comm_end_date = sendorderinfo.Command_end_date;
                    reqriskcommdto.comm_end_time = sendorderinfo.Command_end_time;
                    reqriskcommdto.comm_batch_no = sendorderinfo.Batch_no;
                    reqriskcommdto.StrTag = sendorderinfo.SendId.ToString();
                    reqriskcommdto.remark_info = sendorderinfo.Remark_info;
                    reqriskcommdto.comm_remark_info = sendorderinfo.Comm_Remark_info;
                    reqriskcommdto.risk_exempt_remark = sendorderinfo.TradeRemark;

                    //融资融券风控授权指令
                    reqriskcommdto.is_rzrq_comm = 1;

                    //以下3参数为新增的算法交易参数信息
                    reqriskcommdto.strategy_exec_broker = sendorderinfo.strategy_exec_broker;
                    reqriskcommdto.target_strategy_type = sendorderinfo.target_strategy_type;
                    reqriskcommdto.target_strategy_param = sendorderinfo.target_strategy_param;

                    // A send that fails outright is counted and logged like a failed plain
                    // command.
                    if (!tempOperator.TradeLogic.AsyncSend(reqriskcommdto, ref error, Instance_OnReceviedCallBack, 5000))
                    {
                        FailCount++;
                        ErrorMsg = ErrorMsg + "融资融券风控授权指令下达失败" + error + Environment.NewLine;
                        LogHelper.Logger.Info("融资融券风控授权指令下达失败" + error);
                    }

                    #endregion
                }
                else
                {
                    // Rejected items never reach the back end, so they count as failures at once;
                    // CheckSendCompleted shows the summary once every item is counted.
                    FailCount++;
                    // Shows the risk tip of a rejected item when the risk check provided one.
                    if (string.IsNullOrEmpty(sendorderinfo.risk_tips) == false)
                    {
                        ShowErrorMsg(sendorderinfo.risk_tips);
                    }
                }
            }
            // Runs after every item has been attempted, including the failures counted in this
            // loop.
            CheckSendCompleted();
        }

        /// <summary>
        /// Returns true and leaves strategyInfos null when no strategy model exists or algorithmic
        /// trading is off or unavailable. DoOK then skips routing. Otherwise it builds one
        /// AccountItem per selected account and lets StrategyParamModel.CheckStrategy validate the
        /// items and fill strategyInfos.
        /// </summary>
        private bool CheckStrategyData()
        {
            this.strategyInfos = null;
            if (this.StrategyParamModel == null || !this.StrategyParamModel.IsArithmeticTrade || !this.StrategyParamModel.IsCanDoArithmeticTrade)
            {
                this.strategyInfos = null;
                return true;
            }

            #region 构造下单百分比计算相关的参数

            // Uses the same direction mapping as DoOK, so both must change together.
            int command_dir = 5;
            if (IsRZRQChecked)
            {
                if (IsCollateralSelectBuy)
                {
                    command_dir = 1;
                }
                else if (IsCollateralSelectSell)
                {
                    command_dir = 2;
                }
                else
                {
                    command_dir = IsSelectBuy ? 5 : 6;
                }
            }
            else
            {
                if (IsCollateralSelectBuy)
                {
                    command_dir = 1;
                }
                else if (IsCollateralSelectSell)
                {
                    command_dir = 2;
                }
                else
                {
                    command_dir = IsSelectBuy ? 8 : 7;
                }
            }

            // Refreshes _calcParam first, because each item below takes its order price from
            // _calcParam.Price.
            this.GetCalcParam();

            List<AccountItem> accountItems = new List<AccountItem>();
            IList<AccountData> accounts = AccountDC.Ins.AllAccount();
            List<Account> selectedAccounts = Accounts.Where(p => p.IsSelect == true && Math.Abs(p.OrderQty.Value) > 0).ToList();

            if (selectedAccounts != null && selectedAccounts.Count() > 0)
            {
                //循环账户集合,构造参数
                foreach (Account p in selectedAccounts)
                {
                    //根据当前账户查找accountData对象
                    AccountData data = accounts.FirstOrDefault(x => x.AssetAccount.No == p.AssetAccoNo && x.Product.No == p.Product_No && x.ExchGroup.No == p.Exch_group_No);
                    if (data != null)
                    {
                        AccountInfo info = new AccountInfo(data);
                        // The command direction is passed to each AccountItem, and the item's
                        // quantity comes from the account's entered OrderQty.
                        AccountItem item = new AccountItem(info, true, null, command_dir, false);
                        item.CalcOrderQty = p.OrderQty;
                        item.OrderPrice = _calcParam.Price;
                        accountItems.Add(item);
                    }
                }
            }
            #endregion

            string errorMsg = string.Empty;
            this.strategyInfos = new List<StrategyInfo>();

            // A failure with a blank message still returns true, so the send continues.
            bool state = this.StrategyParamModel.CheckStrategy(false, accountItems, this._calcParam, ref errorMsg, ref strategyInfos);
            if (!state && !string.IsNullOrWhiteSpace(errorMsg))
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.Alert(errorMsg);
                }, "CheckStrategyData", 4077);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes the shared _calcParam, which is created once and reused on every call. With no
        /// contract selected, the price is 0. Otherwise it is the entered price rounded to
        /// PriceDecimal, so 10.126 at 2 decimals becomes 10.13.
        /// </summary>
        public void GetCalcParam()
        {
            if (_calcParam == null)
            {
                _calcParam = new CalcParam();
            }

            _calcParam.PriceTypeInfo = new OrderPriceTypeInfo("限价", 1);
            _calcParam.AllAMT = 0;

            if (this.SelectedContractCode == null)
            {
                _calcParam.Price = 0;
                _calcParam.Stockcode = null;
            }
            else
            {
                _calcParam.Stockcode = SelectedContractCode;
                _calcParam.Price = Math.Round(Price.Value, this.PriceDecimal);
            }

            // Takes the passive price type named by the InputPriceType setting and falls back to
            // the lastprice entry. The result is null if neither entry exists.
            CommonDataItem ldPassivePriceTypesWrapperItem = CommonData.LDPassivePriceTypes.FirstOrDefault(p => p.ParamValue == st.InputPriceType.ToString());
            if (ldPassivePriceTypesWrapperItem == null)
            {
                ldPassivePriceTypesWrapperItem = CommonData.LDPassivePriceTypes.FirstOrDefault(o => o.ParamValue == "lastprice");
            }

            // This decimal count comes from the realtime data, or is 0 without it, and is separate
            // from the PriceDecimal used to round the price above.
            _calcParam.PriceDecimal = RealTimeData == null ? 0 : RealTimeData.PriceDecimal;
            _calcParam.QtyTypeInfo = QtyTypeInfo;
            _calcParam.LDPassivePriceMode = st.LDPassivePriceMode;
            _calcParam.LDPassivePriceType = ldPassivePriceTypesWrapperItem;
            _calcParam.LDPassivePriceRate = 0;
            _calcParam.IsHKNonLG = true;
            _calcParam.ClientType = ThisClientType;
            // LocalConfig and StrategyParamModel are assigned only while null, so later calls keep
            // the first values set.
            if (_calcParam.LocalConfig == null)
            {
                _calcParam.LocalConfig = st;
            }

            if (_calcParam.StrategyParamModel == null)
            {
                _calcParam.StrategyParamModel = this.StrategyParamModel;
            }
            _calcParam.RemarkInfo = RemarkInfo;
            _calcParam.IsCommand = true;
            _calcParam.IsHK = true;
            _calcParam.CommandEndDate = CommandEndDate;
            // Algorithmic trading is flagged from the model's setting alone, without the
            // IsCanDoArithmeticTrade check that CheckStrategyData applies.
            _calcParam.IsArithmeticTrade = this.StrategyParamModel != null && this.StrategyParamModel.IsArithmeticTrade;
        }
    }
}
