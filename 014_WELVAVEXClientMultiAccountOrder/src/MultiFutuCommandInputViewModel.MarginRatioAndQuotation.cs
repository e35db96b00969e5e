/*
 * Sets up order entry for several futures accounts on one selected contract. It asks the trade
 * logic, asynchronously, for each asset account's margin ratio and writes the answers onto the
 * matching account rows. It subscribes to quotes for the selected contract and uses each quote to
 * refresh the limit prices, the position profit and market value, and, while automatic pricing is
 * on, the order price. The Price setter rounds to the price step and clamps to the limit prices.
 * Position events and the account group selection trigger reloading of the account data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using WELVAVEX.Client.Commom.Command;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;

using LDsdkDefineEx;

using WELVAVEX.Client.Commom.Events;
using WELVAVEX.Client.Commom.EventArgs;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuCommandInputViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// Sends one margin-ratio request per account group and returns at once; the answers arrive
        /// later through req_OnGetMarginLevelReceviedCallBack, which writes them onto the accounts.
        /// An orderdir of 0 means the direction is derived from the order direction code or from
        /// the selected direction flags.
        /// </summary>
        void GetAssetMarginRatio(int orderdir = 0)
        {
            if (SelectedContractCode == null || Accounts == null)
            {
                return;
            }

            // In target long/short ratio mode each account can carry its own direction code, so
            // requests are grouped by asset account and direction code rather than by asset
            // account alone.
            if (IsSelectLongAimRatio || isSelectShortAimRatio) //目标多空比例使用的保证金比例
            {
                this.JudgeAimAccoDir();

                // Two rows sharing an asset account but holding different order_dir codes produce
                // two separate requests.
                foreach (var item in Accounts.GroupBy(p => new { p.AccountInfo.AssetAccoNo, p.order_dir }))
                {
                    string order_dir = item.FirstOrDefault().order_dir;

                    // A code of "1" marks a market order, and no margin ratio is fetched for it.
                    if (order_dir == "1") continue; //市价单不要获取保证金比例

                    int contrc_dir = 1; var hedge_dir = orderdir;

                    // The first row of codes maps to hedge_dir 1 and the second row to 2; for
                    // example "220" is found at i=1, so hedge_dir becomes 2. A code in neither row
                    // leaves hedge_dir at 0, and contrc_dir is 1 in every case.
                    if (orderdir == 0)
                    {
                        //多空轧差的处理
                        string[,] aimDic = new string[2, 3] { { "110", "120", "130" }, { "210", "220", "230" } };

                        for (int i = 0; i < 2; ++i)
                        {
                            bool is_yes = false;
                            for (int j = 0; j < 3; ++j)
                            {
                                if (aimDic[i, j] == order_dir)
                                {
                                    hedge_dir = i + 1;
                                    contrc_dir = 1;
                                    is_yes = true;
                                    break;
                                }
                            }
                            if (is_yes) break;
                        }
                    }

                    // The operator is fetched again on every pass of the loop, and its CommonDTO
                    // is the base of the request.
                    Operator op = OperatorManager.Instance.GetOperatorInfo();
                    //准备运行参数
                    ReqFuncpubL_18_303DTO req = new ReqFuncpubL_18_303DTO(op.CommonDTO);

                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                    req.asset_acco_no = item.FirstOrDefault().AccountInfo.AssetAccoNo;
                    req.contrc_code_no = SelectedContractCode.Contrc_code_no;
                    req.exch_no = SelectedContractCode.Exchange_no;
                    req.contrc_type = SelectedContractCode.Contrc_type;
                    req.contrc_dir = contrc_dir;
                    req.order_dir = hedge_dir;
                    req.hedge_type = (int)SelectInvestmentType.Qty_type;
                    // The direction code is stored on the request so that the callback can pick
                    // out the rows this answer belongs to.
                    req.StrTag = order_dir;

                    string errorInfo = string.Empty;

                    // A send that fails only logs errorInfo, so those accounts keep whatever
                    // MarginRatio they held before.
                    if (!op.TradeLogic.AsyncSend(req, ref errorInfo, this.req_OnGetMarginLevelReceviedCallBack))
                    {
                        MessageLogCenter.Instance.AddErrorMessage(errorInfo);
                    }
                }

                return;
            } 

            {
                // Outside target-ratio mode, every account shares one direction, taken from the
                // selected order-type flags.
                int contrc_dir = 1; var hedge_dir = orderdir;
                if (orderdir == 0)
                {
                    //多空轧差的处理
                    bool[,] aimDic = new bool[2, 3] { { IsSelectBuyOpen, IsSelectSellClose, IsSelectSellCloseToday }, { IsSelectSellOpen, IsSelectBuyClose, IsSelectBuyCloseToday } };

                    // Rows are checked in order, so buy-open, sell-close and sell-close-today give
                    // hedge_dir 1 ahead of any flag in the second row. If no flag is set,
                    // hedge_dir stays equal to orderdir.
                    for (int i = 0; i < 2; ++i)
                    {
                        bool is_yes = false;
                        for (int j = 0; j < 3; ++j)
                        {
                            if (aimDic[i, j])
                            {
                                hedge_dir = i + 1;
                                contrc_dir = 1;
                                is_yes = true;
                                break;
                            }
                        }
                        if (is_yes) break;
                    }
                }

                // Here accounts are grouped by asset account only, so each asset account gets
                // exactly one request.
                foreach (var item in Accounts.GroupBy(p => p.AccountInfo.AssetAccoNo))
                {
                    Operator op = OperatorManager.Instance.GetOperatorInfo();
                    //准备运行参数
                    ReqFuncpubL_18_303DTO req = new ReqFuncpubL_18_303DTO(op.CommonDTO);

                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                    req.asset_acco_no = item.FirstOrDefault().AccountInfo.AssetAccoNo;
                    req.contrc_code_no = SelectedContractCode.Contrc_code_no;
                    req.exch_no = SelectedContractCode.Exchange_no;
                    req.contrc_type = SelectedContractCode.Contrc_type;
                    req.contrc_dir = contrc_dir;
                    req.order_dir = hedge_dir;
                    req.hedge_type = (int)SelectInvestmentType.Qty_type;

                    string errorInfo = string.Empty;

                    if (!op.TradeLogic.AsyncSend(req, ref errorInfo, this.req_OnGetMarginLevelReceviedCallBack))
                    {
                        MessageLogCenter.Instance.AddErrorMessage(errorInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the answer to a margin-ratio request. The first returned model's margin_ratio is
        /// copied to every account row that has the request's asset account and whose order_dir
        /// equals the request's invoke context, and then a recalculation is started.
        /// </summary>
        void req_OnGetMarginLevelReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            var marginReq = req as ReqFuncpubL_18_303DTO;
            // The handler is detached from the request before anything else, so a request that is
            // answered more than once is not processed again.
            req.OnReceviedCallBack -= this.req_OnGetMarginLevelReceviedCallBack;
            if (req.IsSuccess)
            {
                var list = FeeFutuClient.GetFuncpubL_18_303Models(req, unpacker);
                // An empty result list is not treated as an error: no rows are updated and no
                // recalculation starts.
                if (list.Count > 0)
                {
                    var model = list.FirstOrDefault();

                    foreach (var item in Accounts.Where(p => p.AccountInfo.AssetAccoNo == marginReq.asset_acco_no && p.order_dir == req.begInvokeContext as string))
                    {
                        item.MarginRatio = model.margin_ratio;
                    }

                    // The margin ratio feeds the order amounts, so they are recalculated once the
                    // new ratio is in place.
                    DoChangeAsync(null);
                }
            }
            else
            {
                // Failures are only logged; the margin ratios on the accounts are left as they
                // were.
                MessageLogCenter.Instance.AddErrorMessage("获取保证金比例失败" + req.ErrorInfo);
            }
        }

        public bool IsShowPankou
        {
            get
            {
                return _IsShowPankou;
            }

            set
            {
                SetProperty(ref _IsShowPankou, value);
            }
        }

        /// <summary>
        /// Selects the contract that has the same exchange number and contract code as the
        /// custom-quotation selection; if there is no match, FirstOrDefault sets the selection to
        /// null.
        /// </summary>
        void SetSelectContrctBySelectCustonQuo(SelectedFutuMultCommCustonQuotationArgs args)
        {
            if (args != null)
            {
                SelectedContractCode = ContractCodeCenter.ContractCodeInfos.FirstOrDefault(o => o.Exchange_no == args.ExchangeNo && o.Contract_code == args.InstrumentId);
            }
        }

        /// <summary>
        /// Clears the last price, the real-time snapshot and the order price, then resubscribes
        /// quotes for the selected contract with this object as the callback.
        /// </summary>
        public void ReqLastQuotation()
        {
            LastPrice = 0;
            RealTimeData = null;
            // Turning autoPriceByHand off around the reset keeps the Price setter from treating
            // the zero as a manual entry, so the price input type is not switched to manual.
            autoPriceByHand = false;
            this.Price = 0;
            autoPriceByHand = true;

            if (this.SelectedContractCode != null)
            {
                QuotationDataCenter.Instance.ResetSubQuotation(SelectedContractCode.Contrc_code_no, this.SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code, this);
            }
        }
        /// <summary>
        /// Drops any quote whose instrument is not the selected contract, for example one that
        /// arrives after the selection has changed.
        /// </summary>
        public void OnQuotationRecevied(WELVAVEX.Client.Commom.Extensions.QuotationData obj)
        {
            if (obj == null || this.SelectedContractCode == null || obj.futuData == null || obj.futuData.InstrumentID != this.SelectedContractCode.Contract_code)
            {
                return;
            }
            UpdateQuotation(obj.futuData, obj.Code, obj.ExchangeNo);
        }

        /// <summary>
        /// Builds a new snapshot from the quote, then refreshes the limit prices and the figures of
        /// every position held in this contract.
        /// </summary>
        private void UpdateQuotation(FutuLevelRealTimeData marketData, string StockCode, int ExchangeNo)
        {
            RealTimeData = new StockRealTime(SelectedContractCode.Contrc_code_no, this.SelectedContractCode.Contract_name, marketData, (double)SelectedContractCode.Step_price);

            LastPrice = RealTimeData.LastPrice;
            LastPrice = marketData.LastPrice;
            // A last price that is zero or below 1e-06 means there has been no trade yet, so the
            // previous close is shown in its place.
            if (LastPrice < 1e-06)
            {
                LastPrice = RealTimeData.PrevClose;
            }
            UpPrice = RealTimeData.UpperLimitPrice;
            DownPrice = RealTimeData.LowerLimitPrice;
            {
                // The account and position updates, and any automatic repricing, run inside the
                // TradeDispatachInvoke delegate.
                TradeDispatachInvoke(() =>
                {
                    foreach (var i in this.Accounts)
                    {
                        if (i.FutuPositionInfo != null &&
                            i.FutuPositionInfo.InstrumentId == StockCode &&
                            i.FutuPositionInfo.Exchange_no == ExchangeNo)
                        {
                            i.FutuPositionInfo.Last_price = RealTimeData.LastPrice;
                            // PosiDirection 1 is valued as long: last price × volume × multiplier
                            // − open amount. For example, 4000 × 2 × 10 − 78000 = 2000. Any other
                            // direction uses the same terms with the opposite sign.
                            if (i.FutuPositionInfo.PosiDirection == 1)
                            {
                                i.FutuPositionInfo.PositionProfitByDate = RealTimeData.LastPrice * i.FutuPositionInfo.TotalVolume * i.FutuPositionInfo.VolumeMultiple - i.FutuPositionInfo.OpenAmount;
                            }
                            else
                            {
                                i.FutuPositionInfo.PositionProfitByDate = i.FutuPositionInfo.OpenAmount - RealTimeData.LastPrice * i.FutuPositionInfo.TotalVolume * i.FutuPositionInfo.VolumeMultiple;
                            }

                            if (this.SelectedContractCode != null)
                            {
                                // Market value uses LastPrice, which may be the previous-close
                                // fallback. The position's Last_price comes from the snapshot's
                                // own last price.
                                i.AccountInfo.MarketValue = SelectedContractCode.Contract_unit * i.FutuPositionInfo.Current_qty * LastPrice;
                                // When Pd_Nav is zero, both ratios are set to 0 so that nothing is
                                // divided by zero.
                                i.AccountInfo.MarketValuePropPdNav = i.AccountInfo.Pd_Nav == 0 ? 0 : (SelectedContractCode.Contract_unit * i.FutuPositionInfo.Current_qty * LastPrice / i.AccountInfo.Pd_Nav);
                                i.AccountInfo.CurrMarginPropPdNav = i.AccountInfo.Pd_Nav == 0 ? 0 : (i.FutuPositionInfo.Margin / i.AccountInfo.Pd_Nav);
                            }
                        }
                    }

                    // autoPrice is cleared by the Price setter when the price is typed by hand, so
                    // new quotes stop overwriting a manual price.
                    if (autoPrice)
                    {
                        this.UpdatePriceByConfig(0);
                    }
                });
            }
        }

        /// <summary>
        /// Sets the order price from the snapshot field chosen by the selected price input type.
        /// Without a snapshot the price becomes 0.
        /// </summary>
        void UpdatePriceByConfig(int orderdir = 0)
        {
            double price = 0;
            if (RealTimeData != null)
            {
                // Type 1 takes the best bid, 3 the best ask, 4 the last price, 5 the lower limit,
                // 6 the upper limit and 7 the previous settlement price.
                switch (this.SelectedInputPrice.Qty_type)
                {
                    case 1:
                        price = RealTimeData.BuyPrice1;
                        break;
                    case 3:
                        price = RealTimeData.SellPrice1;
                        break;
                    case 4:
                        price = RealTimeData.LastPrice;
                        break;
                    case 5:
                        price = RealTimeData.LowerLimitPrice;
                        break;
                    case 6:
                        price = RealTimeData.UpperLimitPrice;
                        break;
                    case 7:
                        price = RealTimeData.PrevSett;
                        break;
                    // Every other type, including the manual type 2, falls back to the upper limit
                    // price.
                    default:
                        price = RealTimeData.UpperLimitPrice;
                        break;
                }
            }
            else
            {
                price = 0;
            }

            // The price is written with autoPriceByHand off, so the setter leaves the input type
            // and autoPrice unchanged.
            this.autoPriceByHand = false;
            this.Price = price;
            this.autoPriceByHand = true;
        }

        /// <summary>
        /// Null is stored as 0. A new value is rounded to the price step and clamped to the limit
        /// prices before it is stored. DoChangeAsync runs on every set, even when the value has not
        /// changed.
        /// </summary>
        public double? Price
        {
            get { return price; }
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }

                if (price != value)
                {
                    // The value is snapped to the nearest step and then rounded to PriceDecimal
                    // places. With step 0.5 and one decimal, 3521.3 gives 3521.3/0.5 = 7042.6,
                    // which rounds to 7043, and 7043 × 0.5 = 3521.5.
                    if (PriceStepValue != 0)
                    {
                        value = Math.Round(Math.Round(value.Value * 1.0 / PriceStepValue) * PriceStepValue, PriceDecimal);
                    }

                    // A set made while autoPriceByHand is true counts as a manual entry: automatic
                    // pricing is turned off and the input type is switched to type 2.
                    if (autoPriceByHand)
                    {
                        autoPrice = false;
                        SelectedInputPrice = InputPriceTypeInfo.FirstOrDefault(o => o.Qty_type == 2);
                    }

                    // The limit prices are snapped to the same step before the check, so a value
                    // rounded to the step can match them exactly.
                    if (RealTimeData != null)
                    {
                        if (PriceStepValue != 0)
                        {
                            RealTimeData.LowerLimitPrice = Math.Round(Math.Round(RealTimeData.LowerLimitPrice * 1.0 / PriceStepValue) * PriceStepValue, PriceDecimal);
                            RealTimeData.UpperLimitPrice = Math.Round(Math.Round(RealTimeData.UpperLimitPrice * 1.0 / PriceStepValue) * PriceStepValue, PriceDecimal);
                        }
                        if (this.SelectedContractCode != null)
                        {
                            // Zero is exempt from the limit check because zero is the cleared or
                            // no-quote price; an out-of-range price is clamped to the bound it
                            // crossed.
                            if ((value < RealTimeData.LowerLimitPrice || value > RealTimeData.UpperLimitPrice) && value != 0)
                            {
                                Alert("超过涨跌停价格!");
                                value = (value > RealTimeData.UpperLimitPrice) ? RealTimeData.UpperLimitPrice : RealTimeData.LowerLimitPrice;
                            }
                        }
                    }

                    // SetProperty receives the adjusted value, so bindings see the rounded or
                    // clamped price and not the raw input.
                    SetProperty(ref price, value);
                }

                DoChangeAsync(null);
            }
        }

        /// <summary>
        /// Reloads the account data when a new position belongs to one of the listed accounts (same
        /// product, exchange group and asset account) and is in the selected contract.
        /// </summary>
        private void Instance_OnPositionRecevied(PositionInfoModel newPosition)
        {
            if (this.SelectedContractCode == null)
            {
                return;
            }

            {
                TradeDispatachInvoke(() =>
                {
                    // The contract condition does not depend on the account row. When it fails, no
                    // row matches and nothing is reloaded.
                    if (Accounts.FirstOrDefault(p =>
                        p.AccountInfo.Product_No == newPosition.Product_No &&
                        p.AccountInfo.Exch_group_No == newPosition.Exch_group_No &&
                        p.AccountInfo.AssetAccoNo == newPosition.AssetAccoNo &&
                        this.selectedContractCode.Contract_code == newPosition.Contract_code) != null)
                    {

                        this.DoUpdateData();
                    }
                });
            }
        }

        /// <summary>
        /// Runs the same matching as a single-position update over a batch. The first matching
        /// position is enough to trigger one reload.
        /// </summary>
        private void Instance_OnPositionUpdated(string exchGroupNo, List<PositionInfoModel> newPositions)
        {
            bool needupdate = false;

            if (this.selectedContractCode == null)
            {
                return;
            }

            // An empty batch returns without dispatching anything.
            if (newPositions.Count > 0)
            {
                TradeDispatachInvoke(() =>
                {
                    foreach (var item in newPositions)
                    {
                        if (Accounts.FirstOrDefault(p =>
                            p.AccountInfo.Product_No == item.Product_No &&
                            p.AccountInfo.Exch_group_No == item.Exch_group_No &&
                            p.AccountInfo.AssetAccoNo == item.AssetAccoNo &&
                            this.selectedContractCode.Contract_code == item.Contract_code) != null)
                        {
                            needupdate = true;
                            break;
                        }
                    }

                    if (needupdate)
                    {
                        this.DoUpdateData();
                    }
                });
            }
        }

        /// <summary>
        /// Holds the account groups that can be chosen; setting it does not change the current
        /// group or the accounts.
        /// </summary>
        public ObservableCollection<AccountGroupInfoModel> AccountGroupInfos
        {
            get
            {
                return accountGroupInfos;
            }

            set
            {
                this.SetProperty(ref accountGroupInfos, value);
            }
        }

        /// <summary>
        /// Choosing a group replaces the account rows through GroupSetAccounts, but only after the
        /// new value is stored and only when it is not null.
        /// </summary>
        public AccountGroupInfoModel AccountGroupInfo
        {
            get
            {
                return accountGroupInfo;
            }

            set
            {
                this.SetProperty(ref accountGroupInfo, value);

                // Setting the group to null clears the selection but leaves the current accounts
                // in place.
                if (value != null)
                {
                    GroupSetAccounts(value);
                }


            }
        }
    }
}
