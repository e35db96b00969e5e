/*
 * Shows a margin-debt summary grid as a MEF-exported PluginBase plugin, with a new instance for
 * each import. It matches MultiRzrqOrderFinaLiabilitySumInfoView apart from its title and
 * GridParentName, and it passes 2 instead of 1 to LDMarginDebtInfoViewModel. Init creates and
 * binds the view model, and F5Refresh and UnInit forward to it afterwards.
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
    [ExportMetadata("PluginName", "MultiRzrqOrderLoanLiabilitySumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiRzrqOrderLoanLiabilitySumInfoView
    {
        /// <summary>
        /// Null until Init assigns it; F5Refresh and UnInit use it without a check.
        /// </summary>
        private LDMarginDebtInfoViewModel _newViewModel;
        public MultiRzrqOrderLoanLiabilitySumInfoView()
        {
            InitializeComponent();
            Title = "融券负债汇总";//融券负债汇总
        }
        public override bool Init()
        {
            var initParam = new BaseGridViewModelInitParam
            {
                ClientType = ClientType.MULRZRQ,
                ConfigType = ConfigType.MultiRzrqQuery,
                FatherConfigType = ConfigType.MultiRzrqQuery,
                GridParentName = "MultiRzrqOrderLoanLiabilitySumInfoView",
                OperWayList = OrderOperKindConstType.MultRZRQOrderView,
                FilterType = FilterData.All,
            };
            // The second argument, 2, is the only difference from the otherwise identical view
            // model setup in the financing summary view.
            _newViewModel = new LDMarginDebtInfoViewModel(initParam, 2);
            DataContext = _newViewModel;
            _newViewModel.SetRadGridView(rzrqCommandDataGrid);
            // The grid and DataContext have to be set before this call; then the base Init result
            // is returned.
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // The view model is torn down before the base UnInit, whose result is returned.
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
