/*
 * Hosts the product switch command grid as a plugin that can be created and closed more than once.
 * The constructor only builds the XAML and sets the title. Init creates the view model, binds it
 * and then starts it. F5Refresh and UnInit hand off to that view model, so both rely on Init
 * having run first.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using TradeBase.ProductSwitchNewTrade.ViewModel;

namespace WELVAVEX.Client.SwitchExe
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ProductSwitchCommandExeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class ProductSwitchCommandExeView : PluginBase
    {
        /// <summary>
        /// Created in Init, not in the constructor, so it is null until the host calls Init.
        /// </summary>
        private LDProductSwitchCommandInfoViewModel _newViewModel;

		public ProductSwitchCommandExeView()
		{
			this.InitializeComponent();

            this.Title = "产品调仓指令";
        }
        public override bool Init()
        {
            // The grid's config type and parent config type are the same key, which makes this a
            // flat grid and not a detail of some summary grid.
            _newViewModel = new LDProductSwitchCommandInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.SwitchExeOrder
                , ConfigType = ConfigType.LD_SWITCH_EXE_CMD
                , FatherConfigType = ConfigType.LD_SWITCH_EXE_CMD
                , GridParentName = "ProductSwitchExeCommandNewView"
                , OperWayList = new[] { "87" }
                , FilterType = FilterData.SelectedProduct
            });

            // The view model becomes the binding source before it is attached to the grid and
            // before its Init runs, so any bindings it raises during startup already resolve.
            this.DataContext = _newViewModel;
            // The grid is attached before Init, because Init may need the grid to load columns or
            // rows.
            _newViewModel.SetRadGridView(this.stockProductSwitchCommandDataGrid);
            _newViewModel.Init();

            return base.Init();
        }
        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // The view model is released before the base plugin runs its own teardown.
            _newViewModel.UnInit();

            return base.UnInit();
        }
	}
}
