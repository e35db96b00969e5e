/*
 * Wires the trading centers to the server in two ways: each loader delegate assigned here is run
 * by a center whenever a screen asks for a refresh, reads its rows through Rows, and hands back
 * null when the read gives null. Each Load call sends its request once and, on success, replaces
 * what a center keeps with the converted rows. The helpers below turn reply rows into grid models,
 * and the Sum helpers group those models by a key, adding up quantities and amounts and taking
 * every other field from the group's first member. Several replies feed two stores at once, so
 * that a list and its sums come from the same read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Exceptions;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.ResourceHelper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The centers loaded after sign-in beside the trading records (TraderDataCenterManager.Init):
    /// the futures desk's orders of the day (tdfutuL.4.101) as order rows and as order grid rows,
    /// its commands (tdfutuL.3.101) and trades (tdfutuL.5.122), and the sums of its commands and
    /// orders (one a batch, account, contract, direction and hedge type), each with its loader
    /// for the screens' Query; the products' adjusted assets (ProductAssetChangeDC, pubL.2.31) and the
    /// asset accounts' trading fees (TradingFeeDC, pubL.2.32); the stock positions by account
    /// (PosiDC.StockPosi, tdsecuL.2.1, as the securities desk's) and their sums per product
    /// (ProductPosiDC), with a loader for the screens' QueryData/Refresh; the strategy summaries,
    /// one a strategy batch (SumStrategyDC, from the strategies of tdsecuL.11.101, whose load also
    /// hands them to the securities center as its mother orders); the securities
    /// center's loaders of the group trade records (units, their stocks, groups held and their
    /// positions: GroupRow) and of its trades (tdsecuL.5.122, as trade rows).
    /// </summary>
    internal static partial class CenterLoads
    {
        /// <summary>
        /// Each block first assigns a center's loaders and then sends that center's one-off Load,
        /// so the loaders already exist when the first replies arrive. Calling Init again would
        /// reassign every delegate and send every Load a second time.
        /// </summary>
        public static void Init()
        {
            FutuTradingDataCenter futu = TraderDataCenterManager.Instance.InFutuTradingDataCenter;
            // The two futures order loaders send the same request separately, so each call queries
            // anew and neither reuses the other's rows.
            futu.OrderLoader = () => Rows<TradingRecordLoads.OrderRow, OrderInfo>(new ReqFunctdfutuL_4_101DTO(DcService.Ins.CommonDTO), ToOrderInfo);
            futu.OrderModelLoader = () => Rows<TradingRecordLoads.OrderRow, OrderInfoModel>(new ReqFunctdfutuL_4_101DTO(DcService.Ins.CommonDTO), ToOrderInfoModel);
            // The reply rows are read straight into FutuCommandInfoModel, and WithNames fills in
            // their names on the same objects rather than on copies.
            futu.CommandLoader = () => Rows<FutuCommandInfoModel, FutuCommandInfoModel>(new ReqFunctdfutuL_3_101DTO(DcService.Ins.CommonDTO), WithNames);
            futu.CommandSumLoader = () =>
            {
                // The sums call whatever CommandLoader holds at the moment they run, so
                // reassigning it also changes where the sums come from. A null read stays null and
                // is not turned into an empty sum list.
                List<FutuCommandInfoModel> commands = futu.CommandLoader();
                return commands == null ? null : SumCommands(commands);
            };
            futu.OrderSumLoader = () =>
            {
                // The raw order rows are read here rather than through OrderLoader, because
                // SumOrders works from OrderRow and not from OrderInfo.
                List<TradingRecordLoads.OrderRow> orders = DcService.Ins.QueryNow<TradingRecordLoads.OrderRow>(new ReqFunctdfutuL_4_101DTO(DcService.Ins.CommonDTO));
                return orders == null ? null : SumOrders(orders);
            };
            // One reply feeds three stores: the order rows, the order grid rows and the order
            // sums. ToOrderInfoModel calls ToOrderInfo again, so each row is converted twice.
            Load<TradingRecordLoads.OrderRow>(new ReqFunctdfutuL_4_101DTO(DcService.Ins.CommonDTO), rows =>
            {
                futu.ReceiveOrderInfos(rows.Select(ToOrderInfo).ToList());
                futu.ReceiveOrderInfoModels(rows.Select(ToOrderInfoModel).ToList());
                futu.ReceiveFutuOrderSumInfos(SumOrders(rows));
            });
            Load<FutuCommandInfoModel>(new ReqFunctdfutuL_3_101DTO(DcService.Ins.CommonDTO), rows =>
            {
                // Commands get their names once, before both stores take them, so the sums copy
                // Product_Name and the other names from already-named commands.
                List<FutuCommandInfoModel> commands = rows.Select(WithNames).ToList();
                futu.ReceiveFutuCommandInfos(commands);
                futu.ReceiveFutuCommandSumInfos(SumCommands(commands));
            });
            // Futures trades go to UpdateTraderInfos, unlike the orders and commands above, which
            // go to Receive… methods.
            Load<TradingRecordLoads.StrikeRow>(new ReqFunctdfutuL_5_122DTO(DcService.Ins.CommonDTO), rows => futu.UpdateTraderInfos(rows.Select(ToTraderInfo).ToList()));
            // The other part of the class assigns a different set of stock and futures loaders
            // from those assigned here, so its place in this method only decides when its
            // task-reminder Load is sent.
            InitRecordLoaders();

            // The stock position store is captured by the product sum loader below, which reads
            // what this store keeps.
            StockPosiDC stockPosi = PosiDC.Ins.StockPosi;
            stockPosi.Loader = () =>
            {
                List<StockPosiData> read = Rows<StockPositionInfoModel, StockPosiData>(new ReqFunctdsecuL_2_1DTO(DcService.Ins.CommonDTO), ToStockPosi);
                // ToStockPosi returns null for a row whose account is not kept, and those nulls
                // are dropped before the product sums are rebuilt. For example, if 3 rows come
                // back and one account is unknown, both lists are built from 2 positions. The
                // product sums are replaced as a side effect of this read, so both stores stay on
                // the same data.
                if (read != null)
                {
                    read = read.Where(p => p != null).ToList();
                    ProductPosiDC.Ins.Replace(SumPerProduct(read));
                }
                return read;
            };
            // This loader sends no query of its own; it sums the positions the stock store holds
            // when it runs.
            ProductPosiDC.Ins.Loader = () => SumPerProduct(stockPosi.AllData());
            Load<StockPositionInfoModel>(new ReqFunctdsecuL_2_1DTO(DcService.Ins.CommonDTO), rows =>
            {
                // The first load filters and sums exactly as the loader above does, so both paths
                // give the same two lists.
                List<StockPosiData> positions = rows.Select(ToStockPosi).Where(p => p != null).ToList();
                stockPosi.Replace(positions);
                ProductPosiDC.Ins.Replace(SumPerProduct(positions));
            });

            SumStrategyDC.Ins.Loader = () =>
            {
                List<StrategyData> strategies = Rows<TradingRecordLoads.StrategyRow, StrategyData>(new ReqFunctdsecuL_11_101DTO(DcService.Ins.CommonDTO), r => r.ToStrategy());
                // A null read stays null. Otherwise each strategy batch becomes one summary row.
                return strategies == null ? null : SumPerBatch(strategies);
            };
            // One strategy reply fills both the strategy summaries and the securities center's
            // mother orders, which are converted by ToMotherOrder in the other part of the class.
            Load<TradingRecordLoads.StrategyRow>(new ReqFunctdsecuL_11_101DTO(DcService.Ins.CommonDTO), rows =>
            {
                SumStrategyDC.Ins.Replace(SumPerBatch(rows.Select(r => r.ToStrategy()).ToList()));
                TraderDataCenterManager.Instance.InStockTradingDataCenter.ReceiveMotherOrders(rows.Select(ToMotherOrder).ToList());
            });

            ProductAssetChangeDC.Ins.Loader = () => Rows<ProductAssetChangeDC.Row, ProductAssetChangeData>(new ReqFuncpubL_2_31DTO(DcService.Ins.CommonDTO), r => r.ToData());
            Load<ProductAssetChangeDC.Row>(new ReqFuncpubL_2_31DTO(DcService.Ins.CommonDTO), rows => ProductAssetChangeDC.Ins.Replace(rows.Select(r => r.ToData()).ToList()));
            // Trading fees get a one-off load only; no loader is assigned here for refreshing
            // them.
            Load<FeeRow>(new ReqFuncpubL_2_32DTO(DcService.Ins.CommonDTO), rows => TradingFeeDC.Ins.Replace(rows.Select(r => r.ToFee()).ToList()));

            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            // The unit and detail loaders read the same row type, GroupRow, from different
            // requests, and each conversion takes only the fields its own request fills.
            stock.StockGroupUnitLoader = () => Rows<GroupRow, StockGroupUnitModel>(new ReqFunctdsecuL_1_34DTO(DcService.Ins.CommonDTO), r => r.ToUnit());
            stock.StockGroupDetailLoader = () => Rows<GroupRow, StockGroupDetailModel>(new ReqFunctdsecuL_1_35DTO(DcService.Ins.CommonDTO), r => r.ToDetail());
            stock.StockGroupInComeLoader = () =>
            {
                // The screens take a held group only with its kept positions, which they read when the group comes.
                stock.QueryStockGroupPositionInfo();
                // The held groups are read only after the position query has been started, so the
                // kept positions the screens need are requested first.
                return Rows<GroupRow, StockGroupInComeModel>(new ReqFunctdsecuL_2_53DTO(DcService.Ins.CommonDTO), r => r.ToInCome());
            };
            stock.StockGroupPositionLoader = () => Rows<GroupRow, StockGroupPositionModel>(new ReqFunctdsecuL_2_54DTO(DcService.Ins.CommonDTO), r => r.ToPosition());
            stock.TraderInfoLoader = () => Rows<TradingRecordLoads.StrikeRow, TraderInfoModel>(new ReqFunctdsecuL_5_122DTO(DcService.Ins.CommonDTO), ToTraderInfo);
            // These command rows go through ToStockCommandInfo, which fills code, remaining
            // quantity and basket. The external command loader in the other part uses
            // ToCommandInfo instead.
            stock.CommandLoader = () => Rows<TradingRecordLoads.CommandRow, StockCommandInfoModel>(new ReqFunctdsecuL_3_101DTO(DcService.Ins.CommonDTO), ToStockCommandInfo);
            // This follows the futures pattern: the sums call the current CommandLoader, and a
            // null read gives null sums.
            stock.CommandSumLoader = () =>
            {
                List<StockCommandInfoModel> commands = stock.CommandLoader();
                return commands == null ? null : SumStockCommands(commands);
            };
            // As with futures commands, one conversion feeds both the command list and its sums.
            Load<TradingRecordLoads.CommandRow>(new ReqFunctdsecuL_3_101DTO(DcService.Ins.CommonDTO), rows =>
            {
                List<StockCommandInfoModel> commands = rows.Select(ToStockCommandInfo).ToList();
                stock.ReceiveStockCommandInfos(commands);
                stock.ReceiveStockCommandSumInfos(SumStockCommands(commands));
            });
        }

        /// <summary>
        /// A row of the group trade loads: a group unit (tdsecuL.1.34, as tdsecuL.1.31 adds it, its
        /// number in combo_id), a unit's stock (tdsecuL.1.35), a group held (tdsecuL.2.53) or a held
        /// group's stock position (tdsecuL.2.54, as tdsecuL.2.51 adds it, its number in
        /// combo_posi_id); each has the fields of its kind.
        /// </summary>
        internal sealed class GroupRow
        {
            /// <summary>
            /// Each conversion takes its RowId from a different field: ToUnit from combo_id,
            /// ToDetail and ToInCome from row_id, and ToPosition from combo_posi_id.
            /// </summary>
            public ulong combo_id { get; set; }
            public ulong row_id { get; set; }
            public ulong combo_posi_id { get; set; }
            public int stock_code_no { get; set; }
            public int co_no { get; set; }
            public int opor_no { get; set; }
            public string combo_code { get; set; }
            public string comb_name { get; set; }
            public int is_public { get; set; }
            public int is_delete { get; set; }
            public string remark_info { get; set; }
            public int exch_no { get; set; }
            public string stock_code { get; set; }
            public long combo_qty { get; set; }
            public int pd_no { get; set; }
            public int asset_acco_no { get; set; }
            public int exch_group_no { get; set; }
            public int open_posi_date { get; set; }
            public int posi_qty { get; set; }
            public double combo_copies { get; set; }
            public double combo_cost { get; set; }
            public int combo_status { get; set; }
            public double realize_pandl { get; set; }

            public StockGroupUnitModel ToUnit()
            {
                // Only an is_delete of exactly 1 gives IsDelete true, so 0, 2 or any other value
                // reads as not deleted.
                return new StockGroupUnitModel { RowId = combo_id, CoNo = co_no, OporNo = opor_no, ComboCode = combo_code, CombName = comb_name, IsPublic = is_public, IsDelete = is_delete == 1, RemarkInfo = remark_info };
            }

            public StockGroupDetailModel ToDetail()
            {
                // The code is looked up by exchange and code. If no match is found, the detail row
                // is still built, with code number 0 and no name.
                CodeData code = CodeDC.Ins.FastFindFirst(exch_no, stock_code);
                return new StockGroupDetailModel
                {
                    RowId = row_id,
                    ComboCode = combo_code,
                    ExchNo = exch_no,
                    StockCode = stock_code,
                    StockCodeNo = code == null ? 0 : code.CodeInfo.CodeNo,
                    StockName = code == null ? null : code.CodeInfo.Name,
                    ComboQty = combo_qty,
                };
            }

            public StockGroupInComeModel ToInCome()
            {
                // The product name is looked up at conversion time, and asset_acco_no is not
                // carried into the row.
                return new StockGroupInComeModel
                {
                    RowId = row_id,
                    ComboCode = combo_code,
                    CoNo = co_no,
                    ProductNo = pd_no,
                    Product_Name = AccountDC.Ins.GetProductName(pd_no),
                    ExchGroupNo = exch_group_no,
                    OpenPosiDate = open_posi_date,
                    ComboCopies = combo_copies,
                    ComboCost = combo_cost,
                    ComboStatus = combo_status,
                    RealizePandl = realize_pandl,
                };
            }

            public StockGroupPositionModel ToPosition()
            {
                // Every position built here has IsShow set to true.
                return new StockGroupPositionModel
                {
                    RowId = combo_posi_id,
                    ComboCode = combo_code,
                    ProductNo = pd_no,
                    AssetAccoNo = asset_acco_no,
                    ExchGroupNo = exch_group_no,
                    OpenPosiDate = open_posi_date,
                    StockCodeNo = stock_code_no,
                    PosiQty = posi_qty,
                    IsShow = true,
                };
            }
        }

        /// <summary>A stock position of a kept account (null for a row without one).</summary>
        private static StockPosiData ToStockPosi(StockPositionInfoModel p)
        {
            // A position is kept only if its product, asset account and exchange group resolve to
            // a kept account. A null here makes the callers drop the row.
            AccountData account = TradingRecordLoads.AccountOf(p.Product_No, p.AssetAccoNo, p.Exch_group_No);
            if (account == null)
            {
                return null;
            }
            // The code is looked up by code number first and by exchange and code second. HoldQty
            // copies CurrentQty, BeginHoldQty copies Begin_qty, and the cost is cast to double.
            return new StockPosiData
            {
                Account = account,
                codeNo = p.StockCodeNo,
                Code = CodeDC.Ins.FastFindFirst(p.StockCodeNo) ?? CodeDC.Ins.FastFindFirst(p.Exchange_no, p.Stock_code),
                ExchangeNo = p.Exchange_no,
                ExchNo = p.Exchange_no,
                StockCode = p.Stock_code,
                InvestType = p.Invest_type,
                CurQty = p.CurrentQty,
                HoldQty = p.CurrentQty,
                BeginQty = p.Begin_qty,
                BeginHoldQty = p.Begin_qty,
                OrderAvailableQty = p.Order_available_qty,
                CommAvailableQty = p.Command_available_qty,
                CostAmt = (double)p.Current_cost_amt,
                IsShow = true,
            };
        }

        /// <summary>The positions summed per product, code and invest type (the account is the first position's).</summary>
        private static List<ProductPosiData> SumPerProduct(IEnumerable<StockPosiData> positions)
        {
            // For example, two positions of the same product in the same code number and invest
            // type, with CurQty 100 and 300, give one row with CurQty 400. Its Account, Code and
            // ExchNo are taken from the first of the two.
            return positions.GroupBy(p => new { p.PdNo, p.codeNo, p.InvestType }).Select(g => new ProductPosiData
            {
                Account = g.First().Account,
                ProductNo = g.Key.PdNo,
                codeNo = g.Key.codeNo,
                InvestType = g.Key.InvestType,
                Code = g.First().Code,
                ExchNo = g.First().ExchangeNo,
                BeginQty = g.Sum(p => p.BeginQty),
                CurQty = g.Sum(p => p.CurQty),
                HoldQty = g.Sum(p => p.HoldQty),
                OrderAvailableQty = g.Sum(p => p.OrderAvailableQty),
                CommAvailableQty = g.Sum(p => p.CommAvailableQty),
                CommBeginAvailableQty = g.Sum(p => p.CommBeginAvailableQty),
                IsShow = true,
            }).ToList();
        }

        /// <summary>A strategy batch's summary: the batch's first strategy's operator, command, code, direction, way and status.</summary>
        private static List<SumStrategyData> SumPerBatch(IEnumerable<StrategyData> strategies)
        {
            // Nothing is added up here: each StrategyBatchNo keeps only its first strategy. A
            // batch holding strategies A and B gives one row built from A.
            return strategies.GroupBy(s => s.StrategyBatchNo).Select(g => g.First()).Select(s => new SumStrategyData
            {
                StrategyBatchNo = s.StrategyBatchNo,
                OperatorNo = s.OperatorNo,
                CommBatchNo = s.CommBatchNo,
                OrderBatchNo = s.OrderBatchNo,
                Code = s.Code,
                StrategyDir = s.StrategyDir,
                StrategyOperWay = s.StrategyOperWay,
                StrategyStatus = s.StrategyStatus,
                StrategyDate = s.StrategyDate,
            }).ToList();
        }

        /// <summary>A row of pubL.2.32: an asset account's fee of a code.</summary>
        internal sealed class FeeRow
        {
            public int asset_acco_no { get; set; }
            public int exch_no { get; set; }
            public string stock_code { get; set; }
            public double fee_ratio { get; set; }
            public double min_fee { get; set; }

            public TradingFeeData ToFee()
            {
                // Each fee row maps one to one onto a fee record, with no lookup.
                return new TradingFeeData { AssetAccoNo = asset_acco_no, ExchNo = exch_no, StockCode = stock_code, FeeRatio = fee_ratio, MinFee = min_fee };
            }
        }

        /// <summary>Sends the query once; the rows go to keep, a failure to the log.</summary>
        private static void Load<TRow>(ReqBaseDTO req, Action<List<TRow>> keep) where TRow : new()
        {
            // The callback's flag decides the outcome. On success the rows go to keep; on failure
            // keep is never called, so what the store held before stays as it was.
            DcService.Ins.Query<TRow>(req, (ok, error, rows) =>
            {
                if (ok)
                {
                    keep(rows);
                }
                else
                {
                    // The log names the function id derived from the request's type and appends
                    // the server's error text.
                    Logger.Error("数据加载失败(" + global::WELVAVEX.Client.Connection.MessageMapping.FunctionIdOf(req.GetType()) + ")：" + error);
                }
            });
        }

        /// <summary>A loader's read: the rows converted, or null when the query failed (the kept ones stay).</summary>
        private static List<T> Rows<TRow, T>(ReqBaseDTO req, Func<TRow, T> convert) where TRow : new()
        {
            // A null read is passed on as null, and an empty list as an empty list, so callers can
            // tell a failed read apart from a read with no rows.
            List<TRow> rows = DcService.Ins.QueryNow<TRow>(req);
            return rows == null ? null : rows.Select(convert).ToList();
        }

        private static OrderInfo ToOrderInfo(TradingRecordLoads.OrderRow row)
        {
            return new OrderInfo(row.ToOrder());
        }

        /// <summary>An order grid row: the order row's values, under the grid's names.</summary>
        private static OrderInfoModel ToOrderInfoModel(TradingRecordLoads.OrderRow row)
        {
            // The order is built first as an OrderInfo, and the grid row copies its resolved
            // names. VolumeTraded goes through double and is cast to int, which cuts off any
            // fraction, so 12.7 becomes 12. InstrumentID repeats StockCode.
            OrderInfo order = ToOrderInfo(row);
            return new OrderInfoModel
            {
                OrderId = order.OrderId,
                Operator_no = order.Operator_no,
                Product_No = order.Product_No,
                Product_Name = order.Product_Name,
                Asset_account_No = order.Asset_account_No,
                Asset_account_name = order.Asset_Account_Name,
                Exch_group_No = order.Exch_group_No,
                Exch_group_name = order.Exch_Group_Name,
                Exchange_no = order.Exchange_no,
                StockCode = order.StockCode,
                InstrumentID = order.StockCode,
                StockCodeNo = order.StockCodeNo,
                StockName = order.StockName,
                Direction = order.Direction,
                LimitPrice = order.LimitPrice,
                VolumeTotalOriginal = order.VolumeTotalOriginal,
                VolumeTraded = (int)Convert.ToDouble((object)order.VolumeTraded),
                CancelAmount = (int)order.CancelAmount,
                Execution_amt = order.Execution_amt,
                OrderStatus = order.OrderStatus,
                Batch_no = order.Batch_no,
                Command_batch_no = order.Command_Batch_no,
                Strategy_id = order.Strategy_id,
            };
        }

        /// <summary>A futures command with the names of its product, asset account, exchange group and operators.</summary>
        internal static FutuCommandInfoModel WithNames(FutuCommandInfoModel c)
        {
            // The command is changed in place and the same object is returned. A pd_no of 0 is
            // filled from the resolved account's product, so 0 with an account of product 12
            // becomes 12 and takes the name of product 12. A nonzero pd_no is kept as it is.
            AccountData account = TradingRecordLoads.AccountOf(c.pd_no, c.asset_acco_no, c.exch_group_no);
            if (c.pd_no == 0 && account != null && account.Product != null)
            {
                c.pd_no = (int)account.Product.No;
            }
            c.Product_Name = AccountDC.Ins.GetProductName(c.pd_no);
            c.Asset_account_name = AccountDC.Ins.GetAssetName(c.asset_acco_no);
            c.Exch_group_name = AccountDC.Ins.GetExchGroupName(c.exch_group_no);
            return c;
        }

        /// <summary>
        /// The futures commands summed per batch, way of operation, account, contract, direction
        /// and hedge type: quantities and traded amounts added up, the rest the first command's.
        /// </summary>
        private static List<FutuCommandSumInfoModel> SumCommands(IEnumerable<FutuCommandInfoModel> commands)
        {
            // Commands join one group only when the batch, way, product, group, account, contract,
            // direction and hedge type all match. Status, operators and dates come from the
            // group's first command.
            return commands.GroupBy(c => new { c.comm_batch_no, c.comm_oper_way, c.pd_no, c.exch_group_no, c.asset_acco_no, c.contrc_code, c.comm_dir, c.hedge_type }).Select(g =>
            {
                FutuCommandInfoModel c = g.First();
                int codeNo;
                // contrc_code_no is converted to a string and parsed as an int. A value that does
                // not parse, or a null, leaves codeNo at 0.
                int.TryParse(Convert.ToString((object)c.contrc_code_no), out codeNo);
                return new FutuCommandSumInfoModel
                {
                    comm_batch_no = c.comm_batch_no,
                    comm_oper_way = c.comm_oper_way,
                    pd_no = c.pd_no,
                    Product_Name = c.Product_Name,
                    exch_group_no = c.exch_group_no,
                    Exch_group_name = c.Exch_group_name,
                    asset_acco_no = c.asset_acco_no,
                    Asset_account_name = c.Asset_account_name,
                    contrc_code = c.contrc_code,
                    contrc_code_no = codeNo,
                    contrc_dir = c.contrc_dir,
                    comm_dir = c.comm_dir,
                    hedge_type = c.hedge_type,
                    comm_opor = c.comm_opor,
                    comm_executor = c.comm_executor,
                    Command_operator_name = c.Command_operator_name,
                    Command_executor_name = c.Command_executor_name,
                    comm_date = c.comm_date,
                    comm_time = c.comm_time,
                    comm_end_date = c.comm_end_date,
                    comm_end_time = c.comm_end_time,
                    comm_sum_status = c.comm_status,
                    comm_sum_approve_status = c.comm_appr_status,
                    strike_status = c.strike_status,
                    comm_qty = g.Sum(x => x.comm_qty),
                    order_qty = g.Sum(x => x.order_qty),
                    strike_qty = g.Sum(x => x.strike_qty),
                    strike_amt = g.Sum(x => x.strike_amt),
                    comm_cancel_qty = g.Sum(x => x.comm_cancel_qty),
                };
            }).ToList();
        }

        /// <summary>A securities command (tdsecuL.3.101) under the names of the command screens' rows.</summary>
        internal static StockCommandInfoModel ToStockCommandInfo(TradingRecordLoads.CommandRow row)
        {
            // A Code that is not a CodeData gives code number 0 and no name.
            CommandData c = row.ToCommand();
            CodeData code = c.Code as CodeData;
            // Remain_Qty is CommandQty minus OrderQty, so 1000 commanded with 600 ordered leaves
            // 400.
            return new StockCommandInfoModel
            {
                Command_id = c.CommandId,
                Batch_no = c.BatchNo,
                Command_operator = c.OperatorNo,
                OperatorID = c.OperatorNo,
                Command_executor = c.CommExecutor,
                Product_No = c.ProductNo,
                Product_Name = c.ProductName,
                AssetAccoNo = c.AssetAccoNo,
                Asset_account_name = c.AssetAccountName,
                Exch_group_No = c.ExchGroupNo,
                Exch_group_name = AccountDC.Ins.GetExchGroupName(c.ExchGroupNo),
                Exchange_no = c.ExchNo,
                StockCode = c.StockCode,
                StockCodeNo = code == null ? 0 : code.CodeInfo.CodeNo,
                StockName = code == null ? null : code.CodeInfo.Name,
                Command_dir = c.CommDir,
                Command_qty = (long)c.CommandQty,
                CommandQty = (long)c.CommandQty,
                Limit_price = c.LimitPrice,
                LimitActualPrice = row.limit_actual_price,
                Command_status = c.CommandStatus,
                Command_oper_way = c.CommOperWay,
                Order_qty = (long)c.OrderQty,
                Execution_qty = (long)c.ExecutionQty,
                Execution_amt = c.ExecutionAmt,
                Remain_Qty = (long)(c.CommandQty - c.OrderQty),
                BasketId = row.basket_id,
            };
        }

        /// <summary>
        /// The securities commands summed per batch, way of operation, account and executor:
        /// quantities and traded amounts added up, the rest the first command's.
        /// </summary>
        private static List<StockCommandSumInfoModel> SumStockCommands(IEnumerable<StockCommandInfoModel> commands)
        {
            // Product, group and account are cast to int for the key. Direction is not in the key,
            // so a sum row shows the first command's direction.
            return commands.GroupBy(c => new { c.Batch_no, c.Command_oper_way, P = (int)c.Product_No, G = (int)c.Exch_group_No, A = (int)c.AssetAccoNo, c.Command_executor }).Select(g =>
            {
                StockCommandInfoModel c = g.First();
                return new StockCommandSumInfoModel
                {
                    Batch_no = (int)c.Batch_no,
                    Command_oper_way = c.Command_oper_way,
                    Product_No = g.Key.P,
                    Product_Name = c.Product_Name,
                    Exch_group_No = g.Key.G,
                    Exch_group_name = c.Exch_group_name,
                    AssetAccoNo = g.Key.A,
                    Asset_account_name = c.Asset_account_name,
                    Command_dir = c.Command_dir,
                    Command_operator = (int)c.Command_operator,
                    Command_executor = c.Command_executor,
                    BasketId = c.BasketId,
                    Command_sum_status = c.Command_status,
                    Command_qty = g.Sum(x => (double)x.Command_qty),
                    Order_qty = g.Sum(x => (double)x.Order_qty),
                    Execution_qty = g.Sum(x => (double)x.Execution_qty),
                    Execution_amt = g.Sum(x => x.Execution_amt),
                    Cancel_qty = g.Sum(x => (double)x.Cancel_qty),
                };
            }).ToList();
        }

        /// <summary>
        /// The futures orders summed per batch, way of operation, account, contract and direction:
        /// quantities and traded amounts added up, the rest the first order's.
        /// </summary>
        private static List<FutuOrderSumInfoModel> SumOrders(IEnumerable<TradingRecordLoads.OrderRow> orders)
        {
            // Null quantities and amounts are counted as 0 in the sums. Null directions are
            // written as 0 in the row, but in the key they stay null.
            return orders.Select(r => r.ToOrder()).GroupBy(o => new { o.BatchNo, o.OrderOperWay, o.ProductNo, o.ExchGroupNo, o.AssetAccoNo, o.StockCode, o.OrderDir }).Select(g =>
            {
                OrderData o = g.First();
                return new FutuOrderSumInfoModel
                {
                    order_batch_no = o.BatchNo,
                    order_oper_way = o.OrderOperWay,
                    opor_no = o.OperatorNo,
                    pd_no = o.ProductNo,
                    Product_Name = AccountDC.Ins.GetProductName(o.ProductNo),
                    exch_group_no = o.ExchGroupNo,
                    Exch_group_name = AccountDC.Ins.GetExchGroupName(o.ExchGroupNo),
                    asset_acco_no = o.AssetAccoNo,
                    Asset_account_name = AccountDC.Ins.GetAssetName(o.AssetAccoNo),
                    contrc_code = o.StockCode,
                    order_dir = Convert.ToInt32((object)o.OrderDir ?? 0),
                    contrc_dir = Convert.ToInt32((object)o.ContrcDir ?? 0),
                    order_sum_status = o.Status,
                    order_qty = g.Sum(x => Convert.ToDouble((object)x.OrderQty ?? 0.0)),
                    strike_qty = g.Sum(x => Convert.ToDouble((object)x.ExecutionQty ?? 0.0)),
                    strike_amt = g.Sum(x => Convert.ToDouble((object)x.ExecutionAmt ?? 0.0)),
                    wtdraw_qty = g.Sum(x => Convert.ToDouble((object)x.CancelQty ?? 0.0)),
                };
            }).ToList();
        }

        /// <summary>A futures trade row from a trade record of tdfutuL.5.122.</summary>
        internal static TraderInfoModel ToTraderInfo(TradingRecordLoads.StrikeRow s)
        {
            // The product number comes from the resolved account when one is found and otherwise
            // from the row itself. The securities center's trade loaders use this conversion as
            // well.
            AccountData account = TradingRecordLoads.AccountOf(s.pd_no, s.asset_acco_no, s.exch_group_no);
            int productNo = account == null || account.Product == null ? s.pd_no : (int)account.Product.No;
            // A code that is not found leaves code number 0 and no name, and the trade row is
            // still returned.
            CodeData code = CodeDC.Ins.FastFindFirst(s.exch_no, s.stock_code);
            return new TraderInfoModel
            {
                Strike_ID = s.strike_id,
                Order_no = s.order_id,
                Operator_no = s.operator_no,
                Product_No = productNo,
                Product_Name = AccountDC.Ins.GetProductName(productNo),
                AssetAccoNo = s.asset_acco_no,
                Asset_account_name = AccountDC.Ins.GetAssetName(s.asset_acco_no),
                Exch_group_No = s.exch_group_no,
                Exch_group_name = AccountDC.Ins.GetExchGroupName(s.exch_group_no),
                Exchange_no = s.exch_no,
                StockCode = s.stock_code,
                InstrumentId = s.stock_code,
                StockCodeNo = code == null ? 0 : code.CodeInfo.CodeNo,
                StockName = code == null ? null : code.CodeInfo.Name,
                Direction = s.order_dir,
                Execution_amt = s.strike_amt,
                Strike_fare = s.all_fee,
                Command_id = s.comm_id,
                Command_batch_no = s.comm_batch_no,
                Record_valid_flag = s.record_valid_flag,
            };
        }
    }
}
