/*
 * Shows the management strategy summary grid, exported through MEF as a PluginBase under a
 * non-zero MenuNo, with a new instance per import. The constructor loads the XAML and subscribes
 * Getfocus to ChangeTab events. Init builds the view model and binds the view, the all-rows
 * checkbox and the grid to it before starting it. No price filter is wired up. Refresh and
 * teardown simply forward to the view model that Init created.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.PubSubEvents;
using EventAggregatorHelper = WELVAVEX.Client.Commom.EventAggregatorHelper;

namespace WELVAVEX.Client.GridViewPlugin
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 普通母单视图
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ManageStrategySumInfoView")]
    [ExportMetadata("MenuNo", 11002020)]//菜单ID
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ManageStrategySumInfoView : PluginBase
    
    {
        public ManageStrategySumInfoView()
        {
            InitializeComponent();
            // Registered at construction, so tab focus changes reach this view as soon as it is
            // built.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            this.Title = "策略汇总";
        }

        /// <summary>
        /// Assigned only in Init; F5Refresh and UnInit call it without a null check, so both need
        /// Init to have run.
        /// </summary>
        private LDManageStrategySumInfoViewModel _newViewModel;

        public override bool Init()
        {
            // Both ConfigType and FatherConfigType point to the same management summary config,
            // and OperWayList is passed as null.
            _newViewModel = new LDManageStrategySumInfoViewModel(new BaseGridViewModelInitParam
            {
                ClientType = ClientType.MANAGEMENT,
                ConfigType = ConfigType.ManageSumStrategyInfoView,
                FatherConfigType = ConfigType.ManageSumStrategyInfoView,
                GridParentName = "ManageStrategySumInfoView",
                OperWayList = null,
                FilterType = FilterData.AllTypes,
            });
            this.DataContext = _newViewModel;
            ALLCheckBox.DataContext = _newViewModel;
            // The grid is attached before the view model's Init runs, so Init can use it.
            _newViewModel.SetRadGridView(MotherOrderDataGrid);

            _newViewModel.Init();
            return base.Init();
        }



        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }


        /// <summary>
        /// 根据聚焦Tab改变聚焦窗口
        /// </summary>
        /// <param name="obj"></param>
        private void Getfocus(ChangeTab obj)
        {
            // Only events whose ClieneType equals this plugin's ClientType member, cast to int,
            // change the pane; all others are dropped.
            if (obj.ClieneType == (int)ClientType)
            {
                RadPane pane = ParentRadPaneContainer;
                if (obj.IsOrder)
                {
                    pane.IsActive = true;

                }
                else
                {
                    pane.IsActive = false;
                }
            }
        }

        public override bool UnInit()
        {
            // Returns true without calling base.UnInit.
            _newViewModel.UnInit();
            return true;
        }
    }
}
