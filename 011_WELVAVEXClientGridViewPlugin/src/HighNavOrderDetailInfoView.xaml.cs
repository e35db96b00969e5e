/*
 * Exports the order grid plugin for the HighNavClient client type, with one instance per import.
 * It reuses LDStockOrderDetailInfoViewModel, configured with the HighNavOrderDetailEx settings,
 * the HighNavOrderView operation-way list and a product-level filter. Init binds the model to the
 * view and the select-all checkbox and gives it tradingDataGrid before initialising it. A
 * ChangeTab subscription made in the constructor lets other parts activate or deactivate this
 * pane, and refresh and teardown forward to the view model.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// HighNavOrderDetailInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "HighNavOrderDetailInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class HighNavOrderDetailInfoView : PluginBase
    {
        private LDStockOrderDetailInfoViewModel _newViewModel;

        public HighNavOrderDetailInfoView()
        {
            InitializeComponent();

            WELVAVEX.Client.Commom.EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<Commom.EventArgs.ChangeTab>>().Subscribe(Getfocus);

            this.Title = "委托";
        }

        public override bool Init()
        {
            _newViewModel = new LDStockOrderDetailInfoViewModel(new BaseGridViewModelInitParam
             {
                 ClientType = Commom.Enums.ClientType.HighNavClient,
                 ConfigType = DataCenter.ConfigType.HighNavOrderDetailEx,
                 FatherConfigType = DataCenter.ConfigType.HighNavOrderDetailEx,
                 GridParentName = "HighNavOrderDetailInfoView",
                 OperWayList = WELVAVEX.Client.Commom.Enums.OrderOperKindConstType.HighNavOrderView,
                 FilterType = DataCenter.PubSubAggregator.FilterData.ByPD
             });
            this.DataContext = _newViewModel;
            // ALLCheckBox is given the same view model explicitly, so its bindings resolve against
            // it even if its inherited DataContext would differ.
            ALLCheckBox.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(tradingDataGrid);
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

        private void Getfocus(ChangeTab obj)
        {
            // Events for other client types are ignored. For a match, IsOrder true deactivates the
            // parent RadPane and false activates it.
            if (obj.ClieneType == (int)ClientType)
            {
                RadPane pane = ParentRadPaneContainer;
                if (obj.IsOrder)
                {
                    pane.IsActive = false;
                }
                else
                {
                    pane.IsActive = true;
                }
            }
        }
    }
}
