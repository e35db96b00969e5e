/*
 * Runs a window for sending impawn commands against stock positions. Init loads the saved setup
 * template, builds one ImpawnModel row per eligible position, subscribes to the position events
 * that feed UpdatePosition, and fills the operator list. PutImpawnChange is handed to each row
 * through SetExpandInfo; it puts a row into SelectedImpawnInfos when its PutImpawnQty is zero or
 * more and takes it out when the quantity is negative. OkCommand runs DoOrder, which groups the
 * selected rows by operator, shows a confirmation dialog, then passes a shuffled order list to a
 * result dialog whose send callback issues one asynchronous request per order. UnInit removes the
 * event handlers and saves the template.
 */
using WELVAVEX.Client.Bond.Model;
using WELVAVEX.Client.BondCommand.Model;
using WELVAVEX.Client.BondCommand.ParamDialog.View;
using WELVAVEX.Client.BondCommand.ParamDialog.ViewModel;
using WELVAVEX.Client.BondCommand.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.Windows.Input;
using InputMode = Telerik.Windows.Controls.InputMode;

namespace WELVAVEX.Client.BondCommand.ViewModel
{
    /// <summary>
    /// Keeps two row lists. Impawninfos holds every eligible position. SelectedImpawnInfos holds
    /// the rows that PutImpawnChange has accepted, and DoOrder reads it.
    /// </summary>
    public class ImpawnBondCommandViewModel : LDWindowViewModel
    {
        private ConfigType configtype = ConfigType.ImpawnBondCommandViewModel;
        /// <summary>
        /// The field is static, so every instance of this view model shares one lock object. Only
        /// the list replacement in GetPositions takes it.
        /// </summary>
        private static readonly object posLock = new object();
        /// <summary>
        /// Set by SetRadGridView and used by the column dialog and by export, so it stays null
        /// until the view calls that method.
        /// </summary>
        RadGridView gridView;

        private ObservableCollection<ImpawnModel> _impawninfos = new ObservableCollection<ImpawnModel>();
        private ObservableCollection<ImpawnModel> _selectedImpawnInfos = new ObservableCollection<ImpawnModel>();

        /// <summary>
        /// Non-null only while the result dialog from DoOrder is open. CmdOrder_OnReceviedCallBack
        /// reads it to refresh that dialog.
        /// </summary>
        DlgImpwanCommandResultInfoViewModel returnVM = null;

        /// <summary>
        /// The order matters: InitSetupTemplate must run before InitOpertors, because the saved
        /// st.OperatorNo picks the default operator. Any exception is logged and not rethrown, so a
        /// failure early on also skips the event subscriptions and the operator setup.
        /// </summary>
        public void Init()
        {
            try
            {
                InitSetupTemplate();
                this.GetPositions();


                // These handlers are removed in UnInit with newly built delegates of the same
                // target and method, which delegate equality treats as equal.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += new Action<StockPositionInfoModel>(Instance_OnPositionUpdated);
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += new Action<string, List<StockPositionInfoModel>>(Instance_OnPositionsUpdated);
                InitOpertors();
            }
            catch(Exception e)
            {
                LogHelper.Logger.Error("质押指令--提交质押(ImpawnBondCommandViewModel.Init)" + e);
            }
           
        }
        /// <summary>
        /// Both values are read from ConfigDataCenter when the instance is constructed. DoOrder
        /// checks the Visibility value before it demands an operator on every row.
        /// </summary>
        private Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;
        private bool isOperatorVisi = ConfigDataCenter.IsCommandNeedTrader;




        /// <summary>
        /// Sets the time picker mode, sets the default command end time to 15:00:00 on the
        /// operator's init date, and rebuilds OperatorInfos as one entry per OperatorNo across all
        /// exchange groups. It is called again by RefreshInfos.
        /// </summary>
        private void InitOpertors()
        {
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.TimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DateTimePicker;
            }

            // InitDate is read as an eight-digit yyyyMMdd number: digits 0–3 give the year, 4–5
            // the month and 6–7 the day. A shorter value makes Substring throw, and Init logs that
            // exception.
            string strInitDate = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            CommandEndDate = new DateTime(int.Parse(strInitDate.Substring(0, 4)),
                                            int.Parse(strInitDate.Substring(4, 2)),
                                            int.Parse(strInitDate.Substring(6, 2)),
                                            15, 0, 0);

            OperatorInfoModel defoper = new OperatorInfoModel();

            // Both BeginInvoke lambdas capture the same local defoper and run in the order they
            // were queued. The first one records the current selection before the list is cleared,
            // so the second can restore it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (OperatorInfo != null)
                {
                    defoper = new OperatorInfoModel() { Operator_name = OperatorInfo.Operator_name, OperatorNo = OperatorInfo.OperatorNo };
                }
                OperatorInfos.Clear();
            }));

            var newOperatorInfos = new List<OperatorInfoModel>();
            foreach (var item in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
            {
                foreach (var itemOp in item.OperatorInfoDatas)
                {
                    // Keeps the first entry found for each OperatorNo, so an operator listed in
                    // several exchange groups appears once.
                    var existInfo = newOperatorInfos.Where(o => o.OperatorNo == itemOp.OperatorNo);
                    if (existInfo == null || existInfo.Count() == 0)
                    {
                        newOperatorInfos.Add(new OperatorInfoModel() { OperatorNo = itemOp.OperatorNo, Operator_name = itemOp.Operator_name });
                    }
                }
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                OperatorInfos = new ObservableCollection<OperatorInfoModel>(newOperatorInfos);
                // An OperatorNo of 0 means no operator was selected before, so the first entry
                // becomes the default.
                if (defoper.OperatorNo == 0)
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault();
                }
                else
                {
                    OperatorInfo = OperatorInfos.FirstOrDefault(o => o.OperatorNo == defoper.OperatorNo);
                }

                // An operator saved in the setup template overrides the restored selection. If
                // that operator is no longer in the list, the first entry is used.
                if (st != null && st.OperatorNo != 0 && OperatorInfos != null && OperatorInfos.Count > 0)
                {
                    var newOperator = OperatorInfos.FirstOrDefault(o => o.OperatorNo == st.OperatorNo);
                    this.OperatorInfo = newOperator == null ? OperatorInfos.FirstOrDefault() : newOperator;
                }

            }));
        }

        /// <summary>
        /// Replacing the collection also rebuilds BlackoutDates from the non-trading days of each
        /// exchange that appears in the rows. A date shared by two exchanges is added twice. Adding
        /// rows to the existing collection does not run this setter.
        /// </summary>
        public ObservableCollection<ImpawnModel> Impawninfos
        {
            get { return _impawninfos; }
            set
            {
                SetProperty(ref _impawninfos, value, "Impawninfos");
                if (Impawninfos != null && Impawninfos.Count > 0)
                {
                    List<DateTime> holiDays = new List<DateTime>();
                    foreach (var group in Impawninfos.GroupBy(p => p.PositionInfo.Exchange_no))
                    {
                        List<DateTime> tmp = ConfigCenter.Instance.GetNoTradeDateInfos(group.FirstOrDefault().PositionInfo.Exchange_no);
                        if (tmp != null)
                        {
                            holiDays.AddRange(tmp);
                        }
                    }
                    BlackoutDates = new ObservableCollection<DateTime>(holiDays);
                }
                else
                {
                    BlackoutDates = new ObservableCollection<DateTime>();
                }
            }
        }

        /// <summary>
        /// Read-only, and always the same instance. PutImpawnChange is its only writer.
        /// </summary>
        public ObservableCollection<ImpawnModel> SelectedImpawnInfos
        {
            get { return _selectedImpawnInfos; }
        }

        /// <summary>
        /// orderConfirmInfos is rebuilt by DoOrder for the confirmation dialog. sendOrderInfos is
        /// the shuffled list given to the result dialog, and the reply callback searches it by
        /// SendID.
        /// </summary>
        List<OrderInfoRsp> orderConfirmInfos = new List<OrderInfoRsp>();
        List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();


        private DateTime commandEndDate;
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { SetProperty(ref commandEndDate, value, "CommandEndDate"); }
        }

        private InputMode timeInputMode;

        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value, "TimeInputMode"); }
        }

        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set { SetProperty(ref isOperatorVisiable, value, "IsOperatorVisiable"); }
        }

        public bool IsOperatorVisi
        {
            get { return isOperatorVisi; }
            set { SetProperty(ref isOperatorVisi, value, "IsOperatorVisi"); }
        }

        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();

        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set
            {
                SetProperty(ref operatorInfos, value, "OperatorInfos");
            }
        }

        private OperatorInfoModel _operatorInfo = null;
        /// <summary>
        /// Pushes the chosen operator to every row whose OperatorList contains it. Rows without
        /// that operator keep their previous SelectedOperator.
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set
            {
                SetProperty(ref _operatorInfo, value, "OperatorInfo");
                if (value != null)
                {
                    foreach (var item in this.Impawninfos)
                    {
                        var findOperator = item.OperatorList.FirstOrDefault(o => o.OperatorNo == value.OperatorNo);
                        if (findOperator != null)
                        {
                            item.SelectedOperator = item.OperatorList.FirstOrDefault(o => o.OperatorNo == value.OperatorNo);
                        }
                    }
                }
            }
        }

        private bool _IsLockOperator;
        /// <summary>
        /// When the lock is switched on and an operator is chosen, the operator number is written
        /// into st at once. SaveSetConfig also writes it on close.
        /// </summary>
        public bool IsLockOperator
        {
            get { return _IsLockOperator; }
            set
            {
                SetProperty(ref _IsLockOperator, value, "IsLockOperator");
                if (IsLockOperator && OperatorInfo != null)
                {
                    this.st.OperatorNo = this.OperatorInfo != null ? this.OperatorInfo.OperatorNo : 0;
                }
            }
        }


        private ObservableCollection<DateTime> blackoutDates;

        public ObservableCollection<DateTime> BlackoutDates
        {
            get
            {
                // While the field is null, each read returns a new empty collection that is not
                // stored.
                if (blackoutDates == null) return new ObservableCollection<DateTime>();
                return blackoutDates;
            }
            set { SetProperty(ref blackoutDates, value, "BlackoutDates"); }
        }


        #region 数量计算

        private ICommand _okCmd;
        /// <summary>
        /// Created on first access, so bindings always get the same command instance.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (_okCmd == null)
                {
                    _okCmd = new DelegateCommand(() => DoOrder());
                }
                return _okCmd;
            }
        }

        /// <summary>
        /// Every order built by DoOrder carries this direction code.
        /// </summary>
        private int nOrderDir = 21;
        private long nTotalOrderQty = 0;

        private ICommand _refreshCmd;

        public ICommand RefreshCmd
        {
            get
            {
                if (_refreshCmd == null)
                {
                    _refreshCmd = new DelegateCommand(() => RefreshInfos());
                }
                return _refreshCmd;
            }
        }

        /// <summary>
        /// Only asks the data center to query positions again. The rows change later, through the
        /// position events, and are not rebuilt here.
        /// </summary>
        public void RefreshInfos()
        {
            InitOpertors();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition();
        }

        /// <summary>
        /// Each position in the batch is merged one at a time. NeedUpdate is then set once for the
        /// whole batch.
        /// </summary>
        private void Instance_OnPositionsUpdated(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            foreach (var item in newPositions)
            {
                this.UpdatePosition(item);
            }

            NeedUpdate = true;
        }


        private void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            UpdatePosition(newPosition);
            NeedUpdate = true;
        }



        /// <summary>
        /// Beyond the type checks, a row is kept only if its product passes the command account
        /// filter and it has a positive ImpawnRatio and a non-empty ImpawnCode.
        /// </summary>
        private void GetPositions()
        {
            // Only stock types 21–49, excluding 27, and assets whose type is not 4 are offered.
            // UpdatePosition applies the same checks.
            var pos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FindAll(o => o.Stock_type >= 21 &&
                                o.Stock_type <= 49 &&
                                o.Stock_type != 27 &&
                                o.Asset_type != 4);

            if (pos != null)
            {
                var newInfos = new List<ImpawnModel>();
                foreach (var item in pos)
                {
                    if (FilterAccountHelper.filterCommandAccountByPdNo(item.Product_No))
                    {
                        ImpawnModel info = new ImpawnModel(item);

                        if (info.ImpawnRatio > 0 && info.ImpawnCode.Length > 0)
                        {
                            // Links the row to PutImpawnChange and fills its operator choices
                            // before the row is shown.
                            info.SetExpandInfo(this.PutImpawnChange);
                            AddOperatorForAccount(info);
                            newInfos.Add(info);
                        }
                    }
                }

                lock (posLock)
                {
                    // Rows are sorted by asset account and then by stock code. Assigning the
                    // property also recomputes BlackoutDates.
                    Impawninfos = new ObservableCollection<ImpawnModel>(from p in newInfos orderby p.PositionInfo.AssetAccoNo, p.PositionInfo.StockCodeNo select p);

                    foreach (var item in this.Impawninfos)
                    {
                        // Each row starts with its full command-available quantity as the quantity
                        // to impawn.
                        item.PutImpawnQty = (long)item.PositionInfo.Command_available_qty;
                    }
                }
            }
        }


        /// <summary>
        /// In PB mode the product's workflow type decides the operator list. Type 1 reads the
        /// operator numbers under the key "product-2", so product 1001 looks up "1001-2". Type 4
        /// marks the row as needing no operator. Any other type uses "product-3". In every case
        /// only operators the user can see are added. Outside PB mode, every operator of the row's
        /// exchange group is offered.
        /// </summary>
        private void AddOperatorForAccount(ImpawnModel account)
        {
            if (ConfigDataCenter.IsPBSystem)
            {
                var productWorkFlow = DataToNoMap.Instance.GetProductWorkFlowByNo(account.PositionInfo.Product_No);
                if (productWorkFlow != null)
                {
                    if (productWorkFlow.workflow_type == 1)
                    {
                        string str = string.Format("{0}-{1}", account.PositionInfo.Product_No, 2);
                        productWorkFlow = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                        foreach (var item in productWorkFlow.opor_noList)
                        {
                            if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(item))
                            {
                                account.OperatorList.Add(new OperatorInfoModel() { OperatorNo = item, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(item) });
                            }
                        }

                    }
                    else if (productWorkFlow.workflow_type == 4)
                    {
                        account.NeedOperator = false;
                    }
                    else
                    {
                        string str = string.Format("{0}-{1}", account.PositionInfo.Product_No, 3);
                        productWorkFlow = DataToNoMap.Instance.GetProductWorkFlowByStr(str);
                        foreach (var item in productWorkFlow.opor_noList)
                        {
                            if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(item))
                            {
                                account.OperatorList.Add(new OperatorInfoModel() { OperatorNo = item, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(item) });
                            }
                        }
                    }

                }


            }
            else
            {

                var exchGroupInfoDataModel = ExchGroupInfoDatasCenter.Instance.ExchGroupDatas.FirstOrDefault(o => o.exch_group_no == account.PositionInfo.Exch_group_No);
                if (exchGroupInfoDataModel != null)
                {
                    foreach (var item in exchGroupInfoDataModel.OperatorInfoDatas)
                    {
                        account.OperatorList.Add(new OperatorInfoModel() { OperatorNo = item.OperatorNo, Operator_name = item.Operator_name });
                    }
                }
            }
        }

        /// <summary>
        /// Rows are matched on exchange group, asset account and stock code. A position that fails
        /// the checks is ignored, so an existing row for it stays in the list.
        /// </summary>
        private void UpdatePosition(StockPositionInfoModel newPosition)
        {
            if (newPosition.Stock_type >= 21 &&
                    newPosition.Stock_type <= 49 &&
                    newPosition.Stock_type != 27 &&
                    newPosition.Asset_type != 4 &&
                    FilterAccountHelper.filterCommandAccountByPdNo(newPosition.Product_No))
            {

                var findinfo = Impawninfos.FirstOrDefault(p => p.PositionInfo.Exch_group_No == newPosition.Exch_group_No &&
                                     p.PositionInfo.AssetAccoNo == newPosition.AssetAccoNo &&
                                     p.PositionInfo.StockCodeNo == newPosition.StockCodeNo);
                if (findinfo != null)
                {
                    // An existing row is updated asynchronously on the UI thread.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        findinfo.UpdateInfo(newPosition);
                    }));
                }
                else
                {
                    ImpawnModel einfo = new ImpawnModel(newPosition);
                    if (einfo.ImpawnRatio > 0 && einfo.ImpawnCode.Length > 0)
                    {
                        einfo.SetExpandInfo(this.PutImpawnChange);
                        AddOperatorForAccount(einfo);

                        // A new row is added with a blocking Invoke, so that the next position in
                        // the same batch can already find it and does not create a second row.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Impawninfos.Add(einfo);
                            einfo.PutImpawnQty = (long)einfo.PositionInfo.Command_available_qty;
                        }));
                    }
                }
            }
        }


        /// <summary>
        ///  更改质押量
        /// </summary>
        /// <param name="info"></param>
        private void PutImpawnChange(ImpawnModel info)
        {
            // Runs synchronously on the UI thread. A quantity of zero or more adds the row once,
            // and only while the row is still in Impawninfos. A negative quantity removes it.
            // Zero-quantity rows stay selected, but DoOrder skips them.
            Dispatcher.Invoke(new Action(() =>
            {
                if (info.PutImpawnQty >= 0)
                {
                    if (!_selectedImpawnInfos.Contains(info) && Impawninfos.Contains(info))
                    {
                        _selectedImpawnInfos.Add(info);
                    }
                }
                else
                {
                    _selectedImpawnInfos.Remove(info);
                }
            }));
        }

        /// <summary>
        /// Checks the selection, builds one order per row with a positive quantity, shows the
        /// confirmation dialog and then the result dialog. Each failed check shows an alert and
        /// returns before any dialog opens.
        /// </summary>
        private void DoOrder()
        {
            if (SelectedImpawnInfos != null && SelectedImpawnInfos.Count > 0)
            {
                // A row that needs an operator but has none blocks the order only while the
                // operator column is visible.
                var tsr = SelectedImpawnInfos.FirstOrDefault(o => o.NeedOperator && o.SelectedOperator == null);
                if (tsr != null && IsOperatorVisiable == Visibility.Visible)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Alert("请选择交易员！");
                    }));
                    return;
                }

                var tempList = SelectedImpawnInfos.Where(o => o.PutImpawnQty > 0).ToList();
                if (tempList.Count > 0)
                {
                    this.orderConfirmInfos.Clear();

                    int SendID = 0;

                    // Each distinct chosen operator forms a group, and -1 stands for the group of
                    // rows needing no operator. For example, rows A and B with operator 7 and row
                    // C without one give groups [7, -1]: A and B get SendIDs 1 and 2 under one
                    // batch number, and C gets SendID 3 under another.
                    List<int> operatorList = tempList.Where(p => p.SelectedOperator != null).Select(o => o.SelectedOperator.OperatorNo).Distinct().ToList();

                    if (tempList.FirstOrDefault(o => o.NeedOperator == false) != null)//不需要交易员的全部放一组
                    {
                        operatorList.Add(-1);
                    }

                    foreach (int item in operatorList)
                    {
                        int batchno = 0;

                        Operator opt = OperatorManager.Instance.GetOperatorInfo();
                        if (opt != null)
                        {
                            // A fresh batch number is fetched for each group. A result of 0 aborts
                            // the whole order, including any groups already built.
                            batchno = opt.GetMaxCommandBatchNo();
                        }
                        if (batchno == 0)
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                Alert("调用获取批号接口失败！");
                            }));
                            return;
                        }


                        foreach (var info in tempList)
                        {
                            // A row that needs an operator but has none matches no group, so no
                            // order is built for it.
                            if ((item == -1 && info.NeedOperator == false) || (info.SelectedOperator != null && info.SelectedOperator.OperatorNo == item))
                            {
                                var orderRsp = new OrderInfoRsp();
                                orderRsp.SendID = ++SendID;
                                orderRsp.Batch_no = batchno;
                                orderRsp.Product_No = info.PositionInfo.Product_No;
                                orderRsp.Product_Name = info.PositionInfo.Product_Name;
                                orderRsp.Exchange_no = info.PositionInfo.Exchange_no;
                                orderRsp.ImpawnCode = info.ImpawnCode;
                                orderRsp.ImpawnCodeNo = info.ImpawnCodeNo;
                                orderRsp.StockCode = info.PositionInfo.StockCode;
                                orderRsp.StockCodeNo = info.PositionInfo.StockCodeNo;
                                orderRsp.StockName = info.PositionInfo.StockName;
                                orderRsp.Direction = nOrderDir;
                                orderRsp.Exch_group_No = info.PositionInfo.Exch_group_No;
                                orderRsp.Asset_account_No = info.PositionInfo.AssetAccoNo;
                                // LimitPrice holds the impawn ratio times the quantity: a ratio of
                                // 0.8 and 1000 units give 800. Send does not pass this value on;
                                // it sets the request price to 1.
                                orderRsp.VolumeTotalOriginal = Math.Abs(info.PutImpawnQty.Value);
                                orderRsp.LimitPrice = info.ImpawnRatio * info.PutImpawnQty.Value;
                                // Rows needing no operator send executor 0 and an empty operator
                                // name.
                                orderRsp.comm_operator = info.NeedOperator ? info.SelectedOperator.OperatorNo : 0;
                                orderRsp.Str_Temp = info.NeedOperator ? info.SelectedOperator.Operator_name : "";
                                orderRsp.InsertTime = CommandEndDate.ToString("yyyy/MM/dd HH:mm:ss");
                                orderRsp.Exch_Group_Name = info.PositionInfo.Exch_group_name;
                                orderRsp.OrderMsg = "指令发送中……";
                                orderRsp.OperatorID = info.PositionInfo.OperatorID;
                                nTotalOrderQty += info.PutImpawnQty.Value;
                                this.orderConfirmInfos.Add(orderRsp);
                            }
                        }
                    }


                    DlgImpwanCommandConfirmViewModel dlgOrderconfrim = new DlgImpwanCommandConfirmViewModel();
                    dlgOrderconfrim.ShowOrderInfoRsps(this.orderConfirmInfos);
                    var confirmresult = this.ShowDialog<DlgImpwanCommandConfirmView>(dlgOrderconfrim);

                    // A dialog result of false or null cancels, and nothing is sent.
                    if (confirmresult != true) return;

                    DateTime random = DateTime.Now;
                    // The seed is the current tick count truncated to an int.
                    Random random2 = new Random((int)random.Ticks);

                    sendOrderInfos.Clear();
                    foreach (var item in this.orderConfirmInfos)
                    {
                        // Inserting each order at a random index from 0 to the current count
                        // shuffles the list. Each order keeps its SendID, so replies can still be
                        // matched.
                        sendOrderInfos.Insert(random2.Next(sendOrderInfos.Count + 1), item);
                    }

                    // Send is the result dialog's send callback. After ShowDialog returns, the
                    // handler is detached and returnVM is cleared.
                    returnVM = new DlgImpwanCommandResultInfoViewModel(sendOrderInfos, this.Send);
                    this.ShowDialog<DlgImpwanCommandResultInfoView>(returnVM);
                    returnVM.OnSend -= Send;
                    returnVM = null;
                    return;
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("请输入数量！");
                }));
                return;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                Alert("请选择行！");
            }));
        }

        /// <summary>
        /// Issues one asynchronous request per order. StrTag carries the SendID that the reply
        /// callback uses to find the order again.
        /// </summary>
        private void Send(List<OrderInfoRsp> orderinfolist)
        {
            foreach (var item in orderinfolist)
            {
                Operator ord = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_3_1DTO req = new ReqFunctdsecuL_3_1DTO(ord.CommonDTO);
                req.StrTag = item.SendID.ToString();
                req.co_no = ord.CommonDTO.opor_co_no;
                req.pd_no = item.Product_No;
                req.exch_group_no = item.Exch_group_No;
                req.asset_acco_no = item.Asset_account_No;
                req.exch_no = item.Exchange_no;
                req.stock_code = item.ImpawnCode;
                req.comm_batch_no = item.Batch_no;
                req.comm_executor = item.comm_operator;
                req.comm_dir = item.Direction;
                req.comm_limit_price = 1;
                req.comm_qty = item.VolumeTotalOriginal;
                // PB systems send the operator's init date. Others send the date part of
                // CommandEndDate as a yyyyMMdd integer.
                req.comm_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : Convert.ToInt32(CommandEndDate.ToString("yyyyMMdd"));
                // For example, a time of 15:00:00 becomes the integer 150000.
                req.comm_end_time = Convert.ToInt32(CommandEndDate.ToString("HHmmss"));
                req.comm_oper_way = "22";

                string strErrorMsg;
                ord.TradeLogic.AsyncSend(req, out strErrorMsg, CmdOrder_OnReceviedCallBack, 5000);
            }
        }

        private void CmdOrder_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches this handler from the request, so it does not run again for the same
            // request.
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDFastMessageAdapter>(CmdOrder_OnReceviedCallBack);
            // Matches the reply to its order by comparing the SendID text with the request's
            // StrTag.
            var tempInfo = sendOrderInfos.Find(o => o.SendID.ToString() == req.StrTag);
            tempInfo.ReturnFlag = req.IsSuccess;
            if (req.IsSuccess)
            {
                tempInfo.OrderMsg = "指令下达成功！";
            }
            else
            {
                tempInfo.OrderMsg = req.ErrorMessage;
            }
            // returnVM is set to null once the result dialog closes. A reply that arrives after
            // that point is not shown.
            var vm = returnVM;
            if (vm != null)
            {
                vm.UpDateView(tempInfo);
            }
        }

        #endregion



        #region 表格自定义列

        /// <summary>
        /// Must be called before the column dialog or export is used. The grid layout is stored
        /// under the key "ImpawnBondCommandView", the same key DoCustomColumn uses.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("ImpawnBondCommandView", gridView);
        }

        private ICommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(() => this.DoCustomColumn());
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            // A null filter is passed, so the dialog gets no column filter.
            GridParamDlgViewModel model = new GridParamDlgViewModel("ImpawnBondCommandView", gridView, (Func<GridViewColumn, bool>)null);
            this.ShowDialog<GridParamDlgView>(model);
        }



        #region 导出

        ICommand _exportDataCommand;
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null) _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }

        void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }

        #endregion





        #endregion


        /// <summary>
        /// Removes both position handlers first, so no update reaches this instance once it is
        /// closing, and then saves the lock flag and the chosen operator.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= new Action<StockPositionInfoModel>(Instance_OnPositionUpdated);
           TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= new Action<string, List<StockPositionInfoModel>>(Instance_OnPositionsUpdated);

            ForceToSave();
            base.UnInit();
        }

        #region 默认设置  

        /// <summary>
        /// A default template until InitSetupTemplate replaces it with the server copy.
        /// InitOpertors reads its OperatorNo, and the IsLockOperator setter writes to it.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();

        private void InitSetupTemplate()
        {

            // When IsLockOperator is set on the next line, no operator has been chosen yet, so the
            // setter writes nothing back to st.
            st = SetupTemplateHelper.LoadFromServer(configtype);

            IsLockOperator = st.IsLockOperator;
        }

        /// <summary>
        /// Stores OperatorNo 0 when no operator is chosen, which InitOpertors treats as no saved
        /// operator on the next load.
        /// </summary>
        public void SaveSetConfig()
        {
            st.IsLockOperator = IsLockOperator;
            st.OperatorNo = this.OperatorInfo != null ? this.OperatorInfo.OperatorNo : 0;
            SetupTemplateHelper.SaveToServer(st, configtype);
        }

        private void ForceToSave()//强制保存  关闭程序调用
        {
            this.SaveSetConfig();
        }



        #endregion
    }
}
