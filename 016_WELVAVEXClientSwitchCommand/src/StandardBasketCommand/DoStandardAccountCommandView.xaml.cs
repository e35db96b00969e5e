/*
 * Single-instance command plugin that binds itself to a DoStandardAccountCommandViewModel. The
 * Shared creation policy makes the container reuse one view.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.SwitchCommand.StandardBasketCommand
{
    /// <summary>
    /// DoStandardAccountCommandView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "DoStandardAccountCommandView")] 
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class DoStandardAccountCommandView : PluginBase
    {
        /// <summary>
        /// Created by the field initializer before the constructor body runs InitializeComponent,
        /// so the model already exists when the DataContext is set.
        /// </summary>
        private DoStandardAccountCommandViewModel viewModel = new DoStandardAccountCommandViewModel();
        public DoStandardAccountCommandView()
        {
            InitializeComponent();
            this.DataContext = viewModel;
            this.Title = "指令下达";
        }
         
    }
}
