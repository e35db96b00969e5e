/*
 * Implements the instruction trading panel as a plugin. Init creates an OptionCommExeViewModel,
 * initialises it, sets it as the DataContext and then calls the base Init. UnInit releases the
 * view model before calling the base, so it must follow Init. A static counter is bumped for each
 * constructed panel.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using System.ComponentModel.Composition;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Contract;

namespace TradeBase.Option.View
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "OptionCommExeView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OptionCommExeView : PluginBase
    {
        private OptionCommExeViewModel _newViewModel;
        /// <summary>
        /// Static and shared by all instances. It grows by one per construction and is never reset
        /// here.
        /// </summary>
        private static int _modelCount = 0;

        public OptionCommExeView()
        {
            this.InitializeComponent();
            this.Title = "指令交易";
            _modelCount++;
            if (_newViewModel != null)
            {
                _newViewModel.modelCount = _modelCount;
            }

        }
        public override bool UnInit()
        {
            _newViewModel.UnInit();
            return base.UnInit();
        }

        public override bool Init()
        {
            // The view model exists only from here on. Before Init the field is null, including in
            // the constructor.
            _newViewModel = new OptionCommExeViewModel();
            _newViewModel.Init();
            this.DataContext = _newViewModel;
            return base.Init();
        }
    }
}
