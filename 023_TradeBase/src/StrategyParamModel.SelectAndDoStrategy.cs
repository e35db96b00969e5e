/*
 * Drives the algorithmic-order side of the strategy parameter panel: picking which strategy flag
 * is on, filling the start/end time pickers with defaults for the selected contract, and turning
 * the panel's settings into strategy records. DoStrategy and CheckStrategy both build a list of
 * StrategyInfo items from accounts and a CalcParam, then run the same slice-size and
 * modify-interval checks, which may ask the user to confirm through Confirm. DoStrategy then shows
 * a confirmation dialog or appends sub-order split parameters, and passes the list to the risk
 * model. CheckStrategy only prepares and validates the list and hands it back by ref. The time
 * defaults read shared state that TimeSpanListInit fills (timeSpanList1, timeSpanList2), and they
 * honour IsLockBANDE by restoring the previous window.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// Turns on the flag for the named strategy, but only when that strategy's visibility flag
        /// is already true; a known name whose strategy is hidden sets nothing and does not fall
        /// back. Unknown names go to the default branch.
        /// </summary>
        private void SelectStrategyType(string name)
        {
            // A null name matches no case label, so it also takes the default branch.
            switch (name)
            {
                case "TWAP":
                    if (TWAPVisiable)
                    {
                        TWAP = true;
                    }
                    break;
                case "VWAP":
                    if (VWAPVisiable)
                    {
                        VWAP = true;
                    }
                    break;
                case "Sniper":
                    if (SniperVisiable)
                    {
                        Sniper = true;
                    }
                    break;
                case "PxInline":
                    if (PxInlineVisiable)
                    {
                        PxInline = true;
                    }
                    break;
                case "Percent":
                    if (PercentVisiable)
                    {
                        Percent = true;
                    }
                    break;
                case "DMA":
                    if (DMAVisiable)
                    {
                        DMA = true;
                    }
                    break;
                case "VWAPPlus":
                    if (VWAPPlusVisiable)
                    {
                        VWAPPlus = true;
                    }
                    break;
                case "STRICTTWAP":
                    if (STRICTTWAPVisiable)
                    {
                        STRICTTWAP = true;
                    }
                    break;
                case "POV":
                    if (PovVisiable)
                    {
                        Pov = true;
                    }
                    break;
                case "PEGGING":
                    if (PEGGINGVisiable)
                    {
                        PEGGING = true;
                    }
                    break;
                // The lower-case "vwap+" name checks the same visibility flag as "VWAPPlus" but
                // sets vwapplus rather than VWAPPlus.
                case "vwap+":
                    if (VWAPPlusVisiable)
                    {
                        vwapplus = true;
                    }
                    break;
                case "Iceberg":
                    if (IcebergVisiable)
                    {
                        Iceberg = true;
                    }
                    break;
                case "TWAP3":
                    if (TWAP3Visiable)
                    {
                        TWAP3 = true;
                    }
                    break;
                case "VWAP3":
                    if (VWAP3Visiable)
                    {
                        VWAP3 = true;
                    }
                    break;
                case "AutoTrade":
                    if (AutoTradeVisiable)
                    {
                        AutoTrade = true;
                    }
                    break;
                case "TWAPPLUS":
                    if (TWAPPlusVisiable)
                    {
                        TWAPPlus = true;
                    }
                    break;
                case "TWAPPlus3":
                    if (TWAPPlus3Visiable)
                    {
                        TWAPPlus3 = true;
                    }
                    break;
                case "VWAPPlus3":
                    if (VWAPPlus3Visiable)
                    {
                        VWAPPlus3 = true;
                    }
                    break;
                case "VolumeInline3":
                    if (VolumeInline3Visiable)
                    {
                        VolumeInline3 = true;
                    }
                    break;
                case "Scaling3":
                    if (Scaling3Visiable)
                    {
                        Scaling3 = true;
                    }
                    break;
                case "SmartTWAP3":
                    if (SmartTWAP3Visiable)
                    {
                        SmartTWAP3 = true;
                    }
                    break;
                case "SmartVWAP3":
                    if (SmartVWAP3Visiable)
                    {
                        SmartVWAP3 = true;
                    }
                    break;
                case "SmartVolumeInline3":
                    if (SmartVolumeInline3Visiable)
                    {
                        SmartVolumeInline3 = true;
                    }
                    break;
                case "Dynamic3":
                    if (Dynamic3Visiable)
                    {
                        Dynamic3 = true;
                    }
                    break;
                case "Iceberg3":
                    if (Iceberg3Visiable)
                    {
                        Iceberg3 = true;
                    }
                    break;
                case "Sniper3":
                    if (Sniper3Visiable)
                    {
                        Sniper3 = true;
                    }
                    break;
                case "QMOO3":
                    if (QMOO3Visiable)
                    {
                        QMOO3 = true;
                    }
                    break;
                case "QMOC3":
                    if (QMOC3Visiable)
                    {
                        QMOC3 = true;
                    }
                    break;
                case "PegT":
                    if (PegTVisiable)
                    {
                        PegT = true;
                    }
                    break;
                // Fallback order is TWAP, then VWAP, then TWAP3, then VWAP3, and it picks the
                // first one that is visible. If none of these four is visible, no flag changes.
                default:
                    if (TWAPVisiable)
                    {
                        TWAP = true;
                    }
                    else if (VWAPVisiable)
                    {
                        VWAP = true;
                    }
                    else if (TWAP3Visiable)
                    {
                        TWAP3 = true;
                    }
                    else if (VWAP3Visiable)
                    {
                        VWAP3 = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Qty_type 1 hides the BANDE controls; any other value, including 2 from
        /// TimeTypeInfosInit, shows them.
        /// </summary>
        public void TimeTypeChange(OrderQtyTypeInfo timeType)
        {
            if (timeType.Qty_type == 1)
            {
                IsShowBANDE = false;
            }
            else
            {
                IsShowBANDE = true;
            }
        }

        /// <summary>
        /// Fills the time-type picker with two entries: "起止时间" with value 2 and "方案时间" with value
        /// 1.
        /// </summary>
        private void TimeTypeInfosInit()
        {
            List<OrderQtyTypeInfo> _orderQtyTypeInfos = new List<OrderQtyTypeInfo>();

            _orderQtyTypeInfos.Add(new OrderQtyTypeInfo("起止时间", 2));
            _orderQtyTypeInfos.Add(new OrderQtyTypeInfo("方案时间", 1));

            TimeTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(_orderQtyTypeInfos);
            // The first entry, value 2, becomes the initial selection. It is the one that maps to
            // showing BANDE in TimeTypeChange.
            TimeTypeInfo = TimeTypeInfos.FirstOrDefault();
        }

        /// <summary>
        /// 设置策略 默认 时间选择
        /// </summary>
        public void SetStrategyDefaultTime(CodeInfo code)
        {
            // Captured before anything else runs so that the lock check at the end can put them
            // back after every branch has overwritten them.
            var oldStartTime = this.StartTimeSpan;
            var oldEndTime = this.EndTimeSpan;

            try
            {
                // The property setter may throw. Each try block logs a distinct tag and rethrows,
                // so the log shows which stage failed.
                this.SelectedContractCode = code;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Debug("SetStrategyDefaultTime " + this.GetType().FullName + "错误 代码2" + ex.Message);
                throw ex;
            }
            if (code != null)
            {
                var IsHK = false;
                try
                {
                    IsHK = code.IsHK;
                    // Both lists are replaced with empty ones before TimeSpanListInit runs with
                    // the HK flag. They are only reset when a code is given.
                    timeSpanList1 = new List<TimeSpan>();
                    timeSpanList2 = new List<TimeSpan>();
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Debug("SetStrategyDefaultTime " + this.GetType().FullName + "错误 时间3" + ex.Message);
                    throw ex;
                }
                try
                {
                    this.TimeSpanListInit(IsHK);
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Debug("SetStrategyDefaultTime " + this.GetType().FullName + "错误 时间4" + ex.Message);
                    throw ex;
                }
                var now = DateTime.Now;
                // Builds the current wall-clock time of day, with seconds and milliseconds, so it
                // can be compared against the session boundaries below.
                var nowTimeSpan = new TimeSpan(0, now.Hour, now.Minute, now.Second, now.Millisecond);
                // Exchange 2 uses timeSpanList2 and a 14:57 cut-off; every other exchange uses
                // timeSpanList1 and a 15:00 cut-off.
                if (code.ExchangeNo == 2)
                {
                    try
                    {
                        TimeSpanList = new ObservableCollection<TimeSpan>(timeSpanList2);
                        if (!IsHK)
                        {
                            // The start time is clamped to the session. For example, at 12:15:30
                            // it lies between 11:30 and 13:00, so the start becomes 13:00. At
                            // 10:05:42 it becomes 10:05:00, because seconds are dropped. At 14:58
                            // it becomes 14:57.
                            if (nowTimeSpan > new TimeSpan(14, 57, 0))
                            {
                                StartTimeSpan = new TimeSpan(14, 57, 0);
                            }
                            else if (nowTimeSpan < new TimeSpan(09, 30, 0))
                            {
                                StartTimeSpan = new TimeSpan(09, 30, 0);
                            }
                            else if (nowTimeSpan > new TimeSpan(11, 30, 0) && nowTimeSpan < new TimeSpan(13, 0, 0))
                            {
                                StartTimeSpan = new TimeSpan(13, 0, 0);
                            }
                            else
                            {
                                StartTimeSpan = new TimeSpan(now.Hour, now.Minute, 0);
                            }
                            // The end is the first list entry whose minute is 57. If no entry has
                            // minute 57, FirstOrDefault gives TimeSpan.Zero, and this non-HK path
                            // keeps 00:00.
                            EndTimeSpan = TimeSpanList.FirstOrDefault(p => p.Minutes == 57);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Logger.Debug("SetStrategyDefaultTime " + this.GetType().FullName + "错误 时间5" + ex.Message);
                        throw ex;
                    }
                }
                else
                {
                    try
                    {
                        // Same clamping as the exchange-2 branch, but the afternoon cut-off is
                        // 15:00. For example, 14:58 stays 14:58:00 here instead of dropping back
                        // to 14:57.
                        TimeSpanList = new ObservableCollection<TimeSpan>(timeSpanList1);
                        if (!IsHK)
                        {
                            if (nowTimeSpan > new TimeSpan(15, 00, 0))
                            {
                                StartTimeSpan = new TimeSpan(15, 00, 0);
                            }
                            else if (nowTimeSpan < new TimeSpan(09, 30, 0))
                            {
                                StartTimeSpan = new TimeSpan(09, 30, 0);
                            }
                            else if (nowTimeSpan > new TimeSpan(11, 30, 0) && nowTimeSpan < new TimeSpan(13, 0, 0))
                            {
                                StartTimeSpan = new TimeSpan(13, 0, 0);
                            }
                            else
                            {
                                StartTimeSpan = new TimeSpan(now.Hour, now.Minute, 0);
                            }
                            EndTimeSpan = TimeSpanList.FirstOrDefault(p => p.Minutes == 57);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Logger.Debug("SetStrategyDefaultTime " + this.GetType().FullName + "错误 时间6" + ex.Message);
                        throw ex;
                    }
                }
                // HK contracts skip the clamping above, keep only the list chosen there, and use
                // their own boundaries: 09:30 open, a 12:00 to 13:00 break, and a 16:10 cut-off.
                if (IsHK)
                {
                    try
                    {
                        if (nowTimeSpan > new TimeSpan(16, 10, 0))
                        {
                            StartTimeSpan = new TimeSpan(16, 10, 0);
                        }
                        else if (nowTimeSpan < new TimeSpan(09, 30, 0))
                        {
                            StartTimeSpan = new TimeSpan(09, 30, 0);
                        }
                        else if (nowTimeSpan > new TimeSpan(12, 0, 0) && nowTimeSpan < new TimeSpan(13, 0, 0))
                        {
                            StartTimeSpan = new TimeSpan(13, 0, 0);
                        }
                        else
                        {
                            StartTimeSpan = new TimeSpan(now.Hour, now.Minute, 0);
                        }
                        EndTimeSpan = TimeSpanList.FirstOrDefault(p => p.Minutes == 57);
                        // A zero hour means no minute-57 entry was found, so the last slot is used
                        // instead. Last() throws on an empty list; that error is logged under its
                        // tag and rethrown.
                        if (EndTimeSpan.Hours == 0)
                        {
                            EndTimeSpan = TimeSpanList.Last();
                        }

                    }
                    catch (Exception ex)
                    {
                        LogHelper.Logger.Debug("SetStrategyDefaultTime " + this.GetType().FullName + "错误 时间7" + ex.Message);
                        throw ex;
                    }
                }
            }
            else
            {
                try
                {
                    // With no contract, timeSpanList1 is used as it currently stands, without
                    // resetting it or calling TimeSpanListInit.
                    TimeSpanList = new ObservableCollection<TimeSpan>(timeSpanList1);
                    // Indexing the first slot throws if the list is empty; the error is logged and
                    // rethrown.
                    StartTimeSpan = TimeSpanList[0];
                    EndTimeSpan = TimeSpanList.FirstOrDefault(p => p.Minutes == 57);
                    if (EndTimeSpan.Hours == 0)
                    {
                        EndTimeSpan = TimeSpanList.Last();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Debug("SetStrategyDefaultTime " + this.GetType().FullName + "错误 时间8" + ex.Message);
                    throw ex;
                }
            }
            //锁定状态下，保留原起止时间
            if (this.IsLockBANDE)
            {
                // The setters above have still run once; only the final values are rolled back.
                StartTimeSpan = oldStartTime;
                EndTimeSpan = oldEndTime;
            }
        }

        #region 触发算法下单（Action = true）

        /// <summary>
        /// Validates the panel settings, builds the order list, lets the user confirm it or
        /// attaches split parameters, then submits it through the risk model. It returns false at
        /// the first failed check or user cancel, and errorMsg is appended to rather than replaced.
        /// </summary>
        public bool DoStrategy(bool fromRisk, IList<AccountItem> accounts, CalcParam calcParam, ref string errorMsg, Action<List<StrategyInfo>> actionCaculateAfterNavRatio = null, int buyDir = 0, int sellDir = 0)
        {
            if (accounts == null || calcParam == null)
            {
                return false;
            }

            List<StrategyInfo> ConfirmList = new List<StrategyInfo>();
            // GenerationStrategyInfos fills ConfirmList and can fail with its own message in
            // errorMsg.
            if (!this.GenerationStrategyInfos(accounts, calcParam, ref ConfirmList, ref errorMsg, buyDir, sellDir))
            {
                return false;
            }
            if (OrderIntervalVisiable)
            {
                // The slice count splits each item's quantity. A value of zero skips the whole
                // block, which also avoids dividing by zero below.
                var sliceQuantity = this.GetSliceQuantity();
                if (sliceQuantity != 0)
                {
                    if (sliceQuantity <= 1)
                    {
                        if (Confirm("委托间隔大于等于方案执行时间,订单数量将一笔下出,是否确认下单?", "提示") != true)
                        {
                            return false;
                        }
                    }
                    // Per-slice quantity is compared with the contract's minimum lot. For example,
                    // 1000 split over 20 slices gives 50, which is under a lot of 100, so the
                    // order is either confirmed under the advanced setting or rejected.
                    if (ConfirmList.Any(item => item.StrategyQty / sliceQuantity < calcParam.Stockcode.MinQty))
                    {
                        // 高度分配味 且是策略上的下单方式  才允许许切片后小于1股
                        if (AdvancedSettingsVisiable && ConfigCenter.Instance.GetConfigBool(ConfigType.SettingConfig, "DelegationQty", false))
                        {
                            if (Confirm("切片后数量小于一手股数,当前算法执行可能过早完成,是否继续?", "提示") != true)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            errorMsg += "切片后数量小于一手股数，请重新下单";
                            return false;
                        }
                    }
                }
            }

            if (ModifyIntervalVisiable)
            {
                // Compared against the plan's duration in seconds. A non-positive duration skips
                // the check.
                double intervalSecond = GetIntervalSecond();
                if (intervalSecond > 0)
                {
                    // Only a modify interval strictly greater than the duration is rejected; an
                    // equal value passes.
                    if (ModifyInterval > intervalSecond)
                    {
                        errorMsg += "撤补间隔大于等于方案执行时间, 请重新下单";
                        return false;
                    }
                }
            }

            if (ConfirmList != null && ConfirmList.Count > 0)
            {
                // Directions 3 and 4 have their amounts recomputed from quantity. For example, a
                // StrategyQty of 5 gives 500 for both OrderAmt and StrategyAmt.
                foreach (var item in ConfirmList)
                {
                    //如果是融资融券
                    if (item.Dir == 3 || item.Dir == 4)
                    {
                        //张数变成股
                        item.OrderAmt = 100 * item.StrategyQty;
                        item.StrategyAmt = 100 * item.StrategyQty;
                    }
                }
            }

            // The dialog path applies only to orders not started from risk and only when
            // pre-confirmation is enabled. The else branch covers exactly the other cases.
            if (!fromRisk && LocalConfig.BeforConfirm)
            {
                LDArithmeticConfirmViewModel confirmModel = new LDArithmeticConfirmViewModel(false);
                confirmModel.StockCode = calcParam.Stockcode.Code;

                confirmModel.StockName = calcParam.Stockcode.Name;

                // The exchange number is turned into a display name through the "exch_no"
                // dictionary.
                confirmModel.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", calcParam.Stockcode.ExchangeNo.ToString());
                // If any item is on a different exchange from the stock and the stock's exchange
                // is 3 or 4, a combined connect-market label replaces the single name.
                if (ConfirmList.FirstOrDefault(p => p.ExchangeNo != calcParam.Stockcode.ExchangeNo) != null)
                {
                    if (calcParam.Stockcode.ExchangeNo == 3 || calcParam.Stockcode.ExchangeNo == 4)
                    {
                        confirmModel.ExchangeName = "沪港通和深港通";
                    }
                }

                // With no order type selected, the dialog shows a price of 0.
                if (_OrdTypeInfo == null)
                {
                    confirmModel.OrderPrice = "0";
                }
                else
                {
                    // Because && binds tighter than ||, this reads as (citic broker and trade
                    // price) or (price type is trade price or opposite quote).
                    // TRADE_PRICE is price type 2 and QUOTE_OPPONSITE 10, as GenerationStrategyInfos tests them.
                    if (StrategyExecBroker != null && StrategyExecBroker.strategy_exec_broker == "citic" && PriceType != null && PriceType.Qty_type == 2 || PriceType != null && (PriceType.Qty_type == 2 || PriceType.Qty_type == 10))
                    {
                        confirmModel.OrderPrice = calcParam.Price.ToString();
                    }
                    else
                    {
                        confirmModel.OrderPrice = "0";
                    }
                }

                // The dialog is hidden only for the "ldpassive01" broker. A null broker gives
                // null, which is not equal to that string, so the dialog is shown.
                confirmModel.IsNeedShow = StrategyExecBroker?.strategy_exec_broker != "ldpassive01";

                // N0 formats the total with group separators and no decimals, for example 12500 as
                // "12,500".
                confirmModel.OrderQty = ConfirmList.Sum(p => p.StrategyQty).ToString("N0");

                confirmModel.CallType = LocalConfig.configtype;
                // Only the "ldpassive01" broker shows the panel's split type; every other broker,
                // or none, shows 0.
                confirmModel.DelegationQtyType = StrategyExecBroker?.strategy_exec_broker != "ldpassive01" ? 0 : DelegationQtyType;

                // The callback runs on ConfirmList before ShowInfos, so any ratios it computes are
                // already in the rows the dialog displays.
                if (actionCaculateAfterNavRatio != null)
                {
                    actionCaculateAfterNavRatio(ConfirmList);
                }

                if (actionCaculateAfterNavRatio != null)
                {
                    confirmModel.IsTargetHoldingAmtShow = true;
                }

                confirmModel.ShowInfos(ConfirmList);
                // A null dialog result counts as cancel, the same as false.
                if (!(this.ShowDialog<LDAirthmeticConfirmView>(confirmModel) ?? false))
                {
                    return false;
                }
            }
            else
            {
                // Without the dialog, each item's TargetStrategyParam gets the sub-order split
                // bounds for the selected split type. The enum values are compared through
                // GetHashCode, which for an int-backed enum is its integer value.
                foreach (var item in ConfirmList)
                {
                    // The builder starts with a caret so the string has a leading separator. If
                    // neither split type matches, TrimEnd removes that lone caret and the
                    // parameter string is left unchanged.
                    StringBuilder param = new StringBuilder("^");
                    // 委托数量拆分
                    if (DelegationQtyType == DelegationQtyEnum.SubOrderQtyQuantity.GetHashCode())
                    {
                        param.AppendFormat(separator, "SubOrderQryMin", item.SubOrderQryMin);
                        param.AppendFormat(separator, "SubOrderQryMax", item.SubOrderQryMax);
                    }
                    else if (DelegationQtyType == DelegationQtyEnum.SubOrderQtyAmount.GetHashCode())
                    {
                        param.AppendFormat(separator, "SubOrderAmountMin", item.SubOrderAmountMin);
                        param.AppendFormat(separator, "SubOrderAmountMax", item.SubOrderAmountMax);
                    }
                    item.TargetStrategyParam += param.ToString().TrimEnd('^');
                }
            }

            // Cancels an existing strategy for the first item's stock code and direction before
            // the new one is sent; this needs at least one item in the list.
            if (FairTrade)
            {
                StrategyInfo strategy = ConfirmList.FirstOrDefault();
                CancelStrategy(strategy.StockCode, strategy.Dir);
            }

            // The batch number taken here tags this submission for the risk check.
            int jobNumber = CommomDC.Ins.GetBizBatchNo(BizNoType.CallAuction);

            // The callback receives per-item risk results. Failed items are marked rather than
            // removed, so the hint dialog still lists them with the risk message.
            calcParam.RiskModel.CalcRiskBeforeOrder(ConfirmList, jobNumber, true, (list) =>
            {
                foreach (var risk in list)
                {
                    if (!risk.bRiskStatus)
                    {
                        // An item matches a risk result only when stock code, exchange group,
                        // asset account, product and exchange all agree. A result with no matching
                        // item is ignored.
                        var GroupItem = ConfirmList.FirstOrDefault(p => (p.StockCode == risk.StockCode
                            && p.ExchGroupNo == risk.Exch_group_No && p.AssetAccoNo == risk.AssetAccoNo
                            && p.ProductNo == risk.Product_No && p.ExchangeNo == risk.Exchange_no));
                        if (GroupItem != null)
                        {
                            // NeedSend false keeps this item out of what is sent, and OrderMsg
                            // carries the risk detail into the feedback view.
                            GroupItem.NeedSend = false;
                            GroupItem.OrderMsg = risk.RiskDetailMsg;
                        }
                    }
                }

                LDArithmeticHintViewModel hintModel = new LDArithmeticHintViewModel();
                hintModel.TitilText = "策略下达反馈";
                hintModel.ShowInfos(ConfirmList);
                // The feedback dialog is shown only when post-confirmation is enabled; the hint
                // model is built either way.
                if (LocalConfig.AfterConfirm)
                {
                    this.ShowDialog<LDArithmeticHintView>(hintModel);
                }
                return true;

            });
            // Returns true once the list is handed to the risk model, whatever the callback later
            // marks as blocked.
            return true;
        }


        #endregion

        /// <summary>
        /// Performs the same validation as DoStrategy, using the command-style generator, but shows
        /// no confirmation dialog and submits nothing. The prepared list is returned through
        /// strategyInfos.
        /// </summary>
        public bool CheckStrategy(bool fromRisk, IList<AccountItem> accounts, CalcParam calcParam, ref string errorMsg, ref List<StrategyInfo> strategyInfos)
        {
            // When the panel is not in algorithmic mode there is nothing to check, so the call
            // succeeds and leaves strategyInfos as it was.
            if (!IsArithmeticTrade)
            {
                return true;
            }
            if (accounts == null || calcParam == null)
            {
                return false;
            }
            // A null list from the caller is replaced, so the generator always receives an
            // instance; the new list reaches the caller through ref.
            if (strategyInfos == null)
            {
                strategyInfos = new List<StrategyInfo>();
            }

            // GenerationCommandStrategyInfos takes no direction arguments, unlike the generator
            // used by DoStrategy.
            if (!this.GenerationCommandStrategyInfos(accounts, calcParam, ref strategyInfos, ref errorMsg))
            {
                return false;
            }

            // Same slice rules as DoStrategy: zero skips the block, a count of 1 or less asks for
            // confirmation, and a slice under one lot needs the advanced setting plus user
            // consent.
            if (OrderIntervalVisiable)
            {
                var sliceQuantity = this.GetSliceQuantity();
                if (sliceQuantity != 0)
                {
                    if (sliceQuantity <= 1)
                    {
                        if (Confirm("委托间隔大于等于方案执行时间,订单数量将一笔下出,是否确认下单?", "提示") != true)
                        {
                            return false;
                        }
                    }
                    if (strategyInfos.Any(item => item.StrategyQty / sliceQuantity < calcParam.Stockcode.MinQty))
                    {
                        // 高度分配味 且是策略上的下单方式  才允许许切片后小于1股
                        if (AdvancedSettingsVisiable && ConfigCenter.Instance.GetConfigBool(ConfigType.SettingConfig, "DelegationQty", false))
                        {
                            if (Confirm("切片后数量小于一手股数,当前算法执行可能过早完成,是否继续?", "提示") != true)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            errorMsg += "切片后数量小于一手股数，请重新下单";
                            return false;
                        }
                    }
                }
            }

            if (ModifyIntervalVisiable)
            {
                double intervalSecond = GetIntervalSecond();
                if (intervalSecond > 0)
                {
                    if (ModifyInterval > intervalSecond)
                    {
                        errorMsg += "撤补间隔大于等于方案执行时间, 请重新下单";
                        return false;
                    }
                }
            }

            // Same quantity-to-amount recomputation for directions 3 and 4 as in DoStrategy, for
            // example 5 becomes 500.
            if (strategyInfos != null && strategyInfos.Count > 0)
            {
                foreach (var item in strategyInfos)
                {
                    if (item.Dir == 3 || item.Dir == 4)
                    {
                        item.OrderAmt = 100 * item.StrategyQty;
                        item.StrategyAmt = 100 * item.StrategyQty;
                    }
                }
            }
            // This is the same condition as DoStrategy's no-dialog branch, so split parameters are
            // attached here only when DoStrategy would not show its confirmation view.
            if (fromRisk || !LocalConfig.BeforConfirm)
            {
                foreach (var item in strategyInfos)
                {
                    StringBuilder param = new StringBuilder("^");
                    // 委托数量拆分
                    if (DelegationQtyType == DelegationQtyEnum.SubOrderQtyQuantity.GetHashCode())
                    {
                        param.AppendFormat(separator, "SubOrderQryMin", item.SubOrderQryMin);
                        param.AppendFormat(separator, "SubOrderQryMax", item.SubOrderQryMax);
                    }
                    else if (DelegationQtyType == DelegationQtyEnum.SubOrderQtyAmount.GetHashCode())
                    {
                        param.AppendFormat(separator, "SubOrderAmountMin", item.SubOrderAmountMin);
                        param.AppendFormat(separator, "SubOrderAmountMax", item.SubOrderAmountMax);
                    }
                    item.TargetStrategyParam += param.ToString().TrimEnd('^');
                }
            }
            // Success means the list passed every check; items are not sent or checked against
            // risk here.
            return true;
        }


    }
}
