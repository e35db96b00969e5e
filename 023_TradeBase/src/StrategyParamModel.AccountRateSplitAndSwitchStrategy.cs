/*
 * Spreads a leftover participation rate over groups of accounts, and separately prepares and
 * launches switch strategies built from order lists. The two rate methods first add a share of the
 * given rate to each account. That share is weighted by order quantity when OnceFairTrade or
 * FairTrade is set and equal otherwise. They then reset any group above a ceiling back to that
 * ceiling and recurse to hand the excess to groups still below it. isOtherExch chooses which
 * quantity and rate fields are used. DoSwitchStrategy builds StrategyInfo items, rewrites their
 * prices according to ConfigType, optionally asks for confirmation, cancels earlier strategies
 * when FairTrade is on, and shows a hint dialog.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows; using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Commom.Const;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom;
using DC = WELVAVEX.Client.DataCenter.DC;



namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// 委托比例分配
        /// </summary>
        private void DiffParticitionRate(IEnumerable<IGrouping<int, AccountItem>> pdRemain, double diffRate, IEnumerable<IGrouping<int, AccountItem>> pdList, bool isOtherExch)
        {
            // The weight base is the total CalcOrderQty over every account in pdRemain. For the
            // other-exchange pass it is replaced by the total OtherExchQty, cut to a long, so one
            // sum serves both branches below.
            var sum = pdRemain.Sum(p => p.Sum(o => o.CalcOrderQty));
            // accountCount is only used by the equal split when neither fair-trade flag is set.
            var accountCount = pdRemain.Sum(p => p.Count());
            if (isOtherExch)
            {
                sum = (long)pdRemain.Sum(p => p.Sum(o => o.OtherExchQty));
            }
            foreach (var item in pdRemain)
            {
                // With fair trading, each account gets diffRate times its share of the quantity.
                // For example, diffRate 0.1 with quantities 300 and 100 (sum 400) gives
                // floor(0.1*0.75*1000)/1000 = 0.075 and 0.025.
                if ((OnceFairTrade || FairTrade))
                {
                    foreach (var o in item)
                        if (!isOtherExch)
                        {
                            var acc = diffRate;
                            var ac = (o.CalcOrderQty * 1.0) / (double?)sum;
                            // Math.Floor keeps each added share at or below its exact value. The
                            // Math.Round that follows only trims floating noise left by the
                            // division by 1000.
                            var rate = Math.Round(Math.Floor(acc * (double)ac * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            o.SingleParticipationRate += rate;
                        }
                        else
                        {
                            var acc = diffRate;
                            var ac = (o.OtherExchQty * 1.0) / (double?)sum;
                            var rate = Math.Round(Math.Floor(acc * (double)ac * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            o.SingleOtherExchParticipationRate += rate;
                        }
                }
                else
                {
                    foreach (var o in item)
                    {
                        // Without fair trading, every account gets the same floored share. For
                        // example, 0.1 over 3 accounts is floor(33.33)/1000 = 0.033 each, so 0.099
                        // is added and the 0.001 remainder is not handed out.
                        var acc = Math.Round(Math.Floor(diffRate / accountCount * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        if (!isOtherExch)
                            o.SingleParticipationRate += acc;
                        else
                            o.SingleOtherExchParticipationRate += acc;
                    }
                }
            }
            if (!isOtherExch)
            {
                // MinParticipationRate acts here as a per-group ceiling. Every group in pdList,
                // not only those in pdRemain, is tested, using its summed rate rounded to two
                // decimals.
                var list = pdList.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) > MinParticipationRate);
                if (list != null && list.Count() > 0)
                {
                    var newDiffRate = 0.0;
                    foreach (var item in list)
                    {
                        // The excess uses the unrounded sum. For example, a group at 0.254 with a
                        // ceiling of 0.2 passes the test as 0.25 but adds 0.054 to newDiffRate.
                        newDiffRate = newDiffRate + (item.Sum(o => o.SingleParticipationRate) - MinParticipationRate);
                        // Accounts in a capped group are reset rather than reduced. With fair
                        // trading each gets the ceiling times its share of the group's
                        // CalcOrderQty; otherwise the ceiling is split equally among the group's
                        // accounts. Both values are floored to three decimals.
                        foreach (var o in item)
                            if ((OnceFairTrade || FairTrade))
                            {
                                var ac = (o.CalcOrderQty * 1.0) / (double?)item.Sum(o2 => o2.CalcOrderQty);
                                o.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate * (double)ac * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                o.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate / item.Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                    }
                    // Only groups from pdRemain still below the ceiling receive the collected
                    // excess in the recursive call. Recursion goes on while some group in pdList
                    // stays above the ceiling after rounding.
                    var list2 = pdRemain.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) < MinParticipationRate);
                    DiffParticitionRate(list2, newDiffRate, pdList, isOtherExch);
                }
            }
            else
            {
                // Same capping for the other-exchange rates, with OtherExchQty as the weight and
                // SingleOtherExchParticipationRate as the value being reset.
                var list = pdList.Where(p => Math.Round(p.Sum(o => o.SingleOtherExchParticipationRate), 2) > MinParticipationRate);
                if (list != null && list.Count() > 0)
                {
                    var newDiffRate = 0.0;
                    foreach (var item in list)
                    {
                        newDiffRate = newDiffRate + (item.Sum(o => o.SingleOtherExchParticipationRate) - MinParticipationRate);
                        foreach (var o in item)
                            if ((OnceFairTrade || FairTrade))
                            {
                                // The group's OtherExchQty total is cut to a long before dividing,
                                // matching how sum is formed at the top.
                                var ac = (o.OtherExchQty * 1.0) / (double?)(long)item.Sum(o2 => o2.OtherExchQty);
                                o.SingleOtherExchParticipationRate = Math.Round(Math.Floor(MinParticipationRate * (double)ac * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                o.SingleOtherExchParticipationRate = Math.Round(Math.Floor(MinParticipationRate / item.Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                    }
                    var list2 = pdRemain.Where(p => Math.Round(p.Sum(o => o.SingleOtherExchParticipationRate), 2) < MinParticipationRate);
                    DiffParticitionRate(list2, newDiffRate, pdList, isOtherExch);
                }
            }
        }
        /// <summary>
        /// 份数重新分配
        /// </summary>
        private void DiffParticitionRateStock(IEnumerable<IGrouping<int, AccountItem>> pdRemain, double diffRate, IEnumerable<IGrouping<int, AccountItem>> codeList, bool isOtherExch, double vg_parrate)
        {
            // Works like DiffParticitionRate, except that the ceiling is the vg_parrate argument
            // instead of MinParticipationRate, and capped groups are looked for in codeList.
            // vg_parrate is passed unchanged into each recursive call.
            var sum = pdRemain.Sum(p => p.Sum(o => o.CalcOrderQty));
            var accountCount = pdRemain.Sum(p => p.Count());
            if (isOtherExch)
            {
                sum = (long)pdRemain.Sum(p => p.Sum(o => o.OtherExchQty));
            }
            foreach (var item in pdRemain)
            {
                if ((OnceFairTrade || FairTrade))
                {
                    foreach (var o in item)
                        if (!isOtherExch)
                        {
                            var acc = diffRate;
                            var ac = (o.CalcOrderQty * 1.0) / (double?)sum;
                            var rate = Math.Round(Math.Floor(acc * (double)ac * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            o.SingleParticipationRate += rate;
                        }
                        else
                        {
                            var acc = diffRate;
                            var ac = (o.OtherExchQty * 1.0) / (double?)sum;
                            var rate = Math.Round(Math.Floor(acc * (double)ac * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            o.SingleOtherExchParticipationRate += rate;
                        }
                }
                else
                {
                    foreach (var o in item)
                    {
                        // Equal split over every account in pdRemain. For example, diffRate 0.05
                        // over 4 accounts gives floor(12.5)/1000 = 0.012 each.
                        var acc = Math.Round(Math.Floor(diffRate / accountCount * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        if (!isOtherExch)
                            o.SingleParticipationRate += acc;
                        else
                            o.SingleOtherExchParticipationRate += acc;
                    }
                }
            }
            if (!isOtherExch)
            {
                // A group whose rates, rounded to two decimals, sum above vg_parrate is pulled
                // back to vg_parrate.
                var list = codeList.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) > vg_parrate);
                if (list != null && list.Count() > 0)
                {
                    var newDiffRate = 0.0;
                    foreach (var item in list)
                    {
                        // The excess of each capped group is taken from its unrounded sum and
                        // collected for redistribution.
                        newDiffRate = newDiffRate + (item.Sum(o => o.SingleParticipationRate) - vg_parrate);
                        foreach (var o in item)
                            if ((OnceFairTrade || FairTrade))
                            {
                                var ac = (o.CalcOrderQty * 1.0) / (double?)item.Sum(o2 => o2.CalcOrderQty);
                                o.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate * (double)ac * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                o.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate / item.Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                    }
                    // Groups of pdRemain still under vg_parrate take the excess in the next pass.
                    var list2 = pdRemain.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) < vg_parrate);
                    DiffParticitionRateStock(list2, newDiffRate, codeList, isOtherExch, vg_parrate);
                }
            }
            else
            {
                var list = codeList.Where(p => Math.Round(p.Sum(o => o.SingleOtherExchParticipationRate), 2) > vg_parrate);
                if (list != null && list.Count() > 0)
                {
                    var newDiffRate = 0.0;
                    foreach (var item in list)
                    {
                        newDiffRate = newDiffRate + (item.Sum(o => o.SingleOtherExchParticipationRate) - vg_parrate);
                        foreach (var o in item)
                            if ((OnceFairTrade || FairTrade))
                            {
                                // The group total is cut to a long before the division, as sum is
                                // at the top.
                                var ac = (o.OtherExchQty * 1.0) / (double?)(long)item.Sum(o2 => o2.OtherExchQty);
                                o.SingleOtherExchParticipationRate = Math.Round(Math.Floor(vg_parrate * (double)ac * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                o.SingleOtherExchParticipationRate = Math.Round(Math.Floor(vg_parrate / item.Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                    }
                    var list2 = pdRemain.Where(p => Math.Round(p.Sum(o => o.SingleOtherExchParticipationRate), 2) < vg_parrate);
                    DiffParticitionRateStock(list2, newDiffRate, codeList, isOtherExch, vg_parrate);
                }
            }
        }


        /// <summary>
        /// 执行推送策略
        /// </summary>
        public bool DoSwitchStrategy(List<OrderInfo> orderList, ConfigType configType, int dir, ref string errorMsg, bool beforConfirm = true, bool afterConfirm = true)
        {
            if (orderList == null || orderList.Count == 0)
            {
                errorMsg = "没有可下达的策略";
                return false;
            }
            // 推送
            var strategyInfoList = new List<StrategyInfo>();
            // GenerationStrategyInfos fills strategyInfoList from the orders. When it returns
            // false, its errorMsg is handed back and no dialog is shown and nothing is cancelled.
            if (!GenerationStrategyInfos(orderList, ref strategyInfoList, ref errorMsg))
            {
                return false;
            }
            if (configType == ConfigType.手工策略管理_dlg_switch_strategy) //智能对冲公平交易报价替代市价
            {
                if (strategyInfoList != null && strategyInfoList.Count > 0)
                {
                    foreach (var item in strategyInfoList)
                    {
                        // Price type 6 is turned into type 2, and the strategy price is moved by
                        // OffsetPrice. For example, price 10.00 with offset 0.02 becomes 10.02,
                        // and the amount is recomputed as price times quantity.
                        if (item.PriceType == 6)
                        {
                            item.PriceType = 2;
                            item.StrategyPriceType = 2;
                            item.StrategyPrice += item.OffsetPrice;
                            item.StrategyAmt = item.StrategyPrice * item.StrategyQty;
                        }
                    }
                }
            }
            else if (configType == ConfigType.一键对冲_dlg_quick_hedge_order)
            {
                //处理选择的市价指令改为限价
                if (strategyInfoList != null && strategyInfoList.Count > 0)
                {
                    foreach (var item in strategyInfoList)
                    {
                        // The same type-6 rewrite as the manual case runs first, so any command
                        // clamp below works on the offset price.
                        if (item.PriceType == 6)
                        {
                            item.PriceType = 2;
                            item.StrategyPriceType = 2;
                            item.StrategyPrice += item.OffsetPrice;
                            item.StrategyAmt = item.StrategyPrice * item.StrategyQty;
                        }
                        // An item tied to a command is checked against that command's limit price,
                        // looked up by CommandId. An item with no command or no limit keeps its
                        // price.
                        if (item.CommandId > 0)
                        {
                            var Command = DC.CommandDC.Secu.FastFindFirst(item.CommandId);
                            if (Command != null)
                            {
                                if (Command.LimitPrice > 0 && item.StrategyPrice > 0)
                                {
                                    // For a direction in PositiveDir the lower price wins,
                                    // otherwise the higher. For example, strategy price 10.50
                                    // against limit 10.20 gives 10.20 for a positive direction and
                                    // 10.50 for any other.
                                    var price = DirectionConst.PositiveDir.Contains(item.Dir) ? Math.Min(item.StrategyPrice, Command.LimitPrice) : Math.Max(item.StrategyPrice, Command.LimitPrice);
                                    item.PriceType = 2;
                                    item.StrategyPriceType = 2;
                                    item.StrategyPrice = price;
                                    item.StrategyAmt = item.StrategyPrice * item.StrategyQty;
                                }
                                else if (Command.LimitPrice > 0)
                                {
                                    // With no positive strategy price, the command's limit price
                                    // is taken as is.
                                    item.PriceType = 2;
                                    item.StrategyPriceType = 2;
                                    item.StrategyPrice = Command.LimitPrice;
                                    item.StrategyAmt = item.StrategyPrice * item.StrategyQty;
                                }
                                else if (item.StrategyPrice > 0)
                                {
                                    // With no command limit but a positive price, the price stays
                                    // and only the type changes to 2.
                                    item.PriceType = 2;
                                    item.StrategyPriceType = 2;
                                    item.StrategyPrice = item.StrategyPrice;
                                    item.StrategyAmt = item.StrategyPrice * item.StrategyQty;
                                }
                            }
                        }
                    }
                }
            }
            //显示推送策略参数
            if (beforConfirm)
            {
                DlgSwitchStrategyConfirmViewModel vm = new DlgSwitchStrategyConfirmViewModel(configType);
                vm.ShowInfos(strategyInfoList, dir);
                // A dialog result of null counts as a refusal, so in that case nothing is
                // cancelled or executed.
                if (!(ShowDialog<DlgSwitchStrategyConfirmView>(vm) ?? false))
                {
                    return false;
                }
            }
            //撤销旧的策略单
            if (FairTrade)
            {
                // Earlier strategies are cancelled once per distinct stock code and direction, so
                // several items for the same pair lead to a single CancelStrategy call.
                foreach (var i in strategyInfoList.GroupBy(c => new { c.StockCode, c.Dir }).Select(newc => new { newc.Key.StockCode, newc.Key.Dir }))
                {
                    CancelStrategy(i.StockCode, i.Dir);
                }
            }
            //执行报价策略
            DlgSwitchStrategyHintViewModel strategyVm = new DlgSwitchStrategyHintViewModel();
            // ShowInfos runs even when afterConfirm is false. The flag only controls whether the
            // hint dialog opens, and true is returned either way.
            strategyVm.ShowInfos(strategyInfoList, dir);
            if (afterConfirm)
            {
                ShowDialog<DlgSwitchOrderHintView>(strategyVm);
            }
            return true;
        }
    }
}
