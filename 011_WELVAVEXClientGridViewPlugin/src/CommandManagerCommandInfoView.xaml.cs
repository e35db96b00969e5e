/*
 * Hosts the instruction-info grid as a MEF plugin that builds and initialises its view model in
 * the constructor rather than in Init. A _viewLoaded flag pairs the WPF Loaded and Unloaded events
 * with the view model's Init and UnInit. A load after an unload restarts the view model, and
 * repeated Loaded events do not call Init again.
 */
using WELVAVEX.Client.Commom.Enums;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter;
using System.Windows;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// CommandManagerCommandInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "CommandManagerInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CommandManagerCommandInfoView : PluginBase
    {
        private CommandManagerCommandInfoViewModel _viewModel;
        public CommandManagerCommandInfoView()
        {
            Title = "指令信息";
            InitializeComponent();
            _viewModel = new CommandManagerCommandInfoViewModel(new BaseGridViewModelInitParam() { GridParentName = "CommandManagerInfoView", FilterType = FilterData.OperWayList });
            this.DataContext = _viewModel;
            ALLCheckBox.DataContext = _viewModel;
            _viewModel.SetRadGridView(stockCommandDataGrid);
            // Init runs once here; setting _viewLoaded makes View_Loaded skip its own Init
            // until View_Unloaded resets it.
            _viewModel.Init();
            _viewLoaded = true;
        }

        /// <summary>
        /// Tears the view model down and clears the flag, so the next Loaded event calls Init
        /// again.
        /// </summary>
        private void View_Unloaded(object sender, RoutedEventArgs e)
        {
            _viewModel.UnInit();
            _viewLoaded = false;
        }

        private bool _viewLoaded = false;
        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_viewLoaded)
            {
                _viewModel.Init();
                _viewLoaded = true;
            }
        }
        /// <summary>
        /// Calls the view model's UnInit whatever _viewLoaded holds, and leaves the flag unchanged.
        /// </summary>
        public override bool UnInit()
        {
            _viewModel.UnInit();
            return base.UnInit();
        }

        public override void F5Refresh()
        {
            _viewModel.Refresh();
        }
    }
}
