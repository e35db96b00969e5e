/*
 * Code-behind for an order-entry plugin view, exported through MEF as a non-shared PluginBase, so
 * each open pane gets its own instance and its own HighNavOrderInputViewModel. The constructor
 * reads configurable hotkeys, claims a per-view activation key, builds the view model and wires
 * key handlers. Those handlers move focus through a fixed order: stock code, direction, price,
 * account, quantity type, quick-quantity radios, volume, then OK, skipping steps the view model
 * reports as locked. Loaded and Unloaded switch position subscription on and off. UnInit releases
 * the activation key, drops the hotkey subscription and tears down the view model.
 */
using System;
using System.Linq;
using System.Data.OleDb;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.PubSubEvents;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Commom.EventArgs;

namespace TradeBase.HighNav
{
	/// <summary>
	/// HighNavOrderInputView.xaml 的交互逻辑
	/// </summary>
	[Export(typeof(PluginBase))]
	[ExportMetadata("PluginName", "HighNavOrderInputView")]
	[ExportMetadata("MenuNo", 0)]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class HighNavOrderInputView : PluginBase
	{
		#region 快捷键 声明
		/// <summary>
		/// Configurable shortcut keys read from the FrmTrade config section: three pick a direction
		/// and seventeen pick a quantity type. An entry with no setting is left as Key.None.
		/// </summary>
		Key QuickBuy, QuickSell, QuickTarget, QtyType1, QtyType2, QtyType3, QtyType4, QtyType5, QtyType6, QtyType7, QtyType8, QtyType9, QtyType10, QtyType11, QtyType12, QtyType13, QtyType14, QtyType15, QtyType16, QtyType17;
		/// <summary>
		/// Fills every configurable key field, and runs again when the view model raises the
		/// "ParamUpdate" focus request, so edited settings apply without reopening the view.
		/// </summary>
		void InitQuickKey()
		{
			var nlist = new List<string>
			{
				"QuickBuy", "QuickSell", "QuickTarget", "QtyType1", "QtyType2", "QtyType3", "QtyType4", "QtyType5", "QtyType6", "QtyType7", "QtyType8", "QtyType9", "QtyType10", "QtyType11", "QtyType12", "QtyType13", "QtyType14", "QtyType15", "QtyType16", "QtyType17"
			};
			// The index must stay aligned with the name list above. Each SetQuickKey call reads
			// nlist[i] and then i is advanced, so field N gets config entry N (QuickBuy is entry
			// 0, QtyType17 is entry 19).
			var i = 0;
			SetQuickKey(out QuickBuy, nlist, i); i++;
			SetQuickKey(out QuickSell, nlist, i);
			i++;
			SetQuickKey(out QuickTarget, nlist, i);
			i++;
			SetQuickKey(out QtyType1, nlist, i);
			i++;
			SetQuickKey(out QtyType2, nlist, i);
			i++;
			SetQuickKey(out QtyType3, nlist, i);
			i++;
			SetQuickKey(out QtyType4, nlist, i);
			i++;
			SetQuickKey(out QtyType5, nlist, i);
			i++;
			SetQuickKey(out QtyType6, nlist, i);
			i++;
			SetQuickKey(out QtyType7, nlist, i);
			i++;
			SetQuickKey(out QtyType8, nlist, i);
			i++;
			SetQuickKey(out QtyType9, nlist, i);
			i++;
			SetQuickKey(out QtyType10, nlist, i);
			i++;
			SetQuickKey(out QtyType11, nlist, i);
			i++;
			SetQuickKey(out QtyType12, nlist, i);
			i++;
			SetQuickKey(out QtyType13, nlist, i);
			i++;
			SetQuickKey(out QtyType14, nlist, i);
			i++;
			SetQuickKey(out QtyType15, nlist, i);
			i++;
			SetQuickKey(out QtyType16, nlist, i);
			i++;
			SetQuickKey(out QtyType17, nlist, i);
			i++;
		}
		/// <summary>
		/// Reads the config string stored under listctype[i] and parses it as a WPF Key enum name.
		/// A blank or whitespace-only value yields Key.None. Enum.Parse throws for a name that is
		/// not a Key member, and that exception is not caught here.
		/// </summary>
		void SetQuickKey(out Key quickKey, List<string> listctype, int i)
		{
			var str = ConfigCenter.Instance.GetConfigStr(WELVAVEX.Client.DataCenter.ConfigType.FrmTrade, listctype[i]);
			if (!string.IsNullOrWhiteSpace(str))
			{
				quickKey = (Key)Enum.Parse(typeof(Key), str);
			}
			else
			{
				quickKey = Key.None;
			}
		}
		#endregion

		#region 属性

		/// <summary>
		/// Static, so it is shared by every instance of this view. Each constructor increments it
		/// and each UnInit decrements it, so it holds the number of live views. The value after
		/// incrementing is handed to the view model's Init.
		/// </summary>
		private static Int32 modelCount = 0;
		private HighNavOrderInputViewModel _newViewModel = null;
		/// <summary>
		/// Per-view activation key handed out by ViewQuickKeyConst. It is separate from the
		/// configured order-entry keys above and is only matched in SubAllHotKey.
		/// </summary>
		private Key QuickKey = Key.None;


		#endregion

		public HighNavOrderInputView()
		{
			// Loads the configured keys before any handler that compares against them can run.
			InitQuickKey();

			InitializeComponent();

			// Asks the shared registry for a free activation key. A null result leaves this view
			// with Key.None, so it has no activation hotkey and no suffix in its title.
			ViewQuickKeyModel qkey = ViewQuickKeyConst.Instance.GetNewQuickKey();
			QuickKey = qkey == null ? Key.None : qkey.Quick;

			modelCount++;
			_newViewModel = new HighNavOrderInputViewModel();
			// The view model receives the grid control, this view's activation key and the current
			// live-view count.
			_newViewModel.Init(multiOrderDataGrid, QuickKey, modelCount);
			this.DataContext = _newViewModel;
			// Lets the view model ask the view to move focus or reset controls by name;
			// View_ControlFocus maps each name to a control action.
			_newViewModel.ControlFocusEvent += new TradeBaseViewModel.ControlFocusHandler(View_ControlFocus);
			string tips = string.Empty;
			// Only F1 and F2 add a suffix to the title. For example, an F1 key gives the title
			// "交易(F1)", while any other key gives just "交易".
			switch (QuickKey)
			{
				case Key.F1: tips = "(F1)"; break;
				case Key.F2: tips = "(F2)"; break;
			}
			this.Title = "交易" + tips;
			//生命周期订阅事件
			this.Loaded += new RoutedEventHandler(MultiOrderInputView_Loaded);
			this.Unloaded += new RoutedEventHandler(MultiOrderInputView_Unloaded);

			IsLoadMore = true;
			// These panels bind to sub-models instead of the main view model, so their DataContext
			// is set explicitly after the window-level one.
			StrategyPanel.DataContext = _newViewModel.StrategyParamModel;
			cbxAccount.DataContext = _newViewModel.AccountViewModel;
			ALLCheckBox.DataContext = _newViewModel.AccountViewModel;
			AccountsGrid.DataContext = _newViewModel.AccountViewModel;

			#region 下单界面控件快捷键
			RadAutoCompleteBoxStock.PreviewKeyDown += NewRadAutoCompleteBoxStock_KeyDown;
			RadAutoCompleteBoxStock.KeyUp += RadAutoCompleteBoxStock_KeyUp;
			rbtBuy.KeyDown += Buy_KeyDown;
			rbtSell.KeyDown += Sell_KeyDown;

			rbAimRatio.KeyDown += AimRatio_KeyDown;
			this.btnSetParam.PreviewKeyDown += BtnSetParam_PreviewKeyDown;
			this.txtEntrustPrice.PreviewKeyDown += NewEntrustPrice_KeyDown;
			this.cbxAccount.PreviewKeyDown += NewcbxAccount_PreviewKeyDown;
			this.cbxAccount.GotFocus += CbxAccount_GotFocus;
			this.cbxAccount.Loaded += CbxAccount_Loaded;

			this.QtyTypeBox.PreviewKeyDown += NewQtyTypeBox_PreviewKeyDown;
			this.txtEntrustVolume.PreviewKeyDown += NewEntrustVolume_KeyDown;
			this.calcButton.PreviewKeyDown += NewCalcQty_PreviewKeyDown;
			this.btnOK.KeyDown += NewOkButton_KeyDown;
			this.PanKouStock.PriceSelected += NewPriceSelected;
			this.PanKouStock.VolumeSelected += NewVolumeSelected;
			this.riskcalcButton.PreviewKeyDown += NewRiskcalcButton_PreviewKeyDown;
			this.btnOK.PreviewKeyDown += NewbtnOK_PreviewKeyDown;

			// Window-level preview handler that sees keys before child controls do. It is used for
			// the global direction and quantity-type shortcuts.
			this.PreviewKeyDown += MultiOrderInputView_PreviewKeyDown;
			this.refreshBtn.Click += new RoutedEventHandler(ButtonRefresh);
			this.capitSyncBtn.Click += new RoutedEventHandler(CapitSyncBtn_Click);
			this.oppsetAccountBtn.Click += new RoutedEventHandler(ButtonOppset);

			rbtnKJ1.PreviewKeyDown += NewRbtnKJ1_KeyDown;
			rbtnKJ2.PreviewKeyDown += NewRbtnKJ2_KeyDown;
			rbtnKJ3.PreviewKeyDown += NewRbtnKJ3_KeyDown;
			rbtnKJ4.PreviewKeyDown += NewRbtnKJ4_KeyDown;
			rbtnKJ5.PreviewKeyDown += NewRbtnKJ5_KeyDown;
			rbtnKJ1.Click += NewRbtnKJ_Click;
			rbtnKJ2.Click += NewRbtnKJ_Click;
			rbtnKJ3.Click += NewRbtnKJ_Click;
			rbtnKJ4.Click += NewRbtnKJ_Click;
			rbtnKJ5.Click += NewRbtnKJ_Click;
			rbtnKJ6.PreviewKeyDown += NewRbtnKJ6_KeyDown;
			rbtnKJ7.PreviewKeyDown += NewRbtnKJ7_KeyDown;
			rbtnKJ8.PreviewKeyDown += NewRbtnKJ8_KeyDown;
			rbtnKJ9.PreviewKeyDown += NewRbtnKJ9_KeyDown;
			rbtnKJ10.PreviewKeyDown += NewRbtnKJ10_KeyDown;
			rbtnKJ6.Click += NewRbtnKJ_Click;
			rbtnKJ7.Click += NewRbtnKJ_Click;
			rbtnKJ8.Click += NewRbtnKJ_Click;
			rbtnKJ9.Click += NewRbtnKJ_Click;
			rbtnKJ10.Click += NewRbtnKJ_Click;
			RadAutoCompleteBoxStock.PreviewKeyUp += NewRadAutoCompleteBoxStock_PreviewKeyUp;

			#endregion

			//设定输入框是否刷新,非Grid下单始终=1，Grid下单可以更改
			this.txtEntrustVolume.UpdateValueEvent = Telerik.Windows.Controls.UpdateValueEvent.PropertyChanged;
		}

		#region 快捷键
		/// <summary>
		/// Applies the configured shortcuts from anywhere in the view. Checks run in field order
		/// and the first match wins, so if two settings share a key, the earlier field (for example
		/// QuickBuy over QtyType1) takes it. Matched keys are marked handled so the focused control
		/// never receives them.
		/// </summary>
		void MultiOrderInputView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (_newViewModel == null)
				return;
			// While the stock code box has focus, every key is left to it, so typing a code is
			// never turned into a shortcut.
			if (RadAutoCompleteBoxStock.IsKeyboardFocusWithin)
				return;
			if (e.Key == this.QuickBuy)
			{
				_newViewModel.IsSelectBuy = true;
				e.Handled = true;
				return;
			}
			if (e.Key == this.QuickSell)
			{
				_newViewModel.IsSelectSell = true;
				e.Handled = true;
				return;
			}
			if (e.Key == this.QuickTarget)
			{
				_newViewModel.IsAimRatio = true;
				e.Handled = true;
				return;
			}
			// QtyType1 to QtyType17 pass their own 1-based number to SetQuickQtyType.
			if (e.Key == this.QtyType1)
			{
				_newViewModel.SetQuickQtyType(1);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType2)
			{
				_newViewModel.SetQuickQtyType(2);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType3)
			{
				_newViewModel.SetQuickQtyType(3);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType4)
			{
				_newViewModel.SetQuickQtyType(4);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType5)
			{
				_newViewModel.SetQuickQtyType(5);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType6)
			{
				_newViewModel.SetQuickQtyType(6);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType7)
			{
				_newViewModel.SetQuickQtyType(7);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType8)
			{
				_newViewModel.SetQuickQtyType(8);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType9)
			{
				_newViewModel.SetQuickQtyType(9);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType10)
			{
				_newViewModel.SetQuickQtyType(10);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType11)
			{
				_newViewModel.SetQuickQtyType(11);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType12)
			{
				_newViewModel.SetQuickQtyType(12);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType13)
			{
				_newViewModel.SetQuickQtyType(13);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType14)
			{
				_newViewModel.SetQuickQtyType(14);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType15)
			{
				_newViewModel.SetQuickQtyType(15);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType16)
			{
				_newViewModel.SetQuickQtyType(16);
				e.Handled = true;
				return;
			}
			if (e.Key == this.QtyType17)
			{
				_newViewModel.SetQuickQtyType(17);
				e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// Swallows Backspace so the text in the box it is attached to cannot be deleted with that
		/// key.
		/// </summary>
		private void PriceTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Back)
			{
				e.Handled = true;
			}
		}
		#endregion

		#region 生命周期
		/// <summary>
		/// Position updates stop when the view leaves the visual tree. The Contains check keeps the
		/// hotkey handler from being subscribed twice across repeated Load/Unload cycles.
		/// </summary>
		void MultiOrderInputView_Unloaded(object sender, RoutedEventArgs e)
		{
			if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(SubAllHotKey))
				EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(SubAllHotKey);

			_newViewModel.SubPositionEvent = false;
		}

		/// <summary>
		/// Subscribes the hotkey handler if it is not already subscribed, refreshes the displayed
		/// order information, and turns position updates back on each time the view is shown.
		/// </summary>
		void MultiOrderInputView_Loaded(object sender, RoutedEventArgs e)
		{
			if (!EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Contains(SubAllHotKey))
				EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Subscribe(SubAllHotKey);

			_newViewModel.SetShowOrderInfos();

			_newViewModel.SubPositionEvent = true;
		}


		/// <summary>
		/// Runs for every published hotkey, but only reacts in the HighNavigation client and only
		/// to this view's own key, so with several views open each responds to its own key. It
		/// activates the containing pane and then, after a 100 ms pause on a pool thread, moves
		/// focus to the stock box. View_ControlFocus marshals that focus change back to the UI
		/// thread with Dispatcher.Invoke.
		/// </summary>
		public override void SubAllHotKey(TriggerHotKeyArg e)
		{
			if (CurrentClientType.ClientType == ClientType.HighNavigation)
			{
				if (e.Key == QuickKey)
				{
					ParentRadPaneContainer.IsActive = true;
					Task.Run(() =>
					{
						Thread.Sleep(100);
						View_ControlFocus("RadAutoCompleteBoxStock");
					});

				}
			}
		}
		#endregion

		#region 控件获得焦点事件
		/// <summary>
		/// Button控件按键事件，重新焦点聚焦至代码输入框
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BtnSetParam_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Any arrow key on the parameter button sends focus back to the stock code box.
			if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
			{
				View_ControlFocus("RadAutoCompleteBoxStock");
			}
		}

		/// <summary>
		/// Always reports true to the plugin host.
		/// </summary>
		public override bool IsForceActive()
		{
			return true;
		}

		/// <summary>
		/// Dispatches the named requests raised by the view model. Unknown names are ignored. The
		/// stock-box case uses a synchronous Dispatcher.Invoke because SubAllHotKey calls it from a
		/// background thread; the other cases queue their work with BeginInvoke.
		/// </summary>
		void View_ControlFocus(string controlName)
		{
			switch (controlName)
			{
				case "RadAutoCompleteBoxStock":
					Dispatcher.Invoke(() =>
					{
						RadAutoCompleteBoxStock.Focus();
						Keyboard.Focus(RadAutoCompleteBoxStock);
					});
					break;
				case "txtEntrustPrice":
					Dispatcher.BeginInvoke(new Action(() =>
					{
						txtEntrustPrice.Focus();
						Keyboard.Focus(txtEntrustPrice);
					}));
					break;
				case "ReSetAccountFilter":
					Dispatcher.BeginInvoke(new Action(() =>
					{
						TxtFilter.Clear();
					}));
					break;
				case "ParamUpdate":
					// Re-reads the configured shortcut keys in place; no dispatcher hop is used.
					InitQuickKey();
					break;
				case "cbxAccount":
					Dispatcher.BeginInvoke(new Action(() =>
					{
						// Puts a single space in the search text and populates with it. Focus
						// moves to the account box, and its drop-down is toggled rather than
						// forced open.
						cbxAccount.SearchText = " ";
						Keyboard.Focus(cbxAccount);
						cbxAccount.IsDropDownOpen = !cbxAccount.IsDropDownOpen;
						cbxAccount.Populate(cbxAccount.SearchText);
					}));
					break;
			}
		}
		#endregion

		#region 下单界面控件事件
		/// <summary>
		/// 代码选择框按键捕获
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void RadAutoCompleteBoxStock_KeyUp(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// 按买单方向按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void Buy_KeyDown(object sender, KeyEventArgs e)
		{
			// The three direction radio buttons form a ring. Right moves Buy to Sell to AimRatio
			// and back to Buy, Left goes the other way, and each move also checks the target.
			// Enter or Down goes on to the price, and Up goes back to the stock box.
			if (e.Key == Key.Return || e.Key == Key.Down)
			{
				txtEntrustPrice.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Left)
			{
				rbAimRatio.IsChecked = true;
				rbAimRatio.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Right)
			{
				rbtSell.IsChecked = true;
				rbtSell.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Up)
			{
				RadAutoCompleteBoxStock.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// 按卖单方向按键
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void Sell_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down)
			{
				txtEntrustPrice.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Left)
			{
				rbtBuy.IsChecked = true;
				rbtBuy.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Right)
			{
				rbAimRatio.IsChecked = true;
				rbAimRatio.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Up)
			{
				RadAutoCompleteBoxStock.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// 按对标方向按键
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void AimRatio_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down)
			{
				txtEntrustPrice.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Left)
			{
				rbtSell.IsChecked = true;
				rbtSell.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Right)
			{
				rbtBuy.IsChecked = true;
				rbtBuy.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Up)
			{
				RadAutoCompleteBoxStock.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// 当TextBox中有文字时触发点击时代码选择框文字自动选中
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void RadAutoCompleteBoxStock_GotFocus(object sender, RoutedEventArgs e)
		{
			// Selects the whole code so typing replaces it. The mouse-down hook is removed while
			// the box has focus, so clicks inside it position the caret normally.
			RadWatermarkTextBox textBox1 = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
			textBox1.SelectAll();
			textBox1.PreviewMouseDown -= textBox1_PreviewMouseDown;
		}

		/// <summary>
		/// Attached only while the code box is unfocused. The first click focuses the inner text
		/// box and swallows the mouse press, so the text selected by the GotFocus handler is not
		/// replaced by a caret placement.
		/// </summary>
		void textBox1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			var tb = sender as RadWatermarkTextBox;
			if (tb == null) return;

			tb.Focus();
			e.Handled = true;
		}

		void RadAutoCompleteBoxStock_LostFocus(object sender, RoutedEventArgs e)
		{
			var textBox1 = (sender as RadAutoCompleteBox).FindChildByType<RadWatermarkTextBox>();
			if (textBox1 != null)
			{
				// Re-arms the click interception for the next time the box is entered by mouse.
				textBox1.PreviewMouseDown += textBox1_PreviewMouseDown;
			}
		}
		#endregion

		#region 工具栏事件
		/// <summary>
		/// 刷新按钮事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ButtonRefresh(object sender, RoutedEventArgs e)
		{
			F5Refresh();
		}

		/// <summary>
		/// 刷新
		/// </summary>
		public override void F5Refresh()
		{
			// After the view model refreshes, order entry is re-enabled. While IsOrderEnable stays
			// true, Enter in the stock box does not move focus onward (see
			// NewRadAutoCompleteBoxStock_PreviewKeyUp).
			_newViewModel.F5Refresh();
			_newViewModel.IsOrderEnable = true;
		}

		void CapitSyncBtn_Click(object sender, RoutedEventArgs e)
		{
			_newViewModel.DoSyncCapit();
		}
		#endregion

		#region 生命周期

		/// <summary>
		/// 对象释放
		/// </summary>
		public override bool UnInit()
		{
			// Balances the increment made in the constructor.
			modelCount--;
			// Releases this view's key so a later view can be given it. The key is forgotten too,
			// because Unloaded, which can come after this, subscribes the hotkey handler again.
			ViewQuickKeyConst.Instance.UnRegister(QuickKey);
			QuickKey = Key.None;
			// Explicit unsubscribe, since the Loaded handler subscribes this handler to a shared
			// event aggregator.
			EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<TriggerHotKeyArg>>().Unsubscribe(SubAllHotKey);
			_newViewModel.UnInit();
			return true;
		}

		#endregion

		#region 列表方向
		private void ALLCheckBox_Click(object sender, RoutedEventArgs e)
		{
			CheckBox cb = sender as CheckBox;
			// Passes the nullable checked state as it is, so a three-state box can pass null as
			// well as true or false.
			_newViewModel.SetAllCheck(cb.IsChecked);
		}
		#endregion

		#region 新界面事件

		/// <summary>
		/// Nothing happens until a contract is chosen, so the keys stay with the auto-complete box
		/// while a code is typed. Enter, Tab and Down all go to the checked direction button, or
		/// straight to the price when the direction is locked. If no direction is checked and
		/// direction is unlocked, focus stays put but the key is still consumed.
		/// </summary>
		void NewRadAutoCompleteBoxStock_KeyDown(object sender, KeyEventArgs e)
		{
			if (_newViewModel.SelectedContractCode == null)
				return;

			//下单组件点击回车操作：如果买卖未锁定 光标焦点为：选定的买/卖单选项；否则为委托价格
			if (e.Key == Key.Return || e.Key == Key.Tab)
			{
				if (LockDir.IsChecked != true)
				{
					if (rbtBuy.IsChecked == true)
					{
						rbtBuy.Focus();
					}
					else if (rbtSell.IsChecked == true)
					{
						rbtSell.Focus();
					}
					else if (rbAimRatio.IsChecked == true)
					{
						rbAimRatio.Focus();
					}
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
					this.txtEntrustPrice.Focus();
					e.Handled = true;
				}
				else
				{
					if (rbtBuy.IsChecked == true)
					{
						rbtBuy.Focus();
					}
					else if (rbtSell.IsChecked == true)
					{
						rbtSell.Focus();
					}
					else if (rbAimRatio.IsChecked == true)
					{
						rbAimRatio.Focus();
					}
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Forward steps from the price skip each locked field in turn: account, then quantity
		/// type, then either the quick-quantity radios (when iskjq is set) or the volume box. Up
		/// goes back to the checked direction button, or to the stock box when the direction is
		/// locked.
		/// </summary>
		void NewEntrustPrice_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else
				{
					if (_newViewModel.iskjq)
					{
						NewInitKJQCheck();
					}
					else
					{
						txtEntrustVolume.Focus();
					}
				}
				e.Handled = true;
			}
			else if (e.Key == Key.Up)
			{
				if (LockDir.IsChecked == true)
				{
					RadAutoCompleteBoxStock.Focus();
				}
				else
				{
					if (rbtBuy.IsChecked == true)
					{
						rbtBuy.Focus();
					}
					else if (rbtSell.IsChecked == true)
					{
						rbtSell.Focus();
					}
					else if (rbAimRatio.IsChecked == true)
					{
						rbAimRatio.Focus();
					}
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Only acts while the drop-down is closed, so arrow keys and Enter still move and pick
		/// items inside an open list. Up uses traversal to the previous control instead of naming a
		/// target.
		/// </summary>
		void NewcbxAccount_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (!cbxAccount.IsDropDownOpen)
			{
				if (e.Key == Key.Up)
				{
					cbxAccount.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
					e.Handled = true;
				}
				else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
				{
					if (!_newViewModel.IsLockQtyType)
					{
						QtyTypeBox.Focus();
					}
					else
					{
						if (_newViewModel.iskjq)
						{
							NewInitKJQCheck();
						}
						else
						{
							txtEntrustVolume.Focus();
						}
					}
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Attaches to the text box inside the template once the control is loaded, because that
		/// inner part does not exist before then.
		/// </summary>
		void CbxAccount_Loaded(object sender, RoutedEventArgs e)
		{
			var kk = cbxAccount.FindChildByType<RadWatermarkTextBox>();
			if (kk != null)
			{
				kk.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(CbxAccount_PreviewMouseLeftButtonUp);
			}
		}

		/// <summary>
		/// A mouse release on the closed box selects its text, opens the list and populates it with
		/// an empty search, so the list is not narrowed by any search text.
		/// </summary>
		void CbxAccount_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (!cbxAccount.IsDropDownOpen)
			{
				cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
				cbxAccount.IsDropDownOpen = true;
				cbxAccount.Populate("");
			}
		}

		/// <summary>
		/// Entering the box from the keyboard opens the full list the same way a click does.
		/// </summary>
		void CbxAccount_GotFocus(object sender, RoutedEventArgs e)
		{
			if (!cbxAccount.IsDropDownOpen)
			{
				cbxAccount.FindChildByType<RadWatermarkTextBox>().SelectAll();
				cbxAccount.IsDropDownOpen = true;
				cbxAccount.Populate("");
			}
		}

		void NewQtyTypeBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			var qtytypebox = QtyTypeBox;
			var items = qtytypebox.Items.Count;
			if (e.Key == Key.Up)
			{
				qtytypebox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
				e.Handled = true;
			}
			else if (e.Key == Key.Down || e.Key == Key.Return || e.Key == Key.Tab)
			{
				// IsNeedShow is compared as a string. "1" or "2" routes forward through the
				// quick-quantity radios, and any other value, including null, goes straight to the
				// volume box.
				if (_newViewModel.IsNeedShow == "1" || _newViewModel.IsNeedShow == "2")
				{
					//选择快捷框
					NewInitKJQCheck();
				}
				else
				{
					txtEntrustVolume.Focus();
				}
				e.Handled = true;
			}
		}
		/// <summary>
		/// Enter, Down or Tab goes to the OK button. Up walks back to the nearest field that is not
		/// skipped: the quick-quantity radios, then the quantity type, account and price.
		/// </summary>
		void NewEntrustVolume_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				btnOK.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Up)
			{
				if (_newViewModel.iskjq)
				{
					NewInitKJQCheck();
				}
				else if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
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

		/// <summary>
		/// Enters the quick-quantity row at the first checked radio, or at the first radio when
		/// none is checked. The 0-based index j selects flag IsSelectKJQ(j+1) and is passed to
		/// SetVolumByCheck. For example, when rbtnKJ3 is checked, j = 2, so IsSelectKJQ3 is set and
		/// SetVolumByCheck(2) runs.
		/// </summary>
		void NewInitKJQCheck()
		{
			List<RadioButton> rbtns = new List<RadioButton>()
			{
				rbtnKJ1,
				rbtnKJ2,
				rbtnKJ3,
				rbtnKJ4,
				rbtnKJ5,
				rbtnKJ6,
				rbtnKJ7,
				rbtnKJ8,
				rbtnKJ9,
				rbtnKJ10
			};
			Boolean bselect = false;
			for (int j = 0; j < rbtns.Count(); j++)
			{
				if (rbtns[j].IsChecked == true)
				{
					rbtns[j].Focus();
					bselect = true;
					switch (j)
					{
						case 0:
							_newViewModel.IsSelectKJQ1 = true;
							break;
						case 1:
							_newViewModel.IsSelectKJQ2 = true;
							break;
						case 2:
							_newViewModel.IsSelectKJQ3 = true;
							break;
						case 3:
							_newViewModel.IsSelectKJQ4 = true;
							break;
						case 4:
							_newViewModel.IsSelectKJQ5 = true;
							break;
						case 5:
							_newViewModel.IsSelectKJQ6 = true;
							break;
						case 6:
							_newViewModel.IsSelectKJQ7 = true;
							break;
						case 7:
							_newViewModel.IsSelectKJQ8 = true;
							break;
						case 8:
							_newViewModel.IsSelectKJQ9 = true;
							break;
						case 9:
							_newViewModel.IsSelectKJQ10 = true;
							break;
					}
					_newViewModel.SetVolumByCheck(j);
					break;
				}
			}
			if (!bselect)
			{
				//默认选择第一个
				rbtnKJ1.Focus();
				_newViewModel.IsSelectKJQ1 = true;
				_newViewModel.SetVolumByCheck(0);
			}
		}

		/// <summary>
		/// Enter recalculates the quantity and moves on to OK. Space recalculates but keeps focus
		/// here, so it can be repeated. Down moves on without recalculating.
		/// </summary>
		void NewCalcQty_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				_newViewModel.DoCalcQty();
				btnOK.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Space)
			{
				_newViewModel.DoCalcQty();
				e.Handled = true;
			}
			else if (e.Key == Key.Down)
			{
				btnOK.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Up || e.Key == Key.Left)
			{
				txtEntrustVolume.Focus();
				e.Handled = true;
			}
		}

		void NewOkButton_KeyDown(object sender, KeyEventArgs e)
		{
			// Handled only if the key was not already marked handled; for btnOK the preview
			// handler below sees Up, Left and Down first.
			if (e.Key == Key.Up || e.Key == Key.Left)
			{
				txtEntrustVolume.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Down)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Only used while PriceMode is on. It copies the price chosen in the order book into both
		/// the order price and the strategy's limit price, so the two stay equal.
		/// </summary>
		void NewPriceSelected(double price)
		{
			if (_newViewModel.PriceMode)
			{
				_newViewModel.Price = price;
				_newViewModel.StrategyParamModel.LimitPrice = price;//策略跟随
				if (txtEntrustPrice.IsVisible)
					txtEntrustPrice.Focus();
			}
		}

		/// <summary>
		/// The price is always taken. The volume depends on the quantity type. When the clicked
		/// side matches the selected direction the single-level volume is used, otherwise the
		/// cumulative volume. Type 1 uses the share count directly. Type 2 scales it by AllAMT /
		/// 10000; for example, nVolume 300 with AllAMT 50000 gives 300 * 50000 / 10000 = 1500. Any
		/// other type leaves the volume unchanged.
		/// </summary>
		void NewVolumeSelected(bool isBuy, Int32 nVolume, Int32 nSumVolume, double dPrice)
		{
			_newViewModel.Price = dPrice;
			if (1 == _newViewModel.QtyTypeInfo.Qty_type)
				_newViewModel.Volume = isBuy == _newViewModel.IsSelectBuy ? (double)nVolume : (double)nSumVolume;
			else if (2 == _newViewModel.QtyTypeInfo.Qty_type)
				_newViewModel.Volume = isBuy == _newViewModel.IsSelectBuy ? nVolume * _newViewModel.AllAMT / 10000d : nSumVolume * _newViewModel.AllAMT / 10000d;
			txtEntrustVolume.Focus();
		}

		/// <summary>
		/// Keeps focus on OK for Down, Right and Tab, and sends Up or Left back to the volume box.
		/// </summary>
		void NewbtnOK_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
			{
				e.Handled = true;
			}
			else if (e.Key == Key.Up || e.Key == Key.Left)
			{
				txtEntrustVolume.Focus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Same key layout as the quantity calculator, with DoRiskCalc in place of DoCalcQty.
		/// </summary>
		void NewRiskcalcButton_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Down)
			{
				btnOK.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Return)
			{
				_newViewModel.DoRiskCalc();
				btnOK.Focus();
				e.Handled = true;
			}
			else if (e.Key == Key.Space)
			{
				_newViewModel.DoRiskCalc();
				e.Handled = true;
			}
			else if (e.Key == Key.Up || e.Key == Key.Left)
			{
				txtEntrustVolume.Focus();
				e.Handled = true;
			}
		}

		void NewRadAutoCompleteBoxStock_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			// Runs on every key release before the Enter routing below, and receives 6 as its
			// third argument.
			SelectStockCode(sender, e, 6);

			if (e.Key == Key.Return)
			{
				// Focus only advances when a contract is selected and order entry is not enabled.
				// Without a locked direction it falls back to Buy when neither Sell nor AimRatio
				// is checked.
				if (_newViewModel.SelectedContractCode == null || _newViewModel.IsOrderEnable)
					return;

				if (LockDir.IsChecked != true)
				{
					if (rbtSell.IsChecked == true)
					{
						rbtSell.Focus();
					}
					else if (rbAimRatio.IsChecked == true)
					{
						rbAimRatio.Focus();
					}
					else
					{
						rbtBuy.Focus();
					}
				}
				else
				{
					txtEntrustPrice.Focus();
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Quick-quantity radios 1 to 5 form one ring and 6 to 10 another. Left from the first goes
		/// to the last of its ring, and Right from the last goes to the first. Each move checks the
		/// target and applies its 0-based volume index. Enter, Down or Tab applies this radio's
		/// volume and moves to the volume box. Every key is consumed, including unlisted ones.
		/// </summary>
		void NewRbtnKJ1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				_newViewModel.SetVolumByCheck(0);
				txtEntrustVolume.Focus();
			}
			else if (e.Key == Key.Up)
			{
				// Up skips locked fields and lands on the quantity type, the account or the price.
				if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
			}
			else if (e.Key == Key.Left)
			{
				rbtnKJ5.Focus();
				_newViewModel.IsSelectKJQ5 = true;
				_newViewModel.SetVolumByCheck(4);
			}
			else if (e.Key == Key.Right)
			{
				rbtnKJ2.Focus();
				_newViewModel.IsSelectKJQ2 = true;
				_newViewModel.SetVolumByCheck(1);
			}
			e.Handled = true;
		}

		void NewRbtnKJ2_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				_newViewModel.SetVolumByCheck(1);
				txtEntrustVolume.Focus();
			}
			else if (e.Key == Key.Up)
			{
				if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
			}
			else if (e.Key == Key.Left)
			{
				rbtnKJ1.Focus();
				_newViewModel.IsSelectKJQ1 = true;
				_newViewModel.SetVolumByCheck(0);
			}
			else if (e.Key == Key.Right)
			{
				rbtnKJ3.Focus();
				_newViewModel.IsSelectKJQ3 = true;
				_newViewModel.SetVolumByCheck(2);
			}
			e.Handled = true;
		}

		void NewRbtnKJ3_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				_newViewModel.SetVolumByCheck(2);
				txtEntrustVolume.Focus();
			}
			else if (e.Key == Key.Up)
			{
				if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
			}
			else if (e.Key == Key.Left)
			{
				rbtnKJ2.Focus();
				_newViewModel.IsSelectKJQ2 = true;
				_newViewModel.SetVolumByCheck(1);
			}
			else if (e.Key == Key.Right)
			{
				rbtnKJ4.Focus();
				_newViewModel.IsSelectKJQ4 = true;
				_newViewModel.SetVolumByCheck(3);
			}
			e.Handled = true;
		}

		void NewRbtnKJ4_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				_newViewModel.SetVolumByCheck(3);
				txtEntrustVolume.Focus();
			}
			else if (e.Key == Key.Up)
			{
				if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
			}
			else if (e.Key == Key.Left)
			{
				rbtnKJ3.Focus();
				_newViewModel.IsSelectKJQ3 = true;
				_newViewModel.SetVolumByCheck(2);
			}
			else if (e.Key == Key.Right)
			{
				rbtnKJ5.Focus();
				_newViewModel.IsSelectKJQ5 = true;
				_newViewModel.SetVolumByCheck(4);
			}
			e.Handled = true;
		}

		void NewRbtnKJ5_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				_newViewModel.SetVolumByCheck(4);
				txtEntrustVolume.Focus();
			}
			else if (e.Key == Key.Up)
			{
				if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
			}
			else if (e.Key == Key.Left)
			{
				rbtnKJ4.Focus();
				_newViewModel.IsSelectKJQ4 = true;
				_newViewModel.SetVolumByCheck(3);
			}
			else if (e.Key == Key.Right)
			{
				// Right from the fifth radio wraps to the first one in this ring.
				rbtnKJ1.Focus();
				_newViewModel.IsSelectKJQ1 = true;
				_newViewModel.SetVolumByCheck(0);
			}
			e.Handled = true;
		}

		void NewRbtnKJ6_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				_newViewModel.SetVolumByCheck(5);
				txtEntrustVolume.Focus();
			}
			else if (e.Key == Key.Up)
			{
				if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
			}
			else if (e.Key == Key.Left)
			{
				// Left from the sixth radio wraps to the tenth, keeping 6 to 10 a separate ring
				// from 1 to 5.
				rbtnKJ10.Focus();
				_newViewModel.IsSelectKJQ10 = true;
				_newViewModel.SetVolumByCheck(9);
			}
			else if (e.Key == Key.Right)
			{
				rbtnKJ7.Focus();
				_newViewModel.IsSelectKJQ7 = true;
				_newViewModel.SetVolumByCheck(6);
			}
			e.Handled = true;
		}

		void NewRbtnKJ7_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				_newViewModel.SetVolumByCheck(6);
				txtEntrustVolume.Focus();
			}
			else if (e.Key == Key.Up)
			{
				if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
			}
			else if (e.Key == Key.Left)
			{
				rbtnKJ6.Focus();
				_newViewModel.IsSelectKJQ6 = true;
				_newViewModel.SetVolumByCheck(5);
			}
			else if (e.Key == Key.Right)
			{
				rbtnKJ8.Focus();
				_newViewModel.IsSelectKJQ8 = true;
				_newViewModel.SetVolumByCheck(7);
			}
			e.Handled = true;
		}

		void NewRbtnKJ8_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				_newViewModel.SetVolumByCheck(7);
				txtEntrustVolume.Focus();
			}
			else if (e.Key == Key.Up)
			{
				if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
			}
			else if (e.Key == Key.Left)
			{
				rbtnKJ7.Focus();
				_newViewModel.IsSelectKJQ7 = true;
				_newViewModel.SetVolumByCheck(6);
			}
			else if (e.Key == Key.Right)
			{
				rbtnKJ9.Focus();
				_newViewModel.IsSelectKJQ9 = true;
				_newViewModel.SetVolumByCheck(8);
			}
			e.Handled = true;
		}

		void NewRbtnKJ9_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				_newViewModel.SetVolumByCheck(8);
				txtEntrustVolume.Focus();
			}
			else if (e.Key == Key.Up)
			{
				if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
			}
			else if (e.Key == Key.Left)
			{
				rbtnKJ8.Focus();
				_newViewModel.IsSelectKJQ8 = true;
				_newViewModel.SetVolumByCheck(7);
			}
			else if (e.Key == Key.Right)
			{
				rbtnKJ10.Focus();
				_newViewModel.IsSelectKJQ10 = true;
				_newViewModel.SetVolumByCheck(9);
			}
			e.Handled = true;
		}

		void NewRbtnKJ10_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
			{
				_newViewModel.SetVolumByCheck(9);
				txtEntrustVolume.Focus();
			}
			else if (e.Key == Key.Up)
			{
				if (!_newViewModel.IsLockQtyType)
				{
					QtyTypeBox.Focus();
				}
				else if (!_newViewModel.IsLockAccount)
				{
					cbxAccount.Focus();
				}
				else
				{
					txtEntrustPrice.Focus();
				}
			}
			else if (e.Key == Key.Left)
			{
				rbtnKJ9.Focus();
				_newViewModel.IsSelectKJQ9 = true;
				_newViewModel.SetVolumByCheck(8);
			}
			else if (e.Key == Key.Right)
			{
				rbtnKJ6.Focus();
				_newViewModel.IsSelectKJQ6 = true;
				_newViewModel.SetVolumByCheck(5);
			}
			e.Handled = true;
		}

		/// <summary>
		/// Maps a clicked radio's Name to its 0-based position and applies that volume. A name
		/// outside the list is ignored.
		/// </summary>
		void NewRbtnKJ_Click(object sender, RoutedEventArgs e)
		{
			RadioButton rbtn = sender as RadioButton;
			string[] names = { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5", "rbtnKJ6", "rbtnKJ7", "rbtnKJ8", "rbtnKJ9", "rbtnKJ10" };
			for (var i = 0; i < names.Length; i++)
			{
				if (rbtn.Name == names[i])
				{
					_newViewModel.SetVolumByCheck(i);
					return;
				}
			}
		}

		/// <summary>
		/// Applies the account filter on every text change. A failure is logged and not rethrown,
		/// so typing in the filter cannot crash the view.
		/// </summary>
		void NewTxtFilter_TextChanged(object sender, TextChangedEventArgs e)
		{
			var textbox = sender as TextBox;
			if (_newViewModel != null && textbox != null)
			{
				try
				{
					_newViewModel.AccountViewModel.AccountsFilter(textbox.Text);
				}
				catch (Exception ex)
				{
					LogHelper.Logger.Error("过滤账户时出现错误：" + ex.ToString());
				}
			}
		}

		private void ButtonOppset(object sender, RoutedEventArgs e)
		{
			// Rebuilds the account selection first so the recalculated quantity reflects the new
			// accounts.
			_newViewModel.AccountViewModel.SetOppsetAccounts();
			_newViewModel.DoCalcQty();
		}

		private void accountGrid_Filtered(object sender, GridViewFilteredEventArgs e)
		{
			// After the grid's own filtering runs, its Items hold only the rows that pass the
			// filter, and these are what the view model receives.
			var gridView = sender as RadGridView;
			var gridViewItems = gridView.Items;
			_newViewModel.SetFilterAccount(gridViewItems);
		}

		private void txtEntrustVolume_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			//处于编辑状态，不需要refresh
			var textbox = txtEntrustVolume.Template.FindName("textbox", txtEntrustVolume) as TextBox;
			if (textbox != null && textbox.IsFocused)
			{
				// Clearing keyboard focus ends the edit in the inner box when it is clicked while
				// already focused.
				Keyboard.ClearFocus();
			}
		}
		#endregion

	}
}
