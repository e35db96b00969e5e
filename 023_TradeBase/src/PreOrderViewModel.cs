/*
 * Builds conditional (pre) orders, shows a confirmation dialog and then a feedback dialog, and
 * sends the confirmed requests asynchronously. Rows come from calculation parameters
 * (DoPreOrderOK), from existing orders (DoSwitchPreOrderOK), or from prepared futures lists
 * (DoFutuPreOrderOK, DoFutuSPSLOK). The feedback view model, held in prehintView, raises an event
 * with request DTOs, which the matching SendPreOrderInfo overload sends on a background task.
 * Responses come back through Instance_OnPreOrderReceviedCallBack and reach the feedback view only
 * while prehintView is set. Each flow therefore subscribes the event, shows the feedback dialog,
 * then unsubscribes and clears the field, in that order.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;

#endregion

// ReSharper disable once CheckNamespace
namespace TradeBase
{
    /// <summary>
    ///     条件单
    /// </summary>
    public class PreOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for IsPreOrder.
        /// </summary>
        private Visibility _IsPreOrder;

        /// <summary>
        /// Set only while a feedback dialog is being shown and reset to null once it returns; the
        /// receive callback checks it, so responses arriving after that are not forwarded.
        /// </summary>
        private PreOrderHintViewModel prehintView; //条件单下达反馈

        /// <summary>
        ///     条件单
        /// </summary>
        public PreOrderViewModel()
            : base()
        {
            // Read from ConfigDataCenter once at construction; a later config change is not
            // reflected unless the setter is called again.
            IsPreOrder = ConfigDataCenter.IsPreOrder ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        ///     条件单下单 按钮是否显示
        /// </summary>
        public Visibility IsPreOrder
        {
            get { return _IsPreOrder; }
            set
            {
                // The property name is passed as a string literal, so renaming the property means
                // updating this literal for change notification to match.
                base.SetProperty(ref _IsPreOrder, value, "IsPreOrder");
            }
        }

        #region 期权条件单下单

        /// <summary>
        ///     委托下单
        /// </summary>
        /// <param name="obj"></param>
        public void DoPreOrderOK(object obj, CalcParam calcParam, List<AccountItem> accounts)
        {
            //开始先获取条件单的批号
            var preBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.PreOrder);
            // A batch number of zero is treated as failure: nothing is built and no dialog is
            // shown.
            if (preBatchNo == 0)
            {
                Alert("获取条件单批号失败");
                return;
            }

            // Collects the rows for whichever branch runs below; SendId numbering starts at 1 in
            // both branches.
            var preOrderInfos = new List<PreOrderInfo>();
            // Computed once from calcParam's single code, so every row and the confirm dialog
            // share the same flag; exchange numbers 3 and 4 give true, e.g. ExchangeNo 1 gives
            // false.
            var isSZorECN = calcParam.Stockcode.ExchangeNo == 3 || calcParam.Stockcode.ExchangeNo == 4; //是否是深交所或者ECN
            // Taken from the same code's IsBond and passed to every row as the second constructor
            // flag.
            var isSJSM = calcParam.Stockcode.IsBond;

            //生成条件单列表
            if (calcParam.StrategyParamModel != null &&
                calcParam.IsArithmeticTrade) //如果是算法交易
            {
                // The fair-trade setting only produces a warning here; generation still goes
                // ahead.
                if (calcParam.StrategyParamModel.FairTrade)
                {
                    Alert("预埋单算法不支持绝对公平，将使用本次公平进行下单");
                }
                var strategyInfos = new List<StrategyInfo>();
                // Receives the reason text from GenerationStrategyInfos when generation fails.
                var msg = string.Empty;

                //生成条件单的时候  策略单的条件单也要生成
                if (
                    !calcParam.StrategyParamModel.GenerationStrategyInfos(accounts, calcParam, ref strategyInfos, ref msg,
                        0))
                {
                    // The alert is skipped when there is no text, but the method returns either
                    // way with no dialog shown.
                    if (msg != string.Empty && msg != "")
                    {
                        Alert(msg);
                    }
                    return;
                }
                // Rows are numbered 1..n in the order GenerationStrategyInfos produced them.
                var sendId = 0;
                foreach (var info in strategyInfos)
                {
                    sendId++;
                    // Only the first two constructor arguments vary; the remaining three are
                    // always false, null and false in this file.
                    var pidmodel = new PreOrderInfo(isSZorECN, isSJSM, false, null, false)
                    {
                        SendId = sendId,
                        comm_opor = info.OperNo,
                        comm_id = info.CommandId,
                        comm_batch_no = info.CommandBatchNo,
                        pd_no = info.ProductNo,
                        Product_Name = info.ProductName,
                        exch_group_no = info.ExchGroupNo,
                        Exch_Group_Name = info.ExchGroupName,
                        asset_acco_no = info.AssetAccoNo,
                        AssetAccoName = info.AssetAccoName,
                        combo_code = info.ComboCode,
                        StockCode = info.StockCode,
                        StockName = info.StockName,
                        exch_no = info.ExchangeNo,
                        Exchange_name = info.ExchangeName,

                        OrderDirection = info.Dir,
                        OrderVolume = (long)info.StrategyQty,
                        OrderPrice = info.StrategyPrice,
                        price_type = info.PriceType
                    };
                    //精度
                    if (calcParam.Stockcode != null)
                    {
                        // Price step, offset step and volume precision come from
                        // calcParam.Stockcode and are identical for every row; if Stockcode is
                        // null they keep PreOrderInfo's defaults.
                        pidmodel.OrderPriceMinUnit = (double)calcParam.Stockcode.StepPrice;
                        pidmodel.OffsetMinUnit = (double)calcParam.Stockcode.StepPrice;
                        pidmodel.VolumeDecimal = calcParam.Stockcode.Precision;
                    }
                    // Strategy execution fields are copied unchanged from the generated
                    // StrategyInfo.
                    pidmodel.strategy_exec_broker = info.StrategyExecBroker;
                    pidmodel.strategy_exec_kind = info.StrategyExecKind;
                    pidmodel.target_strategy_type = info.TargetStrategyType;
                    pidmodel.target_strategy_param = info.TargetStrategyParam;
                    // Strategy rows take PreStrategyOperWay, while the plain-order branch uses
                    // PreOrderOperWay.
                    pidmodel.order_oper_way = calcParam.PreStrategyOperWay;
                    // 1 marks a row as a strategy pre-order; the plain-order branch sets 0.
                    pidmodel.is_strategy_pre = 1;
                    pidmodel.strategy_batch_no = info.StrategyBatchNo;
                    // Every row in this call shares the batch number fetched at the start, e.g.
                    // batch 1005 gives pre_batch_no 1005 on all rows.
                    pidmodel.pre_batch_no = (ulong)preBatchNo;

                    preOrderInfos.Add(pidmodel);
                }
            }
            else
            {
                //生成委托对象列表
                List<OrderInfo> orderInfos = new List<OrderInfo>();
                // Both counters are passed by ref to the generators, which may advance them.
                long totalVolume = 0;
                int indexOfList = 0;
                // A split order goes through SplitOrderParamModel, otherwise through Model; if the
                // chosen model is null, no orders are added and the empty-list alert below fires.
                if (calcParam.IsSplitOrder) //需要拆单
                {
                    if (calcParam.SplitOrderParamModel != null)
                    {
                        // A further batch number is requested here and handed to the generator,
                        // separate from preBatchNo, which is still the value written to
                        // pre_batch_no.
                        var orders = calcParam.SplitOrderParamModel.GenerationMulitSplitOrder(ref totalVolume,
                            ref indexOfList,
                            CommomDC.Ins.GetBizBatchNo(BizNoType.PreOrder), accounts, calcParam);
                        orderInfos.AddRange(orders);
                    }
                }
                else
                {
                    if (calcParam.Model != null)
                    {
                        var orders = calcParam.Model.GenerationMutilOrder(ref totalVolume, ref indexOfList,
                            CommomDC.Ins.GetBizBatchNo(BizNoType.PreOrder), accounts, calcParam);
                        orderInfos.AddRange(orders);
                    }
                }
                //生成委托确认列表
                indexOfList = 0;
                // indexOfList is reset to 0 just before this loop, so SendId restarts at 1
                // whatever the generator left in it.
                foreach (var order in orderInfos)
                {
                    indexOfList++;
                    var pidmodel2 = new PreOrderInfo(isSZorECN, isSJSM, false, null, false)
                    {
                        SendId = indexOfList,
                        comm_opor = order.Operator_no,
                        pd_no = order.Product_No,
                        Product_Name = order.Product_Name,
                        exch_group_no = order.Exch_group_No,
                        Exch_Group_Name = order.Exch_Group_Name,
                        asset_acco_no = order.Asset_account_No,
                        AssetAccoName = order.Asset_Account_Name,
                        combo_code = order.ComboCode,
                        StockCode = order.StockCode,
                        StockName = order.StockName,
                        exch_no = order.Exchange_no,
                        Exchange_name = order.Exchange_name,
                        OrderDirection = order.Direction,
                        OrderVolume = order.VolumeTotalOriginal,
                        price_type = order.PriceType,
                        comm_id = order.Command_id,
                        comm_batch_no = order.Command_Batch_no
                    };

                    // When no price is needed the row price is 0; otherwise it is the generated
                    // order's LimitPrice.
                    if (calcParam.NeedPrice)
                    {
                        pidmodel2.OrderPrice = order.LimitPrice; //价格
                    }
                    else
                    {
                        pidmodel2.OrderPrice = 0; //不需要价格
                    }

                    //精度
                    if (calcParam.Stockcode != null)
                    {
                        pidmodel2.OrderPriceMinUnit = (double)calcParam.Stockcode.StepPrice;
                        pidmodel2.OffsetMinUnit = (double)calcParam.Stockcode.StepPrice;
                        pidmodel2.VolumeDecimal = calcParam.Stockcode.Precision;
                    }

                    // All rows get the initial batch number, not the one handed to the generator.
                    pidmodel2.pre_batch_no = (ulong)preBatchNo;
                    pidmodel2.order_oper_way = calcParam.PreOrderOperWay;
                    // 0 marks a plain (non-strategy) pre-order row.
                    pidmodel2.is_strategy_pre = 0;
                    preOrderInfos.Add(pidmodel2);
                }
            }

            // Reached when generation produced nothing, e.g. when the model is null; the alert
            // runs through Dispatcher.Invoke.
            if (preOrderInfos.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可下单的账户！"); }, "DoPreOrderOK", 189);
                return;
            }

            var vm = new PreOrderConfirmDlgViewModel();
            // The confirm dialog gets calcParam.Price as a double, and true for the fourth
            // argument only when this is not algorithmic trading.
            vm.LoaderPreOrderInfos(preOrderInfos, calcParam.LocalConfig, (double)calcParam.Price,
                !calcParam.IsArithmeticTrade,
                isSZorECN, isSJSM);
            var ret = ShowDialog<PreOrderConfirmDlgView>(vm);
            // Both false and null (dialog closed without a result) abort without sending.
            if (ret != true)
            {
                return;
            }
            // A fresh feedback view model is created for each call and subscribed to the
            // option-request event.
            prehintView = new PreOrderHintViewModel(); //反馈视图
            prehintView.OnSendOrderInfo += SendPreOrderInfo; //订单下达函数
            prehintView.TitilText = "条件单下达反馈";
            // Given both the original rows and the confirm dialog's PreOrderList, so the feedback
            // can relate the submitted list to what was generated.
            prehintView.ShowOrderInfoRsps(preOrderInfos, vm.PreOrderList);
            ShowDialog<PreOrderHintView>(prehintView);
            // Unsubscribing after the dialog returns keeps handlers from piling up on later calls
            // and ends routing of callbacks to this view.
            prehintView.OnSendOrderInfo -= SendPreOrderInfo;
            prehintView = null;
        }
        #endregion

        #region 委托转条件单下单
        /// <summary>
        ///     委托转条件单下下单
        /// </summary>
        public void DoSwitchPreOrderOK(List<OrderInfo> orderList, StrategyParamModel strategyParamModel,
            SetupTemplateModel localConfig, ConfigType? configType = null
            )
        {
            //开始先获取条件单的批号
            var preBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.PreOrder);
            // Same zero-batch rule as in DoPreOrderOK.
            if (preBatchNo == 0)
            {
                Alert("获取条件单批号失败");
                return;
            }

            var preOrderInfos = new List<PreOrderInfo>();
            // True if any order is on exchange 3 or 4; it is used only for the confirm dialog,
            // while each row computes its own flag, e.g. orders on exchanges 1 and 3 give a dialog
            // flag of true and a row flag of false for the first order.
            var isSZorECN = orderList.FirstOrDefault(o => o.Exchange_no == 3 || o.Exchange_no == 4) != null;
            // True if any order's StockType is in 21..49 other than 27; e.g. 21 or 49 counts, 27
            // or 50 does not.
            var isOption = orderList.FirstOrDefault(o => o.StockType >= 21 && o.StockType <= 49 && o.StockType != 27) != null;

            // The algorithmic path is taken only when a strategy model is given and flagged as
            // algorithmic.
            if (strategyParamModel != null && strategyParamModel.IsArithmeticTrade) //算法
            {
                if (strategyParamModel.FairTrade)
                {
                    Alert("预埋单算法不支持绝对公平，将使用本次公平进行下单");
                }
                List<StrategyInfo> strategyInfos = new List<StrategyInfo>();
                string strDesInfo = string.Empty;
                //生成条件单的时候  策略单的条件单也要生成
                if (!strategyParamModel.GenerationStrategyInfos(orderList, ref strategyInfos, ref strDesInfo))
                {
                    // Shown whenever generation fails, even if strStesInfo is empty.
                    Alert(strDesInfo);
                    return;
                }
                var sendId = 0;
                foreach (var info in strategyInfos)
                {
                    // The flags are worked out per strategy row, using the same exchange rule and
                    // the same 21..49-except-27 rule as above, applied to the looked-up code.
                    var isSZorECN_ = info.ExchangeNo == 3 || info.ExchangeNo == 4;
                    var isSJSM_ = false;
                    var codeData = CodeDC.Ins.FastFindFirst(info.ExchangeNo, info.StockCode);
                    if (codeData != null && codeData.CodeInfo != null && codeData.CodeInfo.StockType >= 21 &&
                        codeData.CodeInfo.StockType <= 49 && codeData.CodeInfo.StockType != 27)
                    {
                        isSJSM_ = true;
                    }

                    sendId++;
                    var pidmodel = new PreOrderInfo(isSZorECN_, isSJSM_, false, null, false)
                    {
                        SendId = sendId,
                        comm_opor = info.OperNo,
                        comm_id = info.CommandId,
                        comm_batch_no = info.CommandBatchNo,
                        pd_no = info.ProductNo,
                        Product_Name = info.ProductName,
                        exch_group_no = info.ExchGroupNo,
                        Exch_Group_Name = info.ExchGroupName,
                        asset_acco_no = info.AssetAccoNo,
                        AssetAccoName = info.AssetAccoName,
                        combo_code = info.ComboCode,
                        StockCode = info.StockCode,
                        StockName = info.StockName,
                        exch_no = info.ExchangeNo,
                        Exchange_name = info.ExchangeName,

                        OrderDirection = info.Dir,
                        OrderVolume = (long)info.StrategyQty,
                        OrderPrice = info.StrategyPrice,
                        OrderPriceOffset = info.OffsetPrice,
                        price_type = info.PriceType
                    };
                    // Preselects the option whose ParamValue equals PrePriceType; it stays null if
                    // none matches.
                    pidmodel.SelectedOrderPriceType = pidmodel.OrderPriceTypeInfos.FirstOrDefault(o => o.ParamValue == info.PrePriceType);
                    // When the code is found, price step and precision come from that instrument
                    // rather than from one shared code.
                    var stockInfo = CodeDC.Ins.FastFindFirst(info.ExchangeNo, info.StockCode);
                    if (stockInfo != null)
                    {
                        pidmodel.OrderPriceMinUnit = (double)stockInfo.CodeInfo.StepPrice;
                        pidmodel.OffsetMinUnit = (double)stockInfo.CodeInfo.StepPrice;
                        pidmodel.VolumeDecimal = stockInfo.CodeInfo.Precision;
                    }
                    // For limit-price rows a limit option is inserted at index 0 and selected,
                    // overriding the selection made above.
                    if (info.PriceType == (int)PriceType.LimitPrice)
                    {
                        pidmodel.OrderPriceTypeInfos.Insert(0, new PreParamModel("限价", (int)PriceType.LimitPrice));
                        pidmodel.SelectedOrderPriceType =
                            pidmodel.OrderPriceTypeInfos.FirstOrDefault(
                                o => o.ParamValue == (int)PriceType.LimitPrice);

                        pidmodel.OStrategyPriceType = info.OStrategyPriceType;
                        // For region-priced strategies, price and offset are zeroed even though
                        // they were just copied from info.
                        if (info.OStrategyPriceType == (int)StrategyPriceTpe.RegionPrice)
                        {
                            pidmodel.OrderPrice = 0;
                            pidmodel.OrderPriceOffset = 0;
                        }
                    }
                    pidmodel.strategy_exec_broker = info.StrategyExecBroker;
                    pidmodel.strategy_exec_kind = info.StrategyExecKind;
                    pidmodel.target_strategy_type = info.TargetStrategyType;
                    pidmodel.target_strategy_param = info.TargetStrategyParam;
                    // In this flow the operation way comes from each generated StrategyInfo, not
                    // from a method parameter.
                    pidmodel.order_oper_way = info.OrderOperWay;
                    pidmodel.is_strategy_pre = 1;
                    pidmodel.strategy_batch_no = info.StrategyBatchNo;
                    pidmodel.pre_batch_no = (ulong)preBatchNo;

                    preOrderInfos.Add(pidmodel);
                }
            }
            else
            {
                // Numbers the plain rows 1..n in orderList order.
                var x = 0;
                foreach (var order in orderList)
                {
                    var isSZorECN_ = order.Exchange_no == 3 || order.Exchange_no == 4;
                    // Row flags come from the order itself: exchange 3 or 4, and StockType in
                    // 21..49 other than 27.
                    var isSJSM_ = order.StockType >= 21 && order.StockType <= 49 && order.StockType != 27;

                    x++;
                    var pidmodel = new PreOrderInfo(isSZorECN_, isSJSM_, false, null, false)
                    {
                        SendId = x,
                        comm_opor = order.Operator_no,
                        pd_no = order.Product_No,
                        Product_Name = order.Product_Name,
                        exch_group_no = order.Exch_group_No,
                        Exch_Group_Name = order.Exch_Group_Name,
                        asset_acco_no = order.Asset_account_No,
                        AssetAccoName = order.Asset_Account_Name,
                        combo_code = order.ComboCode,
                        StockCode = order.StockCode,
                        StockName = order.StockName,
                        exch_no = order.Exchange_no,
                        Exchange_name = DictSubEntryConverter.GetDictByFiled("exch_no", order.Exchange_no.ToString()),
                        OrderDirection = order.Direction,
                        OrderVolume = order.VolumeTotalOriginal,
                        price_type = order.PriceType //价格类型
                    };
                    // Preselects by the order's PrePriceType; it is null if no option matches.
                    pidmodel.SelectedOrderPriceType = pidmodel.OrderPriceTypeInfos.FirstOrDefault(o => o.ParamValue == order.PrePriceType);
                    pidmodel.comm_id = order.Command_id;
                    pidmodel.comm_batch_no = order.Command_Batch_no;
                    // Starts from LimitPrice; for limit-price orders it is replaced below by
                    // LPrice.
                    pidmodel.OrderPrice = order.LimitPrice;

                    if (order.PriceType == (int)PriceType.LimitPrice)
                    {
                        // As in the strategy branch, the limit option is inserted first and
                        // selected, replacing the preselection.
                        pidmodel.OrderPriceTypeInfos.Insert(0, new PreParamModel("限价", (int)PriceType.LimitPrice));
                        pidmodel.SelectedOrderPriceType =
                            pidmodel.OrderPriceTypeInfos.FirstOrDefault(
                                o => o.ParamValue == (int)PriceType.LimitPrice);
                        pidmodel.OrderPrice = order.LPrice;
                    }

                    // The offset is copied for every order, whatever the price type.
                    pidmodel.OrderPriceOffset = order.OffsetPrice;
                    var stockInfo = CodeDC.Ins.FastFindFirst(order.Exchange_no, order.StockCode);
                    if (stockInfo != null)
                    {
                        pidmodel.OrderPriceMinUnit = (double)stockInfo.CodeInfo.StepPrice;
                        pidmodel.OffsetMinUnit = (double)stockInfo.CodeInfo.StepPrice;
                        pidmodel.VolumeDecimal = stockInfo.CodeInfo.Precision;
                    }

                    pidmodel.pre_batch_no = (ulong)preBatchNo;
                    // Each row keeps the operation way of its source order.
                    pidmodel.order_oper_way = order.Order_oper_way;
                    pidmodel.is_strategy_pre = 0;
                    preOrderInfos.Add(pidmodel);
                }
            }

            if (preOrderInfos.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可下单的账户！"); }, "DoSwitchPreOrderOK", 369);
                return;
            }

            // Logs how many rows were generated, for comparison with the count actually submitted
            // after confirmation.
            LogHelper.Logger.Debug("条件单生成:" + preOrderInfos.Count);
            var vm = new PreOrderConfirmDlgViewModel();
            // The price argument is fixed at 0 here, and configType is passed through unchanged.
            vm.LoaderPreOrderInfos(preOrderInfos, localConfig, 0,
                    !(strategyParamModel != null && strategyParamModel.IsArithmeticTrade),
                    isSZorECN, isOption, configType);
            var ret = ShowDialog<PreOrderConfirmDlgView>(vm);
            if (ret != true)
            {
                return;
            }
            // Logs the size of the confirmed list, which may differ from the generated count.
            LogHelper.Logger.Debug("条件单下达:" + vm.PreOrderList.Count);
            prehintView = new PreOrderHintViewModel();           //反馈视图
            prehintView.OnSendOrderInfo += SendPreOrderInfo;         //订单下达函数
            prehintView.TitilText = "条件单下达反馈";
            prehintView.ShowOrderInfoRsps(preOrderInfos, vm.PreOrderList);
            ShowDialog<PreOrderHintView>(prehintView);
            prehintView.OnSendOrderInfo -= SendPreOrderInfo;
            prehintView = null;

        }
        #endregion
        #region 期货条件单下单

        /// <summary>
        ///     期货普通条件单下单
        /// </summary>
        /// <param name="preOrderConfirmInfos"></param>
        /// <param name="localConfig"></param>
        /// <param name="orderPrice"></param>
        public bool DoFutuPreOrderOK(List<PreOrderInfo> preOrderConfirmInfos, SetupTemplateModel localConfig,
            double orderPrice)
        {
            // An empty futures list is alerted and reported as false to the caller.
            if (preOrderConfirmInfos.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可下单的账户！"); }, "DoFutuPreOrderOK", 398);
                return false;
            }
            // Futures use DlgPreOrderConfirmViewModel, a different confirm dialog from the option
            // flows, loaded with the given price.
            var preOrderDlgVM = new DlgPreOrderConfirmViewModel(); //条件单确认单
            preOrderDlgVM.LoaderPreOrderInfos(preOrderConfirmInfos, localConfig, orderPrice);
            var preOrderRet = ShowDialog<DlgPreOrderConfirmView>(preOrderDlgVM);
            if (preOrderRet != true)
            {
                return false;
            }
            //请求服务端
            prehintView = new PreOrderHintViewModel();
            // The overload bound here is the one whose parameter matches the futures event's
            // delegate type, i.e. the ReqFunctdfutuL_4_47DTO version.
            prehintView.OnFutuSendOrderInfo += SendPreOrderInfo;
            prehintView.TitilText = "条件单下达反馈";
            prehintView.ShowOrderInfoRsps(preOrderConfirmInfos, preOrderDlgVM.PreOrderList);
            ShowDialog<PreOrderHintView>(prehintView);
            prehintView.OnFutuSendOrderInfo -= SendPreOrderInfo;
            prehintView = null;
            // True means the user confirmed and the feedback dialog has closed; it does not
            // reflect whether any request succeeded.
            return true;
        }

        /// <summary>
        ///     期货止盈单或止损单下单
        /// </summary>
        /// <param name="preOrderConfirmInfos"></param>
        /// <param name="localConfig"></param>
        /// <param name="orderPrice"></param>
        public bool DoFutuSPSLOK(List<PreOrderInfo> preOrderConfirmInfos, SetupTemplateModel localConfig,
            double orderPrice)
        {
            if (preOrderConfirmInfos.Count == 0)
            {
                Dispatcher.Invoke(() => { Alert("没有可下单的账户！"); }, "DoFutuSPSLOK", 426);
                return false;
            }
            var preOrderDlgVM = new DlgPreOrderConfirmViewModel(); //条件单确认单
            // Identical to DoFutuPreOrderOK except that rows are loaded with LoaderSPSLInfos.
            preOrderDlgVM.LoaderSPSLInfos(preOrderConfirmInfos, localConfig, orderPrice);
            var preOrderRet = ShowDialog<DlgPreOrderConfirmView>(preOrderDlgVM);
            if (preOrderRet != true)
            {
                return false;
            }
            //请求服务端
            prehintView = new PreOrderHintViewModel();
            prehintView.OnFutuSendOrderInfo += SendPreOrderInfo;
            prehintView.TitilText = "条件单下达反馈";
            prehintView.ShowOrderInfoRsps(preOrderConfirmInfos, preOrderDlgVM.PreOrderList);
            ShowDialog<PreOrderHintView>(prehintView);
            prehintView.OnFutuSendOrderInfo -= SendPreOrderInfo;
            prehintView = null;
            return true;
        }

        #endregion
        #region 期权与期货统一下条件单

        /// <summary>
        ///     发送期权条件单
        /// </summary>
        /// <param name="sendOrderInfos"></param>
        private void SendPreOrderInfo(List<ReqFunctdsecuL_4_42DTO> sendOrderInfos)
        {
            // Sending runs on a background task, so this returns at once and the feedback dialog
            // can open while requests are still going out.
            Task.Factory.StartNew(() =>
            {
                // Operator info is fetched once and used for every request in the batch.
                var optInfor = OperatorManager.Instance.GetOperatorInfo();
                foreach (var sendInfo in sendOrderInfos)
                {
                    string errorMsg;
                    // A failed send only adds its error text to the message log; the loop goes on
                    // with the next request.
                    if (!optInfor.TradeLogic.AsyncSend(sendInfo, out errorMsg, Instance_OnPreOrderReceviedCallBack))
                    {
                        MessageLogCenter.Instance.AddErrorMessage(errorMsg);
                    }
                }
            });
        }

        /// <summary>
        ///     接收回调
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void Instance_OnPreOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Removes this handler from the request's event so the same request does not trigger
            // it again, then forwards the response to the feedback view if one is still open.
            req.OnReceviedCallBack -= Instance_OnPreOrderReceviedCallBack;
            //反馈界面
            if (this.prehintView != null)
            {
                this.prehintView.Instance_OnReceviedCallBack(req, unpacker);
            }
        }

        /// <summary>
        ///     发送期货条件单
        /// </summary>
        /// <param name="sendOrderInfos"></param>
        private void SendPreOrderInfo(List<ReqFunctdfutuL_4_47DTO> sendOrderInfos)
        {
            // Same background send loop as the option overload, for futures request DTOs, with the
            // same callback and error logging.
            Task.Factory.StartNew(() =>
            {
                var optInfor = OperatorManager.Instance.GetOperatorInfo();
                foreach (var sendInfo in sendOrderInfos)
                {
                    string errorMsg;
                    if (!optInfor.TradeLogic.AsyncSend(sendInfo, out errorMsg, Instance_OnPreOrderReceviedCallBack))
                    {
                        MessageLogCenter.Instance.AddErrorMessage(errorMsg);
                    }
                }
            });
        }
        #endregion
    }
}
