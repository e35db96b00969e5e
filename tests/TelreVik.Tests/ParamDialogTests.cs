/*
 * Tests the settings dialogs under a throwaway user per test instance. The constructor swaps in a
 * unique user name and a fresh ConfigCenter, and Dispose deletes that user's folder and puts both
 * back. The OK/Cancel test swaps ConfigCenter.Instance again before each reload, so the reads go
 * through a new instance and reflect only what the dialog saved. The direction test sets
 * def_order_dir directly and checks the pair of radio flags.
 */
using System;
using System.IO;
using WELVAVEX.Client.BondCommand.ParamDialog.ViewModel;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extend;
using WELVAVEX.Client.DataCenter;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The screens' settings dialogs: OK keeps what was changed for the screen's reload, Cancel
    /// keeps nothing.
    /// </summary>
    [Collection("Site configuration")]
    public class ParamDialogTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each instance gets its own user
        /// and no earlier run's saved settings are read.
        /// </summary>
        private readonly string user = "test" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Field initializers run before the constructor body, so these capture the values that the
        /// constructor then replaces.
        /// </summary>
        private readonly string savedUser = ConfigDataCenter.CurrentUserName;
        private readonly ConfigCenter savedConfig = ConfigCenter.Instance;

        public ParamDialogTests()
        {
            ConfigDataCenter.CurrentUserName = user;
            ConfigCenter.Instance = new ConfigCenter();
        }

        public void Dispose()
        {
            // Deleted recursively, and only if it exists: a test that saves nothing leaves no
            // folder, and Directory.Delete throws on a missing path.
            if (Directory.Exists(ConfigDataCenter.UserDir))
            {
                Directory.Delete(ConfigDataCenter.UserDir, true);
            }
            ConfigCenter.Instance = savedConfig;
            ConfigDataCenter.CurrentUserName = savedUser;
        }

        [Fact]
        public void MultiCommandSettings_OKKeepsTheChangesForTheScreensReload_CancelKeepsNothing()
        {
            var dialog = new StockMultCommandParamDlgViewModel();
            // A new user's defaults: BeforConfirm starts true and PriceModel starts false.
            Assert.True(dialog.Config.BeforConfirm);
            Assert.False(dialog.PriceModel);
            dialog.Config.BeforConfirm = false;
            dialog.Config.ShortCutValue2 = 60;
            dialog.PriceModel = true;
            dialog.OKCommand.Execute();
            Assert.True(dialog.DialogResult);

            // The screen's reload after OK (MulitCommandViewModel.DoSetParam), in a new session.
            ConfigCenter.Instance = new ConfigCenter();
            SetupTemplateModel screen = SetupTemplateHelper.LoadTraderConfig(new SetupTemplateModel(), ConfigType.MultiCommandInputParams);
            Assert.False(screen.BeforConfirm);
            Assert.Equal(60, screen.ShortCutValue2);
            Assert.True(ConfigCenter.Instance.GetConfigBool(ConfigType.MultiCommandInputParams, "price_model"));
            // A key the dialog left alone keeps the screen's own default.
            Assert.False(ConfigCenter.Instance.GetConfigBool(ConfigType.MultiCommandInputParams, "enable_command_copy"));

            var cancelled = new StockMultCommandParamDlgViewModel();
            // The second dialog starts from what the first OK kept, which is BeforConfirm false.
            Assert.False(cancelled.Config.BeforConfirm);
            cancelled.Config.BeforConfirm = true;
            cancelled.PriceModel = false;
            cancelled.CancelCommand.Execute();
            Assert.False(cancelled.DialogResult);
            ConfigCenter.Instance = new ConfigCenter();
            // After Cancel the reload still shows OK's values, BeforConfirm false and price_model
            // true. Passing null as the template still yields a model here.
            Assert.False(SetupTemplateHelper.LoadTraderConfig(null, ConfigType.MultiCommandInputParams).BeforConfirm);
            Assert.True(ConfigCenter.Instance.GetConfigBool(ConfigType.MultiCommandInputParams, "price_model"));
        }

        [Fact]
        public void BondCommandSettings_TheKeptDirection_ChecksOneRadioOfThePair()
        {
            // OK keeps buy as 1 and sale as 2.
            ConfigCenter.Instance.SetConfigInt(ConfigType.Stock, "def_order_dir", 1);
            // def_order_dir 1 checks buy and unchecks sale, and 2 gives the reverse, so exactly
            // one of the pair is set.
            var buy = new DlgBondCommandPrarmViewModel();
            Assert.True(buy.Params.OrderDirBuy);
            Assert.False(buy.Params.OrderDirSale);

            ConfigCenter.Instance.SetConfigInt(ConfigType.Stock, "def_order_dir", 2);
            var sale = new DlgBondCommandPrarmViewModel();
            Assert.False(sale.Params.OrderDirBuy);
            Assert.True(sale.Params.OrderDirSale);
        }
    }
}
