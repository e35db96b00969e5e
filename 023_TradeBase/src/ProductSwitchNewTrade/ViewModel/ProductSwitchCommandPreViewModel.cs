/*
 * Builds and sends product switch commands from a window's view model. One constructor turns buy
 * and sell lists into a pending tree, UnDealInfos, with product roots at level 1 and stock nodes
 * at level 3. The other rebuilds that tree from the selected batch summaries. CalcCommand runs the
 * model's distribution over the selected roots into DealInfos, a three-level tree. DoCommand turns
 * either DealInfos or UnDealInfos into trade requests and sends them one by one. It counts replies
 * in shared counters, prunes sent nodes and closes the window once nothing is left. Several
 * setters also copy the chosen value into the ProductSwitchParamNewCenter singleton.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Command;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Util;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.Model;
using Telerik.Windows.Controls;

using InputMode = Telerik.Windows.Controls.InputMode;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.ProductSwitchNewTrade.ViewModel
{
    /// <summary>
    /// Inherits SetProperty change notification and the Dispatcher from the base view model. The
    /// Dispatcher's BeginInvoke handles the results of asynchronous sends.
    /// </summary>
    public class ProductSwitchCommandPreViewModel : WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// Filled only by the buy/sell constructor, which reads only IsAddFreeMargin from it; the
        /// resume constructor leaves it null.
        /// </summary>
        private ProductSwitchNewParam param;

        /// <summary>
        /// Header check state for DealInfos; AllDealInfoSelect pushes it to every distributed root,
        /// and it starts as true.
        /// </summary>
        private bool isAllSelected = true;
        private bool isAllDistribute = false;
        private ObservableCollection<ProductSwitchDistributeModel> unDealInfos;
        /// <summary>
        /// Set to DateTimePicker by both constructors, so the end-date editor takes a date and a
        /// time.
        /// </summary>
        private InputMode timeInputMode;
        private ObservableCollection<ProductSwitchDistributeModel> dealInfos;

        private OrderQtyTypeInfo _allotTypeInfo;
        private OperatorInfoModel _operatorInfo;
        private bool isEnableDate;
        private DateTime commandEndDate;

        private bool isShowFreeMargin;
        private bool freeMarginFirst;
        private bool availableFirst;
        private bool isShowDealInfo;
        /// <summary>
        /// Derived from IsShowDealInfo: 1 when the distributed list is shown, 2 when it is not.
        /// </summary>
        private int unDealInfoSpan;
        

        private ICommand _calcCommand;
        private ICommand _doCommand;
        /// <summary>
        /// Number of requests built in the current DoOk pass; the send callbacks compare the
        /// success and failure counts against it to decide which message to show.
        /// </summary>
        private int totalCommandCount;
        /// <summary>
        /// Incremented by the send callbacks and reset to zero with FaildCount in DoOk before any
        /// request goes out.
        /// </summary>
        private int SucessCount;
        private int FaildCount;
        

        /// <summary>
        /// Does the distribution, builds the request lists and supplies the operator lists used by
        /// the two pickers.
        /// </summary>
        private ProductSwitchNewModel Model = new ProductSwitchNewModel();

        public ObservableCollection<ProductSwitchNewListModel> SwitchDistributeCommands = new ObservableCollection<ProductSwitchNewListModel>();
        /// <summary>
        /// Both constructors leave these empty or replace them; only the buy/sell constructor
        /// assigns them, before InitUnDealInfo reads them.
        /// </summary>
        public ObservableCollection<ProductSwitchNewListModel> BuyList = new ObservableCollection<ProductSwitchNewListModel>();
        public ObservableCollection<ProductSwitchNewListModel> SellList = new ObservableCollection<ProductSwitchNewListModel>();

        private ObservableCollection<OrderQtyTypeInfo> _allotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();

        //新增根据配置显示或隐藏指令执行人功能
        private Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader == true ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// Stays collapsed unless the constructor picks the internal distribution mode, where this
        /// picker replaces the executor picker.
        /// </summary>
        private Visibility isDispOperatorVisiable = Visibility.Collapsed;
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();
        private ObservableCollection<OperatorInfoModel> dispOperatorInfos = new ObservableCollection<OperatorInfoModel>();
        private OperatorInfoModel dispOperatorInfo;
        /// <summary>
        /// True only in the internal mode, where commands are dispatched straight from UnDealInfos.
        /// </summary>
        private bool showCommandDisptor = false;

        /// <summary>
        /// The order matters here: BuyList and SellList and a new UnDealInfos must exist before
        /// InitUnDealInfo. OperatorInfosInit then reads the product numbers from the finished tree.
        /// </summary>
        public ProductSwitchCommandPreViewModel(ObservableCollection<ProductSwitchNewListModel> buyList, ObservableCollection<ProductSwitchNewListModel> sellList)
        {
            this.IsAllDistribute = false;
            this.IsEnableDate = true;
            // Read before IsShowFreeMargin is computed below, since that test uses
            // param.IsAddFreeMargin.
            param = ProductSwitchParamNewCenter.GetInstance().GetParam();
            FreeMarginFirst = true;
            this.BuyList = buyList;
            this.SellList = sellList;
            // InitDate is read as yyyyMMdd digits: characters 1-4 give the year, 5-6 the month and
            // 7-8 the day. The end time is fixed at 16:00:00. Fewer than eight digits makes
            // Substring throw.
            string dt = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
            // Going through the property setter also stores the date in the parameter center.
            CommandEndDate = new DateTime(int.Parse(dt.Substring(0, 4)),
                int.Parse(dt.Substring(4, 2)),
                int.Parse(dt.Substring(6, 2)),
                16,
                0,
                0);

            UnDealInfos = new ObservableCollection<ProductSwitchDistributeModel>();
            // Any value other than 1, including a value the config sets on purpose, selects the
            // internal branch below; an absent key gives 1.
            int disType = ConfigCenter.Instance.GetConfigInt(WELVAVEX.Client.DataCenter.ConfigType.SwitchCommon, "command_distribute_way", 1);
            InitUnDealInfo();

            // Mode 1 shows distributed rows separately and sends from DealInfos; the else branch
            // sends from UnDealInfos with per-product dispatchers.
            if (disType == 1)
            {
                IsShowDealInfo = true;//外置显示
                ShowCommandDisptor = false;
            }
            else
            {
                IsShowDealInfo = false;//内置显示
                ShowCommandDisptor = true;
                // In internal mode the executor picker is hidden and the dispatcher picker is
                // shown in its place.
                IsOperatorVisiable = Visibility.Collapsed;
                IsDispOperatorVisiable = Visibility.Visible;

            }

            
            //如果配置了调仓入账，且外置显示则显示
            IsShowFreeMargin = param.IsAddFreeMargin && IsShowDealInfo? true : false;
            // Passing false builds the executor list from the model for the loaded products, not
            // just the signed-in operator.
            OperatorInfosInit(false);
            // Also picks the first allotment type, which the AllotTypeInfo setter stores in the
            // parameter center.
            AllotTypeInfosInit();

            TimeInputMode = InputMode.DateTimePicker;
        }
        /// <summary>
        /// Rebuilds the window for command batches already in progress. Distribution always shows
        /// separately here, and the end date is locked to the value stored on the commands.
        /// </summary>
        public ProductSwitchCommandPreViewModel(ObservableCollection<StockCommandSumInfo> SelectInfoList, bool ShowOnlyOperator = false)
        {
            //屏蔽按钮执行后，处理进行中的调仓指令
            this.IsAllDistribute = true;
            //都在外面显示
            IsShowDealInfo = true;
            // Setting IsShowDealInfo above already set UnDealInfoSpan to 1; the dispatcher picker
            // stays hidden in this mode.
            ShowCommandDisptor = false;
            this.IsEnableDate = false;

            UnDealInfos = new ObservableCollection<ProductSwitchDistributeModel>();
            // UnDealInfos must be created first, since this fills it. It also sets
            // IsShowFreeMargin and CommandEndDate from each summary, so the last summary in the
            // list wins.
            InitUnStockCommandSumInfo(SelectInfoList);
            // Setting this also sets AvailableFirst to false and stores the choice in the
            // parameter center.
            FreeMarginFirst = true;

            AllotTypeInfosInit();
            // With ShowOnlyOperator true, the executor list holds only the signed-in operator; the
            // dispatcher list is built from the model either way.
            OperatorInfosInit(ShowOnlyOperator);

            TimeInputMode = InputMode.DateTimePicker;
        }

        #region 属性
        private bool isListAllSelected;
        /// <summary>
        /// Header check state for UnDealInfos; SelectListCommand applies it to every root and
        /// ListNode_SelectChangedHandler keeps it in step with the roots.
        /// </summary>
        public bool IsListAllSelected
        {
            get
            {
                return isListAllSelected;
            }
            set
            {
                this.SetProperty(ref this.isListAllSelected, value, () => this.IsListAllSelected);
            }
        }


        public bool IsAllDistribute
        {
            get
            {
                return isAllDistribute;
            }
            set
            {
                this.SetProperty(ref this.isAllDistribute, value, () => this.IsAllDistribute);
            }
        }
        public bool IsAllSelected
        {
            get
            {
                return isAllSelected;
            }
            set
            {
                this.SetProperty(ref this.isAllSelected, value, () => this.IsAllSelected);
            }
        }

        public ObservableCollection<ProductSwitchDistributeModel> UnDealInfos
        {
            get
            {
                return unDealInfos;
            }
            set
            {
                this.SetProperty(ref this.unDealInfos, value, () => this.UnDealInfos);
            }
        }
        public InputMode TimeInputMode
        {
            get
            {
                return timeInputMode;
            }
            set
            {
                this.SetProperty(ref this.timeInputMode, value, () => this.TimeInputMode);
            }
        }
        public ObservableCollection<ProductSwitchDistributeModel> DealInfos
        {
            get
            {
                return dealInfos;
            }
            set
            {
                this.SetProperty(ref this.dealInfos, value, () => this.DealInfos);
            }
        }
        /// <summary>
        /// SetProperty's result is passed on so the parameter center is updated only when the
        /// selection really changes.
        /// </summary>
        public OrderQtyTypeInfo AllotTypeInfo
        {
            get
            {
                return _allotTypeInfo;
            }
            set
            {
                var r = this.SetProperty(ref this._allotTypeInfo, value, () => this.AllotTypeInfo);
                OnAllotTypeInfoChanged(r, value);
            }
        }
        public ObservableCollection<OrderQtyTypeInfo> AllotTypeInfos
        {
            get
            {
                return _allotTypeInfos;
            }
            set
            {
                this.SetProperty(ref this._allotTypeInfos, value, () => this.AllotTypeInfos);
            }
        }
        


        public Visibility IsOperatorVisiable
        {
            get
            {
                return isOperatorVisiable;
            }
            set
            {
                this.SetProperty(ref this.isOperatorVisiable, value, () => this.IsOperatorVisiable);
            }
        }

        public Visibility IsDispOperatorVisiable
        {
            get
            {
                return isDispOperatorVisiable;
            }
            set
            {
                this.SetProperty(ref this.isDispOperatorVisiable, value, () => this.IsDispOperatorVisiable);
            }
        }

        /// <summary>
        /// A non-null value is stored in the parameter center and pushed to every distributed root,
        /// even when it equals the current value. A null value is stored but not propagated, and
        /// GetCommandParam then blocks both commands.
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get
            {
                return _operatorInfo;
            }
            set
            {
                this.SetProperty(ref this._operatorInfo, value, () => this.OperatorInfo);
                if (value != null)
                {
                    ProductSwitchParamNewCenter.GetInstance().UpdateOperator(value);
                    UpdateOperatorToDealInfo(value);
                }
            }
        }
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get
            {
                return operatorInfos;
            }
            set
            {
                this.SetProperty(ref this.operatorInfos, value, () => this.OperatorInfos);
            }
        }

        public bool IsEnableDate
        {
            get { return isEnableDate; }
            set
            {
                this.SetProperty(ref this.isEnableDate, value, () => this.IsEnableDate);
            }
        }

        /// <summary>
        /// The setter stores the date in the parameter center on every assignment, whether or not
        /// the value changed.
        /// </summary>
        public DateTime CommandEndDate
        {
            get
            {
                return commandEndDate;
            }
            set
            {
                this.SetProperty(ref this.commandEndDate, value, () => this.CommandEndDate);
                ProductSwitchParamNewCenter.GetInstance().UpdateCommandEndDate(value);
            }
        }

        public bool IsShowFreeMargin
        {
            get
            {
                return isShowFreeMargin;
            }
            set
            {
                this.SetProperty(ref this.isShowFreeMargin, value, () => this.IsShowFreeMargin);
            }
        }

        /// <summary>
        /// Keeps the two priority options mutually exclusive by always setting AvailableFirst to
        /// the inverse, and stores the choice in the parameter center.
        /// </summary>
        public bool FreeMarginFirst
        {
            get
            {
                return freeMarginFirst;
            }
            set
            {
                this.SetProperty(ref this.freeMarginFirst, value, () => this.FreeMarginFirst);
                ProductSwitchParamNewCenter.GetInstance().UpdateMarginAvailable(value);
                AvailableFirst = !value;
            }
        }
        public bool AvailableFirst
        {
            get
            {
                return availableFirst;
            }
            set
            {
                this.SetProperty(ref this.availableFirst, value, () => this.AvailableFirst);
            }
        }

        /// <summary>
        /// Setting this also recomputes UnDealInfoSpan, so the two stay consistent.
        /// </summary>
        public bool IsShowDealInfo
        {
            get
            {
                return isShowDealInfo;
            }
            set
            {
                this.SetProperty(ref this.isShowDealInfo, value, () => this.IsShowDealInfo);
                if (value)
                {
                    UnDealInfoSpan = 1;
                }
                else
                {
                    UnDealInfoSpan = 2;
                }
            }
        }

        public int UnDealInfoSpan
        {
            get
            {
                return unDealInfoSpan;
            }
            set
            {
                this.SetProperty(ref this.unDealInfoSpan, value, () => this.UnDealInfoSpan);
            }
        }

        /// <summary>
        /// A non-null value is stored in the parameter center and handed to every pending root
        /// through UpdateOperators; null is only stored.
        /// </summary>
        public OperatorInfoModel DispOperatorInfo
        {
            get
            {
                return dispOperatorInfo;
            }
            set
            {
                this.SetProperty(ref this.dispOperatorInfo, value, () => this.DispOperatorInfo);
                if (value != null)
                {
                    ProductSwitchParamNewCenter.GetInstance().UpdateDispOperator(value);
                    UpdateDispOperatorToUnDealInfo(value);
                }
            }
        }
        public ObservableCollection<OperatorInfoModel> DispOperatorInfos
        {
            get
            {
                return dispOperatorInfos;
            }
            set
            {
                this.SetProperty(ref this.dispOperatorInfos, value, () => this.DispOperatorInfos);
            }
        }
        public bool ShowCommandDisptor
        {
            get
            {
                return showCommandDisptor;
            }
            set
            {
                this.SetProperty(ref this.showCommandDisptor, value, () => this.ShowCommandDisptor);
            }
        }

        #endregion

        #region 恢复窗口
        /// <summary>
        /// For each summary, this loads the live switch commands of its batch that belong to the
        /// signed-in operator and are not postponed or cancelled. It then groups them by product
        /// and merges them into UnDealInfos, one root per product and one node per stock code.
        /// </summary>
        private void InitUnStockCommandSumInfo(ObservableCollection<StockCommandSumInfo> selectInfoList)
        {
            foreach (var selectSumCommand in selectInfoList)
            {
                // The flag is on only when acco_concat_info is exactly the string "True"; any
                // other text, including different casing, counts as off.
                IsShowFreeMargin = selectSumCommand.acco_concat_info == "True" ? true : false;
                // Date digits are read as yyyyMMdd and time digits as HHmmss, so the time needs
                // six characters: for example, 143000 gives 14:30:00.
                string dt1 = selectSumCommand.Command_end_date.ToString();
                string dt2 = selectSumCommand.Command_end_time.ToString();
                CommandEndDate = new DateTime(int.Parse(dt1.Substring(0, 4)),
                    int.Parse(dt1.Substring(4, 2)),
                    int.Parse(dt1.Substring(6, 2)),
                    int.Parse(dt2.Substring(0, 2)),
                    int.Parse(dt2.Substring(2, 2)),
                    int.Parse(dt2.Substring(4, 2)));

                //必须保证该批次号下是同一操作员
                var selectList = new List<ProductSwitchCommandData>(
                    DC.ProductSwitchCommandDC.Secu.AllData().Where(p => p.BatchNo == selectSumCommand.Batch_no && p.DispOpor.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount && p.SwitchCommStatus != SwitchCommStatus.Postpone
                    && p.SwitchCommStatus != SwitchCommStatus.Cancel && p.SwitchCommStatus != SwitchCommStatus.CancelFail));
                // An empty batch only logs an error; the loop then simply adds nothing for it.
                if (selectList == null || selectList.Count() == 0)
                {
                    MessageLogCenter.Instance.AddErrorMessage("指令批号：" + selectSumCommand.Batch_no + "下没有调仓指令，请检查！");
                }
                // The grouping is by product number, so a product's commands are handled together.
                // The root lookup below still decides merging across groups and summaries.
                foreach (var productLevelItem in selectList.GroupBy(p => new { p.ProductNo }))
                {

                    foreach (ProductSwitchCommandData item in productLevelItem)
                    {
                        // A command that has a distributed quantity and SwitchDispStatus 1 is
                        // skipped and only logged as a warning.
                        if (item.DistributeQty != 0 && item.SwitchDispStatus == 1)
                        {
                            LogHelper.Logger.Warn("调仓指令序号：" + item.ProductSwitchCommandNo + "已全部分配，将不再分配！");
                            continue;
                        }
                        ProductSwitchDistributeModel productRoot = null;
                        //同账户合并

                        var grp = DC.AccountDC.Ins.ExchGroupDatas.FirstOrDefault(p => p.PdNo == item.ProductNo);
                        // Collects the operators of the first exchange group that has this
                        // product, removing duplicates by OperatorNo; the list is empty when no
                        // group matches.
                        List<OperatorInfoModel> opList = new List<OperatorInfoModel>();
                        if (grp != null)
                        {
                            foreach (var opinfo in grp.OperatorInfoDatas)
                            {
                                if (opList.FirstOrDefault(p => p.OperatorNo == opinfo.No) == null)
                                {
                                    OperatorInfoModel op = new OperatorInfoModel();
                                    op.OperatorNo=opinfo.No;
                                    op.Operator_name=opinfo.Name;
                                    opList.Add(op);
                                }
                            }
                        }

                        // UnDealInfos outlives this loop, so commands for the same product from
                        // different summaries end up under one root.
                        if (UnDealInfos != null && UnDealInfos.Count() != 0)
                        {
                            productRoot = UnDealInfos.FirstOrDefault(p => p.AccountInfo.Product_No == item.ProductNo);
                        }
                        if (productRoot == null)
                        {
                            // Level 1 marks a product root, and the root gets the selection
                            // handler so the header checkbox follows it.
                            productRoot = new ProductSwitchDistributeModel(item, 1, null);
                            productRoot.SelectChangedHandler += ListNode_SelectChangedHandler;
                            productRoot.SubItems = new ObservableCollection<ProductSwitchDistributeModel>();
                            productRoot.IsAddFreeMargin = selectSumCommand.acco_concat_info == "True" ? true : false;

                            UnDealInfos.Add(productRoot);
                        }
                        if (productRoot.SubItems != null)
                        {
                            // Stock nodes are matched by stock code, so a second command for the
                            // same code merges instead of adding a row.
                            var stockNode = productRoot.SubItems.FirstOrDefault(p => p.Stock_Code_No == item.Code.CodeInfo.CodeNo);
                            if (stockNode == null)
                            {
                                // Looks up the product's position in this stock among ordinary
                                // stocks with ExchangeNo 4 or lower; posi is null when none is
                                // held.
                                var posi = DC.ProductPosiDC.Ins.FindAll(p => p.ProductNo == item.ProductNo && p.Code != null && p.Code.CodeInfo.StockType == WELVAVEX.Client.DataCenter.StockType.Stock && p.Code.CodeInfo.ExchangeNo <= 4)
                                    .FirstOrDefault(p => p.codeNo == item.Code.CodeInfo.CodeNo);
                                ProductSwitchDistributeModel stockNodeItem = new ProductSwitchDistributeModel(item, 3, posi);
                                    stockNodeItem.CommandOperatorInfos = new ObservableCollection<OperatorInfoModel>(opList);
                                    // Defaults to the first operator, or null when the product has
                                    // no exchange group, which later makes DoOk skip the node in
                                    // internal mode.
                                    stockNodeItem.CommandOperator = opList.FirstOrDefault();
                                stockNodeItem.IsAddFreeMargin = selectSumCommand.acco_concat_info == "True" ? true : false;

                                stockNodeItem.ParentNode = productRoot;
                                productRoot.SubItems.Add(stockNodeItem);
                                //默认选择
                                productRoot.IsSelected = true;
                            }
                            else
                            {
                                // Merging adds quantities and keeps the last command number:
                                // commands of 1000 and 500 for one code give a node with
                                // Command_Qty 1500 and the second command's number.
                                stockNode.Command_Qty += item.CommandQty;
                                stockNode.Switch_Command_No = item.ProductSwitchCommandNo;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Buy rows are added before sell rows, and both go into the same tree, so a product on
        /// both sides shares one root.
        /// </summary>
        public void InitUnDealInfo()
        {
            UndealInfosInit(this.BuyList);
            UndealInfosInit(this.SellList);
        }

        /// <summary>
        /// Unlike the resume path, each sub item always adds a new stock node without matching by
        /// code, so the same code on the buy and sell side gives two nodes under one root.
        /// </summary>
        private void UndealInfosInit(ObservableCollection<ProductSwitchNewListModel> list)
        {
            foreach (var item in list)
            {
                ProductSwitchDistributeModel productRoot = null;
                if (UnDealInfos != null && UnDealInfos.Count() != 0)
                {
                    productRoot = UnDealInfos.FirstOrDefault(p => p.AccountInfo.Product_No == item.AccountInfo.Product_No);
                }

                //同账户合并

                var grp = DC.AccountDC.Ins.ExchGroupDatas.FirstOrDefault(p => p.PdNo == item.AccountInfo.Product_No);
                // Same rule as in the resume path: distinct operators of the first matching
                // exchange group, or an empty list.
                List<OperatorInfoModel> opList = new List<OperatorInfoModel>();
                if (grp != null)
                {
                    foreach (var opinfo in grp.OperatorInfoDatas)
                    {
                        if (opList.FirstOrDefault(p => p.OperatorNo == opinfo.No) == null)
                        {
                            OperatorInfoModel op = new OperatorInfoModel();
                            op.OperatorNo = opinfo.No;
                            op.Operator_name = opinfo.Name;
                            opList.Add(op); ;
                        }
                    }
                }

                // A new root is created only on the first row seen for a product; later rows
                // append to it.
                if (productRoot == null)
                {
                    productRoot = new ProductSwitchDistributeModel(item, 1, null);
                    productRoot.SelectChangedHandler += ListNode_SelectChangedHandler;
                    productRoot.SubItems = new ObservableCollection<ProductSwitchDistributeModel>();
                    UnDealInfos.Add(productRoot);
                }
                //股东代码-标的区分等比例
                if (item.SubItems != null && item.SubItems.Count() != 0)
                {
                    // Fetched once per list row and reused for each of its sub items; posi stays
                    // null for codes with no matching position.
                    var posiList = DC.ProductPosiDC.Ins.FindAll(p => p.ProductNo == item.AccountInfo.Product_No && p.Code != null && p.Code.CodeInfo.StockType == WELVAVEX.Client.DataCenter.StockType.Stock && p.Code.CodeInfo.ExchangeNo <= 4);
                    foreach (var subItem in item.SubItems)
                    {
                        var posi = posiList.FirstOrDefault(p => p.codeNo == subItem.Stock_Code_No);

                        ProductSwitchDistributeModel subStockModel = new ProductSwitchDistributeModel(subItem, 3, posi);
                        subStockModel.CommandOperatorInfos = new ObservableCollection<OperatorInfoModel>(opList);
                        // Defaults the node's operator to the first one listed, or null when the
                        // list is empty.
                        subStockModel.CommandOperator = opList.FirstOrDefault();
                        
                        subStockModel.ParentNode = productRoot;
                        productRoot.SubItems.Add(subStockModel);
                    }
                    //默认选择
                    productRoot.IsSelected = true;
                }
            }
        }
        #endregion

        #region 操作方法

        /// <summary>
        /// Offers five allotment types with codes 1, 6, 11, 12 and 10, in that order. The first,
        /// code 1, becomes the default, and through the AllotTypeInfo setter it reaches the
        /// parameter center.
        /// </summary>
        private void AllotTypeInfosInit()
        {
            List<OrderQtyTypeInfo> allotTypeInfos = new List<OrderQtyTypeInfo>();
            //分配类型：1-平均分配，6-可用权重，10-指定顺序
            allotTypeInfos.Add(new OrderQtyTypeInfo("平均分配", 1));
            allotTypeInfos.Add(new OrderQtyTypeInfo("可用权重", 6));
            allotTypeInfos.Add(new OrderQtyTypeInfo("两融优先", 11));
            allotTypeInfos.Add(new OrderQtyTypeInfo("普通优先", 12));
            allotTypeInfos.Add(new OrderQtyTypeInfo("指定顺序", 10));
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(allotTypeInfos);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
            
        }

        public ICommand CalcCommand
        {
            // Created on first access and reused after that.
            get { return _calcCommand ?? (this._calcCommand = new DelegateCommand(CommandDistribution)); }
        }
        /// <summary>
        /// Distributes the selected pending roots through the model and shows the result as
        /// DealInfos. Each leaf then takes the option matching the current executor.
        /// </summary>
        private void CommandDistribution()
        {
            if (!GetCommandParam())
            {
                return;
            }
            // Keeps every root whose IsSelected is anything but false.
            var selectList = UnDealInfos.Where(p => p.IsSelected != false).ToList();
            if (selectList == null || selectList.Count() == 0)
            {
                Alert("请选中待分配指令再操作");
                return;
            }

            var distributeModels = this.Model.DistributeCommand(selectList);
            // Makes sure the warning below is shown at most once per calculation, however many
            // leaves lack the executor.
            bool msgshow = true;
            foreach (var item in distributeModels)
            {
                foreach (var item1 in item.SubItems)
                {
                    foreach (var item2 in item1.SubItems)
                    {
                        // A leaf gets the executor only if its own option list has the same
                        // OperatorNo; otherwise it gets null and DoOk will skip it.
                        item2.CommandOperator = item2.CommandOperatorInfos.FirstOrDefault(p => p.OperatorNo == OperatorInfo.OperatorNo);
                        if(item2.CommandOperator ==null)
                        if (msgshow == true)
                        {
                            msgshow = false;
                            Alert("有指令无法分配当前指派人，请更改指派人或检查该指派人是否有产品下所有账户权限！");
                        }
                    }
                }
            }
            // The whole distributed list is replaced, so earlier distributions and their
            // selections are discarded.
            this.DealInfos = new ObservableCollection<ProductSwitchDistributeModel>(distributeModels);
        }


        public ICommand DoCommand
        {
            get { return _doCommand ?? (this._doCommand = new DelegateCommand(DoOk)); }
            
        }
        /// <summary>
        /// In separate-display mode, this sends the selected leaves of DealInfos as product-level
        /// requests. Otherwise it sends the selected stock nodes of UnDealInfos as switch requests.
        /// Both paths skip nodes without an operator.
        /// </summary>
        private void DoOk()
        {
            //确认
            if (IsShowDealInfo)
            {
                if (!GetCommandParam())
                {
                    return;
                }
                // DealInfos stays null until CalcCommand has run, so confirming before
                // distributing quietly does nothing.
                if (DealInfos == null)
                {
                    return;
                }

                var selectList = DealInfos.Where(p => p.IsSelected != false);
                string info = "";
                var dispList = new List<ProductSwitchDistributeModel>();
                bool isProductKey = false;
                foreach (var item in selectList)
                {
                    foreach (var item1 in item.SubItems.Where(p => p.IsSelected != false))
                    {
                        // Only leaves selected at all three levels are sent.
                        foreach (var item2 in item1.SubItems.Where(p => p.IsSelected != false))
                        {
                            // A leaf without an operator is skipped; the message is kept and shown
                            // only if nothing at all can be sent.
                            if (item2.CommandOperator == null)
                            {
                                info = "该指派人没有产品下所有账户权限！";
                                continue;
                            }
                            // Turns on when any sent leaf has a nonzero Command_Batch_No, and is
                            // then passed to the model when requests are built.
                            if(item2.Command_Batch_No !=0)
                            {
                                isProductKey = true;
                            }
                            dispList.Add(item2);
                        }
                    }
                }

                var upReqList = this.Model.GetProductSwitchCommand(selectList.ToList(),dispList,isProductKey);
                if(upReqList==null)
                {
                    totalCommandCount  = 0;
                }
                else
                {
                    totalCommandCount = upReqList.Count;
                }

                // Reset before sending, since the callbacks count up from zero against
                // totalCommandCount.
                this.SucessCount = this.FaildCount = 0;
                if (totalCommandCount == 0)
                {
                    // When nothing can be sent, an operator message takes priority over the
                    // generic zero-count alert.
                    if (!string.IsNullOrWhiteSpace(info))
                    {
                        Alert(info);
                    }
                    else
                    {
                        Alert("可发送指令数量为0!");
                    }
                    return;
                }
                SendProductSwtichCommand(upReqList, dispList);
            }
            else
            {
                if (!GetCommandParam())
                {
                    return;
                }
                // Internal mode sends from the pending tree directly, using each stock node's own
                // CommandOperator rather than a distributed leaf.
                var selectList = UnDealInfos.Where(p => p.IsSelected != false);
                string info = "";
                var dispList = new List<ProductSwitchDistributeModel>();
                foreach (var item in selectList)
                {
                    foreach (var item1 in item.SubItems.Where(p => p.IsSelected != false))
                    {
                        if (item1.CommandOperator == null)
                        {
                            // Only the last product without an operator is named, since each skip
                            // overwrites the message.
                            info = "产品" + item1.AccountInfo.Product_Name + "没有指派人权限，请单独选择！";
                            continue;
                        }
                        dispList.Add(item1);
                    }
                }


                var upReqList = this.Model.GetSwitchCommand(selectList.ToList(), dispList);
                totalCommandCount = 0;
                if (upReqList != null)
                {
                    totalCommandCount = upReqList.Count;
                }

                this.SucessCount = this.FaildCount = 0;
                if (totalCommandCount == 0)
                {
                    if (!string.IsNullOrWhiteSpace(info))
                    {
                        Alert(info);
                    }
                    else
                    {
                        Alert("可发送指令数量为0!");
                    }
                    
                    return;
                }
                SendSwtichCommand(upReqList, dispList);
            }
        }
        /// <summary>
        /// Sends each request on the InTrade channel with 10000 as the timeout argument; each reply
        /// updates the shared counters. Only the reply that completes the batch raises a message.
        /// With 3 requests, 3 successes give full success, while 2 successes and 1 failure give the
        /// partial message after the third reply.
        /// </summary>
        private void SendProductSwtichCommand(List<RequesttdsecuL_3_78> requests, List<ProductSwitchDistributeModel> distributeItems)
        {
            foreach (var req in requests)
            {
                CommServiceHelper.Ins[Channel.InTrade].AsyncExecute<ResponsetdsecuL_3_78>(req, (BaseResponse result) =>
                {
                    if (result.IsSuccess)
                    {
                        this.SucessCount++;
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(result.ErrorInfo);
                        this.FaildCount++;
                    }

                    // Equal to the total only when every request succeeded; the branches below
                    // cover mixed results and all failures.
                    if (this.SucessCount == totalCommandCount)
                    {
                        //全部发送成功
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Alert("指令下达成功");
                            // Prunes the sent items, then closes the window only when both trees
                            // are empty.
                            UpdateInfos(distributeItems);
                            if (DealInfos.Count == 0 && UnDealInfos.Count == 0)
                            {
                                Close(true);
                            }
                        }));
                    }
                    else if (this.SucessCount > 0 && (this.SucessCount + this.FaildCount) == totalCommandCount)
                    {
                        //部分指令发送成功

                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Alert("部分指令下达成功");
                        }));
                    }
                    else if (this.FaildCount == totalCommandCount)
                    {
                        //全部指令发送失败
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Alert("指令下达失败");
                        }));
                    }

                }, 10000
                );
            }
        }


        /// <summary>
        /// Same counting scheme as SendProductSwtichCommand, but for switch requests. On full
        /// success it closes when UnDealInfos alone is empty.
        /// </summary>
        private void SendSwtichCommand(List<RequesttdsecuL_3_77> requests, List<ProductSwitchDistributeModel> distributeItems)
        {
            foreach (var req in requests)
            {
                CommServiceHelper.Ins[Channel.InTrade].AsyncExecute<ResponsetdsecuL_3_77>(req, (BaseResponse result) =>
                {
                    if (result.IsSuccess)
                    {
                        this.SucessCount++;
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(result.ErrorInfo);
                        this.FaildCount++;
                    }

                    if (this.SucessCount == totalCommandCount)
                    {
                        //全部发送成功
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Alert("指令下达成功");
                            UpdateInfos(distributeItems);
                            if (UnDealInfos.Count == 0)
                            {
                                Close(true);
                            }
                        }));
                    }
                    else if (this.SucessCount > 0 && (this.SucessCount + this.FaildCount) == totalCommandCount)
                    {
                        //部分指令发送成功

                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Alert("部分指令下达成功");
                        }));
                    }
                    else if (this.FaildCount == totalCommandCount)
                    {
                        //全部指令发送失败
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Alert("指令下达失败");
                        }));
                    }

                }, 10000
                );
            }
        }

        /// <summary>
        /// Removes sent items from the trees and drops parents left without children. In separate
        /// mode the leaves are matched in DealInfos by product, asset account plus exchange group,
        /// and stock code. A product root with one sub node holding stocks X and Y keeps its sub
        /// node when only X is sent, but loses both levels when X and Y are sent.
        /// </summary>
        private void UpdateInfos(List<ProductSwitchDistributeModel> distributeItems)
        {
            //处理数据
            if (IsShowDealInfo)
            {
                foreach (var disitem in distributeItems)
                {
                    var rootNode = DealInfos.FirstOrDefault(p => p.AccountInfo.Product_No == disitem.AccountDetailData.Product.No);
                    if (rootNode != null)
                    {
                        var subRootNode = rootNode.SubItems.FirstOrDefault(p => p.AccountDetailData.AssetAccount.No == disitem.AccountDetailData.AssetAccount.No && p.AccountDetailData.ExchGroup.No == disitem.AccountDetailData.ExchGroup.No);
                        if (subRootNode != null)
                        {
                            var stockNode = subRootNode.SubItems.FirstOrDefault(p => p.Stock_Code_No == disitem.Stock_Code_No);
                            if (stockNode != null)
                            {
                                subRootNode.SubItems.Remove(stockNode);
                            }
                            if (subRootNode.SubItems.Count() == 0)
                            {
                                rootNode.SubItems.Remove(subRootNode);
                                if (rootNode.SubItems.Count() == 0)
                                {
                                    DealInfos.Remove(rootNode);
                                }
                            }
                        }
                    }
                }
                // Pending roots are pruned only once no distributed rows remain; until then
                // UnDealInfos is left as it was.
                if (DealInfos.Count() == 0)
                {
                    foreach (var disitem in distributeItems)
                    {
                        var rootNode = UnDealInfos.FirstOrDefault(p => p.AccountInfo.Product_No == disitem.AccountDetailData.Product.No);
                        if (rootNode != null)
                        {
                            var stockNode = rootNode.SubItems.FirstOrDefault(p => p.Stock_Code_No == disitem.Stock_Code_No);
                            if (stockNode != null)
                            {
                                rootNode.SubItems.Remove(stockNode);
                            }
                            if (rootNode.SubItems.Count() == 0)
                            {
                                UnDealInfos.Remove(rootNode);
                            }
                        }
                    }
                }
            }
            else
            {
                // In internal mode the sent items are the pending stock nodes, so they are matched
                // by AccountInfo rather than AccountDetailData.
                foreach (var disitem in distributeItems)
                {
                    var rootNode = UnDealInfos.FirstOrDefault(p => p.AccountInfo.Product_No == disitem.AccountInfo.Product_No);
                    if (rootNode != null)
                    {
                        var stockNode = rootNode.SubItems.FirstOrDefault(p => p.Stock_Code_No == disitem.Stock_Code_No);
                        if (stockNode != null)
                        {
                            rootNode.SubItems.Remove(stockNode);
                        }
                        if (rootNode.SubItems.Count() == 0)
                        {
                            UnDealInfos.Remove(rootNode);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The only check before calculating or sending is that an executor is chosen; if not, it
        /// alerts and returns false.
        /// </summary>
        private bool GetCommandParam()
        {
            if(OperatorInfo==null)
            {
                Alert("请选择指令执行人！");
                return false;
            }
            return true;
        }


        ICommand selectListCommand;
     
        public ICommand SelectListCommand
        {
            get { return selectListCommand ?? (this.selectListCommand = new DelegateCommand(AllUndealInfoSelect)); }
            
        }
        /// <summary>
        /// Applies the header state to every pending root through SetIsSelect.
        /// </summary>
        private void AllUndealInfoSelect()
        {
            if (UnDealInfos != null)
            {
                foreach (var item in UnDealInfos)
                {
                    item.SetIsSelect(IsListAllSelected);
                }
            }
        }


        /// <summary>
        /// Any deselection clears the header at once. A selection sets it only when every root is
        /// selected: with 3 roots and 2 selected it stays false, and selecting the third makes it
        /// true.
        /// </summary>
        private void ListNode_SelectChangedHandler(object sender, bool e)
        {
            if (e == false)
            {
                this.IsListAllSelected = false;
                return;
            }
            
            this.IsListAllSelected = UnDealInfos != null && UnDealInfos.Count == UnDealInfos.Where(p => p.IsSelected == true).Count();
        }

        ICommand selectCommand;

        public ICommand SelectCommand
        {
            get { return selectCommand ?? (this.selectCommand = new DelegateCommand(AllDealInfoSelect)); }

        }
        /// <summary>
        /// Applies the header state to every distributed root through SetIsSelect.
        /// </summary>
        private void AllDealInfoSelect()
        {
            if (DealInfos != null)
            {
                foreach (var item in DealInfos)
                {
                    item.SetIsSelect(IsAllSelected);
                }
            }
        }

        /// <summary>
        /// 指令下达人默认
        /// </summary>
        private void OperatorInfosInit(bool ShowOnlyOperator)
        {
            // Collects the product numbers of the current roots, so UnDealInfos must already be
            // filled. Roots are merged by product, so each number appears once.
            ObservableCollection<int> accounts = new ObservableCollection<int>();
            foreach (var item in UnDealInfos)
            {
                accounts.Add(item.AccountInfo.Product_No);
            }
            if (ShowOnlyOperator)
            {
                OperatorInfos = new ObservableCollection<OperatorInfoModel>();
                OperatorInfoModel op = new OperatorInfoModel();
                // The signed-in operator's account must be an integer string, or int.Parse throws.
                op.OperatorNo = int.Parse(OperatorManager.Instance.GetOperatorInfo().OperatorAccount);
                op.Operator_name = OperatorManager.Instance.GetOperatorInfo().OperatorName;
                OperatorInfos.Add(op);
            }
            else
                OperatorInfos = new ObservableCollection<OperatorInfoModel>(Model.GetOperatorInfoModels(accounts));
            // Picks the first executor; at construction DealInfos is still null, so the setter
            // only stores it in the parameter center.
            OperatorInfo = OperatorInfos.FirstOrDefault();



            // The dispatcher list is always built from the model, and setting its first entry
            // pushes that dispatcher to every pending root.
            DispOperatorInfos = new ObservableCollection<OperatorInfoModel>(Model.GetOperatorInfoModels(accounts));
            DispOperatorInfo = DispOperatorInfos.FirstOrDefault();
            
        }
       

        #region 窗口参数保存
        /// <summary>
        /// 配置
        /// </summary>
        private void OnAllotTypeInfoChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            // Only a real change to a non-null value is stored, so re-selecting the same type or
            // clearing it leaves the parameter center unchanged.
            if (isChanged && value != null)
            {
                ProductSwitchParamNewCenter.GetInstance().UpdateAllotTypeInfo(value);
                return;
            }
        }
        #endregion

        /// <summary>
        /// 设置指派人
        /// </summary>
        /// <param name="oper"></param>
        private void UpdateOperatorToDealInfo(OperatorInfoModel oper)
        {
            // Passes the executor to each distributed root; this does nothing before the first
            // calculation.
            if (DealInfos != null && DealInfos.Count() != 0)
            {
                foreach (var item in DealInfos)
                {
                    item.UpdateOperators(oper);
                }
            }
        }

        /// <summary>
        /// 设置派发人
        /// </summary>
        /// <param name="oper"></param>
        private void UpdateDispOperatorToUnDealInfo(OperatorInfoModel oper)
        {
            // Passes the dispatcher to each pending root; this does nothing while the tree is
            // empty.
            if (UnDealInfos != null && UnDealInfos.Count() != 0)
            {
                foreach (var item in UnDealInfos)
                {
                    item.UpdateOperators(oper);
                }
            }
        }
#endregion
    }

   
}
