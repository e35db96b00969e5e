/*
 * Fits per-order participation rates under a per-stock limit and builds the parameter string for a
 * trading strategy. GetDiffParticipationRateStock groups orders by stock and takes the headroom as
 * MinParticipationStockRate less the rate StrategyDC already reports. It then either rescales a
 * stock's orders to fit, or trims the ones over the limit and hands the excess to
 * DiffParticitionRateStock, which spreads it over orders still under and recurses until none is
 * over. DiffParticitionRate does the same against MinParticipationRate. OnceFairTrade or FairTrade
 * split by order volume, otherwise evenly, always truncated to thousandths. GetStrategyParam
 * checks the time settings and writes key/value pairs into paramMsg.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace TradeBase
{
    public partial class StrategyParamModel : WELVAVEX.ClientPlugin.LDViewModelBase
    {
        /// <summary>
        /// Walks the orders one stock at a time and rewrites SingleParticipationRate in place. It
        /// returns false as soon as a stock that needs trimming has no headroom, which stops later
        /// stocks from being visited, and true otherwise. result is only read: the first branch
        /// rescales orders only when it holds true.
        /// </summary>
        private bool GetDiffParticipationRateStock(IEnumerable<OrderInfo> orderList, ref bool tipsShow, ref string stockNameStr, ref bool? result)
        {
            // A zero minimum rate turns the check off, so every order keeps its rate and the call
            // succeeds.
            if (MinParticipationStockRate == 0)
            {
                return true;
            }
            var groupList = orderList.GroupBy(p => p.StockCodeNo);
            foreach (var group in groupList)
            {
                // Every group holds at least one order, so FirstOrDefault never yields null here,
                // and its code is the group key.
                int stocknoNo = group.FirstOrDefault().StockCodeNo;
                int count = group.Count();
                // Reads the strategy's participation rate once for this stock, however many
                // orders it has.
                var totalPgLv = StrategyDC.Ins.GetTradingStrategyParRate(stocknoNo);//查询参与率

                #region 参与率输入大于最小参与率
                // Headroom is the minimum stock rate less what the strategy already holds; for
                // example 0.3 minus 0.1 leaves 0.2 for these orders. vg_parrate is the same value
                // under the name used below.
                double diffRate = MinParticipationStockRate - totalPgLv;
                double vg_parrate = diffRate;
                // && binds tighter than ||, so there are two cases. In the proportional modes one
                // requested rate over the headroom triggers a rescale. In the even mode the rate
                // times the order count is compared; with headroom 0.2, a rate of 0.1 and three
                // orders, 0.3 exceeds 0.2.
                if ((ParticipationRate > vg_parrate && (OnceFairTrade || FairTrade)) ||
                        ParticipationRate * count > diffRate && NoneFairTrade)
                {
                    // With no headroom nothing can be given to this stock's orders, so the whole
                    // check fails.
                    if (vg_parrate <= 0)
                    {
                        return false;
                    }
                    // A null or false result leaves this stock's rates as they are, while the loop
                    // still goes on to later stocks.
                    if (result != false && result != null)
                    {
                        // This loop walks only the current stock's group, so each stock's pass
                        // rewrites the rates of its own orders using this stock's headroom.
                        foreach (OrderInfo item in group)
                        {
                            if (OnceFairTrade || FairTrade)
                            {
                                // The sum of original volumes over this stock's orders is the
                                // denominator for each order's share, so rates follow order size.
                                var amt = orderList.Where(p => p.StockCodeNo == item.StockCodeNo).Sum(o => o.VolumeTotalOriginal);
                                double rate = item.VolumeTotalOriginal * 1.0 / amt;
                                // Floor at thousandths truncates rather than rounds, and the Round
                                // only clears binary noise. With headroom 0.1 and volumes 200 and
                                // 100, the orders get 0.066 and 0.033, summing to 0.099, just
                                // under the headroom.
                                item.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate * rate * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                // In the even mode the headroom is split evenly over this stock's
                                // orders, truncated to three decimals.
                                item.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate / count * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                        }
                    }
                }
                else
                {
                    // Only one group comes out, this stock's; it is kept as a grouping because the
                    // helpers below take groupings.
                    var orderRemain = orderList.Where(p => p.StockCodeNo == stocknoNo).GroupBy(p => p.StockCodeNo);

                    // Sums are rounded to two decimals before the compare, so an excess under half
                    // a hundredth does not count as over. The query is deferred and reruns each
                    // time it is enumerated.
                    var pdList = orderRemain.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) > vg_parrate);
                    if (pdList != null && pdList.Count() != 0)
                    {
                        double diff = 0;
                        foreach (var list in pdList)
                        {
                            // The excess is measured before the rates are reset, and it is what
                            // gets spread over the orders under the headroom.
                            diff += list.Sum(p => p.SingleParticipationRate) - vg_parrate;
                            foreach (var accountItem in list)
                            {
                                if (OnceFairTrade || FairTrade)
                                {
                                    var amt = orderList.Where(p => p.StockCodeNo == accountItem.StockCodeNo).Sum(o => o.VolumeTotalOriginal);
                                    double rate = accountItem.VolumeTotalOriginal * 1.0 / amt;
                                    accountItem.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate * rate * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    accountItem.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                                }

                            }
                        }
                        // Deferred like the query above, this filter runs only when the helper
                        // enumerates it, so it sees the rates just rewritten.
                        var orderRemains = orderRemain.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) < vg_parrate);

                        // The whole stock group goes in as the list to recheck once the excess has
                        // been spread.
                        DiffParticitionRateStock(orderRemains, diff, orderRemain, vg_parrate);
                    }
                }

                #endregion
            }
            return true;
        }

        /// <summary>
        /// Spreads diffRate over the orders in orderRemain, then rechecks the groups in pdList
        /// against MinParticipationRate. Any group whose rounded sum is over is reset to that rate
        /// and its excess collected. The method then calls itself to spread that excess over the
        /// groups still under, and the recursion ends once no group in pdList is over.
        /// </summary>
        private void DiffParticitionRate(IEnumerable<IGrouping<int, OrderInfo>> orderRemain, double diffRate, IEnumerable<IGrouping<int, OrderInfo>> pdList)
        {
            // Total volume over all remaining groups, so in the proportional modes an order's
            // share is measured against every remaining order, not only its own group.
            var onceFairTradeAmt = orderRemain.Sum(p => p.Sum(o => o.VolumeTotalOriginal));
            int remainCount = orderRemain.Sum(p => p.Count());

            foreach (var list in orderRemain)
            {
                if (OnceFairTrade || FairTrade)
                {
                    foreach (var accountItem in list)
                    {
                        double diffRateAct = diffRate;
                        double rate = accountItem.VolumeTotalOriginal * 1.0 / onceFairTradeAmt;
                        diffRateAct = diffRateAct * rate;
                        // The share is added to the existing rate after truncation. For example,
                        // diffRate 0.05 over volumes 100 and 200 adds 0.016 and 0.033.
                        accountItem.SingleParticipationRate += Math.Round(Math.Floor(diffRateAct * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                    }
                }
                else
                {
                    foreach (var accountItem in list)
                    {
                        // In the even mode each order gets an equal slice of diffRate counted over
                        // all remaining orders, so 0.05 over three orders adds 0.016 to each.
                        double diffRateAct = diffRate / remainCount;
                        accountItem.SingleParticipationRate = accountItem.SingleParticipationRate + Math.Round(Math.Floor(diffRateAct * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                    }
                }

            }

            // Reruns the limit check on pdList after the additions; the two-decimal rounding again
            // hides an excess below half a hundredth.
            var pdLists = pdList.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) > MinParticipationRate);
            if (pdLists != null && pdLists.Count() != 0)
            {
                double diff = 0;
                foreach (var list in pdLists)
                {
                    diff += list.Sum(p => p.SingleParticipationRate) - MinParticipationRate;
                    foreach (var accountItem in list)
                    {
                        if (OnceFairTrade || FairTrade)
                        {
                            // Here the share is measured within the group alone, unlike in the
                            // spreading above.
                            var amt = list.Sum(o => o.VolumeTotalOriginal);
                            double rate = accountItem.VolumeTotalOriginal * 1.0 / amt;
                            accountItem.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate * rate * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            accountItem.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate / list.Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }

                    }
                }
                // Groups still under the limit take the new excess. The query is deferred, so it
                // is evaluated inside the recursive call.
                var orderReums = orderRemain.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) < MinParticipationRate);
                DiffParticitionRate(orderReums, diff, pdList);
            }
        }

        /// <summary>
        /// Same spreading and recheck as DiffParticitionRate, but the limit is the per-stock
        /// headroom vg_parrate from GetDiffParticipationRateStock, carried unchanged through each
        /// recursive call.
        /// </summary>
        private void DiffParticitionRateStock(IEnumerable<IGrouping<int, OrderInfo>> orderRemain, double diffRate, IEnumerable<IGrouping<int, OrderInfo>> pdList,
            double vg_parrate)
        {
            var onceFairTradeAmt = orderRemain.Sum(p => p.Sum(o => o.VolumeTotalOriginal));
            int remainCount = orderRemain.Sum(p => p.Count());

            foreach (var list in orderRemain)
            {
                if (OnceFairTrade || FairTrade)
                {
                    foreach (var accountItem in list)
                    {
                        double diffRateAct = diffRate;
                        double rate = accountItem.VolumeTotalOriginal * 1.0 / onceFairTradeAmt;
                        diffRateAct = diffRateAct * rate;
                        var aval = Math.Round(Math.Floor(diffRateAct * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        accountItem.SingleParticipationRate += aval;
                    }
                }
                else
                {
                    foreach (var accountItem in list)
                    {
                        double diffRateAct = Math.Round(Math.Floor(diffRate / remainCount * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        accountItem.SingleParticipationRate = accountItem.SingleParticipationRate + diffRateAct;
                    }
                }

            }

            // The headroom is applied again to the whole stock group. If the added shares pushed
            // it back over, the excess is taken again and the call repeats.
            var pdLists = pdList.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) > vg_parrate);

            if (pdLists != null && pdLists.Count() != 0)
            {
                double diff = 0;
                foreach (var list in pdLists)
                {
                    diff += list.Sum(p => p.SingleParticipationRate) - vg_parrate;
                    foreach (var accountItem in list)
                    {
                        if (OnceFairTrade || FairTrade)
                        {
                            var amt = list.Sum(o => o.VolumeTotalOriginal);
                            double rate = accountItem.VolumeTotalOriginal * 1.0 / amt;
                            accountItem.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate * rate * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            accountItem.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate / list.Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }

                    }
                }
                var orderReums = orderRemain.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) < vg_parrate);
                DiffParticitionRateStock(orderReums, diff, pdList, vg_parrate);
            }
        }


        /// <summary>
        /// 获取策略参数
        /// </summary>
        /// <returns></returns>
        private bool GetStrategyParam(int exchNo,ref string errorMsg, ref string paramMsg)
        {
            // Collects key/value pairs through this.separator, used as the format with the key as
            // argument 0 and the value as argument 1. paramMsg is set only when every check
            // passes; on a failure errorMsg holds the reason and the method returns false at once.
            StringBuilder strb = new StringBuilder();
            // Fixed-window mode: the user's start and end times are checked against the session
            // hours and stamped on the operator's init date.
            if (this.IsShowBANDE)
            {
                int initDate = OperatorManager.Instance.GetOperatorInfo().InitDate;
                // InitDate is a yyyyMMdd number. Padding to eight digits keeps the slicing below
                // aligned, and a value longer than eight digits falls back to today's date.
                string initDateStr = initDate.ToString().PadLeft(8, '0');
                int year = 0;
                int month = 0;
                int day = 0;
                if (initDateStr.Length != 8)
                {
                    year = DateTime.Now.Year;
                    month = DateTime.Now.Month;
                    day = DateTime.Now.Day;
                }
                else
                {
                    year = int.Parse(initDateStr.Substring(0, 4));
                    month = int.Parse(initDateStr.Substring(4, 2));
                    day = int.Parse(initDateStr.Substring(6, 2));
                }

                // Default sessions run 9:30 to 11:30 and 13:00 to 15:00. exchNo 2 ends the
                // afternoon at 14:57, and exchNo 3 or 4 ends the morning at 12:00 and the
                // afternoon at 16:10.
                TimeSpan amstime = new TimeSpan(9, 30, 00);
                TimeSpan amEndTime = new TimeSpan(11, 30, 00);
                TimeSpan pmstartTime = new TimeSpan(13, 00, 00);
                TimeSpan pmEndTime = new TimeSpan(15, 00, 00);
                if (exchNo == 2)
                {                    
                    pmEndTime = new TimeSpan(14, 57, 00);
                }
                else if (exchNo ==3 || exchNo ==4)
                {
                    amEndTime = new TimeSpan(12, 00, 00);
                    pmEndTime = new TimeSpan(16, 10, 00);
                }
                // The current time is cut to whole seconds, matching the second precision of the
                // formatted output.
                TimeSpan now = new TimeSpan(DateTime.Now.TimeOfDay.Hours, DateTime.Now.TimeOfDay.Minutes, DateTime.Now.TimeOfDay.Seconds);
                bool isStartOk = true;
                bool isEndOk = true;
                // The bounds are inclusive, so a time exactly on 11:30 or 13:00 passes, while
                // 12:00 under the default sessions falls in the midday gap and fails.
                if (this.StartTimeSpan < amstime || this.StartTimeSpan > pmEndTime || (this.StartTimeSpan > amEndTime && this.StartTimeSpan < pmstartTime))
                {
                    isStartOk = false;
                }
                if (this.EndTimeSpan < amstime || this.EndTimeSpan > pmEndTime || (this.EndTimeSpan > amEndTime && this.EndTimeSpan < pmstartTime))
                {
                    isEndOk = false;
                }
                // When both times fail, one combined message is given instead of naming only the
                // end.
                if (!isStartOk && !isEndOk)
                {
                    errorMsg = "开始时间和结束时间均未在交易时段!";
                    return false;
                }

                if (!isEndOk)
                {
                    errorMsg = "结束时间未在交易时段!";
                    return false;
                }

                if (!isStartOk)
                {
                    errorMsg = "起始时间未在交易时段!";
                    return false;
                }

                if (this.StartTimeSpan < amstime)
                {
                    this.StartTimeSpan = amstime;
                }



                // A start already in the past is moved to now, so the property itself changes on
                // this call.
                if (this.StartTimeSpan < now)
                {
                    this.StartTimeSpan = now;
                }

                DateTime dtm = new DateTime(year, month, day, this.StartTimeSpan.Hours, this.StartTimeSpan.Minutes, this.StartTimeSpan.Seconds);
                // The local time is shifted back a fixed eight hours before formatting; the
                // escaped pattern gives yyyyMMdd-HH:mm:ss.
                DateTime fwqTime = dtm.Subtract(new TimeSpan(8, 0, 0));
                string strSubTime = fwqTime.ToString("yyyyMMdd\\-HH\\:mm\\:ss");

                strb.AppendFormat(this.separator, "StartTime", strSubTime);


                // Compared with the same snapshot of now as the start, so an end on that very
                // second still passes.
                if (this.EndTimeSpan < now)
                {
                    errorMsg = "结束时间必须大于当前时间!(注意检查系统时间是否正确)";
                    return false;
                }

                TimeSpan etimeTime = this.EndTimeSpan;
                if (this.EndTimeSpan > pmEndTime)
                {
                    etimeTime = pmEndTime;
                }

                DateTime dtetm = new DateTime(year, month, day, etimeTime.Hours, etimeTime.Minutes, etimeTime.Seconds);
                DateTime fwqeTime = dtetm.Subtract(new TimeSpan(8, 0, 0));
                string strSubeTime = fwqeTime.ToString("yyyyMMdd\\-HH\\:mm\\:ss");

                strb.AppendFormat(this.separator, "EndTime", strSubeTime);
            }
            else if (this.IsShowTimes)
            {
                // Duration mode: MinuteText holds a count of minutes, optionally followed by the
                // 分钟 suffix, which is stripped before parsing.
                int minutes = 0;
                    if (this.MinuteText == null || !int.TryParse(this.MinuteText.Replace("分钟", "").Trim(), out minutes))
                    {
                        errorMsg = "方案时间格式不正确!";
                        return false;
                    }


                    DateTime beginTime = DateTime.Now;
                    DateTime endTime = DateTime.Now;
                    // CalculateHelper.GetStrategySAET fills beginTime and endTime from the minute
                    // count and exchange, and it supplies errorMsg when it returns false.
                    if (!CalculateHelper.GetStrategySAET(minutes, ref beginTime, ref endTime, ref errorMsg,exchNo))
                    {
                        return false;
                    }

                    string str = beginTime.Subtract(new TimeSpan(8, 0, 0)).ToString("yyyyMMdd\\-HH\\:mm\\:ss");
                    strb.AppendFormat(this.separator, "StartTime", str);

                    str = endTime.Subtract(new TimeSpan(8, 0, 0)).ToString("yyyyMMdd\\-HH\\:mm\\:ss");
                    strb.AppendFormat(this.separator, "EndTime", str);

                    strb.AppendFormat(this.separator, "ExecutionPeriod", minutes);
            }

            // Style is always written, whichever time mode was used, and even when neither was.
            strb.AppendFormat(this.separator, "Style", this.TradingStyleInfo.Qty_type);

            // A Qty_type of -1 or below leaves out the soft-limit keys. SoftLimitType is
            // considered only when a base is set, and SoftLimitOffset only when a type and a
            // volume are both set.
            if(this.RelativeLimitPriceInfo.Qty_type > -1)
            {
                strb.AppendFormat(this.separator, "SoftLimitBase", this.RelativeLimitPriceInfo.Qty_type);

                if(this.ChangeTypestringInfo.Qty_type > -1)
                {
                    strb.AppendFormat(this.separator, "SoftLimitType", this.ChangeTypestringInfo.Qty_type);
                    if(this.ChangeTypestringInfo.Volume != null)
                    {
                        strb.AppendFormat(this.separator, "SoftLimitOffset", this.ChangeTypestringInfo.Volume.Value);
                    }
                }               
            }


            // Further strategy keys are appended to the same builder before it becomes the result
            // string.
            this.GetTorrorenStrategyParam(strb);

            paramMsg = strb.ToString();

            return true;
        }

    }
}
