/*
 * Registers a position-information screen as a plugin that can be exported and imported as a
 * PluginBase; because the part is NonShared, each import gets its own instance. Init builds the
 * view model and wires it to the grid. Refresh and UnInit forward to that view model, so Init must
 * run before either of them.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// CentralizedCommandPosiInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "CentralizedCommandPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]

    public partial class CentralizedCommandPosiInfoView : ClientPlugin.PluginBase
    {
        private LDStockPosiInfoViewModel _newViewModel;

        public CentralizedCommandPosiInfoView()
        {
            InitializeComponent();
            Title = "持仓信息";
        }

        public override bool Init()
        {
            // The two integer lists and the trailing 1 are passed unchanged to
            // LDStockPosiInfoViewModel, so their meaning is set by that class.
            _newViewModel = new LDStockPosiInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.BankTrade,
                ConfigType = ConfigType.ConfigHandleSP1,
                FatherConfigType = ConfigType.ConfigHandleSP1,
                GridParentName = "CentralizedCommandPosiInfoView",
                FilterType = FilterData.CurrentUserData,
            },
            new List<int>() { 1, 4, 5 },
            new List<int>() { 1, 2, 6 },
            1);

            this.DataContext = _newViewModel;
            // The summary element gets the same view model object as the window, so both bind to
            // one source.
            sumHoldNavRatio.DataContext = this.DataContext;
            // The grid is attached before the view model's Init runs.
            _newViewModel.SetRadGridView(stockHoldDataGrid);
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
