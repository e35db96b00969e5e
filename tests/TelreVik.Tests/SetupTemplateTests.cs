using System;
using System.IO;
using TelreVik;
using WELVAVEX.Client.BondCommand.ParamDialog.ViewModel;
using WELVAVEX.Client.CommandOrder;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The screens' settings templates (SetupTemplateHelper): the settings dialogs' part kept in
    /// the user's settings, templates kept by function code in the user's folder, and the ones
    /// kept on the trading-server stand-in per operator and section.
    /// </summary>
    [Collection("Site configuration")]
    public class SetupTemplateTests : SiteServerTest, IDisposable
    {
        private readonly string user = "test" + Guid.NewGuid().ToString("N");
        private readonly ConfigCenter savedConfig = ConfigCenter.Instance;

        public SetupTemplateTests()
        {
            ConfigDataCenter.CurrentUserName = user;
            ConfigCenter.Instance = new ConfigCenter();
        }

        public new void Dispose()
        {
            ConfigCenter.Instance = savedConfig;
            if (Directory.Exists(ConfigDataCenter.UserDir))
            {
                Directory.Delete(ConfigDataCenter.UserDir, true);
            }
            base.Dispose();
        }


        [Fact]
        public void LocalTemplates_SavedByTheScreens_ComeBackInTheNextSession()
        {
            // An order screen's SaveConfig: the dialogs' settings of its section.
            SetupTemplateModel screen = SetupTemplateHelper.LoadTraderConfig(new SetupTemplateModel(), ConfigType.Stock);
            screen.BeforConfirm = false;
            screen.IsKJQ = false;
            screen.ShortCutValue1 = 40;
            SetupTemplateHelper.SaveTraderConfig(screen, ConfigType.Stock);
            // The basket screen's import folder, by function code.
            SetupTemplateModel basket = SetupTemplateHelper.Load("ManagementOfBasketComposView");
            basket.configtype = ConfigType.ModuleXmlText;
            basket.InitialDirectory = @"D:\baskets";
            SetupTemplateHelper.Save(basket, "ManagementOfBasketComposView");

            ConfigCenter.Instance = new ConfigCenter();

            SetupTemplateModel back = SetupTemplateHelper.LoadTraderConfig(new SetupTemplateModel(), ConfigType.Stock);
            Assert.False(back.BeforConfirm);
            Assert.False(back.IsKJQ);
            Assert.Equal(40, back.ShortCutValue1);
            Assert.Equal(ConfigType.Stock, back.configtype);
            // The settings dialog of the section shows what the screen saved.
            var dialog = new DlgBondCommandPrarmViewModel();
            Assert.False(dialog.Params.DoOrderReAff);
            Assert.Equal(40, dialog.ShortcutValue1);
            Assert.Equal(@"D:\baskets", SetupTemplateHelper.Load("ManagementOfBasketComposView").InitialDirectory);
        }

        [Fact]
        public void ListFilter_SavedOnClose_ComesBackFromTheServerAfterANewSignIn()
        {
            SignIn();
            var list = new FutuCommandExeAccountListViewModel();
            // Nothing kept yet: the template is a new one, so closing can save it.
            Assert.False(list.IsTradCancelCheck);
            list.IsTradCancelCheck = true;
            list.UnInit();

            SignIn();
            var again = new FutuCommandExeAccountListViewModel();
            Assert.True(again.IsTradCancelCheck);
            again.IsTradCancelCheck = false;
            again.UnInit();

            // The second save replaced the first.
            SignIn();
            Assert.False(new FutuCommandExeAccountListViewModel().IsTradCancelCheck);
        }

        [Fact]
        public void NothingSaved_GivesTheCallersDefaults()
        {
            SignIn();
            SetupTemplateModel server = SetupTemplateHelper.LoadFromServer(ConfigType.FutuSpotHedging);
            Assert.NotNull(server);
            Assert.Equal(ConfigType.FutuSpotHedging, server.configtype);
            Assert.Null(SetupTemplateHelper.Load("IncomeSwapCommandView").InitialDirectory);
            // A screen's template keeps its own values when its section has nothing kept.
            var screen = new SetupTemplateModel { AccountGroupName = "全部账号", IsLockDir = true };
            Assert.Same(screen, SetupTemplateHelper.LoadViewDefualtConfig(screen, ConfigType.MultiCommandStockPosi));
            Assert.Equal("全部账号", screen.AccountGroupName);
            Assert.True(screen.IsLockDir);
            // The dialogs' defaults.
            SetupTemplateModel trader = SetupTemplateHelper.LoadTraderConfig(null, ConfigType.MultiCommandInputParams);
            Assert.True(trader.BeforConfirm);
            Assert.True(trader.CleanQty);
            Assert.Equal(20, trader.ShortCutValue1);
            Assert.Equal(100, trader.ShortCutValue5);
            Assert.Equal(25, trader.ShortCutValue7);
        }
    }
}
