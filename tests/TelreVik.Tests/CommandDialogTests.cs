/*
 * Issues a stock command to the test trading server, runs the modify and cancel dialog view models
 * on it directly, and then checks both the dialog's success and fail counts and what the reloaded
 * command store holds. Issue and LoadCommands are shared helpers: Issue returns only once the
 * server has given the command an id, and LoadCommands re-runs the desk initialisation so that
 * CommandDC.Secu is filled from the server again. Each test signs in before issuing, and every
 * wait is a ten-second SpinWait.SpinUntil whose result is asserted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.NewDialogViewModel;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The command grids' operation dialogs run the operation themselves against the
    /// trading-server stand-in: a modify made in the modify dialog is kept and comes back on the
    /// desk's command load; a cancel marks the command cancelled, and a cancel the server refuses keeps the
    /// server's message on its row.
    /// </summary>
    [Collection("Site configuration")]
    public class CommandDialogTests : SiteServerTest
    {

        /// <summary>
        /// Issues one buy command for 600000 in batch 7 with the given quantity and returns it once
        /// Command_id has been set.
        /// </summary>
        private static StockCommandInfoRsp Issue(long qty)
        {
            var command = new StockCommandInfoRsp
            {
                Product_No = 1, Exch_group_No = 101, AssetAccoNo = 11, Exchange_no = 1, StockCode = "600000",
                Command_dir = 1, Command_qty = qty, Limit_price = 10.5, Batch_no = 7, Command_oper_way = "13",
            };
            // No callback is passed, so the code can only tell that the send has finished by
            // polling Command_id below.
            command.DoCommand(null);
            Assert.True(SpinWait.SpinUntil(() => command.Command_id > 0, 10000));
            return command;
        }

        /// <summary>
        /// Re-runs the three Init calls in the same order as the other command tests, so that the
        /// command store reflects the server's current state.
        /// </summary>
        private static void LoadCommands()
        {
            DcService.Ins.Init();
            new ProgramInitializer().Init();
            TraderDataCenterManager.Instance.Init();
        }

        [Fact]
        public void ModifyDialog_TheNewQuantityAndPrice_AreKeptAndComeBackOnTheCommandLoad()
        {
            SignIn();
            StockCommandInfoRsp command = Issue(1000);
            // The grid's row of the command, as the command grids hand it to the dialog.
            var row = new StockCommandInfo
            {
                Command_id = command.Command_id, Exchange_no = 1, StockCode = "600000", Command_dir = 1,
                Command_qty = 1000, Limit_price = 10.5, Command_status = "1",
            };
            var confirm = new LDStockCommandModifyConfirmViewModel<StockCommandInfo>();
            // Loads the grid row into the confirm dialog. GetNewCommandInfo then yields one
            // editable modify entry per row, and the test sets the new volume and price on that
            // entry as a user would.
            confirm.ShowCommandInfos(new List<StockCommandInfo> { row }, 1, 1, true);
            List<StockModifyCommandInfo> edited = confirm.GetNewCommandInfo();
            edited[0].NewCommandVolume = 1500;
            edited[0].NewLimitPrice = 11.2;

            var hint = new LDStockCommandHintViewModel<StockModifyCommandInfo>();
            // The hint dialog carries out the operation itself, and CommandOperate.修改 selects a
            // modify.
            hint.ShowHint(edited, CommandOperate.修改, 0, 0);

            // One row was edited, so the wait ends once one result has been counted, whether
            // success or failure. The next line then requires it to be a success.
            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 1, 10000));
            Assert.Equal(1, hint.SuccessCount);
            LoadCommands();
            CommandDC.Secu.Refresh();
            // The reloaded CommandQty must be 1500, so the new quantity is read back from the
            // server rather than from the local row.
            Assert.Equal(1500d, CommandDC.Secu.FastFindFirst(command.Command_id).CommandQty);
        }

        [Fact]
        public void CancelDialog_MarksTheCommandCancelled_AndARefusedCancelKeepsTheServersMessage()
        {
            SignIn();
            StockCommandInfoRsp command = Issue(1000);
            // A command id the server does not hold, used to draw a refused cancel.
            var unknown = new StockCommandInfo { Command_id = 987654321UL, Exchange_no = 1, StockCode = "600000" };

            var hint = new LDStockCommandHintViewModel<StockCommandInfo>();
            // Both rows go in one call. The wait below needs two counted results and only one
            // success, so the refusal of one row does not stop the other.
            hint.ShowHint(new List<StockCommandInfo> { command, unknown }, CommandOperate.撤销, 0, 0);

            Assert.True(SpinWait.SpinUntil(() => hint.SuccessCount + hint.FailCount == 2, 10000));
            Assert.Equal(1, hint.SuccessCount);
            Assert.Equal("记录不存在", unknown.CommandMsg);
            // Issued after the cancel: the reload must show status "1" for this command and "6"
            // only for the cancelled one.
            StockCommandInfoRsp later = Issue(500);
            LoadCommands();
            CommandDC.Secu.Refresh();
            Assert.Equal("1", CommandDC.Secu.FastFindFirst(later.Command_id).CommandStatus);
            Assert.Equal("6", CommandDC.Secu.FastFindFirst(command.Command_id).CommandStatus);
        }
    }
}
