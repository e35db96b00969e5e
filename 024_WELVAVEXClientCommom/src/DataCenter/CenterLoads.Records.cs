using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.ResourceHelper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Framework.Attribute;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The loaders of the centers' other records, for the screens' Query… calls: the securities
    /// center's external commands (a command of the desk, tdsecuL.3.101, by its number; 0: all) and
    /// the trades that carried one out (tdsecuL.5.122, where tdsecuL.5.52 records them), its order
    /// sums per batch, operation kind, account and direction (from the orders, tdsecuL.4.101), the
    /// combo positions and profits (the held groups' positions, tdsecuL.2.54, and the groups held,
    /// tdsecuL.2.53), the margin-trading liabilities and their details (tdsecuL.2.81, 2.82), the T0
    /// sources (tdsecuL.6.1) and T0 position sums (tdsecuL.6.121), the mother orders (the
    /// strategies, tdsecuL.11.101, also handed over by the strategy summaries' load after sign-in)
    /// and the task reminders (pubL.11.34, as pubL.11.31 adds them, also loaded once here after
    /// sign-in), for the screens that open on what the center keeps;
    /// the futures center's hedging baskets (pubL.17.126) and start-of-day positions (the futures
    /// positions by day, rptL.4.44). No code names 2.81, 2.82, 6.121 or 11.34: the core chose them.
    /// </summary>
    internal static partial class CenterLoads
    {
        private static void InitRecordLoaders()
        {
            StockTradingDataCenter stock = TraderDataCenterManager.Instance.InStockTradingDataCenter;
            stock.ExternalCommandLoader = commandId => Rows<TradingRecordLoads.CommandRow, StockCommandInfoModel>(new ReqFunctdsecuL_3_101DTO(DcService.Ins.CommonDTO), ToCommandInfo)?.Where(c => commandId == 0 || c.Command_id == commandId).ToList();
            stock.ExternalExecutionLoader = commandId => DcService.Ins.QueryNow<TradingRecordLoads.StrikeRow>(new ReqFunctdsecuL_5_122DTO(DcService.Ins.CommonDTO))?.Where(s => s.comm_id == commandId).Select(ToTraderInfo).ToList();
            stock.OrderSumModelLoader = () =>
            {
                List<TradingRecordLoads.OrderRow> orders = DcService.Ins.QueryNow<TradingRecordLoads.OrderRow>(new ReqFunctdsecuL_4_101DTO(DcService.Ins.CommonDTO));
                return orders == null ? null : SumStockOrders(orders);
            };
            stock.ComboPositionLoader = () => Rows<GroupRow, ComboPositionInfoModel>(new ReqFunctdsecuL_2_54DTO(DcService.Ins.CommonDTO), ToComboPosition);
            stock.ComboProfitLoader = () => Rows<GroupRow, ComboProfitInfoModel>(new ReqFunctdsecuL_2_53DTO(DcService.Ins.CommonDTO), ToComboProfit);
            stock.LiabilityLoader = () => DcService.Ins.QueryNow<RzrqPosiLiabilityInfoModel>(new ReqFunctdsecuL_2_81DTO(DcService.Ins.CommonDTO));
            stock.LiabilityDetailLoader = () => DcService.Ins.QueryNow<RzrqPosiLiabilityDetailInfoModel>(new ReqFunctdsecuL_2_82DTO(DcService.Ins.CommonDTO));
            stock.T0SourceLoader = () => DcService.Ins.QueryNow<T0SourceModel>(new ReqFunctdsecuL_6_1DTO(DcService.Ins.CommonDTO));
            stock.T0PositionSumLoader = () => DcService.Ins.QueryNow<T0PositionInfo>(new ReqFunctdsecuL_6_121DTO(DcService.Ins.CommonDTO));
            stock.MotherOrderLoader = () => Rows<TradingRecordLoads.StrategyRow, MotherOrderModel>(new ReqFunctdsecuL_11_101DTO(DcService.Ins.CommonDTO), ToMotherOrder);
            stock.OptTaskLoader = () => Rows<OptTaskRow, OptTaskInfoModel>(new ReqFuncpubL_11_34DTO(DcService.Ins.CommonDTO), r => r.ToTask());
            Load<OptTaskRow>(new ReqFuncpubL_11_34DTO(DcService.Ins.CommonDTO), rows => stock.ReceiveOptTaskInfos(rows.Select(r => r.ToTask()).ToList()));

            FutuTradingDataCenter futu = TraderDataCenterManager.Instance.InFutuTradingDataCenter;
            futu.HedgingBasketLoader = () => DcService.Ins.QueryNow<HedgingBasketInfoModel>(new ReqFuncpubL_17_126DTO(DcService.Ins.CommonDTO));
            futu.StaticPositionLoader = () => Rows<FuncrptL_4_44Model, PositionInfoModel>(new ReqFuncrptL_4_44DTO(DcService.Ins.CommonDTO), ToStaticPosition);
        }

        /// <summary>A command row of the external command screens: the kept command's values under the names they read.</summary>
        private static StockCommandInfoModel ToCommandInfo(TradingRecordLoads.CommandRow row)
        {
            var command = new StockCommandInfoModel();
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(new StockCommandInfo(row.ToCommand()), command);
            return command;
        }

        /// <summary>A combo position: a held group's stock position (its number as the row's).</summary>
        private static ComboPositionInfoModel ToComboPosition(GroupRow r)
        {
            return new ComboPositionInfoModel
            {
                row_id = r.combo_posi_id,
                combo_code = r.combo_code,
                co_no = r.co_no,
                pd_no = r.pd_no,
                asset_acco_no = r.asset_acco_no,
                exch_group_no = r.exch_group_no,
                exch_no = r.exch_no,
                stock_code = r.stock_code,
                stock_code_no = r.stock_code_no,
                curr_qty = r.posi_qty,
                hold_qty = r.posi_qty,
                available_qty = r.posi_qty,
            };
        }

        /// <summary>A combo's profit: a group held, by its account.</summary>
        private static ComboProfitInfoModel ToComboProfit(GroupRow r)
        {
            return new ComboProfitInfoModel { combo_code = r.combo_code, pd_no = r.pd_no, exch_group_no = r.exch_group_no, asset_acco_no = r.asset_acco_no };
        }

        /// <summary>A mother order row: the strategy's values as the strategy grids' rows take them.</summary>
        internal static MotherOrderModel ToMotherOrder(TradingRecordLoads.StrategyRow row)
        {
            var order = new MotherOrderModel();
            order.Create(row.ToStrategy());
            return order;
        }

        /// <summary>A start-of-day futures position: the day's position row under the names of the futures positions.</summary>
        private static PositionInfoModel ToStaticPosition(FuncrptL_4_44Model p)
        {
            return new PositionInfoModel
            {
                Product_No = p.pd_no,
                Product_Name = AccountDC.Ins.GetProductName(p.pd_no),
                AssetAccoNo = p.asset_acco_no,
                Asset_account_name = AccountDC.Ins.GetAssetName(p.asset_acco_no),
                Exch_group_No = p.exch_group_no,
                Exch_group_name = AccountDC.Ins.GetExchGroupName(p.exch_group_no),
                Exchange_no = p.exch_no,
                Contract_code_no = p.contrc_code_no,
                Longshort_type = p.lngsht_type,
                HedgeFlag = p.hedge_type,
                Current_qty = (long)p.curr_qty,
                Begin_qty = (long)p.curr_qty,
            };
        }

        /// <summary>
        /// The securities orders summed per batch, operation kind, account and direction:
        /// quantities and traded amounts added up, the rest the first order's.
        /// </summary>
        private static List<StockOrderSumInfoModel> SumStockOrders(IEnumerable<TradingRecordLoads.OrderRow> orders)
        {
            return orders.Select(r => r.ToOrder()).GroupBy(o => new { o.BatchNo, o.OrderOperWay, o.ProductNo, o.ExchGroupNo, o.AssetAccoNo, Dir = Convert.ToInt32((object)o.OrderDir ?? 0) }).Select(g =>
            {
                OrderData o = g.First();
                return new StockOrderSumInfoModel
                {
                    Batch_no = o.BatchNo,
                    Oper_kind = o.OrderOperWay,
                    Operator_no = o.OperatorNo,
                    Product_No = o.ProductNo,
                    Product_Name = AccountDC.Ins.GetProductName(o.ProductNo),
                    Exch_group_No = o.ExchGroupNo,
                    Exch_group_name = AccountDC.Ins.GetExchGroupName(o.ExchGroupNo),
                    asset_acco_no = o.AssetAccoNo,
                    Asset_account_name = AccountDC.Ins.GetAssetName(o.AssetAccoNo),
                    Order_dir = g.Key.Dir,
                    Order_qty = g.Sum(x => Convert.ToDouble((object)x.OrderQty ?? 0.0)),
                    Execution_qty = g.Sum(x => Convert.ToDouble((object)x.ExecutionQty ?? 0.0)),
                    Execution_amt = g.Sum(x => Convert.ToDouble((object)x.ExecutionAmt ?? 0.0)),
                    Cancel_qty = g.Sum(x => Convert.ToDouble((object)x.CancelQty ?? 0.0)),
                };
            }).ToList();
        }

        /// <summary>A task reminder row (pubL.11.34, pub.operatortask): the reminder request's fields (pubL.11.31), its new number and, published for a delete, is_delete 1.</summary>
        internal sealed class OptTaskRow
        {
            public ulong row_id { get; set; }
            public int opor_co_no { get; set; }
            public int operator_no { get; set; }
            public int busi_menu_no { get; set; }
            public int exec_date { get; set; }
            public int exec_time { get; set; }
            public int log_level { get; set; }
            public string mark_info { get; set; }
            public int comple_date { get; set; }
            public int comple_time { get; set; }
            public int is_delete { get; set; }

            public OptTaskInfoModel ToTask()
            {
                return new OptTaskInfoModel
                {
                    RowId = row_id,
                    OporCoNo = opor_co_no,
                    OporNo = operator_no,
                    BusiMenuNo = busi_menu_no,
                    ExecDate = exec_date,
                    ExecTime = exec_time,
                    LogLevel = (global::WELVAVEX.Client.Commom.Enums.OptTaskType)log_level,
                    MarkInfo = mark_info,
                    RealMakrInfo = mark_info,
                    CompleDate = comple_date,
                    CompleTime = comple_time,
                    IsDelete = is_delete == 1,
                };
            }
        }

        /// <summary>A request to the trading server (function id from the class name); its members are the body.</summary>
        internal sealed class ReqFunctdsecuL_2_81DTO : ReqBaseDTO
        {
            public ReqFunctdsecuL_2_81DTO(CommonDTO commonDTO)
                : base(commonDTO)
            {
            }
        }

        internal sealed class ReqFunctdsecuL_2_82DTO : ReqBaseDTO
        {
            public ReqFunctdsecuL_2_82DTO(CommonDTO commonDTO)
                : base(commonDTO)
            {
            }
        }

        internal sealed class ReqFunctdsecuL_6_121DTO : ReqBaseDTO
        {
            public ReqFunctdsecuL_6_121DTO(CommonDTO commonDTO)
                : base(commonDTO)
            {
            }
        }

        internal sealed class ReqFuncpubL_11_34DTO : ReqBaseDTO
        {
            public ReqFuncpubL_11_34DTO(CommonDTO commonDTO)
                : base(commonDTO)
            {
            }
        }
    }
}
