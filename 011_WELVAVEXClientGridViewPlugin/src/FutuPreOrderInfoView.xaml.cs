/*
 * Plugin exported through MEF as a PluginBase, with its name and menu number as metadata. It is
 * NonShared, so each request gets a new view. Init builds a condition-order view model for the
 * FutuPreOrder client, binds the view and the ALL check box to it, hands over the grid, and then
 * initializes it. F5Refresh and UnInit forward to the view model.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;


namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// FutuPreOrderInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuPreOrderInfoView")]
    [ExportMetadata("MenuNo", 11003020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuPreOrderInfoView : PluginBase
    {
        private FutuPreOrderInfoViewModel _newViewModel;
        public FutuPreOrderInfoView()
        {
            InitializeComponent();
            this.Title = "条件单信息";
        }


        public override bool Init()
        {
            _newViewModel = new FutuPreOrderInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.FutuPreOrder,
                ConfigType = ConfigType.D_FutuPreOrderInfo,
                FatherConfigType = ConfigType.D_FutuPreOrderInfo,
                GridParentName = "FutuPreOrderInfoView",
                FilterType = DataCenter.PubSubAggregator.FilterData._2ND,
            });

            this.DataContext = _newViewModel;

            ALLCheckBox.DataContext = _newViewModel;

            // The grid is handed over before the view model's Init runs.
            _newViewModel.SetRadGridView(PreOrderMonitorDataGrid);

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
