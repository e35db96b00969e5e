/*
 * A plugin exported through MEF shows source information over the singleton T0SourceInfoViewModel.
 * Every view instance shares that one view model. The constructor wires grid mouse and sorting
 * handlers and binds the view model. It then starts the view model's Init on a thread-pool task,
 * so the constructor returns before loading finishes. Hot keys and cell clicks are turned into
 * view-model calls: quick orders, and windows chosen by the clicked column's header text.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Resources;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

namespace WELVAVEX.Client.T0Order
{
    [Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "T0SourceInfoView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class T0SourceInfoView : PluginBase
    {
        /// <summary>
        /// Taking the singleton here means UnInit from any view instance acts on the view model
        /// that every other instance also uses.
        /// </summary>
        T0SourceInfoViewModel viewModel = T0SourceInfoViewModel.Instance;
        public T0SourceInfoView()
        {            
            InitializeComponent();

            // Passing true for handledEventsToo makes these handlers run even when the grid has
            // already marked the mouse event as handled.
            this.stockHoldDataGrid.AddHandler(MouseDoubleClickEvent, new MouseButtonEventHandler(OnMouseDoubleClickEvent), true);
            this.stockHoldDataGrid.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseClickEvent), true);
            this.stockHoldDataGrid.Sorting += StockHoldDataGrid_Sorting;
           
            this.Title = "券源信息";
            this.DataContext = this.viewModel;
            this.viewModel.SetRadGridView(this.stockHoldDataGrid);
            // Init runs off the UI thread, after the grid is attached and DataContext is set.
            Task.Run(()=>
            {
                this.viewModel.Init();
            });

        }     

        private void StockHoldDataGrid_Sorting(object sender, GridViewSortingEventArgs e)
        {
            // The sort state maps to a three-way flag: Ascending gives true, Descending gives
            // false, and no sorting gives null.
            if (e.NewSortingState == Telerik.Windows.Controls.SortingState.Ascending)
            {
                this.viewModel.IsSorted = true;
            }
            else if (e.NewSortingState == Telerik.Windows.Controls.SortingState.Descending)
            {
                this.viewModel.IsSorted = false;
            }
            else
            {
                this.viewModel.IsSorted = null;
            }
        }

        /// <summary>
        /// 功能快捷键处理
        /// </summary>
        /// <param name="e"></param>
        public override void SubAllHotKey(TriggerHotKeyArg e)
        {
            // Hot keys are ignored unless the client type is T0.
            if (CurrentClientType.ClientType == ClientType.T0)
            {
                // Only the letters A to Z and the keys F1 to F19 start a quick order. Digits and
                // other keys are ignored.
                if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.F1 && e.Key <= Key.F19))
                {
                    this.viewModel.QuickOrder(e.Key);
                }              
            }
        }       

        private void OnMouseDoubleClickEvent(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;

            if (element != null)
            {
                // Clicks whose source has no GridViewCell ancestor do nothing.
                GridViewCell cell = element.ParentOfType<GridViewCell>();
                if (cell != null)
                {
                    viewModel.DoShowDialog();
                }
            }
        }
        private void OnMouseClickEvent(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                GridViewCell cell = element.ParentOfType<GridViewCell>();
                if (cell != null)
                {
                    GridViewColumn column = cell.Column;
                    // The choice depends on the literal header text. Renaming either column header
                    // sends its clicks to Other_ShowWindow.
                    if (column.Header.ToString() == "买入可用")
                        viewModel.Buy_ShowWindow(new object(), false);
                    else if (column.Header.ToString() == "卖出可用")
                        viewModel.Sell_ShowWindow(new object(), false);
                    else
                        viewModel.Other_ShowWindow(new object(), false);
                }
            }
        }      

        /// <summary>
        /// Uninitialising one view tears down the shared view model, and this always reports
        /// success.
        /// </summary>
        public override bool UnInit()
        {
            this.viewModel.UnInit();
            return true;
        }

    }
}
