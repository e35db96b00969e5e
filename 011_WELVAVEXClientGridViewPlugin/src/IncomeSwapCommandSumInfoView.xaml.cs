/*
 * Hosts the same summary view model as the centralized command summary view, but configured for
 * the merged terminal. Client, config and parent config type are all Merged_Terminal, and only
 * operating way "89" is allowed by the view model's filter. Init creates the view model, binds it
 * as DataContext, attaches incomeSwapCommandSumDataGrid and initialises it. F5Refresh and UnInit
 * just forward to it.
 */
using System.ComponentModel.Composition;
using System.Windows;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// IncomeSwapCommandSumInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "IncomeSwapCommandSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]  
    public partial class IncomeSwapCommandSumInfoView : PluginBase
    {
        private LDStockCommandSumInfoViewModel _newViewModel;
        
        public IncomeSwapCommandSumInfoView()
        {
            this.InitializeComponent();
            this.Title = "新指令汇总";
        }
        /// <summary>
        /// OperWayList feeds the view model's Filter, which drops rows whose non-blank CommOperWay
        /// is not in this list; rows with a blank operating way still pass.
        /// </summary>
        public override bool Init()
        {
            BaseGridViewModelInitParam baseGridViewModelInitParam = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.Merged_Terminal,
                ConfigType = ConfigType.Merged_Terminal,
                FatherConfigType = ConfigType.Merged_Terminal,
                GridParentName = "IncomeSwapCommandSumInfoView",
                OperWayList = new [] { "89" },
                FilterType = WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.CurrentOperator
            };
           
            _newViewModel = new LDStockCommandSumInfoViewModel(baseGridViewModelInitParam);
            this.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(incomeSwapCommandSumDataGrid);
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
