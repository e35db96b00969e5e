/*
 * Splits one product's rebalance instruction across that product's accounts and builds a two-level
 * tree: a product node with account nodes under it, each account node filled with per-stock
 * detail. DistributeCommandDetail first picks the accounts. When the quantity type is 10 it uses
 * the configured order from SetSqrAccountsInfo; otherwise it uses every account of the product. It
 * then walks the selected sell lines and then the selected buy lines, highest Weight first. For
 * each line it writes temporary quantities on the account nodes through CalcDistributeCommand,
 * QtySellCheck or QtyBuyCheck and the diff helpers, then calls DealListGet. Account nodes are
 * shared by every line's pass, so what one pass writes on them is visible to the next, and
 * accounts left with no detail are pruned at the end.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Enum;
using WELVAVEX.Client.MessageManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.Model;

namespace TradeBase
{
    public partial class ProductSwitchNewModel
    {
        /// <summary>
        /// Returns the product node, or null when no account ends up with any detail; when the
        /// product has no account at all it returns the bare product node instead.
        /// </summary>
        public ProductSwitchDistributeModel DistributeCommandDetail(ProductSwitchDistributeModel undealInfo, ProductSwitchNewParam param)
        {
            // Level 1 marks the product node; the account children below are built with level 2.
            var item = new ProductSwitchDistributeModel(undealInfo.AccountInfo, 1);
            item.Remark_Info = param.RemarkInfo;
            item.Command_Batch_No = undealInfo.Command_Batch_No;

            // Only accounts whose product number equals the instruction's product number, compared
            // as uint, are candidates.
            var accounts = AccountDC.Ins.FindAll((accountData) =>
            {
                if (accountData.Product.No != (uint)undealInfo.AccountInfo.Product_No)
                {
                    return false;
                }
                return true;
            });
            if (accounts == null || accounts.Count == 0)
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Warn("产品调仓指令分配明细产品：" + undealInfo.AccountInfo.Product_Name + "没有找到相应的账户。");
                return item;
            }

            // Type 10 is the sequence mode; 11 and 12 later reorder accounts by AssetAccount.Type,
            // and any other value keeps the capital ordering.
            var qtyAllocationType = param.AlloTypeInfo.Qty_type;

            Dictionary<string, AccountData[]> sqrAccounts = null;
            // Lookup key for this product's ordered accounts, since SetSqrAccountsInfo keys its
            // dictionary by product number as text.
            string sqrKey = undealInfo.AccountInfo.Product_No.ToString();
            // In sequence mode only accounts with a configured order become children, in ascending
            // sequence; unconfigured ones are reported by SetSqrAccountsInfo and left out, so with
            // no configured account the tree stays empty and the method returns null further down.
            if (qtyAllocationType == 10)
            {
                sqrAccounts = SetSqrAccountsInfo(accounts);//顺序模式下：账户取自顺序配置
                foreach (var sqrAccounts_item in sqrAccounts)
                {
                    foreach (var sqrAccount in sqrAccounts_item.Value)
                    {
                        var accountItem = new ProductSwitchDistributeModel(sqrAccount, 2);
                        accountItem.IsSelected = true;
                        accountItem.ParentNode = item;
                        accountItem.Remark_Info = param.RemarkInfo;
                        accountItem.Command_Batch_No = undealInfo.Command_Batch_No;
                        accountItem.Switch_Command_No = undealInfo.Switch_Command_No;
                        item.SubItems.Add(accountItem);
                    }
                }
            }
            else
            {
                // Every matching account becomes a selected child, in the order FindAll returned
                // them.
                foreach (var account in accounts)
                {
                    var accountItem = new ProductSwitchDistributeModel(account, 2);
                    accountItem.IsSelected = true;
                    accountItem.ParentNode = item;
                    accountItem.Remark_Info = param.RemarkInfo;
                    accountItem.Command_Batch_No = undealInfo.Command_Batch_No;
                    accountItem.Switch_Command_No = undealInfo.Switch_Command_No;
                    item.SubItems.Add(accountItem);
                }

            }

            //1.找出所有的未分配的卖出指令
            foreach (var subitem in from p in undealInfo.SubItems where p.Command_Dir == 2 && p.IsSelected == true orderby p.Weight descending select p)
            {
                //2.获取精度配置等
                var codeInfo = CodeDC.Ins.FastFindFirst(subitem.Exchange_No, subitem.Stock_Code).CodeInfo;
                // Quantities are handled as absolute values, because the direction is already
                // given by Command_Dir.
                long totalQty = (long)Math.Abs(subitem.Command_Qty);

                var info = new ObservableCollection<ProductSwitchDistributeModel>();
                // Sequence mode takes every sequenced child regardless of exchange group and keeps
                // the configured order; the other modes keep only children in the same exchange
                // group as the line's own account, largest available command capital first.
                if (qtyAllocationType == 10)
                {
                    //排序规则
                    info = new ObservableCollection<ProductSwitchDistributeModel>(item.SubItems.Where(p => sqrAccounts != null && sqrAccounts.ContainsKey(sqrKey) && sqrAccounts[sqrKey].Contains(p.AccountDetailData)));

                }
                else
                {
                    info = new ObservableCollection<ProductSwitchDistributeModel>(item.SubItems.Where(p => p.AccountDetailData.ExchGroup.No == subitem.AccountDetailData.ExchGroup.No).OrderByDescending(p => p.AccountDetailData.Capital.AvailableCommand));
                }
                bool isComplete = false;
                // Complete allocation is judged against all children, not only the filtered ones;
                // each child adds the available quantity of its first speculation position, or 0.
                // Example: selling 1000 with 300 and 500 available gives 1000 >= 800, so both
                // accounts sell everything and the remaining 200 stays unallocated.
                if (totalQty >= item.SubItems.Sum(p => p.PosiInfo.Where(o => o.OfferCloseAlgo == EnumHedgeFlag.Speculation).Select(o => (double)o.CommAvailableQty).FirstOrDefault()))
                {
                    //完全分配                                        
                    isComplete = true;
                }
                // OrderBy and OrderByDescending are stable, so accounts sharing a Type keep the
                // capital or sequence order set above.
                switch (qtyAllocationType)
                {
                    case 11:
                        //以优先分配原资金大到小分配                       
                        info = new ObservableCollection<ProductSwitchDistributeModel>(info.OrderByDescending(p => p.AccountDetailData.AssetAccount.Type));
                        break;
                    case 12:
                        //以优先分配原资金到小大分配
                        info = new ObservableCollection<ProductSwitchDistributeModel>(info.OrderBy(p => p.AccountDetailData.AssetAccount.Type));
                        break;

                }

                // Running remainder that CalcDistributeCommand receives by ref across all accounts
                // of this line; it restarts at the full quantity for each line.
                long tmpCommQty = totalQty;
                foreach (var account in info)
                {
                    long cost_lot_qty = 0; //交易层报撤量
                    //默认持仓资金算法
                    var stockPosiData = account.PosiInfo.FirstOrDefault(p => p.OfferCloseAlgo == EnumHedgeFlag.Speculation);

                    // The final pruning reads SubItems, so every account is given a collection
                    // here.
                    if (account.SubItems == null || account.SubItems.Count() == 0)
                    {
                        account.SubItems = new ObservableCollection<ProductSwitchDistributeModel>();
                    }

                    if (isComplete) //完全分配
                    {
                        //完全分配的话，帐户持仓是 之前分配过卖出量的 条件下，直接被分配成 最大小持仓
                        if (stockPosiData != null)
                        {
                            // In complete mode the account sells all of its available speculation
                            // quantity; an account without such a position keeps whatever
                            // Temp_Command_Qty it already held.
                            account.Temp_Command_Qty = (long)stockPosiData.CommAvailableQty;
                        }
                    }
                    else
                    {                        
                        // Partial mode takes the share proposed by CalcDistributeCommand and
                        // divides it by MinUnit and multiplies back; with integer division, 250
                        // with a MinUnit of 100 becomes 200. The result is then passed with the
                        // available quantity to QtySellCheck, and that result is stored.
                        if (stockPosiData != null)
                        {
                            //1.预估分配的比例     
                            cost_lot_qty = CalcDistributeCommand(qtyAllocationType, totalQty, info, account, codeInfo, subitem, ref tmpCommQty);

                            //2.处理最小单位
                            cost_lot_qty = (long)((cost_lot_qty / codeInfo.MinUnit) * codeInfo.MinUnit);

                            //处理仅平逻辑                            
                            account.Temp_Command_Qty = QtySellCheck((long)(cost_lot_qty), codeInfo, stockPosiData.CommAvailableQty);
                        }
                    }
                }

                //分配完后，判断是否存在差值
                long curDiffQty = totalQty - info.Sum(p => (long)p.Temp_Command_Qty);
                // A shortfall, such as lots dropped by rounding, is computed only from the
                // filtered accounts.
                if (curDiffQty > 0)
                {
                    // Only partial mode hands the shortfall to ProductSwitchDiffSellCommPlete; in
                    // complete mode the total already meets or exceeds what the accounts hold, so
                    // the rest is left as is.
                    if (!isComplete) //非完全分配下需要处理
                    {
                        //卖平方向
                        ProductSwitchDiffSellCommPlete(info, info, totalQty, subitem, qtyAllocationType, curDiffQty);
                    }
                }

                // The accounts with their temporary quantities go to DealListGet together with
                // this line and its code settings.
                DealListGet(info, subitem, codeInfo);
            }

            //买平方向
            foreach (var subitem in from p in undealInfo.SubItems where p.Command_Dir == 1 && p.IsSelected == true orderby p.Weight descending select p)
            {
                // Buy lines reuse the sell lines' account selection and Type ordering, but have no
                // complete mode and no position lookup.
                var codeInfo = CodeDC.Ins.FastFindFirst(subitem.Exchange_No, subitem.Stock_Code).CodeInfo;
                var info = new ObservableCollection<ProductSwitchDistributeModel>();
                if (qtyAllocationType == 10)
                {
                    info = new ObservableCollection<ProductSwitchDistributeModel>(item.SubItems.Where(p => sqrAccounts != null && sqrAccounts.ContainsKey(sqrKey) && sqrAccounts[sqrKey].Contains(p.AccountDetailData)));
                }
                else
                {
                    info = new ObservableCollection<ProductSwitchDistributeModel>(item.SubItems.Where(p => p.AccountDetailData.ExchGroup.No == subitem.AccountDetailData.ExchGroup.No).OrderByDescending(p => p.AccountDetailData.Capital.AvailableCommand));
                }

                long totalQty = (long)Math.Abs(subitem.Command_Qty);
                //单个账户分配多少手
                long cost_lot_qty = 0;
                // Fresh remainder for each buy line, consumed by CalcDistributeCommand through
                // ref.
                long tmpCommQty = totalQty;

                switch (qtyAllocationType)
                {
                    case 11:
                        info = new ObservableCollection<ProductSwitchDistributeModel>(info.OrderByDescending(p => p.AccountDetailData.AssetAccount.Type));
                        break;
                    case 12:
                        info = new ObservableCollection<ProductSwitchDistributeModel>(info.OrderBy(p => p.AccountDetailData.AssetAccount.Type));
                        break;

                }
                foreach (var buy in info)
                {
                    if (buy.SubItems == null || buy.SubItems.Count() == 0)
                    {
                        buy.SubItems = new ObservableCollection<ProductSwitchDistributeModel>();
                    }

                    //1.预估分配的比例     
                    cost_lot_qty = CalcDistributeCommand(qtyAllocationType, (long)totalQty, info, buy, codeInfo, subitem, ref tmpCommQty);

                    //2.处理最小单位
                    cost_lot_qty = (long)((cost_lot_qty / codeInfo.MinUnit) * codeInfo.MinUnit);

                    bool isCorrect = false;
                    long cost_qty_correction = 0;
                    // QtyBuyCheck returns one quantity and sets, through ref, a second quantity
                    // plus a flag telling which of the two belongs in the margin field.
                    cost_lot_qty = QtyBuyCheck(cost_lot_qty, codeInfo, buy, subitem, ref isCorrect, ref cost_qty_correction);

                    // When isCorrect is set, the returned quantity is stored as the margin
                    // quantity and the correction as the ordinary quantity; otherwise the roles
                    // swap. Both count toward the diff below.
                    if (isCorrect)
                    {
                        buy.Temp_Margin_Command_Qty = cost_lot_qty;
                        buy.Temp_Command_Qty = cost_qty_correction;
                    }
                    else
                    {
                        buy.Temp_Command_Qty = cost_lot_qty;
                        buy.Temp_Margin_Command_Qty = cost_qty_correction;
                    }
                }

                //分配完后，判断是否存在差值
                long curDiffQty = totalQty - info.Sum(p => (long)p.Temp_Command_Qty + (long)p.Temp_Margin_Command_Qty);
                // The shortfall counts both ordinary and margin quantities; for example, 1000
                // wanted with 600 plus 300 assigned leaves 100 for ProductSwitchDiffBuyCommPlete.
                if (curDiffQty > 0)
                {
                    //买平方向
                    ProductSwitchDiffBuyCommPlete(info, info, totalQty, subitem, qtyAllocationType, curDiffQty);
                }

                DealListGet(info, subitem, codeInfo);
            }

            // No account children at all, as happens in sequence mode when no account has a
            // configured order.
            if (item.SubItems == null || item.SubItems.Count() == 0)
            {
                return null;
            }

            // A copied list is iterated so that removing from item.SubItems does not alter the
            // collection being enumerated.
            var emptyLevelAccounts = new ObservableCollection<ProductSwitchDistributeModel>(item.SubItems.Where(p => p.SubItems == null || p.SubItems.Count() == 0));
            if (emptyLevelAccounts != null && emptyLevelAccounts.Count() != 0)
            {
                foreach (var emptyAccount in emptyLevelAccounts)
                {
                    item.SubItems.Remove(emptyAccount);
                }
            }

            // Every child was pruned, so nothing was placed in any account; this is logged and
            // null is returned.
            if (item.SubItems == null || item.SubItems.Count() == 0)
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Warn(@"二次分配没有具体分配至账户，产品编号" + undealInfo.AccountInfo.Product_No);
                item = null;
            }

            return item;
        }

        /// <summary>
        /// For each product number, builds the accounts in ascending configured sequence and keeps
        /// only accounts with a real sequence. Passed accounts with no sequence, or with 9999 or
        /// 99999, are named once each in an error through MessageLogCenter and left out.
        /// </summary>
        public Dictionary<string, AccountData[]> SetSqrAccountsInfo(IEnumerable<AccountData> accounts)
        {

            //第一步 先把配置初始Dict 处理
            Dictionary<string, List<System.Tuple<AccountData, int>>> SqrDictTemp = new Dictionary<string, List<System.Tuple<AccountData, int>>>();
            // Entries in the configured string are separated by '/', and the fields of each entry
            // by '-'.
            string diviStrs = WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetAccountDiviConfigStr(); //顺序
            if (!string.IsNullOrEmpty(diviStrs))
            {

                #region 原先顺序的初始化
                var strs = diviStrs.Split('/');

                if (strs.Length > 0)
                {
                    foreach (var item in strs)
                    {
                        //1007-222-343-218167-4

                        var split_index_item = item.Split('-').ToArray();
                        // Entries with fewer than five fields are ignored, and the fourth field is
                        // never read.
                        if (split_index_item != null && split_index_item.Length >= 5)
                        {
                            //第一个
                            string pd_no = split_index_item[0];

                            //第二个
                            string exch_group_no = split_index_item[1];
                            //第三个
                            string acco_no = split_index_item[2];

                            //第五个
                            var iparam = split_index_item[4];
                            // A blank sequence becomes 99999, the marker for an unordered account;
                            // non-numeric text makes int.Parse throw.
                            var iSqr = string.IsNullOrWhiteSpace(iparam) ? 99999 : int.Parse(iparam);


                            #region 条件产品和账户编号的账户
                            // The account is matched on product, exchange group and asset account
                            // numbers compared as text; entries naming an account that is not in
                            // accounts are skipped.
                            AccountData accoutmodel = accounts.FirstOrDefault((o) =>
                            {

                                if (o.Product.No.ToString() == pd_no &&
                                   o.ExchGroup.No.ToString() == exch_group_no && o.AssetAccount.No.ToString() == acco_no)
                                {
                                    return true;
                                }
                                return false;
                            });
                            #endregion

                            if (accoutmodel != null)
                            {

                                if (!SqrDictTemp.ContainsKey(pd_no))
                                {
                                    SqrDictTemp.Add(pd_no, new List<System.Tuple<AccountData, int>>());
                                }


                                SqrDictTemp[pd_no].Add(new System.Tuple<AccountData, int>(accoutmodel, iSqr));
                            }


                        }
                    }
                }
                #endregion

            }
            // Every passed account without a config entry is appended with sequence 99999, so it
            // is reported below.
            if (accounts != null && accounts.Count() > 0)
            {

                foreach (var account in accounts)
                {
                    if (!SqrDictTemp.ContainsKey(account.Product.No.ToString()))
                    {
                        SqrDictTemp.Add(account.Product.No.ToString(), new List<System.Tuple<AccountData, int>>());
                    }

                    if (SqrDictTemp.ContainsKey(account.Product.No.ToString()))
                    {
                        // An account already listed from the config, matched on asset account and
                        // exchange group, is not added a second time.
                        if (SqrDictTemp[(string)account.Product.No.ToString()].Exists(o => o.Item1.AssetAccount.No == account.AssetAccount.No && o.Item1.ExchGroup.No == account.ExchGroup.No))
                        {
                            continue;
                        }
                    }
                    int sqr = 99999;
                    SqrDictTemp[account.Product.No.ToString()].Add(new System.Tuple<AccountData, int>(account, sqr));
                }
            }


            List<string> NotExistsSets = new List<string>();
            Dictionary<string, AccountData[]> SqrDict = new Dictionary<string, AccountData[]>();

            if (SqrDictTemp != null && SqrDictTemp.Count > 0)
            {

                foreach (var item in SqrDictTemp)
                {
                    // Stable sort by sequence, so equal sequences keep config order. For example,
                    // sequences 4, 1 and 99999 give the account with 1, then the one with 4, while
                    // the 99999 account is reported.
                    var afterAcco = item.Value.OrderBy(o => o.Item2);


                    if (afterAcco != null && afterAcco.Count() > 0)
                    {
                        // 9999 is treated the same as the 99999 marker and excluded from the
                        // ordered list.
                        var tempDdit = afterAcco.Where(o => o.Item2 != 9999 && o.Item2 != 99999).Select(o => o.Item1);

                        if (tempDdit != null && tempDdit.ToArray().Length > 0)
                        {
                            //不会有重复的可能，之前已经做了处理	

                            //先加前
                            SqrDict.Add(item.Key, tempDdit.ToArray());
                        }


                        // These unordered accounts are collected as product, exchange group and
                        // asset account names for the error message.
                        var afterAccoTemp = afterAcco.Where(o => o.Item2 == 9999 || o.Item2 == 99999).Select(o => o.Item1);

                        if (afterAccoTemp != null && afterAccoTemp.ToArray().Length > 0)
                        {
                            foreach (var t in afterAccoTemp.ToArray())
                            {
                                NotExistsSets.Add(t.Product.Name + "-" + t.ExchGroup.Name + "-" + t.AssetAccount.Name);
                            }

                        }

                    }
                }
            }
            SqrDictTemp = null;

            // Names are de-duplicated before being joined with commas into one error message.
            if (NotExistsSets.Distinct().ToArray() != null && NotExistsSets.Distinct().ToArray().Length != 0)
            {
                MessageLogCenter.Instance.AddErrorMessage(string.Join(",", NotExistsSets.Distinct().ToArray()) + "账户未完成分配顺序,请分配后再进行操作");
            }

            // A product with no sequenced account gets no key, which is why callers check
            // ContainsKey before indexing.
            return SqrDict;
        }
    }
}
