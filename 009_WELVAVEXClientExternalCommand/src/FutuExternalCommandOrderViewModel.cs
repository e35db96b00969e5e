/*
 * A WPF view model for the order-entry panel of external commands. It receives selected commands
 * through a Prism event and loads their details from the trading data center. It fills the
 * direction label, units, styles, quantity and the linked amount and price fields, then sends an
 * execution-entry request when OK is run. Volume, Price and Amt recompute one another through
 * their setters, with two flags that stop those setters from calling each other in a loop. The
 * subscription made in the constructor is removed in UnInit, so the two must stay paired.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom;
namespace WELVAVEX.Client.ExternalCommand
{
    public class FutuExternalCommandOrderViewModel : LDViewModelBase
    {
        private Style _ButtonStyle;
        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set
            {
                SetProperty(ref _ButtonStyle, value);
            }
        }

        private Style backgroundBrush;
        public Style BackgroundBrush
        {
            get
            {
                return backgroundBrush;
            }
            set
            {
                SetProperty(ref backgroundBrush, value);
            }
        }
        /// <summary>
        /// Raised with the name of the control that should take focus; the command handler raises
        /// it with "txtCommandRam" once a command has loaded.
        /// </summary>
        public event FutuExternalCommandOrderViewModel.ControlFocusHandler ControlFocusEvent;
        public delegate void ControlFocusHandler(string controlName);
        StockCodeInfo selectedContractCode;
        public StockCodeInfo SelectedContractCode
        {
            get
            {
                return selectedContractCode;
            }
            set
            {
                SetProperty(ref selectedContractCode, value);
            }
        }
        bool isSelectBuy;
        public bool IsSelectBuy
        {
            get { return isSelectBuy; }
            set
            {
                if (isSelectBuy != value)
                {
                    SetProperty(ref isSelectBuy, value);
                }
            }
        }
        bool isSelectSell;
        /// <summary>
        /// Only a change to true switches the panel to the sell border and sell button style;
        /// changing it to false leaves the current styles as they are.
        /// </summary>
        public bool IsSelectSell
        {
            get { return isSelectSell; }
            set
            {
                if (isSelectSell != value)
                {
                    SetProperty(ref isSelectSell, value);
                    if (value)
                    {
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                    }
                }
            }
        }


        private string _commDir;
        public string CommDir
        {
            get { return _commDir; }
            set
            {
                SetProperty(ref _commDir, value);
            }
        }
        private string _stringCommDir;
        public string StringCommDir
        {
            get { return _stringCommDir; }
            set
            {
                SetProperty(ref _stringCommDir, value);
            }
        }
        private bool _IsLockDir;
        public bool IsLockDir
        {
            get { return _IsLockDir; }
            set
            {
                SetProperty(ref _IsLockDir, value);
            }
        }

        private bool _IsLockAllDeal;
        public bool IsLockAllDeal
        {
            get { return _IsLockAllDeal; }
            set
            {
                SetProperty(ref _IsLockAllDeal, value);
            }
        }

        Visibility crossButtonVisibility;
        /// <summary>
        /// Starts with the cross button hidden, empty direction fields, default unit labels and the
        /// amount field enabled. It subscribes SubSelectCommand so the panel reacts to command
        /// selections; UnInit must undo this.
        /// </summary>
        public FutuExternalCommandOrderViewModel()
        {
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);
            crossButtonVisibility = Visibility.Hidden;
            CommDir = "";
            StringCommDir = "指令方向";
            EventAggregator.GetEvent<PubSubEvent<SelectExternalCommandEventArg>>().Subscribe(SubSelectCommand);
            StockUnit = "股";
            PriceUnit = "元";
            AmtEnable = true;
            CanInPutAve = false;
        }

        /// <summary>
        /// Bound to the clear button. It drops the selected contract and empties the code text but
        /// keeps every other loaded command field.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedContractCode = null;
            CodeText = "";
        }
        public DelegateCommand<object> ClearSelectionCommand
        {
            get;
            private set;
        }
        public Visibility CrossButtonVisibility
        {
            get
            {
                return crossButtonVisibility;
            }
            set
            {
                SetProperty(ref crossButtonVisibility, value);
            }
        }
        StockCodeInfo selectedstockModel;
        /// <summary>
        /// The cross button shows only while a stock is selected: a non-null value makes it Visible
        /// and null makes it Hidden.
        /// </summary>
        public StockCodeInfo SelectedStockModel
        {
            get
            {
                return selectedstockModel;
            }
            set
            {
                if (selectedstockModel != value)
                {
                    SetProperty(ref selectedstockModel, value);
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
        public StockCommandInfoModel CommandInfo
        {
            get;
            set;
        }
        string stockName;
        public string StockName
        {
            get
            {
                return stockName;
            }
            set
            {
                SetProperty(ref stockName, value);
            }
        }
        string codeText;
        public string CodeText
        {
            get
            {
                return codeText;
            }
            set
            {
                SetProperty(ref codeText, value);
            }
        }
        /// <summary>
        /// Direction code of the loaded command: 1 and 2 are plain orders, 3 and 4 use par value,
        /// and 21 and 22 only get a label. The amount and price links below depend on it.
        /// </summary>
        int commandDir = 1;
        public int CommandDir
        {
            get
            {
                return commandDir;
            }
            set
            {
                SetProperty(ref commandDir, value);
            }
        }
        /// <summary>
        /// Set from the command only for directions 3 and 4 and reset to 0 on a null selection; the
        /// Volume setter multiplies it into Amt.
        /// </summary>
        double Par_value = 0;
        double? volume = 0;
        /// <summary>
        /// A null value is stored as 0, so the later casts to double in DoOKCommand cannot fail on
        /// Volume.
        /// </summary>
        public double? Volume
        {
            get
            {
                return volume;
            }
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref volume, value);
                // For directions other than 3 and 4, price comes from amount over volume when both
                // are positive. For example, Volume 1000 with Amt 10500 gives Price 10.5; for
                // directions 1 and 2 the Price setter then recomputes Amt as 10.5 × 1000.
                if (Volume > 0 && Amt > 0 && CommandDir != 3 && CommandDir != 4)
                {
                    Price = (double)Amt / (double)volume;
                }
                else
                {
                    // For directions 3 and 4 the amount comes from volume instead, with no price
                    // involved: Volume 10 with Par_value 100 gives Amt 1000.
                    if (CommandDir == 3 || CommandDir == 4)
                    {
                        Amt = Volume * Par_value;
                    }
                }
            }
        }
        bool _focusedVolume;
        public bool FocusedVolume
        {
            get
            {
                return _focusedVolume;
            }
            set
            {
                SetProperty(ref _focusedVolume, value);
            }
        }
        string _stockUnit;
        public string StockUnit
        {
            get
            {
                return _stockUnit;
            }
            set
            {
                SetProperty(ref _stockUnit, value);
            }
        }
        double price = 0;
        public double Price
        {
            get
            {
                return price;
            }
            set
            {
                SetProperty(ref price, value);
                // Skipped while the Amt setter is setting price, so an amount typed by the user is
                // not recomputed from a rounded price.
                if (!isAmtChangePrice)
                {
                    // Only plain buy and sell orders link price to amount; for 3 and 4 the amount
                    // field is disabled and Amt follows volume times par value.
                    if (CommandDir == 1 || CommandDir == 2)
                    {
                        isPriceChangeAmt = true;
                        // Price × Volume is nullable, but the Amt setter turns null into 0. With
                        // Price 10.5 and Volume 200, Amt becomes 2100.
                        Amt = Price * Volume;
                        isPriceChangeAmt = false;
                    }
                }
            }
        }
        double? amt = 0;
        /// <summary>
        /// Like Volume, a null value is stored as 0, so amt never holds null.
        /// </summary>
        public double? Amt
        {
            get
            {
                return amt;
            }
            set
            {
                if (!value.HasValue)
                {
                    value = 0;
                }
                SetProperty(ref amt, value);
                // Skipped while Price is pushing its product into Amt; otherwise the two setters
                // would call each other over and over.
                if (!isPriceChangeAmt)
                {
                    // Volume must be positive before dividing, so a zero quantity leaves Price
                    // unchanged instead of dividing by zero.
                    if (Volume > 0 && Amt > 0 && CommandDir != 3 && CommandDir != 4)
                    {
                        isAmtChangePrice = true;

                        Price = (double)Amt / (double)this.Volume;
                        isAmtChangePrice = false;
                    }
                }
            }
        }
        /// <summary>
        /// Re-entrancy guards: isAmtChangePrice is true while Amt writes Price, and
        /// isPriceChangeAmt is true while Price writes Amt. Each is reset right after its single
        /// assignment.
        /// </summary>
        bool isAmtChangePrice;
        bool isPriceChangeAmt;
        private bool _amtEnable;
        public bool AmtEnable
        {
            get
            {
                return _amtEnable;
            }
            set
            {
                SetProperty(ref _amtEnable, value);
            }
        }
        string _priceUnit;
        public string PriceUnit
        {
            get
            {
                return _priceUnit;
            }
            set
            {
                SetProperty(ref _priceUnit, value);
            }
        }
        bool _canInPutAve;
        public bool CanInPutAve
        {
            get
            {
                return _canInPutAve;
            }
            set
            {
                SetProperty(ref _canInPutAve, value);
            }
        }
        bool isAllDeal;
        public bool IsAllDeal
        {
            get
            {
                return isAllDeal;
            }
            set
            {
                SetProperty(ref isAllDeal, value);
            }
        }

        /// <summary>
        /// Handles a command selection. A null argument is ignored. Otherwise the command is looked
        /// up by id, and if it is found, every field of the panel is filled from it.
        /// </summary>
        private void SubSelectCommand(SelectExternalCommandEventArg arg)
        {
            if (arg != null)
            {
                // Resets the panel to its empty state, including Par_value and the empty border.
                // The lookup below still runs with the argument's id, and its result replaces the
                // fresh CommandInfo.
                if (arg.IsNull)
                {
                    StockName = "";
                    CodeText = "";
                    CommandDir = 0;
                    StringCommDir = "";
                    CommDir = "";
                    Amt = 0;
                    Price = 0;
                    Volume = 0;
                    StockUnit = "股";
                    CommandInfo = new StockCommandInfoModel();
                    FocusedVolume = false;
                    BackgroundBrush = LDStyle.EmptyBorderStock;
                    PriceUnit = "元";
                    CanInPutAve = false;
                    AmtEnable = true;
                    Par_value = 0;
                }
                // Returns the stored command model for this id; when it is null, the fields keep
                // their previous or reset values.
                CommandInfo = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo(arg.Command_id);
                if (CommandInfo != null)
                {
                    StockName = CommandInfo.StockName;
                    CodeText = CommandInfo.StockCode;
                    CommandDir = CommandInfo.Command_dir;
                    // Groups the direction codes into a side: 1, 3 and 21 are buy, 2, 4 and 22 are
                    // sell, and any other code is goal.
                    if (CommandDir == 1 || CommandDir == 3 || CommandDir == 21)
                    {
                        CommDir = "buy";
                    }
                    else if (CommandDir == 2 || CommandDir == 4 || CommandDir == 22)
                    {
                        CommDir = "sell";
                    }
                    else
                    {
                        CommDir = "goal";
                    }
                    // These three defaults are restored before the switch, so a direction that
                    // does not set them does not inherit values from the previously loaded
                    // command.
                    CanInPutAve = false;
                    PriceUnit = "元";
                    AmtEnable = true;
                    // Directions 3 and 4 take the par value, show price as a percentage and
                    // disable the amount field, because Amt is derived from volume. Directions 21
                    // and 22 set only the label and keep the defaults above.
                    switch (CommandDir)
                    {
                        case 1:
                            StringCommDir = "买入";
                            CanInPutAve = true;
                            break;
                        case 2:
                            StringCommDir = "卖出";
                            CanInPutAve = true;
                            break;
                        case 3:
                            StringCommDir = "融资回购";
                            Par_value = CommandInfo.Par_value;
                            PriceUnit = "%";
                            CanInPutAve = true;
                            AmtEnable = false;
                            break;
                        case 4:
                            StringCommDir = "融券回购";
                            Par_value = CommandInfo.Par_value;
                            PriceUnit = "%";
                            AmtEnable = false;
                            CanInPutAve = true;
                            break;
                        case 21:
                            StringCommDir = "质押提交";
                            break;
                        case 22:
                            StringCommDir = "质押转回";
                            break;
                        default:
                            StringCommDir = "指令方向";
                            break;
                    }
                    // Goal directions fall into the else branch, so they share the sell styles.
                    if (CommDir == "buy")
                    {
                        BackgroundBrush = LDStyle.BuyBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                    }
                    else
                    {
                        BackgroundBrush = LDStyle.SellBorderStock;
                        ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                    }
                    IsSelectBuy = true;
                    StockUnit = arg.Qty_Unit;
                    // Amt and Price are cleared before Volume is set. That way the Volume setter
                    // does not derive a price from a stale amount, and for directions 3 and 4 it
                    // computes Amt from the par value already loaded above.
                    Amt = 0;
                    Price = 0;
                    Volume = CommandInfo.Command_qty;
                    FocusedVolume = true;
                    // Moves focus to the quantity input after loading; every field is already
                    // filled at this point.
                    ControlFocusEvent("txtCommandRam");
                }
            }
        }

        ICommand oKCommand;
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
        /// Sends the execution entry for the loaded command. Without a command it shows an alert
        /// and returns. Otherwise it copies the command's account, exchange, code and direction,
        /// together with the amount, quantity and price entered in the panel, into the request.
        /// </summary>
        private void DoOKCommand()
        {
            if (CommandInfo == null)
            {
                Alert("请选择指令后再操作");
                return;
            }
            var dataCenter = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_5_52DTO req = new ReqFunctdsecuL_5_52DTO(dataCenter.CommonDTO);
            // The menu number is looked up from the request's function code, so the function code
            // must already be set by the request constructor.
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
            req.comm_id = CommandInfo.Command_id;
            req.asset_acco_no = CommandInfo.AssetAccoNo;
            req.exch_group_no = CommandInfo.Exch_group_No;
            req.stock_acco = CommandInfo.StockAccount;
            req.stock_code = CommandInfo.StockCode;
            req.exch_no = CommandInfo.Exchange_no;
            req.order_dir = CommandInfo.Command_dir;
            // These casts do not fail because the Amt and Volume setters replace null with 0.
            req.strike_amt = (double)this.Amt;
            req.strike_qty = (double)this.Volume;
            req.strike_price = (double)this.Price;
            // The completion flag is 2 when all-deal is checked and 1 otherwise.
            req.comm_comple_flag = this.IsAllDeal ? 2 : 1;
            string error = "";
            // The result arrives later through OnReceviedDealCallBack; the error text filled here
            // is not read.
            dataCenter.TradeLogic.AsyncSend(req, out error, OnReceviedDealCallBack, 5000);
        }
        /// <summary>
        /// Handles the reply to the execution entry, which may run off the UI thread, so each alert
        /// is marshalled through the Dispatcher.
        /// </summary>
        private void OnReceviedDealCallBack(ReqBaseDTO arg1, LDFastMessageAdapter arg2)
        {
            // Detaches this handler from the request's callback event, so the request does not
            // invoke it again.
            arg1.OnReceviedCallBack -= OnReceviedDealCallBack;
            if (arg1.IsSuccess)
            {
                TrdSecuRpt.GetFunctdsecuL_5_52Models(arg1, arg2);
                // After a successful entry, the command and its execution records are queried
                // again by id so the data center reflects the new execution.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockExternalCommandInfo(CommandInfo.Command_id);
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryExternalExecution(CommandInfo.Command_id);
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("成交录入成功");
                }), "OnReceviedDealCallBack", 495);
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert(arg1.ErrorInfo);
                }), "OnReceviedDealCallBack", 502);
            }
        }
        /// <summary>
        /// Unsubscribes the handler registered in the constructor before the base cleanup, so a
        /// released panel stops receiving command selections.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<SelectExternalCommandEventArg>>().Unsubscribe(SubSelectCommand);
            base.UnInit();
        }
    }
}
