/*
 * Builds and prices the order list for a switch (rebalancing) trade, and keeps running totals for
 * the accounts the user selected. Subscribe wires system-parameter, account-selection, capital and
 * exchange-group events; Unsubscribe releases the same handlers and tokens. CreateOrderInfoList
 * takes the pending orders for this client type and runs them through several steps in turn:
 * optional splitting, a zero-price check for limit orders, filtering by buy/sell side, offset and
 * price-type calculation, and automatic splitting. The account handlers all rebuild or update one
 * shared list of selected accounts on the plugin's work dispatcher, then re-sum the totals the
 * view binds to.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Entity;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace TradeBase
{
		/// <summary>
		/// Directions 2, 6 and 7 are treated as the sell side throughout this class; every other
		/// direction is priced with the buy settings.
		/// </summary>
		public class LDSwitchOrderViewModel : SwitchOrderBaseViewModel
		{
				/// <summary>
				/// Tokens returned by DataChangedHelper.Subscribe in Subscribe; Unsubscribe passes
				/// them back to remove the capital and exchange-group handlers.
				/// </summary>
				private SubscriptionToken _capitalSubscriToken;
				private SubscriptionToken _exchGroupSubscriToken;

				/// <summary>
				/// Sum of AccountInfo.Available over the selected accounts, recomputed by
				/// AccountsSelected and CapitalChanged.
				/// </summary>
				private double _banlanceValue;
				public double BanlanceValue
				{
						get
						{
								return _banlanceValue;
						}
						set
						{
								SetProperty(ref _banlanceValue, value, "BanlanceValue");
						}
				}
				/// <summary>
				/// Sum of Nav over the selected accounts, recomputed by AccountsSelected and
				/// ExchGroupChanged.
				/// </summary>
				private double _navValue;
				public double NavValue
				{
						get
						{
								return _navValue;
						}
						set
						{
								SetProperty(ref _navValue, value, "NavValue");
						}
				}
				/// <summary>
				/// Sum of BeginEvaluNAVAsset over the selected accounts, kept in step with
				/// NavValue.
				/// </summary>
				private double _beginEvaluNavAsset;
				public double BeginEvaluNavAsset
				{
						get
						{
								return _beginEvaluNavAsset;
						}
						set
						{
								SetProperty(ref _beginEvaluNavAsset, value, "BeginEvaluNavAsset");
						}
				}

				/// <summary>
				/// Shared by the three account handlers; it is only changed inside WorkDispatcher
				/// callbacks, so the rebuild and the updates run on that dispatcher rather than on
				/// the event's thread.
				/// </summary>
				private List<AccountItem> _selectAccountInfos = new List<AccountItem>();

				public LDSwitchOrderViewModel(ClientType clientType = ClientType.Client) : base(clientType)
				{
				}

				protected override void Subscribe()
				{
						base.Subscribe();

						EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Subscribe(SetSysParam);
						EventAggregator.GetEvent<PubSubEvent<AccountsSelectionChangedEventArgs>>().Subscribe(AccountsSelected);

						_capitalSubscriToken = DataChangedHelper.Subscribe<CapitalData>(FilterData.FilterDataCurr, CapitalChanged);
						_exchGroupSubscriToken = DataChangedHelper.Subscribe<ExchGroupData>(FilterData.FilterDataCurr, ExchGroupChanged);
				}
				/// <summary>
				/// Sets split-parameter visibility from SystemConfig, and shows the effect-date
				/// field only when the "strategy_effect_date" system setting is true.
				/// </summary>
				private void SetSysParam(SysParamSetArg obj)
				{
						if (StrategyParamModel.IsNomalTrade)
						{
								//非算法交易 无拆单
								SplitOrderParamModel.IsShowSplitParam = false;
						}
						SplitOrderParamModel.IsShowSplitParam = SystemConfig.IsShowSplitParam;
						//系统设置-交易设置-业务模块-显示生效日期
						bool effectDateVisi = ConfigCenter.Instance.GetConfigBool(ConfigType.SystemSetting, "strategy_effect_date");
						StrategyParamModel.EffectDateVisi = effectDateVisi ? Visibility.Visible : Visibility.Collapsed;
				}


				protected override void Unsubscribe()
				{
						base.Unsubscribe();
						EventAggregator.GetEvent<PubSubEvent<SysParamSetArg>>().Unsubscribe(SetSysParam);
						EventAggregator.GetEvent<PubSubEvent<AccountsSelectionChangedEventArgs>>().Unsubscribe(AccountsSelected);

						DataChangedHelper.Unsubscribe<CapitalData>(_capitalSubscriToken);
						DataChangedHelper.Unsubscribe<ExchGroupData>(_exchGroupSubscriToken);
				}

				/// <summary>
				/// Returns the orders to submit, or to preview when isPreOrder is true; an empty
				/// list means a limit-price check failed and the user has already been alerted.
				/// </summary>
				protected override List<OrderInfo> CreateOrderInfoList(bool isPreOrder)
				{
						var tmpList = SwitchSelectedDataCenter.GetInstance().GetOrderData(_clientType);
						LogHelper.Logger.Debug("调仓交易 获取下单订单列表:" + tmpList.Count
								+ "_" + StrategyParamModel.IsArithmeticTrade +
								"_" + SplitOrderParamModel.IsDoSplitOrder +
								"_" + isPreOrder);
						//订单属性
						string orderOper = "";
						//1、算法交易
						if (StrategyParamModel.IsArithmeticTrade)
						{
								// For algorithmic trades, the operation way is the preview or
								// final strategy value, and no split is done here.
								if (isPreOrder)
								{
										orderOper = _preStrategyOperWay;
								}
								else
								{
										orderOper = _strategyOperWay;
								}
						}
						else
						{
								//2、固定金额/数量/证券拆单
								if (SplitOrderParamModel.IsDoSplitOrder)
								{
										// Before splitting, each order gets its side's price type,
										// because GenerationSplitOrder receives the orders already
										// marked. int.Parse throws if a ParamValue is not an
										// integer.
										if (tmpList is { Count: > 0 })
										{
												foreach (var orderInfo in tmpList)
												{
														if (orderInfo.Direction == 2 || orderInfo.Direction == 6 || orderInfo.Direction == 7)
														{
																orderInfo.PriceType = int.Parse(SellPriceType.ParamValue);
														}
														else
														{
																orderInfo.PriceType = int.Parse(BuyPriceType.ParamValue);
														}
												}
										}
										tmpList = SplitOrderParamModel.GenerationSplitOrder(tmpList);

										LogHelper.Logger.Debug("调仓交易 拆单下单订单列表:" + tmpList.Count);
								}
								if (isPreOrder)
								{
										orderOper = _preOrderOperWay;
								}
								else
								{
										orderOper = _orderOperWay;
								}
						}
						//买入限价单处理
						if (int.Parse(BuyPriceType.ParamValue) == (int)PriceTypeDef.Limit)
						{
								var orderSellList = tmpList.Where(o => o.Direction is 2 or 6 or 7);
								var orderBuyList = tmpList.Except(orderSellList).ToList();
								if (orderBuyList != null && orderBuyList.Count() > 0)
								{
										//不允许参考价格等于0
										var zeroPoint = orderBuyList.Exists(o => (o.LimitPrice + o.LPrice) <= 0);
										if (zeroPoint)
										{
												LogHelper.Logger.Debug("调仓交易 限价买入限价单不允许参考价格为0");
												Alert("买入限价单不允许参考价格为0");
												return new List<OrderInfo>();
										}
								}
						}
						//卖出限价单处理
						if (int.Parse(SellPriceType.ParamValue) == (int)PriceTypeDef.Limit)
						{
								// Same rule for sell orders under sell limit pricing; a single bad
								// order empties the result.
								var orderSellList = tmpList.Where(o => o.Direction is 2 or 6 or 7).ToList();
								if (orderSellList != null && orderSellList.Count() > 0)
								{
										//不允许参考价格等于0
										var zeroPoint = orderSellList.Exists(o => (o.LimitPrice + o.LPrice) <= 0);
										if (zeroPoint)
										{
												LogHelper.Logger.Debug("调仓交易 限价卖出限价单不允许参考价格为0");
												Alert("卖出限价单不允许参考价格为0");
												return new List<OrderInfo>();
										}
								}
						}

						//处理价格类型
						for (var i = tmpList.Count - 1; i >= 0; i--)
						{
								var isBuy = tmpList[i].Direction is not (2 or 6 or 7);
								if (IsSelectBuy && !isBuy)
								{
										tmpList.Remove(tmpList[i]);
										continue;
								}
								if (IsSelectSell && isBuy)
								{
										tmpList.Remove(tmpList[i]);
										continue;
								}
								var pricetype = int.Parse(BuyPriceType.ParamValue);
								// point is the user's buy or sell offset. It is read as a number
								// of ticks when ByAbsoluteValue is set, and as a percentage of the
								// quote otherwise.
								double point = BuyPrice;
								if (!isBuy)
								{
										pricetype = int.Parse(SellPriceType.ParamValue);
										point = SellPrice;
								}

								// Exchanges 3 and 4 take the HK path. Stock types 21 to 49, except
								// 27, are passed to GetPriceType as the derivative flag.
								bool IsHK = tmpList[i].Exchange_no == 3 || tmpList[i].Exchange_no == 4;
								//根据业务类型是否是衍生品业务类型
								bool IsQuanGuan =
										tmpList[i].StockType >= 21 && tmpList[i].StockType <= 49 &&
										tmpList[i].StockType != 27;
								double quotationPriceByPriceType = 0;
								double mPoint = 0;
								var quData = QuotationDC.Instance.GetLastQuotationData(tmpList[i].Exchange_no, tmpList[i].StockCode);
								if (quData != null)
								{
										if (IsHK)
										{
												var LastPrice = ContractCodeCenter.GetQutationPriceByPriceType(0, quData.stockData,
														tmpList[i].Exchange_no);
												// The HK tick comes from the minimum-price table row
												// whose [begin_price, end_price) range holds the
												// last price for this stock type, and falls back to
												// 0.001 when no row matches. For example, 3 ticks at
												// 0.01 gives an offset of 0.03.
												var mMinModel = HKMinimumPriceDataCenter.Instance.InfoDatas.FirstOrDefault(o => o.begin_price <= LastPrice && LastPrice < o.end_price && tmpList[i].StockType == o.stock_type);
												double dMinMarginPrice = 0;
												if (mMinModel != null)
												{
														dMinMarginPrice = (float)mMinModel.step_price;
												}
												else
												{
														dMinMarginPrice = 0.001f;
												}
												if (ByAbsoluteValue)
												{
														mPoint = point * dMinMarginPrice;
												}
												else
												{
														mPoint = ContractCodeCenter.GetQutationPriceByPriceType(pricetype,
																		quData.stockData, tmpList[i].Exchange_no) * point / 100;
												}
												// The HK offset is aligned with the tick and
												// precision through GetHKPrice, rather than plain
												// rounding.
												mPoint = CalculateHelper.GetHKPrice(mPoint, dMinMarginPrice,
														tmpList[i].Precision);
										}
										else
										{
												if (ByAbsoluteValue)
												{
														// For other exchanges, 2 ticks at Step_price 0.01
														// gives 0.02. As a percentage, a quote of 10.00 with
														// point 1 gives 0.1. The result is rounded to the
														// order's precision.
														mPoint = point * tmpList[i].Step_price;
												}
												else
												{
														mPoint = ContractCodeCenter.GetQutationPriceByPriceType(pricetype,
																		quData.stockData, tmpList[i].Exchange_no) * point / 100;
												}
												mPoint = Math.Round(mPoint, tmpList[i].Precision);
										}

										//预弹窗时为了增加拆单数量，不需要根据盘口价格类型处理，因为百分比盘口可能超出最大涨跌幅
										if (isPreOrder)
										{
												// For a preview, the quote for the chosen price type
												// is used directly, except that limit pricing uses
												// mPoint instead.
												quotationPriceByPriceType = ContractCodeCenter.GetQutationPriceByPriceType(pricetype, quData.stockData,
														tmpList[i].Exchange_no);
												if (pricetype == (int)PriceTypeDef.Limit)
												{
														quotationPriceByPriceType = mPoint;
												}

										}
										else
										{
												// For a final non-algorithmic order, the price is
												// mPoint. For an algorithmic one it is quote +
												// mPoint only when Qty_type is 2 or 10; otherwise it
												// stays 0.
												if (StrategyParamModel == null || !StrategyParamModel.IsArithmeticTrade)
												{
														quotationPriceByPriceType = mPoint;
												}
												else
												{
														//掘金数量方式-均价自动的算法类型-修改价格类型为与支持买现价/卖现价/买一/卖一

														if (StrategyParamModel.PriceType.Qty_type == 2
																|| StrategyParamModel.PriceType.Qty_type == 10)
														{
																quotationPriceByPriceType =
																		ContractCodeCenter.GetQutationPriceByPriceType(pricetype,
																				quData.stockData, tmpList[i].Exchange_no) + mPoint;
														}

												}
										}
								}
								else
								{
										LogHelper.Logger.Error("没有获取到" + tmpList[i].StockCode + "的行情，将不会展示在待执行订单中！");
										MessageLogCenter.Instance.AddErrorMessage("没有获取到" + tmpList[i].StockCode + "的行情，将不会展示在待执行订单中！");
										tmpList.Remove(tmpList[i]);
										continue;
								}

								int orderPriceType = 0;
								if (IsHK)
								{

										// The declared price type comes from DeclareTypeInfo on
										// the HK path. For market pricing it comes from the SH
										// (exchange 1) or SZ info for the side. Anything else is
										// declared as 1.
										orderPriceType = DeclareTypeInfo.Qty_type;
								}
								else
								{
										//上海买入价格类型PriceTypeSH有五档市价和限价
										//上海卖出价格类型PriceTypeSH有五档市价和限价
										//深圳买入价格类型PriceTypeSZ只有限价
										//深圳卖出价格类型PriceTypeSZ只有限价
										if (pricetype == (int)PriceTypeDef.MarketPrice)
										{
												orderPriceType = isBuy ? (tmpList[i].Exchange_no == 1 ? SHBuyPriceTypeInfo.Price_type : SZBuyPriceTypeInfo.Price_type) : (tmpList[i].Exchange_no == 1 ? SHSellPriceTypeInfo.Price_type : SZSellPriceTypeInfo.Price_type);
										}
										else
										{
												//限价
												orderPriceType = 1;
										}
								}
								var prePriceType = GetPriceType(pricetype, isBuy, IsHK, IsQuanGuan);

								// MaxQty records the unsplit volume before GenerationOrder may
								// divide the order.
								tmpList[i].MaxQty = (double)tmpList[i].VolumeTotalOriginal;
								tmpList[i].Order_oper_way = orderOper;
								//限价不进行参考价格调整
								if (pricetype == (int)PriceTypeDef.Limit)
								{
										// LPrice must take the incoming LimitPrice before that
										// field is overwritten with the computed price below.
										// OrderAmt is then, for example, 10.5 × 1000 = 10500.
										tmpList[i].LPrice = tmpList[i].LimitPrice;
										tmpList[i].OrderAmt = tmpList[i].LPrice * tmpList[i].VolumeTotalOriginal;
								}
								tmpList[i].LimitPrice = quotationPriceByPriceType;
								tmpList[i].OffsetPrice = mPoint;
								tmpList[i].PriceType = pricetype;
								tmpList[i].PrePriceType = prePriceType;
								tmpList[i].OrderPriceType = orderPriceType;

						}
						//未进行预弹窗-必须计算拆单
						//非拆单且非算法交易还需要自动拆单
						if (!SplitOrderParamModel.IsDoSplitOrder && !StrategyParamModel.IsArithmeticTrade)
						{
								// When neither a manual split nor an algorithm applied, orders are
								// still split automatically, so the volume limits are respected on
								// every path.
								tmpList = GenerationOrder(tmpList);
								LogHelper.Logger.Debug("调仓交易 自动拆单下单最大数量限制订单列表:" + tmpList.Count);
						}
						return tmpList;
				}
				protected override void DoAfterOrder()
				{
						base.DoAfterOrder();

						// When the "clean_code" setting is on, a clear event tagged with this
						// client type is published after an order is placed.
						if (ConfigCenter.Instance.GetConfigBool(_configType, "clean_code"))
						{
								//交易后清除代码框
								EventAggregator.GetEvent<PubSubEvent<SwitchAfterOrderClearEventArgs>>().Publish(new SwitchAfterOrderClearEventArgs()
								{
										ClientType = _clientType
								});
						}
				}
				protected override void DoSetParam()
				{
						base.DoSetParam();
						// The offset mode is re-read only when the dialog returns true.
						// "offset_way" defaults to true, which means absolute, and ByPercentage is
						// always its opposite.
						DlgSwitchExeParamViewModel vm = new DlgSwitchExeParamViewModel(_configType);
						if (ShowDialog<DlgSwitchExeParamView>(vm) == true)
						{
								ByAbsoluteValue = ConfigCenter.Instance.GetConfigBool(_configType, "offset_way", true);
								ByPercentage = !ByAbsoluteValue;
						}
				}

				#region 账户组建立仓位时价核算或当日价核算之一
				private void AccountsSelected(AccountsSelectionChangedEventArgs args)
				{
						// Selection events from other client types are ignored, so each view keeps
						// its own account list.
						if (this._clientType != args.ClientType)
						{
								return;
						}
						WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
						{
								// The list is rebuilt from scratch each time. A null or empty
								// selection leaves it empty, so all three totals become 0. Null
								// entries, and accounts rejected by filterOrderAccountByPdNo, are
								// skipped.
								_selectAccountInfos.Clear();
								if (args.SelectedAccounts != null)
								{
										foreach (var info in args.SelectedAccounts)
										{
												//组合证券账户同一机构组合策略交易暂不支持，过滤掉组合证券账户
												if (info != null && FilterAccountHelper.filterOrderAccountByPdNo(info.PdNo))
												{
														_selectAccountInfos.Add(info);
												}
										}
								}
								BanlanceValue = _selectAccountInfos.Sum(p => p.AccountInfo.Available);
								NavValue = _selectAccountInfos.Sum(p => p.Nav);
								BeginEvaluNavAsset = _selectAccountInfos.Sum(p => p.BeginEvaluNAVAsset);
						});
				}

				private void CapitalChanged(DataChangedEventArgs<CapitalData> obj)
				{
						WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
						{
								var hadChanged = false;
								foreach (var item in obj.Datas)
								{
										// An account matches only when both the exchange group
										// number and the asset account number agree, and only the
										// first match in the list is updated.
										var tmpAccountInfo = _selectAccountInfos.FirstOrDefault(p => p.ExchGroupNo == item.Account.ExchGroup.No && p.AssetAccoNo == item.Account.AssetAccount.No);
										if (tmpAccountInfo != null)
										{
												tmpAccountInfo.AccountInfo.Available = item.Available;
												hadChanged = true;
										}
								}
								// The balance is re-summed only if at least one selected account
								// was updated.
								if (hadChanged)
								{
										BanlanceValue = _selectAccountInfos.Sum(p => p.AccountInfo.Available);
								}
						});
				}

				private void ExchGroupChanged(DataChangedEventArgs<ExchGroupData> obj)
				{
						WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
						{
								var hadChanged = false;
								foreach (var item in obj.Datas)
								{
										// Matching is by exchange group number alone, and only the
										// first selected account with that number gets the new NAV
										// figures.
										var tmpAccountInfo = _selectAccountInfos.FirstOrDefault(p => p.ExchGroupNo == item.No);
										if (tmpAccountInfo != null)
										{
												tmpAccountInfo.Nav = item.Nav.nav_asset;
												tmpAccountInfo.BeginEvaluNAVAsset = item.Nav.begin_evalu_nav_asset;

												hadChanged = true;
										}
								}
								if (hadChanged)
								{
										// Both NAV totals are re-summed together, so they always
										// reflect the same update.
										NavValue = _selectAccountInfos.Sum(p => p.Nav);
										BeginEvaluNavAsset = _selectAccountInfos.Sum(p => p.BeginEvaluNAVAsset);
								}
						});
				}

				#endregion
		}
}
