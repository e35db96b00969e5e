/*
 * Shows a stock-holding grid as a plugin pane. The constructor hands the grid to a view model,
 * initializes it, and subscribes to a shared plugin-selection event so the pane can bring itself
 * to the front. Refresh and teardown are passed on to the view model.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.ComposeTrade
{
    /// <summary>
    /// Holds a combination code with product, exchange-group and asset numbers that together
    /// identify one selection.
    /// </summary>
    public class SelectComposeProfitEventArg
    {
        public string ComboCode { get; set; }
        public int ProductNo { get; set; }
        public int ExchGroupNo { get; set; }
        public int AccountAssetNo { get; set; }
    }

    /// <summary>
    /// Interaction logic for ComposeProfitStockQueryView.xaml
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ComposeProfitStockQueryView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ComposeProfitStockQueryView : PluginBase
    {
        # region 构造函数
        public ComposeProfitStockQueryView()
        {
            InitializeComponent();
            this.Title = "证券持仓信息";
            // viewModel is already built here, because field initializers run before the
            // constructor body.
            this.DataContext = viewModel;
            this.viewModel.SetRadGridView(this.stockHoldDataGrid);
            this.viewModel.Init();
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<SelectPluginEventArg>>().Subscribe(DoSelectPluginEvent);
        }

        /// <summary>
        /// Goes from pane to group and selects the pane's index. It returns silently if the view is
        /// not in a RadPane inside a RadPaneGroup, or the pane is not among the group's items.
        /// </summary>
        private void DoSelectPluginEvent(SelectPluginEventArg obj)
        {
            // Only events with this id concern this view, and all others are ignored.
            if (obj.PluginId != 112700011)  // 证券持仓信息
            {
                return;
            }
            var pane = this.Parent as RadPane;
            if (pane == null)
            {
                return;
            }
            var group = pane.Parent as RadPaneGroup;
            if (group == null)
            {
                return;
            }
            int index = group.Items.IndexOf(pane);
            if (index == -1)
            {
                return;
            }
            group.SelectedIndex = index;
        }
        #endregion

        #region  成员变量
        ComposeProfitStockQueryViewModel viewModel = new ComposeProfitStockQueryViewModel();
        #endregion

        #region  成员方法
        public override void F5Refresh()
        {
            this.viewModel.RefreshInfos();
        }
        public override bool UnInit()
        {
            this.viewModel.UnInit();
            // The view model is torn down first, then the base result is returned.
            return base.UnInit();
        }
        #endregion

    }
}
