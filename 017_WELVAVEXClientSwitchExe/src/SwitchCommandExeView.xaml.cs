/*
 * Code-behind for a plugin pane that MEF exports as a fresh, unshared PluginBase each time one is
 * requested. Init builds an LDSwitchExeViewModel from the host-supplied ClientType and binds the
 * view to it. It also binds the strategy panel to the model's StrategyParamModel. UnInit hands
 * teardown to that model, so it must follow Init.
 */
using System.ComponentModel.Composition;
using System.Windows;
using TradeBase;
using WELVAVEX.ClientPlugin;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Const;

namespace WELVAVEX.Client.SwitchExe
{
    /// <summary>
    /// SwitchCommandExeView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchCommandExeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchCommandExeView : PluginBase
    {
        private LDSwitchExeViewModel _newViewModel;
        public SwitchCommandExeView()
        {
            InitializeComponent();
            this.Title = "新指令交易";
            // Swallows Backspace before the declare-type box sees it.
            rcbDeclareTypeBox.PreviewKeyDown += RcbDeclareTypeBox_PreviewKeyDown;
            
        }

        private  void RcbDeclareTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                e.Handled = true;
            }
        }

        public override bool UnInit()
        {
            // _newViewModel is null until Init runs, so calling UnInit first throws.
            _newViewModel.UnInit();

            return base.UnInit();
        }

        public override bool Init()
        {
            _newViewModel = new LDSwitchExeViewModel((ClientType)ClientType);

            this.DataContext = _newViewModel;

            // StrategyPanel gets the strategy-parameter sub-model rather than inheriting the whole
            // view model.
            StrategyPanel.DataContext = _newViewModel.StrategyParamModel;

            return base.Init();
        }
        
       

    }
}
