/*
 * Shows a margin-debt grid as a plugin that MEF exports as PluginBase, with a new instance for
 * each import. Init builds the grid settings, creates an LDMarginDebtInfoViewModel with the extra
 * argument 1, binds it to the view and to its grid, and starts it. F5Refresh and UnInit then
 * forward to that view model, so Init has to run before either of them.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.GridViewPlugin.MarginDebt;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.Rzrq
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqOrderFinaLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqOrderFinaLiabilitySumInfoView
    {
        /// <summary>
        /// Set only in Init, and F5Refresh and UnInit use it directly, so they depend on Init
        /// having run first.
        /// </summary>
        private LDMarginDebtInfoViewModel _newViewModel;
        public MultiRzrqOrderFinaLiabilitySumInfoView()
        {
            InitializeComponent();
            Title = "融资负债汇总";//融资负债汇总   
        }
        public override bool Init()
        {
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.MULRZRQ,
                ConfigType = ConfigType.MultiRzrqQuery,
                FatherConfigType = ConfigType.MultiRzrqQuery,
                GridParentName = "MultiRzrqOrderFinaLiabilitySumInfoView",
                OperWayList = OrderOperKindConstType.MultRZRQOrderView,
                FilterType = FilterData.All,
            };
            _newViewModel = new LDMarginDebtInfoViewModel(initParam, 1);
            DataContext = _newViewModel;
            // The named grid field is created by InitializeComponent in the constructor, so it is
            // available by the time Init hands it over.
            _newViewModel.SetRadGridView(rzrqCommandDataGrid);
            // The DataContext and the grid are attached before the view model's own Init runs; the
            // base Init result is what this method returns.
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
