/*
 * Shows a margin-debt detail grid as a MEF-exported PluginBase plugin, with a new instance for
 * each import. Init builds the grid settings, creates an LDMarginDebtDetailInfoViewModel from them
 * alone, binds it to the view and its grid, and starts it. F5Refresh and UnInit forward to that
 * view model, so they rely on Init having run first.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.GridViewPlugin.MarginDebtDetail;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.Rzrq
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqOrderLiabilityInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqOrderLiabilityInfoView
    {
        /// <summary>
        /// Assigned only in Init, and dereferenced by F5Refresh and UnInit.
        /// </summary>
        private LDMarginDebtDetailInfoViewModel _newViewModel;
        public MultiRzrqOrderLiabilityInfoView()
        {
            InitializeComponent();
            Title = "负债明细";//负债明细   
        }
        public override bool Init()
        {
            // GridParentName is the only setting here that differs from the sibling summary views,
            // so it is what separates this grid from theirs.
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.MULRZRQ,
                ConfigType = ConfigType.MultiRzrqQuery,
                FatherConfigType = ConfigType.MultiRzrqQuery,
                GridParentName = "MultiRzrqOrderLiabilityInfoView",
                OperWayList = OrderOperKindConstType.MultRZRQOrderView,
                FilterType = FilterData.All,
            };
            _newViewModel = new LDMarginDebtDetailInfoViewModel(initParam);
            DataContext = _newViewModel;
            _newViewModel.SetRadGridView(rzrqCommandDataGrid);
            // Init runs only after the DataContext and the grid are attached.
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
