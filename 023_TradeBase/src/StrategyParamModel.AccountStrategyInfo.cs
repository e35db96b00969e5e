/*
 * Turns one account's share of a multi-account order into a StrategyInfo record for an algorithmic
 * parent order, and splits the overall participation rate across accounts. GenerationStrategyInfo
 * copies operator, account, security and sub-order rules into the record and picks the execution
 * channel, falling back to an option channel when the authorization or security-type checks reject
 * the main one. It then builds a parameter string from whichever view-model fields are visible.
 * Failed input validation shows an alert and returns null, while a channel rejection only clears
 * createStrategy and still returns the record. GetDiffParticipationRate writes the per-account
 * SingleParticipationRate and TransactionVolumeProportion that GenerationStrategyInfo reads into
 * that string, then runs product-level and stock-level rate checks.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Util;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DC = WELVAVEX.Client.DataCenter.DC;
using DictSubEntryConverter = WELVAVEX.Client.DataCenter.DictSubEntryConverter;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// 产生策略
        /// </summary>
        /// <param name="calcParam">计算参数dc</param>
        /// <param name="paramMsg">参数消息字符串</param>
        /// <param name="nStrategyBatchNo">多账户策略操作批量编号</param>
        /// <param name="nOrderBatchNo">多填批量编号</param>
        /// <param name="strategy_price">价格</param>
        /// <param name="strategyQty">策略量</param>
        /// <param name="sumTotalQty">总分配量</param>
        /// <param name="account">账户信息</param>
        /// <param name="isOtherExch"></param>
        /// <param name="createStrategy">是否继续添加策略</param>
        /// <param name="commandIdStr">指令编号</param>
        /// <param name="commandBatchNoStr">指令批量编号</param>
        /// <returns></returns>
        private StrategyInfo GenerationStrategyInfo(CalcParam calcParam, string paramMsg, int nStrategyBatchNo, int nOrderBatchNo, double strategy_price, long strategyQty, long sumTotalQty, AccountItem account, bool isOtherExch, ref bool showLimitTips, ref bool createStrategy, string commandIdStr = "", string commandBatchNoStr = "")
        {
            // createStrategy is reset to true on every call, and only the channel-selection block
            // below can clear it. A null result means a field must be corrected, while a non-null
            // result with createStrategy false means no usable channel was found, so callers need
            // to check both.
            createStrategy = true;
            // Quantity is stored as a magnitude. The signed strategyQty is still used further down
            // when scaling advanced settings by this account's share.
            long strategy_qty = Math.Abs(strategyQty);
            var tmpStrategy = new StrategyInfo();
            //账户信息
            tmpStrategy.ReturnFlag = false;
            // Operator number and company come from the logged-in operator; product, exchange
            // group and asset account come from the account being processed.
            tmpStrategy.CommandOperNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no;
            tmpStrategy.CoNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_co_no;
            tmpStrategy.ProductNo = account.AccountInfo.ProductNo;
            tmpStrategy.ProductName = account.AccountInfo.ProductName;
            tmpStrategy.ExchGroupNo = account.AccountInfo.ExchGroupNo;
            tmpStrategy.ExchGroupName = account.AccountInfo.ExchGroupName;
            tmpStrategy.AssetAccoNo = account.AccountInfo.AssetAccoNo;
            tmpStrategy.AssetAccoName = account.AccountInfo.AssetAccoName;
            //组合-证券-市场-成交
            tmpStrategy.ComboCode = calcParam.ComboCode == null ? "" : calcParam.ComboCode.ComboCode;
            tmpStrategy.StockCode = calcParam.Stockcode.Code;
            tmpStrategy.StockName = calcParam.Stockcode.Name;
            tmpStrategy.InveRemarkInfo = this.InveRemarkInfo;
            if (isOtherExch)
            {
                // For the other-exchange leg, exchange number 3 becomes 4 and any other value
                // becomes 3. The display name is looked up in the exch_no dictionary with the
                // swapped number, so it matches the leg rather than the selected security.
                tmpStrategy.ExchangeNo = calcParam.Stockcode.ExchangeNo == 3 ? 4 : 3;
                tmpStrategy.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", $"{tmpStrategy.ExchangeNo}");
            }
            else
            {
                tmpStrategy.ExchangeNo = calcParam.Stockcode.ExchangeNo;
                tmpStrategy.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", $"{calcParam.Stockcode.ExchangeNo}");
            }

            //子单规则
            tmpStrategy.SubOrderQty = account.SubOrderQty;
            tmpStrategy.SubOrderQryMin = account.SubOrderQryMin;
            tmpStrategy.SubOrderQryMax = account.SubOrderQryMax;
            tmpStrategy.SubOrderAmountMin = account.SubOrderAmountMin;
            tmpStrategy.SubOrderAmountMax = account.SubOrderAmountMax;

            //操作-子母批次号
            //指令编号
            tmpStrategy.Dir = account.Direction;
            tmpStrategy.CommandId = account.CommandID;
            tmpStrategy.CommandBatchNo = account.BatchNo;
            tmpStrategy.StrategyQty = strategy_qty;
            tmpStrategy.OrderMsg = "策略下达中...";
            tmpStrategy.StrategyPrice = strategy_price;
            // The ldpassive01 channel always uses price type 14. Every other channel takes the
            // selected price type, or 0 when none is selected.
            tmpStrategy.PriceType = StrategyExecBroker?.strategy_exec_broker == "ldpassive01" ? 14 : PriceType?.Qty_type ?? 0;
            //港股通不支持限价 改为增强限价
            if (calcParam.IsHK)
            {
                //港股特有 港股特有
                tmpStrategy.StrategyPriceType = calcParam.DeclareType;
            }

            //算法信息
            tmpStrategy.TargetStrategyType = AlgorithmPolicy;

            // InitDate is an integer in yyyymmdd form: dividing by 10000 gives the year, dividing
            // by 100 then taking the remainder by 100 gives the month, and the remainder by 100
            // gives the day.
            DateTime dtTmp = new DateTime(
                OperatorManager.Instance.GetOperatorInfo().InitDate / 10000,
                (OperatorManager.Instance.GetOperatorInfo().InitDate / 100) % 100,
                OperatorManager.Instance.GetOperatorInfo().InitDate % 100);
            TimeSpan tsTmp = this.EndDate - dtTmp;

            int iDate = 0;
            // Only whole days count. If EndDate is three days and some hours after the init date,
            // iDate is 3. If EndDate is on or before it, the span is zero or negative and iDate
            // stays 0.
            if (tsTmp.Days > 0)
            {
                iDate = tsTmp.Days;
            }
            // With StrategyEffectDate off, validity is 0 whatever the end date.
            tmpStrategy.StrategyValidType = StrategyEffectDate ? iDate : 0;

            #region 选算法通道
            // With no channel selected, a single space and kind 1 are used. The same pair is
            // written into the parameter string below, so the record and the string agree.
            if (StrategyExecBroker == null)
            {
                tmpStrategy.StrategyExecBroker = " ";
                tmpStrategy.StrategyExecKind = 1;
            }
            else
            {
                tmpStrategy.StrategyExecBroker = StrategyExecBroker.strategy_exec_broker;
                tmpStrategy.StrategyExecKind = StrategyExecBroker.strategy_exec_kind;
                // The option fallback applies only when the parent-order option strategy switch is
                // on. Otherwise the selected channel is kept with no authorization or type checks.
                if (IsOpenOptionStrategy)
                {
                    //开启了母单期权策略
                    var accountAuth =
                        OrganStrategyAuthInfo.FirstOrDefault(p =>
                            //证券账户账单
                            p.pd_no == account.AccountInfo.ProductNo &&
                            p.asset_acco_no == account.AccountInfo.AssetAccoNo &&
                            p.strategy_exec_broker == StrategyExecBroker.strategy_exec_broker);
                    // Authorization is looked up at two levels: an entry matching product, asset
                    // account and channel, or an entry matching the account's company and channel.
                    // Either match sends control into the type checks below.
                    var companyAuth =
                        OrganStrategyAuthInfo.FirstOrDefault(p =>
                            //公司级鉴权
                            p.co_no == account.AccountInfo.CoNo &&
                            p.strategy_exec_broker == StrategyExecBroker.strategy_exec_broker);
                    //如果账户没有授权算法通道，就认为没有限制
                    if (accountAuth == null && companyAuth == null)
                    {
                        //如果标的为期权，并且选择了母单期权算法
                        if (StrategyExecOptionBroker.strategy_exec_broker != "")
                        {
                            //期权算法下单通道
                            tmpStrategy.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                            tmpStrategy.StrategyExecKind = StrategyExecOptionBroker.strategy_exec_kind;
                        }
                        else
                        {
                            // No authorization entry matched and the option channel's broker
                            // string is empty, so no fallback exists and the strategy is flagged
                            // as not creatable.
                            createStrategy = false;
                        }
                    }
                    else
                    {
                        // An authorized channel is forced to VWAP. Each option fallback below
                        // restores AlgorithmPolicy, so VWAP survives only when the main channel is
                        // kept, including the case where allow_types is null or empty and no type
                        // check runs.
                        tmpStrategy.TargetStrategyType = "VWAP";
                        //校验证券类型与交易所支持类型
                        if (StrategyExecBroker.allow_types != null && StrategyExecBroker.allow_types.Count() != 0)
                        {
                            string typeCode = "";
                            // allow_types entries are searched with TryGetValue by exchange
                            // number. FirstOrDefault stops at the first entry containing the
                            // security's exchange, so typeCode holds that entry's value; when none
                            // contains it, allowStockType is null.
                            var allowStockType = StrategyExecBroker.allow_types.FirstOrDefault((p) => { return p.TryGetValue(calcParam.Stockcode.ExchangeNo, out typeCode); });
                            //能取到值，则校验类型，取不到值证明没有给当前交易所类型进行设置，则无法进行拦截
                            if (allowStockType != null)
                            {
                                if (!typeCode.IsNullOrEmpty())
                                {
                                    // typeCode is a semicolon-separated list compared as strings
                                    // with StockType.ToString(). For example, "1;2" accepts type 2
                                    // but rejects type 5, and a rejected security moves to the
                                    // option channel or, without one, clears createStrategy and
                                    // logs a warning.
                                    if (!typeCode.Split(';').Contains(calcParam.Stockcode.StockType.ToString()))
                                    {
                                        //如果标的为期权，并且选择了母单期权算法
                                        if (StrategyExecOptionBroker.strategy_exec_broker != "")
                                        {
                                            //期权算法下单通道
                                            tmpStrategy.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                                            tmpStrategy.StrategyExecKind = StrategyExecOptionBroker.strategy_exec_kind;
                                            tmpStrategy.TargetStrategyType = AlgorithmPolicy;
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
                                    // An exchange entry with an empty type list is treated as an
                                    // unsupported market and gets the same option-channel
                                    // fallback.
                                    LogHelper.Logger.Warn(StrategyExecBroker.strategy_name + "算法不支持的市场" + calcParam.Stockcode.ExchangeNo);

                                    //如果标的为期权，并且选择了母单期权算法
                                    if (StrategyExecOptionBroker.strategy_exec_broker != "")
                                    {
                                        //期权算法下单通道
                                        tmpStrategy.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                                        tmpStrategy.StrategyExecKind = StrategyExecOptionBroker.strategy_exec_kind;
                                        tmpStrategy.TargetStrategyType = AlgorithmPolicy;
                                    }
                                    else
                                    {
                                        createStrategy = false;
                                    }
                                }
                            }
                            else
                            {
                                // No entry covers the security's exchange. This is logged and
                                // handled by the same fallback.
                                LogHelper.Logger.Warn($"{StrategyExecBroker.strategy_name}算法没有配置相关市场！");
                                //如果标的为期权，并且选择了母单期权算法
                                if (StrategyExecOptionBroker.strategy_exec_broker != "")
                                {
                                    //期权算法下单通道
                                    tmpStrategy.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                                    tmpStrategy.StrategyExecKind = StrategyExecOptionBroker.strategy_exec_kind;
                                    tmpStrategy.TargetStrategyType = AlgorithmPolicy;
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
            #endregion
            //金额
            tmpStrategy.StrategyAmt = tmpStrategy.StrategyQty *
                                      (tmpStrategy.StrategyPrice < 0.0001 ? 0 : account.AllAMT);
            // The amount above is quantity times account.AllAMT, or 0 when the price is below
            // 0.0001, so a zero price gives amount 0 whatever the quantity. BatchNo takes the
            // order batch number and StrategyBatchNo the multi-account batch number; they are
            // separate values.
            tmpStrategy.BatchNo = nOrderBatchNo;
            // The minimum order amount defaults to the client config value min_strategy_amt (0
            // when absent). The on-screen MinAmt replaces it whenever that field is visible.
            tmpStrategy.MinStrategyOrderAmt =
                ConfigCenter.Instance.GetConfigDouble(ConfigType.CFG_LDCLIENT, "min_strategy_amt", 0);
            if (MinAmtVisiable)
            {
                tmpStrategy.MinStrategyOrderAmt = MinAmt.Value;
            }
            tmpStrategy.StrategyBatchNo = nStrategyBatchNo;
            //参数
            StringBuilder strMsgTmp = new StringBuilder(paramMsg);
            // Each AppendFormat adds one key/value pair through the separator format. The
            // participation rates written here are the per-account values on the AccountItem, not
            // the on-screen total.
            strMsgTmp.AppendFormat(separator, "ParticipationRate", account.SingleParticipationRate);
            strMsgTmp.AppendFormat(separator, "ParticipationRateAll", account.AllParticipationRate);
            if (StrategyExecBroker == null)
            {
                strMsgTmp.AppendFormat(separator, "StrategyExecBroker", " ");
                strMsgTmp.AppendFormat(separator, "StrategyExecKind", 1);
            }
            else
            {
                strMsgTmp.AppendFormat(separator, "StrategyExecBroker", StrategyExecBroker.strategy_exec_broker);
                strMsgTmp.AppendFormat(separator, "StrategyExecKind", StrategyExecBroker.strategy_exec_kind);
            }
            strMsgTmp.AppendFormat(separator, "RaisingLimit", RaisingLimitInfo.Limit_type);

            //这两个参数界面删除了 显示时默认为0 其他算法打开保存 会出错
            if (TargetDisplayQtyVisiable)
            {
                strMsgTmp.AppendFormat(separator, "DisplayQty", TargetDisplayQty);
            }
            else
            {
                // A hidden display quantity still writes DisplayQty 0, so the key is present for
                // every algorithm.
                strMsgTmp.AppendFormat(separator, "DisplayQty", 0);
            }

            if (OrderIntervalVisiable)
            {
                // A null or sub-second interval aborts the whole strategy with an alert and null,
                // before any key is written for it.
                if (OrderInterval == null || OrderInterval < 1)
                {
                    Alert("委托间隔不能小于1s，请输入正确的值！");
                    return null;
                }
                strMsgTmp.AppendFormat(separator, "OrderInterval", OrderInterval);
            }
            if (CancleIntervalVisiable)
            {
                strMsgTmp.AppendFormat(separator, "CancleInterval", CancleInterval);
            }
            if (ModifyIntervalVisiable)
            {
                strMsgTmp.AppendFormat(separator, "ModifyInterval", ModifyInterval);
            }
            if (FixedValueVisiable)
            {
                // FixedValue must be set and at least CodeMinQty; otherwise the strategy is
                // aborted.
                if (FixedValue == null || FixedValue < CodeMinQty)
                {
                    Alert("固定值不能小于每手最小股数");
                    return null;
                }

                if (FixedValue != null)
                {
                    int? tmpValue = FixedValue;
                    var code = DC.CodeDC.Ins.FastFindFirst(SelectedContractCode.ExchangeNo,
                        SelectedContractCode.StockCode)?.CodeInfo;
                    //设置的参数中,只有新股/转债才允许添加零股
                    if (code != null)
                    {
                        // Outside STAR-market codes, a value that is not a whole number of lots is
                        // rounded down by integer division: 250 with CodeMinQty 100 gives
                        // 250/100*100 = 200. If the selected contract is not found in CodeDC, the
                        // value is written unchanged.
                        if (FixedValue % CodeMinQty != 0 && !code.ISSTARMarket)
                        {
                            tmpValue = FixedValue / CodeMinQty * CodeMinQty;
                        }
                    }
                    strMsgTmp.AppendFormat(separator, "FixedValue", tmpValue);
                }
            }
            if (FixedRatioVisiable)
            {
                strMsgTmp.AppendFormat(separator, "FixedRatio", FixedRatio);
            }
            //价格是可能是0的，需要判断放开
            if (LimitPriceVisiable)
            {
                // showLimitTips is a ref flag. Once the user accepts an out-of-range limit price
                // it becomes false, so a caller passing the same variable for each account is
                // prompted at most once. Declining or closing the dialog returns null.
                if (showLimitTips)
                {
                    //价格是可能是0的，需要判断放开
                    if (LimitPrice != 0 && SelectedContractCode != null && !SelectedContractCode.IsHK)
                    {
                        var quotationData = DC.QuotationDC.Instance.GetLastQuotationData(SelectedContractCode.ExchangeNo,
                            SelectedContractCode.StockCode);
                        // Limit-down and limit-up prices are scaled integers divided by PriceUnit;
                        // for example, DownPrice 9000 with PriceUnit 1000 gives 9.0. A LimitPrice
                        // of 0 and Hong Kong codes skip this range check.
                        double lowerLimitPrice = (double)quotationData.stockData.DownPrice / (double)quotationData.stockData.PriceUnit;
                        double upperLimitPrice = (double)quotationData.stockData.UpPrice / (double)quotationData.stockData.PriceUnit;
                        if (LimitPrice < lowerLimitPrice || LimitPrice > upperLimitPrice)
                        {
                            bool? confirmText = false;
                            string menssage = "极限价格超过涨跌停限制，可能影响策略执行效果。";
                            confirmText =  Confirm(menssage, "极限价格确认");
                            if (confirmText == false || confirmText == null)
                            {
                                return null;
                            }
                            else
                            {
                                showLimitTips = false;
                            }
                        }
                    }
                }
                // LimitPrice is written whether or not the range check ran.
                strMsgTmp.AppendFormat(separator, "LimitPrice", LimitPrice);
            }
            if (AppendOrderPriceVisiable)
            {
                // A missing top-up price type aborts with null.
                if (SubOrderPriceType == null)
                {
                    Alert("请选择补单价格类型");
                    return null;
                }
                strMsgTmp.AppendFormat(separator, "SubOrderPriceType", SubOrderPriceType.ParamValue);
                strMsgTmp.AppendFormat(separator, "SubOrderPriceSign", SubOrderPriceSign);
                // The price is rounded to the security's decimals with midpoints away from zero;
                // for example, 10.125 with PriceDecimal 2 becomes 10.13.
                decimal subOrderPrice = Math.Round(SubOrderPrice, calcParam.PriceDecimal, MidpointRounding.AwayFromZero);
                strMsgTmp.AppendFormat(separator, "SubOrderPrice", subOrderPrice);
            }
            //高级设置.
            if (AdvancedSettingsVisiable)
            {
                // Advanced settings are read from client config using the selected contract's
                // precision, or 3 when no contract is selected.
                Dictionary<string, string> viewModel =
                    StrategyParamAdvancedSettingsViewModel.GetAdvancedSettingsDict(ConfigType.CFG_LDCLIENT,
                        SelectedContractCode == null ? 3 : SelectedContractCode.Precision);
                foreach (var item in viewModel)
                {
                    if ((OnceFairTrade || FairTrade) && (item.Key.Equals("Proportional") || item.Key.Equals("TransactionVolumeProportion")))
                    {
                        // In fair-trade modes, Proportional and TransactionVolumeProportion are
                        // scaled by this account's share: strategyQty 3000 of sumTotalQty 10000
                        // turns a setting of 20 into 6.
                        double proportion = (double)(strategyQty * 1.0 / sumTotalQty); //不同账户有不同的比例
                        strMsgTmp.AppendFormat(separator, item.Key, (double.Parse(item.Value) * proportion).ToString());
                    }
                    else if (item.Key.Equals("SingleMaxQty"))
                    {
                        // SingleMaxQty is scaled by the same share in every mode, cut to whole
                        // hundreds, and raised to at least 100. A share of 0.3 with setting 1000
                        // gives (int)(300/100)*100 = 300, and a share of 0.05 gives 0, raised to
                        // 100. A setting of 0 or less is written as 0.
                        int tmpQty = int.Parse(item.Value);
                        int? singleMaxQty = 0;
                        if (tmpQty > 0)
                        {
                            singleMaxQty =
                                (int)((strategyQty * 1.0 / sumTotalQty) * tmpQty / 100) * 100;
                            if (singleMaxQty < 100)
                                singleMaxQty = 100;
                        }

                        strMsgTmp.AppendFormat(separator, item.Key, singleMaxQty.ToString());
                    }
                    else
                        strMsgTmp.AppendFormat(separator, item.Key, item.Value);
                }

                // Product-level order parameters are appended unchanged after the client-level
                // ones. A key present in both sets therefore appears twice in the string.
                Dictionary<string, string> viewModel2 = StockAlgorithmMotherOrderParamDlgViewModel.GetOrderParamSettingsDict(ConfigType.CFG_PRODUCT);
                foreach (var item in viewModel2)
                {
                    strMsgTmp.AppendFormat(separator, item.Key, item.Value);
                }

            }
            // This writes the account's already-split proportion rather than the on-screen value.
            if (TransactionVolumeVisiable)
            {
                //成交量占比被动算法，不用区分现货期权
                strMsgTmp.AppendFormat(separator, "TransactionVolumeProportion", account.TransactionVolumeProportion);
            }
            //本地被动算法价格上下文类型
            if (calcParam.StrategyParamModel?.strategyExecBroker?.strategy_exec_broker == "ldpassive01")
            {
                // These extra price-context keys are added only for the ldpassive01 channel, read
                // here from calcParam's StrategyParamModel rather than this instance's
                // StrategyExecBroker. The mode is written as its GetHashCode() value.
                strMsgTmp.AppendFormat(separator, "LDPassivePriceType", calcParam.LDPassivePriceType.ParamValue);
                strMsgTmp.AppendFormat(separator, "LDPassivePriceMode", calcParam.LDPassivePriceMode.GetHashCode());
                strMsgTmp.AppendFormat(separator, "FloatRatio", calcParam.LDPassivePriceRate);
            }

            //一般相对价格限制
            if (GeneralRelativePriceLimitVisiablity)
            {
                string generalLimitPrice = "GeneralLimitPrice"; //只有相对
                string generalLimitOffset = "GeneralLimitOffset";
                string generalOffsetValue = "GeneralOffsetValue";
                // When the channel's strategy_co_no is 1002, the three relative-limit values are
                // written under alternate key names with the same values.
                if (StrategyExecBroker?.strategy_co_no == 1002)
                {
                    //特定通道字段
                    generalLimitPrice = "HuaChuangLimitPrice";
                    generalLimitOffset = "HuaChuangLimitOffset";
                    generalOffsetValue = "HuaChuangOffsetValue";
                }

                // Both selections must be set or none of the three keys is written. A null offset
                // value is written as 0.
                if (SelectedGeneralLimit != null && SelectedGeneralLimitOffset != null)
                {
                    strMsgTmp.AppendFormat(separator, generalLimitPrice, SelectedGeneralLimit.Qty_type);

                    strMsgTmp.AppendFormat(separator, generalLimitOffset, SelectedGeneralLimitOffset.Qty_type);

                    strMsgTmp.AppendFormat(separator, generalOffsetValue, GeneralOffsetValue ?? 0);
                }
            }

            //策略编号参数
            if (JnStrategyNoVisiablity && !string.IsNullOrEmpty(JnStrategyNo))
            {
                // The strategy number is written only when its field is visible and non-empty.
                strMsgTmp.AppendFormat(separator, "JnStrategyNo", JnStrategyNo);
            }

            // TrimEnd strips trailing '^' characters from the assembled text before it is stored.
            tmpStrategy.TargetStrategyParam = strMsgTmp.ToString().TrimEnd('^');
            tmpStrategy.StrategyOperWay = calcParam.StrategyOperWay;


            //存到留痕里
            tmpStrategy.RemarkInfo =
                JSONHelper.MultiStrategyParamToJSONStringForMarkInfo(account.AccountInfo.ToString(),
                    account.AccountInfo.NAV, account.StockPositionInfo == null ? 0d : account.StockPositionInfo.OrderAvailableQty,
                    calcParam.QtyTypeInfo.Name_type, calcParam.Volume, calcParam.VolumeUnit,
                    account.CalcOrderQty.Value, calcParam.LastPrice,
                    calcParam.IsHK ? account.AccountInfo.HKAvailable : account.AccountInfo.Available,
                    calcParam.Stockcode.Code, calcParam.DirName, strategy_price,
                    calcParam.AllotTypeInfo.Name_type, TimeTypeInfo.Name_type, tmpStrategy.TargetStrategyType,
                    PriceType?.Name_type, TradingStyleInfo.Name_type, ParticipationRate,
                    RelativeLimitPriceInfo.Name_type, ChangeTypestringInfo.Name_type,
                    ChangeTypestringInfo.Volume ?? 0, RaisingLimitInfo.Name_type,
                    TargetDisplayQtyVisiable ? TargetDisplayQty : 0);
            // RemarkInfo is a JSON trail of the inputs behind this account's quantity and
            // parameters. Available funds use the Hong Kong figure for Hong Kong securities, and
            // position quantity is 0 when the account has no position info.
            LogHelper.Logger.Debug(tmpStrategy.RemarkInfo);


            //添加留痕策略指令信息
            tmpStrategy.AccoConcatInfo =
                JSONHelper.MultiStrategyParamToJSONStringForCopyCommInfo(calcParam.GroupID.ToString(), calcParam.Stockcode.Code, calcParam.PriceTypeInfo == null ? "" : calcParam.PriceTypeInfo.Name_type, calcParam.DirName,
                    calcParam.QtyTypeInfo == null ? "" : calcParam.QtyTypeInfo.Name_type, calcParam.Volume, calcParam.AllotTypeInfo == null ? "" : calcParam.AllotTypeInfo.Name_type, tmpStrategy.Price,
                    TimeTypeInfo.Name_type, MinuteText == null ? "0" : MinuteText, StartTimeSpan.ToString(),
                    EndTimeSpan.ToString(),
                    tmpStrategy.TargetStrategyType, PriceType?.Name_type,
                    TradingStyleInfo.Name_type, ParticipationRate, RelativeLimitPriceInfo.Name_type,
                    ChangeTypestringInfo.Name_type, ChangeTypestringInfo.Volume ?? 0, calcParam.IsSHSFMarket, 
                    RaisingLimitInfo.Name_type, TargetDisplayQty, commandBatchNoStr);
            // AccoConcatInfo records the instruction-level inputs as JSON: group, price, quantity
            // and allotment types, time window, algorithm settings and commandBatchNoStr. Null
            // type infos become empty strings and a null MinuteText becomes "0".
            LogHelper.Logger.Debug(tmpStrategy.AccoConcatInfo);

            // The record is returned even when createStrategy was cleared; the caller decides
            // whether to use it.
            return tmpStrategy;
        }

        /// <summary>
        /// 计算 子母/策略明细比为
        /// </summary>
        /// <param name="accounts">账户列表，用于计算比例</param>
        /// <param name="totalcalcqty">总量</param>
        /// <param name="isOtherExch"></param>
        private bool GetDiffParticipationRate(IEnumerable<AccountItem> accounts, long totalcalcqty, ref bool tipsShow, ref bool? result, bool isOtherExch = false)
        {
            // Assigns each account its participation rate, then validates the result. In
            // fair-trade modes, the rate is split by the account's share of totalcalcqty and
            // truncated to three decimals: 0.25 with a one-third share gives 83.33 per thousand,
            // floored to 83, so 0.083. Otherwise every account gets the full rate.
            foreach (AccountItem item in accounts)
            {
                if (OnceFairTrade || FairTrade)
                {
                    // The other-exchange leg uses OtherExchQty and its own property, so separate
                    // calls for the two legs do not overwrite each other.
                    if (isOtherExch)
                        item.SingleOtherExchParticipationRate =
                            Math.Round(
                                Math.Floor(ParticipationRate * ((double)item.OtherExchQty * 1.0 / totalcalcqty) * 1000) /
                                1000, 3, MidpointRounding.AwayFromZero);
                    else
                    {
                        // Math.Floor does the truncation; Math.Round to 3 digits only removes
                        // floating-point noise left by the division by 1000. As a result, the
                        // rates summed over accounts can fall slightly below the entered rate.
                        item.SingleParticipationRate =
                            Math.Round(
                                Math.Floor(ParticipationRate * ((double)item.CalcOrderQty * 1.0 / totalcalcqty) * 1000) /
                                1000, 3, MidpointRounding.AwayFromZero);
                        //成交量占比百分数后续不用校验参与率，校验也不报错
                        if (TransactionVolumeVisiable)
                            item.TransactionVolumeProportion =
                                Math.Round(
                                    Math.Floor(TransactionVolumeProportion * ((double)item.CalcOrderQty * 1.0 / totalcalcqty) * 1000) /
                                    1000, 3, MidpointRounding.AwayFromZero);
                    }
                }
                else
                {
                    // Outside fair-trade modes no split happens, and the transaction-volume
                    // proportion is copied only when that field is visible.
                    if (isOtherExch)
                        item.SingleOtherExchParticipationRate = ParticipationRate;
                    else
                    {
                        item.SingleParticipationRate = ParticipationRate;
                        if (TransactionVolumeVisiable)
                            item.TransactionVolumeProportion = TransactionVolumeProportion;
                    }
                }
            }
            // The product-level check runs first, and && skips the stock-level check once it
            // fails. Both checks share tipsShow and result by ref, so prompts and the user's
            // answer carry across them.
            return GetDiffParticipationRateProd(accounts, ref tipsShow, ref result, isOtherExch) && GetDiffParticipationRateStock(accounts, ref tipsShow, ref result, isOtherExch);
        }

    }
}
