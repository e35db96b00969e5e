/*
 * Builds the command panel of a product switch trade: it holds the user's direction, quantity
 * type, allocation type, price type, price, code, remark and open flag, and pushes each change
 * into the ProductSwitchCenter singleton. After each change it publishes a SwitchCalcEventArg on
 * the Prism event aggregator, and other subscribers do the calculation. SendCalcEvent is the only
 * gate for those requests; it drops them while initialisation is running or while the _notCalc or
 * _dirNotCalc flags are raised. The class subscribes to condition and account-group events, which
 * rebuild the quantity-type and allocation-type lists and toggle which controls are visible.
 * UnInit saves both configs and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using TradeBase.BaseInfo;
using System.Windows.Input;
using System.Windows;

using WELVAVEX.Client.SetParamDlg;
using TradeBase.ProductSwitchTrade.EventArg;
using TradeBase.ProductSwitchTrade.Center;

using System.Windows.Forms;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Contract.ViewConfig;
using TradeBase.ProductSwitchTrade.View;


namespace TradeBase.ProductSwitchTrade.ViewModel
{
    /// <summary>
    /// 与ProductSwitchCommandView绑定的ViewModel
    /// </summary>
    public class ProductSwitchCommandViewModel : TradeBaseViewModel
    {
        #region 私有字段

        /// <summary>
        /// 是否完成了初始化
        /// </summary>
        private bool initComplete = false;
        /// <summary>
        /// 是否为对价状态
        /// </summary>
        private bool priceMode = false;
        /// <summary>
        /// Visibility flags bound by the view and rewritten by OnConditionChanged according to the
        /// shares dimension; code and price inputs start hidden, price type and direction start
        /// shown.
        /// </summary>
        private bool _showCode = false;
        private bool _showPrice = false;
        private bool _showPriceType = true;
        private bool _showDir = true;
        private String _remarkInfo;

        /// <summary>
        /// Currently selected yes/no open option; its setter forwards the choice to the center.
        /// </summary>
        private OrderQtyTypeInfo _openTypeInfo;
        /// <summary>
        /// Holds the two open options built by OpenTypeInfosInit.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _openTypeInfos;

        #endregion

        #region 构造函数

        /// <summary>
        /// All setup runs in Init before the commands can be used, so the config, lists and
        /// subscriptions exist by the time the view binds.
        /// </summary>
        public ProductSwitchCommandViewModel()
        {
            // Init must run before ViewCommandInit; the list and config state it loads is in place
            // before command wiring.
            Init();

            ViewCommandInit();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            //不关心LoadViewConfig()设置QtyTypeInfo、LimitInfo、PriceTypeInfo不能触发计算！不能触发计算！！
            _loaded = false;

            // The local config and the view config both use the ProductSwitchLocal slot, so
            // InitConfig, DoSetParam and UnInit read and write the same stored settings.
            _viewConfigType = _configType =  ConfigType.ProductSwitchLocal;

            // While this is false, SendCalcEvent returns early, so setters fired by the steps
            // below update the center but never publish a calc request.
            initComplete = false;

            // Loads the saved settings into _localConfig; SetDefaultDir and PriceTypeInfosInit
            // below read from it, so it must come first.
            InitConfig();

            // Applies the saved direction before the lists are built, since the allocation list
            // depends on Dir.
            SetDefaultDir(_localConfig.Dir);

            // Selects the saved price type from the fixed list; this happens while initComplete is
            // false, so no calc is sent.
            PriceTypeInfosInit();

            // Setting OpenTypeInfo here already calls UpdateOpenInfo on the center with the first
            // option.
            OpenTypeInfosInit();

            // Subscriptions are added last, so condition or account events cannot reach a
            // half-built view model.
            Subscribe();

            // From here on, property changes publish calc requests.
            initComplete = true;

            _loaded = true;
        }

        #endregion

        #region 公共属性

        /// <summary>
        /// 是否为对价状态
        /// </summary>
        public bool PriceMode
        {
            // PriceMode is a plain bindable flag; nothing in this class reads it.
            get { return this.priceMode; }
            set
            {
                // SetProperty raises PropertyChanged for PriceMode only when the value actually
                // differs.
                SetProperty(ref this.priceMode, value, "PriceMode");
            }
        }

        /// <summary>
        /// 是否显示代码
        /// </summary>
        public bool ShowCode
        {
            // Written by OnConditionChanged: true only for the Warehousing shares dimension.
            set
            {
                SetProperty(ref _showCode, value, "ShowCode");
            }
            get
            {
                return _showCode;
            }
        }

        /// <summary>
        /// 是否显示限价输入框
        /// </summary>
        public bool ShowPrice
        {
            // Set true only when the selected price type is the limit price, by OnPriceTypeChanged
            // and OnConditionChanged.
            set
            {
                SetProperty(ref _showPrice, value, "ShowPrice");
            }
            get
            {
                return _showPrice;
            }
        }

        /// <summary>
        /// 是否显示价格类型控件
        /// </summary>
        public bool ShowPriceType
        {
            // Hidden only for the OpenLimit shares dimension.
            set
            {
                SetProperty(ref _showPriceType, value, "ShowPriceType");
            }
            get
            {
                return _showPriceType;
            }
        }

        /// <summary>
        /// 是否显示方向
        /// </summary>
        public bool ShowDir
        {
            // Hidden only for the OpenLimit shares dimension, where direction and price are not
            // entered here.
            set
            {
                SetProperty(ref _showDir, value, "ShowDir");
            }
            get
            {
                return _showDir;
            }
        }


        /// <summary>
        /// Free-text remark; each assignment is also copied to the center.
        /// </summary>
        public String RemarkInfo
        {
            get
            {
                return _remarkInfo;
            }
            set
            {
                // UpdateReMarkInfo is called on every set, including when SetProperty found the
                // value unchanged.
                SetProperty(ref _remarkInfo, value, "RemarkInfo");
                ProductSwitchCenter.GetInstance().UpdateReMarkInfo(value);
            }
        }

        /// <summary>
        /// 是否可开仓
        /// </summary>
        public OrderQtyTypeInfo OpenTypeInfo
        {
            get
            {
                return _openTypeInfo;
            }
            // Setting null updates the binding but leaves the center's open setting as it was.
            set
            {
                SetProperty(ref _openTypeInfo, value, "OpenTypeInfo");
                if (value != null)
                {
                    // The center receives only the numeric code: 0 for the first option, 1 for the
                    // second.
                    ProductSwitchCenter.GetInstance().UpdateOpenInfo(value.Qty_type);
                }
            }
        }

        /// <summary>
        /// 是否可开仓集合
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> OpenTypeInfos
        {
            get
            {
                return _openTypeInfos;
            }
            set
            {
                SetProperty(ref _openTypeInfos, value, "OpenTypeInfos");
            }
        }

        /// <summary>
        /// Rebuilds the two open options and selects the first, so after this call OpenTypeInfo is
        /// never null and the center holds code 0.
        /// </summary>
        public void OpenTypeInfosInit()
        {
            OpenTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
            OpenTypeInfos.Add(new OrderQtyTypeInfo("是", 0));
            OpenTypeInfos.Add(new OrderQtyTypeInfo("否", 1));
            // FirstOrDefault cannot be null here because two items were just added.
            OpenTypeInfo = OpenTypeInfos.FirstOrDefault();      
        }

        #endregion

        #region 命令

        /// <summary>
        /// Always reports false, whatever the inputs.
        /// </summary>
        public override bool ValidateControl()
        {
            return false;
        }

        /// <summary>
        /// OK publishes a CALC_MODEL_OK request through the same gate as every other calc.
        /// </summary>
        public override void DoOK()
        {
            SendCalcEvent((int)CommandType.CALC_MODEL_OK);
        }

        /// <summary>
        /// Created lazily on first access and then reused, so the view always binds the same
        /// command instance.
        /// </summary>
        ICommand _CalcCommand;

        public ICommand CalcCommand
        {
            get
            {
                if (_CalcCommand == null)
                {
                    _CalcCommand = new DelegateCommand(DoCalc);
                }
                return _CalcCommand;
            }
        }

        ICommand _exportCommand;

        public ICommand ExportCommand
        {
            get
            {
                if (_exportCommand == null)
                {
                    _exportCommand = new DelegateCommand(DoExport);
                }
                return _exportCommand;
            }
        }

        /// <summary>
        /// Lazily created command bound to the distribution action.
        /// </summary>
        ICommand _DistributionCommand;

        /// <summary>
        /// 单证分配事件
        /// </summary>
        public ICommand DistributionCommand
        {
            get
            {
                if (_DistributionCommand == null)
                {
                    _DistributionCommand = new DelegateCommand(Distribution);
                }
                return _DistributionCommand;
            }
        }

        /// <summary>
        /// Export is only a calc request with the EXPORT model; the export itself happens in
        /// whichever subscriber handles it.
        /// </summary>
        private void DoExport()
        {
            SendCalcEvent((int)CommandType.CALC_MODEL_EXPORT);
        }

        private void DoCalc()
        {
            SendCalcEvent((int)CommandType.CALC_MODEL_CALC);
        }
       

        /// <summary>
        /// Single outlet for calc requests; every handler below funnels through here except the
        /// RELISTPS publish in Distribution.
        /// </summary>
        private void SendCalcEvent(int calcModel)
        {
            // Any raised flag drops the request: _notCalc while allocation lists are rebuilt,
            // _dirNotCalc while the base direction logic runs, and initComplete false during Init.
            if (_notCalc || _dirNotCalc || !this.initComplete)
            {
                return;
            }

            // ChangeType is always SWITCH_PRODUCT_TYPE here; only CalcModel tells subscribers
            // which action was requested.
            EventAggregator.GetEvent<PubSubEvent<SwitchCalcEventArg>>()
                .Publish(new SwitchCalcEventArg()
                {
                    CalcModel = calcModel,
                    ChangeType = (int)ProductSwitchTrade.EventArg.UpdateType.SWITCH_PRODUCT_TYPE
                });
        }

        /// <summary>
        /// Opens the parameter dialog with a fresh view model; the dialog itself decides what gets
        /// saved.
        /// </summary>
        public override void DoSetParam()
        {
            ProductSwitchCommandParamDlgViewModel vm = new ProductSwitchCommandParamDlgViewModel();

            // A null or false result means the dialog was cancelled, so the current settings stay
            // in force.
            bool? result = ShowDialog<ProductSwitchCommandParamDlgView>(vm);
            //如果保存了设置，则使用保存后的新设置
            if ((result.HasValue) && (result.Value == true))
            {
                // Reloads both configs so the new settings take effect immediately, including the
                // target-ratio flags and enable ratio pushed to the center.
                InitConfig();
            }
        }

        /// <summary>
        /// Loads configuration and copies the target-type and enable-ratio settings into the
        /// center; called from Init and after the parameter dialog is saved.
        /// </summary>
        private void InitConfig()
        {
            // View config is loaded before the local config, and the target-type branch below
            // reads _localConfig after both loads.
            LoadViewConfig(_viewConfigType);
            LoadConfig(_configType);

           
              // TargetType 2 selects sell-side and 1 buy-side target ratios. Setting one flag
              // clears the other in TradeBaseViewModel.OnTargetTypeChanged(TargetType, bool); any
              // other value clears both flags.
              if (_localConfig.TargetType == 2)
                  IsAimRatioSell = true;
              else if (_localConfig.TargetType == 1)
                  IsAimRatioBuy = true;
              else
                  IsAimRatioSell = IsAimRatioBuy = false;
          

            // When EnableFalseType is 0 the center gets a ratio of 0 whatever EnableRatio holds;
            // for example EnableFalseType 1 with EnableRatio 5 sends 5, while EnableFalseType 0
            // with EnableRatio 5 sends 0.
            ProductSwitchCenter.GetInstance().UpdateEnableRatio(_localConfig.EnableFalseType == 0 ? 0 : _localConfig.EnableRatio);

            // Sent after the flags above are settled, so the center sees the final sell and buy
            // pair.
            ProductSwitchCenter.GetInstance().UpdateTargetType(IsAimRatioSell, IsAimRatioBuy);
        }

        /// <summary>
        /// 完成单证分配
        /// </summary>
        private void Distribution()
        {
            // The shares dimension is read from the center's current parameters, not from this
            // view model.
            int sharesDimension = ProductSwitchCenter.GetInstance().GetParam().SharesDimension;
            // Only OpenLimit asks for a relist first; this publish bypasses SendCalcEvent and its
            // gating flags.
            if (sharesDimension == (int)ProductTypeInfo.OpenLimit)
            {
                //先算对价再下委托单
                EventAggregator.GetEvent<PubSubEvent<SwitchCalcEventArg>>()
                .Publish(new SwitchCalcEventArg()
                {
                    CalcModel = (int)CommandType.CALC_MODEL_RELISTPS,
                    ChangeType = (int)ProductSwitchTrade.EventArg.UpdateType.SWITCH_PRODUCT_TYPE
                });
            }

            // The collected list reflects the RELISTPS request above only if its handler has
            // finished before this read.
            List<ProductSwitchInfo> infos = ProductSwitchCenter.GetInstance().GetProductSwitchInfos();
            // A null list means nothing has been calculated yet, so the user is told to calculate
            // before distributing.
            if (infos == null)
            {
                Alert("请先计算再分配!");
                return;
            }
            // Flattens the per-product results into their command rows; the dialog receives only
            // these leaf rows.
            List<ProductSwitchInfo> leaf_infos = new List<ProductSwitchInfo>();
            foreach (ProductSwitchInfo info in infos)
            {
                // Products with zero or negative quantity contribute no commands; for example
                // infos with Qty 100, 0 and -5 leave only the first to be expanded.
                if (info.Qty <= 0)
                {
                    continue;
                }
                List<ProductSwitchInfo> cmds = info.GetCommands();
                // A product with a null or empty command list is skipped instead of adding
                // nothing.
                if (cmds == null || cmds.Count() <= 0)
                {
                    continue;
                }
                leaf_infos.AddRange(cmds);
            }

            // The dialog gets the center's current parameters, the leaf commands and this view
            // model's VolumeUnit; an empty leaf list still opens it.
            CommandDistributingViewModel vm = new CommandDistributingViewModel(ProductSwitchCenter.GetInstance().GetParam(), leaf_infos, VolumeUnit);

            // The dialog result is ignored here.
            ShowDialog<View.CommandDistributingView>(vm);
        }

        #region QtyInfo

        /// <summary>
        /// 初始化QtyTypeInfos
        /// </summary>
        protected override void QtyTypeInfosInit()
        {
            // Builds the quantity-type choices from the shares dimension, account dimension,
            // target-ratio mode and buy/sell selection, then filters them.
            List<OrderQtyTypeInfo> qty_infos = new List<OrderQtyTypeInfo>();

            // Shares dimension 4 offers only absolute amount and holding ratio, plus two
            // trading-group ratios when AccountDimension is 1.
            if (ProductSwitchCenter.GetInstance().GetParam().SharesDimension == 4)
            {
                qty_infos.Add(new OrderQtyTypeInfo("绝对金额", (int)ProductSwitchCostionType.SWITCH_VALUE_ABS));
                qty_infos.Add(new OrderQtyTypeInfo("持仓比例", (int)ProductSwitchCostionType.SWITCH_VALUE_HOLD));
                if (ProductSwitchCenter.GetInstance().GetParam().AccountDimension == 1)
                {
                    qty_infos.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", (int)ProductSwitchCostionType.SWITCH_VALUE_M_G_ES_RATIO));
                    qty_infos.Add(new OrderQtyTypeInfo("交易组净值比例", (int)ProductSwitchCostionType.SWITCH_VALUE_M_G_NE_RATIO));
                }
            }
            else
            {
                // In target-ratio mode only ratio-style choices are offered; the trading-group
                // entries appear only when AccountDimension is 1.
                if (IsAimRatio)
                {
                    if (ProductSwitchCenter.GetInstance().GetParam().AccountDimension == 1)
                    {
                        qty_infos.Add(new OrderQtyTypeInfo("交易组昨日净值比例", (int)ProductSwitchCostionType.SALES_MANAGER_ED_RATIO));
                        qty_infos.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", (int)ProductSwitchCostionType.SWITCH_VALUE_M_G_ES_RATIO));
                        qty_infos.Add(new OrderQtyTypeInfo("交易组净值比例", (int)ProductSwitchCostionType.SWITCH_VALUE_M_G_NE_RATIO));
                        qty_infos.Add(new OrderQtyTypeInfo("期初资产比例", (int)ProductSwitchCostionType.FIRST_ASSETS_RATIO));
                        qty_infos.Add(new OrderQtyTypeInfo("交易组总资产比例", (int)ProductSwitchCostionType.SWITCH_VALUE_M_G_TOTAL));
                    }
                    qty_infos.Add(new OrderQtyTypeInfo("产品期初资产比例", (int)ProductSwitchCostionType.SWITCH_POSITION_FIRST_ASSETS_RATIO));
                    qty_infos.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", (int)ProductSwitchCostionType.SWITCH_POSITION_ED_ES_RATIO));
                    qty_infos.Add(new OrderQtyTypeInfo("产品净值比例", (int)ProductSwitchCostionType.SWITCH_POSITION_E_NE_RATIO));
                    qty_infos.Add(new OrderQtyTypeInfo("产品昨日净值比例", (int)ProductSwitchCostionType.SWITCH_POSITION_ED_NA_RATIO));
                    // Target market value is left out for the SecondPosition dimension; for
                    // example with AccountDimension 1 and SecondPosition, nine entries are built
                    // before filtering.
                    if (ProductSwitchCenter.GetInstance().GetParam().SharesDimension != (int)ProductTypeInfo.SecondPosition)
                    {
                        qty_infos.Add(new OrderQtyTypeInfo("目标市值", (int)ProductSwitchCostionType.SWITCH_POSITION_TARGET_MV));
                    }
                }
                else
                {
                    // Outside target-ratio mode the trading-group block comes first, followed by
                    // the volume, amount and ratio choices.
                    if (ProductSwitchCenter.GetInstance().GetParam().AccountDimension == 1)
                    {
                        qty_infos.Add(new OrderQtyTypeInfo("交易组昨日净值比例", (int)ProductSwitchCostionType.SALES_MANAGER_ED_RATIO));
                        qty_infos.Add(new OrderQtyTypeInfo("交易组昨日估值净值比例", (int)ProductSwitchCostionType.SWITCH_VALUE_M_G_ES_RATIO));
                        qty_infos.Add(new OrderQtyTypeInfo("交易组净值比例", (int)ProductSwitchCostionType.SWITCH_VALUE_M_G_NE_RATIO));
                        qty_infos.Add(new OrderQtyTypeInfo("交易组总资产比例", (int)ProductSwitchCostionType.SWITCH_VALUE_M_G_TOTAL));
                        qty_infos.Add(new OrderQtyTypeInfo("期初资产比例", (int)ProductSwitchCostionType.FIRST_ASSETS_RATIO));
                    }
                    qty_infos.Add(new OrderQtyTypeInfo("绝对数量", (int)ProductSwitchCostionType.SWITCH_VALUE_ALL_VOL));
                    qty_infos.Add(new OrderQtyTypeInfo("绝对金额", (int)ProductSwitchCostionType.SWITCH_VALUE_ABS));
                    qty_infos.Add(new OrderQtyTypeInfo("持仓比例", (int)ProductSwitchCostionType.SWITCH_VALUE_HOLD));
                    qty_infos.Add(new OrderQtyTypeInfo("可用比例", (int)ProductSwitchCostionType.SWITCH_VALUE_AVAIL));
                    // Reserved amount applies only when buying and reserved quantity only when
                    // selling, so the list changes with the direction.
                    if (IsSelectBuy)
                    {
                        qty_infos.Add(new OrderQtyTypeInfo("预留金额", (int)ProductSwitchCostionType.SWITCH_VALUE_BUY_RES));
                    }
                    if (IsSelectSell)
                    {
                        qty_infos.Add(new OrderQtyTypeInfo("预留数量", (int)ProductSwitchCostionType.SWITCH_VALUE_SELL_RES));
                        qty_infos.Add(new OrderQtyTypeInfo("期初持仓预留比例", (int)ProductSwitchCostionType.SALES_MANAGER_RESERVE_ED));
                    }
                    qty_infos.Add(new OrderQtyTypeInfo("期初数量比例", (int)ProductSwitchCostionType.SWITCH_VALUE_FIRST_VOL));
                    qty_infos.Add(new OrderQtyTypeInfo("产品期初资产比例", (int)ProductSwitchCostionType.SWITCH_POSITION_FIRST_ASSETS_RATIO));
                    qty_infos.Add(new OrderQtyTypeInfo("产品昨日估值净值比例", (int)ProductSwitchCostionType.SWITCH_POSITION_ED_ES_RATIO));
                    qty_infos.Add(new OrderQtyTypeInfo("产品净值比例", (int)ProductSwitchCostionType.SWITCH_POSITION_E_NE_RATIO));
                    qty_infos.Add(new OrderQtyTypeInfo("产品昨日净值比例", (int)ProductSwitchCostionType.SWITCH_POSITION_ED_NA_RATIO));
                    qty_infos.Add(new OrderQtyTypeInfo("期初可用比例", (int)ProductSwitchCostionType.SWITCH_VALUE_FIRST_AVAIL));
                }
            }
            // GetVaildList can drop entries, so the final list may be shorter than what was built
            // above, and possibly empty.
            qty_infos = SystemFunctionCenter.Instance.GetVaildList(qty_infos, true);
            // A new collection is assigned instead of editing the old one, so bindings see one
            // replacement.
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(qty_infos);
            // Selection is left to the base SetQtyTypeInfo, which runs against the filtered list.
            SetQtyTypeInfo();
        }

        #endregion

        /// <summary>
        /// 初始化PriceTypeInfo 不会触发OnPriceTypeChanged 不会触发计算
        /// </summary>
        protected override void PriceTypeInfosInit()
        {
            // Fifteen fixed price types: latest, the five ask and five bid levels, upper and lower
            // price limits, market and limit.
            List<OrderPriceTypeInfo> price_infos = new List<OrderPriceTypeInfo>();
            price_infos.Add(new OrderPriceTypeInfo("最新价", (int)ProductSwitchPriceType.SWITCH_PRICE_NEW));
            price_infos.Add(new OrderPriceTypeInfo("卖五价", (int)ProductSwitchPriceType.SWITCH_PRICE_FIVE_S));
            price_infos.Add(new OrderPriceTypeInfo("卖四价", (int)ProductSwitchPriceType.SWITCH_PRICE_FOUR_S));
            price_infos.Add(new OrderPriceTypeInfo("卖三价", (int)ProductSwitchPriceType.SWITCH_PRICE_THREE_S));
            price_infos.Add(new OrderPriceTypeInfo("卖二价", (int)ProductSwitchPriceType.SWITCH_PRICE_TWO_S));
            price_infos.Add(new OrderPriceTypeInfo("卖一价", (int)ProductSwitchPriceType.SWITCH_PRICE_ONE_S));
            price_infos.Add(new OrderPriceTypeInfo("买一价", (int)ProductSwitchPriceType.SWITCH_PRICE_ONE_B));
            price_infos.Add(new OrderPriceTypeInfo("买二价", (int)ProductSwitchPriceType.SWITCH_PRICE_TWO_B));
            price_infos.Add(new OrderPriceTypeInfo("买三价", (int)ProductSwitchPriceType.SWITCH_PRICE_THREE_B));
            price_infos.Add(new OrderPriceTypeInfo("买四价", (int)ProductSwitchPriceType.SWITCH_PRICE_FOUR_B));
            price_infos.Add(new OrderPriceTypeInfo("买五价", (int)ProductSwitchPriceType.SWITCH_PRICE_FIVE_B));
            price_infos.Add(new OrderPriceTypeInfo("价格上限", (int)ProductSwitchPriceType.SWITCH_STOCK_PRICE_UP));
            price_infos.Add(new OrderPriceTypeInfo("价格下限", (int)ProductSwitchPriceType.SWITCH_STOCK_PRICE_DOWN));
            price_infos.Add(new OrderPriceTypeInfo("市价", (int)ProductSwitchPriceType.SWITCH_PRICE_MARKET));
            price_infos.Add(new OrderPriceTypeInfo("限价", (int)ProductSwitchPriceType.SWITCH_PRICE_LIMIT));

            PriceTypeInfos = new ObservableCollection<OrderPriceTypeInfo>(price_infos);
            // With a config present, the saved price type is selected; if it matches no entry,
            // FirstOrDefault yields null and no price type is selected.
            if (_localConfig != null)
            {
                PriceTypeInfo = PriceTypeInfos.FirstOrDefault(p => p.Price_type == _localConfig.PriceType);
            }
            else
            {
                // Without a config the first entry, latest price, is the default.
                PriceTypeInfo = PriceTypeInfos.FirstOrDefault();
            }


        }

        /// <summary>
        /// 方向改变时触发（重写父类）
        /// </summary>
        /// <param name="dir"></param>
        protected override void OnDirChanged(int dir)
        {
            // 将方向改变事件，设置参数并且发送事件
            _dirNotCalc = true;

            // While the base handler runs, _dirNotCalc makes any SendCalcEvent reached from it
            // return early.
            base.OnDirChanged(dir);

            // Cleared before the final publish, otherwise the request below would be dropped too.
            _dirNotCalc = false;

            // The center is updated before the request is published, so the calculation sees the
            // new direction.
            ProductSwitchCenter.GetInstance().UpdateDir(dir);

            SendCalcEvent((int)CommandType.CALC_MODEL_CALC);
        }

        /// <summary>
        /// 代码改变
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="code"></param>
        protected override void OnStockCodeChanged(bool isChanged, CodeInfo code)
        {
            // The base handler runs on every call; the center and the calc request are touched
            // only when the code really changed.
            base.OnStockCodeChanged(isChanged, code);
            if (!isChanged)
            {
                return;
            }

            ProductSwitchCenter.GetInstance().UpdateCode(code);

            // A code change sends the IMPORT model instead of CALC.
            SendCalcEvent((int)CommandType.CALC_MODEL_IMPORT);
        }

        /// <summary>
        /// 可用时设置Allocation的参数
        /// </summary>
        /// <param name="qtytype"></param>
        protected override void QtyTypeSetAllocationType(OrderQtyTypeInfo qtytype)
        {
            // Raised for the whole rebuild, so setting AllotTypeInfo below cannot publish a calc;
            // every return path clears it.
            _notCalc = true;

            // A null quantity type leaves the allocation list and its visibility as they were.
            if (qtytype == null)
            {
                _notCalc = false;
                return;
            }

            // Shares dimension 4 hides allocation and keeps the old allocation list.
            if (ProductSwitchCenter.GetInstance().GetParam().SharesDimension == 4)
            {
                _notCalc = false;
                IsShowAllot = false;
                return;
            }

            List<OrderQtyTypeInfo> allot_infos = new List<OrderQtyTypeInfo>();

            // The allocation selector is shown for target ratio only when the config enables ratio
            // distribution, and always for absolute volume or absolute amount; for example holding
            // ratio hides it.
            if (qtytype.Qty_type == (int)ProductSwitchCostionType.SWITCH_POSITION_TARGET_RATIO
                && _localConfig.IsEnableRatioDistribute)
            {
                //目标市值比例  开放权重比例
                IsShowAllot = true;
            }
            else if (qtytype.Qty_type == (int)ProductSwitchCostionType.SWITCH_POSITION_TARGET_RATIO
                && !_localConfig.IsEnableRatioDistribute)
            {
                //目标市值比例  不开放权重比例
                IsShowAllot = false;
            }
            else if (qtytype.Qty_type == (int)ProductSwitchCostionType.SWITCH_VALUE_ALL_VOL
                || qtytype.Qty_type == (int)ProductSwitchCostionType.SWITCH_VALUE_ABS)
            {
                //只有绝对数量 开放权重比例
                IsShowAllot = true;
            }
            else
            {
                // Every other quantity type hides the allocation selector, although the list below
                // is still rebuilt.
                IsShowAllot = false;
            }

            // Target ratio gets a fixed two-item list; all other types take the account-based
            // list.
            if (qtytype.Qty_type == (int)ProductSwitchCostionType.SWITCH_POSITION_TARGET_RATIO)
            {
                allot_infos.Add(new OrderQtyTypeInfo("无", (int)AccountAllotType.AllotType_None));
                allot_infos.Add(new OrderQtyTypeInfo("账户权重", (int)AccountAllotType.AllotType_Acct));
            }
            else
            {
                allot_infos = AccountsInitAllotTypes();
                       
            }

            // Same validity filter as the quantity list, called with false instead of true.
            allot_infos = SystemFunctionCenter.Instance.GetVaildList(allot_infos,false);
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(allot_infos);

            if (_localConfig != null)
            {
                // The saved allocation type is preferred; a missing match or the code 99 falls
                // back to the first entry, which may be null if the list is empty.
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == _localConfig.Allot_Qty_type);
                if (AllotTypeInfo == null || AllotTypeInfo.Qty_type == 99)
                {
                    AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
                }

            }
            else
            {
                // Without a config the first allocation entry is chosen.
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
            }
          

            // Calc requests are allowed again only after the new selection is in place.
            _notCalc = false;

        }

        /// <summary>
        /// 加载AllocationInfo
        /// </summary>
        protected  override List<OrderQtyTypeInfo> AccountsInitAllotTypes()
        {
            // Without an account group there is nothing to weight by, so an empty list is returned
            // and the caller selects null.
            if (ProductSwitchCenter.GetInstance().GetAccountGroup() == null)
            {
                return new List<OrderQtyTypeInfo>();
            }

            List<OrderQtyTypeInfo> allot_infos = new List<OrderQtyTypeInfo>();

            #region  账户

            // Plain accounts and other group types get different weighting menus; the selected
            // quantity type and Dir both change which entries appear.
            if (ProductSwitchCenter.GetInstance().GetAccountGroup().GroupID == (int)TradeAccoutType.ACCOUNT_TYPE)//账户
            {
                // Quantity type 3 reduces the menu to none, plus account weight when
                // AccountDimension is 1.
                if (this.QtyTypeInfo != null && this.QtyTypeInfo.Qty_type == 3)
                {
                    allot_infos.Add(new OrderQtyTypeInfo("无", (int)AccountAllotType.AllotType_None));

                    if (ProductSwitchCenter.GetInstance().GetParam().AccountDimension == 1)
                    {
                        allot_infos.Add(new OrderQtyTypeInfo("账户权重", (int)AccountAllotType.AllotType_Acct));
                    }
                }
                else
                {
                    allot_infos.Add(new OrderQtyTypeInfo("期初权重", (int)AccountAllotType.SWITCH_RATIO_FIRSTASSETS));
                    allot_infos.Add(new OrderQtyTypeInfo("平均分配", (int)AccountAllotType.AllotType_Avg));
                    
                    allot_infos.Add(new OrderQtyTypeInfo("持仓权重", (int)AccountAllotType.SWITCH_RATIO_POSITION));
                    // Available weight is dropped for the CLOSE_PROFIT direction.
                    if (Dir != (int)BshTypeInfo.CLOSE_PROFIT)
                    {
                        allot_infos.Add(new OrderQtyTypeInfo("可用权重", (int)AccountAllotType.SWITCH_RATIO_AVAIL));
                    }
                }
            } 
            #endregion
            else
            {
                // Non-account groups follow the same quantity type 3 rule as above.
                if (this.QtyTypeInfo != null && this.QtyTypeInfo.Qty_type == 3)
                {
                    allot_infos.Add(new OrderQtyTypeInfo("无", (int)AccountAllotType.AllotType_None));

                    if (ProductSwitchCenter.GetInstance().GetParam().AccountDimension == 1)
                    {
                        allot_infos.Add(new OrderQtyTypeInfo("账户权重", (int)AccountAllotType.AllotType_Acct));
                    }
                }
                else
                {
                    // Other quantity types get up to six weightings, with available weight again
                    // omitted for CLOSE_PROFIT.
                    allot_infos.Add(new OrderQtyTypeInfo("平均分配", (int)AccountAllotType.AllotType_Avg));
                    allot_infos.Add(new OrderQtyTypeInfo("账户权重", (int)AccountAllotType.AllotType_Acct));

                    allot_infos.Add(new OrderQtyTypeInfo("净值权重", (int)AccountAllotType.SWITCH_RATIO_NET));
                    allot_infos.Add(new OrderQtyTypeInfo("持仓权重", (int)AccountAllotType.SWITCH_RATIO_POSITION));
                    allot_infos.Add(new OrderQtyTypeInfo("期初权重", (int)AccountAllotType.SWITCH_RATIO_FIRSTASSETS));
                    if (Dir != (int)BshTypeInfo.CLOSE_PROFIT)
                    {
                        allot_infos.Add(new OrderQtyTypeInfo("可用权重", (int)AccountAllotType.SWITCH_RATIO_AVAIL));
                    }
                }
            }

            return allot_infos;
        }

        /// <summary>
        /// 数量类型改变时重载执行计算
        /// </summary>
        protected override void OnQtyTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            // Raised for the duration of this handler; SendCalcEvent itself does not check this
            // flag.
            _qtyTypeNotCalc = true;

            base.OnQtyTypeChanged(isChanged, value);

            // The allocation list depends on the quantity type, so it is rebuilt on every call,
            // changed or not.
            QtyTypeSetAllocationType(value);

            if (isChanged)
            {
                // A null selection is sent as policy 0 with an empty name.
                ProductSwitchCenter.GetInstance().UpdatePolicy(value == null ? 0 : value.Qty_type, value == null ? "" : value.Name_type);

                // The current volume is pushed again so the center pairs it with the new policy.
                ProductSwitchCenter.GetInstance().UpdateVolume(Volume.Value);

                // One calc request follows the center updates; the one possible from the
                // allocation rebuild was suppressed by _notCalc.
                SendCalcEvent((int)CommandType.CALC_MODEL_CALC);
            }
            _qtyTypeNotCalc = false;
        }

        /// <summary>
        /// Allocation改变时执行计算
        /// </summary>
        protected override void OnAllotTypeChanged(bool isChanged, OrderQtyTypeInfo value)
        {
            base.OnAllotTypeChanged(isChanged, value);
            if (isChanged)
            {
                // A null allocation is sent as type 0.
                ProductSwitchCenter.GetInstance().UpdateAllotType(value == null ? 0 : value.Qty_type);

                SendCalcEvent((int)CommandType.CALC_MODEL_CALC);
            }
        }

        /// <summary>
        /// 数量改变时重载执行计算
        /// </summary>
        /// <param name="isChanged"></param>
        public override void OnVolumeChanged(bool isChanged, double _volume)
        {
            // Unchanged volume neither updates the center nor publishes.
            if (isChanged)
            {
                ProductSwitchCenter.GetInstance().UpdateVolume(_volume);

                SendCalcEvent((int)CommandType.CALC_MODEL_CALC);
            }
        }

        /// <summary>
        /// 价格类型改变时执行计算
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="value"></param>
        public override void OnPriceTypeChanged(bool isChanged, OrderPriceTypeInfo value)
        {
            if (isChanged)
            {
                // The center is updated even when value is null, with price type 0.
                ProductSwitchCenter.GetInstance().UpdatePriceType(value == null ? 0 : value.Price_type);

                if (value != null)
                {
                    // The limit-price input is shown only for the limit price type; a null value
                    // leaves ShowPrice as it was.
                    ShowPrice = value.Price_type == (int)ProductSwitchPriceType.SWITCH_PRICE_LIMIT;
                }

                SendCalcEvent((int)CommandType.CALC_MODEL_CALC);
            }
        }


        /// <summary>
        /// 限价改变时执行计算
        /// </summary>
        /// <param name="isChanged"></param>
        /// <param name="value"></param>
        public override void OnPriceChanged(bool isChanged, double value)
        {
            // The base handler runs first on every call; only real changes reach the center.
            base.OnPriceChanged(isChanged, value);
            if (isChanged)
            {
                ProductSwitchCenter.GetInstance().UpdatePrice(value);

                SendCalcEvent((int)CommandType.CALC_MODEL_CALC); 
            }
        }

        /// <summary>
        /// Persists the new sell/buy target flags through a fresh parameter view model, then
        /// updates the center and recalculates.
        /// </summary>
        protected override void OnTargetTypeChanged()
        {
            ProductSwitchCommandParamDlgViewModel param = new ProductSwitchCommandParamDlgViewModel();
            param.BuyLess = IsAimRatioBuy;
            param.SellMore = IsAimRatioSell;
            // Saving here means the next InitConfig reads the new flags back.
            param.DoSave();

            ProductSwitchCenter.GetInstance().UpdateTargetType(IsAimRatioSell, IsAimRatioBuy);
            SendCalcEvent((int)CommandType.CALC_MODEL_CALC);
        }

        /// <summary>
        /// 交易组合改变事件
        /// </summary>
        /// <param name="arg"></param>
        private void OnConditionChanged(SwitchConditionEventArg arg)
        {
            // A null argument changes nothing, including the visible controls.
            if (arg == null)
            {
                return;
            }
            // Any previously selected contract code is cleared on each condition change.
            SelectedContractCode = null;

            // Warehousing shows code, price type and direction; the price box follows the current
            // price type, for example visible only when the limit price is selected.
            if (arg.SharesDimension == (int)ProductTypeInfo.Warehousing)
            {
                ShowCode = true;

                ShowPriceType = true;

                ShowDir = true;

                ShowPrice = PriceTypeInfo != null && PriceTypeInfo.Price_type == (int)ProductSwitchPriceType.SWITCH_PRICE_LIMIT;
            }
            else if (arg.SharesDimension == (int)ProductTypeInfo.OpenLimit)
            {
                // OpenLimit hides every entry control, including allocation, because Distribution
                // relists and prices it instead.
                ShowCode = false;

                ShowPrice = false;

                IsShowAllot = false;

                ShowPriceType = false;

                ShowDir = false;
            }
            else
            {
                // Other dimensions show price type and direction but hide code and price.
                ShowPriceType = true;

                ShowDir = true;

                ShowCode = false;

                ShowPrice = false;
            }
            // The quantity-type list depends on the new shares dimension, so it is rebuilt last.
            QtyTypeInfosInit();
        }

        /// <summary>
        /// Rebuilds the allocation list for the new account group without raising _notCalc.
        /// </summary>
        private void OnAccountGroupChanged(SwitchAccountEventArg obj)
        {
            List<OrderQtyTypeInfo> allot_infos = AccountsInitAllotTypes();

            allot_infos = SystemFunctionCenter.Instance.GetVaildList(allot_infos, false);

            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(allot_infos);
          
            if (_localConfig != null)
            {
                // Same selection rule as in QtyTypeSetAllocationType: the saved type first,
                // falling back to the first entry when it is missing or 99.
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault(p => p.Qty_type == _localConfig.Allot_Qty_type);
                if (AllotTypeInfo == null || AllotTypeInfo.Qty_type == 99)
                {
                    AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
                    return;
                }
            }
            else
            {
                AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
            }
        }



        /// <summary>
        /// Both configs are saved before unsubscribing, so the values held at exit are what Init
        /// reads next time.
        /// </summary>
        public override void UnInit()
        {
            //退出时保存到本地
            SaveConfig(_configType);
            SaveViewConfig(_viewConfigType);

            // Must run before base.UnInit, so that no condition or account event reaches this
            // object during teardown.
            UnSubscribe();

            base.UnInit();
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void Subscribe()
        {
            // Both subscriptions pass method delegates, which UnSubscribe removes with the same
            // delegates.
            EventAggregator.GetEvent<PubSubEvent<SwitchConditionEventArg>>()
                    .Subscribe(OnConditionChanged);

            EventAggregator.GetEvent<PubSubEvent<SwitchAccountEventArg>>()
                .Subscribe(OnAccountGroupChanged);
        }

        /// <summary>
        /// 反注册事件
        /// </summary>
        protected override void UnSubscribe()
        {
            // Mirrors Subscribe; both handlers must be removed, or the aggregator keeps calling
            // into this view model.
            EventAggregator.GetEvent<PubSubEvent<SwitchConditionEventArg>>()
                   .Unsubscribe(OnConditionChanged);

            EventAggregator.GetEvent<PubSubEvent<SwitchAccountEventArg>>()
                .Unsubscribe(OnAccountGroupChanged);
        }
        #endregion
    }
}
