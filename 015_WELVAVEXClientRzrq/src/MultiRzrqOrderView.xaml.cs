/*
 * Hosts a multi-account margin-trading order form as a plugin and drives its keyboard-first entry
 * flow. The constructor binds the view model and hooks key handlers onto each input, then defers
 * the view model's grid setup to the dispatcher. Most handlers move focus along one fixed chain:
 * stock code, trade direction, price, account, quantity type, quick-quantity buttons, volume,
 * split mode and the OK button. The IsLock* and iskjq flags on the view model decide which of
 * these stops are skipped. A window-level handler compares keystrokes with hotkeys loaded from
 * configuration and turns matches into direction or quantity-type changes on the view model.
 */
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Controls;
using TradeBase;

namespace WELVAVEX.Client.Rzrq
{
	[Export(typeof(PluginBase))]
    [ExportMetadata("PluginName", "MultiRzrqOrderView")]
    [ExportMetadata("MenuNo", 0)]
    [PartCreationPolicy(CreationPolicy.NonShared)] 
	public partial class MultiRzrqOrderView : PluginBase
	{
        /// <summary>
        /// One view model per view instance; the view sets it as DataContext and nearly every
        /// handler reads or writes its flags.
        /// </summary>
        private MultiRzrqOrderViewModel viewModel = new MultiRzrqOrderViewModel();
        /// <summary>
        /// Shared across all instances and incremented in each constructor, so the first view gets
        /// 1, the second 2, and so on.
        /// </summary>
        private static int _modelCount = 0;
        /// <summary>
        /// Each hotkey field holds the Key parsed from configuration by SetQuickKey, or Key.None
        /// when no setting is present.
        /// </summary>
        private Key QuickBuy;//交易快捷键
        private Key QuickSell;
        private Key QuickCollateralBuy;
        private Key QuickCollateralSell;
        private Key QuickBuyReturn;
        private Key QuickSellReturn;
        private Key QtyType1;//数量切换快捷键
        private Key QtyType2;
        private Key QtyType3;
        private Key QtyType4;
        private Key QtyType5;
        private Key QtyType6;
        private Key QtyType7;
        private Key QtyType8;
        private Key QtyType9;
        private Key QtyType10;
        private Key QtyType11;
        private Key QtyType12;

        /// <summary>
        /// Runs InitQuickKey before InitializeComponent; that is possible because it only reads
        /// configuration into fields and touches no controls.
        /// </summary>
        public MultiRzrqOrderView()
		{
            InitQuickKey();
			this.InitializeComponent();
			this.Title = "多账户融资融券交易";
			this.IsLoadMore = true;
         
            _modelCount++;
            // Hands the running instance count to the view model as a per-instance sequence
            // number.
            this.viewModel.modelCount = MultiRzrqOrderView._modelCount;
			DataContext = viewModel;

			// Price and volume picks in the order-book widget are routed into the form, so
			// clicking a quote fills the price or volume field.
			PanKouStock.PriceSelected += InputPanKouWidgetPriceSelected;
			PanKouStock.VolumeSelected += VolumeSelected;

            RadAutoCompleteBoxStock.PreviewKeyDown += RadAutoCompleteBoxStock_PreviewKeyDown;
            RadAutoCompleteBoxStock.PreviewKeyUp += RadAutoCompleteBoxStock_PreviewKeyUp;

			//报价方向
			rbtBuy.KeyDown += Buy_KeyDown;
			rbtSell.KeyDown += Sell_KeyDown;
			rbtBuy1.KeyDown += Buy1_KeyDown;
			rbtSell1.KeyDown += Sell1_KeyDown;

			//委托价格
			txtEntrustPrice.PreviewKeyDown += EntrustPrice_KeyDown;

			cbxAccount.PreviewKeyDown += cbxAccount_PreviewKeyDown;
			cbxAccount.GotFocus += CbxAccount_GotFocus;
			cbxAccount.Loaded += CbxAccount_Loaded;

			QtyTypeBox.PreviewKeyDown += QtyTypeBox_PreviewKeyDowm;
			txtEntrustVolume.PreviewKeyDown += EntrustVolume_KeyDown;
			AllotTypeBox.PreviewKeyDown += AllotTypeBox_PreviewKeyDown;
			calcButton.PreviewKeyDown += CalcQty_PreviewKeyDown;
			btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
			riskcalcButton.PreviewKeyDown += RiskcalcButton_PreviewKeyDown;
			btnOK.PreviewKeyDown += btnOK_PreviewKeyDown;

			// This window-level preview handler sees every key before the focused control does,
			// which lets configured hotkeys work from any field.
			this.PreviewKeyDown += MultiRzrqOrderView_PreviewKeyDown;

			capitSyncBtn.Click += CapitSyncBtn_Click;

			//快键切换
			rbtnKJ1.PreviewKeyDown += RbtnKJ1_KeyDown;
			rbtnKJ2.PreviewKeyDown += RbtnKJ2_KeyDown;
			rbtnKJ3.PreviewKeyDown += RbtnKJ3_KeyDown;
			rbtnKJ4.PreviewKeyDown += RbtnKJ4_KeyDown;
			rbtnKJ5.PreviewKeyDown += RbtnKJ5_KeyDown;

			rbtnKJ1.Click += RbtnKJ_Click;
			rbtnKJ2.Click += RbtnKJ_Click;
			rbtnKJ3.Click += RbtnKJ_Click;
			rbtnKJ4.Click += RbtnKJ_Click;
			rbtnKJ5.Click += RbtnKJ_Click;

			// The view model raises this event with a control name when it wants focus moved or
			// hotkeys reloaded; see View_ControlFocus.
			viewModel.ControlFocusEvent += View_ControlFocus;

			// Queued on the dispatcher, so Init runs after the constructor returns and the XAML
			// tree, including the grid, is fully built.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				viewModel.Init(multiOrderDataGrid);

				// Gives the account box its own DataContext, overriding the view-level one it
				// would otherwise inherit.
				this.cbxAccount.DataContext = viewModel.AccountViewModel;
			}));

		}

		/// <summary>
		/// Filters the account list as the user types; the filter is queued on the dispatcher and
		/// reads tb.Text when it runs, not when the event fires.
		/// </summary>
		private void TxtFilter_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			var tb = sender as System.Windows.Controls.TextBox;
			if (this.viewModel != null && tb != null)
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					((AccountViewModel)viewModel.AccountViewModel).AccountsFilter(tb.Text);

				}));
			}

		}

		/// <summary>
		/// The five quick-quantity radio buttons form a ring: Left and Right move to the neighbour
		/// and wrap from 1 to 5 and back. Each move also selects that button in the view model and
		/// calls SetVolumByCheck with the button number minus one. Enter, Tab and Down apply the
		/// current button and go to the volume box. Up goes back to the nearest field that is not
		/// locked.
		/// </summary>
		private void RbtnKJ1_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Tab:
				case Key.Enter:
				case Key.Down:
					viewModel.SetVolumByCheck(0);
					txtEntrustVolume.Focus();
					break;
				case Key.Up:
					if (!viewModel.IsLockQtyType) QtyTypeBox.Focus();
					else if (!viewModel.IsLockAccount) cbxAccount.Focus();
					else txtEntrustPrice.Focus();
					break;
				case Key.Left:
					rbtnKJ5.Focus();
					viewModel.IsSelectKJQ5 = true;
					viewModel.SetVolumByCheck(4);
					break;
				case Key.Right:
					rbtnKJ2.Focus();
					viewModel.IsSelectKJQ2 = true;
					viewModel.SetVolumByCheck(1);
					break;
			}
			// Set for every key, not only the handled ones, so this button consumes all
			// keystrokes, including Space.
			e.Handled = true;
		}

		/// <summary>
		/// Same pattern as RbtnKJ1_KeyDown: Left goes to button 1 (index 0) and Right to button 3
		/// (index 2).
		/// </summary>
		private void RbtnKJ2_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Tab:
				case Key.Enter:
				case Key.Down:
					viewModel.SetVolumByCheck(1);
					txtEntrustVolume.Focus();
					break;
				case Key.Up:
					if (!viewModel.IsLockQtyType) QtyTypeBox.Focus();
					else if (!viewModel.IsLockAccount) cbxAccount.Focus();
					else txtEntrustPrice.Focus();
					break;
				case Key.Left:
					rbtnKJ1.Focus();
					viewModel.IsSelectKJQ1 = true;
					viewModel.SetVolumByCheck(0);
					break;
				case Key.Right:
					rbtnKJ3.Focus();
					viewModel.IsSelectKJQ3 = true;
					viewModel.SetVolumByCheck(2);
					break;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Same ring navigation for button 3; its own index is 2.
		/// </summary>
		private void RbtnKJ3_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Tab:
				case Key.Enter:
				case Key.Down:
					viewModel.SetVolumByCheck(2);
					txtEntrustVolume.Focus();
					break;
				case Key.Up:
					if (!viewModel.IsLockQtyType) QtyTypeBox.Focus();
					else if (!viewModel.IsLockAccount) cbxAccount.Focus();
					else txtEntrustPrice.Focus();
					break;
				case Key.Left:
					rbtnKJ2.Focus();
					viewModel.IsSelectKJQ2 = true;
					viewModel.SetVolumByCheck(1);
					break;
				case Key.Right:
					rbtnKJ4.Focus();
					viewModel.IsSelectKJQ4 = true;
					viewModel.SetVolumByCheck(3);
					break;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Same ring navigation for button 4; its own index is 3.
		/// </summary>
		private void RbtnKJ4_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Tab:
				case Key.Enter:
				case Key.Down:
					viewModel.SetVolumByCheck(3);
					txtEntrustVolume.Focus();
					break;
				case Key.Up:
					if (!viewModel.IsLockQtyType) QtyTypeBox.Focus();
					else if (!viewModel.IsLockAccount) cbxAccount.Focus();
					else txtEntrustPrice.Focus();
					break;
				case Key.Left:
					rbtnKJ3.Focus();
					viewModel.IsSelectKJQ3 = true;
					viewModel.SetVolumByCheck(2);
					break;
				case Key.Right:
					rbtnKJ5.Focus();
					viewModel.IsSelectKJQ5 = true;
					viewModel.SetVolumByCheck(4);
					break;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Button 5 closes the ring: Right wraps around to button 1 with index 0.
		/// </summary>
		private void RbtnKJ5_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Tab:
				case Key.Enter:
				case Key.Down:
					viewModel.SetVolumByCheck(4);
					txtEntrustVolume.Focus();
					break;
				case Key.Up:
					if (!viewModel.IsLockQtyType) QtyTypeBox.Focus();
					else if (!viewModel.IsLockAccount) cbxAccount.Focus();
					else txtEntrustPrice.Focus();
					break;
				case Key.Left:
					rbtnKJ4.Focus();
					viewModel.IsSelectKJQ4 = true;
					viewModel.SetVolumByCheck(3);
					break;
				case Key.Right:
					rbtnKJ1.Focus();
					viewModel.IsSelectKJQ1 = true;
					viewModel.SetVolumByCheck(0);
					break;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Finds the index from the clicked button's name; for example rbtnKJ3 matches name[2], so
		/// SetVolumByCheck(2) is called. A sender whose name is not in the array changes nothing.
		/// </summary>
		private void RbtnKJ_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Controls.RadioButton rbtn = sender as System.Windows.Controls.RadioButton;
			string[] name = new string[] { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
			for (int i = 0; i < name.Length; i++)
			{
				if (rbtn.Name == name[i])
				{
					viewModel.SetVolumByCheck(i);
					return;
				}
			}
		}

		/// <summary>
		/// "ParamUpdate" reloads the hotkeys after the settings change. The two focus cases go
		/// through the dispatcher so focus is set after the current input or layout pass.
		/// </summary>
		private void View_ControlFocus(string controlName)
		{
			switch (controlName)
			{
				case "RadAutoCompleteBoxStock":
					Dispatcher.BeginInvoke(new Action(() =>
					{
						RadAutoCompleteBoxStock.Focus();
						Keyboard.Focus(RadAutoCompleteBoxStock);
					}));
					break;
				case "ParamUpdate":
					InitQuickKey();
					break;
				case "cbxAccount":
					Dispatcher.BeginInvoke(new Action(() =>
					{
						// Setting a non-empty search text and then calling Populate fills the
						// account drop-down, which is opened or closed by flipping IsDropDownOpen.
						cbxAccount.SearchText = " ";
						Keyboard.Focus(cbxAccount);
						cbxAccount.IsDropDownOpen = !cbxAccount.IsDropDownOpen;
						cbxAccount.Populate(cbxAccount.SearchText);
					}));
					break;
			}
		}

		/// <summary>
		/// Writes the clicked order-book price both to the order price and to the strategy
		/// parameters' limit price, then puts focus on the price box.
		/// </summary>
		private void InputPanKouWidgetPriceSelected(double price)
		{
            viewModel.Price = price;
            viewModel.StrategyParamModel.LimitPrice = price;
			txtEntrustPrice.Focus();
		}
		/// <summary>
		/// With quantity type 1 the volume is copied as is. With type 2 it becomes an amount: price
		/// times volume divided by 10000, so 500 at price 12.5 gives 0.625. The single level's
		/// volume is used when the clicked side matches the selected direction; otherwise the
		/// summed volume is used. Any other type leaves Volume unchanged.
		/// </summary>
		private void VolumeSelected(bool isBuy, int nVolume, int nSumVolume)
		{
			if (viewModel.QtyTypeInfo == null)
				return;

			if (1 == viewModel.QtyTypeInfo.Qty_type)            //委托数量
			{
                viewModel.Volume = isBuy == viewModel.IsSelectBuy ? nVolume : nSumVolume;
			}
			else if (2 == viewModel.QtyTypeInfo.Qty_type)       //委托金额
			{
                viewModel.Volume = isBuy == viewModel.IsSelectBuy ? (nVolume * viewModel.Price.Value) / 10000 : (nSumVolume * viewModel.Price.Value) / 10000;
			}
			// Focus goes to the price box and then to the volume box, so the volume box ends up
			// focused.
			txtEntrustPrice.Focus();
			txtEntrustVolume.Focus();
		}

		/// <summary>
		/// Does nothing until a contract code has been chosen. After that, Enter, Tab and Down skip
		/// the direction buttons when LockDir is checked.
		/// </summary>
		private void RadAutoCompleteBoxStock_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (viewModel.SelectedContractCode == null)
				return;

			// 代码输入框和报价方向 快捷键跳转
			if (e.Key == Key.Enter || e.Key == Key.Tab)
			{
				if (LockDir.IsChecked != true)
				{
					if (rbtBuy.IsChecked == true) rbtBuy.Focus();
					else if (rbtSell.IsChecked == true) rbtSell.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
				e.Handled = true;
			}
			else if (e.Key == Key.Down)
			{
				if (LockDir.IsChecked == true)
				{
					txtEntrustPrice.Focus();
					e.Handled = true;
				}
				else
				{
					if (rbtBuy.IsChecked == true) rbtBuy.Focus();
					else if (rbtSell.IsChecked == true) rbtSell.Focus();
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Passes the key to the shared stock-code lookup with 6 as its last argument, then on
		/// Enter jumps to the price box or a direction button. When no sell button is checked,
		/// rbtBuy is the default.
		/// </summary>
		private void RadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			PluginBase.SelectStockCode(sender, e, 6);

			if (e.Key == Key.Enter)
			{
				if (LockDir.IsChecked == true)
					txtEntrustPrice.Focus();
				else
				{
					if (rbtSell.IsChecked == true) rbtSell.Focus();
					else rbtBuy.Focus();
				}
				e.Handled = true;
			}
		}

		//买
		private void Buy_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
			{
				rbtBuy1.IsChecked = true;
				rbtBuy1.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Left)
			{
				rbtSell1.IsChecked = true;
				rbtSell1.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Right)
			{
				rbtSell.IsChecked = true;
				rbtSell.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Up)
			{
				RadAutoCompleteBoxStock.Focus();
				e.Handled = true;
			}
		}
		//卖
		private void Sell_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
			{
				rbtSell1.IsChecked = true;
				rbtSell1.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Left)
			{
				rbtBuy.IsChecked = true;
				rbtBuy.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Right)
			{
				rbtBuy1.IsChecked = true;
				rbtBuy1.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Up)
			{
				RadAutoCompleteBoxStock.Focus();
				e.Handled = true;
			}
		}
		//现卖
		private void Sell1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
			{
				txtEntrustPrice.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Left)
			{
				rbtBuy1.IsChecked = true;
				rbtBuy1.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Right)
			{
				rbtBuy.IsChecked = true;
				rbtBuy.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Up)
			{
				rbtSell.IsChecked = true;
				rbtSell.Focus();
				e.Handled = true;
			}
		}
		//现买
		private void Buy1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
			{
				txtEntrustPrice.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Left)
			{
				rbtSell.IsChecked = true;
				rbtSell.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Right)
			{
				rbtSell1.IsChecked = true;
				rbtSell1.Focus();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Up)
			{
				rbtBuy.IsChecked = true;
				rbtBuy.Focus();
				e.Handled = true;
			}
		}

		//委托价格
		private void EntrustPrice_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
			{
				if (!viewModel.IsLockAccount)
				{
					cbxAccount.Focus(); //  帐户输入框

				}
				else if (!viewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();         //  数量类型输入框
				}
				else
				{
					if (viewModel.iskjq)//判断是否可见
					{
						InitKJQCheck();     // 选中之前的勾
					}
					else
					{
						txtEntrustVolume.Focus(); //   委托数量
					}
				}
				e.Handled = true;
				return;
			}
			// Going back lands on the stock box when the direction is locked; otherwise it lands
			// on whichever direction button is checked.
			if (e.Key == Key.Up)
			{  // 锁定代码方向
				if (LockDir.IsChecked == true)    // 往上方向键
					RadAutoCompleteBoxStock.Focus();    // 股票代码框
				else
				{
					if (rbtBuy.IsChecked == true)     //买 方向键
						rbtBuy.Focus();
					else if (rbtSell.IsChecked == true)    //卖 方向键
						rbtSell.Focus();
					else if (rbtSell1.IsChecked == true)    //现卖 方向键
						rbtSell1.Focus();
					else if (rbtBuy1.IsChecked == true)    // 现买 方向键
						rbtBuy1.Focus();
				}
				e.Handled = true;

			}
		}

		// 帐户输入框
		private void cbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
		{

			var account = sender as RadAutoCompleteBox;
			if (!account.IsDropDownOpen)
			{
				if (e.Key == Key.Up)
				{

					account.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
					e.Handled = true;
				}
				if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
				{
					if (!viewModel.IsLockQtyType)
					{
						QtyTypeBox.Focus();
					}
					else if (viewModel.iskjq)//判断是否可见
					{
						InitKJQCheck();     // 选中之前的快捷切换
					}
					else
					{
						txtEntrustVolume.Focus();
					}
					e.Handled = true;
				}
			}
		}

		private void CapitSyncBtn_Click(object sender, RoutedEventArgs e)
		{
			viewModel.DoSyncCapit();
		}

		/// <summary>
		/// The inner text box is looked up on Loaded, when the control's template has been applied.
		/// A click then reopens the full list.
		/// </summary>
		private void CbxAccount_Loaded(object sender, RoutedEventArgs e)
		{
			var tb = cbxAccount.FindChildByType<RadWatermarkTextBox>();
			if (tb != null)
			{
				tb.PreviewMouseLeftButtonUp += CbxAccount_PreviewMouseLeftButtonUp;
			}
		}

		/// <summary>
		/// Selects the typed text and opens the list with an empty search, so every account is
		/// offered, not just current matches.
		/// </summary>
		private void CbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{

			if (!cbxAccount.IsDropDownOpen)
			{
				RadWatermarkTextBox tb = cbxAccount.FindChildByType<RadWatermarkTextBox>();
				tb.SelectAll();
				cbxAccount.IsDropDownOpen = true;
				cbxAccount.Populate("");
			}
		}

		/// <summary>
		/// Does the same as the mouse-up handler when focus arrives by keyboard or code, so Enter
		/// from the price box shows the full account list.
		/// </summary>
		private void CbxAccount_GotFocus(object sender, RoutedEventArgs e)
		{
			if (!cbxAccount.IsDropDownOpen)
			{
				RadWatermarkTextBox tb = cbxAccount.FindChildByType<RadWatermarkTextBox>();
				tb.SelectAll();
				cbxAccount.IsDropDownOpen = true;
				cbxAccount.Populate("");
			}
		}

		// 数量类型输入框
		private void QtyTypeBox_PreviewKeyDowm(object sender, KeyEventArgs e)
		{

			var Qtytypename = sender as RadComboBox;
			if (e.Key == Key.Up)
			{
				Qtytypename.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
				e.Handled = true;
			}
			if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
			{
				if (viewModel.iskjq)//判断是否可见
				{
					InitKJQCheck();     // 选中之前的勾
				}
				else
				{
					txtEntrustVolume.Focus();
				}
				e.Handled = true;
			}
		}

		// 委托数量
		private void EntrustVolume_KeyDown(object sender, KeyEventArgs e)
		{

			if (e.Key == Key.Enter || e.Key == Key.Down || e.Key == Key.Tab)
			{
				var tb = (sender as RadNumericUpDown).ChildrenOfType<System.Windows.Controls.TextBox>().FirstOrDefault();

				if (viewModel.IsLockAllot || viewModel.IsShowAllot == false)
					btnOK.Focus();
				else
					tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

				e.Handled = true;
			}
			else if (e.Key == Key.Up)
			{
				if (viewModel.iskjq)//判断是否可见
				{
					InitKJQCheck();     // 选中之前的快捷切换
				}
				else if (!viewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!viewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
				e.Handled = true;
			}
		}
		//选择快捷键
		private void InitKJQCheck()
		{
			List<System.Windows.Controls.RadioButton> kjq = new List<System.Windows.Controls.RadioButton>() { rbtnKJ1, rbtnKJ2, rbtnKJ3, rbtnKJ4, rbtnKJ5 };

			bool hasSelect = false;
			for (int i = 0; i < kjq.Count(); i++)
			{
				if (kjq[i].IsChecked == true)
				{
					kjq[i].Focus();
					hasSelect = true;
					switch (i)
					{
						case 0: viewModel.IsSelectKJQ1 = true; break;
						case 1: viewModel.IsSelectKJQ2 = true; break;
						case 2: viewModel.IsSelectKJQ3 = true; break;
						case 3: viewModel.IsSelectKJQ4 = true; break;
						case 4: viewModel.IsSelectKJQ5 = true; break;
					}

					viewModel.SetVolumByCheck(i);
					break;
				}
			}
			if (!hasSelect)
			{
				rbtnKJ1.Focus();
				viewModel.IsSelectKJQ1 = true;
				viewModel.SetVolumByCheck(0);
			}
		}
		
		// 拆分方式输入框
		private void AllotTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{

			var Allotsender = sender as RadComboBox;

			if (Allotsender.Items.Count == 0)
			{
				if (e.Key == Key.Up)
				{
					Allotsender.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
				}
				else
					btnOK.Focus();
			}
			else
			{
				if (e.Key == Key.Up)
				{
					txtEntrustVolume.Focus(); ;
					e.Handled = true;
				}
				else if (e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab)
				{
					btnOK.Focus(); ;
					e.Handled = true;
				}
			}
		}

		// 计算按钮
		private void CalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space)
			{
				viewModel.DoChangeAsync(null, true, false, false);
				btnOK.Focus(); ;
				e.Handled = true;
			}
			if (e.Key == Key.Enter)
			{
				viewModel.DoChangeAsync(null, true, false, false);
				btnOK.Focus(); ;
				e.Handled = true;
				return;
			}
			if (e.Key == Key.Down)
			{
				btnOK.Focus(); ;
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Up)
			{
				AllotTypeBox.Focus();
				e.Handled = true;
			}
		}

		private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Up)
			{
				AllotTypeBox.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Enter runs the risk calculation and then moves to OK, while Space runs it and keeps
		/// focus here. Up and Left go back to the split box only when it is shown and unlocked,
		/// otherwise to the volume box.
		/// </summary>
		private void RiskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Down || e.Key == Key.Tab)
			{
				btnOK.Focus(); ;
				e.Handled = true;
				return;
			}
			if (e.Key == Key.Enter)
			{
				viewModel.DoRiskCalc();
				btnOK.Focus(); ;
				e.Handled = true;
				return;
			}
			if (e.Key == Key.Space)
			{
				viewModel.DoRiskCalc();
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Up || e.Key == Key.Left)
			{
				if (viewModel.IsShowAllot && !viewModel.IsLockAllot) AllotTypeBox.Focus();
				else txtEntrustVolume.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Down, Right and Tab are swallowed so focus stays on OK. Up returns to the split box.
		/// </summary>
		private void btnOK_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
			{
				e.Handled = true;
			}
			if (e.Key == Key.Up)
			{

				AllotTypeBox.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Once the stock box has focus, its text is selected and the mouse guard below is removed
		/// so later clicks can place the caret.
		/// </summary>
		private void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
		{
			RadWatermarkTextBox textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
			textBox.SelectAll();
			textBox.PreviewMouseDown -= textBox1_PreviewMouseDown;
		}
		/// <summary>
		/// Attached while the stock box is unfocused: the first click only focuses the box and is
		/// marked handled, which keeps the select-all from GotFocus.
		/// </summary>
		private void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			RadWatermarkTextBox textBox = sender as RadWatermarkTextBox;
			if (textBox != null)
			{
				textBox.Focus();
				e.Handled = true;
			}
		}

		private void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
		{
			RadWatermarkTextBox textBox = ((RadAutoCompleteBox)sender).FindChildByType<RadWatermarkTextBox>();
			if (textBox != null)
			{
				textBox.PreviewMouseDown += textBox1_PreviewMouseDown;
			}
		}

		public override void F5Refresh()
		{
			base.F5Refresh();
		}

		//卸载
		public override bool UnInit()
		{
			this.viewModel.UnInit();
			return base.UnInit();
		}

		/// <summary>
		/// Passes the checkbox's nullable state (true, false or null) to DoChangeAsync with the
		/// last three flags all set.
		/// </summary>
		private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
		{
			var checkbox = sender as System.Windows.Controls.CheckBox;

			viewModel.DoChangeAsync(checkbox.IsChecked, true, true, true);
		}
		/// <summary>
		/// Each call takes the next name from listctype through the post-incremented index, so
		/// calls and list entries must stay in the same order. For example, index 6 reads
		/// "QtyType1" into QtyType1. Adding a hotkey needs both a list entry and a call at the same
		/// position.
		/// </summary>
		private void InitQuickKey()
		{
			List<string> listctype = new List<string>() 
			{"QuickBuy","QuickSell","QuickCollateralBuy","QuickCollateralSell","QuickBuyReturn","QuickSellReturn",
			 "QtyType1","QtyType2","QtyType3","QtyType4","QtyType5","QtyType6","QtyType7","QtyType8","QtyType9","QtyType10","QtyType11","QtyType12",
			};
			int i = 0;
			SetQuickKey(ref QuickBuy, listctype, i++);
			SetQuickKey(ref QuickSell, listctype, i++);
			SetQuickKey(ref QuickCollateralBuy, listctype, i++);
			SetQuickKey(ref QuickCollateralSell, listctype, i++);
			SetQuickKey(ref QuickBuyReturn, listctype, i++);
			SetQuickKey(ref QuickSellReturn, listctype, i++);
			SetQuickKey(ref QtyType1, listctype, i++);
			SetQuickKey(ref QtyType2, listctype, i++);
			SetQuickKey(ref QtyType3, listctype, i++);
			SetQuickKey(ref QtyType4, listctype, i++);
			SetQuickKey(ref QtyType5, listctype, i++);
			SetQuickKey(ref QtyType6, listctype, i++);
			SetQuickKey(ref QtyType7, listctype, i++);
			SetQuickKey(ref QtyType8, listctype, i++);
			SetQuickKey(ref QtyType9, listctype, i++);
			SetQuickKey(ref QtyType10, listctype, i++);
			SetQuickKey(ref QtyType11, listctype, i++);
			SetQuickKey(ref QtyType12, listctype, i++);
		}

		/// <summary>
		/// Reads one named setting from the QuickKey section. The text must be a Key enum name,
		/// because Enum.Parse throws on any other string. A blank value disables the hotkey by
		/// storing Key.None.
		/// </summary>
		private void SetQuickKey(ref Key quickKey, List<string> listctype, int i)
		{
			var res = ConfigCenter.Instance.GetConfigStr(ConfigType.QuickKey, listctype[i]);
			if (!string.IsNullOrWhiteSpace(res))
				quickKey = (Key)Enum.Parse(typeof(Key), res);
			else quickKey = Key.None;
		}

		/// <summary>
		/// Ignored while the stock-code box has keyboard focus, so letters and digits typed as a
		/// code are never read as hotkeys.
		/// </summary>
		private void MultiRzrqOrderView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (viewModel == null)
			{
				return;
			}

			if (RadAutoCompleteBoxStock.IsKeyboardFocusWithin)
			{
				//焦点在输入证券代码
				return;
			}

			// These two branches do not return, so the chain below is still checked for the same
			// key.
			if (e.Key == QuickBuy)
			{//买入
				viewModel.IsRZRQChecked = true;
				viewModel.IsSelectBuy = true;
				e.Handled = true;
			}
			else if (e.Key == QuickSell)
			{//卖出
				viewModel.IsRZRQChecked = true;
				viewModel.IsSelectSell = true;
				e.Handled = true;
			}

			if (e.Key == QuickBuyReturn)
			{//买券还券
				viewModel.IsHKHQChecked = true;
				viewModel.IsSelectBuy = true;
				e.Handled = true;
				return;
			}
			else if (e.Key == QuickSellReturn)
			{//卖出还款
				viewModel.IsHKHQChecked = true;
				viewModel.IsSelectSell = true;
				e.Handled = true;
				return;
			}
			else if (e.Key == QuickCollateralBuy)
			{//担保物买入
				viewModel.IsCollateralSelectBuy = true;
				e.Handled = true;
				return;
			}
			else if (e.Key==QuickCollateralSell)
			{//担保物卖出
				viewModel.IsCollateralSelectSell = true;
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType1)
			{//委托数量
				viewModel.SetQuickQtyType(1);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType2)
			{//数量比
				viewModel.SetQuickQtyType(2);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType3)
			{//仓位比例
				viewModel.SetQuickQtyType(3);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType4)
			{//资金比率
				viewModel.SetQuickQtyType(4);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType5)
			{//委托金额
				viewModel.SetQuickQtyType(5);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType6)
			{//可开张数
				viewModel.SetQuickQtyType(7);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType7)
			{//卖出全部
				viewModel.SetQuickQtyType(8);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType8)
			{//余股转零
				viewModel.SetQuickQtyType(9);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType9)
			{//账户可用余额比例
				viewModel.SetQuickQtyType(17);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType10)
			{//账户剩余金额
				viewModel.SetQuickQtyType(10);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType11)
			{//合约乘数
				viewModel.SetQuickQtyType(15);
				e.Handled = true;
				return;
			}
			else if (e.Key == QtyType12)
			{//剩余担保物
				viewModel.SetQuickQtyType(19);
				e.Handled = true;
				return;
			}
		}
	}
}
