/*
 * Hosts the approval summary grid for document commands as a MEF-exported plugin, with a new
 * instance for each import. Init builds an LDDocumentCommandApprSumViewModel and binds it to the
 * docSumCommandView grid. The view model gets the same client type, config types, parent grid name
 * and operation way "88" as the detail view. F5Refresh and UnInit pass straight through to it.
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
    /// DocumentCommandApprSumView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DocumentCommandApprSumView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DocumentCommandApprSumView : PluginBase
    {
         /// <summary>
         /// Only assigned in Init, so F5Refresh and UnInit need Init to have run first.
         /// </summary>
         private LDDocumentCommandApprSumViewModel _newViewModel = null;

         public DocumentCommandApprSumView()
        {
            this.InitializeComponent();
            Title = "文件单指令汇总";
        }

        public override bool Init()
        {
            _newViewModel = new LDDocumentCommandApprSumViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.COMM_OPER_WAY_DOCCUMENT_COMMAND_SA_REQ,
                ConfigType = ConfigType.PLUGIN_CONFIG_TYPE_MT_DOCCOMMAND_SA_REQ_APPR,
                FatherConfigType = ConfigType.PLUGIN_CONFIG_TYPE_MT_DOCCOMMAND_SA_REQ_APPR,
                GridParentName = "DocumentCommandSumApprView",
                OperWayList = new string[] { "88" },
                FilterType = WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.FLAG_FILTER
            });


            // Binding and grid hand-over come before the view model's Init, so both are ready when
            // it starts.
            this.DataContext = _newViewModel;
            _newViewModel.SetRadGridView(docSumCommandView);
            _newViewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // The view model is released before the base UnInit result is returned.
            _newViewModel.UnInit();
            return base.UnInit();
        }
    }
}
