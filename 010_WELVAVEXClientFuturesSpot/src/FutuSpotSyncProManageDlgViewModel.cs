/*
 * Backs a dialog that manages futures-spot linked monitoring plans. It loads hedging combinations,
 * spot baskets (with index entries placed first) and the saved plans from the trade server. The
 * user can load a plan for editing and then send create, modify or delete requests. Index quotes
 * for 000300, 000016 and 000905 and the selected futures contract arrive through
 * OnQuotationRecevied, which keeps the latest index prices in prices and recomputes the shown
 * basis as futures ask price minus the matching index price. At startup the index list is fetched
 * synchronously before the basket request, and the plan list is requested only after both the
 * combination and basket callbacks succeed, counted down through count; every successful create,
 * modify or delete requests the plan list again.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 期现联动监控对话框
    /// </summary>
    public class FutuSpotSyncProManageDlgViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region variable member

        /// <summary>
        /// Holds the sentinel "自动生成" while a new plan is being entered. DoAdd compares against this
        /// exact string to choose create over modify, DoubleClickProjectMonitor replaces it with
        /// the numeric plan id, and DoReset puts the sentinel back.
        /// </summary>
        private string _ProjectMonitorNo = "自动生成";
        private string _ProjectMonitorName = "";
        private bool _IsAdd = true;
        private ObservableCollection<HedgingCombinationModel> _HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>();
        private HedgingCombinationModel _SelectedHedgingCombination;
        private ObservableCollection<MonitorTypeModel> _MonitorTypeList = new ObservableCollection<MonitorTypeModel>();
        /// <summary>
        /// Starts as an empty model; the constructor replaces it with the first entry of
        /// MonitorTypeList once that list is filled.
        /// </summary>
        private MonitorTypeModel _SelectedMonitorType = new MonitorTypeModel();
        private WELVAVEX.Client.DataCenter.ContractCodeInfo selectedContractCode;
        private Visibility crossButtonVisibility;
        private string codeText;
        private ObservableCollection<ContractPriceType> hedgingTypeInfos = new ObservableCollection<ContractPriceType>();
        private ContractPriceType hedgingType;
        private string hedgingValueText;
        private double hedgingValue;
        private string hedgingValueCustomUnit;
        private int hedgingValueDigits;
        private ObservableCollection<WELVAVEX.Client.DataCenter.BasketModel> spotBasketList = new ObservableCollection<WELVAVEX.Client.DataCenter.BasketModel>();
        private WELVAVEX.Client.DataCenter.BasketModel selectedSpotBasket;
        private double hedgingRatio;
        private string _NowPremiumDiscount;
        private double _PremiumDiscountControlValue;
        private double _PremiumDiscountMaxValue;
        private double _PremiumDiscountMinValue;
        /// <summary>
        /// Button caption switches between "新增" for a new plan and "修改" after a plan is loaded by
        /// double-click; DoReset restores "新增".
        /// </summary>
        private string _BtnText = "新增";
        private DateTime endDate;
        private bool isTrace;
        private int traceInterval;
        private ObservableCollection<ContractPriceType> tracePriceTypeInfos = new ObservableCollection<ContractPriceType>();
        private ContractPriceType tracePriceType;
        private double traceDeviation;
        private int traceTimes;
        private ObservableCollection<FutuSpotSyncProModel> futuSpotSyncProList = new ObservableCollection<FutuSpotSyncProModel>();
        private FutuSpotSyncProModel selectedFutuSpotSyncPro;
        private ICommand _DBProjectMonitorCommand;
        /// <summary>
        /// Server row id of the plan loaded by DoubleClickProjectMonitor, sent as row_id by the
        /// modify branch of DoAdd. DoReset leaves it as is, but it is not used again until another
        /// double-click, because DoReset also restores the sentinel that sends DoAdd down the
        /// create branch.
        /// </summary>
        private ulong RowId;

        /// <summary>
        /// Index entries fetched by GetIndexTypeList, stored with negated numbers and copied to the
        /// front of SpotBasketList by the basket callback.
        /// </summary>
        private List<WELVAVEX.Client.DataCenter.BasketModel> IndexTypeList = new List<DataCenter.BasketModel>();
        private ICommand resetCommand;
        private ICommand addCommand;
        private ICommand deleteCommand;

        #endregion

        #region property member

        /// <summary>
        /// 方案监控编号
        /// </summary>
        public string ProjectMonitorNo
        {
            get
            {
                return _ProjectMonitorNo;
            }
            set
            {
                SetProperty(ref _ProjectMonitorNo, value, "ProjectMonitorNo");
            }
        }

        /// <summary>
        /// 方案监控名称
        /// </summary>
        public string ProjectMonitorName
        {
            get
            {
                return _ProjectMonitorName;
            }
            set
            {
                SetProperty(ref _ProjectMonitorName, value, "ProjectMonitorName");
            }
        }

        /// <summary>
        /// 是否添加
        /// </summary>
        public bool IsAdd
        {
            get
            {
                return _IsAdd;
            }
            set
            {
                SetProperty(ref _IsAdd, value, "IsAdd");
            }
        }

        /// <summary>
        /// 对冲组合集合
        /// </summary>
        public ObservableCollection<HedgingCombinationModel> HedgingCombinationList
        {
            get
            {
                return _HedgingCombinationList;
            }
            set
            {
                SetProperty(ref _HedgingCombinationList, value, "HedgingCombinationList");
            }
        }

        /// <summary>
        /// 已选对冲组合
        /// </summary>
        public HedgingCombinationModel SelectedHedgingCombination
        {
            get
            {
                return _SelectedHedgingCombination;
            }
            set
            {
                SetProperty(ref _SelectedHedgingCombination, value, "SelectedHedgingCombination");
            }
        }

        /// <summary>
        /// 监控类型集合
        /// </summary>
        public ObservableCollection<MonitorTypeModel> MonitorTypeList
        {
            get
            {
                return _MonitorTypeList;
            }
            set
            {
                SetProperty(ref _MonitorTypeList, value, "MonitorTypeList");
            }
        }

        /// <summary>
        /// 已选监控类型
        /// </summary>
        public MonitorTypeModel SelectedMonitorType
        {
            get
            {
                return _SelectedMonitorType;
            }
            set
            {
                SetProperty(ref _SelectedMonitorType, value, "SelectedMonitorType");
            }
        }

        public WELVAVEX.Client.DataCenter.ContractCodeInfo SelectedContractCode
        {
            get
            {
                return selectedContractCode;
            }
            set
            {
                SetProperty(ref selectedContractCode, value, "SelectedContractCode");
                // A non-null contract starts quote handling for it, while null hides the clear
                // button and resets the basis text.
                if (value != null)
                {
                    // Registers this view model for pushes on the chosen contract; later ticks
                    // reach OnQuotationRecevied, which recomputes the basis from each new ask
                    // price.
                    QuotationDataCenter.Instance.SubQuotation(SelectedContractCode.Contrc_code_no, SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code, this);
                    CrossButtonVisibility = Visibility.Visible;

                    //同步获取现货、期货行情计算出基差
                    QuotationData SpotData = QuotationDataCenter.Instance.SyncRequestStockQuotation(SelectedContractCode.Exchange_no, SelectedContractCode.Contract_code);
                    // The one-off synchronous request gives a basis right away, before the first
                    // push arrives; a null reply leaves NowPremiumDiscount unchanged.
                    if (SpotData != null)
                    {
                        // The contract code picks the index slot: IF uses prices[0] (000300), IH
                        // prices[1] (000016), IC prices[2] (000905). Example: AskPrice1 3510.4
                        // against prices[0] 3500.2 gives Math.Round(10.2, 2) and the text "10.2点".
                        // A slot whose index has not pushed yet is still 0, so the basis then
                        // equals the raw ask price. Codes matching none of the three leave the
                        // text as it was.
                        if (SelectedContractCode.Contract_code.Contains("IF") || SelectedContractCode.Contract_code.Contains("if"))
                            NowPremiumDiscount = Math.Round(SpotData.futuData.AskPrice1 - prices[0], 2) + "点";
                        else if (SelectedContractCode.Contract_code.Contains("IH") || SelectedContractCode.Contract_code.Contains("ih"))
                            NowPremiumDiscount = Math.Round(SpotData.futuData.AskPrice1 - prices[1], 2) + "点";
                        else if (SelectedContractCode.Contract_code.Contains("IC") || SelectedContractCode.Contract_code.Contains("ic"))
                            NowPremiumDiscount = Math.Round(SpotData.futuData.AskPrice1 - prices[2], 2) + "点";
                    }
                }
                else
                {
                    // Clearing the selection shows a zero basis and hides the clear button.
                    NowPremiumDiscount = 0 + "点";
                    CrossButtonVisibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Bound to the clear button that is visible only while a contract is selected.
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }
        /// <summary>
        /// Clears both the selected contract, which runs the null branch of the
        /// SelectedContractCode setter, and the typed code text.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedContractCode = null;
            CodeText = "";
        }

        public Visibility CrossButtonVisibility
        {
            get
            {
                return crossButtonVisibility;
            }
            set
            {
                SetProperty(ref crossButtonVisibility, value, "CrossButtonVisibility");
            }
        }

        public string CodeText
        {
            get
            {
                return codeText;
            }
            set
            {
                SetProperty(ref codeText, value, "CodeText");
            }
        }
        public ObservableCollection<ContractPriceType> HedgingTypeInfos
        {
            get
            {
                return hedgingTypeInfos;
            }
            set
            {
                SetProperty(ref hedgingTypeInfos, value, "HedgingTypeInfos");
            }
        }

        /// <summary>
        /// Chosen hedging method; the setter also switches the label, unit and decimal places of
        /// the value field.
        /// </summary>
        public ContractPriceType HedgingType
        {
            get
            {
                return hedgingType;
            }
            set
            {
                // The value must not be null, because PriceTypeNo is read before anything is
                // stored. Type 2 shows lots ("手", 0 digits); any other type, such as 1, shows an
                // amount in "元" with 2 digits.
                if (value.PriceTypeNo == 2)//数量
                {
                    HedgingValueText = "期货手数";
                    HedgingValueCustomUnit = "手";
                    HedgingValueDigits = 0;
                }
                else//金额
                {
                    HedgingValueText = "对冲金额";
                    HedgingValueCustomUnit = "元";
                    HedgingValueDigits = 2;
                }
                // Stored after the labels are set, so bindings see matching label, unit and digits
                // when HedgingType changes.
                SetProperty(ref hedgingType, value, "HedgingType");
            }
        }

        public string HedgingValueText
        {
            get
            {
                return hedgingValueText;
            }
            set
            {
                SetProperty(ref hedgingValueText, value, "HedgingValueText");
            }
        }

        public double HedgingValue
        {
            get
            {
                return hedgingValue;
            }
            set
            {
                SetProperty(ref hedgingValue, value, "HedgingValue");
            }
        }

        public string HedgingValueCustomUnit
        {
            get
            {
                return hedgingValueCustomUnit;
            }
            set
            {
                SetProperty(ref hedgingValueCustomUnit, value, "HedgingValueCustomUnit");
            }
        }

        public int HedgingValueDigits
        {
            get
            {
                return hedgingValueDigits;
            }
            set
            {
                SetProperty(ref hedgingValueDigits, value, "HedgingValueDigits");
            }
        }

        /// <summary>
        /// 现货篮子账户信息集合
        /// </summary>
        public ObservableCollection<WELVAVEX.Client.DataCenter.BasketModel> SpotBasketList
        {
            get
            {
                return spotBasketList;
            }
            set
            {
                SetProperty(ref spotBasketList, value, "SpotBasketList");
            }
        }

        /// <summary>
        /// 已选现货篮子账户信息
        /// </summary>
        public WELVAVEX.Client.DataCenter.BasketModel SelectedSpotBasket
        {
            get
            {
                return selectedSpotBasket;
            }
            set
            {
                SetProperty(ref selectedSpotBasket, value, "SelectedSpotBasket");
            }
        }

        /// <summary>
        /// 现货对冲因数
        /// </summary>
        public double HedgingRatio
        {
            get
            {
                return hedgingRatio;
            }
            set
            {
                SetProperty(ref hedgingRatio, value, "HedgingRatio");
            }
        }

        public string NowPremiumDiscount
        {
            get
            {
                return _NowPremiumDiscount;
            }
            set
            {
                // Change notification is raised only when the basis text actually differs, which
                // avoids repeated notifications for identical ticks.
                if (_NowPremiumDiscount != value)
                {
                    SetProperty(ref _NowPremiumDiscount, value, "NowPremiumDiscount");
                }
            }
        }

        public double PremiumDiscountControlValue
        {
            get
            {
                return _PremiumDiscountControlValue;
            }
            set
            {
                if (_PremiumDiscountControlValue != value)
                {
                    SetProperty(ref _PremiumDiscountControlValue, value, "PremiumDiscountControlValue");
                }
            }
        }

        public double PremiumDiscountMaxValue
        {
            get
            {
                return _PremiumDiscountMaxValue;
            }
            set
            {
                if (_PremiumDiscountMaxValue != value)
                {
                    SetProperty(ref _PremiumDiscountMaxValue, value, "PremiumDiscountMaxValue");
                }
            }
        }

        public double PremiumDiscountMinValue
        {
            get
            {
                return _PremiumDiscountMinValue;
            }
            set
            {
                if (_PremiumDiscountMinValue != value)
                {
                    SetProperty(ref _PremiumDiscountMinValue, value, "PremiumDiscountMinValue");
                }
            }
        }

        public DateTime EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                SetProperty(ref endDate, value, "EndDate");
            }
        }

        public bool IsTrace
        {
            get
            {
                return isTrace;
            }
            set
            {
                SetProperty(ref isTrace, value, "IsTrace");
            }
        }

        public int TraceInterval
        {
            get
            {
                return traceInterval;
            }
            set
            {
                SetProperty(ref traceInterval, value, "TraceInterval");
            }
        }

        public ObservableCollection<ContractPriceType> TracePriceTypeInfos
        {
            get
            {
                return tracePriceTypeInfos;
            }
            set
            {
                SetProperty(ref tracePriceTypeInfos, value, "TracePriceTypeInfos");
            }
        }

        public ContractPriceType TracePriceType
        {
            get
            {
                return tracePriceType;
            }
            set
            {
                SetProperty(ref tracePriceType, value, "TracePriceType");
            }
        }

        public double TraceDeviation
        {
            get
            {
                return traceDeviation;
            }
            set
            {
                SetProperty(ref traceDeviation, value, "TraceDeviation");
            }
        }

        public int TraceTimes
        {
            get
            {
                return traceTimes;
            }
            set
            {
                SetProperty(ref traceTimes, value, "TraceTimes");
            }
        }

        public string BtnText
        {
            get
            {
                return _BtnText;
            }
            set
            {
                SetProperty(ref _BtnText, value, "BtnText");
            }
        }

        public ObservableCollection<FutuSpotSyncProModel> FutuSpotSyncProList
        {
            get
            {
                return futuSpotSyncProList;
            }
            set
            {
                SetProperty(ref futuSpotSyncProList, value, "FutuSpotSyncProList");
            }
        }

        public FutuSpotSyncProModel SelectedFutuSpotSyncPro
        {
            get
            {
                return selectedFutuSpotSyncPro;
            }
            set
            {
                SetProperty(ref selectedFutuSpotSyncPro, value, "SelectedFutuSpotSyncPro");
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// Countdown of the two asynchronous loads that must succeed before the plan list is
        /// requested; each of the combination and basket callbacks decrements it once on success.
        /// </summary>
        int count = 2;
        /// <summary>
        /// 构造函数
        /// </summary>
        public FutuSpotSyncProManageDlgViewModel()
        {
            //订阅沪深300指数行情
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000300") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000300").StockCodeNo, 1, "000300", this);

            //订阅中证500指数行情
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000905") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000905").StockCodeNo, 1, "000905", this);

            //订阅上证50指数行情
            QuotationDataCenter.Instance.SubQuotation(DataToNoMap.Instance.GetStockCodeByStr(1, "000016") == null ? 0 : DataToNoMap.Instance.GetStockCodeByStr(1, "000016").StockCodeNo, 1, "000016", this);

            // Creates the clear command; CrossButtonVisibility starts hidden because no contract
            // is selected yet.
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            CrossButtonVisibility = Visibility.Hidden;

            //监控类型，默认使用建仓监控
            MonitorTypeList.Add(new MonitorTypeModel() { MonitorTypeNo = 1, MonitorTypeName = "建仓监控" });
            // Monitor type numbers 1 and 2 match plan_type in server rows, which
            // req_OnProjectMonitorReceviedCallBack maps back to the same two names.
            MonitorTypeList.Add(new MonitorTypeModel() { MonitorTypeNo = 2, MonitorTypeName = "平仓监控" });
            SelectedMonitorType = MonitorTypeList.FirstOrDefault();

            // Must run before GetSpotBasketList. It is synchronous and fills IndexTypeList, which
            // the basket callback copies into SpotBasketList; run later, the index entries would
            // be missing.
            GetIndexTypeList();
            // Both asynchronous loads decrement count on success; whichever finishes second
            // requests the plan list, so combination and basket names can be resolved against both
            // collections. If either request fails, count never reaches zero and the plan list is
            // not loaded at startup.
            GetHedgingCombinationList();
            GetSpotBasketList();

            // Fills the two drop-downs and selects their defaults; GetHedgType selects amount
            // hedging, which also sets the value label, unit and digits.
            GetHedgType();
            GetTracePriceType();

            // Defaults for new plans. DoReset restores HedgingRatio but not the trace settings or
            // EndDate.
            HedgingRatio = 1;
            IsTrace = false;
            TraceInterval = 5;
            TraceDeviation = 1;
            TraceTimes = 5;
            // Default expiry is five days from now, to the second; DoAdd splits it into effe_date
            // as yyyyMMdd and auth_time as HHmmss.
            EndDate = DateTime.Now.AddDays(5);
        }
        #endregion

        #region 期货创新产品部
        /// <summary>
        /// Loads the index list with a blocking request, so the constructor waits up to the 5000
        /// timeout before it continues.
        /// </summary>
        private void GetIndexTypeList()
        {
            Operator Operator = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrksecuL_3_1DTO req = new ReqFuncrksecuL_3_1DTO(Operator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            LDFastMessageAdapter unpacker = new LDFastMessageAdapter();
            string error = null;
            // On success the reply is parsed directly by the callback method and the message is
            // freed afterwards. On failure or timeout nothing is added and IndexTypeList stays
            // empty.
            if (Operator.TradeLogic.SyncSend(req, ref error, ref unpacker, 5000))
            {
                req_OnIndexTypeReceviedCallBack(req, unpacker);
                unpacker.FreeMsg();
            }
        }

        /// <summary>
        /// Also used as an ordinary method by GetIndexTypeList. It removes itself from the
        /// request's event first, then turns each index row into a basket entry.
        /// </summary>
        private void req_OnIndexTypeReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnIndexTypeReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncrksecuL_3_1Model> infos = RiskSecuDim.GetFuncrksecuL_3_1Models(req, unpacker);
                OperatorManager.Instance.GetOperatorInfo();
                foreach (var item in infos)
                {
                    WELVAVEX.Client.DataCenter.BasketModel basket = new WELVAVEX.Client.DataCenter.BasketModel();
                    // Index numbers are negated, so an index with index_no 3 is stored as BasketNo
                    // -3. A saved plan with basket_no -3 then resolves to that index in the plan
                    // list and on double-click.
                    basket.BasketNo = -item.index_no;
                    basket.BasketName = item.index_name;
                    IndexTypeList.Add(basket);
                }
            }
        }

        /// <summary>
        /// 获取 对冲组合集合
        /// </summary>
        private void GetHedgingCombinationList()
        {
            Operator Operator = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_304DTO req = new ReqFuncpubL_19_304DTO(Operator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            // OperatorAccount must parse as an integer, or Int32.Parse throws FormatException
            // before the request is sent.
            req.query_opor_no = Int32.Parse(Operator.OperatorAccount);
            req.comm_trd_type = 2;

            string error;
            // Asynchronous; the reply arrives in req_OnHedgingCombinationReceviedCallBack, and the
            // error text from AsyncSend is not examined here.
            Operator.TradeLogic.AsyncSend(req, out error, req_OnHedgingCombinationReceviedCallBack, 5000);
        }

        /// <summary>
        /// Runs when the combination query returns. It detaches itself from the request, maps each
        /// row into a HedgingCombinationModel, and publishes the list through Dispatcher. A failed
        /// reply changes nothing and does not decrement count.
        /// </summary>
        private void req_OnHedgingCombinationReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnHedgingCombinationReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_19_304Model> infos = UserClient.GetFuncpubL_19_304Models(req, unpacker);
                List<HedgingCombinationModel> Infos = new List<HedgingCombinationModel>();
                foreach (FuncpubL_19_304Model item in infos)
                {
                    // row_id becomes HedgingCombinationNo. Plans refer to it as hedg_no, and
                    // DoubleClickProjectMonitor and the plan list match on it.
                    HedgingCombinationModel model = new HedgingCombinationModel()
                    {
                        HedgingCombinationNo = (UInt64)item.row_id,
                        HedgingCombinationName = item.hedg_name,
                        FutuProduct = item.futu_order_pd_no,
                        FutuAccount = item.futu_asset_acco_no,
                        FutuExchangeGroup = item.futu_exch_group_no,
                        SpotProduct = item.secu_order_pd_no,
                        SpotAccount = item.secu_asset_acco_no,
                        SpotExchangeGroup = item.secu_exch_group_no
                    };
                    Infos.Add(model);
                }
                //要求在主线程中执行
                Dispatcher.Invoke(() =>
                {
                    // The whole collection is replaced rather than edited, and the first
                    // combination is preselected; an empty reply gives an empty list and a null
                    // selection.
                    HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>(Infos);
                    SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
                }, "req_OnHedgingCombinationReceviedCallBack", 648);
                // Decremented after the UI update is handed to Dispatcher. The second of this
                // callback and the basket callback to reach zero triggers GetProjectMonitorList.
                count--;
                if (count == 0)
                {
                    GetProjectMonitorList();
                }
            }
        }

        /// <summary>
        /// 获取 现货篮子账户集合
        /// </summary>
        private void GetSpotBasketList()
        {
            Operator Operator = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_1_14DTO req = new ReqFunctdsecuL_1_14DTO(Operator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.row_count = -1;
            string error;
            Operator.TradeLogic.AsyncSend(req, out error, req_OnSpotBasketReceviedCallBack, 5000);
        }

        /// <summary>
        /// Runs when the basket query returns. It builds SpotBasketList as the index entries
        /// followed by the filtered baskets, then takes part in the count-down that starts the plan
        /// list load.
        /// </summary>
        private void req_OnSpotBasketReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotBasketReceviedCallBack;
            if (req.IsSuccess)
            {
                //先取数据（现货篮子服务sdk调用时按照条件返回数据集合）
                List<FunctdsecuL_1_14Model> infos = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);

                //获取当前账户和登录账户信息（符合现货篮子服务sdk调用时返回的参数条件 ）
                Operator Operator = OperatorManager.Instance.GetOperatorInfo();
                List<WELVAVEX.Client.DataCenter.BasketModel> BasketActivateInfos = new List<WELVAVEX.Client.DataCenter.BasketModel>();
                // Index entries come first, so after a reload the default selection from
                // FirstOrDefault is the first index when any index was loaded.
                BasketActivateInfos.AddRange(this.IndexTypeList);
                //将现货篮子数据
                foreach (FunctdsecuL_1_14Model item in infos)
                {
                    // Baskets whose basket_status is "2" or whose weight_type is 1 are skipped.
                    if (item.basket_status != "2" && item.weight_type != 1)
                    {
                        // A basket with is_public 2 is kept only when opor_no equals the logged-in
                        // operator; other operators' such baskets are skipped.
                        if (item.is_public == 2 && item.opor_no != Operator.CommonDTO.operator_no)
                            continue;

                        // BasketNo is basket_id cast to int; plan rows and
                        // DoubleClickProjectMonitor look baskets up by this number.
                        WELVAVEX.Client.DataCenter.BasketModel model = new WELVAVEX.Client.DataCenter.BasketModel()
                        {
                            BasketName = item.basket_name,
                            BasketId = item.basket_id,
                            BasketNo = (int)item.basket_id,
                            BasketStatus = item.basket_status,
                            CompoCount = item.compos_count,
                            Ispublic = item.is_public,
                            OporNo = item.opor_no,
                            WeightType = item.weight_type
                        };
                        BasketActivateInfos.Add(model);
                    }
                }
                //要求在主线程中执行
                Dispatcher.Invoke(() =>
                {
                    // Replaces the collection on the UI thread and preselects its first entry,
                    // which is null when both index and basket lists are empty.
                    SpotBasketList = new ObservableCollection<WELVAVEX.Client.DataCenter.BasketModel>(BasketActivateInfos);
                    SelectedSpotBasket = SpotBasketList.FirstOrDefault();
                }, "req_OnSpotBasketReceviedCallBack", 706);
                // Same count-down as in the combination callback; the plan list is requested only
                // after both have succeeded.
                count--;
                if (count == 0)
                {
                    GetProjectMonitorList();
                }
            }
        }

        /// <summary>
        /// 获取 方案监控集合
        /// </summary>
        private void GetProjectMonitorList()
        {
            // Requests the operator's saved plans. It is called at startup by the count-down and
            // again after each successful add, modify or delete.
            Operator Operator = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_408DTO req = new ReqFuncpubL_19_408DTO(Operator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            // OperatorAccount must parse as an integer here as well.
            req.query_opor_no = Int32.Parse(Operator.OperatorAccount);
            string error;
            Operator.TradeLogic.AsyncSend(req, out error, req_OnProjectMonitorReceviedCallBack, 5000);
        }

        /// <summary>
        /// Converts each plan row into a FutuSpotSyncProModel and replaces FutuSpotSyncProList.
        /// Names are resolved against HedgingCombinationList and SpotBasketList as they are at the
        /// moment the reply arrives. A failed reply leaves the current list in place.
        /// </summary>
        private void req_OnProjectMonitorReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnProjectMonitorReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncpubL_19_408Model> infos = UserClient.GetFuncpubL_19_408Models(req, unpacker);
                List<FutuSpotSyncProModel> Infos = new List<FutuSpotSyncProModel>();
                foreach (FuncpubL_19_408Model item in infos)
                {
                    // Missing lookups give an empty name: a hedg_no with no combination, an
                    // unknown contract number, or a basket_no not in SpotBasketList. plan_type 1
                    // shows "建仓监控" and any other value "平仓监控".
                    FutuSpotSyncProModel model = new FutuSpotSyncProModel()
                    {
                        ProjectMonitorNo = item.row_id,
                        ProjectMonitorName = item.hedg_plan_name,
                        MonitorType = item.plan_type,
                        MonitorTypeName = item.plan_type == 1 ? "建仓监控" : "平仓监控",
                        HedgingCombination = item.hedg_no,
                        HedgingCombinationName = this.HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == item.hedg_no) == null ? "" : this.HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == item.hedg_no).HedgingCombinationName,
                        ContractNo = item.contrc_code_no,
                        ContractCode = DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no) == null ? "" : DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no).Contract_code,
                        HedgingType = item.hedg_type,
                        HedgingValue = item.hedg_value,
                        SpotBasket = item.basket_no,
                        SpotBasketName = this.SpotBasketList.FirstOrDefault(o => o.BasketNo == item.basket_no) == null ? "" : this.SpotBasketList.FirstOrDefault(o => o.BasketNo == item.basket_no).BasketName,
                        HedgingRatio = item.hedg_ratio,
                        PremiumDiscountControlValue = item.premium_discount_control_value,
                        PremiumDiscountMaxValue = item.premium_discount_max_value,
                        PremiumDiscountMinValue = item.premium_discount_min_value,
                        EndDate = item.effe_date,
                        EndTime = item.auth_time,
                        IsTrace = item.is_trace,
                        TraceInterval = item.trig_time_intrv,
                        TracePriceType = item.trace_price_type,
                        TraceDeviation = item.trace_price_offset,
                        TraceTimes = item.trace_times,
                        RemarkInfo = item.remark_info,
                        OrderBatchNoStr = item.order_batch_no_str
                    };
                    Infos.Add(model);
                }
                //要求在主线程中执行
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // BeginInvoke queues the replacement on the UI thread; the whole list is
                    // swapped, so any row selection held by the grid is replaced too.
                    FutuSpotSyncProList = new ObservableCollection<FutuSpotSyncProModel>(Infos);
                }), "req_OnProjectMonitorReceviedCallBack", 771);
            }
        }

        /// <summary>
        /// 对冲类型下拉列表集合
        /// </summary>
        private void GetHedgType()
        {
            // Type numbers 1 (amount) and 2 (quantity) are sent as hedg_type and drive the label
            // switch in the HedgingType setter.
            HedgingTypeInfos.Add(new ContractPriceType { PriceTypeNo = 1, PriceTypeName = "金额对冲" });
            HedgingTypeInfos.Add(new ContractPriceType { PriceTypeNo = 2, PriceTypeName = "数量对冲" });
            // Selecting amount hedging through the setter also initialises HedgingValueText,
            // HedgingValueCustomUnit and HedgingValueDigits.
            HedgingType = HedgingTypeInfos.FirstOrDefault(o => o.PriceTypeNo == 1);
        }

        /// <summary>
        /// 追价方式下拉列表集合
        /// </summary>
        private void GetTracePriceType()
        {
            // Trace price types run from 1 (卖五价) through 6 (最新价) to 11 (买五价); the number is sent
            // as trace_price_type.
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 1, PriceTypeName = "卖五价" });
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 2, PriceTypeName = "卖四价" });
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 3, PriceTypeName = "卖三价" });
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 4, PriceTypeName = "卖二价" });
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 5, PriceTypeName = "卖一价" });
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 6, PriceTypeName = "最新价" });
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 7, PriceTypeName = "买一价" });
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 8, PriceTypeName = "买二价" });
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 9, PriceTypeName = "买三价" });
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 10, PriceTypeName = "买四价" });
            TracePriceTypeInfos.Add(new ContractPriceType { PriceTypeNo = 11, PriceTypeName = "买五价" });
            // Defaults to the latest price (type 6).
            TracePriceType = TracePriceTypeInfos.FirstOrDefault(o => o.PriceTypeNo == 6);
        }

        /// <summary>
        /// DBClick 方案监控集合
        /// </summary>
        public ICommand DBProjectMonitorCommand
        {
            get
            {
                // The command is created once on first access and then reused.
                if (_DBProjectMonitorCommand == null)
                {
                    _DBProjectMonitorCommand = new DelegateCommand(DoubleClickProjectMonitor);
                }
                return _DBProjectMonitorCommand;
            }
        }

        /// <summary>
        /// Copies the selected plan into the edit fields and switches the dialog into modify mode.
        /// With no selection it does nothing.
        /// </summary>
        private void DoubleClickProjectMonitor()
        {
            if (SelectedFutuSpotSyncPro != null)
            {
                // Keeps the row id for the modify request; ProjectMonitorNo stops being the
                // sentinel, so DoAdd takes the modify branch.
                RowId = (UInt64)SelectedFutuSpotSyncPro.ProjectMonitorNo;
                IsAdd = false;
                ProjectMonitorNo = SelectedFutuSpotSyncPro.ProjectMonitorNo.ToString();
                ProjectMonitorName = SelectedFutuSpotSyncPro.ProjectMonitorName;
                SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == SelectedFutuSpotSyncPro.HedgingCombination);
                SelectedMonitorType = MonitorTypeList.FirstOrDefault(o => o.MonitorTypeNo == SelectedFutuSpotSyncPro.MonitorType);
                // Assigning the contract runs its setter, which subscribes to its quotes and
                // recomputes the basis, just as a manual choice would.
                SelectedContractCode = DataToNoMap.Instance.GetContractCodeInfo(SelectedFutuSpotSyncPro.ContractNo);
                // If the stored hedg_type matches no entry, FirstOrDefault returns null and the
                // HedgingType setter throws when it reads PriceTypeNo.
                HedgingType = HedgingTypeInfos.FirstOrDefault(o => o.PriceTypeNo == SelectedFutuSpotSyncPro.HedgingType);
                HedgingValue = SelectedFutuSpotSyncPro.HedgingValue;
                SelectedSpotBasket = SpotBasketList.FirstOrDefault(o => o.BasketNo == SelectedFutuSpotSyncPro.SpotBasket);
                HedgingRatio = SelectedFutuSpotSyncPro.HedgingRatio;
                PremiumDiscountControlValue = SelectedFutuSpotSyncPro.PremiumDiscountControlValue;
                PremiumDiscountMaxValue = SelectedFutuSpotSyncPro.PremiumDiscountMaxValue;
                PremiumDiscountMinValue = SelectedFutuSpotSyncPro.PremiumDiscountMinValue;
                // EndDate is an int of the form yyyyMMdd, zero-padded to 8 digits and cut into 4,
                // 2 and 2 characters. EndTime is HHmmss padded to 6, so 93005 becomes "093005" and
                // gives 9:30:05. Values that do not form a valid date or time throw.
                EndDate = new DateTime(Int32.Parse(SelectedFutuSpotSyncPro.EndDate.ToString("00000000").Substring(0, 4)),
                                        Int32.Parse(SelectedFutuSpotSyncPro.EndDate.ToString("00000000").Substring(4, 2)),
                                        Int32.Parse(SelectedFutuSpotSyncPro.EndDate.ToString("00000000").Substring(6, 2)),
                                        Int32.Parse((SelectedFutuSpotSyncPro.EndTime.ToString("000000").Substring(0, 2))),
                                        Int32.Parse(SelectedFutuSpotSyncPro.EndTime.ToString("000000").Substring(2, 2)),
                                        Int32.Parse(SelectedFutuSpotSyncPro.EndTime.ToString("000000").Substring(4, 2)));

                // The server stores the trace flag as an int; only 1 means tracing is on.
                IsTrace = SelectedFutuSpotSyncPro.IsTrace == 1 ? true : false;
                TraceInterval = SelectedFutuSpotSyncPro.TraceInterval;
                TracePriceType = TracePriceTypeInfos.FirstOrDefault(o => o.PriceTypeNo == SelectedFutuSpotSyncPro.TracePriceType);
                TraceDeviation = SelectedFutuSpotSyncPro.TraceDeviation;
                TraceTimes = SelectedFutuSpotSyncPro.TraceTimes;
                // The caption change tells the user the next click modifies the loaded plan
                // instead of adding one.
                BtnText = "修改";
            }
        }

        /// <summary>
        /// 点击 重置按钮
        /// </summary>
        public ICommand ResetCommand
        {
            get
            {
                if (resetCommand == null)
                {
                    resetCommand = new DelegateCommand(DoReset);
                }
                return resetCommand;
            }
        }

        /// <summary>
        /// Returns the form to new-plan mode with default selections. Hedging type, trace settings,
        /// EndDate and RowId keep their current values.
        /// </summary>
        private void DoReset()
        {
            IsAdd = true;
            // Restoring the sentinel is what makes DoAdd create a new plan next time.
            ProjectMonitorNo = "自动生成";
            ProjectMonitorName = "";
            SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
            SelectedMonitorType = MonitorTypeList.FirstOrDefault();
            // Going through the setter resets the basis text to "0点" and hides the clear button.
            SelectedContractCode = null;
            SelectedSpotBasket = SpotBasketList.FirstOrDefault();
            HedgingValue = 0;
            HedgingRatio = 1;
            PremiumDiscountControlValue = 0;
            PremiumDiscountMaxValue = 0;
            PremiumDiscountMinValue = 0;
            BtnText = "新增";
        }

        /// <summary>
        /// 点击 新增按钮
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                {
                    addCommand = new DelegateCommand(DoAdd);
                }
                return addCommand;
            }
        }

        /// <summary>
        /// Checks that a combination, a contract and a basket are chosen, alerting and stopping at
        /// the first one missing. It then sends a create request while ProjectMonitorNo is the
        /// sentinel, otherwise a modify request for RowId.
        /// </summary>
        private void DoAdd()
        {
            if (SelectedHedgingCombination == null)
            {
                Alert("请选择对冲组合");
                return;
            }

            if (SelectedContractCode == null)
            {
                Alert("请输入合约代码");
                return;
            }

            if (SelectedSpotBasket == null)
            {
                Alert("请选择现货篮子");
                return;
            }

            // Exact comparison with the sentinel set by the field initialiser and by DoReset.
            if (ProjectMonitorNo == "自动生成")
            {
                Operator Operator = OperatorManager.Instance.GetOperatorInfo();
                ReqFuncpubL_19_405DTO req = new ReqFuncpubL_19_405DTO(Operator.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                req.co_no = Operator.CommonDTO.opor_co_no;
                req.hedg_plan_name = ProjectMonitorName;
                req.hedg_no = SelectedHedgingCombination.HedgingCombinationNo;
                // SelectedMonitorType, HedgingType and TracePriceType are dereferenced without a
                // check, so each must hold a value here.
                req.plan_type = SelectedMonitorType.MonitorTypeNo;
                req.contrc_code_no = SelectedContractCode.Contrc_code_no;
                req.hedg_type = HedgingType.PriceTypeNo;
                req.hedg_value = HedgingValue;
                req.basket_no = SelectedSpotBasket.BasketNo;
                req.hedg_ratio = HedgingRatio;
                req.premium_discount_control_value = PremiumDiscountControlValue;
                req.premium_discount_max_value = PremiumDiscountMaxValue;
                req.premium_discount_min_value = PremiumDiscountMinValue;
                // EndDate is split into two ints; for example 14:05:00 becomes auth_time 140500,
                // and the date part becomes an 8-digit yyyyMMdd number.
                req.effe_date = Int32.Parse(EndDate.ToString("yyyyMMdd"));
                req.auth_time = Int32.Parse(EndDate.ToString("HHmmss"));
                req.is_trace = IsTrace == true ? 1 : 0;
                req.trig_time_intrv = TraceInterval;
                req.trace_price_type = TracePriceType.PriceTypeNo;
                req.trace_price_offset = TraceDeviation;
                req.trace_times = TraceTimes;
                // remark_info is sent as a single space, not as an empty string.
                req.remark_info = " ";

                string error;
                
                // The result arrives in req_OnAddReceviedCallBack; the error text from AsyncSend
                // is not examined.
                Operator.TradeLogic.AsyncSend(req, out error, req_OnAddReceviedCallBack, 5000);
            }
            else
            {
                Operator Operator = OperatorManager.Instance.GetOperatorInfo();
                ReqFuncpubL_19_406DTO req = new ReqFuncpubL_19_406DTO(Operator.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                // The modify request carries only the row id, name, hedging values, basis limits,
                // expiry and trace settings. The combination, monitor type, contract and basket
                // chosen in the form are not part of it.
                req.row_id = RowId;
                req.hedg_plan_name = ProjectMonitorName;
                req.hedg_type = HedgingType.PriceTypeNo;
                req.hedg_value = HedgingValue;
                req.hedg_ratio = HedgingRatio;
                req.premium_discount_control_value = PremiumDiscountControlValue;
                req.premium_discount_max_value = PremiumDiscountMaxValue;
                req.premium_discount_min_value = PremiumDiscountMinValue;
                req.effe_date = Int32.Parse(EndDate.ToString("yyyyMMdd"));
                req.auth_time = Int32.Parse(EndDate.ToString("HHmmss"));
                req.is_trace = IsTrace == true ? 1 : 0;
                req.trig_time_intrv = TraceInterval;
                req.trace_price_type = TracePriceType.PriceTypeNo;
                req.trace_price_offset = TraceDeviation;
                req.trace_times = TraceTimes;
                req.remark_info = " ";

                string error;
                Operator.TradeLogic.AsyncSend(req, out error, req_OnModifyReceviedCallBack, 5000);
            }
        }

        /// <summary>
        /// On success it shows a message on the UI thread, resets the form and reloads the plan
        /// list; on failure it shows the server's ErrorInfo.
        /// </summary>
        private void req_OnAddReceviedCallBack(ReqBaseDTO req,  LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnAddReceviedCallBack;
            if (req.IsSuccess)
            {
                //要求在主线程中执行
                Dispatcher.Invoke(() =>
                {
                    AlertSucceed("添加方案监控成功", 13);
                }, "req_OnAddReceviedCallBack", 982);
                // DoReset runs on the callback's thread after the UI message call, and it assigns
                // the bound properties from there.
                DoReset();
                // The reload also refreshes the names shown for each plan.
                GetProjectMonitorList();
            }
            else
            {
                //要求在主线程中执行
                Dispatcher.Invoke(() =>
                {
                    Alert("添加方案监控失败" + req.ErrorInfo);
                }, "req_OnAddReceviedCallBack", 991);
            }
        }

        /// <summary>
        /// Same flow as the add callback: success resets the form and reloads the list, and failure
        /// shows ErrorInfo.
        /// </summary>
        private void req_OnModifyReceviedCallBack(ReqBaseDTO req,  LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnModifyReceviedCallBack;
            if (req.IsSuccess)
            {
                //要求在主线程中执行
                Dispatcher.Invoke(() =>
                {
                    AlertSucceed("修改方案监控成功", 13);
                }, "req_OnModifyReceviedCallBack", 1003);
                // Resetting puts back the sentinel, so the next DoAdd creates a plan unless
                // another plan is double-clicked.
                DoReset();
                GetProjectMonitorList();
            }
            else
            {
                //要求在主线程中执行
                Dispatcher.Invoke(() =>
                {
                    Alert("修改方案监控失败" + req.ErrorInfo);
                }, "req_OnModifyReceviedCallBack", 1012);
            }
        }

        /// <summary>
        /// 点击 删除按钮
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new DelegateCommand(DoDelete);
                }
                return deleteCommand;
            }
        }

        /// <summary>
        /// Deletes the plan selected in the grid by its ProjectMonitorNo; the edit form is not
        /// consulted or reset.
        /// </summary>
        private void DoDelete()
        {
            if (SelectedFutuSpotSyncPro == null)
            {
                Alert("请选择要删除的监控方案");
                return;
            }
            
            Operator Operator = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_407DTO req = new ReqFuncpubL_19_407DTO(Operator.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            // The grid selection, not RowId, decides which plan is deleted, so it can differ from
            // the plan loaded for editing.
            req.row_id = SelectedFutuSpotSyncPro.ProjectMonitorNo;

            string error;
            
            // The result arrives in req_OnDeleteReceviedCallBack.
            Operator.TradeLogic.AsyncSend(req, out error, req_OnDeleteReceviedCallBack, 5000);
        }

        /// <summary>
        /// On success it shows a message and reloads the plan list without resetting the form; on
        /// failure it shows ErrorInfo.
        /// </summary>
        private void req_OnDeleteReceviedCallBack(ReqBaseDTO req,  LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnDeleteReceviedCallBack;
            if (req.IsSuccess)
            {
                //要求在主线程中执行
                Dispatcher.Invoke(() =>
                {
                    AlertSucceed("删除方案监控成功", 13);
                }, "req_OnDeleteReceviedCallBack", 1056);
                GetProjectMonitorList();
            }
            else
            {
                //要求在主线程中执行
                Dispatcher.Invoke(() =>
                {
                    Alert("删除方案监控失败" + req.ErrorInfo);
                }, "req_OnDeleteReceviedCallBack", 1064);
            }
        }
        #region 行情推送
        /// <summary>
        /// Latest index prices in yuan: slot 0 for 000300, slot 1 for 000016 and slot 2 for 000905.
        /// They start at 0 until the first push for each index.
        /// </summary>
        private List<double> prices = new List<double> { 0, 0, 0 };
        /// <summary>
        /// 行情推送
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            // Index quotes are tested first and only with ExchangeNo 1; a quote matches at most
            // one branch, so an index push never updates the basis directly.
            if (obj.Code == "000300" && obj.ExchangeNo == 1)
            {
                // NewPrice is scaled by PriceUnit, with 1000 used when PriceUnit is 0. For
                // example, NewPrice 3500200 with PriceUnit 0 gives 3500.2.
                prices[0] = (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            else if (obj.Code == "000016" && obj.ExchangeNo == 1)
            {
                prices[1] = (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            else if (obj.Code == "000905" && obj.ExchangeNo == 1)
            {
                prices[2] = (double)obj.stockData.NewPrice / (double)(obj.stockData.PriceUnit == 0 ? 1000 : obj.stockData.PriceUnit);
            }
            else if ((SelectedContractCode != null) && obj.Code == SelectedContractCode.Contract_code && obj.ExchangeNo == SelectedContractCode.Exchange_no)
            {
                // Quotes for the selected contract recompute the basis from the pushed AskPrice1
                // with the same IF, IH and IC mapping as the SelectedContractCode setter; the
                // index price used is whatever the last index push stored.
                if (SelectedContractCode.Contract_code.Contains("IF") || SelectedContractCode.Contract_code.Contains("if"))
                    NowPremiumDiscount = Math.Round(obj.futuData.AskPrice1 - prices[0],2) + "点";
                else if (SelectedContractCode.Contract_code.Contains("IH") || SelectedContractCode.Contract_code.Contains("ih"))
                    NowPremiumDiscount = Math.Round(obj.futuData.AskPrice1 - prices[1],2) + "点";
                else if (SelectedContractCode.Contract_code.Contains("IC") || SelectedContractCode.Contract_code.Contains("ic"))
                    NowPremiumDiscount = Math.Round(obj.futuData.AskPrice1 - prices[2],2) + "点";
            }
        }
        #endregion
        #endregion
    }
}
