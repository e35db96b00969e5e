/*
 * Turns each order into a strategy submission record, and spreads a participation rate across a
 * batch of orders. GenerationStrategyInfo copies order and operator fields into a StrategyInfo and
 * picks the strategy price and execution gateway. When the main gateway is not authorised or
 * rejects the security, it falls back to the option gateway. It validates the view-model's
 * interval, fixed-value, fixed-ratio and limit-price inputs and packs them into a delimited
 * parameter string plus a JSON copy-order payload. GetDiffParticipationRate writes a rate onto
 * every OrderInfo in place, then runs a per-product check and, only if that passes, a per-stock
 * check.
 */
using System;
using System.Text;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.GridViewPlugin;
using Telerik.Windows.Data;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.Service;
using System.Security.AccessControl;
using System.Collections.Concurrent;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.DataCenter.Model;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// 生成策略下单数据
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private StrategyInfo GenerationStrategyInfo(OrderInfo order, string paramMsg, int nStrategyBatchNo, int nOrderBatchNo, ref bool showLimitTips, ref bool createStrategy, string commandIdStr = "", string commandBatchNoStr = "")
        {
            // createStrategy starts true and is cleared only when no usable gateway is found; even
            // then a StrategyInfo is still returned, so callers must read the flag. A null return
            // instead means a validation alert fired or the user declined the limit-price prompt.
            createStrategy = true;
            StrategyInfo strategyInfo = new StrategyInfo()
            {
                ReturnFlag = false,
                CommandOperNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no, //委托操作员
                CoNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_co_no,

                ProductNo = order.Product_No,
                ProductName = order.Product_Name,
                ExchGroupNo = order.Exch_group_No,
                ExchGroupName = order.Exch_Group_Name,
                AssetAccoNo = order.Asset_account_No,
                AssetAccoName = order.Asset_Account_Name,
                ComboCode = order.ComboCode,
                StockCode = order.StockCode,
                StockName = order.StockName,
                ExchangeNo = order.Exchange_no,
                ExchangeName = WELVAVEX.Client.DataCenter.DictSubEntryConverter.GetDictByFiled("exch_no", order.Exchange_no.ToString()),
                Dir = order.Direction,
                CommandId = order.Command_id,
                CommandBatchNo = order.Command_Batch_no,
                StrategyQty = order.VolumeTotalOriginal,
                MaxQty = order.VolumeTotalOriginal,
                OrderMsg = "策略下达中...",
            };

            // The security lookup may find nothing; MinUnit is then left at its default, and the
            // allow_types check below treats a null stockCode as having no configured market.
            CodeData stockCode = CodeDC.Ins.FastFindFirst(order.Exchange_no, order.StockCode);
            if (stockCode != null)
            {
                strategyInfo.MinUnit = stockCode.CodeInfo.MinUnit;
            }

            // Basket orders (PriceType 6) carry their own LPrice, and the selected price type is
            // kept separately in OStrategyPriceType while PriceType is forced to 6.
            if (order.PriceType == 6)
            {
                //一篮子组合策略暂时不计算策略价格和金额,设置为0
                strategyInfo.StrategyPrice = order.LPrice;
                strategyInfo.PriceType = 6;
                strategyInfo.OStrategyPriceType = PriceType?.Qty_type ?? 0;
            }
            else if ((StrategyExecBroker != null && StrategyExecBroker.strategy_exec_broker == "citic")
                || (PriceType != null && (PriceType.Qty_type == 2 || PriceType.Qty_type == 10)))
            {
                // The limit price is used only for the citic gateway or when the selected price
                // type's Qty_type is 2 or 10; every other case sends price 0, which also makes
                // StrategyAmt 0 below.
                strategyInfo.StrategyPrice = order.LimitPrice;
                strategyInfo.PriceType = PriceType?.Qty_type ?? 0;
            }
            else
            {
                strategyInfo.StrategyPrice = 0.0;
                strategyInfo.PriceType = PriceType?.Qty_type ?? 0;
            }

            // These pass through from the order unchanged; TargetStrategyType may be overwritten
            // with "VWAP" by the option branch further down.
            strategyInfo.PrePriceType = order.PrePriceType;
            strategyInfo.OffsetPrice = order.OffsetPrice;
            strategyInfo.TargetStrategyType = AlgorithmPolicy;

            // InitDate is an integer packed as year*10000 + month*100 + day, so integer division
            // and modulo recover each part.
            DateTime initdate = new DateTime(OperatorManager.Instance.GetOperatorInfo().InitDate / 10000, OperatorManager.Instance.GetOperatorInfo().InitDate / 100 % 100, OperatorManager.Instance.GetOperatorInfo().InitDate % 100);
            // validDays is the whole-day distance from the operator's init date to EndDate,
            // clamped to 0 when EndDate is the same day or earlier.
            var timeSpa = EndDate - initdate;
            int validDays = 0;
            if (timeSpa.Days > 0)
            {
                validDays = timeSpa.Days;
            }

            // With StrategyEffectDate off, the valid type is 0 regardless of EndDate.
            strategyInfo.StrategyValidType = StrategyEffectDate ? validDays : 0;
            // Without a selected gateway a single space and kind 1 are sent; the parameter string
            // below mirrors these same two values.
            if (StrategyExecBroker == null)
            {
                strategyInfo.StrategyExecBroker = " ";
                strategyInfo.StrategyExecKind = 1;
            }
            else
            {
                strategyInfo.StrategyExecBroker = StrategyExecBroker.strategy_exec_broker;
                strategyInfo.StrategyExecKind = StrategyExecBroker.strategy_exec_kind;
                //期权拆单的券商网关虽然是VWAP，但是券商层面却不支持，需要特殊处理
                if (IsOpenOptionStrategy)
                {
                    // 判断是否需要根据策略网关判断
                    var product = OrganStrategyAuthInfo.FirstOrDefault(p => p.pd_no == order.Product_No && p.asset_acco_no == order.Asset_account_No && p.strategy_exec_broker == StrategyExecBroker.strategy_exec_broker);
                    // Authorisation is accepted either per product and asset account or for the
                    // whole company, in each case only for the currently selected gateway.
                    var organProduct = OrganStrategyAuthInfo.FirstOrDefault(p => p.co_no == order.CoNo && p.strategy_exec_broker == StrategyExecBroker.strategy_exec_broker);
                    // Neither authorisation matched, so the option gateway replaces the selected
                    // one; when its broker string is empty no strategy is created.
                    if (product == null && organProduct == null)
                    {
                        // 用期权拆单的单子串
                        if (StrategyExecOptionBroker.strategy_exec_broker != "")
                        {
                            strategyInfo.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                            strategyInfo.StrategyExecKind = StrategyExecOptionBroker.strategy_exec_kind;
                        }
                        else
                        {
                            createStrategy = false;
                        }
                    }
                    else
                    {
                        // Authorised option orders default to VWAP on the main gateway; the checks
                        // below can switch back to the option gateway with the original algorithm.
                        strategyInfo.TargetStrategyType = "VWAP";
                        // A null or empty allow_types list skips all market and type checks and
                        // keeps the VWAP assignment.
                        if (StrategyExecBroker.allow_types != null && StrategyExecBroker.allow_types.Count() > 0)
                        {
                            // FirstOrDefault stops at the first dictionary containing the
                            // security's exchange number, and TryGetValue leaves that dictionary's
                            // value in type.
                            string type = "";
                            // 将允许的产品类型查找到
                            var dic = stockCode == null ? null : StrategyExecBroker.allow_types.FirstOrDefault(p => p.TryGetValue(stockCode.CodeInfo.ExchangeNo, out type));
                            if (dic != null)
                            {
                                if (!string.IsNullOrEmpty(type))
                                {
                                    // The configured value is a ';'-separated list of stock types;
                                    // for example "1;3" admits types 1 and 3 only.
                                    var types = type.Split(';');
                                    if (!types.Contains(stockCode.CodeInfo.StockType.ToString())) //allow_types
                                    {
                                        if (StrategyExecOptionBroker.strategy_exec_broker != "")
                                        {
                                            strategyInfo.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                                            strategyInfo.StrategyExecKind = StrategyExecOptionBroker.strategy_exec_kind;
                                            strategyInfo.TargetStrategyType = AlgorithmPolicy;
                                        }
                                        else
                                        {
                                            // With the type rejected and no option gateway
                                            // configured, the order is logged and flagged as not
                                            // to be created.
                                            createStrategy = false;
                                            WELVAVEX.Client.Commom.LogHelper.Logger.Warn(StrategyExecBroker.strategy_name + "算法不支持的证券类型" + stockCode.CodeInfo.StockType);
                                        }
                                    }
                                }
                                else
                                {
                                    // The exchange is configured but with an empty type list,
                                    // which is treated the same as an unsupported market.
                                    WELVAVEX.Client.Commom.LogHelper.Logger.Warn(StrategyExecBroker.strategy_name + "算法不支持的市场" + stockCode.CodeInfo.ExchangeNo);
                                    if (StrategyExecOptionBroker.strategy_exec_broker != "")
                                    {
                                        strategyInfo.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                                        strategyInfo.StrategyExecKind = StrategyExecOptionBroker.strategy_exec_kind;
                                        strategyInfo.TargetStrategyType = AlgorithmPolicy;
                                    }
                                    else
                                    {
                                        createStrategy = false;
                                    }
                                }
                            }
                            else
                            {
                                // No dictionary lists this exchange, or the security was not
                                // found; the same fallback to the option gateway applies.
                                WELVAVEX.Client.Commom.LogHelper.Logger.Warn(StrategyExecBroker.strategy_name + "算法没有配置相关市场！");
                                if (StrategyExecOptionBroker.strategy_exec_broker != "")
                                {
                                    strategyInfo.StrategyExecBroker = StrategyExecOptionBroker.strategy_exec_broker;
                                    strategyInfo.StrategyExecKind = StrategyExecOptionBroker.strategy_exec_kind;
                                    strategyInfo.TargetStrategyType = AlgorithmPolicy;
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

            // The amount is quantity times the chosen strategy price, e.g. 1000 × 10.5 = 10500,
            // and is 0 whenever the price branch above chose 0.
            strategyInfo.StrategyAmt = strategyInfo.StrategyQty * strategyInfo.StrategyPrice;

            strategyInfo.BatchNo = nOrderBatchNo;
            // The configured minimum amount applies unless the minimum-amount input is shown, in
            // which case its value overrides it.
            strategyInfo.MinStrategyOrderAmt = ConfigCenter.Instance.GetConfigDouble(ConfigType.AccoMgrPage, "min_strategy_amt");
            if (MinAmtVisiable)
            {
                strategyInfo.MinStrategyOrderAmt = MinAmt.Value;
            }
            strategyInfo.StrategyBatchNo = nStrategyBatchNo;

            // Each AppendFormat adds one key/value pair to the caller's parameter text using the
            // shared separator format, in a fixed order.
            var paramMsgNew = new StringBuilder(paramMsg);
            paramMsgNew.AppendFormat(separator, "ParticipationRate", order.SingleParticipationRate);
            paramMsgNew.AppendFormat(separator, "ParticipationRateAll", order.AllParticipationRate);
            if (StrategyExecBroker == null)
            {
                paramMsgNew.AppendFormat(separator, "StrategyExecBroker", " ");
                paramMsgNew.AppendFormat(separator, "StrategyExecKind", 1);
            }
            else
            {
                // These read from strategyInfo rather than StrategyExecBroker so that an
                // option-gateway substitution made above is what gets sent.
                paramMsgNew.AppendFormat(separator, "StrategyExecBroker", strategyInfo.StrategyExecBroker);
                paramMsgNew.AppendFormat(separator, "StrategyExecKind", strategyInfo.StrategyExecKind);
            }
            if (RaisingLimitVisiable)
            {
                // Optional inputs are appended only while their controls are visible; DisplayQty
                // is the exception and is always sent, as 0 when hidden.
                paramMsgNew.AppendFormat(separator, "RaisingLimit", RaisingLimitInfo.Limit_type);
            }
            if (TargetDisplayQtyVisiable)
            {
                paramMsgNew.AppendFormat(separator, "DisplayQty", TargetDisplayQty);
            }
            else
            {
                paramMsgNew.AppendFormat(separator, "DisplayQty", 0);
            }
            if (OrderIntervalVisiable)
            {
                // A missing or sub-second interval aborts the whole order with an alert instead of
                // being corrected.
                if ((OrderInterval == null || OrderInterval < 1))
                {
                    Alert("委托间隔不能小于1s，请输入正确的值");
                    return null;
                }
                paramMsgNew.AppendFormat(separator, "OrderInterval", OrderInterval);
            }
            if (CancleIntervalVisiable)
            {
                paramMsgNew.AppendFormat(separator, "CancleInterval", CancleInterval);
            }
            if (ModifyIntervalVisiable)
            {
                paramMsgNew.AppendFormat(separator, "ModifyInterval", ModifyInterval);
            }



            //上下限变化
            var qutation = QuotationDC.Instance.GetLastQuotationData(order.Exchange_no, order.StockCode);

            // Quote prices are stored as integers scaled by PriceUnit, e.g. DownPrice 9000 with
            // PriceUnit 1000 gives 9.0. Basket orders use LPrice for both bounds.
            double downprice = order.PriceType == 6 ? order.LPrice :
                qutation.stockData.DownPrice / (double)qutation.stockData.PriceUnit;

            double upperPrice = order.PriceType == 6 ? order.LPrice :
                qutation.stockData.UpPrice / (double)qutation.stockData.PriceUnit;

            // Same lookup as stockCode above; codeInfo is null when the security is unknown, which
            // skips the whole-lot rounding and counts as non-HK.
            var codeInfo = CodeDC.Ins.FastFindFirst(order.Exchange_no, order.StockCode)?.CodeInfo;

            if (FixedValueVisiable)
            {
                //自动调整固定值大小
                int? fixedValue = this.FixedValue;
                // A null fixed value, or one below a single lot, aborts with an alert.
                if (this.FixedValue < qutation.stockData.HandNum || (this.FixedValue == null))
                {
                    Alert("固定值不能小于每手最小股数");
                    return null;
                }
                if (codeInfo != null)
                {
                    //如果不是沪科创板则做个整手处理
                    if (((this.FixedValue % qutation.stockData.HandNum) != 0) && !codeInfo.ISSTARMarket)
                    {
                        // Outside the STAR market the value is rounded down to whole lots, e.g.
                        // 250 with HandNum 100 gives 2 lots, so 200 is sent. STAR-market values
                        // are sent unchanged.
                        var currHandCount = this.FixedValue / qutation.stockData.HandNum;
                        fixedValue = currHandCount * qutation.stockData.HandNum;
                    }
                }
                paramMsgNew.AppendFormat(separator, "FixedValue", fixedValue);
            }

            if (FixedRatioVisiable)
            {
                // FixedRatio is a percentage of the strategy quantity, e.g. 5% of 1000 = 50, which
                // is rejected when HandNum is 100; a null ratio is also rejected.
                if ((FixedRatio * strategyInfo.StrategyQty / 100) < qutation.stockData.HandNum || FixedRatio == null)
                {
                    Alert("固定比例*订单数量不能小于每手最小股数");
                    return null;
                }
                paramMsgNew.AppendFormat(separator, "FixedRatio", FixedRatio);
            }

            // The limit price is appended on every order. Once the user confirms an out-of-band
            // price, the flag is cleared by ref, so later orders in the batch skip the prompt.
            if (LimitPriceVisiable && codeInfo?.IsHK != true)
            {
                if (showLimitTips)
                {
                    // A LimitPrice of 0 is never prompted for; for basket orders both bounds equal
                    // LPrice, so any other non-zero price triggers the prompt.
                    if (LimitPrice != 0 && (LimitPrice < downprice || LimitPrice > upperPrice))
                    {
                        bool? isCancel = false;
                        string msg = "";
                        msg = "极限价格超过涨跌停限制，可能影响策略执行效果。";

                        // Confirm returning false or null aborts this order, leaving showLimitTips
                        // set so the next order prompts again.
                        isCancel = base.Confirm(msg, "极限价格确认");
                        if (isCancel == false || isCancel == null)
                        {
                            return null;
                        }
                        showLimitTips = false;
                    }
                }
                paramMsgNew.AppendFormat(separator, "LimitPrice", LimitPrice);
            }

            if (GeneralRelativePriceLimitVisiablity)
            {
                // The three key names switch to an alternative set when the gateway's
                // strategy_co_no is 1002; the values appended are the same.
                string generalLimit = "GeneralLimitPrice";
                string generalLimitOffset = "GeneralLimitOffset";
                string generalOffsetValue = "GeneralOffsetValue";
                if (StrategyExecBroker?.strategy_co_no == 1002)
                {
                    generalLimit = "HuaChuangLimitPrice";
                    generalLimitOffset = "HuaChuangLimitOffset";
                    generalOffsetValue = "HuaChuangOffsetValue";
                }
                // Both selections are needed, otherwise none of the three keys is appended; a null
                // offset value is sent as 0.
                if (SelectedGeneralLimit != null && SelectedGeneralLimitOffset != null)
                {
                    paramMsgNew.AppendFormat(separator, generalLimit, SelectedGeneralLimit.Qty_type);
                    paramMsgNew.AppendFormat(separator, generalLimitOffset, SelectedGeneralLimitOffset.Qty_type);
                    paramMsgNew.AppendFormat(separator, generalOffsetValue, GeneralOffsetValue == null ? 0 : GeneralOffsetValue);
                }
            }

            // The strategy number is sent only when its control is visible and the text is
            // non-empty.
            if (JnStrategyNoVisiablity && !string.IsNullOrEmpty(JnStrategyNo))
            {
                paramMsgNew.AppendFormat(separator, "JnStrategyNo", JnStrategyNo);
            }

            // TrimEnd removes any trailing '^' characters from the finished parameter string.
            strategyInfo.TargetStrategyParam = paramMsgNew.ToString().TrimEnd('^');

            //委托操作方式
            strategyInfo.StrategyOperWay = order.Order_oper_way;
            // The order's operation way is written to both the strategy and order fields.
            strategyInfo.OrderOperWay = order.Order_oper_way;
            strategyInfo.InveRemarkInfo = InveRemarkInfo;

            #region 拿出参数,组成合成下单消息最后一个参数
            // Values for the copy-order JSON: multistrategyType is fixed at "0", and limitprice
            // and orderclientkind are sent as empty strings.
            string multistrategyType = "0";
            string stockCode1 = order.StockCode;
            string orderType = order.PriceType.ToString();
            string bsflag = order.Direction.ToString();

            string orderclientkind = "";

            double quantity = order.VolumeTotalOriginal;
            string limitprice = "";
            // Price is read from strategyInfo, which this method never assigns.
            double latesprice = strategyInfo.Price;
            string timetype = TimeTypeInfo.Name_type;
            // A missing minute text is sent as "0"; the algorithm type comes from strategyInfo, so
            // it reflects any VWAP or fallback switch made above.
            string afterminutes = MinuteText == null ? "0" : MinuteText;
            string starttime = StartTimeSpan.ToString();
            string endtime = EndTimeSpan.ToString();
            string algortthmtype = strategyInfo.TargetStrategyType;
            string inidpricetype = PriceType?.Name_type;
            string tradingstyle = TradingStyleInfo.Name_type;
            double participation = ParticipationRate;
            string relativelimitprice = RelativeLimitPriceInfo.Name_type;
            string changetype = ChangeTypestringInfo.Name_type;
            double changevalue = ChangeTypestringInfo.Volume == null ? 0.0 : ChangeTypestringInfo.Volume.Value;

            //构建复制下单信息
            strategyInfo.AccoConcatInfo = JSONHelper.MultiStrategyParamToJSONStringForCopyCommInfo(multistrategyType,
                                                                                      stockCode1,
                                                                                      orderType, bsflag, limitprice, quantity,
                                                                                      orderclientkind, latesprice,
                                                                                      timetype, afterminutes, starttime, endtime,
                                                                                      algortthmtype, inidpricetype,
                                                                                      tradingstyle, participation,
                                                                                      relativelimitprice,
                                                                                      changetype, changevalue, false,
                                                                                      RaisingLimitInfo.Name_type, TargetDisplayQty,
                                                                                      commandBatchNoStr
                                                                                      );
            #endregion

            // Returned even when createStrategy was cleared above.
            return strategyInfo;
        }

        /// <summary>
        /// 计算交叉参与率
        /// </summary>
        /// <param name="orderList"></param>
        /// <param name="totalcalcqty"></param>
        /// <param name="order_count"></param>
        /// <param name="code_count"></param>
        private bool GetDiffParticipationRate(IEnumerable<OrderInfo> orderList, long totalcalcqty, int order_count, int code_count, ref bool tipsShow, ref string stockNameStr, ref bool? result )
        {
            // In fair-trade modes each order gets ParticipationRate scaled by its share of
            // totalcalcqty, floored to three decimals. For example, rate 0.25 with volume 1 of 3
            // gives 0.0833…, floored to 0.083. Otherwise every order gets the full rate.
            foreach (var item in orderList)
            {
                if (OnceFairTrade || FairTrade)
                {
                    double sumrate = item.VolumeTotalOriginal * 1.0 / totalcalcqty;
                    item.SingleParticipationRate = Math.Round(Math.Floor(ParticipationRate * sumrate * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                }
                else
                {
                    item.SingleParticipationRate = ParticipationRate;
                }
            }

            // 小于最小参与率，不管账户有多少证券，前台都提示确认框：
            //若不公平，提示：参与率小于最小参与率，请检查账户证券是否充裕
            //若公平，提示：拆分结果的参与率小于最小参与率，可能会影响你的交易结果。是(继续)/否(回到界面修改）
            bool canSend = GetDiffParticipationRateProd(orderList, ref tipsShow, ref stockNameStr, ref result);
            // The per-stock check runs only when the per-product check allows sending; the ref
            // arguments are shared by both checks.
            if (!canSend)
            {
                return false;
            }

            canSend = GetDiffParticipationRateStock(orderList, ref tipsShow, ref stockNameStr, ref result);
            return canSend;

        }

        /// <summary>
        /// 计算按产品交叉参与率
        /// </summary>
        /// <param name="orderList"></param>
        private bool GetDiffParticipationRateProd(IEnumerable<OrderInfo> orderList, ref bool tipsShow, ref string stockNameStr, ref bool? result)
        {
            // 最小参与率为0时则认为不需要控制参与率
            if (MinParticipationRate == 0)
            {
                // The product check groups orders by Product_No and compares rates against
                // MinParticipationRate; a minimum of 0 skips it entirely.
                return true;
            }

            // Fair modes compare the rate divided by the product count against the minimum. The
            // non-fair mode compares rate × order count against minimum × product count.
            if ((ParticipationRate / orderList.GroupBy(p => p.Product_No).Count() > MinParticipationRate && (OnceFairTrade || FairTrade))
                || (ParticipationRate * orderList.Count() > MinParticipationRate * orderList.GroupBy(p => p.Product_No).Count() && NoneFairTrade)) // 先按设定参与率进行判断
            {
                //参与率不符合条件，提示
                if (result == false || result == null)
                {
                    // When the condition holds, a null or false result blocks sending; otherwise
                    // every order's rate is rebuilt from MinParticipationRate.
                    return false;
                }
                else
                {
                    foreach (var item in orderList)
                    {
                        if (OnceFairTrade || FairTrade)
                        {
                            //参与率=设定参与率*（账户的订单证券数量/账户的总持仓证券数量）
                            var sum = orderList.Where(p => p.Product_No == item.Product_No).Sum(o => o.VolumeTotalOriginal);
                            // Fair modes split the minimum by each order's volume share within its
                            // own product, e.g. volume 200 of 800 gives Min × 0.25, floored to
                            // three decimals.
                            double rate = item.VolumeTotalOriginal * 1.0 / sum;
                            item.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate * rate * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            // The non-fair mode splits the minimum evenly across the product's
                            // orders, e.g. 0.1 over 3 orders gives 0.033.
                            item.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate / orderList.Where(p => p.Product_No == item.Product_No).Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }
                    }
                    return true;
                }
            }
            else
            {
                //参与率符合条件，允许发单
                var query = orderList.GroupBy(p => p.Product_No);
                // Products whose summed rate, rounded to two decimals, exceeds the minimum have
                // their rates rebuilt from the minimum.
                var lowRateAccount = query.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) > MinParticipationRate);
                if (lowRateAccount != null && lowRateAccount.Count() > 0)
                {
                    // paddingRate collects each such product's excess before rebuilding, e.g. a
                    // sum of 0.15 against a minimum of 0.1 adds 0.05.
                    double paddingRate = 0;
                    foreach (var accountitem in lowRateAccount)
                    {
                        //参与率大于最小参与率的做减法，得到一个填充值
                        paddingRate = paddingRate + (accountitem.Sum(p => p.SingleParticipationRate) - MinParticipationRate);
                        //同时重新计算设置该账户下的参与率，一样的计算公式
                        foreach (var item in accountitem)
                        {
                            //对于设定了公平交易的账户
                            if (OnceFairTrade || FairTrade)
                            {
                                //参与率=设定参与率*（账户的订单证券数量/账户的总持仓证券数量）
                                var sum = orderList.Where(p => p.Product_No == item.Product_No).Sum(o => o.VolumeTotalOriginal);
                                double rate = item.VolumeTotalOriginal * 1.0 / sum;
                                item.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate * rate * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                item.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate / orderList.Where(p => p.Product_No == item.Product_No).Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                        }
                    }

                    // The grouping queries are deferred, so this filter is evaluated against the
                    // rates as just rebuilt.
                    var normalQuery = query.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) < MinParticipationRate);
                    // Products still below the minimum are handed to DiffParticitionRate together
                    // with the collected padding and all product groups.
                    DiffParticitionRate(normalQuery, paddingRate, query);
                }
                // This branch always allows sending, whether or not any product exceeded the
                // minimum.
                return true;
            }
        }
    }
}
