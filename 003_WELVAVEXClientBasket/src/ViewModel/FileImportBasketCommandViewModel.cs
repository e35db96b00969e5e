/*
 * Lets a user load a basket of stock orders from a spreadsheet, check the rows against live
 * quotes, and send the checked rows as one batch command for a chosen account and operator. The
 * constructor sets default send-volume and end-date values, loads accounts and wires the commands.
 * DoImport reads a DataTable that bindingDataTable turns into BasketComposModel rows; the rows it
 * checks go into SelectedItems, whose summed order_value becomes CommandAmount. Quote callbacks
 * fill in prices and stop or limit statuses, and while KickUpDownStatus is on they drop flagged
 * rows from the selection. DoOK can ask for confirmation first; DoOrders then packs the selection
 * into semicolon-joined strings and sends them asynchronously, and the reply handler moves UI work
 * back onto the dispatcher.
 */
using WELVAVEX.Client.Basket.Model;
using AccountInfoViewModel = WELVAVEX.Client.Basket.Model.AccountInfoViewModel;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.PanKou;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Telerik.Windows.Controls;
using InputMode = Telerik.Windows.Controls.InputMode;

namespace WELVAVEX.Client.Basket.ViewModel
{
    /// <summary>
    /// Implements IQuotaCallBack so that every quote subscription registered with this instance is
    /// delivered to OnQuotationRecevied.
    /// </summary>
    public class FileImportBasketCommandViewModel : LDViewModelBase, IQuotaCallBack
    {
        //多账户
        private ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();

        private AccountInfoViewModel accountInfo;
        private string _FileName;
        private ICommand _ImportCommand;
        /// <summary>
        /// Holds the last imported table. Changing Volume, or confirming the parameter dialog,
        /// rebuilds every grid row from it, so re-reading it resets all selections and quantities.
        /// </summary>
        private DataTable dt = null;
        private decimal _CommandAmount;
        private BasketComposModel basketComposModelInfo = null;
        private ICommand qtyCalcCommand;
        private ICommand okCommand;
        /// <summary>
        /// These builders are re-created on every DoOrders call. Each one holds one field per
        /// selected row, each followed by a semicolon.
        /// </summary>
        private System.Text.StringBuilder exch_no_str = null;
        private System.Text.StringBuilder stock_code_str = null;
        private System.Text.StringBuilder comm_dir_str = null;
        private System.Text.StringBuilder limit_price_str = null;
        private System.Text.StringBuilder comm_qty_str = null;
        private System.Text.StringBuilder comm_amt_str = null;
        private ICommand riskCalcCommand;
        private ICommand setParamCommand;
        private ObservableCollection<BasketComposModel> selectedItems = new ObservableCollection<BasketComposModel>();
        private OperatorInfoModel _operatorInfo;
        private DateTime commandEndDate;
        private ObservableCollection<BasketComposModel> basketComposModelInfos = new ObservableCollection<BasketComposModel>();
        /// <summary>
        /// Starts as true, so at import any row whose looked-up StopStatus is "2" is left
        /// unchecked.
        /// </summary>
        private bool kickStopStatus = true;
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        private InputMode timeInputMode;

        public FileImportBasketCommandViewModel()
        {
            // Init runs before the commands are created. The Volume = 1 assignment in BaseDateInit
            // calls bindingDataTable, but it does nothing because dt is still null.
            Init();
            QtyCalcCommand = new DelegateCommand(QtyCalc);
            RiskCalcCommand = new DelegateCommand(DoRiskCalc);
            OKCommand = new DelegateCommand(DoOK);
            SetParamCommand = new DelegateCommand(DoSetParam);
            ImportCommand = new DelegateCommand(DoImport);
            // This handler reacts only to rows being added or removed. A change to an existing
            // row's order value is handled by model_OnOrderValueChanged instead.
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        void SelectedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The sender is the SelectedItems collection itself. After a Clear the sum over no
            // items is 0, so CommandAmount drops to 0.
            CommandAmount = ((ObservableCollection<BasketComposModel>)sender).Sum(o => o.order_value);
        }

        public void Init()
        {
            BaseDateInit();
            AccountInit();
        }
        /// <summary>
        /// 基本数据初始化
        /// </summary>
        public void BaseDateInit()
        {
            //发送数量
            Volume = 1;
            //发送数量最大值
            VolumeMaxnum = 9999999;
            //发送数量最小值
            VolumeMinimum = 1;
            //发送数量单位
            VolumeUnit = "";
            //发送数量增量
            VolumeStepValue = 1;
            //发送数量小数位数
            VolumeDecimal = 0;
            // PB systems let the user pick a date and a time for the command end. Other systems
            // offer only a date, and the time part stays as set below.
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }

            // InitDate is read as a digit string: characters 0 to 3 give the year, 4 and 5 the
            // month, and 6 and 7 the day. Fewer than eight digits makes Substring throw.
            string time = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            // The end time is fixed at 15:00:00. DoOrders later formats it as HHmmss, which gives
            // 150000.
            commandEndDate = new DateTime(int.Parse(time.Substring(0, 4)), int.Parse(time.Substring(4, 2)), int.Parse(time.Substring(6, 2)), 15, 0, 0);
        }

        /// <summary>
        /// 账户初始化
        /// </summary>
        public void AccountInit()
        {
            AccountInfos.Clear();

            // A placeholder account is added first, so the list starts on it rather than on a real
            // account.
            var account = new AccountInfoViewModel();
            account.ExchGroupName = "请选择";
            AccountInfos.Add(account);


            foreach (var item in AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts())
            {
                var temp = new AccountInfoViewModel();
                temp.CopyFromAccountModel(item);
                AccountInfos.Add(temp);
            }
            // The field is still null at this point, so the setter does its work and fills
            // OperatorInfos for the first entry.
            AccountInfo = AccountInfos.FirstOrDefault();
        }
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set { SetProperty<ObservableCollection<AccountInfoViewModel>>(ref accountInfos, value, () => AccountInfos); }
        }
        public AccountInfoViewModel AccountInfo
        {
            get
            { return accountInfo; }
            set
            {
                // A null value, or the account already selected, is ignored. This means the
                // operator list and row labels are rebuilt only on a real change.
                if (value != null && accountInfo != value)
                {
                    OperatorInfos.Clear();
                    // Collects the operators of every exchange group whose number equals the
                    // account's Exch_group_No. An account with no match leaves the list empty.
                    foreach (var item in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
                    {
                        if (item.exch_group_no == value.Exch_group_No)
                        {
                            foreach (var data in item.OperatorInfoDatas)
                            {
                                OperatorInfos.Add(new OperatorInfoModel()
                                {
                                    OperatorNo = data.OperatorNo,
                                    Operator_name = data.Operator_name
                                });
                            }
                        }
                    }
                    // This is null when no operator matched, and DoOrders then refuses to send.
                    OperatorInfo = OperatorInfos.FirstOrDefault();

                    //如果已经导入，那么导入之后修改账户
                    if (BasketComposModelInfos != null)
                    {
                        // Rows that were already imported are relabelled with the new account's
                        // group name. Their other fields are left as they are.
                        foreach (var item in BasketComposModelInfos)
                        {
                            item.ExchGroupName = value.ExchGroupName;
                        }
                    }

                    // The backing field changes only after the operator list and the rows are
                    // updated. The argument given to PublishMessage is ignored; the whole view
                    // model is published.
                    SetProperty<AccountInfoViewModel>(ref accountInfo, value, () => AccountInfo);
                    PublishMessage("");
                }
            }
        }

        public string FileName
        {
            get { return _FileName; }
            set { SetProperty<string>(ref _FileName, value, () => FileName); }
        }

        public ICommand ImportCommand
        {
            get { return _ImportCommand; }
            set { SetProperty<ICommand>(ref _ImportCommand, value, () => ImportCommand); }
        }

        private void DoImport()
        {
            string fileName = string.Empty;
            // fileName is passed by ref and receives the chosen path from ExcelHelper. A null
            // table is tolerated by bindingDataTable.
            dt = ExcelHelper.GetDataFromExcelByConn(ref fileName, true);
            FileName = fileName;

            bindingDataTable();
        }

        private void bindingDataTable()
        {
            if (dt != null)
            {
                // show_type is read from the public config, defaulting to 0, and passed to each
                // new row's constructor.
                int show_type = ConfigCenter.Instance.GetConfigInt(ConfigType.PublicConfig, "show_type", 0);
                if (BasketComposModelInfos != null && BasketComposModelInfos.Count > 0)
                {
                    // Clearing both collections first means the selection and CommandAmount
                    // describe only the rows built in this pass.
                    BasketComposModelInfos.Clear();
                }
                if (SelectedItems != null && SelectedItems.Count > 0)
                {
                    SelectedItems.Clear();
                }
                List<string> codelist = new List<string>();
               

                // The security code is read by its column header "证券代码". Direction, quantity and
                // price are read by position, from columns 2, 3 and 4.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        BasketComposModel item = new BasketComposModel(show_type);
                        item.StockCode = dt.Rows[i]["证券代码"].ToString();
                        // Codes that the lookup does not know are collected for one combined alert
                        // and skipped. No row is created for them.
                        StockCodeInfo stockInfo = DataToNoMap.Instance.GetStockCodeByCode(item.StockCode);
                        if (stockInfo != null)
                        {
                            item.StockCodeNo = stockInfo.StockCodeNo;
                            item.StockName = stockInfo.StockName;
                            item.Exchange_no = stockInfo.Exchange_no;
                            item.Exchange_name = stockInfo.Exchange_name;
                            item.StopStatus = stockInfo.StopStatus;
                        }
                        else
                        {
                            codelist.Add(dt.Rows[i]["证券代码"].ToString());
                            continue;
                        }
                        
                        item.ExchGroupName = AccountInfo.ExchGroupName;
                        item.order_dir = int.Parse(dt.Rows[i][2].ToString());
                        // The file quantity is multiplied by Volume. For example, a file quantity
                        // of 100 with Volume 3 gives an order_qty of 300.
                        item.order_qty = decimal.Parse(dt.Rows[i][3].ToString()) * (decimal)Volume;
                        item.price = decimal.Parse(dt.Rows[i][4].ToString());
                        // Lets a change to this row's order value trigger a recalculation of
                        // CommandAmount over the whole selection.
                        item.OnOrderValueChanged += model_OnOrderValueChanged;
                        // At import time only StopStatus from the code lookup is known. Limit-up
                        // and limit-down states arrive later with quotes, and OnQuotationRecevied
                        // handles them.
                        if (KickUpDownStatus)
                        {
                            if (item.StopStatus != "2")
                            {
                                item.IsSelected = true;
                            }
                            else
                            {
                                item.IsSelected = false;
                            }
                        }
                        else
                        {
                            item.IsSelected = true;
                        }
                        BasketComposModelInfos.Add(item);
                        if (item.IsSelected)
                        {
                            // Each Add raises CollectionChanged, so CommandAmount is recomputed as
                            // every checked row is added.
                            SelectedItems.Add(item);
                        }
                    }
                    catch (Exception e)
                    {
                        // A row that fails to parse shows the exception text and is skipped. The
                        // rows after it are still processed.
                        Alert(e.ToString());
                    }
                }
                PublishMessage("");
                // Requests quotes for rows that still lack a last price or a previous close.
                GetHangQing();
                if (codelist.Count>0)
                {
                    // Builds one message from the unknown codes, each followed by "、", with a
                    // newline and tab after every fifth. For example, with six codes the sixth
                    // starts a new line.
                    string codestr = "证券代码 ";
                    int index = 0;
                    foreach (var item in codelist)
                    {
                        codestr += item+"、";
                        index++;
                        if (index%5==0)
                        {
                            codestr += "\n\t";
                        }
                    }
                    // TrimEnd removes any run of tab, newline and "、" characters at the end. So
                    // with exactly five codes the trailing "、\n\t" is removed before the suffix is
                    // added.
                    codestr = codestr.TrimEnd('\t', '\n', '、');
                    codestr += "不存在!";
                    Alert(codestr);
                }
            }
        }

        void model_OnOrderValueChanged(decimal obj)
        {
            // The decimal argument is ignored. The total is always recomputed from all selected
            // rows.
            CommandAmount = SelectedItems.Sum(o=>o.order_value);
        }

        public decimal CommandAmount
        {
            get { return _CommandAmount; }
            set { SetProperty<decimal>(ref _CommandAmount, value, () => CommandAmount); }
        }


        public ObservableCollection<BasketComposModel> SelectedItems
        {
            get
            {
                // Both grid collections are created lazily if set to null, so readers never get
                // null from them.
                if (selectedItems == null)
                {
                    selectedItems = new ObservableCollection<BasketComposModel>();
                }
                return selectedItems;
            }
            set
            {
                SetProperty<ObservableCollection<BasketComposModel>>(ref selectedItems, value, () => SelectedItems);
            }
        }




        #region Grid绑定

        public ObservableCollection<BasketComposModel> BasketComposModelInfos
        {
            get
            {
                if (basketComposModelInfos == null)
                {
                    basketComposModelInfos = new ObservableCollection<BasketComposModel>();
                }
                return basketComposModelInfos;
            }
            set { SetProperty<ObservableCollection<BasketComposModel>>(ref basketComposModelInfos, value, () => BasketComposModelInfos); }
        }

        public BasketComposModel BasketComposModelInfo
        {
            get { return basketComposModelInfo; }
            set
            {
                // Changing the focused row re-subscribes its quote. That lets OnQuotationRecevied
                // refresh RealTimeData for the new row.
                if (value != basketComposModelInfo)
                {
                    SetProperty<BasketComposModel>(ref basketComposModelInfo, value, () => BasketComposModelInfo);
                    QuotationDataCenter.Instance.ResetSubQuotation(value.StockCodeNo, value.Exchange_no, value.StockCode, this);
                }
            }
        }
        #endregion

        #region 数量计算
        public ICommand QtyCalcCommand
        {
            get { return qtyCalcCommand; }
            set { SetProperty<ICommand>(ref qtyCalcCommand, value, () => QtyCalcCommand); }
        }
        /// <summary>
        /// Only republishes the view model to subscribers of the event aggregator.
        /// </summary>
        private void QtyCalc()
        {
            PublishMessage("");
        }

        #endregion

        #region 确定和批次发单
        public ICommand OKCommand
        {
            get { return okCommand; }
            set { SetProperty<ICommand>(ref okCommand, value, () => OKCommand); }
        }
        public void DoOK()
        {
            if (SelectedItems != null)
            {
                // Refuses to send when the selected quantities add up to zero or less, which
                // includes an empty selection.
                if (SelectedItems.Sum(o => o.order_qty) <= 0)
                {
                    Alert("没有要下达的指令!");
                    return;
                }
            }

            // after_confirm defaults to 0, which shows a confirmation dialog that shares the same
            // SelectedItems instance. Any other value sends immediately.
            if (ConfigCenter.Instance.GetConfigInt(ConfigType.PublicConfig, "after_confirm", 0) == 0)
            {
                FileImportBasketCommandAffirmDlgViewModel vm = new FileImportBasketCommandAffirmDlgViewModel();
                vm.SelectedItems = SelectedItems;
                bool? isok = ShowDialog<FileImportBasketCommandAffirmDlgView>(vm);
                // Closing the dialog with a null or false result cancels the send.
                if (isok.HasValue && isok.Value)
                {
                    DoOrders();
                }
            }
            else
            {
                DoOrders();
            }
            
        }
        private void DoOrders()
        {
            if (OperatorInfo == null)
            {
                Alert("请选择操作员!");
                return;
            }
            // IsBusy is set before the request is built. It is cleared by the reply handler, or
            // right away if AsyncSend returns false.
            IsBusy = true;
            ///下达批次指令

            exch_no_str = new StringBuilder("");
            stock_code_str = new StringBuilder("");
            comm_dir_str = new StringBuilder("");
            limit_price_str = new StringBuilder("");
            comm_qty_str = new StringBuilder("");
            comm_amt_str = new StringBuilder("");
            // Each value is followed by a semicolon. For example, two rows with quantities 100 and
            // 200 give comm_qty_str "100;200;".
            var format = "{0};";
            foreach (var item in SelectedItems)
            {
                exch_no_str.AppendFormat(format, item.Exchange_no);
                stock_code_str.AppendFormat(format, item.StockCode);
                comm_dir_str.AppendFormat(format, item.order_dir);
                // A limit price of 0 is sent for every row, together with price_kind 0. The row's
                // price field is not sent.
                limit_price_str.AppendFormat(format, 0);
                comm_qty_str.AppendFormat(format, item.order_qty);
                comm_amt_str.AppendFormat(format, item.order_value);
            }
            // The batch number comes from the current operator's info and stays 0 when none is
            // returned.
            int comm_batch_no = 0;
            var oper = OperatorManager.Instance.GetOperatorInfo();
            if (oper != null)
            {
                comm_batch_no = oper.GetMaxCommandBatchNo();
            }
            Int32 price_kind = 0;
            Int32 ctrl_type = 0;
            string comm_remark = "外部导入";
            // On PB systems both dates are the operator's InitDate. Elsewhere the begin date is
            // today as yyyyMMdd and the end date comes from CommandEndDate.
            int comm_begin_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            int comm_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : int.Parse(CommandEndDate.ToString("yyyyMMdd"));
            // The begin time string "093000" parses to the integer 93000. The end time uses
            // CommandEndDate's time of day, so 15:00:00 becomes 150000.
            int comm_begin_time = int.Parse("093000");
            int comm_end_time = int.Parse(CommandEndDate.ToString("HHmmss"));
            ///股票篮编号
            UInt64 basket_id = 0X8AC7230489E80001;
            //外部指令编号
            UInt64 external_no = 0;
            //交易方式
            string comm_oper_way = "12";

            // The request combines the operator's common header and company number with the
            // selected account's product, exchange group and asset account, and with the joined
            // per-row strings.
            var basketdto = new ReqFunctdsecuL_3_6DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO)
            {
                co_no = OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_co_no,
                pd_no = AccountInfo.Product_No,
                exch_group_no = AccountInfo.Exch_group_No,
                asset_acco_no = AccountInfo.AssetAccoNo,
                exch_no_str = exch_no_str.ToString(),
                stock_code_str = stock_code_str.ToString(),
                comm_batch_no = comm_batch_no,
                comm_executor = OperatorInfo.OperatorNo,
                comm_dir_str = comm_dir_str.ToString(),
                price_kind = price_kind,
                ctrl_type = ctrl_type,
                limit_price_str = limit_price_str.ToString(),
                comm_qty_str = comm_qty_str.ToString(),
                comm_amt_str = comm_amt_str.ToString(),
                comm_remark = comm_remark,
                comm_begin_date = comm_begin_date,
                comm_end_date = comm_end_date,
                comm_begin_time = comm_begin_time,
                comm_end_time = comm_end_time,
                basket_id = basket_id,
                external_no = external_no,
                comm_oper_way = comm_oper_way
            };
            var dispatcher = OperatorManager.Instance.GetOperatorInfo().TradeLogic;
            string token;
            // The reply arrives on another thread with a 5000 timeout. IsBusy stays true until
            // Instance_OnReceviedCallBack runs and resets it; a send that fails gets no callback.
            if (!dispatcher.AsyncSend(basketdto, out token, Instance_OnReceviedCallBack, 5000))
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs on the reply thread, so every UI change is sent through the Dispatcher. The handler
        /// unsubscribes first so that it runs only once for this request.
        /// </summary>
        void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnReceviedCallBack;
            if (req.IsSuccess == true)
            {//成功
                // Invoke waits for the success alert call to return before the reply is parsed.
                this.Dispatcher.Invoke(() =>
                {
                    Alert("下单成功!");
                });
                var vo = TrdSecuAppr.GetFunctdsecuL_3_6Models(req, unpacker);
                // after_clear defaults to 0, which empties the basket after a successful send. Any
                // other value keeps the rows and selection.
                bool afterClearCommandQuantity = ConfigCenter.Instance.GetConfigInt(ConfigType.PublicConfig, "after_clear", 0) == 0;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (afterClearCommandQuantity)
                    {
                        CommandAmount = 0;
                        FileName = "";
                        dt = null;
                        RealTimeData = null;
                        SelectedItems.Clear();
                        BasketComposModelInfos.Clear();
                        // Drops every quote subscription held by this instance, because the rows
                        // they served have just been cleared.
                        QuotationDataCenter.Instance.RemoveSubQuotation(this);
                    }
                    IsBusy = false;
                }));
            }
            else
            {
                // The error is logged from the reply thread, and then the alert and the IsBusy
                // reset are queued on the UI thread.
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Alert("下单失败!\n错误信息:" + req.ErrorInfo);
                    IsBusy = false;
                }));
            }
        }

        #endregion

        #region KickUpDownStatus
        public bool KickUpDownStatus
        {
            get { return kickStopStatus; }
            set
            {
                // Only a real change acts. Turning kicking off first re-checks rows whose limit
                // status is "3" or "4" and whose StopStatus is not "2", matching them by
                // StockCodeNo so none is added twice.
                if (kickStopStatus != value)
                {
                    SetProperty<bool>(ref kickStopStatus, value, () => KickUpDownStatus);
                    if (value==false)
                    {
                        foreach (var item in BasketComposModelInfos)
                        {
                            if (item.LimitUpDownStatus == "3" || item.LimitUpDownStatus == "4")
                            {
                                if (item.StopStatus!="2")
			                    {
                                    if (SelectedItems.FirstOrDefault(o => o.StockCodeNo == item.StockCodeNo) == null)
                                    {
                                        item.IsSelected = true;
                                        SelectedItems.Add(item);
                                    }
			                    }
                            }
                        }
                    }
                    // With kicking on, this drops stopped and limit rows; with it off, only
                    // stopped rows. Rows with StopStatus "2" are therefore never kept in the
                    // selection.
                    KickUpDown(value);
                }
            }
        }
        private void KickUpDown(bool kick)
        {
            // The selection is copied first, because OptOutSelectedItems removes rows from
            // SelectedItems during the loop.
            var items = SelectedItems.ToList();
            if (kick == true)
            {
                foreach (var item in items)
                {
                    if (item.StopStatus == "2" || item.LimitUpDownStatus == "3" || item.LimitUpDownStatus == "4")
                    {
                        OptOutSelectedItems(item);
                    }
                }
            }
            else
            {
                foreach (var item in items)
                {
                    if (item.StopStatus == "2")
                    {
                        OptOutSelectedItems(item);
                    }
                }
            }

        }
        /// <summary>
        /// Zeroes the row's order, resets the after-change position values to the current ones, and
        /// removes the row. The removal raises CollectionChanged, which recomputes CommandAmount.
        /// </summary>
        private void OptOutSelectedItems(BasketComposModel item)
        {
            item.IsSelected = false;
            item.order_qty = 0;
            item.order_value = 0;
            item.order_dir = 0;
            item.posi_market_value_after_changed = item.posi_market_value;
            item.posi_qty_after_changed = item.posi_qty;
            SelectedItems.Remove(item);
        }

        #endregion

        #region 风险试算
        public ICommand RiskCalcCommand
        {
            get { return riskCalcCommand; }
            set { SetProperty<ICommand>(ref riskCalcCommand, value, () => RiskCalcCommand); }
        }
        private void DoRiskCalc()
        {
            Alert("风险试算");
        }

        #endregion

        #region 设置参数
        public ICommand SetParamCommand
        {
            get { return setParamCommand; }
            set { SetProperty<ICommand>(ref setParamCommand, value, () => SetParamCommand); }
        }
        /// <summary>
        /// If the parameter dialog is confirmed, the grid is rebuilt from the last imported table
        /// so that config values read in bindingDataTable apply again.
        /// </summary>
        private void DoSetParam()
        {
            FileImportBasketCommandParamDlgViewModel vm = new FileImportBasketCommandParamDlgViewModel();
            bool? isok = ShowDialog<View.FileImportBasketCommandParamDlgView>(vm);
            if (isok.HasValue && isok.Value)
            {
                bindingDataTable();
            }
        }
        #endregion

        #region 预约发单

        //操作员
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set { SetProperty<ObservableCollection<OperatorInfoModel>>(ref operatorInfos, value, () => OperatorInfos); }
        }
        //选择的操作员
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set { SetProperty<OperatorInfoModel>(ref _operatorInfo, value, () => OperatorInfo); }
        }

        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set
            {
                SetProperty<DateTime>(ref commandEndDate, value, () => CommandEndDate);
            }
        }

        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty<InputMode>(ref timeInputMode, value, () => TimeInputMode); }
        }
        #endregion


        /// <summary>
        /// propertyName is not used. Subscribers always receive the whole view model.
        /// </summary>
        private void PublishMessage(string propertyName)
        {
            EventAggregator.GetEvent<PubSubEvent<FileImportBasketCommandViewModel>>().Publish(this);
        }

        #region 实时行情绑定

        private StockCodeInfo _SelectedStockCode;
        public StockCodeInfo SelectedStockCode
        {
            get { return _SelectedStockCode; }
            set { SetProperty<StockCodeInfo>(ref _SelectedStockCode, value, () => SelectedStockCode); }
        }

        private double _price;
        public double Price
        {
            get { return _price; }
            set { SetProperty<double>(ref _price, value, () => Price); }
        }

        private ICommand _reHQ;
        /// <summary>
        /// The command is created on first access and reruns GetHangQing for rows that are still
        /// missing prices.
        /// </summary>
        public ICommand reHQ
        {
            get
            {
                if (_reHQ == null)
                {
                    _reHQ = new DelegateCommand(GetHangQing);
                }
                return _reHQ;
            }
        }

        private void GetHangQing()
        {
            foreach (var item in BasketComposModelInfos)
            {
                // A value below 0.00001 counts as not yet received. Only rows missing a last price
                // or a previous close are re-subscribed.
                if ((double)item.last_price < 0.00001 || (double)item.pre_close_price < 0.00001)
                {
                    QuotationDataCenter.Instance.ResetSubQuotation(item.StockCodeNo, item.Exchange_no, item.StockCode,this);
                }
            }
        }

        public void OnQuotationRecevied(QuotationData obj)
        {
            // Matches on exchange and code and takes only the first match. If the same code
            // appears twice in the basket, only its first row gets quote data.
            var model = BasketComposModelInfos.Where(p => p.Exchange_no == obj.ExchangeNo && p.StockCode == obj.Code).FirstOrDefault();
            if (model!=null)
            {
                // These fields are filled only while last_price is still zero. Later quotes leave
                // the price and statuses alone. Prices are scaled by PriceUnit; for example,
                // NewPrice 10250 with PriceUnit 1000 gives 10.25.
                if ((double)model.last_price < 0.00001)
                {
                    model.last_price = (decimal)obj.stockData.NewPrice / obj.stockData.PriceUnit;
                    if (obj.stockData.StopFlag == 1)
                    {
                        model.StopStatus = "2";
                    }
                    else
                    {
                        model.StopStatus = "1";
                        // "4" is set when the price is at or below DownPrice, with no level-1 bid
                        // volume and a nonzero price. "3" is set at or above UpPrice with no
                        // level-1 ask volume. Otherwise the status is "1".
                        if (obj.stockData.NewPrice <= obj.stockData.DownPrice && obj.stockData.BuyCount1 == 0 && obj.stockData.NewPrice != 0)
                        {
                            model.LimitUpDownStatus = "4";
                        }
                        else if (obj.stockData.NewPrice >= obj.stockData.UpPrice && obj.stockData.SellCount1 == 0)
                        {
                            model.LimitUpDownStatus = "3";
                        }
                        else
                        {
                            model.LimitUpDownStatus = "1";
                        }
                    }
                    if (KickUpDownStatus && model.IsSelected && (model.StopStatus == "2" || model.LimitUpDownStatus == "3" || model.LimitUpDownStatus == "4"))
                    {
                        // Removing the row must happen on the UI thread. The conditions are
                        // checked again there because KickUpDownStatus or the selection may change
                        // before the queued action runs.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (KickUpDownStatus && SelectedItems.Contains(model))
                            {
                                OptOutSelectedItems(model);
                            }
                        }));
                    }
                }
                if ((double)model.pre_close_price < 0.00001)
                {
                    model.pre_close_price = (decimal)obj.stockData.PrevClose / obj.stockData.PriceUnit;
                }
            }
            // RealTimeData is replaced on every quote for the focused row, not just the first one.
            if (BasketComposModelInfo!=null)
            {
                if (obj.ExchangeNo == BasketComposModelInfo.Exchange_no && obj.Code ==BasketComposModelInfo.StockCode)
                {
                    RealTimeData = new StockRealTime(BasketComposModelInfo.StockCodeNo, BasketComposModelInfo.StockName, obj.stockData);
                }
            }
            
        }

        private StockRealTime _realTimeData;
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set { SetProperty<StockRealTime>(ref _realTimeData, value, () => RealTimeData); }
        }
        #endregion

        #region 发送数量

        /// <summary>
        /// These starting values are overwritten by BaseDateInit during construction.
        /// </summary>
        private double volume = 0;
        private string volumeUnit;
        private double volumeStepValue = 100;
        private int volumeDecimal;
        private Nullable<double> volumeMaxnum = 0;
        private Nullable<double> _VolumeMinimum = 0;
        public double Volume
        {
            get { return volume; }
            set
            {
                // Setting the same value is ignored, except for 0, which always rebuilds. Any
                // change rebuilds the grid from dt, scaling file quantities by the new Volume and
                // resetting the selection.
                if (volume != value || value == 0)
                {
                    SetProperty<double>(ref volume, value, () => Volume);
                    bindingDataTable();
                }
            }
        }
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set { SetProperty<string>(ref volumeUnit, value, () => VolumeUnit); }
        }

        public double VolumeStepValue
        {
            get { return volumeStepValue; }
            set { SetProperty<double>(ref volumeStepValue, value, () => VolumeStepValue); }
        }

        public int VolumeDecimal
        {
            get { return volumeDecimal; }
            set { SetProperty<int>(ref volumeDecimal, value, () => VolumeDecimal); }
        }

        public Nullable<double> VolumeMaxnum
        {
            get { return volumeMaxnum; }
            set
            {
                // A null entry is stored as 0. The same applies to VolumeMinimum below.
                if (value == null)
                {
                    value = 0;
                }
                SetProperty<Nullable<double>>(ref volumeMaxnum, value, () => VolumeMaxnum);
            }
        }
        public Nullable<double> VolumeMinimum
        {
            get { return _VolumeMinimum; }
            set
            {
                if (value == null)
                {
                    value = 0;
                }
                SetProperty<Nullable<double>>(ref _VolumeMinimum, value, () => VolumeMinimum);
            }
        }
        #endregion

        public override void UnInit()
        {
            // Quote subscriptions are removed before base cleanup, so no callback reaches a view
            // model that has been torn down.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }
    }
}
