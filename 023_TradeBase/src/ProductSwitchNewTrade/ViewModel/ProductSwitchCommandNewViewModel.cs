/*
 * A trading-panel view model for a product position switch. It keeps its chosen dimensions,
 * basket, adjustment stocks, direction and volume in step with the shared
 * ProductSwitchParamNewCenter singleton. It asks other parts of the program to do the work by
 * publishing event-aggregator events, with CalcModel 1 to 4 selecting the calculation. Init must
 * run in its fixed order: base config, subscriptions, baskets, local config, then dimensions.
 * Incoming position and stock-selection events rebuild the account dimension and the checkable
 * stock lists. Stock check changes are pushed back to the center, and are republished unless an
 * event-driven update is in progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Agent.Message.Base;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using TradeBase.Dialogs;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.EventArg;
using TradeBase.ProductSwitchNewTrade.Model;

namespace TradeBase.ProductSwitchNewTrade.ViewModel
{
    [Export(typeof(TradeBaseViewModel))]
    public class ProductSwitchCommandNewViewModel : TradeBaseViewModel
    {
        /// <summary>
        /// Doing all setup in the constructor means the exported instance is subscribed to events
        /// and holds its config as soon as it is created.
        /// </summary>
        public ProductSwitchCommandNewViewModel()
        {
            Init();
        }

        public void Init()
        {
            // Both config types are set before Init(_configType), because the base initialisation
            // and the later LoadViewConfig/LoadConfig calls read them.
            _viewConfigType = _configType = ConfigType.ProductSwitchNewView;

            Init(_configType);

            Subscribe();
            SetDefaultDir(_localConfig.Dir);

            // Baskets are loaded before InitConfig and DimensionInit. Setting SharesDimension in
            // DimensionInit can show the basket list, which should already be filled by then.
            BasketInfoInit();
            InitConfig();

            DimensionInit();

        }

        /// <summary>
        /// Set to false by ChangeCheckStock while it changes items in response to an incoming
        /// event. TempItem_CheckChangedHandler then updates the center without publishing
        /// SwitchProductChangeCodesInfoEventArg again.
        /// </summary>
        private bool CanChangePush = true;

        private bool showChangeStocks = false;
        public bool ShowChangeStocks
        {
            get { return showChangeStocks; }
            set { SetProperty(ref showChangeStocks, value); }
        }
        private string remarkInfo;
        /// <summary>
        /// Each set is also written to the center, so the remark reaches the shared parameters with
        /// no separate save step.
        /// </summary>
        public string RemarkInfo
        {
            get { return remarkInfo; }
            set 
            { 
                SetProperty(ref remarkInfo, value);
                ProductSwitchParamNewCenter.GetInstance().UpdateRemarkInfo(value);
            }
        }
        private bool showSwitchWay = true;

        public bool ShowSwitchWay
        {
            get { return showSwitchWay; }
            set { SetProperty(ref showSwitchWay, value); }
        }
        private OrderQtyTypeInfo dimension = null;
        /// <summary>
        /// 维度
        /// </summary>
        public OrderQtyTypeInfo Dimension
        {
            get { return dimension; }
            set { SetProperty(ref dimension, value);
                if (value != null)
                {
                    if (value.Qty_type == 1)
                    {
                        ShowSwitchWay = true;
                        if (SharesDimension != null)
                        {
                            if (SharesDimension.Qty_type == 1)
                            {
                                ShowTradeBaskets = true;
                                ShowChangeStocks = false;
                            }
                            else
                            {
                                ShowTradeBaskets = false;
                                ShowChangeStocks = true;
                            }
                        }
                        else
                        {
                            ShowTradeBaskets = false;
                        }
                    }
                    else
                    {
                        ShowTradeBaskets = false;
                        ShowSwitchWay = false;
                        ShowChangeStocks = false;
                    }
                }
            }
        }

        /// <summary>
        /// Set by LoadAccountPosi. OnSharesDimensionChanged publishes position info only once this
        /// and Dimension are both non-null.
        /// </summary>
        public WELVAVEX.Client.DataCenter.AccountInfoViewModel AccountInfo = null;
        private ObservableCollection<OrderQtyTypeInfo> sharesDimensions = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 股数维度列表
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> SharesDimensions
        {
            get { return sharesDimensions; }
            set { SetProperty(ref sharesDimensions, value); }
        }

        private OrderQtyTypeInfo sharesDimension = null;
        /// <summary>
        /// 股数维度
        /// </summary>
        public OrderQtyTypeInfo SharesDimension
        {
            get { return sharesDimension; }
            set
            {
                bool isChanged = SetProperty(ref sharesDimension, value);
                OnSharesDimensionChanged(isChanged, value);
            }
        }

        private bool showTradeBaskets = false;
        /// <summary>
        /// 是否显示组合列表
        /// </summary>
        public bool ShowTradeBaskets
        {
            get { return showTradeBaskets; }
            set { SetProperty(ref showTradeBaskets, value); }
        }
        private ObservableCollection<BasketData> baskets = new ObservableCollection<BasketData>();
        /// <summary>
        /// 基准篮子列表
        /// </summary>
        public ObservableCollection<BasketData> Baskets
        {
            get { return baskets; }
            set { SetProperty(ref baskets, value); }
        }

        private BasketData basket = null;
        /// <summary>
        /// 基准篮子
        /// </summary>
        public BasketData Basket
        {
            get { return basket; }
            set 
            {
                bool isChanged = SetProperty(ref basket, value);
                if(isChanged)
                {
                    OnSelectedBasketChanged(isChanged, value);
                }
            }
        }

        private bool isClearNotBasketPosi;
        /// <summary>
        /// 清除非组合持仓
        /// </summary>
        public bool IsClearNotBasketPosi
        {
            get { return isClearNotBasketPosi; }
            set
            {
                bool isChanged = SetProperty(ref isClearNotBasketPosi, value);
                if (isChanged)
                {
                    OnSelectedClearNotBasketPosiChanged(isChanged, value);
                }
            }
        }

        private ObservableCollection<MultiCbxBaseData> stockCodeInfos = null;
        /// <summary>
        /// 调整产品代码列表
        /// </summary>
        public ObservableCollection<MultiCbxBaseData> StockCodeInfos
        {
            get { return stockCodeInfos; }
            set { SetProperty(ref stockCodeInfos, value); }
        }

        private ObservableCollection<MultiCbxBaseData> checkedStockCodeInfos = null;
        /// <summary>
        /// 选中的调整产品代码列表
        /// </summary>
        public ObservableCollection<MultiCbxBaseData> CheckedStockCodeInfos
        {
            get { return checkedStockCodeInfos; }
            set { SetProperty(ref checkedStockCodeInfos, value); }
        }

        private bool showAddButton = false;
        /// <summary>
        /// 是否显示加号按钮
        /// </summary>
        public bool ShowAddButton
        {
            get { return showAddButton; }
            set { SetProperty(ref showAddButton, value); }
        }

        private ICommand addStockCommand = null;
        /// <summary>
        /// 增加调整标的Command
        /// </summary>
        public ICommand AddStockCommand
        {
            get
            {
                if (addStockCommand == null)
                {
                    addStockCommand = new DelegateCommand(DoAddStockCommand);
                }

                return addStockCommand;
            }
        }

        /// <summary>
        /// The dialog edits the center's StockInfos. On OK the lists are rebuilt from that data,
        /// not from the dialog's view model.
        /// </summary>
        public void DoAddStockCommand()
        {
            DlgProductSwitchStockInfosAddViewModel editViewModel = new DlgProductSwitchStockInfosAddViewModel(StockCodeInfos);
            bool? isOk = ShowDialog<DlgProductSwitchStockInfosAddView>(editViewModel);

            if (isOk == true)
            {
                ObservableCollection<ProductSwitchStockAddModel> StockInfos = ProductSwitchParamNewCenter.GetInstance()
                                                                                                      .GetParam()
                                                                                                      .StockInfos;
                ObservableCollection<MultiCbxBaseData> tempdata = new ObservableCollection<MultiCbxBaseData>();
                // The old items are removed from the current collections before new ones are
                // assigned, so views bound to the old instances are emptied too.
                ClearStockInfos();
                foreach (ProductSwitchStockAddModel stockinfo in StockInfos)
                {
                    MultiCbxBaseData mulitem = new MultiCbxBaseData();
                    // Rows without a code are logged and skipped, because int.Parse on an empty or
                    // null code would throw.
                    if (stockinfo.StockCode == null || stockinfo.StockCode == "")
                    {
                        LogHelper.Logger.Warn("产品调仓个股维度存在标的没输入的票！");
                    }
                    else
                    {
                        mulitem.IDs = new List<int> { int.Parse(stockinfo.StockCode), stockinfo.ExchangeNo, 0 };
                        mulitem.ViewName = stockinfo.StockName;
                        // Every rebuilt entry starts checked, which is why the checked list below
                        // is built from the same temporary list.
                        mulitem.IsCheck = true;
                        mulitem.CheckChangedHandler += TempItem_CheckChangedHandler;
                        tempdata.Add(mulitem);
                    }
                }
                GC.Collect();
                // The list and the checked list are separate collections holding the same item
                // objects. Later check changes then toggle shared items while membership is
                // tracked separately.
                StockCodeInfos = new ObservableCollection<MultiCbxBaseData>(tempdata);
                //更新当前参数的调整标的的列表和勾选列表
                ProductSwitchParamNewCenter.GetInstance().UpdateChangeStockCodesInfos(StockCodeInfos);

                CheckedStockCodeInfos = new ObservableCollection<MultiCbxBaseData>(tempdata);
                ProductSwitchParamNewCenter.GetInstance().UpdateChangeStockCodes(CheckedStockCodeInfos);

                // Published once after both center updates, so subscribers read the final list and
                // checked set.
                EventAggregator.GetEvent<PubSubEvent<SwitchProductChangeCodesInfoEventArg>>()
                                                    .Publish(new SwitchProductChangeCodesInfoEventArg());
            }
        }

        /// <summary>
        /// Works on a copy of the checked list and replaces it with a new collection. The property
        /// setter then raises a change even when only membership differs. A null checked list is
        /// first treated as empty.
        /// </summary>
        private void TempItem_CheckChangedHandler(object sender, bool e)
        {
            MultiCbxBaseData item = sender as MultiCbxBaseData;
            if(CheckedStockCodeInfos==null)
            {
                CheckedStockCodeInfos = new ObservableCollection<MultiCbxBaseData>();
            }
            ObservableCollection<MultiCbxBaseData> temCheckedStockInfos=new ObservableCollection<MultiCbxBaseData>(CheckedStockCodeInfos);

            if (!e)
            {
                // Presence is matched by code and exchange (IDs[0] and IDs[1]). Removal passes the
                // sender object itself.
                if (temCheckedStockInfos.FirstOrDefault(p => p.IDs[0] == item.IDs[0] && p.IDs[1] == item.IDs[1]) != null)
                {
                    temCheckedStockInfos.Remove(item);
                }
            }
            else
            {
                // Adding is skipped when an entry with the same code and exchange is already
                // checked, so duplicates are never added.
                if (temCheckedStockInfos.FirstOrDefault(p => p.IDs[0] == item.IDs[0] && p.IDs[1] == item.IDs[1]) == null)
                {
                    temCheckedStockInfos.Add(item);
                }
            }

            // The center is updated on every toggle, including ones coming from ChangeCheckStock,
            // so the shared parameters stay current even when publishing is suppressed.
            ProductSwitchParamNewCenter.GetInstance().UpdateChangeStockCodes(temCheckedStockInfos);
            CheckedStockCodeInfos = new ObservableCollection<MultiCbxBaseData>(temCheckedStockInfos);
            //推送填充行情
            if (CanChangePush)
            {
                EventAggregator.GetEvent<PubSubEvent<SwitchProductChangeCodesInfoEventArg>>()
                                                    .Publish(new SwitchProductChangeCodesInfoEventArg());
            }
        }

        private ICommand listCalcCommand = null;
        /// <summary>
        /// 列表计算Command
        /// </summary>
        public ICommand ListCalcCommand
        {
            get
            {
                if (listCalcCommand == null)
                {
                    listCalcCommand = new DelegateCommand(DoListCalcCommand);
                }

                return listCalcCommand;
            }
        }

        /// <summary>
        /// Requests a list calculation (CalcModel 2) after checking that a base product exists.
        /// When both the basket dimension and account dimension Qty_type equal 1, a named basket is
        /// also required.
        /// </summary>
        private void DoListCalcCommand()
        {

            if (ProductSwitchParamNewCenter.GetInstance().GetParam().ProductInfo == null)
            {
                Alert("请先选择基准产品！");
                return;
            }
            if (SharesDimension.Qty_type == 1 &&
                Dimension.Qty_type == 1)
            {
                // BasketInfoInit and UnInit assign an empty BasketData as "no selection", so an
                // empty Name is treated the same as null here.
                if (Basket == null || string.IsNullOrEmpty(Basket.Name))
                {
                    Alert("请选中基准篮子后生成");
                    return;
                }
            }

            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewCalcEventArg>>()
                                           .Publish(new SwitchProductNewCalcEventArg() { CalcModel = 2 });
            // In stock-change mode the adjustment stocks are cleared after the calculation request
            // has been published.
            if (SharesDimension.Qty_type == 2)
            {
                ClearStockInfos();
            }

            // The volume is kept only when one of the three target-ratio modes is on. Otherwise it
            // is reset to 0 after each list calculation.
            if (!IsAimRatio && !IsAimRatioBuy && !IsAimRatioSell)
            {
                Volume = 0;
            }
        }

        /// <summary>
        /// 清除标的信息
        /// </summary>
        public void ClearStockInfos()
        {
            // Items are removed one at a time from a snapshot. This avoids changing a collection
            // while iterating it and keeps the same collection instances, so bound views get
            // Remove notifications.
            if (CheckedStockCodeInfos != null)
            {
                ObservableCollection<MultiCbxBaseData> temdata = new ObservableCollection<MultiCbxBaseData>(CheckedStockCodeInfos);
                foreach (MultiCbxBaseData item in temdata)
                {
                    CheckedStockCodeInfos.Remove(item);
                }
            }
            if (StockCodeInfos != null)
            {
                ObservableCollection<MultiCbxBaseData> temdata = new ObservableCollection<MultiCbxBaseData>(StockCodeInfos);
                foreach (MultiCbxBaseData item in temdata)
                {
                    StockCodeInfos.Remove(item);
                }
            }
        }

        private ICommand previewCommand = null;
        /// <summary>
        /// 预览Command
        /// </summary>
        public ICommand PreviewCommand
        {
            get
            {
                if (previewCommand == null)
                {
                    previewCommand = new DelegateCommand(PreviewProductSwitchCommand);
                }

                return previewCommand;
            }
        }

        /// <summary>
        /// Preview only publishes CalcModel 4. The subscriber does the actual work from the
        /// center's current parameters.
        /// </summary>
        private void PreviewProductSwitchCommand()
        {
            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewCalcEventArg>>()
                     .Publish(new SwitchProductNewCalcEventArg() { CalcModel = 4 });
        }

        private ICommand copyCommand = null;
        /// <summary>
        /// 复制指令Command
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                if (copyCommand == null)
                {
                    copyCommand = new DelegateCommand(CopyProductSwitchCommand);
                }

                return copyCommand;
            }
        }

        /// <summary>
        /// Runs the same checks as the list calculation but reads the center's parameters. The
        /// basket check runs before the product check, so its alert shows first.
        /// </summary>
        private void CopyProductSwitchCommand()
        {
            ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
            if (param.SharesDimension == 1 &&
                param.AccountDimension.Qty_type == 1
                && param.BasketInfo == null)
            {
                Alert("请选择具体篮子后操作！");
                return;
            }
            if (param.ProductInfo == null)
            {
                Alert("请先选择基准产品！");
                return;
            }
            DlgProductSwitchCopyViewModel viewModel = new DlgProductSwitchCopyViewModel();

            bool? isOk = ShowDialog<DlgPrductSwitchCopyView>(viewModel);

            if (isOk == true)
            {
                EventAggregator.GetEvent<PubSubEvent<SwitchProductNewCalcEventArg>>()
                         .Publish(new SwitchProductNewCalcEventArg() { CalcModel = 3 });
            }
        }

        /// <summary>
        /// The automatic quantity calculation is CalcModel 1. OnTargetTypeChanged calls it after
        /// every target-type change.
        /// </summary>
        public override void DoCalcQty()
        {
            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewCalcEventArg>>()
                                               .Publish(new SwitchProductNewCalcEventArg() { CalcModel = 1 });
        }

        /// <summary>
        /// 初始化配置
        /// </summary>
        private void InitConfig()
        {
            // InitConfig also runs again after the parameter dialog is accepted, so each step here
            // must leave the center consistent when repeated.
            LoadViewConfig(_viewConfigType);
            LoadConfig(_configType);
            //获取当前的买卖方向、可用比例、可以轧差
            if (_localConfig.TargetType == 2)
            {
                // TargetType 2 maps to sell-side target ratio and 1 to buy-side. Any other value
                // clears both flags.
                IsAimRatioSell = true;
            }
            else if (_localConfig.TargetType == 1)
            {
                IsAimRatioBuy = true;
            }
            else
            {
                IsAimRatioSell = IsAimRatioBuy = false;
            }
            // When EnableFalseType is 0 the configured EnableRatio is ignored and 0 is sent to the
            // center.
            ProductSwitchParamNewCenter.GetInstance().UpdateEnableRatio(_localConfig.EnableFalseType == 0 ? 0 : _localConfig.EnableRatio);
            ProductSwitchParamNewCenter.GetInstance().UpdateTargetType(IsAimRatioSell, IsAimRatioBuy);
            ProductSwitchParamNewCenter.GetInstance().UpdateAvailableCalcModel(_localConfig.AvaliableAddFreeMargin);
            ProductSwitchParamNewCenter.GetInstance().UpdateDiffBalance(_localConfig.AvaliableAddDiffBalance);
            ProductSwitchParamNewCenter.GetInstance().UpdateAmtRatio(_localConfig.IsAmtRatio);
            UpdateVolumeType();

            ShortCutKeyInit();
            ChangeKJQ();
            
        }

        /// <summary>
        /// 修改数量框的单位
        /// </summary>
        public void UpdateVolumeType()
        {
            // Only sell amount (23) and buy/sell net difference (24) change the unit. With
            // IsAmtRatio the volume is a 0–100 percentage. Otherwise it is an amount in 万元
            // (ten-thousand yuan) with no upper limit.
            if (QtyTypeInfo.Qty_type == 23 || QtyTypeInfo.Qty_type == 24)
            {
                if (_localConfig.IsAmtRatio)
                {
                    VolumeMaxnum = 100;
                    VolumeUnit = "%";
                }
                else
                {
                    VolumeMaxnum = long.MaxValue;
                    VolumeUnit = "万元";
                }
            }
        }

        /// <summary>
        /// 设置数量的比例和金额
        /// 产品净值比例
        /// 产品总资产比例
        /// 可用比例
        /// 卖出金额
        /// 买卖轧差
        /// </summary>
        protected override void QtyTypeInfosInit()
        {
            // Net-value ratio (11) and total-asset ratio (19) are always offered. Extra types
            // depend on dimension and direction, so this is rerun whenever those change.
            List<OrderQtyTypeInfo> qtyInfoList = new List<OrderQtyTypeInfo>();
            qtyInfoList.Add(new OrderQtyTypeInfo("产品净值比例", 11));
            qtyInfoList.Add(new OrderQtyTypeInfo("产品总资产比例", 19));
            if (Dimension != null && Dimension.Qty_type == 1)
            {
                //如果是换股调仓。或者篮子调仓并且方向是卖的话，添加可用比例
                if (SharesDimension == null || SharesDimension.Qty_type == 2)
                {
                    if (IsSelectSell)
                    {
                        qtyInfoList.Add(new OrderQtyTypeInfo("可用比例", 5));
                    }
                    else if (IsSelectBuy)
                    {
                        qtyInfoList.Add(new OrderQtyTypeInfo("卖出金额", 23));
                        qtyInfoList.Add(new OrderQtyTypeInfo("买卖轧差", 24));
                    }
                }

            }
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(qtyInfoList);
            // The first entry, net-value ratio, is always re-selected after a rebuild, so the
            // user's earlier quantity type is lost.
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault();
        }

        /// <summary>
        /// The initial sharesDimension is null, so selecting the first entry counts as a change and
        /// runs OnSharesDimensionChanged. This sets basket mode in the center and rebuilds the
        /// quantity types.
        /// </summary>
        public void DimensionInit()
        {
            OrderQtyTypeInfo info = null;

            SharesDimensions = new ObservableCollection<OrderQtyTypeInfo>();
            info = new OrderQtyTypeInfo("篮子调仓", 1);
            SharesDimensions.Add(info);
            info = new OrderQtyTypeInfo("换股调仓", 2);
            SharesDimensions.Add(info);

            SharesDimension = SharesDimensions.FirstOrDefault();

        }
        /// <summary>
        /// Acts only when the switch-way choice is visible, that is when Dimension.Qty_type is 1 or
        /// Dimension has never been set. Otherwise the new basket dimension is stored but not sent
        /// to the center.
        /// </summary>
        private void OnSharesDimensionChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            if (isChanged && value != null)
            {
                if (ShowSwitchWay)
                {
                    if (value.Qty_type == 1)
                    {
                        ShowTradeBaskets = true;
                        ShowChangeStocks = false;
                    }
                    else
                    {
                        ShowTradeBaskets = false;
                        ShowChangeStocks = true;
                        // Stock-change mode forces the sell direction before QtyTypeInfosInit, so
                        // the list is rebuilt with the sell-side choice of available ratio.
                        IsSelectSell = true;
                    }
                    QtyTypeInfosInit();
                    ProductSwitchParamNewCenter.GetInstance().UpdateSharesDimension(value.Qty_type);
                    if (AccountInfo != null && Dimension != null)
                    {
                        // Sent only once an account has been loaded. IsChangeStockInfos marks it
                        // as a reload caused by a mode change rather than a new account.
                        EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>()
                        .Publish(new SwitchProductNewPosiInfoEventArg()
                        {
                            AccountInfo = AccountInfo,
                            AccountDimension = Dimension,
                            IsChangeStockInfos = true,
                        });
                    }
                }
            }
        }
        private void BasketInfoInit()
        {
            // Keeps baskets with Status "1" that are either public (IsPublic 1) or private
            // (IsPublic 2) and owned by the current operator.
            IEnumerable<BasketData> basketdataList = from p in BasketDC.Ins.AllData()
                                                     where p.Status == "1" && (p.IsPublic == 1 ||
                                                     p.IsPublic == 2 && p.OporNo == OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                                                     select p;

            Baskets = new ObservableCollection<BasketData>(basketdataList);
            // 选中
            Basket = new BasketData();
        }


        /// <summary>
        /// 篮子被选中
        /// </summary>
        private void OnSelectedBasketChanged(bool isChanged, BasketData value)
        {
            // The center always receives the new basket, but the basket event is published only
            // for a basket with a nonzero Id.
            ProductSwitchParamNewCenter.GetInstance().UpdateBasketInfo(value);
            if (isChanged && value.Id != 0)
            {
                EventAggregator.GetEvent<PubSubEvent<SwitchProductNewBasketEventArg>>()
                .Publish(new SwitchProductNewBasketEventArg()
                {
                    BasketInfo = value,
                });
            }
        }
        /// <summary>
        /// Broadcasts the clear-non-basket-positions flag. Subscribers decide what to do with it.
        /// </summary>
        private void OnSelectedClearNotBasketPosiChanged(bool isChanged, bool value)
        {
            if (isChanged)
            {
                EventAggregator.GetEvent<PubSubEvent<SwitchProductNewClearNotBasketPosiEventArg>>()
                 .Publish(new SwitchProductNewClearNotBasketPosiEventArg()
                 {
                     IsClearNotBasketPosi = value,
                 });
            }
        }



        /// <summary>
        /// Handles the position-info event, which OnSharesDimensionChanged also publishes.
        /// Assigning Dimension runs its setter logic, which updates panel visibility.
        /// </summary>
        public void LoadAccountPosi(SwitchProductNewPosiInfoEventArg arg)
        {
            AccountInfo = arg.AccountInfo;
            Dimension = arg.AccountDimension;
            Volume = 0;
            // New empty collections replace the old ones, so no items carried over from the
            // previous account remain and their handlers are no longer shown.
            StockCodeInfos = new ObservableCollection<MultiCbxBaseData>();
            CheckedStockCodeInfos = new ObservableCollection<MultiCbxBaseData>();
            // Rebuilt last, because the offered quantity types depend on the Dimension just
            // assigned.
            QtyTypeInfosInit();
        }

        /// <summary>
        /// Mirrors a stock selection made elsewhere into the checkable list. Publishing is switched
        /// off for the duration so the resulting check changes do not echo back as a new event.
        /// </summary>
        public void ChangeCheckStock(SwitchChangeDirInfoEventArg arg)
        {
            CanChangePush = false;
            // Only stock-change mode (2) with account dimension 1 keeps its own stock list.
            // Otherwise the event is ignored.
            if (SharesDimension != null && SharesDimension.Qty_type == 2 &&
                Dimension.Qty_type == 1)
            {
                CodeData codeInfo = CodeDC.Ins.FastFindFirst(arg.StockCodeNo);
                if (codeInfo != null)
                {
                    MultiCbxBaseData item = null;
                    if (StockCodeInfos != null && StockCodeInfos.Count() != 0)
                    {
                        // IDs[0] lost its leading zeros in int.Parse, so it is padded back before
                        // comparing. Exchanges 3 and 4 use 5 digits and all others use 6. For
                        // example, ID 1 on exchange 1 becomes "000001", and 700 on exchange 3
                        // becomes "00700".
                        item = StockCodeInfos.FirstOrDefault(p => p.IDs[0].ToString().PadLeft (
                            (codeInfo.CodeInfo.ExchangeNo == 3 || codeInfo.CodeInfo.ExchangeNo == 4)? 5 : 6, '0')
                            == codeInfo.CodeInfo.StockCode && p.IDs[1] == codeInfo.CodeInfo.ExchangeNo);
                    }
                  
                    if (StockCodeInfos == null )
                    {
                        StockCodeInfos = new ObservableCollection<MultiCbxBaseData>();
                        CheckedStockCodeInfos = new ObservableCollection<MultiCbxBaseData>();
                    }
                    if (item == null)
                    {
                        if (arg.IsSelect == true)
                        {
                            MultiCbxBaseData mulitem = new MultiCbxBaseData();
                            mulitem.IDs = new List<int> { int.Parse(codeInfo.CodeInfo.StockCode), codeInfo.CodeInfo.ExchangeNo, 0 };
                            mulitem.ViewName = codeInfo.CodeInfo.StockName;
                            // The handler is attached and the item listed before IsCheck is set,
                            // so any check-changed notification raised by that assignment reaches
                            // TempItem_CheckChangedHandler.
                            mulitem.CheckChangedHandler += TempItem_CheckChangedHandler;
                            StockCodeInfos.Add(mulitem);
                            mulitem.IsCheck=true;
                        }
                    }
                    else
                    {
                        if (arg.IsSelect == true)
                        {
                            item.IsCheck = true;
                        }
                        else
                        {
                            // Unchecking comes before removal so the item leaves the checked set
                            // through the handler before it disappears from the list.
                            item.IsCheck = false;
                            StockCodeInfos.Remove(item);
                        }
                    }

                }
            }
            CanChangePush = true;
        }
        /// <summary>
        /// The volume in the center is reset on every direction change. In stock-change mode the
        /// add-stock button is shown for any direction other than sell.
        /// </summary>
        protected override void OnDirChanged(int dir)
        {
            //更新方向到中心
            ProductSwitchParamNewCenter.GetInstance().UpdateDir(dir);
            ProductSwitchParamNewCenter.GetInstance().UpdateVolume(0);
            if (SharesDimension != null && SharesDimension.Qty_type == 2)
            {
                //如果是股数维度
                if (dir == Direction.SELL)
                {
                    ShowAddButton = false;
                }
                else
                {
                    ShowAddButton = true;
                }
            }
            base.OnDirChanged(dir);

        }
        /// <summary>
        /// The volume is reset before the new type is stored. The unit and limit are recomputed
        /// after the base class has applied the new type.
        /// </summary>
        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo qtytype)
        {
            //修改数量需要更新到中心
            ProductSwitchParamNewCenter.GetInstance().UpdateVolume(0);
            if (qtytype != null)
                ProductSwitchParamNewCenter.GetInstance().UpdateQtyTypeInfo(qtytype);
            base.OnQtyTypeChanged(isChanged, qtytype);
            UpdateVolumeType();

        }
        /// <summary>
        /// Target-type flags are pushed to the center before DoCalcQty, so the calculation reads
        /// the new flags.
        /// </summary>
        protected override void OnTargetTypeChanged()
        {
            ProductSwitchParamNewCenter.GetInstance().UpdateTargetType(IsAimRatioSell, IsAimRatioBuy);
            // 自动算量
            DoCalcQty();
        }
        /// <summary>
        /// The raw value reaches the center before validation, even when an alert follows. For
        /// types 23 and 24 in amount mode, an invalid value returns before base.OnVolumeChanged
        /// runs.
        /// </summary>
        public override void OnVolumeChanged(bool isChanged, double value)
        {
            ProductSwitchParamNewCenter.GetInstance().UpdateVolume(value);
            if (isChanged)
            {
                //如果数量类型是卖出金额或者是买卖轧差跳出
                if (QtyTypeInfo.Qty_type == 23 || QtyTypeInfo.Qty_type == 24)
                {
                    ProductSwitchNewParam Param = ProductSwitchParamNewCenter.GetInstance().GetParam();
                    double target = QtyTypeInfo.Qty_type == 23 ? Param.SellAmt : Param.DiffBalance;
                    if (Param.IsAmtRatio == false)
                    {
                         if(QtyTypeInfo.Qty_type == 24 && Param.DiffBalance < 0)
                        {
                            Alert("买卖轧差小于0，无法计算");
                            return;
                        }
                        // Volume is in 万元, hence the factor 10000. For example, Volume 5 is 50000,
                        // which exceeds a SellAmt of 40000 and raises the sell-amount alert.
                        if (Volume * 10000 > Math.Abs(target))
                        {
                            if (QtyTypeInfo.Qty_type == 23)
                            {
                                Alert("输入的金额大于卖出金额");
                                return;
                            }
                            else
                            {
                                Alert("输入的金额大于买卖轧差");
                                return;
                            }
                        }
                    }
                }
            }
            base.OnVolumeChanged(isChanged, value);
        }


        /// <summary>
        /// After the parameter dialog is accepted, InitConfig reloads the saved config and pushes
        /// it to the center again.
        /// </summary>
        public override void DoSetParam()
        {
             ProductSwitchCommandNewParamDlgViewModel viewModel = new ProductSwitchCommandNewParamDlgViewModel();
            bool? isOk = ShowDialog<ProductSwitchCommandNewParamDlgView>(viewModel);

            if (isOk == true)
            {
                InitConfig();
            }
        }

        /// <summary>
        /// LoadAccountPosi and ChangeCheckStock are the only handlers this class subscribes.
        /// UnSubscribe removes exactly these two.
        /// </summary>
        protected override void Subscribe()
        {

            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>()
              .Subscribe(LoadAccountPosi);
            EventAggregator.GetEvent<PubSubEvent<SwitchChangeDirInfoEventArg>>()
                     .Subscribe(ChangeCheckStock);

        }

        protected override void UnSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>()
                .Unsubscribe(LoadAccountPosi);
            EventAggregator.GetEvent<PubSubEvent<SwitchChangeDirInfoEventArg>>()
                     .Unsubscribe(ChangeCheckStock);

        }

        /// <summary>
        /// Resetting Basket to an empty placeholder writes the empty selection to the center before
        /// unsubscribing and tearing down the base class.
        /// </summary>
        public override void UnInit()
        {
            Basket = new BasketData();

            UnSubscribe();

            base.UnInit();
        }
        /// <summary>
        /// With isdiffdir the five shortcut values depend on direction: values 1–5 for buy, 6–10
        /// for sell and 11–15 for target ratio. Without it, values 1–5 are always used. If none of
        /// the direction flags is set, the values from base.ChangeKJQ remain.
        /// </summary>
        protected override void ChangeKJQ()
        {
          
            if (isdiffdir)
            {
                base.ChangeKJQ();
               
                if (IsSelectBuy == true)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue1,_quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);

                }
                else if(IsSelectSell == true)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue6, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue7, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue8, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue9, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue10, _quickQtyDec);
                }
                else if (IsAimRatio == true)
                {
                    KJQty1 = Math.Round(_localConfig.ShortCutValue11, _quickQtyDec);
                    KJQty2 = Math.Round(_localConfig.ShortCutValue12, _quickQtyDec);
                    KJQty3 = Math.Round(_localConfig.ShortCutValue13, _quickQtyDec);
                    KJQty4 = Math.Round(_localConfig.ShortCutValue14, _quickQtyDec);
                    KJQty5 = Math.Round(_localConfig.ShortCutValue15, _quickQtyDec);
                }
            }else
            {
                KJQty1 = Math.Round(_localConfig.ShortCutValue1, _quickQtyDec);
                KJQty2 = Math.Round(_localConfig.ShortCutValue2, _quickQtyDec);
                KJQty3 = Math.Round(_localConfig.ShortCutValue3, _quickQtyDec);
                KJQty4 = Math.Round(_localConfig.ShortCutValue4, _quickQtyDec);
                KJQty5 = Math.Round(_localConfig.ShortCutValue5, _quickQtyDec);
            }
           
            IsSelectKJQ1 = IsSelectKJQ2 = IsSelectKJQ3 = IsSelectKJQ4 = IsSelectKJQ5 = false;

            // A shortcut whose ShortCutType flag is false is labelled as a percentage with a "%"
            // suffix. A true flag shows the bare rounded number.
            KJQty1_Content = Math.Round(KJQty1,_quickQtyDec) + (_localConfig.ShortCutType1 ? "" : "%");
            KJQty2_Content = Math.Round(KJQty2,_quickQtyDec) + (_localConfig.ShortCutType2 ? "" : "%");
            KJQty3_Content = Math.Round(KJQty3,_quickQtyDec) + (_localConfig.ShortCutType3 ? "" : "%");
            KJQty4_Content = Math.Round(KJQty4,_quickQtyDec) + (_localConfig.ShortCutType4 ? "" : "%");
            KJQty5_Content = Math.Round(KJQty5,_quickQtyDec) + (_localConfig.ShortCutType5 ? "" : "%");


        }
        /// <summary>
        /// Always returns false, so SetVolumByCheck always computes the volume from the selected
        /// shortcut.
        /// </summary>
        public override bool ValidateControl()
        {
            return false;
        }

        public event TradeBaseViewModel.ControlFocusHandler ProductSwitchCommandNewControlFocusEvent;
        /// <summary>
        /// index selects one of the five shortcuts (0–4), and its value is divided by 100 to give a
        /// fraction. For example, a shortcut of 50 gives 0.5.
        /// </summary>
        public void SetVolumByCheck(int index)
        {
            if (ValidateControl())
            {
                UnSelectedShortCuts();

                ProductSwitchCommandNewControlFocusEvent(ControlName.StockCodeBox);


            }
            else
            {
                GetCalcParam();
              
                _oldIndex = index;
                //分母
                double[] Denominator = new double[] { KJQty1, KJQty2, KJQty3, KJQty4, KJQty5 };

                _currentDenominator = Denominator[index] / 100.0;

                // The flag is raised only while Volume is assigned, then lowered, so the
                // volume-change handling can tell a shortcut-driven change from user input.
                isShortCutSetVolume = true;

                ProductSwitchNewParam Param = ProductSwitchParamNewCenter.GetInstance().GetParam();
                if(_localConfig.IsAmtRatio)
                {
                    // In percentage mode, and for every type other than 23 and 24, Volume equals
                    // the shortcut value (100 × 0.5 = 50).
                    Volume = 100 * _currentDenominator;
                }else
                {
                    switch (QtyTypeInfo.Qty_type)
                    {

                        // Converts the fraction of the yuan amount to 万元 truncated to two
                        // decimals. For example, with 0.5 and SellAmt 1,234,567: 617,283.5 / 100 =
                        // 6172.835, floored to 6172, then / 100 gives 61.72.
                        case 23: Volume = (Math.Floor(_currentDenominator * Param.SellAmt / 100)) / 100.0; break;
                        case 24: Volume = (Math.Floor(_currentDenominator * Param.DiffBalance / 100)) / 100.0; break;
                        default: Volume = 100 * _currentDenominator; break;
                    }

                }
                   

                isShortCutSetVolume = false;
            }



        }
    }
}
