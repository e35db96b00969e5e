/*
 * Hosts the command manager's trade-information grid as a MEF-exported plugin, with a new instance
 * for each import. Its exported plugin name differs from the class name. It uses a
 * CommandManagerStrikeInfoViewModel. The init parameter sets only the grid parent name and the
 * filter type, so every other property keeps the default of BaseGridViewModelInitParam. Init binds
 * the view model as data context, passes stockTraderDataGrid and initialises it. F5Refresh and
 * UnInit forward to it.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.Commom.Enums;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "CommandManagerExecutionView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// CommandManagerStrikeInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class CommandManagerStrikeInfoView : ClientPlugin.PluginBase
    {
        /// <summary>
        /// 委托 ViewModel
        /// </summary>
        CommandManagerStrikeInfoViewModel _newViewModel;


        public CommandManagerStrikeInfoView()
        {
            this.InitializeComponent();
            this.Title = "成交信息";
        }

        public override bool Init()
        {
            // GridParentName matches the exported plugin name, not the class name.
            _newViewModel = new CommandManagerStrikeInfoViewModel(new BaseGridViewModelInitParam()
            {
                GridParentName = "CommandManagerExecutionView",
                FilterType = FilterData.FilterOrderData
            });

            this.DataContext = _newViewModel;

            // Set before Init, so the view model holds the grid when it initialises.
            _newViewModel.SetRadGridView(stockTraderDataGrid);

            _newViewModel.Init();


            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }
        /// <summary>
        /// Tears down the view model first, then returns whatever base.UnInit returns.
        /// </summary>
        public override bool UnInit()
        {
            this._newViewModel.UnInit();

            return base.UnInit();
        }
    }
}
