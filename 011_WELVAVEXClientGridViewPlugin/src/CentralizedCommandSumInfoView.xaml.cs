/*
 * Hosts the command summary grid as a MEF-exported plugin, with a new instance per import. The
 * constructor only loads the XAML and sets the title. Init builds LDStockCommandSumInfoViewModel
 * with this view's client and config types and the operating-way filter "93". F5Refresh and UnInit
 * forward to that view model, so they rely on Init having run first.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// CentralizedCommandSumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CentralizedCommandSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]  
    public partial class CentralizedCommandSumInfoView : PluginBase
    {
        private LDStockCommandSumInfoViewModel _newViewModel;
        public CentralizedCommandSumInfoView()
        {
            InitializeComponent();
            this.Title = "指令汇总";
        }

        /// <summary>
        /// The view model is created here rather than in the constructor, so _newViewModel stays
        /// null until Init runs. The grid is attached before the view model's own Init call, and
        /// base.Init comes last.
        /// </summary>
        public override bool Init()
        {
            BaseGridViewModelInitParam baseGridViewModelInitParam = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.Extended_Applications_CME,
                ConfigType = ConfigType.Extended_Applications_CME,
                FatherConfigType = ConfigType.Extended_Applications,
                GridParentName = "CentralizedCommandSumInfoView",
                OperWayList = new [] { "93" },
                FilterType = WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.CurrentOperator
            };
            _newViewModel = new LDStockCommandSumInfoViewModel(baseGridViewModelInitParam);
            this.DataContext = _newViewModel;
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
