/*
 * Lists basket trading command summaries, one row per command batch, and publishes the selected
 * row so the trade detail view can load that batch. Init asks the server for the basket list; only
 * when that reply arrives does the callback fill BasketInfoList, subscribe to the command sum
 * events and start the first summary query. Each pushed summary either updates the row with the
 * same batch number or, for basket commands, creates a new row that gets a display name and is
 * inserted on the UI thread when the three status filter flags allow it. DoFiltration clears the
 * rows and queries again so that the filter flags apply to every row.
 */
using WELVAVEX.Client.Basket.Model;
using AccountInfoViewModel = WELVAVEX.Client.Basket.Model.AccountInfoViewModel;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Util;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using WELVAVEX.Client.Basket.EventArgs;

namespace WELVAVEX.Client.Basket.ViewModel
{
    /// <summary>
    /// 篮子交易MainViewModel
    /// </summary>
    public class TradeOfBasketCommandSumViewModel : LDWindowViewModel
    {
        #region 定义

        /// <summary>
        /// Static, so it is one lock for every instance; the update handlers and DoFiltration all
        /// use it.
        /// </summary>
        private static readonly object orderLock = new object();
        private RadGridView gridView;
        private ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        /// <summary>
        /// Holds the rows selected in multi-select mode.
        /// </summary>
        private ObservableCollection<StockCommandSumInfo> selectedOrderInfos = new ObservableCollection<StockCommandSumInfo>();// 多选用

        /// <summary>
        /// 用于绑定数据的
        /// </summary>
        private ObservableCollection<StockCommandSumInfo> orderInfos = new ObservableCollection<StockCommandSumInfo>();

        private StockCommandSumInfo selectOrderInfo;
        /// <summary>
        /// Filled by the basket query reply and used only to look up basket names for new rows.
        /// </summary>
        private List<BasketModel> basketInfoList = new List<BasketModel>();
        /// <summary>
        /// Filter flags, all false by default, so new rows with those statuses are left out until
        /// the matching flag is set.
        /// </summary>
        private bool _comm_status_revocation_6;
        private bool _comm_status_all_execute_3;
        private bool _strike_status_all_deal_3;
        private ICommand _Command_Filtration;
        #endregion

        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // The key "TradeOfBasketCommandSumView" names the saved column layout, and
            // DoCustomColumn uses the same key.
            GridFieldManager.InitGridField("TradeOfBasketCommandSumView", gridView);
        }

        private void DoCustomColumn()
        {
            GridParamDlgViewModel viewMode = new GridParamDlgViewModel("TradeOfBasketCommandSumView", gridView, null);
            ShowDialog<GridParamDlgView>(viewMode);
        }

        public TradeOfBasketCommandSumViewModel()
        {
        }

        public void AccountInit()
        {
            // Rebuilds the account list from the account data center each time it is called.
            AccountInfos.Clear();
            List<AccountModel> tmpAssetInfos = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();

            foreach (AccountModel item in tmpAssetInfos)
            {
                AccountInfoViewModel model = new AccountInfoViewModel();
                model.CopyFromAccountModel(item);
                AccountInfos.Add(model);
            }
        }

        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set { this.SetProperty(ref accountInfos, value, "AccountInfos"); }
        }

        private void pTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Starts a new summary query; the results come back through the update events, not
            // through a return value.
            DoRefurbish();
        }
        /// <summary>
        /// 多选用，算差值用
        /// </summary>
        public ObservableCollection<StockCommandSumInfo> SelectedOrderInfos
        {
            get { return selectedOrderInfos; }
            set { this.SetProperty(ref selectedOrderInfos, value, "SelectedOrderInfos"); }
        }

        public ObservableCollection<StockCommandSumInfo> OrderInfos
        {
            get { return orderInfos; }
            set { this.SetProperty(ref orderInfos, value, "OrderInfos"); }
        }

        public StockCommandSumInfo SelectOrderInfo
        {
            get { return selectOrderInfo; }
            set
            {
                this.SetProperty(ref selectOrderInfo, value, "SelectOrderInfo");
                if (value != null)
                {
                    // A new args object is published for each non-null selection;
                    // BasketCommandManagementStockStrikeSumViewModel.DoSelectCommand receives it
                    // and loads that batch's trades.
                    TradeOfBasketCommandOrderSumViewModelArgs args = new TradeOfBasketCommandOrderSumViewModelArgs();
                    args.SelectedStockCommandSum = value;
                    EventAggregator.GetEvent<PubSubEvent<TradeOfBasketCommandOrderSumViewModelArgs>>().Publish(args);
                }
            }
        }

        private void DoRefurbish()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Only the basket list request is sent here; the event subscriptions wait for its
            // reply.
            BasketInit();
        }

        void Instance_OnCommandSumInfoUpdated(DataCenter.StockCommandSumInfoModel obj)
        {
            // Takes the same lock as the bulk handler and DoFiltration, so row lookups and inserts
            // do not overlap a clear.
            lock (orderLock)
            {
                UpdateOldOrderInfo(obj);
            }
        }

        void Instance_OnCommandSumInfosUpdated(List<DataCenter.StockCommandSumInfoModel> obj)
        {
            lock (orderLock)
            {
                foreach (var item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            }
        }

        /// <summary>
        /// Rows are keyed by Batch_no: a known batch is updated in place whatever the filter flags
        /// say, and only new batches go through the checks below.
        /// </summary>
        private void UpdateOldOrderInfo(StockCommandSumInfoModel obj)
        {
            var commandInfo = OrderInfos.FirstOrDefault(p => p.Batch_no == obj.Batch_no);
            if (commandInfo != null)
            {
                commandInfo.Update(obj);
                return;
            }
            else
            {
                // Only summaries with a positive BasketId and Command_oper_way "12" become rows;
                // all other summaries are ignored.
                if (obj.BasketId > 0 && obj.Command_oper_way == "12")// 先筛选出所有篮子交易（任务也有篮子ID）
                {
                    commandInfo = new StockCommandSumInfo(obj);
                    // These two fixed ids get fixed names instead of a lookup in BasketInfoList.
                    if (commandInfo.BasketId == 10000000000000000000UL)
                    {
                        commandInfo.BasketName = "持仓买卖";
                    }
                    else if (commandInfo.BasketId == 10000000000000000001UL)
                    {
                        commandInfo.BasketName = "外部导入";
                    }
                    else
                    {
                        BasketModel tmpModel = BasketInfoList.FirstOrDefault(b => b.BasketId == commandInfo.BasketId);
                        if (tmpModel != null)
                        {
                            commandInfo.BasketName = tmpModel.BasketName;
                        }
                        else
                        {
                            // If the basket is not in BasketInfoList (for example, id 42 gives
                            // "篮子42"), the row still shows a name.
                            commandInfo.BasketName = "篮子" + commandInfo.BasketId.ToString();// 防止出现空数据
                        }
                    }

                    // Invoke blocks until the insert has run on the UI thread, so the caller keeps
                    // orderLock until the row has been added.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        bool allow = true;
                        // Each flag can exclude a row on its own; a row is inserted only if no
                        // rule excludes it. For example, a row with Command_status "6" and
                        // comm_status_revocation_6 false is skipped.
                        if (commandInfo.Command_status == "6" && !comm_status_revocation_6)
                        {
                            allow = false;
                        }
                        if (commandInfo.Command_status == "3" && !comm_status_all_execute_3)
                        {
                            allow = false;
                        }
                        if (commandInfo.Execution_status == "3" && !strike_status_all_deal_3)
                        {
                            allow = false;
                        }
                        if (allow)
                        {
                            // Index 0 keeps the newest batch at the top of the grid.
                            OrderInfos.Insert(0, commandInfo);
                        }
                    }), "UpdateOldOrderInfo");
                }
            }
        }

        public void BasketInit()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_1_14DTO req = new ReqFunctdsecuL_1_14DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            // A row_count of -1 is sent with the basket list request, which is then sent
            // asynchronously with a 5000 timeout value.
            req.row_count = -1;
            string errorStr;

            op.TradeLogic.AsyncSend(req, out errorStr, req_OnReceviedCallBack, 5000);
        }

        private void req_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request before it does anything else.
            req.OnReceviedCallBack -= req_OnReceviedCallBack;

            // On failure the list keeps its earlier contents, and new rows fall back to generated
            // names.
            if (req.IsSuccess)
            {
                List<FunctdsecuL_1_14Model> baskets = TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
                // Cleared only after a successful reply, so the list is replaced with the server's
                // baskets.
                BasketInfoList.Clear();
                foreach (var item in baskets)
                {
                    BasketModel tmpModel = new BasketModel();
                    tmpModel.BasketName = item.basket_name;
                    tmpModel.BasketId = item.basket_id;
                    tmpModel.BasketStatus = item.basket_status;
                    tmpModel.CompoCount = item.compos_count;
                    tmpModel.Ispublic = item.is_public;
                    tmpModel.OporNo = item.opor_no;
                    tmpModel.WeightType = item.weight_type;
                    BasketInfoList.Add(tmpModel);
                }
            }
            //篮子数据获取完毕后进行订阅
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate += Instance_OnCommandSumInfoUpdated;
            // These subscriptions and the query below run whether or not the basket request
            // succeeded, so summaries still arrive after a failed reply.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied += Instance_OnCommandSumInfosUpdated;

            // First summary load; every summary comes back through the handlers above, which fill
            // OrderInfos.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
        }

        public List<BasketModel> BasketInfoList
        {
            get { return basketInfoList; }
            set { SetProperty(ref basketInfoList, value, "BasketInfoList"); }
        }

        /// <summary>
        /// Changing any of the three flags does not change the rows already shown; it takes effect
        /// at the next DoFiltration or on newly arriving batches.
        /// </summary>
        public bool comm_status_revocation_6
        {
            get { return _comm_status_revocation_6; }
            set
            {
                SetProperty(ref _comm_status_revocation_6, value, "comm_status_revocation_6");
            }
        }
        public bool comm_status_all_execute_3
        {
            get { return _comm_status_all_execute_3; }
            set
            {
                SetProperty(ref _comm_status_all_execute_3, value, "comm_status_all_execute_3");                
            }
        }
        public bool strike_status_all_deal_3
        {
            get { return _strike_status_all_deal_3; }
            set
            {
                if (_strike_status_all_deal_3 != value)
                {
                    SetProperty(ref _strike_status_all_deal_3, value, "strike_status_all_deal_3");
                }
            }
        }
        public ICommand Command_Filtration
        {
            get
            {
                if (_Command_Filtration == null)
                {
                    // Created on first access and reused after that.
                    _Command_Filtration = new DelegateCommand(DoFiltration);
                }
                return _Command_Filtration;
            }
        }
        private void DoFiltration()
        {
            // Rows are cleared and then queried again, so the filter checks run over all current
            // rows. The clear takes the lock that the update handlers hold while they look rows up.
            lock (orderLock)
            {
                OrderInfos.Clear();
            }
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
        }

    }
}
