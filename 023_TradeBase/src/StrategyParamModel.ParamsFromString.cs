/*
 * Restores the algorithmic-order parameter panel of this view model from three inputs: a broker
 * code, an algorithm type and a '^'-separated parameter string. It first sets the panel's mode
 * flags and returns early when the broker, the algorithm type or the parameter string is blank.
 * Otherwise it picks the broker whose algorithm list applies and hands the matching algorithm type
 * to DealAlgorithmType. It then calls GeneralLimitPriceInfosInit and reads one key after another
 * through GetParam. Each value is matched against a choice list by its text, parsed as a number or
 * bool, or copied as a string. Most keys reset their property to null, 0 or false when they are
 * missing, and the HuaChuang keys near the end are read after the general limit keys so that they
 * can override them.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using Telerik.Windows.Data;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        #region 方法

        /// <summary>
        /// 设置策略参数
        /// </summary>
        public void SetStrategyParam(string strategyExecBroker, string algorithmType, string paramString)
        {
            // The null-conditional Trim turns a null broker into null, so null, empty and
            // whitespace-only brokers all take this normal-trade branch. That branch leaves the
            // panel editable, clears IsArithmeticTrade and returns before any parameter is read.
            if (string.IsNullOrEmpty(strategyExecBroker?.Trim()))//普通交易
            {
                IsNormalCommand = true;
                IsArithmeticTradeCommand = true;
                IsArithmeticTrade = false;
                CanEdit = true;
                IsInveRemarkInfoVisibility = true;
                IsInveRemarkInfoIsEnabled = true;
                return;
            }
            // With a broker present, editing is turned off and IsLimitPrice is cleared. These
            // flags stay set even when one of the two checks below returns early.
            IsNormalCommand = false;
            IsArithmeticTradeCommand = true;
            CanEdit = false;
            IsInveRemarkInfoVisibility = true;
            IsInveRemarkInfoIsEnabled = true;
            IsLimitPrice = false;

            // A whitespace-only algorithm type counts as missing. Returning here, or at the
            // blank-parameter check below, leaves IsArithmeticTrade at whatever value it already
            // had.
            if (string.IsNullOrEmpty(algorithmType?.Trim()))//非超级算法订单
            {
                return;
            }
            if (string.IsNullOrEmpty(paramString?.Trim()))//没参数
            {
                return;
            }
            // Reached only when the broker, the algorithm type and the parameter string are all
            // non-blank.
            IsArithmeticTrade = true;//算法交易

            //交易柜台       
            StrategyExecBroker = StrategyExecBrokers?.FirstOrDefault(x => x.strategy_exec_broker == strategyExecBroker);

            // The broker lookup above compares the raw argument, not the trimmed one, so a broker
            // code with surrounding spaces matches no entry and StrategyExecBroker becomes null.
            // Each '^'-separated piece is then searched by key name through GetParam.
            string[] strsplit = paramString.Split('^');

            if (strsplit == null || strsplit.Length == 0)
            {
                return;
            }

            // A single ret is shared by every block below. Each block tests GetParam's return
            // value and reads ret only in its non-blank branch, so a value left from an earlier
            // key is never used by a later else branch.
            string ret = string.Empty;

            // The option broker is assigned only when its key is present. When the key is missing,
            // the value from an earlier call stays and still takes part in the broker choice
            // below.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "StrategyExecOptionBroker", ref ret)))
            {
                //期权交易柜台
                StrategyExecOptionBroker = StrategyExecOptionBrokers?.FirstOrDefault(x => x.strategy_exec_broker == ret);
            }

            // The option broker replaces the main one only when all of these hold: both brokers
            // are set, IsOpenOptionStrategy is true, the main code is "quanshang01" or
            // "quanshang02", and the option code is not empty. For example, main "quanshang02"
            // with option broker "X" searches the algorithm list under "X", while any other main
            // code searches under the main broker.
            StrategyBrokerInfoModel selectbroker = StrategyExecBroker;
            if (StrategyExecBroker != null && StrategyExecOptionBroker != null && IsOpenOptionStrategy)
            {
                if (StrategyExecBroker.strategy_exec_broker == "quanshang01" || StrategyExecBroker.strategy_exec_broker == "quanshang02")
                {
                    if (StrategyExecOptionBroker.strategy_exec_broker != "")
                    {
                        selectbroker = StrategyExecOptionBroker;
                    }
                }
            }

            if (selectbroker != null)
            {
                // Matches on both the chosen broker's code and the algorithm type. When nothing
                // matches, or neither broker is set, DealAlgorithmType is not called.
                var c = AlgorithmTypeInfo?.FirstOrDefault(p => p.strategy_exec_broker == selectbroker.strategy_exec_broker && p.algorithm_type == algorithmType);
                if (c != null)
                {
                    DealAlgorithmType(c.algorithm_type);
                }
            }

            // Runs after DealAlgorithmType and before the GeneralLimitPrice and HuaChuang blocks
            // that search GeneralLimitPriceInfos further down.
            GeneralLimitPriceInfosInit();

            #region 交易时点

            // Matching compares Qty_type.ToString() with the raw text, so "1" selects type 1 but
            // "01" selects nothing and sets null. A missing key leaves TimeTypeInfo as it was.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "TimeTypeInfo", ref ret)))
            {
                TimeTypeInfo = TimeTypeInfos?.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }

            #endregion

            #region 执行周期Disable

            // The value must be present in Minutes for the selection to show it. A value not yet
            // in the list is appended and selected.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "ExecutionPeriod", ref ret)))
            {
                //AutoCompleteTextBox 判定下拉源里面是否存在此字符串，如果不存在则添加
                SelectedItem = Minutes.FirstOrDefault(x => x == ret);
                // Because the value is added on the first call, a later call with the same value
                // finds it and adds no duplicate. SelectedIndex is set only on this add path.
                if (string.IsNullOrEmpty(SelectedItem))
                {
                    Minutes.Add(ret);
                    SelectedIndex = Minutes.IndexOf(ret);
                    SelectedItem = Minutes.FirstOrDefault(x => x == ret);
                }
            }
            #endregion

            #region 交易时段
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "StartTime", ref ret)))
            {
                DateTime starttime = DateTime.Now;
                // The format needs a literal dash between the date and the time and colons in the
                // time, such as the pattern's "-HH:mm:ss" part, and it is parsed with
                // CurrentCulture. On a failed parse the time spans keep their previous values.
                if (DateTime.TryParseExact(ret, "yyyyMMdd\\-HH\\:mm\\:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out starttime))
                {
                    // The parsed time is shifted by eight hours and then only the time of day is
                    // kept. For example, 01:30:00 becomes 09:30:00, while 18:00:00 wraps to
                    // 02:00:00 of the next day and is stored as 02:00:00.
                    starttime = starttime.AddHours(8);
                    // The two display flags are independent. If both are true, both span pairs get
                    // the time; if neither is true, the parsed time is dropped.
                    if (IsShowBANDE)
                    {
                        StartTimeSpan = new TimeSpan(starttime.Hour, starttime.Minute, starttime.Second);
                    }
                    if (IsShowStartTime)
                    {
                        StartTimeSpanEx = new TimeSpan(starttime.Hour, starttime.Minute, starttime.Second);
                    }
                }
            }
            // Follows the same format, shift and flag rules as StartTime above. A missing or
            // unparsable EndTime leaves the end spans unchanged.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "EndTime", ref ret)))
            {
                DateTime endtime = DateTime.Now;
                if (DateTime.TryParseExact(ret, "yyyyMMdd\\-HH\\:mm\\:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out endtime))
                {
                    endtime = endtime.AddHours(8);
                    if (IsShowBANDE)
                    {
                        EndTimeSpan = new TimeSpan(endtime.Hour, endtime.Minute, endtime.Second);
                    }
                    if (IsShowStartTime)
                    {
                        EndTimeSpanEx = new TimeSpan(endtime.Hour, endtime.Minute, endtime.Second);
                    }
                }
            }

            #endregion

            #region 下单方式

            // From here on, most blocks reset their property when the key is missing, unlike the
            // blocks above, which keep the old value.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "OrdTypeInfo", ref ret)))
            {
                // FirstOrDefault returns null when no entry's Qty_type text equals the value. An
                // unknown code therefore ends the same way as a missing key.
                OrdTypeInfo = OrdTypeInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else
            {
                OrdTypeInfo = null;
            }
            #endregion

            #region 策略下单方式
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "StrategyOrdTypeInfo", ref ret)))
            {
                StrategyOrdTypeInfo = StrategyOrdTypeInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else
            {
                StrategyOrdTypeInfo = null;
            }
            #endregion

            #region 基准价格

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "benchmark", ref ret)))
            {
                Benchmark = Benchmarks.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else
            {
                Benchmark = null;
            }
            #endregion

            #region 参与度阈值
            // A value that double.TryParse cannot read, under the current culture, gives 0 but
            // still takes this branch. For example, "0.2" is stored as 0.2 without the x100
            // scaling that Confidence and the auction rates get.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "maxPartRate", ref ret)))
            {
                double max;
                double.TryParse(ret, out max);
                MaxPartRate = max;
            }
            else
            {
                MaxPartRate = 0;
            }
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "minPartRate", ref ret)))
            {
                double min;
                double.TryParse(ret, out min);
                MinPartRate = min;
            }
            else
            {
                MinPartRate = 0;
            }
            #endregion

            #region 执行策略

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "Style", ref ret)))
            {
                TradingStyleInfo = TradingStyleInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else
            {
                TradingStyleInfo = null;
            }

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "tradingStyle", ref ret)))
            {
                CiticTradingStyleInfo = CiticTradingStyleInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else
            {
                CiticTradingStyleInfo = null;
            }

            #endregion

            #region 目标参与率

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "ParticipationRateAll", ref ret)))
            {
                double participationrate;
                double.TryParse(ret, out participationrate);
                ParticipationRate = participationrate;
            }
            else
            {
                ParticipationRate = 0;
            }

            #endregion

            #region 最小成交量

            // int.TryParse accepts only whole numbers, so "100" gives 100 while "100.0" or "1e2"
            // gives 0.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "minSize", ref ret)))
            {
                int minsiz;
                int.TryParse(ret, out minsiz);
                MinSize = minsiz;
            }
            else
            {
                MinSize = 0;
            }
            #endregion

            #region 分析深度

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "depthLevel", ref ret)))
            {
                int depthlevel;
                int.TryParse(ret, out depthlevel);
                DepthLevel = depthlevel;
            }
            else
            {
                DepthLevel = 0;
            }

            #endregion

            #region 置信区间

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "confidence", ref ret)))
            {
                double confidence;
                double.TryParse(ret, out confidence);
                // The fraction is stored as a percentage: "0.95" becomes 95, and an unparsable
                // value becomes 0.
                Confidence = confidence * 100;
            }
            else
            {
                Confidence = 0;
            }

            #endregion

            #region 自动撤单时间

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "autoCancelSec", ref ret)))
            {
                int autocancelsec;
                int.TryParse(ret, out autocancelsec);
                AutoCancelSec = autocancelsec;
            }
            else
            {
                AutoCancelSec = 0;
            }

            #endregion

            #region 最大下单量

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "maxOrderCntIn1Minute", ref ret)))
            {
                int maxordercntin1minute;
                int.TryParse(ret, out maxordercntin1minute);
                MaxOrderCntIn1Minute = maxordercntin1minute;
            }
            else
            {
                MaxOrderCntIn1Minute = 0;
            }

            #endregion

            #region 相对限价类型
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SoftLimitBase", ref ret)))
            {
                RelativeLimitPriceInfo = RelativeLimitPriceInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else
            {
                // When the key is missing, the entry with Qty_type -1 is selected instead of null.
                // If the list has no such entry, the result is still null.
                RelativeLimitPriceInfo = RelativeLimitPriceInfos.FirstOrDefault(p => p.Qty_type == -1);
            }

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SoftLimitType", ref ret)))
            {
                ChangeTypestringInfo = ChangeTypestringInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else
            {
                ChangeTypestringInfo = ChangeTypestringInfos.FirstOrDefault(p => p.Qty_type == -1);
            }

            // The offset is not kept in its own property. It is written into the Volume of the
            // ChangeTypestringInfo entry chosen just above, so it changes that list item itself.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SoftLimitOffset", ref ret)))
            {
                double softlimitOffset = 0;
                // When no change type was matched, the offset is parsed nowhere and is lost.
                if (ChangeTypestringInfo != null)
                {
                    double.TryParse(ret, out softlimitOffset);
                    ChangeTypestringInfo.Volume = softlimitOffset;
                }
            }
            else
            {
                // Resets Volume on the entry that the missing-key branch above chose, which is
                // normally the -1 entry.
                if (ChangeTypestringInfo != null)
                {
                    ChangeTypestringInfo.Volume = 0;
                }
            }

            #endregion

            #region 是否涨跌停挂单
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "RaisingLimit", ref ret)))
            {
                // Unlike the other choice lists, this one compares Limit_type directly with the
                // text rather than a Qty_type number.
                RaisingLimitInfo =
                    RaisingLimitInfos.FirstOrDefault(x => x.Limit_type == ret);
            }
            else
            {
                RaisingLimitInfo = null;
            }

            #endregion

            #region 展示数量
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "DisplayQty", ref ret)))
            {
                int targetdisplayqty;
                int.TryParse(ret, out targetdisplayqty);
                TargetDisplayQty = targetdisplayqty;
            }
            else
            {
                TargetDisplayQty = 0;
            }

            #endregion

            #region 优化下单间隔
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "OrderInterval", ref ret)))
            {
                int orderinterval;
                int.TryParse(ret, out orderinterval);
                OrderInterval = orderinterval;
            }
            else
            {
                OrderInterval = 0;
            }

            #endregion

            #region 撤单间隔
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "CancleInterval", ref ret)))
            {
                int cancleinterval;
                int.TryParse(ret, out cancleinterval);
                CancleInterval = cancleinterval;
            }
            else
            {
                CancleInterval = 0;
            }

            #endregion

            #region 修改间隔
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "ModifyInterval", ref ret)))
            {
                int midifyinterval;
                int.TryParse(ret, out midifyinterval);
                ModifyInterval = midifyinterval;
            }
            else
            {
                ModifyInterval = 0;
            }

            #endregion

            #region 补充下单量

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SingleQtyInfo", ref ret)))
            {
                SingleQtyInfo = SingleQtyInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else
            {
                SingleQtyInfo = null;
            }
            #endregion

            #region 固定值
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "ViewFixedValue", ref ret)))
            {
                int fixvalue;
                int.TryParse(ret, out fixvalue);
                FixedValue = fixvalue;
            }
            else
            {
                FixedValue = 0;
            }
            #endregion

            #region 固定比例
            // FixedRatio is parsed as an int, so a fractional value such as "0.5" gives 0.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "FixedRatio", ref ret)))
            {
                int fixvalue;
                int.TryParse(ret, out fixvalue);
                FixedRatio = fixvalue;
            }
            else
            {
                FixedRatio = 0;
            }
            #endregion

            #region 展示限价
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "LimitPrice", ref ret)))
            {
                double limitPrice;
                double.TryParse(ret, out limitPrice);
                LimitPrice = limitPrice;
            }
            else
            {
                LimitPrice = 0;
            }
            #endregion

            #region 价格阈值
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "priceThresholds", ref ret)))
            {
                // The thresholds are kept as the raw text and are not parsed or validated here.
                PriceThresholds = ret;
            }
            else
            {
                PriceThresholds = string.Empty;
            }
            #endregion

            #region 参与率阈值
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "participateRateThresholds", ref ret)))
            {
                ParticipateRateThresholds = ret;
            }
            else
            {
                ParticipateRateThresholds = string.Empty;
            }
            #endregion

            #region 集合竞价围栏

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "openCallPct", ref ret)))
            {
                double openCallPct;
                double.TryParse(ret, out openCallPct);
                OpenCallPct = openCallPct;
            }
            else
            {
                OpenCallPct = 0;
            }

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "closeCallPct", ref ret)))
            {
                double closeCallPct;
                double.TryParse(ret, out closeCallPct);
                CloseCallPct = closeCallPct;
            }
            else
            {
                CloseCallPct = 0;
            }

            #endregion

            #region 集合竞价参与

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "mooPartRate", ref ret)))
            {
                double mooPart;
                double.TryParse(ret, out mooPart);
                // The four auction participation rates are fractions scaled to percentages in the
                // same way as Confidence: "0.3" becomes 30.
                MooPartRate = mooPart * 100;
            }
            else
            {
                MooPartRate = 0;
            }
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "postPartRate", ref ret)))
            {
                double postPart;
                double.TryParse(ret, out postPart);
                PostPartRate = postPart * 100;
            }
            else
            {
                PostPartRate = 0;
            }
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "mocPartRate", ref ret)))
            {
                double mocPart;
                double.TryParse(ret, out mocPart);
                MocPartRate = mocPart * 100;
            }
            else
            {
                MocPartRate = 0;
            }
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "prePartRate", ref ret)))
            {
                double prePart;
                double.TryParse(ret, out prePart);
                PrePartRate = prePart * 100;
            }
            else
            {
                PrePartRate = 0;
            }
            #endregion

            #region 展示挂对手

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "pegOrderAtLimitPrice", ref ret)))
            {
                bool pegOrderAtLimitPrice;
                // bool.TryParse accepts only "true" or "false", in any case. Values such as "1" or
                // "yes" give false.
                bool.TryParse(ret, out pegOrderAtLimitPrice);
                PegOrderAtLimitPrice = pegOrderAtLimitPrice;
            }
            else
            {
                PegOrderAtLimitPrice = false;
            }
            #endregion

            #region 启用回收

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "recycleFlag", ref ret)))
            {
                bool recycleFlag;
                bool.TryParse(ret, out recycleFlag);
                RecycleFlag = recycleFlag;
            }
            else
            {
                RecycleFlag = false;
            }
            #endregion

            #region 开盘集合竞价

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "openCall", ref ret)))
            {
                bool opencall;
                bool.TryParse(ret, out opencall);
                OpenCall = opencall;
            }
            else
            {
                OpenCall = false;
            }
            #endregion

            #region 收盘集合竞价

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "closeCall", ref ret)))
            {
                bool closecall;
                bool.TryParse(ret, out closecall);
                CloseCall = closecall;
            }
            else
            {
                CloseCall = false;
            }
            #endregion

            #region 子订单价格类型
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SubOrderPriceType", ref ret)))
            {
                // Matched on ParamValue text rather than Qty_type. No match gives null.
                SubOrderPriceType = SubOrderPriceTypes.FirstOrDefault(x => x.ParamValue == ret);
            }
            else
            {
                SubOrderPriceType = null;
            }
            #endregion

            #region 子订单价格

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SubOrderPrice", ref ret)))
            {
                // Parsed as decimal under the current culture, and an unparsable value gives 0.
                decimal subOrderPrice;
                decimal.TryParse(ret, out subOrderPrice);
                SubOrderPrice = subOrderPrice;
            }
            else
            {
                SubOrderPrice = 0;
            }

            #endregion

            #region 单笔固定下单量

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "FixedQuantity", ref ret)))
            {
                int fixedQuantity;
                int.TryParse(ret, out fixedQuantity);
                FixedQuantity = fixedQuantity;
            }
            else
            {
                FixedQuantity = 0;
            }
            #endregion

            #region 盘口深度

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "Depth", ref ret)))
            {
                int depth;
                int.TryParse(ret, out depth);
                Depth = depth;
            }
            else
            {
                Depth = 0;
            }
            #endregion

            #region 按比例跟随

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "Proportional", ref ret)))
            {
                decimal proportional;
                decimal.TryParse(ret, out proportional);
                Proportional = proportional;
            }
            else
            {
                Proportional = 0;
            }
            #endregion

            #region 往回获取时间(分钟)

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "PastTime", ref ret)))
            {
                int pastTime;
                int.TryParse(ret, out pastTime);
                PastTime = pastTime;
            }
            else
            {
                PastTime = 0;
            }
            #endregion

            #region 自动获取成交量比例

            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "TransactionVolumeProportion", ref ret)))
            {
                int transactionVolumeProportion;
                int.TryParse(ret, out transactionVolumeProportion);
                TransactionVolumeProportion = transactionVolumeProportion;
            }
            else
            {
                TransactionVolumeProportion = 0;
            }
            #endregion

            #region 子订单上限
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SingleMaxQty", ref ret)))
            {
                int singleMaxQty;
                int.TryParse(ret, out singleMaxQty);
                SingleMaxQty = singleMaxQty;
            }
            else
            {
                SingleMaxQty = 0;
            }
            #endregion

            #region 拆单下限
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SubOrderQryMin", ref ret)))
            {
                int subOrderQryMin;
                int.TryParse(ret, out subOrderQryMin);
                SubOrderQryMin = subOrderQryMin;
            }
            else
            {
                SubOrderQryMin = 0;
            }
            #endregion

            #region 拆单上限
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SubOrderQryMax", ref ret)))
            {
                int subOrderQryMax;
                int.TryParse(ret, out subOrderQryMax);
                SubOrderQryMax = subOrderQryMax;
            }
            else
            {
                SubOrderQryMax = 0;
            }
            #endregion

            #region 拆单金额下限
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SubOrderAmountMin", ref ret)))
            {
                // Amount limits are parsed as int, so an amount with a fraction, such as "1000.5",
                // gives 0.
                int subOrderAmountMin;
                int.TryParse(ret, out subOrderAmountMin);
                SubOrderAmountMin = subOrderAmountMin;
            }
            else
            {
                SubOrderAmountMin = 0;
            }
            #endregion

            #region 拆单金额上限
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "SubOrderAmountMax", ref ret)))
            {
                int subOrderAmountMax;
                int.TryParse(ret, out subOrderAmountMax);
                SubOrderAmountMax = subOrderAmountMax;
            }
            else
            {
                SubOrderAmountMax = 0;
            }
            #endregion

            #region 限价方式
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "GeneralLimitPrice", ref ret)))
            {
                // Searches GeneralLimitPriceInfos as it stands after GeneralLimitPriceInfosInit.
                // The HuaChuang blocks below may overwrite this selection.
                SelectedGeneralLimit = GeneralLimitPriceInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else
            {
                SelectedGeneralLimit = null;
            }
            #endregion

            #region 浮动点数
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "GeneralLimitOffset", ref ret)))
            {
                SelectedGeneralLimitOffset = GeneralLimitPriceOffsetInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else
            {
                SelectedGeneralLimitOffset = null;
            }
            #endregion

            #region 浮动偏移量/小数
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "GeneralOffsetValue", ref ret)))
            {
                double offsetValue;
                // GeneralOffsetValue is nullable. An unparsable value and a missing key both leave
                // null, which is different from an explicit 0.
                if (double.TryParse(ret, out offsetValue))
                {
                    GeneralOffsetValue = offsetValue;
                }
                else
                {
                    GeneralOffsetValue = default(double?);
                }
            }
            else
            {
                GeneralOffsetValue = default(double?);
            }
            #endregion

            #region 限价方式
            // These keys are read after GeneralLimitPrice, GeneralLimitOffset and
            // GeneralOffsetValue and write the same three properties. A HuaChuang key that is
            // present replaces what those earlier blocks set; a missing one keeps the general
            // value, and its null or 0 default applies only when the general key is missing too.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "HuaChuangLimitPrice", ref ret)))
            {
                SelectedGeneralLimit = GeneralLimitPriceInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else if (string.IsNullOrWhiteSpace(GetParam(strsplit, "GeneralLimitPrice", ref ret)))
            {
                SelectedGeneralLimit = null;
            }
            #endregion

            #region 浮动点数
            // For example, if HuaChuangLimitOffset is missing and GeneralLimitOffset is "2", the
            // else-if finds the general key non-blank, so the entry picked from "2" above stays
            // selected.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "HuaChuangLimitOffset", ref ret)))
            {
                SelectedGeneralLimitOffset = GeneralLimitPriceOffsetInfos.FirstOrDefault(x => x.Qty_type.ToString() == ret);
            }
            else if (string.IsNullOrWhiteSpace(GetParam(strsplit, "GeneralLimitOffset", ref ret)))
            {
                SelectedGeneralLimitOffset = null;
            }
            #endregion

            #region 浮动偏移量/小数
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "HuaChuangOffsetValue", ref ret)))
            {
                double offsetValue;
                if (double.TryParse(ret, out offsetValue))
                {
                    GeneralOffsetValue = offsetValue;
                }
                else
                {
                    // Unlike the GeneralOffsetValue block, which falls back to null, this block
                    // falls back to 0.
                    GeneralOffsetValue = 0;
                }
            }
            else if (string.IsNullOrWhiteSpace(GetParam(strsplit, "GeneralOffsetValue", ref ret)))
            {
                // When both offset keys are missing, the null set by the general block is replaced
                // here with 0, so that case ends at 0.
                GeneralOffsetValue = 0;
            }
            #endregion
            #region 策略实盘号

            // The strategy number is copied as text, and a missing key clears it to an empty
            // string.
            if (!string.IsNullOrWhiteSpace(GetParam(strsplit, "JnStrategyNo", ref ret)))
            {
                JnStrategyNo = ret;
            }
            else
            {
                JnStrategyNo = string.Empty;
            }
            #endregion

        }

        #endregion

    }
}
