/*
 * Drives a repo command entry window in which the user picks an investment account, a bond code, a
 * rate (Price) and a quantity (Volume), then sends a command request, either straight away or
 * after a server-side risk trial. Changing AccountModelInfo requeries that account's reverse-repo
 * deals and rebuilds the trader list. Changing SelectedContractCode resubscribes quotes and resets
 * the price. Both changes recompute EnableCount from PositionInfos, which position events keep
 * current. Network callbacks arrive off the UI thread, so collection changes are pushed through
 * Dispatcher. Init must run first to hook events and load saved settings, and UnInit saves the
 * settings and unhooks everything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.BondCommand.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.BondModel;
using WELVAVEX.Client.BondCommand.ParamDialog.View;
using WELVAVEX.Client.BondCommand.ParamDialog.ViewModel;

using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.Commom.EventArgs;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Service;
using WELVAVEX.Client.ContractCode;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using Telerik.Windows.Controls;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.SetParamDlg;
using InputMode = Telerik.Windows.Controls.InputMode;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.BondCommand.ViewModel
{
    /// <summary>
    /// Also acts as the quote callback target: ReqLastQuotation registers this instance, and quotes
    /// come back through OnQuotationRecevied.
    /// </summary>
    public class RepurchaseCommandTradeViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Carries the name of a control that should receive keyboard focus. The event is raised
        /// directly from validation, shortcut and order-callback code, so a handler must be
        /// attached before those run.
        /// </summary>
        public delegate void ControlFocusHandler(string controlName);
        public event ControlFocusHandler ControlFocusEvent;
        #region 面板控件属性
        /// <summary>
        /// Name passed to ControlFocusEvent to move focus back to the code input after an order
        /// reply or a failed shortcut.
        /// </summary>
        private string StockCodeBox = "RadAutoCompleteBoxStock";
        /// <summary>
        /// Name passed to ControlFocusEvent when the entered price fails the 0.005 step rule.
        /// </summary>
        private string EntrustPrice = "txtEntrustPrice";
        //控件清空控制
        private Visibility crossButtonVisibility;
        private Style _ButtonStyle;
        private Style backgroundBrush;
        /// <summary>
        /// Non-trading dates of the selected code's exchange, replaced each time the selected code
        /// changes.
        /// </summary>
        private ObservableCollection<DateTime> blackoutDates;
        /// <summary>
        /// Grid handed in by SetRadGridView. It is read by the column dialog, the export and the
        /// aggregate refresh after live deal updates.
        /// </summary>
        private RadGridView gridView;
        /// <summary>
        /// 交易员列表
        /// </summary>
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();        
        /// <summary>
        /// 控制指令截至时间，当日15:00
        /// </summary>
        private DateTime commandEndDate;
        /// <summary>
        /// Init sets DateTimePicker in PB mode and DatePicker otherwise.
        /// </summary>
        private InputMode timeInputMode;
        /// <summary>
        /// 交易员
        /// </summary>
        private OperatorInfoModel _operatorInfo;
        /// <summary>
        /// 证券列表
        /// </summary>
        private List<BondCodeInfo> bondInfos;
        /// <summary>
        /// Set by ReqLastQuotation and cleared by UpdateQuotation, so only the first quote after a
        /// code change overwrites Price. Later quotes leave a hand-typed price alone.
        /// </summary>
        private bool autoPrice = false;
        /// <summary>
        /// 选中的投资账户信息
        /// </summary>
        private AccountExpand _accountModelInfo;
        /// <summary>
        /// Backing field of OnRepurhasingInfoList, created on first read.
        /// </summary>
        private ObservableCollection<OnRepurhasingModelInfo> _onRepurhasingInfoList;
        private List<OnRepurhasingModelInfo> initlist = new List<OnRepurhasingModelInfo>();
        /// <summary>
        /// 具体的证券代码
        /// </summary>
        private string codeText;
        /// <summary>
        /// 选中的证券代码信息
        /// </summary>
        private StockCodeInfo selectedContractCode;
        /// <summary>
        /// 证券名称
        /// </summary>
        private string stockName;
        /// <summary>
        /// Snapshot rebuilt on every quote and cleared when a new quote request starts.
        /// </summary>
        private StockRealTime _realTimeData;

        private bool _isSelectAll = false;
        private bool _isSelect5 = false;
        private bool _isSelect2 = false;
        private bool _isSelect3 = false;
        private bool _isSelect4 = false;
        /// <summary>
        /// True after each code change. The first quote then reapplies the chosen quantity
        /// shortcut, since the shortcut needs a nonzero price.
        /// </summary>
        private bool IsFirstQuotaion;
        /// <summary>
        /// Saved window settings: locked account keys, lock flags and operator number. Reloaded
        /// from the server on each account change and written back in SaveSetConfig.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        /// <summary>
        /// Key shared by every config and settings lookup of this window.
        /// </summary>
        private ConfigType configtype = ConfigType.ReversePurchaseCommand;
        #endregion
        /// <summary>
        /// Starts in buy styling. FindResource throws if the named style is missing from
        /// application resources.
        /// </summary>
        public RepurchaseCommandTradeViewModel()
        {
            // Bound to the cross button next to the code box.
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            //初始化一些控件状态
            crossButtonVisibility = System.Windows.Visibility.Hidden;
            BackgroundBrush = LDStyle.BuyBorderStock;
            ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
            BSModelType = "buy";
        }
        /// <summary>
        /// 清空证券代码
        /// </summary>
        /// <param name="obj"></param>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Setting the code to null runs the setter's reset path, which clears the name,
            // blackout dates and price and hides the cross button.
            SelectedContractCode = null;
            CodeText = "";
        }
        /// <summary>
        /// Set once in the constructor. The private setter keeps views from replacing it.
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        #region 属性声明
        /// <summary>
        /// 叉叉的按钮是否显示
        ///  </summary>
        public Visibility CrossButtonVisibility
        {
            get { return crossButtonVisibility; }
            set { SetProperty(ref crossButtonVisibility, value, "CrossButtonVisibility"); }
        }
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set { SetProperty(ref _ButtonStyle, value, "ButtonStyle"); }
        }
        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set { SetProperty(ref backgroundBrush, value, "BackgroundBrush"); }
        }
        public ObservableCollection<DateTime> BlackoutDates
        {
            get
            {
                // While unset, each read hands out a new empty collection without storing it. The
                // field stays null until the setter assigns one.
                if (blackoutDates == null)
                    return new ObservableCollection<DateTime>();
                return blackoutDates;
            }
            set { SetProperty(ref blackoutDates, value, "BlackoutDates"); }
        }
        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set { SetProperty(ref commandEndDate, value, "CommandEndDate"); }
        }
        public InputMode TimeInputMode
        {
            get { return timeInputMode; }
            set { SetProperty(ref timeInputMode, value, "TimeInputMode"); }
        }
        /// <summary>
        /// 交易员列表
        /// </summary>
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set { SetProperty(ref operatorInfos, value, "OperatorInfos"); }
        }
        /// <summary>
        /// 交易员
        /// </summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set { SetProperty(ref _operatorInfo, value, "OperatorInfo"); }
        }
        /// <summary>
        /// Unit label for the available quantity. Init sets it again to the same value.
        /// </summary>
        private string _enableCountUnit = "张";
        public string EnableCountUnit
        {
            get
            {
                return _enableCountUnit;
            }
            set
            {
                SetProperty(ref _enableCountUnit, value, "EnableCountUnit");
            }
        }
        private string volumeUnit = "张";
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set { SetProperty(ref volumeUnit, value, "VolumeUnit"); }
        }
        /// <summary>
        /// 证券列表
        /// </summary>
        public List<BondCodeInfo> BondInfos
        {
            get { return bondInfos; }
            set { SetProperty(ref bondInfos, value, "BondInfos"); }
        }
        /// <summary>
        /// Supplies the list of selectable investment accounts that Init and IntSetConfig choose
        /// from.
        /// </summary>
        private AccountHelper _accountHelper = new AccountHelper("3", true);//投资账户信息
        public AccountHelper AccountHelper
        {
            get { return _accountHelper; }
            set { SetProperty(ref _accountHelper, value, "AccountHelper"); }
        }
        /// <summary>
        /// Starts from the global trader-required switch. In PB mode the AccountModelInfo setter
        /// shows or hides it per product workflow.
        /// </summary>
        private Visibility isOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;//同行交易员的可见性
        public Visibility IsOperatorVisiable
        {
            get { return isOperatorVisiable; }
            set { SetProperty(ref isOperatorVisiable, value, "IsOperatorVisiable"); }
        }

        /// <summary>
        /// Selecting an account resets dependent state and then rebuilds it. Available quantity
        /// goes to 0, old deals are dropped and queried again, the trader list is rebuilt, and the
        /// saved or first trader is reselected.
        /// </summary>
        public AccountExpand AccountModelInfo
        {
            get { return _accountModelInfo; }
            set
            {
                SetProperty(ref _accountModelInfo, value, "AccountModelInfo");
                if (value != null)
                {
                    //防止选择交易账户的时候，先于选择证券之前，触发可用数量的计算
                    EnableCount = 0;
                    // Deals of the previous account are removed before the new queries go out, so
                    // replies for the new account start from an empty list.
                    OnRepurhasingInfoList.Clear();
                    // Sends two asynchronous queries. Their rows arrive later through the two
                    // OnReceviedCallBack handlers.
                    GetOnRepurchaseInfos(value);
                    // Recomputes at once with the new account. It stays 0 until a code is also
                    // selected.
                    SetEnableCount();
                    // Queued on the UI thread ahead of the replacement posted at the end of this
                    // setter. Both go through the same dispatcher at the same priority, so the
                    // clear runs first.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OperatorInfos.Clear();
                    }));
                    //填充交易员
                    List<OperatorInfoModel> operatorlst = new List<OperatorInfoModel>();
                    // When commands need no trader, operatorlst stays empty, so OperatorInfos ends
                    // empty and OperatorInfo ends null.
                    if (ConfigDataCenter.IsCommandNeedTrader)
                    {
                        // PB mode takes candidates from the product's workflow configuration.
                        // Otherwise candidates come from the exchange groups of the account.
                        if (ConfigDataCenter.IsPBSystem)
                        {
                            var productFlow = DataToNoMap.Instance.GetProductWorkFlowByNo(AccountModelInfo.AccountInfo.Product_No);
                            // With no workflow for the product, the list stays empty and the
                            // visibility is left as it was.
                            if (productFlow != null)
                            {
                                if (productFlow.workflow_type == (int)WorkFlowType.AllSelectReview)
                                {
                                    IsOperatorVisiable = Visibility.Visible;
                                    // The key is product number, a dash, then the numeric menu
                                    // code. For example, product 12 gives "12-" followed by that
                                    // menu number.
                                    string workflowStr = string.Format("{0}-{1}", AccountModelInfo.AccountInfo.Product_No, (int)Menu_No.CommandTrade);//根据产品账户和菜单编号获取工作流编号
                                    productFlow = DataToNoMap.Instance.GetProductWorkFlowByStr(workflowStr);//取复核流程的人，下拉列表中可以选审核人复核
                                    foreach (int operatorNo1 in productFlow.opor_noList)
                                    {
                                        // Only operators the current user may see are offered.
                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(operatorNo1))
                                        {
                                            operatorlst.Add(new OperatorInfoModel() { OperatorNo = operatorNo1, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(operatorNo1) });
                                        }
                                    }
                                }
                                    //是否授权处理
                                else if (productFlow.workflow_type == (int)WorkFlowType.AuthorizedProcess)
                                {
                                    // The selector is hidden. ValidateControl then stops requiring
                                    // a trader, and SendOrder sends executor 0.
                                    IsOperatorVisiable = Visibility.Collapsed;
                                }
                                else //仅需审批（投资经理提交，由风控审批）
                                {
                                    IsOperatorVisiable = Visibility.Visible;
                                    // Same lookup as the review branch, but keyed with the fixed
                                    // menu number 3 instead of the command trade menu.
                                    string workflowStr = string.Format("{0}-{1}", AccountModelInfo.AccountInfo.Product_No, 3);//根据产品账户和菜单编号获取工作流编号
                                    productFlow = DataToNoMap.Instance.GetProductWorkFlowByStr(workflowStr);
                                    foreach (int operatorNo1 in productFlow.opor_noList)
                                    {
                                        if (DataToNoMap.Instance.CanSeeOperatorByOperatorNo(operatorNo1))
                                        {
                                            operatorlst.Add(new OperatorInfoModel() { OperatorNo = operatorNo1, Operator_name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(operatorNo1) });
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-PB mode gathers operators from every exchange group whose number
                            // equals the account's group.
                            foreach (var item in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
                            {
                                if (item.exch_group_no == value.AccountInfo.Exch_group_No)
                                {
                                    foreach (var itemOp in item.OperatorInfoDatas)
                                    {
                                        // Skips an operator number already in the list, so an
                                        // operator found in several matching groups is listed
                                        // once.
                                        var query = operatorlst.Where(o => o.OperatorNo == itemOp.OperatorNo);
                                        if (query == null || query.Count() == 0)
                                        {
                                            operatorlst.Add(new OperatorInfoModel() { OperatorNo = itemOp.OperatorNo, Operator_name = itemOp.Operator_name });
                                        }
                                    }
                                }
                            }
                        }

                    }
                    // Queued after the clear above. It swaps in the new list, then reloads the
                    // settings so the saved operator can be preselected.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OperatorInfos = new ObservableCollection<OperatorInfoModel>(operatorlst);

                        // Replaces st with the server copy. Values written into the old st since
                        // the last save, such as an operator number stored by IsLockOperator, are
                        // dropped.
                        st = SetupTemplateHelper.LoadFromServer(configtype);
                        // Prefers the saved operator, falls back to the first in the list, and
                        // ends null when the list is empty.
                        var first = OperatorInfos.FirstOrDefault(o => o.OperatorNo == st.OperatorNo);
                        if (first != null)
                        {
                            OperatorInfo = first;
                        }
                        else
                        {
                            OperatorInfo = OperatorInfos.FirstOrDefault();
                        }
                    }));
                }
            }
        }

        #region Request下购回数据
        /// <summary>
        /// Builds two requests from the operator's shared request header. The position query is
        /// keyed by product, group and asset account; the deal query only by product and group.
        /// Each request gets its own menu number looked up from its function code.
        /// </summary>
        private void GetOnRepurchaseInfos(AccountExpand value)
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpdsecuL_3_39DTO req_on_repurchase_pos = new ReqFuncpdsecuL_3_39DTO(op.CommonDTO);
            req_on_repurchase_pos.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_on_repurchase_pos.CommonDTO.function_code);
            req_on_repurchase_pos.pd_no = value.AccountInfo.Product_No;
            req_on_repurchase_pos.exch_group_no = value.AccountInfo.Exch_group_No;//投资账户组编号
            req_on_repurchase_pos.asset_acco_no = value.AccountInfo.AssetAccoNo;

            ReqFunctdsecuL_2_43DTO req_on_repurchase_trd_info = new ReqFunctdsecuL_2_43DTO(op.CommonDTO);
            req_on_repurchase_trd_info.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_on_repurchase_trd_info.CommonDTO.function_code);
            req_on_repurchase_trd_info.pd_no = value.AccountInfo.Product_No;
            req_on_repurchase_trd_info.exch_group_no = value.AccountInfo.Exch_group_No;
            // The request ids written to unique are not kept. Each reply is tied to its request
            // only through the callback passed to AsyncSend.
            string unique = string.Empty;

            // Both sends use the same timeout of 5000 and return before replies arrive. The two
            // replies can come back in either order.
            op.TradeLogic.AsyncSend(req_on_repurchase_pos, out unique, reqGetMagInfoList_OnReceviedCallBack, 5000);
            op.TradeLogic.AsyncSend(req_on_repurchase_trd_info, out unique, reqGetTrdInfoList_OnReceviedCallBack, 5000);
        }

        /// <summary>
        /// Handles the deal query reply. It unhooks itself, wraps every row as an OnRepo entry and
        /// merges it through UpdateOnRepurhasingInfo, which drops rows that do not match the
        /// current account.
        /// </summary>
        private void reqGetTrdInfoList_OnReceviedCallBack(ReqBaseDTO reqGetTrdInfoList, LDFastMessageAdapter unpacker)
        {
            reqGetTrdInfoList.OnReceviedCallBack -= reqGetTrdInfoList_OnReceviedCallBack;
            if (reqGetTrdInfoList.IsSuccess)
            {
                List<FunctdsecuL_2_43Model> lstTrd_sec = TrdSecuAcco.GetFunctdsecuL_2_43Models(reqGetTrdInfoList, unpacker);
                if (lstTrd_sec != null && lstTrd_sec.Count > 0)
                {
                    foreach (FunctdsecuL_2_43Model item in lstTrd_sec)
                    {
                        OnRepurhasingModelInfo model = new OnRepurhasingModelInfo(item, (int)OnRepurhasingType.OnRepo);

                        UpdateOnRepurhasingInfo(model);
                    }
                    // Set only when the reply held at least one row.
                    NeedUpdate = true;
                }
            }

        }

        /// <summary>
        /// Handles the position query reply the same way as the deal reply. Its rows are also
        /// wrapped as OnRepo entries and merged into the same list.
        /// </summary>
        private void reqGetMagInfoList_OnReceviedCallBack(ReqBaseDTO reqGetMagInfoList, LDFastMessageAdapter unpacker)
        {
            reqGetMagInfoList.OnReceviedCallBack -= reqGetMagInfoList_OnReceviedCallBack;
            if (reqGetMagInfoList.IsSuccess)
            {
                List<FuncpdsecuL_3_39Model> pdSecuPosi = ProductSecuPosi.GetFuncpdsecuL_3_39Models(reqGetMagInfoList, unpacker);
                if (pdSecuPosi != null && pdSecuPosi.Count > 0)
                {
                    foreach (FuncpdsecuL_3_39Model item in pdSecuPosi)
                    {
                        OnRepurhasingModelInfo model = new OnRepurhasingModelInfo(item, (int)OnRepurhasingType.OnRepo);

                        UpdateOnRepurhasingInfo(model);
                    }
                    NeedUpdate = true;
                }
            }

        }

        /// <summary>
        /// Live deal pushes from the trading data center. Each is merged like a query row, then the
        /// grid totals are refreshed.
        /// </summary>
        private void InStockTradingDataCenter_OnRepurchasingInfoUpdate(OnRepurhasingModelInfo obj)
        {
            UpdateOnRepurhasingInfo(obj);
            UpdateCalculateAggregates(gridView);
        }
        /// <summary>
        /// Serializes merges arriving from query replies and live pushes on different threads.
        /// </summary>
        object lockonreinfo = new Object();
        /// <summary>
        /// Entries are keyed by bond_repo_id plus OnReType. An existing entry is dropped once its
        /// status is no longer "2" or it belongs to another account, and is otherwise updated in
        /// place. A new entry is added only for the OnRepurhasingTrade direction with status "2"
        /// and the current account's product, group and asset account.
        /// </summary>
        private void UpdateOnRepurhasingInfo(OnRepurhasingModelInfo item)
        {
            lock (lockonreinfo)
            {
                var findinfo = OnRepurhasingInfoList.FirstOrDefault(o => o.bond_repo_id == item.bond_repo_id && o.OnReType == item.OnReType);
                if (findinfo != null)
                {
                    if (item.repo_status != "2" ||
                   AccountModelInfo == null ||
                   !(AccountModelInfo.AccountInfo.AssetAccoNo == item.asset_acco_no
                   && AccountModelInfo.AccountInfo.Exch_group_No == item.exch_group_no
                   && AccountModelInfo.AccountInfo.Product_No == item.pd_no))
                    {
                        // Runs synchronously on the UI thread, so the removal is done before the
                        // lock is released.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            OnRepurhasingInfoList.Remove(findinfo);
                        }));
                        return;
                    }
                    // Updates the existing object in place, so the collection itself raises no
                    // change.
                    findinfo.Update(item);
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // These conditions are checked on the UI thread, against the account
                        // selected at the moment the add runs.
                        if (item.order_dir == (int)TELVOTORTradeDirection.OnRepurhasingTrade &&
                            item.repo_status == "2" &&
                            AccountModelInfo != null &&
                            AccountModelInfo.AccountInfo.AssetAccoNo == item.asset_acco_no
                            && AccountModelInfo.AccountInfo.Exch_group_No == item.exch_group_no
                            && AccountModelInfo.AccountInfo.Product_No == item.pd_no)
                        {
                            // The list gets a new instance filled by Copy rather than the incoming
                            // object.
                            OnRepurhasingModelInfo newTrade = new OnRepurhasingModelInfo();
                            newTrade.Copy(item);
                            OnRepurhasingInfoList.Add(newTrade);
                        }
                    }));
                }
            }
        }


 

        /// <summary>
        /// 逆回购成交项
        /// </summary>
        public ObservableCollection<OnRepurhasingModelInfo> OnRepurhasingInfoList
        {
            // Created on first read, so the account setter's Clear never meets a null list.
            get
            {
                if (_onRepurhasingInfoList == null)
                    _onRepurhasingInfoList = new ObservableCollection<OnRepurhasingModelInfo>();
                return _onRepurhasingInfoList;
            }
            set { SetProperty(ref _onRepurhasingInfoList, value, "OnRepurhasingInfoList"); }
        }

        #endregion

        /// <summary>
        /// 具体的证券代码
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty(ref codeText, value, "CodeText"); }
        }

        /// <summary>
        /// 选中的证券代码信息
        /// </summary>
        public StockCodeInfo SelectedContractCode
        {
            // Acts only on a real change. It flags the first quote, queues the volume step and
            // available quantity on the UI thread, restarts quotes and resets the price, then sets
            // the name, blackout dates and cross button.
            get { return selectedContractCode; }
            set
            {
                if (selectedContractCode != value)
                {
                    //切换代码的时候把检查是否计算标志置为true，设置首次行情时分母为1 
                    IsFirstQuotaion = true;
                    SetProperty(ref selectedContractCode, value, "SelectedContractCode");

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (value != null)
                        {
                            // A code with MinUnit 0 gets a spin step of 10. A code with MinUnit
                            // 1000 steps by 1000.
                            if (value.MinUnit == 0)
                            {
                                VolumeSmallChange = 10;
                            }
                            else
                            {
                                VolumeSmallChange = value.MinUnit;
                            }
                        }
                        // Runs inside the queued action, after the setter returns, so it sees the
                        // new code.
                        SetEnableCount();
                    }));
                    //证券代码变化时请求该合约对应行情
                    ReqLastQuotation();
                    if (value == null)
                    {
                        StockName = "";
                    }
                    else
                    {
                        StockName = value.StockName;
                    }

                    if (value != null)
                    {
                        CrossButtonVisibility = Visibility.Visible;
                        // Blackout dates come from the exchange of the new code.
                        BlackoutDates = new ObservableCollection<DateTime>(
                            ConfigCenter.Instance.GetNoTradeDateInfos(value.Exchange_no));
                    }
                    else
                    {
                        BlackoutDates = new ObservableCollection<DateTime>();
                        CrossButtonVisibility = Visibility.Hidden;
                    }
                }
            }
        }
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get
            {
                return stockName;
            }

            set
            {
                SetProperty(ref stockName, value, "StockName");
            }
        }

        /// <summary>
        /// 实时行情数据
        /// </summary>
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set { SetProperty(ref _realTimeData, value, "RealTimeData"); }
        }

        private double priceStepValue = 0.005;
        /// <summary>
        /// 价格设定步长
        /// </summary>
        public double PriceStepValue
        {
            get { return priceStepValue; }
            set { SetProperty(ref priceStepValue, value, "PriceStepValue"); }
        }

        int _pricedecimal = 3;
        /// <summary>
        /// 价格的精度
        /// </summary>
        public int PriceDecimal
        {
            get
            {
                return _pricedecimal;
            }
            set
            {
                SetProperty(ref _pricedecimal, value, "PriceDecimal");
            }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        double? _price = 0;
        /// <summary>
        /// Null becomes 0. With a code selected, the value is rounded to the code's Precision; for
        /// example, Precision 3 turns 2.34567 into 2.346. Without a code, the value is kept as
        /// typed.
        /// </summary>
        public double? Price
        {
            get
            {
                return _price;
            }
            set
            {
                if (value == null) value = 0;
                if (SelectedContractCode != null)
                {
                    value = Math.Round(value.Value, SelectedContractCode.Precision);//设置小数点精度  
                }
                SetProperty(ref _price, value, "Price");

            }
        }

        public bool IsSelectAll
        {
            get { return _isSelectAll; }
            set { SetProperty(ref _isSelectAll, value, "IsSelectAll"); }
        }

        public bool IsSelect5
        {
            get { return _isSelect5; }
            set { SetProperty(ref _isSelect5, value, "IsSelect5"); }
        }
        public bool IsSelect2
        {
            get { return _isSelect2; }
            set { SetProperty(ref _isSelect2, value, "IsSelect2"); }
        }
        public bool IsSelect3
        {
            get { return _isSelect3; }
            set { SetProperty(ref _isSelect3, value, "IsSelect3"); }
        }
        public bool IsSelect4
        {
            get { return _isSelect4; }
            set { SetProperty(ref _isSelect4, value, "IsSelect4"); }
        }
        /// <summary>
        /// 报单份数（正回购是成本金额， 逆回购是*）
        /// </summary>
        long? _volume = 0;
        /// <summary>
        /// Null becomes 0. With both a code and an account selected, the value is cut down to a
        /// whole multiple of MinUnit.
        /// </summary>
        public long? Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                if (value == null) value = 0;
                if (SelectedContractCode != null && AccountModelInfo != null)
                {
                    // A non-positive MinUnit is written back into the selected code object as 10,
                    // so later readers of MinUnit also see 10.
                    if (SelectedContractCode.MinUnit <= 0) SelectedContractCode.MinUnit = 10;
                    // Long division truncates toward zero. With MinUnit 10, 1234 becomes 1230 and
                    // -15 becomes -10.
                    value = (value / SelectedContractCode.MinUnit) * SelectedContractCode.MinUnit;  //取整手数
                }
                SetProperty(ref _volume, value, "Volume");
            }
        }

        /// <summary>
        /// Spin step for the volume box, taken from the code's MinUnit or 10.
        /// </summary>
        private double _VolumeSmallChange;
        public double VolumeSmallChange
        {
            get
            {
                return _VolumeSmallChange;
            }
            set
            {
                SetProperty(ref _VolumeSmallChange, value, "VolumeSmallChange");
            }
        }

        /// <summary>
        /// Written only by SetEnableCount and by the account setter's reset to 0. SetVolumByCheck
        /// takes its percentages of this value.
        /// </summary>
        long _enablecount;
        /// <summary>
        /// 数量可用
        /// </summary>
        public long EnableCount
        {
            get { return _enablecount; }
            set
            {
                SetProperty(ref _enablecount, value, "EnableCount");
            }
        }

        private string _enablecountname;
        public string EnableCountName
        {
            get { return _enablecountname; }
            set { SetProperty(ref _enablecountname, value, "EnableCountName"); }
        }

        private string _volumeName;
        public string VolumeName
        {
            get { return _volumeName; }
            set { SetProperty(ref _volumeName, value, "VolumeName"); }
        }

        /// <summary>
        /// Over-long remarks are kept but logged as an error message.
        /// </summary>
        private string _remarkInfo;
        public string RemarkInfo
        {
            get { return _remarkInfo; }
            set
            {
                // The length check runs only when SetProperty reports a change, so the same long
                // text set twice warns once.
                if (SetProperty(ref _remarkInfo, value, "RemarkInfo"))
                {
                    if (!string.IsNullOrWhiteSpace(value) && value.Length > 50)
                    {
                        MessageLogCenter.Instance.AddErrorMessage(
                       "备注字段已输入超过50个字符，请注意", 0, 0, null);
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Sets the date input mode, hooks the bond-code, deal and position events before querying,
        /// and loads the current repo positions. It then sets labels, picks the first account and
        /// builds the end time. After that it loads shortcut percentages and saved settings, and
        /// subscribes to the stop-work event.
        /// </summary>
        public bool Init()
        {
            if (ConfigDataCenter.IsPBSystem)
            {
                TimeInputMode = InputMode.DateTimePicker;
            }
            else
            {
                TimeInputMode = InputMode.DatePicker;
            }

            bool result = false;
            try
            {
                // Subscribed before QueryBondCodeInfo so the reply to that query is not missed.
                ContractCodeCenter.OnBondCodeInfoRecevied += Instance_OnBondCodeInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRepurchasingInfoUpdate += InStockTradingDataCenter_OnRepurchasingInfoUpdate;
                ContractCodeCenter.QueryBondCodeInfo();
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnPositionUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += Instance_OnPositionsUpdated;
                // Snapshot of positions already held by the data center. Later changes arrive
                // through the two position events hooked just above.
                GetPositions();

                VolumeUnit = "张";
                EnableCountUnit = "张";
                EnableCountName = "可融数量";
                VolumeName = "融资数量";

                // Going through the property starts the account's queries and trader list.
                // IntSetConfig may switch to the saved account right after, which runs all of it
                // again.
                if (AccountHelper.Accounts.Count > 0)
                    AccountModelInfo = AccountHelper.Accounts[0];


                // InitDate is read as eight digits: characters 0-3 are the year, 4-5 the month and
                // 6-7 the day. A shorter value makes Substring throw, and the empty catch then
                // leaves CommandEndDate unset.
                string strInitDate = OperatorManager.Instance.GetOperatorInfo().InitDate.ToString();
                CommandEndDate = new DateTime(Int32.Parse(strInitDate.Substring(0, 4)),
                                              Int32.Parse(strInitDate.Substring(4, 2)),
                                              Int32.Parse(strInitDate.Substring(6, 2)),
                                              15, 0, 0);//截至时间默认为当天的15：00
            }
            catch { }
            // Runs outside the try, so shortcut labels are set even when a step inside the try
            // threw.
            InitKJParam();
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            // Settings are saved when a stop-work event is published, as well as in UnInit.
            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            return result;
        }

        /// <summary>
        /// Restores the saved account by matching all four keys: asset account, company, group and
        /// product. Without a match it takes the first account. It then applies both lock flags.
        /// </summary>
        private void IntSetConfig()
        {
            if (st != null)
            {
                // With a null account list, the account chosen earlier in Init stays.
                if (AccountHelper.Accounts != null)
                {
                    AccountModelInfo = AccountHelper.Accounts.FirstOrDefault(o => o.AccountInfo.AssetAccoNo == st.AssetAccoNo
                        && o.AccountInfo.CoNo == st.CoNo
                        && o.AccountInfo.Exch_group_No == st.Exch_group_No
                        && o.AccountInfo.Product_No == st.Product_No);
                    if (AccountModelInfo == null)
                    {
                        AccountModelInfo = AccountHelper.Accounts.FirstOrDefault();
                    }
                }
                IsLockAccount = st.IsLockAccount;
                // Going through the setter means a true value immediately copies the current
                // operator number into st.
                IsLockOperator = st.IsLockOperator;

            }
        }

        bool _IsLockAccount = false;
        /// <summary>
        /// Only a real change reaches SetProperty.
        /// </summary>
        public bool IsLockAccount
        {
            get
            {
                return _IsLockAccount;
            }
            set
            {
                if (_IsLockAccount != value)
                {
                    SetProperty(ref _IsLockAccount, value, "IsLockAccount");
                }
            }
        }

        bool _IsLockOperator = false;
        /// <summary>
        /// Turning the lock on, with an account selected, stores the current operator number into
        /// st, or 0 when none is selected.
        /// </summary>
        public bool IsLockOperator
        {
            get { return _IsLockOperator; }
            set
            {
                SetProperty(ref _IsLockOperator, value, "IsLockOperator");
                if (value)
                {
                    if (AccountModelInfo != null)
                    {
                        st.OperatorNo = OperatorInfo == null ? 0 : OperatorInfo.OperatorNo;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the lock flags, the account keys when an account is selected, and the operator
        /// number (0 if none) into st, then saves st to the server. Called by UnInit and
        /// ForceToSave.
        /// </summary>
        public void SaveSetConfig()
        {
            st.IsLockAccount = IsLockAccount;
            st.IsLockOperator = IsLockOperator;

            if (AccountModelInfo != null)
            {
                st.AssetAccoNo = AccountModelInfo.AccountInfo.AssetAccoNo;
                st.Product_No = AccountModelInfo.AccountInfo.Product_No;
                st.Exch_group_No = AccountModelInfo.AccountInfo.Exch_group_No;
                st.CoNo = AccountModelInfo.AccountInfo.CoNo;
            }

            st.OperatorNo = OperatorInfo == null ? 0 : OperatorInfo.OperatorNo;


            SetupTemplateHelper.SaveToServer(st, configtype);
        }
        private void ForceToSave(StopWorkEventArg obj)
        {
            SaveSetConfig();
        }

        /// <summary>
        /// A null list is ignored. Otherwise a copy of the list is assigned synchronously on the UI
        /// thread.
        /// </summary>
        void Instance_OnBondCodeInfoRecevied(List<BondCodeInfo> StockInfoModels)
        {
            if (StockInfoModels == null) return;

            Dispatcher.Invoke(new Action(() =>
            {
                BondInfos = StockInfoModels.ToList();
            }));
        }

        /// <summary>
        /// Handler for a code picker. It unhooks itself after one selection and sets CodeText
        /// before SelectedContractCode, so the box shows the code when the selection logic runs.
        /// </summary>
        void Instance_OnSelectCode(WELVAVEX.Client.ContractCode.StockCodeSelectViewModel model, StockCodeInfo selectCode)
        {
            model.OnSelectCode -= Instance_OnSelectCode;
            if (selectCode != null)
            {
                CodeText = selectCode.StockCode;
                SelectedContractCode = selectCode;
            }
        }

        #region 请求行情
        /// <summary>
        /// 查询债券行情
        /// </summary>
        public void ReqLastQuotation()
        {
            // Arms autoPrice and clears the old quote and price, so the previous code's values are
            // never shown against the new one. With no code it stops there; otherwise it replaces
            // this instance's quote subscription with the new code.
            autoPrice = true;
            RealTimeData = null;
            Price = 0;
            if (SelectedContractCode == null)
            {
                return;
            }
            else
            {
                QuotationDataCenter.Instance.ResetSubQuotation(SelectedContractCode.StockCodeNo, SelectedContractCode.Exchange_no, SelectedContractCode.StockCode, this);

            }
        }

        /// <summary>
        /// 收到行情回调
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null || SelectedContractCode == null)
            {
                return;
            }
            UpdateQuotation(obj.stockData);
            if (IsFirstQuotaion)
            {
                if (oldIndex != -1)
                {
                    SetVolumByCheck();
                }
                // Cleared after the first quote, so later quotes do not overwrite a volume the
                // user edited.
                IsFirstQuotaion = false;
            }
        }

        /// <summary>
        /// 更新行情
        /// </summary>
        /// <param name="marketData"></param>
        private void UpdateQuotation(StockLevelRealTimeData marketData)
        {
            // Rebuilt from every quote, whether or not the price is filled in.
            RealTimeData = new StockRealTime(SelectedContractCode.StockCodeNo, SelectedContractCode.StockName, marketData, null);
            if (autoPrice)
            {
                // Prices arrive as integers scaled by PriceUnit, and a last price of 0 falls back
                // to the previous close. For example, NewPrice 2350 with PriceUnit 1000 gives
                // 2.35, which the Price setter then rounds to the code's precision.
                double fPriceUnit = marketData.PriceUnit;
                int iNewPrice = marketData.NewPrice;
                if (iNewPrice == 0)
                {
                    if (iNewPrice == 0)
                    {
                        if (iNewPrice == 0)
                        {
                            iNewPrice = marketData.PrevClose;
                        }
                    }
                }
                Price = (double)(iNewPrice) / fPriceUnit;
                autoPrice = false;
            }

        }
        #endregion
        #region 可用数量计算
        /// <summary>
        /// Static, so position updates of every instance of this view model are serialized
        /// together.
        /// </summary>
        private static readonly object posLock = new object();

        /// <summary>
        /// Batch position event. exchGroupNo is not used, and each row goes through the same filter
        /// as a single update.
        /// </summary>
        void Instance_OnPositionsUpdated(string exchGroupNo, System.Collections.Generic.List<StockPositionInfoModel> newPositions)
        {
            lock (posLock)
            {

                foreach (var position in newPositions)
                {
                    UpdatePosition(position);
                }
            }

        }

        void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            lock (posLock)
            {
                UpdatePosition(newPosition);
            }

        }
        /// <summary>
        /// Repo positions for the two repo codes only. New entries are added on the UI thread,
        /// while updates to existing ones happen on the caller's thread under posLock.
        /// </summary>
        List<StockPositionInfo> PositionInfos = new List<StockPositionInfo>();

        /// <summary>
        /// Rebuilds the list from the data center snapshot. Adds are queued with BeginInvoke, so
        /// the list fills after Init's current work finishes.
        /// </summary>
        private void GetPositions()
        {
            PositionInfos.Clear();
            var list = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo();
            foreach (var item in list)
            {
                //回购的记录
                if (item.Stock_code == "888880" || item.Stock_code == "131990")  //888880 上证 131990 深证
                {
                    var model = new StockPositionInfo(item);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {

                        PositionInfos.Add(model);
                    }));

                }

            }
        }

        /// <summary>
        /// 持仓只处理回购的记录
        /// </summary>
        /// <param name="newPosition"></param>
        private void UpdatePosition(StockPositionInfoModel newPosition)
        {
            // Positions for other codes are ignored entirely and do not trigger a recompute.
            if (newPosition.Stock_code == "888880" || newPosition.Stock_code == "131990") //上证/深证 
            {
                // Matched by group, asset account and code number. A new key is inserted at the
                // front on the UI thread.
                StockPositionInfo position = PositionInfos.FirstOrDefault(p => p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.StockCodeNo == newPosition.StockCodeNo);
                if (position != null)
                {
                    position.Update(newPosition);
                }
                else
                {
                    var model = new StockPositionInfo(newPosition);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PositionInfos.Insert(0, model);
                    }));
                }
                SetEnableCount();
            }
        }
        #endregion


        /// <summary>
        /// Needs both an account and a code, and yields 0 otherwise. The position is matched by
        /// group, asset account, product and the code's exchange, not by the code itself. Its
        /// command-available quantity is cut down to a whole multiple of MinQty, which counts as 10
        /// when it is 0.
        /// </summary>
        private void SetEnableCount()
        {
            if (AccountModelInfo != null && SelectedContractCode != null)
            {
                var findpos = PositionInfos.FirstOrDefault(o => o.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No
                    && o.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo
                    && o.Product_No == AccountModelInfo.AccountInfo.Product_No
                    && o.Exchange_no == SelectedContractCode.Exchange_no);
                if (findpos != null)
                {
                    double minqty = SelectedContractCode.MinQty == 0 ? 10 : SelectedContractCode.MinQty;
                    // With 12345 available and MinQty 100, the result is 12300. With MinQty 0
                    // (used as 10), the result is 12340.
                    EnableCount = (findpos.Command_available_qty.ConvertToInt64() / minqty.ConvertToInt64()) * minqty.ConvertToInt64();
                }
                else
                {
                    EnableCount = 0;
                }

            }
            else
            {
                EnableCount = 0;
            }
        }

        #region 下委托
        //确认指令输入控件是正确的
        private bool ValidateControl(bool isOrder = false)
        {
            if (AccountModelInfo == null)
            {
                Alert("请先选择一个交易账户！");
                return true;
            }
            if (SelectedContractCode == null || SelectedContractCode.StockCode == null || SelectedContractCode.StockCode.Length == 0)
            {
                Alert("请先选择一个证券代码！");
                return true;
            }
            if (isOrder)
            {
                //价格必须为0.005的整数倍                
                if (SmallChangeRule())
                {
                    Alert("不符合最小价差规则，最小价差为0.005");
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Focus moves only after the alert, through the dispatcher queue.
                        ControlFocusEvent(EntrustPrice);
                    }));
                    return true;
                }
            }

            if (Volume == 0)
            {
                Alert("请输入指令数量！");
                return true;
            }
            // A null trader is accepted while the selector is hidden, and SendOrder then sends
            // executor 0.
            if (OperatorInfo == null && IsOperatorVisiable == Visibility.Visible)
            {
                Alert("请选择交易员！");
                return true;
            }

            // Raised only when every check passes, so bound price displays refresh from the stored
            // value.
            OnPropertyChanged("Price");

            return false;
        }
        /// <summary>
        ///验证价格是否为小变动价位整数倍
        /// </summary>
        /// <returns></returns>
        private bool SmallChangeRule()
        {
            //价格=Price
            return ((Price.Value * 1000).ConvertToInt() % 5) > 0;
        }

        /// <summary>
        /// Direction sent in both the command request and the risk trial request.
        /// </summary>
        int nOrderDir = (int)TELVOTORTradeDirection.OnRepurhasingTrade;

        /// <summary>
        /// 下委托
        /// </summary>
        private void DoOrder()
        {
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.ReversePurchaseCommand, "befor_order_dorisk", false))
            {
                DoRiskCalc();
                return;
            }
            if (ValidateControl(true)) return;
            if (BeforOrderConfirm(Volume.Value))
            {
                SendOrder();
            }
        }

        /// <summary>
        /// Builds the command request from the selected account, code, trader, price and volume,
        /// and sends it asynchronously. The reply goes to Instance_OnReceviedCallBack.
        /// </summary>
        private void SendOrder()
        {
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            //指令下达
            ReqFunctdsecuL_3_1DTO req_order = new ReqFunctdsecuL_3_1DTO(op.CommonDTO);
            req_order.co_no = AccountModelInfo.AccountInfo.CoNo;
            req_order.pd_no = AccountModelInfo.AccountInfo.Product_No;
            req_order.exch_group_no = AccountModelInfo.AccountInfo.Exch_group_No;
            req_order.asset_acco_no = AccountModelInfo.AccountInfo.AssetAccoNo;
            req_order.exch_no = SelectedContractCode.Exchange_no;
            req_order.stock_code = SelectedContractCode.StockCode;
            req_order.comm_batch_no = op.GetMaxCommandBatchNo();
            // OperatorInfo is dereferenced while the selector is visible; ValidateControl's trader
            // check covers that case on the direct order path.
            req_order.comm_executor = IsOperatorVisiable == System.Windows.Visibility.Visible ? OperatorInfo.OperatorNo : 0; //指令执行人为交易员
            req_order.comm_dir = nOrderDir;
            req_order.comm_limit_price = Price.Value;
            req_order.comm_qty = (double)Volume.Value;

            // The amount is Volume times 100; for example, a volume of 1000 gives 100000.
            req_order.comm_amt = Volume.Value * 100;
            // PB mode always uses the operator's InitDate. Otherwise the date part of
            // CommandEndDate is sent as yyyyMMdd digits.
            req_order.comm_end_date = ConfigDataCenter.IsPBSystem ? OperatorManager.Instance.GetOperatorInfo().InitDate : Convert.ToInt32(CommandEndDate.ToString("yyyyMMdd")); //指令截止日期
            // 15:00:00 becomes 150000.
            req_order.comm_end_time = Convert.ToInt32(CommandEndDate.ToString("HHmmss"));//指令截止时间
            req_order.comm_oper_way = "19"; //操作方式 19代表融资
                                            // 备注信息
            string sbName = string.IsNullOrWhiteSpace(RemarkInfo) ? "" : ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + RemarkInfo + ";" + Environment.NewLine;
            req_order.remark_info = sbName;

            //发送
            string unique;
            op.TradeLogic.AsyncSend(req_order, out unique, Instance_OnReceviedCallBack, 5000);
        }

        /// <summary>
        /// Returns true without asking when befor_confirm is off. Otherwise it rounds Price, shows
        /// a summary and returns the user's answer.
        /// </summary>
        private bool BeforOrderConfirm(double cashcount)
        {
            bool isConfirmed = true;
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.ReversePurchaseCommand, "befor_confirm", true))
            {
                String strMsgInfo = string.Empty;
                Price = Math.Round(Price.Value, SelectedContractCode.Precision);
                strMsgInfo += this.AccountModelInfo.ToString() + "\n";
                strMsgInfo += "证券代码：" + SelectedContractCode.StockCode + "\n";
                strMsgInfo += "回购利率：" + string.Format("{0}{1}", Price, "%") + "\n";
                strMsgInfo += "计息天数：" + SelectedContractCode.Cash_capt_days + "\n";
                strMsgInfo += "回购金额：" + string.Format("{0:N}{1}", cashcount * 100, "元") + "\t\n";
                // Interest is amount × rate ÷ 36500 × days. For example, cashcount 1000 gives
                // amount 100000, and at rate 2.5 over 7 days that is 47.945…, shown as 47.95.
                strMsgInfo += "回购利息：" + string.Format("{0:N2}{1}", (cashcount * 100 * Price / 36500) * SelectedContractCode.Cash_capt_days, "元") + "\n";
                if (this.Confirm(strMsgInfo, "正回购指令二次确认") == true)//指令输入项确认
                {
                    isConfirmed = true;
                }
                else
                {
                    isConfirmed = false;
                }
            }
            return isConfirmed;
        }

        /// <summary>
        /// Converts a count when the unit label changes: switching to "万元" divides by 100, and any
        /// other change multiplies by 100. Integer division truncates, so 150 becomes 1.
        /// </summary>
        private int GetCount(string uintold, string uintnew, int oldcount)
        {
            int iNewCount = oldcount;
            if (uintold != uintnew)
            {
                if (uintnew == "万元")
                {
                    iNewCount = oldcount / 100;
                }
                else
                {
                    iNewCount = oldcount * 100;
                }
            }
            return iNewCount;
        }

        //下单回调
        private void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            string MsgInfo = string.Empty;

            if (ConfigCenter.Instance.GetConfigBool(ConfigType.ReversePurchaseCommand, "after_confirm", true))
            {
                if (req.IsSuccess)
                {
                    List<FunctdsecuL_3_1Model> apprModels = TrdSecuAppr.GetFunctdsecuL_3_1Models(req, unpacker);

                    // Reads the command id from the first returned row.
                    MsgInfo = "指令下达成功，指令序号：" + apprModels[0].comm_id;
                }
                else
                {
                    MsgInfo = "指令下达失败：" + req.ErrorMessage;
                }

                Dispatcher.Invoke(new System.Action(() =>
                {
                    Alert(MsgInfo, "指令下达后反馈", 13);
                }));

            }
            // Field clearing happens only when the command was accepted.
            if (req.IsSuccess)
                AffterOrderInitCode();


            Dispatcher.Invoke(new System.Action(() =>
            {
                ControlFocusEvent(StockCodeBox);
            }));

        }

        /// <summary>
        /// Queued on the UI thread. clean_code clears both code and price, and clean_qty, which
        /// defaults to on, clears the volume.
        /// </summary>
        private void AffterOrderInitCode()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConfigCenter.Instance.GetConfigBool(ConfigType.ReversePurchaseCommand, "clean_code", false))
                {
                    CodeText = "";
                    // Clearing the code also resets Price through ReqLastQuotation, whether or not
                    // the next price flag is set.
                    SelectedContractCode = null;
                }
                if (ConfigCenter.Instance.GetConfigBool(ConfigType.ReversePurchaseCommand, "clean_code", false))
                {
                    Price = 0;
                }
                if (ConfigCenter.Instance.GetConfigBool(ConfigType.ReversePurchaseCommand, "clean_qty", true))
                {
                    Volume = 0;
                }
            }
           ));

        }
        #endregion

        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        ICommand riskCalcCommand;
        public ICommand RiskCalcCommand
        {
            get
            {
                if (riskCalcCommand == null)
                {
                    riskCalcCommand = new DelegateCommand(DoRiskCalc);
                }
                return riskCalcCommand;
            }
        }

        //风险试算之后再下单
        public void DoRiskCalc()
        {
            if (ValidateControl(false)) return;
            //报单
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrksecuL_4_7DTO req_risk = new ReqFuncrksecuL_4_7DTO(op.CommonDTO);
            req_risk.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_risk.CommonDTO.function_code);
            req_risk.co_no = req_risk.CommonDTO.opor_co_no;
            req_risk.pd_no = AccountModelInfo.AccountInfo.Product_No;
            req_risk.exch_group_no = AccountModelInfo.AccountInfo.Exch_group_No;
            req_risk.asset_acco_no = AccountModelInfo.AccountInfo.AssetAccoNo;
            req_risk.exch_no = SelectedContractCode.Exchange_no;
            req_risk.stock_code = SelectedContractCode.StockCode;
            req_risk.order_dir = nOrderDir;
            // In "张" units the volume is sent as is; any other unit multiplies it by 100.
            req_risk.order_qty = VolumeUnit == "张" ? Volume.Value : Volume.Value * 100;
            req_risk.order_price = Price.Value;

            req_risk.trig_stage_type =  1;//下单前试算

            string unique;
            op.TradeLogic.AsyncSend(req_risk, out unique, Instance_OnRiskReceviedCallBack, 5000);
        }

        /// <summary>
        /// Three outcomes. No rows means a pass. If every row with compli_trig_id 0 also has action
        /// "0", that is a pass too. Otherwise the hit rows are listed. Each branch lets the user
        /// confirm and send, and a failed request is only logged.
        /// </summary>
        void Instance_OnRiskReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnRiskReceviedCallBack;
            if (req.IsSuccess)
            {
                List<FuncrksecuL_4_7Model> riskList = RiskSecuRisk.GetFuncrksecuL_4_7Models(req, unpacker);
                int iIsCalc = riskList.Count();
                string strMsgInfo = "";
                if (iIsCalc <= 0)
                {
                    strMsgInfo += this.AccountModelInfo.ToString() + "\n";
                    strMsgInfo += "证券代码：" + SelectedContractCode.StockCode + "\n";
                    strMsgInfo += "回购利率：" + string.Format("{0}{1}", Price, "%") + "\n";
                    strMsgInfo += "计息天数：" + SelectedContractCode.Cash_capt_days + "\n";
                    strMsgInfo += "回购金额：" + string.Format("{0:N}{1}", Volume * 100, "元") + "\t\n";
                    strMsgInfo += "回购利息：" + string.Format("{0:N2}{1}", ((Volume * 100) * Price) / 36500 * SelectedContractCode.Cash_capt_days, "元") + "\n";
                    Dispatcher.Invoke(new System.Action(() =>
                    {
                        StackPanel panelContent = CreateStackPanel("", strMsgInfo);
                        if (this.ConfirmObject(panelContent, "风险试算通过,是否立即下单") == true)
                        {
                            SendOrder();
                        }
                    }));


                }
                else if (riskList.Count(p => p.risk_rule_action == "0" && p.compli_trig_id == 0) == riskList.Count(o => o.compli_trig_id == 0))//指令通过
                {
                    strMsgInfo = "";
                    strMsgInfo += this.AccountModelInfo.ToString() + "\n";
                    strMsgInfo += "证券代码：" + SelectedContractCode.StockCode + "\n";
                    strMsgInfo += "回购利率：" + string.Format("{0}{1}", Price, "%") + "\n";
                    strMsgInfo += "计息天数：" + SelectedContractCode.Cash_capt_days + "\n";
                    strMsgInfo += "回购金额：" + string.Format("{0:N}{1}", Volume * 100, "元") + "\t\n";
                    strMsgInfo += "回购利息：" + string.Format("{0:N2}{1}", ((Volume * 100) * Price) / 36500 * SelectedContractCode.Cash_capt_days, "元") + "\n";

                    Dispatcher.Invoke(new System.Action(() =>
                    {
                        StackPanel panelContent = CreateStackPanel("", strMsgInfo);
                        if (this.ConfirmObject(panelContent, "风险试算通过,是否立即下单") == true)
                        {
                            SendOrder();
                        }
                    }));
                }
                else 
                {
                    //指令不通过。。拿到风控类型  指令穿透类型
                    var hiterrs = riskList.Where(p => p.risk_rule_action != "0"
                        && p.compli_trig_id == 0);
                    foreach (var item in hiterrs)
                    {
                        var risk_rule_action = item.risk_rule_action;
                        var info = item.remark_info;
                        var actionname = WELVAVEX.Client.DataCenter.DataDictionaryCenter.Instance.GetNameByFieldValue("risk_rule_action", risk_rule_action);
                        // Rows with an empty remark are skipped. A single-space remark is shown as
                        // "无", and a dictionary name of "0" is replaced by readable text.
                        if (info != "")
                        {
                            if (info == " ")
                                info = "无";
                            if (actionname == "0") actionname = "无触发任何风险类型";
                            string hiterr = string.Format("合规触发类型：{0}\n合规触发信息：{1}\n风险合规序号：{2}\n\n", actionname, info, item.client_risk_rule_id);
                            strMsgInfo += hiterr;
                        }
                    }
                    Dispatcher.Invoke(new System.Action(() =>
                    {
                        StackPanel panelContent = CreateStackPanel("", strMsgInfo);
                        if (this.ConfirmObject(panelContent, "风险试算完毕,是否立即下单") == true)
                        {
                            SendOrder();
                        }
                    }));

                }

            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage, 0, 0, null);
            }
        }

        #region 快捷键定义       
        /// <summary>
        /// The OK key runs DoOrder.
        /// </summary>
        ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoOrder);
                }
                return okCommand;
            }
        }

        ICommand _setParamCommand;

        /// <summary>
        /// Opens the parameter dialog. On OK it reloads the shortcut percentages, since the dialog
        /// may change them.
        /// </summary>
        public ICommand SetParamCommand
        {
            get
            {
                if (_setParamCommand == null)
                {
                    _setParamCommand = new DelegateCommand(() =>
                    {
                        DlgRepurchaseCommandparamViewModel dlgvm = new DlgRepurchaseCommandparamViewModel();
                        var _rtn = ShowDialog<DlgRepurchaseCommandparamView>(dlgvm);
                        if (_rtn == true)
                        {
                            InitKJParam();
                        }
                    });
                }

                return _setParamCommand;
            }
        }
        string kJQty1_Content;
        public string KJQty1_Content
        {
            get
            {
                return kJQty1_Content;
            }
            set
            {
                SetProperty(ref kJQty1_Content, value, "KJQty1_Content");
            }
        }

        string kJQty2_Content;
        public string KJQty2_Content
        {
            get { return kJQty2_Content; }
            set { SetProperty(ref kJQty2_Content, value, "KJQty2_Content"); }
        }

        string kJQty3_Content;
        public string KJQty3_Content
        {
            get { return kJQty3_Content; }
            set { SetProperty(ref kJQty3_Content, value, "KJQty3_Content"); }
        }

        string kJQty4_Content;
        public string KJQty4_Content
        {
            get { return kJQty4_Content; }
            set { SetProperty(ref kJQty4_Content, value, "KJQty4_Content"); }
        }
        string kJQty5_Content;
        public string KJQty5_Content
        {
            get { return kJQty5_Content; }
            set { SetProperty(ref kJQty5_Content, value, "KJQty5_Content"); }
        }
        /// <summary>
        /// Shortcut percentages of EnableCount, loaded by InitKJParam.
        /// </summary>
        public double KJQty1 = 0;
        public double KJQty2 = 0;
        public double KJQty3 = 0;
        public double KJQty4 = 0;
        public double KJQty5 = 0;

        bool _isSelectKJQ1 = false;
        public bool IsSelectKJQ1
        {
            get { return _isSelectKJQ1; }
            set { SetProperty(ref _isSelectKJQ1, value, "IsSelectKJQ1"); }
        }
        bool _isSelectKJQ2 = false;
        public bool IsSelectKJQ2
        {
            get { return _isSelectKJQ2; }
            set { SetProperty(ref _isSelectKJQ2, value, "IsSelectKJQ2"); }
        }
        bool _isSelectKJQ3 = false;
        public bool IsSelectKJQ3
        {
            get { return _isSelectKJQ3; }
            set { SetProperty(ref _isSelectKJQ3, value, "IsSelectKJQ3"); }
        }
        bool _isSelectKJQ4 = false;
        public bool IsSelectKJQ4
        {
            get { return _isSelectKJQ4; }
            set { SetProperty(ref _isSelectKJQ4, value, "IsSelectKJQ4"); }
        }
        bool _isSelectKJQ5 = false;
        public bool IsSelectKJQ5
        {
            get { return _isSelectKJQ5; }
            set { SetProperty(ref _isSelectKJQ5, value, "IsSelectKJQ5"); }
        }
        /// <summary>
        /// Read from the is_KJQ setting, which defaults to true.
        /// </summary>
        public bool iskjq = true;
        /// <summary>
        /// Decimal places kept for the shortcut percentages.
        /// </summary>
        private int KJQtyDec = 1;
        /// <summary>
        /// Index of the last applied shortcut, or -1 when none is applied. OnQuotationRecevied
        /// checks it before reapplying.
        /// </summary>
        private int oldIndex = -1;
        /// <summary>
        /// Volume computed by the last shortcut.
        /// </summary>
        private long CurrentDenominator = 1;
        /// <summary>
        /// Set to "buy" in the constructor.
        /// </summary>
        string _bsModelType = string.Empty;
        public string BSModelType
        {
            get
            {
                return _bsModelType;
            }
            set
            {
                SetProperty(ref _bsModelType, value, "BSModelType");
            }

        }

        /// <summary>
        /// 初始化快捷参数设置
        /// </summary> 
        private void InitKJParam()
        {
            iskjq = ConfigCenter.Instance.GetConfigBool(configtype, "is_KJQ", true);
            KJQty1 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value1", 20), KJQtyDec);
            KJQty2 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value2", 25), KJQtyDec);
            KJQty3 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value3", 33), KJQtyDec);
            KJQty4 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value4", 50), KJQtyDec);
            KJQty5 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value5", 100), KJQtyDec);

            KJQty1_Content = Math.Round(KJQty1, KJQtyDec) + "%";
            KJQty2_Content = Math.Round(KJQty2, KJQtyDec) + "%";
            KJQty3_Content = Math.Round(KJQty3, KJQtyDec) + "%";
            KJQty4_Content = Math.Round(KJQty4, KJQtyDec) + "%";
            KJQty5_Content = Math.Round(KJQty5, KJQtyDec) + "%";
        }
        #region 快捷输入数量设置分母

        /// <summary>
        /// Returns true, after an alert, when no usable code is selected.
        /// </summary>
        private bool ValidateControl_SetVolumByCheck()
        {
            if (SelectedContractCode == null || SelectedContractCode.StockCode == null || SelectedContractCode.StockCode.Length == 0)
            {
                Alert("请先选择一个证券代码！");
                return true;
            }
            return false;
        }


        /// <summary>
        /// 快捷键选择数量的时候设置分母 
        /// </summary>
        public void SetVolumByCheck()
        {
            if (ValidateControl_SetVolumByCheck())
            {
                IsSelectKJQ5 = IsSelectKJQ4 = IsSelectKJQ3 = IsSelectKJQ2 = IsSelectKJQ1 = false;
                ControlFocusEvent(StockCodeBox);
                oldIndex = -1;
                return;//错误条件跳出方法
            }
            if (Price < 0.00001)
            {
                IsSelectKJQ5 = IsSelectKJQ4 = IsSelectKJQ3 = IsSelectKJQ2 = IsSelectKJQ1 = false;
                Alert("请输入订单价格！");
                ControlFocusEvent(StockCodeBox);
                oldIndex = -1;
                return;
            }
            int OneOfPos = 0;//序号
            //预先将5个数组合成一个数组，方便计算
            bool[] countBool = new bool[] { IsSelectKJQ1, IsSelectKJQ2, IsSelectKJQ3, IsSelectKJQ4, IsSelectKJQ5 };
            //遍历5个数组  看5个中哪一个是true
            for (int i = 0; i < 5; ++i)
            {
                // The first checked flag wins. With none checked, the index stays 0 and the first
                // percentage is used.
                if (countBool[i] == true)
                {
                    OneOfPos = i;
                    break;
                }
            }
            //当前的序号保存起来
            oldIndex = OneOfPos;
            //将5个个百分比数据合成一个数组
            double[] arrayKJQ = new double[] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };
            //取得当前值的分母
            CurrentDenominator = CalculateHelper.ConvertToInt64(arrayKJQ[oldIndex] / 100 * EnableCount);
            Volume = CurrentDenominator;
        }
        #endregion
        #endregion

        private ICommand refreshOrderInfoCmd;
        public ICommand RefreshOrderInfoCmd
        {
            get
            {
                if (refreshOrderInfoCmd == null)
                {
                    refreshOrderInfoCmd = new DelegateCommand(RefreshView);
                }
                return refreshOrderInfoCmd;
            }
        }

        //刷新当前订单数据
        public void RefreshView()
        {
            if (this.AccountModelInfo != null)
            {
                GetOnRepurchaseInfos(AccountModelInfo);
                QueryAccountAndPositionInfo();
            }
        }

        /// <summary>
        /// Dereferences AccountModelInfo, so it needs an account to be selected. Positions are
        /// queried only while a code is selected.
        /// </summary>
        public void QueryAccountAndPositionInfo()
        {
            AccountDataCenterManager.Instance.InStockAccountDataCenter.ReqSecuCash(AccountModelInfo.AccountInfo.Exch_group_No,
                      AccountModelInfo.AccountInfo.Product_No,
                      AccountModelInfo.AccountInfo.AssetAccoNo, (int)Menu_No.RepurchaseCommandTrade);

            if (SelectedContractCode != null)
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition(AccountModelInfo.AccountInfo.Exch_group_No,
                                                                        AccountModelInfo.AccountInfo.Product_No, SelectedContractCode, (int)Menu_No.RepurchaseCommandTrade);
            }
        }

        /// <summary>
        /// 设置面板表格
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            GridFieldManager.InitGridField("RepurchaseCommandTradDoneView", this.gridView);
        }

        #region 表头设置按钮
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
        /// <summary>
        /// 表头设置按钮
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel tradVm = new GridParamDlgViewModel("RepurchaseCommandTradDoneView", gridView);
            ShowDialog<GridParamDlgView>(tradVm);
        }
        #endregion

        #region 当前订单信息 右键导出功能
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
        /// <summary>
        /// 右键导出功能
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }
        #endregion
        /// <summary>
        /// Saves settings first, while the account and trader are still set. It then removes the
        /// quote subscription and unhooks every event hooked in Init, including the stop-work
        /// subscription, before the base cleanup.
        /// </summary>
        public override void UnInit()
        {
            SaveSetConfig();
            //清掉行情订阅
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            ContractCodeCenter.OnBondCodeInfoRecevied -= Instance_OnBondCodeInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRepurchasingInfoUpdate -= InStockTradingDataCenter_OnRepurchasingInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= Instance_OnPositionsUpdated;

            EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);

            base.UnInit();
        }
    }
}
