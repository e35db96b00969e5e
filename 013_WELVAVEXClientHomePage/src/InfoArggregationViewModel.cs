/*
 * Fills five home-page summary figures from three asynchronous report requests and offers commands
 * that open related menus. RefreshData sends an asset request, a position request and a trade
 * request through the current operator's TradeLogic. Each reply arrives in its own callback, which
 * checks IsSuccess, parses the rows with RptAsset and sets bound properties. The asset and
 * position callbacks keep only rows whose product number and exchange group match an account from
 * the two account data centers. The replies are independent, so figures can update in any order,
 * and a failed or empty reply leaves its figures unchanged.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.HomePage
{    
    public class InfoArggregationViewModel : LDViewModelBase
    {
        double _sumCaptilAmt;
        double _sumFloatPandl;
        double _totalBuyAmt;
        double _totalSellAmt;
        double _totalHoldMarketValue;

        public double SumCaptilAmt
        {
            get { return _sumCaptilAmt; }
            set
            {
                SetProperty(ref _sumCaptilAmt, value, "SumCaptilAmt");
            }
        }
        public double SumFloatPandl
        {
            get { return _sumFloatPandl; }
            set
            {
                SetProperty(ref _sumFloatPandl, value, "SumFloatPandl");
            }
        }
        public double TotalBuyAmt
        {
            get { return _totalBuyAmt; }
            set
            {
                SetProperty(ref _totalBuyAmt, value, "TotalBuyAmt");
            }
        }
        public double TotalSellAmt
        {
            get { return _totalSellAmt; }
            set
            {
                SetProperty(ref _totalSellAmt, value, "TotalSellAmt");
            }
        }
        public double TotalHoldMarketValue
        {
            get { return _totalHoldMarketValue; }
            set
            {
                SetProperty(ref _totalHoldMarketValue, value, "TotalHoldMarketValue");
            }
        }
        public void Init()
        {
            
        }

        /// <summary>
        /// Sends the three requests back to back without waiting; each result is handled later in
        /// its callback.
        /// </summary>
        public void RefreshData()
        {
            GetProductAccseetDate();
            GetPosiDate();
            GetTradeDate();
        }

        void GetProductAccseetDate()
        {
            // The operator info supplies both the common request header and the TradeLogic used to
            // send.
            Operator mOperatorData = OperatorManager.Instance.GetOperatorInfo();

            ReqFuncrptL_4_32DTO reqAccseetDate = new ReqFuncrptL_4_32DTO(mOperatorData.CommonDTO);
            // The menu number sent with the request is looked up from the request's own function
            // code.
            reqAccseetDate.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqAccseetDate.CommonDTO.func_code);

            string reqId;

            // 5000 is passed as AsyncSend's timeout argument. reqId is returned but not kept.
            mOperatorData.TradeLogic.AsyncSend(reqAccseetDate, out reqId, reqAccseetDate_OnReceviedCallBack, 5000);
        }

        void reqAccseetDate_OnReceviedCallBack(ReqBaseDTO reqAccseetDate, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The handler removes itself from the request's callback event before reading the
            // reply.
            reqAccseetDate.OnReceviedCallBack -= reqAccseetDate_OnReceviedCallBack;

            if (reqAccseetDate.IsSuccess)
            {
                // In and in-stock accounts are merged into one list. A report row counts only if
                // some account in that list has the same product number and exchange group.
                List<AccountModel> inAcount = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();
                List<AccountModel> inStockAcount = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();           
                inStockAcount.AddRange(inAcount);
                List<FuncrptL_4_32Model> selectAccounts = new List<FuncrptL_4_32Model>();
                foreach (FuncrptL_4_32Model item in RptAsset.GetFuncrptL_4_32Models(reqAccseetDate, unpacker))
                {
                    if (inStockAcount == null || inStockAcount.FirstOrDefault(p => p.Product_No == item.pd_no && p.Exch_group_No == item.exch_group_no) != null)
                    {
                        selectAccounts.Add(item);
                    }
                }
                // If no row matches, SumCaptilAmt keeps its previous value. Otherwise it is the
                // sum of nav_asset; for example, rows of 100 and 50 give 150.
                if (selectAccounts != null && selectAccounts.Count > 0)
                {
                    this.SumCaptilAmt = selectAccounts.Sum(o => o.nav_asset);                         
                }
            }
        }

        void GetPosiDate()
        {
            Operator Operator = OperatorManager.Instance.GetOperatorInfo();

            ReqFuncrptL_4_36DTO reqPosiDate = new ReqFuncrptL_4_36DTO(Operator.CommonDTO);
            reqPosiDate.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqPosiDate.CommonDTO.func_code);

            string reqId = string.Empty;

            Operator.TradeLogic.AsyncSend(reqPosiDate, out reqId, ReqPosiDate_OnReceviedCallBack, 5000);
        }

        void ReqPosiDate_OnReceviedCallBack(ReqBaseDTO reqPosiDate, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            reqPosiDate.OnReceviedCallBack -= ReqPosiDate_OnReceviedCallBack;

            if (reqPosiDate.IsSuccess)
            {
                List<FuncrptL_4_36Model> posList = RptAsset.GetFuncrptL_4_36Models(reqPosiDate, unpacker);
                // A failed or empty position reply leaves both figures as they were.
                if (posList != null && posList.Count > 0)
                {
                    List<AccountModel> inAcount = AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts();
                    List<AccountModel> inStockAcount = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
                    inStockAcount.AddRange(inAcount);
                    double float_pandl = 0;
                    double totalHoldMarketValue = 0;
                    // Once a non-empty list arrives, both figures are recomputed from zero, so
                    // they end as 0 if no row matches an account.
                    TotalHoldMarketValue = 0;
                    foreach (var item in posList)
                    {
                        if (inStockAcount == null || inStockAcount.FirstOrDefault(p => p.Product_No == item.pd_no && p.Exch_group_No == item.exch_group_no) != null)
                        {
                            // For example, matching rows with float_pandl 10 and -4 and market
                            // values 200 and 300 give 6 and 500.
                            float_pandl += item.float_pandl;
                            totalHoldMarketValue += item.posi_market_value;
                        }
                    }

                    // SumFloatPandl is filled from the summed float_pandl field.
                    SumFloatPandl = float_pandl;
                    TotalHoldMarketValue = totalHoldMarketValue;
                }

            }
        } 

        void GetTradeDate()
        {
            Operator Operator = OperatorManager.Instance.GetOperatorInfo();

            ReqFuncrptL_4_116DTO reqTradeDate = new ReqFuncrptL_4_116DTO(Operator.CommonDTO);
            reqTradeDate.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqTradeDate.CommonDTO.func_code);
           
            string reqId = string.Empty;

            Operator.TradeLogic.AsyncSend(reqTradeDate, out reqId, ReqTradeDate_OnReceviedCallBack, 5000);
        }

        void ReqTradeDate_OnReceviedCallBack(ReqBaseDTO reqTradeDate, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            reqTradeDate.OnReceviedCallBack -= ReqTradeDate_OnReceviedCallBack;

            if (reqTradeDate.IsSuccess)
            {
                // Trade report rows are not filtered by account.
                List<FuncrptL_4_116Model> roleMenuList = RptAsset.GetFuncrptL_4_116Models(reqTradeDate, unpacker);
                if (roleMenuList != null && roleMenuList.Count > 0)
                {
                    // Only the first row is read: its strike_capt_amt becomes the buy amount and
                    // its strike_releas_amt the sell amount.
                    var item = roleMenuList.FirstOrDefault();

                    TotalBuyAmt = item.strike_capt_amt;
                    TotalSellAmt = item.strike_releas_amt;
                }
            }
        }

        
        #region 快捷操作

        /// <summary>
        ///  权益
        /// </summary>
        ICommand clickSumCaptilCommand;
        /// <summary>
        /// Each click command is built on first read and then cached. All five route through
        /// DoClickButtonCommand with a fixed menu number.
        /// </summary>
        public ICommand ClickSumCaptilCommand
        {
            get
            {
                if (clickSumCaptilCommand == null)
                {
                    clickSumCaptilCommand = new DelegateCommand(() => DoClickButtonCommand(13001000));
                }
                return clickSumCaptilCommand;
            }
        }
        /// <summary>
        /// 浮动盈亏
        /// </summary>
        ICommand clickSumPosiCommand;
        /// <summary>
        /// This command and the market-value command open the same menu number.
        /// </summary>
        public ICommand ClickSumPosiCommand
        {
            get
            {
                if (clickSumPosiCommand == null)
                {
                    clickSumPosiCommand = new DelegateCommand(() => DoClickButtonCommand(13002000));
                }
                return clickSumPosiCommand;
            }
        }
        /// <summary>
        /// 持仓市值
        /// </summary>
        ICommand clickTotalHoldMarketValueCommand;
        public ICommand ClickTotalHoldMarketValueCommand
        {
            get
            {
                if (clickTotalHoldMarketValueCommand == null)
                {
                    clickTotalHoldMarketValueCommand = new DelegateCommand(() => DoClickButtonCommand(13002000));
                }
                return clickTotalHoldMarketValueCommand;
            }
        }
        /// <summary>
        ///  买入成交额
        /// </summary>
        ICommand clickTotalBuyAmtCommand;
        /// <summary>
        /// The buy and sell commands share one menu number.
        /// </summary>
        public ICommand ClickTotalBuyAmtCommand
        {
            get
            {
                if (clickTotalBuyAmtCommand == null)
                {
                    clickTotalBuyAmtCommand = new DelegateCommand(() => DoClickButtonCommand(13004000));
                }
                return clickTotalBuyAmtCommand;
            }
        }
        /// <summary>
        /// 卖出成交额
        /// </summary>
        ICommand clickTotalSellAmtCommand;
        public ICommand ClickTotalSellAmtCommand
        {
            get
            {
                if (clickTotalSellAmtCommand == null)
                {
                    clickTotalSellAmtCommand = new DelegateCommand(() => DoClickButtonCommand(13004000));
                }
                return clickTotalSellAmtCommand;
            }
        }

        #region 按钮点击事件

        /// <summary>
        ///  执行按钮命令
        /// </summary>
        void DoClickButtonCommand(int menuid)
        {
            // The open event is published only when SystemFunctionCenter reports that the menu
            // number exists; otherwise the click does nothing.
            bool exist = SystemFunctionCenter.Instance.IsExistMenuNo(menuid);
            if (exist)
            {
                EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<OpenMenuArg>>().Publish(new OpenMenuArg()
                {
                    MenuId = menuid
                });
            }
        }
        #endregion

        #endregion
    }
}
