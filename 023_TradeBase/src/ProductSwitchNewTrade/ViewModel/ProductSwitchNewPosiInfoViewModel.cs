/*
 * Keeps the position tree behind a product rebalancing screen: root rows per product account (or
 * per security when Qty_type is 3), each with child rows per holding. The tree is built from
 * product position data, an optional loaded basket and the settings in
 * ProductSwitchParamNewCenter. Work starts only through the Prism events subscribed in the
 * constructor and released in UnInit, so other views drive loading, basket changes, calculation,
 * copying and list feedback. Most rebuilds fill tempList first and then copy it into Infos, and
 * many paths end in DoCalcQty, which posts a recalculation through ProductSwitchNewModel on the
 * work dispatcher. Generated buy and sell lists come back through ChangePosiByList and
 * InfoChangePosi, which write list quantities into CalcQtyBefore; DoSaveResult folds Qty into
 * CalcQtyBefore.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.EventArg;
using TradeBase.ProductSwitchNewTrade.Model;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.ProductSwitchNewTrade.ViewModel
{
	/// <summary>
	/// Infos is the tree the view binds to and tempList is a working copy. Both are often replaced
	/// with new ObservableCollection instances rather than edited, so the setters raise change
	/// notifications; the copies share row objects but not membership.
	/// </summary>
	public class ProductSwitchNewPosiInfoViewModel : WELVAVEX.ClientPlugin.ViewModelBase
	{
		/// <summary>
		/// Does the quantity pass (CalcQty) and the copy feasibility check (CopyQtyCheck); one
		/// instance lives as long as the view model.
		/// </summary>
		private ProductSwitchNewModel Model = new ProductSwitchNewModel();

		/// <summary>
		/// 板块维度：crud
		/// </summary>
		private RadTreeListView gridview;

		/// <summary>
		/// 批量选择,默认全部选中
		/// </summary>
		private bool? _isAllSelected = true;

		/// <summary>
		/// 是否清除非篮子证券标志
		/// </summary>
		public bool IsClearNotBasket;

		/// <summary>
		/// 通知全选
		/// </summary>
		private bool notifyAllSelected = true;

		/// <summary>
		/// 复制维度
		/// </summary>
		public OrderQtyTypeInfo Dimension;

		/// <summary>
		/// 账户信息
		/// </summary>
		public AccountInfoViewModel AccountInfo;

		/// <summary>
		/// 篮子信息
		/// </summary>
		public BasketData BasketInfo;

		/// <summary>
		/// 产品调仓明细
		/// </summary>
		private ObservableCollection<ProductSwitchNewPosiInfo> _infos;

		/// <summary>
		/// 所有持仓临时保存
		/// </summary>
		private ObservableCollection<ProductSwitchNewPosiInfo> _tempList;

		/// <summary>
		/// When true, ticking a row in the Qty_type 1, SharesDimension 2 layout runs the trade-date
		/// alert check. AllSelect turns it off before a bulk change and turns it back on only when
		/// its own check raises an alert, so after a bulk select with no alert it stays false.
		/// </summary>
		private bool allCheckShowTips = true;

		/// <summary>
		/// 买清单明细
		/// </summary>
		private ObservableCollection<ProductSwitchNewListModel> buyListInfos;

		/// <summary>
		/// 卖清单明细
		/// </summary>
		private ObservableCollection<ProductSwitchNewListModel> sellListInfos;

		/// <summary>
		/// 是否显示换股按钮
		/// </summary>
		private bool showChangeStock;

		/// <summary>
		/// Created on first read of AllSelectCommand and reused afterwards.
		/// </summary>
		private ICommand allSelectCommand;

		/// <summary>
		/// Every handler is subscribed here and the same eight are unsubscribed in UnInit, so a new
		/// event handler must be added in both places. Infos starts as an empty collection so
		/// handlers that count or sum it have something to read before the first load.
		/// </summary>
		public ProductSwitchNewPosiInfoViewModel()
		{
			// Fires when an account and dimension are chosen; rebuilds the whole tree.
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>().Subscribe(LoadAccountPosi);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewBasketEventArg>>().Subscribe(LoadBasketInfo);
			// One event carries three modes (recalculate, save list, copy products); see
			// CalcModel.
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewCalcEventArg>>().Subscribe(CalcModel);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewClearNotBasketPosiEventArg>>().Subscribe(ClearNotBasketPosi);
			// Generated buy and sell lists come back here so the tree can mirror them.
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListChangePosiEventArg>>().Subscribe(ChangePosiByList);
			// A single edited list line is written back to the tree through this event.
			EventAggregator.GetEvent<PubSubEvent<SwitchProductListAbsQtyChangeEventArg>>().Subscribe(InfoChangePosi);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductCheckCodesInfoEventArg>>().Subscribe(CheckCodesChangePosi);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductChangeCodesInfoEventArg>>().Subscribe(ChangeCodeInfo);
			Infos = new ObservableCollection<ProductSwitchNewPosiInfo>();
		}

		/// <summary>
		/// 批量选择,默认全部选中
		/// </summary>
		public bool? IsAllSelected
		{
			get { return _isAllSelected; }
			set { SetProperty(ref _isAllSelected, value, "IsAllSelected"); }
		}

		/// <summary>
		/// 通知全选
		/// </summary>
		public bool NotifyAllSelected
		{
			get { return notifyAllSelected; }
			set
			{
				// AllSelect clears this while it sets every root, so
				// AccountNode_SelectChangedHandler does not recompute IsAllSelected from a
				// half-updated tree.
				SetProperty(ref notifyAllSelected, value, "NotifyAllSelected");
			}
		}

		/// <summary>
		/// 产品调仓明细
		/// </summary>
		public ObservableCollection<ProductSwitchNewPosiInfo> Infos
		{
			get { return _infos; }
			set { SetProperty(ref _infos, value, "Infos"); }
		}

		/// <summary>
		/// 所有持仓临时保存
		/// </summary>
		public ObservableCollection<ProductSwitchNewPosiInfo> tempList
		{
			get { return _tempList; }
			// Loaders append roots here; the finished list is then copied into Infos with new
			// ObservableCollection(tempList), giving one change notification for the whole tree.
			set { SetProperty(ref _tempList, value, "tempList"); }
		}

		/// <summary>
		/// 买清单明细
		/// </summary>
		public ObservableCollection<ProductSwitchNewListModel> BuyListInfos
		{
			get { return buyListInfos; }
			set { SetProperty(ref buyListInfos, value, "BuyListInfos"); }
		}

		/// <summary>
		/// 卖清单明细
		/// </summary>
		public ObservableCollection<ProductSwitchNewListModel> SellListInfos
		{
			get { return sellListInfos; }
			set { SetProperty(ref sellListInfos, value, "SellListInfos"); }
		}

		/// <summary>
		/// 是否显示换股按钮
		/// </summary>
		public bool ShowChangeStock
		{
			get { return showChangeStock; }
			// Set to true only in LoadAccountPosi when SharesDimension is 2; every load first
			// resets it to false.
			set { SetProperty(ref showChangeStock, value, "ShowChangeStock"); }
		}

		public bool AllCheckShowTips
		{
			get
			{
				return allCheckShowTips;
			}
			set
			{
				SetProperty(ref allCheckShowTips, value, "AllCheckShowTips");
			}
		}

		#region 清除非篮子持仓

		/// <summary>
		/// 清除非篮子持仓
		/// </summary>
		/// <param name="args"></param>
		public void ClearNotBasketPosi(SwitchProductNewClearNotBasketPosiEventArg args)
		{
			// The flag is stored before the work is posted, so both CalcNotBasketPosiInfo and any
			// later DoCalcQty read the new value.
			IsClearNotBasket = args.IsClearNotBasketPosi;
			// Runs on the plugin's work dispatcher, so the event publisher returns before rows
			// change.
			WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
			{
				CalcNotBasketPosiInfo();
			});
		}

		/// <summary>
		/// 计算非篮子证券
		/// </summary>
		public void CalcNotBasketPosiInfo()
		{
			// Acts only on roots that are not basket roots but carry IsHaveNotBasket, which is the
			// non-basket root built by GetBasketPosiInfo and CopyList. With the flag set each
			// child becomes a full sell at last price (scaled by a rate for HK codes); with it
			// cleared each child's Qty and CalcQty go to zero. Basket roots are never touched.
			if (Infos == null)
				return;

			// No child rows under any root means there is nothing to edit.
			if (Infos.Sum(p => p.SubItems.Count()) == 0)
			{
				return;
			}
			//获取清单交易设置参数
			ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
			//是否已经提示交易时间
			bool IsShowExchTradeDateTips = false;
			//加载产品
			foreach (ProductSwitchNewPosiInfo baseItem in Infos)
			{
				if (!baseItem.IsBasket && baseItem.IsHaveNotBasket)
				{
					foreach (ProductSwitchNewPosiInfo comItem in baseItem.SubItems)
					{
						if (IsClearNotBasket)
						{
							// isTradeDate is asked for 3 and 4. When both are false, children on
							// exchange 3 or 4 are skipped; otherwise only children on the single
							// closed one are skipped. Skipped children keep whatever Qty they had.
							if (!ConfigCenter.Instance.isTradeDate(3) && !ConfigCenter.Instance.isTradeDate(4))
							{
								if (comItem.Exchange_No == 3 || comItem.Exchange_No == 4)
								{
									if (IsShowExchTradeDateTips)
										continue;
									IsShowExchTradeDateTips = true;
									Alert("非港股通交易日，无法下达港股通调仓指令！");
									continue;
								}
							}
							else if (!ConfigCenter.Instance.isTradeDate(3))
							{

								if (comItem.Exchange_No == 3)
								{
									if (IsShowExchTradeDateTips)
										continue;
									IsShowExchTradeDateTips = true;
									Alert("非沪股通交易日，无法下达港股通调仓指令！");
									continue;
								}
							}
							else if (!ConfigCenter.Instance.isTradeDate(4))
							{

								if (comItem.Exchange_No == 4)
								{
									if (IsShowExchTradeDateTips)
										continue;
									IsShowExchTradeDateTips = true;
									Alert("非深股通交易日，无法下达港股通调仓指令！");
									continue;
								}
							}

							// The quantity type comes from the shared parameters, not from the
							// row.
							comItem.QtyTypeInfo = param.QtyTypeInfo;
							// Dir is set before the rate lookup below, so the HK rate is requested
							// for the sell direction.
							comItem.Dir = 2;//清除非篮子证券方向强制为卖出
							double rate = 1;
							// The rate stays 1 unless the code lookup finds the security and marks
							// it HK; then HKRateDC gives a rate for the account key (product,
							// asset account, 0). Example: Last_Price 10 and rate 0.9 give
							// CalcPrice 9.
							CodeData codeData = DC.CodeDC.Ins.FastFindFirst(comItem.Exchange_No, comItem.Stock_Code);
							if (codeData != null && codeData.CodeInfo.IsHK)
							{
								rate = DC.HKRateDC.Ins.GetRate(new AccountKey(AccountInfo.Product_No, AccountInfo.AssetAccoNo, 0), comItem.Exchange_No, comItem.Dir);
							}
							//按最新价计算
							comItem.CalcPrice = comItem.Last_Price * rate;
							// Qty is overwritten only when neither CalcQtyBefore nor Qty already
							// equals the held amount in absolute value. Example with
							// Posi_Qty_Before 500: Qty -500 leaves the row alone, while Qty 0 and
							// CalcQtyBefore 0 set both Qty and CalcQty to -500.
							if (Math.Abs(comItem.CalcQtyBefore) != comItem.Posi_Qty_Before && Math.Abs(comItem.Qty) != comItem.Posi_Qty_Before)
							{
								comItem.Qty = comItem.CalcQty = comItem.Posi_Qty_Before * -1;
							}

						}
						else
						{
							// Turning the clear off zeroes every non-basket child, including ones
							// that earlier got a sell quantity.
							comItem.Qty = comItem.CalcQty = 0;
						}
					}
				}
			}
		}
		#endregion

		#region 重算&保存持仓
		/// <summary>
		/// 跟换计算方法，交易时去掉计算
		/// </summary>
		/// <param name="args"></param>
		public void CalcModel(SwitchProductNewCalcEventArg args)
		{
			// Mode 1 posts a recalculation. Mode 2 publishes the current tree as list data, and
			// for Qty_type 1 with SharesDimension 2 it unticks every root. Mode 3 copies the base
			// product to the chosen products. Any other value does nothing.
			if (args.CalcModel == 1)
			{
				DoCalcQty(args.CalcModel);
			}
			else if (args.CalcModel == 2)
			{
				//保存调仓明细数据
				EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListEventArg>>().Publish(new SwitchProductNewListEventArg
				{
					ListInfos = Infos
				});
				//获取清单交易设置参数
				ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
				// Only root rows are unticked here; their children are not visited.
				if (param.SharesDimension == 2 && param.AccountDimension.Qty_type == 1)
				{
					foreach (ProductSwitchNewPosiInfo pt in Infos)
					{
						pt.IsSelected = false;
					}
				}
			}

			if (args.CalcModel == 3)
			{
				//复制沪市产品
				DoCopyProduct();
			}
		}

		/// <summary>
		/// 计算持仓
		/// </summary>
		public void DoCalcQty(int calcModel)
		{
			// The body runs later on the work dispatcher, so callers get control back before any
			// quantity changes. IsBusy brackets the work and is also reset on the early exit for
			// an empty tree.
			WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
			{
				IsBusy = true;
				if (Infos == null || Infos.Sum(p => p.SubItems.Count()) == 0)
				{
					IsBusy = false;
					return;
				}

				// Model.CalcQty gets a new collection over the same row objects. Infos itself is
				// never reassigned here; only the local copy is passed by ref.
				ObservableCollection<ProductSwitchNewPosiInfo> infos = new ObservableCollection<ProductSwitchNewPosiInfo>(Infos);

				//获取清单交易设置参数
				ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();

				this.Model.CalcQty(ref infos, param);
				// Runs after the model's pass, so the non-basket rows end with the clear or zero
				// values whatever that pass set.
				if (IsClearNotBasket)
				{
					CalcNotBasketPosiInfo();
				}

				IsBusy = false;
			});

		}

		/// <summary>
		/// 清除不同方向的持仓
		/// </summary>
		public void DoSaveResult(ProductSwitchNewParam param)
		{
			
			//清除不同方向的持仓
			foreach (ProductSwitchNewPosiInfo baseItem in Infos)
			{
				// Folds each child's Qty into CalcQtyBefore, marks rows with a nonzero result for
				// list copying, sets Dir from the sign and then clears Qty. Qty_type 3 walks all
				// children of a root; other types walk only ticked children. Under
				// Direction.TARGET the Qty replaces CalcQtyBefore: CalcQtyBefore 100 and Qty 300
				// give 400 otherwise, 300 under TARGET. Under TARGET, Qty is kept for Qty_type 3
				// rows and for basket rows of other types; it is zeroed everywhere else. Roots
				// without children are skipped.
				if (baseItem.SubItems == null || baseItem.SubItems.Count() == 0)
				{
					continue;
				}
				//获取选中或者全部子项，
				ObservableCollection<ProductSwitchNewPosiInfo> subitems = new ObservableCollection<ProductSwitchNewPosiInfo>(baseItem.SubItems.Where(p => p.IsSelected == true));
				//上证组合合并计算方式
				if (param.AccountDimension.Qty_type == 3)
				{
					// Qty_type 3 ignores the tick state and takes every child of the root.
					subitems = new ObservableCollection<ProductSwitchNewPosiInfo>(baseItem.SubItems);
				}
				//遍历组合中的子项
				foreach (ProductSwitchNewPosiInfo subItem in subitems)
				{
					if (param.AccountDimension.Qty_type == 3)
					{
						//目标方向，直接将qty 赋值给最新持仓中
						if (param.Dir != Direction.TARGET)
						{
							subItem.CalcQtyBefore += subItem.Qty;
						}
						else
						{
							subItem.CalcQtyBefore = subItem.Qty;
						}
					}
					else
					{
						//目标方向，直接将qty 赋值给最新持仓中
						if (param.Dir != Direction.TARGET)
						{
							//复制我们平台下的篮子+非篮子时，产品内明细的最新持仓数量将保留原本的数量，并且加上清单内的数量，方向与计算出的方向一致；
							if (param.SharesDimension == 1 && subItem.IsBasket || param.SharesDimension == 2)
							{
								// && binds tighter than ||, so this reads (SharesDimension 1 and
								// basket row) or SharesDimension 2; non-basket rows in
								// SharesDimension 1 keep CalcQtyBefore unchanged.
								subItem.CalcQtyBefore += subItem.Qty;
							}

						}
						else
						{
							//上证组合：复制产品后，计算出最新持仓、方向和价格后，清单生成的时候清单内数量为篮子数量，对应的证券才有最新持仓，非要买卖的证券最新持仓为0。
							//复制我们平台下的篮子时，产品内的所有明细显示依旧显示原顺序，但是没有清楚非篮子证券，最新持仓的数量全部为0，方向默认为买，篮子篮子证券不发生数量改变，非篮子证券的最新持仓全部为0；
							if (subItem.IsBasket || subItem.Qty != 0)
							{ 
								// Under TARGET, a non-basket child with zero Qty keeps its
								// previous CalcQtyBefore.
								subItem.CalcQtyBefore = subItem.Qty;
							}
						}
					}
					//如果最新持仓不为0
					if (subItem.CalcQtyBefore != 0)
					{
						//记录发生改变的证券，用于会计复制，如果不存在，则会计复制时被复制的证券就是清空持仓
						subItem.IsCreateList = true;
					}
					else
					{
						// Rows whose resulting CalcQtyBefore is zero are excluded from list
						// copying.
						subItem.IsCreateList = false;
					}
					//方向
					if (subItem.CalcQtyBefore > 0)
					{
						// A zero CalcQtyBefore leaves Dir as it was; only a positive or negative
						// value sets buy or sell.
						subItem.Dir = Direction.BUY;
					}
					else if (subItem.CalcQtyBefore < 0)
					{
						subItem.Dir = Direction.SELL;
					}

					//组合参数如果是 上证组合
					if (param.AccountDimension.Qty_type == 3)
					{
						//目标方向时，不清除数据
						if (param.Dir != Direction.TARGET)
						{
							//清除计算出来的持仓
							subItem.Qty = 0;
						}
					}
					else
					{
						//目标方向时，篮子内的证券保留数据
						if (param.Dir != Direction.TARGET || !subItem.IsBasket)
						{
							//清除计算出来的持仓
							subItem.Qty = 0;
						}
					}
				}
			}
		}
		#endregion

		#region 编辑
		/// <summary>
		/// 加载产品持仓
		/// </summary>
		/// <param name="arg"></param>
		public void LoadAccountPosi(SwitchProductNewPosiInfoEventArg arg)
		{
			// Resets both collections and rebuilds from the event's account and dimension. For
			// Qty_type 1 it loads one account, either as plain holdings (SharesDimension 2, or no
			// basket loaded yet) or split into basket and non-basket roots. For Qty_type 3 it
			// builds one root per checked security. Any other Qty_type leaves Infos empty.
			AccountInfo = arg.AccountInfo;
			Dimension = arg.AccountDimension;
			Infos = new ObservableCollection<ProductSwitchNewPosiInfo>();
			tempList = new ObservableCollection<ProductSwitchNewPosiInfo>();
			//获取清单交易设置参数
			ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
			ShowChangeStock = false;
			//根据方式加载产品和持仓信息
			if (Dimension.Qty_type == 1)
			{
				// A missing account, or a Product_No of 0, leaves the tree empty.
				if (AccountInfo != null && AccountInfo.Product_No != 0)
				{
					//如果是二维，或者未载入篮子，则用换股方式载入产品持仓
					if (param.SharesDimension == 2 || (BasketInfo == null))
					{
						//如果是二维，则显示换股按钮
						if (param.SharesDimension == 2)
						{
							// The change-stock button appears only in the SharesDimension 2
							// layout.
							ShowChangeStock = true;
						}
						GetChangeStockInfo(AccountInfo);
					}
					else if (BasketInfo != null)//如果是一维且载入了篮子， 则从篮子载入数据
					{
						// Infos was emptied just above, so GetBasketPosiInfo takes its fresh
						// two-root branch here.
						GetBasketPosiInfo(AccountInfo);
					}
				}
				// Copied only after the builders finish, so the view gets the complete tree in one
				// assignment.
				Infos = new ObservableCollection<ProductSwitchNewPosiInfo>(tempList);
			}
			else if (Dimension.Qty_type == 3)
			{
				// Infos is empty at this point, so the removal pass inside finds nothing to drop.
				GetStockProductPosiInfo();
				Infos = new ObservableCollection<ProductSwitchNewPosiInfo>(tempList);
			}

		}

		/// <summary>
		/// 获取产品的持仓
		/// </summary>
		/// <param name="account"></param>
		public void GetChangeStockInfo(AccountInfoViewModel account)
		{
			// Adds one root for the account to tempList, with a child for each holding of
			// StockType 1 and InvestType 1 that has nonzero current and available quantity. Unlike
			// the basket loaders, no ExchangeNo limit is applied. A null account adds nothing.
			if (account != null)
			{
				//获取产品的证券持仓
				IList<ProductPosiData> datas = DC.ProductPosiDC.Ins.FindAll(p => p.ProductNo == account.Product_No
					&& p.Code != null && p.Code.CodeInfo.StockType == 1
					&& p.InvestType == 1 && p.CurQty != 0 && p.CommAvailableQty != 0);
				// The root takes the current Dimension field, so callers must set Dimension before
				// calling.
				ProductSwitchNewPosiInfo parent = new ProductSwitchNewPosiInfo(account, Dimension);
				parent.SelectChangedHandler += AccountNode_SelectChangedHandler;
				parent.SubItems = new ObservableCollection<ProductSwitchNewPosiInfo>();
				foreach (ProductPosiData item in datas)
				{
					ProductSwitchNewPosiInfo child = new ProductSwitchNewPosiInfo(item, account);
					child.SelectChangedHandler += AccountNode_SelectChangedHandler;
					// Ratio edits on a child refresh tempList from Infos and post a recalculation.
					child.ChangedDistributeRatioHandler += DistributeRationChange_ChangedDistributeRatioHandler;
					child.ParentNode = parent;
					parent.SubItems.Add(child);
				}
				// Appends rather than replaces, so callers clear tempList first when they want
				// only this account.
				tempList.Add(parent);
			}
		}

		/// <summary>
		/// 更换证券
		/// </summary>
		public void ChangeCodeInfo(SwitchProductChangeCodesInfoEventArg args)
		{

			// If nothing is shown, the current account's holdings are loaded first. Each code in
			// param.ChangeCodeInfos missing under a root is then added as a new ticked child, and
			// every child is ticked or unticked by membership in that list. Example: a list {A, B}
			// over holdings {A, C} adds B, ticks A and B and unticks C. tempList ends as a copy of
			// Infos.
			if (Infos == null || Infos.Count() == 0)
			{
				Infos = new ObservableCollection<ProductSwitchNewPosiInfo>();
				tempList = new ObservableCollection<ProductSwitchNewPosiInfo>();
				//获取产品的证券信息
				GetChangeStockInfo(AccountInfo);
				Infos = new ObservableCollection<ProductSwitchNewPosiInfo>(tempList);
			}
			// tempList mirrors Infos even when ChangeCodeInfos is null and nothing else changes.
			tempList = new ObservableCollection<ProductSwitchNewPosiInfo>(Infos);

			ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
			if (param.ChangeCodeInfos != null)
			{
				foreach (ProductSwitchNewPosiInfo rootItem in Infos)
				{
					foreach (CodeInfo checkchangecode in param.ChangeCodeInfos)
					{
						//如果没有这条证券，则添加该证券
						if (rootItem.SubItems.FirstOrDefault(p => p.Stock_Code_No == checkchangecode.CodeNo) == null)
						{
							ProductSwitchNewPosiInfo child = new ProductSwitchNewPosiInfo(checkchangecode, rootItem.AccountInfo, 2);
							child.SelectChangedHandler += AccountNode_SelectChangedHandler;
							child.ChangedDistributeRatioHandler += DistributeRationChange_ChangedDistributeRatioHandler;
							child.ParentNode = rootItem;
							rootItem.SubItems.Add(child);
							child.IsSelected = true;
						}
					}
				}

				foreach (ProductSwitchNewPosiInfo rootItem in Infos)
				{
					foreach (ProductSwitchNewPosiInfo childItem in rootItem.SubItems)
					{
						//不在换股证券中则取消选中，否则选中
						if (param.ChangeCodeInfos.FirstOrDefault(p => p.CodeNo == childItem.Stock_Code_No) == null)
						{
							// Writes only when the value differs. A child whose IsSelected is null
							// (partly ticked) matches neither test, so it is left as it is in both
							// branches.
							if (childItem.IsSelected == true)
							{
								childItem.IsSelected = false;
							}
						}
						else
						{
							if (childItem.IsSelected == false)
							{
								childItem.IsSelected = true;
							}
						}
					}
				}

				tempList = new ObservableCollection<ProductSwitchNewPosiInfo>(Infos);
			}

		}

		/// <summary>
		/// 按方向获取证券
		/// </summary>
		public void GetStockProductPosiInfo()
		{
			
			//获取清单交易设置参数
			ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();

			// Builds Qty_type 3 trees: one root per checked security, each with one child per
			// account in param.AccountInfos. Codes with a nonzero Weight come first in ascending
			// weight, then zero-weight codes in their original order; weights 0, 5, 2 give the
			// order 2, 5, 0. Nothing is built when no codes are checked.
			if (param.CheckCodeInfos == null || param.CheckCodeInfos.Count() == 0)
			{
				return;
			}

			//重新排序
			List<CodeInfo> checkCodeInfos = new List<CodeInfo>(param.CheckCodeInfos.Where(p => p.Weight != 0).OrderBy(p => p.Weight));
			checkCodeInfos.AddRange(param.CheckCodeInfos.Where(p => p.Weight == 0));

			//获取参数账户信息
			ObservableCollection<AccountInfoViewModel> accounts = param.AccountInfos;

			//遍历全选证券
			foreach (CodeInfo item in checkCodeInfos)
			{
				//整合证券下的产品
				if (tempList.FirstOrDefault(p => p.Stock_Code_No == item.CodeNo) == null)
				{
					// Security roots take the current Dimension, while their children get one row
					// per parameter account.
					ProductSwitchNewPosiInfo parent = new ProductSwitchNewPosiInfo(item, Dimension);
					parent.SelectChangedHandler += AccountNode_SelectChangedHandler;
					parent.SubItems = new ObservableCollection<ProductSwitchNewPosiInfo>();
					foreach (AccountInfoViewModel account in accounts)
					{
						ProductSwitchNewPosiInfo child = new ProductSwitchNewPosiInfo(item, account, 1);
						child.SelectChangedHandler += AccountNode_SelectChangedHandler;
						child.ParentNode = parent;
						parent.SubItems.Add(child);
					}
					tempList.Add(parent);
				}
			}
			//删去不符合的数据
			foreach (ProductSwitchNewPosiInfo item in Infos)
			{
				//不在勾选证券中则移除
				if (checkCodeInfos.FirstOrDefault(p => p.CodeNo == item.Stock_Code_No) == null)
				{
					// Walks Infos but removes from tempList, so a root is dropped only when
					// tempList holds that same row object.
					tempList.Remove(item);
				}
			}
		}

		/// <summary>
		/// 勾选框变化，调整展示数据
		/// </summary>
		public void CheckCodesChangePosi(SwitchProductCheckCodesInfoEventArg args)
		{
			//获取参数
			ObservableCollection<CodeInfo> checkCodes = ProductSwitchParamNewCenter.GetInstance().GetParam().CheckCodeInfos;
			// Only root rows are ticked or unticked by membership in CheckCodeInfos; no rows are
			// added or removed, and the list must be set.
			foreach (ProductSwitchNewPosiInfo item in Infos)
			{
				//不在勾选证券中则取消选中，否则选中
				if (checkCodes.FirstOrDefault(p => p.CodeNo == item.Stock_Code_No) == null)
				{
					item.IsSelected = false;
				}
				else
				{
					item.IsSelected = true;
				}
			}
		}


		/// <summary>
		/// 加载篮子信息
		/// </summary>
		/// <param name="args"></param>
		public void LoadBasketInfo(SwitchProductNewBasketEventArg args)
		{
			// A null basket in the event keeps the basket loaded before. With nothing shown the
			// user is alerted and nothing changes.
			if (args.BasketInfo != null)
			{
				BasketInfo = args.BasketInfo;
			}

			if (Infos == null || Infos.Count() == 0)
			{
				Alert("请选择相应产品！");
				return;
			}

			if (Dimension.Qty_type == 1)
			{
				// Each account has a basket root and a non-basket root, so the Contains check
				// keeps one entry per account.
				List<AccountInfoViewModel> accounts = new List<AccountInfoViewModel>();
				//遍历查询出产品
				foreach (ProductSwitchNewPosiInfo infoItem in Infos)
				{
					if (!accounts.Contains(infoItem.AccountInfo))
					{
						accounts.Add(infoItem.AccountInfo);
					}
				}
				//加载数据
				tempList = new ObservableCollection<ProductSwitchNewPosiInfo>();
				foreach (AccountInfoViewModel account in accounts)
				{
					// Each call posts its own recalculation, one per account.
					GetBasketPosiInfo(account);
				}
				Infos = new ObservableCollection<ProductSwitchNewPosiInfo>(tempList);
			}
		}

		/// <summary>
		/// 加载篮子中的数据
		/// </summary>
		/// <param name="account"></param>
		public void GetBasketPosiInfo(AccountInfoViewModel account)
		{
			// Builds two roots for one account: a basket root and a non-basket root named after
			// the product. Holdings are limited to StockType 1, ExchangeNo up to 4, InvestType 1
			// and nonzero current and available quantity. With no earlier rows for the account
			// both roots are built fresh; otherwise the earlier roots are reused and reconciled
			// with the basket. Then basket children are ticked by exchange trading day, non-basket
			// children are unticked and a recalculation is posted.
			List<BasketComponent> basketCodes = BasketInfo.GetComs();

			IList<ProductPosiData> datas =
				DC.ProductPosiDC.Ins.FindAll(p => p.ProductNo == account.Product_No && p.Code != null && p.Code.CodeInfo.StockType == 1 && p.Code.CodeInfo.ExchangeNo <= 4
					&& p.InvestType == 1 && p.CurQty != 0 && p.CommAvailableQty != 0);

			//组合本地数据和篮子数据
			ObservableCollection<ProductSwitchNewPosiInfo> subitems = new ObservableCollection<ProductSwitchNewPosiInfo>();
			if (Infos == null || Infos.Count() == 0)
			{
				subitems = null;
			}
			else
			{
				// Collects this account's earlier roots from Infos by reference to the AccountInfo
				// object.
				subitems = new ObservableCollection<ProductSwitchNewPosiInfo>(Infos.Where(p => p.AccountInfo == account));
			}
			if (subitems == null || !subitems.FirstOrDefault().IsHaveNotBasket)
			{
				//第一行
				ProductSwitchNewPosiInfo parentItem = new ProductSwitchNewPosiInfo(account, Dimension);
				parentItem.IsBasket = true;
				// IsHaveNotBasket on both roots is what CalcNotBasketPosiInfo and DoCopyProduct
				// use to recognise this two-root layout.
				parentItem.IsHaveNotBasket = true;
				parentItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
				parentItem.SubItems = new ObservableCollection<ProductSwitchNewPosiInfo>();
				//第二行
				ProductSwitchNewPosiInfo otherParentItem = new ProductSwitchNewPosiInfo(account, Dimension);
				otherParentItem.Stock_Name = account.Product_Name + "-非篮子持仓";
				otherParentItem.IsBasket = false;
				otherParentItem.IsHaveNotBasket = true;
				// The non-basket root and its children are built with IsShowSelect false.
				otherParentItem.IsShowSelect = false;
				otherParentItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
				otherParentItem.SubItems = new ObservableCollection<ProductSwitchNewPosiInfo>();
				foreach (ProductPosiData posiItem in datas)
				{
					// A holding whose code number is not a basket component goes under the
					// non-basket root; otherwise it goes under the basket root, ticked.
					if (basketCodes.FirstOrDefault(p => p.StockCodeNo == posiItem.codeNo) == null)
					{
						//可用不为0的证券
						if (posiItem.CommAvailableQty != 0)
						{
							ProductSwitchNewPosiInfo subItem = new ProductSwitchNewPosiInfo(posiItem, account);
							//没有在篮子中， 第一行+ 第二行
							otherParentItem.IsHaveNotBasket = true;
							subItem.IsShowSelect = false;
							subItem.IsBasket = false;
							subItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
							subItem.ParentNode = otherParentItem;
							otherParentItem.SubItems.Add(subItem);
						}
					}
					else
					{

						ProductSwitchNewPosiInfo subItem = new ProductSwitchNewPosiInfo(posiItem, account);
						subItem.ParentNode = parentItem;
						//先设置否，然后再调整为是
						subItem.NotifyAllCheck = false;
						subItem.IsSelected = true;
						subItem.NotifyAllCheck = true;
						//是否在篮子中， 第一行有
						subItem.IsBasket = true;

						subItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
						subItem.IsHaveNotBasket = true;

						parentItem.SubItems.Add(subItem);
					}
				}

				// Basket components with no holding also become ticked basket rows if the code is
				// unknown or of StockType 1; components of other stock types are left out.
				foreach (BasketComponent basketItem in basketCodes)
				{
					//获取产品
					CodeData code = DC.CodeDC.Ins.FastFindFirst(basketItem.StockCodeNo);
					//是股票就继续
					if (code == null || code.CodeInfo.StockType == 1)
					{
						if (datas.FirstOrDefault(p => p.codeNo == basketItem.StockCodeNo) == null)
						{
							//篮子有券商没有
							ProductSwitchNewPosiInfo subItem = new ProductSwitchNewPosiInfo(basketItem.StockCodeNo, account);
							subItem.ParentNode = parentItem;
							//先设置否，然后再调整为是
							subItem.NotifyAllCheck = false;
							subItem.IsSelected = true;
							subItem.NotifyAllCheck = true;
							//是否在篮子中， 第一行有
							subItem.IsBasket = true;
							subItem.IsHaveNotBasket = true;
							subItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
							parentItem.SubItems.Add(subItem);
						}
					}
				}
				// Both roots are appended; other methods find them by account plus IsBasket, not
				// by position.
				tempList.Add(parentItem);
				tempList.Add(otherParentItem);
			}
			else
			{
				// Reuse branch, which expects both earlier roots to exist. Earlier basket children
				// are kept only if IsCreateList is set. Children with a holding but zero
				// CalcQtyBefore move to the non-basket root with Qty cleared, and the rest are
				// dropped. Each basket component is then moved back from the non-basket root if it
				// is there, or created new.
				ProductSwitchNewPosiInfo parentItem = subitems.FirstOrDefault(p => p.IsBasket);
				ProductSwitchNewPosiInfo otherParentItem = subitems.FirstOrDefault(p => !p.IsBasket);
				ObservableCollection<ProductSwitchNewPosiInfo> newinfos = new ObservableCollection<ProductSwitchNewPosiInfo>();
				//清除不符合的持仓数据
				if (parentItem.SubItems != null)
				{
					foreach (ProductSwitchNewPosiInfo subItem in parentItem.SubItems)
					{
						//生成过清单的证券保留
						if (subItem.IsCreateList)
						{
							newinfos.Add(subItem);
						}
						else if (subItem.Posi_Qty_Before != 0 && subItem.CalcQtyBefore == 0)
						{
							//移到非篮子中
							subItem.IsBasket = false;
							subItem.IsShowSelect = false;
							subItem.CalcQty = subItem.Qty = 0;
							subItem.ParentNode = otherParentItem;
							otherParentItem.SubItems.Add(subItem);
						}
					}
				}

				// The basket root gets only the children that produced lists; the others were
				// either moved or dropped above.
				parentItem.SubItems = new ObservableCollection<ProductSwitchNewPosiInfo>(newinfos);
				//添加篮子中有，但是没有显示的证券（新的）
				foreach (BasketComponent basketItem in basketCodes)
				{
					ProductSwitchNewPosiInfo item = otherParentItem.SubItems.FirstOrDefault(p => p.Stock_Code_No == basketItem.StockCodeNo);
					//如果有这条证券，则从非篮子中删除
					if (item != null)
					{
						// Removed from the non-basket root even when the basket root already has
						// the code, so a code never shows under both roots.
						otherParentItem.SubItems.Remove(item);
					}

					if (parentItem.SubItems.FirstOrDefault(p => p.Stock_Code_No == basketItem.StockCodeNo) == null)
					{
						//如果该证券在非篮子里面出现过，则从非篮子中挪过来
						if (item != null)
						{
							item.IsShowSelect = true;
							item.IsBasket = true;
							item.IsHaveNotBasket = true;
							item.ParentNode = parentItem;
							item.SelectChangedHandler += AccountNode_SelectChangedHandler;
							parentItem.SubItems.Add(item);
						}
						else
						{
							ProductSwitchNewPosiInfo subItem = new ProductSwitchNewPosiInfo(basketItem.StockCodeNo, account);
							subItem.ParentNode = parentItem;
							subItem.IsBasket = true;
							subItem.IsHaveNotBasket = true;
							subItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
							parentItem.SubItems.Add(subItem);
						}

					}
				}
				tempList.Add(parentItem);
				tempList.Add(otherParentItem);
			}
			// Records whether any basket row was unticked because its exchange is closed, so one
			// alert can follow the loop.
			bool IsShowExchTradeDateTips = false;
			foreach (ProductSwitchNewPosiInfo items in tempList)
			{
				foreach (ProductSwitchNewPosiInfo item in items.SubItems.Where(p => p.IsBasket))
				{
					// Same rule as in CalcNotBasketPosiInfo: both days closed unticks exchanges 3
					// and 4; otherwise only the one closed exchange is unticked. Every other
					// basket row is ticked.
					if (!ConfigCenter.Instance.isTradeDate(3) && !ConfigCenter.Instance.isTradeDate(4))
					{
						if (item.Exchange_No == 3 || item.Exchange_No == 4)
						{
							IsShowExchTradeDateTips = true;
							item.NotifyAllCheck = false;
							item.IsSelected = false;
							item.NotifyAllCheck = true;
						}
						else
						{
							item.NotifyAllCheck = false;
							item.IsSelected = true;
							item.NotifyAllCheck = true;
						}
					}
					else if (!ConfigCenter.Instance.isTradeDate(3))
					{
						if (item.Exchange_No == 3)
						{
							IsShowExchTradeDateTips = true;
							item.NotifyAllCheck = false;
							item.IsSelected = false;
							item.NotifyAllCheck = true;
						}
						else
						{
							item.NotifyAllCheck = false;
							item.IsSelected = true;
							item.NotifyAllCheck = true;
						}

					}
					else if (!ConfigCenter.Instance.isTradeDate(4))
					{
						if (item.Exchange_No == 4)
						{
							IsShowExchTradeDateTips = true;
							item.NotifyAllCheck = false;
							item.IsSelected = false;
							item.NotifyAllCheck = true;
						}
						else
						{
							item.NotifyAllCheck = false;
							item.IsSelected = true;
							item.NotifyAllCheck = true;
						}
					}
					else
					{
						item.NotifyAllCheck = false;
						item.IsSelected = true;
						item.NotifyAllCheck = true;
					}
				}
				//第二行不领取
				foreach (ProductSwitchNewPosiInfo item in items.SubItems.Where(p => !p.IsBasket))
				{
					// Non-basket children are always unticked, whatever their exchange.
					item.NotifyAllCheck = false;
					item.IsSelected = false;
					item.NotifyAllCheck = true;
				}
			}
			// The alert text is chosen by the same date tests, and only one alert is shown however
			// many rows were unticked.
			if (IsShowExchTradeDateTips)
			{
				if (!ConfigCenter.Instance.isTradeDate(3) && !ConfigCenter.Instance.isTradeDate(4))
				{
					Alert("非港股通交易日，无法下达港股通调仓指令！");

				}
				else if (!ConfigCenter.Instance.isTradeDate(3))
				{
					Alert("非沪股通交易日，无法下达港股通调仓指令！");
				}
				else
				{
					Alert("非深股通交易日，无法下达港股通调仓指令！");
				}
				
			}
			// Posts the recalculation after the rebuild; LoadBasketInfo's loop therefore posts one
			// per account.
			DoCalcQty(1);
		}
		#endregion

		#region 复制



		/// <summary>
		/// 根据参数中的复制产品信息载入产品持仓信息
		/// </summary>
		public void DoCopyProduct()
		{
			//获取清单交易设置参数
			ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
			//获取复制产品减去持仓
			tempList = new ObservableCollection<ProductSwitchNewPosiInfo>(Infos);
			// Copies the base product's planned changes onto each product in
			// param.CopyProductInfos. A buy or sell list must already exist for the base product,
			// or the user is alerted and nothing changes. The base root is the product's only root
			// in SharesDimension 2, or its basket root in SharesDimension 1. Afterwards Infos is
			// rebuilt from tempList, results are saved and the list rows are published again.
			AccountInfoViewModel baseProduct = param.ProductInfo;
			//查询是否生成过清单
			ProductSwitchNewListModel listModel = param.BuyList.FirstOrDefault(p => p.AccountInfo.Product_No == baseProduct.Product_No);
			ProductSwitchNewListModel listModel1 = param.SellList.FirstOrDefault(p => p.AccountInfo.Product_No == baseProduct.Product_No);
			//判断是否生成过清单
			if (listModel == null && listModel1 == null)
			{
				Alert("请生成清单后进行复制操作！");
				return;
			}
			//获取基础产品
			ProductSwitchNewPosiInfo baseTempPosi = new ProductSwitchNewPosiInfo();
			//判断是否复制非篮子证券
			bool IsNotBasketCopy = false;
			if (param.SharesDimension == 2 && param.AccountDimension.Qty_type == 1)
			{
				baseTempPosi = Infos.FirstOrDefault(p => p.AccountInfo.Product_No == baseProduct.Product_No);
			}
			else if (param.SharesDimension == 1 && param.AccountDimension.Qty_type == 1)
			{
				//复制非篮子
				//篮子部分
				baseTempPosi = Infos.FirstOrDefault(p => p.AccountInfo.Product_No == baseProduct.Product_No && p.IsBasket);
				//非篮子部分
				ProductSwitchNewPosiInfo baseNotBasketTempPosi = Infos.FirstOrDefault(p => p.AccountInfo.Product_No == baseProduct.Product_No && !p.IsBasket);
				//判断是否是生成过清单，生成过清单的话（非篮子生成后数量为0） 就不复制， 没有生成复制
				if (baseNotBasketTempPosi != null && baseNotBasketTempPosi.SubItems != null)
				{
					foreach (ProductSwitchNewPosiInfo item in baseNotBasketTempPosi.SubItems)
					{
						// IsNotBasketCopy ends true only if every non-basket child has
						// CalcQtyBefore equal to minus its holding, e.g. holdings 200 and 300 with
						// CalcQtyBefore -200 and -300. The first mismatch sets it false and stops.
						// With no non-basket children it stays false.
						if (item.CalcQtyBefore * -1 == item.Posi_Qty_Before)
						{
							IsNotBasketCopy = true;
						}
						else
						{
							IsNotBasketCopy = false;
							break;
						}
					}
				}
			}
			//循环按照参数中的产品信息加载
			if (baseTempPosi != null)
			{
				
				// A snapshot of the base children is shared by every target, and each target is
				// taken from the first ID of its selector entry.
				ObservableCollection<ProductSwitchNewPosiInfo> infos = new ObservableCollection<ProductSwitchNewPosiInfo>(baseTempPosi.SubItems);
				foreach (MultiCbxBaseData copyChangeProductInfo in param.CopyProductInfos)
				{
					//载入指定的产品
					CopyList(copyChangeProductInfo.IDs.FirstOrDefault(), param, infos, IsNotBasketCopy);
				}
			}
			//调整非篮子证券的信息
			if (param.SharesDimension == 1)
			{
				// Runs before Infos is replaced below, so it works on the rows that were shown
				// before the copy.
				CalcNotBasketPosiInfo();
			}
			Infos = new ObservableCollection<ProductSwitchNewPosiInfo>(tempList);

			//更新持仓明细,清空之前生成的清单
			DoSaveResult(param);
			//重新计算
			ObservableCollection<ProductSwitchNewPosiInfo> listInfos = new ObservableCollection<ProductSwitchNewPosiInfo>(Infos);

			//只有二维需要重载证券，一维不需要
			if (param.AccountDimension.Qty_type == 1 && param.SharesDimension == 2)
			{
				// In SharesDimension 2 only the copied targets' roots are published; the base
				// product's root is left out of the list data.
				listInfos = new ObservableCollection<ProductSwitchNewPosiInfo>();
				if (baseTempPosi != null)
				{
					foreach (MultiCbxBaseData copyChangeProductInfo in param.CopyProductInfos)
					{
						ProductSwitchNewPosiInfo tempInfoItem = Infos.FirstOrDefault(p => p.AccountInfo.Product_No == copyChangeProductInfo.IDs.FirstOrDefault());
						if (tempInfoItem != null)
						{
							listInfos.Add(tempInfoItem);
						}
					}
				}
			}
			// Subscribers get the new rows as list data and regenerate the buy and sell lists from
			// them.
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListEventArg>>().Publish(new SwitchProductNewListEventArg
			{
				ListInfos = listInfos
			});
		}

		/// <summary>
		/// 载入
		/// </summary>
		/// <param name="pdNo">产品代码</param>
		/// <param name="param">清单交易设置参数</param>
		/// <param name="subitems">产品明细信息</param>
		/// <param name="isclearNotBasketInfo">是否清除非篮子证券</param>
		public void CopyList(int pdNo, ProductSwitchNewParam param, ObservableCollection<ProductSwitchNewPosiInfo> subitems, bool isclearNotBasketInfo)
		{
			//获取产品下的持仓数据
			IList<ProductPosiData> datas = DC.ProductPosiDC.Ins.FindAll(p => p.ProductNo == pdNo && p.Code != null && p.Code.CodeInfo.StockType == 1 && p.Code.CodeInfo.ExchangeNo <= 4
				&& p.InvestType == 1 && p.CurQty != 0 && p.CommAvailableQty != 0);
			//获取临时数据中产品的信息，将其删除
			ObservableCollection<ProductSwitchNewPosiInfo> infos = new ObservableCollection<ProductSwitchNewPosiInfo>(tempList.Where(p => p.AccountInfo.Product_No == pdNo));
			// Replaces the target product's rows. Its roots are removed from tempList, an account
			// view model is rebuilt from the first shown AccountData with that product number, and
			// rows are then built by dimension. New rows are added only if Model.CopyQtyCheck
			// accepts them.
			if (infos != null && infos.Count() != 0)
			{
				foreach (ProductSwitchNewPosiInfo info in infos)
				{
					tempList.Remove(info);
				}
			}
			//获取产品信息
			AccountData account1 = DC.AccountDC.Ins.AllData().FirstOrDefault(p => p.IsShow && p.Product.No == pdNo);
			// The account view model is filled field by field from AccountData, so the copied rows
			// get a new instance and not one shared with other roots.
			AccountInfoViewModel account = new AccountInfoViewModel();
			account.Exch_group_No = account1.ExchGroup.No;
			account.ExchGroupName = account1.ExchGroup.Name;
			account.Product_Name = account1.Product.Name;
			account.Product_No = account1.Product.No;
			account.AssetAccoName = account1.AssetAccount.Name;
			account.AssetAccoNo = account1.AssetAccount.No;

			//按照产品的数据加载持仓信息
			if (param.SharesDimension == 1 && param.AccountDimension.Qty_type == 1)
			{
				//第一行
				ProductSwitchNewPosiInfo parentItem = new ProductSwitchNewPosiInfo(account, Dimension);
				parentItem.IsBasket = true;
				parentItem.IsHaveNotBasket = true;
				parentItem.IsSelected = true;
				parentItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
				parentItem.SubItems = new ObservableCollection<ProductSwitchNewPosiInfo>();
				//第二行
				ProductSwitchNewPosiInfo otherParentItem = new ProductSwitchNewPosiInfo(account, Dimension);
				otherParentItem.Stock_Name = account.Product_Name + "-非篮子持仓";
				otherParentItem.IsBasket = false;
				otherParentItem.IsHaveNotBasket = true;
				otherParentItem.IsShowSelect = false;
				otherParentItem.IsSelected = true;
				otherParentItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
				otherParentItem.SubItems = new ObservableCollection<ProductSwitchNewPosiInfo>();
				//循环持仓数据
				foreach (ProductPosiData posiItem in datas)
				{
					//获取篮子中的证券
					ProductSwitchNewPosiInfo putItem = subitems.FirstOrDefault(p => p.Stock_Code_No == posiItem.codeNo);
					// Holdings whose code is not among the base's basket children go to the
					// non-basket root. If the base product's non-basket root has the same code,
					// the quantity comes from CalcBaseInfoQty and the row is a sell. Otherwise,
					// when the base's non-basket holdings were all fully sold, this holding is
					// fully sold too at last price.
					if (putItem == null)
					{
						//获取复制过来的产品（买的方式和卖的方式）
						ProductSwitchNewPosiInfo baseInfoItem = Infos.FirstOrDefault(
							p => p.AccountInfo.Product_No == param.ProductInfo.Product_No && !p.IsBasket);
						//第二行
						ProductSwitchNewPosiInfo subItem = new ProductSwitchNewPosiInfo(posiItem, account);
						otherParentItem.IsHaveNotBasket = true;
						subItem.IsShowSelect = false;
						subItem.IsHaveNotBasket = true;
						subItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
						subItem.ParentNode = otherParentItem;
						subItem.IsBasket = false;
						otherParentItem.SubItems.Add(subItem);
						if (baseInfoItem != null)
						{
							ProductSwitchNewPosiInfo info = baseInfoItem.SubItems.FirstOrDefault(p => p.Stock_Code_No == posiItem.codeNo);
							if (info != null)
							{
								double calcQty = 0;
								subItem.CalcPrice = info.CalcPrice;
								//计算篮子
								calcQty = CalcBaseInfoQty(info, subItem);
								// Dir is forced to sell here whatever the sign of the scaled
								// quantity.
								subItem.Dir = 2;
								subItem.CalcQty = subItem.Qty = calcQty;
							}
							else
							{
								//是否清除非篮子证券
								if (isclearNotBasketInfo)
								{
									subItem.CalcPrice = subItem.Last_Price;
									subItem.Dir = 2;
									subItem.CalcQty = subItem.Qty = subItem.Posi_Qty_Before * -1;
								}
							}
						}
					}
					else
					{
						//第一行
						ProductSwitchNewPosiInfo subItem = new ProductSwitchNewPosiInfo(posiItem, account);
						subItem.ParentNode = parentItem;
						subItem.IsSelected = true;
						subItem.IsBasket = true;
						subItem.IsHaveNotBasket = true;
						// Held basket codes take a quantity scaled from the base row. A negative
						// result means sell (2); zero or positive means buy (1).
						double calcQty = 0;
						//计算篮子
						if (putItem != null)
						{
							calcQty = CalcBaseInfoQty(putItem, subItem);
						}
						//值数
						if (calcQty < 0)
						{
							subItem.Dir = 2;
						}
						else
						{
							subItem.Dir = 1;
						}

						subItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
						//价格直接复制篮子的价格
						if (putItem != null)
						{
							subItem.CalcPrice = putItem.CalcPrice;
						}
						else
						{
							//否则重新计算价格
							subItem.CalcPrice = DC.QuotationDC.Instance.GetLastPrice(posiItem.Code.CodeInfo.ExchangeNo, posiItem.Code.CodeInfo.StockCode, 5000);
						}
						subItem.CalcQty = subItem.Qty = calcQty;
						//载入篮子中的数值
						parentItem.SubItems.Add(subItem);
					}
				}

				// Base basket children that the target does not hold become new ticked rows, with
				// the base row's price and a scaled quantity.
				foreach (ProductSwitchNewPosiInfo basketItem in subitems)
				{
					//获取证券
					CodeData code = DC.CodeDC.Ins.FastFindFirst(basketItem.Stock_Code_No);
					//是股票就继续
					if (code == null || code.CodeInfo.StockType == 1)
					{
						if (datas.FirstOrDefault(p => p.codeNo == basketItem.Stock_Code_No) == null)
						{
							ProductSwitchNewPosiInfo subItem = new ProductSwitchNewPosiInfo(basketItem.Stock_Code_No, account);
							subItem.ParentNode = parentItem;
							subItem.IsSelected = true;
							subItem.IsBasket = true;
							subItem.IsHaveNotBasket = true;
							//计算数值，方向
							double calcQty = CalcBaseInfoQty(basketItem, subItem);
							//值数
							if (calcQty < 0)
							{
								subItem.Dir = 2;
							}
							else
							{
								subItem.Dir = 1;
							}
							subItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
							//复制篮子的计算价
							subItem.CalcPrice = basketItem.CalcPrice;
							subItem.CalcQty = subItem.Qty = calcQty;
							//载入篮子中的数值
							parentItem.SubItems.Add(subItem);
						}
					}

				}

				//载入产品持仓
				int i = Model.CopyQtyCheck(parentItem, param);
				// Per the alerts, CopyQtyCheck returns 0 when available holdings are short and 1
				// when cash is short; any other value adds both roots. On failure neither root is
				// added, and the target's earlier rows were already removed above.
				if (i == 0)
				{
					Alert("复制的产品持仓可用不足，不能复制！");
				}
				else if (i == 1)
				{
					Alert("复制的产品可用资金不足，不能复制！");
				}
				else
				{
					tempList.Add(parentItem);
					tempList.Add(otherParentItem);
				}

			}



			// The target's earlier rows were removed above, so the lookup finds none and holdings
			// are always reloaded through GetChangeStockInfo. Each base child that is of StockType
			// 1 or an unknown code then updates the matching target child, or creates an unticked
			// one, with quantity from CalcBaseInfoQty and the base's price.
			if (param.SharesDimension == 2 && param.AccountDimension.Qty_type == 1)
			{
				//获取是否在界面上有该产品信息
				ProductSwitchNewPosiInfo parentItem = tempList.FirstOrDefault(p => p.AccountInfo.Product_No == account.Product_No);
				//没有意味着该产品丢掉了一些个券
				if (parentItem == null)
				{
					//获取该产品对应的持仓
					GetChangeStockInfo(account);
				}
				parentItem = tempList.FirstOrDefault(p => p.AccountInfo.Product_No == account.Product_No);

				//循环遍历清单中的数据
				foreach (ProductSwitchNewPosiInfo subitem in subitems)
				{
					//获取证券
					CodeData code = DC.CodeDC.Ins.FastFindFirst(subitem.Stock_Code_No);
					//是股票就继续
					if (code == null || code.CodeInfo.StockType == 1)
					{
						//尝试获取一级中的相应证券信息
						ProductSwitchNewPosiInfo putItem = parentItem.SubItems.FirstOrDefault(p => p.Stock_Code_No == subitem.Stock_Code_No);
						if (putItem == null)
						{
							ProductSwitchNewPosiInfo subItem = new ProductSwitchNewPosiInfo(subitem.Stock_Code_No, account);
							subItem.ParentNode = parentItem;
							subItem.IsSelected = false;
							//计算数值，方向
							double calcQty = CalcBaseInfoQty(subitem, subItem);
							//值数
							if (calcQty < 0)
							{
								subItem.Dir = 2;
							}
							else
							{
								subItem.Dir = 1;
							}
							subItem.SelectChangedHandler += AccountNode_SelectChangedHandler;
							subItem.ChangedDistributeRatioHandler += DistributeRationChange_ChangedDistributeRatioHandler;
							//复制篮子的计算价
							subItem.CalcPrice = subitem.CalcPrice;
							subItem.CalcQty = subItem.Qty = calcQty;
							//载入篮子中的数值
							parentItem.SubItems.Add(subItem);
						}
						else
						{
							//计算数值，方向
							double calcQty = CalcBaseInfoQty(subitem, putItem);
							//值数
							if (calcQty < 0)
							{
								putItem.Dir = 2;
							}
							else
							{
								putItem.Dir = 1;
							}
							//复制篮子的计算价
							putItem.CalcPrice = subitem.CalcPrice;
							putItem.CalcQty = putItem.Qty = calcQty;
						}
					}
				}

				// On failure the rebuilt root is removed; on success it stays in tempList, where
				// GetChangeStockInfo put it.
				int i = Model.CopyQtyCheck(parentItem, param);
				if (i == 0)
				{
					Alert("复制的产品持仓可用不足，不能复制！");
					tempList.Remove(parentItem);
				}
				else if (i == 1)
				{
					Alert("复制的产品可用资金不足，不能复制！");
					tempList.Remove(parentItem);
				}
			}


		}

		/// <summary>
		/// 计算复制来的持仓的价格或者数量
		/// </summary>
		public double CalcBaseInfoQty(ProductSwitchNewPosiInfo baseInfoItem, ProductSwitchNewPosiInfo newInfoItem)
		{

			// Scales a base row to a target by share of NAV. The base's post-change quantity times
			// price over base NAV gives a percentage rounded to 3 places, and the target needs
			// that percentage of its own NAV, minus what it holds. Example: base holding 1000,
			// CalcQtyBefore 200, price 10, NAV 120000 give 10; a target with NAV 60000 needs 600,
			// and a holding of 100 leaves 500. Other dimension pairs return 0.
			double calcQty = 0;
			//篮子中的价格
			double calcBaseInfoPrice = baseInfoItem.CalcPrice;
			//如果篮子中的价格为0，则用最新价代替
			if (calcBaseInfoPrice == 0)
			{
				// The price falls back in order: the base's CalcPrice, then its Last_Price, then a
				// quotation lookup.
				calcBaseInfoPrice = baseInfoItem.Last_Price;
			}
			//实际价格调整
			if (calcBaseInfoPrice == 0)
			{
				calcBaseInfoPrice = DC.QuotationDC.Instance.GetLastPrice(baseInfoItem.Exchange_No, baseInfoItem.Stock_Code, 5000);
			}

			//篮子的基金份额
			double tradeAmt1 = Math.Round((baseInfoItem.CalcQtyBefore + baseInfoItem.Posi_Qty_Before) * calcBaseInfoPrice / baseInfoItem.Product_Nav * 100, 3);
			//获取清单交易设置参数
			ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
			if (param.SharesDimension == 1 && param.AccountDimension.Qty_type == 1)
			{
				// A basket target uses the NAV formula. A non-basket target is fully sold (minus
				// its holding) when the base's own change has a positive value, and gets 0
				// otherwise.
				if (newInfoItem.IsBasket)
				{
					calcQty = tradeAmt1 / 100 * newInfoItem.Product_Nav / calcBaseInfoPrice - newInfoItem.Posi_Qty_Before;
				}
				else
				{
					
					tradeAmt1 = Math.Round(Math.Abs(baseInfoItem.CalcQtyBefore) * calcBaseInfoPrice / baseInfoItem.Product_Nav * 100, 3);
					if (tradeAmt1 > 0)
					{
						calcQty = newInfoItem.Posi_Qty_Before * -1;
					}
				}
			}
			else if (param.SharesDimension == 2 && param.AccountDimension.Qty_type == 1)
			{
				// SharesDimension 2 applies the NAV formula to every target row, basket or not.
				calcQty = tradeAmt1 / 100 * newInfoItem.Product_Nav / calcBaseInfoPrice - newInfoItem.Posi_Qty_Before;
			}
			return calcQty;
		}
		#endregion

		#region 根据买卖清单变化持仓

		public void InfoChangePosi(SwitchProductListAbsQtyChangeEventArg args)
		{
			// Writes one edited list line back to the tree. Matching children get CalcQtyBefore
			// set to AbsQty, signed by Command_Dir (AbsQty 300 on a sell gives -300), and both Qty
			// and CalcQty are cleared. Accounts are matched by reference. Under TARGET, basket
			// codes are skipped for Qty_type 1 and SharesDimension 1, and every row is skipped for
			// Qty_type 3.
			ProductSwitchNewListModel infoList = args.Info;
			//获取参数
			ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
			if (param.AccountDimension.Qty_type == 1 && param.SharesDimension == 1)
			{
				var tempParent = Infos.Where(p => p.AccountInfo == infoList.AccountInfo);
				// Basket membership here comes from the parameters' basket, not from the
				// BasketInfo field.
				IList<BasketComponent> basketList = param.BasketInfo.GetComs();
				foreach (ProductSwitchNewPosiInfo item in tempParent)
				{
					foreach (ProductSwitchNewPosiInfo children in item.SubItems)
					{
						if (children.Stock_Code_No == infoList.Stock_Code_No)
						{

							//编辑篮子 需要更新数据  1、更新方向 2、最新持仓 3、末笔积累
							//目标方向下篮子证券的持仓不变化
							if (param.Dir != Direction.TARGET || basketList.FirstOrDefault(p => p.StockCodeNo == infoList.Stock_Code_No) == null)
							{
								children.CalcQty = 0;
								if (infoList.Command_Dir == Direction.SELL)
								{
									children.CalcQtyBefore = infoList.AbsQty * -1;
								}
								else
								{
									children.CalcQtyBefore = infoList.AbsQty;
								}
								children.Qty = 0;
							}
						}
					}
				}
			}
			else if (param.AccountDimension.Qty_type == 1 && param.SharesDimension == 2)
			{
				var tempParent = Infos.Where(p => p.AccountInfo == infoList.AccountInfo);
				foreach (ProductSwitchNewPosiInfo item in tempParent)
				{
					foreach (ProductSwitchNewPosiInfo children in item.SubItems)
					{
						if (children.Stock_Code_No == infoList.Stock_Code_No)
						{
							children.CalcQty = 0;
							if (infoList.Command_Dir == Direction.SELL)
							{
								children.CalcQtyBefore = infoList.AbsQty * -1;
							}
							else
							{
								children.CalcQtyBefore = infoList.AbsQty;
							}
							children.Qty = 0;
						}
					}
				}
			}
			else if (param.AccountDimension.Qty_type == 3)
			{
				//获取上证信息下该证券的增减情况
				ProductSwitchNewPosiInfo tempParent = Infos.Where(p => p.Stock_Code_No == infoList.Stock_Code_No).FirstOrDefault();
				//循环上证信息下的数据，如果有数据
				if (tempParent != null && tempParent.SubItems != null)
				{
					// Qty_type 3 roots are securities, so the line's account is looked up among
					// that security's children.
					foreach (ProductSwitchNewPosiInfo children in tempParent.SubItems)
					{
						if (children.AccountInfo == infoList.AccountInfo)
						{
							//非意向方向
							if (param.Dir != Direction.TARGET)
							{
								children.CalcQty = 0;
								if (infoList.Command_Dir == Direction.SELL)
								{
									children.CalcQtyBefore = infoList.AbsQty * -1;
								}
								else
								{
									children.CalcQtyBefore = infoList.AbsQty;
								}
								children.Qty = 0;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 按买卖清单变化调整持仓
		/// </summary>
		/// <param name="args"></param>
		public void ChangePosiByList(SwitchProductNewListChangePosiEventArg args)
		{
			//获取参数
			ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
			// Both lists are replaced with copies, and an absent or empty input becomes an empty
			// list, so later loops over them never see null. The tree is then reconciled by
			// dimension, copied from tempList into Infos, optionally saved and recalculated.
			BuyListInfos = new ObservableCollection<ProductSwitchNewListModel>();
			if (args.BuyListInfos != null && args.BuyListInfos.Count() != 0)
			{
				BuyListInfos = new ObservableCollection<ProductSwitchNewListModel>(args.BuyListInfos);
			}
			SellListInfos = new ObservableCollection<ProductSwitchNewListModel>();
			if (args.SellListInfos != null && args.SellListInfos.Count() != 0)
			{
				SellListInfos = new ObservableCollection<ProductSwitchNewListModel>(args.SellListInfos);
			}
			//获取调仓方向
			int dir = ProductSwitchParamNewCenter.GetInstance().GetParam().Dir;
			// Stays null when no basket is loaded; the checks below treat that as "not in basket".
			List<BasketComponent> basketCodes = null;
			if (BasketInfo != null)
			{
				basketCodes = BasketInfo.GetComs();
			}
			// Each tempList root is reconciled twice, once against the buy list and once against
			// the sell list.
			if (param.AccountDimension.Qty_type == 3)
			{
				//使用临时数据，调仓到持仓里面
				foreach (ProductSwitchNewPosiInfo tempinfo in tempList)
				{
					ProductSwitchNewPosiInfo info = Infos.FirstOrDefault(p => p.Stock_Code_No == tempinfo.Stock_Code_No);
					//更新买的方向
					UpdateStockPosiInfo(tempinfo, info, 1, param);
					UpdateStockPosiInfo(tempinfo, info, 2, param);
				}
			}
			else if (param.AccountDimension.Qty_type == 1 && param.SharesDimension == 1)
			{
				// Pairs each shown root with the tempList root of the same account and IsBasket,
				// so tempList must still hold the rows from before the lists were generated.
				foreach (ProductSwitchNewPosiInfo tempinfo in Infos)
				{
					//获取对应关系
					ProductSwitchNewPosiInfo info = tempList.FirstOrDefault(p => p.AccountInfo == tempinfo.AccountInfo && p.IsBasket == tempinfo.IsBasket);
					if (info != null)
					{
						//tempinfo是新的信息
						IList<ProductPosiData> posiList =
						DC.ProductPosiDC.Ins.FindAll(p => p.ProductNo == tempinfo.AccountInfo.Product_No && p.Code != null && p.Code.CodeInfo.StockType == 1 && p.Code.CodeInfo.ExchangeNo <= 4
							&& p.InvestType == 1 && p.CurQty != 0 && p.CommAvailableQty != 0);
						//获取清单中的数据
						//买的清单
						List<ProductSwitchNewPosiInfo> buySubItems = new List<ProductSwitchNewPosiInfo>(tempinfo.SubItems.Where(p => p.Posi_Qty_Diff > 0));
						// Children with a positive Posi_Qty_Diff are matched against the buy list.
						foreach (ProductSwitchNewPosiInfo buySubItem in buySubItems)
						{
							ProductSwitchNewPosiInfo item = info.SubItems.FirstOrDefault(p => p.Stock_Code_No == buySubItem.Stock_Code_No);
							ProductSwitchNewListModel buySubPosiInfoItem = null;
							//判断买的清单中是否有款项
							if (BuyListInfos != null && BuyListInfos.Count() != 0)
							{
								//清单中有该产品
								ProductSwitchNewListModel posiInfoItem = BuyListInfos.FirstOrDefault(p => p.AccountInfo == buySubItem.AccountInfo);
								if (posiInfoItem != null)
								{
									buySubPosiInfoItem = posiInfoItem.SubItems.FirstOrDefault(p => p.Stock_Code_No == buySubItem.Stock_Code_No);
								}
							}

							//清单中没有该数据，清除选中状态，最新持仓为0，方向买，价格，发生数量,改成未选择状态
							if (buySubPosiInfoItem == null)
							{
								// No buy line: the row is reset and stops counting as listed. If
								// the code is also outside the basket, it moves to the non-basket
								// root when still held; otherwise it is dropped.
								item.CalcPrice = 0;
								item.CalcQtyBefore = item.CalcQty = 0;
								item.Qty = 0;
								item.IsCreateList = false;
								//没有在篮子中
								List<BasketComponent> baskets = null;
								//获取当前证券是否在篮子中
								if (basketCodes != null && basketCodes.Count() != 0)
								{
									baskets = new List<BasketComponent>(basketCodes.Where(p => p.StockCodeNo == buySubItem.Stock_Code_No));
								}
								if (baskets == null || baskets.Count() == 0)
								{
									//没有在篮子中，判断是否在持仓内持仓内
									var subInfo = posiList.Where(p => p.codeNo == buySubItem.Stock_Code_No);
									//如果在持仓内
									if (subInfo != null && subInfo.Count() != 0)
									{
										item.IsBasket = false;
										item.IsHaveNotBasket = true;
										item.IsShowSelect = false;
										//移到非篮子中
										tempList.FirstOrDefault(p => p.AccountInfo == tempinfo.AccountInfo && !p.IsBasket).SubItems.Add(item);
									}
									//移出篮子
									info.SubItems.Remove(item);
								}
							}
							else//清单中有，
							{
								// A buy line marks the row as listed and sets buy, price and
								// quantity. When the direction parameter is 3 the quantity goes
								// into Qty and CalcQty instead of CalcQtyBefore.
								item.IsCreateList = true;
								item.Dir = 1;
								item.CalcPrice = buySubPosiInfoItem.Price;
								if (dir != 3)
								{
									item.CalcQtyBefore = buySubPosiInfoItem.Qty;
									item.Qty = item.CalcQty = 0;
								}
								else
								{
									item.CalcQtyBefore = 0;
									item.Qty = item.CalcQty = buySubPosiInfoItem.Qty;
								}

								//篮子中有该证券或者该证券生成过清单，但是没有篮子中移走，则要移到篮子中
								if (!item.IsBasket)
								{
									// A listed row that sat under the non-basket root is moved
									// into the basket root and ticked.
									var subInfos = tempList.FirstOrDefault(p => p.AccountInfo == tempinfo.AccountInfo && p.IsBasket).SubItems;
									item.IsBasket = true;
									item.IsShowSelect = true;
									item.IsSelected = true;
									subInfos.Add(item);
									//再从非篮子移除
									tempList.FirstOrDefault(p => p.AccountInfo == tempinfo.AccountInfo && !p.IsBasket).SubItems.Remove(item);
								}
							}
						}

						//卖的清单
						List<ProductSwitchNewPosiInfo> sellSubItems = new List<ProductSwitchNewPosiInfo>(tempinfo.SubItems.Where(p => p.Posi_Qty_Diff < 0 && p.Posi_Qty_Before > 0));
						//卖的方向
						foreach (ProductSwitchNewPosiInfo sellSubItem in sellSubItems)
						{
							// Children with a negative Posi_Qty_Diff and a positive holding are
							// matched against the sell list.
							ProductSwitchNewPosiInfo item = info.SubItems.FirstOrDefault(p => p.Stock_Code_No == sellSubItem.Stock_Code_No);
							//尝试获取清单中的数据
							ProductSwitchNewListModel sellSubPosiInfo = null;
							if (sellListInfos != null && sellListInfos.Count() != 0)
							{
								ProductSwitchNewListModel posiInfoItem = sellListInfos.FirstOrDefault(p => p.AccountInfo == sellSubItem.AccountInfo);
								if (posiInfoItem != null)
								{
									sellSubPosiInfo = posiInfoItem.SubItems.FirstOrDefault(p => p.Stock_Code_No == sellSubItem.Stock_Code_No);
								}

							}

							// No sell line: values are cleared for basket rows, or for any row
							// when non-basket clearing is off, so forced non-basket sells keep
							// their numbers. If the code is outside the basket, a basket row
							// leaves the basket root and moves to the non-basket root when still
							// held.
							if (sellSubPosiInfo == null)
							{
								//是篮子证券或者不清除非篮子
								if (item.IsBasket || !IsClearNotBasket)
								{
									//从清单中移除，没有改数据

									item.CalcPrice = 0;
									item.CalcQtyBefore = item.CalcQty = 0;
									item.Qty = 0;
								}
								item.IsCreateList = false;
								//篮子中是否存在
								List<BasketComponent> baskets = null;
								//获取当前证券是否在篮子中
								if (basketCodes != null && basketCodes.Count() != 0)
								{
									baskets = new List<BasketComponent>(basketCodes.Where(p => p.StockCodeNo == sellSubItem.Stock_Code_No));
								}
								if (baskets == null || baskets.Count() == 0)
								{
									//篮子中没有，判断券商持仓中有没有，如果证券存在，且是篮子证券
									var subInfo = posiList.Where(p => p.codeNo == sellSubItem.Stock_Code_No);
									//产品里面有,且数据在篮子里面移动到非篮子
									if (sellSubItem.IsBasket)
									{
										//篮子中移除该数据
										info.SubItems.Remove(item);
									}
									if (subInfo != null && subInfo.Count() != 0 && sellSubItem.IsBasket)
									{
										//移到非篮子中
										item.IsBasket = false;
										item.IsHaveNotBasket = true;
										item.IsShowSelect = false;
										//篮子移除，非篮子中添加
										tempList.FirstOrDefault(p => p.AccountInfo == tempinfo.AccountInfo && !p.IsBasket).SubItems.Add(item);
									}//如果也不是篮子证券或者产品里面没有，就清除（不用处理，上面已经清空了）
								}

							}
							else//清单中有卖的信息
							{
								// A sell line sets sell, price and quantity with the same
								// direction-3 rule as buys.
								item.IsCreateList = true;
								item.Dir = 2;
								item.CalcPrice = sellSubPosiInfo.Price;
								if (dir != 3)
								{
									item.CalcQtyBefore = sellSubPosiInfo.Qty;
									item.Qty = item.CalcQty = 0;
								}
								else
								{
									item.CalcQtyBefore = 0;
									item.Qty = item.CalcQty = sellSubPosiInfo.Qty;
								}
							}
						}

						// Compared by reference with the base product. Products other than the
						// base that have no buy or sell lines lose both their roots.
						if (tempinfo.AccountInfo != param.ProductInfo)
						{
							//券商持仓里面不存在该产品(有买卖清单)，则清除产品
							ProductSwitchNewListModel sellParent = SellListInfos.FirstOrDefault(p => p.AccountInfo.Product_No == tempinfo.AccountInfo.Product_No);
							ProductSwitchNewListModel buyParent = BuyListInfos.FirstOrDefault(p => p.AccountInfo.Product_No == tempinfo.AccountInfo.Product_No);
							if (sellParent == null && buyParent == null)
							{
								//从临时中移除该数据
								tempList.Remove(info);
								//将非篮子证券信息移除
								ProductSwitchNewPosiInfo info1 = tempList.FirstOrDefault(p => p.AccountInfo == tempinfo.AccountInfo && !p.IsBasket);
								tempList.Remove(info1);
							}
						}
						//买数据处理
						foreach (ProductSwitchNewListModel item in BuyListInfos)
						{
							foreach (ProductSwitchNewListModel newSubItem in item.SubItems)
							{
								// Buy lines for codes that are neither in the basket nor held, and
								// not yet shown, are added as ticked, listed rows under this
								// account's basket root.
								ProductPosiData subInfo = posiList.FirstOrDefault(p => p.codeNo == newSubItem.Stock_Code_No);
								BasketComponent subBasket = basketCodes == null ? null : basketCodes.FirstOrDefault(p => p.StockCodeNo == newSubItem.Stock_Code_No);
								ProductSwitchNewPosiInfo posiItem = tempList.FirstOrDefault(p => p.AccountInfo == tempinfo.AccountInfo && p.IsBasket);
								//当证券不在篮子中，且持仓中不存在该证券，且未添加到所要的持仓中，则添加
								if (posiItem != null && subBasket == null && posiItem.SubItems.FirstOrDefault(p => p.Stock_Code_No == newSubItem.Stock_Code_No) == null&& subInfo==null)
								{
									ProductSwitchNewPosiInfo subItem = new ProductSwitchNewPosiInfo(newSubItem.Stock_Code_No, tempinfo.AccountInfo);
									subItem.ParentNode = posiItem;
									subItem.IsSelected = true;
									subItem.IsBasket = true;
									subItem.IsHaveNotBasket = true;
									subItem.Dir = 1;
									subItem.IsCreateList = true;
									posiItem.SubItems.Add(subItem);
									subItem.CalcPrice = newSubItem.Price;
									subItem.CalcQtyBefore = newSubItem.Qty;
									subItem.Qty = subItem.CalcQty = 0;
								}
							}
						}
					}
				}
			}
			else if (param.AccountDimension.Qty_type == 1 && param.SharesDimension == 2)
			{
				//计算检查数据是否超出范围
				foreach (ProductSwitchNewPosiInfo tempinfo in tempList)
				{
					// Each tempList root is paired with the shown root of the same Product_No and
					// reconciled against both lists.
					ProductSwitchNewPosiInfo cus = Infos.FirstOrDefault(p => p.AccountInfo.Product_No == tempinfo.AccountInfo.Product_No);
					//获取券商持仓中的证券验证和更改信息
					IList<ProductPosiData> posiList = DC.ProductPosiDC.Ins.FindAll(p => p.ProductNo == tempinfo.AccountInfo.Product_No && p.Code != null && p.Code.CodeInfo.StockType == 1 && p.Code.CodeInfo.ExchangeNo <= 4
						&& p.InvestType == 1 && p.CurQty != 0 && p.CommAvailableQty != 0);
					UpdateChangeStockInfo(tempinfo, cus, param);
				}
				//计算检查数据是否超出范围
				foreach (ProductSwitchNewPosiInfo item in Infos)
				{
					// Roots with no children, or whose children's Posi_Qty_Diff sum to zero (e.g.
					// +100 and -100), are dropped unless they belong to the base product.
					if (item.SubItems == null || item.SubItems.Count() == 0 || (item.SubItems != null && item.SubItems.Count() != 0 && item.SubItems.Sum(p => p.Posi_Qty_Diff) == 0))
					{
						if (item.AccountInfo.Product_No != param.ProductInfo.Product_No)
						{
							tempList.Remove(item);
						}
					}
				}
			}

			//设置列表
			Infos = new ObservableCollection<ProductSwitchNewPosiInfo>(tempList);

			// Saving moves the list quantities into the rows and clears Qty, as DoSaveResult
			// describes.
			if (args.IsSaveResult)
			{
				//清空买卖清单
				DoSaveResult(param);
			}
			//重新计算
			DoCalcQty(1);
		}

		/// <summary>
		/// 更新账户持仓信息
		/// </summary>
		/// <param name="info"></param>
		public void UpdateChangeStockInfo(ProductSwitchNewPosiInfo tempinfo, ProductSwitchNewPosiInfo info, ProductSwitchNewParam param)
		{
			//tempinfo是新的信息
			IList<ProductPosiData> posiList =
						DC.ProductPosiDC.Ins.FindAll(p => p.ProductNo == tempinfo.AccountInfo.Product_No && p.Code != null && p.Code.CodeInfo.StockType == 1 && p.Code.CodeInfo.ExchangeNo <= 4
							&& p.InvestType == 1 && p.CurQty != 0 && p.CommAvailableQty != 0);
			//获取新持仓信息
			List<ProductSwitchNewPosiInfo> tempSubItems = new List<ProductSwitchNewPosiInfo>(tempinfo.SubItems);
			//获取买卖的清单信息
			List<ProductSwitchNewListModel> tempList = new List<ProductSwitchNewListModel>(BuyListInfos);
			// Buy and sell models are merged into a local list that hides the tempList property
			// inside this method. For each old child, the product's model whose first line has the
			// child's Dir is used: a line for the code sets direction, price and CalcQtyBefore
			// with Qty cleared. With no such model or line, RemoveChangeItems clears or drops the
			// row.
			tempList.AddRange(SellListInfos);
			//按照当前持仓从清单信息中调整数据信息
			foreach (ProductSwitchNewPosiInfo tempsubItem in tempSubItems)
			{
				//旧持仓，这个持仓可能会被清单中没有，清空
				ProductSwitchNewPosiInfo subItem = info.SubItems.FirstOrDefault(p => p.Stock_Code_No == tempsubItem.Stock_Code_No);
				//尝试获取清单中的数据
				ProductSwitchNewListModel newItem = null;
				if (tempList != null && tempList.Count() != 0)
				{
					//买卖里面是否有该数据
					ProductSwitchNewListModel posiInfo = tempList.FirstOrDefault(p => p.AccountInfo.Product_No == tempsubItem.AccountInfo.Product_No
						&& p.SubItems.FirstOrDefault().Command_Dir == tempsubItem.Dir);
					//尝试取持仓内的数据
					if (posiInfo == null)
					{
						RemoveChangeItems(tempsubItem, subItem, info, posiList, param);
					}
					else
					{
						//获取清单中的证券数据
						newItem = posiInfo.SubItems.FirstOrDefault(p => p.Stock_Code_No == tempsubItem.Stock_Code_No);
						//生成清单中没有该券
						if (newItem == null)
						{
							RemoveChangeItems(tempsubItem, subItem, info, posiList, param);
						}
						else
						{
							//全部调平
							subItem.Dir = newItem.Command_Dir;
							// DistributeRatio is reset to 1 while NotCalc is true, and the flag is
							// cleared straight after.
							subItem.CalcPrice = newItem.Price;
							subItem.CalcQtyBefore = newItem.Qty;
							subItem.CalcQty = subItem.Qty = 0;
							//调平为不计算持仓状态
							subItem.NotCalc = true;
							subItem.DistributeRatio = 1;
							subItem.NotCalc = false;
						}
					}
				}
				else
				{
					//持仓内移除该数据
					RemoveChangeItems(tempsubItem, subItem, info, posiList, param);
				}
			}

			//同步子项
			tempinfo.SubItems = new ObservableCollection<ProductSwitchNewPosiInfo>(info.SubItems);

			//加载清单信息
			foreach (ProductSwitchNewListModel item in tempList.Where(p => p.AccountInfo.Product_No == tempinfo.AccountInfo.Product_No).ToList())
			{
				// A product with list lines but no shown root gets a root built from all its
				// qualifying holdings, with no exchange limit; the root is added to Infos
				// directly, with every child ticked.
				ProductSwitchNewPosiInfo posiItem = Infos.FirstOrDefault(p => p.AccountInfo.Product_No == item.AccountInfo.Product_No);
				if (posiItem == null)
				{
					//界面上没有该产品，按产品持仓生成一行
					IList<ProductPosiData> productPosiList = DC.ProductPosiDC.Ins.FindAll(p => p.ProductNo == item.AccountInfo.Product_No && p.Code != null && p.Code.CodeInfo.StockType == 1
						&& p.InvestType == 1 && p.CurQty != 0 && p.CommAvailableQty != 0);
					ProductSwitchNewPosiInfo info1 = new ProductSwitchNewPosiInfo(item.AccountInfo, Dimension);
					info1.SelectChangedHandler += AccountNode_SelectChangedHandler;
					info1.SubItems = new ObservableCollection<ProductSwitchNewPosiInfo>();
					foreach (ProductPosiData posiData in productPosiList)
					{
						//创建子项
						ProductSwitchNewPosiInfo child = new ProductSwitchNewPosiInfo(posiData, item.AccountInfo);
						child.SelectChangedHandler += AccountNode_SelectChangedHandler;
						child.ChangedDistributeRatioHandler += DistributeRationChange_ChangedDistributeRatioHandler;
						child.ParentNode = info1;
						info1.SubItems.Add(child);
						child.IsSelected = true;
					}
					Infos.Add(info1);
				}
				foreach (ProductSwitchNewListModel newSubItem in item.SubItems)
				{
					// Looked up again so lines added for a new root land under it.
					posiItem = Infos.FirstOrDefault(p => p.AccountInfo.Product_No == item.AccountInfo.Product_No);
					if (posiItem != null)
					{
						ProductSwitchNewPosiInfo subInfo = posiItem.SubItems.FirstOrDefault(p => p.Stock_Code_No == newSubItem.Stock_Code_No);
						if (subInfo == null)
						{
							//生成最下面子行
							ProductSwitchNewPosiInfo subInfo1 = new ProductSwitchNewPosiInfo(
								DC.CodeDC.Ins.FastFindFirst(newSubItem.Exchange_No, newSubItem.Stock_Code).CodeInfo, newSubItem.AccountInfo, param.SharesDimension);
							subInfo1.SelectChangedHandler += AccountNode_SelectChangedHandler;
							subInfo1.ChangedDistributeRatioHandler += DistributeRationChange_ChangedDistributeRatioHandler;
							subInfo1.ParentNode = posiItem;
							posiItem.SubItems.Add(subInfo1);
							subInfo1.Dir = newSubItem.Command_Dir;
							subInfo1.CalcPrice = newSubItem.Price;
							subInfo1.CalcQtyBefore = newSubItem.Qty;
							subInfo1.CalcQty = subInfo1.Qty = 0;
							// Newly created rows get no quantity type; existing rows keep theirs
							// only for the base product.
							subInfo1.QtyTypeInfo = null;
							//调平为不计算持仓状态
							subInfo1.NotCalc = true;
							subInfo1.DistributeRatio = 1;
							subInfo1.NotCalc = false;
						}
						else
						{
							subInfo.Dir = newSubItem.Command_Dir;
							subInfo.CalcPrice = newSubItem.Price;
							subInfo.CalcQtyBefore = newSubItem.Qty;
							subInfo.CalcQty = subInfo.Qty = 0;
							if (subInfo.AccountInfo.Product_No != param.ProductInfo.Product_No)
							{
								subInfo.QtyTypeInfo = null;
							}
							//调平为不计算持仓状态
							subInfo.NotCalc = true;
							subInfo.DistributeRatio = 1;
							subInfo.NotCalc = false;
						}
					}
				}
			}



		}

		/// <summary>
		/// 移除持仓信息
		/// </summary>
		/// <param name="tempsubItem">临时证券信息</param>
		/// <param name="subItem">产品明细制定证券信息</param>
		/// <param name="info">产品信息</param>
		/// <param name="posiList">持仓数据</param>
		/// <param name="param">换股参数</param>
		public void RemoveChangeItems(
			ProductSwitchNewPosiInfo tempsubItem, ProductSwitchNewPosiInfo subItem,
			ProductSwitchNewPosiInfo info, IList<ProductPosiData> posiList, ProductSwitchNewParam param)
		{
			// The row is dropped when the code is not in the product's holdings or the row belongs
			// to a product other than the base. Otherwise it is kept, with price, quantities and
			// IsCreateList cleared.
			if (posiList.FirstOrDefault(p => p.Code.CodeInfo.CodeNo == tempsubItem.Stock_Code_No) == null || tempsubItem.AccountInfo.Product_No != param.ProductInfo.Product_No)
			{
				//持仓中也没有该信息,或者是其它产品信息则移除该行
				info.SubItems.Remove(subItem);
			}
			else
			{
				//清除数据
				subItem.CalcPrice = 0;
				subItem.CalcQtyBefore = tempsubItem.CalcQty = 0;
				subItem.Qty = 0;
				subItem.IsCreateList = false;
			}
		}

		/// <summary>
		/// 调整获取的持仓数据
		/// </summary>
		public void UpdateStockPosiInfo(ProductSwitchNewPosiInfo tempinfo, ProductSwitchNewPosiInfo info, int dir, ProductSwitchNewParam param)
		{
			// Reconciles one Qty_type 3 root (one security) with the buy list (dir 1) or the sell
			// list (dir 2). Each old child is matched by product: a line for this code sets price
			// and CalcQtyBefore, and otherwise RemovrItems decides. Then every line missing from
			// Infos gets a new security root, or a new child under the existing root.
			List<ProductSwitchNewPosiInfo> tempSubItems = new List<ProductSwitchNewPosiInfo>(tempinfo.SubItems);
			//买的方向
			ObservableCollection<ProductSwitchNewListModel> tempList = new ObservableCollection<ProductSwitchNewListModel>(BuyListInfos);
			if (dir == 2)
			{
				tempList = new ObservableCollection<ProductSwitchNewListModel>(SellListInfos);
			}

			foreach (ProductSwitchNewPosiInfo tempsubItem in tempSubItems)
			{
				// Children of a security root differ by account, so the product number finds the
				// row.
				ProductSwitchNewPosiInfo subItem = info.SubItems.FirstOrDefault(p => p.AccountInfo.Product_No == tempsubItem.AccountInfo.Product_No);
				//尝试获取临时数据中的数据
				ProductSwitchNewListModel newItem = null;
				if (tempList != null && tempList.Count() != 0)
				{
					//找到产品
					ProductSwitchNewListModel buyParent = tempList.FirstOrDefault(p => p.AccountInfo.Product_No == tempsubItem.AccountInfo.Product_No);
					if (buyParent == null)
					{
						RemovrItems(tempinfo, dir, subItem, info);
					}
					else
					{
						//找到临时中的证券信息
						newItem = buyParent.SubItems.FirstOrDefault(p => p.Stock_Code_No == tempsubItem.Stock_Code_No);

						if (newItem == null)
						{
							RemovrItems(tempinfo, dir, subItem, info);
						}
						else
						{
							//最新持仓调整
							subItem.CalcPrice = newItem.Price;
							subItem.CalcQtyBefore = newItem.Qty;
							subItem.CalcQty = subItem.Qty = 0;
						}
					}
				}
				else
				{
					RemovrItems(tempinfo, dir, subItem, info);
				}
			}
			//生成再添加产品或证券
			foreach (ProductSwitchNewListModel item in tempList)
			{
				foreach (ProductSwitchNewListModel newSubItem in item.SubItems)
				{
					//查询老数据中是否有这个证券
					ProductSwitchNewPosiInfo subInfos = Infos.FirstOrDefault(p => p.Stock_Code_No == newSubItem.Stock_Code_No);
					if (subInfos == null)
					{
						//生成统一的父级账户
						CodeInfo codeInfo = DC.CodeDC.Ins.FastFindFirst(newSubItem.Exchange_No, newSubItem.Stock_Code).CodeInfo;
						// New security roots take the parameters' AccountDimension, not the
						// Dimension field.
						ProductSwitchNewPosiInfo info1 = new ProductSwitchNewPosiInfo(codeInfo, param.AccountDimension);
						info1.SelectChangedHandler += AccountNode_SelectChangedHandler;
						info1.SubItems = new ObservableCollection<ProductSwitchNewPosiInfo>();
						//创建子项
						ProductSwitchNewPosiInfo subInfo1 = new ProductSwitchNewPosiInfo(codeInfo, newSubItem.AccountInfo, 1);
						subInfo1.SelectChangedHandler += AccountNode_SelectChangedHandler;
						subInfo1.ParentNode = info1;
						info1.SubItems.Add(subInfo1);
						subInfo1.CalcPrice = newSubItem.Price;
						subInfo1.CalcQtyBefore = newSubItem.Qty;
						subInfo1.CalcQty = subInfo1.Qty = 0;
						Infos.Add(info1);
					}
					else
					{
						if (subInfos.SubItems.FirstOrDefault(p => p.AccountInfo.Product_No == newSubItem.AccountInfo.Product_No) == null)
						{
							//生成最下面子行
							ProductSwitchNewPosiInfo subInfo1 = new ProductSwitchNewPosiInfo(
								DC.CodeDC.Ins.FastFindFirst(newSubItem.Exchange_No, newSubItem.Stock_Code).CodeInfo, newSubItem.AccountInfo, 1);
							subInfo1.SelectChangedHandler += AccountNode_SelectChangedHandler;
							subInfo1.ParentNode = subInfos;
							subInfos.SubItems.Add(subInfo1);
							subInfo1.CalcPrice = newSubItem.Price;
							subInfo1.CalcQtyBefore = newSubItem.Qty;
							subInfo1.CalcQty = subInfo1.Qty = 0;
						}
					}


				}
			}
		}

		public void RemovrItems(ProductSwitchNewPosiInfo tempinfo, int dir, ProductSwitchNewPosiInfo subItem, ProductSwitchNewPosiInfo info)
		{
			// If the root's code is still checked, a child whose CalcQtyBefore has this list's
			// sign (positive for buys, negative for sells) is cleared but kept. If the code is
			// unchecked, a child with that sign or zero is removed. Example: dir 2 with
			// CalcQtyBefore -100 is cleared when checked and removed when not.
			if (TradeBase.ProductSwitchNewTrade.Center.ProductSwitchParamNewCenter.GetInstance().GetParam().CheckCodeInfos.FirstOrDefault(p => tempinfo.Stock_Code_No == p.CodeNo)!=null)
			{
				if ((dir == 1 && subItem.CalcQtyBefore > 0) || (dir == 2 && subItem.CalcQtyBefore < 0))
				{
					//清除数据
					subItem.CalcPrice = 0;
					subItem.CalcQtyBefore = subItem.CalcQty = 0;
					subItem.Qty = 0;
					subItem.IsCreateList = false;
				}
			}
			else
			{
				if ((dir == 1 && subItem.CalcQtyBefore >= 0) || (dir == 2 && subItem.CalcQtyBefore <= 0))
				{
					//生成里面没有该券
					info.SubItems.Remove(subItem);
				}
			}
			
		}

		/// <summary>
		/// 绑定
		/// </summary>
		/// <param name="gridview"></param>
		public void SetGrid(RadTreeListView gridview)
		{
			this.gridview = gridview;
		}

		#endregion

		#region 代码
		/// <summary>
		/// 控件卸载与订阅的事件
		/// </summary>
		public override void UnInit()
		{
			// Must mirror the constructor's subscriptions one for one, or a disposed view model
			// keeps receiving events.
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>().Unsubscribe(LoadAccountPosi);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewBasketEventArg>>().Unsubscribe(LoadBasketInfo);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewCalcEventArg>>().Unsubscribe(CalcModel);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewClearNotBasketPosiEventArg>>().Unsubscribe(ClearNotBasketPosi);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListChangePosiEventArg>>().Unsubscribe(ChangePosiByList);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductListAbsQtyChangeEventArg>>().Unsubscribe(InfoChangePosi);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductCheckCodesInfoEventArg>>().Unsubscribe(CheckCodesChangePosi);
			EventAggregator.GetEvent<PubSubEvent<SwitchProductChangeCodesInfoEventArg>>().Unsubscribe(ChangeCodeInfo);
			// Base cleanup runs after the handlers are detached.
			base.UnInit();
		}
		#endregion

		#region 辅助计算方法
		/// <summary>
		/// 勾选 选项框的辅助计算的方法
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AccountNode_SelectChangedHandler(object sender, bool e)
		{
			//获取参数
			ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();

			// An untick sets IsAllSelected to false. A tick recomputes it over the roots: true
			// when every counted root is ticked, null when any counted root is partial, and false
			// otherwise; for Qty_type 1 with SharesDimension 1 only basket roots count. Example:
			// three basket roots with two ticked and one partial give null. Both branches do
			// nothing while NotifyAllSelected is false.
			if (!e)
			{
				if (NotifyAllSelected)
				{
					IsAllSelected = false;
				}
			}
			else
			{
				if (NotifyAllSelected)
				{
					if (param.AccountDimension.Qty_type == 1 && param.SharesDimension == 1)
					{
						IsAllSelected = Infos == null ? false : (Infos.Where(p => p.IsBasket).Count() == Infos.Where(p => p.IsSelected == true && p.IsBasket).Count()
							? true
							: (Infos.Where(p => !p.IsSelected.HasValue && p.IsBasket).Count() > 0 ? (bool?)null : false));
					}
					else
					{
						IsAllSelected = Infos == null ? false : (Infos.Count == Infos.Where(p => p.IsSelected == true).Count() ? true : (Infos.Where(p => !p.IsSelected.HasValue).Count() > 0 ? (bool?)null : false));
					}
				}
			}


			// The sender is expected to be a tree row; its tick state decides whether the
			// trade-date check below runs.
			ProductSwitchNewPosiInfo item = sender as ProductSwitchNewPosiInfo;

			//统计与全选状态一致的子项数
			double basePrice = 0;

			int i = 0;
			foreach (ProductSwitchNewPosiInfo info in Infos)
			{
				if (param.AccountDimension.Qty_type != 1 || param.SharesDimension != 1 || info.IsBasket)
				{
					if (info.SubItems != null && info.SubItems.Count() != 0)
					{
						foreach (ProductSwitchNewPosiInfo subItem in info.SubItems)
						{
							i++;
							if (subItem.IsSelected == IsAllSelected)
							{
								basePrice = basePrice + 1;
							}
						}
					}

				}
			}
			// Every tick or untick posts a full recalculation.
			DoCalcQty(1);


			// Only a newly ticked row in the Qty_type 1, SharesDimension 2 layout is checked, and
			// only while AllCheckShowTips is on. A leaf alerts only if ShowNotHKTips is set; a
			// root stops at its first blocked child, so at most one alert is shown.
			if (item.IsSelected == true)
			{
				//如果是一维下换购方式，还会判断是否在交易时间，然后提示可能会错过交易时间
				if (Dimension.Qty_type == 1 && AllCheckShowTips && param.SharesDimension == 2)
				{
					//证券
					if (item.SubItems == null || item.SubItems.Count() == 0)
					{
						if (item.ShowNotHKTips)
						{
							JudgeNotHK(item.Exchange_No);
						}
					}
					else
					{
						foreach (ProductSwitchNewPosiInfo childItem in item.SubItems)
						{
							if (JudgeNotHK(childItem.Exchange_No))
							{
								return;
							}
						}
					}
				}
			}
		}
		private void DistributeRationChange_ChangedDistributeRatioHandler(object sender, bool e)
		{
			// tempList is refreshed from Infos before recalculating, so later rebuilds start from
			// the edited ratios.
			tempList = new ObservableCollection<ProductSwitchNewPosiInfo>(Infos);
			DoCalcQty(1);
		}
		#endregion



		#region 批量总计算平衡方法
		public ICommand AllSelectCommand
		{
			get
			{
				// Built once and reused, so the view always binds to the same command instance.
				if (allSelectCommand == null)
				{
					allSelectCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(AllSelect);
				}
				return allSelectCommand;
			}
		}

		private void AllSelect()
		{
			// Turns off tips and all-selected notification, applies IsAllSelected (a null value
			// included) to every root, turns notification back on, then posts one recalculation.
			// For a full tick in the one-dimension SharesDimension 2 layout, it alerts on the
			// first child on a closed exchange and then turns tips back on.
			AllCheckShowTips = false;
			NotifyAllSelected = false;
			foreach (ProductSwitchNewPosiInfo info in Infos)
			{
				info.SetIsSelect(IsAllSelected);
			}
			NotifyAllSelected = true;
			DoCalcQty(1);
			if (IsAllSelected == true && Dimension.Qty_type == 1)
			{
				if (ProductSwitchParamNewCenter.GetInstance().GetParam().SharesDimension == 2)
				{
					foreach (ProductSwitchNewPosiInfo info in Infos)
					{
						if (info.SubItems != null && info.SubItems.Count() != 0)
						{
							foreach (ProductSwitchNewPosiInfo subInfo in info.SubItems)
							{
								// Same closed-exchange test as JudgeNotHK, but the method returns
								// after the first alert.
								if (!ConfigCenter.Instance.isTradeDate(3) && !ConfigCenter.Instance.isTradeDate(4))
								{
									if (subInfo.Exchange_No == 3 || subInfo.Exchange_No == 4)
									{
										Alert("非港股通交易日，无法下达港股通调仓指令！请取消勾选！");
										AllCheckShowTips = true;
										return;
									}
								}
								else if (!ConfigCenter.Instance.isTradeDate(3))
								{

									if (subInfo.Exchange_No == 3)
									{
										Alert("非沪股通交易日，无法下达港股通调仓指令！请取消勾选！");
										AllCheckShowTips = true;
										return;
									}
								}
								else if (!ConfigCenter.Instance.isTradeDate(4))
								{

									if (subInfo.Exchange_No == 4)
									{
										Alert("非深股通交易日，无法下达港股通调仓指令！请取消勾选！");
										AllCheckShowTips = true;
										return;
									}
								}
							}
						}
					}
				}
			}
		}



		/// <summary>
		/// 交易时间判断
		/// </summary>
		/// <param name="exchNo"></param>
		public bool JudgeNotHK(int exchNo)
		{
			// Returns true and alerts when exchNo is on a closed exchange: both days closed blocks
			// 3 and 4; otherwise only the single closed exchange is blocked. Returns false when
			// nothing is blocked.
			if (!ConfigCenter.Instance.isTradeDate(3) && !ConfigCenter.Instance.isTradeDate(4))
			{
				if (exchNo == 3 || exchNo == 4)
				{
					Alert("非港股通交易日，无法下达港股通调仓指令！请取消勾选！");
					return true;
				}
			}
			else if (!ConfigCenter.Instance.isTradeDate(3))
			{
				if (exchNo == 3)
				{
					Alert("非沪股通交易日，无法下达港股通调仓指令！请取消勾选！");
					return true;
				}
			}
			else if (!ConfigCenter.Instance.isTradeDate(4))
			{
				if (exchNo == 4)
				{
					Alert("非深股通交易日，无法下达港股通调仓指令！请取消勾选！");
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
