/*
 * Splits a product-switch trade command's total quantity across a set of accounts and turns each
 * account's share into child command rows. CalcDistributeCommand returns one account's share under
 * the chosen allocation type. ProductSwitchDiffBuyCommPlete calls it for the accounts still
 * needing buys, apart from the one with least available command funds. It adds the results into
 * each account's Temp_Command_Qty and Temp_Margin_Command_Qty and recurses on a shrinking account
 * list. DealListGet then reads those two temporary quantities, creates sell, odd-lot sell, buy and
 * margin child rows under each account, and clears the temporaries. FilterAccount separately
 * checks whether an account may trade Hong Kong codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Data;

using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter.CommandComments;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.GroupTrade;

using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.Model;
using WELVAVEX.Client.Util;

namespace TradeBase
{
    public partial class ProductSwitchNewModel
    {
        #region 增仓方式里面的公式用下列分开的方法来计算

        /// <summary>
        /// 自由分配
        /// </summary>
        /// <param name="accountList"></param>
        /// <param name="totalQty"></param>
        /// <returns></returns>
        public long CalcDistributeCommand(int allotype, long totalQty, ObservableCollection<ProductSwitchDistributeModel> accountList, ProductSwitchDistributeModel account, CodeInfo codeInfo, ProductSwitchDistributeModel subitem, ref long distributeQty)
        {
            // Allocation types other than 1, 3, 4, 5, 6 and 10 to 12 match no case and return this
            // 0. Cases 1 to 6 only compute a share and leave distributeQty untouched. Cases 10 to
            // 12 also draw their result from it.
            long qty = 0;
            switch (allotype)
            {
                case 1://平均
                    {
                        // Integer division truncates: 1,000 over 3 accounts gives 333 each, and
                        // the 1 left over is not assigned here.
                        qty = totalQty / accountList.Count();
                        break;
                    }
                case 3://总资产：Nav_asset
                    {
                        // The share is proportional to each account's net asset value. With
                        // totalQty 1,000, this account's nav_asset 200 and a total of 800, the
                        // share is 1,000 * 200 / 800 = 250. The product is cast to long, which
                        // truncates, before conversion.
                        double total = accountList.Sum(p => p.AccountDetailData.ExchGroup.Nav.nav_asset);
                        qty = CalculateHelper.ConvertToInt64((long)(totalQty * account.AccountDetailData.ExchGroup.Nav.nav_asset / total));
                        break;
                    }
                case 4://股票数量
                    {
                        // This is the total current quantity of this code held across all
                        // accounts. An account with no position record for the code counts as 0,
                        // and if no account holds it the share stays 0.
                        double total = accountList.Sum(p => p.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo) == null ? 0 : p.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo).CurQty);
                        if (total > 0)
                        {
                            // The ternary applies the division only to CurQty, so the result is
                            // totalQty times this account's fraction of the total holding, e.g.
                            // 1,000 * (300 / 1,200) = 250.
                            qty = CalculateHelper.ConvertToInt64(
                                totalQty * (account.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo) == null ? 0 : account.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo).CurQty / total));
                        }
                        break;
                    }
                case 5:
                    #region 平衡
                    {
                        // In balance mode, sells are split by the quantity each account held at
                        // the start (BeginQty) and buys by starting capital (BeginAmt). In both
                        // branches a zero total leaves the share at 0.
                        if (subitem.Command_Dir == (int)TradeCommandDir.Sell)
                        {
                            double total = accountList.Sum(p => p.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo) == null ? 0 : p.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo).BeginQty);
                            if (total > 0)
                            {
                                qty = CalculateHelper.ConvertToInt64(
                                    totalQty * (account.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo) == null ? 0 : account.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo).BeginQty / total));
                            }
                        }
                        else
                        {
                            double total = accountList.Sum(p => p.AccountDetailData.Capital.BeginAmt);
                            if (total > 0)
                            {
                                qty = CalculateHelper.ConvertToInt64(totalQty * (account.AccountDetailData.Capital.BeginAmt / total));
                            }
                        }
                        break;
                    }
                #endregion
                case 6:
                    #region 资金优先
                    {
                        // In funds-priority mode, sells are split by the quantity each account can
                        // still commit (CommAvailableQty), and buys by the available funds that
                        // GetAccountAvailable reports.
                        if (subitem.Command_Dir == (int)TradeCommandDir.Sell)
                        {
                            double total = accountList.Sum(p => p.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo) == null ? 0 : p.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo).CommAvailableQty);
                            if (total > 0)
                            {
                                qty = CalculateHelper.ConvertToInt64(
                                    totalQty * (account.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo) == null ? 0 : account.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo).CommAvailableQty / total));
                            }
                        }
                        else
                        {
                            // The denominator is built with the same rule as this account's
                            // numerator below, so every account's share is a fraction of one
                            // common total.
                            double total = 0;
                            foreach (ProductSwitchDistributeModel subAccount in accountList)
                            {
                                double temp = 0;
                                total += GetAccountAvailable(codeInfo, subAccount, subitem.IsAddFreeMargin, ref temp);
                                // For HK_NORMAL accounts the extra amount returned through the ref
                                // argument is counted as available too; other account types ignore
                                // it.
                                if (subAccount.AccountDetailData.AssetAccount.Type == AssetAccountType.HK_NORMAL)
                                {
                                    total += temp;
                                }
                            }
                            if (total > 0)
                            {
                                double temp = 0;
                                double available = GetAccountAvailable(codeInfo, account, subitem.IsAddFreeMargin, ref temp);
                                if (account.AccountDetailData.AssetAccount.Type == AssetAccountType.HK_NORMAL)
                                {
                                    available += temp;
                                }
                                qty = CalculateHelper.ConvertToInt64(totalQty * (available / total));
                            }
                        }
                        break;
                    }
                #endregion
                case 10:
                case 11:
                case 12:
                    #region 按持仓百分比
                    {//如果账户中可用手数高于需求，则成交需求，否则成交可用手数
                        // Percentage-of-holding modes cap each account at what it can actually
                        // trade and draw from the shared distributeQty. Accounts earlier in the
                        // list are therefore served first, and later ones get only what is left.
                        if (subitem.Command_Dir == (int)TradeCommandDir.Sell)
                        {
                            // A missing position means nothing to sell. The available quantity is
                            // truncated to a whole number before the cap.
                            qty = account.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo) == null ? 0 : (long)account.PosiInfo.FirstOrDefault(o => o.codeNo == codeInfo.CodeNo).CommAvailableQty;
                            if (distributeQty < qty)
                            {
                                qty = distributeQty;
                            }

                            // This rounds down to a whole multiple of MinUnit and takes that
                            // amount out of the pool. With distributeQty 1,000, CommAvailableQty
                            // 750 and MinUnit 100, qty becomes 700 and distributeQty drops to 300.
                            qty = qty / codeInfo.MinUnit * codeInfo.MinUnit;
                            distributeQty = distributeQty - qty;
                            break;
                        }
                        else//按照按照报价转成买入手数
                        {
                            double temp = 0;
                            // On the buy side, the funds available to this account, plus the ref
                            // amount for HK_NORMAL accounts, are converted into a quantity at the
                            // command price.
                            double availableNumer = GetAccountAvailable(codeInfo, account, subitem.IsAddFreeMargin, ref temp);
                            if (account.AccountDetailData.AssetAccount.Type == AssetAccountType.HK_NORMAL)
                            {
                                availableNumer += temp;
                            }
                            double converQ = availableNumer / subitem.Command_Price / codeInfo.MinUnit * codeInfo.MinUnit;
                            // A quantity below the code's minimum order size is treated as nothing
                            // affordable.
                            if (converQ < codeInfo.MinQty)
                            {
                                converQ = 0;
                            }

                            // Example: available 10,500 at price 10 with MinUnit 100 gives 1,050,
                            // which the integer steps below round to 1,000 unless the pool holds
                            // less.
                            qty = (long)converQ;
                            if (distributeQty < qty)
                            {
                                qty = distributeQty;
                            }

                            qty = qty / codeInfo.MinUnit * codeInfo.MinUnit;
                            distributeQty = distributeQty - qty;
                            break;
                        }
                    }
                #endregion
            }

            return qty;
        }

        /// <summary>
        /// Turns the quantities held in each account's Temp_Command_Qty and Temp_Margin_Command_Qty
        /// into child command rows and then clears those temporaries. Each row copies
        /// undealSubItem's direction, prices, batch and switch numbers and model. Each row gets the
        /// operators of the account's exchange group, and the configured operator is set as default
        /// only when it belongs to that group.
        /// </summary>
        public void DealListGet(ObservableCollection<ProductSwitchDistributeModel> accountList, ProductSwitchDistributeModel undealSubItem, CodeInfo codeInfo)
        {
            ProductSwitchNewParam paramitem = ProductSwitchParamNewCenter.GetInstance().GetParam();
            foreach (ProductSwitchDistributeModel account in accountList)
            {
                // Null and empty child lists alike are replaced by a new collection; a non-empty
                // list is kept and new rows are appended after existing ones.
                if (account.SubItems == null || account.SubItems.Count() == 0)
                {
                    account.SubItems = new ObservableCollection<ProductSwitchDistributeModel>();
                }

                // The exchange group is matched on both product number and group number. If none
                // is found the operator list stays empty and no default operator is set.
                ExchGroupData exchGroup = AccountDC.Ins.ExchGroupDatas.FirstOrDefault(p => p.PdNo == account.AccountDetailData.Product.No && p.No == account.AccountDetailData.ExchGroup.No);
                List<OperatorInfoModel> operatorList = new List<OperatorInfoModel>();
                if (exchGroup != null)
                {
                    foreach (OperInfoData Info in exchGroup.OperatorInfoDatas)
                    {
                        OperatorInfoModel act = new OperatorInfoModel();
                        act.OperatorNo = Info.No;
                        act.Operator_name = Info.Name;

                        operatorList.Add(act);
                    }
                }

                bool bIsInOpertorList = false;
                if (operatorList.FirstOrDefault(p => p.OperatorNo == paramitem.OperatorInfo.OperatorNo) != null)
                {
                    bIsInOpertorList = true;
                }

                // A sell row is created only when the account has a position record for the
                // command's code; otherwise its sell quantity is dropped when the temporaries are
                // reset below.
                StockPosiData posiData = account.PosiInfo.FirstOrDefault(p => p.codeNo == undealSubItem.Stock_Code_No);
                if (account.Temp_Command_Qty != 0
                    && posiData != null
                    && undealSubItem.Command_Dir == (int)TradeCommandDir.Sell)
                {
                    double remainder = account.Temp_Command_Qty;
                    // For Hong Kong codes the normal sell is rounded down to whole lots; other
                    // markets sell the full quantity in one row.
                    if (codeInfo.IsHK)
                    {
                        remainder = (long)account.Temp_Command_Qty / codeInfo.MinUnit * codeInfo.MinUnit;
                    }
                    ProductSwitchDistributeModel distribute = new ProductSwitchDistributeModel(account.AccountDetailData, 3, posiData);
                    distribute.Command_Dir = undealSubItem.Command_Dir;
                    distribute.Command_Qty = remainder;
                    distribute.Command_Price = undealSubItem.Command_Price;
                    distribute.Limit_Price = undealSubItem.Limit_Price;
                    distribute.isChangeLimitPrice = true;
                    distribute.IsSelected = true;
                    distribute.Remark_Info = paramitem.RemarkInfo;
                    distribute.CommandOperatorInfos = new ObservableCollection<OperatorInfoModel>(operatorList);
                    distribute.CommandOperator = bIsInOpertorList ? paramitem.OperatorInfo : null;
                    distribute.Command_Batch_No = undealSubItem.Command_Batch_No;
                    distribute.Switch_Command_No = undealSubItem.Switch_Command_No;
                    distribute.Command_Model = undealSubItem.Command_Model;
                    distribute.ParentNode = account;
                    account.SubItems.Add(distribute);

                    // For Hong Kong codes only, the part below one lot goes into a separate
                    // odd-lot sell row. Temp_Command_Qty 1,250 with MinUnit 500 gives a 1,000 sell
                    // row and a 250 odd-lot row.
                    remainder = account.Temp_Command_Qty % codeInfo.MinUnit;
                    if (codeInfo.IsHK && remainder != 0 && undealSubItem.Command_Dir == (int)TradeCommandDir.Sell)
                    {
                        ProductSwitchDistributeModel distribu = new ProductSwitchDistributeModel(account.AccountDetailData, 3, posiData);
                        distribu.Command_Dir = (int)TradeCommandDir.SellOdd;
                        distribu.Command_Qty = remainder;
                        distribu.Command_Price = undealSubItem.Command_Price;
                        distribu.Limit_Price = undealSubItem.Limit_Price;
                        distribu.isChangeLimitPrice = true;
                        distribu.IsSelected = true;
                        distribu.Remark_Info = paramitem.RemarkInfo;
                        distribu.CommandOperatorInfos = new ObservableCollection<OperatorInfoModel>(operatorList);
                        distribu.CommandOperator = bIsInOpertorList ? paramitem.OperatorInfo : null;
                        distribu.Command_Batch_No = undealSubItem.Command_Batch_No;
                        distribu.Switch_Command_No = undealSubItem.Switch_Command_No;
                        distribu.Command_Model = undealSubItem.Command_Model;
                        distribu.ParentNode = account;
                        account.SubItems.Add(distribu);
                    }
                }
                else if (account.Temp_Command_Qty != 0
                    && undealSubItem.Command_Dir == (int)TradeCommandDir.Buy)
                {
                    // A buy is not tied to an existing position, so the row is built from
                    // undealSubItem instead of a position record.
                    ProductSwitchDistributeModel distribute = new ProductSwitchDistributeModel(account.AccountDetailData, 3, undealSubItem);
                    distribute.Command_Dir = undealSubItem.Command_Dir;
                    distribute.Command_Qty = account.Temp_Command_Qty;
                    distribute.Command_Price = undealSubItem.Command_Price;
                    distribute.Limit_Price = undealSubItem.Limit_Price;
                    distribute.isChangeLimitPrice = true;
                    distribute.IsSelected = true;
                    distribute.Remark_Info = paramitem.RemarkInfo;
                    distribute.CommandOperatorInfos = new ObservableCollection<OperatorInfoModel>(operatorList);
                    distribute.CommandOperator = bIsInOpertorList ? paramitem.OperatorInfo : null;
                    distribute.Command_Batch_No = undealSubItem.Command_Batch_No;
                    distribute.Switch_Command_No = undealSubItem.Switch_Command_No;
                    distribute.Command_Model = undealSubItem.Command_Model;
                    distribute.ParentNode = account;
                    account.SubItems.Add(distribute);
                }

                // The margin quantity gets its own row with the Margin direction, alongside the
                // ordinary buy row.
                if (account.Temp_Margin_Command_Qty != 0 && undealSubItem.Command_Dir == (int)TradeCommandDir.Buy)
                {
                    ProductSwitchDistributeModel distribute = new ProductSwitchDistributeModel(account.AccountDetailData, 3, undealSubItem);
                    distribute.Command_Dir = (int)TradeCommandDir.Margin;
                    distribute.Command_Qty = account.Temp_Margin_Command_Qty;
                    distribute.Command_Price = undealSubItem.Command_Price;
                    distribute.Limit_Price = undealSubItem.Limit_Price;
                    distribute.isChangeLimitPrice = true;
                    distribute.IsSelected = true;
                    distribute.Remark_Info = paramitem.RemarkInfo;
                    distribute.CommandOperatorInfos = new ObservableCollection<OperatorInfoModel>(operatorList);
                    distribute.CommandOperator = bIsInOpertorList ? paramitem.OperatorInfo : null;
                    distribute.Command_Batch_No = undealSubItem.Command_Batch_No;
                    distribute.Switch_Command_No = undealSubItem.Switch_Command_No;
                    distribute.Command_Model = undealSubItem.Command_Model;
                    distribute.ParentNode = account;
                    account.SubItems.Add(distribute);
                }

                account.Remark_Info = paramitem.RemarkInfo;
                // Clearing both temporaries after the rows are made keeps a second call from
                // adding the same quantities again. Because ProductSwitchDiffBuyCommPlete
                // accumulates into these fields, its results are only picked up if it ran before
                // this.
                account.Temp_Command_Qty = 0;
                account.Temp_Margin_Command_Qty = 0;
            }
        }

        #endregion

        #region 换仓下单的过滤操作，1、过滤掉沪股通不满足条件的账户。 增加：（沪股通账户为可交易，港股账户可交易或中间状态）
        /// <summary>
        /// Only Hong Kong trades are filtered. The account passes if at least one of its holding
        /// codes is on the Hk or HK_SC exchange with Status "1"; for any other trade it always
        /// passes.
        /// </summary>
        public bool FilterAccount(AccountData account, bool isHK)
        {
            if (isHK)
            {
                #region 沪股通，增加：（沪股通账户为可交易，港股账户可交易或中间状态）
                if (account.AssetAccount.HoldCodeList.FirstOrDefault(o => (o.ExchNo == (int)EXCHNO.Hk || o.ExchNo==(int)EXCHNO.HK_SC) && o.Status == "1") == null) return false;
                #endregion
            }
            return true;
        }
        #endregion

        #region 增补交易 ： 不平均分配时，如果有账户 可用手数为0，或因为资金打满完成后，仍有余量。 这个方法用于分配所有的资金。做下次循环
        //补对于买入未完成，仍需要买入的需求

        /// <summary>
        /// 增补交易方法
        /// </summary>
        /// <param name="accountlist">总的账户列表</param>
        /// <param name="remainaccouts">未完成交易的账户列表</param>
        /// <param name="totalQty">总命令数量</param>
        /// <param name="undealSubItem">未成交的命令</param>
        /// <param name="allotype">分配方式</param>
        /// <param name="remainTotalQty">未完成需要分配的命令数量</param>
        public void ProductSwitchDiffBuyCommPlete(ObservableCollection<ProductSwitchDistributeModel> accountlist, ObservableCollection<ProductSwitchDistributeModel> remainaccouts, long totalQty, ProductSwitchDistributeModel undealSubItem, int allotype, double remainTotalQty)
        {
            //取未完成交易账户列表中的最最小可买的账户，
            // 然后算这个账户所占的比例，假如这个账户小可买数量为100，小可买数量100的账户所占的比例是80%，那么剩余手数要分配80%*剩余手数
            // 这样才能和操作员下单一样，使资金用完

            CodeInfo codeinfo = CodeDC.Ins.FastFindFirst(undealSubItem.Exchange_No, undealSubItem.Stock_Code).CodeInfo;
            // Stops when the remainder is less than one lot or no accounts remain. Each recursive
            // call passes a list one account shorter, so the recursion ends after at most as many
            // levels as there were accounts.
            if (remainTotalQty < codeinfo.MinUnit || remainaccouts.Count() == 0)
            {
                return;
            }
            double minCommAvail = remainaccouts.Min(p => p.AccountDetailData.Capital.AvailableCommand);
            // The account with the least available command funds is left out of this round, and on
            // a tie LastOrDefault picks the last one. With A at 500 and B and C at 300, C is
            // dropped and the remainder is split between A and B.
            ProductSwitchDistributeModel minCommAvailItem = remainaccouts.LastOrDefault(p => p.AccountDetailData.Capital.AvailableCommand == minCommAvail);

            ObservableCollection<ProductSwitchDistributeModel> tempaccouts = new ObservableCollection<ProductSwitchDistributeModel>(remainaccouts.Where(p => p != minCommAvailItem));

            #region 增加平均分配的自循环

            // This pool is shared by reference with CalcDistributeCommand; only allocation types
            // 10 to 12 draw it down.
            long distributeQty = (long)remainTotalQty;

            foreach (ProductSwitchDistributeModel each in tempaccouts)
            {
                long qty = 0;
                qty = CalcDistributeCommand(allotype, (long)remainTotalQty, tempaccouts, each, codeinfo, undealSubItem, ref distributeQty);

                // The new share is rounded down to whole lots and added to what the account
                // already holds, so QtyBuyCheck sees the account's full buy quantity, not just
                // this round's increment.
                qty = qty / codeinfo.MinUnit * codeinfo.MinUnit;
                long temp = qty;
                qty += (long)each.Temp_Command_Qty + (long)each.Temp_Margin_Command_Qty;
                bool MarginDeleted = false;
                long margin = 0;
                qty = QtyBuyCheck(qty, codeinfo, each, undealSubItem, ref MarginDeleted, ref margin);

                // If the check leaves the account's total unchanged, none of this round's share
                // was taken, so it is put back into the pool for the accounts after it.
                if (qty == (long)each.Temp_Command_Qty + (long)each.Temp_Margin_Command_Qty)
                {
                    distributeQty += temp;
                }

                // When MarginDeleted comes back true, the returned quantity is stored as the
                // margin quantity and the margin output as the ordinary quantity; otherwise they
                // are stored the other way round.
                if (MarginDeleted)
                {
                    each.Temp_Margin_Command_Qty = qty;
                    each.Temp_Command_Qty = margin;
                }
                else
                {
                    each.Temp_Command_Qty = qty;
                    each.Temp_Margin_Command_Qty = margin;
                }
            }

            // The remainder is recomputed from every account in the full list, not just the ones
            // handled here, so quantities assigned in earlier rounds and levels are all counted.
            remainTotalQty = totalQty - accountlist.Sum(p => (long)p.Temp_Command_Qty + (long)p.Temp_Margin_Command_Qty);

            if (remainTotalQty == 0)
                return;

            // Recurses with this round's accounts, a list that already excludes the account with
            // least funds.
            ProductSwitchDiffBuyCommPlete(accountlist, tempaccouts, totalQty, undealSubItem, allotype, remainTotalQty);

            #endregion
        }

        #endregion
    }
}
