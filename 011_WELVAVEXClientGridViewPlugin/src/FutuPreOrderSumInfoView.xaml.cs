/*
 * Summary condition-order plugin, exported through MEF as a NonShared PluginBase. It uses the same
 * menu number, client type and config type as the detail view, but a different grid parent name
 * and a view model that reacts to summary selections. Init binds the view and the ALL check box,
 * hands over the grid before calling the view model's Init, and F5Refresh and UnInit forward to
 * the view model.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// FutuPreOrderSumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuPreOrderSumInfoView")]
    [ExportMetadata("MenuNo", 11003020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuPreOrderSumInfoView : PluginBase
    {
        private FutuPreOrderSumInfoViewModel _newViewModel;
        public FutuPreOrderSumInfoView()
        {
            InitializeComponent();
            this.Title = "汇总条件单信息";
        }


        public override bool Init()
        {
            _newViewModel = new FutuPreOrderSumInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.FutuPreOrder,
                ConfigType = ConfigType.D_FutuPreOrderInfo,
                FatherConfigType = ConfigType.D_FutuPreOrderInfo,
                GridParentName = "FutuPreOrderSumInfoView",
                FilterType = DataCenter.PubSubAggregator.FilterData._2ND,
            });

            this.DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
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
