/*
 * Turns a set of selected orders into strategy records ready to send, after checking that an
 * algorithm type is chosen, loading the strategy parameters and validating market participation
 * limits. Orders are handled one command batch at a time. Each batch gets its own strategy and
 * challenger batch numbers, runs the per-product and per-stock participation checks, the per-order
 * participation allocation and the fixed-quantity check, and then builds one StrategyInfo per
 * order of that batch. Participation prompts are raised only while the first batch is handled, and
 * any rejection or cancelled confirmation ends the whole call with false. Some failures set
 * errorMsg; others show a message box and leave errorMsg unchanged.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.GroupTrade;
using WELVAVEX.Client.DataCenter.DC;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Util;

namespace TradeBase
{
    /// <summary>
    /// 策略参数
    /// </summary>
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// 生成投资策略列表
        /// </summary>
        /// <param name="orderList"></param>
        /// <param name="confirmList"></param>
        /// <param name="errorMsg"></param>
        public bool GenerationStrategyInfos(List<OrderInfo> orderList, ref List<StrategyInfo> confirmList, ref string errorMsg)
        {
            // A list passed in is kept and appended to, so entries already in it also count toward
            // the final empty-list check.
            if (confirmList == null) { confirmList = new List<StrategyInfo>(); }
            //检查算法设置是否可以投资,判断是否选择了算法
            if (!TWAPVisiable && !DMAVisiable && !PercentVisiable && !PxInlineVisiable && !SniperVisiable && !VWAPVisiable && !VWAPPlusVisiable&&!vwapplusVisiable
                &&!IcebergVisiable && !TWAP3Visiable && !VWAP3Visiable && !AutoTradeVisiable
                && !TWAPPlusVisiable && !TWAPPlus3Visiable && !VWAPPlus3Visiable && !VolumeInline3Visiable
                && !Scaling3Visiable && !SmartTWAP3Visiable && !SmartVWAP3Visiable && !SmartVolumeInline3Visiable
                && !Dynamic3Visiable && !Iceberg3Visiable && !Sniper3Visiable && !QMOO3Visiable && !QMOC3Visiable && !PegTVisiable)
            {
                errorMsg = "未分配策略类型,无法下达策略，请分配策略类型后在操作";
                return false;
            }

            //拆分交易员
            string operators = "";
            // Uses the largest exchange number among the orders and needs a non-empty list,
            // because Max throws on an empty sequence; GetStrategyParam fills operators, and on
            // false its errorMsg is passed back as it stands.
            if (!GetStrategyParam(orderList.Max(p => p.Exchange_no),ref errorMsg, ref operators))
            {
                return false;
            }

            // Reloads the runtime-parameter configuration before batch numbers are requested and
            // records are built.
            ConfigCenter.Instance.ReflashConfig(ConfigType.运行参数);
            string commandId = "";//算法指令号
            string orderIds = "";//策略订单号

            try
            {
                // Joins the distinct command ids and batch numbers with "|" to form one value
                // shared by every generated record; if building them throws, both keep their
                // initial values.
                commandId = string.Join("|", orderList.Select(o => o.Command_id).Distinct());
                orderIds = string.Join("|", orderList.Select(o => o.Command_Batch_no).Distinct());
            }
            catch { }

            ConfigCenter.Instance.ReflashConfig(ConfigType.运行参数);
            // Every distinct command batch number becomes one pass of the loop below, in the order
            // the batch numbers first appear in the list.
            IEnumerable<int> commandBatchNoList = orderList.Select(o => o.Command_Batch_no).Distinct();
            var lastOrderIdIsFirst = true;
            bool? confirmResult = false;
            foreach (var batchNo in commandBatchNoList)
            {
                // True only for the first batch number, so the participation prompts below fire at
                // most once rather than once per batch.
                lastOrderIdIsFirst = batchNo == commandBatchNoList.FirstOrDefault() ? true : false;
                // Each batch asks for a new strategy batch number and a new challenger batch
                // number; a returned 0 is treated as failure and aborts the whole call.
                var biztBatchNo = WELVAVEX.Client.DataCenter.DC.CommomDC.Ins.GetBizBatchNo(BizNoType.TradingStrategyBatchNo);
                if (biztBatchNo == 0)
                {
                    errorMsg = "策略批号失败";
                    return false;
                }
                var challengerBatchNo = WELVAVEX.Client.DataCenter.DC.CommomDC.Ins.GetBizBatchNo(BizNoType.TradingStrategyChallengerBatchNo);
                if (challengerBatchNo == 0)
                {
                    errorMsg = "获取订单批号失败";
                    return false;
                }

                bool isLast = false;//是否最后一个标的证券
                bool isParticiError = false;
                string stocknames = "";
                int orderCount = 0;
                int productCount = 0;
                #region 账户市场占比设置
                if (MinParticipationRate != 0)
                {
                    //算法类型准备
                    foreach (var order in orderList)
                    {
                        // The prompt waits for the last order of the list, so stocknames can first
                        // collect every offending stock; orderCount and productCount end up
                        // holding the values of the last offending group.
                        isLast = order == orderList.LastOrDefault() && lastOrderIdIsFirst;
                        var orderGroup = orderList.Where(p => p.StockCode == order.StockCode
                                                    && p.Exchange_no == order.Exchange_no
                                                    && p.Direction == order.Direction);
                        //自动校验市场占比，展示表格数据，可取消，不下发
                        if ((ParticipationRate / orderGroup.GroupBy(p => p.Product_No).Count() > MinParticipationRate && (OnceFairTrade || FairTrade) ||
                                ParticipationRate * orderGroup.Count() > MinParticipationRate * orderGroup.GroupBy(p => p.Product_No).Count() && NoneFairTrade)
                               ) //单账户市场占比提示
                        {
                            isParticiError = true;//判断是否提示
                            orderCount = orderGroup.Count();
                            productCount = orderGroup.GroupBy(p => p.Product_No).Count();

                            //获取有问题的数据
                            if (!stocknames.Contains(order.StockName)) { stocknames += order.StockName + ","; }
                        }
                        //取消则不展示提示框，直接退出判断
                        if (isLast && isParticiError)
                        {
                            var aa1 = ParticipationRate;
                            string errors = "当前单产品市场占比上限为：" + MinParticipationRate + "%（总" + MinParticipationRate * productCount + "%），与总计算值：" + aa1 * orderCount + "%不符，请重新输入参数，不符合市场占比条件的证券名称有：" + stocknames;
                            if (OnceFairTrade || FairTrade)
                            {
                                errors = "当前单产品市场占比上限为：" + MinParticipationRate + "%（总" + MinParticipationRate * productCount + "%），与总计算值：" + ParticipationRate + "%不符，请确认是否按照单产品市场占比上限："+ MinParticipationRate 
                               + "%下发，确认后按照单产品市场占比上限，取消则回交易端界面重新输入参数，不符合市场占比条件的证券名称有：" + stocknames;
                            }
                            // With no fair trade, a limit breach is a hard stop; the fair modes
                            // instead let the user confirm sending at the per-product cap.
                            if (NoneFairTrade)//不提示
                            {
                                AlertWarning(errors, "市场占比确认", 13);
                                return false;
                            }
                            else
                            {
                                isLast = false;
                                confirmResult = Confirm(errors, "市场占比确认", WELVAVEX.Client.Commom.EventArgs.CreateMessageBoxEventArg.DefaultButtonFocus.Cancel);

                                // Only an explicit false aborts; because confirmResult is a
                                // nullable bool, a null answer lets processing continue.
                                if (confirmResult == false)//取消时退出策略下发 
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region 证券市场占比设置
                if (MinParticipationStockRate != 0)
                {
                    //按证券号分组
                    var stockgroups = orderList.GroupBy(p => p.StockCodeNo);
                    foreach (var stockgroup in stockgroups)
                    {
                        bool ispartic = false;
                        var scode = stockgroup.FirstOrDefault().StockCodeNo;
                        var stockname = stockgroup.FirstOrDefault().StockName;
                        var code = stockgroup.FirstOrDefault().StockCode;
                        var necount = stockgroup.Count();
                        //已经存在的策略订单
                        double exitpartic = WELVAVEX.Client.DataCenter.DC.StrategyDC.Ins.GetTradingStrategyParRate(scode);

                        isLast = lastOrderIdIsFirst;
                        // Example: limit 20, existing 5, rate 10, two orders: the fair test is 10
                        // > 15 (false) and the non-fair test is 20 > 15 (true), so only the
                        // non-fair case is flagged.
                        if (ParticipationRate > (MinParticipationStockRate - exitpartic) && (OnceFairTrade || FairTrade) ||
                            ParticipationRate * necount > (MinParticipationStockRate - exitpartic) && NoneFairTrade)
                        {
                            ispartic = true;
                        }
                        if (isLast && ispartic)
                        {
                            var nowpartici = ParticipationRate;
                            string error = "[" + code + "]" + stockname + "当前单证券市场占比上限为：" + MinParticipationStockRate + "%（总" + MinParticipationStockRate + "%,其它在途算法市场占比" + exitpartic + "%），与总计算值：" + nowpartici * necount + "%不符，请重新输入参数";
                            if ((OnceFairTrade || FairTrade) && MinParticipationStockRate - exitpartic > 0)
                            {
                                error = "[" + code + "]" + stockname + "当前单证券市场占比上限为：" + MinParticipationStockRate + "%（总" + MinParticipationStockRate + "%,其它在途算法市场占比" + exitpartic + "%），与总计算值：" + ParticipationRate + "%不符，请确认是否按照单证券市场占比上限：" + MinParticipationStockRate + "%下发，确认后按照单证券市场占比上限，取消则回交易端界面重新输入参数";
                            }
                            // When nothing is left under the stock limit, even the fair modes
                            // cannot confirm, so the call stops.
                            if (NoneFairTrade || MinParticipationStockRate - exitpartic <= 0)//直接退出
                            {
                                AlertWarning(error, "市场占比确认", 13);
                                return false;
                            }
                            else
                            {
                                isLast = false;
                                confirmResult = Confirm(error, "市场占比确认", WELVAVEX.Client.Commom.EventArgs.CreateMessageBoxEventArg.DefaultButtonFocus.Cancel);
                                if (confirmResult == false) //取消时退出策略下发 
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region 时间过滤和时长计算
                foreach (var order in orderList)
                {
                    #region 市场占比
                    // This runs over every order in the list, not only the orders of the current
                    // batch.
                    var count1 = orderList.GroupBy(p => p.StockCodeNo).Count();
                    var count2 = orderList.Count();
                    var order_participation = orderList.Where(p => p.StockCode == order.StockCode
                                                                && p.Exchange_no == order.Exchange_no
                                                                && p.Direction == order.Direction).Sum(o => o.VolumeTotalOriginal);

                    try
                    {
                        // GetDiffParticipationRate receives the same stock/exchange/direction
                        // group with its total volume, the order count and the distinct-stock
                        // count, and shares isLast, stocknames and confirmResult through ref; a
                        // false result or any exception aborts the call.
                        if (!GetDiffParticipationRate(orderList.Where(p => p.StockCode == order.StockCode
                                                                        && p.Exchange_no == order.Exchange_no
                                                                        && p.Direction == order.Direction), order_participation, count2, count1, ref isLast, ref stocknames, ref confirmResult))
                        {
                            return false;
                        }
                    }
                    catch (Exception ETT)
                    {
                        Alert("市场占比分配存在问题！");
                        LogHelper.Logger.Error("市场占比分配错误！" + ETT.ToString());
                        return false;
                    }
                    // In a fair mode an order's total rate is the sum of SingleParticipationRate
                    // over its stock/batch/exchange/direction group as it stands after the
                    // allocation call; otherwise it is the first group member's single rate.
                    if (OnceFairTrade || FairTrade)
                    {
                        order.AllParticipationRate = orderList.Where(p => p.StockCode == order.StockCode
                                                                && p.Command_Batch_no == order.Command_Batch_no
                                                                && p.Exchange_no == order.Exchange_no
                                                                && p.Direction == order.Direction).Sum(p => p.SingleParticipationRate);
                    }
                    else
                    {
                        order.AllParticipationRate = orderList.Where(p => p.StockCode == order.StockCode
                                                                && p.Command_Batch_no == order.Command_Batch_no
                                                                && p.Exchange_no == order.Exchange_no
                                                                && p.Direction == order.Direction).FirstOrDefault().SingleParticipationRate;
                    }


                    #endregion
                }

                //策略固定数量处理
                var qyt = orderList.Where(p => p.VolumeTotalOriginal != 0).Min(p => p.VolumeTotalOriginal);//计算出可用的最小量
                if (FixedValueVisiable)
                {
                    if (FixedValue > qyt)
                    {
                        Alert("单笔数量不能大于策略数量");
                        return false;
                    }
                }
                #endregion

                // isrepeat starts as true for each batch and is passed by ref through every
                // GenerationStrategyInfo call of that batch, so one call can change what later
                // calls see.
                var isrepeat = true;

                foreach (var item in orderList)
                {
                    // confirm is reset for each order; GenerationStrategyInfo can clear it to
                    // leave that order's record out of the list without stopping the call.
                    bool confirm = true;
                    if (item.Command_Batch_no != batchNo)
                    {
                        continue;
                    }
                    var ss = GenerationStrategyInfo(item, operators, biztBatchNo, challengerBatchNo, ref isrepeat, ref confirm, commandId, orderIds);
                    // A null record means generation failed for this order, and the whole call
                    // ends, leaving records already added for earlier orders in the list.
                    if (ss == null)
                    {
                        return false;
                    }
                    if (confirm)
                    {
                        confirmList.Add(ss);
                    }
                    
                }
            }


            // Fails when no record was produced, for example when every order's confirm flag came
            // back false.
            if (confirmList.Count == 0)
            {
                errorMsg = "没有可下单的账户";
                return false;
            }
            return true;
        }
    }
}
