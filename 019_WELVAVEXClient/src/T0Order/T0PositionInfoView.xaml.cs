/*
 * A plugin exported through MEF shows position information. NonShared means each import gets a new
 * view. The constructor creates and initialises its own view model, binds it, and gives it the
 * grid. It also stores the view model on the shared T0SourceInfoViewModel.Instance so other code
 * can reach it. UnInit forwards teardown to the view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Resources;
using LDsdkDefine = LDsdkDefineEx.LdsdkDefine;
using LDsdkDefineEx;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.T0Order
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0PositionInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class T0PositionInfoView:PluginBase
    {
        
        T0PositionInfoViewwModel viewModel;
        public T0PositionInfoView()
        {
            InitializeComponent();


            this.Title = "持仓信息";
            this.viewModel = new T0PositionInfoViewwModel();
            // Init runs before the view model is set as DataContext, so bindings first see the
            // initialised state.
            this.viewModel.Init();
            this.DataContext = this.viewModel;

            this.viewModel.SetRadGridView(this.stockHoldDataGrid);
            // Every new view overwrites this shared reference, so it points to the most recently
            // created view model.
            T0SourceInfoViewModel.Instance.T0PositionViewModel = viewModel;
        }       

        /// <summary>
        /// This always reports success, whatever the view model's UnInit does.
        /// </summary>
        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return true;
        }
    
    }
}
