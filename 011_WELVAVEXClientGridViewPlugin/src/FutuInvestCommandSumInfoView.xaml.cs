/*
 * Plugin view exported through MEF with a non-shared creation policy, so each opened window gets
 * its own instance and view model. Init fills the setup parameters, creates the view model, makes
 * it the DataContext, hands it the grid and then initializes it. F5Refresh and UnInit just forward
 * to the view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// FutuInvestCommandSumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "FutuInvestCommandSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FutuInvestCommandSumInfoView
    {
        /// <summary>
        /// Created in Init, so F5Refresh and UnInit rely on Init having run first.
        /// </summary>
        private FutuCommandSumInfoViewModel _newViewModel;

        public FutuInvestCommandSumInfoView()
        {
            InitializeComponent();
            Title = "指令汇总";
        }

        public override bool Init()
        {
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam();
            param.ClientType = ClientType.CLIENT_TYPE_FUTUINVEST;
            param.ConfigType = ConfigType.CONFIG_FUTUINVESTCOMMANDSUMINFO;
            param.FatherConfigType = ConfigType.CONFIG_FUTUINVESTCOMMANDSUMINFO;
            param.GridParentName = "FutuInvestCommandSumInfoView";
            param.OperWayList = new[] { "92" };
            param.FilterType = FilterData.Operator;
            _newViewModel = new FutuCommandSumInfoViewModel(param);

            DataContext = _newViewModel;
            //嵌套使用所需要的方法
            _newViewModel.SetRadGridView(stockCommandSumDataGrid);
            _newViewModel.Init();
            // The base plugin's Init runs last, and its result is what the host receives.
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
