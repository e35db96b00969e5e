/*
 * Code-behind for the command-information pane, exported through MEF as a new, unshared instance
 * each time. Init creates an LDSwitchExeCommandInfoShowViewModel with no arguments and makes it
 * the DataContext. Unlike the grid panes, it attaches no grid and calls no Init on the model.
 * UnInit forwards to the model, so it needs Init first.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.GridViewPlugin.ExeCommandSum;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Enums;

namespace WELVAVEX.Client.SwitchExe
{
    /// <summary>
    /// SwitchExeCommandInformation.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "SwitchExeCommandInformation")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SwitchExeCommandInformation : PluginBase
    {
        private LDSwitchExeCommandInfoShowViewModel _newViewModel = null;

        public SwitchExeCommandInformation()
        {
            InitializeComponent();
            this.Title = "新指令信息";
        }

        #region 重载

        /// <summary>
        /// 初始化窗口
        /// </summary>
		public override bool Init()
        {
            _newViewModel = new LDSwitchExeCommandInfoShowViewModel();

            this.DataContext = _newViewModel;

            return base.Init();
        }

        public override bool UnInit()
        {
            // Throws if Init never ran, because _newViewModel stays null until then.
            _newViewModel.UnInit();

            return base.UnInit();
        }

        #endregion
    }
}
