/*
 * Hosts a plugin panel whose content comes entirely from T0PanKouViewModel. The code-behind only
 * builds the XAML, sets the title, turns off IsLoadMore and assigns the data context. The export
 * is NonShared, so each import gets a fresh view and view model.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    /// T0PanKouView.xaml 的交互逻辑
    /// </summary>
    [ExportMetadata("PluginName", "T0PanKouView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PluginBase))]
    public partial class T0PanKouView : PluginBase
    {
        T0PanKouViewModel viewModel = new T0PanKouViewModel();

        public T0PanKouView()
        {
            InitializeComponent();

            this.Title = "盘口";
            // The flag is cleared before the data context is assigned.
            this.IsLoadMore = false;
            this.DataContext = viewModel;

        }

    }
}
