/*
 * Shows the strategy detail grid as a plugin exported under PluginBase, with a fresh instance for
 * each import. Setup is split between two steps. The constructor loads the XAML and subscribes
 * Getfocus to ChangeTab. Init creates the view model from the grid parameters, binds both the view
 * and ALLCheckBox to it, and attaches MotherOrderDataGrid before initializing it. F5Refresh and
 * UnInit only forward to that view model. Getfocus toggles the parent pane when a ChangeTab for
 * this plugin's client type arrives.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// ManageStrategyInfoView.xaml 的交互逻辑
    /// </summary>

    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ManageStrategyInfoView")]
    [ExportMetadata("MenuNo", 11002020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ManageStrategyInfoView : PluginBase
    {
        /// <summary>
        /// Null until Init assigns it; F5Refresh and UnInit use it without a check, so Init must
        /// come first.
        /// </summary>
        LDManageStrategyInfoViewModel _newViewModel;
        public ManageStrategyInfoView()
        {
            InitializeComponent();
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);
            Title = "策略明细";
        }

        public override bool Init()
        {

            // These are the same grid parameters as ManageHisStrategyInfoView except
            // GridParentName; OperWayList is null.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.OrderDetailInfo,
                ConfigType = ConfigType.OrderInfo,
                FatherConfigType = ConfigType.OrderInfo,
                GridParentName = "ManageStrategyInfoView",
                OperWayList = null,
                FilterType = FilterData.FilterByUser
            };

            _newViewModel = new LDManageStrategyInfoViewModel(param);
            this.DataContext = _newViewModel;

            // ALLCheckBox gets the view model assigned directly, the same object that is the
            // view's DataContext.
            ALLCheckBox.DataContext = _newViewModel;

            _newViewModel.SetRadGridView(MotherOrderDataGrid);

            _newViewModel.Init();

            // The result comes from the base Init after the view model has been initialized.
            return base.Init();
        }

        public override void F5Refresh()
        {
            _newViewModel.Refresh();
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            _newViewModel.UnInit();

            return base.UnInit();
        }

        private void Getfocus(ChangeTab obj)
        {
            // Only a ChangeTab whose ClieneType equals this plugin's ClientType is handled;
            // IsOrder true activates ParentRadPaneContainer and false deactivates it.
            if (obj.ClieneType == (int)this.ClientType)
            {  
                var pan = this.ParentRadPaneContainer;// 得到RadPane，
                if (obj.IsOrder)
                {
                    pan.IsActive = true;
                }
                else
                {
                    pan.IsActive = false;
                }
            }
        }
    }
}
