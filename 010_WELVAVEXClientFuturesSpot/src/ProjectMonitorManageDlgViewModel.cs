/*
 * Backs a dialog for listing, adding, editing and deleting hedging monitor plans, each pairing a
 * futures contract with a spot basket under a hedging combination. The constructor sends two
 * asynchronous queries, one for hedging combinations and one for spot baskets. Each success
 * callback fills its list on the Dispatcher and decrements a shared counter, and the plan list is
 * queried only once both have arrived, so plan rows can show combination and basket names.
 * Double-clicking a row copies it into the edit fields and switches to modify mode. The add
 * command sends a create or a modify request depending on ProjectMonitorNo, reset returns to
 * create mode, and every successful create, modify or delete re-queries the plan list.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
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
    /// View model whose create or modify mode is carried by ProjectMonitorNo, which holds either
    /// the placeholder text or a row id. RowId, IsAdd and BtnText are changed together with it by
    /// DoubleClickProjectMonitor and DoReset.
    /// </summary>
    public class ProjectMonitorManageDlgViewModel : LDWindowViewModel
    {

        #region 页面属性

        /// <summary>
        /// Placeholder shown in create mode. DoAdd compares against this exact string to choose a
        /// create request, so any other value, such as a row id copied by a double-click, means
        /// modify. The same literal is used in DoReset and DoAdd.
        /// </summary>
        private string _ProjectMonitorNo = "自动生成";

        /// <summary>
        /// 方案监控编号/修改时标识
        /// </summary>
        public string ProjectMonitorNo
        {
            get { return _ProjectMonitorNo; }
            set { SetProperty(ref _ProjectMonitorNo, value); }
        }

        /// <summary>
        /// Set together with ProjectMonitorNo and BtnText. DoAdd chooses its request from
        /// ProjectMonitorNo, not from this flag.
        /// </summary>
        private bool _IsAdd = true;

        /// <summary>
        /// 是否新增方案
        /// </summary>
        public bool IsAdd
        {
            get { return _IsAdd; }
            set { SetProperty(ref _IsAdd, value); }
        }



        /// <summary>
        /// Fixed at construction. It selects comm_trd_type 1 when true and 2 when false, for both
        /// the plan query and the create request.
        /// </summary>
        private bool IsCommand;

        private ObservableCollection<HedgingCombinationModel> _HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>();

        /// <summary>
        /// 对冲组合集合
        /// </summary>
        public ObservableCollection<HedgingCombinationModel> HedgingCombinationList
        {
            get { return _HedgingCombinationList; }
            set { SetProperty(ref _HedgingCombinationList, value); }
        }

        /// <summary>
        /// Defaults to the first loaded combination. DoAdd refuses to send while it is null, which
        /// is the case before the list arrives or when the list is empty.
        /// </summary>
        private HedgingCombinationModel _SelectedHedgingCombination;

        /// <summary>
        /// 选中对冲组合
        /// </summary>
        public HedgingCombinationModel SelectedHedgingCombination
        {
            get { return _SelectedHedgingCombination; }
            set { SetProperty(ref _SelectedHedgingCombination, value); }
        }

        private ObservableCollection<MonitorTypeModel> _MonitorTypeList = new ObservableCollection<MonitorTypeModel>();

        /// <summary>
        /// 监控类型集合
        /// </summary>
        public ObservableCollection<MonitorTypeModel> MonitorTypeList
        {
            get { return _MonitorTypeList; }
            set { SetProperty(ref _MonitorTypeList, value); }
        }

        /// <summary>
        /// Starts as an empty model, then the constructor replaces it with the first entry of
        /// MonitorTypeList.
        /// </summary>
        private MonitorTypeModel _SelectedMonitorType = new MonitorTypeModel();

        /// <summary>
        /// 选中监控类型
        /// </summary>
        public MonitorTypeModel SelectedMonitorType
        {
            get { return _SelectedMonitorType; }
            set
            {

                SetProperty(ref _SelectedMonitorType, value);
                // Besides storing the value, the setter relabels the condition captions. Type 1
                // shows ≥ for the order-book, target-basis and template-basis thresholds. Any
                // other number, such as 2, shows ≤ for them. The three spot ratio captions read ≤
                // in both branches. The setter reads value.MonitorTypeNo, so it expects a non-null
                // entry.
                if (value.MonitorTypeNo == 1)
                {
                    RemindText = "建仓提醒条件：";
                    PanKouText = "盘口≥";
                    StandardBaseDiffText = "标的基差≥";
                    BasketsBaseDiffText = "模板基差≥";
                    SpotUpRatioText = "现货涨停市值比例≤";
                    SpotDownRatioText = "现货跌停市值比例≤";
                    SpotStopRatioText = "现货停牌市值比例≤";
                }
                else
                {
                    RemindText = "平仓提醒条件：";
                    PanKouText = "盘口≤";
                    StandardBaseDiffText = "标的基差≤";
                    BasketsBaseDiffText = "模板基差≤";
                    SpotUpRatioText = "现货涨停市值比例≤";
                    SpotDownRatioText = "现货跌停市值比例≤";
                    SpotStopRatioText = "现货停牌市值比例≤";
                }
            }
        }

        private ContractCodeInfo selectedContractCode;
        /// <summary>
        /// 选中合约代码
        /// </summary>
        public ContractCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            set { SetProperty(ref selectedContractCode, value);
            // The clear button is shown for any non-null contract and hidden on null. Assigning
            // null from ClearSelectionCommand, from DoReset, or from a double-click on a row whose
            // contract number has no lookup entry therefore also hides it.
            if (value != null)
            {
                this.CrossButtonVisibility = Visibility.Visible;
            }
            else
            {
                this.CrossButtonVisibility = Visibility.Hidden;
            };
            }
        }


        /// <summary>
        /// Bound to the clear button. Its handler empties both the selected contract and the search
        /// keyword.
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        private void OnClearSelectionCommandExecuted(object obj)
        {
            this.SelectedContractCode = null;
            // CodeText is held separately from the selected contract, so it is emptied here as
            // well.
            this.CodeText = "";
        }

        private Visibility crossButtonVisibility;
        /// <summary>
        /// 叉叉按钮是否可显示
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set { SetProperty(ref crossButtonVisibility, value); }
        }


        private string codeText;
        /// <summary>
        /// 合约代码关键字
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty(ref codeText, value); }
        }


        /// <summary>
        /// Contract lot count. DoAdd compares it only with exactly 0, so negative or fractional
        /// values pass its check.
        /// </summary>
        private double futuresNum;
        /// <summary>
        /// 合约手数
        /// </summary>
        public double FuturesNum
        {
            get { return futuresNum; }
            set { SetProperty(ref futuresNum, value); }
        }


        /// <summary>
        /// Held in the server's units. DoAdd sends it unchanged, the plan list shows the server
        /// value divided by 100, and a double-click multiplies by 100 to restore it. For example, a
        /// stored offset of 50 appears as 0.5 in the row and as 50 here.
        /// </summary>
        private double futuPriceMigration;
        /// <summary>
        /// 期货价格平移
        /// </summary>
        public double FutuPriceMigration
        {
            get { return futuPriceMigration; }
            set { SetProperty(ref futuPriceMigration, value); }
        }





        private ObservableCollection<BasketModel> spotBasketList = new ObservableCollection<BasketModel>();
        /// <summary>
        /// 现货篮子集合
        /// </summary>
        public ObservableCollection<BasketModel> SpotBasketList
        {
            get { return spotBasketList; }
            set { SetProperty(ref spotBasketList, value); }
        }

        private BasketModel selectedSpotBasket;
        /// <summary>
        /// 选中现货篮子
        /// </summary>
        public BasketModel SelectedSpotBasket
        {
            get { return selectedSpotBasket; }
            set { SetProperty(ref selectedSpotBasket, value); }
        }

        /// <summary>
        /// Basket copy count. Like FuturesNum, only an exact 0 is rejected by DoAdd.
        /// </summary>
        private double spotNum;
        /// <summary>
        /// 现货篮子份数
        /// </summary>
        public double SpotNum
        {
            get { return spotNum; }
            set { SetProperty(ref spotNum, value); }
        }


        /// <summary>
        /// Same units as FutuPriceMigration: sent as is, and shown divided by 100 in the plan list.
        /// </summary>
        private double spotPriceMigration;
        /// <summary>
        /// 现货价格平移
        /// </summary>
        public double SpotPriceMigration
        {
            get { return spotPriceMigration; }
            set { SetProperty(ref spotPriceMigration, value); }
        }

        /// <summary>
        /// Not copied into any create or modify request, and not filled from a plan row. The row's
        /// CashReplaceAmt is kept in a separate field of the model.
        /// </summary>
        private double replenishmentCash;
        /// <summary>
        /// 补单现金差额
        /// </summary>
        public double ReplenishmentCash
        {
            get { return replenishmentCash; }
            set { SetProperty(ref replenishmentCash, value); }
        }



        /// <summary>
        /// Set by the SelectedMonitorType setter together with the six threshold captions below.
        /// </summary>
        private string remindText;

        /// <summary>
        /// 建仓/平仓提醒条件文本
        /// </summary>
        public string RemindText
        {
            get { return remindText; }
            set { SetProperty(ref remindText, value); }
        }


        private string panKouText;

        /// <summary>
        /// 盘口对冲文本
        /// </summary>
        public string PanKouText
        {
            get { return panKouText; }
            set { SetProperty(ref panKouText, value); }
        }

        /// <summary>
        /// Sent as hedging_pankou in both create and modify requests. Its caption switches between
        /// ≥ and ≤ with the monitor type.
        /// </summary>
        private double panKou;
        /// <summary>
        /// 盘口对冲
        /// </summary>
        public double PanKou
        {
            get { return panKou; }
            set { SetProperty(ref panKou, value); }
        }


        private string standardBaseDiffText;

        /// <summary>
        /// 标的基差文本
        /// </summary>
        public string StandardBaseDiffText
        {
            get { return standardBaseDiffText; }
            set { SetProperty(ref standardBaseDiffText, value); }
        }


        private double standardBaseDiff;

        /// <summary>
        /// 标的基差
        /// </summary>
        public double StandardBaseDiff
        {
            get { return standardBaseDiff; }
            set { SetProperty(ref standardBaseDiff, value); }
        }


        private string basketsBaseDiffText;

        /// <summary>
        /// 模板基差文本
        /// </summary>
        public string BasketsBaseDiffText
        {
            get { return basketsBaseDiffText; }
            set { SetProperty(ref basketsBaseDiffText, value); }
        }


        private double basketsBaseDiff;

        /// <summary>
        /// 模板基差
        /// </summary>
        public double BasketsBaseDiff
        {
            get { return basketsBaseDiff; }
            set { SetProperty(ref basketsBaseDiff, value); }
        }


        private string spotUpRatioText;

        /// <summary>
        /// 现货涨停市值比例文本
        /// </summary>
        public string SpotUpRatioText
        {
            get { return spotUpRatioText; }
            set { SetProperty(ref spotUpRatioText, value); }
        }

        private double spotUpRatio;
        /// <summary>
        /// 现货涨停市值比例
        /// </summary>
        public double SpotUpRatio
        {
            get { return spotUpRatio; }
            set { SetProperty(ref spotUpRatio, value); }
        }


        private string spotDownRatioText;

        /// <summary>
        /// 现货跌停市值比例文本
        /// </summary>
        public string SpotDownRatioText
        {
            get { return spotDownRatioText; }
            set { SetProperty(ref spotDownRatioText, value); }
        }


        private double spotDownRatio;

        /// <summary>
        /// 现货跌停市值比例
        /// </summary>
        public double SpotDownRatio
        {
            get { return spotDownRatio; }
            set { SetProperty(ref spotDownRatio, value); }
        }


        private string spotStopRatioText;

        /// <summary>
        /// 现货停牌市值比例文本
        /// </summary>
        public string SpotStopRatioText
        {
            get { return spotStopRatioText; }
            set { SetProperty(ref spotStopRatioText, value); }
        }


        private double spotStopRatio;

        /// <summary>
        /// 现货停牌市值比例
        /// </summary>
        public double SpotStopRatio
        {
            get { return spotStopRatio; }
            set { SetProperty(ref spotStopRatio, value); }
        }


        /// <summary>
        /// Switched to the modify label by a double-click and back to the add label by DoReset.
        /// DoAdd does not read it.
        /// </summary>
        private string _BtnText = "新增";

        /// <summary>
        /// 添加/修改 按钮文本
        /// </summary>
        public string BtnText
        {
            get { return _BtnText; }
            set { SetProperty(ref _BtnText, value); }
        }


        /// <summary>
        /// Replaced with a new collection on every refresh rather than updated in place.
        /// </summary>
        private ObservableCollection<ProjectMonitorModel> _ProjectMonitorList = new ObservableCollection<ProjectMonitorModel>();

        /// <summary>
        /// 方案监控列表
        /// </summary>
        public ObservableCollection<ProjectMonitorModel> ProjectMonitorList
        {
            get { return _ProjectMonitorList; }
            set { SetProperty(ref _ProjectMonitorList, value); }
        }

        /// <summary>
        /// Source for both the double-click edit and the delete. The edit does nothing and the
        /// delete alerts when it is null.
        /// </summary>
        private ProjectMonitorModel _SelectedProjectMonitor;

        /// <summary>
        /// 选中方案监控
        /// </summary>
        public ProjectMonitorModel SelectedProjectMonitor
        {
            get { return _SelectedProjectMonitor; }
            set { SetProperty(ref _SelectedProjectMonitor, value); }
        }

        #endregion


        #region 构造函数

        /// <summary>
        /// isCommand is stored before any request is sent, because GetProjectMonitorList, triggered
        /// later from the load callbacks, reads it.
        /// </summary>
        public ProjectMonitorManageDlgViewModel(bool isCommand)
        {
            IsCommand = isCommand;
            ClearSelectionCommand = new DelegateCommand<object>(this.OnClearSelectionCommandExecuted);
            // Starts hidden because no contract is selected yet.
            CrossButtonVisibility = Visibility.Hidden;
            // Numbers 1 and 2 are the plan_type values mapped from plan rows and sent in create
            // requests. The SelectedMonitorType setter and the row mapping both treat 1 as the
            // position-building case.
            MonitorTypeList.Add(new MonitorTypeModel { MonitorTypeNo = 1, MonitorTypeName = "建仓监控" });
            MonitorTypeList.Add(new MonitorTypeModel { MonitorTypeNo = 2, MonitorTypeName = "平仓监控" });
            // Selecting the first type runs the setter, which fills every caption text with its
            // type 1 variant.
            SelectedMonitorType = MonitorTypeList.FirstOrDefault();
            // Both loads are sent back to back. The order in which their replies arrive does not
            // matter, because each callback decrements count and whichever brings it to zero
            // requests the plan list.
            GetHedgingCombinationList();
            GetSpotBasketList();
        }

        #endregion

        #region 获取对冲组合列表

        /// <summary>
        /// Queries hedging combinations for the current operator with comm_trd_type 0. The reply
        /// goes to req_OnHedgingCombinationReceviedCallBack. int.Parse throws if OperatorAccount is
        /// not a decimal integer.
        /// </summary>
        private void GetHedgingCombinationList()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_304DTO req_304 = new ReqFuncpubL_19_304DTO(op.CommonDTO);
            req_304.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_304.CommonDTO.func_code);
            req_304.query_opor_no = int.Parse(op.OperatorAccount);
            req_304.comm_trd_type = 0;
            string error;
            op.TradeLogic.AsyncSend(req_304, out error, req_OnHedgingCombinationReceviedCallBack, 5000);
        }

        /// <summary>
        /// Runs when the combination query answers. It detaches itself from the request's event,
        /// then maps each row into a HedgingCombinationModel. On failure nothing is assigned and
        /// count is not decremented, so the plan list is not requested through the counter.
        /// </summary>
        void req_OnHedgingCombinationReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(req_OnHedgingCombinationReceviedCallBack);

            if (req.IsSuccess)
            {
                List<FuncpubL_19_304Model> lists = UserClient.GetFuncpubL_19_304Models(req, unpacker);
                List<HedgingCombinationModel> Infos = new List<HedgingCombinationModel>();
                foreach (var item in lists)
                {
                    HedgingCombinationModel Info = new HedgingCombinationModel()
                    {
                        HedgingCombinationNo = item.row_id,
                        HedgingCombinationName = item.hedg_name,
                        FutuProduct = item.futu_order_pd_no,
                        FutuAccount = item.futu_asset_acco_no,
                        FutuExchangeGroup = item.futu_exch_group_no,
                        SpotProduct = item.secu_order_pd_no,
                        SpotAccount = item.secu_asset_acco_no,
                        SpotExchangeGroup = item.secu_exch_group_no
                    };
                    Infos.Add(Info);
                }
                // Invoke waits for the delegate, so the collection and its default selection are
                // in place before count is decremented below. The plan callback uses this list to
                // resolve combination names.
                Dispatcher.Invoke(() =>
                {
                    HedgingCombinationList = new ObservableCollection<HedgingCombinationModel>(Infos);
                    SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
                });
                //账户初始化后才能初始化方案监控列表
                count--;
                // count starts at 2, and the second load callback to succeed sees zero here. For
                // example, baskets arrive first (2 to 1) and combinations second (1 to 0), and
                // then the plan request is sent.
                if (count == 0)
                {
                    GetProjectMonitorList();
                }
            }
        }

        #endregion

        #region 获取现货篮子列表

        /// <summary>
        /// Requests the basket list for the current operator's session. The reply goes to
        /// req_OnSpotBasketReceviedCallBack.
        /// </summary>
        private void GetSpotBasketList()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_1_14DTO req_14 = new ReqFunctdsecuL_1_14DTO(op.CommonDTO);
            req_14.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_14.CommonDTO.func_code);
            req_14.row_count = -1;
            string error;
            op.TradeLogic.AsyncSend(req_14, out error, req_OnSpotBasketReceviedCallBack, 5000);
        }

        /// <summary>
        /// Builds the basket choices shown in the dialog, dropping the rows that the two filters
        /// below reject. Like the combination callback, it decrements count only on success.
        /// </summary>
        void req_OnSpotBasketReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(req_OnSpotBasketReceviedCallBack);

            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_14Model> lists = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
                // Fetched to compare each basket's owner with the current operator number.
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                List<BasketModel> BasketActivateInfos = new List<BasketModel>();
                foreach (var item in lists)
                {
                    //网格交易类型的篮子，也不展示
                    if (item.basket_status == "2"/*已失效*/ || item.weight_type == 2/*动态网格交易*/)
                    {
                        continue;
                    }
                    //如果篮子不是公共的，且opor_no不等于当前操作员opor_no，则不添加
                    if (item.is_public == 2 && item.opor_no != op.CommonDTO.operator_no)
                    {
                        continue;
                    }

                    // Only rows that pass both filters become BasketModel entries. A plan whose
                    // basket was filtered out therefore shows an empty basket name, and a
                    // double-click on it leaves the basket selection null.
                    BasketModel BasketInfo = new BasketModel()
                    {
                        BasketName = item.basket_name,
                        BasketId = item.basket_id,
                        BasketStatus = item.basket_status,
                        CompoCount = item.compos_count,
                        Ispublic = item.is_public,
                        OporNo = item.opor_no,
                        WeightType = item.weight_type
                    };
                    BasketActivateInfos.Add(BasketInfo);

                }
                // Waits like the combination callback, so SpotBasketList is set before count can
                // reach zero and plan rows can look up basket names.
                Dispatcher.Invoke(() =>
                {
                    SpotBasketList = new ObservableCollection<BasketModel>(BasketActivateInfos);
                    SelectedSpotBasket = SpotBasketList.FirstOrDefault();
                });
                //账户初始化后才能初始化方案监控列表
                count--;
                if (count == 0)
                {
                    GetProjectMonitorList();
                }
            }
        }

        #endregion


        #region 获取方案监控列表
        /// <summary>
        /// Shared by the two load callbacks and never reset. Later plan refreshes call
        /// GetProjectMonitorList directly rather than going through this counter.
        /// </summary>
        int count = 2;

        /// <summary>
        /// Queries plans for the operator, filtered by comm_trd_type 1 or 2 according to IsCommand.
        /// It is called once after both loads, and again after each successful create, modify or
        /// delete.
        /// </summary>
        private void GetProjectMonitorList()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_404DTO req_404 = new ReqFuncpubL_19_404DTO(op.CommonDTO);
            req_404.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_404.CommonDTO.func_code);
            req_404.query_opor_no = int.Parse(op.OperatorAccount);
            req_404.comm_trd_type = IsCommand ? 1 : 2;
            string error;
            op.TradeLogic.AsyncSend(req_404, out error, req_OnProjectMonitorReceviedCallBack, 5000);
        }

        /// <summary>
        /// Maps each plan row into a ProjectMonitorModel, resolving display names from the lists
        /// already loaded. On failure the current list is left as it is.
        /// </summary>
        void req_OnProjectMonitorReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(req_OnProjectMonitorReceviedCallBack);

            if (req.IsSuccess)
            {
                List<FuncpubL_19_404Model> lists = UserClient.GetFuncpubL_19_404Models(req, unpacker);
                List<ProjectMonitorModel> Infos = new List<ProjectMonitorModel>();
                foreach (var item in lists)
                {
                    // Names fall back to empty strings when no loaded basket, combination or
                    // contract matches the stored id. Each lookup runs twice, once for the null
                    // test and once for the value. Any plan_type other than 1 is labelled as
                    // closing and gets the ≤ flag. Both price offsets are divided by 100 for
                    // display, so a stored 250 shows as 2.5.
                    ProjectMonitorModel Info = new ProjectMonitorModel()
                    {
                        CashReplaceAmt = item.cash_replace_amt,
                        BasketNum = item.basket_qty,
                        SpotBasket = item.basket_id,
                        SpotBasketName = (SpotBasketList.FirstOrDefault(o => o.BasketId == item.basket_id) == null ? "" : SpotBasketList.FirstOrDefault(o => o.BasketId == item.basket_id).BasketName),
                        ContractNo = item.contrc_code_no,
                        ContractCode = (DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no) == null ? "" : DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no).Contract_code),
                        ContractNum = item.futu_qty,
                        BasketsBaseDiff = item.template_base_diff,
                        HedgingCombination = item.hedg_no,
                        HedgingCombinationName = (HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == item.hedg_no) == null ? "" : HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == item.hedg_no).HedgingCombinationName),
                        MonitorType = item.plan_type,
                        MonitorTypeName = item.plan_type == 1 ? "建仓监控" : "平仓监控",
                        ProjectMonitorNo = item.row_id,
                        SpotDownRatio = item.down_value_ratio,
                        SpotStopRatio = item.stop_value_ratio,
                        SpotUpRatio = item.up_value_ratio,
                        PanKou = item.hedging_pankou,
                        SpotPriceMigration = item.price_offset / 100,
                        FutuPriceMigration = item.futu_price_offset / 100,
                        StandardBaseDiff = item.target_base_diff,
                        Flag = item.plan_type == 1 ? "≥" : "≤"
                    };
                    Infos.Add(Info);
                }
                // BeginInvoke queues the assignment without waiting, unlike the load callbacks,
                // because nothing after it depends on the new list.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    ProjectMonitorList = new ObservableCollection<ProjectMonitorModel>(Infos);

                }));
            }
        }
        #endregion


        #region 双击
        private ICommand _DBProjectMonitorCommand;

        public ICommand DBProjectMonitorCommand
        {
            get
            {
                // The command is created on the first get and the same instance is returned
                // afterwards.
                if (_DBProjectMonitorCommand == null)
                {
                    _DBProjectMonitorCommand = new DelegateCommand(DoubleClickProjectMonitor);
                }
                return _DBProjectMonitorCommand;
            }

        }

        /// <summary>
        /// Row id of the plan being edited. It is set only by a double-click and is sent as row_id
        /// in the modify request. DoReset does not clear it, but DoAdd reads it only when
        /// ProjectMonitorNo is not the placeholder.
        /// </summary>
        private ulong RowId;
        /// <summary>
        /// Copies the selected plan into the edit fields and switches to modify mode. Does nothing
        /// when no row is selected.
        /// </summary>
        void DoubleClickProjectMonitor()
        {
            if (SelectedProjectMonitor != null)
            {
                RowId = SelectedProjectMonitor.ProjectMonitorNo;
                IsAdd = false;
                ProjectMonitorNo = (SelectedProjectMonitor.ProjectMonitorNo).ToString();
                // Setting the type also rewrites the caption texts through its setter.
                SelectedMonitorType = MonitorTypeList.FirstOrDefault(o => o.MonitorTypeNo == SelectedProjectMonitor.MonitorType);
                SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault(o => o.HedgingCombinationNo == SelectedProjectMonitor.HedgingCombination);
                // Looked up by contract number. A null result hides the clear button, and DoAdd
                // then refuses to save until a contract is chosen.
                SelectedContractCode = (DataToNoMap.Instance.GetContractCodeInfo(SelectedProjectMonitor.ContractNo));
                FuturesNum = SelectedProjectMonitor.ContractNum;
                // If the plan's basket was filtered out of SpotBasketList, this becomes null and
                // DoAdd then alerts that no basket is chosen.
                SelectedSpotBasket = SpotBasketList.FirstOrDefault(o => o.BasketId == SelectedProjectMonitor.SpotBasket);
                SpotNum = SelectedProjectMonitor.BasketNum;
                // Undoes the division by 100 applied when the row was built, returning the fields
                // to the units DoAdd sends. For example, 2.5 in the row becomes 250 here.
                SpotPriceMigration = SelectedProjectMonitor.SpotPriceMigration * 100;
                FutuPriceMigration = SelectedProjectMonitor.FutuPriceMigration * 100;
                PanKou = SelectedProjectMonitor.PanKou;
                StandardBaseDiff = SelectedProjectMonitor.StandardBaseDiff;
                BasketsBaseDiff = SelectedProjectMonitor.BasketsBaseDiff;
                SpotUpRatio = SelectedProjectMonitor.SpotUpRatio;
                SpotDownRatio = SelectedProjectMonitor.SpotDownRatio;
                SpotStopRatio = SelectedProjectMonitor.SpotStopRatio;
                BtnText = "修改";
            }
        }

        #endregion


        #region 新增与修改的共通重置按钮
        private ICommand resetCommand;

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
        /// Returns the form to create mode. The placeholder number makes DoAdd send a create
        /// request, selections fall back to the first loaded entries, and all numbers go to 0. The
        /// monitor type with its captions and the CodeText keyword are not changed.
        /// </summary>
        void DoReset()
        {
            ProjectMonitorNo = "自动生成";
            IsAdd = true;
            SelectedHedgingCombination = HedgingCombinationList.FirstOrDefault();
            SelectedContractCode = null;
            FuturesNum = 0;
            SelectedSpotBasket = SpotBasketList.FirstOrDefault();
            SpotNum = 0;
            SpotPriceMigration = 0;
            FutuPriceMigration = 0;
            PanKou = 0;
            StandardBaseDiff = 0;
            BasketsBaseDiff = 0;
            SpotUpRatio = 0;
            SpotDownRatio = 0;
            SpotStopRatio = 0;
            BtnText = "新增";
        }

        #endregion


        #region 新增
        private ICommand addCommand;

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
        /// Validates the form, then sends a create request when ProjectMonitorNo still holds the
        /// placeholder, otherwise a modify request for RowId. The checks run in order and stop at
        /// the first failure, each showing its own alert.
        /// </summary>
        private void DoAdd()
        {
            if (SelectedHedgingCombination == null)
            {
                this.Alert("请选择对冲组合");
                return;
            }
            if (SelectedContractCode == null)
            {
                this.Alert("请输入合约代码");
                return;
            }
            // Exact comparison with 0, so any non-zero value, including a negative one, passes.
            if (FuturesNum == 0)
            {
                this.Alert("合约手数不能为零");
                return;
            }
            if (SelectedSpotBasket == null)
            {
                this.Alert("请选择现货篮子");
                return;
            }
            if (SpotNum == 0)
            {
                this.Alert("现货篮子份数不能为零");
                return;
            }
            // The mode is decided by this string, not by IsAdd.
            if (ProjectMonitorNo == "自动生成")
            {

                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFuncpubL_19_401DTO req_401 = new ReqFuncpubL_19_401DTO(op.CommonDTO);
                req_401.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_401.CommonDTO.func_code);
                req_401.co_no = op.CommonDTO.opor_co_no;
                req_401.basket_id = SelectedSpotBasket.BasketId;
                req_401.basket_qty = SpotNum;
                req_401.hedging_pankou = PanKou;
                // Offsets go out in the units the fields hold. The plan list divides them by 100
                // only for display.
                req_401.price_offset = SpotPriceMigration;
                req_401.futu_price_offset = FutuPriceMigration;
                req_401.contrc_code_no = SelectedContractCode.Contrc_code_no;
                req_401.down_value_ratio = SpotDownRatio;
                req_401.futu_qty = FuturesNum;
                req_401.hedg_no = SelectedHedgingCombination.HedgingCombinationNo;
                req_401.plan_type = SelectedMonitorType.MonitorTypeNo;
                req_401.stop_value_ratio = SpotStopRatio;
                req_401.target_base_diff = StandardBaseDiff;
                req_401.template_base_diff = BasketsBaseDiff;
                req_401.up_value_ratio = SpotUpRatio;
                req_401.comm_trd_type = IsCommand ? 1 : 2;
                string error;
                op.TradeLogic.AsyncSend(req_401, out error, req_OnAddReceviedCallBack, 5000);
            }
            else
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                ReqFuncpubL_19_402DTO req_402 = new ReqFuncpubL_19_402DTO(op.CommonDTO);
                req_402.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_402.CommonDTO.func_code);
                // Modify addresses the plan by RowId and sends only quantities, offsets and
                // thresholds. The combination, contract, basket, monitor type and comm_trd_type
                // are not part of this request, so changes to them made in edit mode are not sent.
                req_402.row_id = RowId;
                req_402.basket_qty = SpotNum;
                req_402.hedging_pankou = PanKou;
                req_402.price_offset = SpotPriceMigration;
                req_402.futu_price_offset = FutuPriceMigration;
                req_402.down_value_ratio = SpotDownRatio;
                req_402.futu_qty = FuturesNum;
                req_402.stop_value_ratio = SpotStopRatio;
                req_402.target_base_diff = StandardBaseDiff;
                req_402.template_base_diff = BasketsBaseDiff;
                req_402.up_value_ratio = SpotUpRatio;
                string error;
                op.TradeLogic.AsyncSend(req_402, out error, req_OnModifyReceviedCallBack, 5000);
            }

        }

        /// <summary>
        /// Reports the create result on the Dispatcher and, on success, re-queries the plan list.
        /// The form is not reset, so its values stay in place.
        /// </summary>
        void req_OnAddReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(req_OnAddReceviedCallBack);

            if (req.IsSuccess)
            {
                Dispatcher.Invoke(() =>
                {
                    this.AlertSucceed("添加方案监控成功");
                });
                GetProjectMonitorList();
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    this.Alert("添加方案监控失败" + req.ErrorInfo);
                });
            }
        }


        /// <summary>
        /// On success, resets the form to create mode before refreshing. The placeholder number
        /// returns, so the next save is a create again.
        /// </summary>
        void req_OnModifyReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(req_OnModifyReceviedCallBack);
            if (req.IsSuccess)
            {
                Dispatcher.Invoke(() =>
                {
                    this.AlertSucceed("修改方案监控成功");
                });
                DoReset();
                GetProjectMonitorList();
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    this.Alert("修改方案监控失败" + req.ErrorInfo);
                });
            }
        }
        #endregion


        #region 删除
        private ICommand deleteCommand;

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
        /// Deletes the plan selected in the list by its row id. The edit form and RowId are not
        /// consulted, and no confirmation is asked.
        /// </summary>
        private void DoDelete()
        {
            if (SelectedProjectMonitor == null)
            {
                this.Alert("请选择要删除的监控方案");
                return;
            }

            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_19_403DTO req_403 = new ReqFuncpubL_19_403DTO(op.CommonDTO);
            req_403.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_403.CommonDTO.func_code);
            req_403.row_id = SelectedProjectMonitor.ProjectMonitorNo;
            string error;
            op.TradeLogic.AsyncSend(req_403, out error, req_OnDeleteReceviedCallBack, 5000);
        }

        /// <summary>
        /// Shows the outcome on the Dispatcher and, on success, reloads the plan list. The form
        /// fields are left unchanged, even if they still hold the deleted plan in modify mode.
        /// </summary>
        void req_OnDeleteReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(req_OnDeleteReceviedCallBack);

            if (req.IsSuccess)
            {
                Dispatcher.Invoke(() =>
                {
                    this.AlertSucceed("删除方案监控成功");
                });
                GetProjectMonitorList();
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    this.Alert("删除方案监控失败" + req.ErrorInfo);
                });
            }
        }

        #endregion
    }
}
