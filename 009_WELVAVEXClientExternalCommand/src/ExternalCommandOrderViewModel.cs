/*
 * Backs a form that records executions against one or more external commands. A published
 * SelectExternalCommandEventArg is received through the event aggregator; the constructor
 * subscribes to it and UnInit unsubscribes. The handler loads the selected commands from the
 * trading data center and sets the display fields, the units and the buy or sell styling. The
 * chosen quantity mode, allot mode and Volume feed DoCalcQty, which writes a per-command quantity
 * into _dicCalcCommand, and Price and Amt both derive from that dictionary. The OK command
 * recalculates, sends one asynchronous request per command with a positive quantity, and the reply
 * callback shows one summary alert after every reply has arrived.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.ClientPlugin;
using WELVAVEX.ClientPlugin.Services.MessageService;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls.GridView;
using System.Collections.Concurrent;
using System.Timers;
using System.Linq;

namespace WELVAVEX.Client.ExternalCommand
{
    /// <summary>
    /// View model that turns a total volume or percentage into per-command execution quantities and
    /// submits them through the operator's trade logic.
    /// </summary>
    public class ExternalCommandOrderViewModel : LDViewModelBase
    {
        /// <summary>
        /// Button style swapped between the resources "BuyButtonStyle" and "SellButtonStyle" to
        /// match the command direction.
        /// </summary>
        private Style _ButtonStyle;
        /// <summary>
        /// 按钮样式
        /// </summary>
        public Style ButtonStyle
        {
            get
            {
                return this._ButtonStyle;
            }
            set
            {
                SetProperty(ref this._ButtonStyle, value, () => this.ButtonStyle);
            }
        }

        /// <summary>
        /// Border style chosen from LDStyle: buy, sell, or empty when the selection is cleared.
        /// </summary>
        private Style backgroundBrush;

        public Style BackgroundBrush
        {
            get { return backgroundBrush; }
            set
            {
                this.SetProperty(ref this.backgroundBrush, value, () => this.BackgroundBrush);
            }
        }
        private string priceUnit;
        public string PriceUnit
        {
            get { return priceUnit; }
            set
            {
                this.SetProperty(ref this.priceUnit, value, () => this.PriceUnit);
            }
        }
        /// <summary>
        /// Contract chosen in the code picker; setting it also updates PriceUnit.
        /// </summary>
        private WELVAVEX.Client.DataCenter.StockCodeInfo selectedContractCode;
        public WELVAVEX.Client.DataCenter.StockCodeInfo SelectedContractCode
        {
            get { return selectedContractCode; }
            set
            {
                this.SetProperty(ref this.selectedContractCode, value, () => this.SelectedContractCode);
                if (value != null)
                {
                    // Four exchanges map to 美元, HKSE maps to 港币, and every other exchange maps to
                    // 元. SubSelectCommand repeats the same mapping for the loaded command. A null
                    // value leaves the previous unit in place.
                    if (value.Exchange_no == (int)LDExchangeNoAndStockCodeWS.NSEQ || value.Exchange_no == (int)LDExchangeNoAndStockCodeWS.NSEA || value.Exchange_no == (int)LDExchangeNoAndStockCodeWS.ARSE || value.Exchange_no == (int)LDExchangeNoAndStockCodeWS.HKFE)
                    {
                        PriceUnit = "美元";
                    }
                    else if (value.Exchange_no == (int)LDExchangeNoAndStockCodeWS.HKSE)
                    {
                        PriceUnit = "港币";
                    }
                    else
                    {
                        PriceUnit = "元";
                    }
                }
            }
        }
        private bool isSelectBuy = false;
        public bool IsSelectBuy
        {
            get { return isSelectBuy; }
            set
            {
                // The equality check skips SetProperty when the value is unchanged; unlike
                // IsSelectSell, this setter does not touch the styles.
                if (this.isSelectBuy != value)
                {
                    SetProperty(ref this.isSelectBuy, value, () => this.IsSelectBuy);
                }
            }
        }
        private bool isSelectSell = false;
        public bool IsSelectSell
        {
            get { return isSelectSell; }
            set
            {
                if (this.isSelectSell != value)
                {
                    SetProperty(ref this.isSelectSell, value, () => this.IsSelectSell);
                    // Only switching sell on changes the styling; switching it off keeps the sell
                    // border and button style.
                    if (value)
                    {
                        this.BackgroundBrush = WELVAVEX.Client.Commom.LDStyle.SellBorderStock;
                        // FindResource searches the application resources and throws if the key
                        // cannot be found.
                        this.ButtonStyle = (Style)(Application.Current.FindResource("SellButtonStyle"));
                    }
                }
            }
        }

        /// <summary>
        /// Direction category, one of "buy", "sell" or "goal", set by SubSelectCommand; it is empty
        /// before the first selection and after a cleared one.
        /// </summary>
        private string _commDir;
        public string CommDir
        {
            get { return _commDir; }
            set { this.SetProperty(ref this._commDir, value, () => this.CommDir); }
        }

        /// <summary>
        /// Display text for the command direction; "指令方向" is the placeholder used when no direction
        /// matches.
        /// </summary>
        private string _stringCommDir;
        public string StringCommDir
        {
            get { return _stringCommDir; }
            set { this.SetProperty(ref this._stringCommDir, value, () => this.StringCommDir); }
        }

        private bool _IsLockDir;
        public bool IsLockDir
        {
            get { return _IsLockDir; }
            set { this.SetProperty(ref this._IsLockDir, value, () => this.IsLockDir); }
        }
        private bool _IsLockAllDeal;
        public bool IsLockAllDeal
        {
            get { return _IsLockAllDeal; }
            set { this.SetProperty(ref this._IsLockAllDeal, value, () => this.IsLockAllDeal); }
        }

        /// <summary>
        /// 是否显示配置
        /// </summary>
        private bool _isShowAllot;
        public bool IsShowAllot
        {
            get { return _isShowAllot; }
            set { this.SetProperty(ref this._isShowAllot, value, () => this.IsShowAllot); }
        }
        /// <summary>
        /// 配置类型列表
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> allotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        public ObservableCollection<OrderQtyTypeInfo> AllotTypeInfos
        {
            get { return allotTypeInfos; }
            set { this.SetProperty(ref this.allotTypeInfos, value, () => this.AllotTypeInfos); }
        }
        /// <summary>
        /// 配置类型
        /// </summary>
        private OrderQtyTypeInfo allotTypeInfo;
        public OrderQtyTypeInfo AllotTypeInfo
        {
            get { return allotTypeInfo; }
            set
            {
                this.SetProperty(ref this.allotTypeInfo, value, () => this.AllotTypeInfo);
                // Any change of allot mode redistributes Volume at once. During construction
                // Commands is still null, so DoCalcQty only empties _dicCalcCommand.
                DoCalcQty(Commands);
            }
        }

        /// <summary>
        /// 数量配置类型
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get { return qtyTypeInfos; }
            set { this.SetProperty(ref this.qtyTypeInfos, value, () => this.QtyTypeInfos); }
        }
        private OrderQtyTypeInfo _qtyTypeInfo;
        /// <summary>
        /// 数量类型
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return _qtyTypeInfo; }
            set
            {
                this.SetProperty(ref this._qtyTypeInfo, value, () => this.QtyTypeInfo);
                // Changing the quantity mode switches the unit, the maximum and the decimal
                // digits, then recalculates the quantities.
                SetUnit();
            }
        }

        private int _numberDecimalDigits = 2;
        public int NumberDecimalDigits
        {
            get
            {
                return this._numberDecimalDigits;
            }
            set
            {
                SetProperty(ref this._numberDecimalDigits, value, () => this.NumberDecimalDigits);
            }
        }

        /// <summary>
        /// In absolute mode the input is counted in StockUnit, is capped at RemainQty, allows no
        /// decimals, and shows the allot-mode selector. The percentage modes cap the input at 100,
        /// allow 2 decimals and hide the selector. With no mode selected only the recalculation
        /// runs.
        /// </summary>
        private void SetUnit()
        {
            if (_qtyTypeInfo != null)
            {
                if (_qtyTypeInfo.Qty_type == (int)OrderQtyAllotTypeEnum.绝对数量)
                {
                    this.Unit = StockUnit;
                    IsShowAllot = true;
                    this.MaxVolume = this.RemainQty;
                    NumberDecimalDigits = 0;
                }
                else
                {
                    MaxVolume = 100;
                    this.Unit = "%";
                    IsShowAllot = false;
                    NumberDecimalDigits = 2;
                }
            }
            DoCalcQty(Commands);
        }

        /// <summary>
        /// Maps Command_id to the quantity computed for that command. DoCalcQty replaces the whole
        /// dictionary on each call, and Price, Amt and DoOKCommand all read from it.
        /// </summary>
        public Dictionary<ulong, long> _dicCalcCommand = new Dictionary<ulong, long>();

        /// <summary>
        /// 数量配置初始化
        /// </summary>
        private void QtyInfosInit()
        {
            // The quantity modes take their values from OrderQtyAllotTypeEnum. The allot modes use
            // the literals 1, 2 and 3, which are the cases DoCalcQty switches on.
            List<OrderQtyTypeInfo> types = new List<OrderQtyTypeInfo>();
            types.Add(new OrderQtyTypeInfo("绝对数量", (int)OrderQtyAllotTypeEnum.绝对数量));
            types.Add(new OrderQtyTypeInfo("未完成比例", (int)OrderQtyAllotTypeEnum.未完成比例));
            types.Add(new OrderQtyTypeInfo("总量比例", (int)OrderQtyAllotTypeEnum.总量比例));
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(types);
            // Assigning the first mode runs SetUnit. RemainQty is still 0 at this point, so an
            // absolute-mode MaxVolume starts at 0.
            QtyTypeInfo = QtyTypeInfos.FirstOrDefault();

            // The list can be reused after Clear because the ObservableCollection constructor
            // copies the items into its own storage.
            types.Clear();
            types.Add(new OrderQtyTypeInfo("未完成比例", 1));
            types.Add(new OrderQtyTypeInfo("总量比例", 2));
            types.Add(new OrderQtyTypeInfo("平均分配", 3));
            AllotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(types);
            AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
        }

        /// <summary>
        /// Backing field for CommandDir; it starts at 1 until a command is loaded.
        /// </summary>
        int commandDir = 1;
        /// <summary>
        /// 数量、比例、买卖标志
        /// </summary>
        public ExternalCommandOrderViewModel()
        {
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);

            // Written to the field directly, so no change notification is raised during
            // construction.
            crossButtonVisibility = Visibility.Hidden;

            CommDir = "";
            StringCommDir = "指令方向";

            // Each selection published on this event rebuilds Commands and the form; UnInit
            // removes this subscription.
            this.EventAggregator.GetEvent<PubSubEvent<SelectExternalCommandEventArg>>().Subscribe(SubSelectCommand);
            StockUnit = "股";
            PriceUnit = "元";
            AmtEnable = true;
            CanInPutAve = false;
            // Runs after StockUnit is set, because SetUnit copies StockUnit into Unit when the
            // first mode is absolute.
            QtyInfosInit();
        }

        /// <summary>
        /// Clears only the code picker. PriceUnit keeps its last value because the
        /// SelectedContractCode setter ignores null.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedContractCode = null;
            this.CodeText = "";
        }

        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        private System.Windows.Visibility crossButtonVisibility;
        public System.Windows.Visibility CrossButtonVisibility
        {
            get
            {
                return this.crossButtonVisibility;
            }
            set
            {
                SetProperty(ref this.crossButtonVisibility, value, () => this.CrossButtonVisibility);
            }
        }

        private WELVAVEX.Client.DataCenter.StockCodeInfo selectedstockModel;
        public WELVAVEX.Client.DataCenter.StockCodeInfo SelectedStockModel
        {
            get { return selectedstockModel; }
            set
            {
                // The clear (cross) button is visible only while a stock model is selected.
                if (this.selectedstockModel != value)
                {
                    this.SetProperty(ref this.selectedstockModel, value, () => this.SelectedStockModel);
                    if (value != null)
                    {
                        this.CrossButtonVisibility = Visibility.Visible;
                    }
                    else
                    {
                        this.CrossButtonVisibility = Visibility.Hidden;
                    }
                }
            }
        }
        /// <summary>
        /// Commands whose quantities are computed and sent. It stays null until the first selection
        /// event and is rebuilt on every event after that; DoOKCommand checks it for null.
        /// </summary>
        public List<StockCommandInfoModel> Commands;
        /// <summary>
        /// Primary command of the selection; it supplies the name, code, direction, exchange and
        /// Par_value shown on the form.
        /// </summary>
        public StockCommandInfoModel CommandInfo { get; set; }

        #region 指令
        private string stockName;
        public string StockName
        {
            get
            {
                return this.stockName;
            }
            set
            {
                SetProperty(ref this.stockName, value, () => this.StockName);
            }
        }

        private string codeText;
        public string CodeText
        {
            get
            {
                return this.codeText;
            }
            set
            {
                SetProperty(ref this.codeText, value, () => this.CodeText);
            }
        }

        public int CommandDir
        {
            get
            {
                return commandDir;
            }
            set
            {
                SetProperty(ref this.commandDir, value, () => this.CommandDir);
            }
        }

        private double _maxVolume;
        public double MaxVolume
        {
            get
            {
                return this._maxVolume;
            }
            set
            {
                SetProperty(ref this._maxVolume, value, () => this.MaxVolume);
            }
        }

        /// <summary>
        /// 数量或者比例
        /// for example,bind the Volume to data entry control Value.
        /// </summary>
        private double Par_value = 0;
        /// <summary>
        /// In absolute mode this is a total quantity; in the other modes it is a percentage from 0
        /// to 100.
        /// </summary>
        private double? volume = 0;
        public double? Volume
        {
            get
            {
                return volume;
            }
            set
            {
                // A cleared input becomes 0, so DoCalcQty can always read Volume.Value.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref this.volume, value, () => this.Volume);
                // Every edit redistributes the volume across Commands and refreshes Amt.
                DoCalcQty(Commands);
            }
        }

        private bool _focusedVolume;
        /// <summary>
        /// 获取焦点
        /// </summary>
        public bool FocusedVolume
        {
            get
            {
                return _focusedVolume;
            }
            set
            {
                SetProperty(ref this._focusedVolume, value, () => this.FocusedVolume);
            }
        }

        private string _stockUnit;
        public string StockUnit
        {
            get
            {
                return this._stockUnit;
            }
            set
            {
                SetProperty(ref this._stockUnit, value, () => this.StockUnit);
            }
        }

        private string _unit;
        public string Unit
        {
            get
            {
                return this._unit;
            }
            set
            {
                SetProperty(ref this._unit, value, () => this.Unit);
            }
        }

        private double price;
        /// <summary>
        /// 价格： for example, bind the Price to data entry control Value.
        /// </summary>
        public double Price
        {
            get
            {
                return price;
            }

            set
            {
                SetProperty(ref this.price, value, () => this.Price);
                // The isAmtChangePrice flag stops the loop Price → Amt → Price when Amt itself is
                // setting the price. Amt is only recomputed for CommandDir 1 or 2. Example:
                // quantities {A:300, B:200} and Price 10 give Amt 10 × 500 = 5000.
                if (!isAmtChangePrice)
                {
                    if (CommandDir == 1 || CommandDir == 2)
                    {
                        isPriceChangeAmt = true;
                        Amt = Price * _dicCalcCommand.Sum(p => p.Value);
                        isPriceChangeAmt = false;
                    }
                }
            }
        }
        /// <summary>
        /// Reentrancy guards: isAmtChangePrice is set while Amt writes Price, and isPriceChangeAmt
        /// is set while Price or DoCalcQty writes Amt.
        /// </summary>
        bool isAmtChangePrice;
        bool isPriceChangeAmt;
        private double? amt = 0;
        /// <summary>
        /// 金额： for example, bind the Amt to data entry control Value.
        /// </summary>
        public double? Amt
        {
            get
            {
                return amt;
            }
            set
            {
                // A cleared amount is stored as 0.
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref this.amt, value, () => this.Amt);
                if (!isPriceChangeAmt)
                {
                    // The price is derived as the amount divided by the total calculated quantity,
                    // and only when both Volume and Amt are positive. Example: Amt 5000 with
                    // quantities summing to 500 gives Price 10.
                    if (Volume > 0 && Amt > 0)
                    {
                        isAmtChangePrice = true;
                        Price = Amt.Value / _dicCalcCommand.Sum(p => p.Value);
                        isAmtChangePrice = false;
                    }
                }
            }
        }

        bool _amtEnable;
        /// <summary>
        /// 金额是否能修改
        /// </summary>
        public bool AmtEnable
        {
            get { return this._amtEnable; }
            set
            {
                this.SetProperty(ref this._amtEnable, value, () => this.AmtEnable);
            }
        }

        /// <summary>
        /// Set to true by SubSelectCommand for the buy, sell and both repurchase directions, and to
        /// false otherwise.
        /// </summary>
        bool _canInPutAve;

        public bool CanInPutAve
        {
            get { return this._canInPutAve; }
            set
            {
                this.SetProperty(ref this._canInPutAve, value, () => this.CanInPutAve);
            }
        }

        /// <summary>
        /// Read by DoOKCommand: true sends comm_comple_flag 2, false sends 1.
        /// </summary>
        private bool isAllDeal;
        public bool IsAllDeal
        {
            get { return this.isAllDeal; }
            set
            {
                this.SetProperty(ref this.isAllDeal, value, () => this.IsAllDeal);
            }
        }
        private double remainQty;
        /// <summary>
        /// 指令剩余数量
        /// </summary>
        public double RemainQty
        {
            get { return this.remainQty; }
            set
            {
                this.SetProperty(ref this.remainQty, value, () => this.RemainQty);
                // In absolute mode the input maximum follows the remaining quantity. The
                // percentage modes keep their cap of 100.
                if (_qtyTypeInfo.Qty_type == (int)OrderQtyAllotTypeEnum.绝对数量)
                {
                    MaxVolume = remainQty;
                }
            }
        }

        private ICommand allQtyCommand;
        /// <summary>
        /// 全部
        /// </summary>
        public ICommand AllQtyCommand
        {
            get
            {
                if (allQtyCommand == null)
                {
                    allQtyCommand = new DelegateCommand(DoSetAllQty);
                }

                return allQtyCommand;
            }
        }

        private void DoSetAllQty()
        {
            // Quantity-mode value 1 fills the whole remaining quantity; any other mode fills 100
            // percent. Assigning Volume then runs DoCalcQty.
            if (QtyTypeInfo != null && QtyTypeInfo.Qty_type == 1)
            {
                Volume = RemainQty;
            }
            else
            {
                Volume = 100;
            }
        }
        #endregion

        private void SubSelectCommand(SelectExternalCommandEventArg arg)
        {
            // The list is recreated before arg is checked, so a null argument leaves an empty list
            // and DoOKCommand then finds nothing to send.
            Commands = new List<StockCommandInfoModel>();
            if (arg != null)
            {
                // The IsNull branch resets every field to its empty state. Both branches then go
                // on to look up arg.Command_id, and the fields are filled again if a command is
                // found.
                if (arg.IsNull)
                {
                    this.StockName = "";
                    this.CodeText = "";
                    this.CommandDir = 0;
                    StringCommDir = "";
                    CommDir = "";
                    Amt = 0;
                    Price = 0;
                    Volume = 0;
                    StockUnit = "股";
                    this.CommandInfo = new StockCommandInfoModel();
                    this.FocusedVolume = false;
                    this.BackgroundBrush = WELVAVEX.Client.Commom.LDStyle.EmptyBorderStock;
                    PriceUnit = "元";
                    this.CanInPutAve = false;
                    this.AmtEnable = true;
                    Par_value = 0;
                }
                else
                {
                    foreach (var item in arg.CommandIdList)
                    {
                        // Each listed id is resolved through the data center, and the result is
                        // added as returned.
                        StockCommandInfoModel model = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(item);
                        Commands.Add(model);
                    }
                }
                // Only this primary command drives what the form shows; the other commands
                // contribute only to the quantity split.
                this.CommandInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(arg.Command_id);
                if (this.CommandInfo != null)
                {
                    this.StockName = this.CommandInfo.StockName;
                    this.CodeText = this.CommandInfo.StockCode;
                    this.CommandDir = this.CommandInfo.Command_dir;
                    if (CommandInfo.Exchange_no == (int)LDExchangeNoAndStockCodeWS.NSEQ || CommandInfo.Exchange_no == (int)LDExchangeNoAndStockCodeWS.NSEA || CommandInfo.Exchange_no == (int)LDExchangeNoAndStockCodeWS.ARSE || CommandInfo.Exchange_no == (int)LDExchangeNoAndStockCodeWS.HKFE)
                    {
                        PriceUnit = "美元";
                    }
                    else if (CommandInfo.Exchange_no == (int)LDExchangeNoAndStockCodeWS.HKSE)
                    {
                        PriceUnit = "港币";
                    }
                    else
                    {
                        PriceUnit = "元";
                    }

                    // BUY, FinanceBuy and PledgeCommit count as "buy"; SELL, SecuritySell and
                    // PledgeUnCommit count as "sell"; anything else is "goal", which takes the
                    // sell styling below.
                    if (CommandDir == (int)BsDirectionDef.BUY || CommandDir == (int)BsDirectionDef.FinanceBuy || CommandDir == (int)BsDirectionDef.PledgeCommit)
                    {
                        CommDir = "buy";
                    }
                    else if (CommandDir == (int)BsDirectionDef.SELL || CommandDir == (int)BsDirectionDef.SecuritySell || CommandDir == (int)BsDirectionDef.PledgeUnCommit)
                    {
                        CommDir = "sell";
                    }
                    else
                    {
                        CommDir = "goal";
                    }
                    // These defaults hold unless a case overrides them. The two repurchase
                    // directions load Par_value, show "%" and disable amount entry, because
                    // DoCalcQty derives their amount from Par_value.
                    this.CanInPutAve = false;
                    this.Unit = this.PriceUnit;
                    this.AmtEnable = true;
                    switch (CommandDir)
                    {
                        case (int)BsDirectionDef.BUY:
                            StringCommDir = "买入";
                            this.CanInPutAve = true;
                            break;
                        case (int)BsDirectionDef.SELL:
                            StringCommDir = "卖出";
                            this.CanInPutAve = true;
                            break;
                        case (int)BsDirectionDef.FinanceBuy:
                            StringCommDir = "融资回购";
                            Par_value = this.CommandInfo.Par_value;
                            this.Unit = "%";
                            this.CanInPutAve = true;
                            this.AmtEnable = false;
                            break;
                        case (int)BsDirectionDef.SecuritySell:
                            StringCommDir = "融券回购";
                            Par_value = this.CommandInfo.Par_value;
                            this.Unit = "%";
                            this.AmtEnable = false;
                            this.CanInPutAve = true;
                            break;
                        case (int)BsDirectionDef.PledgeCommit:
                            StringCommDir = "质押提交";
                            break;
                        case (int)BsDirectionDef.PledgeUnCommit:
                            StringCommDir = "质押转回";
                            break;
                        default:
                            StringCommDir = "指令方向";
                            break;
                    }
                    if (this.CommDir == "buy")
                    {
                        this.BackgroundBrush = WELVAVEX.Client.Commom.LDStyle.BuyBorderStock;
                        this.ButtonStyle = (Style)(Application.Current.FindResource("BuyButtonStyle"));
                    }
                    else
                    {
                        this.BackgroundBrush = WELVAVEX.Client.Commom.LDStyle.SellBorderStock;
                        this.ButtonStyle = (Style)(Application.Current.FindResource("SellButtonStyle"));
                    }

                    // Marks buy as selected for every loaded command, whatever its direction.
                    this.IsSelectBuy = true;

                    // SetUnit replaces the Unit chosen in the switch whenever a quantity mode is
                    // selected. It runs before RemainQty is assigned, so in absolute mode the
                    // RemainQty setter then overwrites MaxVolume with the new remaining quantity.
                    SetUnit();
                    this.RemainQty = arg.RemainQty;
                    this.FocusedVolume = true;
                    // Asks the view to focus the input control named "txtCommandRam".
                    ControlFocusEvent("txtCommandRam");
                }
            }
        }

        private ICommand oKCommand;
        public ICommand OKCommand
        {
            get
            {
                if (oKCommand == null)
                {
                    oKCommand = new DelegateCommand(DoOKCommand);
                }

                return oKCommand;
            }
        }

        

        /// <summary>
        /// Splits Volume across the commands. In absolute mode, allot 1 splits by remaining
        /// quantity, allot 2 splits by command quantity, and allot 3 splits evenly. In the
        /// percentage modes each command gets Volume percent of its own remaining or total
        /// quantity. Example: Volume 500 with remaining quantities 300 and 700 under allot 1 gives
        /// 150 and 350. Volume 50 in remaining-percent mode with Remain_Qty 300 gives 150.
        /// </summary>
        public void DoCalcQty(List<StockCommandInfoModel> commands)
        {
            // A fresh dictionary on every call means results for earlier selections never carry
            // over. An early return leaves it empty, so every sum taken from it is 0.
            _dicCalcCommand = new Dictionary<ulong, long>();
            if (QtyTypeInfo == null || commands == null)
            {
                return;
            }
            // Totals are taken once over all commands and used as the denominators of the
            // proportional splits.
            long totalRemainQty = commands.Sum(p => p.Remain_Qty);
            long totalQty = commands.Sum(p => p.CommandQty);
            long calcQty = 0;
            foreach (var item in commands)
            {
                switch (QtyTypeInfo.Qty_type)
                {
                    //绝对数量
                    case (int)OrderQtyAllotTypeEnum.绝对数量:
                        switch (allotTypeInfo.Qty_type)
                        {
                            //未完成比例
                            case 1:
                                if (totalRemainQty > 0)
                                {
                                    double allotQty = (double)item.Remain_Qty / totalRemainQty;
                                    double? allotActualQty = allotQty * Volume;
                                    // Convert.ToInt64 rounds to the nearest integer with ties to
                                    // even; for example 2.5 becomes 2 and 3.5 becomes 4.
                                    calcQty = Convert.ToInt64(allotActualQty);
                                }
                                break;
                            //总量比例
                            case 2:
                                if (totalQty > 0)
                                {
                                    double allotQty = (double)item.CommandQty / totalQty;
                                    double? allotActualQty = allotQty * Volume;
                                    calcQty = Convert.ToInt64(allotActualQty);
                                }
                                break;
                            //平均分配指令
                            case 3:
                                if (commands.Count > 0)
                                {
                                    // Even split, rounded per command; for example 1000 over 3
                                    // commands gives 333 each, a total of 999.
                                    calcQty = Convert.ToInt64(Volume.Value / commands.Count);
                                }
                                break;
                        }
                        break;
                    //未完成比例
                    case (int)OrderQtyAllotTypeEnum.未完成比例:
                        calcQty = Convert.ToInt64(Volume.Value / 100 * item.Remain_Qty);
                        break;
                    //总量比例
                    case (int)OrderQtyAllotTypeEnum.总量比例:
                        calcQty = Convert.ToInt64(Volume.Value / 100 * item.CommandQty);
                        break;
                }
                // No command is ever given more than its remaining quantity; for example 120
                // percent of Remain_Qty 300 becomes 300.
                if (calcQty > item.Remain_Qty)
                {
                    calcQty = item.Remain_Qty;
                }
                // If Commands contains the same Command_id twice, the later entry's quantity wins.
                if (_dicCalcCommand.ContainsKey(item.Command_id))
                {
                    _dicCalcCommand[item.Command_id] = calcQty;
                }
                else
                {
                    _dicCalcCommand.Add(item.Command_id, calcQty);
                }
            }
            // Raised so that the Amt assignments below do not trigger the Amt setter's price
            // derivation.
            isPriceChangeAmt = true;
            if (Volume > 0 && price > 0 && CommandDir != 3 && CommandDir != 4)
            {
                // Quantity-mode value 1 prices the entered Volume directly; the other modes price
                // the summed per-command quantities.
                if (QtyTypeInfo != null && QtyTypeInfo.Qty_type == 1)
                {
                    Amt = Volume.Value * Price;
                }
                else
                {
                    var sumVol = _dicCalcCommand.Sum(p => p.Value);
                    Amt = sumVol * Price;
                }
            }
            else if (CommandDir == 3 || CommandDir == 4)
            {
                // For CommandDir 3 or 4 the amount is the summed quantity times Par_value; for
                // example 500 × 100 gives 50000. This path ignores Price.
                Amt = _dicCalcCommand.Sum(p => p.Value) * Par_value;
            }
            isPriceChangeAmt = false;
        }

        /// <summary>
        /// Counters and the error text are shared between DoOKCommand and the reply callbacks, so
        /// one alert can report the whole batch.
        /// </summary>
        private int sendcount = 0;
        private string errormsg = "";
        int receviedcount = 0;
        void DoOKCommand()
        {
            if (Commands == null)
            {
                Alert("请选择指令后再操作");
                return;
            }
            // Recalculating first ensures the quantities sent reflect the current mode, allot type
            // and volume.
            DoCalcQty(Commands);
            // Resetting before sending lets the callback compare the number of replies against
            // this batch only.
            receviedcount = sendcount = 0;
            errormsg = string.Empty;
            foreach (var item in Commands)
            {
                // Commands whose calculated quantity is 0 or less are skipped and not counted.
                if (_dicCalcCommand.ContainsKey(item.Command_id) && _dicCalcCommand[item.Command_id] > 0)
                {
                    sendcount++;
                    var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                    ReqFunctdsecuL_5_52DTO req = new ReqFunctdsecuL_5_52DTO(operatorInfo.CommonDTO);
                    // The menu number is looked up from the request's own function code.
                    req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                    string reqString = "";
                    req.comm_id = item.Command_id;
                    req.asset_acco_no = item.AssetAccoNo;
                    req.exch_group_no = item.Exch_group_No;
                    req.stock_acco = item.StockAccount;
                    req.stock_code = item.StockCode;
                    req.exch_no = item.Exchange_no;
                    req.order_dir = item.Command_dir;
                    // The amount uses this command's quantity times the current price, not the
                    // form's Amt total.
                    req.strike_amt = _dicCalcCommand[item.Command_id] * price;
                    req.strike_qty = _dicCalcCommand[item.Command_id];
                    req.strike_price = Price;
                    req.comm_comple_flag = IsAllDeal ? 2 : 1;
                    // Each request calls OnReceviedDealCallBack when its reply arrives.
                    operatorInfo.TradeLogic.AsyncSend(req, out reqString, OnReceviedDealCallBack, 5000);
                }
            }

            // With nothing sent no callback will run, so the user is told here instead.
            if (sendcount == 0)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Alert("没有可录入的指令");
                }));
            }
        }
        /// <summary>
        /// 发送成交指令回调
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        void OnReceviedDealCallBack(ReqBaseDTO arg1, LDsdkDefineEx.LDFastMessageAdapter arg2)
        {
            // Counts this reply, detaches the handler from the request, and on a failure appends
            // the error as its own line. Success results are parsed only while CommandInfo is set.
            receviedcount++;
            arg1.OnReceviedCallBack -= OnReceviedDealCallBack;
            if (arg1.IsSuccess)
            {
                if (CommandInfo != null)
                {

                    TrdSecuRpt.GetFunctdsecuL_5_52Models(arg1, arg2);
                }
            }
            else
            {
                errormsg = errormsg + arg1.ErrorInfo + "\n";
            }
            // The summary appears only when the reply count matches the send count. Example: 3
            // sent, 1 success and 2 failures gives a single alert listing two error lines once the
            // third reply arrives.
            if (receviedcount == sendcount)
            {
                if (string.IsNullOrWhiteSpace(errormsg))
                {
                    // The alert is marshalled through the Dispatcher so it runs on the UI thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Alert("成交录入成功");
                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Alert(errormsg);
                    }));
                }
            }
        }

        /// <summary>
        /// Lets the view move focus to a control by name when this model raises the event.
        /// </summary>
        public delegate void ControlFocusHandler(string controlName);
        public event ControlFocusHandler ControlFocusEvent;

        /// <summary>
        /// Removes the subscription added in the constructor before base cleanup, so selection
        /// events no longer reach this instance.
        /// </summary>
        public override void UnInit()
        {
            this.EventAggregator.GetEvent<PubSubEvent<SelectExternalCommandEventArg>>().Unsubscribe(SubSelectCommand);
            base.UnInit();
        }
    }
}
