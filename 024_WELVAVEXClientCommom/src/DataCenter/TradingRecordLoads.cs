/*
 * Init binds each store with Bind, which both sets the store's synchronous Loader and starts one
 * first Query whose callback replaces the store's records. The nested row classes take the query
 * rows, and their To… methods turn them into the store records. Those methods resolve the account
 * through AccountOf and ProductOf and the instrument through CodeDC. The securities orders and the
 * futures positions are also queried separately and handed to the desk centers, which get loaders
 * of their own. Capital is split by asset account type: CapitalDC.Secu and CapitalDC.Futu each
 * load the same pubL.2.5 rows, and each keeps only its own kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.ResourceHelper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Framework.Attribute;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The trading records that the screens list, loaded after sign-in (TraderDataCenterManager.Init)
    /// and reloaded by the screens' Refresh (the store's Loader): the desks' orders of the day
    /// (tdsecuL.4.101, tdfutuL.4.101; the securities ones also to the securities center, as order rows,
    /// with its OrderLoader for QueryOrder), commands (tdsecuL.3.101, tdfutuL.3.101), trades (tdsecuL.5.122, tdfutuL.5.122), strategies
    /// (tdsecuL.11.101), baskets (tdsecuL.1.14), the futures positions (tdfutuL.2.1: PosiDC.FutuPosi
    /// and the futures center's PositionLoader) and the accounts' capital (pubL.2.5, the futures
    /// asset accounts to CapitalDC.Futu, the others to CapitalDC.Secu). A row's account is the kept
    /// account of its product, asset account and exchange group (a row without a product, as an
    /// order sent by tdsecuL.4.138 is kept, takes the product of its asset account and exchange
    /// group); a capital row without a kept account is left out.
    /// </summary>
    internal static class TradingRecordLoads
    {
        private const int FutuAssetAccountType = 2;

        /// <summary>
        /// Each Bind and each Query below sends its first request here, and its results come back
        /// through its callback; the loaders set here are used later by Refresh or by the centers.
        /// </summary>
        public static void Init()
        {
            // Both desks' orders use the same OrderRow shape and conversion; only the request
            // differs.
            Bind(OrderDC.Secu, () => new ReqFunctdsecuL_4_101DTO(DcService.Ins.CommonDTO), (OrderRow r) => r.ToOrder());
            Bind(OrderDC.Futu, () => new ReqFunctdfutuL_4_101DTO(DcService.Ins.CommonDTO), (OrderRow r) => r.ToOrder());
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            // The center's QueryOrder loader returns null when QueryNow returns null, and an empty
            // list when the server returns no rows. A caller can therefore tell a failed query
            // from a day without orders.
            stock.OrderLoader = () =>
            {
                List<OrderRow> rows = DcService.Ins.QueryNow<OrderRow>(new ReqFunctdsecuL_4_101DTO(DcService.Ins.CommonDTO));
                return rows == null ? null : rows.Select(r => new OrderInfo(r.ToOrder())).ToList();
            };
            // The same tdsecuL.4.101 rows are fetched a second time, apart from the Bind above, so
            // that the securities center gets them as OrderInfo. The callback passes rows on only
            // when ok is true; on failure nothing is done here.
            DcService.Ins.Query<OrderRow>(new ReqFunctdsecuL_4_101DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok)
                {
                    stock.ReceiveOrderInfos(rows.Select(r => new OrderInfo(r.ToOrder())).ToList());
                }
            });
            Bind(StrikeDC.Secu, () => new ReqFunctdsecuL_5_122DTO(DcService.Ins.CommonDTO), (StrikeRow r) => r.ToStrike());
            Bind(StrikeDC.Futu, () => new ReqFunctdfutuL_5_122DTO(DcService.Ins.CommonDTO), (StrikeRow r) => r.ToStrike());
            Bind(CommandDC.Secu, () => new ReqFunctdsecuL_3_101DTO(DcService.Ins.CommonDTO), (CommandRow r) => r.ToCommand());
            Bind(CommandDC.Futu, () => new ReqFunctdfutuL_3_101DTO(DcService.Ins.CommonDTO), (CommandRow r) => r.ToCommand());
            Bind(StrategyDC.Ins, () => new ReqFunctdsecuL_11_101DTO(DcService.Ins.CommonDTO), (StrategyRow r) => r.ToStrategy());
            Bind(BasketDC.Ins, () => new ReqFunctdsecuL_1_14DTO(DcService.Ins.CommonDTO), (BasketRow r) => r.ToBasket());
            ProductSwitchCommandDC.Secu.Load();
            // The cast gives Bind the KeyedDC key and record types (FutuPosiKey, FutuPosiData)
            // that it needs to infer its type parameters from the store.
            Bind((DictionaryDataCollection<FutuPosiKey, FutuPosiData>)PosiDC.Ins.FutuPosi, () => new ReqFunctdfutuL_2_1DTO(DcService.Ins.CommonDTO), (PositionInfoModel p) => ToFutuPosi(p));
            FutuTradingDataCenter futu = TraderDataCenterManager.Instance.InFutuTradingDataCenter;
            futu.PositionLoader = () => DcService.Ins.QueryNow<PositionInfoModel>(new ReqFunctdfutuL_2_1DTO(DcService.Ins.CommonDTO));
            // The raw futures position rows also go to the futures center, with an empty first
            // argument, as the stock positions do in TraderDataCenterManager.Init. Only a
            // successful answer is passed on.
            DcService.Ins.Query<PositionInfoModel>(new ReqFunctdfutuL_2_1DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok)
                {
                    futu.ReceivePositionInfos("", rows);
                }
            });
            // Both capital stores send their own pubL.2.5 query. The converter returns null for
            // rows of the other type, and Bind drops nulls. For example, a row with AssetAccoType
            // 2 becomes null here and is left out, while on the next line it goes through
            // ToCapital.
            Bind(CapitalDC.Secu, () => new ReqFuncpubL_2_5DTO(DcService.Ins.CommonDTO), (AccountModel a) => a.AssetAccoType == FutuAssetAccountType ? null : ToCapital(a));
            Bind(CapitalDC.Futu, () => new ReqFuncpubL_2_5DTO(DcService.Ins.CommonDTO), (AccountModel a) => a.AssetAccoType == FutuAssetAccountType ? ToCapital(a) : null);
        }

        /// <summary>
        /// Gives the store its loader (for Refresh) and loads it once: the rows replace the kept
        /// records and are published (the data-changed event of T).
        /// </summary>
        internal static void Bind<TKey, T, TRow>(KeyedDC<TKey, T> store, Func<ReqBaseDTO> request, Func<TRow, T> convert)
            where T : class
            where TRow : new()
        {
            // Wraps the per-row convert into a whole-list conversion. The Where removes the nulls,
            // so a convert that returns null leaves that row out: 5 rows of which 2 convert to
            // null give the store 3 records.
            Bind(store, request, (List<TRow> rows) => rows.Select(convert).Where(r => r != null).ToList());
        }

        /// <summary>As Bind, where the records are made from all the rows at once (one row may hold several).</summary>
        internal static void Bind<TKey, T, TRow>(KeyedDC<TKey, T> store, Func<ReqBaseDTO> request, Func<List<TRow>, List<T>> records)
            where T : class
            where TRow : new()
        {
            // Each call of the loader builds a new request through the request factory and runs it
            // synchronously with QueryNow. A null from QueryNow is passed on as null rather than
            // turned into an empty list.
            store.Loader = () =>
            {
                List<TRow> rows = DcService.Ins.QueryNow<TRow>(request());
                return rows == null ? null : records(rows);
            };
            // The first request is kept in a variable so that the error log can name its function
            // id.
            ReqBaseDTO first = request();
            DcService.Ins.Query<TRow>(first, (ok, error, rows) =>
            {
                if (ok)
                {
                    // The store is replaced only on success; on failure it is left as it is and
                    // only the error is logged.
                    store.Replace(records(rows));
                }
                else
                {
                    Logger.Error("交易记录加载失败(" + MessageMappingName(first) + ")：" + error);
                }
            });
        }

        private static string MessageMappingName(ReqBaseDTO req)
        {
            // The function id of the request's DTO type, used only in the log message.
            return global::WELVAVEX.Client.Connection.MessageMapping.FunctionIdOf(req.GetType());
        }

        /// <summary>The kept account of the numbers; without a product number, the first of the asset account and exchange group.</summary>
        internal static AccountData AccountOf(int productNo, int assetAccoNo, int exchGroupNo)
        {
            // A product number of 0 is taken to mean the row has no product, so the lookup then
            // goes by asset account and exchange group alone.
            if (productNo != 0)
            {
                return AccountDC.Ins.FindAccount(productNo, assetAccoNo, exchGroupNo);
            }
            // The null checks skip kept accounts that lack an asset account or an exchange group
            // before their numbers are compared.
            return AccountDC.Ins.Find(a => a.AssetAccount != null && a.ExchGroup != null
                && (int)a.AssetAccount.No == assetAccoNo && (int)a.ExchGroup.No == exchGroupNo);
        }

        private static int ProductOf(AccountData account, int productNo)
        {
            // Prefers the product of the resolved account and falls back to the row's own number.
            // A row with pd_no 0 whose account has product 12 gets 12; when no account is found,
            // it keeps 0.
            return account == null || account.Product == null ? productNo : (int)account.Product.No;
        }

        /// <summary>The key of a futures position: its account's numbers, contract, long/short and hedge type.</summary>
        internal static FutuPosiKey FutuPosiKeyOf(FutuPosiData p)
        {
            // A missing account, or a missing product, asset account or exchange group, puts 0 in
            // that part of the key instead of failing.
            AccountData a = p.Account;
            int productNo = a == null || a.Product == null ? 0 : (int)a.Product.No;
            int assetAccoNo = a == null || a.AssetAccount == null ? 0 : (int)a.AssetAccount.No;
            int exchGroupNo = a == null || a.ExchGroup == null ? 0 : (int)a.ExchGroup.No;
            // The asset account number is passed twice, as the second and the fifth argument of
            // FutuPosiKey.
            return new FutuPosiKey(productNo, assetAccoNo, exchGroupNo, p.codeNo, assetAccoNo, p.LngshtType, p.HedgeType);
        }

        private static FutuPosiData ToFutuPosi(PositionInfoModel p)
        {
            // The int casts truncate the double quantities toward zero: CurQty is truncated while
            // HoldQty keeps the double. StrikeCaptQty adds the current and previous capture
            // quantities before truncating, so 3.0 + 2.0 gives 5.
            return new FutuPosiData
            {
                Account = AccountOf(p.Product_No, p.AssetAccoNo, p.Exch_group_No),
                codeNo = p.Contract_code_no,
                ExchNo = p.Exchange_no,
                Code = CodeDC.Ins.FastFindFirst(p.Exchange_no, p.Contract_code),
                LngshtType = p.Longshort_type,
                HedgeType = (int)p.HedgeFlag,
                CurQty = (int)p.Current_qty,
                HoldQty = p.Current_qty,
                StrikeReleasQty = (int)p.Execution_release_qty,
                StrikeCaptQty = (int)(p.Cur_execution_capture_qty + p.Pre_execution_capture_qty),
                TodayStrikeCaptQty = (int)p.Cur_execution_capture_qty,
            };
        }

        private static CapitalData ToCapital(AccountModel a)
        {
            // Looks the account up directly by all three numbers rather than through AccountOf. A
            // row with no kept account returns null, and the Bind overload drops it.
            AccountData account = AccountDC.Ins.FindAccount(a.Product_No, a.AssetAccoNo, a.Exch_group_No);
            if (account == null)
            {
                return null;
            }
            // Setting account.Capital is a side effect of loading: the store's record and the
            // account's Capital are the same object.
            return account.Capital = CapitalOf(a, account);
        }

        /// <summary>
        /// An account's capital from its pubL.2.5 row: what AccountData.Capital holds, where the
        /// screens read it (Available, AvailableCommand, HkAvailable…).
        /// </summary>
        internal static CapitalData CapitalOf(AccountModel a, AccountData account)
        {
            // Copies the row's capital figures onto the record, and links the record back to its
            // account.
            return new CapitalData
            {
                Account = account,
                Available = a.Available,
                AvailableCommand = a.AvailableCommand,
                BeginAmt = a.BeginAmt,
                HkAvailable = a.HKAvailable,
                MarginAvailable = a.MarginAvailable,
                MarginAvailableCommand = a.MarginAvailableCommand,
            };
        }

        /// <summary>An order row: the order request's fields (tdsecuL.4.138) and what the server adds.</summary>
        internal sealed class OrderRow
        {
            public ulong order_id { get; set; }
            public int operator_no { get; set; }
            public int pd_no { get; set; }
            public int asset_acco_no { get; set; }
            public int exch_group_no { get; set; }
            public int exch_no { get; set; }
            public string stock_code { get; set; }
            // A futures order is sent with its contract in contrc_code (tdfutuL.4.11).
            public string contrc_code { get; set; }
            public int order_dir { get; set; }
            public int contrc_dir { get; set; }
            public string order_oper_way { get; set; }
            public double order_price { get; set; }
            public double order_qty { get; set; }
            public int order_batch_no { get; set; }
            public string order_status { get; set; }
            public double strike_qty { get; set; }
            public double strike_amt { get; set; }
            public double wtdraw_qty { get; set; }
            public ulong comm_id { get; set; }
            public int comm_batch_no { get; set; }
            public ulong strategy_id { get; set; }
            public ulong external_no { get; set; }

            /// <summary>
            /// The account is resolved from the row's numbers, and ProductNo takes that account's
            /// product when one is found.
            /// </summary>
            public OrderData ToOrder()
            {
                AccountData account = AccountOf(pd_no, asset_acco_no, exch_group_no);
                // Futures rows leave stock_code empty, so the code falls back to contrc_code. Both
                // StockCode and the CodeDC lookup use the chosen code.
                string code = string.IsNullOrEmpty(stock_code) ? contrc_code : stock_code;
                return new OrderData
                {
                    OrderId = order_id,
                    OperatorNo = operator_no,
                    ProductNo = ProductOf(account, pd_no),
                    AssetAccoNo = asset_acco_no,
                    ExchGroupNo = exch_group_no,
                    ExchNo = exch_no,
                    StockCode = code,
                    Code = CodeDC.Ins.FastFindFirst(exch_no, code),
                    OrderDir = order_dir,
                    ContrcDir = contrc_dir,
                    OrderOperWay = order_oper_way,
                    LimitPrice = order_price,
                    OrderQty = order_qty,
                    BatchNo = order_batch_no,
                    Status = order_status,
                    ExecutionQty = strike_qty,
                    ExecutionAmt = strike_amt,
                    CancelQty = wtdraw_qty,
                    CommandId = comm_id,
                    CommandBatchNo = comm_batch_no,
                    StrategyId = strategy_id,
                    ExternalNo = external_no,
                };
            }
        }

        /// <summary>A command (instruction) row.</summary>
        internal sealed class CommandRow
        {
            public ulong comm_id { get; set; }
            public int comm_opor { get; set; }
            public int comm_executor { get; set; }
            public int pd_no { get; set; }
            public int asset_acco_no { get; set; }
            public int exch_group_no { get; set; }
            public int exch_no { get; set; }
            public string stock_code { get; set; }
            // A futures command is sent with its contract in contrc_code (tdfutuL.3.1).
            public string contrc_code { get; set; }
            public int comm_dir { get; set; }
            public double comm_qty { get; set; }
            public double comm_amt { get; set; }
            public double comm_limit_price { get; set; }
            public double limit_actual_price { get; set; }
            public string comm_status { get; set; }
            public int comm_batch_no { get; set; }
            public string comm_oper_way { get; set; }
            public double order_qty { get; set; }
            public double strike_qty { get; set; }
            public double strike_amt { get; set; }
            public int comm_date { get; set; }
            public int exter_comm_flag { get; set; }
            public string comm_appr_status { get; set; }
            public ulong basket_id { get; set; }

            public CommandData ToCommand()
            {
                // The product number is resolved once. It fills ProductNo and PdNo, and it is used
                // for the ProductName lookup, so a row without a product still gets a name when
                // its account has one. AssetAccountName, by contrast, is looked up from the row's
                // asset_acco_no.
                AccountData account = AccountOf(pd_no, asset_acco_no, exch_group_no);
                int productNo = ProductOf(account, pd_no);
                // As in ToOrder, a futures command is found through contrc_code when stock_code is
                // empty.
                string code = string.IsNullOrEmpty(stock_code) ? contrc_code : stock_code;
                return new CommandData
                {
                    CommandId = comm_id,
                    OperatorNo = comm_opor,
                    CommOpor = comm_opor,
                    CommExecutor = comm_executor,
                    ProductNo = productNo,
                    PdNo = productNo,
                    AssetAccoNo = asset_acco_no,
                    ExchGroupNo = exch_group_no,
                    ExchNo = exch_no,
                    StockCode = code,
                    Code = CodeDC.Ins.FastFindFirst(exch_no, code),
                    CommDir = comm_dir,
                    CommandQty = comm_qty,
                    CommandAmt = comm_amt,
                    LimitPrice = comm_limit_price,
                    CommandStatus = comm_status,
                    BatchNo = comm_batch_no,
                    CommOperWay = comm_oper_way,
                    OrderQty = order_qty,
                    ExecutionQty = strike_qty,
                    ExecutionAmt = strike_amt,
                    CommandDate = comm_date,
                    ExterCommFlag = exter_comm_flag,
                    ApprStatus = comm_appr_status,
                    ProductName = AccountDC.Ins.GetProductName(productNo),
                    AssetAccountName = AccountDC.Ins.GetAssetName(asset_acco_no),
                };
            }
        }

        /// <summary>A trade row.</summary>
        internal sealed class StrikeRow
        {
            public string strike_id { get; set; }
            public ulong order_id { get; set; }
            public int operator_no { get; set; }
            public int pd_no { get; set; }
            public int asset_acco_no { get; set; }
            public int exch_group_no { get; set; }
            public int exch_no { get; set; }
            public string stock_code { get; set; }
            public int order_dir { get; set; }
            public string order_oper_way { get; set; }
            public double strike_amt { get; set; }
            public double all_fee { get; set; }
            public ulong comm_id { get; set; }
            public int comm_batch_no { get; set; }
            public int record_valid_flag { get; set; }

            public StrikeData ToStrike()
            {
                // A trade row has no contract field, so Code is looked up by stock_code alone.
                // OrderOperWay and OperKind both receive order_oper_way.
                AccountData account = AccountOf(pd_no, asset_acco_no, exch_group_no);
                return new StrikeData
                {
                    StrikeId = strike_id,
                    OrderId = order_id,
                    OperatorNo = operator_no,
                    ProductNo = ProductOf(account, pd_no),
                    AssetAccoNo = asset_acco_no,
                    ExchGroupNo = exch_group_no,
                    Code = CodeDC.Ins.FastFindFirst(exch_no, stock_code),
                    OrderDir = order_dir,
                    OrderOperWay = order_oper_way,
                    OperKind = order_oper_way,
                    ExecutionAmt = strike_amt,
                    AllFare = all_fee,
                    CommandId = comm_id,
                    CommandBatchNo = comm_batch_no,
                    RecordValidFlag = record_valid_flag,
                };
            }
        }

        /// <summary>A strategy (algorithm order) row.</summary>
        internal sealed class StrategyRow
        {
            public ulong strategy_id { get; set; }
            public int opor_no { get; set; }
            public int pd_no { get; set; }
            public int asset_acco_no { get; set; }
            public int exch_group_no { get; set; }
            public int exch_no { get; set; }
            public string stock_code { get; set; }
            public int strategy_dir { get; set; }
            public long strategy_qty { get; set; }
            public long strike_qty { get; set; }
            public long wtdraw_qty { get; set; }
            public string strategy_status { get; set; }
            public string strategy_oper_way { get; set; }
            public int strategy_batch_no { get; set; }
            public ulong comm_id { get; set; }
            public int comm_batch_no { get; set; }
            public string target_strategy_type { get; set; }
            public string strategy_exec_broker { get; set; }

            public StrategyData ToStrategy()
            {
                // The direction fills both StrategyDir and Dir, and the batch number both
                // StrategyBatchNo and BatchNo, so the screens can read either name.
                AccountData account = AccountOf(pd_no, asset_acco_no, exch_group_no);
                return new StrategyData
                {
                    StrategyId = strategy_id,
                    OperatorNo = opor_no,
                    ProductNo = ProductOf(account, pd_no),
                    AssetAccoNo = asset_acco_no,
                    ExchGroupNo = exch_group_no,
                    ExchNo = exch_no,
                    StockCode = stock_code,
                    Code = CodeDC.Ins.FastFindFirst(exch_no, stock_code),
                    StrategyDir = strategy_dir,
                    Dir = strategy_dir,
                    StrategyQty = strategy_qty,
                    ExecutionQty = strike_qty,
                    StrategyWtdrawQty = wtdraw_qty,
                    StrategyStatus = strategy_status,
                    StrategyOperWay = strategy_oper_way,
                    StrategyBatchNo = strategy_batch_no,
                    BatchNo = strategy_batch_no,
                    CommId = comm_id,
                    CommBatchNo = comm_batch_no,
                    TargetStrategyType = target_strategy_type,
                    StrategyExecBroker = strategy_exec_broker,
                };
            }
        }

        /// <summary>A basket row: the basket request's fields (tdsecuL.1.11) and its new number.</summary>
        internal sealed class BasketRow
        {
            public ulong basket_id { get; set; }
            public int operator_no { get; set; }
            public string basket_name { get; set; }
            public string basket_status { get; set; }
            public int compos_count { get; set; }
            public int is_public { get; set; }
            public int weight_type { get; set; }

            public BasketData ToBasket()
            {
                // A basket row is not tied to an account, so it is converted without an AccountOf
                // lookup.
                return new BasketData
                {
                    Id = basket_id,
                    OporNo = operator_no,
                    Name = basket_name,
                    Status = basket_status,
                    ComposCount = compos_count,
                    IsPublic = is_public,
                    WeightType = weight_type,
                };
            }
        }
    }
}
