/*
 * Plugin view for placing new orders. During Init it builds its view model from the ClientType the
 * host assigned and hides the price or direction panels that do not apply to that client type.
 * UnInit uses the view model that Init creates, so Init must run first.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using LDEventAggregator = Microsoft.Practices.Prism.PubSubEvents.EventAggregator;
using System.Windows.Input;
using TradeBase;

namespace WELVAVEX.Client.SwitchExe.SwitchExeOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeOrderView : PluginBase
    {
        private LDSwitchOrderViewModel _newViewModel;

        public SwitchExeOrderView()
        {
            InitializeComponent();
            Title = "新订单下达";
            this.rcbDeclareTypeBox.PreviewKeyDown += RcbDeclareTypeBox_PreviewKeyDown;
        }

        /// <summary>
        /// Marking Backspace as handled in the preview phase keeps the combo box from ever
        /// receiving that key.
        /// </summary>
        private void RcbDeclareTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                e.Handled = true;
                return;
            }
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }

        public override bool Init()
        {
            _newViewModel = new LDSwitchOrderViewModel((ClientType)this.ClientType);
            // Repurchase windows hide the sell price and direction panels, and command-sale
            // windows hide the buy price and direction panels. Any other client type keeps all
            // three panels.
            if ((int)this.ClientType==(int) ClientType.ClientREPURCHASEORDER_NEW_WINDOW)
            {
                this.PanelSellPrice.Visibility = Visibility.Collapsed;
                this.PanelDirBtn.Visibility = Visibility.Collapsed;
            }
            else if ((int)this.ClientType== (int)ClientType.ClientCOMMANDSALE_NEW_WINDOW)
            {
                this.PanelBuyPrice.Visibility = Visibility.Collapsed;
                this.PanelDirBtn.Visibility = Visibility.Collapsed;
            }
            DataContext = _newViewModel;
            // The strategy panel binds to the view model's StrategyParamModel instead of the view
            // model itself.
            StrategyPanel.DataContext = _newViewModel.StrategyParamModel;
            return base.Init();
        }
    }
}
