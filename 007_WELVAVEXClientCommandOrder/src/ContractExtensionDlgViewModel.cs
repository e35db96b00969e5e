/*
 * Runs the extension dialog for one futures position: it closes the held contract and opens the
 * same side in a contract the user picks. Quotes arrive through the IQuotaCallBack implementation
 * and keep repricing both legs from the chosen price type plus a user offset. Confirming sends the
 * closing order first. The opening order is sent only from the closing order's success callback,
 * and both orders share one order batch number. The position given to the constructor is kept and
 * read again whenever an order is built, and UnInit removes the quote subscription.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// The instance is also the quote callback registered with QuotationDataCenter, so it receives
    /// quotes until UnInit removes it.
    /// </summary>
    public class ContractExtensionDlgViewModel : LDWindowViewModel, IQuotaCallBack
    {
        /// <summary>
        /// Starts as an empty instance, but the constructor replaces it with the contract matching
        /// the position's instrument and exchange, so it is null when nothing matches.
        /// </summary>
        private ContractCodeInfo _SelectedCloseContractCode = new ContractCodeInfo();
        public ContractCodeInfo SelectedCloseContractCode
        {
            get
            {
                return _SelectedCloseContractCode;
            }
            set
            {
                SetProperty<ContractCodeInfo>(ref _SelectedCloseContractCode, value);
            }
        }

        private string _CloseCodeText;
        /// <summary>
        /// 平仓合约内容
        /// </summary>
        public string CloseCodeText
        {
            get
            {
                return _CloseCodeText;
            }
            set
            {
                SetProperty<string>(ref _CloseCodeText, value);
            }
        }

        private string _CloseDirection;
        /// <summary>
        /// 平仓持仓方向
        /// </summary>
        public string CloseDirection
        {
            get
            {
                return _CloseDirection;
            }
            set
            {
                SetProperty<string>(ref _CloseDirection, value);
            }
        }

        private ObservableCollection<ContractPriceType> _ClosePriceList = new ObservableCollection<ContractPriceType>();
        /// <summary>
        /// 平仓下单价类型列表
        /// </summary>
        public ObservableCollection<ContractPriceType> ClosePriceList
        {
            get { return _ClosePriceList; }
            set
            {
                SetProperty<ObservableCollection<ContractPriceType>>(ref _ClosePriceList, value);
            }
        }

        private ContractPriceType _SelectedClosePrice;
        /// <summary>
        /// 选中的平仓下单价类型
        /// </summary>
        public ContractPriceType SelectedClosePrice
        {
            get
            {
                return _SelectedClosePrice;
            }
            set
            {
                SetProperty<ContractPriceType>(ref _SelectedClosePrice, value);
            }
        }

        /// <summary>
        /// Filled by GetHedgeTypeFlagList; the selected item's PriceTypeNo is sent as the closing
        /// order's hedge_type.
        /// </summary>
        private ObservableCollection<ContractPriceType> _CloseHedgeTypeFlagList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> CloseHedgeTypeFlagList
        {
            get
            {
                return _CloseHedgeTypeFlagList;
            }
            set
            {
                if (_CloseHedgeTypeFlagList != value)
                {
                    SetProperty<ObservableCollection<ContractPriceType>>(ref _CloseHedgeTypeFlagList, value);
                }
            }
        }

        private ContractPriceType _SelectedCloseHedgeTypeFlag;
        public ContractPriceType SelectedCloseHedgeTypeFlag
        {
            get
            {
                return _SelectedCloseHedgeTypeFlag;
            }
            set
            {
                if (_SelectedCloseHedgeTypeFlag != value)
                {
                    SetProperty<ContractPriceType>(ref _SelectedCloseHedgeTypeFlag, value);
                }
            }
        }

        /// <summary>
        /// Added to the quoted price on each matching quote; a new offset only shows in ClosePrice
        /// after the next quote for the closing contract arrives, since nothing else recomputes it.
        /// </summary>
        private double _ClosePriceMigration;
        /// <summary>
        /// 平仓下单价偏移价
        /// </summary>
        public double ClosePriceMigration
        {
            get
            {
                return _ClosePriceMigration;
            }
            set
            {
                SetProperty<double>(ref _ClosePriceMigration, value);
            }
        }

        /// <summary>
        /// Overwritten on every matching quote, so a value typed by the user lasts only until the
        /// next quote; DoOK sends whatever value it holds at that moment.
        /// </summary>
        private double _ClosePrice;
        /// <summary>
        /// 平仓下单价
        /// </summary>
        public double ClosePrice
        {
            get
            {
                return _ClosePrice;
            }
            set
            {
                SetProperty<double>(ref _ClosePrice, value);
            }
        }

        private ContractCodeInfo _SelectedOpenContractCode;
        public ContractCodeInfo SelectedOpenContractCode
        {
            get { return _SelectedOpenContractCode; }
            // A non-null contract shows the clear button and resubscribes quotes for both the
            // closing and the new contract; null only hides the button and leaves the subscription
            // as it is.
            set
            {
                SetProperty<ContractCodeInfo>(ref _SelectedOpenContractCode, value);
                if (value != null)
                {
                    CrossButtonVisibility = Visibility.Visible;

                    List<SubQuotationCode> subCode = new List<SubQuotationCode>();
                    // The closing contract is listed together with the new one, so the request
                    // covers both legs.
                    subCode.Add(new SubQuotationCode() { Code = this.SelectedCloseContractCode.Contract_code, ExchangeNo = this.SelectedCloseContractCode.Exchange_no, StockCodeNo = this.SelectedCloseContractCode.Contrc_code_no });
                    subCode.Add(new SubQuotationCode() { Code = this.SelectedOpenContractCode.Contract_code, ExchangeNo = this.SelectedOpenContractCode.Exchange_no, StockCodeNo = this.SelectedOpenContractCode.Contrc_code_no });
                    QuotationDataCenter.Instance.ResetSubQuotation(subCode, this);
                }
                else
                {
                    CrossButtonVisibility = Visibility.Hidden;
                }
            }
        }

        public DelegateCommand<object> ClearSelectionCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The null assignment goes through the setter, which hides the clear button; until a
        /// contract is chosen again DoOK refuses to send.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            SelectedOpenContractCode = null;
            OpenCodeText = "";
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the button keeps its layout space while invisible.
        /// </summary>
        private Visibility crossButtonVisibility;
        /// <summary>
        /// 关闭按钮显隐
        /// </summary>
        public Visibility CrossButtonVisibility
        {
            get
            {
                return crossButtonVisibility;
            }
            set
            {
                SetProperty<Visibility>(ref crossButtonVisibility, value);
            }
        }

        private string _OpenCodeText;
        /// <summary>
        /// 开仓合约内容
        /// </summary>
        public string OpenCodeText
        {
            get
            {
                return _OpenCodeText;
            }
            set
            {
                SetProperty<string>(ref _OpenCodeText, value);
            }
        }

        private string _OpenDirection;
        /// <summary>
        /// 开仓持仓方向
        /// </summary>
        public string OpenDirection
        {
            get
            {
                return _OpenDirection;
            }
            set
            {
                SetProperty<string>(ref _OpenDirection, value);
            }
        }

        private ObservableCollection<ContractPriceType> _OpenPriceList = new ObservableCollection<ContractPriceType>();
        /// <summary>
        /// 开仓下单价类型列表
        /// </summary>
        public ObservableCollection<ContractPriceType> OpenPriceList
        {
            get { return _OpenPriceList; }
            set
            {
                SetProperty<ObservableCollection<ContractPriceType>>(ref _OpenPriceList, value);
            }
        }

        private ContractPriceType _SelectedOpenPrice;
        /// <summary>
        /// 选中的开仓下单价类型
        /// </summary>
        public ContractPriceType SelectedOpenPrice
        {
            get
            {
                return _SelectedOpenPrice;
            }
            set
            {
                SetProperty<ContractPriceType>(ref _SelectedOpenPrice, value);
            }
        }

        private ObservableCollection<ContractPriceType> _OpenHedgeTypeFlagList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> OpenHedgeTypeFlagList
        {
            get
            {
                return _OpenHedgeTypeFlagList;
            }
            set
            {
                if (_OpenHedgeTypeFlagList != value)
                {
                    SetProperty<ObservableCollection<ContractPriceType>>(ref _OpenHedgeTypeFlagList, value);
                }
            }
        }

        private ContractPriceType _SelectedOpenHedgeTypeFlag;
        public ContractPriceType SelectedOpenHedgeTypeFlag
        {
            get
            {
                return _SelectedOpenHedgeTypeFlag;
            }
            set
            {
                if (_SelectedOpenHedgeTypeFlag != value)
                {
                    SetProperty<ContractPriceType>(ref _SelectedOpenHedgeTypeFlag, value);
                }
            }
        }

        private double _OpenPriceMigration;
        /// <summary>
        /// 开仓下单价偏移价
        /// </summary>
        public double OpenPriceMigration
        {
            get
            {
                return _OpenPriceMigration;
            }
            set
            {
                SetProperty<double>(ref _OpenPriceMigration, value);
            }
        }

        private double _OpenPrice;
        /// <summary>
        /// 开仓下单价
        /// </summary>
        public double OpenPrice
        {
            get
            {
                return _OpenPrice;
            }
            set
            {
                SetProperty<double>(ref _OpenPrice, value);
            }
        }

        /// <summary>
        /// Quantity for the opening order only; the closing order always uses the position's
        /// CanCloseVolume, so the two legs can differ in size.
        /// </summary>
        private double _ExtensionNum;
        /// <summary>
        /// 展期数量
        /// </summary>
        public double ExtensionNum
        {
            get { return _ExtensionNum; }
            set
            {
                SetProperty<double>(ref _ExtensionNum, value);
            }
        }

        /// <summary>
        /// Supplies the exchange group, account, exchange, code and direction used in both orders,
        /// read each time an order is built.
        /// </summary>
        private WELVAVEX.Client.TradingInfo.PositionInfo FutuPosi;

        /// <summary>
        /// Order matters: the closing contract is resolved first because the subscription at the
        /// end reads its codes, and each list is filled before its default selection is taken from
        /// it.
        /// </summary>
        public ContractExtensionDlgViewModel(PositionInfo futuposi)
        {
            this.FutuPosi = futuposi;
            SelectedCloseContractCode = ContractCodeCenter.ContractCodeInfos.FirstOrDefault(p => p.Contract_code == futuposi.InstrumentId && p.Exchange_no == futuposi.Exchange_no);
             //平仓
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);

            CrossButtonVisibility = Visibility.Hidden;//关闭按钮隐藏

            this.GetHedgeTypeFlagList();
            // PosiDirection 1 is closed by selling and reopened by buying; any other value takes
            // the opposite pair, so the new contract is held on the same side.
            CloseDirection = futuposi.PosiDirection == 1 ? "卖出平仓" : "买入平仓";   //平仓持仓方向    
            OpenDirection = futuposi.PosiDirection == 1 ? "买入开仓" : "卖出开仓";   //开仓持仓方向

            // Type numbers 1, 2 and 3 are the cases OnQuotationRecevied switches on; any other
            // number would leave the price unchanged.
            ClosePriceList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "最新价" });//平仓下单价类型列表
            ClosePriceList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "买价" });
            ClosePriceList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "卖价" });
            SelectedClosePrice = this.ClosePriceList.FirstOrDefault(o => o.PriceTypeNo == 1);//选中的平仓下单价类型

            //开仓
            OpenPriceList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "最新价" });//开仓下单价类型列表
            OpenPriceList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "买价" });
            OpenPriceList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "卖价" });
            SelectedOpenPrice = this.OpenPriceList.FirstOrDefault(o => o.PriceTypeNo == 1);//选中的开仓下单价类型

            // Only the closing contract is subscribed here; the new contract is added once it is
            // selected.
            List<SubQuotationCode> subCodes = new List<SubQuotationCode>();
            subCodes.Add(new SubQuotationCode() { Code = this.SelectedCloseContractCode.Contract_code, ExchangeNo = this.SelectedCloseContractCode.Exchange_no, StockCodeNo = this.SelectedCloseContractCode.Contrc_code_no });
            QuotationDataCenter.Instance.SubQuotation(subCodes, this);
        }
        /// <summary>
        /// 反初始化
        /// </summary>
        public override void UnInit()
        {
            // Detaches this instance from the quote feed so no further quotes update the dialog's
            // prices.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }

        /// <summary>
        /// Each leg gets its own list of separate but identical items, so choosing a flag for one
        /// leg does not move the other; both default to the first item, number 1.
        /// </summary>
        private void GetHedgeTypeFlagList()
        {
            CloseHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "投机" });
            CloseHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "套保" });
            CloseHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "套利" });
            SelectedCloseHedgeTypeFlag = CloseHedgeTypeFlagList.FirstOrDefault();

            OpenHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "投机" });
            OpenHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "套保" });
            OpenHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "套利" });
            SelectedOpenHedgeTypeFlag = OpenHedgeTypeFlagList.FirstOrDefault();
        }

        private ICommand _OKCommand;
        /// <summary>
        /// 确定下单指令
        /// </summary>

        public ICommand OKCommand
        {
            get
            {
                if (_OKCommand == null)
                {
                    _OKCommand = new DelegateCommand(DoOK);
                }
                return _OKCommand;
            }
        }
        /// <summary>
        /// Set in DoOK and read by both callbacks, so the opening order and both result messages
        /// carry the closing order's batch number.
        /// </summary>
        private int OrderBatchNo;
        /// <summary>
        /// Sends only the closing leg; the opening leg is sent from Order_OnReceviedCallBack after
        /// the close succeeds, so a failed close never opens a position.
        /// </summary>
        private void DoOK()
        {
            if (this.SelectedOpenContractCode == null)
            {
                Alert("请输入展期合约");
                return;
            }
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            this.OrderBatchNo = 0;
            this.OrderBatchNo = operatorInfo.GetOrderBatchNo();
            // A batch number of zero is treated as a failed fetch, and nothing is sent.
            if (this.OrderBatchNo == 0)
            {
                Alert("获取订单批号失败");
                return;
            }

            var req = new ReqFunctdfutuL_4_11DTO(operatorInfo.CommonDTO);
            req.exch_group_no = FutuPosi.Exch_group_No;		//交易组号	M
            req.asset_acco_no = FutuPosi.AssetAccoNo;		//资产账户编号	M
            req.exch_no = FutuPosi.Exchange_no;	   		//交易所代码	M
            req.contrc_code = FutuPosi.InstrumentId;			//交易代码	M
            // Opposite side to the position: PosiDirection 1 gives order_dir 2 (sell), anything
            // else gives 1 (buy).
            req.order_dir = FutuPosi.PosiDirection == 1 ? 2 : 1;//交易方向	M	买 1卖 2
            req.contrc_dir = 2;			//合约方向	M	开仓 1	平仓 2
            req.hedge_type = SelectedCloseHedgeTypeFlag.PriceTypeNo;      // 投机套保标志	M	投机1 套保2 套利3
            // The whole closable volume is closed, whatever ExtensionNum holds.
            req.order_qty = this.FutuPosi.CanCloseVolume;			//交易量	M
            req.order_price = this.ClosePrice;		//交易价格	M
            req.order_batch_no = this.OrderBatchNo;		//订单批号	O
            string error = null;
            // The reply goes to Order_OnReceviedCallBack, which chains the opening order.
            operatorInfo.TradeLogic.AsyncSend(req, out error, Order_OnReceviedCallBack, 5000);
        }


        /// <summary>
        /// On success, builds the opening leg from the dialog's selections and prices as they are
        /// when the reply arrives, not as they were when DoOK ran; on failure, only logs the error
        /// and sends no opening order.
        /// </summary>
        private void Order_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {

            if (req.IsSuccess)
            {
                #region 开仓
                var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
                var reqII = new ReqFunctdfutuL_4_11DTO(operatorInfo.CommonDTO);
                reqII.exch_group_no = FutuPosi.Exch_group_No;		//交易组号	M
                reqII.asset_acco_no = FutuPosi.AssetAccoNo;		//资产账户编号	M
                reqII.exch_no = SelectedOpenContractCode.Exchange_no;	   		//交易所代码	M
                reqII.contrc_code = SelectedOpenContractCode.Contract_code;			//交易代码	M
                // Same side as the held position: PosiDirection 1 opens with order_dir 1 (buy),
                // anything else with 2 (sell).
                reqII.order_dir = FutuPosi.PosiDirection == 1 ? 1 : 2;//交易方向	M	买 1卖 2
                reqII.contrc_dir = 1;			//合约方向	M	开仓 1	平仓 2
                reqII.hedge_type = SelectedOpenHedgeTypeFlag.PriceTypeNo;      // 投机套保标志	M	投机1 套保2 套利3
                reqII.order_qty = this.ExtensionNum;		//交易量	M
                reqII.order_price = this.OpenPrice;		//交易价格	M
                // Reuses the closing order's batch number, so both legs fall in one batch.
                reqII.order_batch_no = this.OrderBatchNo;		//订单批号	O
                string error = null;
                operatorInfo.TradeLogic.AsyncSend(reqII, out error, Order_OnReceviedCallBackII, 5000);
                #endregion
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            }
        }
        /// <summary>
        /// Success is shown through Dispatcher.Invoke so the alert runs on this view model's
        /// dispatcher; failure is logged with the batch number and states that the close was
        /// already placed, which is always true here because this callback only follows a
        /// successful close.
        /// </summary>
        private void Order_OnReceviedCallBackII(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {

            if (req.IsSuccess)
            {
                
                Dispatcher.Invoke(() => { this.AlertSucceed(string.Format("订单下达成功，订单批号为{0}", this.OrderBatchNo), 13); }, "Order_OnReceviedCallBackII", 494);
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(string.Format("平仓订单已下达，订单批号为{0}。开仓订单下达失败，失败原因：{1}", this.OrderBatchNo, req.ErrorInfo));
            }
        }
        #region IQuotaCallBack 成员

        /// <summary>
        /// Each quote is matched to a leg by code and exchange, and one quote updates both legs if
        /// both point to the same contract. Type 1 takes LastPrice, 2 AskPrice1 and 3 BidPrice1,
        /// and the leg's offset is added; for example, LastPrice 3500 with an offset of 2 gives
        /// 3502.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (SelectedCloseContractCode != null && obj != null && obj.Code == SelectedCloseContractCode.Contract_code && obj.ExchangeNo == SelectedCloseContractCode.Exchange_no)
            {
                switch (this.SelectedClosePrice.PriceTypeNo)
                {
                    case 1:
                        this.ClosePrice = obj.futuData.LastPrice + this.ClosePriceMigration;
                        break;
                    case 2:
                        this.ClosePrice = obj.futuData.AskPrice1 + this.ClosePriceMigration;
                        break;
                    case 3:
                        this.ClosePrice = obj.futuData.BidPrice1 + this.ClosePriceMigration;
                        break;
                }
            }
            if (SelectedOpenContractCode != null && obj != null && obj.Code == SelectedOpenContractCode.Contract_code && obj.ExchangeNo == SelectedOpenContractCode.Exchange_no)
            {
                switch (this.SelectedOpenPrice.PriceTypeNo)
                {

                    case 1:
                        this.OpenPrice = obj.futuData.LastPrice + this.OpenPriceMigration;
                        break;
                    case 2:
                        this.OpenPrice = obj.futuData.AskPrice1 + this.OpenPriceMigration;
                        break;
                    case 3:
                        this.OpenPrice = obj.futuData.BidPrice1 + this.OpenPriceMigration;
                        break;
                }
            }
        }
        #endregion
    }
}
