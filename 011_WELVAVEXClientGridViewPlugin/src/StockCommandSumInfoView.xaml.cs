/*
 * Plugin view exported through MEF and created per window; it shows the
 * LDStockCommandSumInfoViewModel grid for ClientType.CLIENT_TYPE_STOCK. Init fills the setup
 * parameters, creates the view model, sets it as DataContext, attaches the grid and initializes
 * it. F5Refresh and UnInit forward to the view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// StockCommandSumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "StockCommandSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StockCommandSumInfoView
    {
        /// <summary>
        /// Created in Init; F5Refresh and UnInit use it without a null check.
        /// </summary>
        private LDStockCommandSumInfoViewModel _newViewModel;

        public StockCommandSumInfoView()
        {
            InitializeComponent();
            Title = "新指令汇总";
        }
        public override bool Init()
        {
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam();
            param.ClientType = ClientType.CLIENT_TYPE_STOCK;
            param.ConfigType = ConfigType.CONFIG_STOCKCOMMANDSUM;
            param.FatherConfigType = ConfigType.CONFIG_STOCKCOMMANDSUMINFO;
            param.GridParentName = "StockCommandSumInfoView";
            // StockCommandHKSumInfoView shares ConfigType, GridParentName and the owner filter;
            // this view differs only in ClientType, FatherConfigType and operation way "13".
            param.OperWayList = new[] { "13" };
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
