/*
 * Sizes order quantities for a multi-account margin-trading command window, from the UI selection
 * through to per-account quantities. SetParameter turns the buy/sell and collateral flags into
 * traderdir and records the quantity and allotment types. Binding_Accounts2StockPositionInfosEx
 * sets each account's direction, position and price, and recomputes the selected-account totals.
 * DistributeProdQty reads traderdir and those totals to split an order across a product's
 * accounts, so both should run first. ZeroDeal then rounds each share to a trading unit, and
 * MinCommandQtyDeal drops quantities under the configured minimum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo.NewDialogViewModel;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter.Enums;
using Telerik.Windows.Controls;


namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 多账户融资融券Viewmodel
    /// </summary>
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {

        #region 属性和变量定义
        /// <summary>
        ///  指令数量过滤的结构体参数
        /// </summary>
        private struct paraStruct
        {
            public bool? allselect;
            public bool initiative;
            public bool operatorfilter;
        }
        #endregion

        #region tools
        /// <summary>
        /// 指令数量分配
        /// </summary>
        /// <param name="account">账户</param>
        /// <param name="orderQty">分配数</param>
        public long DistributeProdQty(Account account, long orderQty, double calcPrice)
        {
            // A null account gets no share rather than an exception.
            if (account == null)
            {
                return 0;
            }

            // Starts as the full quantity, so an allotment type that matches no case, or a branch
            // that doesn't reassign it, hands the whole orderQty to this account.
            double num = orderQty;
            // With no allotment selection the type is 0, and the switch runs on that value.
            var allotType = AllotTypeInfo != null ? AllotTypeInfo.Qty_type : 0;
            // Groups every account of the same product by (exchange group, asset account). Each
            // group stands for one trading unit, while several Account rows may share it. The
            // query is deferred, so each Count or Sum below enumerates Accounts again.
            IEnumerable<IGrouping<Tuple<long, long>, Account>> prodGroup = from p in Accounts
                                                                           where p.Product_No == account.Product_No
                                                                           group p by new Tuple<long, long>(p.Exch_group_No, p.AssetAccoNo);

            switch (allotType)
            {
                case ORDER_QTY_TYPE.按账户:
                    // Long-by-int division truncates before the double is stored: 1000 over 3
                    // groups gives 333 per account.
                    num = orderQty / prodGroup.Count();
                    break;

                case ORDER_QTY_TYPE.资产比例:
                    // Only the first account of each group adds its WeightRatio, so a group is
                    // weighted once however many rows it has. Example: orderQty 1000, this account
                    // 0.3, groups totalling 1.0 gives 300.
                    var capitalTotal = prodGroup.Sum(p => p.First().WeightRatio);
                    num = orderQty * account.WeightRatio / capitalTotal;
                    break;

                case ORDER_QTY_TYPE.总资产:
                    // Same shape as the weight case, but with NAV: 1000 × 2,000,000 / 8,000,000
                    // gives 250.
                    var netTotalAsset = prodGroup.Sum(p => p.First().NAV);
                    num = orderQty * account.NAV / netTotalAsset;
                    break;

                case ORDER_QTY_TYPE.持仓比例:
                    // Unlike the weight and NAV cases, this sums Current_qty over every account in
                    // every group, not only the first of each group.
                    var holdTotal = prodGroup.Sum(p => p.Sum(o => o.Current_qty));
                    // With no holdings in the product there is nothing to split in proportion, so
                    // this account gets 0 and no division runs.
                    if (holdTotal <= 0.00001)
                    {
                        return 0;
                    }

                    var holdNum = account.Current_qty;
                    num = orderQty * holdNum / holdTotal;
                    break;

                case ORDER_QTY_TYPE.普通仓启用担保品:
                    // The checks run in a fixed order: margin buy/sell by opening amount, then
                    // sell selection by opening holdings, then buy selection by opening amount.
                    // The first branch whose selected-account total is positive decides the share.
                    // If none does, the full orderQty is kept.
                    if (traderdir == (int)COMMAND_BS_FlAG_TYPE.STOCK_RZRQ_BID || traderdir == (int)COMMAND_BS_FlAG_TYPE.STOCK_RZRQ_OFFER)
                    {
                        // The check is on the selected accounts' total, not this product's total,
                        // so beginAmtTotal is checked for zero as well.
                        if (TotalBeginAmt > 0)
                        {
                            var beginAmtTotal = prodGroup.Sum(p => p.Sum(o => o.BeginAmt));
                            // Guards the division on the product's own total, which can be zero
                            // even when the selected total checked above is positive.
                            if (beginAmtTotal <= 0.00001)
                            {
                                return 0;
                            }
                            var beginAmt = account.BeginAmt;
                            num = orderQty * beginAmt / beginAmtTotal;
                            break;
                        }
                    }

                    // Reached for margin directions only when TotalBeginAmt is 0, and always for
                    // the other directions.
                    if (isSelectSell || IsCollateralSelectSell)
                    {
                        if (TotalBeginHoldQty > 0)
                        {
                            // Splits by opening (yesterday's) holding quantity: 1000 × 300 / 1200
                            // gives 250.
                            double ybTotal = prodGroup.Sum(p => p.Sum(o => o.Begin_qty));
                            if (ybTotal <= 0.00001)
                            {
                                return 0;
                            }
                            double ybVal = account.Begin_qty;
                            num = orderQty * ybVal / ybTotal;
                            break;
                        }
                    }

                    if (isSelectBuy || IsCollateralSelectBuy)
                    {
                        // Same split by opening amount as the margin branch, used when the buy
                        // selection flags are set.
                        if (TotalBeginAmt > 0)
                        {
                            var beginAmtTotal = prodGroup.Sum(p => p.Sum(o => o.BeginAmt));
                            if (beginAmtTotal <= 0.00001)
                            {
                                return 0;
                            }
                            var beginAmt = account.BeginAmt;
                            num = orderQty * beginAmt / beginAmtTotal;
                        }
                    }
                    break;
            }

            // The cast truncates toward zero, so 333.7 becomes 333. Lot rounding is left to
            // ZeroDeal.
            return (long)num;
        }

        /// <summary>
        /// 零股处理(拆分单处理)
        /// </summary>
        /// <param name="traderdir">买还是卖(1:买入,2:卖出)</param>
        /// <param name="unitQty">按最小单位取数量</param>
        /// <param name="calcPrice">价格</param>
        /// <param name="minUnit">最小交易单位</param>
        private long ZeroDeal(int traderdir, long unitQty, double calcPrice, int minUnit)
        {
            // Only the collateral buy and sell directions with a positive price are rounded. Every
            // other direction, or a zero quantity or price, returns unitQty unchanged.
            if (unitQty > 0 && traderdir == (int)COMMAND_BS_FlAG_TYPE.STOCK_DEBIT_BID && calcPrice > 0)
            {
                long nUnitQty = unitQty;
                // buy_zero_deal picks the mode: 1 rounds to the nearest lot, 2 rounds up, any
                // other value rounds down. Example with minUnit 100 and unitQty 250: mode 1 gives
                // 200, because Math.Round sends the .5 case to the even lot; mode 2 gives 300;
                // otherwise 200.
                int bz = ConfigCenter.Instance.GetConfigInt(ConfigType.IntParam, "buy_zero_deal", 0);
                if (bz == 1)     //四舍五入
                {
                    // Math.Round uses midpoint-to-even by default, so 350 becomes 400 but 250
                    // becomes 200.
                    unitQty = (long)Math.Round(((double)unitQty / (double)minUnit), 0) * minUnit;
                }
                else if (bz == 2)   //随机补足
                {
                    unitQty = (long)Math.Ceiling(((double)unitQty / (double)minUnit)) * minUnit;
                }
                else    //舍去
                {
                    // Integer division drops the odd lot: 370 becomes 300.
                    unitQty = (unitQty / minUnit) * minUnit;
                }

                LogHelper.Logger.Debug("融资融券零股处理:" + nUnitQty + "," + unitQty);

                // Buy-side only: when the rounded amount (qty × price) falls under min_order_amt,
                // the quantity is rebuilt from min_order_amt / calcPrice plus minunit. With the
                // default 0.0 the check never fires.
                double minOrderAmt = ConfigCenter.Instance.GetConfigDouble(ConfigType.DoubleParam, "min_order_amt", 0.0);
                if (Math.Abs(unitQty * calcPrice) < minOrderAmt)
                {
                    unitQty = CalculateHelper.ConvertToInt64(minOrderAmt / calcPrice) + minunit;
                    LogHelper.Logger.Debug("融资融券存在计算金额小于最小委托金额:" + unitQty + "," + Math.Abs(unitQty * calcPrice) + "," + minOrderAmt);
                }
            }
            else if (unitQty > 0 && traderdir == (int)COMMAND_BS_FlAG_TYPE.STOCK_DEBIT_OFFER && calcPrice > 0)
            {
                long nUnitQty = unitQty;
                // Sell rounding follows sell_zero_deal the same way as the buy side, with no
                // minimum-amount check afterwards.
                int bz = ConfigCenter.Instance.GetConfigInt(ConfigType.IntParam, "sell_zero_deal", 0);
                if (bz == 1 || bz == 2)  //四舍五入   //随机补足
                {
                    unitQty = bz == 1 ? (long)Math.Round(((double)unitQty / (double)minUnit), 0) * minUnit
                        : (long)Math.Ceiling(((double)unitQty / (double)minUnit)) * minUnit;
                }
                else    //舍去
                {
                    unitQty = (unitQty / minUnit) * minUnit;
                }

                LogHelper.Logger.Debug("融资融券零股处理:" + nUnitQty + "," + unitQty);
            }

            return unitQty;
        }

        /// <summary>
        /// 账户指令数量到界面信息
        /// </summary>
        /// <param name="newAccounts">账户列表</param>
        private void Binding_Accounts2StockPositionInfosEx(List<Account> newAccounts)
        {
            // Running sums over selected accounts only. They become the Total* properties that
            // DistributeProdQty checks before choosing a split base.
            double tbTotal = 0.0;
            double ybTotal = 0.0;
            double jzTotal = 0.0;
            double zgblTotal = 0.0;
            double zcTotal = 0.0;
            double availableQty = 0.0;
            double availableMargin = 0.0;
            int cnt = 0;
            if (newAccounts != null)
            {
                foreach (var item in newAccounts)
                {
                    // Stores on each account the same direction that SetParameter stores in
                    // traderdir. The collateral flags take priority in both margin and normal
                    // mode, and only the remaining case depends on IsRZRQChecked.
                    if (IsRZRQChecked)
                    {
                        if (IsCollateralSelectBuy)
                        {
                            item.Direction = (int)COMMAND_BS_FlAG_TYPE.STOCK_DEBIT_BID;     //2021/06/17 担保品下单方向为1买入
                        }
                        else if (IsCollateralSelectSell)
                        {
                            item.Direction = (int)COMMAND_BS_FlAG_TYPE.STOCK_DEBIT_OFFER;     //2021/06/17 担保品下单方向为2卖出
                        }
                        else
                        {
                            item.Direction = IsSelectBuy ? (int)COMMAND_BS_FlAG_TYPE.STOCK_RZRQ_BID : (int)COMMAND_BS_FlAG_TYPE.STOCK_RZRQ_OFFER;
                        }
                    }
                    else
                    {
                        if (IsCollateralSelectBuy)
                        {
                            item.Direction = (int)COMMAND_BS_FlAG_TYPE.STOCK_DEBIT_BID;     //2021/06/17 担保品下单方向为1买入
                        }
                        else if (IsCollateralSelectSell)
                        {
                            item.Direction = (int)COMMAND_BS_FlAG_TYPE.STOCK_DEBIT_OFFER;     //2021/06/17 担保品下单方向为2卖出
                        }
                        else
                        {
                            item.Direction = IsSelectBuy ? (int)COMMAND_BS_FlAG_TYPE.STOCK_NORAML_BID : (int)COMMAND_BS_FlAG_TYPE.STOCK_NORAML_OFFER;
                        }
                    }

                    if (SelectedContractCode != null)          //绑定合约的基础数量、昨仓、可用
                    {
                        // Finds this account's position in the selected contract by code number,
                        // exchange group, product, asset account, exchange and stock code. The
                        // first match is used.
                        var stockPositionInfo = (from p in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo()
                                                 where p.StockCodeNo == SelectedContractCode.CodeNo && p.Exch_group_No == item.Exch_group_No && p.Product_No == item.Product_No && p.AssetAccoNo == item.AssetAccoNo
                                                 && p.Exchange_no == SelectedContractCode.ExchangeNo && p.Stock_code == SelectedContractCode.StockCode
                                                 select p).FirstOrDefault();
                        if (stockPositionInfo != null && SelectedContractCode != null)
                        {
                            item.Begin_qty = stockPositionInfo.Begin_qty;
                            item.Current_qty = stockPositionInfo.Current_qty;
                            item.Command_available_qty = stockPositionInfo.Command_available_qty;
                        }
                        else
                        {
                            // Without a matching position the quantities are reset to zero, so
                            // values from a previously selected contract don't linger.
                            item.Begin_qty = 0.00;
                            item.Current_qty = 0.00;
                            item.Command_available_qty = 0.00;
                        }
                    }
                    else
                    {
                        item.Begin_qty = 0.00;
                        item.Current_qty = 0.00;
                        item.Command_available_qty = 0.00;
                    }

                    if (RealTimeData != null)
                    {
                        // A last price at or near zero (no trade yet) falls back to the previous
                        // close, so amount-based checks still have a price.
                        item.Last_Price = RealTimeData.LastPrice < 0.000001 ? RealTimeData.PrevClose : RealTimeData.LastPrice;
                    }
                    else
                    {
                        item.Last_Price = 0.00;
                    }

                    // Every account gets its direction, position and price, but only selected ones
                    // feed the totals.
                    if (item.IsSelect)
                    {
                        tbTotal += item.Current_qty;
                        ybTotal += item.Begin_qty;
                        jzTotal += item.NAV;
                        zgblTotal += item.WeightRatio;
                        zcTotal += item.BeginAmt;
                        availableQty += item.Command_available_qty;
                        availableMargin += item.FreeMargin;
                        cnt++;
                    }
                }
            }

            // 重新设置总的
            TotalCurrentHoldQty = tbTotal;
            // The totals are assigned even when newAccounts is null, which resets them all to
            // zero.
            TotalBeginHoldQty = ybTotal;
            TotalNAV = jzTotal;
            TotalWeightRatio = zgblTotal;
            TotalBeginAmt = zcTotal;
            TotalAvailableQty = availableQty;
            TotalAvailableMargin = availableMargin;
            TotalAccountCount = cnt;
        }

        /// <summary>
        /// 下单方向及数量类型、分配类型赋值
        /// </summary>
        private void SetParameter()
        {
            // Without a quantity type nothing is set, and traderdir keeps its earlier value.
            if (QtyTypeInfo == null)
            {
                return;
            }
            intqtytype = QtyTypeInfo.Qty_type;
            // These three quantity types are split across accounts, so they also need an allotment
            // type. If it is missing the method returns before traderdir is updated.
            if (QtyTypeInfo.Qty_type == ORDER_QTY_TYPE.基础数量 || QtyTypeInfo.Qty_type == ORDER_QTY_TYPE.指令基础数量 || QtyTypeInfo.Qty_type == ORDER_QTY_TYPE.按账户组)
            {
                if (AllotTypeInfo == null)
                {
                    return;
                }
                intallottype = AllotTypeInfo.Qty_type;
            }

            // The direction codes chosen here are the ones DistributeProdQty compares against in
            // its collateral-enabled case.
            if (IsRZRQChecked)      //担保品买入时,下单方向传1(STOCK_DEBIT_BID)   融资融券买入传5(STOCK_RZRQ_BID)
            {
                if (IsCollateralSelectBuy)
                {
                    traderdir = (int)COMMAND_BS_FlAG_TYPE.STOCK_DEBIT_BID;
                }
                else if (IsCollateralSelectSell)
                {
                    traderdir = (int)COMMAND_BS_FlAG_TYPE.STOCK_DEBIT_OFFER;   //2021/0617 担保品移仓下单的方向为2卖出
                }
                else
                {
                    traderdir = IsSelectBuy ? (int)COMMAND_BS_FlAG_TYPE.STOCK_RZRQ_BID : (int)COMMAND_BS_FlAG_TYPE.STOCK_RZRQ_OFFER;
                }
            }
            else
            {
                if (IsCollateralSelectBuy)
                {
                    //2021/0617 担保品下单的方向为1买入
                    traderdir = (int)COMMAND_BS_FlAG_TYPE.STOCK_DEBIT_BID;
                }
                else if (IsCollateralSelectSell)
                {
                    traderdir = (int)COMMAND_BS_FlAG_TYPE.STOCK_DEBIT_OFFER;      //2021/0617 担保品下单的方向为2卖出
                }
                else
                {
                    traderdir = IsSelectBuy ? (int)COMMAND_BS_FlAG_TYPE.STOCK_NORAML_BID : (int)COMMAND_BS_FlAG_TYPE.STOCK_NORAML_OFFER;
                }
            }
        }

        /// <summary>
        /// 指令数量过滤处理
        /// </summary>
        /// <param name="orderQty">指令数量</param>
        /// <param name="account">账户</param>
        /// <param name="availableQty">账户可用数量</param>
        private long MinCommandQtyDeal(long orderQty, Account account, double availableQty)
        {
            //过滤最小指令数量
            if (SystemConfig.MinCommandQty > 0 && orderQty != 0 && orderQty < SystemConfig.MinCommandQty && availableQty < SystemConfig.MinCommandQty)
            {
                // Both branches zero any nonzero quantity under SystemConfig.MinCommandQty
                // whatever the available quantity. Example with minimum 100: 80 becomes 0, 100 is
                // kept. A minimum of 0 or less disables the filter.
                long nOldQty = orderQty;
                orderQty = 0;
                LogHelper.Logger.Debug("指令下单的最小数量过滤处理:" + nOldQty + "," + orderQty);
            }
            else if (SystemConfig.MinCommandQty > 0 && orderQty != 0 && orderQty < SystemConfig.MinCommandQty)
            {
                long nOldQty = orderQty;
                orderQty = 0;
                LogHelper.Logger.Debug("指令下单的最小数量过滤处理:" + nOldQty + "," + orderQty);
            }

            return orderQty;
        }
        #endregion

        /// <summary>
        /// 点击报价代码，更新合约代码
        /// </summary>
        /// <param name="controlName">指定焦点的控件名称</param>
        public delegate void ControlFocusHandler(string controlName);

        private void ShowCommandMessage()
        {
            // Alerts the user that no account can take the order.
            Alert("没有可下单的账户！");
        }

        /// <summary>
        /// 查持仓信息
        /// </summary>
        private void OnReceive()
        {
            // Asks for fresh positions for each selected account, scoped by the selected contract,
            // exchange group and product.
            foreach (var account in Accounts.Where(p => p.IsSelect))
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPositionAffterOrder(ThisClientType,
                    SelectedContractCode, account.Exch_group_No, account.Product_No);
            }
        }

        //设置光标位置
        private void OnSetFouceCmd()
        {
            // 控件焦点跳转
            ControlFocusEvent.Invoke(StockCodeBox);
        }

        private void ShowCommandSumHint()
        {
            // Shows the send results held in _sendOrderInfos together with the success and failure
            // counts in a dialog.
            LDStockCommandSumHintViewModel vm = new LDStockCommandSumHintViewModel();
            vm.Header = "指令下达反馈";
            vm.ShowCommandInfos(_sendOrderInfos, SucessCount, FailCount);
            ShowDialog<LDStockCommandSumHintView>(vm, null);
        }

        #region 账户组操作

        private void InitGroup()
        {
            // Adds an all-accounts entry with IDs 0, so there is always at least one group to fall
            // back to.
            AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });

            // Restores the group whose name matches st.AccountGroupName. When none matches, the
            // first entry is used.
            AccountGroupInfo = (from p in AccountGroupInfos
                                where p.AccountGroupName == st.AccountGroupName
                                select p).FirstOrDefault();
            if (AccountGroupInfo == null)
            {
                AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
            }
        }

        private void InitGroupEx()
        {
            // Same steps as InitGroup: adds the all-accounts entry, then selects by
            // st.AccountGroupName with the first entry as fallback.
            AccountGroupInfos.Add(new AccountGroupInfoModel() { OperatorID = 0, GroupID = 0, AccountGroupName = "全部账号", Productname = "全部账户" });

            AccountGroupInfo = (from p in AccountGroupInfos
                                where p.AccountGroupName == st.AccountGroupName
                                select p).FirstOrDefault();
            if (AccountGroupInfo == null)
            {
                AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
            }
        }

        #endregion
    }
}
