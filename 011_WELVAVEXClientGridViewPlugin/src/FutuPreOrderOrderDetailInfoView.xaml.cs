/*
 * Exports a grid plugin for the FutuPreOrderOrderDetail screen and creates a fresh instance per
 * import. Init builds a FutuPreOrderOrderDetailInfoViewModel, binds it to the view, hands it
 * tradingDataGrid and initialises it, all before the base Init. Refresh and teardown are forwarded
 * to the view model, so Init must come first.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// FutuPreOrderOrderDetailInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuPreOrderOrderDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuPreOrderOrderDetailInfoView : PluginBase
    {
        private FutuPreOrderOrderDetailInfoViewModel _newViewModel;

        public FutuPreOrderOrderDetailInfoView()
        {
            InitializeComponent();

            this.Title = "订单信息";
        }

        public override bool Init()
        {
            // This view filters ByDay, where the other detail views in this set filter ByPD. It
            // also sets no OperWayList, and both config types use FutuPreOrderOrderDetail.
            _newViewModel = new FutuPreOrderOrderDetailInfoViewModel(new BaseGridViewModelInitParam
             {
                 ClientType = Commom.Enums.ClientType.FutuPreOrderOrderDetail,
                 ConfigType = DataCenter.ConfigType.FutuPreOrderOrderDetail,
                 FatherConfigType = DataCenter.ConfigType.FutuPreOrderOrderDetail,
                 GridParentName = "PreFutuOrderDetailInfoView",
                 FilterType = DataCenter.PubSubAggregator.FilterData.ByDay
             });
            this.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(tradingDataGrid);          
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
