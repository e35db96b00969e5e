/*
 * Hosts the command account detail grid as a MEF-exported plugin, with a new instance created for
 * each import. The constructor builds a view model for the CommandOrder client, hands it the grid
 * under the name "CommandExeAccountView", and makes it the window's data context. UnInit releases
 * the view model before the base teardown.
 */
using WELVAVEX.Client.Contract;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.Commom;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Enums;
using Telerik.Windows.Controls;
using TradeBase.BaseInfo;

namespace WELVAVEX.Client.CommandOrder
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", @"CommandExeAccountListView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CommandExeAccountListView : PluginBase
    {
        #region Fields
        global::TradeBase.BaseInfo.CommandExeAccountListViewModel LDViewModel;
        #endregion

        public CommandExeAccountListView()
        {
            InitializeComponent();

            this.Title = "指令账户明细";

            this.LDViewModel = new CommandExeAccountListViewModel(ClientType.CommandOrder);
            this.LDViewModel.Init(this.CommandAccountDataGrid, "CommandExeAccountView");
            this.DataContext = this.LDViewModel;
            // The select-all check box is given the same view model directly, in addition to the
            // window's DataContext, so its bindings point at this instance.
            this.ALLCheckBox.DataContext = this.LDViewModel;
        }

        

        public override bool UnInit()
        {
            // The view model was created in the constructor, so this line runs on a non-null
            // instance. It is released before base.UnInit runs.
            this.LDViewModel.UnInit();
            return base.UnInit();
        }
    }
}
