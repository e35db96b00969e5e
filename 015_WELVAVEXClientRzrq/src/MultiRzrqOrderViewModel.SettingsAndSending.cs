/*
 * Handles the margin-trading multi-account order panel's teardown, saving its settings, building
 * its quantity-type and allocation-type option lists, reacting to position double-clicks and
 * margin updates, the trial risk calculation, and order placement. Orders come from DoOrder or
 * from DoRiskCalc. DoRiskCalc sets FromRisk around DoOK, which lets DoOrder skip the pre-order
 * risk check and the confirm dialog. DoOrder builds per-account orders in one of three ways:
 * algorithmic strategy, split orders, or plain orders. Plain orders are either shown in a confirm
 * dialog or shuffled and passed to SendOrderInfo, which sends each one asynchronously and counts
 * failures in shared counters.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Events;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util.Converters;
using LDsdkDefineEx;
using System;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter.Data;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data.Key;
using System.Windows;
using WELVAVEX.Client.GridViewPlugin;
using TradeBase;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Contract;
using RzrqAvailableMarginHelper = WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.Rzrq
{
    /// <summary>
    /// 融资融券多账户订单ViewModel
    /// </summary>
    public partial class MultiRzrqOrderViewModel : TradeBaseViewModel, IQuotaCallBack
    {
        /// <summary>
        /// 反初始化
        /// </summary>
        public override void UnInit()
        {
            // Teardown releases subscriptions and the account view model first, then saves the
            // settings, and calls base.UnInit last.
            UnSubViewingInfos();
            UnSubscribe();
            AccountViewModel.UnInit();
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            // Each removal builds a new delegate from the same method. C# delegate removal matches
            // on target and method, so this detaches the handler that was attached earlier.
            RzrqAvailableMarginHelper.AvailableMarginHelper.AvailableMarginUpdate -= new Action<List<RzrqAvailableMarginChange>>(AvailableMarginHelper_AvailableMarginUpdate);
            // SaveSetConfig runs after AccountViewModel.UnInit() and reads
            // AccountViewModel.AccountGroupInfo, so the saved group name is whatever that property
            // holds at this point.
            SaveSetConfig();
            AccountViewModel.OnAccountGroupsInfoChanged -= new Action<bool, LDAccountGroupInfoModel>(OnAccountGroupInfoChanged);
            AccountViewModel.OnAccountOrderQtyChanged -= new Action<AccountItem, long>(OnAccountOrderQtyChanged);
            AccountViewModel.OnAccountParamChanged -= new Action<AccountItem>(OnAccountParamChanged);
            AccountViewModel.OnAccountsSelectedChanged -= new Action<List<AccountItem>>(OnAccountsSelectedChanged);
            AccountViewModel.OnPosiOrCapitalChanged -= new Action(OnPosiOrCapitalChanged);
            StrategyParamModel.OnLockParamChanged -= new Action<SetupTemplateModel, int>(OnStrategyParamLockChanged);
            StrategyParamModel.OnOrderTypeChanged -= new Action<bool>(OnOrderTypeChanged);
            base.UnInit();
        }
        private void DoHoldLinkDisplay(StockPosiInfoViewModelInitedEventArgs args)
        {
            // Events carry a ClientType, so several panels can share one published event and only
            // the panel of the matching client type reacts.
            if (args == null || args.ClientType != _clientType || AccountViewModel==null)
            {
                return;
            }
            AccountViewModel.HoldLinkDisplay();
        }

        /// <summary>
        ///  保存到当前面板的设置
        /// </summary>
        public  void SaveSetConfig()
        {
            //交易方向

            if (IsCollateralSelectBuy)
            {
                // Collateral buy (1) and collateral sell (2) take priority over the other flags.
                // Otherwise sell is saved as 6 with IsRZRQChecked or 7 without, and buy as 5 or 8.
                _localConfig.Dir = 1;
            }
            else if (IsCollateralSelectSell)
            {
                _localConfig.Dir = 2;
            }
            else
            {
                // Any state that is not sell, including neither buy nor sell selected, is saved as
                // a buy code. Example: no collateral flag, IsSelectSell false and IsRZRQChecked
                // false gives Dir 8.
                if (IsSelectSell)
                {
                    if (IsRZRQChecked)
                    {
                        _localConfig.Dir = 6;
                    }
                    else
                    {
                        _localConfig.Dir = 7;
                    }

                }
                else
                {
                    if (IsRZRQChecked)
                    {
                        _localConfig.Dir = 5;
                    }
                    else
                    {
                        _localConfig.Dir = 8;
                    }
                }
            }
            //下单类型
            _localConfig.Goal_Qty_type = QtyTypeInfo.Qty_type;

            // With no allocation type selected, _localConfig keeps whatever Allot_Qty_type it
            // already held.
            if (AllotTypeInfo != null)
            {
                _localConfig.Allot_Qty_type = AllotTypeInfo.Qty_type;
            }

            // AccountViewModel must be non-null here, since its AccountGroupInfo is read below.
            _localConfig.IsLockAccount = IsLockAccount;
            // The group name is saved only when AccountGroupInfo is set on the account view model.
            if (AccountViewModel.AccountGroupInfo != null)
            {
                _localConfig.AccountGroupName = AccountViewModel.AccountGroupInfo.AccountGroupName;
            }
            _localConfig.IsLockDir = IsLockDir;
            _localConfig.IsSpecial = IsSpecial;
            _localConfig.IsLockQtyType = IsLockQtyType;
            // DFKShowType is stored as 1 when BlockIsChecked is true and as 2 otherwise.
            _localConfig.DFKShowType = BlockIsChecked ? 1 : 2;
            _localConfig.InputPriceType = PriceType.ParamTag;// 价格模式

            // The whole config object is sent to the server under configtype. This runs on UnInit,
            // on ForceToSave and whenever a caller invokes SaveSetConfig directly.
            SetupTemplateHelper.SaveToServer(_localConfig, configtype);
        }

        private void ForceToSave(StopWorkEventArg obj)
        {
            // The stop-work event argument is ignored; the handler only forces a save.
            SaveSetConfig();
        }

        protected override void QtyTypeInfosInit()
        {
            // Options are added in display order, each pairing a label with a numeric Qty_type
            // code. That code is what SaveSetConfig stores in Goal_Qty_type and what
            // DoUpdateBySelectedPosition searches for (code 5). The codes are not contiguous.
            var qtyTypeInfos = new List<OrderQtyTypeInfo>();
            qtyTypeInfos.Add(new OrderQtyTypeInfo("绝对数量", 1));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("绝对金额", 2));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("交易组净值比例", 3));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("持仓比例", 4));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("可用比例", 5));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("期初数量比例", 7));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("交易组昨日净值比例", 8));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", 9));
            // The margin-based options, codes 14 and 28, are offered only while IsRZRQChecked is
            // true.
            if (IsRZRQChecked)
            {
                qtyTypeInfos.Add(new OrderQtyTypeInfo("绝对保证金", 14));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("可用保证金比例", 28));
            }
            if (IsHKHQChecked)
            {
                qtyTypeInfos.Add(new OrderQtyTypeInfo("负债比例", 12));
            }
            // Code 23 is offered when IsRZRQChecked is false, or when neither buy nor sell is
            // selected. Example: IsRZRQChecked true with IsSelectBuy true leaves it out.
            if (!IsRZRQChecked || (!IsSelectBuy && !IsSelectSell))
            {
                qtyTypeInfos.Add(new OrderQtyTypeInfo("期初可用比例", 23));
            }
            qtyTypeInfos.Add(new OrderQtyTypeInfo("交易组总资产比例", 17));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("产品净值比例", 11));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("产品总资产比例", 19));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", 10));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("产品调整资产比例", 27));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("输入数量按产品净资产向基准产品对齐", 31));
            qtyTypeInfos.Add(new OrderQtyTypeInfo("输入金额按产品净资产向基准产品对齐", 32));
            // The list is filtered by GetFinaLoanVaildList with true here, while
            // AllotTypeInfosInit passes false for allocation types.
            qtyTypeInfos = SystemFunctionCenter.Instance.GetFinaLoanVaildList(qtyTypeInfos, true);
            // A new collection instance replaces the old one rather than being edited in place.
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(qtyTypeInfos);
        }
        protected override void AllotTypeInfosInit()
        {
            var qtyTypeInfos = new List<OrderQtyTypeInfo>();
            // Without an account group, or with GroupID 0, option code 2 is left out. A real group
            // gets all six options. Both lists start with code 9.
            if (AccountViewModel.AccountGroupInfo == null || AccountViewModel.AccountGroupInfo.GroupID == 0)
            {
                qtyTypeInfos.Add(new OrderQtyTypeInfo("无", 9));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("平均分配", 1));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("净值权重", 3));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("持仓权重", 4));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("期初权重", 5));
            }
            else
            {
                qtyTypeInfos.Add(new OrderQtyTypeInfo("无", 9));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("平均分配", 1));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("账户权重", 2));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("净值权重", 3));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("持仓权重", 4));
                qtyTypeInfos.Add(new OrderQtyTypeInfo("期初权重", 5));
            }
            qtyTypeInfos = SystemFunctionCenter.Instance.GetFinaLoanVaildList(qtyTypeInfos, false);
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(qtyTypeInfos);
        }
        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            if (args == null || args.ClientType != _clientType)
            {
                return;
            }
            // Nothing is updated when no account group is set, not even the contract code.
            if (AccountViewModel.AccountGroupInfo == null)
            {
                return;
            }
            if (args.IsCheckByCode)
            {
                // _notCalc is held true only while the direction, quantity type and volume
                // assignments below run, and is reset right after.
                _notCalc = true;
                if (!IsLockDir && !IsLockQtyType)
                {
                    // IsSelectSell is set first and then possibly overridden by the branch for
                    // args.Dir. Example: for 普通买入, IsSelectBuy is set true after IsSelectSell.
                    IsSelectSell = true;
                    if (args.Dir == RzrqDir.普通买入)
                    {
                        IsHKHQChecked = true;
                        IsSelectBuy = true;
                    }
                    else if (args.Dir == RzrqDir.普通卖出)
                    {
                        IsHKHQChecked = true;
                        IsSelectSell = true;
                    }
                    else if (args.Dir == RzrqDir.担保品卖出)
                    {
                        IsCollateralSelectSell = true;
                    }
                    // Selects quantity type code 5 with volume 100. If filtering removed code 5
                    // from QtyTypeInfos, QtyTypeInfo becomes null.
                    QtyTypeInfo = QtyTypeInfos.FirstOrDefault(p => p.Qty_type == 5);
                    Volume = 100;
                }
                _notCalc = false;
            }
            // If the code number is not found, SelectedContractCode keeps its previous value, and
            // the account selection below runs against that earlier contract.
            CodeData codeData = CodeDC.Ins.FastFindFirst(args.StockCodeNo);
            if (codeData != null)
            {
                SelectedContractCode = codeData.CodeInfo;
            }
            if (SelectedContractCode != null)
            {
                // Every listed account is explicitly selected or deselected according to what it
                // holds for the contract and direction. Accounts whose direction matches none of
                // the three branches keep their current selection.
                foreach (var item in this.AccountViewModel.Accounts)
                {
                    if (args.IsCombo)
                    {
                        // A combo position counts only when the asset account, exchange group,
                        // code number, product and SelectComboInfo.ComboCode all match this
                        // account.
                        if (PosiDC.Ins.CombPosi.AllData().FirstOrDefault(p => p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo && p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo && p.CombCode == SelectComboInfo.ComboCode) != null)
                        {
                            item.SetIsSelect(true);
                        }
                        else
                        {
                            item.SetIsSelect(false);
                        }
                    }
                    else
                    {
                        // The liability record is looked up by asset account, exchange group, code
                        // number and product number.
                        var rzrqPosiLiabilityInfoModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo().FirstOrDefault(p => p.asset_acco_no == item.AccountInfo.AssetAccoNo && p.exch_group_no == item.AccountInfo.ExchGroupNo && p.stock_code_no == SelectedContractCode.CodeNo && p.pd_no == item.AccountInfo.ProductNo);
                        if (args.Dir == RzrqDir.普通买入)
                        {
                            // For 普通买入 an account is selected only when MarginDebt > 0 and a
                            // liability record exists. For 普通卖出 the test is FinancingLiabilities >
                            // 0 instead.
                            if (item.MarginDebt > 0 && rzrqPosiLiabilityInfoModel != null)
                            {
                                item.SetIsSelect(true);
                            }
                            else
                            {
                                item.SetIsSelect(false);
                            }
                        }
                        else if (args.Dir == RzrqDir.普通卖出)
                        {
                            if (item.FinancingLiabilities > 0 && rzrqPosiLiabilityInfoModel != null)
                            {
                                item.SetIsSelect(true);
                            }
                            else
                            {
                                item.SetIsSelect(false);
                            }
                        }
                        else if (args.Dir == RzrqDir.担保品卖出)
                        {
                            // For 担保品卖出 an account is selected when it holds a stock position in
                            // this code with InvestType 1.
                            if (PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p => p.Account != null && p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo && p.Account.ExchGroup.No == item.AccountInfo.ExchGroupNo && p.codeNo == SelectedContractCode.CodeNo && p.Account.Product.No == item.AccountInfo.ProductNo && p.InvestType == 1) != null)
                            {
                                item.SetIsSelect(true);
                            }
                            else
                            {
                                item.SetIsSelect(false);
                            }
                        }
                    }
                }
                // When the direction is locked, the direction is not reapplied and no quantity
                // recalculation happens here.
                if (!IsLockDir)
                {
                    if (args.Dir == RzrqDir.普通买入)
                    {
                        IsHKHQChecked = true;
                        IsSelectBuy = true;
                    }
                    else if (args.Dir == RzrqDir.普通卖出)
                    {
                        IsHKHQChecked = true;
                        IsSelectSell = true;
                    }
                    else if (args.Dir == RzrqDir.担保品卖出)
                    {
                        IsCollateralSelectSell = true;
                    }
                    // Quantities are recalculated after the account selection and direction have
                    // both been updated, so the calculation sees the new state.
                    DoCalcQty();
                }
            }
        }
        private void AvailableMarginHelper_AvailableMarginUpdate(List<RzrqAvailableMarginChange> obj)
        {
            // Each change is matched to an account by product number, asset account and exchange
            // group, and changes with no matching account are skipped. DoUpdateData runs once
            // after the whole batch rather than once per change.
            if (AccountViewModel != null && AccountViewModel.Accounts != null)
            {
                foreach (var item in obj)
                {
                    var data = AccountViewModel.Accounts.FirstOrDefault(o => o.AccountInfo.ProductNo == item.Product_No && o.AccountInfo.AssetAccoNo == item.AssetAccoNo && o.AccountInfo.ExchGroupNo == item.Exch_group_No);
                    if (data != null)
                    {
                        data.FreeMargin = item.OrderAvailable;
                        data.AssetAccoFreeMargin = item.AssetAccoOrderAvailable;
                        data.MaintainingGuaranteeRatio = item.KeepGuaranteeRatio;
                    }
                }
                DoUpdateData();
            }
        }

        public override void DoSetParam()
        {
            WELVAVEX.Client.SetParamDlg.RzrqMultOrderParamDlgViewModel vm = new WELVAVEX.Client.SetParamDlg.RzrqMultOrderParamDlgViewModel();
            // The reload runs only when the dialog returns true. Config is reloaded first, then
            // shortcut keys and price mode are rebuilt, other listeners for this client type are
            // notified, and focus handling runs last.
            if (ShowDialog<RzrqMultOrderParamDlgView>(vm) == true)
            {
                LoadConfig(configtype);
                ShortCutKeyInit();
                PriceModeChange();
                EventAggregator.GetEvent<PubSubEvent<OnParamChangedEventArgs>>().Publish(new OnParamChangedEventArgs { ClientType = _clientType });
                NotifyControlFocusHandler("ParamUpdate");//参数更改之后的执行的方法
            }
        }

        public override void DoRiskCalc()
        {
            // GetCalcParam fills _calcParam before anything below reads it.
            GetCalcParam();
            // The trial runs only if at least one selected account has CalcOrderQty > 0.
            if (AccountViewModel.Accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0).Count() <= 0)
            {
                Alert("试算数量为0！");
                return;
            }
            //试算价格
            foreach (var item in AccountViewModel.Accounts.Where(p => p.IsSelect && p.CalcOrderQty > 0))
            {
                // Price.Value is read, so a price must be present. The same value is also used for
                // the amount shown in the dialog.
                item.AllAMT = Price.Value;
            }
            var batch_no = DC.CommomDC.Ins.GetBizBatchNo(BizNoType.ORDER);
            // The risk rows are tagged with a fresh ORDER batch number, and the same number is
            // passed to the dialog.
            var list = Model.GetMultiRiskInfos(AccountViewModel.Accounts, batch_no, _calcParam);
            var isSuccess = GetAfterNavRatio(AccountViewModel, list, intqtytype, _calcParam);
            // The displayed quantity is the sum of OrderQty over the returned risk rows, not over
            // the accounts.
            var orderQty = list.Sum(p => p.OrderQty);
            var vm = new MultiRiskCalcViewModel(configtype);
            {
                vm.OrderPrice = Price.ToString();
                vm.StockCode = SelectedContractCode.Code;
                vm.StockName = SelectedContractCode.Name;
                vm.OrderQty = orderQty.ToString("N0");
                // Amount is price times total quantity, formatted with N0. Example: price 10.5 and
                // quantity 1000 give "10,500".
                vm.OrderAmt = (Price.Value * orderQty).ToString("N0"); ;
            }
            vm.ShowCommandInfoRsps(list, 0, 0, batch_no, 2, true, isSuccess);
            // On confirmation FromRisk stays true during DoOK so that path skips the pre-order
            // risk trial, and it is cleared afterwards.
            if (ShowDialog<MultiRiskCalcView>(vm) == true)
            {
                FromRisk = true;
                DoOK();
                FromRisk = false;
            }
        }
        public override void DoOrder()
        {
            // With normal trading and the config key befor_order_dorisk true, a fresh order first
            // goes through the trial dialog. FromRisk, set by DoRiskCalc, keeps this branch from
            // being taken again.
            if (StrategyParamModel.IsNomalTrade && !FromRisk && ConfigCenter.Instance.GetConfigBool(configtype, "befor_order_dorisk", false))
            {
                DoRiskCalc();
                return;
            }
            // ValidateControl returning true stops the order.
            if (ValidateControl())
            {
                return;
            }
            base.DoOrder();
            // Account concatenation info is computed after base.DoOrder and is used by every path
            // below.
            _calcParam.AccoConcatInfo = GetAccoConcatInfo(IsSpecial);
            if (StrategyParamModel.IsArithmeticTrade)
            {
                var errorMsg = string.Empty;
                // The strategy receives a callback that computes NAV ratios on its confirm list.
                // An alert appears only when it fails with a non-blank message; a failure with no
                // message falls through to the reset at the end.
                if (!StrategyParamModel.DoStrategy(FromRisk, AccountViewModel.Accounts, _calcParam, ref errorMsg, confirmList =>
                {
                    GetAfterNavRatio(AccountViewModel, confirmList, intqtytype, _calcParam);
                }, 0) && !string.IsNullOrWhiteSpace(errorMsg))
                {
                    Dispatcher.Invoke(new Action(() => Alert(errorMsg)), "DoOrder");
                    return;
                }
            }
            else
            {
                // At least one selected account must have a nonzero order quantity; the sign is
                // ignored.
                if (AccountViewModel.Accounts.Count(p => p.IsSelect && Math.Abs((int)p.OrderQty) > 0) <= 0)
                {
                    Alert("订单下单数量为0！");
                    return;
                }
                long selectAllQty = 0;
                int selectAccNum = 0;
                List<MultiRzrqOrderModel> orders = new List<MultiRzrqOrderModel>();
                // The split path passes every account, not only selected ones, and hands the
                // orders to riskModel.OrderConfirm instead of SendOrderInfo.
                if (SplitOrderParamModel.IsDoSplitOrder)
                {
                    List<OrderInfo> splitOrders = SplitOrderParamModel.GenerationMulitRzrqSplitOrder(ref selectAllQty, ref selectAccNum, DC.CommomDC.Ins.GetBizBatchNo(BizNoType.ORDER), AccountViewModel.Accounts.ToList(), _calcParam);
                    GetAfterNavRatio(AccountViewModel, splitOrders, intqtytype, _calcParam);
                    riskModel.OrderConfirm(splitOrders, AccountViewModel.Accounts.ToArray(), _calcParam, selectAllQty, FromRisk, configtype, false);
                }
                else
                {
                    // The plain path passes only selected accounts, and an empty result alerts and
                    // stops.
                    orders = Model.GenerationMutilRzRqOrder(ref selectAllQty, ref selectAccNum, DC.CommomDC.Ins.GetBizBatchNo(BizNoType.ORDER), AccountViewModel.Accounts.Where(p => p.IsSelect).ToList(), _calcParam);
                    if (orders.Count == 0)
                    {
                        Dispatcher.Invoke(new Action(() => Alert("没有可下单的账户！")), "DoOrder");
                        return;
                    }
                    GetAfterNavRatio(AccountViewModel, orders, intqtytype, _calcParam);
                    // Unless the order came from the trial, the confirm dialog is shown by default
                    // (befor_confirm defaults to true). In that case nothing is sent from this
                    // method.
                    if (!FromRisk && ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true))
                    {
                        var vm = new MultiRzrqOrderConfirmViewModel();
                        {
                            vm.StockCode = SelectedContractCode.StockCode;
                            vm.StockName = SelectedContractCode.StockName;
                            vm.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.ExchangeNo.ToString());
                        }
                        vm.ShowOrderInfoRsps(orders);
                        ShowDialog<MultiRzrqOrderConfirmView>(vm);
                    }
                    else
                    {

                        // Each order is inserted at a random index from 0 to Count, giving a
                        // random order of sending. Example: A goes at 0 giving [A], B at 0 giving
                        // [B,A], C at 2 giving [B,A,C].
                        sendOrderInfos = new List<MultiRzrqOrderModel>();
                        // The seed is the current tick count cast to int.
                        Random rd = new Random((int)(DateTime.Now.Ticks));
                        sendOrderInfos.Clear();
                        foreach (var item in orders)
                        {
                            sendOrderInfos.Insert(rd.Next(sendOrderInfos.Count + 1), item);
                        }
                        // Counters and the error text are reset before sending, because
                        // SendOrderInfo and its callbacks update them.
                        TotalSendCount = 0;
                        FailCount = 0;
                        SuccessCount = 0;
                        ErrorMsg = "";
                        SendOrderInfo(sendOrderInfos);
                    }
                }
            }
            // FromRisk is cleared on every path that reaches here. The early returns above skip
            // DoAfterOrder.
            FromRisk = false;
            base.DoAfterOrder();
        }
        private void SendOrderInfo(List<MultiRzrqOrderModel> sendOrderInfos)
        {
            // TotalSendCount and sendCompleted are set before any request goes out.
            TotalSendCount = sendOrderInfos.Count;
            sendCompleted = 0;
            foreach (var item in sendOrderInfos)
            {
                var opr = OperatorManager.Instance.GetOperatorInfo();
                string errorMsg = null;
                // Orders with the 融资买入 or 融券卖出 direction use the 4_138 request, and all other
                // directions use 4_130. Both requests are filled with the same fields.
                if (item.Order_dir == (int)WELVAVEX.Client.Contract.LDproto.RZRQDirection.融资买入 || item.Order_dir == (int)WELVAVEX.Client.Contract.LDproto.RZRQDirection.融券卖出)
                {
                    var reqFunctdsecuL4138dto = new ReqFunctdsecuL_4_138DTO(opr.CommonDTO);
                    reqFunctdsecuL4138dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunctdsecuL4138dto.CommonDTO.function_code);
                    reqFunctdsecuL4138dto.order_oper_way = "81";
                    reqFunctdsecuL4138dto.exch_group_no = item.Exch_group_No;
                    reqFunctdsecuL4138dto.asset_acco_no = item.AssetAccoNo;
                    reqFunctdsecuL4138dto.exch_no = item.Exchange_no;
                    reqFunctdsecuL4138dto.stock_code = item.StockCode;
                    reqFunctdsecuL4138dto.order_dir = item.Order_dir;
                    reqFunctdsecuL4138dto.order_qty = item.Order_qty;
                    reqFunctdsecuL4138dto.price_type = item.PriceType;
                    reqFunctdsecuL4138dto.order_price = item.Order_price;
                    reqFunctdsecuL4138dto.order_batch_no = item.OrderBatchNo;
                    reqFunctdsecuL4138dto.acco_concat_info = item.Acco_Concat_Info;
                    // SendId is attached as the request's string tag.
                    reqFunctdsecuL4138dto.StrTag = item.SendId.ToString();
                    // Each request is sent asynchronously with Instance_OnReceviedCallBack and a
                    // 5000 timeout. When AsyncSend returns false the order is counted as failed,
                    // marked with the message, added to ErrorMsg and logged.
                    if (!opr.TradeLogic.AsyncSend(reqFunctdsecuL4138dto, ref errorMsg, Instance_OnReceviedCallBack, 5000))
                    {
                        FailCount++;
                        item.OrderMsg = "融资融券订单下达失败" + errorMsg;
                        ErrorMsg += "融资融券订单下达失败" + errorMsg + Environment.NewLine;
                        LogHelper.Logger.Info("融资融券订单下达失败" + errorMsg);
                    }

                }

                else
                {
                    var reqFunctdsecuL4130dto = new ReqFunctdsecuL_4_130DTO(opr.CommonDTO);
                    reqFunctdsecuL4130dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunctdsecuL4130dto.CommonDTO.function_code);
                    reqFunctdsecuL4130dto.order_oper_way = "81";
                    reqFunctdsecuL4130dto.exch_group_no = item.Exch_group_No;
                    reqFunctdsecuL4130dto.asset_acco_no = item.AssetAccoNo;
                    reqFunctdsecuL4130dto.exch_no = item.Exchange_no;
                    reqFunctdsecuL4130dto.stock_code = item.StockCode;
                    reqFunctdsecuL4130dto.order_dir = item.Order_dir;
                    reqFunctdsecuL4130dto.order_qty = item.Order_qty;
                    reqFunctdsecuL4130dto.price_type = item.PriceType;
                    reqFunctdsecuL4130dto.order_price = item.Order_price;
                    reqFunctdsecuL4130dto.order_batch_no = item.OrderBatchNo;
                    reqFunctdsecuL4130dto.acco_concat_info = item.Acco_Concat_Info;
                    reqFunctdsecuL4130dto.StrTag = item.SendId.ToString();
                    if (!opr.TradeLogic.AsyncSend(reqFunctdsecuL4130dto, ref errorMsg, Instance_OnReceviedCallBack, 5000))
                    {
                        FailCount++;
                        item.OrderMsg = "融资融券订单下达失败" + errorMsg;
                        ErrorMsg += "融资融券订单下达失败" + errorMsg + Environment.NewLine;
                        LogHelper.Logger.Info("融资融券订单下达失败" + errorMsg);
                    }

                }
            }
            // Called once, after every request in the list has been issued.
            CheckSendCompleted();
        }
        private void ShowErrorMsg(string msg)
        {
            // BeginInvoke queues the message on the dispatcher without waiting, unlike the
            // Dispatcher.Invoke calls in DoOrder.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageLogCenter.Instance.AddErrorMessage(msg, 0, 0);
            }), "ShowErrorMsg");
        }

    }

}
