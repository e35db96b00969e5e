using System;
using System.Collections.Generic;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.TradingInfo.NewDialogViewModel
{
    /// <summary>
    /// The command grids' operations on their rows, as the command feedback dialog runs them:
    /// cancel (tdsecuL.3.2, futures tdfutuL.3.2; is_withdraw 1 as the external command screen
    /// sends it), modify to the row's new quantity, price, dates and times (tdsecuL.3.3,
    /// tdfutuL.3.3), pause (tdsecuL.3.4), pause and withdraw (tdsecuL.3.4 with is_withdraw 1)
    /// and start again (tdsecuL.3.5); 3.4 and 3.5 are chosen here. A command row is one request;
    /// a summary row (a batch) one request per command of the batch that the desk holds; a
    /// product switch row one per command number of its Command_id_str. Issuing (下达, the income
    /// swap commands' top-up) sends the row as a command (StockCommandInfoRsp.DoCommand). done gets the row's
    /// outcome once every request of it is answered: all taken, or the first refusal's message.
    /// </summary>
    internal static class CommandOperateSender
    {
        public static void Send(object row, CommandOperate operate, bool isFutu, Action<bool, string> done)
        {
            var issue = row as StockCommandInfoRsp;
            if (operate == CommandOperate.下达 && issue != null)
            {
                issue.DoCommand(new Action<bool, object>((taken, info) => done(taken, issue.OrderMsg)));
                return;
            }
            var commands = new List<KeyValuePair<ulong, int>>();
            var command = row as StockCommandInfo;
            var sum = row as StockCommandSumInfo;
            var productSwitch = row as ProductSwitchCommandInfo;
            if (command != null)
            {
                commands.Add(new KeyValuePair<ulong, int>(command.Command_id, command.Exchange_no));
            }
            else if (sum != null)
            {
                CommandDC store = isFutu ? CommandDC.Futu : CommandDC.Secu;
                foreach (var data in store.FindAll(p => p.BatchNo == sum.Batch_no && p.CommExecutor == sum.Command_executor))
                {
                    commands.Add(new KeyValuePair<ulong, int>(data.CommandId, data.ExchNo));
                }
            }
            else if (productSwitch != null)
            {
                string ids = Convert.ToString(productSwitch.Command_id_str) ?? "";
                foreach (string id in ids.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    ulong commId;
                    if (ulong.TryParse(id, out commId))
                    {
                        commands.Add(new KeyValuePair<ulong, int>(commId, 0));
                    }
                }
            }
            if (commands.Count == 0)
            {
                done(false, "无可操作的指令");
                return;
            }

            var op = OperatorManager.Instance.GetOperatorInfo();
            int waiting = commands.Count;
            string refusal = null;
            Action<bool, string> replied = (taken, message) =>
            {
                bool last;
                lock (commands)
                {
                    if (!taken && refusal == null)
                    {
                        refusal = message ?? "";
                    }
                    last = --waiting == 0;
                }
                if (last)
                {
                    done(refusal == null, refusal);
                }
            };
            foreach (var comm in commands)
            {
                ReqBaseDTO req = Request(op.CommonDTO, row as StockModifyCommandInfo, comm.Key, comm.Value, operate, isFutu);
                req.StrTag = comm.Key.ToString();
                RowRequests.Send(op, req, (r, unpacker) => replied(r.IsSuccess, r.ErrorMessage));
            }
        }

        private static ReqBaseDTO Request(CommonDTO common, StockModifyCommandInfo modify, ulong commId, int exchNo, CommandOperate operate, bool isFutu)
        {
            switch (operate)
            {
                case CommandOperate.修改:
                    if (isFutu)
                    {
                        return new ReqFunctdfutuL_3_3DTO(common)
                        {
                            comm_id = commId,
                            comm_qty = modify.NewCommandVolume,
                            comm_limit_price = modify.NewLimitPrice,
                            comm_begin_date = modify.NewBeginDate,
                            comm_begin_time = modify.NewBeginTime,
                            comm_end_date = (int)modify.NewEndDate,
                            comm_end_time = modify.NewEndTime,
                        };
                    }
                    return new ReqFunctdsecuL_3_3DTO(common)
                    {
                        comm_id = commId,
                        comm_dir = modify.Command_dir,
                        comm_qty = modify.NewCommandVolume,
                        comm_limit_price = modify.NewLimitPrice,
                        limit_actual_price = modify.LimitActualPrice,
                        comm_begin_date = modify.NewBeginDate,
                        comm_begin_time = modify.NewBeginTime,
                        comm_end_date = (int)modify.NewEndDate,
                        comm_end_time = modify.NewEndTime,
                        comm_amt = modify.NewLimitPrice * modify.NewCommandVolume,
                        comm_remark_info = modify.Comm_Remark_Info,
                    };
                case CommandOperate.暂停:
                    return new ReqFunctdsecuL_3_4DTO(common) { comm_id = commId, exch_no = exchNo };
                case CommandOperate.暂停并撤单:
                    return new ReqFunctdsecuL_3_4DTO(common) { comm_id = commId, exch_no = exchNo, is_withdraw = 1 };
                case CommandOperate.启用:
                    return new ReqFunctdsecuL_3_5DTO(common) { comm_id = commId, exch_no = exchNo };
                default:
                    if (isFutu)
                    {
                        return new ReqFunctdfutuL_3_2DTO(common) { comm_id = commId, exch_no = exchNo, is_withdraw = 1 };
                    }
                    return new ReqFunctdsecuL_3_2DTO(common) { comm_id = commId, exch_no = exchNo, is_withdraw = 1 };
            }
        }
    }
}
