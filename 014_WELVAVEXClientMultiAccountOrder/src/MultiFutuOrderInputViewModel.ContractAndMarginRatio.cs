/*
 * Drives the multi-account futures order panel: it sets button captions, turns a quick-ratio
 * shortcut into an order volume, and reacts when a contract is chosen. Choosing a contract sets
 * the volume and price input format and subscribes to quotes. It also sends margin-ratio requests
 * for each asset account. Asynchronous replies write MarginRatio onto the matching Account rows
 * and then call DoChangeAsync. SetVolumByCheck later uses those per-account ratios to size buy
 * orders, so its lot results depend on these replies having arrived. In target-ratio mode,
 * JudgeAimAccoDir must run before the requests are built, because it writes the order_dir codes
 * that the requests are grouped and tagged by.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Util;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TradeBase;

namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// 批量下单ViewModel
    /// </summary>
    public partial class MultiFutuOrderInputViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// Sets the captions of the eight order buttons from one config flag. When the flag is on,
        /// the captions use long/short position wording. When it is off, they use buy/sell wording.
        /// The flag is also kept in _isOrderWayBullBear for later use.
        /// </summary>
        private void InitBtnContent()
        {
            // A missing config key reads as false, so the buy/sell captions are the default.
            this._isOrderWayBullBear = ConfigCenter.Instance.GetConfigBool(configtype, "IsOrderWayBullBear", false);
            if (this._isOrderWayBullBear)
            {
                this.BuyOpenBtnContent = "多头开仓";
                this.BuyCloseBtnContent = "空头平仓";
                this.LongAimRatioBtnContent = "多头目标到";
                this.SellOpenBtnContent = "空头开仓";
                this.SellCloseBtnContent = "多头平仓";
                this.ShortAimRatioBtnContent = "空头目标到";
                this.BuyCloseTodayBtnContent = "平今空头";
                this.SellCloseTodayBtnContent = "平今多头";
            }
            else
            {
                this.BuyOpenBtnContent = "买开仓";
                this.BuyCloseBtnContent = "买平仓";
                this.LongAimRatioBtnContent = "买多目标到";
                this.SellOpenBtnContent = "卖开仓";
                this.SellCloseBtnContent = "卖平仓";
                this.ShortAimRatioBtnContent = "卖空目标到";
                this.BuyCloseTodayBtnContent = "买平今";
                this.SellCloseTodayBtnContent = "卖平今";
            }
        }
        /// <summary>
        /// 根据比例设置数量
        /// </summary>
        public void SetVolumByCheck(int index)
        {
            // When ValidateControl reports true, no volume is computed: the shortcut highlight is
            // cleared, focus goes to the code box, and Volume keeps its old value.
            if (ValidateControl())
            {
                //焦点焦点
                UnSelectedShortCuts();
                ControlFocusEvent(ControlName.StockCodeBox);
                return;
            }

            // The chosen shortcut index is kept so it can be reapplied later.
            _oldIndex = index;
            // The five shortcut values are percentages, so index must be 0 to 4. For example,
            // KJQty3 = 50 with index 2 gives _currentDenominator = 0.5.
            var shortCutArray = new double[] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };
            _currentDenominator = shortCutArray[index] / 100.0;
            // The flag is true only while this method assigns Volume, so code that sees a Volume
            // change can tell a shortcut fill from typed input.
            isShortCutSetVolume = true;

            //计算委托价格
            var myPrice = Price == 0 ? LastPrice : Price;
            // The switch picks the formula by quantity type. The result's unit matches the
            // VolumeUnit that the SelectedContractCode setter chose for that type.
            switch (this.QtyTypeInfo.Qty_type)
            {
                //股票资产比例/期货保障性比例/期货权益类比例/非标持仓占比/非标非持仓占比/期权波动率倍数/期权非备兑开仓收益率倍数/期权备兑开仓年化收益率倍数
                case 3:
                case 4:
                case 5:
                case 8:
                case 9:
                case 10:
                case 11:
                case 20:
                case 24:
                case 25:
                case 26:
                    // For percentage-style types the shortcut fills the percent directly. For
                    // example, a 50 shortcut gives Volume = 100 * 0.5 = 50 (%).
                    this.Volume = 100 * _currentDenominator;  //占比数量=100%默认值*比例
                    break;
                //期货合约数量
                case 1:
                    if (IsSelectBuy)
                    {
                        // Buy lots are summed over selected accounts as available funds × fraction
                        // ÷ (price × MinUnit × MarginRatio). For example, Available 1,000,000,
                        // fraction 0.5, price 4000, MinUnit 10 and MarginRatio 0.1 give 500,000 /
                        // 4000 = 125 lots. MarginRatio comes from the margin replies handled
                        // further down.
                        Volume =
                          Accounts.Where(o => o.IsSelect).Aggregate((double?)0.0,
                                                                    (p, q) =>
                                                                    p +
                                                                    q.AccountInfo.Available*_currentDenominator/
                                                                    (myPrice*SelectedContractCode.MinUnit*q.MarginRatio));
                    }
                    else
                    {
                        //卖出
                        Volume =
                            Accounts.Where(o => o.IsSelect).Aggregate((double?)0.0,
                                (p,
                                 q) =>
                                p + q.OrderQty
                                ) * _currentDenominator;
                    }
                    break;
                //现金金额/权益金额
                case 2:
                    if (IsSelectBuy)
                    {
                        // The amount is expressed in units of ten thousand, matching the "万元"
                        // unit. For example, TotalAvailableAmt 2,000,000 with fraction 0.25 gives
                        // 50.
                        Volume = TotalAvailableAmt / 10000 * _currentDenominator;
                    }
                    else
                    {
                        //卖出
                        Volume =
                            Accounts.Where(o => o.IsSelect).Aggregate((double?)0.0,
                                (p,
                                 q) =>
                                p + q.OrderQty * myPrice * SelectedContractCode.MinUnit
                                ) * _currentDenominator / 10000;
                    }
                    break;
                //股票金额/期权非标金额
                case 14:
                    if (IsSelectBuy)
                    {
                        // Same scaling as the case 2 buy path, with the multiplication done before
                        // the division.
                        Volume = TotalAvailableAmt * _currentDenominator / 10000;
                    }
                    else
                    {
                        //卖出
                        Volume =
                            Accounts.Where(o => o.IsSelect).Aggregate((double?)0.0,
                                (p,
                                 q) =>
                                p + q.OrderQty * myPrice * SelectedContractCode.MinUnit * q.MarginRatio
                                ) * _currentDenominator / 10000;
                    }
                    break;
                default:
                    // Unlisted types fall back to the percentage formula.
                    this.Volume = 100 * _currentDenominator;
                    break;
            }
            // The flag is cleared once Volume has been written, so later Volume changes count as
            // user input.
            isShortCutSetVolume = false;
        }
        #region 对每手资产 编辑框显示
        /// <summary>
        /// Visibility of the close-today buttons. The SelectedContractCode setter switches it by
        /// exchange unless the direction is locked.
        /// </summary>
        public System.Windows.Visibility VisibleColseToday
        {
            get { return this.visibleColseToday; }
            set
            {
                this.SetProperty(ref this.visibleColseToday, value, "VisibleColseToday");
            }
        }
        #endregion
        #region 当前工具窗口未实现属性

        /// <summary>
        /// 清空证券代码所执行的方法
        /// </summary>
        /// <param name="obj"></param>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Assigning null runs the setter's null branch, which hides the cross button and
            // re-requests quotes. The typed code text is then emptied as well.
            this.SelectedContractCode = null;
            this.CodeText = "";
        }

        /// <summary>
        /// 清空证券名称绑定的ICommand
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        /// <summary>
        /// The clear (cross) button is Visible while a contract is selected and Hidden after it is
        /// cleared.
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get
            {
                return this.crossButtonVisibility;
            }
            set
            {
                this.SetProperty(ref crossButtonVisibility, value, "CrossButtonVisibility");
            }
        }
        #endregion

        /// <summary>
        /// Setting the same instance again does nothing, so none of the requests below repeat. A
        /// new non-null contract changes the input format, publishes its description, subscribes to
        /// quotes and starts the margin queries.
        /// </summary>
        public CodeInfo SelectedContractCode
        {
            get { return _selectedContractCode; }
            set
            {
                if (_selectedContractCode != value)
                {
                    SetProperty<CodeInfo>(ref _selectedContractCode, value, "SelectedContractCode");
                    //只有业务类型为委托前取下列信息
                    if (value != null)
                    {
                        if (this.QtyTypeInfo != null)
                        {
                            // Percentage types use a 0–100 range with two decimals and hide the
                            // allotment option.
                            if (this.QtyTypeInfo.Qty_type == 3 ||
                                this.QtyTypeInfo.Qty_type == 4 ||
                                this.QtyTypeInfo.Qty_type == 5 ||
                                this.QtyTypeInfo.Qty_type == 8 ||
                                this.QtyTypeInfo.Qty_type == 9 ||
                                this.QtyTypeInfo.Qty_type == 11 ||
                                this.QtyTypeInfo.Qty_type == 10 ||
                                this.QtyTypeInfo.Qty_type == 25 ||
                                this.QtyTypeInfo.Qty_type == 26
                                )
                            {
                                this.VolumeStepValue = 1;
                                this.VolumeDecimal = 2;
                                VolumeMaxnum = 100;
                                VolumeUnit = "%";
                                this.IsShowAllot = false;
                            }
                            else if (this.QtyTypeInfo.Qty_type == 1)
                            {
                                VolumeStepValue = 1;
                                VolumeDecimal = 0;
                                VolumeMaxnum = Int64.MaxValue;
                                VolumeUnit = "手";
                                this.IsShowAllot = true;
                            }
                            else if (QtyTypeInfo.Qty_type == 2 ||
                                     QtyTypeInfo.Qty_type == 14)
                            {
                                VolumeStepValue = 1;
                                VolumeDecimal = 0;
                                VolumeMaxnum = Int64.MaxValue;
                                VolumeUnit = "万元";
                                this.IsShowAllot = true;
                            }
                        }
                        else
                        {
                            // With no quantity type, the volume step follows the contract's
                            // minimum trading unit and no unit label is shown.
                            VolumeStepValue = SelectedContractCode == null ? 100 : SelectedContractCode.MinUnit;
                            VolumeUnit = "";
                        }

                        // Price input follows the contract's tick size and its decimal precision.
                        PriceStepValue = SelectedContractCode.StepPrice;
                        PriceDecimal = SelectedContractCode.Precision;

                        this.CrossButtonVisibility = Visibility.Visible;

                        // While IsLockDir is true, the close-today buttons keep their current
                        // visibility. Otherwise they are shown only for exchange number 12.
                        if (!this.IsLockDir)
                        {
                            if (value.ExchangeNo == 12)
                            {
                                this.VisibleColseToday = Visibility.Visible;
                            }
                            else
                            {
                                this.VisibleColseToday = Visibility.Collapsed;
                            }
                        }

                        //通知更新面板上对于商品的描述
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            EventAggregator.GetEvent<PubSubEvent<AddCustonFutuOrderQuoArgs>>().Publish(
                                new AddCustonFutuOrderQuoArgs
                                {
                                    Contract_code_no = value.CodeNo,
                                    ExchangeName = value.ExchangeName,
                                    ExchangeNo = value.ExchangeNo,
                                    InstrumentId = value.Code,
                                    InstrumentName = value.Name,
                                });
                        }));

                        //订阅合约行情
                        QuotationDC.Instance.SubQuotation(SelectedContractCode.ExchangeNo, SelectedContractCode.Code,
                            this);
                        //获取目标保证金比例
                        GetAssetMarginRatio();
                        //获取投机或者套保的保证金比例
                        this.marginRatioPrefer = this.GetMarginRatioPrefer(value);
                    }
                    else  //value==null
                    {
                        this.CrossButtonVisibility = Visibility.Hidden;
                    }
                    //重新获取品种最新行情数据
                    ReqLastQuotation();
                }
            }
        }
        /// <summary>
        /// Sends margin-ratio requests asynchronously without waiting, one per asset account, or
        /// one per account and direction code in target-ratio mode. Nothing is sent unless a
        /// contract, the account list and an investment type are all set. A nonzero orderdir is
        /// sent as the order direction unchanged; 0 means the direction is derived here.
        /// </summary>
        private void GetAssetMarginRatio(int orderdir=0)
        {
            if (SelectedContractCode != null && Accounts != null && SelectInvestmentType != null)
            {
                // Target-ratio mode first has JudgeAimAccoDir write a direction code onto each
                // selected account. Requests are then grouped by account number plus that code, so
                // one account can get separate ratios per direction.
                if (IsSelectLongAimRatio || isSelectShortAimRatio)
                {
                    JudgeAimAccoDir();
                    foreach (var group in Accounts.GroupBy(p => new { p.AccountInfo.AssetAccoNo, p.order_dir }))
                    {

                        var dir = group.FirstOrDefault().order_dir;
                        // Groups whose direction code is "1" get no request.
                        if (dir != "1")  //匹配的是委托方向down
                        {
                            // The direction code is looked up in the table: a code in the first
                            // row gives order direction 1 and a code in the second row gives 2.
                            // For example, "220" gives 2. An unlisted code leaves it at 0.
                            // contrc_dir is always 1.
                            int t = 1;
                            int d = orderdir;
                            if (orderdir == 0)  //如果必填项不为空则无需取以下方向做计算
                            {
                                var firstchooces = new string[,]
                                    {
                                        {"110", "120", "130"},
                                        {"210", "220", "230"}
                                    };

                                for (int i = 0; i < 2; i++)
                                {
                                    var issuccess = false;
                                    for (int j = 0; j < 3; j++)
                                    {
                                        if (firstchooces[i, j] == dir)
                                        {
                                            d = i + 1;
                                            t = 1;
                                            issuccess = true;
                                            break;
                                        }
                                    }
                                    if (issuccess)
                                    {
                                        break;
                                    }
                                }
                            }

                            var mOperator = OperatorManager.Instance.GetOperatorInfo();
                            var marginReq = new ReqFuncpubL_18_303DTO(mOperator.CommonDTO);
                            marginReq.CommonDTO.menu_no =
                                SystemFunctionCenter.Instance.GetMenuNoByFunction(marginReq.CommonDTO.function_code);
                            // All accounts in a group share the same asset account number, so the
                            // first one's number stands for the group.
                            marginReq.asset_acco_no = group.FirstOrDefault().AccountInfo.AssetAccoNo;
                            marginReq.contrc_code_no = SelectedContractCode.CodeNo;
                            marginReq.exch_no = SelectedContractCode.ExchangeNo;
                            marginReq.contrc_type = SelectedContractCode.StockType;
                            marginReq.contrc_dir = t;
                            marginReq.order_dir = d;
                            marginReq.hedge_type = SelectInvestmentType.Qty_type;
                            // StrTag carries the direction code to the callback, which then
                            // updates only the accounts of this account number that still hold
                            // that code.
                            marginReq.StrTag = dir;

                            string errMessage = null;
                            // A false result means the request was not sent. The error text is
                            // logged and that account's margin ratio stays as it was.
                            if (!mOperator.TradeLogic.AsyncSend(marginReq, ref errMessage, req_OnGetMarginLevelReceviedCallBack))
                            {
                                MessageLogCenter.Instance.AddErrorMessage(errMessage);
                            }
                        }
                    }
                }
                else
                {
                    // Normal mode derives the direction from the pressed buttons. Buy-open,
                    // sell-close or sell-close-today gives 1; sell-open, buy-close or
                    // buy-close-today gives 2. The first row is checked first, so if both rows
                    // have a pressed button, 1 wins. With no button pressed, it stays 0.
                    int t = 1;
                    int d = orderdir;
                    if (orderdir == 0)  //如果必填项不为空则无需取以下方向做计算
                    {
                        var firstchooces = new bool[,]
                            {
                                {IsSelectBuyOpen, IsSelectSellClose, IsSelectSellCloseToday},
                                {IsSelectSellOpen, IsSelectBuyClose, IsSelectBuyCloseToday}
                            };

                        for (int i = 0; i < 2; i++)
                        {
                            var issuccess = false;
                            for (int j = 0; j < 3; j++)
                            {
                                if (firstchooces[i, j])
                                {
                                    d = i + 1;
                                    t = 1;
                                    issuccess = true;
                                    break;
                                }
                            }
                            if (issuccess)
                            {
                                break;
                            }
                        }
                    }

                    // Grouping covers every account, selected or not. No StrTag is set, so the
                    // callback applies each reply to all rows of that asset account.
                    foreach (var group in Accounts.GroupBy(p => p.AccountInfo.AssetAccoNo))
                    {
                        var mOperator = OperatorManager.Instance.GetOperatorInfo();
                        var marginReq = new ReqFuncpubL_18_303DTO(mOperator.CommonDTO);
                        marginReq.CommonDTO.menu_no =
                            SystemFunctionCenter.Instance.GetMenuNoByFunction(marginReq.CommonDTO.function_code);
                        marginReq.asset_acco_no = group.FirstOrDefault().AccountInfo.AssetAccoNo;
                        marginReq.contrc_code_no = SelectedContractCode.CodeNo;
                        marginReq.exch_no = SelectedContractCode.ExchangeNo;
                        marginReq.contrc_type = SelectedContractCode.StockType;
                        marginReq.contrc_dir = t;
                        marginReq.order_dir = d;
                        marginReq.hedge_type = SelectInvestmentType.Qty_type;

                        string errMessage = null;
                        if (!mOperator.TradeLogic.AsyncSend(marginReq, ref errMessage, req_OnGetMarginLevelReceviedCallBack))
                        {
                            MessageLogCenter.Instance.AddErrorMessage(errMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Synchronous counterpart of the target-ratio branch above: the call returns only after
        /// every group's reply has been processed. It neither calls JudgeAimAccoDir nor checks the
        /// target buttons, so order_dir must already be assigned. It writes MarginRatio directly
        /// and does not call DoChangeAsync.
        /// </summary>
        private void GetAssetMarginRatioAimSync(int orderdir = 0)
        {
            if (SelectedContractCode != null && Accounts != null && SelectInvestmentType!=null)
            {
                foreach (var group in Accounts.GroupBy(p => new { p.AccountInfo.AssetAccoNo, p.order_dir }))
                {
                    var dir = group.FirstOrDefault().order_dir;
                    if (dir != "1")  //匹配的是委托方向down
                    {
                        int t = 1;
                        int d = orderdir;
                        if (orderdir == 0)  //如果必填项不为空则无需取以下方向做计算
                        {
                            var firstchooces = new string[,]
                                {
                                    {"110", "120", "130"},
                                    {"210", "220", "230"}
                                };

                            for (int i = 0; i < 2; i++)
                            {
                                var issuccess = false;
                                for (int j = 0; j < 3; j++)
                                {
                                    if (firstchooces[i, j] == dir)
                                    {
                                        d = i + 1;
                                        t = 1;
                                        issuccess = true;
                                        break;
                                    }
                                }
                                if (issuccess)
                                {
                                    break;
                                }
                            }
                        }

                        var mOperator = OperatorManager.Instance.GetOperatorInfo();
                        var marginReq = new ReqFuncpubL_18_303DTO(mOperator.CommonDTO);
                        marginReq.CommonDTO.menu_no =
                            SystemFunctionCenter.Instance.GetMenuNoByFunction(marginReq.CommonDTO.function_code);
                        marginReq.asset_acco_no = group.FirstOrDefault().AccountInfo.AssetAccoNo;
                        marginReq.contrc_code_no = SelectedContractCode.CodeNo;
                        marginReq.exch_no = SelectedContractCode.ExchangeNo;
                        marginReq.contrc_type = SelectedContractCode.StockType;
                        marginReq.contrc_dir = t;
                        marginReq.order_dir = d;
                        marginReq.hedge_type = SelectInvestmentType.Qty_type;
                        marginReq.StrTag = dir;

                        string errMessage = null;
                        LDFastMessageAdapter response = null;
                        // A true result from SyncSend only means the exchange completed. Whether
                        // the business call succeeded is checked separately with IsSuccess.
                        if (mOperator.TradeLogic.SyncSend(marginReq, ref errMessage, ref response))
                        {
                            var req = marginReq;
                            if (req.IsSuccess)
                            {
                                var marginLst = FeeFutuClient.GetFuncpubL_18_303Models(req, response);
                                // An empty result leaves the accounts' ratios unchanged.
                                if (marginLst.Count > 0)
                                {
                                    //获取第一个非零的资产比例
                                    var obj = marginLst.FirstOrDefault();
                                    //保证金比例
                                    IEnumerable<Account> accos = Accounts.Where(o =>o.AccountInfo.AssetAccoNo == req.asset_acco_no &&o.order_dir==dir);
                                    // Only rows with both this account number and this direction
                                    // code are updated, matching how the request was grouped.
                                    if (accos != null)
                                    {
                                        foreach (var account in accos)
                                        {
                                            account.MarginRatio = obj.margin_ratio;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                MessageLogCenter.Instance.AddErrorMessage("获取保证金比例失败" + req.ErrorInfo);
                            }
                        }
                        else
                        {
                            MessageLogCenter.Instance.AddErrorMessage(errMessage);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Used only for quantity types 25 and 26. Each selected account's current proportion,
        /// stored as a fraction and scaled ×100 to a percent, is compared with the target in
        /// Volume. At or below target gives code 110 (long) or 210 (short). Above target gives 220
        /// (long) or 120 (short). For example, 0.12 → 12 ≤ 15 with long target gives "110". Other
        /// types, or no target button pressed, leave order_dir unchanged.
        /// </summary>
        private void JudgeAimAccoDir()
        {
            foreach (var acco in Accounts.Where(o => o.IsSelect))
            {
                //保证金净值比例
                if (this.intqtytype == 25)
                {
                    if ((acco.AccountInfo.CurrMarginPropPdNav * 100) <= this.Volume && this.IsSelectLongAimRatio)
                    {
                        acco.order_dir = "110";
                    }
                    else if ((acco.AccountInfo.CurrMarginPropPdNav * 100) <= this.Volume && this.IsSelectShortAimRatio)
                    {
                        acco.order_dir = "210";
                    }
                    else if ((acco.AccountInfo.CurrMarginPropPdNav * 100) > this.Volume && this.IsSelectLongAimRatio)
                    {
                        acco.order_dir = "220";
                    }
                    else if ((acco.AccountInfo.CurrMarginPropPdNav * 100) > this.Volume && this.IsSelectShortAimRatio)
                    {
                        acco.order_dir = "120";
                    }
                   
                }else if(this.intqtytype==26) //标的证券市值比例
                {
                    if ((acco.AccountInfo.MarketValuePropPdNav * 100) <= this.Volume && this.IsSelectLongAimRatio)
                    {
                        acco.order_dir = "110";
                    }
                    else if ((acco.AccountInfo.MarketValuePropPdNav * 100) <= this.Volume && this.IsSelectShortAimRatio)
                    {
                        acco.order_dir = "210";
                    }
                    else if ((acco.AccountInfo.MarketValuePropPdNav * 100) > this.Volume && this.IsSelectLongAimRatio)
                    {
                        acco.order_dir = "220";
                    }
                    else if ((acco.AccountInfo.MarketValuePropPdNav * 100) > this.Volume && this.IsSelectShortAimRatio)
                    {
                        acco.order_dir = "120";
                    }
                }
            }
        }
        /// <summary>
        /// Reply handler for the asynchronous margin requests. It copies the first returned ratio
        /// onto the accounts matching the request, then triggers a recalculation.
        /// </summary>
        private void req_OnGetMarginLevelReceviedCallBack(ReqBaseDTO req,
                                                                LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself before doing anything else, so this subscription handles
            // a given request's reply at most once.
            req.OnReceviedCallBack -= req_OnGetMarginLevelReceviedCallBack;
            var marginReq = req as ReqFuncpubL_18_303DTO;
            if (req.IsSuccess)
            {
                var marginLst = FeeFutuClient.GetFuncpubL_18_303Models(req, unpacker);
                if (marginLst.Count > 0)
                {
                    //获取第一个非零的资产比例
                    var obj = marginLst.FirstOrDefault();
                    //保证金比例
                    IEnumerable<Account> accos=null;
                    // Requests built in target-ratio mode carry a direction tag, so only accounts
                    // with that code are updated. Untagged requests update every account with the
                    // number.
                    if (marginReq.StrTag != null && !string.IsNullOrWhiteSpace(marginReq.StrTag))
                    {
                        var dir = marginReq.StrTag.ToString();
                        accos =Accounts.Where(o =>o.AccountInfo.AssetAccoNo == marginReq.asset_acco_no &&o.order_dir==dir);
                    }
                    else
                    {
                        accos = Accounts.Where(o =>o.AccountInfo.AssetAccoNo == marginReq.asset_acco_no);
                    }
                    if (accos != null)
                    {
                        foreach (var account in accos)
                        {
                            account.MarginRatio = obj.margin_ratio;
                        }
                    }
                    // The recalculation runs only after ratios were actually written. A failed
                    // call or an empty result leaves the panel as it was.
                    DoChangeAsync(null, true,false);
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage("获取保证金比例失败" + req.ErrorInfo);
            }
        }

        /// <summary>
        /// 获取投机或者套保的保证金比例
        /// </summary>
        private double GetMarginRatioPrefer(CodeInfo selectedContractCode)
        {
            if (selectedContractCode==null)
            {
                return 0;
            }
            var mOperator = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFuncpubL_13_161DTO(mOperator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.exch_no = selectedContractCode.ExchangeNo;
            req.contrc_code = selectedContractCode.Code;
            req.contrc_type = selectedContractCode.StockType;
            req.row_id = 0;
            req.row_count = -1;
            string errMessage = null;
            LDFastMessageAdapter response = null;
            // When SyncSend fails, the error text is not logged here; the caller only sees a 0
            // result.
            if (mOperator.TradeLogic.SyncSend(req, ref errMessage, ref response))
            {
                var list = BaseFutuData.GetFuncpubL_13_161Models(req, response);
                if (list != null && list.Count > 0)
                {
                    return list.FirstOrDefault().margin_ratio;
                }
                return 0;
            }
            return 0;
        }


        #region 预下单
        /// <summary>
        /// 预委托界面数据源
        /// </summary>
        public global::TradeBase.PreOrderViewModel PreOrderViewModel
        {
            get { return this.preOrderViewModel; }
            set { SetProperty(ref this.preOrderViewModel, value, "PreOrderViewModel"); }
        }


        #endregion
    }
}
