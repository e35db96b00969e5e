/*
 * Shows option trade information through an LDOptionOrderStrikeViewModel, exported by MEF with a
 * new instance for each import. Init sets the option client and config types, one literal
 * operation-kind code and execution-data filtering. It then binds the view model as data context,
 * gives it the dataGrid control and initialises it. Refresh and teardown forward to that view
 * model, which exists only after Init.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(WELVAVEX.ClientPlugin.PluginBase))]
    [ExportMetadata("PluginName", "OptionOrderStrikeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// OptionOrderStrikeView.xaml 的交互逻辑
    /// </summary>
    public partial class OptionOrderStrikeView : ClientPlugin.PluginBase
    {
        /// <summary>
        /// 委托 ViewModel
        /// </summary>
        LDOptionOrderStrikeViewModel _newViewModel;

        public OptionOrderStrikeView()
        {
            this.InitializeComponent();
            this.Title = "成交信息";
        }

        public override bool Init()
        {
            // OperWayList holds the single literal "97". FilterExecData is used here, while the
            // summary views use FilterOrderData.
            _newViewModel = new LDOptionOrderStrikeViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.OptionView,
                ConfigType = ConfigType.OptionOrderStrikeViewConfig,
                FatherConfigType = ConfigType.OptionOrderStrikeViewConfig,
                OperWayList = new string[] { "97" },
                GridParentName = "OptionOrderStrikeView",
                FilterType = FilterData.FilterExecData
            });

            this.DataContext = _newViewModel;

            // Set before Init so the view model has the grid during initialisation.
            _newViewModel.SetRadGridView(dataGrid);

            _newViewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }
        /// <summary>
        /// Returns true without calling base.UnInit.
        /// </summary>
        public override bool UnInit()
        {
            this._newViewModel.UnInit();

            return true;
        }
    }
}
