/*
 * Builds a multi-month option quote board of calls and puts by strike for a chosen exchange,
 * option type and set of contract months. Choosing an exchange fills the option types, choosing a
 * type sets the underlying code and lists the current and future months, and each change to the
 * checked months, ExecPrice or PriceRange rebuilds the rows through GetInfo on the work
 * dispatcher. Every underlying and option code seen is added to _subList under its lock, and the
 * whole list is resubscribed after each rebuild. Incoming quotes are routed by OnQuotationRecevied
 * into TargetCodeLastPrice and the matching rows, while buy/sell selections on rows are published
 * through the event aggregator.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using TradeBase.Option;
using TradeBase.Option.Model;
using DC = WELVAVEX.Client.DataCenter.DC;
namespace TradeBase
{
	/// <summary>
	/// MultiOptionTViewModel
	/// </summary>
	public class MultiOptionTViewModel : ViewModelBase, IQuotaCallBack
	{
		/// <summary>
		/// Codes to subscribe for quotes, deduplicated by StockCodeNo; shared between the
		/// SelectedOptionType setter and GetInfo's dispatched work, so it is always read or written
		/// under lock (_subList), and shown code only ever adds to it.
		/// </summary>
		private List<SubQuotationCode> _subList = new List<SubQuotationCode>();

		private ObservableCollectionEx<OrderQtyTypeInfo> _exchInfos = new ObservableCollectionEx<OrderQtyTypeInfo>();
		private ObservableCollectionEx<OptionTypeData> _optionTypes = new ObservableCollectionEx<OptionTypeData>();
		private ObservableCollection<MultiCbxBaseData> _contractCodeInfos = new ObservableCollection<MultiCbxBaseData>();
		private ObservableCollection<MultiCbxBaseData> _checkedContractCodeInfos = new ObservableCollection<MultiCbxBaseData>();

		private OrderQtyTypeInfo _selectedExchInfo;
		private OptionTypeData _selectedOptionType;

		private double _execPrice;
		/// <summary>
		/// Number of strikes kept on each side of the execution price; with 5, up to 6 calls and 6
		/// puts at or below it and 5 of each above it are shown.
		/// </summary>
		private int _priceRange = 5;

		private Visibility _targetCodeVisi;
		/// <summary>
		/// Exchange number used to look up the underlying, set to the selected option exchange
		/// number minus 1000.
		/// </summary>
		private int _targetCodeExchNo;
		private string _targetCode;
		private double _targetCodeLastPrice;

		private ObservableCollectionEx<OptionTInfo> _infoList = new ObservableCollectionEx<OptionTInfo>();

		public MultiOptionTViewModel(ClientType clientType, ConfigType configType)
		{
			_clientType = clientType;
			_configType = configType;

			InitExchNoInfos();

			// The handler is attached to the collection created in the field initializer, so
			// checking or unchecking months in it triggers GetInfo.
			CheckedContractCodeInfos.CollectionChanged += CheckedContractCodeInfos_CollectionChanged;
		}

		private void InitExchNoInfos()
		{
			// Keeps only "exch_no" dictionary entries whose value parses as an integer of at least
			// 1000; for example "1001" is kept while "7" or a non-numeric value is skipped, and
			// the number is stored in Qty_type.
			foreach (var item in DataDictionaryCenter.Instance.DataDictionarys.Where(p => p.Dictionary_Field == "exch_no").ToList())
			{
				int tmp = 0;
				if (int.TryParse(item.Item_value, out tmp) && tmp >= 1000)
				{
					ExchInfos.Add(new OrderQtyTypeInfo(item.Item_name, tmp));
				}
			}
		}

		public ObservableCollectionEx<OrderQtyTypeInfo> ExchInfos
		{
			get { return _exchInfos; }
			set { SetProperty(ref _exchInfos, value); }
		}

		public OrderQtyTypeInfo SelectedExchInfo
		{
			get { return _selectedExchInfo; }
			set
			{
				SetProperty(ref _selectedExchInfo, value);
				if (value != null)
				{
					// Option types are filtered by ExchNo equal to the selected exchange number,
					// and a new collection replaces the old one.
					OptionTypes = new ObservableCollectionEx<OptionTypeData>(
										DC.OptionTypeDC.Ins.AllData().Where(o => o.ExchNo == SelectedExchInfo.Qty_type));
					// For example, a selected exchange of 1002 gives 2 as the underlying exchange
					// number.
					TargetCodeExchNo = SelectedExchInfo.Qty_type - 1000;
					// Only exchanges 1001 and 1002 show the target code, and GetInfo skips the
					// default execution price estimate for exactly these two.
					if (SelectedExchInfo.Qty_type == 1001 || SelectedExchInfo.Qty_type == 1002)
					{
						TargetCodeVisi = Visibility.Visible;
					}
					else
					{
						TargetCodeVisi = Visibility.Collapsed;
					}
				}
				else
				{
					// Clearing the exchange empties the option types but leaves TargetCodeVisi and
					// TargetCodeExchNo as they were.
					OptionTypes = new ObservableCollectionEx<OptionTypeData>();
				}
			}
		}

		public ObservableCollectionEx<OptionTypeData> OptionTypes
		{
			get { return _optionTypes; }
			set { SetProperty(ref _optionTypes, value); }
		}

		public OptionTypeData SelectedOptionType
		{
			get { return _selectedOptionType; }
			set
			{
				SetProperty(ref _selectedOptionType, value);
				if (value != null)
				{
					TargetCode = value.ContrcCode;
					// The last price resets to 0 until a quote for the new target code arrives in
					// OnQuotationRecevied.
					TargetCodeLastPrice = 0;

					// Looks up the underlying on TargetCodeExchNo so the TargetCode quote is
					// subscribed below, adding it only when its CodeNo is not already listed.
					var codeInfo = DC.CodeDC.Ins.FastFindFirst(TargetCodeExchNo, TargetCode);
					lock (_subList)
					{
						if (codeInfo != null && codeInfo.CodeInfo != null &&
							_subList.FirstOrDefault(o => o.StockCodeNo == codeInfo.CodeInfo.CodeNo) == null)
						{
							_subList.Add(new SubQuotationCode
							{
								Code = codeInfo.CodeInfo.Code,
								ExchangeNo = codeInfo.CodeInfo.ExchangeNo,
								StockCodeNo = codeInfo.CodeInfo.CodeNo
							});
						}
					}

					if (value.OptionTargetList != null)
					{
						List<MultiCbxBaseData> tmp = new List<MultiCbxBaseData>();
						// The second OrderBy is a stable sort, so months end up ordered by year
						// and then by month within each year.
						foreach (var item in value.OptionTargetList.OrderBy(o => o.DeliMonth).OrderBy(p => p.DeliYear))
						{
							// Keeps months from the current one onward; if the current month is 6
							// of year Y, month 5 of Y is dropped and month 6 of Y is kept.
							int tmpYear = DateTime.Now.Year;
							int tmpMonth = DateTime.Now.Month;
							if (item.DeliYear > tmpYear ||
								(item.DeliYear == tmpYear && item.DeliMonth >= tmpMonth))
							{
								tmp.Add(new MultiCbxBaseData
								{
									ID = item.ContrcCodeNo,
									ViewName = item.ToString(),
									IsCheck = false
								});
							}
						}
						// ContractCodeInfos holds the choices, while CheckedContractCodeInfos
						// holds what is checked and drives GetInfo.
						ContractCodeInfos = new ObservableCollection<MultiCbxBaseData>(tmp);
					}
					else
					{
						ContractCodeInfos = new ObservableCollection<MultiCbxBaseData>();
					}

					List<SubQuotationCode> subCopy;
					lock (_subList)
					{
						// The list is copied under the lock so the subscription calls run outside
						// it; all previous subscriptions of this object are removed and the full
						// list is subscribed again.
						subCopy = _subList.ToList();
					}
					DC.QuotationDC.Instance.RemoveSubQuotation(this);
					DC.QuotationDC.Instance.SubBatchQuotation(subCopy, this);
				}
				else
				{
					// A null type clears the target code, its price and the month list.
					TargetCode = "";
					TargetCodeLastPrice = 0;
					ContractCodeInfos = new ObservableCollection<MultiCbxBaseData>();
				}
			}
		}

		public ObservableCollection<MultiCbxBaseData> ContractCodeInfos
		{
			get { return _contractCodeInfos; }
			set { SetProperty(ref _contractCodeInfos, value); }
		}

		public ObservableCollection<MultiCbxBaseData> CheckedContractCodeInfos
		{
			get { return _checkedContractCodeInfos; }
			set
			{
				// Replacing the whole collection rebuilds only when SetProperty reports a changed
				// value.
				if (SetProperty(ref _checkedContractCodeInfos, value))
				{
					GetInfo();
				}
			}
		}

		public double ExecPrice
		{
			get { return _execPrice; }
			set
			{
				if (SetProperty(ref _execPrice, value))
				{
					GetInfo();
				}
			}
		}

		public int PriceRange
		{
			get { return _priceRange; }
			set
			{
				if (SetProperty(ref _priceRange, value))
				{
					GetInfo();
				}
			}
		}

		public Visibility TargetCodeVisi
		{
			get { return _targetCodeVisi; }
			set { SetProperty(ref _targetCodeVisi, value); }
		}

		public int TargetCodeExchNo
		{
			get { return _targetCodeExchNo; }
			set { SetProperty(ref _targetCodeExchNo, value); }
		}

		public string TargetCode
		{
			get { return _targetCode; }
			set { SetProperty(ref _targetCode, value); }
		}

		public double TargetCodeLastPrice
		{
			get { return _targetCodeLastPrice; }
			set { SetProperty(ref _targetCodeLastPrice, value); }
		}

		public ObservableCollectionEx<OptionTInfo> InfoList
		{
			get { return _infoList; }
			set { SetProperty(ref _infoList, value); }
		}

		private void CheckedContractCodeInfos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			GetInfo();
		}

		/// <summary>
		/// Rebuilds InfoList on the work dispatcher: detaches handlers from the old rows so they
		/// stop publishing, publishes a clear event, builds rows for each checked month, swaps
		/// InfoList on the UI thread, then resubscribes all collected codes.
		/// </summary>
		public void GetInfo()
		{
			WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
			{
				#region 事件销毁
				foreach (var item in InfoList)
				{
					if (item.Call != null)
					{
						item.Call.IsBuySelectedChangedHandler -= SelectedChangedHandler;
						item.Call.IsSellSelectedChangedHandler -= SelectedChangedHandler;
					}

					if (item.Put != null)
					{
						item.Put.IsBuySelectedChangedHandler -= SelectedChangedHandler;
						item.Put.IsSellSelectedChangedHandler -= SelectedChangedHandler;
					}
				}
				#endregion

				// Tells subscribers to drop earlier selections, since the rows they came from are
				// about to be replaced.
				ClearSelectedHandler();

				List<OptionTInfo> tmpList = new List<OptionTInfo>();
				// An ExecPrice below 0.000001 counts as not entered, and the underlying's last
				// price is used instead.
				double execPriceEx = ExecPrice < 0.000001 ? TargetCodeLastPrice : ExecPrice;
				lock (_subList)
				{
				foreach (var item in CheckedContractCodeInfos)
				{
					List<OptionTInfo> optInfo = new List<OptionTInfo>();

					OptionTargetData tmpOptTargetData = DC.OptionTargetDC.Ins.FastFindFirst(item.ID);
					if (tmpOptTargetData != null && tmpOptTargetData.CodeList != null)
					{
						// When no price is known and the exchange is not 1001 or 1002, the
						// underlying's latest quote is used; once set to a nonzero value, that
						// price also serves every later checked month in this loop.
						if (execPriceEx < 0.000001 &&
							SelectedExchInfo.Qty_type != 1001 &&
							SelectedExchInfo.Qty_type != 1002)
						{
							//没有手动输入执行价，且期货/主力没有还选标的合约时，默认计算执行价
							execPriceEx = GetTargetQuotPrice(tmpOptTargetData);
						}
						var tmpTargetCodeList = tmpOptTargetData.CodeList;

						#region
						// Strikes at or below the execution price, nearest first; counters compare
						// with > PriceRange, so each side accepts PriceRange + 1 contracts here,
						// for example 0 through 5 passes to accept 6 when PriceRange is 5.
						var tmpACodeList = tmpTargetCodeList.Where(o => o.CodeInfo.ExecPrice <= execPriceEx).OrderByDescending(p => p.CodeInfo.ExecPrice);
						int tmpACallIndex = 0;
						int tmpAPutIndex = 0;
						foreach (var code in tmpACodeList)
						{
							if (tmpACallIndex > PriceRange && tmpAPutIndex > PriceRange)
							{
								break;
							}

							// One row per strike holds both the call and the put; strikes are
							// matched by exact double equality.
							var tmpQuotInfo = optInfo.FirstOrDefault(o => o.ExecPrice == code.CodeInfo.ExecPrice);
							if (tmpQuotInfo == null)
							{
								var tmpTargetione = DC.OptionTargetDC.Ins.FastFindFirst(item.ID);

								tmpQuotInfo = new OptionTInfo();

								tmpQuotInfo.TargetContrcCodeNo = tmpTargetione.ContrcCodeNo;
								tmpQuotInfo.TargetContrcCode = tmpTargetione.ContrcCode;
								tmpQuotInfo.DeliMonth = tmpTargetione.DeliMonth;
								tmpQuotInfo.TargetExchNo = tmpTargetione.ExchNo;
								tmpQuotInfo.ExecPrice = code.CodeInfo.ExecPrice;
								optInfo.Add(tmpQuotInfo);

								// The underlying is looked up on the option exchange number minus
								// 1000 and subscribed so the row's TargetCodeLastPrice can update.
								var tmpTargetCodeInfo = DC.CodeDC.Ins.FastFindFirst(tmpTargetione.ExchNo - 1000, tmpTargetione.ContrcCode);
								if (tmpTargetCodeInfo != null && tmpTargetCodeInfo.CodeInfo != null &&
									_subList.FirstOrDefault(o => o.StockCodeNo == tmpTargetCodeInfo.CodeInfo.CodeNo) == null)
								{
									_subList.Add(new SubQuotationCode
									{
										Code = tmpTargetCodeInfo.CodeInfo.Code,
										ExchangeNo = tmpTargetCodeInfo.CodeInfo.ExchangeNo,
										StockCodeNo = tmpTargetCodeInfo.CodeInfo.CodeNo
									});
								}
							}

							// OptionType 1 fills the call side and any other value fills the put
							// side; a row is still created when its side is already full, so it
							// may hold only one leg.
							if (code.CodeInfo.OptionType == 1)
							{
								if (tmpACallIndex > PriceRange)
								{
									continue;
								}
								tmpACallIndex++;

								tmpQuotInfo.Call = new OptionTQuotInfo(code);
								tmpQuotInfo.Call.IsBuySelectedChangedHandler += SelectedChangedHandler;
								tmpQuotInfo.Call.IsSellSelectedChangedHandler += SelectedChangedHandler;
							}
							else
							{
								if (tmpAPutIndex > PriceRange)
								{
									continue;
								}
								tmpAPutIndex++;

								tmpQuotInfo.Put = new OptionTQuotInfo(code);
								tmpQuotInfo.Put.IsBuySelectedChangedHandler += SelectedChangedHandler;
								tmpQuotInfo.Put.IsSellSelectedChangedHandler += SelectedChangedHandler;
							}

							// Subscribes the option contract itself so UpdateQuot can refresh this
							// leg.
							if (_subList.FirstOrDefault(o => o.StockCodeNo == code.CodeInfo.CodeNo) == null)
							{
								_subList.Add(new SubQuotationCode
								{
									Code = code.CodeInfo.Code,
									ExchangeNo = code.CodeInfo.ExchangeNo,
									StockCodeNo = code.CodeInfo.CodeNo
								});
							}
						}
						#endregion

						#region
						// Strikes strictly above the execution price, nearest first; the >= checks
						// stop each side at PriceRange contracts. With an execution price of 0,
						// the lowest PriceRange strikes above zero land here.
						var tmpBCodeList = tmpTargetCodeList.Where(o => o.CodeInfo.ExecPrice > execPriceEx).OrderBy(p => p.CodeInfo.ExecPrice);
						tmpACallIndex = 0;
						tmpAPutIndex = 0;
						foreach (var code in tmpBCodeList)
						{
							if (tmpACallIndex >= PriceRange && tmpAPutIndex >= PriceRange)
							{
								break;
							}

							var tmpQuotInfo = optInfo.FirstOrDefault(o => o.ExecPrice == code.CodeInfo.ExecPrice);
							if (tmpQuotInfo == null)
							{
								var tmpTargetione = DC.OptionTargetDC.Ins.FastFindFirst(item.ID);

								tmpQuotInfo = new OptionTInfo();

								tmpQuotInfo.TargetContrcCodeNo = tmpTargetione.ContrcCodeNo;
								tmpQuotInfo.TargetContrcCode = tmpTargetione.ContrcCode;
								tmpQuotInfo.DeliMonth = tmpTargetione.DeliMonth;
								tmpQuotInfo.TargetExchNo = tmpTargetione.ExchNo;
								tmpQuotInfo.ExecPrice = code.CodeInfo.ExecPrice;
								optInfo.Add(tmpQuotInfo);

								var tmpTargetCodeInfo = DC.CodeDC.Ins.FastFindFirst(tmpTargetione.ExchNo - 1000, tmpTargetione.ContrcCode);
								if (tmpTargetCodeInfo != null && tmpTargetCodeInfo.CodeInfo != null &&
									_subList.FirstOrDefault(o => o.StockCodeNo == tmpTargetCodeInfo.CodeInfo.CodeNo) == null)
								{
									_subList.Add(new SubQuotationCode
									{
										Code = tmpTargetCodeInfo.CodeInfo.Code,
										ExchangeNo = tmpTargetCodeInfo.CodeInfo.ExchangeNo,
										StockCodeNo = tmpTargetCodeInfo.CodeInfo.CodeNo
									});
								}
							}

							if (code.CodeInfo.OptionType == 1)
							{
								if (tmpACallIndex >= PriceRange)
								{
									continue;
								}
								tmpACallIndex++;

								tmpQuotInfo.Call = new OptionTQuotInfo(code);
								tmpQuotInfo.Call.IsBuySelectedChangedHandler += SelectedChangedHandler;
								tmpQuotInfo.Call.IsSellSelectedChangedHandler += SelectedChangedHandler;
							}
							else
							{
								if (tmpAPutIndex >= PriceRange)
								{
									continue;
								}
								tmpAPutIndex++;

								tmpQuotInfo.Put = new OptionTQuotInfo(code);
								tmpQuotInfo.Put.IsBuySelectedChangedHandler += SelectedChangedHandler;
								tmpQuotInfo.Put.IsSellSelectedChangedHandler += SelectedChangedHandler;
							}

							if (_subList.FirstOrDefault(o => o.StockCodeNo == code.CodeInfo.CodeNo) == null)
							{
								_subList.Add(new SubQuotationCode
								{
									Code = code.CodeInfo.Code,
									ExchangeNo = code.CodeInfo.ExchangeNo,
									StockCodeNo = code.CodeInfo.CodeNo
								});
							}
						}
						#endregion

						// Each month's rows are sorted by strike and appended, so the board groups
						// rows by the order of the checked months.
						tmpList.AddRange(optInfo.OrderBy(o => o.ExecPrice).ToList());
					}
				}
				}

				// Invoke blocks until the UI thread has replaced InfoList, so the subscription
				// below follows the new rows.
				Dispatcher.Invoke(() =>
				{
					InfoList = new ObservableCollectionEx<OptionTInfo>(tmpList);
				});

				List<SubQuotationCode> subCopy;
				lock (_subList)
				{
					subCopy = _subList.ToList();
				}
				DC.QuotationDC.Instance.RemoveSubQuotation(this);
				DC.QuotationDC.Instance.SubBatchQuotation(subCopy, this);
			});
		}

		/// <summary>
		/// Finds the underlying by ContrcCodeNo, then by exchange number minus 1000 with the code
		/// as given, upper case and lower case, returning 0 when none match; otherwise returns the
		/// last futures price from the latest quotation, or 0 without one.
		/// </summary>
		private double GetTargetQuotPrice(OptionTargetData targetCode)
		{
			double result = 0;
			int exchNo = 0;
			string contrcCode = "";
			var tmpInfo = DC.CodeDC.Ins.FastFindFirst(targetCode.ContrcCodeNo);
			if (tmpInfo != null && tmpInfo.CodeInfo != null)
			{
				exchNo = tmpInfo.CodeInfo.ExchangeNo;
				contrcCode = tmpInfo.CodeInfo.Code;
			}
			else
			{
				tmpInfo = DC.CodeDC.Ins.FastFindFirst(targetCode.ExchNo - 1000, targetCode.ContrcCode);
				if (tmpInfo != null && tmpInfo.CodeInfo != null)
				{
					exchNo = tmpInfo.CodeInfo.ExchangeNo;
					contrcCode = tmpInfo.CodeInfo.Code;
				}
				else
				{
					tmpInfo = DC.CodeDC.Ins.FastFindFirst(targetCode.ExchNo - 1000, targetCode.ContrcCode.ToUpper());
					if (tmpInfo != null && tmpInfo.CodeInfo != null)
					{
						exchNo = tmpInfo.CodeInfo.ExchangeNo;
						contrcCode = tmpInfo.CodeInfo.Code;
					}
					else
					{
						tmpInfo = DC.CodeDC.Ins.FastFindFirst(targetCode.ExchNo - 1000, targetCode.ContrcCode.ToLower());
						if (tmpInfo != null && tmpInfo.CodeInfo != null)
						{
							exchNo = tmpInfo.CodeInfo.ExchangeNo;
							contrcCode = tmpInfo.CodeInfo.Code;
						}
						else
						{
							return result;
						}
					}
				}
			}

			// Passes 5000 to GetLastQuotationData as given.
			var quotInfo = DC.QuotationDC.Instance.GetLastQuotationData(exchNo, contrcCode, 5000);
			if (quotInfo != null)
			{
				result = quotInfo.futuData.LastPrice;
			}

			return result;
		}

		/// <summary>
		/// The sender is cast to OptionTQuotInfo, so the handler must only be attached to call or
		/// put leg objects, as GetInfo does.
		/// </summary>
		private void SelectedChangedHandler(object sender, bool isBuy)
		{
			OptionSelectTInfoEventArgs args = new OptionSelectTInfoEventArgs();
			args.ClientType = _clientType;
			args.TQuotInfo = (OptionTQuotInfo)sender;
			args.IsBuy = isBuy;
			args.IsClear = false;

			EventAggregator.GetEvent<PubSubEvent<OptionSelectTInfoEventArgs>>().Publish(args);
		}

		private void ClearSelectedHandler()
		{
			OptionSelectTInfoEventArgs args = new OptionSelectTInfoEventArgs();
			args.ClientType = _clientType;
			args.TQuotInfo = null;
			args.IsBuy = true;
			// IsClear set with no TQuotInfo marks a reset of all selections for this client type
			// rather than a single pick.
			args.IsClear = true;

			EventAggregator.GetEvent<PubSubEvent<OptionSelectTInfoEventArgs>>().Publish(args);
		}

		public void OnQuotationRecevied(QuotationData obj)
		{
			if (obj == null)
			{
				return;
			}

			// Updated on the calling thread before the dispatched work below; a stock price is
			// NewPrice divided by PriceUnit, using 1000 when PriceUnit is 0, so 12345 with unit 0
			// gives 12.345.
			if (TargetCodeExchNo == obj.ExchangeNo && TargetCode == obj.Code)
			{
				TargetCodeLastPrice = (obj.stockData == null) ? obj.futuData.LastPrice : (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
			}

			// Rows are scanned on the work dispatcher; the first call or put whose exchange and
			// code match gets the futures data, and return then ends the whole scan, so at most
			// one leg is updated and later rows' underlying prices are not touched by this quote.
			WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
			{
				foreach (var item in InfoList)
				{
					if (item == null) continue;

					// Rows store the option exchange number, so 1000 is subtracted to compare with
					// the quote's exchange.
					if (item.TargetExchNo - 1000 == obj.ExchangeNo && item.TargetContrcCode == obj.Code)
					{
						item.TargetCodeLastPrice = (obj.stockData == null) ? obj.futuData.LastPrice : (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
					}

					if (item.Call != null &&
						item.Call.ExchNo == obj.ExchangeNo && item.Call.ContrcCode == obj.Code)
					{
						item.Call.UpdateQuot(obj.futuData);
						return;
					}
					if (item.Put != null &&
						item.Put.ExchNo == obj.ExchangeNo && item.Put.ContrcCode == obj.Code)
					{
						item.Put.UpdateQuot(obj.futuData);
						return;
					}
				}
			});
		}

		public override void UnInit()
		{
			// Drops every quote subscription held by this object before the base cleanup runs.
			DC.QuotationDC.Instance.RemoveSubQuotation(this);
			base.UnInit();
		}
	}
}
