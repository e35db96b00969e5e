/*
 * Drives a dialog that rolls a held futures position into a later contract by closing the held
 * contract and then opening the same quantity on a contract the user picks. The constructor finds
 * the held contract, builds the list of later contracts of the same type, fills the price-type and
 * hedge-type choices and subscribes to quotes for the held contract. Each incoming quote
 * recomputes ClosePrice or OpenPrice from the chosen price type, a percentage offset and the day's
 * price limits. Confirming sends the close order first, and only that request's success callback
 * sends the open order. The second callback reports both batch numbers and closes the dialog, and
 * UnInit drops the quote subscription.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.Utils;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// Implements IQuotaCallBack so QuotationDataCenter can deliver quotes to OnQuotationRecevied;
    /// this instance is passed as the callback in every subscription call in the class.
    /// </summary>
    public class ContractExtensionDlgViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region 构造函数
        /// <summary>
        /// The position's InstrumentId and Exchange_no pick the contract to close, and its
        /// PosiDirection fixes the direction of both orders.
        /// </summary>
        public ContractExtensionDlgViewModel(PositionInfo futuposi)
        {
            FutuPosi = futuposi;

           
            // The held contract is matched by both code and exchange number and the first match
            // wins; a miss leaves the property null, so the candidate list below is never built.
            SelectedCloseContractCode = ContractCodeCenter.ContractCodeInfos.Where(p => (p.Contract_code == futuposi.InstrumentId && p.Exchange_no == futuposi.Exchange_no)).FirstOrDefault();
            if (SelectedCloseContractCode != null)
            {
                int num = 0;
                // A candidate needs an exchange number of 100 or less, the same contract type, and
                // a code tail after the first two characters that is a whole number greater than
                // the held one's. Holding XY2403, XY2406 passes because 2406 > 2403 and XY2401
                // fails; a tail that is not a number fails TryParse, and the && stops Parse from
                // running on it.
                ContractCodeInfoList = new ObservableCollection<ContractCodeInfo>((ContractCodeCenter.ContractCodeInfos.Where(p =>
                       p.Exchange_no <= 100
                       && p.Contrc_type == SelectedCloseContractCode.Contrc_type
                       &&
                       (Int32.TryParse(p.Contract_code.Substring(2), out num) && Int32.Parse(p.Contract_code.Substring(2)) > Int32.Parse(SelectedCloseContractCode.Contract_code.Substring(2))))).ToList());
            }

            // 注册命令
            this.ClearSelectionCommand
                = new DelegateCommand<object>(this.OnClearSelectionCommandExecuted);
            // The clear button stays hidden until an open contract is chosen; the
            // SelectedOpenContractCode setter toggles it from then on.
            CrossButtonVisibility = System.Windows.Visibility.Hidden;
            // Fills both hedge-type lists and preselects their first entry, so DoOK and the
            // open-order callback find a selected hedge type.
            GetHedgeTypeFlagList();
            // A position direction of 1 is shown as sell-to-close and buy-to-open, and any other
            // value gets the opposite pair, matching the order_dir values in DoOK and the
            // open-order callback.
            CloseDirection = futuposi.PosiDirection == 1 ? "卖出平仓" : "买入平仓";
            OpenDirection = futuposi.PosiDirection == 1 ? "买入开仓" : "卖出开仓";
            // Price-type numbers 1, 2 and 3 select the last, bid and ask price in
            // OnQuotationRecevied; the last price is preselected.
            ClosePriceList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "最新价" });
            ClosePriceList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "买价" });
            ClosePriceList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "卖价" });
            SelectedClosePrice = ClosePriceList.Where(o => o.PriceTypeNo == 1).FirstOrDefault();

            // The open leg has its own list and selection with the same three numbers, so the two
            // legs can be priced independently.
            OpenPriceList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "最新价" });
            OpenPriceList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "买价" });
            OpenPriceList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "卖价" });
            SelectedOpenPrice = OpenPriceList.Where(o => o.PriceTypeNo == 1).FirstOrDefault();

            // Only the held contract is subscribed at first; choosing an open contract later
            // requests quotes for both legs.
            List<SubQuotationCode> subList = new List<SubQuotationCode>();
            subList.Add(new SubQuotationCode { Code = SelectedCloseContractCode.Contract_code, ExchangeNo = SelectedCloseContractCode.Exchange_no, StockCodeNo = SelectedCloseContractCode.Contrc_code_no });
            QuotationDataCenter.Instance.SubQuotation(subList, this);
        }
        #endregion

        #region [属性]
        ///平仓相关属性

        /// <summary>
        /// 选中合约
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
                this.SetProperty(ref this._SelectedCloseContractCode, value, "SelectedCloseContractCode");
            }
        }
        /// <summary>
        /// 平仓已选合约名称
        /// </summary>
        private string _CloseCodeText;
        public string CloseCodeText
        {
            get
            {
                return _CloseCodeText;
            }
            set
            {
                this.SetProperty(ref _CloseCodeText, value, "CloseCodeText");
            }
        }
        /// <summary>
        /// 平仓方向
        /// </summary>
        private string _CloseDirection;
        public string CloseDirection
        {
            get
            {
                return _CloseDirection;
            }
            set
            {
                this.SetProperty(ref _CloseDirection, value, "CloseDirection");
            }
        }
        /// <summary>
        /// 平仓价格集合
        /// </summary>
        private ObservableCollection<ContractPriceType> _ClosePriceList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> ClosePriceList
        {
            get
            {
                return _ClosePriceList;
            }
            set
            {
                this.SetProperty(ref _ClosePriceList, value, "ClosePriceList");
            }
        }

        /// <summary>
        /// 选中的平仓价格类型
        /// </summary>
        private ContractPriceType _SelectedClosePrice;
        public ContractPriceType SelectedClosePrice
        {
            get
            {
                return _SelectedClosePrice;
            }
            set
            {
                this.SetProperty(ref _SelectedClosePrice, value, "SelectedClosePrice");
            }
        }

        /// <summary>
        /// 平仓投保标识集合
        /// </summary>
        private ObservableCollection<ContractPriceType> _CloseHedgeTypeFlagList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> CloseHedgeTypeFlagList
        {
            get { return _CloseHedgeTypeFlagList; }
            set
            {
                // The reference check skips SetProperty, and so its change notice, when the same
                // list is assigned again.
                if (_CloseHedgeTypeFlagList != value)
                {
                    this.SetProperty(ref _CloseHedgeTypeFlagList, value, "CloseHedgeTypeFlagList");
                }
            }
        }
        /// <summary>
        /// 选中的平仓投保标识
        /// </summary>
        private ContractPriceType _SelectedCloseHedgeTypeFlag;
        /// <summary>
        /// The PriceTypeNo of this choice is sent as hedge_type in the close order.
        /// </summary>
        public ContractPriceType SelectedCloseHedgeTypeFlag
        {
            get { return _SelectedCloseHedgeTypeFlag; }
            set
            {
                if (_SelectedCloseHedgeTypeFlag != value)
                {
                    this.SetProperty(ref _SelectedCloseHedgeTypeFlag, value, "SelectedCloseHedgeTypeFlag");

                }
            }
        }
        /// <summary>
        /// 平仓价格偏移量
        /// </summary>
        private double _ClosePriceMigration;
        /// <summary>
        /// Changing the offset does not recompute ClosePrice here; the new value takes effect at
        /// the next quote for the held contract.
        /// </summary>
        public double ClosePriceMigration
        {
            get
            {
                return _ClosePriceMigration;
            }
            set
            {
                this.SetProperty(ref _ClosePriceMigration, value, "ClosePriceMigration");
            }
        }
        /// <summary>
        /// 平仓价格
        /// </summary>
        private double _ClosePrice;
        /// <summary>
        /// Any value assigned here is overwritten by the next matching quote, and DoOK sends
        /// whatever value it holds at that moment.
        /// </summary>
        public double ClosePrice
        {
            get
            {
                return _ClosePrice;
            }
            set
            {
                this.SetProperty(ref _ClosePrice, value, "ClosePrice");
            }
        }
        /// <summary>
        /// 合约代码集合
        /// </summary>
        private ObservableCollection<ContractCodeInfo> _ContractCodeInfoList;
        /// <summary>
        /// Stays null when the constructor cannot find the held contract.
        /// </summary>
        public ObservableCollection<ContractCodeInfo> ContractCodeInfoList
        {
            get
            {
                return _ContractCodeInfoList;
            }
            set
            {
                this.SetProperty(ref _ContractCodeInfoList, value, "ContractCodeInfoList");
            }
        }
        /// <summary>
        /// 选中开仓合约
        /// </summary>
        private ContractCodeInfo _SelectedOpenContractCode;
        /// <summary>
        /// The later contract to open; DoOK refuses to send anything while it is null.
        /// </summary>
        public ContractCodeInfo SelectedOpenContractCode
        {
            get
            {
                return _SelectedOpenContractCode;
            }
            set
            {
                this.SetProperty(ref _SelectedOpenContractCode, value, "SelectedOpenContractCode");
                // A chosen contract shows the clear button and requests quotes for both legs in
                // one list; null, as set by ClearSelectionCommand, only hides the button and
                // leaves the subscription as it was.
                if (value != null)
                {
                    CrossButtonVisibility = System.Windows.Visibility.Visible;
                    List<SubQuotationCode> subList = new List<SubQuotationCode>();

                    subList.Add(new SubQuotationCode { Code = this.SelectedCloseContractCode.Contract_code, ExchangeNo = this.SelectedCloseContractCode.Exchange_no, StockCodeNo = this.SelectedCloseContractCode.Contrc_code_no });
                    subList.Add(new SubQuotationCode { Code = this.SelectedOpenContractCode.Contract_code, ExchangeNo = this.SelectedOpenContractCode.Exchange_no, StockCodeNo = this.SelectedOpenContractCode.Contrc_code_no });
                    QuotationDataCenter.Instance.ResetSubQuotation(subList, this);
                }
                else
                {
                    CrossButtonVisibility = System.Windows.Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// 清空自定义下拉控件命令
        /// </summary>
        public DelegateCommand<object> ClearSelectionCommand { get; private set; }
        /// <summary>
        /// Empties both the selection and the typed text; going through the property setter also
        /// hides the clear button.
        /// </summary>
        private void OnClearSelectionCommandExecuted(object obj)
        {
            this.SelectedOpenContractCode = null;
            this.OpenCodeText = "";
        }

        /// <summary>
        /// 清空自定义下拉框的可见性
        /// </summary>
        private System.Windows.Visibility crossButtonVisibility;
        public System.Windows.Visibility CrossButtonVisibility
        {
            get
            {
                return crossButtonVisibility;
            }
            set
            {
                this.SetProperty(ref this.crossButtonVisibility, value, "CrossButtonVisibility");
            }
        }

        /// <summary>
        /// 开仓已选合约名称
        /// </summary>
        private string _OpenCodeText;
        /// <summary>
        /// Cleared together with the selection by ClearSelectionCommand.
        /// </summary>
        public string OpenCodeText
        {
            get
            {
                return _OpenCodeText;
            }
            set
            {
                this.SetProperty(ref _OpenCodeText, value, "OpenCodeText");
            }
        }
        /// <summary>
        /// 开仓方向
        /// </summary>
        private string _OpenDirection;
        public string OpenDirection
        {
            get
            {
                return _OpenDirection;
            }
            set
            {
                this.SetProperty(ref _OpenDirection, value, "OpenDirection");
            }
        }
        /// <summary>
        /// 开仓价格集合
        /// </summary>
        private ObservableCollection<ContractPriceType> _OpenPriceList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> OpenPriceList
        {
            get
            {
                return _OpenPriceList;
            }
            set
            {
                this.SetProperty(ref _OpenPriceList, value, "OpenPriceList");
            }
        }

        /// <summary>
        /// 选中的开仓价格类型
        /// </summary>
        private ContractPriceType _SelectedOpenPrice;
        public ContractPriceType SelectedOpenPrice
        {
            get
            {
                return _SelectedOpenPrice;
            }
            set
            {
                this.SetProperty(ref _SelectedOpenPrice, value, "SelectedOpenPrice");
            }
        }

        /// <summary>
        /// 开仓投保标识集合
        /// </summary>
        private ObservableCollection<ContractPriceType> _OpenHedgeTypeFlagList = new ObservableCollection<ContractPriceType>();
        public ObservableCollection<ContractPriceType> OpenHedgeTypeFlagList
        {
            get { return _OpenHedgeTypeFlagList; }
            set
            {
                if (_OpenHedgeTypeFlagList != value)
                {
                    this.SetProperty(ref _OpenHedgeTypeFlagList, value, "OpenHedgeTypeFlagList");
                }
            }
        }
        /// <summary>
        /// 选中的开仓投保标识
        /// </summary>
        private ContractPriceType _SelectedOpenHedgeTypeFlag;
        public ContractPriceType SelectedOpenHedgeTypeFlag
        {
            get { return _SelectedOpenHedgeTypeFlag; }
            set
            {
                if (_SelectedOpenHedgeTypeFlag != value)
                {
                    this.SetProperty(ref _SelectedOpenHedgeTypeFlag, value, "SelectedOpenHedgeTypeFlag");

                }
            }
        }
        /// <summary>
        /// 开仓价格偏移量
        /// </summary>
        private double _OpenPriceMigration;
        public double OpenPriceMigration
        {
            get
            {
                return _OpenPriceMigration;
            }
            set
            {
                this.SetProperty(ref _OpenPriceMigration, value, "OpenPriceMigration");
            }
        }
        /// <summary>
        /// 开仓价格
        /// </summary>
        private double _OpenPrice;
        public double OpenPrice
        {
            get
            {
                return _OpenPrice;
            }
            set
            {
                this.SetProperty(ref _OpenPrice, value, "OpenPrice");
            }
        }
        /// <summary>
        /// 展期数量
        /// </summary>
        private double _ExtensionNum;
        /// <summary>
        /// Quantity sent in both the close and the open order; DoOK rejects only a value of exactly
        /// zero.
        /// </summary>
        public double ExtensionNum
        {
            get
            {
                return _ExtensionNum;
            }
            set
            {
                this.SetProperty(ref _ExtensionNum, value, "ExtensionNum");
            }
        }
        #endregion

        #region <成员变量>
        /// <summary>
        /// The position being rolled; its group and asset account feed both orders, and its
        /// exchange and code feed the close order.
        /// </summary>
        private PositionInfo FutuPosi;

        #endregion

        #region <命令>
        /// <summary>
        /// 确定命令
        /// </summary>
        private ICommand _OKCommand;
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
        private int OrderBatchNo;//订单批号,针对自己采集的订单批号进行赋值和重新采集
        /// <summary>
        /// Batch number of the open order, drawn in DoOK next to OrderBatchNo and used again by
        /// both callbacks and their messages.
        /// </summary>
        private int OpenBatchNo;
        private void DoOK()
        {
            // Both input checks run before any batch number is requested, so rejected input uses
            // none.
            if (SelectedOpenContractCode == null)
            {
                this.Alert("请输入展期合约");
                return;
            }
            if (ExtensionNum == 0)
            {
                this.Alert("展期数量不能为0");
                return;
            }

            // Two batch numbers are drawn up front, one per leg; a zero from either counts as
            // failure and nothing is sent.
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            OrderBatchNo = 0;
            OrderBatchNo = op.GetOrderBatchNo();
            OpenBatchNo = op.GetOrderBatchNo();
            if (OrderBatchNo == 0 || OpenBatchNo == 0)
            {
                this.Alert("获取订单批号失败");
                return;
            }
            // Close order on the held contract: it sells when the position direction is 1 and buys
            // otherwise, at the current ClosePrice with the close hedge type and ExtensionNum as
            // quantity.
            var req = new ReqFunctdfutuL_4_11DTO(op.CommonDTO)
            {
                order_oper_way = "36",//登记录入
                exch_group_no = FutuPosi.Exch_group_No,
                asset_acco_no = FutuPosi.AssetAccoNo,
                exch_no = FutuPosi.Exchange_no,
                contrc_code = FutuPosi.InstrumentId,
                order_dir = FutuPosi.PosiDirection == 1 ? 2 : 1,//1买，2卖
                contrc_dir = 2,//1开仓 2平仓
                hedge_type = this.SelectedCloseHedgeTypeFlag.PriceTypeNo,//期货客户类型
                order_qty = ExtensionNum,
                order_price = ClosePrice,
                order_batch_no = OrderBatchNo//为串单申报部分成交部分取消时，填写被串单申报的那一笔的订单批号，非串单填写0
            };

            string key2;
            // Sent asynchronously with a timeout argument of 5000; the open order is built only
            // inside this request's callback, so the open leg depends on the close request
            // succeeding.
            op.TradeLogic.AsyncSend(req, out key2, Order_OnReceviedCallBack, 5 * 1000);
        }

        /// <summary>
        /// Result of the close request. Success builds and sends the open order; failure only logs
        /// the error, so no open order is sent and the dialog stays open.
        /// </summary>
        private void Order_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            if (req.IsSuccess)
            {
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                // Open order on the chosen later contract in the position's own direction, buying
                // when the direction is 1, at OpenPrice with the open hedge type and the same
                // quantity as the close.
                var orderReq = new ReqFunctdfutuL_4_11DTO(op.CommonDTO)
                {
                    order_oper_way = "36",//登记录入
                    exch_group_no = FutuPosi.Exch_group_No,
                    asset_acco_no = FutuPosi.AssetAccoNo,
                    exch_no = SelectedOpenContractCode.Exchange_no,
                    contrc_code = SelectedOpenContractCode.Contract_code,
                    order_dir = FutuPosi.PosiDirection == 1 ? 1 : 2,//1买，2卖
                    contrc_dir = 1,//1开仓 2平仓
                    hedge_type = this.SelectedOpenHedgeTypeFlag.PriceTypeNo,//期货客户类型
                    order_qty = ExtensionNum,
                    order_price = OpenPrice,
                    order_batch_no = OpenBatchNo//为串单申报部分成交部分取消时，填写被串单申报的那一笔的订单批号，非串单填写0
                };

                string key2;
                op.TradeLogic.AsyncSend(orderReq, out key2, Order_OnReceviedCallBackII, 5 * 1000);
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo, 0, 0, null, null, false);
            }
        }

        /// <summary>
        /// Result of the open request. Success shows both batch numbers and closes the dialog;
        /// failure tells the user the close order was already placed and gives its batch number,
        /// since nothing here cancels that leg.
        /// </summary>
        private void Order_OnReceviedCallBackII(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            if (req.IsSuccess)
            {
                Dispatcher.Invoke(() =>
                {
                    this.AlertSucceed("订单下达成功，平仓订单批号为："+OrderBatchNo+"，开仓订单批号为："+OpenBatchNo, 13);
                }, "Order_OnReceviedCallBackII", 525);

                this.Close();
            }
            else
            {
                this.Alert("平仓订单已下达，订单批号为"+OrderBatchNo+"。开仓订单下达失败，失败原因：" + req.ErrorInfo);
            }
        }
        #endregion

        /// <summary>
        /// A quote is matched to a leg by both code and exchange number, and a quote that matches
        /// both legs updates both prices.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (this.SelectedCloseContractCode != null && obj != null && obj.Code == this.SelectedCloseContractCode.Contract_code && obj.ExchangeNo == this.SelectedCloseContractCode.Exchange_no)
            {
                // Price = base price × (100 + offset) / 100, so the offset is a percentage: a last
                // price of 3500 with ClosePriceMigration -1 gives 3500 × 99 / 100 = 3465. A
                // price-type number outside 1 to 3 leaves ClosePrice as it was before the clamp.
                switch (SelectedClosePrice.PriceTypeNo)
                {
                    case 1:
                        ClosePrice = obj.futuData.LastPrice * (100 + ClosePriceMigration) / 100;
                        break;
                    case 2:
                        ClosePrice = obj.futuData.BidPrice1 * (100 + ClosePriceMigration) / 100;
                        break;
                    case 3:
                        ClosePrice = obj.futuData.AskPrice1 * (100 + ClosePriceMigration) / 100;
                        break;
                }
                // The result is clamped into the limit band, and a limit of 0 or below is ignored;
                // with an upper limit of 3600, a computed 3650 becomes 3600.
                if (ClosePrice > obj.futuData.UpperLimitPrice && obj.futuData.UpperLimitPrice > 0)
                {
                    ClosePrice = obj.futuData.UpperLimitPrice;
                }
                if (ClosePrice < obj.futuData.LowerLimitPrice && obj.futuData.LowerLimitPrice > 0)
                {
                    ClosePrice = obj.futuData.LowerLimitPrice;
                }
            }
            if (this.SelectedOpenContractCode != null && obj != null && obj.Code == this.SelectedOpenContractCode.Contract_code && obj.ExchangeNo == this.SelectedOpenContractCode.Exchange_no)
            {
                // The open leg uses the same formula and clamp with its own price type and offset.
                switch (SelectedOpenPrice.PriceTypeNo)
                {
                    case 1:
                        OpenPrice = obj.futuData.LastPrice * (100 + OpenPriceMigration) / 100;
                        break;
                    case 2:
                        OpenPrice = obj.futuData.BidPrice1 * (100 + OpenPriceMigration) / 100;
                        break;
                    case 3:
                        OpenPrice = obj.futuData.AskPrice1 * (100 + OpenPriceMigration) / 100;
                        break;
                }
                if (OpenPrice > obj.futuData.UpperLimitPrice && obj.futuData.UpperLimitPrice > 0)
                {
                    OpenPrice = obj.futuData.UpperLimitPrice;
                }
                if (OpenPrice < obj.futuData.LowerLimitPrice && obj.futuData.LowerLimitPrice > 0)
                {
                    OpenPrice = obj.futuData.LowerLimitPrice;
                }
            }
        }

        /// <summary>
        /// Removes this instance's quote subscription before the base class's cleanup runs.
        /// </summary>
        public override void UnInit()
        {
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }

        /// <summary>
        /// Numbers 1 to 3 (speculation, hedging, arbitrage) are the hedge_type values sent in the
        /// orders, and 1 is preselected for each leg.
        /// </summary>
        private void GetHedgeTypeFlagList()
        {
            this.CloseHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "投机" });
            this.CloseHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "套保" });
            this.CloseHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "套利" });
            this.SelectedCloseHedgeTypeFlag = this.CloseHedgeTypeFlagList.FirstOrDefault();

            this.OpenHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 1, PriceTypeName = "投机" });
            this.OpenHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 2, PriceTypeName = "套保" });
            this.OpenHedgeTypeFlagList.Add(new ContractPriceType() { PriceTypeNo = 3, PriceTypeName = "套利" });
            this.SelectedOpenHedgeTypeFlag = this.OpenHedgeTypeFlagList.FirstOrDefault();
        }
    }
}
