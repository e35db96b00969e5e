/*
 * Provides a grid that monitors selling against holdings as a MEF plugin, with a new instance for
 * each import. Init builds a PreOrderPosiInfoViewModel, sets it as the data context, gives it the
 * grid and initialises it. F5Refresh and UnInit forward to that same instance.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 持仓卖出预警
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "PreOrderPosiInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PreOrderPosiInfoView : PluginBase
    {
        /// <summary>
        /// Null until Init, and F5Refresh and UnInit use it without checking.
        /// </summary>
        private PreOrderPosiInfoViewModel _newViewModel;

        public PreOrderPosiInfoView()
        {
            InitializeComponent();
            this.Title = "持仓卖出监控";
        }

        public override bool Init()
        {
            // Only GridParentName and FilterType are set, so ClientType, both config types and
            // OperWayList keep the init parameter's defaults. The lists { 1, 5 } and { 1, 2, 3, 4,
            // 6 } and the final 1 go to the view model as given.
            _newViewModel = new PreOrderPosiInfoViewModel(new Client.GridViewPlugin.BaseGridViewModelInitParam() { GridParentName = "PreOrderPosiInfoView",FilterType=FilterData.Order }, 
                new List<int>() { 1,5 }, new List<int>() {1,2,3,4,6 }, 1);

            this.DataContext = _newViewModel as object;
            _newViewModel.SetRadGridView(this.stockHoldDataGrid);
            _newViewModel.Init();
            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            // The view model is torn down before the base plugin's UnInit, whose result is
            // returned.
            this._newViewModel.UnInit();
            return base.UnInit();
        }

    }
}
