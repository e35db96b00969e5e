/*
 * Builds a grid of bond positions that can be put back into pledge, lets the user enter a quantity
 * and a trader per row, and sends the chosen rows as direction-22 commands. Init loads saved
 * settings, sends a position query and an account query, and starts a waiter that fills
 * Restitutioninfos once both replies have set their done flags. After that, live position events
 * and a 30-second background cycle merge changes into the same rows, with posLock serialising
 * access to the displayed list. Rows report quantity edits through PutImpawnChange, which keeps
 * SelectedReImpawnInfos in step, and DoOrder turns that selection into batched commands.
 */
using WELVAVEX.Client.Bond.Model;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.Client.BondCommand.ParamDialog.View;
using WELVAVEX.Client.BondCommand.ParamDialog.ViewModel;
using InputMode = Telerik.Windows.Controls.InputMode;

namespace WELVAVEX.Client.BondCommand.ViewModel
{
    /// <summary>
    /// Window view model behind the grid. Init must run before the grid is usable, SetRadGridView
    /// before the column and export commands, and UnInit when the window closes so the event
    /// handlers and the refresh thread stop.
    /// </summary>
    public class ImpawnBondReturnCommandViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Key under which the template settings in st are loaded from and saved to the server.
        /// </summary>
        private ConfigType configtype = ConfigType.回购转回质押;

        /// <summary>
        /// Grid passed in by SetRadGridView; the custom-column and export commands both act on it,
        /// so they need that call first.
        /// </summary>
        RadGridView gridView;

        /// <summary>
        /// Gate for the background refresh: GetReImpawnQtyForThread runs only while it is true and
        /// clears it, and it is set again only when a load or refresh cycle has finished, so two
        /// cycles never overlap.
        /// </summary>
        private bool isrefresh = true;
        /// <summary>
        /// Rows built from query replies. After the first load the displayed rows are these same
        /// instances, and refresh cycles keep adding to this list without clearing it.
        /// </summary>
        List<RestitutionModel> initListDate = new List<RestitutionModel>();

        private ObservableCollection<RestitutionModel> _restitutioninfos = new ObservableCollection<RestitutionModel>();
        /// <summary>
        /// Rows shown in the grid. Replacing the whole collection also rebuilds BlackoutDates, but
        /// adding a row with Add does not go through this setter.
        /// </summary>
        public ObservableCollection<RestitutionModel> Restitutioninfos
        {
            get { return _restitutioninfos; }
            set
            {
                SetProperty(ref _restitutioninfos, value, "Restitutioninfos");
                // An empty or null list gives an empty set of blackout dates, so the date picker
                // is left unrestricted.
                if (Restitutioninfos != null && Restitutioninfos.Count > 0)
                {
                    List<DateTime> list = new List<DateTime>();
                    // Rows are grouped by exchange so each exchange's no-trade dates are fetched
                    // once. For example, two rows on one exchange and one on another give two
                    // lookups, and dates that both exchanges share appear twice in the list.
                    foreach (var item in Restitutioninfos.GroupBy(p => p.exch_no))
                    {
                        List<DateTime> blackoutDates = ConfigCenter.Instance.GetNoTradeDateInfos(item.FirstOrDefault().exch_no);
                        if (blackoutDates != null)
                            list.AddRange(blackoutDates);
                    }
                    BlackoutDates = new ObservableCollection<DateTime>(list);
                }
                else
                    BlackoutDates = new ObservableCollection<DateTime>();
               
            }
        }

        /// <summary>
        /// Rows whose entered quantity is zero or more. PutImpawnChange maintains this list on the
        /// UI thread, and DoOrder reads from it.
        /// </summary>
        private ObservableCollection<RestitutionModel> _selectedReImpawnInfos = new ObservableCollection<RestitutionModel>();
        public ObservableCollection<RestitutionModel> SelectedReImpawnInfos
        {
            get { return _selectedReImpawnInfos; }
        }

        private ObservableCollection<DateTime> blackoutDates;

        /// <summary>
        /// Dates the end-date picker must not offer, taken from the exchanges of the displayed
        /// rows.
        /// </summary>
        public ObservableCollection<DateTime> BlackoutDates
        {
            // When nothing has been set yet, the getter hands back a new empty collection on each
            // read instead of storing one.
            get { return blackoutDates == null ? new ObservableCollection<DateTime>() : blackoutDates; }
            set
            {
                SetProperty(ref blackoutDates, value, "BlackoutDates");
            }
        }

        /// <summary>
        /// Set by the account-query reply. The waiters spin until both this flag and isdonegetAcc
        /// are true.
        /// </summary>
        bool isdonegetAcc = false;
        /// <summary>
        /// Set by the position-query reply, despite its name. Both flags are cleared before the
        /// queries are sent again.
        /// </summary>
        bool isdonegetTrade = false;


        /// <summary>
        /// Result dialog that is open while commands are being sent. It is null at other times, and
        /// CmdOrder_OnReceviedCallBack checks for that before updating it.
        /// </summary>
        DlgImpwanCommandResultInfoViewModel returnVM;
        /// <summary>
        /// 指令结束时间
        /// </summary>
        DateTime commandEndDate;
        /// <summary>
        /// End date and time written into every command. InitOpertors resets it to 15:00:00 on the
        /// operator's init date.
        /// </summary>
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set
            {
                SetProperty(ref commandEndDate, value, "CommandEndDate");

            }
        }

        InputMode timeInputMode;

        /// <summary>
        /// Picker mode for CommandEndDate: date and time on a PB system, date only elsewhere.
        /// </summary>
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value, "TimeInputMode"); }
        }
        /// <summary>
        /// Distinct traders across all exchange groups. InitOpertors rebuilds this list on the UI
        /// thread.
        /// </summary>
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set
            {
                SetProperty(ref operatorInfos, value, "OperatorInfos");
            }
        }

        private OperatorInfoModel _operatorInfo;
        /// <summary>
        /// Trader picked at window level. Setting it pushes the same trader onto every row that
        /// lists that operator number. Rows that do not list it keep their current choice.
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set
            {
                SetProperty(ref _operatorInfo, value, "OperatorInfo");
                if (value != null)
                {
                    foreach (var item in Restitutioninfos)
                    {
                        // The match is done on OperatorNo, so the row gets its own
                        // OperatorInfoModel instance rather than the window-level one.
                        if (item.OperatorList.FirstOrDefault(o => o.OperatorNo == value.OperatorNo) != null)
                            item.SelectedOperator = item.OperatorList.FirstOrDefault(o => o.OperatorNo == value.OperatorNo);
                    }
                }
            }
        }


        private bool _IsLockOperator;
        /// <summary>
        /// When locking is turned on and a trader is already chosen, the trader's number is copied
        /// into the template right away. SaveSetConfig writes it again on close.
        /// </summary>
        public bool IsLockOperator
        {
            get { return _IsLockOperator; }
            set
            {
                SetProperty(ref _IsLockOperator, value, "IsLockOperator");
                if (IsLockOperator && OperatorInfo != null)
                {
                    st.OperatorNo = OperatorInfo == null ? 0 : OperatorInfo.OperatorNo;
                }
            }
        }


        //回购质押指令为22
        const int nOrderDir = 22;

        #region 提交指令
        /// <summary>
        /// Created lazily, so every binding shares the same command, which runs DoOrder.
        /// </summary>
        ICommand _okCmd;
        public ICommand OkCommand
        {
            get
            {
                if (_okCmd == null)
                    _okCmd = new DelegateCommand(DoOrder);
                return _okCmd;
            }
        }

        /// <summary>
        /// Running total of the quantities placed into orders by DoOrder. It is added to and never
        /// read or reset here.
        /// </summary>
        long nTotalOrderQty = 0;

        #endregion

        ICommand _refreshCmd;
        public ICommand RefreshCmd
        {
            get
            {
                if (_refreshCmd == null)
                    _refreshCmd = new DelegateCommand(RefreshInfos);
                return _refreshCmd;
            }
        }

        /// <summary>
        /// Manual refresh: asks the data center to requery all positions, rebuilds the trader list
        /// and, unless a cycle is already running, starts the same query-and-merge cycle the timer
        /// uses.
        /// </summary>
        public void RefreshInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition();
            InitOpertors();
            GetReImpawnQtyForThread();
        }


        /// <summary>
        /// Guards reads and changes of Restitutioninfos made from the waiter, the refresh thread
        /// and the position-event handlers.
        /// </summary>
        private static readonly object posLock = new object();

       


        #region 初始化数据
        /// <summary>
        /// The order matters. Settings are loaded first so st holds the saved trader before
        /// InitOpertors reads it, and the data load starts before the event subscriptions and the
        /// timer. Any exception is only logged at debug level, which can leave the window partly
        /// set up.
        /// </summary>
        public void Init()
        {
            try
            {
                InitSetupTemplate();


                //合并基础信息：产品编号、交易单元、资金账号、股票代码
                InitBaseInfo();


                //订阅交易数据更新事件
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnPositionUpdated;
                //订阅查询
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionReceviedForImpawn += Instance_OnPositionsUpdated;

                //初始化交易员
                InitOpertors();


                  // The first timed refresh happens 30 seconds from now. Until the initial load
                  // sets isrefresh again, any timed refresh returns at once.
                  UpdateReImpawnQtyThreadStart();
               

            }
            catch (Exception ex) { LogHelper.Logger.Debug(ex.Message); }
        }

        /// <summary>
        /// Starts the first full load. It clears the done flags and the row list, starts the
        /// waiter, and only then sends the two queries, so replies always land on fresh flags.
        /// </summary>
        void InitBaseInfo()
        {
            isdonegetAcc = false;
            isdonegetTrade = false;
            // Keeps the timed and manual refreshes out until GetImpawnRatio has put the rows on
            // screen.
            isrefresh = false;
            initListDate = new List<RestitutionModel>();
            Operator opt = OperatorManager.Instance.GetOperatorInfo();

            ReqFuncpdsecuL_3_37DTO positionsReq = new ReqFuncpdsecuL_3_37DTO(opt.CommonDTO);//持仓查询
            positionsReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(positionsReq.CommonDTO.function_code);
            // A row count of -1 is sent with both queries, here and in GetReImpawnQtyForThread.
            positionsReq.row_count = -1;


            //资金账户查询
            ReqFunctdsecuL_2_37DTO accountReq = new ReqFunctdsecuL_2_37DTO(opt.CommonDTO);
            accountReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(accountReq.CommonDTO.function_code);
            accountReq.row_count = -1;

            // The waiter runs on the thread pool because it blocks until both replies arrive.
            Task.Run(() =>
            {
                GetImpawnRatio();
            });

            // Each reply is handled by its callback, which unregisters itself and then sets its
            // done flag whether the query succeeded or not. A failed query therefore still
            // releases the waiter, just with fewer rows.
            opt.TradeLogic.AsyncSend(positionsReq, out _, ReqReList_OnReceviedCallBack);
            opt.TradeLogic.AsyncSend(accountReq, out _, ReqAvailList_OnReceviedCallBack);

           
        }

        #endregion

        /// <summary>
        /// Despite its name, also sets the picker mode and the default end date. The trader list is
        /// rebuilt in two UI-thread steps, with the scan of exchange groups done in between on the
        /// calling thread.
        /// </summary>
        void InitOpertors()
        {
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }
            // InitDate is read as an eight-digit yyyyMMdd number. The first four digits give the
            // year, the next two the month and the last two the day, and the time is fixed at
            // 15:00:00. A shorter value would make Substring throw.
            string initdate = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            CommandEndDate = new DateTime((int.Parse(initdate.Substring(0, 4))), (int.Parse(initdate.Substring(4, 2))), (int.Parse(initdate.Substring(6, 2))), 15, 0, 0);

            // defoper is captured by both queued actions. The first action replaces it when a
            // trader was already selected, and the second action reads the replaced instance.
            OperatorInfoModel defoper = new OperatorInfoModel();
            // Queued on the UI thread ahead of the rebuild below, so the current choice is
            // recorded before OperatorInfos is cleared and replaced.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (OperatorInfo != null)
                {
                    defoper = new OperatorInfoModel()
                    {
                        Operator_name = OperatorInfo.Operator_name,
                        OperatorNo = OperatorInfo.OperatorNo
                    };
                }
                OperatorInfos.Clear();
            }));
            List<OperatorInfoModel> ops = new List<OperatorInfoModel>();
            ops.Clear();
            // Operators are deduplicated by number across all exchange groups. The first name met
            // for a number is the one kept.
            foreach (ExchGroupInfoDatasModel item in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
            {
                foreach (var itemOp in item.OperatorInfoDatas)
                {
                    IEnumerable<OperatorInfoModel> existModels = ops.Where(o => o.OperatorNo == itemOp.OperatorNo);
                    if (existModels == null || existModels.Count() == 0)
                    {
                        ops.Add(new OperatorInfoModel()
                        {
                            OperatorNo = itemOp.OperatorNo,
                            Operator_name = itemOp.Operator_name
                        });
                    }
                }
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                OperatorInfos = new ObservableCollection<OperatorInfoModel>(ops);
                // An OperatorNo of 0 means no trader was chosen before, so the first trader in the
                // list becomes the default. Otherwise the previous trader is selected again, which
                // gives null if that trader is gone.
                if (defoper.OperatorNo == 0)
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault();
                }
                else
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault(o => o.OperatorNo == defoper.OperatorNo);
                }

                // A trader number saved in the template takes priority over the previous choice
                // whether or not locking is on. If that trader is no longer listed, the first
                // trader is used.
                if (st != null&&st.OperatorNo!=0)
                {
                    if (OperatorInfos != null && OperatorInfos.Count > 0)
                    {
                        var exsitoperator = OperatorInfos.FirstOrDefault(o => o.OperatorNo == st.OperatorNo);
                        OperatorInfo = exsitoperator == null ? OperatorInfos.FirstOrDefault() : exsitoperator;
                    }
                }
            }));
        }

        /// <summary>
        /// Reply to the account query. Each returned record that passes the product filter either
        /// updates the row with the same group, exchange, asset account, product and security, or
        /// becomes a new row if the security qualifies.
        /// </summary>
        void ReqAvailList_OnReceviedCallBack(ReqBaseDTO reqAvailList, LDFastMessageAdapter unpacker)
        {
            // Unhooked first so the handler runs only once per request.
            reqAvailList.OnReceviedCallBack -= ReqAvailList_OnReceviedCallBack;
            if (!reqAvailList.IsSuccess)
            {
            }
            else
            {
                foreach (FunctdsecuL_2_37Model item in TrdSecuAcco.GetFunctdsecuL_2_37Models(reqAvailList, unpacker))
                {
                    if (FilterAccountHelper.filterCommandAccountByPdNo(item.pd_no))
                    {
                        RestitutionModel match = initListDate.FirstOrDefault(o => o.exch_group_no == item.exch_group_no && o.exch_no == item.exch_no && o.asset_acco_no == item.asset_acco_no && o.pd_no == item.pd_no && o.stock_code_no == item.stock_code_no);

                        if (match == null)
                        {
                            if (AccountDC.Ins.GetAssetAccountType(item.asset_acco_no) == 4)//剔除信用账户
                            {

                            }
                            else
                            {
                                StockCodeInfo scin = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                                // A row qualifies only when its stock type is between 21 and 49
                                // inclusive, it has a non-blank pledge code and its pledge ratio
                                // is above zero.
                                if (scin != null && scin.StockType >= 21 && scin.StockType <= 49 && scin.ImpawnCode != null && scin.ImpawnCode.Trim().Length > 0 && scin.ImpawnRatio > 0)
                                {
                                    // The available quantity comes from the same account's
                                    // position of stock type 27, or 0 if there is none.
                                    StockPositionInfoModel thisModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(o => o.Exch_group_No == item.exch_group_no && o.Exchange_no == item.exch_no && o.AssetAccoNo == item.asset_acco_no && o.Product_No == item.pd_no && o.Stock_type == 27);
                                    // Rounded to one decimal by formatting and parsing back. For
                                    // example, 1234.56 becomes "1234.6" and then 1234.6.
                                    double avilqty = Convert.ToDouble((thisModel == null ? 0 : thisModel.Command_available_qty).ToString("0.0"));
                                    RestitutionModel _restitutioninfo = new RestitutionModel(item, scin)
                                    {
                                        AvaiLQty = avilqty
                                    };
                                    AddOperatorForAccount(_restitutioninfo);
                                    initListDate.Add(_restitutioninfo);
                                }
                            }
                        }
                        else
                        {
                            if (match != null)
                                match.UpdateInfo(item);
                        }
                    }
                }
            }

            // Set outside the success branch so the waiter is released even when the query fails.
            isdonegetTrade = true;
        }

        /// <summary>
        /// Reply to the position query. It builds and updates rows in the same way as the
        /// account-query reply, but the records come from a different source.
        /// </summary>
        void ReqReList_OnReceviedCallBack(ReqBaseDTO reqReList, LDFastMessageAdapter unpacker)
        {
            reqReList.OnReceviedCallBack -= ReqReList_OnReceviedCallBack;

            if (!reqReList.IsSuccess)
            {
            }
            else
            {
                foreach (FuncpdsecuL_3_37Model item in ProductSecuPosi.GetFuncpdsecuL_3_37Models(reqReList, unpacker))
                {
                    if (FilterAccountHelper.filterCommandAccountByPdNo(item.pd_no))
                    {
                        RestitutionModel match = initListDate.FirstOrDefault(o => o.exch_group_no == item.exch_group_no && o.exch_no == item.exch_no && o.asset_acco_no == item.asset_acco_no && o.pd_no == item.pd_no && o.stock_code_no == item.stock_code_no);

                        if (match == null)
                        {
                            if (AccountDC.Ins.GetAssetAccountType(item.asset_acco_no) == 4)//剔除信用账户
                            {

                            }
                            else
                            {
                                StockCodeInfo scin = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                                if (scin != null && scin.StockType >= 21 && scin.StockType <= 49 && scin.ImpawnCode != null && scin.ImpawnCode.Trim().Length > 0 && scin.ImpawnRatio > 0)
                                {
                                    StockPositionInfoModel thisModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(o => o.Exch_group_No == item.exch_group_no && o.Exchange_no == item.exch_no && o.AssetAccoNo == item.asset_acco_no && o.Product_No == item.pd_no && o.Stock_type == 27);
                                    double avilqty = Convert.ToDouble((thisModel == null ? 0 : thisModel.Command_available_qty).ToString("0.0"));
                                    RestitutionModel _restitutioninfo = new RestitutionModel(item, scin)
                                    {
                                        AvaiLQty = avilqty
                                    };
                                    AddOperatorForAccount(_restitutioninfo);
                                    initListDate.Add(_restitutioninfo);
                                }
                            }
                        }
                        else
                        {
                            if (match != null)
                                match.UpdateInfo(item);
                        }
                    }
                }
            }

            // This reply sets isdonegetAcc, and the account-query reply sets isdonegetTrade.
            isdonegetAcc = true;
        }

        /// <summary>
        /// Waiter for the first load. It polls every 5 ms until both replies are in, with no
        /// timeout, so it waits for as long as either callback has not run.
        /// </summary>
        void GetImpawnRatio()
        {
            while (!isdonegetAcc || !isdonegetTrade)
            {
                Thread.Sleep(5);
            }

            lock (posLock)
            {
                // The synchronous Invoke makes sure the new collection is in place before the row
                // hooks are queued below, and it also rebuilds the blackout dates. Rows are sorted
                // by asset account and then by security number.
                Dispatcher.Invoke(new Action(() =>
                {
                    Restitutioninfos = new ObservableCollection<RestitutionModel>(initListDate.OrderBy(o => o.asset_acco_no).ThenBy(o => o.stock_code_no));
                }));

                // Queued, so it runs after the lock has been released. Each row is hooked to
                // PutImpawnChange and given its pledged quantity, truncated to a whole number, as
                // the default quantity to return.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var item in Restitutioninfos)
                    {
                        item.GetExpandInfo(PutImpawnChange);
                        item.PutImpawnQty = (long)item.Impawn_Qty;
                    }
                    // Opens the gate for timed and manual refreshes only after every row is
                    // hooked.
                    isrefresh = true;
                }));
            }
        }

        /// <summary>
        /// Fills the row's trader list. On a PB system the list comes from the product's workflow.
        /// Elsewhere it comes from the traders of the row's exchange group.
        /// </summary>
        private void AddOperatorForAccount(RestitutionModel account)
        {
            if (ConfigDataCenter.IsPBSystem)
            {
                Operator current = OperatorManager.Instance.GetOperatorInfo();
                //获取操作员
                ProductWorkFlowModel workflow = DataToNoMap.Instance.GetProductWorkFlowByNo(account.pd_no);
                if (workflow != null)
                {
                    // A workflow of type 1 is looked up again under the key "<pd_no>-2", and other
                    // types except 4 under "<pd_no>-3". For example, product 105 with type 1 uses
                    // "105-2".
                    if (workflow.workflow_type == 1)
                    {
                        string workflowStr = string.Format("{0}-{1}", account.pd_no, 2);
                        workflow = DataToNoMap.Instance.GetProductWorkFlowByStr(workflowStr);
                        foreach (var opitem in workflow.opor_noList)
                        {
                            // Only operators that the current user can see are offered.
                            if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opitem))
                            {
                                account.OperatorList.Add(new OperatorInfoModel()
                                {
                                    OperatorNo = opitem,
                                    Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(opitem)
                                });
                            }
                        }
                    }
                    else if (workflow.workflow_type == 4)//自营不需要流程
                    {
                        // Rows with this type skip the trader check in DoOrder and go into the
                        // group without a trader.
                        account.NeedOperator = false;
                        return;
                    }
                    else
                    {
                        string workflowStr = string.Format("{0}-{1}", account.pd_no, 3);
                        workflow = DataToNoMap.Instance.GetProductWorkFlowByStr(workflowStr);
                        if (workflow != null)
                        {
                            foreach (var opitem in workflow.opor_noList)
                            {
                                if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(opitem))
                                {
                                    account.OperatorList.Add(new OperatorInfoModel()
                                    {
                                        OperatorNo = opitem,
                                        Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(opitem)
                                    });
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Rows in the same exchange group all get the same traders, with no visibility
                // filter.
                ExchGroupInfoDatasModel exMatch = ExchGroupInfoDatasCenter.Instance.ExchGroupDatas.FirstOrDefault(o => o.exch_group_no == account.exch_group_no);
                if (exMatch != null)
                {
                    foreach (var item in exMatch.OperatorInfoDatas)
                    {
                        account.OperatorList.Add(new OperatorInfoModel()
                        {
                            OperatorNo = item.OperatorNo,
                            Operator_name = item.Operator_name
                        });
                    }
                }
            }
        }


        /// <summary>
        /// Signalled by UnInit to end the timed refresh loop.
        /// </summary>
        private readonly ManualResetEvent stopRefresh = new ManualResetEvent(false);

        /// <summary>
        /// 定时执行
        /// </summary>
        void UpdateReImpawnQtyThreadStart()
        {
            // As a background thread it does not keep the process alive if UnInit never runs.
            Thread th = new Thread(UpdateReImpawnQty)
            {
                IsBackground = true,
                Name = "转回质押指令"
            };
            th.Start();
        }
        void UpdateReImpawnQty()
        {
            // The first periodic refresh happens 30 seconds after Init, and the thread runs
            // until UnInit signals it to stop.
            while (!stopRefresh.WaitOne(30 * 1000))
            {
                // Does nothing when the previous cycle has not finished yet.
                GetReImpawnQtyForThread();
            }
        }
        /// <summary>
        /// 转回标准券持仓查询，指令录入界面从持仓中提取股票信息
        /// </summary>
        void GetReImpawnQtyForThread()
        {
            // Clearing the gate at once means a later timer tick or manual refresh returns until
            // GetImpawnRatioForThread has finished.
            if (!isrefresh)
                return;
            isrefresh = false;

            // Cleared before the waiter starts, so it cannot see the flags left over from the
            // previous cycle.
            isdonegetAcc = false;
            isdonegetTrade = false;

            // Unlike InitBaseInfo, the row list is kept, so replies update existing rows and
            // append only new ones.
            Operator opt = OperatorManager.Instance.GetOperatorInfo();

            ReqFuncpdsecuL_3_37DTO positionsReq = new ReqFuncpdsecuL_3_37DTO(opt.CommonDTO);//持仓查询
            positionsReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(positionsReq.CommonDTO.function_code);
            positionsReq.row_count = -1;


            //资金账户查询
            ReqFunctdsecuL_2_37DTO accountReq = new ReqFunctdsecuL_2_37DTO(opt.CommonDTO);
            accountReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(accountReq.CommonDTO.function_code);
            accountReq.row_count = -1;

            // Started before the sends so it is already waiting when the replies arrive.
            Thread thread = new Thread(GetImpawnRatioForThread)
            {
                IsBackground = true
            };
            thread.Start();

            opt.TradeLogic.AsyncSend(positionsReq, out _, ReqReList_OnReceviedCallBack);
            opt.TradeLogic.AsyncSend(accountReq, out _, ReqAvailList_OnReceviedCallBack);

        }

        /// <summary>
        /// Refresh-cycle waiter. After both replies are in, it merges every qualifying row of
        /// initListDate into the grid and then opens the gate again.
        /// </summary>
        void GetImpawnRatioForThread()
        {
            while (!isdonegetAcc || !isdonegetTrade)
            {
                Thread.Sleep(5);
            }


            foreach (var item in initListDate)
            {
                // Stock type 27 is left out here. In UpdatePosition, a position of that type
                // changes the available quantity of existing rows and never adds a row.
                if (item.ImpawnCode != null && item.ImpawnCode.Trim().Length > 0 && item.StockType >= 21 && item.StockType <= 49 && item.StockType != 27)
                {
                    UpdatePositionForThread(item);
                }
            }

            isrefresh = true;
        }

        /// <summary>
        /// Merges one row into the grid under posLock. Because displayed rows are usually the same
        /// instances as those in initListDate, findinfo is often item itself.
        /// </summary>
        void UpdatePositionForThread(RestitutionModel item)
        {
            lock (posLock)
            {
                // Rows are matched on group, exchange, asset account and product first, and then
                // on the security number.
                IEnumerable<RestitutionModel> models = Restitutioninfos.Where(p => p.exch_group_no == item.exch_group_no && p.exch_no == item.exch_no && p.asset_acco_no == item.asset_acco_no && p.pd_no == item.pd_no);
                if (models != null)
                {
                    RestitutionModel findinfo = models.FirstOrDefault(p => p.stock_code_no == item.stock_code_no);
                    if (findinfo != null)
                    {
                        // The change is applied later on the UI thread, after the lock has been
                        // released.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            findinfo.UpdateInfo(item);
                        }));
                    }
                    else
                    {
                        // A security that is not shown yet is added as a new row.
                        AddNewDateForThread(item);
                    }
                }
                else
                {
                    if (item.StockType != 27)
                        AddNewDateForThread(item);
                }
            }
        }

        /// <summary>
        /// Adds a row found by a refresh cycle. It gets a fresh available quantity and its trader
        /// list, is added to the grid synchronously, and is hooked after that.
        /// </summary>
        void AddNewDateForThread(RestitutionModel item)
        {



            // The available quantity comes from the same account's type-27 position, rounded to
            // one decimal, or 0 if there is none.
            StockPositionInfoModel thisModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(o => o.Exch_group_No == item.exch_group_no && o.Exchange_no == item.exch_no && o.AssetAccoNo == item.asset_acco_no && o.Product_No == item.pd_no && o.Stock_type == 27);
            double avilqty = Convert.ToDouble((thisModel == null ? 0 : thisModel.Command_available_qty).ToString("0.0"));
            item.AvaiLQty = avilqty;
            // Called on rows that may already have traders from the load, so the same trader can
            // be added to OperatorList again.
            AddOperatorForAccount(item);
            // Invoke, not BeginInvoke, so the row is in Restitutioninfos before the lock is
            // released and the next lookup can find it.
            Dispatcher.Invoke(new Action(() =>
            {
                Restitutioninfos.Add(item);
            }));
            // Hooking and the default quantity are queued after the add, so PutImpawnChange sees
            // the row as displayed and puts it in the selection.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                item.GetExpandInfo(PutImpawnChange);
                item.PutImpawnQty = (long)item.Impawn_Qty;
            }));
        }

        /// <summary>
        /// Called by the view. It stores the grid and applies the saved column layout under the
        /// same key that DoCustomColumn uses.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            //自定义列功能
            GridFieldManager.InitGridField("ImpawnBondReturnCommandView", gridView);
        }

        #region 自定义列功能按钮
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
        /// <summary>
        /// Opens the column settings dialog for the stored grid under the same layout key.
        /// </summary>
        private void DoCustomColumn()
        {
            var vm = new GridParamDlgViewModel("ImpawnBondReturnCommandView", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }
        ICommand customColumnsCommand;
        #endregion


        #region 导出功能按钮

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    //导出数据
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }
        private void ExportData()
        {
            // Exports whatever the stored grid shows.
            new GridViewExportHelper().Export(this.gridView, this);
        }

        ICommand _exportDataCommand;
        #endregion

        /// <summary>
        /// Orders built by DoOrder for the confirmation dialog. The list is cleared at the start of
        /// each submission.
        /// </summary>
        List<OrderInfoRsp> orderConfirmInfos = new List<OrderInfoRsp>();
        /// <summary>
        /// The confirmed orders in random order. CmdOrder_OnReceviedCallBack looks replies up here
        /// by SendID.
        /// </summary>
        List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();


        #region 比较重要的函数

        /// <summary>
        /// Callback each row raises when its quantity changes. A quantity of zero or more keeps the
        /// row selected, as long as it is still in the grid, and a negative quantity removes it.
        /// </summary>
        void PutImpawnChange(RestitutionModel info)
        {
            // Queued to the UI thread because rows can raise the callback from other threads, and
            // the selection is bound to the view.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (info.PutImpawnQty >= 0)
                {
                    // Checking Contains on both lists avoids duplicates and keeps out rows that
                    // have already left the grid.
                    if (!_selectedReImpawnInfos.Contains(info) && Restitutioninfos.Contains(info))
                    {
                        _selectedReImpawnInfos.Add(info);
                    }
                }
                else
                {
                    _selectedReImpawnInfos.Remove(info);
                }

                // Runs for every change, whether a row was added, removed or left as it was.
                NeedUpdate = true;
            }));
        }


        /// <summary>
        /// 下达指令
        /// </summary>
        void DoOrder()
        {
            // Stops with an alert when nothing is selected, when a row that needs a trader has
            // none, or when no selected row has a quantity above zero.
            if (SelectedReImpawnInfos != null && SelectedReImpawnInfos.Count > 0)
            {
                if (SelectedReImpawnInfos.FirstOrDefault(o => o.NeedOperator && o.SelectedOperator == null) != null)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Alert("请选择交易员！");
                    }));
                    return;
                }

                // Rows with a quantity of zero stay selected but are left out of the commands.
                List<RestitutionModel> infos = SelectedReImpawnInfos.Where(o => o.PutImpawnQty > 0).ToList();
                
                if (infos.Count > 0)
                {
                    orderConfirmInfos.Clear();
                    int sendId = 0;
                    // One batch is built per distinct trader. The value -1 marks the batch of rows
                    // that need no trader. For example, rows for traders 7, 7 and 9 plus one row
                    // with no trader give the batches [7, 9, -1].
                    List<int> operators = infos.Where(p => p.SelectedOperator != null).Select(o => o.SelectedOperator.OperatorNo).Distinct().ToList();
                    if (infos.FirstOrDefault(o => !o.NeedOperator) != null)
                    {
                        operators.Add(-1);
                    }
                   
                    foreach (int checkOperator in operators)
                    {
                        // A new batch number is fetched for each trader group. A result of 0 stops
                        // the whole submission, even if earlier groups have already been built.
                        int maxbatch = 0;
                        Operator opt = OperatorManager.Instance.GetOperatorInfo();
                        if (opt != null)
                        {
                            maxbatch = opt.GetMaxCommandBatchNo();
                        }
                        if (maxbatch == 0)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                Alert("调用获取批号接口失败！");
                            }));
                            return;
                        }
                        foreach (var item in infos)
                        {
                            if ((checkOperator == -1 && !item.NeedOperator) || (item.SelectedOperator != null && item.SelectedOperator.OperatorNo == checkOperator))
                            {
                                OrderInfoRsp orderSumit = new OrderInfoRsp();
                                // SendIDs run on across all groups, starting at 1, so each order
                                // has a unique tag that its reply can be matched on.
                                orderSumit.SendID = ++sendId;
                                orderSumit.Batch_no = maxbatch;
                                orderSumit.Product_No = item.pd_no;
                                orderSumit.Product_Name = item.ProductName;
                                orderSumit.Exchange_no = item.exch_no;
                                orderSumit.ImpawnCode = item.ImpawnCode;
                                orderSumit.ImpawnCodeNo = item.ImpawnCodeNo;
                                orderSumit.StockCode = item.StockCode;
                                orderSumit.StockCodeNo = item.stock_code_no;
                                orderSumit.StockName = item.StockName;
                                orderSumit.Direction = nOrderDir;
                                orderSumit.Exch_group_No = item.exch_group_no;
                                orderSumit.Asset_account_No = item.asset_acco_no;
                                orderSumit.VolumeTotalOriginal = Math.Abs(item.PutImpawnQty.Value);
                                // Shown in the confirmation dialog only. For example, a ratio of
                                // 0.8 and a quantity of 1000 show 800. Send always sends a limit
                                // price of 1.
                                orderSumit.LimitPrice = item.ImpawnRatio * item.PutImpawnQty.Value;
                                // Rows without a trader send operator 0 and an empty name.
                                orderSumit.comm_operator = item.NeedOperator ? item.SelectedOperator.OperatorNo : 0;
                                orderSumit.Str_Temp = item.NeedOperator ? item.SelectedOperator.Operator_name:"";
                                // The end date and time are carried to the dialogs in this text
                                // field.
                                orderSumit.InsertTime = CommandEndDate.ToString("yyyy/MM/dd HH:mm:ss");
                                orderSumit.Exch_Group_Name = item.ExchGroupName;
                                orderSumit.OrderMsg = "指令发送中……";
                                orderConfirmInfos.Add(orderSumit);
                                nTotalOrderQty += item.PutImpawnQty.Value;
                            }
                        }
                    }

                    DlgImpwanCommandConfirmViewModel vm = new DlgImpwanCommandConfirmViewModel();
                    vm.ShowOrderInfoRsps(orderConfirmInfos);
                    bool? ret = ShowDialog<DlgImpwanCommandConfirmView>(vm);
                    // Nothing is sent unless the confirmation dialog returns true.
                    if (ret != true)
                        return;

                    DateTime time = DateTime.Now;
                    // The seed is the lower 32 bits of the current tick count.
                    Random rnd = new Random((int)time.Ticks);

                    sendOrderInfos.Clear();
                    foreach (var item in orderConfirmInfos)
                    {
                        // Each order goes in at a random position from 0 to the current count, so
                        // the whole list ends up in random order.
                        sendOrderInfos.Insert(rnd.Next(sendOrderInfos.Count + 1), item);
                    }
                    // The result dialog calls Send with the orders. It is modal, so it stays open
                    // while the replies update it through returnVM.
                    returnVM = new DlgImpwanCommandResultInfoViewModel(sendOrderInfos, Send, 0, 0, 0);
                    ShowDialog<DlgImpwanCommandResultInfoView>(returnVM);
                    // After the dialog closes, the handler is removed and returnVM is cleared so
                    // that late replies are not shown.
                    returnVM.OnSend -= Send;
                    returnVM = null;
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Alert("请输入数量！");
                    }));
                }
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("请选择行！");
                }));
            }
        }

        /// <summary>
        /// Sends one asynchronous command request for each order. Each request is tagged with its
        /// SendID so the reply can be matched back to the order.
        /// </summary>
        void Send(List<OrderInfoRsp> orderinfolist)
        {
            Operator opt = OperatorManager.Instance.GetOperatorInfo();
            foreach (OrderInfoRsp order in orderinfolist)
            {
                ReqFunctdsecuL_3_1DTO dto = new ReqFunctdsecuL_3_1DTO(opt.CommonDTO);
                dto.StrTag = order.SendID.ToString();
                dto.co_no = opt.CommonDTO.opor_co_no;
                dto.pd_no = order.Product_No;
                dto.exch_group_no = order.Exch_group_No;
                dto.asset_acco_no = order.Asset_account_No;
                dto.exch_no = order.Exchange_no;
                // The command is placed on the pledge code, not on the bond's own code.
                dto.stock_code = order.ImpawnCode;
                dto.comm_batch_no = order.Batch_no;
                dto.comm_executor = order.comm_operator;
                dto.comm_dir = order.Direction;
                dto.comm_limit_price = 1;
                dto.comm_qty = order.VolumeTotalOriginal;
                // On a PB system, the end date is the operator's init date. Otherwise it is the
                // date part of CommandEndDate as yyyyMMdd. The time part always comes from
                // CommandEndDate, so 15:00:00 becomes 150000.
                dto.comm_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : Convert.ToInt32(CommandEndDate.ToString("yyyyMMdd"));
                dto.comm_end_time = Convert.ToInt32(CommandEndDate.ToString("HHmmss"));
                dto.comm_oper_way = "22";
                opt.TradeLogic.AsyncSend(dto, out _, CmdOrder_OnReceviedCallBack);
            }
        }

        /// <summary>
        /// Handles each command reply. It marks the matching order as succeeded or failed, using
        /// the server's error text on failure, and refreshes the result dialog while it is open.
        /// </summary>
        void CmdOrder_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= CmdOrder_OnReceviedCallBack;
            // Matched through the StrTag that Send set to the SendID.
            OrderInfoRsp OrderInfo = sendOrderInfos.Find(o => o.SendID.ToString() == req.StrTag);
            OrderInfo.ReturnFlag = req.IsSuccess;
            if (req.IsSuccess)
            {
                OrderInfo.OrderMsg = "指令下达成功！";
            }
            else
            {
                OrderInfo.OrderMsg = req.ErrorMessage;
            }
            // returnVM is set to null once the result dialog closes, so a reply that arrives after
            // that point has no view to update.
            DlgImpwanCommandResultInfoViewModel resultVM = returnVM;
            if (resultVM != null)
                resultVM.UpDateView(OrderInfo);
        }

        /// <summary>
        /// Handler for a batch of positions received from the query. Each position is merged in
        /// turn, and NeedUpdate is raised once at the end.
        /// </summary>
        void Instance_OnPositionsUpdated(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            foreach (var item in newPositions)
            {
                UpdatePosition(item);
            }
            NeedUpdate = true;
        }

        /// <summary>
        /// Handler for a single live position change.
        /// </summary>
        void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            UpdatePosition(newPosition);
            NeedUpdate = true;

        }

        /// <summary>
        /// 刷新交易数据
        /// </summary>
        /// <param name="newPosition"></param>
        void UpdatePosition(StockPositionInfoModel newPosition)
        {
            // Runs under posLock, so it does not interleave with the refresh-cycle merge.
            lock (posLock)
            {
                // Only stock types 21 to 49 are handled, and exchange 5 is left out.
                if ((newPosition.Stock_type >= 21 && newPosition.Stock_type <= 49 )
                    && newPosition.Exchange_no!=5
                    )
                {
                    IEnumerable<RestitutionModel> models = Restitutioninfos.Where(p => p.exch_group_no == newPosition.Exch_group_No && p.exch_no == newPosition.Exchange_no && p.asset_acco_no == newPosition.AssetAccoNo && p.pd_no == newPosition.Product_No);
                    if (models != null)
                    {
                        RestitutionModel findinfo = models.FirstOrDefault(p => p.stock_code_no == newPosition.StockCodeNo);
                        // The quantity that can still be returned. For example, 5000 expected
                        // minus 1000 unfrozen by orders minus 500 unfrozen by commands gives 3500.
                        double qty = newPosition.Exep_Put_Impawn - newPosition.Order_unfrozen_qty - newPosition.Command_unfrozen_qty;
                        if (findinfo != null)
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                findinfo.UpdateInfo(qty);
                            }));
                        }
                        else
                        {
                            // A type-27 position has no row of its own. Instead, it sets the
                            // available quantity of every row on the same account.
                            if (newPosition.Stock_type == 27)
                            {
                                foreach (var find in models)
                                {
                                    // The foreach variable is new for each pass, so each queued
                                    // action updates its own row.
                                    Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        double preAvi = find.AvaiLQty;
                                        find.AvaiLQty = Convert.ToDouble(newPosition.Command_available_qty.ToString("0.0"));
                                        if (preAvi > find.AvaiLQty)
                                        {
                                            // Assigning the value back to itself runs the
                                            // PutImpawnQty setter again after the available
                                            // quantity has gone down.
                                            find.PutImpawnQty = find.PutImpawnQty;
                                        }
                                    }));

                                }
                            }
                            else
                            {
                                // A qualifying security that has no row yet gets one.
                                AddNewDate(newPosition);
                            }
                        }
                    }
                    else
                    {
                        if (newPosition.Stock_type != 27)
                            AddNewDate(newPosition);
                    }
                }
            }

        }

        /// <summary>
        /// Adds a row for a live position. Product-filtered and type-4 accounts are skipped, and
        /// the security must have a non-blank pledge code and a ratio above zero. The type range
        /// was already checked by UpdatePosition.
        /// </summary>
        void AddNewDate(StockPositionInfoModel newPosition)
        {
            if (!FilterAccountHelper.filterCommandAccountByPdNo(newPosition.Product_No) || AccountDC.Ins.GetAssetAccountType(newPosition.AssetAccoNo) == 4)//剔除信用账户
                return;
            StockCodeInfo scin = DataToNoMap.Instance.GetStockCodeByNo(newPosition.StockCodeNo);
            if (scin != null && scin.ImpawnCode != null && scin.ImpawnCode.Trim().Length > 0 && scin.ImpawnRatio > 0)
            {
                // Takes the available quantity from the type-27 position in the same way as the
                // query replies, rounded to one decimal, or 0 if there is none.
                StockPositionInfoModel thisModel = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FirstOrDefault(o => o.Exch_group_No == newPosition.Exch_group_No && o.Exchange_no == newPosition.Exchange_no && o.AssetAccoNo == newPosition.AssetAccoNo && o.Product_No == newPosition.Product_No && o.Stock_type == 27);
                double avilqty = Convert.ToDouble((thisModel == null ? 0 : thisModel.Command_available_qty).ToString("0.0"));

                RestitutionModel initinfo = new RestitutionModel(newPosition, scin) {
                    AvaiLQty = avilqty
                };
                AddOperatorForAccount(initinfo);
                // The row is added synchronously while posLock is still held, so the next position
                // for the same security finds it and does not add it twice.
                Dispatcher.Invoke(new Action(() =>
                {
                    Restitutioninfos.Add(initinfo);
                }));
                // The row is hooked after it has been added so that it can enter the selection.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    initinfo.GetExpandInfo(PutImpawnChange);
                    initinfo.PutImpawnQty = (long)initinfo.Impawn_Qty;
                }));
            }
        }
        #endregion
        /// <summary>
        /// Unhooks the position events, stops the refresh loop and saves the trader settings before
        /// the base clean-up. A cycle that is already running is not waited for.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionReceviedForImpawn -= Instance_OnPositionsUpdated;
            stopRefresh.Set();
            ForceToSave();
            base.UnInit();
        }

        #region 辅助功能按钮



        /// <summary>
        /// Settings template holding the lock flag and the saved trader number. It is replaced by
        /// the server copy in InitSetupTemplate and written back by SaveSetConfig.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// 初始化设置
        /// </summary>
        private void InitSetupTemplate()
        {
            // Loaded before the trader list is built. OperatorInfo is usually still null at this
            // point, so the IsLockOperator setter does not copy a trader yet.
            st = SetupTemplateHelper.LoadFromServer(this.configtype);
            //固定交易员
            IsLockOperator = st.IsLockOperator;
        }

        /// <summary>
        /// Saves the lock flag and the current trader number under configtype.
        /// </summary>
        public void SaveSetConfig()
        {
            //固定交易员
            st.IsLockOperator = IsLockOperator;
            // The trader number is saved whether or not locking is on, and InitOpertors selects it
            // again on the next start.
            st.OperatorNo = OperatorInfo == null ? 0 : OperatorInfo.OperatorNo;
            SetupTemplateHelper.SaveToServer(st,configtype);
        }



        /// <summary>
        /// Runs from UnInit, so the settings are saved whenever the window is closed.
        /// </summary>
        private void ForceToSave()
        {
            this.SaveSetConfig();
        }

        #endregion
    }
}
