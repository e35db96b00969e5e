/*
 * Splits a product switch's sell and buy quantities across client accounts and checks each share
 * against what the account can trade. The sell side calls itself on a shrinking account list until
 * the whole sell quantity is placed or a pass places nothing more. Each pass caps every account's
 * share with QtySellCheck. The buy side sizes a share from the cash and margin that
 * GetAccountAvailable reports, less money already taken by the account's other buy sub-items.
 * QtyBuyCheck can split a share into a cash part and a margin part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TradeBase.ProductSwitchNewTrade.Model;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using TradeBase.ProductSwitchNewTrade.Center;
using WELVAVEX.Client.Commom;
using System.Windows;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;

namespace TradeBase
{
    public partial class ProductSwitchNewModel
    {
        #region 分配卖出至尽
        public void ProductSwitchDiffSellCommPlete(ObservableCollection<ProductSwitchDistributeModel> accountlist, ObservableCollection<ProductSwitchDistributeModel> remainaccouts,
            long totalQty, ProductSwitchDistributeModel undealSubItem, int allotype, double remainTotalQty)
        {
            // Lot rules come from the contract record: MinQty is the smallest order size and
            // MinUnit is the order step.
            var codeInfo = CodeDC.Ins.FastFindFirst(undealSubItem.Exchange_No, undealSubItem.Stock_Code).CodeInfo;
            //当大陆市场剩余数量小于最小委托且不是科创板股票 or 没有剩余账户时执行
            if ((remainTotalQty < codeInfo.MinQty && !codeInfo.ISSTARMarket) || remainaccouts.Count() == 0)
            {
                // An odd lot is given to the first account whose position's remainder after
                // MinUnit exactly equals what is left, for example 30 left with 1,030 available
                // and MinUnit 100.
                foreach (var item in accountlist)
                {
                    var posidata = item.PosiInfo.FirstOrDefault(p => p.ExchangeNo == undealSubItem.Exchange_No && p.StockCode == undealSubItem.Stock_Code);
                    if (posidata != null)
                    {
                        var avaliQty = posidata.CommAvailableQty % codeInfo.MinUnit;
                        if (remainTotalQty == avaliQty)
                        {
                            item.Temp_Command_Qty += avaliQty;
                            break;
                        }
                    }
                }
                // The odd-lot path always ends the recursion, whether or not an account matched.
                return;
            }

            var minCommAvail = remainaccouts.Min(p => p.CommAvailable);
            var minCommAvailItem = remainaccouts.LastOrDefault(p => p.CommAvailable == minCommAvail);
            // Only accounts in the remaining list with more than zero sellable shares of this
            // stock take part in this pass. This list is also what the next pass receives.
            ObservableCollection<ProductSwitchDistributeModel> distList = new ObservableCollection<ProductSwitchDistributeModel>(remainaccouts.Where(p => p.PosiInfo != null && p.PosiInfo.FirstOrDefault(x => x.StockCode == undealSubItem.Stock_Code && x.ExchangeNo == undealSubItem.Exchange_No) != null && p.PosiInfo.FirstOrDefault(x => x.StockCode == undealSubItem.Stock_Code && x.ExchangeNo == undealSubItem.Exchange_No).CommAvailableQty > 0));
            // remainCmdQty is passed by reference to CalcDistributeCommand, so each item's share
            // can change what later items get.
            long remainCmdQty = (long)remainTotalQty;
            foreach (var item in distList)
            {
                long getqty = 0;
                getqty = CalcDistributeCommand(allotype, (long)remainTotalQty, distList, item, codeInfo, undealSubItem, ref remainCmdQty);
                // The raw share is kept so that it can go back into remainCmdQty if the rounded
                // share adds nothing.
                long remainqty = getqty;
                // Rounds down to the order step and adds it to what the account already holds, for
                // example 250 with MinUnit 100 becomes 200.
                getqty = getqty / codeInfo.MinUnit * codeInfo.MinUnit;
                getqty += (long)item.Temp_Command_Qty;
                getqty = QtySellCheck(getqty, codeInfo, item.PosiInfo.FirstOrDefault(p => p.ExchangeNo == undealSubItem.Exchange_No && p.StockCode == undealSubItem.Stock_Code).CommAvailableQty);
                // If the capped total equals the old total, this account took nothing, and its raw
                // share goes back into the pool for the items after it.
                if (getqty == (long)item.Temp_Command_Qty)
                {
                    remainCmdQty += remainqty;
                }
                item.Temp_Command_Qty = getqty;
            }

            double lastRemainTotalQty = remainTotalQty;
            // The remainder is counted over the full account list, not only this pass's accounts.
            remainTotalQty = totalQty - accountlist.Sum(p => (long)p.Temp_Command_Qty);//最新剩余委托量

            // Stopping when a pass changes nothing ends the recursion when no account can take
            // more.
            if (remainTotalQty == 0 || remainTotalQty == lastRemainTotalQty)
                return;
            //第一次循环之外还有剩余的分配数量则执行该方法
            ProductSwitchDiffSellCommPlete(accountlist, distList, totalQty, undealSubItem, allotype, remainTotalQty);
        }
        #endregion

        #region 分配检测

        /// <summary>
        /// 卖出数量检测
        /// </summary>
        /// <param name="qty"></param>
        /// <param name="codeInfo"></param>
        /// <param name="availableQty">可用数量</param> 
        /// <returns></returns>
        public long QtySellCheck(long qty, CodeInfo codeInfo, double availableQty)
        {
            var originalQty = qty;//原来的分配量
            if (codeInfo != null)
            {
                // For STAR market codes and exchange 6, a share below MinQty is dropped only when
                // the account could meet MinQty. Otherwise a small remaining position can still be
                // sold in full.
                if (WELVAVEX.Client.DataCenter.ContractCodeCenter.IsSTARMarketCode(codeInfo.ExchangeNo, codeInfo.StockCode)
                    || codeInfo.ExchangeNo == 6)
                {
                    if (qty < codeInfo.MinQty && availableQty >= codeInfo.MinQty)
                        qty = 0;
                    originalQty = qty;
                }
            }
            // Caps a share above MinQty to the available amount rounded down to MinUnit, for
            // example 500 with 350 available and MinUnit 100 gives 300. A share at or below MinQty
            // is not capped here. With a null codeInfo, qty comes back unchanged.
            if (codeInfo != null && qty > codeInfo.MinQty && qty > availableQty)
            {
                originalQty = (long)availableQty / codeInfo.MinUnit * codeInfo.MinUnit;
            }
            return originalQty;
        }

        /// <summary>
        /// 买入数量检测
        /// </summary>
        /// <param name="qty"></param>
        /// <param name="codeInfo"></param>
        /// <returns></returns>
        public long QtyBuyCheck(long qty, CodeInfo codeInfo, ProductSwitchDistributeModel account, ProductSwitchDistributeModel subitem, ref bool isMargin, ref long otherqty)
        {
            ProductSwitchNewParam currentParam = ProductSwitchParamNewCenter.GetInstance().GetParam();


            //数量=可用数量 - 可用数量%最小委托单位
            if (codeInfo.IsHK)
            {
                // Margin-type accounts get no buy quantity for HK codes.
                if (account.AccountDetailData.AssetAccount.Type == (int)eContractType.Margin)
                    return 0;
            }
            else
            {
                // isMargin is only ever set to true here, never cleared, so the caller's value
                // comes in as the starting state. The margin path needs a margin-type account and
                // a stock on the financing underlying list.
                if (currentParam.MarginFirst)
                {
                    if (currentParam.IsAddFreeMargin || subitem.IsAddFreeMargin)
                    {
                        if (account.AccountDetailData.AssetAccount.Type == (int)eContractType.Margin && RzrqAvailableMarginHelper.AvailableMarginHelper.FinaMarginUnderlyList.FirstOrDefault(p => p.StockCodeNo == codeInfo.CodeNo) != null)
                        {
                            isMargin = true;
                        }
                    }
                }
            }

            double availableMarginQty = 0;
            double availableQty = GetAccountAvailable(codeInfo, account, subitem.IsAddFreeMargin, ref availableMarginQty);

            // If the product is not found, capital limits are applied.
            var productInfo = AccountDC.Ins.Prodc.FastFindFirst(account.AccountDetailData.Product.No);
            var customerBusiControlValid = true;
            if (productInfo != null)
            {
                //根据产品参数和业务参数判断是否需要进行资金校验,bug731596
                customerBusiControlValid = productInfo.CheckValidCommandCapitl(OperatorManager.Instance.GetOperatorInfo().Busi_config_str);
            }

            long limitedBuyQty = 0;
            long limitedBuyMarginQty = 0;
            double orderPrice = subitem.Command_Price;

            int minUnit = codeInfo != null ? codeInfo.MinUnit : 100;

            // Both limits are whole lots the money can buy at the command price. A price of zero
            // or less leaves both limits at zero, so with capital checks on, qty ends at zero.
            if (orderPrice > 0)
            {
                limitedBuyQty = CalculateHelper.ConvertToInt64(availableQty / orderPrice) / minUnit * minUnit;
                limitedBuyMarginQty = CalculateHelper.ConvertToInt64(availableMarginQty / orderPrice) / minUnit * minUnit;
            }

            if (customerBusiControlValid)
            {
                if (isMargin)
                {
                    // Margin path: margin money is used first, and the rest goes to cash. For
                    // example qty 1000, price 10, margin 3000 and cash 5000 give a margin limit of
                    // 300 and a cash limit of 500, so qty becomes 300 and otherqty becomes
                    // min(700, 500) = 500.
                    if (limitedBuyMarginQty < qty)
                    {
                        otherqty = qty - limitedBuyMarginQty;
                        if (limitedBuyQty < otherqty)
                        {
                            otherqty = CalculateHelper.ConvertToInt64(limitedBuyQty);
                        }
                        qty = CalculateHelper.ConvertToInt64(limitedBuyMarginQty);
                    }
                }
                else if (limitedBuyQty < qty)
                {
                    // Cash path: on a margin account, the shortfall goes to otherqty, capped by
                    // the margin limit. On other accounts it is dropped.
                    if (account.AccountDetailData.AssetAccount.Type == (int)eContractType.Margin)
                    {
                        otherqty = qty - limitedBuyQty;
                        if (limitedBuyMarginQty < otherqty)
                        {
                            otherqty = CalculateHelper.ConvertToInt64(limitedBuyMarginQty);
                        }
                    }
                    qty = CalculateHelper.ConvertToInt64(limitedBuyQty);
                }


            }

            // qty and otherqty are both cut to zero below MinQty, then rounded down to minUnit.
            // This applies even when capital checks were skipped.
            if (qty < codeInfo.MinQty)//以最小下单金额检测
                qty = 0; //为了正常分配
            if (otherqty < codeInfo.MinQty)
                otherqty = 0;//为了正常分配
            if (minUnit > 0)
            {
                qty = qty / minUnit * minUnit;//最小委托单位
                otherqty = otherqty / minUnit * minUnit;//最小委托单位
            }
            if (qty < 0)
                qty = 0;
            if (otherqty < 0)
                otherqty = 0;

            return qty;
        }

        /// <summary>
        /// 获取指定账户指定股票代码可以用来交易的金额
        /// </summary>
        /// <param name="codeInfo">股票代码信息</param>
        /// <param name="account">客户账户</param>
        /// <param name="addMargin">是否追加融资</param>
        /// <param name="marginAvail">可用融资金额</param>
        /// <returns></returns>
        public double GetAccountAvailable(CodeInfo codeInfo, ProductSwitchDistributeModel account, bool addMargin, ref double marginAvail)
        {
            double availableMoney = 0;
            ProductSwitchNewParam currentParam = ProductSwitchParamNewCenter.GetInstance().GetParam();
            // Starts from cash available for commands and takes off the Command_Amt of this
            // account's buy-direction sub-items. For example 10,000 with buys of 3,000 and 2,000
            // leaves 5,000.
            availableMoney = account.AccountDetailData.Capital.AvailableCommand;

            bool hasSubItems = false;
            List<ProductSwitchDistributeModel> subItems = new List<ProductSwitchDistributeModel>();
            if (account.SubItems != null && account.SubItems.Count() != 0)
            {
                hasSubItems = true;
                subItems = account.SubItems.Where(p => p.Command_Dir == (int)eEntrustBs.Buy).ToList();
                availableMoney = availableMoney - (subItems.Count() == 0 ? 0 : subItems.Sum(p => p.Command_Amt));
            }
            if (!codeInfo.IsHK)
            {
                if (currentParam.IsAddDiffBalance)
                {
                    //如果A股要补差额，则需要刨去差额无偿还的买入历史
                    var buys = !hasSubItems ? new List<ProductSwitchDistributeModel>() : account.SubItems.Where(p => p.Exchange_No != 3 && p.Exchange_No != 4 && p.Command_Dir == 2);
                    // Adds back direction-2 sub-items on exchanges other than 3 and 4.
                    availableMoney += buys.Count() == 0 ? 0 : buys.Sum(p => p.Command_Amt);
                }

                if (currentParam.IsAddFreeMargin || addMargin)
                {
                    // marginAvail is written only for margin-type accounts with margin allowed.
                    // Otherwise the caller's value is left as it was.
                    if (account.AccountDetailData.AssetAccount.Type == (int)eContractType.Margin)
                    {
                        marginAvail = account.AccountDetailData.Capital.MarginAvailable;

                        var marginBuys = !hasSubItems ? new List<ProductSwitchDistributeModel>() : account.SubItems.Where(p => p.Command_Dir == (int)eEntrustBs.MarginBuy);
                        // Margin buys already placed for this account are taken off the account's
                        // margin available.
                        marginAvail = marginAvail - ((marginBuys == null || marginBuys.Count() == 0) ? 0 : marginBuys.Sum(p => p.Command_Amt));
                    }
                }
            }
            else
            {
                // For HK codes the cash figure is replaced with the HK available amount, and the
                // same buy sub-items are taken off again. Directions 2 and 31 are added back when
                // IsAddDiffBalance is set. marginAvail is not touched.
                availableMoney = account.AccountDetailData.Capital.HkAvailableCommand;
                availableMoney = availableMoney - (subItems.Count() == 0 ? 0 : subItems.Sum(p => p.Command_Amt));
                if (currentParam.IsAddDiffBalance)
                {
                    var buys = !hasSubItems ? new List<ProductSwitchDistributeModel>() : account.SubItems.Where(p => p.Command_Dir == 2 || p.Command_Dir == 31);
                    availableMoney += buys.Count() == 0 ? 0 : buys.Sum(p => p.Command_Amt);
                }
            }

            return availableMoney;
        }
        #endregion
    }
}
