/*
 * Hosts the income-swap instruction detail grid as a MEF plugin, reusing the securities detail
 * view model with one operation-way code. The view model exists only after Init, so F5Refresh and
 * UnInit expect Init to have run first.
 */
using WELVAVEX.Client.Commom.Enums;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// IncomeSwapCommandDetailInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "IncomeSwapCommandDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class IncomeSwapCommandDetailInfoView : PluginBase
    {
        private LDStockCommandDetailInfoViewModel _newViewModel;
        public IncomeSwapCommandDetailInfoView()
        {
            InitializeComponent();
            Title = "新指令明细";
        }

        public override bool Init()
        {
            // With the hierarchical client type, none of the Jalvabex or trader branches in the
            // view model's Filter apply. Rows therefore need a summary selection, a
            // batch-and-executor match and the listed operation way.
            _newViewModel = new LDStockCommandDetailInfoViewModel(new BaseGridViewModelInitParam() { 
                ClientType = ClientType.Hierarchical, 
                ConfigType = Client.DataCenter.ConfigType.IncomeSwapCommandDetailInfoView, 
                FatherConfigType = Client.DataCenter.ConfigType.IncomeSwapCommandDetailInfoView,
                GridParentName = "IncomeSwapCommandDetailInfoView", 
                OperWayList = new string[] {"89"}, 
                FilterType = FilterData.OperWayList
            });
            DataContext = _newViewModel;
            // Binds this view's own incomeSwapCommandDataGrid before the view model's Init.
            _newViewModel.SetRadGridView(incomeSwapCommandDataGrid);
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
