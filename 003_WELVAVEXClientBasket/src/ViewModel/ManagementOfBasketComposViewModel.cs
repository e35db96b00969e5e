/*
 * Edits the member securities of one basket. The basket arrives through a Prism PubSubEvent in
 * SetSelectedBasket, and GetComposInfos loads its rows from the trading back end into
 * ComposStockInfos. Each row carries an editstyle. Add and Excel import append rows marked for
 * adding, Del marks stored rows for deletion, and import replacements mark rows for update. Save
 * then sends one add, modify or delete request per non-idle row. It waits on resetEvent, which
 * Work sets when the shared static count of pending callbacks reaches zero, and afterwards reloads
 * the list. Export and template download write rows through GetGridDataTable and ExcelHelper,
 * using the same column names that bindingDataTable reads on import.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
    using ExcelHelper = WELVAVEX.Client.Commom.Helper.ExcelHelper;

    ///////////////////////////////////////////////////////////////////////
    // 篮子成员证券ViewModel类
    ////////////////////////////////////////////////////////////////////////
    public class ManagementOfBasketComposViewModel : LDViewModelBase
    {

        /// <summary>
        /// Backing store for the grid's multi-selection. It is created on first read, emptied
        /// whenever the basket changes, and read by Del to decide which rows to remove or mark.
        /// </summary>
        private ObservableCollection<ComposStockModel> selectedItems;
        /// <summary>
        /// 选中项集合
        /// </summary>
        public ObservableCollection<ComposStockModel> SelectedItems
        {
            get
            {
                if (selectedItems == null)
                {
                    selectedItems = new ObservableCollection<ComposStockModel>();
                }
                return selectedItems;
            }
        }

        /// <summary>
        /// Starts true and becomes false only when SetSelectedBasket receives a non-null selected
        /// basket. It returns to true when the selection is cleared.
        /// </summary>
        private bool _IsReadOnly = true;
        /// <summary>
        /// 是否只读,true代表没有选中篮子
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _IsReadOnly;
            }
            set
            {
                SetProperty(ref _IsReadOnly, value);
            }
        }

        private string _WindowTitle;
        public string WindowTitle
        {
            get
            {
                // A null title is replaced by an empty string on read, so the getter returns ""
                // both before any basket is chosen and after the title is reset.
                if (_WindowTitle == null)
                {
                    _WindowTitle = "";

                }
                return _WindowTitle;
            }
            set
            {
                SetProperty(ref _WindowTitle, value);
            }
        }

        public ManagementOfBasketComposViewModel()
        {
            // Each command pairs its action with a CanExecute predicate. OnPropertyChanged
            // re-evaluates all of them after any property change.
            ClearSelectionCommand = new DelegateCommand<object>
                (OnClearSelectionCommandExecuted, CanClearSelection);


            // The clear button for the chosen security stays hidden until SelectedContractCode or
            // SelectedStockInfo receives a value.
            CrossButtonVisibility = Visibility.Hidden;

            RefreshCommand = new DelegateCommand<object>(Refresh, CanRefresh);
            CleanCommand = new DelegateCommand<object>(Clean, CanClean);
            DelCommand = new DelegateCommand<object>(Del, CanDel);

            SaveCommand = new DelegateCommand<object>(Save, CanSave);
            AddCommand = new DelegateCommand<object>(Add, CanAdd);

            ImportCommand = new DelegateCommand<object>(Import, CanImport);
            ExportCommand = new DelegateCommand<object>(Export, CanExport);

            // Subscribing to this view model's own PropertyChanged makes every property change
            // raise CanExecuteChanged on all eight commands. That keeps predicates such as
            // CanRefresh in step with _SelectedBasket.
            PropertyChanged += OnPropertyChanged;
            // Each published ManagementOfBasketViewModel is handed to SetSelectedBasket, which
            // reads its SelectedItem to switch the basket being edited.
            EventAggregator.GetEvent<PubSubEvent<ManagementOfBasketViewModel>>().Subscribe(SetSelectedBasket);
        }

        private TotalStockCodeInfo selectedContractCode;
        /// <summary>
        /// 点击新增一条记录时的合约
        /// </summary>
        public TotalStockCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            set
            {
                // The setter acts only on a real change, so assigning the same contract again does
                // not touch the clear button's visibility.
                if (selectedContractCode != value)
                {
                    SetProperty(ref selectedContractCode, value);
                    if (value != null)
                    {
                        CrossButtonVisibility = Visibility.Visible;

                    }
                    else
                    {
                        CrossButtonVisibility = Visibility.Hidden;
                    }

                }
            }
        }


        private StockCodeInfo _SelectedStockInfo;
        /// <summary>
        /// 点击新增一条记录时的证券
        /// </summary>
        public StockCodeInfo SelectedStockInfo
        {
            get
            {
                return _SelectedStockInfo;
            }
            set
            {

                // On a real change, a chosen stock shows the clear button. Clearing it collapses
                // the button and empties SearchText, unlike SelectedContractCode, which only hides
                // the button.
                if (_SelectedStockInfo != value)
                {
                    SetProperty(ref _SelectedStockInfo, value);
                    if (value != null)
                    {
                        CrossButtonVisibility = Visibility.Visible;
                    }
                    else
                    {
                        CrossButtonVisibility = Visibility.Collapsed;
                        SearchText = "";
                    }

                }
                // This block runs even when the same stock is assigned again, so the spinner
                // settings are reapplied from the current basket each time a stock is chosen.
                if (value != null)
                {
                    // For a basket with WeightType 1, the input is a quantity that steps by the
                    // stock's MinUnit and shows no decimals; a MinUnit of 100 gives steps of 100.
                    // Any other basket type, or no basket, steps by 1 with two decimals.
                    if (SelectedBasket != null && this.SelectedBasket.WeightType == 1)
                    {
                        if (SelectedStockInfo != null)
                        {
                            DataSmallChange = (decimal)SelectedStockInfo.MinUnit;
                        }
                        DataNumberDecimalDigits = 0M;
                    }
                    else
                    {
                        DataSmallChange = 1M;
                        DataNumberDecimalDigits = 2M;
                    }
                }
            }
        }

        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Going through the property setter collapses the clear button, empties SearchText and
            // makes CanClearSelection false.
            SelectedStockInfo = null;
        }

        /// <summary>
        /// The enum's default is Visible, so the constructor sets Hidden explicitly before any
        /// security is chosen.
        /// </summary>
        private Visibility crossButtonVisibility;
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set
            {
                if (crossButtonVisibility != value)
                {
                    SetProperty(ref crossButtonVisibility, value);
                }
            }
        }

        private BasketModel _SelectedBasket;
        /// <summary>
        /// 选中的篮子
        /// </summary>
        public BasketModel SelectedBasket
        {
            get
            {
                return _SelectedBasket;
            }
            set
            {
                // Every assignment, even of the same basket, calls Clean, which clears the chosen
                // security and resets the amount to 0.
                SetProperty(ref _SelectedBasket, value);
                this.Clean(new Object());
            }
        }

        private string _SearchText;
        /// <summary>
        /// 搜索内容
        /// </summary>
        public string SearchText
        {
            get
            {
                return _SearchText;
            }
            set
            {
                SetProperty(ref _SearchText, value);
            }
        }

        /// <summary>
        /// 清空新增区域
        /// </summary>
        /// <param name="obj"></param>
        private void Clean(object obj)
        {
            // Assigning null through the property runs its setter, which also collapses the clear
            // button and empties SearchText.
            if (SelectedStockInfo != null)
            {
                SelectedStockInfo = null;
            }
            // The amount entry goes back to 0. The property setter turns a null into 0 as well.
            Compos_qty_OR_Compos_ratio = 0;
        }

        /// <summary>
        /// 新增一条成份股
        /// </summary>
        /// <param name="obj"></param>
        public void Add(object obj)
        {
            // The checks run in this order: a basket must be selected, then a security must be
            // chosen, then CheckStock must accept its StockType. Each failure shows a warning and
            // leaves the list unchanged.
            if (SelectedBasket == null)
            {
                AlertWarning("请选择一个篮子!");
                return;
            }
            if (SelectedStockInfo == null)
            {
                AlertWarning("请添加成份证券!");
                return;
            }
            if (!CheckStock(SelectedStockInfo))
            {
                AlertWarning(SelectedStockInfo + "不在篮子交易的范畴!");
                return;
            }
            // Only the market and one amount are filled in. Which amount is filled depends on the
            // basket type, and the other amount keeps the model's default.
            ComposStockModel model = new ComposStockModel();
            model.StockModel = SelectedStockInfo;
            model.Exch_No = SelectedStockInfo.Exchange_no;
            if (SelectedBasket.WeightType == 1)
            {
                // Value cannot fail here, because the Compos_qty_OR_Compos_ratio setter stores 0
                // in place of null.
                model.compos_qty = Compos_qty_OR_Compos_ratio.Value;
            }
            else
            {
                model.compos_ratio = Compos_qty_OR_Compos_ratio.Value;
            }
            // The getter already recreates a missing collection, so this branch only matters if
            // the backing field was nulled elsewhere.
            if (ComposStockInfos == null)
            {
                ComposStockInfos = new ObservableCollection<ComposStockModel>();
            }
            // Duplicates are detected with ComposStockModelComparer, but the row to replace is
            // found by StockCodeNo. If the comparer reports a duplicate and no row shares the
            // StockCodeNo, the user sees "替换失败".
            if (!ComposStockInfos.Contains(model, new ComposStockModelComparer()))
            {
                ComposStockInfos.Add(model);
            }
            else
            {
                var res = this.Confirm(model.StockModel + "已经存在是否替换之前的数据?");
                if (res == true)
                {
                    var existing = ComposStockInfos.FirstOrDefault(o => o.StockModel.StockCodeNo == model.StockModel.StockCodeNo);
                    if (existing != null)
                    {
                        // The old row is removed and the new one is appended, so a replaced
                        // security moves to the end of the list. If the user declines, nothing
                        // changes.
                        ComposStockInfos.Remove(existing);
                        ComposStockInfos.Add(model);
                    }
                    else
                    {
                        AlertError("替换失败!");
                    }
                }
            }
            // The entry area is reset on every path that got past the validation, including a
            // declined replacement.
            Clean(new object());
        }

        /// <summary>
        /// 设置选中的篮子
        /// </summary>
        /// <param name="args"></param>
        public void SetSelectedBasket(ManagementOfBasketViewModel args)
        {
            // A null argument or a null SelectedItem falls through to the else branch, which puts
            // the view back into its read-only, empty state.
            if (args != null && args.SelectedItem != null)
            {
                // Unsaved edits (any row not idle) are offered for saving before the basket
                // changes. Save blocks for up to 10 seconds while it waits for the server replies,
                // then the new basket is applied.
                if (NeedSave())
                {
                    var res = this.Confirm("是否对之前的修改进行保存?", "是否保存");
                    if (res == true)
                    {
                        Save(new object());
                    }
                }
                // Setting the basket calls Clean through the property setter, so the entry area is
                // reset before the new rows load.
                SelectedBasket = args.SelectedItem;
                IsReadOnly = false;
                if (SelectedBasket != null)
                {
                    SelectedItems.Clear();
                    WindowTitle = SelectedBasket.BasketName;
                    // The column label follows the basket type: 1 gives "成份数量", any other value
                    // gives "权重比例".
                    WeightType = SelectedBasket.WeightType == 1 ? "成份数量" : "权重比例";
                    GetComposInfos();
                }
                else if (ComposStockInfos != null)
                {
                    ComposStockInfos.Clear();
                }
            }
            else
            {
                // SelectedItems and ComposStockInfos are emptied through their lazy getters, which
                // recreate a missing collection, so neither is null here.
                SelectedBasket = null;
                IsReadOnly = true;
                SelectedItems.Clear();
                WindowTitle = "";
                ComposStockInfos.Clear();
            }
        }

        /// <summary>
        /// 查询篮子成份股
        /// </summary>
        public void GetComposInfos()
        {
            // IsBusy stays true until the callback posts false through the dispatcher. If the send
            // itself fails, it is cleared here at once.
            IsBusy = true;
            // The list is emptied before the request, so the grid stays empty while waiting and
            // after a failed query. Any unsaved edit markers are lost as well.
            ComposStockInfos.Clear();
            Operator opt = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFunctdsecuL_1_24DTO(opt.CommonDTO);
            // The menu number is looked up from the request's own function code before sending.
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.basket_id = SelectedBasket.BasketId;
            req.row_count = -1;

            string error;
            // The request is sent with a 5000 ms timeout, and the reply arrives later in
            // req_OnGetComposStockReceviedCallBack.
            if (!opt.TradeLogic.AsyncSend(req, out error, req_OnGetComposStockReceviedCallBack, 5 * 1000))
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 查询篮子成份股的回调
        /// </summary>
        /// <param name="req">指令</param>
        /// <param name="unpacker">数据包</param>
        private void req_OnGetComposStockReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler removes itself from the request so that later replies for this request
            // do not reach it again.
            req.OnReceviedCallBack -= req_OnGetComposStockReceviedCallBack;
            if (req.IsSuccess)
            {
                // The rows are built into a plain list first and published to the bound collection
                // in a single step on the dispatcher.
                List<ComposStockModel> tmplist = new List<ComposStockModel>();
                var composModels = TrdSecuPublic.GetFunctdsecuL_1_24Models(req, unpacker);
                foreach (var item in composModels)
                {
                    ComposStockModel compos = new ComposStockModel();
                    compos.row_id = item.row_id;
                    // A stock number of 0 yields an empty StockCodeInfo. A number with no local
                    // match yields a placeholder that carries only StockCodeNo, so the row still
                    // appears.
                    if (item.stock_code_no != 0)
                    {
                        StockCodeInfo stockInfo = DataToNoMap.Instance.GetStockCodeByNo(item.stock_code_no);
                        if (stockInfo != null)
                        {
                            compos.StockModel = stockInfo;
                        }
                        else
                        {
                            compos.StockModel = new StockCodeInfo();
                            compos.StockModel.StockCodeNo = item.stock_code_no;
                        }
                    }
                    else
                    {
                        compos.StockModel = new StockCodeInfo();
                    }
                    compos.Exch_No = item.exch_no;
                    compos.compos_qty = item.compos_qty;
                    compos.compos_ratio = item.compos_ratio;
                    // ReplStockModel is always a new wrapper here, even when the lookup for
                    // repl_stock_code_no finds nothing. Repl_Exch_No is then read from that
                    // wrapper.
                    compos.ReplStockModel = new TotalStockCodeInfo(DataToNoMap.Instance.GetStockCodeByNo(item.repl_stock_code_no));
                    compos.Repl_Exch_No = compos.ReplStockModel.Exchange_no;
                    compos.repl_qty = item.repl_qty;
                    // Rows loaded from the server are idle, so NeedSave and Save ignore them until
                    // they are edited.
                    compos.editstyle = EditStyle.idle;
                    compos.basket_id = item.basket_id;
                    tmplist.Add(compos);
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A new collection replaces the old one instead of refilling it, which raises
                    // the change notification for ComposStockInfos on the UI thread.
                    ComposStockInfos = new ObservableCollection<ComposStockModel>(tmplist);
                }));
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Busy is cleared whether or not the query succeeded. A failed query leaves the
                // list empty.
                IsBusy = false;
            }));
        }

        #region 成份股列表

        /// <summary>
        /// Initialized here and recreated by the getter if it is ever null. Save checks this field
        /// directly rather than the property.
        /// </summary>
        private ObservableCollection<ComposStockModel> composStockInfos = new ObservableCollection<ComposStockModel>();

        /// <summary>
        /// Save resets this event before sending requests and blocks on it. Work sets it once count
        /// has dropped to zero or below.
        /// </summary>
        private AutoResetEvent resetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Keeps the Work loop running. Work clears it when the pending count reaches zero, and
        /// Save clears it after a 10 second timeout.
        /// </summary>
        private bool isWork = true;
        string errorInfo = string.Empty;
        /// <summary>
        /// Being static, this lock is shared by every instance. It guards the static count of
        /// requests that Save is still waiting on: each send increments it, and each callback or
        /// failed send decrements it.
        /// </summary>
        static object _lock = new object();
        /// <summary>
        /// 线程计数
        /// </summary>
        static int count = 0;

        /// <summary>
        /// 添加成功的信息
        /// </summary>
        public List<string> addsuccess = new List<string>();
        /// <summary>
        /// 添加发生错误的信息
        /// </summary>
        public List<string> adderr = new List<string>();

        /// <summary>
        /// 修改发生成功的信息
        /// </summary>
        public List<string> modifysuccess = new List<string>();
        /// <summary>
        /// 修改发生错误的信息
        /// </summary>
        public List<string> modifyerr = new List<string>();

        /// <summary>
        /// 删除发生成功信息
        /// </summary>
        public List<string> delsuccess = new List<string>();
        /// <summary>
        /// 删除发生错误信息
        /// </summary>
        public List<string> delerr = new List<string>();

        /// <summary>
        /// 成份股表对象
        /// </summary>
        public ObservableCollection<ComposStockModel> ComposStockInfos
        {
            get
            {
                // The getter recreates a missing collection, so readers of ComposStockInfos never
                // receive null.
                if (composStockInfos == null)
                {
                    composStockInfos = new ObservableCollection<ComposStockModel>();
                }
                return composStockInfos;
            }
            set
            {
                // Assigning the same instance is ignored, so no change notification is raised for
                // it.
                if (composStockInfos != value)
                {
                    SetProperty(ref composStockInfos, value);
                }
            }
        }

        // for excel
        private ObservableCollection<ComposStockModel> composStockInfos_exist;
        /// <summary>
        /// 合约列表
        /// </summary>
        public ObservableCollection<ComposStockModel> ComposStockInfos_exist
        {
            get
            {
                // Holds imported rows that duplicate rows already in ComposStockInfos.
                // bindingDataTable fills it and offers its contents for replacement. It is cleared
                // at the start of each import.
                if (composStockInfos_exist == null)
                {
                    composStockInfos_exist = new ObservableCollection<ComposStockModel>();
                }
                return composStockInfos_exist;
            }
            set
            {
                if (composStockInfos_exist != value)
                {
                    SetProperty(ref composStockInfos_exist, value);
                }
            }
        }

        /// <summary>
        /// 清空 选中项对象 Command
        /// </summary>
        public DelegateCommand<object> CleanCommand { get; private set; }
        /// <summary>
        /// 刷新 选中项对象 Command
        /// </summary>
        public DelegateCommand<object> RefreshCommand { get; private set; }
        /// <summary>
        /// 删除 选中项对象 Command
        /// </summary>
        public DelegateCommand<object> DelCommand { get; private set; }
        /// <summary>
        /// 保存 选中项对象 Command
        /// </summary>
        public DelegateCommand<object> SaveCommand { get; private set; }
        /// <summary>
        /// 插入 选中项对象 Command
        /// </summary>
        public DelegateCommand<object> AddCommand { get; private set; }
        /// <summary>
        /// 导入 选中项对象 Command
        /// </summary>
        public DelegateCommand<object> ImportCommand { get; private set; }
        /// <summary>
        /// 导出 选中项对象 Command
        /// </summary>
        public DelegateCommand<object> ExportCommand { get; private set; }

        /// <summary>
        /// 定义篮子清空证券按钮的命令
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        #region 业务Basket

        /// <summary>
        /// 刷新成份股
        /// </summary>
        /// <param name="obj"></param>
        private void Refresh(object obj)
        {
            // Reloading discards every unsaved add, update and delete mark, because GetComposInfos
            // clears the list first.
            GetComposInfos();
        }


        private void Work()
        {
            // Polls every 10 ms until the pending count reaches zero, then signals Save and stops.
            // Save's timeout stops the loop as well by clearing isWork.
            while (isWork)
            {
                if (count <= 0)
                {
                    resetEvent.Set();
                    isWork = false;
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// 保存 选中项对象
        /// </summary>
        /// <param name="obj"></param>
        private void Save(object obj)
        {
            // Checks the backing field rather than the property, so an empty or missing list stops
            // the save with a notice.
            if (composStockInfos == null || composStockInfos.Count == 0)
            {
                Alert("没有需要保存的数据");
                return;
            }
            IsBusy = true;

            // The event, the loop flag and the pending count are reset before any request is sent,
            // so a previous save cannot satisfy this wait.
            resetEvent.Reset();
            isWork = true;
            count = 0;

            // The six result lists are emptied, so the summary describes only this save.
            addsuccess.Clear();
            adderr.Clear();
            modifysuccess.Clear();
            modifyerr.Clear();
            delsuccess.Clear();
            delerr.Clear();

            // cnts counts the rows sent in this call. Unlike count, it is never decremented, so it
            // tells whether anything was sent at all.
            int cnts = 0;//有修改的合约数

            foreach (var model in this.ComposStockInfos)
            {
                // Idle rows are skipped. Only rows marked add, update or delete produce a request.
                if (model.editstyle == EditStyle.add)
                {
                    // The count is raised before the request goes out, so a fast callback cannot
                    // bring it to zero before every request has been counted.
                    lock (_lock)
                    {
                        cnts++;
                        count++;
                    }
                    AddComposStock(model, this._SelectedBasket.BasketId);
                }
                else if (model.editstyle == EditStyle.update)
                {
                    lock (_lock)
                    {
                        cnts++;
                        count++;
                    }
                    ModifyComposStock(model);
                }
                else if (model.editstyle == EditStyle.delete)
                {
                    lock (_lock)
                    {
                        cnts++;
                        count++;

                    }
                    // Rows marked for deletion are sent as delete requests. After the save's
                    // reload they are gone from the list.
                    DelComposStock(model);//删除不能更改为删除态
                }
            }

            // Nothing was sent, so the method returns without starting Work or waiting.
            if (cnts == 0)
            {
                Alert("没有可保存的记录");
                IsBusy = false;
                return;
            }

            // Work polls on the thread pool while this method blocks the caller on WaitOne for up
            // to 10 seconds.
            Task.Run(() =>
            {
                Work();
            });
            // On timeout the poll loop is stopped and the summary below is built from whatever
            // results have arrived so far.
            if (!resetEvent.WaitOne(10000))
            {
                errorInfo = "删除返回超时!";
                isWork = false;
            }


            // Errors are grouped as add, then modify, then delete. For example, one failed add X
            // produces "添加错误信息为:\nX\n".
            string errorInfos = "";
            if (adderr.Count > 0)
            {
                errorInfos = "添加错误信息为:\n";
                foreach (var item in adderr)
                {
                    errorInfos += item + "\n";
                }
            }
            if (modifyerr.Count > 0)
            {
                errorInfos += "修改错误信息为:\n";
                foreach (var item in modifyerr)
                {
                    errorInfos += item + "\n";
                }
            }
            if (delerr.Count > 0)
            {
                errorInfos += "删除错误信息为:\n";
                foreach (var item in delerr)
                {
                    errorInfos += item + "\n";
                }
            }
            if (errorInfos != "")
            {
                Alert(errorInfos);
            }

            // One line is produced per kind of success. For example, 2 adds and 1 delete give
            // "成功保存了 2 条信息\n成功删除了 1 条信息\n".
            string tip = "";
            if (addsuccess.Count > 0)
            {
                tip += string.Format("成功保存了 {0} 条信息\n", addsuccess.Count);
            }
            if (modifysuccess.Count > 0)
            {
                tip += string.Format("成功修改了 {0} 条信息\n", modifysuccess.Count);
            }
            if (delsuccess.Count > 0)
            {
                tip += string.Format("成功删除了 {0} 条信息\n", delsuccess.Count);
            }
            // The list is reloaded only if at least one request succeeded. If none succeeded,
            // "操作异常" is shown even after the error summary.
            if (tip != "")
            {
                GetComposInfos();
                Alert(tip);
            }
            else
            {
                Alert("操作异常");
            }
            IsBusy = false;
        }

        /// <summary>
        /// 修改篮子成份股
        /// </summary>
        /// <param name="model">成份股</param>
        public void ModifyComposStock(ComposStockModel model)
        {
            // The update request is keyed by the row's row_id and the current basket, and it
            // carries the row's stock, amounts and replacement.
            Operator opt = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFunctdsecuL_1_22DTO(opt.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.row_id = model.row_id;
            req.basket_id = this.SelectedBasket.BasketId;
            req.exch_no = model.StockModel.Exchange_no;
            req.stock_code_no = model.StockModel.StockCodeNo;
            // Null quantities, ratios and replacement quantities are sent as 0.
            req.compos_qty = model.compos_qty ?? 0;
            req.compos_ratio = model.compos_ratio ?? 0;
            // The replacement stock number is set only when a replacement model exists. Otherwise
            // the request keeps its default value.
            if (model.ReplStockModel != null)
            {
                req.repl_stock_code_no = model.ReplStockModel.StockCodeNo;
            }
            req.repl_qty = model.repl_qty ?? 0;


            string error;
            // If the send fails, no callback will come, so the error is recorded and the pending
            // count is lowered here to keep Save's wait from running into its timeout.
            if (!opt.TradeLogic.AsyncSend(req, out error, req_OnModifyComposStockReceviedCallBack, 5 * 1000))
            {
                lock (modifyerr)
                {
                    modifyerr.Add("修改" + model.StockModel.StockCodeAndStockName + "时发包失败");
                }
                lock (_lock)
                {
                    count--;
                }
            }
        }



        /// <summary>
        /// 修改篮子成份股信息的回调
        /// </summary>
        /// <param name="req">指令</param>
        /// <param name="unpacker">数据包</param>
        private void req_OnModifyComposStockReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches the handler from the request. The reply is then counted as a success or an
            // error.
            req.OnReceviedCallBack -= req_OnModifyComposStockReceviedCallBack;
            if (req.IsSuccess)
            {
                lock (modifyerr)
                {
                    // The value added is the pending count at this moment. Save only uses how many
                    // entries the list holds.
                    modifysuccess.Add(count.ToString());
                }
                // BasketDC.Ins.Refresh is called after every successful modify, add or delete.
                BasketDC.Ins.Refresh();
            }
            else
            {
                lock (modifyerr)
                {
                    modifyerr.Add("修改时发生错误" + req.ErrorCode + " " + req.ErrorInfo);
                }
            }
            // The count is lowered on both success and failure, so Work can signal Save once every
            // reply has arrived.
            lock (_lock)
            {
                count--;
            }
        }

        /// <summary>
        /// 插入成份股
        /// </summary>
        /// <param name="model">成份股</param>
        /// <param name="basket_id">篮子编号</param>
        public void AddComposStock(ComposStockModel model, ulong basket_id)
        {
            // basket_id comes from the caller. Save passes the current basket's BasketId.
            Operator opt = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFunctdsecuL_1_21DTO(opt.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.basket_id = basket_id;
            // Without a StockModel, the exchange and stock number keep the request's defaults.
            if (model.StockModel != null)
            {
                req.exch_no = model.StockModel.Exchange_no;
                req.stock_code_no = model.StockModel.StockCodeNo;
            }
            req.compos_qty = model.compos_qty ?? 0;
            req.compos_ratio = model.compos_ratio ?? 0;
            if (model.ReplStockModel != null)
            {
                req.repl_stock_code_no = model.ReplStockModel.StockCodeNo;
            }
            req.repl_qty = model.repl_qty ?? 0;

            string error;
            // A failed send lowers the count and records an error, since no callback will follow.
            if (!opt.TradeLogic.AsyncSend(req, out error, req_OnAddComposStockReceviedCallBack, 5 * 1000))
            {
                lock (_lock)
                {
                    count--;
                }
                lock (adderr)
                {
                    adderr.Add("添加" + model.StockModel.StockCodeAndStockName + "发包失败");
                }
            }
        }

        /// <summary>
        /// 插入成份股信息的回调
        /// </summary>
        /// <param name="req">指令</param>
        /// <param name="unpacker">数据包</param>
        private void req_OnAddComposStockReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnAddComposStockReceviedCallBack;
            if (req.IsSuccess)
            {
                // The new row's row_id is taken from the first record of the reply and stored as
                // the success entry.
                var Removebasketfunctdsecu = TrdSecuPublic.GetFunctdsecuL_1_21Models(req, unpacker);
                lock (addsuccess)
                {
                    addsuccess.Add((Removebasketfunctdsecu[0].row_id).ToString());
                }
                BasketDC.Ins.Refresh();
            }
            else
            {
                string info = (req.ErrorCode + req.ErrorInfo);
                lock (adderr)
                {
                    adderr.Add(info);
                }
            }
            // Decremented in every outcome, matching the increment Save made before sending.
            lock (_lock)
            {
                count--;
            }
        }

        /// <summary>
        /// 删除 选中项对象
        /// </summary>
        /// <param name="obj"></param>
        private void Del(object obj)
        {
            // Nothing selected means only a notice is shown. The list and busy state are
            // untouched.
            if (SelectedItems.Count == 0)
            {
                Alert("请选择要删除的项!");
            }
            else
            {
                // Busy is shown around the confirmation. Declining leaves every row as it was.
                IsBusy = true;
                var res = this.Confirm("是否要删除!");
                if (res.Value)
                {
                    // The loop runs over a copy of the selection, so removing rows cannot disturb
                    // the enumeration if the grid's selection updates SelectedItems as rows go.
                    foreach (ComposStockModel item in SelectedItems.ToList())
                    {
                        // Rows not yet saved (add) are simply dropped. Saved rows are only marked
                        // delete and are removed on the server when Save runs.
                        if (item.editstyle == EditStyle.add)
                        {
                            ComposStockInfos.Remove(item);
                        }
                        else
                        {
                            item.editstyle = EditStyle.delete;
                        }
                    }
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// 删除成份股
        /// </summary>
        /// <param name="item">成份股</param>
        private void DelComposStock(ComposStockModel item)
        {
            // The delete request identifies the row by row_id, basket and stock number.
            Operator opt = OperatorManager.Instance.GetOperatorInfo();

            ReqFunctdsecuL_1_23DTO req = new ReqFunctdsecuL_1_23DTO(opt.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.row_id = item.row_id;
            req.basket_id = this._SelectedBasket.BasketId;
            req.stock_code_no = item.StockModel.StockCodeNo;

            string error;
            // A failed send records the security's code and name and lowers the pending count,
            // since no callback will follow.
            if (!opt.TradeLogic.AsyncSend(req, out error, req_OnDelComposStockReceviedCallBack, 5 * 1000))
            {
                lock (delerr)
                {
                    delerr.Add("删除[" + item.StockModel.StockCodeAndStockName + "]时发送失败!");
                }
                lock (_lock)
                {
                    count--;
                }
            }

        }

        /// <summary>
        /// 删除成份股成功返回后执行信息
        /// </summary>
        /// <param name="req">指令</param>
        /// <param name="unpacker">数据包</param>
        private void req_OnDelComposStockReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself. A successful delete refreshes BasketDC while holding
            // the success list's lock.
            req.OnReceviedCallBack -= req_OnDelComposStockReceviedCallBack;
            if (req.IsSuccess)
            {
                lock (delsuccess)
                {
                    delsuccess.Add(string.Format("删除成功!"));
                    BasketDC.Ins.Refresh();
                }
            }
            else
            {
                delerr.Add(string.Format("删除失败!ErrorCode={0},ErrorInfo={1}", req.ErrorCode, req.ErrorInfo));
            }
            // Decremented in every outcome, so Save's wait can end.
            lock (_lock)
            {
                count--;
            }
        }

        #region 导入

        private string _FileName;
        /// <summary>
        /// 当前导入的文件名
        /// </summary>
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                SetProperty(ref _FileName, value);
            }
        }

        /// <summary>
        /// 导入 选中项对象
        /// </summary>
        /// <param name="obj"></param>
        private void Import(object obj)
        {
            DoImport();
        }

        private void DoImport()
        {
            var fileName = "";

            // This function code keys the stored settings that import, export and template
            // download share. Its InitialDirectory remembers the last folder used.
            var funcCode = "ManagementOfBasketComposView";
            var configuratorTemplate = SetupTemplateHelper.Load(funcCode);
            configuratorTemplate.configtype = ConfigType.ModuleXmlText;
            // The file dialog starts on the desktop unless the stored folder still exists. Errors
            // while checking the folder are only logged.
            var directoryName1 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (configuratorTemplate != null)
            {
                try
                {
                    if (Directory.Exists(configuratorTemplate.InitialDirectory))
                    {
                        directoryName1 = configuratorTemplate.InitialDirectory;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Logger.Info(e.ToString());
                }
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Excel Files (*.xls,*.xlsm,*.xlsx)|*.xls;*xlsm;*xlsx";
            openFileDialog.InitialDirectory = directoryName1;
            openFileDialog.Multiselect = false;
            // Cancelling the dialog ends the import with no change.
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            fileName = openFileDialog.FileName;
            // A file name without an extension ends the import silently.
            if (string.IsNullOrEmpty(System.IO.Path.GetExtension(fileName)))
            {
                return;
            }
            FileName = fileName;
            using (var helper = new ExcelHelper(fileName))
            {
                try
                {
                    // The sheet named "Sheet1" is read into the dt field, which bindingDataTable
                    // reads next. A read error is shown and the import stops.
                    dt = helper.ExcelToDataTable("Sheet1", true);
                }
                catch (Exception e)
                {
                    AlertError(e.Message);
                    return;
                }

            }
            // When reading fails, the import stops after the alert.
            if (dt != null)
            {
                // The folder is remembered only after the sheet was read, and then the rows are
                // bound.
                configuratorTemplate.InitialDirectory = Path.GetDirectoryName(fileName);
                configuratorTemplate.configtype = ConfigType.ModuleXmlText;
                SetupTemplateHelper.Save(configuratorTemplate, funcCode);

                bindingDataTable();
            }
        }

        /// <summary>
        /// 对首行证券代码补0
        /// </summary>
        /// <param name="stockcode"></param>
        /// <param name="exchangeno"></param>
        /// <returns></returns>
        private string GetStockCodeForNo0(string stockcode, string exchangeno)
        {
            // 去除证券代码非纯数字
            stockcode = CalculateHelper.RemoveNotNumber(stockcode);
            // 深交所 总共6位
            if (string.IsNullOrWhiteSpace(exchangeno) || exchangeno == "sz" || exchangeno == "SZ")
            {
                // A blank market or "sz"/"SZ" pads the code to six digits, so "123" becomes
                // "000123". Other markets such as "sh" keep the code as cleaned.
                while (stockcode.Length < 6)
                {
                    stockcode = '0' + stockcode;
                }
            }
            // 深港通总共5位
            if (exchangeno == "hgt" || exchangeno == "HGT" || exchangeno == "sgt" || exchangeno == "SGT")
            {
                // "hgt"/"sgt" in either case pads the code to five digits, so "1" becomes "00001".
                // Longer codes are never cut.
                while (stockcode.Length < 5)
                {
                    stockcode = '0' + stockcode;
                }
            }
            return stockcode;
        }

        /// <summary>
        /// 对数据进行绑定
        /// </summary>
        private void bindingDataTable()
        {
            // Duplicates found by an earlier import are discarded.
            if (ComposStockInfos_exist != null)
                ComposStockInfos_exist.Clear();
            else
                ComposStockInfos_exist = new ObservableCollection<ComposStockModel>();
            // cnt counts rows added as new plus duplicates accepted for replacement. It drives the
            // final success message.
            int cnt = 0;

            if (dt != null)
            {
                List<string> noexitStock = new List<string>();
                List<string> noSuccessStock = new List<string>();
                // Rows with a blank "证券代码" are skipped. The counter is never reset, so the tenth
                // blank row anywhere in the sheet stops the whole read.
                int notcontainer = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        if (string.IsNullOrWhiteSpace(dt.Rows[i]["证券代码"].ToString()))
                        {
                            notcontainer++;
                            if (notcontainer >= 10)
                                break;
                            else
                                continue;
                        }

                        ComposStockModel singal = new ComposStockModel();
                        // The code is padded according to "市场" before lookup, so "1" with market
                        // "hgt" is looked up as "00001".
                        var stockcode = GetStockCodeForNo0(dt.Rows[i]["证券代码"].ToString(), dt.Rows[i]["市场"].ToString());
                        string exchangeno = dt.Rows[i]["市场"].ToString();
                        StockCodeInfo stockInfo = null;
                        // The market text chooses an exchange number: sh 1, sz 2, hgt 3, sgt 4,
                        // bjs 6, each in lower or upper case. Any other value, including blank,
                        // looks up the code alone with GetTradeStockCodeByCode.
                        if (exchangeno == "sh" || exchangeno == "SH")
                        {
                            stockInfo = DataToNoMap.Instance.GetStockCodeByStr(1, stockcode);  //获取标准股票信息
                        }
                        else if (exchangeno == "sz" || exchangeno == "SZ")
                        {
                            stockInfo = DataToNoMap.Instance.GetStockCodeByStr(2, stockcode);  //获取标准股票信息
                        }
                        else if (exchangeno == "hgt" || exchangeno == "HGT")
                        {
                            stockInfo = DataToNoMap.Instance.GetStockCodeByStr(3, stockcode);  //获取标准股票信息
                        }
                        else if (exchangeno == "sgt" || exchangeno == "SGT")
                        {
                            stockInfo = DataToNoMap.Instance.GetStockCodeByStr(4, stockcode);  //获取标准股票信息
                        }
                        else if (exchangeno == "bjs" || exchangeno == "BJS")
                        {
                            stockInfo = DataToNoMap.Instance.GetStockCodeByStr(6, stockcode);  //获取标准股票信息
                        }
                        else
                        {
                            stockInfo = DataToNoMap.Instance.GetTradeStockCodeByCode(stockcode);  //获取标准股票信息
                        }

                        if (stockInfo != null)
                        {
                            // A security that CheckStock rejects is listed in noSuccessStock and
                            // the row is skipped.
                            if (CheckStock(stockInfo))
                            {
                                singal.StockModel = stockInfo;
                            }
                            else
                            {
                                noSuccessStock.Add(stockInfo.ToString());
                                continue;
                            }
                        }
                        else
                        {
                            // An unknown code is reported as its padded form and the row is
                            // skipped.
                            noexitStock.Add(GetStockCodeForNo0(dt.Rows[i]["证券代码"].ToString(), dt.Rows[i]["市场"].ToString()));
                            continue;
                        }

                        double qty;
                        // Both quantity and weight are read whatever the basket type. A cell that
                        // does not parse gives 0.
                        if (!double.TryParse(dt.Rows[i]["成份数量"].ToString(), out qty))
                        {
                            qty = 0;
                        }
                        singal.compos_qty = qty;

                        double ratio;
                        if (!double.TryParse(dt.Rows[i]["权重"].ToString(), out ratio))
                        {
                            ratio = 0;
                        }
                        singal.compos_ratio = ratio;

                        // The replacement code is padded with its own market column. The block
                        // below runs only when the padded code is non-blank.
                        var steadstockcode = GetStockCodeForNo0(dt.Rows[i]["替代证券代码"].ToString(), dt.Rows[i]["替代证券市场"].ToString());
                        string steadexchangeno = dt.Rows[i]["替代证券市场"].ToString();
                        if (!string.IsNullOrWhiteSpace(steadstockcode))
                        {
                            StockCodeInfo stockInfoSteadStock = null;
                            if (steadexchangeno == "sh" || steadexchangeno == "SH")
                            {
                                stockInfoSteadStock = DataToNoMap.Instance.GetStockCodeByStr(1, steadstockcode);  //获取标准股票信息
                            }
                            else if (steadexchangeno == "sz" || steadexchangeno == "SZ")
                            {
                                stockInfoSteadStock = DataToNoMap.Instance.GetStockCodeByStr(2, steadstockcode);  //获取标准股票信息
                            }
                            else if (steadexchangeno == "hgt" || steadexchangeno == "HGT")
                            {
                                stockInfoSteadStock = DataToNoMap.Instance.GetStockCodeByStr(3, steadstockcode);  //获取标准股票信息
                            }
                            else if (steadexchangeno == "sgt" || steadexchangeno == "SGT")
                            {
                                stockInfoSteadStock = DataToNoMap.Instance.GetStockCodeByStr(4, steadstockcode);  //获取标准股票信息
                            }
                            else if (steadexchangeno == "bjs" || steadexchangeno == "BJS")
                            {
                                stockInfoSteadStock = DataToNoMap.Instance.GetStockCodeByStr(6, steadstockcode);  //获取标准股票信息
                            }
                            else
                            {
                                // This fallback uses GetStockCodeByCode, unlike the main code's
                                // fallback, GetTradeStockCodeByCode.
                                stockInfoSteadStock = DataToNoMap.Instance.GetStockCodeByCode(steadstockcode);  //获取标准股票信息
                            }
                            // An unresolved replacement leaves ReplStockModel unset, but the
                            // replacement quantity is still read.
                            if (stockInfoSteadStock != null)
                            {
                                singal.ReplStockModel = new TotalStockCodeInfo(stockInfoSteadStock);
                                singal.Repl_Exch_No = stockInfoSteadStock.Exchange_no;
                            }

                            double steadRate;
                            if (!double.TryParse(dt.Rows[i]["替代数量"].ToString(), out steadRate))
                            {
                                steadRate = 0;
                            }
                            singal.repl_qty = steadRate;
                        }
                        // Imported rows are marked add, so Save sends them as new members unless
                        // they are later turned into updates.
                        singal.editstyle = EditStyle.add;

                        // Rows that the comparer treats as already listed are held back for the
                        // replacement prompt instead of being appended.
                        if (this.ComposStockInfos.Contains(singal, new ComposStockModelComparer()))
                        {
                            ComposStockInfos_exist.Add(singal);
                        }
                        else
                        {
                            ComposStockInfos.Add(singal);
                            cnt++;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception aborts the import after an error message. Rows already
                        // appended stay in the list, and no summary or duplicate prompt is shown.
                        AlertError(e.ToString() + "\n导入中断!");
                        return;
                    }
                }

                // Missing codes are joined with "、", the last one with "，", and a newline follows
                // every fifth. A to F give "A、B、C、D、E、\nF，不存在!\n".
                string tips = "";
                if (noexitStock.Count > 0)
                {
                    int even = 0;
                    foreach (var item in noexitStock)
                    {
                        even++;
                        if (even == noexitStock.Count)
                        {
                            tips = tips + item + "，";
                        }
                        else
                        {
                            tips = tips + item + "、";
                        }
                        if (even % 5 == 0)
                        {
                            tips = tips + "\n";
                        }
                    }
                    tips.Substring(0, tips.Length - 1);

                    tips += "不存在!\n";
                }
                // Rejected securities are joined the same way, except that the last has no
                // separator. "\n不在篮子交易的范畴!" is then appended.
                if (noSuccessStock.Count > 0)
                {
                    int even2 = 0;
                    foreach (var item in noSuccessStock)
                    {
                        even2++;
                        if (even2 == noSuccessStock.Count)
                        {
                            tips = tips + item + "";
                        }
                        else
                        {
                            tips = tips + item + "、";
                        }
                        if (even2 % 5 == 0)
                        {
                            tips = tips + "\n";
                        }
                    }
                    tips += "\n不在篮子交易的范畴!";
                }
                if (tips != "")
                {
                    Alert(tips);
                }

                // Duplicates are listed five per line, and the user confirms once for all of them.
                // Declining leaves the existing rows and adds none of the duplicates.
                if (ComposStockInfos_exist.Count > 0)
                {
                    string even3 = "以下证券重复：\n";
                    int even4 = 0;
                    foreach (var item in ComposStockInfos_exist)
                    {
                        even4++;
                        if (even4 == ComposStockInfos_exist.Count)
                        {
                            even3 = even3 + item.ToString();
                        }
                        else
                        {
                            even3 = even3 + item.ToString() + "、";
                        }
                        if (even4 % 5 == 0)
                        {
                            even3 = even3 + "\n";
                        }
                    }
                    even3.Substring(0, even3.Length - 1);
                    even3 += "\n是否替换原来的代码!";
                    var res = this.Confirm(even3);

                    if (res == true)
                    {
                        foreach (var item in ComposStockInfos_exist)
                        {
                            // Matching here uses StockCodeNo; a replaced row that is already saved
                            // passes its row_id on and the new row is sent as an update.
                            var existing = this.ComposStockInfos.FirstOrDefault(o => o.StockModel.StockCodeNo == item.StockModel.StockCodeNo);
                            if (existing != null && existing.editstyle != EditStyle.add)
                            {
                                item.row_id = existing.row_id;
                                item.editstyle = EditStyle.update;
                            }
                            // If no row has the same StockCodeNo, existing is null, the remove
                            // does nothing, and the duplicate is simply appended.
                            this.ComposStockInfos.Remove(existing);
                            this.ComposStockInfos.Add(item);
                            cnt++;
                        }
                    }
                }
                // Imported rows are only marked add (or update) in the list; nothing is sent until
                // Save.
                if (cnt > 0)
                {
                    // No success message is shown when nothing was added or replaced.
                    AlertSucceed("成功导入 " + cnt + " 个证券，请点保存按钮进行确认。");
                }

            }
        }

        /// <summary>
        /// 检查证券是否可添加到篮子里面
        /// </summary>
        /// <param name="stock"></param>
        /// <returns></returns>
        private bool CheckStock(StockCodeInfo stock)
        {
            // StockType values 26 to 28, 2 and 81 are refused. For example, 27 returns false and 1
            // returns true. Both Add and import use this check.
            if ((stock.StockType >= 26 && stock.StockType <= 28) ||
                stock.StockType == 2 || stock.StockType == 81)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 导出
        /// <summary>
        /// 导出 选中项对象
        /// </summary>
        /// <param name="obj"></param>
        private void Export(object obj)
        {
            // The folder logic matches DoImport. The default file name is the basket name with
            // characters not allowed in Windows file names removed.
            SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();

            var funcCode = "ManagementOfBasketComposView";
            var configuratorTemplate = SetupTemplateHelper.Load(funcCode);
            configuratorTemplate.configtype = ConfigType.ModuleXmlText;
            var directoryName1 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (configuratorTemplate != null)
            {
                try
                {
                    if (Directory.Exists(configuratorTemplate.InitialDirectory))
                    {
                        directoryName1 = configuratorTemplate.InitialDirectory;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Logger.Info(e.ToString());
                }
            }
            sfd.InitialDirectory = directoryName1;
            sfd.DefaultExt = "xls";

            string fileName = "";
            if (this.SelectedBasket != null)
            {
                // The characters \ / : * ? " < > | are stripped, so "A/B:C" becomes "ABC". Without
                // a basket the name is empty.
                fileName = Regex.Replace(this.SelectedBasket.BasketName, @"[\\/:\*\?""<>\|]", "");
            }
            sfd.FileName = sfd.InitialDirectory + "\\" + fileName + ".xls";
            // The filter formats to "Excel files (*.xls)|*.xls".
            sfd.Filter = string.Format("{1} files (*.{0})|*.{0}", "xls", "Excel");
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                // Every row in ComposStockInfos is exported, including rows marked for deletion
                // and unsaved additions.
                this.SaveExcel(this.ComposStockInfos, sfd.FileName, "Sheet1", true, sfd);
                // The chosen folder is remembered once the dialog is confirmed, whatever happened
                // while writing.
                configuratorTemplate.InitialDirectory = Path.GetDirectoryName(sfd.FileName);
                configuratorTemplate.configtype = ConfigType.ModuleXmlText;
                SetupTemplateHelper.Save(configuratorTemplate, funcCode);
            }
        }

        private void SaveExcel(ObservableCollection<ComposStockModel> composList, string fileName, string sheetName, bool isColumnWritten, SaveFileDialog dialog)
        {
            // The extension is the text after the last dot. Only exactly "xls" or "xlsx" is
            // written; any other extension does nothing.
            var type = dialog.FileName.Split('.')[dialog.FileName.Split('.').Length - 1];
            if (type == "xls" || type == "xlsx")
            {
                using (var helper = new ExcelHelper(dialog.FileName))
                {
                    List<string> columnNameList = new List<string>();
                    // The table is built before the old file is deleted. A failed delete is shown,
                    // and the write is still attempted.
                    var ExportDt = GetGridDataTable(composList, ref columnNameList);
                    try
                    {
                        if (File.Exists(dialog.FileName))
                            File.Delete(dialog.FileName);
                    }
                    catch (Exception e)
                    {
                        Alert(e.Message);
                    }
                    // The table is written to a sheet named "Sheet1" with columnNameList as the
                    // header row.
                    helper.DataTableToExcel(ExportDt, "Sheet1", columnNameList);
                    try
                    {
                        // After writing, the user may open the file, which is started by its path
                        // through the shell.
                        var Currentres = this.Confirm("保存成功!地址为：" + fileName + "\n 是否要打开?");
                        if (Currentres == true)
                        {
                            Process.Start(fileName);
                        }
                    }
                    catch (Exception e)
                    {
                        // An error whose text contains "正由另一进程使用" gets the retry prompt. Any other
                        // error is shown as it is.
                        if (e.ToString().Contains("正由另一进程使用"))
                        {
                            var res = this.Retry(e.Message + " 请关闭打开文件后重试。", "文件处于打开状态");
                            if (res.Value)
                            {

                            }
                        }
                        else
                        {
                            AlertError(e.Message);
                        }
                    }
                }
            }
        }

        public DataTable GetGridDataTable(ObservableCollection<ComposStockModel> composList, ref List<string> columnNameList)
        {
            // The seven columns are unnamed. Their header names go into columnNameList in the same
            // order and match the names bindingDataTable reads, so an exported file can be
            // imported again.
            DataTable dt = new DataTable();
            DataColumn column = null;
            //第1列
            column = new DataColumn();
            columnNameList.Add("证券代码");
            dt.Columns.Add(column);
            //第2列
            column = new DataColumn();
            columnNameList.Add("市场");
            dt.Columns.Add(column);
            //第3列
            column = new DataColumn();
            columnNameList.Add("成份数量");
            dt.Columns.Add(column);
            //第4列
            column = new DataColumn();
            columnNameList.Add("权重");
            dt.Columns.Add(column);
            //第5列
            column = new DataColumn();
            columnNameList.Add("替代证券代码");
            dt.Columns.Add(column);
            //第6列
            column = new DataColumn();
            columnNameList.Add("替代证券市场");
            dt.Columns.Add(column);
            //第7列
            column = new DataColumn();
            columnNameList.Add("替代数量");
            dt.Columns.Add(column);


            if (composList != null && composList.Count() != 0)
            {
                foreach (var item in composList)
                {
                    var dr = dt.NewRow();
                    // StockModel is dereferenced for every row when its code is written.
                    dr[0] = item.StockModel.StockCode;
                    string changstr1 = "";
                    // Exchange numbers map back to market text: 1 sh, 2 sz, 3 hgt, 4 sgt, 6 bjs.
                    // Any other number gives an empty cell, which an import resolves by code
                    // alone.
                    if (item.Exch_No == 3 || item.Exch_No == 4)
                    {
                        changstr1 = item.Exch_No == 3 ? "hgt" : "sgt";
                    }
                    else if (item.Exch_No == 1 || item.Exch_No == 2)
                    {
                        changstr1 = item.Exch_No == 1 ? "sh" : "sz";
                    }
                    else if (item.Exch_No == 6)
                    {
                        changstr1 = "bjs";
                    }
                    dr[1] = changstr1;
                    // A null quantity or ratio is written as 0.
                    dr[2] = item.compos_qty ?? 0;
                    dr[3] = item.compos_ratio ?? 0;
                    // A row without a replacement model leaves the replacement code cell empty.
                    if (item.ReplStockModel != null)
                    {
                        dr[4] = item.ReplStockModel.StockCode;
                    }
                    string changstr2 = "";
                    // The replacement market uses the same number-to-text mapping as the main
                    // market.
                    if (item.Repl_Exch_No == 3 || item.Repl_Exch_No == 4)
                    {
                        changstr2 = item.Repl_Exch_No == 3 ? "hgt" : "sgt";
                    }
                    else if (item.Repl_Exch_No == 1 || item.Repl_Exch_No == 2)
                    {
                        changstr2 = item.Repl_Exch_No == 1 ? "sh" : "sz";
                    }
                    else if (item.Repl_Exch_No == 6)
                    {
                        changstr2 = "bjs";
                    }
                    dr[5] = changstr2;
                    dr[6] = item.repl_qty ?? 0;
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        private void WriteToFile(string fileName, IWorkbook workbook)
        {
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                {
                    workbook.Write(fs);
                    fs.Close();
                    fs.Dispose();
                }
                workbook.Close();
                workbook = null;
                var res = this.Confirm("保存成功!地址为：" + fileName + "\n 是否要打开?");
                if (res == true)
                {
                    Process.Start(fileName);
                }
            }
            catch (Exception e)
            {
                if (e.ToString().Contains("正由另一进程使用"))
                {
                    var res = this.Retry(e.Message + " 请关闭打开文件后重试。", "文件处于打开状态");
                    if (res.Value)
                    {
                        WriteToFile(fileName, workbook);
                    }
                }
                else
                {
                    workbook.Close();
                    workbook = null;
                    AlertError(e.Message);
                }
            }
        }


        #endregion

        #endregion

        #endregion

        #region 导入按钮 导入模板的点击事件

        /// <summary>
        /// The command is created on first read and then reused.
        /// </summary>
        private ICommand _LoadExcelTemplateCommand;
        /// <summary>
        /// Holds the sample rows written by the template download. It is rebuilt on each click.
        /// </summary>
        ObservableCollection<ComposStockModel> composTemp = new ObservableCollection<ComposStockModel>();
        /// <summary>
        /// The sheet read by the last import. bindingDataTable binds from it.
        /// </summary>
        DataTable dt;
        public ICommand LoadExcelTemplateCommand
        {
            get
            {
                if (_LoadExcelTemplateCommand == null)
                    _LoadExcelTemplateCommand = new DelegateCommand(DoLoadExcelTemplateCommand);
                return _LoadExcelTemplateCommand;
            }
        }

        /// <summary>
        /// 下载模板按钮的点击事件
        /// </summary>
        private void DoLoadExcelTemplateCommand()
        {
            // Five sample rows are built, using market numbers 1, 3, 4 and 6 ("sh", "hgt", "sgt",
            // "bjs") across the main and replacement columns, each with sample amounts.
            composTemp = new ObservableCollection<ComposStockModel>();
            ComposStockModel composStock = new ComposStockModel();
            composStock.StockModel.StockCode = "00001";
            composStock.Exch_No = 3;
            composStock.compos_qty = 6000;
            composStock.compos_ratio = 10.05;
            composStock.ReplStockModel.StockCode = "00002";
            composStock.Repl_Exch_No = 4;
            composStock.repl_qty = 1000;
            composTemp.Add(composStock);

            composStock = new ComposStockModel();
            composStock.StockModel.StockCode = "600600";
            composStock.Exch_No = 1;
            composStock.compos_qty = 6000;
            composStock.compos_ratio = 10.05;
            composStock.ReplStockModel.StockCode = "600601";
            composStock.Repl_Exch_No = 1;
            composStock.repl_qty = 1000;
            composTemp.Add(composStock);

            composStock = new ComposStockModel();
            composStock.StockModel.StockCode = "600000";
            composStock.Exch_No = 1;
            composStock.compos_qty = 6000;
            composStock.compos_ratio = 10.05;
            composStock.ReplStockModel.StockCode = "430047";
            composStock.Repl_Exch_No = 6;
            composStock.repl_qty = 1000;
            composTemp.Add(composStock);

            composStock = new ComposStockModel();
            composStock.StockModel.StockCode = "600570";
            composStock.Exch_No = 1;
            composStock.compos_qty = 6000;
            composStock.compos_ratio = 10.05;
            composStock.ReplStockModel.StockCode = "00006";
            composStock.Repl_Exch_No = 3;
            composStock.repl_qty = 6000;
            composTemp.Add(composStock);

            composStock = new ComposStockModel();
            composStock.StockModel.StockCode = "00101";
            composStock.Exch_No = 4;
            composStock.compos_qty = 6000;
            composStock.compos_ratio = 10.05;
            composStock.ReplStockModel.StockCode = "430047";
            composStock.Repl_Exch_No = 6;
            composStock.repl_qty = 1000;
            composTemp.Add(composStock);

            // The folder logic matches Export. The suggested name is the cleaned basket name
            // followed by "模板.xls".
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();

            var funcCode = "ManagementOfBasketComposView";
            var configuratorTemplate = SetupTemplateHelper.Load(funcCode);
            configuratorTemplate.configtype = ConfigType.ModuleXmlText;
            var directoryName1 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (configuratorTemplate != null)
            {
                try
                {
                    if (Directory.Exists(configuratorTemplate.InitialDirectory))
                    {
                        directoryName1 = configuratorTemplate.InitialDirectory;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Logger.Info(e.ToString());
                }
            }
            sfd.InitialDirectory = directoryName1;
            sfd.DefaultExt = "xls";

            string fileName = "";
            if (this.SelectedBasket != null)
            {
                fileName = Regex.Replace(this.SelectedBasket.BasketName, @"[\\/:\*\?""<>\|]", "");
            }
            sfd.FileName = sfd.InitialDirectory + "\\" + fileName + "模板.xls";
            sfd.Filter = string.Format("{1} files (*.{0})|*.{0}", "xls", "Excel");

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                // The samples go through the same SaveExcel path as a real export, so the template
                // has the same header row an import expects.
                this.SaveExcel(this.composTemp, sfd.FileName, "Sheet1", true, sfd);
                configuratorTemplate.InitialDirectory = Path.GetDirectoryName(sfd.FileName);
                configuratorTemplate.configtype = ConfigType.ModuleXmlText;
                SetupTemplateHelper.Save(configuratorTemplate, funcCode);
            }
        }

        #endregion

        #region 公共代码

        ////////////////////////////////////////////////////////////////////////
        /// 可用性判断方法
        ////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// 清空按钮是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanClean(object arg)
        {
            return true;
        }



        /// <summary>
        /// 刷新按钮是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanRefresh(object arg)
        {
            // Refresh needs a selected basket, because GetComposInfos reads its BasketId.
            return (_SelectedBasket != null);
        }

        /// <summary>
        /// 保存按钮是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanSave(object arg)
        {
            // Always enabled. Save itself reports when there is nothing to send.
            return true;
        }

        //判断是否需要Save
        private bool NeedSave()
        {
            // Any row whose editstyle is not idle counts as an unsaved change. Without a basket
            // the answer is false.
            if (this.SelectedBasket != null && ComposStockInfos != null)
            {
                foreach (var item in ComposStockInfos)
                {
                    if (item.editstyle != EditStyle.idle)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 删除按钮是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanDel(object arg)
        {
            // The SelectedItems getter creates the collection on demand, so this check passes. Del
            // itself handles an empty selection.
            if (SelectedItems == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 插入股票是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanAdd(object arg)
        {
            return true;
        }

        /// <summary>
        /// 导入按钮是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanImport(object arg)
        {
            // Import and Export both need a selected basket.
            return (_SelectedBasket != null);
        }

        /// <summary>
        /// 导出是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanExport(object arg)
        {
            return (_SelectedBasket != null);

        }

        /// <summary>
        /// 控制删除选中证券的命令是否可用
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanClearSelection(object arg)
        {
            // The clear button's command is enabled only while a security is chosen.
            return (SelectedStockInfo != null);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Called after any property change, including IsBusy and the selection fields, so
            // every command's CanExecute is evaluated again.
            CleanCommand.RaiseCanExecuteChanged();
            RefreshCommand.RaiseCanExecuteChanged();
            DelCommand.RaiseCanExecuteChanged();
            SaveCommand.RaiseCanExecuteChanged();
            AddCommand.RaiseCanExecuteChanged();
            ImportCommand.RaiseCanExecuteChanged();
            ExportCommand.RaiseCanExecuteChanged();
            ClearSelectionCommand.RaiseCanExecuteChanged();

        }
        #endregion


        /// <summary>
        /// 篮子编制标识
        /// </summary>
        private string _WeightType = "成份数量";
        /// <summary>
        /// 篮子编制标识
        /// </summary>
        public string WeightType
        {
            // SetSelectedBasket sets this column label from the basket's WeightType.
            get
            {
                return _WeightType;
            }
            set
            {
                SetProperty(ref _WeightType, value);
            }
        }

        /// <summary>
        /// Holds either a quantity or a ratio, depending on the basket type. Add reads it, and
        /// Clean resets it to 0.
        /// </summary>
        private double? _Compos_qty_OR_Compos_ratio = 0;
        /// <summary>
        /// 成份数量或权重比例
        /// </summary>
        public double? Compos_qty_OR_Compos_ratio
        {
            get
            {
                return _Compos_qty_OR_Compos_ratio;
            }
            set
            {
                // A null is stored as 0, so Add can read Value without a null check.
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref _Compos_qty_OR_Compos_ratio, value);
            }
        }

        /// <summary>
        /// The spinner step. It starts at 1 and is changed by the SelectedStockInfo setter.
        /// </summary>
        private decimal _DataSmallChange = decimal.One;
        /// <summary>
        /// 每次点击时的数据变化
        /// </summary>
        public decimal DataSmallChange
        {
            get
            {
                return _DataSmallChange;
            }
            set
            {
                SetProperty(ref _DataSmallChange, value);
            }
        }

        /// <summary>
        /// The number of decimals shown. It starts at 0 and becomes 0 or 2 when a security is
        /// chosen.
        /// </summary>
        private decimal _DataNumberDecimalDigits;
        /// <summary>
        /// 小数位数
        /// </summary>
        public decimal DataNumberDecimalDigits
        {
            get
            {
                return _DataNumberDecimalDigits;
            }
            set
            {
                SetProperty(ref _DataNumberDecimalDigits, value);
            }
        }

    }
}
