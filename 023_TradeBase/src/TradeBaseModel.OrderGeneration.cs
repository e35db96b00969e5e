/*
 * Turns trade parameters into the objects the client risk-checks or submits: risk-trial models
 * built from existing commands or orders, and order or command lists built for every account in a
 * multi-account ticket. The multi-account methods walk the account list and pick a batch number
 * and a direction variant for each account. They then pass that account's quantity to the
 * single-account builders, which split it into lots no larger than the per-order maximum from
 * GetMaxQty. The caller's sendID and nTotalOrderQty are passed by ref through every layer. The
 * order builders shown here increment sendID once per lot, and GenerationOrder adds each lot's
 * quantity to the running total. Batch numbers come from CommomDC.Ins.GetBizBatchNo, and quotes,
 * code data and operator details come from the data-center singletons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.ContractCode;

using WELVAVEX.Client.DataCenter.DC;
using System.Data;
using WELVAVEX.Client.DataCenter.Data;
using System.Windows;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.Extensions;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    /// <summary>
    /// 交易参数单变量计算器
    /// </summary>
    public partial class TradeBaseModel
    {
        /// <summary>
        /// 获取指令风控参数
        /// </summary>
        /// <param name="sendList"></param>
        /// <returns></returns>
        public List<RiskCalcModel> GetDocCommandRiskInfos(List<StockCommandInfoRsp> sendList)
        {
            // Builds one risk-trial model per command, in input order, so the result lines up
            // index for index with sendList. The list is presized to the command count, and an
            // empty input gives an empty result.
            List<RiskCalcModel> riskInfos = new List<RiskCalcModel>(sendList.Count);
            RiskCalcModel modelSend;
            foreach (StockCommandInfoRsp item in sendList)
            {
                modelSend = new RiskCalcModel();
                modelSend.Product_No = item.Product_No;
                modelSend.Exch_group_No = item.Exch_group_No;
                modelSend.Product_Name = item.ProductName;
                modelSend.Exch_group_name = item.ExchGroupName;
                modelSend.StockCode = item.StockCode;
                modelSend.Exchange_no = item.Exchange_no;
                //(1:限价 0:市价) 用于传递给请求服务状态
                modelSend.PriceType= item.Limit_price == 0 ? 0 : 1;
                // Currency and trigger stage are fixed for every model built here, and
                // GetDocOrderRiskInfos sets the same two values.
                modelSend.CurrencyType = "CNY";
                modelSend.AssetAccoNo = item.AssetAccoNo;
                modelSend.Trig_Stage_Type = 1;
                modelSend.Direction = item.Command_dir;
                modelSend.OrderQty =(double)item.Command_qty;

                //指令操作员
                modelSend.OperatorID = item.Command_operator;
                //指令限价不为0，取指令限价，否则取涨跌停价
                if (item.Limit_price!= 0)
                {
                    // A limit-priced command is valued at quantity times the limit price, e.g.
                    // 1000 × 10.5 = 10500.
                    modelSend.LimitPrice = (double)item.Limit_price;
                    modelSend.LimitActualPrice = item.Limit_price;
                    modelSend.OrderAmt = modelSend.OrderQty* (double)item.Limit_price;
                }
                else
                {
                    modelSend.LimitPrice = 0;
                    // A market command uses the actual limit price carried on the command as its
                    // price. The quantity is truncated to a whole number before multiplying, e.g.
                    // 1000 × 9.8 = 9800.
                    modelSend.LimitActualPrice = item.LimitActualPrice;
                    modelSend.OrderAmt = item.LimitActualPrice * (long)modelSend.OrderQty;
                }               
                // Every model starts in the 正在试算 status. Str_Temp joins product, group and asset
                // account with hyphens, e.g. P1, G2 and A3 give "P1-G2-A3".
                modelSend.RiskStatus = "正在试算";
                modelSend.Str_Temp = item.Product_No + "-" + item.Exch_group_No + "-" + item.AssetAccoNo;
                riskInfos.Add(modelSend);
            }
            return riskInfos;
        }


        /// <summary>
        /// 生成风控参数
        /// </summary>
        /// <returns></returns>
        public List<RiskCalcModel> GetDocOrderRiskInfos(List<OrderInfo> sendList)
        {
            // Same mapping as GetDocCommandRiskInfos, but from pending orders. The operator is the
            // logged-in operator from OperatorManager rather than a field on the item, and no
            // LimitActualPrice is set.
            List<RiskCalcModel> riskInfos = new List<RiskCalcModel>(sendList.Count);
            RiskCalcModel modelSend;
            foreach (OrderInfo item in sendList)
            {
                modelSend = new RiskCalcModel();
                modelSend.Product_No = item.Product_No;
                modelSend.Exch_group_No = item.Exch_group_No;
                modelSend.Product_Name = item.Product_Name;
                modelSend.Exch_group_name = item.Exch_Group_Name;
                modelSend.StockCode = item.StockCode;
                modelSend.Exchange_no = item.Exchange_no;
                //(1:限价 0:市价) 用于传递给请求服务状态
                modelSend.PriceType = item.LimitPrice == 0 ? item.PriceType : 1;

                modelSend.CurrencyType = "CNY";
                modelSend.AssetAccoNo = item.Asset_account_No;
                modelSend.Trig_Stage_Type = 1;
                modelSend.Direction = item.Direction;
                modelSend.OrderQty =(double)item.VolumeTotalOriginal;
                //操作员
                modelSend.OperatorID = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
                //限价不为0，按限价计算金额
                if (item.LimitPrice!=0)
                {
                    modelSend.LimitPrice = (double)item.LimitPrice;
                    // The amount is quantity times limit price, e.g. 200 × 15.2 = 3040.
                    modelSend.OrderAmt = modelSend.OrderQty * (double)item.LimitPrice;
                }
                else
                {
                    modelSend.LimitPrice = 0;
                    
                    modelSend.OrderAmt = ((long)item.LimitPrice) * (long)modelSend.OrderQty;
                }
                modelSend.RiskStatus = "正在试算";
                // Uses the same product-group-account key format as GetDocCommandRiskInfos.
                modelSend.Str_Temp = item.Product_No + "-" + item.Exch_group_No + "-" + item.Asset_account_No;
                riskInfos.Add(modelSend);
            }

            return riskInfos;
        }


        /// <summary>
        /// 生成多个账号的订单集合
        /// </summary>
        /// <param name="nTotalOrderQty"></param>
        /// <param name="sendID"></param>
        /// <param name="nBatchNo"></param>
        /// <param name="accounts"></param>
        /// <param name="calcParam"></param>
        /// <param name="buyDir"></param>
        /// <returns></returns>
        public List<OrderInfo> GenerationMutilOrder(ref long nTotalOrderQty, ref int sendID, int nBatchNo, List<AccountItem> accounts, CalcParam calcParam, int buyDir = 0, int sellDir = 0)
        {
            // A null calcParam yields an empty list before any account is read. Only accounts with
            // IsSelect set are processed, and their count is logged first.
            if (calcParam == null)
            {
                return new List<OrderInfo>();
            }
            List<OrderInfo> orderInfos = new List<OrderInfo>();

            int p_count = accounts.Where(p => p.IsSelect).Count();
            LogHelper.Logger.Debug("选中的账户数量为：" + p_count);

            // 启用批次号
            int otherExchBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.沪深跨所批次号);
            foreach (AccountItem account in accounts.Where(p => p.IsSelect))
            {
                // 买入时占用的两融金融负债及补充保障金额
                if (account.Direction == (int)Direction.买 && (buyDir == 3 || buyDir == 4))
                {
                    // With buyDir 3 or 4, a buy account is split into two legs. The normal leg is
                    // passed buyDir 0. The margin leg is passed buyDir 2, which GenerationOrder
                    // turns into the 担保品买入 direction. Each leg is skipped when its quantity is not
                    // positive.
                    if (account.NormalQty > 0)
                    {
                        List<OrderInfo> normoalInfos = GenerationOrder(ref nTotalOrderQty, ref sendID, nBatchNo, account, calcParam, account.NormalQty, false,0,sellDir);
                        orderInfos.AddRange(normoalInfos);
                    }
                    if (account.MarginQty > 0)
                    {
                        List<OrderInfo> marginInfos = GenerationOrder(ref nTotalOrderQty, ref sendID, nBatchNo, account, calcParam, account.MarginQty, false, 2, sellDir);
                        orderInfos.AddRange(marginInfos);
                    }
                    // The continue skips the CalcOrderQty and cross-exchange handling below, so
                    // these buy accounts are ordered only through the two legs above.
                    continue;
                }
                // Every other selected account is ordered for its CalcOrderQty with the caller's
                // buyDir and sellDir. A zero quantity produces no orders here, whereas a direct
                // GenerationOrder call with zero emits one zero-quantity order.
                if (account.CalcOrderQty != 0)
                {
                    List<OrderInfo> calcInfos = GenerationOrder(ref nTotalOrderQty, ref sendID, nBatchNo, account, calcParam, (long)account.CalcOrderQty, false, buyDir, sellDir);
                    orderInfos.AddRange(calcInfos);
                }
                // Only for the two net-value quantity types does a sell account with a positive
                // OtherExchQty also get orders on the other exchange, under the shared
                // cross-exchange batch number.
                if (calcParam.QtyTypeInfo.Qty_type == (int)CalcType.净值份额 || calcParam.QtyTypeInfo.Qty_type == (int)CalcType.净值市值)
                {
                    //净值份额&净值市值计算方式的跨所数量
                    if (account.Direction == (int)Direction.卖 && account.OtherExchQty > 0)
                    {
                        // buyDir and sellDir are left at their defaults of 0. These lots therefore
                        // keep the account's plain direction, without the 卖券还款 substitution.
                        List<OrderInfo> otherExchInfos = GenerationOrder(ref nTotalOrderQty, ref sendID, otherExchBatchNo,
                            account, calcParam, (long)account.OtherExchQty, true);

                        orderInfos.AddRange(otherExchInfos);
                    }
                }

            }
            return orderInfos;
        }

        /// <summary>
        /// 生成多个账号的订单集合
        /// </summary>
        /// <param name="nTotalOrderQty"></param>
        /// <param name="sendID"></param>
        /// <param name="nBatchNo"></param>
        /// <param name="accounts"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public List<MultiRzrqOrderModel> GenerationMutilRzRqOrder(ref long nTotalOrderQty, ref int sendID, int nBatchNo, List<AccountItem> accounts, CalcParam calcParam)
        {
            // A null calcParam yields an empty list. Accounts that are not selected, or whose
            // CalcOrderQty is not greater than zero, are skipped. Each remaining account is split
            // into lots by GenerationRzRqOrder, all under the same nBatchNo.
            if (calcParam == null)
            {
                return new List<MultiRzrqOrderModel>();
            }
            List<MultiRzrqOrderModel> orderInfos = new List<MultiRzrqOrderModel>();
            foreach (AccountItem account in accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0))
            {
                List<MultiRzrqOrderModel> calcInfos = GenerationRzRqOrder(ref nTotalOrderQty, ref sendID, nBatchNo, account, calcParam);
                orderInfos.AddRange(calcInfos);
            }
            return orderInfos;
        }

        /// <summary>
        /// 生成多账户指令
        /// </summary>
        /// <param name="nTotalOrderQty"></param>
        /// <param name="sendID"></param>
        /// <param name="nBatchNo"></param>
        /// <param name="accounts"></param>
        /// <param name="calcParam"></param>
        /// <param name="configtype"></param>
        /// <param name="commRemarkInfo"></param>
        /// <returns></returns>
        public List<StockCommandInfoRsp> GenerationMutilCommand(ref long nTotalOrderQty, ref int sendID, int nBatchNo, List<AccountItem> accounts, CalcParam calcParam, 
            ConfigType configtype, string commRemarkInfo = "", List<StrategyInfo> strategyInfos = null, int buyDir = 0, int sellDir = 0)
        {
            // A null calcParam yields an empty list. Otherwise the method sets up the batch
            // numbers below, then builds commands for every account with a non-null, non-zero
            // CalcOrderQty. Unlike the order methods, it does not check IsSelect here.
            if (calcParam == null)
            {
                return new List<StockCommandInfoRsp>();
            }

            // 常规买、买两融包合交易下单批次号 n1
            // 沪港通账户和陆港通账户申报批次号 n2

            // 多账户买入指令或多账户买两融包合交易指令且计算方式为净值份额、净值市值、盈亏比例时：
            // 多账户指令卖出同品种同组合同账户 n1
            // 多账户指令买入同品种同组合同账户 n2    

            // 获取常规买、买两融包合交易下单批次号 n1
            int batchNo_n1 = CommomDC.Ins.GetBizBatchNo(BizNoType.指令批次号);
            // The sell-side batch defaults to the buy-side one. Only for the 盈亏比例 direction does
            // the sell side get its own GetBizBatchNo result, so buy and sell legs of such a
            // ticket carry different batch numbers.
            int batchNo_sell_n1 = batchNo_n1;
            if (calcParam.Dir == (int)Direction.盈亏比例)
            {
                batchNo_sell_n1 = CommomDC.Ins.GetBizBatchNo(BizNoType.指令批次号);
            }

            // 获取沪港通账户、陆港通账户批次号 n2
            int batchNo_n2 = batchNo_n1;
            // The mixed-exchange batches default to the regular ones. They get their own buy and
            // sell numbers only when the is_exter__comm_batch_order setting is on and at least one
            // account carries the 沪深混合 flag.
            int batchNo_sell_n2 = batchNo_sell_n1;
            bool isExterComm = ConfigCenter.Instance.GetConfigBool(configtype, "is_exter__comm_batch_order", false);
            if (isExterComm)
            {
                if (accounts.Where(p => p.ExterCommFlag == (int)ExterCommFlag.沪深混合).Count() > 0)
                {
                    batchNo_n2 = CommomDC.Ins.GetBizBatchNo(BizNoType.指令批次号);
                    batchNo_sell_n2 = CommomDC.Ins.GetBizBatchNo(BizNoType.指令批次号);
                }
            }

            // 获取多账户买入指令下单批次号
            int n1_mutilAccount = batchNo_n1;
            // batchNo_n3 is requested once per call. It is passed to every GenerationCommand call
            // as its second batch argument, alongside the per-account batch.
            int batchNo_n3 = CommomDC.Ins.GetBizBatchNo(BizNoType.指令批次号);

            List<StockCommandInfoRsp> lstCommand = new List<StockCommandInfoRsp>();

            foreach (AccountItem account in accounts.Where(p => p.CalcOrderQty != null && p.CalcOrderQty != 0))
            {
                // The batch is reset for each account, then overridden in order: 沪深混合 accounts
                // move to n2, non-buy accounts under 盈亏比例 move to the sell batches, and PB
                // workflow products below override both. Example: a sell 沪深混合 account under 盈亏比例
                // ends with batchNo_sell_n2.
                n1_mutilAccount = batchNo_n1;
                if (account.ExterCommFlag == (int)ExterCommFlag.沪深混合)
                {
                    n1_mutilAccount = batchNo_n2;
                }

                if (calcParam.Dir == (int)Direction.盈亏比例 && account.Direction != (int)Direction.买)
                {
                    n1_mutilAccount = batchNo_sell_n1;
                    if (account.ExterCommFlag == (int)ExterCommFlag.沪深混合)
                    {
                        n1_mutilAccount = batchNo_sell_n2;
                    }
                }

                // PB系统下指定流程类型的产品单独取批次号
                if (ConfigDataCenter.IsPBSystem)
                {
                    // In PB mode, products whose workflow_type is 4 get a fresh GetBizBatchNo call
                    // per account, replacing the shared batch chosen above.
                    ProductWorkFlowModel workFlow = DataToNoMap.Instance.GetProductWorkFlowByNo(account.PdNo);
                    if (workFlow != null && workFlow.workflow_type == 4)
                    {
                        n1_mutilAccount = CommomDC.Ins.GetBizBatchNo(BizNoType.指令批次号);
                    }
                }

                if (calcParam.IsHK && calcParam.IsCommand)
                {
                    // For HK commands, AllAMT takes the account's actual command limit price. When
                    // that is below 0.00001, it falls back to the ticket price.
                    account.AllAMT = (account.CommActualLimitPrice < 0.00001) ? (double)calcParam.Price : account.CommActualLimitPrice;
                    if (account.CommActualLimitPrice < 0.00001 && calcParam.Price < 0.00001)
                    {
                        // When neither price is set, the latest quote supplies the price band,
                        // scaled down by PriceUnit. If no quote is found, AllAMT keeps the ticket
                        // price assigned above.
                        QuotationData qd = DC.QuotationDC.Instance.GetLastQuotationData(calcParam.Stockcode.ExchangeNo, calcParam.Stockcode.Code);
                        if(qd != null)
                        {
                            double minPrice = (double)qd.stockData.DownPrice / qd.stockData.PriceUnit;
                            double maxPrice = (double)qd.stockData.UpPrice / qd.stockData.PriceUnit;
                            // A sell with cross-exchange quantity, and any non-buy direction,
                            // takes the lower bound; a buy takes the upper bound. Example:
                            // DownPrice 900, UpPrice 1100 and PriceUnit 100 give 9.0 and 11.0.
                            if (account.OtherExchQty > 0 && calcParam.Dir == (int)Direction.卖)
                            {
                                account.AllAMT = minPrice;
                            }
                            else
                            {
                                account.AllAMT = (calcParam.Dir == (int)Direction.买) ? maxPrice : minPrice;
                            }
                        }
                    }
                }

                // The strategy fields default to empty strings. They are filled from the first
                // strategy whose target exchange and asset account match this account's
                // AssetExchNo and Syw_ls.
                string strategyExecBroker = string.Empty;
                string strategyType = string.Empty;
                string strategyParam = string.Empty;
                if (strategyInfos != null && strategyInfos.Count > 0)
                {
                    var temp = strategyInfos.FirstOrDefault(p => p.TargetExchNo == account.AssetExchNo && p.Asset_account_No == account.Syw_ls);
                    if (temp != null)
                    {
                        strategyExecBroker = temp.StrategyExecBroker;
                        strategyType = temp.TargetStrategyType;
                        strategyParam = temp.TargetStrategyParam;
                    }
                }
                // With buyDir 3 or 4, a buy account is split into a normal command (buyDir 0) and
                // a margin command (buyDir 2), as in GenerationMutilOrder. These legs pass
                // nBatchNo rather than the per-account batch chosen above. Their results are added
                // without the positive-quantity filter used on the general path.
                if (account.Direction == (int)Direction.买)
                {
                    // 买入时占用的两融金融负债及补充保障金额
                    if (buyDir == 3 || buyDir == 4)
                    {
                        if (account.NormalQty > 0)
                        {
                            var normalComm = GenerationCommand(ref nTotalOrderQty, ref sendID, nBatchNo, batchNo_n3, account, calcParam, account.NormalQty, commRemarkInfo, strategyExecBroker, strategyType, strategyParam, 0, sellDir);
                            lstCommand.AddRange(normalComm);
                        }
                        if (account.MarginQty > 0)
                        {
                            var marginComm = GenerationCommand(ref nTotalOrderQty, ref sendID, nBatchNo, batchNo_n3, account, calcParam, account.MarginQty, commRemarkInfo, strategyExecBroker, strategyType, strategyParam, 2, sellDir);
                            lstCommand.AddRange(marginComm);
                        }
                        // The continue keeps these accounts out of the single CalcOrderQty command
                        // below.
                        continue;
                    }
                }

                // Every other account gets one GenerationCommand call for its CalcOrderQty,
                // truncated to a whole number, under the per-account batch. Only commands with a
                // positive Command_qty are kept.
                var newComm = GenerationCommand(ref nTotalOrderQty, ref sendID, n1_mutilAccount, batchNo_n3, account, calcParam, (long)account.CalcOrderQty, commRemarkInfo, strategyExecBroker, strategyType, strategyParam, buyDir, sellDir);
                lstCommand.AddRange(newComm.Where(p => p.Command_qty > 0));
                
            }

            return lstCommand;
        }

        /// <summary>
        /// 生成订单对象
        /// </summary>
        /// <returns></returns>
        public List<OrderInfo> GenerationOrder(ref long nTotalOrderQty, ref int sendID, int nBatchNo, AccountItem account, CalcParam calcParam, long calQty, bool isOtherExch, int buyDir = 0, int sellDir = 0)
        {
            // A null calcParam logs a warning and returns an empty list. The checks that follow
            // only log missing parts and do not stop generation.
            if (calcParam == null)
            {
                LogHelper.Logger.Warn("calcParam为空，导致账户" + account + "无法下单");
                return new List<OrderInfo>();
            }
            if (calcParam.Stockcode == null)
            {
                LogHelper.Logger.Warn("Stockcode为空");
            }
            if (calcParam.PriceTypeInfo == null)
            {
                LogHelper.Logger.Warn("PriceTypeInfo为空");
            }
            if (calcParam.RealTimeData == null)
            {
                LogHelper.Logger.Warn("RealTimeData为空");
            }
            if (calcParam.QtyTypeInfo == null)
            {
                LogHelper.Logger.Warn("QtyTypeInfo为空");
            }
            if (calcParam.AllotTypeInfo == null)
            {
                LogHelper.Logger.Warn("AllotTypeInfo为空");
            }
            if (account == null)
            {
                LogHelper.Logger.Warn("AccountInfo为空");
            }
            else
            {
                if (account.AccountInfo == null)
                {
                    LogHelper.Logger.Warn("AccountInfo为空");
                }
                if (account.StockPositionInfo == null)
                {
                    LogHelper.Logger.Warn("StockPositionInfo为空");
                }
            }
            

            List<OrderInfo> orderInfos = new List<OrderInfo>();
            long minUnit = calcParam.Stockcode.MinUnit;
            // The sign of calQty is dropped, because the order direction comes from the account,
            // not from the quantity.
            long lOrderQty = Math.Abs(calQty);

            // nMaxQty is the per-order ceiling from GetMaxQty. A non-positive value logs an error
            // and returns no orders, which also keeps the modulo below from dividing by zero.
            int nMaxQty = GetMaxQty(calcParam);

            // 计算后的数量强制为证券单笔最大下单数整数倍
            if (nMaxQty <= 0)
            {
                LogHelper.Logger.Error("证券最大数量有误！最大数量：" + nMaxQty);
                return new List<OrderInfo>();
            }
            // Any exception inside the loop is logged as a warning, and the orders added so far
            // are still returned.
            try
            {
                // Splits the quantity into lots. The first lot takes the remainder modulo nMaxQty,
                // or a full nMaxQty when it divides evenly, and each later lot is exactly nMaxQty.
                // Example: 250 with nMaxQty 100 gives 50, 100, 100; 300 gives 100, 100, 100; 0
                // gives a single zero lot.
                do
                {
                    // sendID is shared with the caller through ref, so numbering continues across
                    // accounts and calls. The same number is also written as text into Str_Temp
                    // below.
                    sendID++;
                    OrderInfo orderInfo = new OrderInfo();
                    orderInfo.SendID = sendID;
                    orderInfo.Product_No = account.AccountInfo.ProductNo;
                    orderInfo.Exch_group_No = account.AccountInfo.ExchGroupNo;
                    orderInfo.Asset_account_No = account.AccountInfo.AssetAccoNo;
                    if (isOtherExch)
                    {
                        // Cross-exchange lots flip the exchange number: 3 becomes 4, and any other
                        // value becomes 3.
                        orderInfo.Exchange_no = calcParam.Stockcode.ExchangeNo == 3 ? 4 : 3;
                    }
                    else
                    {
                        orderInfo.Exchange_no = calcParam.Stockcode.ExchangeNo;
                    }
                    orderInfo.ComboCode = account.ComboCode;
                    orderInfo.StockCode = calcParam.Stockcode.Code;
                    orderInfo.MinUnit = calcParam.Stockcode.MinUnit;
                    orderInfo.MinQty = calcParam.Stockcode.MinQty;
                    //多方向
                    orderInfo.Direction = account.Direction;
                    orderInfo.ContrcDir = account.ContrcDir;
                    orderInfo.HedgeType = account.HedgeType;
                    // Direction variants replace the plain direction: a buy with buyDir 2 or 5, or
                    // a sell with sellDir 8. Later checks in this loop compare against the
                    // replaced value.
                    if (orderInfo.Direction == (int)Direction.买 && buyDir == 2)
                    {
                        orderInfo.Direction = (int)Direction.担保品买入;
                    }
                    else if (orderInfo.Direction == (int)Direction.买 && buyDir == 5)
                    {
                        orderInfo.Direction = (int)Direction.买券还券;
                    }
                    else if (orderInfo.Direction == (int)Direction.卖 && sellDir == 8)
                    {
                        orderInfo.Direction = (int)Direction.卖券还款;
                    }
                    orderInfo.Batch_no = nBatchNo;

                    //计算证券最大下单数量
                    if (lOrderQty == 0)
                    {
                        orderInfo.VolumeTotalOriginal = (long)0;
                    }
                    else
                    {
                        //得到每笔委托的下单量
                        orderInfo.VolumeTotalOriginal = (lOrderQty % nMaxQty == 0) ? nMaxQty : (lOrderQty % nMaxQty);
                    }
                    #region 根据客户需求，港股自动选则指令的指令方式
                    // HK tickets use the declared type from calcParam, except that a non-command
                    // order on an account whose operating way is 指令 is forced to 实盘. Other tickets
                    // use the price type from PriceTypeInfo, or 限价 when that is null.
                    if(calcParam.IsHK)
                    {
                        orderInfo.PriceType = calcParam.DeclareType;
                        if(!calcParam.IsCommand && account.CommandOperWay == OperWay.指令.DicKey)
                        {
                            orderInfo.PriceType = (int)HKTradeDeclareType.实盘;
                        }
                    }
                    else
                    {
                        //申报类型
                        orderInfo.PriceType = ((calcParam.PriceTypeInfo != null ? calcParam.PriceTypeInfo.Price_type : (int)LimitPriceType.限价));
                    }
                    #endregion
                    //有价格用对应的，无价格用指定价格
                    CodeData code = DC.CodeDC.Ins.FastFindFirst(orderInfo.Exchange_no, orderInfo.StockCode);
                    // isBond stays false when CodeDC has no entry for the code.
                    bool isBond = false;
                    if (code != null && code.CodeInfo != null)
                    {
                        isBond = code.CodeInfo.IsBond;
                    }
                    //不需要价格  并且  非科创板 并且非三板 并且非上海的非债券
                    if (!calcParam.NeedPrice && !WELVAVEX.Client.DataCenter.ContractCodeCenter.IsSTARMarketCode(orderInfo.Exchange_no, orderInfo.StockCode) && orderInfo.Exchange_no != (int)ExchangeType.三板
                        && (orderInfo.Exchange_no != (int)ExchangeType.沪 || isBond))
                    {
                        // A market-style order sends no limit price, and its amount is estimated
                        // as the upper limit price times the lot size, or 0 without realtime data.
                        // This branch applies only when no price is needed, the code is not a
                        // STAR-market code, the exchange is not 三板, and the order is either off 沪
                        // or a bond.
                        orderInfo.LimitPrice = 0;
                        orderInfo.Execution_amt = calcParam.RealTimeData == null ? 0 : (calcParam.RealTimeData.UpperLimitPrice * orderInfo.VolumeTotalOriginal);
                    }
                    else
                    {

                        // The price starts from the account's OrderPrice. When that is 0 and
                        // realtime data is present, the upper limit is used for 买 and the lower
                        // limit for every other direction.
                        double tempPrice = account.OrderPrice;
                        if (tempPrice == 0.0)
                        {
                            if (calcParam.RealTimeData != null)
                            {
                                if (orderInfo.Direction == (int)Direction.买)
                                {
                                    tempPrice = calcParam.RealTimeData.UpperLimitPrice;
                                }
                                else
                                {
                                    tempPrice = calcParam.RealTimeData.LowerLimitPrice;
                                }
                            }
                        }
                        // The fallback price is used only when the ticket has no price or the
                        // direction is 盈亏比例. Otherwise the account's OrderPrice is taken as it is.
                        if (calcParam.Price == 0 || (calcParam.Dir == (int)Direction.盈亏比例))
                        {
                            orderInfo.LimitPrice = tempPrice;
                        }
                        else
                        {
                            orderInfo.LimitPrice = account.OrderPrice;
                        }

                        //实际价格计算金额
                        orderInfo.Execution_amt = Math.Round(calcParam.AllAMT* orderInfo.VolumeTotalOriginal, 2);
                        //期货占用保证金计算
                        if (code != null && code.CodeInfo != null && code.CodeInfo.IsFutu)
                        {
                            // The amount above is AllAMT times the lot size, rounded to 2
                            // decimals, e.g. 12.345 × 100 = 1234.5. For futures codes it is then
                            // scaled by the code's MinUnit and the account's MarginRatio, e.g.
                            // 4000 × 10 × 0.12 = 4800.
                            orderInfo.Execution_amt = orderInfo.Execution_amt * (code.CodeInfo.MinUnit) * account.MarginRatio;
                        }
                        //用于参数的显示，实际业务无价格无数量
                        if (account.CommandOperWay == WELVAVEX.Client.DataCenter.OperWay.式样书回购.DicKey || account.CommandOperWay == WELVAVEX.Client.DataCenter.OperWay.银行间回购.DicKey)
                        {
                            // For the two repo operating ways, the amount is set to 100 per unit
                            // of quantity for display, e.g. 50 units give 5000.
                            orderInfo.Execution_amt = (100 * orderInfo.VolumeTotalOriginal);
                        }
                    }

                    // A zero-quantity lot carries the account's CalcRemarkInfo.
                    if (orderInfo.VolumeTotalOriginal == 0)
                    {
                        orderInfo.CalcRemarkInfo = account.CalcRemarkInfo;
                    }
                    // MarketRate is the lot amount as a share of today's traded amount, e.g. 50000
                    // / 10000000 = 0.005. It is 0 without realtime data or when today's amount is
                    // zero.
                    orderInfo.MarketRate = (calcParam.RealTimeData == null || calcParam.RealTimeData.TodayAmount == 0) ? 0 : (orderInfo.Execution_amt / calcParam.RealTimeData.TodayAmount);
                    orderInfo.Product_Name = account.AccountInfo.ProductName;
                    orderInfo.Exch_Group_Name = account.AccountInfo.ExchGroupName;
                    orderInfo.StockName = calcParam.Stockcode.Name;
                    orderInfo.Asset_Account_Name = account.AccountInfo.AssetAccoName;
                    orderInfo.OrderMsg = "下单中。。。";
                    orderInfo.Str_Temp = (sendID).ToString();
                    orderInfo.Order_oper_way = calcParam.OrderOperWay;
                    orderInfo.Acco_concat_info = calcParam.AccoConcatInfo;
                    //多空指令ID字段
                    orderInfo.Command_id = account.CommandID;
                    orderInfo.comm_operator = account.CommandOperator;
                    // Each lot's quantity is added to the caller's running total through ref,
                    // before the lot is logged and stored.
                    nTotalOrderQty += orderInfo.VolumeTotalOriginal;
                    // The debug line records the account, net value, available position, quantity
                    // settings, prices, available amount and command ID for each lot. If an
                    // exception is thrown while building it, the current lot is not added and the
                    // split stops.
                    string msg = string.Format(orderInfo.Order_oper_way + "订单，账户：{0}，净值:{1},持仓数量{2},数量策略：{3},数量参数：{4}{5} ,订单数量{6},最新价{7},订单价格{8} ,可用金额{9},分配方式:{10},证券代码：{11},订单方向：{12},申报类型：{13},指令id：{14}",
                                account.AccountInfo.ToString(),//账户
                                account.AccountInfo.NAV,
                                account.StockPositionInfo == null ? 0 : account.StockPositionInfo.OrderAvailableQty,
                                calcParam.QtyTypeInfo.Name_type,//数量方式
                                calcParam.Volume,//数量参数
                                calcParam.VolumeUnit,//数量参数的单位
                                calQty,//计算后的本次下单数量
                                calcParam.LastPrice,//最新价
                                orderInfo.LimitPrice,//订单价格
                                GetAvailableAmt(account, calcParam),//可用金额
                                (calcParam.AllotTypeInfo == null ? "" : calcParam.AllotTypeInfo.Name_type),//分配方式
                                calcParam.Stockcode.Code,//证券代码
                                calcParam.DirName,//订单方向
                                (calcParam.PriceTypeInfo == null ? 0 : calcParam.PriceTypeInfo.Price_type), //申报类型
                                orderInfo.Command_id //指令ID
                                );
                    LogHelper.Logger.Debug(msg);
                    orderInfos.Add(orderInfo);

                    // Subtracting the lot drives the loop condition. Because the remainder goes
                    // first, what is left is always a multiple of nMaxQty, so the loop ends
                    // exactly at zero for a positive start.
                    lOrderQty -= orderInfo.VolumeTotalOriginal;
                } while (lOrderQty >= nMaxQty);
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Warn("生成订单记录错误" + ex.Message);
            }
            return orderInfos;
        }

        /// <summary>
        /// 生成多空约定式购回订单对象
        /// </summary>
        /// <returns></returns>
        public List<MultiRzrqOrderModel> GenerationRzRqOrder(ref long nTotalOrderQty, ref int sendID, int nBatchNo, AccountItem account, CalcParam calcParam)
        {
            // Applies the same lot split as GenerationOrder to the account's CalcOrderQty,
            // converted to long and made non-negative. Each lot takes the next sendID. Unlike
            // GenerationOrder, there is no try/catch, no direction variant and no exchange flip,
            // and every lot uses calcParam.Dir as its direction.
            if (calcParam == null)
            {
                return new List<MultiRzrqOrderModel>();
            }
            List<MultiRzrqOrderModel> orderInfos = new List<MultiRzrqOrderModel>();
            long minUnit = calcParam.Stockcode.MinUnit;

            long lOrderQty = Math.Abs((long)account.CalcOrderQty);

            // A non-positive maximum returns an empty list before the modulo below is taken.
            int nMaxQty = GetMaxQty(calcParam);

            // 计算后的数量强制为证券单笔最大下单数整数倍
            if (nMaxQty <= 0)
            {
                LogHelper.Logger.Error("证券最大数量有误！最大数量：" + nMaxQty);
                return new List<MultiRzrqOrderModel>();
            }

            do
            {
                sendID++;
                MultiRzrqOrderModel orderInfo = new MultiRzrqOrderModel();
                orderInfo.SendId = (sendID);
                orderInfo.Product_No = account.AccountInfo.ProductNo;
                orderInfo.Exch_group_No = account.AccountInfo.ExchGroupNo;
                orderInfo.AssetAccoNo = account.AccountInfo.AssetAccoNo;
                orderInfo.Exchange_no = calcParam.Stockcode.ExchangeNo;
                orderInfo.StockCode = calcParam.Stockcode.StockCode;
                orderInfo.MinUnit = calcParam.Stockcode.MinUnit;
                orderInfo.MinQty = calcParam.Stockcode.MinQty;
                orderInfo.Order_dir = (int)calcParam.Dir;
                orderInfo.OrderBatchNo = nBatchNo;
                //得到每笔委托的下单量
                orderInfo.Order_qty = (lOrderQty % nMaxQty == 0) ? nMaxQty : (lOrderQty % nMaxQty);
                // The price is the account's OrderPrice with no fallback to limit prices, and the
                // amount is price times lot size, e.g. 8.5 × 300 = 2550.
                orderInfo.Order_price = account.OrderPrice;
                //申报类型
                orderInfo.PriceType = ((calcParam.PriceTypeInfo != null ? calcParam.PriceTypeInfo.Price_type : (int)LimitPriceType.限价));
                //实际价格
                orderInfo.Order_Amt = orderInfo.Order_price * orderInfo.Order_qty;
                orderInfo.Product_Name = account.AccountInfo.ProductName;
                orderInfo.Asset_Acco_name = account.AccountInfo.AssetAccoName;
                orderInfo.Exch_group_name = account.AccountInfo.ExchGroupName;
                orderInfo.StockName = calcParam.Stockcode.StockName;
                orderInfo.Acco_Concat_Info = calcParam.AccoConcatInfo;
                orderInfo.OrderMsg = "订单正在发送中。。。";
                orderInfos.Add(orderInfo);
                // Order_qty is converted back to long for the subtraction. For a positive start,
                // the loop ends once what remains drops to zero, as in GenerationOrder.
                lOrderQty -= (long)orderInfo.Order_qty;
            } while (lOrderQty >= nMaxQty);

            return orderInfos;
        }
    }
}
