/*
 * Shows futures positions for one product, either today's live positions or the positions on one
 * past date. The selection arrives as a FutuStockOpenInfoSelectedFutuChangeArgs event.
 * UpdateShowInfo stores it in fields that every later refresh reads, clears the display, and
 * refreshes on a background task. Today's data is read from the futures trading data center and
 * re-read on a timer. History is fetched page by page from a report query, accumulated in
 * hisFutuPosiLists, and shown once the last page arrives. Both paths keep only contracts whose
 * two-letter prefix matches the selection.
 */
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using LDsdkDefineEx;
namespace WELVAVEX.Client.FuturesSpot
{
	public class FutuStockOpenFutuPositionInfoViewModel : LDWindowViewModel , IQuotaCallBack
	{
		#region IQuotaCallBack
		bool IsCurrData;//是否当日，1-当日，0-历史
		int InitDate = 0;//初始化日期
		int ProductNo = 0;//品种编号
		int AssetAccountNo = 0;//交易账户
		bool IsFromIndex = false;//是否是从指数点击穿透的
		string IndexSub;
		public void OnQuotationRecevied(QuotationData obj)
		{

		}
		#endregion

		#region 属性
		private ObservableCollection<FutuStockOpenFutuPositionModel> _FutuPosiInfos = new ObservableCollection<FutuStockOpenFutuPositionModel>();
		public ObservableCollection<FutuStockOpenFutuPositionModel> FutuPosiInfos
		{
			get { return _FutuPosiInfos; }
			set { this.SetProperty(ref _FutuPosiInfos, value); }
		}
		#endregion

		/// <summary>
		/// 1、切换时查询当日
		/// 2、定时请求当日
		/// </summary>
		System.Timers.Timer timer = new System.Timers.Timer();
		/// <summary>
		/// Page size for the history query. A page returned this full triggers a request for the
		/// next one.
		/// </summary>
		int maxQueryCount = 100;
		/// <summary>
		/// Accumulates history rows across pages. RefreshShowInfo resets it.
		/// </summary>
		List<FutuStockOpenFutuPositionModel> hisFutuPosiLists = new List<FutuStockOpenFutuPositionModel>();
		List<SubQuotationCode> subCodes = new List<SubQuotationCode>();

		public FutuStockOpenFutuPositionInfoViewModel()
			: base()
		{
			// Selection changes drive UpdateShowInfo. UnInit removes this subscription.
			EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<FutuStockOpenInfoSelectedFutuChangeArgs>>().Subscribe(UpdateShowInfo);
			int time = 0;
			time = unchecked((int)DateTime.Now.Ticks);
			// Next(2000) returns 0 to 1999, so the interval falls between 4000 and 5999 ms. The
			// seed is the lower 32 bits of the current tick count.
			timer.Interval = 4000 + new Random(time).Next(2000);
			timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
			// The timer runs from construction, before any selection arrives. UpdateShowInfo later
			// starts or stops it according to IsCurrData.
			timer.Enabled = true;
		}

		//定时器只有在更新当前持仓的开仓信息时有效
		long intTimer;
		/// <summary>
		/// No SynchronizingObject is set, so System.Timers.Timer raises Elapsed on a thread-pool
		/// thread. The refresh itself is handed to myDispatachInvoke.
		/// </summary>
		private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			myDispatachInvoke(() =>
			{
				// Interlocked.Exchange sets the flag and returns its old value. A tick that finds
				// 1 skips the refresh instead of overlapping one that is still running. The flag
				// returns to 0 after RefreshShowInfo.
				if (Interlocked.Exchange(ref intTimer, (long)1) == 0)
				{
					RefreshShowInfo();
					Interlocked.Exchange(ref intTimer, 0);
				}
			});
		}

		#region 刷新
		public void UpdateShowInfo(FutuStockOpenInfoSelectedFutuChangeArgs updateargs = null)
		{
			// A null argument, which is the parameter default, changes nothing.
			if (updateargs != null)
			{
				IsCurrData = updateargs.IsCurrData;
				InitDate = updateargs.InitDate;
				ProductNo = (int)updateargs.Product_No;
				AssetAccountNo = (int)updateargs.FutuAssetAccountNo;
				IsFromIndex = updateargs.IsFromIndex;
				IndexSub = updateargs.IndexSub;
				// The display is cleared at once, so the previous selection's rows disappear
				// before the new data arrives.
				subCodes = new List<SubQuotationCode>();
				FutuPosiInfos = new ObservableCollection<FutuStockOpenFutuPositionModel>();
				// For today's data the timer keeps refreshing afterwards. For history it is
				// stopped, so the paged query is not restarted on every tick.
				Task.Factory.StartNew(() =>
				{
					RefreshShowInfo();
					if (IsCurrData)
						timer.Start();
					else
						timer.Stop();
				});
			}
		}

		public void RefreshShowInfo()
		{
			// Each refresh discards the previous results, including any history pages gathered so
			// far.
			hisFutuPosiLists = new List<FutuStockOpenFutuPositionModel>();
			subCodes = new List<SubQuotationCode>();
			FutuPosiInfos = new ObservableCollection<FutuStockOpenFutuPositionModel>();
			if (IsCurrData)//当日持仓
				GetCurrPosiInfos();
			else//历史持仓
				GetHisPosiInfos();
		}
		#endregion

		#region 刷新当日持仓
		/// <summary>
		/// 获取账户期货各品种持仓信息
		/// </summary>
		private void GetCurrPosiInfos()
		{
			// A null result from the data center leaves templist empty, so an empty grid is shown.
			var request = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetPositionInfo();

			List<FutuStockOpenFutuPositionModel> templist = new List<FutuStockOpenFutuPositionModel>();
			if (request != null)
			{
				for (var i = 0; i < request.Count; i++)
				{
					PositionInfoModel tempinfo = request[i];
					// A code shorter than two characters cannot give a prefix, so it is resolved
					// from Contract_code_no and written back into the position object itself.
					if (tempinfo.Contract_code == null || tempinfo.Contract_code.Length < 2)
					{
						var codeinfo = DataToNoMap.Instance.GetContractCodeInfo(tempinfo.Contract_code_no);
						if (codeinfo != null)
						{
							tempinfo.Contract_code = codeinfo.Contract_code;
						}
					}
					if (tempinfo.Contract_code != null && tempinfo.Contract_code.Length >= 2 && tempinfo.Product_No == ProductNo)
					{
						var shortName = tempinfo.Contract_code.Substring(0, 2);

						// From an index click, the prefix must equal IndexSub; for example,
						// IndexSub "IC" keeps "IC2406" only. Otherwise any IF, IC or IH contract
						// passes.
						if ((IsFromIndex && IndexSub == shortName) || (!IsFromIndex && (shortName == "IF" || shortName == "IC" || shortName == "IH")))
						{
							templist.Add(new FutuStockOpenFutuPositionModel(tempinfo));
						}
					}
				}
			}
			Dispatcher.BeginInvoke(() =>
			{
				FutuPosiInfos = new ObservableCollection<FutuStockOpenFutuPositionModel>(templist);
			});
		}
		#endregion

		#region 获取非交易日的账户品种持仓
		private int hisFutuPosiSendTime;//历史持仓查询请求标识
		/// <summary>
		/// 获取非交易日的账户品种持仓
		/// </summary>
		/// <param name="queryId"></param>
		private void GetHisPosiInfos(ulong queryId = 0)
		{
			var oOperator = OperatorManager.Instance.GetOperatorInfo();
			ReqFuncrptL_4_44DTO dto = new ReqFuncrptL_4_44DTO(oOperator.CommonDTO);
			dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
			dto.row_count = maxQueryCount;
			// row_id is the paging cursor. It is 0 for the first page and afterwards the largest
			// row_id of the previous page.
			dto.row_id = queryId;
			// Begin and end dates are both InitDate, so the query covers one day.
			dto.begin_date = InitDate;
			dto.end_date = InitDate;
			// The tag is built from minutes, seconds and milliseconds; for example, 12:34.567
			// gives 1234567. Each send overwrites hisFutuPosiSendTime, so only the latest
			// request's response is accepted.
			hisFutuPosiSendTime = int.Parse(DateTime.Now.ToString("mmssfff"));
			dto.IntTag = hisFutuPosiSendTime;

			string strMsg;
			oOperator.TradeLogic.AsyncSend(dto, out strMsg, OnReceviedQueryHisStockPosiData, 5000);
		}

		private void OnReceviedQueryHisStockPosiData(ReqBaseDTO req, LDFastMessageAdapter unpack)
		{
			req.OnReceviedCallBack -= OnReceviedQueryHisStockPosiData;
			// Responses tagged for an earlier send, such as one for a selection that was since
			// replaced, are dropped. Failed responses are dropped too, and the display stays as it
			// is.
			if (req.IsSuccess && req.IntTag == hisFutuPosiSendTime)
			{
				var ret = RptAsset.GetFuncrptL_4_44Models(req, unpack);
				if (ret != null)
				{
					ulong queryId = 0;
					foreach (var temp in ret)
					{
						// queryId tracks the largest row_id over all returned rows, including rows
						// filtered out below, so the next page continues past the whole page.
						queryId = Math.Max(queryId, temp.row_id);
						var tempinfo = DataToNoMap.Instance.GetContractCodeInfo(temp.contrc_code_no);
						// Rows for another product, or with no contract info in DataToNoMap, are
						// skipped.
						if (temp.pd_no == ProductNo && tempinfo != null)
						{
							var shortName = tempinfo.Contract_code.Substring(0, 2);
							if ((IsFromIndex && IndexSub == shortName) || (!IsFromIndex && (shortName == "IF" || shortName == "IC" || shortName == "IH")))
							{
								/*期货昨仓：最新数量- 当日冲成交数量（入库数量）- 当日平仓成交数量（出库数量）+ 当日原始入库成交数量（过户入库数量）*/
								var productQty = temp.curr_qty - temp.strike_releas_qty + temp.today_strike_capt_qty;

								//过户入库：昨仓=最新数量 - 当日开仓（成交回报入库数量）- 当日成交匹配平仓数量（出库数量）
								double ytQty = Math.Max(0, productQty - temp.today_strike_capt_qty);
								//过户入库：今仓=最新数量(当日只有买入开仓过户入库) - 昨仓
								double tdQty = temp.curr_qty - ytQty;
								// Worked example: curr_qty 10, strike_releas_qty 3 and
								// today_strike_capt_qty 2 give productQty 9, ytQty 7 and tdQty 3.
								// ytQty reduces to curr_qty minus strike_releas_qty and is floored
								// at 0.
								FutuStockOpenFutuPositionModel model = new FutuStockOpenFutuPositionModel
								{
									InitDate = temp.init_date,
									AvailableQty = temp.curr_qty,
									ExchGroupNo = temp.exch_group_no,
									ExchNo = temp.exch_no,
									ExchName = DataDictionaryCenter.Instance.GetNameByFieldValue("exch_no", temp.exch_no.ToString()),
									FloatPandl = temp.marked_pandl,
									HoldPosiMarketValue = temp.posi_market_value,
									HoldQty = temp.curr_qty,
									Product_No = temp.pd_no,
									FutuAssetAccountNo = temp.asset_acco_no,
									ContrctCodeNo = temp.contrc_code_no,
									Current_qty = temp.curr_qty,
									CurrMargin = temp.rece_margin,
									LongshortType = temp.lngsht_type,
									HedgeFlag = temp.hedge_type,
									FutuPosiMarketValue = temp.posi_market_value,
									PreHoldQty = ytQty,
									TodayHoldQty = tdQty
								};

								// Name lookups are optional. A null result leaves that name unset
								// on the model.
								var product = DataToNoMap.Instance.GetProductInfoByNo(temp.pd_no);
								var exchGroup = DataToNoMap.Instance.GetExchGroupByNo(temp.exch_group_no);
								var assetInfo = DataToNoMap.Instance.GetAssetAccountByNo(temp.asset_acco_no);
								if (tempinfo != null)
								{
									model.ContrctCode = tempinfo.Contract_code;
									model.ContractUnit = tempinfo.Contract_unit;
								}
								if (product != null)
									model.Product_Name = product.pd_name;
								if (exchGroup != null)
									model.ExchGroupName = exchGroup.exch_group_name;
								if (assetInfo != null)
									model.FutuAssetAccountName = assetInfo.asset_acco_name;
								hisFutuPosiLists.Add(model);
							}
						}
					}
					// A full page means more rows may follow, so the next request starts from
					// queryId while rows keep accumulating in hisFutuPosiLists.
					if (ret.Count >= maxQueryCount)
					{
						GetHisPosiInfos(queryId);
					}
					else
					{
						// A short or empty page is the last one, so the collected rows are shown.
						FutuPosiInfos = new ObservableCollection<FutuStockOpenFutuPositionModel>(hisFutuPosiLists);
					}

				}

			}
		}
		#endregion

		#region 按钮操作（自定义列 导出全部）
		private RadGridView gridView;
		/// <summary>
		/// DoCustomColumn and ExportData both work on the grid stored here. It is also passed to
		/// InitGridField under the same view key that DoCustomColumn uses.
		/// </summary>
		public void SetRadGridView(RadGridView grid)
		{
			gridView = grid;
			WELVAVEX.Client.SetParamDlg.GridFieldManager.InitGridField("FutuStockOpenFutuPositionInfoView", gridView);
		}
		private ICommand customColumnsCommand;
		public ICommand CustomColumnsCommand
		{
			get
			{
				if (customColumnsCommand == null)
				{
					customColumnsCommand = new DelegateCommand(DoCustomColumn);
				}
				return customColumnsCommand;
			}
		}
		private void DoCustomColumn()
		{
			WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel vm = new WELVAVEX.Client.SetParamDlg.GridParamDlgViewModel("FutuStockOpenFutuPositionInfoView", gridView);
			ShowDialog<WELVAVEX.Client.SetParamDlg.GridParamDlgView>(vm);
		}

		private ICommand _exportDataCommand;
		public ICommand ExportDataCommand
		{
			get
			{
				if (_exportDataCommand == null)
				{
					_exportDataCommand = new DelegateCommand(ExportData);
				}
				return _exportDataCommand;
			}
		}

		private void ExportData()
		{
			GridViewExportHelper helper = new GridViewExportHelper();
			helper.Export(gridView, this);
		}
		#endregion

		#region 反初始化
		//释放定时器；释放事件
		public override void UnInit()
		{
			// The timer is stopped and the selection subscription removed before the base cleanup
			// runs.
			timer.Stop();
			EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<FutuStockOpenInfoSelectedFutuChangeArgs>>().Unsubscribe(UpdateShowInfo);
			base.UnInit();
		}
		#endregion
	}
}
