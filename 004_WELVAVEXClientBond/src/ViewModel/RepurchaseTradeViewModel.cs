/*
 * Drives a repurchase order window. The user picks an account and a bond code; the window fills
 * the rate from live quotes and the available quantity from positions, then submits orders through
 * the operator's trade logic. Setting AccountModelInfo empties the grid of open repurchase entries
 * and queries it again. Both query replies and later pushed updates pass through
 * UpdateOnRepurhasingInfo, which keeps only entries for the selected account. Setting
 * SelectedContractCode recomputes EnableCount and resubscribes quotes, and the first quote sets
 * Price and may reapply a shortcut percentage to Volume. OKCommand runs DoOrder, which starts a
 * risk trial, splits an oversized quantity into several orders, or sends one order, with
 * ConfigCenter flags deciding confirmations and which inputs are cleared afterwards.
 */
using WELVAVEX.Client.Bond.Model;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Util;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using WELVAVEX.Client.Bond.ParamDialog.ViewModel;
using WELVAVEX.Client.Bond.ParamDialog.View;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using DictSubEntryConverter = WELVAVEX.Client.DataCenter.DictSubEntryConverter;

namespace WELVAVEX.Client.Bond.ViewModel
{
    /// <summary>
    /// Implements IQuotaCallBack so that QuotationDataCenter can deliver quotes to
    /// OnQuotationRecevied once ReqLastQuotation has registered this instance for the selected
    /// code.
    /// </summary>
    public class RepurchaseTradeViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Grid supplied by SetRadGridView. Aggregate recalculation, column customization and
        /// export all read it, so the view must hand it over before those paths run.
        /// </summary>
        private RadGridView gridView;
        /// <summary>
        /// Raised with a control name, StockCodeBox or EntrustPrice, so the view can move focus
        /// there. It is invoked without a null check, so the view has to subscribe before
        /// validation, shortcut or order-reply code raises it.
        /// </summary>
        public event ControlFocusHandler ControlFocusEvent;

        public delegate void ControlFocusHandler(string controlName);

        /// <summary>
        /// Starts in the buy look: a hidden clear button, the buy border brush and the buy button
        /// style from application resources. The shortcut percentages are loaded from configuration
        /// before any binding reads their labels.
        /// </summary>
        public RepurchaseTradeViewModel()
        {
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            crossButtonVisibility = Visibility.Hidden;
            BackgroundBrush = LDStyle.BuyBorderStock;
            ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
            InitKJParam();
            BSModelType = "buy";
        }

        /// <summary>
        /// Clearing goes through the SelectedContractCode setter, which in turn resets the name,
        /// EnableCount, the quote subscription and the clear-button visibility.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedContractCode = null;
            CodeText = "";
        }

        public DelegateCommand<object> ClearSelectionCommand { get; private set; }


        #region Property

        /// <summary>
        /// Control names passed to ControlFocusEvent; they must match the names the view uses to
        /// find the code box and the rate box.
        /// </summary>
        private string StockCodeBox = "RadAutoCompleteBoxStock";
        private string EntrustPrice = "txtEntrustPrice";

        /// <summary>
        /// Configuration key for every ConfigCenter lookup here: confirmations, clean flags and
        /// shortcut values. The risk pre-check in DoOrder names the same value directly.
        /// </summary>
        ConfigType configtype = ConfigType.AuctionBuyWindow;
        /// <summary>
        /// Direction written into every single order, split order and risk trial request.
        /// UpdateOnRepurhasingInfo also requires order_dir 3 before it adds a new pushed entry to
        /// the grid.
        /// </summary>
        int nOrderDir = 3;
        private Visibility crossButtonVisibility;
        private Style _ButtonStyle;
        private Style backgroundBrush;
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
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set
            {
                this.SetProperty(ref _ButtonStyle, value, "ButtonStyle");
            }
        }
        public Style BackgroundBrush
        {
            get
            {
                return backgroundBrush;
            }
            set
            {
                SetProperty(ref backgroundBrush, value, "BackgroundBrush");
            }
        }
        /// <summary>
        /// Positions for the two codes accepted by GetPositions and UpdatePosition. SetEnableCount
        /// searches this list to derive the available quantity.
        /// </summary>
        List<StockPositionInfo> PositionInfos = new List<StockPositionInfo>();
        /// <summary>
        /// Holds the last quantity computed by SetVolumByCheck before it is written to Volume.
        /// </summary>
        private long CurrentDenominator = 1;

        #region 账户列表

        private string _enableCountUnit = "张";
        public string EnableCountUnit
        {
            get { return _enableCountUnit; }
            set
            {
                this.SetProperty(ref _enableCountUnit, value, "EnableCountUnit");
            }
        }

        private string volumeUnit = "张";
        public string VolumeUnit
        {
            get { return volumeUnit; }
            set
            {
                this.SetProperty(ref volumeUnit, value, "VolumeUnit");
            }
        }
        private List<BondCodeInfo> bondInfos = null;
        public List<BondCodeInfo> BondInfos
        {
            get
            {
                return bondInfos;
            }
            set
            {
                this.SetProperty(ref bondInfos, value, "BondInfos");
            }
        }
        /// <summary>
        /// Armed by ReqLastQuotation and cleared by UpdateQuotation, so only the first quote after
        /// a code change overwrites Price and later quotes leave a typed rate alone.
        /// </summary>
        bool autoPrice = false;
        /// <summary>
        /// Supplies the account list; Init selects its first entry as the starting account.
        /// </summary>
        private AccountHelper _accountHelper = new AccountHelper("3");

        public AccountHelper AccountHelper
        {
            get { return _accountHelper; }
            set
            {
                this.SetProperty(ref _accountHelper, value, "AccountHelper");
            }
        }

        AccountExpand _accountModelInfo = null;
        public AccountExpand AccountModelInfo
        {
            get
            {
                return _accountModelInfo;
            }
            // The new account is stored before the queries start, because the reply callbacks
            // filter incoming entries against AccountModelInfo. The grid is emptied before the
            // queries so rows of the previous account do not stay. EnableCount is recomputed for
            // the new account against the positions already held.
            set
            {
                this.SetProperty(ref _accountModelInfo, value, "AccountModelInfo");
                OnRepurhasingInfoList.Clear();
                GetOnRepurchaseInfos(value);
                SetEnableCount();
            }
        }

        /// <summary>
        /// 查询正逆回购数据
        /// </summary>
        private void GetOnRepurchaseInfos(AccountExpand value)
        {
            // Both requests carry the product, exchange group and asset account of the given
            // account and are sent asynchronously with separate callbacks. Their result sets merge
            // into OnRepurhasingInfoList in whatever order the replies arrive.
            var operators = OperatorManager.Instance.GetOperatorInfo();
            var reqget_mag_infoList = new ReqFuncpdsecuL_3_39DTO(operators.CommonDTO);
            // The menu number is looked up from the function code the request already carries, so
            // each request is tagged with the menu of its own function.
            reqget_mag_infoList.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqget_mag_infoList.CommonDTO.function_code);
            reqget_mag_infoList.pd_no = value.AccountInfo.Product_No;
            reqget_mag_infoList.exch_group_no = value.AccountInfo.Exch_group_No;
            reqget_mag_infoList.asset_acco_no = value.AccountInfo.AssetAccoNo;

            var req_trd_info = new ReqFunctdsecuL_2_43DTO(operators.CommonDTO);
            req_trd_info.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_trd_info.CommonDTO.function_code);
            req_trd_info.pd_no = value.AccountInfo.Product_No;
            req_trd_info.exch_group_no = value.AccountInfo.Exch_group_No;
            req_trd_info.asset_acco_no = value.AccountInfo.AssetAccoNo;

            string msgError = string.Empty;
            operators.TradeLogic.AsyncSend(reqget_mag_infoList, out msgError, reqGetMagInfoList_OnReceviedCallBack);
            operators.TradeLogic.AsyncSend(req_trd_info, out msgError, reqGetTrdInfoList_OnReceviedCallBack);
        }

        void reqGetTrdInfoList_OnReceviedCallBack(ReqBaseDTO reqGetTrdInfoList, LDFastMessageAdapter unpacker)
        {
            // Detaches itself from the request so a later reply on the same request object does
            // not run this handler again.
            reqGetTrdInfoList.OnReceviedCallBack -= reqGetTrdInfoList_OnReceviedCallBack;
            if (reqGetTrdInfoList.IsSuccess)
            {
                // Each returned row becomes a model built with the flag 1 and goes through
                // UpdateOnRepurhasingInfo, which decides whether it is added, updated or dropped.
                // A failed or empty reply changes nothing in the grid.
                var list = TrdSecuAcco.GetFunctdsecuL_2_43Models(reqGetTrdInfoList, unpacker);
                if (list != null && list.Count > 0)
                {
                    foreach (var classicInfo in list)
                    {
                        var ost = new OnRepurhasingModelInfo(classicInfo, 1);
                        UpdateOnRepurhasingInfo(ost);

                    }
                    this.NeedUpdate = true;
                }
            }
        }

        void reqGetMagInfoList_OnReceviedCallBack(ReqBaseDTO reqGetMagInfoList, LDFastMessageAdapter unpacker)
        {
            // Same flow as the trade-info callback, but for the other query. Rows from both
            // queries can meet the same grid row, because rows are matched by bond_repo_id and
            // OnReType.
            reqGetMagInfoList.OnReceviedCallBack -= reqGetMagInfoList_OnReceviedCallBack;
            if (reqGetMagInfoList.IsSuccess)
            {
                var list = ProductSecuPosi.GetFuncpdsecuL_3_39Models(reqGetMagInfoList, unpacker);
                if (list != null && list.Count > 0)
                {
                    foreach (var classicInfo in list)
                    {
                        var ost = new OnRepurhasingModelInfo(classicInfo, 1);
                        UpdateOnRepurhasingInfo(ost);


                    }
                    this.NeedUpdate = true;
                }
            }
        }

        /// <summary>
        /// Pushed updates from the trading data center, attached in Init and detached in UnInit,
        /// take the same path as query results.
        /// </summary>
        void InStockTradingDataCenter_OnRepurchasingInfoUpdate(OnRepurhasingModelInfo obj)
        {
            UpdateOnRepurhasingInfo(obj);
        }

        /// <summary>
        /// A row already in the grid is matched by bond_repo_id together with OnReType. A matched
        /// row stays only while repo_status is "2" and its asset account, exchange group and
        /// product equal the selected account; otherwise it is removed. An unmatched item is added
        /// only under those same conditions plus order_dir 3. The grid then receives a fresh model
        /// filled by Copy, not the incoming object.
        /// </summary>
        void UpdateOnRepurhasingInfo(OnRepurhasingModelInfo item)
        {
            myDispatachInvoke(() =>
            {
                var findinfo = OnRepurhasingInfoList.FirstOrDefault(o => o.bond_repo_id == item.bond_repo_id && o.OnReType == item.OnReType);
                if (findinfo != null)
                {
                    // With no selected account, every matched row is removed on its next update.
                    if (item.repo_status != "2" || AccountModelInfo == null ||
                        AccountModelInfo.AccountInfo.AssetAccoNo != item.asset_acco_no ||
                        AccountModelInfo.AccountInfo.Exch_group_No != item.exch_group_no ||
                        AccountModelInfo.AccountInfo.Product_No != item.pd_no)
                    {
                        // Removal returns immediately, so the aggregates below are recalculated
                        // only after an in-place update.
                        Dispatcher.Invoke(new Action(() => { OnRepurhasingInfoList.Remove(findinfo); }));
                        return;
                    }
                    findinfo.Update(item);
                    // Recalculates the grid's aggregates after a row changed in place, which needs
                    // gridView to have been set by SetRadGridView.
                    UpdateCalculateAggregates(gridView);
                }
                else
                {
                    // Additions are made through Dispatcher.Invoke, like the removal above, so the
                    // collection changes on the dispatcher's thread.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (item.order_dir == 3 && item.repo_status == "2" && AccountModelInfo != null &&
                            AccountModelInfo.AccountInfo.AssetAccoNo == item.asset_acco_no &&
                            AccountModelInfo.AccountInfo.Exch_group_No == item.exch_group_no &&
                            AccountModelInfo.AccountInfo.Product_No == item.pd_no)
                        {
                            var newInfo = new OnRepurhasingModelInfo();
                            newInfo.Copy(item);
                            OnRepurhasingInfoList.Add(newInfo);
                        }
                    }));
                }
            });
        }


        /// <summary>
        /// Created lazily, so the getter never returns null, even before Init or after a query
        /// reply.
        /// </summary>
        private ObservableCollection<OnRepurhasingModelInfo> _onRepurhasingInfoList = null;
        public ObservableCollection<OnRepurhasingModelInfo> OnRepurhasingInfoList
        {
            get
            {
                if (_onRepurhasingInfoList == null)
                {
                    _onRepurhasingInfoList = new ObservableCollection<OnRepurhasingModelInfo>();
                }
                return _onRepurhasingInfoList;
            }
            set
            {
                SetProperty(ref _onRepurhasingInfoList, value, "OnRepurhasingInfoList");
            }
        }

        #endregion


        /// <summary>
        /// 证券代码窗口初始化数据
        /// </summary>

        private String codeText = null;
        /// <summary>
        /// Text shown in the code box. It is cleared together with SelectedContractCode whenever
        /// the selection is reset.
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set
            {
                SetProperty(ref codeText, value, "CodeText");
            }
        }

        private StockCodeInfo selectedContractCode;
        public StockCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            set
            {
                // Side effects run in this order: the quantity step takes the code's MinUnit,
                // EnableCount is recomputed for the new code, the quote subscription is reset
                // (which zeroes Price and arms autoPrice), and then the name and clear button
                // follow. A null value keeps the previous VolumeSmallChange.
                SetProperty(ref selectedContractCode, value, "SelectedContractCode");
                if (value != null)
                {
                    VolumeSmallChange = value.MinUnit;
                }
                SetEnableCount();
                ReqLastQuotation();
                if (value == null)
                {
                    StockName = "";
                }
                else
                    StockName = value.StockName;

                if (value != null)
                    CrossButtonVisibility = Visibility.Visible;
                else
                    CrossButtonVisibility = Visibility.Hidden;
            }
        }

        private string stockName = null;
        public string StockName
        {
            get { return stockName; }
            set
            {
                SetProperty(ref stockName, value, "StockName");
            }
        }

        private StockRealTime _realTimeData;
        public StockRealTime RealTimeData
        {
            get { return _realTimeData; }
            set
            {
                SetProperty(ref _realTimeData, value, "RealTimeData");
            }
        }
        /// <summary>
        /// Default step and decimal count for the rate input; nothing in this class changes them
        /// after construction.
        /// </summary>
        private double priceStepValue = 0.005;
        /// <summary>
        /// 价格步进值
        /// </summary>
        public double PriceStepValue
        {
            get { return priceStepValue; }
            set
            {
                this.SetProperty(ref priceStepValue, value, "PriceStepValue");
            }
        }

        private int _pricedecimal = 3;
        /// <summary>
        /// 价格小数点
        /// </summary>
        public int PriceDecimal
        {
            get { return _pricedecimal; }
            set
            {
                this.SetProperty(ref _pricedecimal, value, "PriceDecimal");
            }
        }

        private double? _price = 0.0;
        /// <summary>
        /// 成交价格
        /// </summary>
        public double? Price
        {
            get { return _price; }
            set
            {
                // Null becomes 0. Once a code is selected, the value is rounded to the code's
                // Precision: with Precision 3, 2.5054 is stored as 2.505.
                if (value == null)
                {
                    value = 0.0;
                }
                if (SelectedContractCode != null)
                {
                    value = Math.Round((double)value, SelectedContractCode.Precision);
                }
                SetProperty(ref _price, value, "Price");
            }
        }

        /// <summary>
        /// These selection flags are only bound; no logic in this class reads them.
        /// </summary>
        private bool _isSelectAll;
        public bool IsSelectAll
        {
            get { return _isSelectAll; }
            set
            {
                this.SetProperty(ref _isSelectAll, value, "IsSelectAll");
            }
        }

        private bool _isSelect5;
        public bool IsSelect5
        {
            get { return _isSelect5; }
            set
            {
                this.SetProperty(ref _isSelect5, value, "IsSelect5");
            }
        }

        private bool _isSelect2;
        public bool IsSelect2
        {
            get { return _isSelect2; }
            set
            {
                this.SetProperty(ref _isSelect2, value, "IsSelect2");
            }
        }
        private bool _isSelect3;
        public bool IsSelect3
        {
            get { return _isSelect3; }
            set
            {
                this.SetProperty(ref _isSelect3, value, "IsSelect3");
            }
        }
        private bool _isSelect4;
        public bool IsSelect4
        {
            get { return _isSelect4; }
            set
            {
                this.SetProperty(ref _isSelect4, value, "IsSelect4");
            }
        }

        private long? _volume = 0;
        /// <summary>
        /// 成交数量
        /// </summary>
        public long? Volume
        {
            get { return _volume; }
            set
            {
                // Null becomes 0. With a code selected, the value is cut down to a whole multiple
                // of MinUnit by integer division: 1234 with MinUnit 10 becomes 1230, and 5 becomes
                // 0.
                if (value == null)
                {
                    value = 0;
                }
                if (SelectedContractCode != null)
                {
                    // A MinUnit of zero or below is replaced by 10 on the code object itself, so
                    // later reads of MinUnit elsewhere also see 10.
                    if (SelectedContractCode.MinUnit <= 0)
                    {
                        SelectedContractCode.MinUnit = 10;
                    }
                    value = (value / SelectedContractCode.MinUnit) * (SelectedContractCode.MinUnit);
                }
                SetProperty(ref _volume, value, "Volume");
            }
        }

        /// <summary>
        /// Label texts for the available-quantity and order-quantity fields, assigned in Init.
        /// </summary>
        private string _enablecountname;
        public string EnableCountName
        {
            get { return _enablecountname; }
            set
            {
                SetProperty(ref _enablecountname, value, "EnableCountName");
            }
        }

        private string _volumeName;
        public string VolumeName
        {
            get { return _volumeName; }
            set
            {
                SetProperty(ref _volumeName, value, "VolumeName");
            }
        }

        /// <summary>
        /// Step for the quantity spinner, copied from MinUnit each time a non-null code is chosen.
        /// </summary>
        double _VolumeSmallChange;
        public double VolumeSmallChange
        {
            get { return _VolumeSmallChange; }
            set
            {
                SetProperty(ref _VolumeSmallChange, value, "VolumeSmallChange");
            }
        }

        /// <summary>
        /// Available quantity shown to the user. It is computed in SetEnableCount and serves as the
        /// base that shortcut percentages are applied to.
        /// </summary>
        private long _enablecount;
        public long EnableCount
        {
            get { return _enablecount; }
            set
            {

                SetProperty(ref _enablecount, value, "EnableCount");
            }
        }

        #endregion

        #region 方法（绑定属性事件等方法）

        /// <summary>
        /// Handlers are attached before the bond-code query and the position load, so replies
        /// arriving right away are not missed. Selecting the first account last runs the
        /// AccountModelInfo setter, which starts the repurchase queries. Any exception skips the
        /// remaining steps without a message, and the method returns false on every path because
        /// ret is never changed.
        /// </summary>
        public bool Init()
        {
            var ret = false;
            try
            {
                ContractCodeCenter.OnBondCodeInfoRecevied += new Action<List<BondCodeInfo>>(Instance_OnBondCodeInfoRecevied);
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRepurchasingInfoUpdate += new Action<OnRepurhasingModelInfo>(InStockTradingDataCenter_OnRepurchasingInfoUpdate);
                //查询
                ContractCodeCenter.QueryBondCodeInfo();
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += new Action<StockPositionInfoModel>(Instance_OnPositionUpdated);
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += new Action<string, List<StockPositionInfoModel>>(Instance_OnPositionsUpdated);
                GetPositions();
                VolumeUnit = "张";
                EnableCountUnit = "张";
                EnableCountName = "可融数量";
                VolumeName = "融资数量";

                if (AccountHelper.Accounts.Count > 0)
                {
                    AccountModelInfo = AccountHelper.Accounts.FirstOrDefault();
                }
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// 查询账户跟订单记录
        /// </summary>
        public void QueryAccountAndPositionInfo()
        {
            // Requests cash for the selected account and, if a code is chosen, all positions for
            // that code. AccountModelInfo must be non-null; RefreshView checks this before
            // calling.
            AccountDataCenterManager.Instance.InStockAccountDataCenter.ReqSecuCash(AccountModelInfo.AccountInfo.Exch_group_No, AccountModelInfo.AccountInfo.Product_No, AccountModelInfo.AccountInfo.AssetAccoNo);
            if (SelectedContractCode != null)
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition(AccountModelInfo.AccountInfo.Exch_group_No, AccountModelInfo.AccountInfo.Product_No, SelectedContractCode);

            }
        }

        #region 融资信息
        void Instance_OnBondCodeInfoRecevied(List<BondCodeInfo> StockInfoModels)
        {
            // A null list is ignored. Otherwise a copy made by ToList is assigned on the
            // dispatcher, so the bound source is a separate list from the caller's.
            if (StockInfoModels == null)
                return;
            Dispatcher.Invoke(new Action(() =>
            {
                BondInfos = StockInfoModels.ToList();
            }));
        }

        void Instance_OnPositionsUpdated(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            // Each position of the batch is applied through UpdatePosition on the dispatcher; the
            // exchange-group argument plays no part in the filtering.
            myDispatachInvoke(() =>
            {
                foreach (var pos in newPositions)
                {
                    UpdatePosition(pos);
                }
            });
        }

        void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            myDispatachInvoke(() =>
            {
                UpdatePosition(newPosition);
            });
        }

        /// <summary>
        /// Rebuilds PositionInfos from the data center's current snapshot, keeping only the two
        /// codes that UpdatePosition also accepts. The additions are queued with BeginInvoke, so
        /// the list fills after this method returns rather than during it.
        /// </summary>
        void GetPositions()
        {
            PositionInfos.Clear();
            foreach (var pos in TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo())
            {
                if (pos.Stock_code != "888880" && pos.Stock_code != "131990")
                    continue;
                var info = new StockPositionInfo(pos);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    PositionInfos.Add(info);
                }));
            }
        }

        /// <summary>
        /// Positions for other codes are ignored. A position is matched by exchange group, asset
        /// account and StockCodeNo; a match is updated in place, otherwise a new entry is queued
        /// for the front of the list. EnableCount is recomputed in both cases.
        /// </summary>
        void UpdatePosition(StockPositionInfoModel newPosition)
        {
            if (newPosition.Stock_code != "888880" && newPosition.Stock_code != "131990")
                return;
            var findInfoTemp = PositionInfos.FirstOrDefault((p) => { return p.Exch_group_No == newPosition.Exch_group_No && p.AssetAccoNo == newPosition.AssetAccoNo && p.StockCodeNo == newPosition.StockCodeNo; });
            if (findInfoTemp != null)
            {
                findInfoTemp.Update(newPosition);
            }
            else
            {
                var info = new StockPositionInfo(newPosition);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    PositionInfos.Insert(0, info);
                }));
            }

            SetEnableCount();

        }

        private void SetEnableCount()
        {
            if (AccountModelInfo != null && SelectedContractCode != null)
            {
                // The position is found by the account's exchange group, asset account and product
                // plus the code's exchange, not by the code itself, so the first position on that
                // exchange supplies the quantity.
                var position = PositionInfos.FirstOrDefault((o) => { return o.Exch_group_No == AccountModelInfo.AccountInfo.Exch_group_No && o.AssetAccoNo == AccountModelInfo.AccountInfo.AssetAccoNo && o.Product_No == AccountModelInfo.AccountInfo.Product_No && o.Exchange_no == SelectedContractCode.Exchange_no; });
                if (position != null)
                {
                    // The lot is MinQty, or, when MinQty is 0, 1000 on exchange 1 and 10 on any
                    // other exchange. The available quantity is divided by that lot and multiplied
                    // back by it before conversion to Int64.
                    var unit = SelectedContractCode.MinQty == 0 ? (SelectedContractCode.Exchange_no == 1 ? 1000 : 10) : SelectedContractCode.MinQty;
                    EnableCount = CalculateHelper.ConvertToInt64(position.Order_available_qty / CalculateHelper.ConvertToInt64(unit) * CalculateHelper.ConvertToInt64(unit));
                }
                else
                {
                    // Missing position, missing account or missing code all give an available
                    // quantity of 0.
                    EnableCount = 0;
                }
            }
            else
            {
                EnableCount = 0;
            }

        }

        #endregion

        #region 请求最新交易数据
        public void ReqLastQuotation()
        {
            // Resets the quote state before resubscribing: IsFirstQutation and autoPrice are
            // armed, RealTimeData is cleared and Price goes to 0. The next quote therefore fills
            // the rate and may reapply a shortcut quantity. With no code selected, only the reset
            // happens.
            IsFirstQutation = true;
            autoPrice = true;
            RealTimeData = null;
            Price = 0.0;
            if (SelectedContractCode != null)
            {
                QuotationDataCenter.Instance.ResetSubQuotation(SelectedContractCode.StockCodeNo, SelectedContractCode.Exchange_no, SelectedContractCode.StockCode, this);
            }
        }

        bool IsFirstQutation;

        public void OnQuotationRecevied(QuotationData obj)
        {
            // Quotes arriving while no code is selected are dropped, since UpdateQuotation reads
            // the selected code's number and name.
            if (obj == null || SelectedContractCode == null)
            {
                return;
            }
            UpdateQuotation(obj.stockData);
            // On the first quote after a reset, a shortcut chosen earlier (oldIndex not -1) is
            // reapplied, now that Price has been filled from the quote.
            if (IsFirstQutation)
            {
                if (oldIndex != -1)
                {
                    SetVolumByCheck();
                }
                IsFirstQutation = false;
            }

        }
        private void UpdateQuotation(StockLevelRealTimeData marketData)
        {
            // Every quote replaces RealTimeData, while Price is written only while autoPrice is
            // armed.
            this.RealTimeData = new StockRealTime(SelectedContractCode.StockCodeNo, SelectedContractCode.StockName, marketData);
            if (autoPrice)
            {
                // The rate is NewPrice, or PrevClose when NewPrice is 0, divided by PriceUnit. For
                // example, NewPrice 2505 with PriceUnit 1000 gives 2.505, which the Price setter
                // then rounds to the code's Precision.
                double getPriceUnit = marketData.PriceUnit;
                int getPrice = marketData.NewPrice;
                if (getPrice == 0)
                {
                    getPrice = getPrice = marketData.NewPrice;
                    if (getPrice == 0)
                    {
                        getPrice = getPrice = marketData.PrevClose;
                    }
                }

                this.Price = getPrice / getPriceUnit;
                autoPrice = false;
            }
        }

        #endregion

        bool ValidateControl(bool isOrder = false)
        {
            // Returns true when the input is invalid and the caller must stop. Checks run in the
            // order account, code, tick rule (orders only), then quantity, and only the first
            // failure shows an alert.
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

            OnPropertyChanged("Price");

            // The tick rule applies only when isOrder is true; DoRiskCalc passes false and skips
            // it. After the alert, focus moves to the rate box through a queued dispatcher call.
            if (isOrder && SmallChangeRule())
            {
                Alert("不符合最小价差规则，最小价差为0.005");
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ControlFocusEvent(EntrustPrice);
                }));
                return true;
            }


            // Volume is never null after its setter, so in practice the zero test is the check
            // that fires.
            if (Volume == null || Volume == 0)
            {
                Alert("请输入订单数量！");
                return true;
            }

            return false;
        }
        private bool SmallChangeRule()
        {
            // True when the rate scaled by 1000 and converted to an integer is not a multiple of
            // 5. For example, 2.505 gives 2505 and passes, while 2.503 gives 2503, remainder 3,
            // and fails.
            return CalculateHelper.ConvertToInt((double)Price * 1000) % 5 > 0;
        }

        #region 操作方法
        private void DoOrder()
        {
            // When the pre-order risk flag is set, the order goes to DoRiskCalc instead. That
            // method validates without the tick rule and, on a yes, calls SendOrder for the full
            // Volume, so neither the tick rule nor the MaxQty split applies on that path.
            bool isNeedRiskCalc = ConfigCenter.Instance.GetConfigBool(ConfigType.AuctionBuyWindow, "befor_order_dorisk", false);
            if (isNeedRiskCalc)
            {
                DoRiskCalc();
                return;
            }
            if (ValidateControl(true))
            {
                return;
            }
            // A quantity above the code's MaxQty is handed to DoOKForMult, which builds the slices
            // and shows its own confirmation dialog.
            if (Volume > SelectedContractCode.MaxQty)
            {
                DoOKForMult((long)Volume);
                return;
            }

            var isNeedConfirm = ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true);
            if (isNeedConfirm)
            {
                string strMsgInfo = string.Empty;

                // The rate is re-rounded to the code's precision before it appears in the message
                // and is sent.
                Price = Math.Round((double)Price, SelectedContractCode.Precision);

                strMsgInfo += AccountModelInfo.ToString() + "\t\n";
                strMsgInfo += "证券代码：" + SelectedContractCode.StockCode + "\t\n";
                strMsgInfo += "回购利率：" + String.Format("{0}{1}", Price, "%") + "\t\n";
                strMsgInfo += "计息天数：" + SelectedContractCode.Cash_capt_days + "\t\n";
                // The amount is Volume times 100, and the interest is that amount times the rate,
                // divided by 36500, times the day count. For example, Volume 1000, rate 2.5 and 7
                // days give 100,000.00 and 47.95.
                strMsgInfo += "回购金额：" + String.Format("{0:N2}{1}", Volume * 100, "元") + "\t\n";
                strMsgInfo += "回购利息：" + String.Format("{0:N2}{1}", (Volume * 100 * Price) / 36500 * SelectedContractCode.Cash_capt_days, "元") + "\t\n";


                var dlgResult = Confirm(strMsgInfo, "正回购交易二次确认", CreateMessageBoxEventArg.DefaultButtonFocus.No);
                // Only an explicit yes continues; a null result from a closed dialog also returns
                // without sending.
                if (true != dlgResult)
                {
                    return;
                }
            }

            SendOrder();
        }

        void SendOrder()
        {
            // Builds one request from the current account, code, direction, Volume and Price with
            // a fresh batch number, and sends it asynchronously, with the reply going to
            // Instance_OnReceviedCallBack. Callers validate first, because Volume.Value and the
            // account are read without checks here.
            var op = OperatorManager.Instance.GetOperatorInfo();

            ReqFunctdsecuL_4_11DTO reqdsecu = new ReqFunctdsecuL_4_11DTO(op.CommonDTO);
            reqdsecu.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqdsecu.CommonDTO.function_code);
            reqdsecu.exch_no = SelectedContractCode.Exchange_no;
            reqdsecu.stock_code = SelectedContractCode.StockCode;
            reqdsecu.exch_group_no = AccountModelInfo.AccountInfo.Exch_group_No;
            reqdsecu.asset_acco_no = AccountModelInfo.AccountInfo.AssetAccoNo;
            reqdsecu.order_dir = nOrderDir;
            reqdsecu.order_qty = (double)Volume.Value;
            reqdsecu.order_price = (double)Price;
            reqdsecu.order_batch_no = OperatorManager.Instance.GetOperatorInfo().GetOrderBatchNo();
            reqdsecu.order_oper_way = "19";
            string strErrInfo;
            op.TradeLogic.AsyncSend(reqdsecu, out strErrInfo, Instance_OnReceviedCallBack);

        }

        void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // When after_confirm is on, shows either the order id read from the reply body record
            // by a fixed field id or the failure text. A success then resets the inputs according
            // to the clean flags, and focus returns to the code box in both cases.
            string MsgInfo = string.Empty;
            bool isNeedConfirm = ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true);
            if (isNeedConfirm)
            {
                if (req.IsSuccess)
                {
                    MsgInfo = "订单下达成功，订单编号：" + unpacker.GetBizBodyRecord().GetInt64(1462);
                }
                else
                {
                    MsgInfo = "订单下达失败：" + req.ErrorMessage;
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert(MsgInfo, "订单下达后反馈", 13);
                }));
            }

            if (req.IsSuccess)
            {
                // Inputs are reset only after a successful send, so a failed order keeps the typed
                // values for a retry.
                AffterOrderInitCode();
            }
            Dispatcher.Invoke(new Action(() =>
            {
                ControlFocusEvent(StockCodeBox);
            }));
        }

        private void AffterOrderInitCode()
        {
            // Queued on the dispatcher. clean_code clears the code (default off), clean_price
            // zeroes the rate (default off) and clean_qty zeroes the quantity (default on).
            // Clearing the code also runs the SelectedContractCode setter with all its resets.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var isNeedClearCode = ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false);
                if (isNeedClearCode)
                {
                    CodeText = "";
                    SelectedContractCode = null;
                }

                var isNeedPrice = ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false);
                if (isNeedPrice)
                {
                    Price = 0.0;
                }
                var isNeedQty = ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true);
                if (isNeedQty)
                {
                    Volume = 0;
                }
            }));
        }


        /// <summary>
        /// Plain counters without change notification. They are zeroed before each split batch and
        /// compared in Instance_OnReceviedCallBackForMult to detect the last reply.
        /// </summary>
        private int suceessCount = 0;
        public int SuceessCount
        {
            get { return suceessCount; }
            set { suceessCount = value; }
        }

        private int failCount = 0;
        public int FailCount
        {
            get { return failCount; }
            set { failCount = value; }
        }

        private int totalSendCount = 0;
        public int TotalSendCount
        {
            get
            {
                return totalSendCount;
            }
            set
            {
                totalSendCount = value;
            }
        }

        /// <summary>
        /// Slices of the current split batch in send order. When no hint dialog is shown, replies
        /// are matched back to their slice through Str_Temp.
        /// </summary>
        private List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();

        void DoOKForMult(long orderqty)
        {
            // Splits orderqty into slices of at most MaxQty, remainder first: 25000 with MaxQty
            // 10000 yields 5000, 10000, 10000, for a total of 25000. Each slice copies the
            // account, code and price, gets a one-based SendID with a matching Str_Temp, and
            // shares one batch number.
            long total = 0;
            List<OrderInfoRsp> orderInfoList = new List<OrderInfoRsp>();
            int temp = 0;

            int batchno = 0;
            var oper = OperatorManager.Instance.GetOperatorInfo();
            if (oper != null)
            {
                batchno = oper.GetOrderBatchNo();
                // A batch number of 0 from the operator aborts with an alert before any slice is
                // built.
                if (batchno == 0)
                {
                    Alert("获取批号失败");
                    return;
                }
            }
            long orderqtyMax = SelectedContractCode.MaxQty;
            do
            {
                temp++;
                OrderInfoRsp newOrderinfo = new OrderInfoRsp();
                newOrderinfo.SendID = temp;
                newOrderinfo.Product_No = AccountModelInfo.AccountInfo.Product_No;
                newOrderinfo.Exch_group_No = AccountModelInfo.AccountInfo.Exch_group_No;
                newOrderinfo.Asset_account_No = AccountModelInfo.AccountInfo.AssetAccoNo;
                newOrderinfo.Exchange_no = SelectedContractCode.Exchange_no;
                // The stock account is taken from the account's trade code for the code's exchange
                // and stays unset if there is none.
                var tradecodeinfo = AccountModelInfo.AccountInfo.TradeCodes.FirstOrDefault(p => p.Exchange_no == SelectedContractCode.Exchange_no);
                if (tradecodeinfo != null)
                {
                    newOrderinfo.StockAccount = tradecodeinfo.StockAccount;
                }
                newOrderinfo.StockCode = SelectedContractCode.StockCode;
                newOrderinfo.Direction = nOrderDir;
                newOrderinfo.Batch_no = batchno;
                // Each pass takes orderqty modulo MaxQty, or MaxQty when that is 0, and the loop
                // repeats while at least MaxQty remains.
                newOrderinfo.VolumeTotalOriginal = orderqty % orderqtyMax == 0 ? orderqtyMax : orderqty % orderqtyMax;
                newOrderinfo.LimitPrice = (double)Price;
                // The slice amount is the limit price times the slice quantity.
                newOrderinfo.Execution_amt = (double)Price * newOrderinfo.VolumeTotalOriginal;
                newOrderinfo.Product_Name = AccountModelInfo.AccountInfo.Product_Name;
                newOrderinfo.Exch_Group_Name = AccountModelInfo.AccountInfo.ExchGroupName;
                newOrderinfo.StockName = SelectedContractCode.StockName;
                newOrderinfo.OperatorID = AccountModelInfo.AccountInfo.OperatorID;
                newOrderinfo.OrderMsg = "下单中。。。";
                newOrderinfo.Str_Temp = temp + "";
                total += newOrderinfo.VolumeTotalOriginal;
                orderInfoList.Add(newOrderinfo);
                orderqty -= newOrderinfo.VolumeTotalOriginal;
            } while (orderqty >= orderqtyMax);

            var isNeedConfirm = ConfigCenter.Instance.GetConfigBool(configtype, "befor_confirm", true);
            // The confirmation shows the total and the list of slices; anything other than yes
            // cancels the whole batch before any send.
            if (isNeedConfirm)
            {

                var viewModel = new OrderConfirmViewModel(false);
                viewModel.OrderPrice = Price.ToString();
                viewModel.StockCode = SelectedContractCode.StockCode;
                viewModel.StockName = SelectedContractCode.StockName;
                viewModel.OrderQty = total;
                viewModel.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", SelectedContractCode.Exchange_no.ToString());
                viewModel.OrderAmt = (double)Price * total;
                viewModel.CallType = configtype;
                viewModel.ShowOrderInfoRsps(orderInfoList);

                var dlgResult = ShowDialog<OrderConfirmView>(viewModel);

                if (true != dlgResult)
                {
                    return;
                }
            }

            // Each slice is inserted at a random position, so the send order is a random
            // permutation of the slice list. The generator is seeded from the current tick count.
            Random ran = new Random((int)DateTime.Now.Ticks);
            sendOrderInfos.Clear();
            foreach (var orderinfo in orderInfoList)
            {
                sendOrderInfos.Insert(ran.Next(sendOrderInfos.Count + 1), orderinfo);
            }
            // Counters are zeroed before any send so that the reply count can be compared against
            // TotalSendCount.
            TotalSendCount = 0;
            FailCount = 0;
            SuceessCount = 0;
            var isNeedConfirm1 = ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true);
            // With after_confirm on, the hint dialog receives the slices, the counters and itself,
            // and SendOrderInfo is attached to its OnSendOrderInfo event. The dialog is modal and
            // the handler is detached once it closes. Otherwise all slices are sent at once
            // without a hint view model.
            if (isNeedConfirm1)
            {
                NewStockOrderHintViewModel viewModel = new NewStockOrderHintViewModel(false);
                viewModel.OnSendOrderInfo += SendOrderInfo;
                viewModel.TitilText = "订单下达反馈";
                viewModel.ShowOrderInfoRsps(sendOrderInfos, this.SuceessCount, this.FailCount, viewModel);
                ShowDialog<NewStockOrderHintView>(viewModel);
                viewModel.OnSendOrderInfo -= SendOrderInfo;
                viewModel = null;
            }
            else
            {
                SendOrderInfo(sendOrderInfos);
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ControlFocusEvent(StockCodeBox);
            }));
        }

        private void SendOrderInfo(List<OrderInfoRsp> sendOrderInfos, object HintViewModel = null)
        {
            // Sends one request per slice, tagged with the slice's Str_Temp and the given hint
            // view model so the reply callback can route it. The code and exchange come from the
            // current selection, while the account fields come from the slice.
            foreach (var orderinfoin in sendOrderInfos)
            {
                var op = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_11DTO reqdsecu = new ReqFunctdsecuL_4_11DTO(op.CommonDTO);
                reqdsecu.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqdsecu.CommonDTO.function_code);
                reqdsecu.order_oper_way = "19";
                reqdsecu.exch_group_no = orderinfoin.Exch_group_No;
                reqdsecu.asset_acco_no = orderinfoin.Asset_account_No;
                reqdsecu.exch_no = SelectedContractCode.Exchange_no;
                reqdsecu.stock_code = SelectedContractCode.StockCode;
                reqdsecu.order_dir = orderinfoin.Direction;
                reqdsecu.order_qty = (double)orderinfoin.VolumeTotalOriginal;
                reqdsecu.order_price = orderinfoin.LimitPrice;
                reqdsecu.order_batch_no = orderinfoin.Batch_no;
                reqdsecu.StrTag = orderinfoin.Str_Temp;
                reqdsecu.HintViewModel = HintViewModel;
                string erroInfo;
                // TotalSendCount counts only requests that AsyncSend accepted, which is the total
                // the reply counter is compared against.
                if (op.TradeLogic.AsyncSend(reqdsecu, out erroInfo, Instance_OnReceviedCallBackForMult))
                {
                    this.TotalSendCount++;
                }
            }
        }





        void Instance_OnReceviedCallBackForMult(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Detaches itself so the request does not run this handler again.
            req.OnReceviedCallBack -= Instance_OnReceviedCallBackForMult;
            bool isNeedConfirm = ConfigCenter.Instance.GetConfigBool(configtype, "after_confirm", true);
            // With after_confirm on, the reply is forwarded to the hint view model carried on the
            // request. Otherwise the slice with the same Str_Temp is updated with ReturnFlag and a
            // message, and failures are logged.
            if (isNeedConfirm)
            {
                var hint = req.HintViewModel as NewStockOrderHintViewModel;
                if (hint != null)
                {
                    hint.Instance_OnReceviedCallBack(req, unpacker);
                }
            }
            else
            {
                var sendOrderInfo = sendOrderInfos.FirstOrDefault(p => p.Str_Temp == req.StrTag);
                if (sendOrderInfo != null)
                {
                    sendOrderInfo.ReturnFlag = req.IsSuccess;
                    sendOrderInfo.OrderMsg = req.ErrorMessage;
                    if (req.IsSuccess == true)
                    {
                        sendOrderInfo.OrderMsg = "订单下达成功";
                    }
                    else
                    {
                        MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
                    }
                }
            }


            // Every reply advances one counter. When successes plus failures reach TotalSendCount,
            // the inputs are reset according to the clean flags.
            if (req.IsSuccess == true)
                SuceessCount++;
            else
                FailCount++;
            if ((FailCount + SuceessCount) == TotalSendCount)
            {
                ResetParam();
            }
        }

        private void ResetParam()
        {
            // Uses the same clean flags and defaults as AffterOrderInitCode, but clean_code also
            // clears RealTimeData and EnableCount, and clean_price also zeroes Volume and
            // EnableCount.
            var ClearCode = ConfigCenter.Instance.GetConfigBool(configtype, "clean_code", false);
            if (ClearCode)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    CodeText = "";
                    RealTimeData = null;
                    SelectedContractCode = null;
                    EnableCount = 0;
                }));
            }

            var isclearPrice = ConfigCenter.Instance.GetConfigBool(configtype, "clean_price", false);
            if (isclearPrice)
            {
                Price = 0.0;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Volume = 0;
                    EnableCount = 0;
                }));
            }
            var isClearQty = ConfigCenter.Instance.GetConfigBool(configtype, "clean_qty", true);
            if (isClearQty)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Volume = 0;
                }));
            }

        }

        private ICommand riskCalcCommand;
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
        public void DoRiskCalc()
        {
            // Sends a pre-submit risk trial with trig_stage_type 2 for the current inputs.
            // Validation here skips the tick rule, and the company number comes from the
            // operator's common DTO.
            if (ValidateControl(false))
            {
                return;
            }
            var op = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncrksecuL_4_7DTO reqdsecu = new ReqFuncrksecuL_4_7DTO(op.CommonDTO);
            reqdsecu.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqdsecu.CommonDTO.function_code);
            reqdsecu.co_no = reqdsecu.CommonDTO.opor_co_no;
            reqdsecu.pd_no = AccountModelInfo.AccountInfo.Product_No;
            reqdsecu.exch_group_no = AccountModelInfo.AccountInfo.Exch_group_No;
            reqdsecu.asset_acco_no = AccountModelInfo.AccountInfo.AssetAccoNo;
            reqdsecu.exch_no = SelectedContractCode.Exchange_no;
            reqdsecu.stock_code = SelectedContractCode.StockCode;
            reqdsecu.order_dir = nOrderDir;
            reqdsecu.order_qty = (double)Volume.Value;
            reqdsecu.order_price = (double)Price;
            reqdsecu.trig_stage_type = 2;//预提交
            string strErrInfo;
            op.TradeLogic.AsyncSend(reqdsecu, out strErrInfo, Instance_OnRiskReceviedCallBack);
        }
        void Instance_OnRiskReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // There are three outcomes. No result rows, or every row with compli_trig_id 0 having
            // action "0", show the order summary; otherwise the text lists each such row with
            // another action. All three open the same confirmation and a yes calls SendOrder,
            // while a failed trial is only logged.
            req.OnReceviedCallBack -= Instance_OnRiskReceviedCallBack;
            if (req.IsSuccess)
            {
                var reqBaseDTO = RiskSecuRisk.GetFuncrksecuL_4_7Models(req, unpacker);
                int count = reqBaseDTO.Count();
                string strMsgInfo = "";
                if (count <= 0)
                {
                    strMsgInfo += AccountModelInfo.ToString() + "\t\n";
                    strMsgInfo += "证券代码：" + SelectedContractCode.StockCode + "\t\n";
                    strMsgInfo += "回购利率：" + String.Format("{0}{1}", Price, "%") + "\t\n";
                    strMsgInfo += "计息天数：" + SelectedContractCode.Cash_capt_days + "\t\n";
                    // Same amount and interest formula as the confirmation in DoOrder.
                    strMsgInfo += "回购金额：" + String.Format("{0:N2}{1}", Volume * 100, "元") + "\t\n";
                    strMsgInfo += "回购利息：" + String.Format("{0:N2}{1}", (Volume * 100 * Price) / 36500 * SelectedContractCode.Cash_capt_days, "元") + "\t\n";
                    
                    Dispatcher.Invoke(new Action(() =>
                    {
                        var msgPan = CreateStackPanel("", strMsgInfo);
                        bool?  dlgRet1 = ConfirmObject(msgPan, "风险试算通过,是否立即下单", CreateMessageBoxEventArg.DefaultButtonFocus.No, true);
                        if (true == dlgRet1)
                        {
                            SendOrder();
                        }
                    }));

                    return;
                }
                else
                {
                    // Among rows with compli_trig_id 0, if those with action "0" are all of them,
                    // no rule with another action fired. Rows with any other compli_trig_id are
                    // ignored by this test.
                    if (reqBaseDTO.Count(p => { return p.risk_rule_action == "0" && p.compli_trig_id == 0; }) == reqBaseDTO.Count(o => { return o.compli_trig_id == 0; }))
                    {
                        //格式化输出信息
                        strMsgInfo += AccountModelInfo.ToString() + "\t\n";
                        strMsgInfo += "证券代码：" + SelectedContractCode.StockCode + "\t\n";
                        strMsgInfo += "回购利率：" + String.Format("{0}{1}", Price, "%") + "\t\n";
                        strMsgInfo += "计息天数：" + SelectedContractCode.Cash_capt_days + "\t\n";
                        strMsgInfo += "回购金额：" + String.Format("{0:N2}{1}", Volume * 100, "元") + "\t\n";
                        strMsgInfo += "回购利息：" + String.Format("{0:N2}{1}", (Volume * 100 * Price) / 36500 * SelectedContractCode.Cash_capt_days, "元") + "\t\n";

                        Dispatcher.Invoke(new Action(() =>
                        {
                            var msgPan = CreateStackPanel("", strMsgInfo);
                            bool? dlgRet1 = ConfirmObject(msgPan, "风险试算通过,是否立即下单", CreateMessageBoxEventArg.DefaultButtonFocus.No, true);
                            if (true == dlgRet1)
                            {
                                SendOrder();
                            }
                        }));
                    }
                    else
                    {
                        foreach (var riskinfo in reqBaseDTO.Where(p => { return p.risk_rule_action != "0" && p.compli_trig_id == 0; }))
                        {
                            string actiontype = riskinfo.risk_rule_action;
                            string info = riskinfo.remark_info;

                            // The action value is turned into its display name through the data
                            // dictionary before it is shown.
                            string type = DataDictionaryCenter.Instance.GetNameByFieldValue("risk_rule_action", actiontype);
                            // Rows with an empty remark are left out. A single-space remark is
                            // shown with a placeholder text, and an action name that maps to "0"
                            // gets a fixed description.
                            if (info != "")
                            {
                                if (info == " ")
                                {
                                    info = "无";
                                }
                                if (type == "0")
                                {
                                    type = "无触发任何风险类型";
                                }
                                string message = string.Format("合规触发类型：{0}\n合规触发信息：{1}\n风险合规序号：{2}\n\n", type, info, riskinfo.client_risk_rule_id);
                                strMsgInfo += message;
                            }
                        }

                        Dispatcher.Invoke(new Action(() =>
                        {
                            var msgPan = CreateStackPanel("", strMsgInfo);
                            bool? dlgRet1 = ConfirmObject(msgPan, "风险试算通过,是否立即下单", CreateMessageBoxEventArg.DefaultButtonFocus.No, true);
                            if (true == dlgRet1)
                            {
                                SendOrder();
                            }
                        }));
                    }
                }
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
        }
        private ICommand okCommand;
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

        private ICommand _setParamCommand;
        public ICommand SetParamCommand
        {
            get
            {
                if (_setParamCommand == null)
                {
                    // Opens the parameter dialog and reloads the shortcut percentages only when it
                    // returns yes.
                    _setParamCommand = new DelegateCommand(() =>
                    {
                        var ViewModel = new DlgRepurchaseparamViewModel();
                        bool? dlgRet = ShowDialog<DlgRepurchaseparamView>(ViewModel);
                        if (true == dlgRet)
                        {
                            InitKJParam();
                        }
                    });
                }
                return _setParamCommand;
            }
        }

        #region 快捷数量
        /// <summary>
        /// Shortcut percentages that SetVolumByCheck applies to EnableCount; the _Content strings
        /// below are their button labels.
        /// </summary>
        public double KJQty1 = 0, KJQty2 = 0, KJQty3 = 0, KJQty4 = 0, KJQty5 = 0;

        private string kJQty1_Content = null;
        private string kJQty2_Content = null;
        private string kJQty3_Content = null;
        private string kJQty4_Content = null;
        private string kJQty5_Content = null;


        public string KJQty1_Content
        {
            get { return kJQty1_Content; }
            set
            {
                this.SetProperty(ref kJQty1_Content, value, "KJQty1_Content");
            }
        }
        public string KJQty2_Content
        {
            get { return kJQty2_Content; }
            set
            {
                this.SetProperty(ref kJQty2_Content, value, "KJQty2_Content");
            }
        }
        public string KJQty3_Content
        {
            get { return kJQty3_Content; }
            set
            {
                this.SetProperty(ref kJQty3_Content, value, "KJQty3_Content");
            }
        }
        public string KJQty4_Content
        {
            get { return kJQty4_Content; }
            set
            {
                this.SetProperty(ref kJQty4_Content, value, "KJQty4_Content");
            }
        }
        public string KJQty5_Content
        {
            get { return kJQty5_Content; }
            set
            {
                this.SetProperty(ref kJQty5_Content, value, "KJQty5_Content");
            }
        }





        /// <summary>
        /// Checked states of the five shortcut buttons. SetVolumByCheck uses the first one that is
        /// true and clears all five when validation fails.
        /// </summary>
        bool _isSelectKJQ1;
        public bool IsSelectKJQ1
        {
            get { return _isSelectKJQ1; }
            set
            {
                this.SetProperty(ref _isSelectKJQ1, value, "IsSelectKJQ1");
            }
        }

        bool _isSelectKJQ2;
        public bool IsSelectKJQ2
        {
            get { return _isSelectKJQ2; }
            set
            {
                this.SetProperty(ref _isSelectKJQ2, value, "IsSelectKJQ2");
            }
        }

        bool _isSelectKJQ3;
        public bool IsSelectKJQ3
        {
            get { return _isSelectKJQ3; }
            set
            {
                this.SetProperty(ref _isSelectKJQ3, value, "IsSelectKJQ3");
            }
        }

        bool _isSelectKJQ4;
        public bool IsSelectKJQ4
        {
            get { return _isSelectKJQ4; }
            set
            {
                this.SetProperty(ref _isSelectKJQ4, value, "IsSelectKJQ4");
            }
        }

        bool _isSelectKJQ5;
        public bool IsSelectKJQ5
        {
            get { return _isSelectKJQ5; }
            set
            {
                this.SetProperty(ref _isSelectKJQ5, value, "IsSelectKJQ5");
            }
        }



        /// <summary>
        /// Set to "buy" in the constructor and only bound otherwise.
        /// </summary>
        private string _bsModelType = string.Empty;
        public string BSModelType
        {
            get { return _bsModelType; }
            set
            {
                this.SetProperty(ref _bsModelType, value, "BSModelType");
            }
        }

        /// <summary>
        /// Index of the last applied shortcut, or -1 when none is applied. OnQuotationRecevied
        /// reapplies it after a code change.
        /// </summary>
        private int oldIndex = -1;

        /// <summary>
        /// Decimals kept for the shortcut percentages and their labels.
        /// </summary>
        int KJQtyDec = 1;
        public bool iskjq = true;
        void InitKJParam()
        {
            // Each percentage is loaded with defaults of 20, 25, 33, 50 and 100 and rounded to one
            // decimal, and its label is built as the number plus "%". A stored 12.345 is kept as
            // 12.3 and shown as "12.3%".
            iskjq = ConfigCenter.Instance.GetConfigBool(configtype, "is_KJQ", true);
            KJQty1 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value1", 20), KJQtyDec);
            KJQty2 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value2", 25), KJQtyDec);
            KJQty3 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value3", 33), KJQtyDec);
            KJQty4 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value4", 50), KJQtyDec);
            KJQty5 = Math.Round(ConfigCenter.Instance.GetConfigDouble(configtype, "shortcut_value5", 100), KJQtyDec);

            KJQty1_Content = (Math.Round(KJQty1, KJQtyDec)) + "%";
            KJQty2_Content = (Math.Round(KJQty2, KJQtyDec)) + "%";
            KJQty3_Content = (Math.Round(KJQty3, KJQtyDec)) + "%";
            KJQty4_Content = (Math.Round(KJQty4, KJQtyDec)) + "%";
            KJQty5_Content = (Math.Round(KJQty5, KJQtyDec)) + "%";

        }


        /// <summary>
        /// Check used only by the shortcuts; it returns true when no code is chosen.
        /// </summary>
        bool ValidateControl_SetVolumByCheck()
        {
            if (SelectedContractCode == null || SelectedContractCode.StockCode == null || SelectedContractCode.StockCode.Length == 0)
            {
                Alert("请先选择一个证券代码！");
                return true;
            }
            return false;
        }
        public void SetVolumByCheck()
        {
            // Without a code, or with a rate below 0.00001, the shortcut flags are cleared, focus
            // goes to the code box and oldIndex is reset to -1, so later quotes do not reapply it.
            if (ValidateControl_SetVolumByCheck() == true)
            {
                IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
                ControlFocusEvent(StockCodeBox);
                oldIndex = -1;
                return;
            }
            if (Price == null || Price < 0.00001)
            {
                IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;
                Dispatcher.BeginInvoke(new Action(() =>
               {
                   Alert("请输入订单价格！");
               }));
                ControlFocusEvent(StockCodeBox);
                oldIndex = -1;
                return;
            }

            // Uses the first checked shortcut, or index 0 when none is checked. Volume becomes
            // that percentage of EnableCount: 33 with EnableCount 10000 gives 3300, which the
            // Volume setter then cuts to a multiple of MinUnit.
            int index = 0;
            bool?[] ischeckedArr = new bool?[] { IsSelectKJQ1, IsSelectKJQ2, IsSelectKJQ3, IsSelectKJQ4, IsSelectKJQ5 };
            for (int i = 0; i < 5; i++)
            {
                if (ischeckedArr[i] == true)
                {
                    index = i;
                    break;
                }
            }
            oldIndex = index;
            double[] KJQtyArr = new double[] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };
            CurrentDenominator = CalculateHelper.ConvertToInt64((KJQtyArr[oldIndex] / 100) * EnableCount);
            Volume = CurrentDenominator;
        }

        #endregion

        #region 刷新
        ICommand refreshOrderInfoCmd;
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
        public void RefreshView()
        {
            // Re-runs the repurchase queries plus the cash and position queries without clearing
            // the grid. Existing rows are updated through their id match, and new ones are
            // appended.
            if (AccountModelInfo != null)
            {
                GetOnRepurchaseInfos(AccountModelInfo);
                QueryAccountAndPositionInfo();
            }
        }
        #endregion

        #region 自定义列

        public void SetRadGridView(RadGridView grid)
        {
            // The view calls this with its grid. It also applies the saved column layout under the
            // "RepurchaseTradeView" key, the same key the column dialog uses.
            gridView = grid;
            GridFieldManager.InitGridField("RepurchaseTradeView", gridView);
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
            // The column dialog edits the same grid and key that SetRadGridView initialized.
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel("RepurchaseTradeView", gridView, null);
            ShowDialog<GridParamDlgView>(viewModel);
        }

        #endregion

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
            // Exports the grid passed to SetRadGridView, with this view model as the owner.
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }

        public override void UnInit()
        {
            // Stops quotes for this instance and detaches the four handlers attached in Init.
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            ContractCodeCenter.OnBondCodeInfoRecevied -= new Action<List<BondCodeInfo>>(Instance_OnBondCodeInfoRecevied);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnRepurchasingInfoUpdate -= new Action<OnRepurhasingModelInfo>(InStockTradingDataCenter_OnRepurchasingInfoUpdate);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= new Action<StockPositionInfoModel>(Instance_OnPositionUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= new Action<string, List<StockPositionInfoModel>>(Instance_OnPositionsUpdated);
            base.UnInit();
        }
        #endregion

        #endregion
    }
}
