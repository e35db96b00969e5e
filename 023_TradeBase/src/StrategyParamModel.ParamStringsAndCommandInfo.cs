/*
 * Builds the delimited key/value parameter text that an algorithmic parent order carries, and
 * provides the helpers that the order form depends on: choosing the order type when a limit price
 * is in force, rounding prices to the tick size, counting slices over a time window, and
 * cancelling parent strategies for a stock. GenerationCommandStrategyInfo picks the execution
 * broker and can fall back to the option broker. It validates inputs through Alert or Confirm,
 * where a null return aborts. It appends the common fields and then runs the text through
 * GetStrategyStr, which adds order-type and clearing-mode fields and trims trailing '^'. Each
 * field is written with the shared separator format and is usually gated by a visibility flag on
 * this view model, so the form's state decides which keys appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Plugin;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using WELVAVEX.Client.PanKou;

namespace TradeBase
{
    #region 策略参数模型
    /// <summary>
    /// 策略参数模型
    /// </summary>
    public partial class StrategyParamModel : LDViewModelBase
    {
        #region 根据参数文件设置初始化值
        /// <summary>
        /// 设置券商初始化配置中附加策略参数
        /// </summary>
        /// <param name="sb"></param>
        public void GetTorrorenStrategyParam(StringBuilder sb)
        {
            // PadLeft only adds leading zeros and never shortens, so a 7-digit value becomes 8
            // digits. The length check below therefore falls back to today's date only when the
            // value is longer than 8 characters.
            string initDate=OperatorManager.Instance.GetOperatorInfo().InitDate.ToString().PadLeft(8,'0');
            int year, month, day;
            if (initDate.Length != 8)
            {
                year = DateTime.Now.Year;
                month = DateTime.Now.Month;
                day = DateTime.Now.Day;
            }
            else
            {
                // Slices the padded value as four year digits, two month digits and two day
                // digits; int.Parse throws if any slice holds non-digits.
                year = int.Parse(initDate.Substring(0, 4));
                month = int.Parse(initDate.Substring(4, 2));
                day = int.Parse(initDate.Substring(6, 2));
            }
            if (IsShowStartTime)
            {
                // Combines the trade date with the chosen start time and subtracts 8 hours, so
                // 09:30:00 is sent as 01:30:00 on the same day, while a time before 08:00 moves to
                // the previous day. new DateTime throws if the parsed month or day is out of
                // range. The escaped '-' and ':' are emitted literally, which gives
                // yyyyMMdd-HH:mm:ss.
                DateTime dateTimeStart=new DateTime(year,month,day,StartTimeSpanEx.Hours,StartTimeSpanEx.Minutes,StartTimeSpanEx.Seconds).Subtract(new TimeSpan(8, 0, 0));
                var sTime = dateTimeStart.ToString("yyyyMMdd\\-HH\\:mm\\:ss");
                sb.AppendFormat(separator, "StartTime", sTime);
            }
            if (IsShowEndTime)
            {
                // Uses the same date and 8-hour shift as the start time, so both bounds stay in
                // one consistent offset.
                DateTime dateTimeEnd = new DateTime(year, month, day, EndTimeSpanEx.Hours, EndTimeSpanEx.Minutes, EndTimeSpanEx.Seconds).Subtract(new TimeSpan(8, 0, 0));
                var eTime = dateTimeEnd.ToString("yyyyMMdd\\-HH\\:mm\\:ss");
                sb.AppendFormat(separator, "EndTime", eTime);
            }
            if (TorrorenTradingStyleInfoVisiable)
            {
                // Sends the numeric Qty_type code of the selected style rather than its display
                // text; the same applies to benchmark below.
                sb.AppendFormat(separator, "tradingStyle", TorrorenTradingStyleInfo.Qty_type);
            }
            if (PegOrderAtLimitPriceVisiable)
            {
                sb.AppendFormat(separator, "pegOrderAtLimitPrice", PegOrderAtLimitPrice);
            }
            if (RecycleFlagVisiable)
            {
                sb.AppendFormat(separator, "recycleFlag", RecycleFlag);
            }
            if (OpenCallPctVisiable)
            {
                sb.AppendFormat(separator, "openCallPct", OpenCallPct);
            }
            if (CloseCallPctVisiable)
            {
                sb.AppendFormat(separator, "closeCallPct", CloseCallPct);
            }
            if (OpenCallVisiable)
            {
                sb.AppendFormat(separator, "openCall", OpenCall);
            }
            if (CloseCallVisiable)
            {
                sb.AppendFormat(separator, "closeCall", CloseCall);
            }
            if (PriceThresholdsVisiable)
            {
                // Replaces full-width commas with ASCII commas, so threshold lists typed with a
                // Chinese input method still split on ','. A null string here throws.
                sb.AppendFormat(separator, "priceThresholds", PriceThresholds.Replace("，", ","));
            }
            if (ParticipateRateThresholdsVisiable)
            {
                sb.AppendFormat(separator, "participateRateThresholds", ParticipateRateThresholds.Replace("，", ","));
            }
            if (BenchmarkVisiable)
            {
                sb.AppendFormat(separator, "benchmark", Benchmark.Qty_type);
            }
            if (MaxPartRateVisiable)
            {
                sb.AppendFormat(separator, "maxPartRate", MaxPartRate);
            }
            if (MinPartRateVisiable)
            {
                sb.AppendFormat(separator, "minPartRate", MinPartRate);
            }
            if (MinSizeVisiable)
            {
                sb.AppendFormat(separator, "minSize", MinSize);
            }
            if (DepthLevelVisiable)
            {
                sb.AppendFormat(separator, "depthLevel", DepthLevel);
            }
            if (ConfidenceVisiable)
            {
                // Confidence is entered as a percentage and sent as a fraction, so 80 becomes 0.8.
                // The four part-rate fields below are converted the same way.
                sb.AppendFormat(separator, "confidence", Confidence / 100d);
            }
            if (AutoCancelSecVisiable)
            {
                sb.AppendFormat(separator, "autoCancelSec", AutoCancelSec);
            }
            if (MaxOrderCntIn1MinuteVisiable)
            {
                sb.AppendFormat(separator, "maxOrderCntIn1Minute", MaxOrderCntIn1Minute);
            }
            if (MooPartRateVisiable)
            {
                sb.AppendFormat(separator, "mooPartRate", MooPartRate / 100d);
            }
            if (PostPartRateVisiable)
            {
                sb.AppendFormat(separator, "postPartRate", PostPartRate / 100d);
            }
            if (MocPartRateVisiable)
            {
                sb.AppendFormat(separator, "mocPartRate", MocPartRate / 100d);
            }
            if (PrePartRateVisiable)
            {
                sb.AppendFormat(separator, "prePartRate", PrePartRate / 100d);
            }
            if (MinAmtVisiable)
            {
                sb.AppendFormat(separator, "minAmt", MinAmt);
            }
            if (MaxAmtVisiable)
            {
                sb.AppendFormat(separator, "maxAmt", MaxAmt);
            }
        }
        #endregion

        #region 子母单撤单

        /// <summary>
        /// Each matching record is wrapped in a new StrategyInfo and cancelled through DoCancel,
        /// with StrategyInfoCancel passed as the completion callback. When nothing matches, no
        /// request is made.
        /// </summary>
        void CancelStrategy(string stockcode, int dir)
        {
            // A strategy is selected only for the given stock code. It must either not be in the
            // SSA success status, or the order direction dir must not be a sell while the
            // strategy is in that status. dir 0 matches every direction. dir 2 matches only
            // strategies that are not in that status. Any other dir matches status 1 with the same
            // direction. && binds tighter than ||, so each dir case is a separate alternative.
            var dd = StrategyDC.Ins.FindAll(p =>
                   p.StockCode == stockcode
                   && (p.StrategyStatus != ((int)StrategyStatus.SSA成功).ToString() || (SelectedIntelligent.IsNotSell(dir) && p.StrategyStatus == ((int)StrategyStatus.SSA成功).ToString()))
                   && (dir == 0 || dir == 2 && p.StrategyStatus != ((int)StrategyStatus.SSA成功).ToString() || "1" == p.StrategyStatus && p.Dir == dir));

            foreach (var d in dd)
            {
                var strategyInfo = new StrategyInfo(d);

                strategyInfo.DoCancel(StrategyInfoCancel);
            }
        }

        /// <summary>
        /// 策略单撤单回调
        /// </summary>
        /// <param name="isSucess"></param>
        /// <param name="obj"></param>
        public void StrategyInfoCancel(bool isSucess, object obj)
        {


        }

        #endregion//子母单撤单

        #region 设置是否限价

        /// <summary>
        /// Stores the flag and then chooses the order type. A limit price, Sniper, PEGGING, or
        /// VWAPPlus under broker company 1002 forces the entry with Qty_type 2 and locks the
        /// selector. Any other case restores Qty_type 1 and unlocks it. FirstOrDefault leaves
        /// OrdTypeInfo null if the list lacks that code.
        /// </summary>
        public void SetLimitPrice(bool isLimit)
        {
            IsLimitPrice = isLimit;
            if (isLimit || Sniper || PEGGING || (VWAPPlus && StrategyExecBroker.strategy_co_no == 1002))
            {
                OrdTypeInfo = OrdTypeInfos.FirstOrDefault(o => o.Qty_type == 2);
                OrdTypeInfoIsEnabled = false;
            }
            else
            {
                OrdTypeInfo = OrdTypeInfos.FirstOrDefault(o => o.Qty_type == 1);
                OrdTypeInfoIsEnabled = true;
            }
        }
        #endregion//设置是否限价

        #region 设置价格精度

        /// <summary>
        /// A null code returns the value unchanged. Non-HK codes are rounded to the code's
        /// Precision with Math.Round's default to-even midpoint rule. HK codes instead go through
        /// the tick-size lookup and, as a side effect, update PriceStepValue and PriceDecimal.
        /// </summary>
        public double SetPriceDecimal(CodeInfo code, double value)
        {
            if (code == null)
            {
                return value;
            }

            //港股的价格要转换为最小报价单位
            if (code.IsHK)
            {
                // Finds the tick band whose half-open range [begin_price, end_price) contains the
                // price and whose stock type matches. A price equal to a band's end_price
                // therefore falls into the next band.
                var HKPrice = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= value && value < o.end_price && code.StockType == o.stock_type);
                if (HKPrice != null)
                {
                    //委托步长
                    PriceStepValue = HKPrice.step_price;
                }
                else
                {
                    // Uses a 0.001 step when no band matches, and PriceDecimal is then derived
                    // from whichever step was chosen.
                    PriceStepValue = 1.0/1000;
                }
                PriceDecimal = CalculateHelper.GetPrecision(PriceStepValue);

                return CalculateHelper.GetHKPrice(value, PriceStepValue, PriceDecimal);
            }

            return Math.Round(value, code.Precision);
        }

        /// <summary>
        /// Only contracts with ExchangeNo below 3 take their decimal count from the quote; other
        /// exchanges keep the current PriceDecimal. The step is recomputed from PriceDecimal in
        /// every case, and also when no contract is selected.
        /// </summary>
        public void QuotSetPriceDecimal(StockRealTime marketData)
        {
            //上交所 的债券精度是3位
            if (SelectedContractCode != null && SelectedContractCode.ExchangeNo < 3)
            {
                PriceDecimal = marketData.PriceDecimal;
            }

            //设置步长
            PriceStepValue = ContractCodeCenter.GetStockStep(PriceDecimal);
        }
        #endregion//设置价格精度

        #region 获取小单间隔时间

        /// <summary>
        /// 获取小单间隔时间
        /// </summary>
        public double GetIntervalSecond()
        {
            double second = 0;
            if (IsShowBANDE)
            {
                // With an explicit start and end, the window is their difference: 09:30 to 14:00
                // gives 16200 s. An end before the start gives a negative value, which
                // GetSliceQuantity turns into 0.
                second = (EndTimeSpan - StartTimeSpan).TotalSeconds;

                // The 90-minute break is removed only when the window starts before 11:30 and ends
                // after 13:00, so in the example 16200 − 5400 = 10800 s.
                if (StartTimeSpan < new TimeSpan(11, 30, 0) && EndTimeSpan > new TimeSpan(13, 0, 0))
                {
                    second -= 90 * 60;//减去中午休息时间
                }
            }
            else
            {
                int minute = 0;
                // Otherwise the text such as "30分钟" has its unit stripped and is parsed, so 30
                // gives 1800 s. Text that does not parse leaves the result at 0.
                if (!string.IsNullOrWhiteSpace(MinuteText) && int.TryParse(MinuteText.Replace("分钟", "").Trim(), out minute))
                {
                    second = minute * 60;
                }
            }

            return second;
        }

        /// <summary>
        /// 获取小单数量
        /// </summary>
        public double GetSliceQuantity()
        {
            double second = GetIntervalSecond();
            // A non-positive window, or a missing or non-positive order interval, yields 0 slices
            // instead of a division by zero or a negative count.
            if (second <= 0 || OrderInterval == null || OrderInterval.Value <= 0)
            {
                return 0;
            }

            // Rounds up so a partial last interval still counts as a slice: a 250 s window at 100
            // s per order gives 3, and 10800 s at 60 s gives 180.
            return Math.Ceiling(second / OrderInterval.Value);
        }
        #endregion//小单间隔时间

        /// <summary>
        /// 拆分成委托限制数量类型
        /// </summary>
        /// <param name="accounts"></param>
        private void CalculateSubOrderSplits(IList<AccountItem> accounts, decimal lastprice)
        {
        }
     
        #region 创建策略信息
        /// <summary>
        /// 创建策略指令(返回结果是否创建成功，false参数检验不通过)
        /// </summary>
        /// <param name="calcParam"></param>
        /// <param name="paramMsg"></param>
        /// <param name="nStrategyNo"></param>
        /// <param name="nOrderBatchNo"></param>
        /// <param name="price"></param>
        /// <param name="strategyQty"></param>
        /// <param name="realParticipationRate"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        private StrategyInfo GenerationCommandStrategyInfo(CalcParam calcParam, string paramMsg, int nStrategyBatchNo, int nOrderBatchNo, double strategy_price,
            long strategyQty, AccountItem account, bool isOtherExch, ref bool showLimitTips, ref bool createStrategy,string commandIdStr="",string commandBatchNoStr="")
        {
            // createStrategy starts true and is cleared only by the broker fallback paths below.
            // Those paths still return a strategy object, so callers must check the flag as well
            // as the null return, which is reserved for failed input checks and declined
            // confirmations.
            createStrategy = true;
            var absStrategyQty = Math.Abs(strategyQty);

            var strategy = new StrategyInfo();
            strategy.AssetAccoNo = account.AssetAccoNo;
            strategy.TargetStrategyType = AlgorithmPolicy;

            if (StrategyExecBroker == null)
            {
                strategy.StrategyExecBroker = " ";
            }
            else
            {
                strategy.StrategyExecBroker = StrategyExecBroker.strategy_exec_broker;

                // Looks for an authorization of this broker, first by the account's product and
                // asset account and then by its company. Without either, the option broker is used
                // if its id is non-empty; otherwise the strategy is marked not creatable. With
                // one, the target type becomes "VWAP" and the market and stock-type checks follow.
                if (IsOpenOptionStrategy)
                {
                    //如果机构可编辑账户和产品有当前策略，则使用当前策略，否则默认策略执行商为VWAP
                    var companyItem1 = OrganStrategyAuthInfo.FirstOrDefault(p => p.pd_no == account.AccountInfo.ProductNo && p.asset_acco_no == account.AccountInfo.AssetAccoNo && p.strategy_exec_broker == StrategyExecBroker.strategy_exec_broker);
                    var companyItem2 = OrganStrategyAuthInfo.FirstOrDefault(p => p.co_no == account.AccountInfo.CoNo && p.strategy_exec_broker == StrategyExecBroker.strategy_exec_broker);
                    if (companyItem1 == null && companyItem2 == null)
                    {
                        if (StrategyExecOptionBroker.strategy_exec_broker != "")
                        {
                            strategy.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                        }
                        else
                        {
                            createStrategy = false;
                        }
                    }
                    else
                    {
                        strategy.TargetStrategyType = "VWAP";

                        //算法后台可以配置不支持的市场
                        if (StrategyExecBroker.allow_types != null && StrategyExecBroker.allow_types.Count() != 0)
                        {
                            var flag = "";

                            // allow_types holds dictionaries keyed by exchange number; the first
                            // one containing this exchange supplies flag, a ';'-separated list of
                            // stock types. For example, "1;3" with stock type 2 fails the check.
                            if (StrategyExecBroker.allow_types.FirstOrDefault(p => p.TryGetValue(calcParam.Stockcode.ExchangeNo, out flag)) != null)
                            {
                                if (!string.IsNullOrEmpty(flag))
                                {
                                    // When the stock type is not listed, the option broker
                                    // replaces this broker and the target type reverts to
                                    // AlgorithmPolicy; with no option broker id, creation is
                                    // refused.
                                    string[] arr = flag.Split(';');
                                    if (!arr.Contains(calcParam.Stockcode.StockType.ToString()))
                                    {
                                        if (StrategyExecOptionBroker.strategy_exec_broker != "")
                                        {
                                            strategy.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                                            strategy.TargetStrategyType = AlgorithmPolicy;
                                        }
                                        else
                                        {
                                            createStrategy = false;
                                            LogHelper.Logger.Warn(StrategyExecBroker.strategy_name + "算法不支持的证券类型" + calcParam.Stockcode.StockType);
                                        }
                                    }
                                }
                                else
                                {
                                    // An exchange entry with an empty value is treated as an
                                    // unsupported market and takes the same option-broker
                                    // fallback.
                                    LogHelper.Logger.Warn(StrategyExecBroker.strategy_name + "算法不支持的市场" + calcParam.Stockcode.ExchangeNo);
                                    if (StrategyExecOptionBroker.strategy_exec_broker != "")
                                    {
                                        strategy.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                                        strategy.TargetStrategyType = AlgorithmPolicy;
                                    }
                                    else
                                    {
                                        createStrategy = false;
                                    }
                                }
                            }
                            else
                            {
                                // No dictionary containing the exchange means the market is
                                // unconfigured, and the same fallback applies.
                                LogHelper.Logger.Warn(StrategyExecBroker.strategy_name + "算法没有配置相关市场！");
                                if (StrategyExecOptionBroker.strategy_exec_broker != "")
                                {
                                    strategy.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                                    strategy.TargetStrategyType = AlgorithmPolicy;
                                }
                                else
                                {
                                    createStrategy = false;
                                }
                            }
                        }
                    }
                }
            }

            // Appends onto the caller-supplied text, so paramMsg fields come first and each append
            // below adds one separator-formatted pair.
            var param = new StringBuilder(paramMsg);
            //参与率			ParticipationRate 
            param.AppendFormat(separator, "ParticipationRate", account.SingleParticipationRate);
            //总参与率			ParticipationRateAll
            param.AppendFormat(separator, "ParticipationRateAll", account.AllParticipationRate);
            
            //策略执行商	
            if (StrategyExecBroker == null)
            {
                // Without a selected broker, a single space stands in for the broker id and the
                // kind defaults to MotherOrder, so both keys are always present.
                param.AppendFormat(separator, "StrategyExecBroker", " ");
                param.AppendFormat(separator, "StrategyExecKind", (int)StrategyExecKind.MotherOrder);
            }
            else
            {
                param.AppendFormat(separator, "StrategyExecBroker", StrategyExecBroker.strategy_exec_broker);
                param.AppendFormat(separator, "StrategyExecKind", StrategyExecBroker.strategy_exec_kind);
            }

            param.AppendFormat(separator, "RaisingLimit", RaisingLimitInfo.Limit_type);

            //显示量参数
            if (TargetDisplayQtyVisiable)
            {
                param.AppendFormat(separator, "DisplayQty", TargetDisplayQty);
            }
            else
            {
                // DisplayQty is always sent, with 0 when the field is hidden.
                param.AppendFormat(separator, "DisplayQty", 0);
            }

            //两单间隔不能小于1秒
            if (OrderIntervalVisiable)
            {
                // A null OrderInterval makes the '<' comparison false, so the second clause is
                // what rejects null. Returning null stops creation before any later field is
                // written.
                if (OrderInterval < 1 || OrderInterval == null)
                {
                    Alert("委托间隔不能小于1s，请输入正确的值！");
                    return null;
                }

                param.AppendFormat(separator, "OrderInterval", OrderInterval);
            }

            if (CancleIntervalVisiable)
            {
                param.AppendFormat(separator, "CancleInterval", CancleInterval);
            }

            //修单间隔
            if (ModifyIntervalVisiable)
            {
                param.AppendFormat(separator, "ModifyInterval", ModifyInterval);
            }
            //清算金额
            if (FixedValueVisiable)
            {
                int? value = FixedValue;

                // Rejects a null value or one below a single lot (CodeMinQty).
                if (FixedValue < CodeMinQty || FixedValue == null)//固定值不能小于每手最小股数
                {
                    Alert("固定值不能小于每手最小股数");
                    return null;
                }

                var stockcode = CodeDC.Ins.FastFindFirst(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode);
                // Outside the STAR Market, a value that is not a whole number of lots is rounded
                // down with integer division: 250 with a 100-share lot becomes 200. STAR Market
                // codes, or a failed code lookup, keep the value as entered.
                if (stockcode?.CodeInfo != null && ((FixedValue % CodeMinQty) != 0 && !stockcode.CodeInfo.ISSTARMarket))//62139 算法平仓全部持仓，当持仓股数不是100的整数的时候，是错误的，委托没跑起来，策略很多浪费
                {
                    // 取倍数
                    value = (FixedValue / CodeMinQty) * CodeMinQty;
                }
                param.AppendFormat(separator, "FixedValue", value);
            }

            //清算比例
            if (FixedRatioVisiable)
            {
                param.AppendFormat(separator, "FixedRatio", FixedRatio);
            }

            if (LimitPriceVisiable)
            {
                if (showLimitTips)
                {
                    // The band check runs only while showLimitTips is still true, for a non-zero
                    // limit on a non-HK contract. Because showLimitTips is passed by ref and
                    // cleared after acceptance, a caller that reuses one variable across several
                    // accounts asks only once.
                    if (LimitPrice != 0
                        && SelectedContractCode != null
                        && !SelectedContractCode.IsHK)
                    {
                        //【算法下单】极限价格设置后没有做涨跌停限制。
                        var quot = QuotationDC.Instance.GetLastQuotationData(SelectedContractCode.ExchangeNo, SelectedContractCode.StockCode, (int)SubjectType.Etrade);
                        // The quote stores limit prices as scaled integers, so dividing by
                        // PriceUnit gives the real down-limit and up-limit prices that LimitPrice
                        // is compared with.
                        var down = (double)quot.stockData.DownPrice / quot.stockData.PriceUnit;
                        var up = (double)quot.stockData.UpPrice / quot.stockData.PriceUnit;
                        if (LimitPrice < down || LimitPrice > up)
                        {
                            var ret = Confirm("极限价格超过涨跌停限制，可能影响策略执行效果。", "极限价格确认");
                            // Anything but an explicit true, including a closed dialog, abandons
                            // creation.
                            if (ret != true || ret == null)
                            {
                                return null;
                            }
                            showLimitTips = false;
                        }
                    }
                }

                //限价
                param.AppendFormat(separator, "LimitPrice", LimitPrice);
            }

            if (AppendOrderPriceVisiable)
            {
                if (SubOrderPriceType == null)
                {
                    Alert("请选择补单价格类型");
                    return null;
                }
                param.AppendFormat(separator, "SubOrderPriceType", SubOrderPriceType.ParamValue);
                param.AppendFormat(separator, "SubOrderPriceSign", SubOrderPriceSign);
                // Rounds the supplement price to the instrument's decimals with halves going away
                // from zero, so 10.125 at 2 decimals becomes 10.13.
                var price = Math.Round(SubOrderPrice, calcParam.PriceDecimal, MidpointRounding.AwayFromZero);
                param.AppendFormat(separator, "SubOrderPrice", price);
            }

            if (AdvancedSettingsVisiable)
            {
                // Uses 3 decimals when no contract is selected. Saved advanced settings and then
                // saved mother-order settings are appended in that order.
                int stockprecision = SelectedContractCode == null ? 3 : SelectedContractCode.Precision;
                var dict = StrategyParamAdvancedSettingsViewModel.GetAdvancedSettingsDict(ConfigType.StrategyParamAdvancedSettings, stockprecision);
                foreach (KeyValuePair<string, string> pair in dict)
                {
                    param.AppendFormat(separator, pair.Key, pair.Value);
                }

                var stockAlgorithmDict = StockAlgorithmMotherOrderParamDlgViewModel.GetOrderParamSettingsDict(ConfigType.StockAlgorithmMotherOrderParamSettings);
                foreach (KeyValuePair<string, string> pair in stockAlgorithmDict)
                {
                    param.AppendFormat(separator, pair.Key, pair.Value);
                }
            }

            // These broker-specific extras are chosen by the broker id reached through
            // calcParam.StrategyParamModel, not through this instance's StrategyExecBroker
            // property.
            if (calcParam.StrategyParamModel?.strategyExecBroker?.strategy_exec_broker == "ldpassive01")
            {
                param.AppendFormat(separator, "LDPassivePriceType", calcParam.LDPassivePriceType.ParamValue);
                param.AppendFormat(separator, "LDPassivePriceMode",  Convert.ToInt32(calcParam.LDPassivePriceMode));
                param.AppendFormat(separator, "FloatRatio", calcParam.LDPassivePriceRate);
            }
            if (calcParam.StrategyParamModel?.strategyExecBroker?.strategy_exec_broker == "veltebex01")
            {
                param.AppendFormat(separator, "TransactionVolumeProportion", account.TransactionVolumeProportion);
            }
            if(GeneralRelativePriceLimitVisiablity)
            {
                string gpy = "GeneralLimitPrice";
                string gpz = "GeneralLimitOffset";
                string gqa = "GeneralOffsetValue";
                // Broker company 1002 receives the same three values under its own key names.
                if (StrategyExecBroker?.strategy_co_no == 1002)
                {
                    gpy = "ZalvoVelLimitPrice";
                    gpz = "ZalvoVelLimitOffset";
                    gqa = "ZalvoVelOffsetValue";
                }
                // The three general-limit keys are written only when both selections exist; a null
                // offset value is sent as 0.
                if (SelectedGeneralLimit != null && SelectedGeneralLimitOffset != null)
                {
                    param.AppendFormat(separator, gpy, SelectedGeneralLimit.Qty_type);
                    param.AppendFormat(separator, gpz, SelectedGeneralLimitOffset.Qty_type);
                    param.AppendFormat(separator, gqa, GeneralOffsetValue==null?0:GeneralOffsetValue);
                }
            }
            if (JnStrategyNoVisiablity && !string.IsNullOrEmpty(JnStrategyNo))
            {
                param.AppendFormat(separator, "JnStrategyNo", JnStrategyNo);
            }
            // GetStrategyStr returns an empty string when algorithmic trading is off, so
            // TargetStrategyParam is then empty and everything built above is dropped.
            var paramStr = GetStrategyStr(calcParam.Stockcode.ExchangeNo, param.ToString());

            strategy.TargetStrategyParam = paramStr.ToString().TrimEnd('^');

            return strategy;
        }

        /// <summary>
        /// Appends the order-type and clearing-mode fields to an already built parameter string and
        /// trims trailing '^'. It returns empty when IsArithmeticTrade is false. Missing selections
        /// become a single space through GetString, so each enabled key is still present.
        /// </summary>
        public string GetStrategyStr(int exchNo, string paramStr)
        {
            if (!IsArithmeticTrade)
            {
                return string.Empty;
            }
            var param = new StringBuilder(paramStr);

            //增加期权策略执行商字段参数
            if (IsOpenOptionStrategy)
            {
                param.AppendFormat(separator, "StrategyExecOptionBroker", GetString(StrategyExecOptionBroker?.strategy_exec_broker));
            }

            //委托类型
            if (TimeTypeVisiable)
            {
                param.AppendFormat(separator, "TimeTypeInfo", GetString(TimeTypeInfo?.Qty_type));
            }

            if(OrdTypeVisiable)
            {
                param.AppendFormat(separator, "OrdTypeInfo", GetString(OrdTypeInfo?.Qty_type));
            }
           
            //股票策略类型显示
            if (StrategyOrdTypeVisiable)
            {
                param.AppendFormat(separator, "StrategyOrdTypeInfo", GetString(StrategyOrdTypeInfo?.Qty_type));
            }
            //拿捏策略
            if (SingleQtyVisiable)
            {
                param.AppendFormat(separator, "SingleQtyInfo", GetString(SingleQtyInfo?.Qty_type));
            }
            //入集合竞价
            if (OpenCallPctVisiable)
            {
                param.AppendFormat(separator, "OpenCallPct", GetString(OpenCallPct));
            }
            //出集合竞价
            if (CloseCallPctVisiable)
            {
                param.AppendFormat(separator, "CloseCallPct", GetString(CloseCallPct));
            }
            //清算方式  1 固定值，按照固定值进行每单委托清算2 盘口深度，按照每单委托的盘口价格范围全部委托量清算3 历史算法成交，按照参与率N分钟的成交量清算
            if (DelegationQtyType == 1)//固定值
            {
                param.AppendFormat(separator, "FixedQuantity", GetString(FixedQuantity));
            }
            if (DelegationQtyType == 2)//盘口深度：1 ：3 档，盘口深度，按照每单委托的盘口价格范围全部委托量清算2 : 5档，盘口深度，按照每单委托的盘口价格范围全部委托量清算3 : 10 档，盘口深度，按照每单委托的盘口价格范围全部委托量清算4 : 20档，盘口深度，按照每单委托的盘口价格范围全部委托量清算5 : 盘口深度，委托数量=（盘口价格范围内的盘口累计未成交委托总量）*单笔挂单量比例
            {
                param.AppendFormat(separator, "Depth", GetString(Depth));
                param.AppendFormat(separator, "Proportional", GetString(Proportional));
            }

            if (DelegationQtyType == 3)//历史算法成交，按照参与率N分钟的成交量清算
            {
                param.AppendFormat(separator, "PastTime", GetString(PastTime));
                param.AppendFormat(separator, "TransactionVolumeProportion", GetString(TransactionVolumeProportion));
                param.AppendFormat(separator, "SingleMaxQty", GetString(SingleMaxQty));
            }

            // Compares against the enum member's hash code, which for an int-backed enum equals
            // its numeric value, so this matches the stored integer mode.
            if (DelegationQtyType.Equals(DelegationQtyEnum.auto.GetHashCode()))
            {
                param.AppendFormat(separator, "SubOrderQryMin", GetString(SubOrderQryMin));
                param.AppendFormat(separator, "SubOrderQryMax", GetString(SubOrderQryMax));
            }

            if (DelegationQtyType.Equals(DelegationQtyEnum.amount.GetHashCode()))
            {
                param.AppendFormat(separator, "SubOrderAmountMin", GetString(SubOrderAmountMin));
                param.AppendFormat(separator, "SubOrderAmountMax", GetString(SubOrderAmountMax));
            }
          
            // Trimming removes every trailing '^', so the result does not end with a dangling
            // delimiter.
            return param.ToString().TrimEnd('^');
        }

        /// <summary>
        /// Returns the default, a single space, for null, so an absent selection still yields a
        /// non-empty value for its key. Other values use ToString.
        /// </summary>
        private string GetString(object value, string def = " ")
        {
            if (value == null)
            {
                return def;
            }
            return value.ToString();
        }
        #endregion
    }
    #endregion//策略参数模型
}
