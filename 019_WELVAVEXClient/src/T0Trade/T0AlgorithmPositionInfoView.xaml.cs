/*
 * Plugin view for the exposure grid, exported through MEF as PluginBase under the name
 * T0AlgorithmPositionInfoView. Because of CreationPolicy.NonShared, each import gets a new
 * instance. The view creates its own view model, hands it the grid, and ties the view model's Init
 * and UnInit to the control's Loaded and Unloaded events. The bInited flag makes repeated Loaded
 * events initialise it only once.
 */
using WELVAVEX.ClientPlugin;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Commom.Extensions;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.SetParamDlg;
using System.Windows.Resources;
using System.Timers;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
namespace WELVAVEX.Client.T0Trade
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0AlgorithmPositionInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class T0AlgorithmPositionInfoView : WELVAVEX.ClientPlugin.PluginBase
    {
        /// <summary>
        /// 是否初始化
        /// </summary>
        private bool bInited;
        private T0AlgorithmPositionInfoViewModel viewModel = new T0AlgorithmPositionInfoViewModel();

        public T0AlgorithmPositionInfoView()
        {
            InitializeComponent();
            Title = "敞口信息";
            bInited = false;
            this.DataContext = viewModel;
            // Must follow InitializeComponent, which creates stockHoldDataGrid; the view model
            // keeps this grid for column settings and export.
            viewModel.SetRadGridView(stockHoldDataGrid);
            Loaded += new RoutedEventHandler(T0PositionInfoView_Loaded);
            Unloaded += new RoutedEventHandler(T0PositionInfoView_Unloaded);
        }

        /// <summary>
        /// Called by the plugin host; it tears down the view model's subscriptions and clears the
        /// flag, as Unloaded does.
        /// </summary>
        public override bool UnInit()
        {
            viewModel.UnInit();
            bInited = false;
            return true;
        }


        /// <summary>
        /// Clearing bInited lets a later Loaded, for example when the view is shown again, call
        /// Init once more and subscribe again.
        /// </summary>
        private void T0PositionInfoView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.UnInit();
                bInited = false;
            }
        }

        private void T0PositionInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once; the flag stops a second Init, which would add the
            // same event handlers twice.
            if (viewModel != null && !bInited)
            {
                viewModel.Init();
                bInited = true;
            }
        }
    }
}
