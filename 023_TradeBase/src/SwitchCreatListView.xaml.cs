/*
 * A WPF control that connects a SwitchAccountViewModel taken from its DataContext to the position
 * grid, the buy and sell grids and the account combo box. When the DataContext changes, the view
 * model receives the grids and the view subscribes to its aggregate event. Edits in the buy or
 * sell grid go back through PositionsChanged, and aggregate requests come back per side. Loaded
 * reads NewViewModel without a null check, so the DataContext must already hold a
 * SwitchAccountViewModel when the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace TradeBase
{
    /// <summary>
    /// SwitchCreatListView.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchCreatListView : UserControl
    {
        /// <summary>
        /// Set from the DataContext on every change and again on menu click; it is null whenever
        /// the DataContext is not a SwitchAccountViewModel.
        /// </summary>
        private SwitchAccountViewModel NewViewModel;

        public SwitchCreatListView()
        {
            this.InitializeComponent();

            //必要的数据事件
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(SwitchCreatListView_DataContextChanged);
            this.Loaded += new RoutedEventHandler(SwitchCreatListView_Loaded);
            cbxAccount.GotFocus += CbxAccount_GotFocus;
            cbxAccount.Loaded += CbxAccount_Loaded;
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, so this flag limits
        /// the layout changes and the focus subscription to the first load.
        /// </summary>
        private bool isfirst = true;
        private void SwitchCreatListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (isfirst)
            {
                isfirst = false;
                // SELL makes column c4 size to its content, BUY collapses column c2 to zero width,
                // and both hide line2; any other direction keeps the XAML layout.
                if (NewViewModel.Dir == Direction.SELL)
                {
                    c4.Width = GridLength.Auto;
                    line2.Visibility = Visibility.Collapsed;
                }

                if (NewViewModel.Dir == Direction.BUY)
                {
                    c2.Width = new GridLength(0);
                    line2.Visibility = Visibility.Collapsed;
                }

                //设置输入焦点调用事件
                NewViewModel.ControlFocusEvent += new AccountViewModel.ControlFocusHandler(View_ControlFocus);
            }
        }

        //设置输入焦点调用事件
        void View_ControlFocus(string controlName)
        {
            switch (controlName)
            {
                case "cbxAccount":
                    // Deferred through the dispatcher so that focus and the drop-down change run
                    // after the current event has finished.
                    base.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        cbxAccount.SearchText = " ";
                        System.Windows.Input.Keyboard.Focus(cbxAccount);
                        // This toggles rather than opens, so a request that arrives while the list
                        // is open closes it.
                        cbxAccount.IsDropDownOpen =! cbxAccount.IsDropDownOpen;
                        cbxAccount.Populate(cbxAccount.SearchText);
                    }));
                    break;
            }
        }

        private void CbxAccount_Loaded(object sender, RoutedEventArgs e)
        {
            // The inner text box exists only once the template is applied, which is why the lookup
            // waits for Loaded; if none is found, no click handler is attached.
            RadWatermarkTextBox radWatermarkTextBoxs = cbxAccount.FindChildByType<RadWatermarkTextBox>();
            if (radWatermarkTextBoxs != null)
            {
                radWatermarkTextBoxs.PreviewMouseLeftButtonUp += CbxAccount_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// When the list is closed, a click selects the current text so typing replaces it, then
        /// opens the list populated with an empty search text.
        /// </summary>
        private void CbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!cbxAccount.IsDropDownOpen)
            {
                cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate(@"");
            }
        }

        /// <summary>
        /// Keyboard focus does the same as a click in the text box.
        /// </summary>
        private void CbxAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!cbxAccount.IsDropDownOpen)
            {
                cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
                cbxAccount.IsDropDownOpen = true;
                cbxAccount.Populate(@"");
            }
        }

        private void SwitchCreatListView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            NewViewModel = this.DataContext as SwitchAccountViewModel;
            if (NewViewModel != null)
            {
                //绑定持仓基本内容
                NewViewModel.SetGridName("AccoSwitchCommandView", stockCommandDataGrid);
                //绑定下单基本内容
                NewViewModel.SetRadGridView("BuySwitchCommandView", "SellSwitchCommandView", BuyDataGrid, SellDataGrid);

                NewViewModel.GridViewAggregateCaclEvent += new SwitchAccountViewModel.GridViewAggregateCaclHandler(ViewModel_GridViewAggregateCaclEvent);
            }

            SellDataGrid.CellEditEnded += SellDataGrid_CellEditEnded;
            BuyDataGrid.CellEditEnded += BuyDataGrid_CellEditEnded;

        }

        private void TxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (NewViewModel != null && tb != null)
            {
                // The filter is queued so it runs after the text change has been handled.
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    //处理重置，过滤持仓
                    NewViewModel.AccountsFilter(tb.Text);
                }));
            }
        }

        /// <summary>
        /// The boolean tells the view model which side was edited: true for buy, false for sell.
        /// </summary>
        void BuyDataGrid_CellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            NewViewModel.PositionsChanged(true);
        }


        void SellDataGrid_CellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            NewViewModel.PositionsChanged(false);
        }

        /// <summary>
        /// isbuy chooses which grid's aggregates are recalculated.
        /// </summary>
        void ViewModel_GridViewAggregateCaclEvent(bool isbuy)
        {
            if (isbuy)
            {
                BuyDataGrid.CalculateAggregates();
            }
            else
            {
                SellDataGrid.CalculateAggregates();
            }
        }

        private void RadMenuItem_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // The DataContext is read again so the copy uses the current view model.
            NewViewModel = this.DataContext as SwitchAccountViewModel;
            if (NewViewModel != null)
            {
                // The row comes from the grid's current cell; with no current cell or a row that
                // is not an AccountItem, nothing is copied.
                GridViewRowItem row = stockCommandDataGrid?.CurrentCell?.ParentRow;
                if (row != null && row.DataContext is AccountItem )
                {
                    // CurrentAccoItem is set before CopyAccoData is called, so the copy works on
                    // this row.
                    NewViewModel.CurrentAccoItem = row.DataContext as AccountItem;

                    NewViewModel.CopyAccoData();
                }
            }
           
        }
    }
}
