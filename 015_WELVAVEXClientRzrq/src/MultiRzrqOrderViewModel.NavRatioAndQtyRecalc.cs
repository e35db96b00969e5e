/*
 * Margin-trading multi-account order center logic: it routes conditional pre-orders, serializes
 * the current order settings with the selected accounts, and keeps account selection in step with
 * the grid's filter. It recalculates each account's order quantity, works out the
 * position-to-net-asset ratio each confirmation row would leave, and collects order replies into
 * one feedback dialog. Selection changes and quantity recalculation are queued on WorkDispatcher
 * under PluginID, so they finish after the calling method returns. Send replies arrive through
 * Instance_OnReceviedCallBack, which updates SuccessCount and FailCount. CheckSendCompleted fires
 * the completion steps once those counts reach TotalSendCount.
 */
#region DLL引用
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Helper;
using TradeBase;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Util.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.Client.TradingInfo;
using System.Threading;
using DC = WELVAVEX.Client.DataCenter.DC;
#endregion DLL引用

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券-融资融券下单中心
    /// </summary>
    public partial class MultiRzrqOrderViewModel : TradeBaseViewModel, IQuotaCallBack
    {
        #region 属性
        /// <summary>
        /// 是否下预订单
        /// </summary>
        public Visibility IsPreOrder
        {
            get { return _IsPreOrder; }
            set
            {
                // SetProperty stores the value and raises the change notification, so the bound
                // pre-order controls show or hide with it.
                SetProperty(ref _IsPreOrder, value);
            }
        }

        /// <summary>
        /// 预下单
        /// </summary>
        public ICommand OKPreOrderCommand
        {
            get
            {
                // The command is created on first read and the same instance is returned after
                // that, so bindings keep one command object.
                if (okPreOrderCommand == null)
                {
                    okPreOrderCommand = new DelegateCommand(DoPreOrderOK);
                }
                return okPreOrderCommand;
            }
        }

        /// <summary>  
        /// 按钮事件  
        /// </summary>  
        /// <param name="obj"></param> 
        private void DoPreOrderOK(object obj)
        {
            // GetCalcParam runs first because _calcParam is handed to PreOrderViewModel further
            // down.
            this.GetCalcParam();
            // The pre-order permission comes from the configuration data center; without it the
            // user gets an alert and nothing is sent.
            if (!WELVAVEX.Client.Commom.ConfigDataCenter.IsPreOrder)
            {
                Alert("当前没有下达条件单的权限，请联系管理员开启！");
                return;
            }

            // A true result from ValidateControl stops the pre-order; the method shows no message
            // of its own in that case.
            if (this.ValidateControl())
            {
                return;
            }

            // At least one selected account must have a non-zero quantity in either direction,
            // because Math.Abs lets negative quantities count.
            if(AccountViewModel.Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty.Value) > 0).Count() <= 0) 
            {
                Alert("订单下单数量为0！");
                return;
            }

            // The list passed on filters by quantity, not by IsSelect. DoCalcQty sets OrderQty to
            // 0 on deselected accounts, so those normally drop out here.
            PreOrderViewModel.DoPreOrderOK(obj, _calcParam, AccountViewModel.Accounts.Where(p => p.OrderQty != 0 || p.OrderQty == null).ToList());
            DoAfterOrder();
        }
        #endregion 属性
        #region 方法
        /// <summary>
        /// 获取账户拼接信息 IsSpecial是否需要重新带专项字段
        /// </summary>
        private string GetAccoConcatInfo(bool IsSpecial)
        {
            // Starts empty, so a missing StrategyParamModel or any exception in the block below
            // yields an empty string.
            string strsourceContent = "";
            try
            {
                if (StrategyParamModel == null)
                {
                    return strsourceContent;
                }

                // The first match wins: collateral buy, then collateral sell, then the margin mode
                // (buy gives 融资买入, otherwise 融券卖出), then the repay mode (buy gives 买券还券, otherwise
                // 卖券还款). For example, IsRZRQChecked with IsSelectBuy false gives 融券卖出.
                string strorderType = IsCollateralSelectBuy ? "担保品买入" : IsCollateralSelectSell ? "担保品卖出" : IsRZRQChecked ? IsSelectBuy ? "融资买入" : "融券卖出" : IsSelectBuy ? "买券还券" : "卖券还款";
                if (IsSpecial)
                {
                    // With IsSpecial set, the listed types get a suffix, so 融券卖出 becomes 融券卖出-专项.
                    if (strorderType == "融券卖出" || strorderType == "买券还券" || strorderType == "直接还券")
                    {
                        strorderType += "-专项";
                    }
                }

                // An algorithmic order serializes the strategy fields: time type, window, policy,
                // participation rate, limits and display quantity. A plain order serializes only
                // the price type and the split-order flag. Missing option objects go in as "" or
                // 0.
                if (StrategyParamModel.IsArithmeticTrade)
                {
                    strsourceContent = WELVAVEX.Client.Commom.Helper.JSONHelper
                                        .MultiStrategyParamToJSONStringForCopyCommInfo(AccountViewModel.AccountGroupInfo == null ? "" : AccountViewModel.AccountGroupInfo.GroupID.ToString()
                                                                                       , SelectedContractCode.StockCode
                                                                                       , ""
                                                                                       , strorderType
                                                                                       , QtyTypeInfo == null ? "" : QtyTypeInfo.Name_type
                                                                                       , (double)Volume.Value
                                                                                       , AllotTypeInfo == null ? "" : AllotTypeInfo.Name_type
                                                                                       , (double)Price.Value
                                                                                       , StrategyParamModel.TimeTypeInfo == null ? "" : StrategyParamModel.TimeTypeInfo.Name_type
                                                                                       , StrategyParamModel.MinuteText == null ? "0" : StrategyParamModel.MinuteText
                                                                                       , StrategyParamModel.StartTimeSpan.ToString()
                                                                                       , StrategyParamModel.EndTimeSpan.ToString()
                                                                                       , StrategyParamModel.AlgorithmPolicy
                                                                                       , StrategyParamModel.PriceType == null ? "" : StrategyParamModel.PriceType.Name_type
                                                                                       , StrategyParamModel.TradingStyleInfo == null ? "" : StrategyParamModel.TradingStyleInfo.Name_type
                                                                                       , StrategyParamModel.ParticipationRate
                                                                                       , StrategyParamModel.RelativeLimitPriceInfo == null ? "" : StrategyParamModel.RelativeLimitPriceInfo.Name_type
                                                                                       , StrategyParamModel.ChangeTypestringInfo == null ? "" : StrategyParamModel.ChangeTypestringInfo.Name_type
                                                                                       , StrategyParamModel.ChangeTypestringInfo == null || !StrategyParamModel.ChangeTypestringInfo.Volume.HasValue ? 0 : StrategyParamModel.ChangeTypestringInfo.Volume.Value
                                                                                       , false
                                                                                       , StrategyParamModel.RaisingLimitInfo == null ? "" : StrategyParamModel.RaisingLimitInfo.Name_type
                                                                                       , StrategyParamModel.TargetDisplayQty
                                                                                       , ""
                                                                                       );
                }
                else
                {
                    // A null Volume or Price makes .Value throw, and the catch below then returns
                    // the still-empty string.
                    strsourceContent = WELVAVEX.Client.Commom.Helper.JSONHelper
                                      .MultiOrderParamToJSONStringForCopyCommInfo(AccountViewModel.AccountGroupInfo == null ? "" : AccountViewModel.AccountGroupInfo.GroupID.ToString()
                                                                                  , SelectedContractCode.StockCode
                                                                                  , strorderType
                                                                                  , QtyTypeInfo == null ? "" : QtyTypeInfo.Name_type
                                                                                  , (double)Volume.Value
                                                                                  , AllotTypeInfo == null ? "" : AllotTypeInfo.Name_type
                                                                                  , (double)Price.Value
                                                                                  , PriceTypeInfo == null ? "" : PriceTypeInfo.Name_type
                                                                                  , SplitOrderParamModel.IsDoSplitOrder);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("账户拼接信息出现异常：" + ex.Data.ToString());
                return strsourceContent;
            }
            return strsourceContent;
        }

        /// <summary>
        /// 按照格式拼接账户信息 格式为：product_no + exch_group_no + asset_account_no
        /// </summary>
        public string ToSelectedAccountsString()
        {
            // Each selected account adds ProductNo-ExchGroupNo-AssetAccoNo and a trailing "+". Two
            // selected accounts give "P1-G1-A1+P2-G2-A2+", and none gives an empty string.
            string strAccountInfo = string.Empty;
            foreach (AccountItem account in this.AccountViewModel.Accounts)
            {
                if (account.IsSelect)
                {
                    strAccountInfo = strAccountInfo + account.AccountInfo.ProductNo + "-" + account.AccountInfo.ExchGroupNo
                    + "-" + account.AccountInfo.AssetAccoNo + "+";
                }
            }

            return strAccountInfo;
        }

        /// <summary>
        /// Rebuilt from gridView.Items on every read rather than cached. The result is empty when
        /// the grid is null or has no rows, and each row is cast to AccountItem.
        /// </summary>
        public List<AccountItem> ViewingInfos
        {
            get
            {
                List<AccountItem> list = new List<AccountItem>();
                if (gridView != null && gridView.Items != null && gridView.Items.Count > 0)
                {
                    foreach (object obj in gridView.Items)
                    {
                        list.Add((AccountItem)obj);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Selected accounts among the rows the grid currently exposes, computed from a fresh
        /// ViewingInfos list.
        /// </summary>
        public List<AccountItem> SelectedInfos
        {
            get
            {
                return ViewingInfos.Where(o => o.IsSelect).ToList();
            }
        }

        /// <summary>
        /// Sub and UnSub must be paired. Subscribing twice attaches the handler twice, so every
        /// filter would deselect and recalculate twice.
        /// </summary>
        public void SubViewingInfos()
        {
            gridView.Filtered += GridView_Filtered;
        }

        public void UnSubViewingInfos()
        {
            gridView.Filtered -= GridView_Filtered;
        }


        /// <summary>
        /// After a grid filter, any account outside the visible rows is unticked. If the filter
        /// leaves no rows, no account is unticked, but the check-all box and the quantities are
        /// still refreshed.
        /// </summary>
        private void GridView_Filtered(object sender, GridViewFilteredEventArgs e)
        {
            if (ViewingInfos != null && ViewingInfos.Count > 0)
            {
                foreach (var item in AccountViewModel.Accounts)
                {
                    if (!ViewingInfos.Contains(item))
                    {
                        item.SetIsSelect(false);
                    }
                }
            }
            ReSetAllCheckBox();
            this.DoCalcQty();
        }

        #region 异步方法体
        /// <summary>
        /// Entry point of the worker thread; it unboxes the struct passed to Thread.Start and
        /// forwards its fields.
        /// </summary>
        private void do_thread_method(object para)
        {
            paraStruct paras = (paraStruct)para;
            AllDateChange(paras.allselect, paras.initiative, paras.operatorfilter);
        }
        #endregion 异步方法体


        /// <summary>
        /// 全选按钮
        /// </summary>
        public void DoChangeAsync(bool? allselect, bool initiative = true, bool operatorfilter = false, bool ischeckall=false)
        {
            // The check-all path sets every check through AccountViewModel and recalculates
            // straight away. Otherwise an initiative call spawns a background thread, while a
            // non-initiative call runs AllDateChange on the current thread.
            if (ischeckall)
            {
                AccountViewModel.SetAllCheck(allselect);
                DoCalcQty();
            }
            else {
                #region 加入新线程
                if (initiative)
                {
                    // The thread does no heavy work itself: AllDateChange only queues the
                    // selection change on WorkDispatcher. newThread is overwritten on each call.
                    newThread = new Thread(new ParameterizedThreadStart(do_thread_method));
                    paraStruct userPara = new paraStruct();
                    userPara.allselect = allselect;
                    userPara.initiative = initiative;
                    userPara.operatorfilter = operatorfilter;
                    newThread.Priority = ThreadPriority.Normal;
                    // As a background thread it cannot keep the process alive at shutdown.
                    newThread.IsBackground = true;
                    newThread.Start(userPara);
                }
                #endregion 加入新线程
                else {
                    #region 同步方式
                    AllDateChange(allselect, initiative, operatorfilter);
                    #endregion 同步方式
                }
            }
            // These run right after the selection work is dispatched, not after the queued work
            // has finished.
            GetAggregateData();
            VerifyChangeConfig();
        }

        /// <summary>
        /// 验证产品资产变动、产品净资产置换（简维融合）
        /// </summary>
        public override void VerifyChangeConfig()
        {
            // Runs only when the quantity type code is 27 and an account list exists.
            if (this.QtyTypeInfo != null && this.QtyTypeInfo.Qty_type == 27 && AccountViewModel.Accounts != null)
            {
                // The selected product numbers are read inside the queued UI-thread action, so
                // they reflect the selection at the time the action runs, not at the time of the
                // call.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var accounts = AccountViewModel.Accounts.Where(o => o.IsSelect).Select(o => o.PdNo);
                    DC.ProductAssetChangeDC.Ins.VerifyChangeConfig(accounts);
                }));
            }
        }


        #region 合并代码
        /// <summary>
        /// 账户复选框和增行编辑框进行联动 TargetHoldingQty
        /// </summary>
        private void AllDateChange(bool? allselect, bool initiative, bool operatorfilter)
        {
            // The whole update is queued under PluginID. A null allselect leaves every account's
            // tick as it is and only recalculates quantities.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                if (allselect != null)
                {
                    foreach (AccountItem o in AccountViewModel.Accounts)
                    {
                        o.SetIsSelect(allselect.Value);
                    }
                }
                DoCalcQty();
            });
        }

        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            base.OnAllotTypeChanged(isChanged, value);
            // After the base class handles the new allocation type, quantities are recalculated so
            // every account reflects it.
            DoCalcQty();
        }

        /// <summary>
        /// 更新量化
        /// </summary>
        public override void DoCalcQty()
        {
            // Until the view has loaded, no recalculation is done, including the base one.
            if (!_loaded)
            {
                return;
            }
            base.DoCalcQty();
            // The list is filled inside the queued work, so it snapshots the accounts as they are
            // when that work runs.
            var newAccounts = new List<AccountItem>();
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                newAccounts.AddRange(AccountViewModel.Accounts.ToList());

                // Position binding and SetParameter both come before the loop, so their results
                // are in place when CalcOneQty runs for each account.
                Binding_Accounts2StockPositionInfosEx(newAccounts);

                SetParameter();

                foreach (AccountItem aItem in newAccounts)
                {
                    // Unselected accounts are zeroed but still show the current quantity type
                    // name.
                    if (!aItem.IsSelect)
                    {
                        aItem.OrderQty = 0;
                        aItem.QtyParameter = 0;
                        aItem.StrQtyTypeInfo = QtyTypeInfo.Name_type;
                        continue;
                    }

                    // Without a selected contract, the minimum order unit falls back to 1.
                    aItem.OrderOtyMinUnit = SelectedContractCode == null ? 1 : SelectedContractCode.MinUnit;
                    aItem.StrQtyTypeInfo = QtyTypeInfo.Name_type;
                    // QtyParameter is cleared before CalcOneQty, and DoChangeQtyParameter then
                    // derives it again from the new quantity.
                    aItem.QtyParameter = 0;
                    aItem.OrderQty = CalcOneQty(aItem, true);
                    DoChangeQtyParameter(aItem);
                }
                // Totals and the check-all state are refreshed once, after every account has been
                // updated.
                AccountViewModel.SumOrderQty();
                ReSetAllCheckBox();
            });
            // This runs outside the queued block, so it can run before the quantities above are
            // written.
            GetAggregateData();
        }

        /// <summary>
        /// 获取总账户数量，如果有表格显示处理之后的账户数量
        /// </summary>
        /// <returns></returns>
        public int GetTotalAccountCount()
        {
            // If the grid shows nothing or shows every account, all selected accounts count.
            // Otherwise only selected accounts that are also visible count. For example, with 10
            // accounts, 4 visible and 6 selected of which 3 are visible, the result is 3.
            if (ViewingInfos.Count == 0 || ViewingInfos.Count == AccountViewModel.Accounts.Count)
            {
                TotalAccountCount = AccountViewModel.Accounts == null ? 0 : AccountViewModel.Accounts.Where(p => p.IsSelect).Count();
            }
            else
            {
                // Intersect matches the grid rows against the account objects using the
                // AccountItem type's equality.
                TotalAccountCount = AccountViewModel.Accounts == null ? 0 : AccountViewModel.Accounts.Where(p => p.IsSelect).Intersect(ViewingInfos).Count();

            }

            return TotalAccountCount;
        }


        /// <summary>
        /// 获取账户多日新净资产占净资产比
        /// </summary>
        /// <param name="accountViewModel"></param>
        /// <param name="riskList"></param>
        /// <param name="intqtytype"></param>
        /// <param name="calcParam"></param>
        /// <returns></returns>
        private bool GetAfterNavRatio(MultiAccountViewModel accountViewModel, List<RiskCalcModel> riskList, int intqtytype, CalcParam calcParam)
        {

            // For each risk row, the method finds the account with the same asset account and
            // exchange group and refreshes its RMB holding amount. It then stores the resulting
            // ratio as a percentage, and returns true when at least one row was processed.
            if (null != riskList && riskList.Count > 0)
            {
                bool isupdate = false;
                for (int i = 0; i < riskList.Count; i++)
                {
                    var account = accountViewModel.Accounts.FirstOrDefault(p => p.AccountInfo.AssetAccoNo == riskList[i].AssetAccoNo && p.ExchGroupNo == riskList[i].Exch_group_No);

                    try
                    {
                        // Holding amount in RMB is the current quantity times the last price times
                        // the exchange rate for the account's currency. Any exception here is
                        // swallowed and the old amount stays.
                        account.StockPositionInfo.Holding_amt_RMB = account.StockPositionInfo.CurrentQty * calcParam.LastPrice * DC.HKRateDC.Ins.GetRate(account.ExchangeNo, account.StockPositionInfo.CurrencyType, account.PdNo);
                    }
                    catch { }
                    // Only these direction codes add the row's order quantity. Every other
                    // direction gets the ratio of the current holding alone.
                    if (riskList[i].Direction == 1
                        || riskList[i].Direction == 2 || riskList[i].Direction == 5 ||
                        riskList[i].Direction == 1001 || riskList[i].Direction == 7 ||
                         riskList[i].Direction == 1002)
                    {
                        // The order quantity is truncated to a whole number by the long cast, and
                        // the fraction is multiplied by 100 to give a percentage.
                        riskList[i].After_Hold_nav_ratio = getAfterNavRatio(account, intqtytype, calcParam.LastPrice, (long)riskList[i].OrderQty) * 100;
                    }
                    else
                    {
                        riskList[i].After_Hold_nav_ratio = getAfterNavRatio(account, intqtytype, calcParam.LastPrice, 0) * 100;

                    }
                    isupdate = true;
                }
                return isupdate;
            }
            return false;
        }


        /// <summary>
        /// 获取账户多日新净资产占净资产比
        /// </summary>
        /// <param name="accountViewModel"></param>
        /// <param name="confirmList"></param>
        /// <param name="intqtytype"></param>
        /// <param name="calcParam"></param>
        private void GetAfterNavRatio(MultiAccountViewModel accountViewModel, List<StrategyInfo> confirmList, int intqtytype, CalcParam calcParam)
        {
            // Does the same per-row work as the risk-list overload for strategy rows, and also
            // turns on the target-holding display for each row.
            if (null != confirmList && confirmList.Count > 0)
            {
                for (int i = 0; i < confirmList.Count; i++)
                {
                    var account = accountViewModel.Accounts.FirstOrDefault(p => p.AccountInfo.AssetAccoNo == confirmList[i].AssetAccoNo && p.ExchGroupNo == confirmList[i].ExchGroupNo);

                    try
                    {
                        account.StockPositionInfo.Holding_amt_RMB = account.StockPositionInfo.CurrentQty * calcParam.LastPrice * DC.HKRateDC.Ins.GetRate(account.ExchangeNo, account.StockPositionInfo.CurrencyType, account.PdNo);
                    }
                    catch { }

                    if (confirmList[i].Dir == 1
                        || confirmList[i].Dir == 2 || confirmList[i].Dir == 5 ||
                        confirmList[i].Dir == 1001 || confirmList[i].Dir == 7 ||
                         confirmList[i].Dir == 1002)
                    {
                        confirmList[i].After_Hold_nav_ratio = getAfterNavRatio(account, intqtytype, calcParam.LastPrice, (long)confirmList[i].OrderQty) * 100;
                    }
                    else
                    {
                        confirmList[i].After_Hold_nav_ratio = getAfterNavRatio(account, intqtytype, calcParam.LastPrice, 0) * 100;

                    }

                    // Set on every processed row, whatever its direction.
                    confirmList[i].IsTargetHoldingAmtShow = true;

                }

            }
        }

        /// <summary>
        /// 获取账户多日新净资产占净资产比
        /// </summary>
        /// <param name="accountViewModel"></param>
        /// <param name="orderConfirmInfos"></param>
        /// <param name="intqtytype"></param>
        /// <param name="calcParam"></param>
        private void GetAfterNavRatio(MultiAccountViewModel accountViewModel, List<MultiRzrqOrderModel> orderConfirmInfos, int intqtytype, CalcParam calcParam)
        {
            // Besides the percentage, this overload fills the _cacu field with each row's share.
            // The first row keeps the full ratio, and later rows keep only the change their own
            // order quantity adds.
            if (null != orderConfirmInfos && orderConfirmInfos.Count > 0)
            {
                for (int i = 0; i < orderConfirmInfos.Count; i++)
                {
                    var account = accountViewModel.Accounts.FirstOrDefault(p => p.AccountInfo.AssetAccoNo == orderConfirmInfos[i].AssetAccoNo && p.ExchGroupNo == orderConfirmInfos[i].Exch_group_No);

                    try
                    {
                        account.StockPositionInfo.Holding_amt_RMB = account.StockPositionInfo.CurrentQty * calcParam.LastPrice * DC.HKRateDC.Ins.GetRate(account.ExchangeNo, account.StockPositionInfo.CurrencyType, account.PdNo);
                    }
                    catch { }

                    if (orderConfirmInfos[i].Order_dir == 1
                        || orderConfirmInfos[i].Order_dir == 2 || orderConfirmInfos[i].Order_dir == 5 ||
                        orderConfirmInfos[i].Order_dir == 1001 || orderConfirmInfos[i].Order_dir == 7 ||
                         orderConfirmInfos[i].Order_dir == 1002)
                    {
                        orderConfirmInfos[i].After_Hold_nav_ratio = getAfterNavRatio(account, intqtytype, calcParam.LastPrice, (long)orderConfirmInfos[i].Order_qty) * 100;

                        if (i == 0)
                        {
                            orderConfirmInfos[i].After_Hold_nav_ratio_cacu = orderConfirmInfos[i].After_Hold_nav_ratio;
                        }
                        else
                        {
                            // Later rows store the ratio with the order minus the ratio of the
                            // current holding. If the current holding is 5 and the order brings it
                            // to 8, the stored value is 3.
                            orderConfirmInfos[i].After_Hold_nav_ratio_cacu = orderConfirmInfos[i].After_Hold_nav_ratio - getAfterNavRatio(account, intqtytype, calcParam.LastPrice, 0) * 100;
                        }
                    }
                    else
                    {
                        orderConfirmInfos[i].After_Hold_nav_ratio = getAfterNavRatio(account, intqtytype, calcParam.LastPrice, 0) * 100;
                        if (i == 0)
                        {
                            orderConfirmInfos[i].After_Hold_nav_ratio_cacu = orderConfirmInfos[i].After_Hold_nav_ratio;
                        }
                        else
                        {
                            // A later row whose direction adds no quantity contributes nothing, so
                            // its share is 0.
                            orderConfirmInfos[i].After_Hold_nav_ratio_cacu = 0;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 获取账户多日新净资产占净资产比
        /// </summary>
        /// <param name="accountViewModel"></param>
        /// <param name="orderConfirmInfos"></param>
        /// <param name="intqtytype"></param>
        /// <param name="calcParam"></param>
        private void GetAfterNavRatio(MultiAccountViewModel accountViewModel, List<OrderInfo> orderConfirmInfos, int intqtytype, CalcParam calcParam)
        {
            // Does the same work as the order-model overload for OrderInfo rows, using the
            // original total volume as the order quantity.
            if (null != orderConfirmInfos && orderConfirmInfos.Count > 0)
            {
                for (int i = 0; i < orderConfirmInfos.Count; i++)
                {
                    var account = accountViewModel.Accounts.FirstOrDefault(p => p.AccountInfo.AssetAccoNo == orderConfirmInfos[i].Asset_account_No && p.ExchGroupNo == orderConfirmInfos[i].Exch_group_No);

                    try
                    {
                        account.StockPositionInfo.Holding_amt_RMB = account.StockPositionInfo.CurrentQty * calcParam.LastPrice * DC.HKRateDC.Ins.GetRate(account.ExchangeNo, account.StockPositionInfo.CurrencyType, account.PdNo);
                    }
                    catch { }

                    if (orderConfirmInfos[i].Direction == 1
                        || orderConfirmInfos[i].Direction == 2 || orderConfirmInfos[i].Direction == 5 ||
                        orderConfirmInfos[i].Direction == 1001 || orderConfirmInfos[i].Direction == 7 ||
                         orderConfirmInfos[i].Direction == 1002)
                    {
                        // VolumeTotalOriginal goes in without a cast, unlike the other overloads.
                        orderConfirmInfos[i].After_Hold_nav_ratio = getAfterNavRatio(account, intqtytype, calcParam.LastPrice, orderConfirmInfos[i].VolumeTotalOriginal) * 100;
                        if (i == 0)
                        {
                            orderConfirmInfos[i].After_Hold_nav_ratio_cacu = orderConfirmInfos[i].After_Hold_nav_ratio;
                        }
                        else
                        {
                            orderConfirmInfos[i].After_Hold_nav_ratio_cacu = orderConfirmInfos[i].After_Hold_nav_ratio - getAfterNavRatio(account, intqtytype, calcParam.LastPrice, 0) * 100;
                        }
                    }
                    else
                    {
                        orderConfirmInfos[i].After_Hold_nav_ratio = getAfterNavRatio(account, intqtytype, calcParam.LastPrice, 0) * 100;
                        if (i == 0)
                        {
                            orderConfirmInfos[i].After_Hold_nav_ratio_cacu = orderConfirmInfos[i].After_Hold_nav_ratio;
                        }
                        else
                        {
                            orderConfirmInfos[i].After_Hold_nav_ratio_cacu = 0;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 按下单量计算占净值比
        /// </summary>
        /// <param name="account"></param>
        /// <param name="qtytype">占净值比对应的净值类型</param>
        /// <param name="orderqty"></param>
        /// <returns></returns>
        public double getAfterNavRatio(AccountItem account, int qtytype, double lastprice, long orderqty = 0, double rate = 1)
        {
            // With no order quantity, the ratio comes from StockPositionInfo.GetNavRatio over the
            // base the quantity type picks. With a quantity, it is computed here as the holding
            // amount plus the signed order value, divided by that base. Callers in this file never
            // pass rate, so the order value keeps rate 1.
            double navitem = 0;
            if (orderqty == 0)
            {
                switch (qtytype)
                {
                    case 8: // 期初净资产
                        // Codes 8, 9, 10, 28, 14, 11 and 19 each pick a different base. Any other
                        // code uses the account's real-time NAV, and a missing position gives 0.
                        navitem = account.StockPositionInfo != null ? account.StockPositionInfo.GetNavRatio(account.AccountInfo.BeginNAV) : 0;
                        break;
                    case 9:    // 期初估值净资产 
                        navitem = account.StockPositionInfo != null ? account.StockPositionInfo.GetNavRatio(account.AccountInfo.BeginEvaluNAVAsset) : 0;
                        break;
                    case 10:  //期初产品估值总资产 
                        navitem = account.StockPositionInfo != null ? account.StockPositionInfo.GetNavRatio(account.AccountInfo.ProductBeginEvaluNAVAsset) : 0;
                        break;
                    case 28:// 预估可用资金 
                        // Code 28 divides free margin by MarginLevelValue for the account before
                        // using it as the base.
                        navitem = account.StockPositionInfo != null ? account.StockPositionInfo.GetNavRatio(account.FreeMargin / MarginLevelValue(account)) : 0;
                        break;
                    case 14: //保证金可用余额 
                        navitem = account.StockPositionInfo != null ? account.StockPositionInfo.GetNavRatio(account.AccountInfo.AllAsset) : 0;
                        break;
                    case 11: // 产品实时总资产
                        navitem = account.StockPositionInfo != null ? account.StockPositionInfo.GetNavRatio(account.AccountInfo.ProductNAV) : 0;
                        break;
                    case 19: // pd_all_asset_Ex.Pd_all_asset
                        navitem = account.StockPositionInfo != null ? account.StockPositionInfo.GetNavRatio(account.AccountInfo.PdAllAsset) : 0;
                        break;
                    // 如果是账户实时净资产 
                    default:
                        navitem = account.StockPositionInfo != null ? account.StockPositionInfo.GetNavRatio(account.AccountInfo.NAV) : 0;
                        break;
                }
            }
            else
            {
                // 如果当前账户的净资产为0
                if (account.AccountInfo.NAV < 0.0000001)
                {
                    // The account's own NAV is checked even when another base is chosen, so an
                    // account with zero NAV always gets 0 here.
                    navitem = 0;
                }
                else
                {
                    // 如果净资产不是0
                    double totalnav = account.AccountInfo.NAV;
                    switch (qtytype)
                    {
                        // 判断单位类型
                        case 8:
                            totalnav = account.AccountInfo.BeginNAV;
                            break;
                        case 9:
                            totalnav = account.AccountInfo.BeginEvaluNAVAsset;
                            break;
                        case 10:
                            totalnav = account.AccountInfo.ProductBeginEvaluNAVAsset;
                            break;
                        case 28:
                            totalnav = account.FreeMargin / MarginLevelValue(account);
                            break;
                        case 14:
                            totalnav = account.AccountInfo.AllAsset;
                            break;
                        case 11:
                            totalnav = account.AccountInfo.ProductNAV;
                            break;
                        case 19:
                            totalnav = account.AccountInfo.PdAllAsset;
                            break;
                    }

                    // For example, a holding of 100000, dir 1, 1000 shares at 10 and a base of
                    // 1000000 give (100000 + 10000) / 1000000 = 0.11, which callers report as 11.
                    // With dir -1 the result is 0.09. Without position info, dir is not applied.
                    navitem = account.StockPositionInfo != null ? (totalnav == 0 ? 0 : (account.StockPositionInfo.RMBHoldingAmt
                        + account.dir * orderqty * lastprice * rate) / totalnav) : totalnav == 0 ? 0 : orderqty * lastprice * rate / totalnav;
                }
            }
            // Negative ratios and values under 1e-7 are clamped to 0, so the result is never below
            // 0.
            if (navitem < 0.0000001)
            {
                navitem = 0;
            }

            return navitem;
        }
        #endregion 合并代码
        #endregion 方法
        #region 全局变量
        /// <summary>
        /// Carries DoChangeAsync's arguments to the worker thread. It is boxed as an object for
        /// ParameterizedThreadStart.
        /// </summary>
        private struct paraStruct
        {
            public bool? allselect;
            public bool initiative;
            public bool operatorfilter;
        }
        #endregion

        #region 回调函数
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself first, so each request is handled for at most one reply.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            // The reply is matched to its send record by comparing SendId as a string with the
            // request tag.
            var info = sendOrderInfos.FirstOrDefault(o => o.SendId.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                info.ReturnFlag = req.IsSuccess;
                info.OrderMsg = "订单下达成功";
                // The counters updated here feed the completion check below.
                SuccessCount++;
            }
            else
            {
                info.ReturnFlag = req.IsSuccess;
                info.OrderMsg = req.ErrorInfo;
                FailCount++;
                //下达订单失败  界面提示
                ShowErrorMsg(req.ErrorInfo);

                // Failure texts accumulate in ErrorMsg, one per line, on top of the immediate
                // error popup.
                ErrorMsg = ErrorMsg + "融资融券订单下达失败" + req.ErrorInfo + Environment.NewLine;
                LogHelper.Logger.Info("融资融券订单下达失败" + req.ErrorInfo);
            }
            CheckSendCompleted();
        }

        /// <summary>
        /// Holds 0 while a batch is still open and 1 once its completion steps have run. It must be
        /// back at 0 before another batch can show its dialog.
        /// </summary>
        private int sendCompleted;
        /// <summary>
        /// Runs the completion steps once, after every request has either failed at once or replied.
        /// </summary>
        private void CheckSendCompleted()
        {
            // Exchange is evaluated only when the counts already match, so the flag is not set
            // early. For example, with 5 sent, 3 successes and 2 failures, the first caller to see
            // that sets the flag and continues, and later callers return here.
            if (FailCount + SuccessCount != TotalSendCount || Interlocked.Exchange(ref sendCompleted, 1) == 1)
            {
                return;
            }
            // The feedback dialog appears only once every order has answered or failed at send.
            if (TotalSendCount == SuccessCount + FailCount)
            {
                // Invoke blocks the calling thread until the dialog is built and shown.
                Dispatcher.Invoke(() =>
                {
                    // The dialog is built on the UI thread from the contract fields and the
                    // per-order flags and messages set by the callback.
                    var vm = new MultiRzrqOrderConfirmViewModel();
                    vm.StockCode = SelectedContractCode.StockCode;
                    vm.StockName = SelectedContractCode.StockName;
                    vm.ExchangeName = WELVAVEX.Client.DataCenter.DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.ExchangeNo.ToString());
                    vm.HaveConfirm = true;
                    vm.HeaderText = "订单下达反馈";
                    vm.IsOrdered = System.Windows.Visibility.Visible;
                    vm.IsNotOrdered = System.Windows.Visibility.Collapsed;
                    vm.HaveOrdered = true;
                    vm.ConfirmButtonText = "确定";
                    vm.FailCount = FailCount;
                    vm.SuccessCount = SuccessCount;
                    vm.ShowOrderInfoRsps(sendOrderInfos);
                    ShowDialog<MultiRzrqOrderConfirmView>(vm);

                });
            }

            // num counts how many of the clean_code, clean_price and clean_qty options are on in
            // configtype, each defaulting to off, so it ends between 0 and 3.
            if ((FailCount + SuccessCount) == TotalSendCount)
            {
                int num = 0;
                if (DataCenter.ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                {
                    num++;
                }
                if (DataCenter.ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
                {
                    num++;
                }
                if (DataCenter.ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", false))
                {
                    num++;
                }
            }
        }
        #endregion
    }
}
