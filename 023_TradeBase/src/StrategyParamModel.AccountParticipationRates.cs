/*
 * Checks per-account participation rates against a per-product cap and a per-security cap, and
 * rewrites each AccountItem's rate field when a cap is broken. Both methods work the same way. A
 * zero cap passes at once. If the entered ParticipationRate breaks the cap overall, the user is
 * warned or asked to confirm, and on confirmation every account gets a share of the cap: weighted
 * by order quantity under FairTrade/OnceFairTrade, otherwise equal. Otherwise only groups whose
 * summed rates exceed the cap are trimmed, and the pooled excess goes to DiffParticitionRate or
 * DiffParticitionRateStock. isOtherExch switches both quantity and rate fields; tipsShow and
 * result are ref, so once the flag is cleared later calls reuse the earlier answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Models;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.PanKou;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        #region  市场占比提醒。初始化的时候也要使用
        /// <summary>
        /// 获得单产品的市场占比
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool GetDiffParticipationRateProd(IEnumerable<AccountItem> accounts, ref bool tipsShow, ref bool? result, bool isOtherExch)
        {
            // A cap of zero skips the check: no rate is changed and the caller gets success.
            if (MinParticipationRate == 0)
            {
                return true;
            }
            //以产品号为分组，看算出来导单的市场占比与录入的单个产品的市场占比不相等
            var group = accounts.GroupBy(p => p.AccountInfo.ProductNo);

            #region 当总计算比例大于上限时

            // && binds tighter than ||, so there are two cases. In fair modes, the entered rate
            // split over the product count exceeds the per-product cap. Under NoneFairTrade, the
            // entered rate given to every account exceeds the cap times the product count.
            // Example: cap 10, two products, three accounts, rate 8 under NoneFairTrade gives 24 >
            // 20 and triggers.
            if (((ParticipationRate / group.Count()) > MinParticipationRate) && (OnceFairTrade || FairTrade) ||
                ((ParticipationRate * accounts.Count()) > MinParticipationRate * group.Count() && NoneFairTrade))
            {
                var sumRate = ParticipationRate;
                var alertMsg = "当前单产品市场占比上限为：" + MinParticipationRate + "%（总" + MinParticipationRate * group.Count() + "%），与总计算值：" + sumRate * accounts.Count() + "%不符，请重新输入参数";
                // The default text only asks for new input; fair modes get a text offering to go
                // ahead at the per-product cap instead.
                if (OnceFairTrade || FairTrade)
                {
                    alertMsg = "当前单产品市场占比上限为：" + MinParticipationRate + "%（总" + MinParticipationRate * group.Count() + "%），与总计算值：" + ParticipationRate + "%不符，请确认是否按照单产品市场占比上限：" + MinParticipationRate + "%下发，确认后按照单产品市场占比上限，取消则回交易端界面重新输入参数";
                }

                // Clearing the flag through ref means a later call sharing it skips the dialog and
                // goes straight to the result test with the answer stored here.
                if (tipsShow)
                {
                    tipsShow = false;
                    //有弹框，就不再提示，防止多次弹窗
                    if (NoneFairTrade)
                    {
                            // NoneFairTrade cannot be confirmed: it only warns and rejects,
                            // leaving result as it was.
                            AlertWarning(alertMsg, "市场占比确认",13);
                        return false;
                    }
                    else
                        result = this.Confirm(alertMsg, "市场占比确认", CreateMessageBoxEventArg.DefaultButtonFocus.Default);

                }
                // Also reached when no dialog was shown in this call, so a null or false answer
                // from an earlier call still rejects.
                if ((result == false) || result == null)
                {
                    return false;
                }
                foreach (var item in accounts)
                {
                    if (OnceFairTrade || FairTrade)
                    {

                        if (!isOtherExch)
                        {
                            // Fair modes weight the cap by order quantity within the product.
                            // Example: two accounts of one product with CalcOrderQty 300 and 700
                            // and a cap of 10 get 3 and 7.
                            long? prodSum = accounts.Where(p => p.AccountInfo.ProductNo == item.AccountInfo.ProductNo).Sum(o => (long?)o.CalcOrderQty);

                            double v_coef;

                            v_coef = (double)(item.CalcOrderQty * 1.0 / prodSum);

                            // Flooring to three decimals keeps the product's sum from going above
                            // the cap; for example, 10 × 1/3 becomes 3.333, not 3.334.
                            item.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate * v_coef * 1000) / 1000, 3, MidpointRounding.AwayFromZero);

                        }
                        else
                        {
                            // Same weighting over OtherExchQty, written to
                            // SingleOtherExchParticipationRate, so the two rate fields stay
                            // separate.
                            long? prodSum = (long?)accounts.Where(p => p.AccountInfo.ProductNo == item.AccountInfo.ProductNo).Sum(o => o.OtherExchQty);
                            double v_coef;

                            v_coef = (double)(item.OtherExchQty * 1.0 / prodSum);

                            item.SingleOtherExchParticipationRate = Math.Round(Math.Floor(MinParticipationRate * v_coef * 1000) / 1000, 3, MidpointRounding.AwayFromZero);

                        }

                    }
                    else
                    {
                        if (!isOtherExch)
                        {
                            // Without fair allocation the cap is split evenly over the product's
                            // accounts: a cap of 10 over three accounts gives 3.333 each.
                            item.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate / accounts.Where(p => p.AccountInfo.ProductNo == item.AccountInfo.ProductNo).Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            item.SingleOtherExchParticipationRate = Math.Round(Math.Floor(MinParticipationRate / accounts.Where(p => p.AccountInfo.ProductNo == item.AccountInfo.ProductNo).Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }
                    }
                }

                // Every account was rewritten from the cap, so the trimming below is skipped.
                return true;
            }
            #endregion

            //存在不相等的情况，重新计算市场占比
            var diffRateGroup = group;
            // Within the overall limit, only product groups whose own summed rates exceed the cap
            // are changed; if none does, no rate is touched and the method returns true.
            if (!isOtherExch)
            {
                //1.1 按产品组，求单个产品的市场占比和，大于录入的市场占比,本地均下在这里
                var beyondGroup = diffRateGroup.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) > MinParticipationRate);
                //单个产品的市场占比
                if (beyondGroup != null && beyondGroup.Count() != 0)
                {
                    //求其剩余的市场占比，在把剩余的均分到其它的组上面去
                    double remainrate = 0;
                    foreach (var pgroup in beyondGroup)
                    {

                        // The excess comes from unrounded sums, while selection used sums rounded
                        // to two decimals, so a group summing to 10.004 against a cap of 10 is not
                        // selected at all.
                        remainrate += pgroup.Sum(o => o.SingleParticipationRate) - MinParticipationRate;

                        foreach (var item in pgroup)
                        {
                            if (OnceFairTrade || FairTrade)
                            {

                                long? prodSum = accounts.Where(p => p.AccountInfo.ProductNo == item.AccountInfo.ProductNo).Sum(o => (long?)o.CalcOrderQty);
                                double v_coef;

                                v_coef = (double)(item.CalcOrderQty * 1.0 / prodSum);

                                item.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate * v_coef * 1000) / 1000, 3, MidpointRounding.AwayFromZero);

                            }
                            else
                            {
                                // Same even split as above, applied only to accounts of an
                                // over-cap product.
                                item.SingleParticipationRate = Math.Round(Math.Floor(MinParticipationRate / accounts.Where(p => p.AccountInfo.ProductNo == item.AccountInfo.ProductNo).Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                        }
                    }
                    //1.2 按产品组，求单个产品的市场占比和，小于录入的市场占比
                    var smallThanGroup = diffRateGroup.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) < MinParticipationRate);
                    // smallThanGroup is a deferred LINQ query, so its filter runs when it is
                    // enumerated and sees the rates rewritten above; the groups still below the
                    // cap receive the pooled excess.
                    DiffParticitionRate(smallThanGroup, remainrate, group, isOtherExch);
                }
            }
            else
            {
                //1.1 按产品组，求单个产品的市场占比和，大于录入的市场占比
                var beyondGroup = diffRateGroup.Where(p => Math.Round(p.Sum(o => o.SingleOtherExchParticipationRate), 2) > MinParticipationRate);
                //单个产品的市场占比
                if (beyondGroup != null && beyondGroup.Count() != 0)
                {
                    //求其剩余的市场占比，在把剩余的均分到其它的组上面去
                    double remainrate = 0;
                    foreach (var pgroup in beyondGroup)
                    {

                        // Same trimming as the local branch, but on
                        // SingleOtherExchParticipationRate and OtherExchQty.
                        remainrate += pgroup.Sum(o => o.SingleOtherExchParticipationRate) - MinParticipationRate;

                        foreach (var item in pgroup)
                        {
                            if (OnceFairTrade || FairTrade)
                            {

                                long? prodSum = (long?)accounts.Where(p => p.AccountInfo.ProductNo == item.AccountInfo.ProductNo).Sum(o => o.OtherExchQty);
                                double v_coef;

                                v_coef = (double)(item.OtherExchQty * 1.0 / prodSum);

                                item.SingleOtherExchParticipationRate = Math.Round(Math.Floor(MinParticipationRate * v_coef * 1000) / 1000, 3, MidpointRounding.AwayFromZero);


                            }
                            else
                            {
                                item.SingleOtherExchParticipationRate = Math.Round(Math.Floor(MinParticipationRate / accounts.Where(p => p.AccountInfo.ProductNo == item.AccountInfo.ProductNo).Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                        }
                    }
                    //1.2 按产品组，求单个产品的市场占比和，小于录入的市场占比
                    var smallThanGroup = diffRateGroup.Where(p => Math.Round(p.Sum(o => o.SingleOtherExchParticipationRate), 2) < MinParticipationRate);
                    // The excess pooled from the other-exchange rates goes to the groups below the
                    // cap, as in the local branch.
                    DiffParticitionRate(smallThanGroup, remainrate, group, isOtherExch);
                }
            }
            // True covers both a completed trim and the case where every group was already within
            // the cap.
            return true;
        }


        /// <summary>
        /// 获得单证券的市场占比
        /// </summary>
        /// <param name="accounts"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool GetDiffParticipationRateStock(IEnumerable<AccountItem> accounts, ref bool tipsShow, ref bool? result, bool isOtherExch)
        {
            // A zero per-security cap skips the check and changes nothing.
            if (MinParticipationStockRate == 0)
            {
                return true;
            }
            //核算单证券市场占比
            // vg_parrate = （策略单证券市场占比 × 涉及证券数- ∑已启动并且占比>0的交易策略市场占比）÷ 选中账户所在证券股票数
            var vg_accountsec = accounts.Count();
            // vg_stkbscount counts distinct securities; it is both the multiplier of the cap and
            // the divisor for the per-security room.
            var vg_stkbscount = accounts.GroupBy(p => p.StockCodeNo).Count(); //涉及的证券数
            // Adds, per security, the rate StrategyDC reports for it; the formula above treats
            // this as room already taken by other running strategies.
            var vg_other_parrate = accounts.GroupBy(p => p.StockCodeNo).Sum(o => StrategyDC.Ins.GetTradingStrategyParRate(o.Key));
            // Example: cap 10, two securities with 3 and 5 already taken: 20 − 8 = 12 in total, so
            // vg_parrate is 6 per security. The total can be zero or negative when other
            // strategies use up the room.
            var vg_parrate_total = MinParticipationStockRate * vg_stkbscount - vg_other_parrate;
            double vg_parrate = vg_parrate_total / vg_stkbscount;

            //以证券为分组，看算出来导单的市场占比与录入的单个证券的市场占比不相等
            var group = accounts.GroupBy(p => p.StockCodeNo);

            #region  2018产品优化
            // The same two cases as the product check, but against the room left: in fair modes
            // rate ÷ securities > vg_parrate; under NoneFairTrade rate × accounts > total. With
            // vg_parrate 6 and two securities, a fair-mode rate of 14 gives 7 > 6 and triggers.
            if (ParticipationRate / vg_stkbscount > vg_parrate
                && (OnceFairTrade || FairTrade)
                || ParticipationRate * vg_accountsec > vg_parrate_total && NoneFairTrade)
            {
                var sumRate = ParticipationRate;

                var alertMsg = "当前单证券市场占比上限为：" + MinParticipationStockRate + "%（总" + MinParticipationStockRate * vg_stkbscount + "%,其它在途算法市场占比" + vg_other_parrate + "%），与总计算值：" + sumRate * vg_accountsec + "%不符，请重新输入参数";
                // The confirm text is offered only when some room is left; with none the user can
                // only re-enter.
                if ((OnceFairTrade || FairTrade) && vg_parrate_total > 0)
                {
                    alertMsg = "当前单证券市场占比上限为：" + MinParticipationStockRate + "%（总" + MinParticipationStockRate * vg_stkbscount + "%,其它在途算法市场占比" + vg_other_parrate + "%），与总计算值：" + ParticipationRate + "%不符，请确认是否按照单证券市场占比上限：" + MinParticipationStockRate + "%下发，确认后按照单证券市场占比上限，取消则回交易端界面重新输入参数";
                }

                if (tipsShow)
                {
                    tipsShow = false;
                    //有弹框，就不再提示，防止多次弹窗
                    if (NoneFairTrade || vg_parrate_total <= 0)
                    {
                            // NoneFairTrade, or no room left: warn and reject without asking.
                            AlertWarning(alertMsg, "市场占比确认",  13);
                        return false;
                    }
                    else
                        result = this.Confirm(alertMsg, "市场占比确认", CreateMessageBoxEventArg.DefaultButtonFocus.Default);

                }
                if ((result == false) || result == null)
                {
                    return false;
                }
                // Tested again after the answer because a later call with tipsShow cleared can
                // arrive here holding an earlier true answer while no room is left.
                if (vg_parrate_total <= 0)
                {
                    return false;
                }
                foreach (var item in accounts)
                {
                    if (OnceFairTrade || FairTrade)
                    {


                        if (!isOtherExch)
                        {
                            // Weights vg_parrate by CalcOrderQty among the accounts on the same
                            // security, as the product check does with its cap.
                            long? stksum = accounts.Where(p => p.StockCodeNo == item.StockCodeNo).Sum(o => (long?)o.CalcOrderQty);

                            double v_coef = (double)(item.CalcOrderQty * 1.0 / stksum);
                            item.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate * v_coef * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            // Other-exchange variant of the same weighting over OtherExchQty.
                            long? stksum = (long?)accounts.Where(p => p.StockCodeNo == item.StockCodeNo).Sum(o => o.OtherExchQty);

                            double v_coef = (double)(item.OtherExchQty * 1.0 / stksum);
                            item.SingleOtherExchParticipationRate = Math.Round(Math.Floor(vg_parrate * v_coef * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }
                    }
                    else
                    {
                        if (!isOtherExch)
                        {
                            // Here each account gets the full vg_parrate, floored to three
                            // decimals, with no division by the number of accounts on the
                            // security.
                            item.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            item.SingleOtherExchParticipationRate = Math.Round(Math.Floor(vg_parrate * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                        }
                    }
                }

                return true;
            }
            #endregion

            // Outside the overall case, securities are trimmed against vg_parrate, the room left
            // after other strategies, not against the raw cap.
            var diffRateGroup = group;
            if (!isOtherExch)
            {
                //核算单证券市场占比
                var beyondGroup = diffRateGroup.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) > vg_parrate);
                //证券市场占比
                if (beyondGroup != null && beyondGroup.Count() != 0)
                {
                    //求其剩余的市场占比，在把剩余的均分到其它的组上面去
                    double remainrate = 0;
                    foreach (var item in beyondGroup)
                    {
                        // Excess over vg_parrate from the unrounded sums is pooled across all
                        // over-limit securities before being handed on.
                        remainrate += item.Sum(o => o.SingleParticipationRate) - vg_parrate;

                        foreach (var account in item)
                        {
                            //自动均摊
                            if (OnceFairTrade || FairTrade)
                            {
                                long? stksum = accounts.Where(p => p.StockCodeNo == account.StockCodeNo).Sum(o => (long?)o.CalcOrderQty);
                                double v_coef = (double)(account.CalcOrderQty * 1.0 / stksum);
                                // Fair modes reset the security's accounts to a quantity-weighted
                                // share of vg_parrate.
                                account.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate * v_coef * 1000) / 1000, 3, MidpointRounding.AwayFromZero);

                            }
                            else
                            {
                                // In this branch the remaining cap is divided evenly over the
                                // accounts on the security.
                                account.SingleParticipationRate = Math.Round(Math.Floor(vg_parrate / item.Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                        }
                    }

                    // Deferred like the product version, so it sees the rewritten rates;
                    // vg_parrate is passed on so the redistribution aims at the same per-security
                    // room.
                    var smallThanGroup = diffRateGroup.Where(p => Math.Round(p.Sum(o => o.SingleParticipationRate), 2) < vg_parrate);

                    DiffParticitionRateStock(smallThanGroup, remainrate, group, isOtherExch, vg_parrate);
                }
            }
            else
            {
                //核算单证券市场占比
                var beyondGroup = diffRateGroup.Where(p => Math.Round(p.Sum(o => o.SingleOtherExchParticipationRate), 2) > vg_parrate);
                //证券市场占比
                if (beyondGroup != null && beyondGroup.Count() != 0)
                {
                    //求其剩余的市场占比，在把剩余的均分到其它的组上面去
                    double remainrate = 0;
                    foreach (var item in beyondGroup)
                    {
                        // Same pooling on the other-exchange rate field.
                        remainrate += item.Sum(o => o.SingleOtherExchParticipationRate) - vg_parrate;

                        foreach (var account in item)
                        {
                            //自动均摊
                            if (OnceFairTrade || FairTrade)
                            {
                                // Other-exchange weighting uses OtherExchQty across the accounts
                                // on the security.
                                long? stksum = (long?)accounts.Where(p => p.StockCodeNo == account.StockCodeNo).Sum(o => o.OtherExchQty);

                                double v_coef = (double)(account.OtherExchQty * 1.0 / stksum);

                                account.SingleOtherExchParticipationRate = Math.Round(Math.Floor(vg_parrate * v_coef * 1000) / 1000, 3, MidpointRounding.AwayFromZero);


                            }
                            else
                            {
                                // Even split of vg_parrate over the accounts of the security,
                                // written to the other-exchange field.
                                account.SingleOtherExchParticipationRate = Math.Round(Math.Floor(vg_parrate / item.Count() * 1000) / 1000, 3, MidpointRounding.AwayFromZero);
                            }
                        }
                    }

                    var smallThanGroup = diffRateGroup.Where(p => Math.Round(p.Sum(o => o.SingleOtherExchParticipationRate), 2) < vg_parrate);

                    // Hands the pooled other-exchange excess and vg_parrate to the below-limit
                    // securities.
                    DiffParticitionRateStock(smallThanGroup, remainrate, group, isOtherExch, vg_parrate);
                }
            }
            // Returns true even when vg_parrate_total is not positive; only the overall-limit
            // branch rejects on that.
            return true;
        }
        #endregion
    }
}
