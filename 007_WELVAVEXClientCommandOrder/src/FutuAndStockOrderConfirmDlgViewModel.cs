/*
 * Drives a two-step confirm dialog that places one optional futures order and a list of spot
 * orders as a hedge, and records the basket details that go with them. The constructor fills the
 * bound lists, account captions and TotalCount and stores the basket values. The first
 * ConfirmCommand run fetches an order batch number, sends a basket hedge record carrying it, then
 * sends the spot orders and the futures order under that same number. Replies come back through
 * callbacks that update row messages and the counters, and the first successful spot reply after
 * all spot requests are built also sends a basket update. A second run closes the window.
 */
using System.Windows.Automation;
using WELVAVEX.Client.Commom;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using System.Linq;
using LDsdkDefineEx;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuAndStockOrderConfirmDlgViewModel : LDWindowViewModel
    {
        string _HeaderText = "订单二次确认框";
        public string HeaderText
        {
            get { return this._HeaderText; }
            set
            {
                this.SetProperty(ref this._HeaderText, value);
            }
        }
        private Visibility _IsOrdered = Visibility.Collapsed;
        public Visibility IsOrdered
        {
            get { return this._IsOrdered; }
            set
            {
                this.SetProperty(ref this._IsOrdered, value);
            }
        }
        private Visibility _IsNotOrdered;
        public Visibility IsNotOrdered
        {
            get { return this._IsNotOrdered; }
            set
            {
                this.SetProperty(ref this._IsNotOrdered, value);
            }
        }
        /// <summary>
        /// Read once from configuration when the view model is built; there is no setter, so the
        /// panel does not follow later config changes.
        /// </summary>
        private Visibility _IsExchangeGroupVisibility = WELVAVEX.Client.Commom.ConfigDataCenter.IsNotShowExchangeGroup ? Visibility.Collapsed : Visibility.Visible;
        public Visibility IsExchangeGroupVisibility
        {
            get
            {
                return this._IsExchangeGroupVisibility;
            }
        }


        private bool _HaveOrdered = false;
        public bool HaveOrdered
        {
            get { return this._HaveOrdered; }
            set
            {
                this.SetProperty(ref this._HaveOrdered, value);
            }
        }
        private int _TotalCount;
        /// <summary>
        /// 总数
        /// </summary>
        public int TotalCount
        {
            get { return this._TotalCount; }
            set
            {
                this.SetProperty(ref this._TotalCount, value);
            }
        }
        private int _FailCount;
        /// <summary>
        /// 失败数
        /// </summary>
        public int FailCount
        {
            get { return this._FailCount; }
            set
            {
                this.SetProperty(ref this._FailCount, value);
            }
        }
        private int _SuccessCount;
        /// <summary>
        /// 成功数
        /// </summary>
        public int SuccessCount
        {
            get { return this._SuccessCount; }
            set
            {
                this.SetProperty(ref this._SuccessCount, value);
            }
        }
        private string _FutuProduct;
        public string FutuProduct
        {
            get { return this._FutuProduct; }
            set
            {
                this.SetProperty(ref this._FutuProduct, value);
            }
        }
        private string _FutuAccount;
        public string FutuAccount
        {
            get { return this._FutuAccount; }
            set
            {
                this.SetProperty(ref this._FutuAccount, value);
            }
        }
        private string _FutuExchangeGroup;
        public string FutuExchangeGroup
        {
            get { return this._FutuExchangeGroup; }
            set
            {
                this.SetProperty(ref this._FutuExchangeGroup, value);
            }
        }

        private ObservableCollection<FutuAndStockOrderConfirmModel> _FutuOrderList
            = new ObservableCollection<FutuAndStockOrderConfirmModel>();
        public ObservableCollection<FutuAndStockOrderConfirmModel> FutuOrderList
        {
            get { return this._FutuOrderList; }
            set
            {
                this.SetProperty(ref this._FutuOrderList, value);
            }
        }
        private string _SpotProduct;
        public string SpotProduct
        {
            get { return this._SpotProduct; }
            set
            {
                this.SetProperty(ref this._SpotProduct, value);
            }
        }
        private string _SpotAccount;
        public string SpotAccount
        {
            get { return this._SpotAccount; }
            set
            {
                this.SetProperty(ref this._SpotAccount, value);
            }
        }
        private string _SpotExchangeGroup;
        public string SpotExchangeGroup
        {
            get { return this._SpotExchangeGroup; }
            set
            {
                this.SetProperty(ref this._SpotExchangeGroup, value);
            }
        }
        private ObservableCollection<FutuAndStockOrderConfirmModel> _SpotOrderList = new ObservableCollection<FutuAndStockOrderConfirmModel>();
        public ObservableCollection<FutuAndStockOrderConfirmModel> SpotOrderList
        {
            get { return this._SpotOrderList; }
            set
            {
                this.SetProperty(ref this._SpotOrderList, value);
            }
        }
        /// <summary>
        /// Plain field, not bound; it lets the same command send everything once and close the
        /// dialog on any later run.
        /// </summary>
        public bool HaveConfirm = false;
        string _ConfirmButtonText = "下达";
        public string ConfirmButtonText
        {
            get { return this._ConfirmButtonText; }
            set
            {
                this.SetProperty(ref this._ConfirmButtonText, value);
            }
        }
        /// <summary>
        /// Basket values captured by the constructor; DoSaveBasketHedg sends most of them, and
        /// DoModifyBasketHedg sends BasketCopies with CommandBatchNo.
        /// </summary>
        ulong BasketId;
        string BasketName;
        double BasketCopies;
        double ReplaceCash;
        double PanKou;
        double BasketBaseDiff;
        double NameBaseDiff;
        double TrackBaseDiff;
        int CommandBatchNo;
        /// <summary>
        /// spotOrders must be non-null since Count is read; futuOrder may be null. The futures
        /// captions are set only when a futures order exists and the spot captions only when the
        /// list is non-empty, so a missing side leaves them null. Example: one futures order and 4
        /// spot orders give TotalCount 5.
        /// </summary>
        public FutuAndStockOrderConfirmDlgViewModel(FutuAndStockOrderConfirmModel futuOrder,
            List<FutuAndStockOrderConfirmModel> spotOrders, string futuPd, string futuAc, string futuEx,
            string spotPd, string spotAc, string spotEx,
            ulong _BasketId, string _BasketName, double _BasketCopies, double _ReplaceCash, double _PanKou, double _BasketBaseDiff, double _NameBaseDiff, double _TrackBaseDiff, int _CommandBatchNo = 0)
        {

            if (futuOrder != null)
            {
                //期现货中有期货订单时换届显示通道名称
                this.TotalCount++;
                this.FutuProduct = futuPd;
                this.FutuAccount = futuAc;
                this.FutuExchangeGroup = futuEx;
                this.FutuOrderList.Add(futuOrder);
            }
            if (spotOrders.Count > 0)
            {
                //期现货中有现货订单时换届显示通道名称
                this.TotalCount += spotOrders.Count;
                this.SpotProduct = spotPd;
                this.SpotAccount = spotAc;
                this.SpotExchangeGroup = spotEx;
                this.SpotOrderList = new ObservableCollection<FutuAndStockOrderConfirmModel>(spotOrders);
            }
            BasketId = _BasketId;
            BasketName = _BasketName;
            BasketCopies = _BasketCopies;
            ReplaceCash = _ReplaceCash;
            this.PanKou = _PanKou;
            BasketBaseDiff = _BasketBaseDiff;
            NameBaseDiff = _NameBaseDiff;
            TrackBaseDiff = _TrackBaseDiff;
            CommandBatchNo = _CommandBatchNo;
        }
        private ICommand _ConfirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                return this._ConfirmCommand ?? (this._ConfirmCommand = new DelegateCommand(this.DoConfirm));
            }
        }
        private void DoConfirm()
        {
            if (!HaveConfirm)
            {
                // Zero stands for no batch number: when an operator is found but returns 0, the
                // user is alerted and HaveConfirm stays false, so the button can be pressed again
                // to retry.
                int batchno = 0;
                Operator futuuser = OperatorManager.Instance.GetOperatorInfo();
                if (null != futuuser)
                {
                    batchno = futuuser.GetOrderBatchNo();
                    if (batchno == 0)
                    {
                        Alert("获取订单批号失败");
                        return;
                    }
                }
                // Feedback state is switched on before anything is sent, so any run after this
                // point closes the window.
                HaveConfirm = true;
                HeaderText = "订单下达反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                // Order matters: the basket record goes out first with the batch number, then the
                // spot orders and the futures order reuse that same number, so the record and the
                // orders share it.
                DoSaveBasketHedg(batchno);
                if (SpotOrderList.Count > 0)
                {
                    foreach (FutuAndStockOrderConfirmModel coms in SpotOrderList)
                    {
                        coms.OrderMsg = "订单下达中。。。";
                    }
                    DoSpotOrder(batchno);
                }
                if (FutuOrderList.Count > 0)
                {
                    // Only row 0 is touched, since the constructor adds at most one futures order.
                    FutuOrderList[0].OrderMsg = "订单下达中。。。";
                    DoFutuOrder(batchno);
                }
            }
            else
            {
                this.Close(true);
            }
        }
        private void DoFutuOrder(int BatchNo)
        {
            // Every field comes from FutuOrderList[0]; the method sends exactly one futures
            // request.
            Operator fUser = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdfutuL_4_11DTO fReq = new ReqFunctdfutuL_4_11DTO(fUser.CommonDTO);
            // menu_no is looked up from the DTO's own function_code.
            fReq.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(fReq.CommonDTO.function_code);
            //期货下单方式，填"38"，表示"对冲方"指令操作
            fReq.order_oper_way = "38";
            //对冲类型
            fReq.hedge_type = FutuOrderList[0].PriceTypeNo;
            //期货交易组
            fReq.exch_group_no = FutuOrderList[0].Exch_group_No;
            //期货交易账户
            fReq.asset_acco_no = FutuOrderList[0].AssetAccoNo;
            //期货交易所
            fReq.exch_no = FutuOrderList[0].Exchange_no;
            //指定合约代码
            fReq.contrc_code = FutuOrderList[0].StockCode;
            //指定合约名称---增加
            fReq.contrc_name = FutuOrderList[0].StockName;
            //买卖方向，填"b"或"s"
            fReq.contrc_dir = FutuOrderList[0].OpenClose;
            //交易动作，填"o"或"c"
            fReq.order_dir = FutuOrderList[0].Order_dir;
            //委托数量
            fReq.order_qty = FutuOrderList[0].Order_qty;
            //暂时使用成交价
            fReq.order_price = FutuOrderList[0].Order_price;
            // Shares the batch number obtained in DoConfirm with the spot orders and the basket
            // record.
            fReq.order_batch_no = BatchNo;
            fReq.comm_id = FutuOrderList[0].comm_id;
            string sErrorCode = null;
            // A false return means the request was not sent: the row shows the error code and
            // FailCount goes up here instead of in the callback.
            if (!fUser.TradeLogic.AsyncSend(fReq, out sErrorCode, req_OnFutuOrderReceviedCallBack, 5000))
            {
                FutuOrderList[0].OrderMsg = sErrorCode;
                this.FailCount++;
            }
        }
        /// <summary>
        /// No tag is matched because there is only one futures row; the reply is written to row 0
        /// either way, and ReturnFlag mirrors IsSuccess.
        /// </summary>
        private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Unhooking first means a repeated raise of this request's event cannot update row 0
            // or the counters again.
            req.OnReceviedCallBack -= this.req_OnFutuOrderReceviedCallBack;
            FutuOrderList[0].ReturnFlag = req.IsSuccess;
            if (req.IsSuccess)
            {
                FutuOrderList[0].OrderMsg = "订单下达成功";
                SuccessCount++;
            }
            else
            {
                FutuOrderList[0].OrderMsg = req.ErrorInfo;
                FailCount++;
            }
        }
        /// <summary>
        /// Shared between DoSpotOrder and the spot callback: checkedNum counts down the rows still
        /// to be built, and isModify marks that the basket update is due.
        /// </summary>
        int checkedNum; bool isModify = false;
        private void DoSpotOrder(int BatchNo)
        {
            Operator secuuser = OperatorManager.Instance.GetOperatorInfo();
            // Example with 3 spot rows: checkedNum goes 3, then 2, 1, 0 as each row is prepared,
            // so isModify turns true just before the third request is sent, whether or not that
            // send succeeds.
            checkedNum = SpotOrderList.Count(); 
            foreach (FutuAndStockOrderConfirmModel ord in SpotOrderList)
            {
                checkedNum--;
                if (0 == checkedNum)
                    isModify = true;

                ReqFunctdsecuL_4_11DTO req = new ReqFunctdsecuL_4_11DTO(secuuser.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                //现货下单方式，填"38"，表示"对冲方"指令操作 
                req.order_oper_way = "38";
                //现货交易组
                req.exch_group_no = ord.Exch_group_No;
                //现货交易账户
                req.asset_acco_no = ord.AssetAccoNo;
                //现货交易所
                req.exch_no = ord.Exchange_no;
                //合约代码
                req.stock_code = ord.StockCode;
                //交易动作，填"b"或"s"
                req.order_dir = ord.Order_dir;
                //委托数量
                req.order_qty = ord.Order_qty;
                //暂时使用成交价
                req.order_price = ord.Order_price;
                req.order_batch_no = BatchNo;
                req.comm_id = ord.comm_id;
                // SendId is the reply key; the callback finds the row by comparing it with StrTag,
                // and with a repeated SendId only the first matching row is updated.
                req.StrTag = ord.SendId;
                string sErrorCode = null;
                // A failed send marks only this row; the loop carries on with the remaining rows.
                if (!secuuser.TradeLogic.AsyncSend(req, out sErrorCode, this.req_OnSpotOrderReceviedCallBack,
                    5000))
                {
                    ord.OrderMsg = sErrorCode;
                    this.FailCount++;
                }
            }
        }
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            
 
                // The whole handler, including the unhook, runs inside the delegate passed to
                // myDispatachInvoke, so row and counter updates happen wherever that helper runs
                // it.
                myDispatachInvoke(() =>
                {
            req.OnReceviedCallBack -= this.req_OnSpotOrderReceviedCallBack;
            FutuAndStockOrderConfirmModel changeOrd = SpotOrderList.FirstOrDefault(o => o.SendId == req.StrTag);
            if (req.IsSuccess)
            {
                // The first successful spot reply that arrives once isModify is set sends the
                // basket update and clears the flag, so it goes out at most once; if every spot
                // reply fails it is never sent.
                if (isModify)
                {
                    System.Console.WriteLine("执行修改篮子对冲信息");
                    DoModifyBasketHedg();
                    isModify = false;
                }

                if (changeOrd != null)
                {
                    changeOrd.ReturnFlag = req.IsSuccess;
                    changeOrd.OrderMsg = "订单下达成功";
                }
                this.SuccessCount++;
            }
            else
            {

                // On failure the row shows the request's ErrorInfo and FailCount grows; the basket
                // update is not triggered.
                if (changeOrd != null)
                {
                    changeOrd.ReturnFlag = false;
                    changeOrd.OrderMsg = req.ErrorInfo;
                }
                this.FailCount++;
            }
                });

        }
        /// <summary>
        /// Fills the hedge record from the stored basket values, zeroing those that do not apply.
        /// Example: futures only gives basket_id 0, an empty name, 0 copies, 0 cash replace, 0
        /// pankou and 0 basket and track diffs; spot only keeps the basket fields but still zeroes
        /// cash_replace_amt and hedging_pankou, which need both sides. name_base_diff is always
        /// sent as given, and futu_qty and spot_qty are always 0.
        /// </summary>
        private void DoSaveBasketHedg(int BatchNo)
        {
            Operator futuuser = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_17_125DTO req = new ReqFuncpubL_17_125DTO(futuuser.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = futuuser.CommonDTO.opor_co_no;


            req.basket_id = ((SpotOrderList.Count > 0) ? BasketId : 0);

            req.basket_name = ((SpotOrderList.Count > 0) ? BasketName : "");
            req.basket_copies = ((SpotOrderList.Count > 0) ? BasketCopies : 0);

            req.cash_replace_amt = ((FutuOrderList.Count > 0 &&SpotOrderList.Count > 0) ? ReplaceCash : 0);

            req.futu_qty =0;

            req.spot_qty = 0;

            req.hedging_pankou = ((FutuOrderList.Count > 0 && SpotOrderList.Count > 0) ? this.PanKou : 0);

            req.basket_base_diff =( SpotOrderList.Count > 0 ? BasketBaseDiff : 0);
            req.name_base_diff = NameBaseDiff;

            req.track_base_diff = (SpotOrderList.Count > 0 ? TrackBaseDiff : 0);

            req.comm_trd_type = 2;
            // record_batch_no carries the same batch number as the orders sent right after this.
            req.record_batch_no = BatchNo;
            string sErrorCode = null;
            // A failed send is only logged; DoConfirm goes on to send the orders regardless.
            if (!futuuser.TradeLogic.AsyncSend(req, out sErrorCode, this.req_OnSaveBasketReceviedCallBack,
                5000))
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("对冲篮子信息保存失败" + sErrorCode);
            }
        }
        private void req_OnSaveBasketReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Only a failed reply is acted on, by logging its error text; success needs no further
            // step.
            req.OnReceviedCallBack -= this.req_OnSaveBasketReceviedCallBack;
                if (!req.IsSuccess)
                {
                    WELVAVEX.Client.Commom.LogHelper.Logger.Error("对冲篮子信息保存失败" + req.ErrorInfo);
                    return;
                }
            
        }
        /// <summary>
        /// Updates the basket record named by CommandBatchNo from the constructor, not by the batch
        /// number fetched in DoConfirm, sending the current BasketCopies and the operator's
        /// InitDate.
        /// </summary>
        private void DoModifyBasketHedg()
        {
            Operator futuuser = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_17_128DTO req = new ReqFuncpubL_17_128DTO(futuuser.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = futuuser.CommonDTO.opor_co_no;

            req.basket_copies = BasketCopies;
            req.record_batch_no = CommandBatchNo;
            req.init_date = OperatorManager.Instance.GetOperatorInfo().InitDate;
            string sErrorCode = null;
            // Failures, whether at send time or in the reply, are logged only and do not change
            // the row messages or counters.
            if (!futuuser.TradeLogic.AsyncSend(req, out sErrorCode, this.req_OnModifyBasketReceviedCallBack,
                5000))
            {
                WELVAVEX.Client.Commom.LogHelper.Logger.Error("指令对冲篮子信息修改失败" + sErrorCode);
            }
        }
        private void req_OnModifyBasketReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // Unhooked first so a repeated raise of this request's event cannot log twice; only a
            // failed reply is recorded.
            req.OnReceviedCallBack -= this.req_OnModifyBasketReceviedCallBack;
                if (!req.IsSuccess)
                {
                    WELVAVEX.Client.Commom.LogHelper.Logger.Error("指令对冲篮子信息修改失败" + req.ErrorInfo);
                    return ;
                }
           
        }
    }
}
