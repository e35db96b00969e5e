/*
 * Hosts the historical strategy detail grid as a plugin exported under PluginBase, with a new
 * instance created for each import. The constructor loads the XAML and subscribes Getfocus to the
 * shared ChangeTab event. Init builds the grid parameters, creates the view model, makes it the
 * DataContext, hands it MotherOrderDataGrid and then initializes it. F5Refresh and UnInit forward
 * to that same view model, so both need Init to have run first.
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
    /// ManageHisStrategyInfoView.xaml 的交互逻辑
    /// </summary>
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "ManageHisStrategyInfoView")]
    [ExportMetadata("MenuNo", 11002020)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ManageHisStrategyInfoView : PluginBase
    {
        /// <summary>
        /// Created in Init and used by F5Refresh and UnInit; it stays null until Init runs.
        /// </summary>
        LDManageHisStrategyInfoViewModel _newViewModel;
        public ManageHisStrategyInfoView()
        {
            InitializeComponent();
            // Every instance subscribes, so one ChangeTab publish reaches all open instances, and
            // each one filters by its own ClientType in Getfocus.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(Getfocus);

            Title = "历史策略明细";
        }
        public override bool Init()
        {

            // OperWayList is left null here, and GridParentName matches this class's name.
            BaseGridViewModelInitParam param = new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.OrderDetailInfo,
                ConfigType = ConfigType.OrderInfo,
                FatherConfigType = ConfigType.OrderInfo,
                GridParentName = "ManageHisStrategyInfoView",
                OperWayList = null,
                FilterType = FilterData.FilterByUser
            };

            _newViewModel = new LDManageHisStrategyInfoViewModel(param);
            this.DataContext = _newViewModel;


            // The grid control is handed to the view model before the view model's Init is called.
            _newViewModel.SetRadGridView(MotherOrderDataGrid);

            _newViewModel.Init();

            // The return value comes from the base Init once the view model is set up.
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
            // Events for other client types are ignored; for a match, IsOrder decides whether the
            // parent pane is activated or deactivated.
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
