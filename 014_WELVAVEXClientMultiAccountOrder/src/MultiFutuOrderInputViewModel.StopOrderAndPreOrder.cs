/*
 * Builds futures stop-profit/stop-loss orders and pre-placed orders for several accounts at once
 * from the view model's current selection, and opens the parameter dialog whose saved settings
 * feed st. DoSPSLOK and DoPreOrderOK follow the same path: ValidateControl, a batch number from
 * the operator, a tick-shifted price, an optional one-time confirmation about closing today's
 * positions, then each selected account's quantity split into PreOrderInfo pieces no larger than
 * the contract's MaxQty. The collected list, st and the last computed price go to
 * PreOrderViewModel, and DoAfterOrder runs only when that call returns true. The
 * stop-profit/stop-loss path first rejects any opening direction. Each command is created on first
 * get and reused afterwards.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.BizException;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.MultiAccountOrder
{
    public partial class MultiFutuOrderInputViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// Created on first access and cached in setParamCommand, so every later get returns the
        /// same instance to the bindings.
        /// </summary>
        public ICommand SetParamCommand
        {
            get
            {
                if (setParamCommand == null)
                {
                    setParamCommand = new DelegateCommand(DoSetParam);
                }
                return setParamCommand;
            }
        }

        private void DoSetParam()
        {
            // A fresh dialog view model is made on each call; the chosen settings come back
            // through ConfigCenter, not through this object.
            FutuMultOrderParamDlgViewModel viewModel = new FutuMultOrderParamDlgViewModel();
            // Only an explicit true applies the new settings; false or null leaves st and the
            // buttons unchanged.
            bool? result = ShowDialog<SetParamDlg.FutuMultOrderParamDlgView>(viewModel);
            if (result == true)
            {
                // Re-reads the values saved under configtype into st. The third argument is the
                // fallback: price types 0, IsAllSelected true, and ContiAutoCalc false, read from
                // the key "ContiIsAutoCalc".
                st.BuyPriceType = ConfigCenter.Instance.GetConfigInt(configtype, "buy_price_type", 0);
                st.SellPriceType = ConfigCenter.Instance.GetConfigInt(configtype, "sell_price_type", 0);
                st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);
                st.ContiAutoCalc = ConfigCenter.Instance.GetConfigBool(configtype, "ContiIsAutoCalc", false);
                // Called only after st has been refreshed, so anything these methods read from st
                // sees the new settings.
                InitKJParam();
                InitBtnContent();
            }
        }

        // 校验方法
        public bool ValidateControl()
        {
            // Returns true when validation fails, after showing an alert, and callers return on
            // true. The contract is checked before the account group, so when neither is set only
            // the contract alert appears.
            if (SelectedContractCode == null)
            {
                Alert("请先选择一个代码！");
                return true;
            }

            if (AccountGroupInfo == null)
            {
                Alert("请先选择账户组！");
                return true;
            }

            return false;
        }
        /// <summary>
        /// Uses Telerik's DelegateCommand, whose handler takes the command parameter object, unlike
        /// the parameterless Prism command above. It is created once and cached in _okSPSLCommand.
        /// </summary>
        public ICommand OKSPSLCommand
        {
            get
            {
                if (_okSPSLCommand == null)
                {
                    _okSPSLCommand = new Telerik.Windows.Controls.DelegateCommand(DoSPSLOK);
                }
                return _okSPSLCommand;
            }
        }
        private void DoSPSLOK(object obj)
        {
            // The command parameter obj is not read.
            if (ValidateControl()) return;
            //止盈止损仅支持平仓
            if (IsSelectBuyOpen || IsSelectSellOpen)
            {
                Alert("存在开仓订单，止盈止损仅支持平仓操作！");
                return;
            }
            // In the long/short aim-ratio modes each row carries its own order_dir, so the
            // close-only rule is checked per row. Any selected row with a nonzero quantity whose
            // CalcDir second item is not 2 blocks the whole submission.
            if (IsSelectLongAimRatio || IsSelectShortAimRatio)
            {
                foreach (var account in Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty.Value) > 0))
                {
                    if (CalcDir(account.order_dir).Item2 != 2)
                    {
                        Alert("存在开仓订单，止盈止损仅支持平仓操作！");
                        return;
                    }
                }
            }

            // At least one selected row must have a strictly positive quantity; the build loop
            // below admits any nonzero quantity.
            if (Accounts.Where(p => p.IsSelect && p.OrderQty > 0).Count() <= 0)
            {
                Alert("下单数量为0！");
                return;
            }
            #region 每次循环从合规的股东账户中下单
            // nextSendId numbers the pieces 1, 2, 3 and so on across all accounts in this
            // submission; lastVol sums the volume of every piece.
            long lastVol = 0;
            int nextSendId = 0;
            int batchNo = 0;
            var opinfo = OperatorManager.Instance.GetOperatorInfo();
            // With no operator info the batch number stays 0 and the orders carry batch 0. A
            // returned 0 aborts with an alert before anything is built.
            if (opinfo != null)
            {
                batchNo = opinfo.GetOrderBatchNo();
                if (batchNo == 0)
                {
                    Alert("调用获取批号接口失败");
                    return;
                }
            }
            // Kept so each account restarts from the same value; every piece in one submission
            // carries this batch number.
            int batchNo1 = batchNo;
            // Example: Price 3500, ShiftValue 2 and StepPrice 1 give 3502 for buy close, buy open
            // or buy close today, and 3498 otherwise. The long cast truncates ShiftValue to whole
            // ticks.
            double price = (double)Price.Value;
            //买平、买开、买平今 +   否则 -
            if (IsSelectBuyClose || IsSelectBuyOpen || IsSelectBuyCloseToday)
            {
                price += (long)ShiftValue.Value * (double)SelectedContractCode.StepPrice;
            }
            else
            {
                price -= (long)ShiftValue.Value * (double)SelectedContractCode.StepPrice;
            }
            // Holds every piece to be sent, not only rejected ones.
            List<PreOrderInfo> Errs = new List<PreOrderInfo>();
            bool isConfirmTodayPos = false;
            // Visits only selected rows with a nonzero quantity, in Accounts order; the IsSelect
            // test inside repeats this filter.
            foreach (var item in Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty.Value) > 0))
            {
                if (item.IsSelect)
                {
                    int dir = 0; int contract = 0;
                    //同方向反向段加:根据每行下单方向调整买开 买平 卖开 卖平
                    if (IsSelectLongAimRatio || IsSelectShortAimRatio)
                    {
                        // Aim-ratio rows take their direction and open/close flag from CalcDir and
                        // set their own price: order_dir "110" or "120" shifts up, any other code
                        // shifts down. Because price is overwritten on each such row, the value
                        // left after the loop is the last row's.
                        var dirs = CalcDir(item.order_dir);
                        dir = dirs.Item1;
                        contract = dirs.Item2;
                        if (item.order_dir == "110" || item.order_dir == "120")
                        {
                            price = (double)Price.Value + (long)ShiftValue.Value * (double)SelectedContractCode.StepPrice;

                        }
                        else
                        {
                            price = (double)Price.Value - (long)ShiftValue.Value * (double)SelectedContractCode.StepPrice;
                        }
                    }
                    else
                    {
                        // Outside aim-ratio mode every row uses the panel's shared orderdir and
                        // contrcdir.
                        dir = orderdir;
                        contract = contrcdir;
                    }


                    // Runs only for contracts flagged IsTipsCloseToday. The position is searched
                    // over all data and filtered in memory on contract, exchange group, product,
                    // asset account, exchange, hedge type and side. The side is long when selling
                    // to close or close today, and short otherwise.
                    if (SelectedContractCode.IsTipsCloseToday)
                    {
                        //是否存在平今仓, 查出所有数据再判断，带上所有条件查询不到数据
                        var item_new = ((DictionaryDataCollection<FutuPosiKey, FutuPosiData>)PosiDC.Ins.FutuPosi).AllData().FirstOrDefault(p => p.codeNo == SelectedContractCode.CodeNo
                                && p.Account.ExchGroup.No == item.AccountInfo.Exch_group_No
                                && p.Account.Product.No == item.AccountInfo.Product_No
                                && p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo
                                && p.ExchNo == SelectedContractCode.ExchangeNo
                                && (IsSelectSellClose || IsSelectSellCloseToday ? (int)DM_LngshtType.dml_Long : (int)DM_LngshtType.dml_Short) == p.LngshtType
                                && SelectInvestmentType.Qty_type == p.HedgeType);
                        
                        // Warns when a position was found, contrcdir is not the long value, and
                        // the released quantity minus the four captured quantities is positive,
                        // e.g. 10 - 0 - 2 - 0 - 3 = 5.
                        if (item_new != null && contrcdir != (int)DM_LngshtType.dml_Long && item_new.StrikeReleasQty - item_new.TodayStrikeCaptQty - item_new.TodayTradeCaptQty - item_new.StrikeCaptQty - item_new.TradeCaptQty > 0)
                        {
                            // The question is asked at most once per submission. Declining returns
                            // before anything is sent, so rows already built are dropped too.
                            if (!isConfirmTodayPos)
                            {
                                var conResult = Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下单？", CreateMessageBoxEventArg.DefaultButtonFocus.None);
                                if (conResult == false)
                                {
                                    Commom.LogHelper.Logger.Debug("该合约与方向存在平今仓可能，平仓将产生较高的费用,不继续下单" + item.AccountInfo.ToString() + "_" + SelectedContractCode.Code + "_" + SelectedContractCode.ExchangeNo);
                                    return;
                                }
                                else
                                {
                                    // From here on, later matching rows skip the dialog.
                                    isConfirmTodayPos = true;
                                }
                            }
                            else
                            {
                                // After one confirmation, later matching rows are only logged and
                                // are still ordered.
                                Commom.LogHelper.Logger.Debug("该合约与方向存在平今仓可能，平仓将产生较高的费用,不继续下单" + item.AccountInfo.ToString() + "_" + SelectedContractCode.Code + "_" + SelectedContractCode.ExchangeNo);
                            }
                        }
                    }

                    DataToNoMap.Instance.GetProductWorkFlowByNo(item.AccountInfo.Product_No);
                    // Restores the shared batch number before each account's pieces are built.
                    batchNo = batchNo1;
                    // MaxQty must be positive, because a zero limit makes the modulo below throw
                    // DivideByZeroException.
                    int maxSignalVol = (int)SelectedContractCode.MaxQty;
                    long vol = item.OrderQty.Value;
                    // Splits vol so the remainder goes first and full lots follow. With MaxQty 10:
                    // 25 gives 5, 10, 10; 20 gives 10, 10; 7 gives 7 and stops, since 0 < 10. The
                    // do-while yields at least one piece per row.
                    do
                    {
                        nextSendId++;
                        // All pieces of one row share account, contract, hedge type, direction,
                        // batch number and price; only SendId and OrderVolume differ.
                        var po = new PreOrderInfo()
                        {
                            //本地编码
                            SendId = nextSendId,
                            //产品编码
                            pd_no = item.AccountInfo.Product_No,
                            //交易所组编码
                            exch_group_no = item.AccountInfo.Exch_group_No,
                            //资产账户编码
                            asset_acco_no = item.AccountInfo.AssetAccoNo,
                            //市场编码
                            exch_no = SelectedContractCode.ExchangeNo,
                            //市场名称
                            Exchange_name = SelectedContractCode.ExchangeName,
                            //开平方向
                            contrc_dir = contract,
                            OrderPriceMinUnit = (double)SelectedContractCode.StepPrice,
                            //投机 套利 套保
                            hedge_type = SelectInvestmentType.Qty_type,
                            //合约编码
                            contrc_code = SelectedContractCode.Code,
                            //合约名称
                            contrc_name = SelectedContractCode.Name,
                            //订单批号
                            pre_batch_no = (ulong)batchNo,
                            //报单方向
                            OrderDirection = dir,
                            OrderVolume = vol == 0 ? 0 : vol % maxSignalVol == 0 ? maxSignalVol : vol % maxSignalVol,

                            OrderPrice = price,
                            Product_Name = item.AccountInfo.Product_Name,
                            Exch_Group_Name = item.AccountInfo.ExchGroupName,
                            AssetAccoName = item.AccountInfo.AssetAccoName,
                            StockName = SelectedContractCode.Name,
                            order_oper_way = "2035",
                            OrderMsg = "下单中。。。"
                        };
                        // Pieces are appended in creation order, which is the order handed to
                        // PreOrderViewModel.
                        lastVol += po.OrderVolume;
                        Errs.Add(po);

                        #region 2013期货单账号预埋订单下单日志
                        // Logs each piece at debug level. The account slot and the amount slot are
                        // written as empty strings, and the position quantity is 0 when
                        // StockPositionInfo is null.
                        string content = string.Format("13期货多账户预埋订单,账户:{0},净值:{1},持仓数量:{2},市场编号:{3},股东账户:{4},开平方向:{5},精度:{6},套保标志:{7},证券代码:{8},方向:{9},订单批号:{10},数量:{11},订单价格:{12},订单金额:{13}。",
                            item.AccountInfo,
                            item.AccountInfo.NAV,
                            item.StockPositionInfo == null ? 0 : item.StockPositionInfo.OrderAvailableQty,//持仓数量
                            po.exch_no, "",//市场编号、股东账户
                            po.contrc_dir,
                            po.OrderPriceMinUnit,
                            po.hedge_type,
                            po.contrc_code,
                            po.OrderDirection,
                            po.pre_batch_no,
                            po.OrderVolume,
                            po.OrderPrice,
                            ""
                            );
                        Commom.LogHelper.Logger.Debug(content);
                        #endregion
                        // After the first piece vol is an exact multiple of MaxQty, so the loop
                        // condition ends it at 0.
                        vol -= po.OrderVolume;
                    } while (vol >= maxSignalVol);
                }
            }
            #endregion

            // Reached when no row passed the filters; the alert goes through Dispatcher.Invoke.
            if (Errs.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可下单的账户！"); });
                return;
            }

            // price here is the loop's final value, which in aim-ratio mode is the last row's
            // price. DoAfterOrder runs only when this call returns true.
            if (PreOrderViewModel.DoFutuSPSLOK(Errs, st,price))
            {
                DoAfterOrder();
            }
        }
        /// <summary>
        /// Telerik command for the pre-order button, created once and cached in _okPreOrderCommand.
        /// </summary>
        public ICommand OKPreOrderCommand
        {
            get
            {
                if (_okPreOrderCommand == null)
                {
                    _okPreOrderCommand = new Telerik.Windows.Controls.DelegateCommand(DoPreOrderOK);
                }
                return _okPreOrderCommand;
            }
        }
        private void DoPreOrderOK(object obj)
        {
            // Builds the same piece list as DoSPSLOK, but without the close-only checks, so
            // opening directions are allowed; the list goes to DoFutuPreOrderOK.
            if (ValidateControl()) return;

            // Needs at least one selected row with a positive quantity before a batch number is
            // requested.
            if (Accounts.Where(p => p.IsSelect && p.OrderQty > 0).Count() <= 0)
            {
                Alert("下单数量为0！");
                return;
            }
            #region 每次循环从合规的股东账户中下单
            long lastVol = 0;
            int nextSendId = 0;
            int batchNo = 0;
            var opinfo = OperatorManager.Instance.GetOperatorInfo();
            if (opinfo != null)
            {
                batchNo = opinfo.GetOrderBatchNo();
                if (batchNo == 0)
                {
                    Alert("调用获取批号接口失败");
                    return;
                }
            }
            int batchNo1 = batchNo;
            // Same shift rule as the stop path: buy close, open or close today adds ShiftValue
            // ticks, and everything else subtracts them.
            double price = (double)Price.Value;
            //买平、买开、买平今 +   否则 -
            if (IsSelectBuyClose || IsSelectBuyOpen || IsSelectBuyCloseToday)
            {
                price += (long)ShiftValue.Value * (double)SelectedContractCode.StepPrice;
            }
            else
            {
                price -= (long)ShiftValue.Value * (double)SelectedContractCode.StepPrice;
            }
            List<PreOrderInfo> Errs = new List<PreOrderInfo>();
            bool isConfirmTodayPos = false;
            foreach (var item in Accounts.Where(p => p.IsSelect && Math.Abs(p.OrderQty.Value) > 0))
            {
                if (item.IsSelect)
                {
                    int dir = 0; int contract = 0;
                    //同方向反向段加:根据每行下单方向调整买开 买平 卖开 卖平
                    if (IsSelectLongAimRatio || IsSelectShortAimRatio)
                    {
                        var dirs = CalcDir(item.order_dir);
                        dir = dirs.Item1;
                        contract = dirs.Item2;
                        // Per-row rule in aim-ratio mode: "110" or "120" adds the tick shift, and
                        // other codes subtract it.
                        if (item.order_dir=="110" ||item.order_dir=="120")
                        {
                            price = (double)Price.Value + (long)ShiftValue.Value * (double)SelectedContractCode.StepPrice;

                        }
                        else
                        {
                            price = (double)Price.Value - (long)ShiftValue.Value * (double)SelectedContractCode.StepPrice;
                        }
                    }
                    else
                    {
                        dir = orderdir;
                        contract = contrcdir;
                    }


                    // Same one-time close-today confirmation as the stop path; declining cancels
                    // the whole pre-order submission.
                    if (SelectedContractCode.IsTipsCloseToday)
                    {
                        //是否存在平今仓, 查出所有数据再判断，带上所有条件查询不到数据
                        var item_new = ((DictionaryDataCollection<FutuPosiKey, FutuPosiData>)PosiDC.Ins.FutuPosi).AllData().FirstOrDefault(p => p.codeNo == SelectedContractCode.CodeNo
                                && p.Account.ExchGroup.No == item.AccountInfo.Exch_group_No
                                && p.Account.Product.No == item.AccountInfo.Product_No
                                && p.Account.AssetAccount.No == item.AccountInfo.AssetAccoNo
                                && p.ExchNo == SelectedContractCode.ExchangeNo
                                && (IsSelectSellClose || IsSelectSellCloseToday ? (int)DM_LngshtType.dml_Long : (int)DM_LngshtType.dml_Short) == p.LngshtType
                                && SelectInvestmentType.Qty_type == p.HedgeType);
                        if (item_new != null && contrcdir != (int)DM_LngshtType.dml_Long&&item_new.StrikeReleasQty - item_new.TodayStrikeCaptQty - item_new.TodayTradeCaptQty - item_new.StrikeCaptQty - item_new.TradeCaptQty > 0)
                        {
                            if (!isConfirmTodayPos)
                            {
                                var conResult = Confirm("该合约与方向存在平今仓可能，平仓将产生较高的费用，是否继续下单？", CreateMessageBoxEventArg.DefaultButtonFocus.None);
                                if (conResult == false)
                                {
                                    Commom.LogHelper.Logger.Debug("该合约与方向存在平今仓可能，平仓将产生较高的费用,不继续下单" + item.AccountInfo.ToString() + "_" + SelectedContractCode.Code + "_" + SelectedContractCode.ExchangeNo);
                                    return;
                                }
                                else
                                {
                                    isConfirmTodayPos = true;
                                }
                            }
                            else
                            {
                                Commom.LogHelper.Logger.Debug("该合约与方向存在平今仓可能，平仓将产生较高的费用,不继续下单" + item.AccountInfo.ToString() + "_" + SelectedContractCode.Code + "_" + SelectedContractCode.ExchangeNo);
                            }
                        }
                    }

                    DataToNoMap.Instance.GetProductWorkFlowByNo(item.AccountInfo.Product_No);
                    batchNo = batchNo1;
                    // Same remainder-first split: MaxQty 10 and quantity 35 give pieces of 5, 10,
                    // 10 and 10.
                    int maxSignalVol = (int)SelectedContractCode.MaxQty;
                    long vol = item.OrderQty.Value;
                    do
                    {
                        nextSendId++;
                        var po = new PreOrderInfo()
                        {
                            //本地编码
                            SendId = nextSendId,
                            //产品编码
                            pd_no = item.AccountInfo.Product_No,
                            //交易所组编码
                            exch_group_no = item.AccountInfo.Exch_group_No,
                            //资产账户编码
                            asset_acco_no = item.AccountInfo.AssetAccoNo,
                            //市场编码
                            exch_no = SelectedContractCode.ExchangeNo,
                            //市场名称
                            Exchange_name = SelectedContractCode.ExchangeName,
                            //开平方向
                            contrc_dir = contract,
                            OrderPriceMinUnit = (double)SelectedContractCode.StepPrice,
                            //投机 套利 套保
                            hedge_type = SelectInvestmentType.Qty_type,
                            //合约编码
                            contrc_code = SelectedContractCode.Code,
                            //合约名称
                            contrc_name = SelectedContractCode.Name,
                            //订单批号
                            pre_batch_no = (ulong)batchNo,
                            //报单方向
                            OrderDirection = dir,
                            OrderVolume = vol == 0 ? 0 : vol % maxSignalVol == 0 ? maxSignalVol : vol % maxSignalVol,

                            OrderPrice = price,
                            Product_Name = item.AccountInfo.Product_Name,
                            Exch_Group_Name = item.AccountInfo.ExchGroupName,
                            AssetAccoName = item.AccountInfo.AssetAccoName,
                            StockName = SelectedContractCode.Name,
                            order_oper_way = "2035",
                            OrderMsg = "下单中。。。"
                        };
                        lastVol += po.OrderVolume;
                        Errs.Add(po);

                        #region 2013期货单账号预埋订单下单日志
                        string content = string.Format("13期货多账户预埋订单,账户:{0},净值:{1},持仓数量:{2},市场编号:{3},股东账户:{4},开平方向:{5},精度:{6},套保标志:{7},证券代码:{8},方向:{9},订单批号:{10},数量:{11},订单价格:{12},订单金额:{13}。",
                            item.AccountInfo,
                            item.AccountInfo.NAV,
                            item.StockPositionInfo == null ? 0 : item.StockPositionInfo.OrderAvailableQty,//持仓数量
                            po.exch_no, "",//市场编号、股东账户
                            po.contrc_dir,
                            po.OrderPriceMinUnit,
                            po.hedge_type,
                            po.contrc_code,
                            po.OrderDirection,
                            po.pre_batch_no,
                            po.OrderVolume,
                            po.OrderPrice,
                            ""
                            );
                        Commom.LogHelper.Logger.Debug(content);
                        #endregion
                        vol -= po.OrderVolume;
                    } while (vol >= maxSignalVol);
                }
            }
            #endregion

            if (Errs.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可下单的账户！"); });
                return;
            }

            // Pre-orders go to DoFutuPreOrderOK with the same list, st and last computed price;
            // DoAfterOrder runs only on true.
            if (PreOrderViewModel.DoFutuPreOrderOK(Errs, st,price))
            {
                DoAfterOrder();
            }
        }
        /// <summary>
        /// Telerik command bound to DoOK, created once and cached in okCommand.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new Telerik.Windows.Controls.DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }
    }
}
