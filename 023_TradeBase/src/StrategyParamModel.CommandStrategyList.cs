/*
 * Turns the accounts selected for one stock into strategy entities and collects them in
 * ConfirmList. It first checks the inputs, that some strategy type is visible, the strategy and
 * order batch numbers, the relative limit inputs and the strategy parameters. Next it sets each
 * account's overall participation rate per trade direction and builds the command and algo-number
 * strings. Then it checks the fixed quantity and fixed ratio settings. Last it calls
 * GenerationCommandStrategyInfo for each account, and a second time for the other market when that
 * applies. Any failure returns false, some with errorMsg set and some through Alert only.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.ClientPlugin;
using System.Collections.Generic;
using System.Linq;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// 生成策略实体
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        public bool GenerationCommandStrategyInfos(IList<AccountItem> accounts, CalcParam calcParam, ref List<StrategyInfo> ConfirmList, ref string errorMsg)
        {
            // Null accounts or calcParam return false without setting errorMsg.
            if (accounts == null || calcParam == null)
            {
                return false;
            }
            if (ConfirmList == null)
            {
                // An existing list is kept and appended to, so entries already in it also count in
                // the final emptiness check.
                ConfirmList = new List<StrategyInfo>();
            }
            // At least one strategy type flag must be visible, otherwise no strategy type is
            // assigned.
            if (!TWAPVisiable && !DMAVisiable && !PercentVisiable && !PxInlineVisiable && !SniperVisiable && !VWAPVisiable && !VWAPPlusVisiable && !vwapplusVisiable && !IcebergVisiable && !TWAP3Visiable && !VWAP3Visiable && !AutoTradeVisiable && !TWAPPlusVisiable && !TWAPPlus3Visiable && !VWAPPlus3Visiable && !VolumeInline3Visiable && !Scaling3Visiable && !SmartTWAP3Visiable && !SmartVWAP3Visiable && !SmartVolumeInline3Visiable && !Dynamic3Visiable && !Iceberg3Visiable && !Sniper3Visiable && !QMOO3Visiable && !QMOC3Visiable && !PegTVisiable)
            {
                errorMsg = "未分配策略类型,无法下达策略，请分配策略类型后在操作";
                return false;
            }
            var _units = "";
            // One strategy batch and one order batch are shared by every main-market order built
            // below; a value of 0 is treated as failure.
            int sbatch = CommomDC.Ins.GetBizBatchNo(BizNoType.Strategy);  //获取一组策略批号
            if (sbatch == 0)
            {
                errorMsg = "策略批号失败";
                return false;
            }
            int obatch = CommomDC.Ins.GetBizBatchNo(BizNoType.Order);
            if (obatch == 0)
            {
                errorMsg = "获取订单批号失败";
                return false;
            }
            //如果通用限价有值的话，再去验证是否选中
            if (GeneralRelativePriceLimitVisiablity && SelectedGeneralLimit != null)
            {
                if (SelectedGeneralLimitOffset == null)
                {
                    errorMsg = "请选择相对限价偏移！";
                    return false;
                }
                if (!GeneralOffsetValue.HasValue)
                {
                    errorMsg = "请输入偏移量！";
                    return false;
                }
            }

            // Fills _units for the stock's exchange, which is later passed to every generated
            // order.
            if (!GetStrategyParam(calcParam.Stockcode.ExchangeNo, ref errorMsg, ref _units))
            {
                return false;
            }

            //策略参数最后刷新一遍
            ConfigCenter.Instance.ReflashConfig(ConfigType.StrategyParam);

            double singlePrice = 0; //策略单笔价格
            calcParam.AccountsString = calcParam.GetAccountsInfo(accounts);

            // Deferred query: only selected accounts with CalcOrderQty above zero, a null quantity
            // excluded, and StockCodeNo is reassigned each time the query is enumerated.
            IEnumerable<AccountItem> selectedaccount = accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0).Select(p =>
            {
                p.StockCodeNo = calcParam.Stockcode.CodeNo;
                return p;
            });

            //港股通分配策略及订单批号
            int sbatchOther = 0; //另一市场策略批号
            int obatchOther = 0; //另一市场订单批号
            // Other-market batch numbers are reserved only when some selected account has
            // OtherExchQty above zero; otherwise both stay 0.
            if (selectedaccount.Where(p => p.OtherExchQty > 0) != null && selectedaccount.Where(p => p.OtherExchQty > 0).Count() != 0)
            {
                sbatchOther = CommomDC.Ins.GetBizBatchNo(BizNoType.Strategy);  //获取一组策略批号
                if (sbatchOther == 0)
                {
                    errorMsg = "获取港股通（另一市场）策略批号失败";
                    return false;
                }
                obatchOther = CommomDC.Ins.GetBizBatchNo(BizNoType.Order);  //获取一组订单批号
                if (obatchOther == 0)
                {
                    errorMsg = "获取港股通（另一市场）订单批号失败";
                    return false;
                }
            }

            #region 平均分布分配数量-堕性
            //主市场香港通总数计算
            long? totalOrderQty = selectedaccount == null ? 0 : selectedaccount.Sum(t => t.CalcOrderQty);
            // findEntrust and noSwitch are passed by reference and carried over between accounts
            // and directions.
            bool findEntrust = true;
            bool? noSwitch = false;
            foreach (var item in selectedaccount)
            {
                //分开计算市场占比
                var anotherOrderqty = (long)(selectedaccount == null ? 0 : selectedaccount.Where(p => p.Direction == item.Direction).Sum(t => t.CalcOrderQty));
                bool sin = item.OtherExchQty > 0;
                try
                {
                    // Rates are recomputed for the whole direction group once per account in it,
                    // and a false result aborts the method.
                    if (!GetDiffParticipationRate(selectedaccount.Where(p => p.Direction == item.Direction), (long)anotherOrderqty, ref findEntrust, ref noSwitch, false))
                    {
                        return false;
                    }
                    if (sin)
                    {
                        // For the other market only accounts with OtherExchQty count; the result
                        // of this call is ignored and it starts from its own find flag.
                        anotherOrderqty = (long)(selectedaccount == null ? 0 : selectedaccount.Where(p => p.Direction == item.Direction && p.OtherExchQty > 0).Sum(t => t.OtherExchQty));
                        bool findOtherEntrust = false;
                        GetDiffParticipationRate(selectedaccount.Where(p => p.Direction == item.Direction && p.OtherExchQty > 0), (long)anotherOrderqty, ref findOtherEntrust, ref noSwitch, true);
                    }
                }
                catch (System.Exception ex)
                {
                    Alert("市场占比分配存在问题！");
                    LogHelper.Logger.Error("市场占比分配错误！" + ex.ToString());
                    return false;
                }

                //公平交易是使用的账户参与比例来计算，多少手数
                if (OnceFairTrade || FairTrade)
                {
                    // Fair trade sums the group's single rates, e.g. 0.05 and 0.03 give 0.08;
                    // otherwise the first account's rate is used.
                    item.AllParticipationRate = selectedaccount.Where(p => p.Direction == item.Direction).Sum(p => p.SingleParticipationRate);
                    if (sin)
                    {
                        item.AllOtherExchParticipationRate = selectedaccount.Where(p => p.Direction == item.Direction).Sum(p => p.SingleOtherExchParticipationRate);
                    }

                }
                else
                {
                    // FirstOrDefault cannot be null here because the current item itself matches
                    // the direction.
                    item.AllParticipationRate = selectedaccount.Where(p => p.Direction == item.Direction).FirstOrDefault().SingleParticipationRate;
                    if (sin)
                    {
                        item.AllOtherExchParticipationRate = selectedaccount.Where(p => p.Direction == item.Direction).FirstOrDefault().SingleOtherExchParticipationRate;
                    }
                }
            }
            #endregion

            #region 获取框线批次
            var iceBatch = "";
            var iceSequence = "";
            // Smallest order quantity among selected accounts, used by both checks below; it is
            // null when no account is selected.
            var minOrdQty = selectedaccount.Where(p => p.CalcOrderQty != 0 && p.CalcOrderQty != null).Min(p => p.CalcOrderQty);
            try
            {
                // Distinct CommandIDs joined with a pipe, e.g. "A|B"; any exception is swallowed
                // and leaves the strings empty.
                iceBatch = string.Join("|", selectedaccount.Select(o => o.CommandID).Distinct());
                var iceNum = selectedaccount?.Select(p => p.CalcAlgoNumber).Distinct();
                if (iceNum != null && iceNum.Count() > 0)
                {
                    iceSequence = string.Join("|", iceNum);
                }
            }
            catch
            {

            }
            #endregion

            #region 前置数据校验 单笔固定数量 顺序数量固定比例
            if (FixedValueVisiable)
            {
                long? fixedVal = FixedValue == null ? null : (long?)FixedValue;
                // A null fixed value makes the comparison false, so only a set value larger than
                // the smallest account quantity is rejected.
                if (fixedVal > minOrdQty && fixedVal != null)
                {
                    this.Alert("单笔数量不能大于策略数量");
                    return false;
                }
            }

            if (FixedRatioVisiable)
            {
                //顺序数量不能太小
                var amt = FixedRatio * minOrdQty;
                var min = 100;
                if ((amt / min) < (double)CodeMinQty || FixedRatio == null)
                {
                    this.Alert("固定比例*订单数量不能小于每手最小股数");
                    return false;
                }
            }
            #endregion

            bool isAnotherCompleted = true; //另一市场选择公允执行出来的
            foreach (var item in selectedaccount)
            {
                bool find = true;
                // The account's OrderPrice becomes the reference price only for quantity types 2
                // and 10; all other types send 0.
                if ((StrategyExecBroker != null && StrategyExecBroker.strategy_exec_broker == "citic" && PriceType != null && PriceType.Qty_type == 2) || (PriceType != null && (PriceType.Qty_type == 2 || PriceType.Qty_type == 10)))
                {
                    singlePrice = (double)item.OrderPrice;
                }
                else
                {
                    singlePrice = 0;  //参考价为0
                }
                // Limit-only types need a positive price, taken as anything from 0.00001 up.
                if (singlePrice < 0.00001 && PriceType != null && (PriceType.Qty_type == 2 || PriceType.Qty_type == 10))
                {
                    errorMsg = "当前价格类型仅支持限价策略，求输入价格或修改价格类型";
                    return false;
                }
                // The main-market order uses the shared batches and false for the other-market
                // flag; find tells whether an order should be sent.
                var order = GenerationCommandStrategyInfo(calcParam, _units, sbatch, obatch, singlePrice, (long)item.CalcOrderQty, item, false, ref isAnotherCompleted, ref find, iceBatch, iceSequence);
                if (order == null)
                {
                    // A null result aborts, but orders added for earlier accounts stay in
                    // ConfirmList.
                    return false;
                }
                if (find)
                {
                    ConfirmList.Add(order); //收集以便后续依次下达

                    #region 港股通下达第二个市场
                    // The second-market order is built only for quantity type 21, direction 2 and
                    // a positive OtherExchQty, using the other batch numbers.
                    if (calcParam.QtyTypeInfo.Qty_type == 21 && item.Direction == 2 && item.OtherExchQty > 0)
                    {
                        var orderOther = GenerationCommandStrategyInfo(calcParam, _units, sbatchOther, obatchOther, singlePrice, (long)item.OtherExchQty, item, true, ref isAnotherCompleted, ref find, iceBatch, iceSequence);

                        if (orderOther == null)
                        {
                            return false;
                        }
                        // The main order is already added; only this account's second-market order
                        // is skipped.
                        if (!find)
                        {
                            LogHelper.Logger.Warn("没有选择备用算法，不生成策略！");
                            continue;
                        }
                        ConfirmList.Add(orderOther);
                    }
                    #endregion

                }


            }

            // Fails when no entity was collected, logging the selected count, total quantity and
            // volume input.
            if (ConfirmList.Count == 0)
            {
                LogHelper.Logger.Error("选中的账户数量：" + accounts.Where(p => p.IsSelect).Count() + "，计算的总订单数量：" + totalOrderQty + "输入的数量参数为：" + calcParam.Volume);
                errorMsg = "没有可下单的账户";
                return false;   //未生成任何策略实体不下达策略
            }
            return true;
        }
    }
}
