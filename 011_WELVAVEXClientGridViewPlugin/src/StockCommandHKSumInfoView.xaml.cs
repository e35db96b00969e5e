/*
 * Plugin view exported through MEF and created per window; it shows the
 * LDStockCommandSumInfoViewModel grid for ClientType.CLIENT_TYPE_STOCKHK. Init fills the setup
 * parameters, creates the view model, sets it as DataContext, attaches the grid and initializes
 * it. F5Refresh and UnInit forward to the view model.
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
    /// StockCommandHKSumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockCommandHKSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockCommandHKSumInfoView
    {
        /// <summary>
        /// Created in Init; the other overrides use it without a null check.
        /// </summary>
        private LDStockCommandSumInfoViewModel _newViewModel;

        public StockCommandHKSumInfoView()
        {
            InitializeComponent();
            Title = "新指令汇总";
        }
        public override bool Init()
        {
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam();
            param.ClientType = ClientType.CLIENT_TYPE_STOCKHK;
            param.ConfigType = ConfigType.CONFIG_STOCKCOMMANDSUM;
            // ConfigType and GridParentName are the same values StockCommandSumInfoView passes;
            // this view differs in FatherConfigType, ClientType and operation way "71".
            param.FatherConfigType = ConfigType.CONFIG_STOCKHKCOMMANDSUM;
            param.GridParentName = "StockCommandSumInfoView";
            param.OperWayList = new[] { "71" };
            param.FilterType = FilterData.Owner;
            _newViewModel = new LDStockCommandSumInfoViewModel(param);

            DataContext = _newViewModel;
            //嵌套使用所需要的方法
            _newViewModel.SetRadGridView(stockCommandSumDataGrid);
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
