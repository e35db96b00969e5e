/*
 * Drives a window that sends one command per account and follows up on the results. The two grid
 * commands work on the grid handed over in SetRadGridView. Each order reply updates its row and a
 * success or failure counter, and CheckSendCompleted runs the batch wrap-up once the counters
 * reach TotalCount. Quotation callbacks refresh the price fields and, once per subscription, set
 * the default order price from configuration. The rest estimates post-order holding-to-asset
 * ratios for accounts, and loads account groups by sending one detail request per group, then
 * sorts the list when every reply has come back.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.DC;
using NewDialogViewModel = WELVAVEX.Client.TradingInfo.NewDialogViewModel;

namespace WELVAVEX.Client.Rzrq
{
    public partial class MultiRzrqCommandViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// 导出列
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            // The command is created on first read and the same instance is returned afterwards.
            get { return customColumnsCommand ?? (customColumnsCommand = new DelegateCommand(DoCustomColumn)); }
        }

        private void DoCustomColumn()
        {
            // The dialog is keyed by the view's type name, the same key SetRadGridView passes to
            // GridFieldManager.InitGridField, so column settings are saved and loaded under one
            // name.
            GridParamDlgViewModel dlg = new GridParamDlgViewModel(typeof(MultiRzrqCommandView).Name, gridView);
            this.ShowDialog<GridParamDlgView>(dlg);
        }

        public ICommand ExportDataCommand
        {
            get
            {
                // Created lazily on first access, like CustomColumnsCommand.
                return _exportDataCommand ?? (_exportDataCommand = new DelegateCommand(ExportData));
            }
        }

        /// <summary>
        /// Exports whatever grid SetRadGridView last stored in gridView.
        /// </summary>
        private void ExportData()
        {
            (new GridViewExportHelper()).Export(gridView, this);
        }
        public void SetRadGridView(RadGridView grid)
        {
            // gridView must be set here before DoCustomColumn or ExportData run, because both pass
            // it on.
            this.gridView = grid;

            // Column layout is applied to the grid before SubViewingInfos is called.
            GridFieldManager.InitGridField(typeof(MultiRzrqCommandView).Name, gridView);
            SubViewingInfos();
        }

        private void ShowErrorMsg(string msg)
        {
            // BeginInvoke posts the message to the UI thread without waiting, so callers on reply
            // threads are not blocked.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageLogCenter.Instance.AddErrorMessage(msg, 0, 0, null, null, false);
            }));
        }
        /// <summary>
        /// Called once per sent order reply. The handler unsubscribes first so the same request
        /// cannot be counted twice.
        /// </summary>
        void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                // The request's StrTag carries the row's SendId as text, which is how a reply
                // finds its row in _sendOrderInfos.
                MultiRzrqCommandModel info = _sendOrderInfos.FirstOrDefault(x => x.SendId.ToString() == req.StrTag);
                info.ReturnFlag = true;
                info.CommandMsg = info.NeedSend ? "指令下达成功" : "风控授权指令下达成功";     //指令返回下达状态--正常指令为指令下达成功,风控授权为风控授权指令下达成功
                this.SucessCount++;
            }
            else
            {
                MultiRzrqCommandModel info = _sendOrderInfos.FirstOrDefault(x => x.SendId.ToString() == req.StrTag);
                info.ReturnFlag = false;
                info.CommandMsg = req.ErrorInfo;
                ShowErrorMsg(req.ErrorInfo);

                this.FailCount++;

                // Each failure adds one line to ErrorMsg, and CheckSendCompleted shows the whole
                // text in a single alert at the end.
                ErrorMsg += "融资融券指令下达失败" + req.ErrorInfo + Environment.NewLine;
                LogHelper.Logger.Info("融资融券指令下达失败" + req.ErrorInfo);
            }
            // Every reply, successful or not, ends here so the batch wrap-up can run once the last
            // count arrives.
            CheckSendCompleted();
        }

        /// <summary>
        /// 0 until the wrap-up has run for a batch. Interlocked.Exchange sets it to 1 and returns
        /// the old value, so only one caller gets past the guard even when replies arrive on
        /// several threads.
        /// </summary>
        private int sendCompleted;
        /// <summary>
        /// Runs the completion steps once, after every request has either failed at once or replied.
        /// </summary>
        private void CheckSendCompleted()
        {
            // The counts are tested first, so the flag is only flipped once they match. With
            // TotalCount 3, the second reply sees 2 != 3 and returns without touching
            // sendCompleted.
            if (FailCount + SucessCount != TotalCount || System.Threading.Interlocked.Exchange(ref sendCompleted, 1) == 1)
            {
                return;
            }
            // The combined alert is shown only once every item is counted, and only if something
            // failed. With three orders, two successes and one failure, it fires when 2 + 1 equals
            // TotalCount.
            if (FailCount > 0 && TotalCount == (SucessCount + FailCount))
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Alert(ErrorMsg);
                }));
            }
            // Everything below runs once per batch, when the success and failure counts first add
            // up to TotalCount, send failures included. If a reply never arrives, none of it runs.
            if (FailCount + SucessCount == TotalCount)
            {
                // The feedback summary dialog shows by default; it is skipped only when
                // after_confirm is configured false.
                if (ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true))
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        NewDialogViewModel.LDStockCommandSumHintViewModel vm = new NewDialogViewModel.LDStockCommandSumHintViewModel();
                        vm.Header = "指令下达反馈";
                        vm.ShowCommandInfos(_sendOrderInfos, SucessCount, FailCount);
                        this.ShowDialog<LDStockCommandSumHintView>(vm);
                    }));
                }
                // j counts how many of the three clean options are switched on. Automatic
                // recalculation runs only when none of them is on.
                int j = 0;
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false))
                {
                    j++;
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false))
                {
                    j++;
                }
                if (ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", false))
                {
                    j++;
                }
                // Dispatcher.Invoke is synchronous, so every account's OrderQty is back to 0 on
                // the UI thread before the recalculation below starts.
                foreach (Account tradeInfo in Accounts)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        tradeInfo.OrderQty = 0;
                    }));
                }
                if (j == 0 && st.ContiAutoCalc)
                {
                    // Counters and request flags are reset before the cash and position queries go
                    // out, so their replies are counted from zero.
                    AutoCalcAfterSendInit();
                    //查询资金情况
                    AccountDataCenterManager.Instance.InStockAccountDataCenter.ReqMulitSecuCash(ThisClientType);
                    myDispatachInvoke(new Action(() =>
                    {
                        // One position query is sent per selected account, and QuerySendCount
                        // tracks them. With three selected accounts, it ends at 3.
                        foreach (var i in Accounts.Where(p => p.IsSelect))
                        {
                            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPositionAffterOrder(ThisClientType, SelectedContractCode, i.Exch_group_No, i.Product_No);
                            QuerySendCount++;
                        }
                    }));
                }

                // The command summary query runs whether or not recalculation took place.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
            }
        }

        /// <summary>
        /// Clears both request flags and both counters used by the follow-up queries after a send.
        /// </summary>
        private void AutoCalcAfterSendInit()
        {
            REQ_CHASH_SECOND = false;
            REQ_POSITION = false;
            CalcAccountCount = 0;
            QuerySendCount = 0;
        }

        public void ReqLastQuotation()
        {
            // autoPrice makes the next quotation fill Price from configuration. The price fields
            // are zeroed so stale values of a previous contract are not shown.
            this.autoPrice = true;
            LastPrice = 0;
            RealTimeData = null;
            Price = 0;
            if (this.SelectedContractCode != null)
            {
                // Resubscribes with this object as the IQuotaCallBack, so quotations for the
                // selected contract come back through OnQuotationRecevied.
                QuotationDataCenter.Instance.ResetSubQuotation(this.SelectedContractCode.CodeNo, this.SelectedContractCode.ExchangeNo, this.SelectedContractCode.StockCode, this);
            }
        }

        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null)
            {
                return;
            }
            // UpdateQuotation reads the selected contract's code and name, so data is ignored
            // while no contract is selected.
            if (this.SelectedContractCode == null)
            {
                return;
            }
            UpdateQuotation(obj.stockData, obj.Code, obj.ExchangeNo);
        }
        private void UpdateQuotation(StockLevelRealTimeData marketData, string StockCode, int ExchangeNo)
        {
            PriceDecimal = marketData.Decimal;
            // The price step is derived from the number of price decimals in the quotation.
            PriceStepValue = ContractCodeCenter.GetStockStep(PriceDecimal);
            RealTimeData = new StockRealTime(SelectedContractCode.CodeNo, SelectedContractCode.StockName, marketData, null, 0, null);
            LastPrice = RealTimeData.LastPrice;
            // A last price below 1e-6 counts as no trade and falls back to the previous close. For
            // example, LastPrice 0 with PrevClose 10.5 gives 10.5.
            if (LastPrice < .000001)
            {
                LastPrice = RealTimeData.PrevClose;
            }
            UpPrice = RealTimeData.UpperLimitPrice;
            DownPrice = RealTimeData.LowerLimitPrice;

            foreach (var acc in Accounts)
            {
                // Every account gets the same last-or-previous-close price used for its own
                // calculations.
                acc.Last_Price = RealTimeData.LastPrice < .000001 ? RealTimeData.PrevClose : RealTimeData.LastPrice;
            }

            // autoPrice is true only after ReqLastQuotation, so the configured default price is
            // applied to the first quotation only. Later ticks leave a price the user has edited
            // alone.
            if (autoPrice)
            {
                UpdatePriceByConfig();
                autoPrice = false;
            }
        }

        private void UpdatePriceByConfig()
        {
            #region 修改默认买卖方式

            // The buy and sell price types are re-read from configuration each time and stored in
            // st, then the price is picked by the selected side.
            this.st.BuyPriceType = ConfigCenter.Instance.GetConfigInt(configtype, "buy_price_type", 0);
            this.st.SellPriceType = ConfigCenter.Instance.GetConfigInt(configtype, "sell_price_type", 0);

            double tempPrice = 0;

            if (RealTimeData == null)
            {
                tempPrice = 0;
            }
            else if (IsSelectBuy || IsCollateralSelectBuy)
            {
                // Type 0 takes the last price, type 1 gives 0, and type 2 or any other value takes
                // GetLimitMaxPrice.
                switch (st.BuyPriceType)
                {
                    case 0:
                        tempPrice = RealTimeData.LastPrice;
                        break;
                    case 1:
                        tempPrice = 0;
                        break;
                    case 2:
                        tempPrice = ContractCodeCenter.GetLimitMaxPrice(RealTimeData);
                        break;
                    default:
                        tempPrice = ContractCodeCenter.GetLimitMaxPrice(RealTimeData);
                        break;
                }

            }
            else if (IsSelectSell || IsCollateralSelectSell)
            {
                // Mirrors the buy side, with GetLimitMinPrice used for type 2 and any other value.
                switch (st.SellPriceType)
                {
                    case 0:
                        tempPrice = RealTimeData.LastPrice;
                        break;
                    case 1:
                        tempPrice = 0;
                        break;
                    case 2:
                        tempPrice = ContractCodeCenter.GetLimitMinPrice(RealTimeData);
                        break;
                    default:
                        tempPrice = ContractCodeCenter.GetLimitMinPrice(RealTimeData);
                        break;
                }
            }
            else
            {
                // With no side selected, the raw last price is used, without the previous-close
                // fallback applied to LastPrice.
                tempPrice = RealTimeData.LastPrice;
            }

            Price = tempPrice;
            #endregion
        }


        #region 账户设置
        /// <summary>
        /// Fills After_Hold_nav_ratio for every risk row and returns true once any row has been
        /// processed. It returns false for a null or empty list. Each calculation is wrapped in
        /// try/catch, so an error on one row leaves that row's ratio unchanged and moves on.
        /// </summary>
        public bool GetAfterNavRatio(ObservableCollection<Account> accountViewModel, List<RiskCalcModel> riskList)
        {
            if (riskList == null || riskList.Count <= 0)
            {
                return false;
            }

            bool res = false;
            for (int i = 0; i < riskList.Count; i++)
            {
                // A row is matched to its account on product, asset property and exchange group,
                // while the position is looked up by product, asset account, exchange group and the
                // selected contract.
                var account = accountViewModel.FirstOrDefault(p => p.Product_No == riskList[i].Product_No && p.AssetProp_No == riskList[i].AssetProp_No && p.Exch_group_No == riskList[i].Exch_group_No);
                // The position is looked up for the selected contract within the matched account's
                // product, asset account and exchange group.
                StockPositionInfoModel stockPositionInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo()
                   .FirstOrDefault(p =>
                       p.StockCodeNo == this.SelectedContractCode.CodeNo
                       && p.Exchange_no == this.SelectedContractCode.ExchangeNo
                       && p.Stock_code == this.SelectedContractCode.StockCode
                       && p.Product_No == account.Product_No
                       && p.AssetAccoNo == account.AssetAccoNo
                       && p.Exch_group_No == account.Exch_group_No
                       );
                //LD数据质量较差，价格避免错误数据，用实时行情进行计算，早盘市值总是0(异步)
                try
                {
                    if (stockPositionInfo != null)
                    {
                        // The holding value is recomputed from the quotation and the exchange rate
                        // and written back onto the position object from the data center. For
                        // example, 1000 shares × 12.5 × rate 1 gives 12500.
                        stockPositionInfo.Holding_amt_RMB = stockPositionInfo.CurrentQty * LastPrice * HKRateDC.Ins.GetRate(new AccountKey(stockPositionInfo.Product_No, stockPositionInfo.AssetAccoNo, stockPositionInfo.Exch_group_No),
                            stockPositionInfo.Exchange_no, 0, stockPositionInfo.CurrencyType);
                    }
                }
                catch { }
                // For the listed direction codes, the row's order quantity is added to the
                // holding. Any other direction passes 0, so the ratio reflects the current holding
                // only. The result is scaled by 100.
                if (new int[] { 5, 1001, 1, 7, 1002, 2 }.Contains(account.Direction))
                {
                    try
                    {
                        riskList[i].After_Hold_nav_ratio = getAfterNavRatio(account, stockPositionInfo, QtyTypeInfo.Qty_type, LastPrice, (long)riskList[i].OrderQty, 1) * 100;
                    }
                    catch { }

                }
                else
                {
                    try
                    {
                        riskList[i].After_Hold_nav_ratio = getAfterNavRatio(account, stockPositionInfo, QtyTypeInfo.Qty_type, LastPrice, 0, 1) * 100; ;
                    }
                    catch { }
                }
                res = true;
            }

            return res;
        }
        /// <summary>
        /// Single-command version of the method above. It uses the command's Command_qty in place
        /// of a risk row's OrderQty and writes into the command.
        /// </summary>
        public void GetAfterNavRatio(Account account, MultiRzrqCommandModel command)
        {
            if (command == null)
            {
                return;
            }

            StockPositionInfoModel stockPositionInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(p =>
                p.StockCodeNo == this.SelectedContractCode.CodeNo
                && p.Exch_group_No == account.Exch_group_No
                && p.Product_No == account.Product_No
                && p.AssetAccoNo == account.AssetAccoNo
                && p.Exchange_no == this.SelectedContractCode.ExchangeNo
                && p.Stock_code == this.SelectedContractCode.StockCode);
            if (stockPositionInfo != null)
            {
                try
                {
                    stockPositionInfo.Holding_amt_RMB = stockPositionInfo.CurrentQty * LastPrice * HKRateDC.Ins.GetRate(new AccountKey(stockPositionInfo.Product_No, stockPositionInfo.AssetAccoNo, stockPositionInfo.Exch_group_No),
                        stockPositionInfo.Exchange_no, 0, stockPositionInfo.CurrencyType);
                }
                catch { }
            }

            if (new int[] { 5, 1001, 1, 7, 1002, 2 }.Contains(account.Direction))
            {
                try
                {
                    command.After_Hold_nav_ratio = getAfterNavRatio(account, stockPositionInfo, QtyTypeInfo.Qty_type, LastPrice, (long)command.Command_qty, 1) * 100;
                }
                catch { }

            }
            else
            {
                try
                {
                    command.After_Hold_nav_ratio = getAfterNavRatio(account, stockPositionInfo, QtyTypeInfo.Qty_type, LastPrice, 0, 1) * 100; ;
                }
                catch { }
            }
        }


        /// <summary>
        /// Returns (holding value + sign × orderqty × lastprice × rate) / capital base. The sign is
        /// +1 for PositiveDir, -1 for NegativeDir and 0 otherwise. For example, a holding of 12500
        /// plus 500 × 12.5 gives 18750; with NAV 1,000,000 the result is 0.01875, which callers
        /// turn into 1.875.
        /// </summary>
        private double getAfterNavRatio(Account accountInfo, StockPositionInfoModel stockPositionInfo, int qtytype, double lastprice, long orderqty = 0, double rate = 1)
        {

            if (accountInfo == null)
            {
                return 0;
            }
            // Account figures come from the first AccountDC entry for the product, asset account
            // and exchange group key.
            AccountInfo info = new AccountInfo(AccountDC.Ins.FastFindFirst(new AccountKey(accountInfo.Product_No, accountInfo.AssetAccoNo, accountInfo.Exch_group_No)));

            double dbrs2 = 0;
            int operatorFlag = DirectionConst.PositiveDir.Contains(accountInfo.Direction) ? 1
                    : (DirectionConst.NegativeDir.Contains(accountInfo.Direction) ? -1 : 0);
            // A NAV below 1e-7 gives 0 for every qtytype, even when another capital base would be
            // used.
            if (info.NAV < 0.0000001)
            {
                dbrs2 = 0;
            }
            else
            {
                double CapitalReq = info.NAV;
                // qtytype chooses the capital base. Values not listed keep NAV, and case 28
                // divides the account's free margin by MarginLevelValue.
                switch (qtytype)
                {
                    case 8:
                        {
                            CapitalReq = info.BeginNAV;
                            break;
                        }
                    case 9:
                        {
                            CapitalReq = info.BeginEvaluNAVAsset;
                            break;
                        }
                    case 10:
                        {
                            CapitalReq = info.ProductBeginEvaluNAVAsset;
                            break;
                        }
                    case 28:
                        {
                            CapitalReq = accountInfo.FreeMargin / MarginLevelValue(accountInfo);
                            break;
                        }
                    case 17:
                        {
                            CapitalReq = info.AllAsset;
                            break;
                        }
                    case 11:
                        {
                            CapitalReq = info.ProductNAV;
                            break;
                        }
                    case 19:
                        {
                            CapitalReq = info.PdAllAsset;
                            break;
                        }
                }
                if (stockPositionInfo != null)
                {
                    // A zero capital base yields 0 instead of dividing.
                    dbrs2 = CapitalReq == 0 ? 0 : (stockPositionInfo.Holding_amt_RMB + operatorFlag * orderqty * lastprice * rate) / CapitalReq;
                }
                else
                {
                    // Without a position, only the order amount is used, and operatorFlag is not
                    // applied to it.
                    dbrs2 = CapitalReq == 0 ? 0 : orderqty * lastprice * rate / CapitalReq;
                }
            }


            // Negative results and values below 1e-7 are clamped to 0. For example, selling more
            // than is held gives a negative ratio, which becomes 0.
            if (dbrs2 < 0.0000001)
            {
                dbrs2 = 0;
            }

            return dbrs2;
        }

        private void InitAccountGroups()
        {
            // Once isLoaded is set, the groups are not rebuilt.
            if (isLoaded)
            {
                return;
            }

            // The existing collection is cleared and reused, or created on first call, before
            // GetUnitGroupInfos refills it.
            if (AccountGroupInfos != null)
            {
                AccountGroupInfos.Clear();
            }
            else
            {
                AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();
            }
            GetUnitGroupInfos();
        }
        private void GetUnitGroupInfos()
        {
            List<UnitGroupModel> infos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetUnitInfos();
            // InitAccountSum is the number of type-3 groups, each of which sends one detail
            // request. Reqc_OnReceviedCallBack finishes once that many successful replies have
            // come back.
            InitAccountSum = (infos.Where(p => p.pd_account_group_type == 3)).Count();
            if (infos != null && infos.Count > 0)
            {
                Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                // Looks for type-0 groups owned by the current operator, whose OperatorAccount is
                // parsed as an integer. If there are none, a catch-all entry is added first.
                IEnumerable<UnitGroupModel> dd = infos.Where(p => p.pd_account_group_type == 0 && p.opor_no == int.Parse(operatorInfo.OperatorAccount));
                if (dd == null || dd.Count() == 0)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        AccountGroupInfos.Add(new AccountGroupInfoModel()
                        {
                            OperatorID = 0,
                            GroupID = 0,
                            AccountGroupName = "全部账号",
                            Productname = "全部账户"
                        });
                        // After every add, the selection is restored by the name saved in
                        // st.AccountGroupName, falling back to the first entry, so a selection
                        // exists while the list is still filling.
                        this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                        if (this.AccountGroupInfo == null)
                        {
                            this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                        }
                    }));
                }

                foreach (UnitGroupModel info in infos)
                {
                    if (info.pd_account_group_type == 3)
                    {
                        AccountGroupInfoModel Info = new AccountGroupInfoModel()
                        {
                            GroupID = info.group_no,
                            AccountGroupName = info.group_name,
                            OperatorID = info.OperatorID,
                            index = info.Index
                        };
                        // Invoke is synchronous, so the group is already in AccountGroupInfos
                        // before its detail request is sent. Reqc_OnReceviedCallBack looks the
                        // group up there by GroupID.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            AccountGroupInfos.Add(Info);
                            this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                            if (this.AccountGroupInfo == null)
                            {
                                this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                            }
                        }));
                        ReqFuncpubL_19_72DTO req = new ReqFuncpubL_19_72DTO(operatorInfo.CommonDTO);
                        req.group_no = info.group_no;
                        // StrTag carries the group number, and the request is sent with a 5000
                        // timeout argument and Reqc_OnReceviedCallBack as its handler.
                        req.StrTag = (info.group_no).ToString();
                        string se = string.Empty;
                        if (operatorInfo.TradeLogic.AsyncSend(req, out se, Reqc_OnReceviedCallBack, 5000))
                        {
                        }
                    }
                    else if (info.pd_account_group_type == 0)
                    {
                        // Type-0 groups are added with GroupID 0 and get no detail request.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            AccountGroupInfos.Add(new AccountGroupInfoModel()
                            {
                                GroupID = 0,
                                AccountGroupName = info.group_name,
                                OperatorID = info.OperatorID,
                                index = info.Index
                            });

                            this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                            if (this.AccountGroupInfo == null)
                            {
                                this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                            }
                        }));
                    }
                }

            }
            else
            {
                // With no groups at all, only the catch-all entry is added, posted without
                // waiting.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    AccountGroupInfos.Add(new AccountGroupInfoModel()
                    {
                        OperatorID = 0,
                        GroupID = 0,
                        AccountGroupName = "全部账号",
                        Productname = "全部账户"
                    });

                    this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                    if (this.AccountGroupInfo == null)
                    {
                        this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                    }
                }));


            }
        }
        /// <summary>
        /// Handles one group's detail reply. Only successful replies raise InitAccountCount, so a
        /// failed or missing reply keeps the final sort from running.
        /// </summary>
        private void Reqc_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Reqc_OnReceviedCallBack;
            if (req.IsSuccess)
            {
                InitAccountCount++;
                List<FuncpubL_19_72Model> results = UserClient.GetFuncpubL_19_72Models(req, unpacker);
                if (results != null && results.Count > 0)
                {
                    // The group is found by the first result row's group_no, as each request asks
                    // for a single group.
                    List<AccountGroupInfoModel> lstInfo = AccountGroupInfos.Where(o => o.GroupID == results[0].group_no).ToList();
                    if (lstInfo != null && lstInfo.Count > 0)
                    {
                        AccountGroupInfoModel update = lstInfo[0];
                        foreach (FuncpubL_19_72Model accountGroupInfo in results)
                        {
                            UnitGroupDetailModel uaccountInfo = new UnitGroupDetailModel(accountGroupInfo);
                            update.DetailInfoDatas.Add(uaccountInfo);
                            ProductInfoDataModel pmodel = DataToNoMap.Instance.GetProductInfoByNo(accountGroupInfo.pd_no);
                            if (pmodel != null)
                            {
                                // Productname is overwritten for each row with a known product, so
                                // the last such row sets it.
                                update.Productname = pmodel.pd_name;
                            }
                        }
                    }
                }
                if (InitAccountCount == InitAccountSum)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // A new collection ordered by index replaces the old one, and the saved
                        // selection is looked up again in it.
                        AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy(p => p.index));
                        this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault(P => P.AccountGroupName == st.AccountGroupName);
                        if (this.AccountGroupInfo == null)
                        {
                            this.AccountGroupInfo = AccountGroupInfos.FirstOrDefault();
                        }
                    }));
                }
            }
        }
        #endregion

    }
}
