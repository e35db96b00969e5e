/*
 * Builds the strategy records for the selected accounts of one instrument and appends them to
 * ConfirmList for confirmation. It first checks that an algorithm type is assigned, gets strategy
 * and order batch numbers from CommomDC, validates the price-limit and date inputs, and loads the
 * parameters through GetStrategyParam. It then sets participation rates per direction with
 * GetDiffParticipationRate and checks the split-order settings against the smallest account
 * quantity. Finally it calls GenerationStrategyInfo once or twice per account and tags Dir by the
 * buy and sell modes. The first failure stops the run and returns false, through errorMsg or an
 * Alert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;

using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract.IService;
using WELVAVEX.Client.DataCenter.Model;
using Spire.Xls;
using System.Data;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.ClientPlugin;
using DateUtil = WELVAVEX.Client.DataCenter.DateUtil;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// Returns true only when at least one record is in ConfirmList. Existing entries are kept
        /// and new ones are appended, so the final count check also counts anything passed in. A
        /// null ConfirmList is replaced with a new list, and null accounts or calcParam return
        /// false with errorMsg left untouched.
        /// </summary>
        public bool GenerationStrategyInfos(IList<AccountItem> accounts, CalcParam calcParam, ref List<StrategyInfo> ConfirmList, ref string errorMsg, int buyDir = 0, int sellDir = 0)
        {
            if (accounts == null || calcParam == null)
            {
                return false;
            }

            if (ConfirmList == null)
            {
                ConfirmList = new List<StrategyInfo>();
            }

            // When every algorithm visibility flag is false, no strategy type has been assigned,
            // so nothing can be placed.
            if (!TWAPVisiable && !DMAVisiable && !PercentVisiable && !PxInlineVisiable && !SniperVisiable && !VWAPVisiable
                && !VWAPPlusVisiable && !vwapplusVisiable && !IcebergVisiable && !TWAP3Visiable && !VWAP3Visiable && !AutoTradeVisiable && !TWAPPlusVisiable
                && !TWAPPlus3Visiable && !VWAPPlus3Visiable && !VolumeInline3Visiable && !Scaling3Visiable && !SmartTWAP3Visiable && !SmartVWAP3Visiable
                && !SmartVolumeInline3Visiable && !Dynamic3Visiable && !Iceberg3Visiable && !Sniper3Visiable && !QMOO3Visiable && !QMOC3Visiable && !PegTVisiable)
            {
                errorMsg = "未分配策略类型,无法下达策略，请分配策略类型后在操作";
                return false;
            }

            var batch = "";
            // GetBizBatchNo is treated as failed when it returns 0. The strategy and order numbers
            // are shared by every record built below for the main market.
            var stratBizBatchno = CommomDC.Ins.GetBizBatchNo(BizNoType.Strategy);
            if (stratBizBatchno == 0)//策略批号
            {
                errorMsg = "策略批号失败";
                return false;
            }
            var ordersBizBatchno = CommomDC.Ins.GetBizBatchNo(BizNoType.SingleOrder);
            if (ordersBizBatchno == 0)//订单批号
            {
                errorMsg = "获取订单批号失败";
                return false;
            }
            double price;

            // A relative price limit needs both an offset type and an offset value before any
            // record is built.
            if (GeneralRelativePriceLimitVisiablity && null != SelectedGeneralLimit)
            {
                if (null == SelectedGeneralLimitOffset)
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
            // Only the date part of EndDate is compared. A command that ends before the strategy
            // end date is rejected.
            if (EffectDateVisi == Visibility.Visible && calcParam.IsCommandTrade)
            {
                var enddate = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day);
                if (calcParam.CommandEndDate < enddate)
                {
                    errorMsg = "策略有效日期必须小于指令有效时间！";
                    return false;
                }
            }
            // GetStrategyParam fills batch, which is passed into every GenerationStrategyInfo
            // call.
            if (!GetStrategyParam(calcParam.Stockcode.ExchangeNo, ref errorMsg, ref batch))
            {
                return false;
            }
            ConfigCenter.Instance.ReflashConfig(ConfigType.P_LimitPrice);
            price = 0;
            calcParam.AccountsString = calcParam.GetAccountsInfo(accounts);
            // The query is deferred, so every later use re-runs the filter and sets StockCodeNo
            // again. A null CalcOrderQty fails the > 0 test and drops the account.
            var accountList = accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0 && p.CalcOrderQty != null).Select(p => { p.StockCodeNo = calcParam.Stockcode.CodeNo; return p; });
            // 通过市场分配默认比例
            int stratBizBatchno1 = 0;
            int ordersBizBatchno1 = 0;
            if (accountList.Where(p => p.OtherExchQty > 0) != null)
            {
                // A second pair of batch numbers is fetched only when some selected account has
                // OtherExchQty above 0. Those numbers are used only for the other-market records
                // built at the end of the loop.
                if (accountList.Where(p => p.OtherExchQty > 0).Count() != 0)
                {
                    stratBizBatchno1 = CommomDC.Ins.GetBizBatchNo(BizNoType.Strategy);
                    if (stratBizBatchno1 == 0)//策略批号
                    {
                        errorMsg = "获取港股通（另一市场）策略批号失败";
                        return false;
                    }
                    ordersBizBatchno1 = CommomDC.Ins.GetBizBatchNo(BizNoType.SingleOrder);
                    if (ordersBizBatchno1 == 0)//订单批号
                    {
                        errorMsg = "获取港股通（另一市场）订单批号失败";
                        return false;
                    }
                }
            }


            // The total requested quantity is used only in the log written when no record is
            // produced.
            long? qtyStrategy = accountList?.Sum(t => t.CalcOrderQty) ?? 0;

            // 通过市场占比分配默认比例

            // 首次
            bool b = true;
            // b and result are passed by ref on every call, so state set while handling one
            // account carries over to the next accounts.
            bool? result = false;
            foreach (var item in accountList)
            {
                // This sums CalcOrderQty over accounts with the same direction. For example, buy
                // accounts with 300 and 700 give 1000 for both.
                var otherOtherExchQty = accountList?.Where(p => p.Direction == item.Direction).Sum(t => t.CalcOrderQty);
                bool isAccountItem = item.OtherExchQty > 0;
                try

                {
                    // The first call covers the whole direction group. The second call, only for
                    // accounts with other-market quantity, starts with b1 false and passes true as
                    // the extra argument.
                    if (!GetDiffParticipationRate(accountList.Where(p => p.Direction == item.Direction), (long)otherOtherExchQty, ref b, ref result))
                    {
                        return false;
                    }
                    if (isAccountItem)
                    {
                        otherOtherExchQty = (long?)(accountList?.Where(p => p.Direction == item.Direction && p.OtherExchQty > 0)?.Sum(t => t.OtherExchQty) ?? 0);
                        bool b1 = false;
                        // 二次
                        GetDiffParticipationRate(accountList.Where(p => p.Direction == item.Direction && p.OtherExchQty > 0), (long)otherOtherExchQty, ref b1, ref result, true);
                    }

                }
                catch (Exception ex)
                {
                    // Any exception in rate allocation alerts the user, logs the details and
                    // aborts the whole run.
                    Alert("市场占比分配存在问题！");
                    LogHelper.Logger.Error("市场占比分配错误！" + ex.ToString());
                    return false;
                }


                // 是否全部分配
                if (OnceFairTrade || FairTrade)
                {
                    // Under fair trade the group total is the sum of single rates, so rates of 0.1
                    // and 0.2 give 0.3. Otherwise the first account's rate in that direction is
                    // used, which gives 0.1 here.
                    item.AllParticipationRate = accountList.Where(p => p.Direction == item.Direction).Sum(p => p.SingleParticipationRate);
                    if (isAccountItem)
                    {
                        item.AllOtherExchParticipationRate = accountList.Where(p => p.Direction == item.Direction).Sum(p => p.SingleOtherExchParticipationRate);
                    }
                }
                else
                {
                    item.AllParticipationRate = accountList.Where(p => p.Direction == item.Direction).FirstOrDefault().SingleParticipationRate;
                    if (isAccountItem)
                    {
                        item.AllOtherExchParticipationRate = accountList.Where(p => p.Direction == item.Direction).FirstOrDefault().SingleOtherExchParticipationRate;
                    }
                }

            }




            var oldCounterOrderNos = "";
            var oldCommID = "";
            #region  修改时添加母订单
            // Despite its name, this holds the smallest CalcOrderQty among the selected accounts.
            // Min skips nulls, and the value is used by both split checks below.
            long? oldCounterOrderNo = accountList.Where(p => p.CalcOrderQty != 0 || p.CalcOrderQty == null).Min(p => p.CalcOrderQty);
            try
            {
                // These pipe-joined command IDs and GDAccountCount values go to every record. An
                // exception is swallowed and leaves the strings empty.
                oldCounterOrderNos = String.Join("|", accountList.Select(o => o.CommandID).Distinct());
                var strings = accountList?.Select(o => o.GDAccountCount)?.Distinct();
                if (strings != null && strings.Count() > 0)
                    oldCommID = String.Join("|", strings);
            }
            catch
            {
            }
            #endregion
            // A fixed split size larger than the smallest account quantity is rejected. For
            // example, 500 against 300 fails. A null FixedValue makes the comparison false, so it
            // passes.
            if (FixedValueVisiable) // 数量拆单
            {
                long? num = FixedValue == null ? null : (long?)FixedValue;
                var min = oldCounterOrderNo;
                if (num > min)
                {
                    Alert("单笔数量不能大于策略数量");
                    return false;
                }
            }
            // The ratio is a percentage of the smallest quantity. For example, a ratio of 10 on
            // 500 gives 50, which is rejected when CodeMinQty is 100. A null FixedRatio is always
            // rejected.
            if (FixedRatioVisiable)  // 比例拆单
            {
                double? cus = FixedRatio;
                double? def = (double?)oldCounterOrderNo;
                double? count = cus * def;
                double buy = 100;
                double? result1 = count / buy;
                if (result1 < (double)CodeMinQty || FixedRatio == null)
                {
                    Alert("固定比例*订单数量不能小于每手最小股数");
                    return false;
                }
            }



            // isCheckDir is passed by ref to every GenerationStrategyInfo call, so a change made
            // for one account affects the later ones.
            bool isCheckDir = true;
                foreach (var account in accountList)
                {
                    bool isAdd = true;
                    // && binds tighter than ||, so the price comes from account.OrderPrice
                    // whenever the quantity type is 2 or 10. For any other type the price is 0.
                    if (StrategyExecBroker != null && StrategyExecBroker.strategy_exec_broker == "citic" && PriceType != null && PriceType.Qty_type == 2 ||
                        (PriceType != null && (PriceType.Qty_type == 2 || PriceType.Qty_type == 10)))
                    {
                        price = (double)account.OrderPrice;
                    }
                    else { price = 0; }
                    // 如果是限价，并且价格为0，不生成策略书
                    if (price < 0.00001)
                    {
                        // A limit-price type with no price stops the run, because that strategy
                        // cannot use a market price.
                        if (PriceType != null && (PriceType.Qty_type == 2 || PriceType.Qty_type == 10))
                        {
                            errorMsg = "当前价格类型仅支持限价策略，求输入价格或修改价格类型";
                            return false;
                        }
                    }
                    // 通过市场占比分配默认比例
                    var otherOtherExchQty = accountList?.Where(p => p.Direction == account.Direction).Sum(t => t.CalcOrderQty);
                    StrategyInfo strategyInfo;
                    // When a buy runs under mode 3 or 4, the normal and margin quantities become
                    // separate records, tagged Dir 1 and Dir 5.
                    if (account.Direction == (int)OrderDirect.Buy && (buyDir == 3 || buyDir == 4))
                    {
                        //单独处理，拆两个子策略下达
                        if (account.NormalQty > 0)
                        {
                            strategyInfo = GenerationStrategyInfo(calcParam, batch, stratBizBatchno, ordersBizBatchno, price,
                                account.NormalQty, (long)otherOtherExchQty, account, false,ref isCheckDir,ref isAdd, oldCounterOrderNos,oldCommID);
                            if (strategyInfo == null)
                            {
                                return false;
                            }
                            // A continue here skips the margin record and the other-market record
                            // for this account as well.
                            if (!isAdd)
                            {
                                continue;
                            }
                            strategyInfo.Dir = 1;
                            ConfirmList.Add(strategyInfo);
                        }


                        if (account.MarginQty > 0)
                        {
                            strategyInfo = GenerationStrategyInfo(calcParam, batch, stratBizBatchno, ordersBizBatchno, price,
                                account.MarginQty, (long)otherOtherExchQty, account,  false,ref isCheckDir,ref isAdd, oldCounterOrderNos,oldCommID);
                            if (strategyInfo == null)
                            {
                                return false;
                            }
                            if (!isAdd)
                            {
                                continue;
                            }
                            strategyInfo.Dir = 5;
                            ConfirmList.Add(strategyInfo);
                        }

                    }
                    else
                    {
                    // Every other account gets a single record for its full CalcOrderQty.
                    strategyInfo = GenerationStrategyInfo(calcParam, batch, stratBizBatchno, ordersBizBatchno, price,
                        (long)account.CalcOrderQty, (long)otherOtherExchQty, account,  false,ref isCheckDir,ref isAdd, oldCounterOrderNos,oldCommID);
                    if (strategyInfo == null)
                    {
                        return false;
                    }

                    if (!isAdd)
                    {
                        continue;
                    }
                    // This maps the direction modes to Dir: buy mode 2 gives 5, buy mode 5 gives 8
                    // and sell mode 8 gives 7. Any other case keeps the Dir that
                    // GenerationStrategyInfo set.
                    if (account.Direction == (int)OrderDirect.Buy && buyDir == 2)
                    {
                        strategyInfo.Dir = 5;
                    }
                    else if( account.Direction == (int)OrderDirect.Buy && buyDir == 5 )
                    {
                        strategyInfo.Dir = 8;
                    }
                    else if (account.Direction == (int)OrderDirect.Sell && sellDir == 8)
                    {
                        strategyInfo.Dir = 7;
                    }


                    ConfirmList.Add(strategyInfo);
                    }

                // For quantity type 21, a sell account with other-market quantity gets an extra
                // record. It uses the second batch numbers and passes true as the flag.
                if (calcParam.QtyTypeInfo.Qty_type == 21 && account.Direction == (int)OrderDirect.Sell && account.OtherExchQty > 0)
                {

                    // This sums OtherExchQty over sell accounts that have other-market quantity,
                    // and the sum is used as the group total for the extra record.
                    otherOtherExchQty = (long?)(accountList?.Where(p => p.Direction == account.Direction && p.OtherExchQty > 0)?.Sum(t => t.OtherExchQty) ?? 0);
                    StrategyInfo strategyInfo1 = GenerationStrategyInfo(calcParam, batch, stratBizBatchno1, ordersBizBatchno1, price,
                         (long)account.OtherExchQty, (long)otherOtherExchQty, account, true,ref isCheckDir,ref isAdd, oldCounterOrderNos,oldCommID);
                    if (strategyInfo1 == null)
                    {
                        return false;
                    }

                    // When no backup algorithm is selected, only a warning is logged and the run
                    // continues without the extra record.
                    if (!isAdd)
                    {
                        LogHelper.Logger.Warn("没有选择备用算法，不生成策略！");
                    }
                    else {
                        ConfirmList.Add(strategyInfo1);
                    }

                }



            }
            // The log records how many accounts were selected, the computed total and the
            // requested volume, to show why nothing could be ordered.
            if (ConfirmList.Count == 0)
            {
                LogHelper.Logger.Error("选中的账户数量：" + accounts.Where(p => p.IsSelect).Count() + "，计算的总订单数量：" + qtyStrategy + "输入的数量参数为：" + calcParam.Volume);
                errorMsg = "没有可下单的账户";
                return false;
            }
            return true;
        }
    }
}
