/*
 * Handles data-center events and user commands for a view model that places one margin-trading
 * order across many accounts at once. Incoming account, position, liability and available-margin
 * updates are matched to rows of Accounts by product number, exchange group number and asset
 * account number. Matched values are copied onto the row, and most handlers then call DoUpdateData
 * to refresh the derived figures. Two query-completion handlers each set one readiness flag
 * (REQ_CHASH_SECOND or REQ_POSITION). DoCalcAfterQuery starts DoChangeAsync only once both flags
 * are set and a code is selected. The commands open the parameter dialog, recalculate quantities,
 * and run a risk trial whose confirmation continues into DoOK.
 */
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradandQuery.ViewModel;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region

        /// <summary>
        /// 根据选择的证券持仓条目更新
        /// </summary>
        private void DoUpdateBySelectedPosition(DoubleClickStockPositionEventArgs args)
        {
            // Events raised for another client type are ignored. No work is done until an account
            // group is chosen, because account selection below depends on the Accounts rows.
            if (args == null || args.ClientType != ThisClientType)
            {
                return;
            }
            if (this.AccountGroupInfo == null)
            {
                return;
            }
            // The direction and quantity-type preset is applied only when the user has locked
            // neither of them. Selling is chosen first as the default, and the Dir branches then
            // override it. The quantity type switches to plain volume entry with 100 as the
            // starting volume.
            if (args.IsCheckByCode && !this.IsLockDir && !this.IsLockQtyType)
            {
                this.IsSelectSell = true;
                if (args.Dir == RzrqDir.Rzmr)
                {
                    IsHKHQChecked = true;
                    this.IsSelectBuy = true;
                }
                else if (args.Dir == RzrqDir.Rqmc)
                {
                    IsHKHQChecked = true;
                    this.IsSelectSell = true;
                }
                else if (args.Dir == RzrqDir.Md)
                {
                    this.IsCollateralSelectSell = true;
                }
                this.QtyTypeInfo = this.QtyTypeInfos.FirstOrDefault(p => p.Qty_type == (int)(QtyType.Volume));//比例下单
                this.Volume = 100;
            }
            // If the code is not found, SelectedContractCode keeps its previous value. The account
            // selection below then runs against that earlier code.
            var codeinfo = DC.CodeDC.Ins.FastFindFirst(args.StockCodeNo);
            if (codeinfo != null)
            {
                this.SelectedContractCode = codeinfo.CodeInfo;
            }
            if (this.SelectedContractCode != null)
            {
                foreach (var item in this.Accounts)
                {
                    // For a combined position, an account is ticked only if a combined position
                    // exists for it on the selected code. The match checks asset account, exchange
                    // group and product.
                    if (args.IsCombo)
                    {
                        if (DC.PosiDC.Ins.CombPosi.AllData().FirstOrDefault(p => p.Account.AssetAccount.No == item.AssetAccoNo && p.Account.ExchGroup.No == item.Exch_group_No
                            && p.codeNo == this.SelectedContractCode.CodeNo && p.Account.Product.No == item.Product_No) != null)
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
                        // This is the liability record for this account and code, if there is one.
                        // The Rzmr and Rqmc branches require both a record and a positive balance
                        // before ticking the account.
                        var rzrq = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo()
                             .FirstOrDefault(p => p.asset_acco_no == item.AssetAccoNo && p.exch_group_no == item.Exch_group_No && p.stock_code_no == this.SelectedContractCode.CodeNo && p.pd_no == item.Product_No);

                        if (args.Dir == RzrqDir.Rzmr)
                        {
                            if (item.MarginDebt > 0 && rzrq != null)
                            {
                                item.SetIsSelect(true);
                            }
                            else
                            {
                                item.SetIsSelect(false);
                            }
                        }
                        else if (args.Dir == RzrqDir.Rqmc)
                        {
                            if (item.FinancingLiabilities > 0 && rzrq != null)
                            {
                                item.SetIsSelect(true);
                            }
                            else
                            {
                                item.SetIsSelect(false);
                            }
                        }
                        else if (args.Dir == RzrqDir.Md)
                        {
                            // For the Md direction, an account is ticked only when it holds the
                            // stock as collateral, meaning a stock position whose InvestType is
                            // Mortgage. For any Dir value other than the three handled here, the
                            // account's selection is left as it was.
                            if (DC.PosiDC.Ins.StockPosi.AllData().FirstOrDefault(p => p.Account != null && p.Account.AssetAccount.No == item.AssetAccoNo && p.Account.ExchGroup.No == item.Exch_group_No
                            && p.codeNo == this.SelectedContractCode.CodeNo && p.Account.Product.No == item.Product_No && p.InvestType == (int)AfInvestType.Mortgage) != null)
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
                // The direction is applied again after the accounts are ticked, and then QtyCalc
                // recalculates order quantities for the new selection. Both steps are skipped
                // while the direction is locked.
                if (!this.IsLockDir)
                {
                    if (args.Dir == RzrqDir.Rzmr)
                    {
                        IsHKHQChecked = true;
                        this.IsSelectBuy = true;
                    }
                    else if (args.Dir == RzrqDir.Rqmc)
                    {
                        IsHKHQChecked = true;
                        this.IsSelectSell = true;
                    }
                    else if (args.Dir == RzrqDir.Md)
                    {
                        this.IsCollateralSelectSell = true;
                    }
                    QtyCalc();
                }
            }
        }

        /// <summary>
        /// An account update recalculates only when NAV or the margin command-available amount
        /// actually changed. Repeated identical pushes therefore cost nothing beyond the lookup.
        /// </summary>
        void InAccountDataCenter_OnAccountUpdated(AccountModel obj)
        {
            myDispatachInvoke(() =>
            {
                var account = Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                if (account != null)
                {
                    bool isNavUpdate = false;
                    if (account.NAV != obj.NAV)
                    {
                        account.NAV = obj.NAV;
                        isNavUpdate = true;
                    }
                    if (account.AvailableCommand != obj.MarginAvailableCommand)
                    {
                        account.AvailableCommand = obj.MarginAvailableCommand;
                        isNavUpdate = true;
                    }
                    if (isNavUpdate)
                    {
                        DoUpdateData();
                    }
                }
            });
        }

        void InStockTradingDataCenter_OnPositionRecevied(string arg1, List<StockPositionInfoModel> arg2)
        {
            // Position pushes only matter for the currently selected code, so nothing happens
            // until a code is chosen.
            if (selectedContractCode == null)
            {
                return;
            }
            if (arg2.Count > 0)
            {
                // One position that matches both a listed account and the selected stock code is
                // enough to trigger a single DoUpdateData. The loop stops at the first match
                // instead of refreshing once per position.
                myDispatachInvoke(() =>
                {
                    bool isCurrentCode = false;
                    foreach (var obj in arg2)
                    {
                        var account = Accounts.FirstOrDefault(p => p.Product_No == obj.Product_No && p.Exch_group_No == obj.Exch_group_No && p.AssetAccoNo == obj.AssetAccoNo && this.selectedContractCode.StockCode == obj.Stock_code);
                        if (account != null)
                        {
                            isCurrentCode = true;
                            break;
                        }
                    }
                    if (isCurrentCode)
                    {
                        DoUpdateData();
                    }
                });
            }
        }

        void InStockTradingDataCenter_OnPositionUpdated(StockPositionInfoModel obj)
        {
            if (SelectedContractCode == null)
            {
                return;
            }
            myDispatachInvoke(() =>
            {
                // The refresh runs only if the updated position belongs to a listed account and to
                // the selected stock code.
                var account = Accounts.FirstOrDefault(p => p.Product_No == obj.Product_No && p.Exch_group_No == obj.Exch_group_No && p.AssetAccoNo == obj.AssetAccoNo && this.selectedContractCode.StockCode == obj.Stock_code);
                if (account != null)
                {
                    DoUpdateData();
                }
            });
        }

        void InAccountDataCenter_OnAccountForQueryUpdated(ClientType clienttype, AccountModel obj, bool result, string errorinfo)
        {
            // Only successful results for this client type with a non-null account are dispatched.
            if (result)
            {
                if (clienttype == ThisClientType && obj != null)
                {
                    myDispatachInvoke(() =>
                    {
                        Account account = null;
                        account = this.Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                    });
                }
            }
        }

        void InStockTradingDataCenter_OnStockPositionForQueryUpdate(ClientType clienttype, StockPositionInfoModel obj, bool result, string errorinfo)
        {
            // Only successful results for this client type with a non-null position are
            // dispatched.
            if (result)
            {
                if (clienttype == ThisClientType && obj != null)
                {
                    myDispatachInvoke(() =>
                    {
                        var account = this.Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                    });
                }
            }
        }

        void InStockAccountDataCenter_OnAllAccountForQueryUpdated(ClientType clientType, List<AccountModel> ResultList, bool IsSuccess, string ReqInfo)
        {
            if (clientType != ThisClientType)
            {
                return;
            }
            if (clientType == ThisClientType && ResultList != null && IsSuccess)
            {
                // This is one of the two readiness flags that DoCalcAfterQuery waits for. It is
                // set before dispatching, so it is already set when DoCalcAfterQuery runs inside
                // the dispatched block.
                if (ReqInfo == ConfigCenter.RESULT_SECOND)
                {
                    this.REQ_CHASH_SECOND = true;
                }
                myDispatachInvoke(() =>
                {
                    bool isrefresh = false;
                    // Every result row is scanned, and any row matching a listed account causes
                    // one refresh. DoCalcAfterQuery is called whether or not any row matched.
                    foreach (var obj in ResultList)
                    {
                        var account = Accounts.FirstOrDefault(p => p.Exch_group_No == obj.Exch_group_No && p.Product_No == obj.Product_No && p.AssetAccoNo == obj.AssetAccoNo);
                        if (account != null)
                        {
                            isrefresh = true;
                        }
                    }
                    if (isrefresh)
                    {
                        DoUpdateData();
                    }

                    DoCalcAfterQuery();
                });
            }
        }

        void InStockTradingDataCenter_OnCalcStockPositionForQueryUpdate(ClientType clientType, List<StockPositionInfoModel> ResultList, bool IsSuccess, string ReqInfo)
        {
            myDispatachInvoke(() =>
            {
                if (SelectedContractCode == null)
                {
                    return;
                }
                if (clientType == ThisClientType && IsSuccess)
                {
                    // Each successful response increments the counter. The position flag is raised
                    // once the count reaches twice the number of queries sent. For example, with
                    // QuerySendCount 3, REQ_POSITION becomes true on the sixth successful
                    // response. Failed responses never count, so the flag is not raised while any
                    // of them fails.
                    this.CalcAccountCount++;
                    if (CalcAccountCount >= this.QuerySendCount * 2)//两个请求一起发送的
                    {
                        this.REQ_POSITION = true;
                        DoCalcAfterQuery();
                    }
                }
            });
        }

        void AvailableMarginHelper_AvailableMarginUpdate(List<RzrqAvailableMarginChange> obj)
        {
            // Each change is applied to its matching account row. Changes for accounts not in the
            // list are skipped. DoUpdateData runs once after the whole batch, even if no row
            // matched.
            foreach (var item in obj)
            {
                var account = this.Accounts.FirstOrDefault(o => o.Product_No == item.Product_No && o.AssetAccoNo == item.AssetAccoNo && o.Exch_group_No == item.Exch_group_No);
                if (account != null)
                {
                    account.FreeMargin = item.CommandAvailable;
                    account.AssetAccoFreeMargin = item.AssetAccoCommandAvailable;
                    account.MaintainingGuaranteeRatio = item.KeepGuaranteeRatio;
                }
            }
            DoUpdateData();
        }

        private void DoCalcAfterQuery()
        {
            // The recalculation waits for both the cash query and the position query, plus a
            // selected code. The two flags are set by separate handlers, so the order in which the
            // replies arrive does not matter. Whichever handler finishes last triggers the
            // recalculation.
            if (this.REQ_CHASH_SECOND && this.REQ_POSITION && this.SelectedContractCode != null)
            {
                DoChangeAsync(null, true, false, false);
                return;
            }
        }


        /// <summary>
        /// 融资融券负债信息查询
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoRecevied(List<RzrqPosiLiabilityInfoModel> obj)
        {
            foreach (var item in obj)
            {
                this.UpdateRzrqPosiLiabilityInfo(item);
            }
        }

        /// <summary>
        /// 融资融券负债信息更新
        /// </summary>
        /// <param name="obj"></param>
        void InStockTradingDataCenter_OnRzrqPosiLiabilityInfoUpdate(RzrqPosiLiabilityInfoModel obj)
        {
            if (obj != null)
            {
                this.UpdateRzrqPosiLiabilityInfo(obj);
            }
        }

        /// <summary>
        /// The account row is found by asset account, exchange group and product number. Liability
        /// records for accounts outside the list are ignored.
        /// </summary>
        private void UpdateRzrqPosiLiabilityInfo(RzrqPosiLiabilityInfoModel item)
        {
            var info = this.Accounts.FirstOrDefault(o => o.AssetAccoNo == item.asset_acco_no && o.Exch_group_No == item.exch_group_no && o.Product_No == item.pd_no);
            if (info != null)
            {
                if (item.debt_type == 1)
                {
                    // For debt type 1, the value is not taken from the incoming record. It is
                    // recomputed as the sum of fina_comm_can_return over all debt-type-1 records
                    // stored for this account, then floored at zero. For example, records of 500
                    // and -800 sum to -300, which becomes 0.
                    info.FinancingLiabilities = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetRzrqPosiLiabilityInfo()
                        .Where(o => o.debt_type == 1 && o.asset_acco_no == info.AssetAccoNo && o.pd_no == info.Product_No && o.exch_group_no == info.Exch_group_No)
                       .Sum(p => p.fina_comm_can_return);
                    info.FinancingLiabilities = info.FinancingLiabilities < 0 ? 0 : info.FinancingLiabilities;
                }
                else
                {
                    // Any other debt type is per security. It updates MarginDebt only when the
                    // record's exchange, code number and stock code all match the selected code.
                    // Records for other securities leave the value unchanged.
                    if (this.SelectedContractCode != null && this.SelectedContractCode.ExchangeNo == item.exch_no
                            && this.SelectedContractCode.CodeNo == item.stock_code_no && this.SelectedContractCode.StockCode == item.stock_code)
                    {
                        info.MarginDebt = item.loan_comm_can_return;
                    }
                }
            }
        }


        private void ProductAssetChangeDataChanged(DataChangedEventArgs<ProductAssetChangeData> accountChangeData)
        {
            // The work is queued on WorkDispatcher at normal priority, and the null checks are
            // made inside the queued action.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(WorkDispatcher.WorkDispatcherPriority.Nomral, () =>
            {
                if (Accounts == null || accountChangeData == null || accountChangeData.Datas == null)
                {
                    return;
                }
                foreach (var account in Accounts)
                {
                    // The event data only tells which products changed. The displayed description
                    // is fetched again from ProductAssetChangeDC for each affected product.
                    var changeinfo = accountChangeData.Datas.FirstOrDefault(p => p.ProductNo == account.Product_No);
                    if (changeinfo != null)
                    {
                        account.AssetChange = DC.ProductAssetChangeDC.Ins.GetChangeDescByProductNo(account.Product_No);
                    }
                }
            });
        }

        private void ProductDataChanged(DataChangedEventArgs<ProductData> productData)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(WorkDispatcher.WorkDispatcherPriority.Nomral, () =>
            {
                if (Accounts == null || productData == null || productData.Datas == null)
                {
                    return;
                }
                foreach (var account in Accounts)
                {
                    // This is the same refresh as for asset changes, but it is keyed by the
                    // product data's No. The text still comes from ProductAssetChangeDC, not from
                    // the product data.
                    var changeinfo = productData.Datas.FirstOrDefault(p => p.No == account.Product_No);
                    if (changeinfo != null)
                    {
                        account.AssetChange = DC.ProductAssetChangeDC.Ins.GetChangeDescByProductNo(account.Product_No);
                    }
                }
            });
        }

        #endregion


        #region 命令
        public ICommand SetParamCommand
        {
            get
            {
                // The command is created on first access and then reused. The same lazy pattern is
                // used for the other commands below.
                if (setParamCommand == null)
                {
                    setParamCommand = new DelegateCommand(DoSetParam);
                }
                return setParamCommand;
            }
        }

        private void DoSetParam()
        {
            RzrqMultCommandParamDlgViewModel viewModel = new RzrqMultCommandParamDlgViewModel();
            bool? result = this.ShowDialog<RzrqMultCommandParamDlgView>(viewModel);
            // Settings are reloaded from the configuration store only when the dialog returns
            // true. A cancelled dialog leaves the current settings in place.
            if (result != null && result == true)
            {
                this.st.BuyPriceType = ConfigCenter.Instance.GetConfigInt(this.configtype, "buy_price_type", 0);
                this.st.SellPriceType = ConfigCenter.Instance.GetConfigInt(this.configtype, "sell_price_type", 0);
                this.st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(this.configtype, "IsAllSelected", true);
                this.st.ContiAutoCalc = ConfigCenter.Instance.GetConfigBool(this.configtype, "ContiIsAutoCalc", false);

                this.InitKJParam();

                // The stored link_hold setting wins, and the current LinkHold value is used only
                // as the fallback.
                this.LinkHold = ConfigCenter.Instance.GetConfigBool(this.configtype, "link_hold", this.LinkHold);
                if (this.LinkHold)
                {
                    // When linking is on, the currently ticked accounts are sent to
                    // LinkHoldAccountDataCenter and then published to subscribers, marked as
                    // coming from this command window.
                    var obj = new SelectRzrqAccountEventArgs();
                    obj.AccountInfo = new List<AccountBaseInfo>();
                    foreach (var item in Accounts.Where(p => p.IsSelect))
                    {
                        var acc = new AccountBaseInfo() { AssetAccoNo = item.AssetAccoNo, Exch_group_No = item.Exch_group_No, Product_No = item.Product_No };
                        obj.AccountInfo.Add(acc);
                    }
                    obj.ISCommand = true;          
                    LinkHoldAccountDataCenter.Instance.InitRzrq(obj, true);
                    EventAggregator.GetEvent<PubSubEvent<SelectRzrqAccountEventArgs>>().Publish(obj);
                }
                else
                {
                    // When linking is off, an event with no account list is published, flagged
                    // IsNotLinkHold so that subscribers can drop the link.
                    var obj = new SelectRzrqAccountEventArgs();
                    obj.ISCommand = true;
                    obj.IsNotLinkHold = true;
                    EventAggregator.GetEvent<PubSubEvent<SelectRzrqAccountEventArgs>>().Publish(obj);
                }
            }
        }
        #endregion

        #region 数量计算Query
        public ICommand QtyCalcCommand
        {
            get
            {
                if (qtyCalcCommand == null)
                {
                    qtyCalcCommand = new DelegateCommand(QtyCalc);
                }
                return qtyCalcCommand;
            }
        }

        /// <summary>
        /// This is the same recalculation call that DoCalcAfterQuery makes once both queries have
        /// answered.
        /// </summary>
        private void QtyCalc()
        {
            DoChangeAsync(null, true, false, false);
        }

        #endregion

        #region 风控试算
        /// <summary>
        /// The return value is inverted: true means validation failed and an alert has already been
        /// shown. Callers return when it is true.
        /// </summary>
        public bool ValidateControl()
        {
            if (SelectedContractCode == null)
            {
                this.Alert("请先选择一个代码！");
                return true;
            }
            if (AccountGroupInfo == null)
            {
                this.Alert("请先选择账户组！");
                return true;
            }

            return false;
        }

        public ICommand RiskCalcCommand
        {
            get
            {
                if (riskCalcCommand == null)
                {
                    riskCalcCommand = new DelegateCommand(DoRiskCalc);
                }
                return riskCalcCommand;
            }
        }

        public void DoRiskCalc()
        {
            if (this.ValidateControl())
            {
                return;
            }

            // This check applies only when commands require a trader and none is chosen. Outside
            // the PB system that is always an error. On the PB system it is an error only if some
            // ticked account with a non-zero quantity has a product workflow type other than 4. A
            // product with no workflow record counts as type 4, so it passes.
            if (ConfigDataCenter.IsCommandNeedTrader && OperatorInfo == null)
            {
                if (!ConfigDataCenter.IsPBSystem)
                {
                    this.Alert("请选择交易员！");
                    return;
                }
                foreach (var item in Accounts.Where(p => p.IsSelect && Math.Abs((int)(p.OrderQty.Value)) > 0))
                {
                    if (item.IsSelect && (DataToNoMap.Instance.GetProductWorkFlowByNo(item.Product_No)?.workflow_type ?? 4) != 4)
                    {
                        this.Alert("请选择交易员！");
                        return;
                    }
                }
            }


            // At least one ticked account with a positive quantity is required. Accounts with zero
            // or negative quantity are left out of the trial.
            if (Accounts.Where(p => p.IsSelect && p.OrderQty > 0).Count() <= 0)
            {
                this.Alert("试算数量为0！");
                return;
            }

            List<RiskCalcModel> riskcalcmodels = new List<RiskCalcModel>();
            int qty = 0;
            // One batch number is taken for the whole multi-account trial, so all models share it.
            int bizno = CommomDC.Ins.GetBizBatchNo(BizNoType.MultiRzrqCommand);//批量订单统一使用统一编号

            foreach (var item in this.Accounts.Where(p => p.IsSelect && p.OrderQty > 0))
            {
                RiskCalcModel model = new RiskCalcModel();

                model.OperatorID = item.OperatorID;
                model.Product_No = item.Product_No;
                model.Exch_group_No = item.Exch_group_No;

                model.Product_Name = item.Product_Name;
                model.Exch_group_name = item.ExchGroupName;
                model.StockCode = selectedContractCode.StockCode;
                model.StockName = selectedContractCode.StockName;
                model.Exchange_no = SelectedContractCode.ExchangeNo;
                model.StockType = SelectedContractCode.StockType;

                // The stock account is the account's trade code on the selected code's exchange.
                // If there is none, StockAccount is left unset.
                var stockaccount = item.TradeCodes.FirstOrDefault(p => p.Exchange_no == selectedContractCode.ExchangeNo);
                if (stockaccount != null)
                {
                    model.StockAccount = stockaccount.StockAccount;
                };
                model.AssetAccoNo = item.AssetAccoNo;
                
                model.Direction = item.Direction;
                model.LimitPrice = Price.Value;
                model.LimitActualPrice = Price.Value;
                model.PriceType = (int)Is_Syetem_PriceType.MarketPrice_LimitPrice;
                model.OrderQty = (int)item.OrderQty.Value;
                model.OrderAmt = item.OrderAmt;

                model.CurrencyType = "CNY";

                model.Trig_Stage_Type = (int)Trig_Stage_Type.Pending;

                // The total quantity across accounts feeds the summary shown in the risk dialog.
                qty += (int)item.OrderQty.Value;

                riskcalcmodels.Add(model);
            }

            // The per-account post-trade NAV ratio figure is computed from the built models and
            // passed into the risk view model.
            var isCountRz = GetAfterNavRatio(this.Accounts, riskcalcmodels);
            this.riskCalcViewModel = new TradingInfo.MultiRiskCalcViewModel(this.configtype);
            this.riskCalcViewModel.OrderPrice = this.Price.ToString();
            this.riskCalcViewModel.StockCode = this.selectedContractCode.StockCode;
            this.riskCalcViewModel.StockName = this.selectedContractCode.StockName;
            this.riskCalcViewModel.OrderQty = qty.ToString();
            // The summary amount is the price times the total quantity. For example, a price of
            // 10.5 with accounts ordering 100 and 200 gives 10.5 × 300 = 3150.
            this.riskCalcViewModel.OrderAmt = (this.Price.Value * qty).ToString();
            this.riskCalcViewModel.ShowCommandInfoRsps(riskcalcmodels,0, 0, bizno, (int)WELVAVEX.Client.Commom.Enums.ProductRealKindEnum.MultCombing, true, isCountRz);
            // Confirming the risk dialog places the order. fromrisk is set before DoOK is called,
            // which marks the order as coming from this trial path. A new empty object is passed
            // as the command parameter.
            if (this.ShowDialog<global::TradeBase.MultiRiskCalcView>(this.riskCalcViewModel) == true)
            {
                object tb = new object();
                this.fromrisk = true;
                this.DoOK(tb);
            }
        }
        #endregion

        #region 确定
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // Unlike the other commands, this one uses the Telerik DelegateCommand, which
                    // passes the command parameter to DoOK.
                    okCommand = new Telerik.Windows.Controls.DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }
        #endregion
      
    }

}
