/*
 * Hosts the task grid for the high-frequency ordering client as a non-shared MEF plugin. The
 * constructor subscribes to ChangeTab events and sets the title. Init builds a
 * HighNavOrderSumInfoViewModel, binds it as the DataContext, gives it the grid and initializes it.
 * F5Refresh and UnInit forward to that view model, and unlike the centralized view no price filter
 * is bound.
 */
using System.ComponentModel.Composition;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;

namespace WELVAVEX.Client.GridViewPlugin
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "HighNavOrderSumInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class HighNavOrderSumInfoView
    {
        #region 成员变量
        HighNavOrderSumInfoViewModel _newViewModel;
        #endregion

        #region 构造方法
        public HighNavOrderSumInfoView()
        {
            this.InitializeComponent();

            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<ChangeTab>>().Subscribe(this.Getfocus);
            this.Title = "任务";
        }
        #endregion

        #region 接口方法
        public override bool Init()
        {
            // The parent config type is the same value as the view's own config type. The normal
            // operation-way list holds the single code "120", while the multi-operator list comes
            // from OrderOperKindConstType.
            this._newViewModel = new HighNavOrderSumInfoViewModel(new BaseGridViewModelInitParam()
            {
                ClientType = ClientType.高频下单,
                ConfigType = ConfigType.HighNavOrderSumInfoView,
                FatherConfigType = ConfigType.HighNavOrderSumInfoView,
                GridParentName = "HighNavOrderSumInfoView",
                OperWayList = Commom.Enums.OrderOperKindConstType.HighNavOrderView,//设置多操作员状态
                OperWayNormalList = new[] { "120"},
                FilterType = FilterData.分市场过滤
            });

            this.DataContext = this._newViewModel;
            // The grid is handed over before the view model's Init runs.
            this._newViewModel.SetRadGridView(commandDataGrid);
            this._newViewModel.Init();

            return base.Init();
        }

        public override void F5Refresh()
        {
            this._newViewModel.Refresh();
        }

        public override bool UnInit()
        {
            this._newViewModel.UnInit();
            return true;
        }
        #endregion

        private void Getfocus(ChangeTab obj)
        {
            // A matching ChangeTab event sets the parent pane inactive when IsOrder is true and
            // active when it is false. Events for other client types are ignored.
            if (obj.ClieneType == (int)this.ClientType)
            {
                var pan = this.ParentRadPaneContainer;
                if (obj.IsOrder)
                {
                    pan.IsActive = false;
                }
                else
                    pan.IsActive = true;
            }
        }
    }
}
