/*
 * Keeps the multi-account futures order form in step with live quotes and with the chosen account
 * group. A contract change resets the price and resubscribes this object for quotes. Each quote is
 * filtered to the selected contract, then refreshes the price limits and the per-account position
 * profit and market value on the work dispatcher; it re-derives the order price when auto pricing
 * is on. Choosing a group rebuilds the Accounts list with its event handlers and restores the
 * quantity and allotment types. A jittered timer, stopped during the rebuild and restarted after
 * it, recalculates account amounts and grid aggregates about once a second.
 */
#region Using Directives



using WELVAVEX.Client.Commom;

using WELVAVEX.Client.Commom.EventArgs;

using WELVAVEX.Client.Commom.Extensions;

using WELVAVEX.Client.Commom.Interface;

using WELVAVEX.Client.Commom.Model;


using WELVAVEX.Client.Commom.Util;

using WELVAVEX.Client.DataCenter;

using WELVAVEX.Client.DataCenter.Data;

using WELVAVEX.Client.DataCenter.Model;

using WELVAVEX.Client.DataCenter.Threading;

using Microsoft.Practices.Prism.Mvvm;

using System;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.Linq;

using System.Runtime.CompilerServices;

using System.Timers;

using System.Windows;

using DC = WELVAVEX.Client.DataCenter.DC;





#endregion







namespace WELVAVEX.Client.MultiAccountOrder

{
	public partial class MultiFutuOrderInputViewModel : AccountArea, IQuotaCallBack

	{

		public bool IsShowPankou

		{

			get

			{

				return _IsShowPankou;

			}

			set

			{

				SetProperty(ref _IsShowPankou, value, "IsShowPankou");

			}

		}



		private void SetSelectContrctBySelectCustonQuo(SelectedFutuMultOrderCustonQuotationArgs args)

		{

			if (args != null)

			{

				// If no code matches the exchange and instrument, the null-conditional leaves
				// SelectedContractCode null, which stops quote handling until another contract is
				// chosen.
				SelectedContractCode = DC.CodeDC.Ins.FastFindFirst(args.ExchangeNo, args.InstrumentId)?.CodeInfo;

			}

		}



		public void ReqLastQuotation()

		{

			// Clears the old contract's figures before resubscribing, so values from the previous
			// instrument never show against the new one.
			LastPrice = 0.0;

			RealTimeData = null;

			// Dropping autoPriceByHand around the write stops the Price setter from treating this
			// reset as a manual edit, which would switch off auto pricing.
			autoPriceByHand = false;

			Price = 0.0;

			autoPriceByHand = true;

			if (SelectedContractCode != null)

			{

				// Passes this object as the quote callback, so later quotes arrive through
				// OnQuotationRecevied.
				DC.QuotationDC.Instance.ResetSubQuotation(SelectedContractCode.ExchangeNo, SelectedContractCode.Code, this);

			}

		}



		public void OnQuotationRecevied(QuotationData obj)

		{

			// Quotes for any instrument other than the selected contract are ignored, as are
			// quotes with no futures payload.
			if (obj == null || SelectedContractCode == null || obj.futuData == null || obj.futuData.InstrumentID != SelectedContractCode.Code)

			{

				return;

			}

			UpdateQuotation(obj.futuData, obj.Code, obj.ExchangeNo);

		}



		private void UpdateQuotation(LDsdkDefineEx.FutuLevelRealTimeData marketData, string StockCode, int ExchangeNo)

		{

			RealTimeData = new StockRealTime(SelectedContractCode.CodeNo, SelectedContractCode.Name, marketData, SelectedContractCode.StepPrice, null, 0);

			LastPrice = RealTimeData.LastPrice;

			LastPrice = marketData.LastPrice;

			// A last price below 1E-06 means no trade yet, so the previous close stands in; for
			// example a 0 last price with a 3500 previous close shows 3500.
			if (LastPrice < 1E-06)

			{

				LastPrice = RealTimeData.PrevClose;

			}

			UpPrice = RealTimeData.UpperLimitPrice;

			DownPrice = RealTimeData.LowerLimitPrice;

			// Account and position objects are updated on the plugin's work dispatcher, not on the
			// thread that delivered the quote.
			WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, delegate

			{

				foreach (Account account in Accounts)

				{

					if (account.FutuPositionInfo != null && account.FutuPositionInfo.InstrumentId == StockCode && account.FutuPositionInfo.Exchange_no == ExchangeNo)

					{

						account.FutuPositionInfo.Last_price = RealTimeData.LastPrice;

						// Direction 1 is profit from price rise: for example a last price of 4000,
						// 2 lots, multiple 10 and open amount 79000 gives 80000 - 79000 = 1000;
						// any other direction takes the same terms reversed.
						if (account.FutuPositionInfo.PosiDirection == 1)

						{

							account.FutuPositionInfo.PositionProfitByDate = RealTimeData.LastPrice * account.FutuPositionInfo.TotalVolume * (double)account.FutuPositionInfo.VolumeMultiple - account.FutuPositionInfo.OpenAmount;

						}

						else

						{

							account.FutuPositionInfo.PositionProfitByDate = account.FutuPositionInfo.OpenAmount - RealTimeData.LastPrice * account.FutuPositionInfo.TotalVolume * (double)account.FutuPositionInfo.VolumeMultiple;

						}

						if (SelectedContractCode != null)

						{

							account.AccountInfo.MarketValue = SelectedContractCode.MinUnit * (double)account.FutuPositionInfo.Current_qty * LastPrice;

							// Both ratios fall back to 0 when Pd_Nav is 0, which avoids a division
							// by zero.
							account.AccountInfo.MarketValuePropPdNav = ((account.AccountInfo.Pd_Nav == 0.0) ? 0.0 : (SelectedContractCode.MinUnit * (double)account.FutuPositionInfo.Current_qty * LastPrice / account.AccountInfo.Pd_Nav));

							account.AccountInfo.CurrMarginPropPdNav = ((account.AccountInfo.Pd_Nav == 0.0) ? 0.0 : (account.FutuPositionInfo.Margin / account.AccountInfo.Pd_Nav));

						}

					}

				}

				// The order price follows the market only while autoPrice is still on; a manual
				// price edit turns it off in the Price setter.
				if (autoPrice)

				{

					UpdatePriceByConfig();

				}

			});

		}



		private void UpdatePriceByConfig(int orderdir = 0)

		{

			double price_ = 0.0;

			if (RealTimeData != null)

			{

				// Selects which quote field becomes the order price from the chosen input price
				// type. Any type not listed, including 2, falls to the upper limit. With no quote
				// yet the price is 0.
				switch (SelectedInputPrice.Qty_type)

				{

				case 1:

					price_ = RealTimeData.BuyPrice1;

					break;

				case 3:

					price_ = RealTimeData.SellPrice1;

					break;

				case 4:

					price_ = RealTimeData.LastPrice;

					break;

				case 5:

					price_ = RealTimeData.LowerLimitPrice;

					break;

				case 6:

					price_ = RealTimeData.UpperLimitPrice;

					break;

				case 7:

					price_ = RealTimeData.PrevSett;

					break;

				default:

					price_ = RealTimeData.UpperLimitPrice;

					break;

				}

			}

			else

			{

				price_ = 0.0;

			}

			// Same guard as in ReqLastQuotation, so a price set from the quote keeps auto pricing
			// on.
			autoPriceByHand = false;

			Price = price_;

			autoPriceByHand = true;

		}



		public int? ShiftValue

		{

			get

			{

				return shiftValue;

			}

			set

			{

				// A cleared input is stored as 0 rather than null.
				if (!value.HasValue)

				{

					value = 0;

				}

				SetProperty(ref shiftValue, value, "ShiftValue");

			}

		}



		public double? Price

		{

			get

			{

				return price;

			}

			set

			{

				if (!value.HasValue)

				{

					value = 0.0;

				}

				// Only a real change is snapped to the price step. For example a step of 0.2 with
				// 1 decimal turns 3451.37 into round(17256.85) = 17257, times 0.2 = 3451.4.
				if (price != value)

				{

					if (PriceStepValue != 0.0)

					{

						value = Math.Round(Math.Round(value.Value / PriceStepValue) * PriceStepValue, PriceDecimal);

					}

					// A value typed by the user ends auto pricing and switches the input price
					// type to the entry with Qty_type 2.
					if (autoPriceByHand)

					{

						autoPrice = false;

						SelectedInputPrice = InputPriceTypeInfo.FirstOrDefault((OrderQtyTypeInfo o) => o.Qty_type == 2);

					}

					if (RealTimeData != null)

					{

						if (PriceStepValue != 0.0)

						{

							// The limit prices held in RealTimeData are snapped to the same step,
							// so the range check compares values on one grid.
							RealTimeData.LowerLimitPrice = Math.Round(Math.Round(RealTimeData.LowerLimitPrice / PriceStepValue) * PriceStepValue, PriceDecimal);

							RealTimeData.UpperLimitPrice = Math.Round(Math.Round(RealTimeData.UpperLimitPrice / PriceStepValue) * PriceStepValue, PriceDecimal);

						}

						// A non-zero price outside the limits raises an alert and is clamped to
						// the nearer limit. 0 is let through, so a reset price is never flagged.
						if (SelectedContractCode != null && (value < RealTimeData.LowerLimitPrice || value > RealTimeData.UpperLimitPrice) && value != 0.0)

						{

							Alert("超过涨跌停价格!");

							value = (value > RealTimeData.UpperLimitPrice) ? RealTimeData.UpperLimitPrice : RealTimeData.LowerLimitPrice;

						}

					}

					SetProperty(ref price, value, "Price");

				}

				// Runs even when the price did not change.
				DoChangeAsync(null, true);

			}

		}



		public ObservableCollection<AccountGroupInfoModel> AccountGroupInfos

		{

			get

			{

				return accountGroupInfos;

			}

			set

			{

				SetProperty(ref accountGroupInfos, value, "AccountGroupInfos");

			}

		}



		public AccountGroupInfoModel AccountGroupInfo

		{

			get

			{

				return accountGroupInfo;

			}

			set

			{

				SetProperty(ref accountGroupInfo, value, "AccountGroupInfo");

				// A null group, such as the one set while the group list is being rebuilt, leaves
				// the current accounts as they are.
				if (value != null)

				{

					GroupSetAccounts(value);

				}

			}

		}



		public void GroupSetAccounts(AccountGroupInfoModel value)

		{

			// The amount timer is stopped while Accounts is cleared and refilled, and started
			// again at the end.
			StopCalcFutuAmtTimer();

			int num = 0;

			int num2 = 0;

			// Rows are buy and sell; columns are open, close, close-today and aim ratio. The first
			// checked box in row-major order sets the direction code: for example sell close only
			// gives i=1, j=1, so order_dir becomes "220". With nothing checked it stays "000".
			bool[,] array = new bool[2, 4] { { IsSelectBuyOpen, IsSelectBuyClose, IsSelectBuyCloseToday, IsSelectLongAimRatio }, { IsSelectSellOpen, IsSelectSellClose, IsSelectSellCloseToday, IsSelectShortAimRatio } };

			bool flag = false;

			for (int i = 0; i < 2; i++)

			{

				flag = false;

				for (int j = 0; j < 4; j++)

				{

					if (array[i, j])

					{

						num2 = i + 1;

						num = j + 1;

						flag = true;

						break;

					}

				}

				if (flag)

				{

					break;

				}

			}

			st.IsAllSelected = ConfigCenter.Instance.GetConfigBool(configtype, "IsAllSelected", true);

			IsAllSelected = st.IsAllSelected;

			Accounts.Clear();

			ObservableCollection<Account> observableCollection = new ObservableCollection<Account>();

			TotalOrderQty = 0.0;

			IList<AccountData> accountDatas = DC.AccountDC.Ins.AllFutuAccount();

			// Group 0 takes every futures account that passes the order filter. Other groups take
			// their detail entries in Index order, each matched to an account by product, exchange
			// group and asset account numbers; entries with no match are skipped.
			if (accountGroupInfo.GroupID == 0)

			{

				foreach (AccountData item in accountDatas)

				{

					if (!FilterAccountHelper.filterOrderAccountByPdNo(item.Product.No))

					{

						continue;

					}

					string index = item.Product.No + "-" + item.ExchGroup.No + "-" + item.AssetAccount.No;

					Account account = new Account(item, IsAllSelected ?? false, IsSelectBuyOpen || IsSelectSellOpen, null);

					// Every account gets the same four handlers, so its quantity and selection
					// changes flow back into this view model.
					account.order_dir = num2 + "" + num + "0";

					account.AddEventHandler(AccountEventType.OrderQtyEvent, ItemOrderQtyChanged);

					account.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChange);

					account.AddEventHandler(AccountEventType.QtyParameterEvent, ItemQtyParameterChanged);

					account.AddEventHandler(AccountEventType.OrderQtyEvent2, ItemOrderQtyChanged2);

					account.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Acct, 0, index);

					observableCollection.Add(account);

				}

			}

			else

			{

				foreach (UnitGroupDetailModel detailUnit in AccountGroupInfo.DetailInfoDatas.OrderBy((UnitGroupDetailModel p) => p.Index))

				{

					AccountData accountData = accountDatas.FirstOrDefault((AccountData o) => detailUnit.exch_group_no == o.ExchGroup.No && detailUnit.pd_no == o.Product.No && detailUnit.asset_acco_no == o.AssetAccount.No);

					if (accountData != null && FilterAccountHelper.filterCommandAccountByPdNo(accountData.Product.No))

					{

						string index2 = accountData.Product.No + "-" + accountData.ExchGroup.No + "-" + accountData.AssetAccount.No;

						Account account2 = new Account(accountData, IsAllSelected ?? false, IsSelectBuyOpen || IsSelectSellOpen, detailUnit);

						account2.order_dir = num2 + "" + num + "0";

						account2.AddEventHandler(AccountEventType.OrderQtyEvent, ItemOrderQtyChanged);

						account2.AddEventHandler(AccountEventType.IsSelectEvent, ItemIsSelectedChange);

						account2.AddEventHandler(AccountEventType.QtyParameterEvent, ItemQtyParameterChanged);

						account2.AddEventHandler(AccountEventType.OrderQtyEvent2, ItemOrderQtyChanged2);

						account2.Index = ConfigCenter.Instance.GetAccountIndex(AccountLevel.Acct, 0, index2);

						observableCollection.Add(account2);

					}

				}

			}

			string configStr = ConfigCenter.Instance.GetConfigStr((ConfigType)1999, "order_type");

			// An empty or specific order_type keeps the order the accounts were built in; any
			// other value sorts them by their stored account index.
			if (string.IsNullOrEmpty(configStr) || configStr.Equals("公平交易"))

			{

				foreach (Account item2 in observableCollection)

				{

					Accounts.Add(item2);

				}

			}

			else

			{

				Account[] array2 = observableCollection.OrderBy((Account p) => p.Index).ToArray();

				foreach (Account item3 in array2)

				{

					Accounts.Add(item3);

				}

			}

			// The previous quantity and allotment types are captured before the Init calls rebuild
			// the option lists, so a user's choice survives a group change unless a lock is set;
			// if nothing matches, the first option is used.
			int oldqtytype = (qtyTypeInfo == null) ? 0 : qtyTypeInfo.Qty_type;

			QtyInfosInit();

			int oldtypevalue = (allotTypeInfo == null) ? 0 : allotTypeInfo.Qty_type;

			AllotTypeInfosInit();

			if (_IsLockQtyType)

			{

				QtyTypeInfo = QtyTypeInfos.FirstOrDefault((OrderQtyTypeInfo p) => p.Qty_type == st.LockQty_type);

			}

			else

			{

				QtyTypeInfo = QtyTypeInfos.FirstOrDefault((OrderQtyTypeInfo p) => p.Qty_type == ((oldqtytype == 0) ? st.Qty_type : oldqtytype));

			}

			if (QtyTypeInfo == null)

			{

				QtyTypeInfo = QtyTypeInfos.FirstOrDefault();

			}

			if (IsLockAllot)

			{

				AllotTypeInfo = AllotTypeInfos.FirstOrDefault((OrderQtyTypeInfo p) => p.Qty_type == st.LockAllot_Qty_type);

			}

			else

			{

				AllotTypeInfo = AllotTypeInfos.FirstOrDefault((OrderQtyTypeInfo p) => p.Qty_type == ((oldtypevalue == 0) ? st.Allot_Qty_type : oldtypevalue));

			}

			if (AllotTypeInfo == null)

			{

				AllotTypeInfo = AllotTypeInfos.FirstOrDefault();

			}

			// The first group assignment only marks initialisation done; later ones also trigger
			// DoChangeAsync.
			if (InitedAccountGroupInfo)

			{

				DoChangeAsync(null, true);

			}

			else

			{

				InitedAccountGroupInfo = true;

			}

			GetAssetMarginRatio(0);

			StartCalcFutuAmtTimer();

		}



		public void ItemIsSelectedChange(object sender, AccountEventArg arg)

		{

			DoChangeAsync(null, true);

			// Narrows the operator list to those shared by all selected accounts. The first
			// selected account with a workflow seeds the list from the "-2" key when its workflow
			// type is 1, or from the "-3" key otherwise. Each later account removes operators
			// missing from its own list. Accounts of type 4 are skipped.
			if (ConfigDataCenter.IsPBSystem)

			{

				List<OperatorInfoModel> list = new List<OperatorInfoModel>();

				int num = 0;

				using (IEnumerator<Account> enumerator = Accounts.Where((Account o) => o.IsSelect).GetEnumerator())

				{

					for (; enumerator.MoveNext(); num++)

					{

						Account account = enumerator.Current;

						ProductWorkFlowModel productWorkFlowModel = DataToNoMap.Instance.GetProductWorkFlowByNo(account.AccountInfo.Product_No);

						// The continue still runs the loop's num++, so an account with no workflow
						// counts as a position.
						if (productWorkFlowModel == null)

						{

							continue;

						}

						if (num == 0)

						{

							if (productWorkFlowModel.workflow_type == 1)

							{

								string strkey2 = $"{account.AccountInfo.Product_No}-{2}";

								productWorkFlowModel = DataToNoMap.Instance.GetProductWorkFlowByStr(strkey2);

								int[] opor_noList = productWorkFlowModel.opor_noList;

								foreach (int operatorNo2 in opor_noList)

								{

									list.Add(new OperatorInfoModel

									{

										OperatorNo = operatorNo2,

										Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(operatorNo2)

									});

								}

								continue;

							}

							if (productWorkFlowModel.workflow_type == 4)

							{

								// num-- cancels the loop's num++, keeping num at 0 so the next
								// selected account seeds the list instead.
								num--;

								continue;

							}

							string strkey3 = $"{account.AccountInfo.Product_No}-{3}";

							productWorkFlowModel = DataToNoMap.Instance.GetProductWorkFlowByStr(strkey3);

							int[] opor_noList2 = productWorkFlowModel.opor_noList;

							foreach (int operatorNo3 in opor_noList2)

							{

								list.Add(new OperatorInfoModel

								{

									OperatorNo = operatorNo3,

									Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(operatorNo3)

								});

							}

						}

						else if (productWorkFlowModel.workflow_type == 1)

						{

							string strkey4 = $"{account.AccountInfo.Product_No}-{2}";

							productWorkFlowModel = DataToNoMap.Instance.GetProductWorkFlowByStr(strkey4);

							for (int num2 = list.Count - 1; num2 >= 0; num2--)

							{

								if (!productWorkFlowModel.opor_noList.Contains(list[num2].OperatorNo))

								{

									list.Remove(list[num2]);

								}

							}

						}

						else

						{

							if (productWorkFlowModel.workflow_type == 4)

							{

								continue;

							}

							string strkey5 = $"{account.AccountInfo.Product_No}-{3}";

							productWorkFlowModel = DataToNoMap.Instance.GetProductWorkFlowByStr(strkey5);

							for (int num3 = list.Count - 1; num3 >= 0; num3--)

							{

								if (!productWorkFlowModel.opor_noList.Contains(list[num3].OperatorNo))

								{

									list.Remove(list[num3]);

								}

							}

						}

					}

				}

			}

		}



		public void StartCalcFutuAmtTimer()

		{

			// A running timer is kept, so repeated calls never stack timers.
			if (timer != null)

			{

				return;

			}

			int result = 0;

			int.TryParse(DateTime.Now.Ticks.ToString(), out result);

			timer = new System.Timers.Timer();

			// The interval is 1000 ms plus a random 0–199 ms, seeded from the parsed tick count;
			// if parsing fails the seed stays 0.
			timer.Interval = (double)(1000 + new Random(result).Next(200));

			timer.Elapsed += delegate

			{

				// Elapsed fires on a System.Timers thread, so the recalculation is moved to the
				// work dispatcher and the grid aggregate update to the UI dispatcher.
				WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, delegate

				{

					if (Accounts != null && Accounts.Count > 0)

					{

						foreach (Account account in Accounts)

						{

							if (account.AccountInfo != null)

							{

								account.AccountInfo.CalcFutuAmt();

							}

						}

					}

					base.Dispatcher.BeginInvoke((Action)delegate

					{

						gridView.CalculateAggregates();

					}, "StartCalcFutuAmtTimer", 1501);

				});

			};

			timer.Enabled = true;

			timer.Start();

		}



		public void StopCalcFutuAmtTimer()

		{

			if (timer != null)

			{

				timer.Stop();

				// Setting the field to null lets StartCalcFutuAmtTimer create a fresh timer next
				// time.
				timer = null;

			}

		}



		private void UpDateAccountGroups(ObservableCollection<UnitGroupSetModel> UnitGroupInfos)

		{

			base.Dispatcher.InvokeAsync(delegate

			{

				// The current group's ID is kept in temp, because clearing and refilling the list
				// loses the selection.
				AccountGroupInfoModel temp = new AccountGroupInfoModel();

				if (accountGroupInfo != null)

				{

					temp.AccountGroupName = accountGroupInfo.AccountGroupName;

					temp.GroupID = accountGroupInfo.GroupID;

					temp.OperatorID = accountGroupInfo.OperatorID;

				}

				if (AccountGroupInfos != null)

				{

					AccountGroupInfos.Clear();

				}

				else

				{

					AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();

				}

				// The list is empty at this point, so this sets a null group, which the setter
				// ignores without rebuilding accounts.
				AccountGroupInfo = AccountGroupInfos.FirstOrDefault();

				if (UnitGroupInfos != null)

				{

					// An all-accounts entry with GroupID 0 is added only when the current operator
					// owns no type-0 group.
					UnitGroupSetModel[] source = UnitGroupInfos.Where((UnitGroupSetModel p) => p.pd_account_group_type == 0 && p.opor_no == int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount)).ToArray();

					if (source == null || source.Count() == 0)

					{

						AccountGroupInfos.Add(new AccountGroupInfoModel

						{

							OperatorID = 0,

							GroupID = 0,

							AccountGroupName = "全部账号",

							Productname = "全部账户"

						});

					}

					foreach (UnitGroupSetModel item in UnitGroupInfos)

					{

						// Type 2 groups carry their detail entries, copied into the model. Type 0
						// groups map to GroupID 0, so choosing one takes the all-accounts path in
						// GroupSetAccounts. Other types are dropped.
						if (item.pd_account_group_type == 2)

						{

							AccountGroupInfoModel accountGroupInfoModel = new AccountGroupInfoModel

							{

								GroupID = item.group_no,

								AccountGroupName = item.GroupName,

								OperatorID = item.OperatorID,

								index = item.Index

							};

							if (item.DetailInfoDatas != null)

							{

								foreach (UnitGroupDetailModel detailInfoData in item.DetailInfoDatas)

								{

									accountGroupInfoModel.DetailInfoDatas.Add(detailInfoData);

								}

							}

							AccountGroupInfos.Add(accountGroupInfoModel);

						}

						else if (item.pd_account_group_type == 0)

						{

							AccountGroupInfos.Add(new AccountGroupInfoModel

							{

								GroupID = 0,

								AccountGroupName = item.group_name,

								OperatorID = item.OperatorID,

								index = item.Index

							});

						}

					}

					// Replacing the collection through the property raises its change
					// notification. Reselecting by the saved GroupID then rebuilds accounts
					// through the AccountGroupInfo setter, or leaves the selection null when that
					// group is gone.
					AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>(AccountGroupInfos.OrderBy((AccountGroupInfoModel p) => p.index));

					AccountGroupInfo = AccountGroupInfos.FirstOrDefault((AccountGroupInfoModel o) => o.GroupID == temp.GroupID);

				}

			}, "UpDateAccountGroups", 1530);

		}



		private void InitAccountGroups()

		{

			// Runs only before the view has loaded, resetting the group list and then calling
			// GetUnitGroupInfos.
			if (!isLoaded)

			{

				if (AccountGroupInfos != null)

				{

					AccountGroupInfos.Clear();

				}

				else

				{

					AccountGroupInfos = new ObservableCollection<AccountGroupInfoModel>();

				}

				GetUnitGroupInfos();

			}

		}

	}

}
