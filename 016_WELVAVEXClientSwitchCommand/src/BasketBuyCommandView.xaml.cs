/*
 * Buy-side command plugin. The constructor builds a ViewInitParam with Direction.BUY and the
 * SwitchCommand config, then wraps it in an LDSwitchCommandViewModel. It binds the window to that
 * model and the account ListView to the model's AccountViewModel. UnInit releases the view model
 * before the base plugin teardown.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using TradeBase;
using Direction = WELVAVEX.Client.Commom.Enums.Direction;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.SwitchCommand
{
    /// <summary>
    /// BasketBuyCommandView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "BasketBuyCommandView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BasketBuyCommandView : PluginBase
    {
        LDSwitchCommandViewModel NewViewModel;
        public BasketBuyCommandView()
        {
            InitializeComponent();

            this.Title = "新指令下达";


            // ClientType comes from the base plugin and is cast to the enum. The other settings
            // fix this view as a buy command screen that uses the SwitchCommand config.
            ViewInitParam param = new ViewInitParam()
            {
                ClientType = (ClientType)this.ClientType,
                Config = ConfigType.SwitchCommand,
                IsCommand = true,
                Dir = Direction.BUY,
            };

            NewViewModel = new LDSwitchCommandViewModel(param);
            this.DataContext = NewViewModel;
            ListView.DataContext = NewViewModel.AccountViewModel;//账户列表页
        }
        public override bool UnInit()
        {
            NewViewModel.UnInit();
            return base.UnInit();
        } 
    }

}
