/*
 * Turns trading inputs into outgoing command and strategy records, and supplies the quantity
 * limits, order lookups and fee checks used around them. GenerationCommand builds command records
 * from an account and a CalcParam, with a second record for the other market on HK commands.
 * GenerationDocStrategy builds a strategy record from a document-file command, and
 * GenerationDocCommand builds a batch of command records from those files. The send ID and total
 * quantity are passed by ref, so callers that loop over accounts keep one running sequence and
 * total across calls. The fee helpers compare fee service results with available capital and
 * report shortfalls through order messages or an error string.
 */
using WELVAVEX.Client.CommonPop.CommonPopParamSet;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.UI;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using Keyboard = System.Windows.Input.Keyboard;
using MessageBox = System.Windows.MessageBox;
using ProductTradeType = WELVAVEX.Client.DataCenter.ProductTradeType;
using Timer = System.Threading.Timer;
using TradeBase.DocumentCommand.Model;

namespace TradeBase
{
    public partial class TradeBaseModel
    {
        /// <summary>
        /// Returns the main command record last, preceded by an other-market record when one is
        /// produced. Each record produced increments sendID once and adds its quantity to
        /// nTotalCommandQty.
        /// </summary>
        public List<StockCommandInfoRsp> GenerationCommand(ref long nTotalCommandQty, ref int sendID, int nBatchNo,int otherBatchNo, AccountItem account,
            CalcParam calcParam, long calQty, string commRemarkInfo = "", string strategy_exec_broker = "", string target_strategy_type = "", string target_strategy_param = "", int buyDir = 0, int sellDir = 0)
        {
            // A null calcParam returns an empty list before sendID or the running total is
            // touched.
            if (calcParam == null) return new List<StockCommandInfoRsp>();
            var stockDs = new List<StockCommandInfoRsp>();

            var nMinUnit = calcParam.Stockcode.MinUnit;
            // The sign of calQty is dropped because the side comes from account.Direction, so
            // Command_qty is never negative.
            var ncommandQty = Math.Abs(calQty);

            // The workflow lookup only affects Command_executor. The executor is 0 unless the
            // config requires a trader, and in a PB system it is also 0 when no workflow is found
            // or its workflow_type is 4.
            var dto = DataToNoMap.Instance.GetProductWorkFlowByNo(account.AccountInfo.ProductNo);

            // sendID is incremented before use. Example: with sendID 10 passed in, the main record
            // gets 11; if an other-market record follows, that one gets 12 and the caller sees 12
            // afterwards.
            sendID++;
            var stockInfo = new StockCommandInfoRsp
            {
                SendID = sendID,
                Product_No = account.AccountInfo.ProductNo,
                Exch_group_No = account.AccountInfo.ExchGroupNo,
                AssetAccoNo = account.AccountInfo.AssetAccoNo,
                Exchange_no = calcParam.Stockcode.ExchangeNo,
                ComboCode = calcParam.ComboCode == null ? " " : calcParam.ComboCode.ComboCode,
                StockCode = calcParam.Stockcode.Code,
                MinUnit = calcParam.Stockcode.MinUnit,
                Command_dir = account.Direction,
                Batch_no = nBatchNo,
                Command_qty = ncommandQty,
                Limit_price = account.OrderPrice,
                LimitActualPrice = account.CommActualLimitPrice,
                Command_amt = Math.Round(account.AllAMT * (double)ncommandQty, 2),
                StockAccount = account.StockAccount,
                Command_executor = ConfigDataCenter.IsCommandNeedTrader ? (ConfigDataCenter.IsPBSystem && (dto == null || dto.workflow_type == 4) ? 0 : calcParam.Command_executor.OperatorNo) : 0,
            };

            // The direction is remapped from buyDir and sellDir: 1 with buyDir 2 becomes 5, 1 with
            // buyDir 5 becomes 8, and 2 with sellDir 8 becomes 7. Every other combination keeps
            // account.Direction.
            stockInfo.Command_dir = account.Direction;

            if (stockInfo.Command_dir == 1 && buyDir == 2)
            {
                stockInfo.Command_dir = 5;
            }
            else if (stockInfo.Command_dir == 1 && buyDir == 5)
            {
                stockInfo.Command_dir = 8;

            }
            else if (stockInfo.Command_dir == 2 && sellDir == 8)
            {
                stockInfo.Command_dir = 7;
            }

            // The begin date and time are always 0, parsed from the string "0".
            var tempBeginDate = "0";
            var tempBeginTime = "0";
            stockInfo.Command_begin_date = Convert.ToInt32(tempBeginDate);
            stockInfo.Command_begin_time = Convert.ToInt32(tempBeginTime);

            // The end fields come from CommandEndDate formatted and parsed as integers, for
            // example 14:30:05 becomes 143005. In a PB system the end date is replaced by the
            // operator's init date, but the end time still comes from CommandEndDate.
            tempBeginDate = calcParam.CommandEndDate.ToString("yyyyMMdd");
            tempBeginTime = calcParam.CommandEndDate.ToString("HHmmss");
            stockInfo.Command_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : Convert.ToInt32(tempBeginDate);
            stockInfo.Command_end_time = Convert.ToInt32(tempBeginTime);
            stockInfo.Product_Name = account.AccountInfo.ProductName;
            stockInfo.ExchGroupName = account.AccountInfo.ExchGroupName;
            stockInfo.StockName = calcParam.Stockcode.Name;
            stockInfo.AssetAccoName = account.AccountInfo.AssetAccoName;
            stockInfo.CommandMsg = "指令正在发送中。。。";
            stockInfo.OrderMsg = "指令正在发送中。。。";
            stockInfo.Str_Temp = sendID.ToString();


            stockInfo.Command_oper_way = calcParam.CommandOperWay;
            stockInfo.AccoConcatInfo = GetAccoConcatInfo(account, calcParam);
            stockInfo.Command_operator_name = OperatorManager.Instance.GetOperatorInfo().OperatorName;

            // The rate defaults to 1.0. IsHK switches it to the exchange's average rate, and the
            // HKStock client type then overrides it with a rate keyed by account, exchange,
            // direction and currency, so the second check wins when both apply.
            var rate = 1.0;
            if (calcParam.IsHK)
            {
                rate = HKRateDC.Ins.GetAvgRate(calcParam.Stockcode.ExchangeNo);
            }

            if (calcParam.ClientType == ClientType.HKStock)
            {
                rate = HKRateDC.Ins.GetRate(new AccountKey(account.PdNo, account.AssetAccoNo, account.ExchangeNo),
                    calcParam.Stockcode.ExchangeNo, calcParam.Dir, calcParam.Stockcode.CurrencyType);
            }
            // The same ratio helper is called twice: with quantity 0 for the current holding
            // ratio, and with Command_qty for the ratio after the command.
            stockInfo.Hold_nav_ratio = account.getAfterNavRatio(calcParam.QtyTypeInfo.Qty_type,
                                                                         calcParam.LastPrice,
                                                                          0, rate);

            stockInfo.After_Hold_nav_ratio = account.getAfterNavRatio(calcParam.QtyTypeInfo.Qty_type,
                                                                         calcParam.LastPrice,
                                                                         stockInfo.Command_qty, rate);


            // A non-blank remark is prefixed with the current user name and today's date as
            // yyyyMMdd, and ends with ';' plus a newline. A blank remark becomes an empty string.
            var remarkInfo = string.IsNullOrWhiteSpace(calcParam.RemarkInfo) ? "" :
                ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd")
                + calcParam.RemarkInfo + ";" + Environment.NewLine;

            stockInfo.Remark_Info = remarkInfo;

            stockInfo.OperatorID = account.CommandOperator;
            // A non-blank commRemarkInfo argument is used as is. Otherwise the JSON remark is
            // generated from the account and parameters.
            stockInfo.Comm_Remark_Info = string.IsNullOrWhiteSpace(commRemarkInfo)? GetCommRemarkInfo(account, calcParam) : commRemarkInfo;
            stockInfo.strategy_exec_broker = strategy_exec_broker;
            stockInfo.target_strategy_type = target_strategy_type;
            stockInfo.target_strategy_param = target_strategy_param; 

            #region 港股 - 两地数据
            // For HK commands with a positive OtherExchQty, a copy of the main record is made for
            // the other market. Its exchange number is swapped between 3 and 4, and any value
            // other than 3 maps to 3. It gets its own send ID, batch number otherBatchNo, quantity
            // and amount.
            if (calcParam.IsCommand && calcParam.IsHK)
            {
                // 另一市场
                if (account.OtherExchQty > 0)
                {
                    sendID++;
                    var stockInfo2 = new StockCommandInfoRsp(stockInfo)
                    {
                        SendID = sendID,
                        ComboCode = calcParam.ComboCode == null ? " " : calcParam.ComboCode.ComboCode,
                        Batch_no = otherBatchNo,
                        LimitActualPrice = account.CommActualLimitPrice,
                        CommandMsg = "指令正在发送中。。。",
                        OrderMsg = "指令正在发送中。。。",
                        Str_Temp = sendID.ToString(),
                        AccoConcatInfo = GetAccoConcatInfo(account, calcParam),
                        strategy_exec_broker = strategy_exec_broker,
                        target_strategy_type = target_strategy_type,
                        target_strategy_param = target_strategy_param,
                        Exchange_no = stockInfo.Exchange_no == 3 ? 4 : 3,
                        Command_qty = Math.Abs((long)account.OtherExchQty),
                        Command_amt = Math.Round(account.AllAMT * account.OtherExchQty, 2)
                    };
                    // 持仓比例
                    var dir = DirectionConst.PositiveDir.Contains(account.Direction) ? 1 : (DirectionConst.NegativeDir.Contains(account.Direction) ? -1 : 0);
                    // The existing position is the one matching product, asset account, exchange
                    // group and code but on a different exchange number from the selected stock.
                    var stockPosiData = PosiDC.Ins.StockPosi.Find(p => p.Product.No == account.AccountInfo.ProductNo
                        && p.AssetAccount.No == account.AccountInfo.AssetAccoNo && p.ExchGroup.No == account.AccountInfo.ExchGroupNo
                        && p.StockCode == calcParam.Stockcode.Code && p.ExchangeNo != calcParam.Stockcode.ExchangeNo);
                    // NAV below 1e-06 gives a ratio of 0 instead of dividing. Example: holding
                    // 1000, buy direction (+1), quantity 500, price 2, rate 0.9 and NAV 1,000,000
                    // give an after ratio of 1500 × 2 × 0.9 / 1,000,000 = 0.0027.
                    stockInfo2.Hold_nav_ratio = stockPosiData == null ? 0
                       : (account.AccountInfo.ProductNAV < 1e-06 ? 0
                           : (stockPosiData.HoldQty * calcParam.LastPrice * rate / account.AccountInfo.ProductNAV));
                    stockInfo2.After_Hold_nav_ratio = account.AccountInfo.ProductNAV < 1e-06 ? 0
                        : (((stockPosiData == null ? 0 : stockPosiData.HoldQty) + dir * stockInfo2.Command_qty) * calcParam.LastPrice * rate / account.AccountInfo.ProductNAV);
                    // The account's stock account is switched to the other exchange before this
                    // record's remark is generated. The main record's remark was built earlier,
                    // from the account state before the switch.
                    account.SetStockAcco(stockInfo2.Exchange_no);
                    stockInfo2.Comm_Remark_Info = string.IsNullOrWhiteSpace(commRemarkInfo) ? GetCommRemarkInfo(account, calcParam) : commRemarkInfo;
                    stockInfo2.Command_oper_way = calcParam.CommandOperWay;
                    LogHelper.Logger.Debug(string.Format("生成指令另一个市场:{0}", account.OtherExchQty));
                    // The running total includes both records, so one HK command can add two
                    // quantities to nTotalCommandQty.
                    nTotalCommandQty += stockInfo2.Command_qty;
                    stockDs.Add(stockInfo2);
                }
            }
            #endregion
            LogHelper.Logger.Debug(string.Format("生成指令:{0},港股:{1},参数:{2}", calcParam.IsCommand, calcParam.IsHK, stockInfo.Comm_Remark_Info));
            nTotalCommandQty += stockInfo.Command_qty;


            // The format string begins with the operation way concatenated in front of it. Any
            // braces in that value would therefore be read as format items.
            string tempLog = string.Format(stockInfo.Command_oper_way + "指令，账户：{0}，净值:{1},持仓数量{2},数量策略：{3},数量参数：{4}{5} ,订单数量{6},最新价{7},订单价格{8} ,可用金额{9},分配方式:{10},证券代码：{11},订单方向：{12},交易员：{13},有效时间：{14},备注{15}", account.AccountInfo, account.AccountInfo.NAV.ToString(), account.StockPositionInfo == null ? 0 : account.StockPositionInfo.OrderAvailableQty
                                                              , calcParam.QtyTypeInfo.Name_type, calcParam.Volume, calcParam.VolumeUnit, account.CalcOrderQty, calcParam.LastPrice, stockInfo.Limit_price, this.GetAvailableAmt(account, calcParam), calcParam.AllotTypeInfo == null ? "" : calcParam.AllotTypeInfo.Name_type, calcParam.Stockcode.Code, calcParam.DirName, stockInfo.Command_executor, calcParam.CommandEndDate.ToString(), calcParam.RemarkInfo);

            LogHelper.Logger.Debug(tempLog);

            // The main record is added after the other-market record, so callers that take the
            // last element get the main one.
            stockDs.Add(stockInfo);
            return stockDs;
        }

        /// <summary>
        /// Builds the JSON remark from the group name, account text, NAV parameter, current and
        /// begin position quantities (0 without a position), the price inputs and the last price (0
        /// without real-time data). For Qty_type 5 with Dir 2 it passes the position's
        /// command-available quantity; otherwise it passes the account's command-available amount.
        /// </summary>
        private string GetCommRemarkInfo(AccountItem account, CalcParam calcParam)
        {
            var commRemarkInfo =
                    JSONHelper.CommandParamToJSON(calcParam.AccountGroupName, account.ToAccouString(),
                                 account.GetNavParam(calcParam.QtyTypeInfo.Qty_type, account.CoNo, account.PdNo),
                                 account.StockPositionInfo == null ? 0 :account.StockPositionInfo.CurrentQty,
                                 account.StockPositionInfo == null ? 0 : account.StockPositionInfo.BeginQty,
                                 calcParam.QtyTypeInfo.Qty_type == 5 && calcParam.Dir == 2 ? (account.StockPositionInfo == null ? 0 : account.StockPositionInfo.CommandAvailableQty) : account.AccountInfo.CommandAvailable,
                                 calcParam.DirName, calcParam.QtyTypeInfo.Name_type, calcParam.Volume.ToString(),
                                 calcParam.VolumeUnit, calcParam.AllotTypeInfo.Name_type, calcParam.Price,
                                 calcParam.RealTimeData != null ? calcParam.RealTimeData.LastPrice : 0,
                                 0);
            return commRemarkInfo;
        }

        private string GetAccoConcatInfo(AccountItem account, CalcParam calcParam)
        {
            // The value returned is calcParam.AccoConcatInfo in every branch.
            if (calcParam.IsHK && calcParam.IsCommand)
            {
                var tempJson = JSONHelper.CommandParamToJSONStringForCopyCommInfo(calcParam.GroupID.ToString(), calcParam.DirName, calcParam.QtyTypeInfo.Name_type,
                        (double)calcParam.Volume, calcParam.AllotTypeInfo.Name_type, calcParam.Price);
            }

            return calcParam.AccoConcatInfo;
        }

        /// <summary>
        /// Checks are made in order: no stock code gives 1,000,000, and an exchange number above 6
        /// gives int.MaxValue. HK stocks get the smaller of 3000 lots and MaxQty; for example
        /// MinUnit 500 and MaxQty 2,000,000 give 1,500,000. Other stocks pick a limit from the
        /// price type.
        /// </summary>
        private int GetMaxQty(CalcParam calcParam)
        {
            if (calcParam.Stockcode == null)
            {
                return 1000000;
            }
            if (calcParam.Stockcode.ExchangeNo > 6)
            {
                return int.MaxValue;
            }
            
            if (calcParam.Stockcode.IsHK)
            {
                int qty = 3000 * calcParam.Stockcode.MinUnit;
                int max_qty = (int)calcParam.Stockcode.MaxQty;
                return Math.Min(qty, max_qty);
            }
            else
            {
                // Without a price type, the plain MaxQty applies. Price type 12 uses
                // AfterMarketMaxQty, types 2 to 7 use MarketPriceMaxQty, and anything else uses
                // MaxQty; every result is cast to int.
                if (calcParam.PriceTypeInfo == null)
                {
                    return (int) calcParam.Stockcode.MaxQty;
                }
                else
                {
                    if (calcParam.PriceTypeInfo.Price_type == 12)
                    {
                        return (int)calcParam.Stockcode.AfterMarketMaxQty;
                    }
                    else if (calcParam.PriceTypeInfo.Price_type == 2 || calcParam.PriceTypeInfo.Price_type == 3
                     || calcParam.PriceTypeInfo.Price_type == 4 || calcParam.PriceTypeInfo.Price_type == 5
                     || calcParam.PriceTypeInfo.Price_type == 6 || calcParam.PriceTypeInfo.Price_type == 7)
                    {
                        return (int) calcParam.Stockcode.MarketPriceMaxQty;
                    }
                    else
                    {
                        return (int) calcParam.Stockcode.MaxQty;
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list when calcParam or its stock is missing.
        /// </summary>
        public List<OrderInfo> FindOrderInfosByPrice(CalcParam calcParam, double price)
        {
            List<OrderInfo> list = new List<OrderInfo>();
            if (calcParam == null || calcParam.Stockcode == null)
                return list;
            int commonOperatorNo = OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no;
            // Matches securities orders by exact double equality on the limit price, plus stock
            // code, exchange and the current operator's common operator number. A price that
            // differs only by rounding finds nothing.
            foreach (var data in OrderDC.Secu.FindAll(p => p.LimitPrice == price && p.StockCode == calcParam.Stockcode.StockCode && p.ExchNo == calcParam.Stockcode.ExchangeNo && p.OperatorNo == commonOperatorNo))
            {
                OrderInfo info = new OrderInfo(data);
                list.Add(info);
            }
            return list;
        }

        /// <summary>
        /// Sends one batch fee request for the BUY orders only. Each buy order gets an Index
        /// counting from 0, and its fields are written as ';'-terminated lists, so two orders give
        /// corrsp_id "0;1;". Non-buy orders keep whatever Index they had before.
        /// </summary>
        public void BatchFeeCalculation(ref List<OrderInfo> orderInfos, CalcParam calcparam)
        {
            string spliter = "{0};";
            StringBuilder corrsp_id = new StringBuilder();
            StringBuilder direction = new StringBuilder();
            StringBuilder order_qty = new StringBuilder();
            StringBuilder order_price = new StringBuilder();
            StringBuilder asset_accoNos = new StringBuilder();

            string stockCode = "";
            int exchangeNo = 0;

            var u_index = 0ul;
            foreach (var order in orderInfos.Where(p => p.Direction == Direction.BUY))
            {
                // The stock code and exchange sent with the batch come from the first buy order
                // only.
                if (string.IsNullOrWhiteSpace(stockCode))
                {
                    stockCode = order.StockCode;
                    exchangeNo = order.Exchange_no;
                }
                order.Index = u_index++;

                corrsp_id.AppendFormat(spliter, order.Index);
                direction.AppendFormat(spliter, order.Direction);
                order_qty.AppendFormat(spliter, order.VolumeTotalOriginal);
                order_price.AppendFormat(spliter, order.LimitPrice);
                asset_accoNos.AppendFormat(spliter, order.Asset_account_No);
            }
            var models = ConfigCenter.NewBatchGetOrderFee(corrsp_id.ToString(), direction.ToString(), order_qty.ToString(), order_price.ToString(), asset_accoNos.ToString(), stockCode, exchangeNo);
            if (models != null)
            {
                foreach (FuncprodL_1_118Model item in models)
                {
                    // Each fee result is matched back to its order through corrsp_id against the
                    // Index set above.
                    OrderInfo order = orderInfos.FirstOrDefault(p => p.Index == item.corrsp_id);
                    AccountData ac = AccountDC.Ins.Find(p => p.ExchGroup.No == order.Exch_group_No && p.Product.No == order.Product_No && p.AssetAccount.No == order.Asset_account_No);
                    if (ac != null)
                    {
                        // When the frozen amount exceeds the capital available for these
                        // parameters, the order is marked with InValidHitMsg "1". Its OrderMsg and
                        // Remark are then set to a text showing the frozen amount and the
                        // capital's Available value.
                        if (order != null && item.order_frozen_amt > GetAvailableAmt(ac.Capital, calcparam))
                        {
                            order.InValidHitMsg = "1";
                            order.OrderMsg = "可用资金不足，订单冻结金额：" + item.order_frozen_amt + "，可用资金" + ac.Capital.Available;
                            order.Remark = order.OrderMsg;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Non-buy orders pass without a fee call. Buy orders fail with errorMsg set when the fee
        /// service result exceeds the account's Available amount.
        /// </summary>
        public bool FeeCalculation(ref OrderInfo orderInfo, ref string errorMsg, CalcParam calcParam, AccountItem account)
        {
            if (orderInfo.Direction != Direction.BUY)
                return true;
            if (ConfigCenter.NewGetOrderFee(orderInfo.Asset_account_No, orderInfo.Exchange_no, orderInfo.StockCode, orderInfo.Direction,
                (double)orderInfo.VolumeTotalOriginal, orderInfo.LimitPrice, calcParam.PriceTypeInfo.Price_type) > account.AccountInfo.Available)
            {
                errorMsg = "可用资金不足";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the position data centre to query stock positions again.
        /// </summary>
        public void QueryPosition()
        {
            PosiDC.Ins.StockPosi.QueryData();
        }

        /// <summary>
        /// Refreshes securities capital data.
        /// </summary>
        public void QueryCapital()
        {
            CapitalDC.Secu.Refresh();
        }

        /// <summary>
        /// 根据预生成指令文件转成指令
        /// </summary>
        public List<StockCommandInfoRsp> GenerationDocCommand(IEnumerable<DocumentCommandModel> docCommands)
        {
            var result = new List<StockCommandInfoRsp>();
            // One batch number is taken for the whole call, so every record built from these
            // document commands shares the same Batch_no.
            int batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.PRE_PREPARE_BizNo);
            foreach (var docCommand in docCommands)
            {
                var lastPrice = QuotationDC.Instance.GetLastPrice(docCommand.ExchNo, docCommand.StockCode, 5000);
                // A price of 0 falls back to the last quote for LimitActualPrice and the amount,
                // while Limit_price stays 0. Example: quantity 1000 at price 0 with last price
                // 12.34 gives Command_amt 12340.
                var actualPrice = docCommand.Price == 0 ? lastPrice : docCommand.Price;
                // Unlike GenerationCommand, these records carry no SendID and have empty remark
                // and concatenation fields. They keep the document batch number and ID so results
                // can be traced back to the file rows.
                var commandInfo = new StockCommandInfoRsp
                {
                    Product_No = docCommand.ProductNo,
                    Exch_group_No = docCommand.ExchGroupNo,
                    AssetAccoNo = docCommand.AssetAccountNo,
                    Exchange_no = docCommand.ExchNo,
                    ComboCode = " ",
                    StockCode = docCommand.StockCode,
                    Command_dir = docCommand.Dir,
                    Batch_no = batchNo,
                    Command_qty = (long)docCommand.Qty,
                    Limit_price = docCommand.Price,
                    LimitActualPrice = actualPrice,
                    Command_amt = Math.Round(actualPrice * (double)docCommand.Qty, 2),
                    Command_executor = docCommand.CommandExcutor,
                    Command_begin_date = docCommand.BeginDate,
                    Command_begin_time = docCommand.BeginTime,
                    Command_end_date = docCommand.EndDate,
                    Command_end_time = docCommand.EndTime,
                    ProductName = docCommand.ProductName,
                    ExchGroupName = docCommand.ExchGroupName,
                    AssetAccoName = docCommand.AssetAccoName,
                    CommandMsg = "指令正在发送中。。。",
                    OrderMsg = "指令正在发送中。。。",
                    Command_oper_way = docCommand.CommandOperWay,
                    AccoConcatInfo = "",
                    Command_operator_name = OperatorManager.Instance.GetOperatorInfo().OperatorName,
                    Remark_Info = "",
                    OperatorID = docCommand.CommandOperator,
                    Comm_Remark_Info = "",
                    DocCommandBatchNo = docCommand.DocBatchNo,
                    DocCommandId = docCommand.DocCommandId
                };

                result.Add(commandInfo);
            }

            return result;

        }

        /// <summary>
        /// Builds one strategy record per document command. A price of 0 sets PriceType 1, and
        /// otherwise PriceType 2. StrategyAmt is quantity times price, so it is 0 for price 0.
        /// </summary>
        public StrategyInfo GenerationDocStrategy(DocumentCommandModel docCommand
            , int nStrategyBatchNo, int nOrderBatchNo)
        {
            var strategy = new StrategyInfo
            {
                DocCommandBatchNo = docCommand.DocBatchNo,
                DocCommandId = docCommand.DocCommandId,
                ProductNo = docCommand.ProductNo,
                AssetAccoNo = docCommand.AssetAccountNo,
                ExchGroupNo = docCommand.ExchGroupNo,
                StockCode = docCommand.StockCode,
                ExchangeNo = docCommand.ExchNo,
                CommandBatchNo = docCommand.CommBatchNo,
                CommandId = docCommand.CommandId,
                StrategyBatchNo = nStrategyBatchNo,
                StrategyOperWay = "1016",
                StrategyPrice = docCommand.Price,
                PriceType = docCommand.Price == 0 ? 1 : 2,
                StrategyPriceType = docCommand.PriceType,
                Dir = docCommand.Dir,
                StrategyQty = docCommand.Qty,
                StrategyAmt = docCommand.Qty * docCommand.Price,
                TargetStrategyType = docCommand.StrategyType,
                BatchNo = nOrderBatchNo,
            };
            DateTime beginTime, endTime;
            beginTime = endTime = DateTime.Now;
            string msg = "";
            // If the plan time cannot be converted, the error is logged and both times stay at the
            // current time instead of stopping the build.
            if (!CalculateHelper.GetStrategySAET(docCommand.PlanTime, ref beginTime, ref endTime, ref msg, docCommand.ExchNo))
            {
                LogHelper.Logger.Error("时间转换错误！" + msg);
            }
            StringBuilder sb = new StringBuilder();
            string tmp = "{0};{1}^";
            // 强制减8小时
            var d = beginTime.Subtract(new TimeSpan(8, 0, 0)).ToString(@"yyyyMMdd\-HH\:mm\:ss");
            sb.AppendFormat(tmp, "StartTime", d);
            d = endTime.Subtract(new TimeSpan(8, 0, 0)).ToString(@"yyyyMMdd\-HH\:mm\:ss");
            sb.AppendFormat(tmp, "EndTime", d);
            sb.AppendFormat(tmp, "ExecutionPeriod", docCommand.PlanTime);
            // The parameter string is "StartTime;...^EndTime;...^ExecutionPeriod;...^" followed
            // directly by the document's own target strategy parameters.
            string param = sb.ToString() + docCommand.TargetStrategyParam;
            strategy.TargetStrategyParam = param;
            strategy.StrategyExecBroker = docCommand.StrategyExecBroker;

            // The minimum strategy order amount is read from the pre-prepare config and defaults
            // to 0 when the setting is absent.
            strategy.MinStrategyOrderAmt = ConfigCenter.Instance.GetConfigDouble(ConfigType.CT_PRE_PREPARE_CONFIG,
                 "min_strategy_amt", 0d);
            strategy.AccoConcatInfo = "";
            strategy.RemarkInfo = "";
            return strategy;
        }
    }
}
