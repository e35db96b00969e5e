/*
 * Defines a plugin view that MEF exports as a PluginBase named StockGroupTradeView with menu
 * number 0. NonShared creation gives each import its own instance, whose constructor loads the
 * XAML layout and then sets the caption.
 */
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.Client.TradingInfo;
using Telerik.Windows.Controls;
using TradeBase.BaseInfo;
using WELVAVEX.Client.DataCenter.Data;
using Telerik.Windows.Controls.GridView;

namespace TradeBase.StockGroupTrade.View
{
    /// <summary>
    /// StockGroupTradeView.xaml 的交互逻辑
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockGroupTradeView")]
    [ExportMetadata("MenuNo", 0)]
    public partial class StockGroupTradeView : WELVAVEX.ClientPlugin.PluginBase
    {
        public StockGroupTradeView()
        {
            // Loads the controls declared in the XAML; it must run before any code touches
            // elements defined there.
            this.InitializeComponent();
            // This title, "指数交易", is the tab caption shown for the plugin.
            Title = "指数交易";
        }
    }
}
