/*
 * Hosts the approval detail grid for document commands as a MEF-exported plugin, with a new
 * instance for each import. Init builds a DocumentCommandInfoViewModel for operation way "88"
 * under the approval config type, binds it, gives it the docCommandView grid and starts it.
 * F5Refresh and UnInit pass straight through to that view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using TradeBase.DocumentCommand.ViewModel;

namespace TradeBase.DocumentCommand.View
{
    /// <summary>
    /// DocumentCommandApprDetailView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DocumentCommandApprDetailView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DocumentCommandApprDetailView : PluginBase
    {
        /// <summary>
        /// Only assigned in Init, so F5Refresh and UnInit need Init to have run first.
        /// </summary>
        private DocumentCommandInfoViewModel _newViewModel = null;

        public DocumentCommandApprDetailView()
        {
            this.InitializeComponent();
            Title = "文件单指令";
        }

        public override bool Init()
        {
            _newViewModel = new DocumentCommandInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.COMM_OPER_WAY_DOCCUMENT_COMMAND_SA_REQ,
                ConfigType = ConfigType.PLUGIN_CONFIG_TYPE_MT_DOCCOMMAND_SA_REQ_APPR,
                FatherConfigType = ConfigType.PLUGIN_CONFIG_TYPE_MT_DOCCOMMAND_SA_REQ_APPR,
                GridParentName = "DocumentCommandSumApprView",
                OperWayList = new string[] { "88" },
                FilterType = WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.FLAG_FILTER
            });


            // The view model is bound and given its grid before its own Init runs, so both are in
            // place when it starts.
            this.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(docCommandView);
            _newViewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // The view model is torn down before the base class runs its own UnInit and returns
            // its result.
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
