/*
 * Hosts the broker-edition instruction detail grid as a MEF plugin, exported as PluginBase with a
 * new instance per import. Its view model exists only after Init, so F5Refresh and UnInit expect
 * Init to have run first.
 */
using WELVAVEX.Client.Commom.Enums;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// CentralizedCommandDetailInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CentralizedCommandDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CentralizedCommandDetailInfoView : PluginBase
    {
        private LDStockCommandDetailInfoViewModel _newViewModel;
        public CentralizedCommandDetailInfoView()
        {
            InitializeComponent();
            Title = "指令明细";
        }

        public override bool Init()
        {
            // A new view model is built on each Init for the broker client type. It filters rows
            // by operation way and accepts only the one code listed.
            _newViewModel = new LDStockCommandDetailInfoViewModel(new BaseGridViewModelInitParam() { 
                ClientType = ClientType.Broker, 
                ConfigType = Client.DataCenter.ConfigType.CentralizedCommandDetailInfoView, 
                FatherConfigType = Client.DataCenter.ConfigType.CentralizedCommandDetailInfoView,
                GridParentName = "CentralizedCommandDetailInfoView", 
                OperWayList = new string[] {"93"},
                FilterType = FilterData.OperWayList
            });
            DataContext = _newViewModel;
            // The grid is attached before the view model's Init, the same order every view here
            // keeps.
            _newViewModel.SetRadGridView(stockCommandDataGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // The view model is torn down before the base plugin's UnInit.
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
