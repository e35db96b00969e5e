/*
 * Runs a futures quick-order window that carries out trading commands. It receives a selection of
 * command summaries over the event aggregator and reloads the matching per-account commands from
 * the trading data center. It then splits a requested volume across those accounts and sends one
 * order request per chunk through the operator's trade logic. Init has to run first: it subscribes
 * to the two selection events, loads brushes and settings, and queues the default quantity and
 * allocation modes. Changes to Volume, QtyTypeInfo and AllotTypeInfo all lead to CalOrderQty,
 * which rewrites each account's CalcelOrderQty and republishes the account list.
 * ExeCommandInputInfoByArgs is a separate event path that sends the whole remaining quantity of a
 * command batch without using the window's volume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Mvvm;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter.Commom.Config;
using WELVAVEX.Client.SetParamDlg;
using System.Windows.Media;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.Util.Converters;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using Telerik.Windows.Controls.Docking;
using WELVAVEX.Client.Commom.LogHelper;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;


namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// Three lists carry the working state: CommInfos holds the last selected command summaries,
    /// futuCommandInfoModels holds the per-account commands rebuilt from them, and orderInfoRsps
    /// holds the order rows built for confirmation, sending and the result dialog.
    /// </summary>
    public class FutuCommandExeViewModel : WELVAVEX.ClientPlugin.LDViewModelBase
    {
        #region 初始化
        /// <summary>
        /// Backing field for RefreshTime; the setter turns null into 0, so after GetSetParamValue
        /// it holds the refresh_time setting or 0.
        /// </summary>
        private int? refreshTime = 0;

        /// <summary>
        /// 按钮的背景色，定义在资控件的样式中
        /// </summary>
        private SolidColorBrush BtnBuyForeGround;
        /// <summary>
        /// The buy and sell brushes are filled once in Init from application resources.
        /// ReceiveCommandSumInfoByArgs then copies the pair that matches order_dir into
        /// okBtnForeGround and okBtnBackGround.
        /// </summary>
        private Brush BtnBuyBackGround;
        private SolidColorBrush BtnSellForeGround;
        private Brush BtnSellBackGround;

        //期货合约乘数
        int Contract_unit = 1;

        /// <summary>
        /// 与调仓指令单界面传递指令参数的类型 1 预调仓指令单 2 调仓指令单 3撤单
        /// </summary>
        public int oper_type = 1;
        /// <summary>
        /// 是否自动获取价格
        /// </summary>
        private bool isAutoPrice = false;
        /// <summary>
        /// 是否自动获取数量
        /// </summary>
        private bool isAutoQty = false;
        /// <summary>
        /// 是否自动保存数量
        /// </summary>
        private bool isAutoSaveQty = false;
        /// <summary>
        /// 交易前是否确认
        /// </summary>
        private bool isBeforConfirm = false;
        /// <summary>
        /// 交易后是否弹出报单交易确认tips
        /// </summary>
        private bool isAfterConfirm = false;
        /// <summary>
        /// 交易前焦点是否在确认按钮
        /// </summary>
        private bool isFocusOK = false;
        /// <summary>
        /// 交易前焦点是否在取消按钮上
        /// </summary>
        private bool isFocusCancel = false;
        /// <summary>
        /// 撤单前是否需要确认
        /// </summary>
        private bool isBeforCancelConfirm = false;
        /// <summary>
        /// 快捷下单窗口可同时下多单
        /// </summary>
        private bool canExeOneCommand = false;
        /// <summary>
        /// 快捷按钮快捷数量1
        /// </summary>
        private string kJQty1_Content;
        /// <summary>
        /// Captions for the three shortcut buttons. SetQJIsEnabled fills them with KJQty1..3 in lot
        /// mode, or with KJQty1_p..3_p plus a percent sign otherwise, so they only change when a
        /// quantity mode is applied.
        /// </summary>
        public string KJQty1_Content
        {
            get { return kJQty1_Content; }
            set { SetProperty(ref kJQty1_Content, value); }
        }
        /// <summary>
        /// 快捷按钮快捷数量2
        /// </summary>
        private string kJQty2_Content;
        public string KJQty2_Content
        {
            get { return kJQty2_Content; }
            set { SetProperty(ref kJQty2_Content, value); }
        }
        /// <summary>
        /// 快捷按钮快捷数量3
        /// </summary>
        private string kJQty3_Content;
        public string KJQty3_Content
        {
            get { return kJQty3_Content; }
            set { SetProperty(ref kJQty3_Content, value); }
        }
        /// <summary>
        /// 为回显合约代码，避免下单后合约选项为空
        /// </summary>
        private string codeText;
        /// <summary>
        /// Set from the contract code of the last entry in the received summaries. OrderConfirm and
        /// SendOrder use it as the contract for every account's order, and SendOrder stops when it
        /// is null.
        /// </summary>
        public string CodeText
        {
            get { return codeText; }
            set { SetProperty(ref codeText, value); }
        }
        /// <summary>
        /// 合约名称
        /// </summary>
        private string contrc_name;
        public string Contrc_name
        {
            get { return contrc_name; }
            set { SetProperty(ref contrc_name, value); }
        }
        #endregion

        #region 风控试算

        private ICommand riskCalcCommand;
        /// <summary>
        /// Created on first access and reused afterwards, so bindings see one command instance.
        /// </summary>
        public ICommand RiskCalcCommand
        {
            get
            {
                if (riskCalcCommand == null)
                {
                    riskCalcCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoRiskCalc);
                }
                return riskCalcCommand;
            }
        }

        /// <summary>
        /// 从风控试算进入 下单不需要试算
        /// </summary>
        bool fromrisk = false;

        /// <summary>
        /// 指令类型
        /// </summary>
        int comm_opor = 0;
        /// <summary>
        /// 交易组单元No
        /// </summary>
        int exch_group_no = 0;
        /// <summary>
        /// 资产单元single_id
        /// </summary>
        int asset_acco_no = 0;
        /// <summary>
        /// 交易所编号
        /// </summary>
        int exch_no = 0;
        /// <summary>
        /// 指令数量
        /// </summary>
        long comm_qty = 0;
        /// <summary>
        /// 交易方向
        /// </summary>
        int contrc_dir = 0;
        /// <summary>
        /// 元指令序号
        /// </summary>
        ulong comm_id;

        /// <summary>
        /// Builds one risk-check row per account that currently has a split quantity and shows all
        /// rows together in the multi-account risk dialog. If the user confirms, it goes on to send
        /// the orders through the normal OK path.
        /// </summary>
        public void DoRiskCalc()
        {
            //计算试算数量
            var p1 = from p in futuCommandInfoModels where p.CalcelOrderQty > 0 select p;
            // Accounts with no split quantity are left out; when CalOrderQty has given nothing to
            // any account, there is nothing to check and no dialog opens.
            if (p1 == null || p1.ToList().Count == 0)
            {
                Alert("试算数量为0！");
                return;
            }

            List<RiskCalcModel> riskcalclist = new List<RiskCalcModel>();
            long totalOrderQty = 0;
            double totalOrderAmt = 0.0;

            foreach (var futuCommandInfoModel in p1)
            {
                RiskCalcModel calcmodel = new RiskCalcModel();
                calcmodel.OperatorID = futuCommandInfoModel.OperatorID;
                calcmodel.Product_No = futuCommandInfoModel.pd_no;
                calcmodel.Exch_group_No = futuCommandInfoModel.exch_group_no;
                //查询产品名称
                var prodInfo = DataToNoMap.Instance.GetProductInfoByNo(calcmodel.Product_No);
                // Product and exchange-group names are looked up by number and left unset when a
                // lookup returns null, so a missing name does not stop the check.
                if (prodInfo != null)
                    calcmodel.Product_Name = prodInfo.pd_name;

                var exchgrpInfo = DataToNoMap.Instance.GetExchGroupByNo(calcmodel.Exch_group_No);
                if (exchgrpInfo != null)
                    calcmodel.Exch_group_name = exchgrpInfo.exch_group_name;
                // Contract code, name, direction and price come from the window rather than from
                // the account row, so every row in one check shares them.
                calcmodel.StockCode = this.CodeText;
                calcmodel.StockName = this.Contrc_name;
                calcmodel.Exchange_no = futuCommandInfoModel.exch_no;
                calcmodel.AssetAccoNo = futuCommandInfoModel.asset_acco_no;
                calcmodel.Direction = this.contrc_dir;
                calcmodel.LngshtType = order_dir;
                calcmodel.HedgeType = futuCommandInfoModel.hedge_type;
                calcmodel.LimitPrice = Convert.ToDouble(this.Price);
                calcmodel.OrderQty = futuCommandInfoModel.CalcelOrderQty;
                // Amount is lots × limit price × contract multiplier; for example 3 lots at 4500
                // with a multiplier of 10 gives 135000. The totals sum these values over all rows.
                calcmodel.OrderAmt = futuCommandInfoModel.CalcelOrderQty * calcmodel.LimitPrice * Contract_unit;
                totalOrderAmt += calcmodel.OrderAmt;
                calcmodel.CurrencyType = "CNY";
                calcmodel.Trig_Stage_Type = 2; //风控盘中风控
                totalOrderQty += futuCommandInfoModel.CalcelOrderQty;
                riskcalclist.Add(calcmodel);
            }

            MultiRiskCalcViewModel mulviewmodel = new MultiRiskCalcViewModel(ConfigType.CTFUTU_QUICKORDER);
            mulviewmodel.IsStock = false;
            mulviewmodel.OrderPrice = this.Price.ToString();
            mulviewmodel.StockCode = this.CodeText;
            mulviewmodel.StockName = this.Contrc_name;
            mulviewmodel.OrderQty = totalOrderQty.ToString();
            mulviewmodel.OrderAmt = totalOrderAmt.ToString();
            mulviewmodel.ShowCommandInfoRsps(riskcalclist, 0, 0, 0, 2, false, false);//快速下单试算
            bool? dlgResult = base.ShowDialog<global::TradeBase.MultiRiskCalcView>(mulviewmodel);//交易风控多账户试算弹窗
            // Only an explicit true continues; false, or null from a dialog closed without a
            // result, ends here and no order is sent.
            if (dlgResult == true)
            {
                object p = new object();
                fromrisk = true;
                // DoOK runs SendOrder, which recomputes the split with CalOrderQty and, when
                // IsBeforConfirm is on, shows the order confirmation dialog as a further step.
                DoOK(p);
            }
        }
        #endregion

        /// <summary>
        /// Handles the execute event for a command batch. Every data-center command whose
        /// comm_batch_no equals args.BatchNo has its whole remaining quantity sent at the command's
        /// own limit price, split into orders of at most the contract's MaxQty. The window's Volume
        /// and split are not used.
        /// </summary>
        private void ExeCommandInputInfoByArgs(SelectFutuCommandSumExeArg args)
        {
            //异常指令批号
            int order_batch_no = OperatorManager.Instance.GetOperatorInfo().GetOrderBatchNo();
            // A batch number of 0 counts as failure; otherwise one number is shared by every order
            // sent in this call.
            if (order_batch_no == 0)
            {
                Alert("获取订单批号失败");
                return;
            }
            List<FutuCommandInfoModel> futuCommandInfoModelList = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo();
            //此处重新计算，防止出现已撤单或可下单数量为0的情况，可下单数量不能修改
            orderInfoRsps.Clear();
            // orderInfoRsps is cleared once before this loop, so result rows from all matching
            // commands accumulate in it.
            foreach (FutuCommandInfoModel futuCommandInfoModel in futuCommandInfoModelList)
            {
                if (futuCommandInfoModel.comm_batch_no == args.BatchNo)
                {
                    // Without contract information there is no MaxQty to split by, so the command
                    // sends nothing, but the result dialog step below still runs for it.
                    var data = DataToNoMap.Instance.GetContractCodeInfo(futuCommandInfoModel.exch_no, futuCommandInfoModel.contrc_code);
                    if (data != null)
                    {
                        int OrderQty = (int)data.MaxQty;
                        // Remaining is commanded minus ordered minus cancelled, read from freshly
                        // fetched rows, so a command filled or cancelled in the meantime sends no
                        // more than is left.
                        long calOrderQty = (long)(futuCommandInfoModel.comm_qty - futuCommandInfoModel.order_qty - futuCommandInfoModel.comm_cancel_qty);
                        // The loop body runs at least once; with nothing remaining, order_qty
                        // becomes 0, the send is skipped and the loop condition ends it.
                        do
                        {

                            ReqFunctdfutuL_4_11DTO dtos = new ReqFunctdfutuL_4_11DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                            dtos.order_batch_no = order_batch_no;
                            dtos.exch_group_no = futuCommandInfoModel.exch_group_no;
                            dtos.asset_acco_no = futuCommandInfoModel.asset_acco_no;
                            dtos.exch_no = futuCommandInfoModel.exch_no;
                            dtos.contrc_code = futuCommandInfoModel.contrc_code;
                            dtos.comm_id = futuCommandInfoModel.comm_id;  //原指令序号
                            dtos.order_dir = futuCommandInfoModel.comm_dir;
                            dtos.contrc_dir = futuCommandInfoModel.contrc_dir;
                            dtos.hedge_type = futuCommandInfoModel.hedge_type; //套保编号

                            if (calOrderQty == 0)
                            {
                                dtos.order_qty = 0;
                            }
                            else
                            {
                                // The first chunk is the remainder after dividing by MaxQty (a
                                // full MaxQty when it divides evenly), and later chunks are full
                                // MaxQty. For example, 25 lots with MaxQty 10 go out as 5, 10 and
                                // 10.
                                dtos.order_qty = calOrderQty % OrderQty == 0 ? OrderQty : calOrderQty % OrderQty;
                            }

                            if (dtos.order_qty != 0)
                            {
                                int Precision = futuCommandInfoModel.Precision;
                                dtos.order_price = Math.Round(futuCommandInfoModel.comm_limit_price, Precision); //根据合约定义的精度，进行四舍五入
                                dtos.order_oper_way = "37";//期货组合下达功能
                                HintOrderInfo hintOrderInfo = new HintOrderInfo();
                                hintOrderInfo.comm_id = futuCommandInfoModel.comm_id;
                                hintOrderInfo.Product_Name = futuCommandInfoModel.Product_Name;
                                hintOrderInfo.Exch_Group_Name = futuCommandInfoModel.Exch_group_name;
                                hintOrderInfo.Direction = futuCommandInfoModel.comm_dir;
                                hintOrderInfo.CombOffsetFlag = futuCommandInfoModel.contrc_dir;
                                hintOrderInfo.VolumeTotalOriginal = dtos.order_qty;
                                hintOrderInfo.LimitPrice = this.Price;
                                hintOrderInfo.Execution_amt = this.Price * hintOrderInfo.VolumeTotalOriginal;
                                hintOrderInfo.ContrcName = this.Contrc_name;
                                hintOrderInfo.ContrcCode = this.CodeText;
                                hintOrderInfo.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", futuCommandInfoModel.exch_no.ToString());
                                // The row is added before sending so failed chunks are listed too;
                                // Remark and ReturnFlag are filled in once SyncSend returns.
                                orderInfoRsps.Add(hintOrderInfo);
                                //发报单交易
                                LDsdkDefineEx.LDFastMessageAdapter message = new LDsdkDefineEx.LDFastMessageAdapter();
                                string errMsg = "";

                                // On failure, errMsg carries the reason, which is logged to the
                                // message center and stored as the row's Remark.
                                if (OperatorManager.Instance.GetOperatorInfo().TradeLogic.SyncSend(dtos, ref errMsg, ref message))
                                {
                                    hintOrderInfo.Remark = "订单发送成功";
                                    hintOrderInfo.ReturnFlag = true;
                                    // The reply message is released only on the success path.
                                    message.FreeMsg();
                                }
                                else
                                {
                                    MessageManager.MessageLogCenter.Instance.AddErrorMessage(errMsg);
                                    hintOrderInfo.Remark = errMsg;
                                    hintOrderInfo.ReturnFlag = false;
                                }
                                // Each sent chunk reduces the remainder whether or not SyncSend
                                // succeeded, so a failed chunk is not sent again in this call.
                                calOrderQty -= Convert.ToInt64(dtos.order_qty);
                            }
                        } while (calOrderQty >= OrderQty);
                    }
                    // This check sits inside the batch filter, so the result dialog opens once per
                    // matching command, each time listing every row gathered so far in this call.
                    if (this.IsAfterConfirm)
                    {
                        FutuGroupOrderHintDlgViewModel viewmodel = new FutuGroupOrderHintDlgViewModel();
                        viewmodel.SerOrderResult(orderInfoRsps);
                        base.ShowDialog<FutuGroupOrderHintDlgView>(viewmodel);
                    }
                }

            }
        }


        /// <summary>
        /// Summaries from the last selection event; CalcFutuCommandInfo keeps every data-center
        /// command whose comm_batch_no matches any of them.
        /// </summary>
        List<FutuCommandSumInfo> CommInfos = new List<FutuCommandSumInfo>();
        /// <summary>
        /// OrderConfirm and ExeCommandInputInfoByArgs clear and refill this list. SendOrder writes
        /// its send results into the rows that OrderConfirm built, and the result dialog receives
        /// this same collection.
        /// </summary>
        private ObservableCollection<HintOrderInfo> orderInfoRsps = new ObservableCollection<HintOrderInfo>();

        /// <summary>
        /// Requested quantity: lots when QtyTypeInfo.Qty_type is 1, otherwise a percentage with
        /// VolumeMaxnum set to 100 (see SetQJIsEnabled).
        /// </summary>
        private long volume = 1;
        /// <summary>
        /// 交易数量
        /// </summary>
        public long Volume
        {
            get { return volume; }
            set
            {
                // Assigning the value already held does nothing and does not re-run CalOrderQty;
                // SendOrder calls CalOrderQty directly, which covers that case.
                if (value != volume)
                {
                    SetProperty(ref  volume, value);
                    //计算数量
                    CalOrderQty();
                }
            }
        }

        /// <summary>
        /// Reset to 0 on each new selection and filled from the command's limit price only when
        /// IsAutoPrice is on; SendOrder rejects anything below 0.000001.
        /// </summary>
        private double price;
        /// <summary>
        /// 交易价格
        /// </summary>
        public double Price
        {
            get { return price; }
            set { SetProperty(ref  price, value); }
        }


        private bool isSelectOpen = true;
        /// <summary>
        /// 交易方向为开仓
        /// </summary>
        public bool IsSelectOpen
        {
            get { return isSelectOpen; }
            set { SetProperty(ref  isSelectOpen, value); }
        }
        private bool isSelectClose = false;
        /// <summary>
        /// 交易方向为平仓
        /// </summary>
        public bool IsSelectClose
        {
            get { return isSelectClose; }
            set { SetProperty(ref  isSelectClose, value); }
        }

        private bool isSelectCloseToday = false;
        /// <summary>
        /// 交易方向为平今
        /// </summary>
        public bool IsSelectCloseToday
        {
            get { return isSelectCloseToday; }
            set { SetProperty(ref  isSelectCloseToday, value); }
        }



        /// <summary>
        /// Becomes "buy" or "sell" once ReceiveCommandSumInfoByArgs matches contrc_dir 1–3 and
        /// order_dir 1–2; otherwise it keeps the "买开仓" label set at the start of that method.
        /// </summary>
        private string commandDir = "buy";
        /// <summary>
        /// 交易方向
        /// </summary>
        public string CommandDir
        {
            get { return commandDir; }
            set { SetProperty(ref  commandDir, value); }
        }

        private string _DirContent = "买入";
        /// <summary>
        /// 交易方向的文本展示
        /// </summary>
        public string DirContent
        {
            get { return _DirContent; }
            set { SetProperty(ref  _DirContent, value); }
        }
        /// <summary>
        /// 指令剩余数量
        /// </summary>
        private long _RemainQty = 0;
        /// <summary>
        /// 指令剩余数量
        /// </summary>
        public long RemainQty
        {
            // Sum of commanded minus ordered minus cancelled over the matched commands, rebuilt
            // from zero by CalcFutuCommandInfo. In lot mode it caps the shortcut quantities and
            // sets VolumeMaxnum.
            get { return _RemainQty; }
            set { SetProperty(ref _RemainQty, value); }
        }

        /// <summary>
        /// 期货输入单位
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> qtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// Quantity modes filled in Init: 1 absolute lots, 2 a percentage of each command's total,
        /// 3 a percentage of each command's unfinished quantity. CalOrderQty branches on these
        /// numbers.
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get { return qtyTypeInfos; }
            set { SetProperty(ref  qtyTypeInfos, value); }
        }

        private OrderQtyTypeInfo qtyTypeInfo;
        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return qtyTypeInfo; }
            set
            {
                SetProperty(ref  qtyTypeInfo, value);
                // A non-null mode reconfigures the input at once through SetQJIsEnabled (unit,
                // limits, shortcut captions) and sets Volume to 0.
                if (value != null)
                {
                    SetQJIsEnabled(value.Qty_type);
                }
                
            }
        }
        #region 设置参数
        /// <summary>
        /// 快速下单设置命令
        /// </summary>
        private ICommand setParamCommand;
        public ICommand SetParamCommand
        {
            get
            {
                if (setParamCommand == null)
                {
                    setParamCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoSetParam);
                }
                return setParamCommand;
            }
        }

        /// <summary>
        /// Opens the settings dialog. On OK, the settings are reloaded from ConfigCenter, the
        /// current quantity mode is reapplied so the captions pick up new shortcut values, and the
        /// change is published for other listeners.
        /// </summary>
        private void DoSetParam()
        {
            FutuCommandExeParamDlgViewModel viewmodel = new FutuCommandExeParamDlgViewModel();
            var dlgResult = base.ShowDialog<FutuCommandExeParamDlgView>(viewmodel);
            if (dlgResult == true)
            {
                GetSetParamValue();
                // Reapplying the mode also sets Volume to 0.
                SetQJIsEnabled(QtyTypeInfo.Qty_type);
                EventAggregator.GetEvent<PubSubEvent<SetCommandExeParamChangedEventArg>>().Publish(
                    new SetCommandExeParamChangedEventArg());
            }
        }

        /// <summary>
        /// Switches the input between lot mode (Qty_type 1) and percentage mode (any other value).
        /// Unit label, step, decimals, maximum and captions change together. Volume is reset to 0
        /// so a value entered in one unit is not carried into the other.
        /// </summary>
        private void SetQJIsEnabled(int Qty_type)
        {
           
            if (Qty_type == 1)
            {
                // The allocation choice is shown only in lot mode, since CalOrderQty reads
                // AllotTypeInfo only when Qty_type is 1.
                IsShowAllot = true;
                // Setting Volume to 0 re-runs CalOrderQty only if it was not already 0.
                Volume = 0;
                VolumeDecimal = 0;
                // In lot mode the input maximum is the RemainQty of the moment;
                // CalcFutuCommandInfo updates it again after each reload.
                VolumeMaxnum = RemainQty;
                VolumeStepValue = 1;
                ValumeQtyUnit = "手";
                KJQty1_Content = KJQty1.ToString();
                KJQty2_Content = KJQty2.ToString();
                KJQty3_Content = KJQty3.ToString();
               

            }
            else
            {
                IsShowAllot = false;
                Volume = 0;
                VolumeStepValue = 1;
                VolumeDecimal = 2;
                VolumeMaxnum = 100;
                ValumeQtyUnit = "%";
                KJQty1_Content = KJQty1_p.ToString() + "%";
                KJQty2_Content = KJQty2_p.ToString() + "%";
                KJQty3_Content = KJQty3_p.ToString() + "%";
            }
           
                       
        }
        #endregion
        #region 可切换属性
        /// <summary>
        /// 委托数量单位
        /// </summary>
        private string _ValumeQtyUnit = "手";

        /// <summary>
        /// 委托数量单位
        /// </summary>
        public string ValumeQtyUnit
        {
            get { return _ValumeQtyUnit; }
            set { SetProperty(ref _ValumeQtyUnit, value); }
        }

        /// <summary>
        /// 单位步长，用于调整输入框的步长
        /// 股票以最小单位手为步长，和期权中最小单位的步长不同
        /// </summary>
        private double volumeStepValue = 100;
        /// <summary>
        /// 单位步长，用于调整输入框的步长
        /// </summary>
        public double VolumeStepValue
        {
            // Starts at 100, but SetQJIsEnabled sets it to 1 in both modes.
            get { return volumeStepValue; }
            set { SetProperty(ref volumeStepValue, value); }
        }

        private long volumeMaxnum = 0;
        /// <summary>
        /// 单位数量的最大值
        /// </summary>
        public long VolumeMaxnum
        {
            get { return volumeMaxnum; }
            set { SetProperty(ref volumeMaxnum, value); }
        }

        private int volumeDecimal = 0;
        /// <summary>
        /// 数量精度
        /// </summary>
        public int VolumeDecimal
        {
            // 0 decimals in lot mode and 2 in percentage mode, while Volume itself is a long.
            get { return volumeDecimal; }
            set { SetProperty(ref volumeDecimal, value); }
        }
        #endregion
        #region 可切换属性
        /// <summary>
        /// 是否显示配比方式
        /// </summary>
        private bool isShowAllot;
        /// <summary>
        /// 是否显示配比方式
        /// </summary>
        public bool IsShowAllot
        {
            get { return isShowAllot; }
            set { SetProperty(ref isShowAllot, value); }
        }
        /// <summary>
        /// 确定按钮的BackGround
        /// </summary>
        private Brush _okBtnBackGround;
        /// <summary>
        /// 确定按钮的BackGround
        /// </summary>
        public Brush okBtnBackGround
        {
            // Switched between the buy and sell brushes by ReceiveCommandSumInfoByArgs; they stay
            // on the buy brushes when order_dir is neither 1 nor 2.
            get { return _okBtnBackGround; }
            set { SetProperty(ref _okBtnBackGround, value); }
        }

        /// <summary>
        /// 确定按钮的ForeGround
        /// </summary>
        private Brush _okBtnForeGround;
        /// <summary>
        /// 确定按钮的ForeGround
        /// </summary>
        public Brush okBtnForeGround
        {
            get { return _okBtnForeGround; }
            set { SetProperty(ref _okBtnForeGround, value); }
        }
        #endregion
        #region 快捷下单设置项
        /// <summary>
        /// 快捷下单设置项，快捷值1
        /// </summary>
        private int kJQty1 = 100;
        /// <summary>
        /// 快捷下单设置项，快捷值1
        /// </summary>
        public int KJQty1
        {
            // Default 100, replaced by shortcut_value1 in GetSetParamValue; in lot mode
            // KJCalOrderQty caps it at RemainQty.
            get { return kJQty1; }
            set { SetProperty(ref kJQty1, value); }
        }

        /// <summary>
        /// 快捷下单设置项，快捷值2
        /// </summary>
        private int kJQty2 = 200;
        /// <summary>
        /// 快捷下单设置项，快捷值2
        /// </summary>
        public int KJQty2
        {
            get { return kJQty2; }
            set { SetProperty(ref kJQty2, value); }
        }

        /// <summary>
        /// 快捷下单设置项，快捷值3
        /// </summary>
        private int kJQty3 = 500;
        /// <summary>
        /// 快捷下单设置项，快捷值3
        /// </summary>
        public int KJQty3
        {
            get { return kJQty3; }
            set { SetProperty(ref kJQty3, value); }
        }

        /// <summary>
        /// 快捷下单设置项，快捷值1
        /// </summary>
        private int kJQty1_p = 20;
        /// <summary>
        /// 快捷下单设置项，快捷值1
        /// </summary>
        public int KJQty1_p
        {
            // The percentage shortcuts come from shortcut_value4 to shortcut_value6, with defaults
            // 20, 30 and 50, and KJCalOrderQty puts them into Volume without a cap.
            get { return kJQty1_p; }
            set { SetProperty(ref kJQty1_p, value); }
        }
        /// <summary>
        /// 快捷下单设置项，快捷值2
        /// </summary>
        private int kJQty2_p = 30;
        /// <summary>
        /// 快捷下单设置项，快捷值2
        /// </summary>
        public int KJQty2_p
        {
            get { return kJQty2_p; }
            set { SetProperty(ref kJQty2_p, value); }
        }

        /// <summary>
        /// 快捷下单设置项，快捷值3
        /// </summary>
        private int kJQty3_p = 50;
        /// <summary>
        /// 快捷下单设置项，快捷值3
        /// </summary>
        public int KJQty3_p
        {
            get { return kJQty3_p; }
            set { SetProperty(ref kJQty3_p, value); }
        }
        #endregion

        /// <summary>
        /// 期货输入单位
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> allotTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
        /// <summary>
        /// 委托数量类型
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> AllotTypeInfos
        {
            // Allocation modes filled in Init: 1 splits in proportion to unfinished quantity, 2 in
            // proportion to total minus cancelled, 3 one lot at a time round-robin; see
            // CalOrderQtyByAllotType.
            get { return allotTypeInfos; }
            set { SetProperty(ref  allotTypeInfos, value); }
        }

        /// <summary>
        /// 当前选中的配比类型
        /// </summary>
        private OrderQtyTypeInfo allotTypeInfo;
        public OrderQtyTypeInfo AllotTypeInfo
        {
            get { return allotTypeInfo; }
            set
            {
                // A new allocation mode recomputes the split at once and publishes the account
                // list so subscribers see the new per-account quantities.
                SetProperty(ref  allotTypeInfo, value);
                CalOrderQty();
                EventAggregator.GetEvent<PubSubEvent<List<FutuCommandAccuntInfo>>>().Publish(futuCommandInfoModels);
            }
        }
        #region 快捷下单

       

        /// <summary>
        /// 确认命令
        /// </summary>
        private ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // The Telerik DelegateCommand passes the command parameter to DoOK, which
                    // ignores it.
                    okCommand = new Telerik.Windows.Controls.DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }
        /// <summary>
        /// 执行确认命令
        /// </summary>
        /// <param name="a"></param>
        private void DoOK(object a)
        {
            SendOrder();
        }


        /// <summary>
        /// 全量快捷方式
        /// </summary>
        private ICommand _AllQtyCommand;

        public ICommand AllQtyCommand
        {
            get
            {
                _AllQtyCommand = _AllQtyCommand ?? new Telerik.Windows.Controls.DelegateCommand((a) =>
                {
                    // The full-quantity shortcut sets the whole RemainQty in lot mode, or 100
                    // percent in either percentage mode.
                    if (QtyTypeInfo.Qty_type==1)
                    {
                        Volume = RemainQty;
                    }
                    else
                    {
                        Volume = 100;
                    }
                });
                return _AllQtyCommand;
            }
        }

        /// <summary>
        /// 快捷数量1的快捷方式
        /// </summary>
        private ICommand _KJ1Command;

        public ICommand KJ1Command
        {
            get
            {
                _KJ1Command = _KJ1Command ?? new Telerik.Windows.Controls.DelegateCommand((a) =>
                {
                    // Each shortcut button passes its index to KJCalOrderQty; an index outside 1
                    // to 3 leaves Volume unchanged.
                    KJCalOrderQty(1);
                });
                return _KJ1Command;
            }
        }
        /// <summary>
        /// 快捷数量2的快捷方式
        /// </summary>
        private ICommand _KJ2Command;

        public ICommand KJ2Command
        {
            get
            {
                _KJ2Command = _KJ2Command ?? new Telerik.Windows.Controls.DelegateCommand((a) =>
                {
                    KJCalOrderQty(2);
                });
                return _KJ2Command;
            }
        }

        /// <summary>
        /// 快捷数量3的快捷方式
        /// </summary>
        private ICommand _KJ3Command;

        public ICommand KJ3Command
        {
            get
            {
                _KJ3Command = _KJ3Command ?? new Telerik.Windows.Controls.DelegateCommand((a) =>
                {
                    KJCalOrderQty(3);
                });
                return _KJ3Command;
            }
        }
        #endregion
        /// <summary>
        /// 根据页面选择的类型，普通或者指令汇总
        /// 通过ViewModel属性的改变，重新发送一组信息，避免下单之后界面错乱，应由ViewModel触发
        /// </summary>
        /// <param name="args"></param>
        private void ReceiveCommandSumInfoByArgs(SelectFutuCommandSumEventArg args)
        {
            // Replaces the selection; CommInfos decides which data-center commands
            // CalcFutuCommandInfo keeps afterwards.
            CommInfos = args.CommInfos;
            oper_type = args.oper_type;
            // Display fields are reset to buy defaults first, so a selection whose entries do not
            // set them does not keep values from the previous one.
            CodeText = "";
            DirContent = "买入";
            CommandDir = "买开仓";
            okBtnForeGround = BtnBuyForeGround;
            okBtnBackGround = BtnBuyBackGround;

            //初始化Price
            Price = 0;

            // Every entry overwrites the same single-valued fields. With several summaries, the
            // code, names, directions, comm_id and, with IsAutoPrice, the price all come from the
            // last entry.
            foreach (var c in CommInfos)
            {
                CodeText = c.contrc_code;
                comm_opor = c.comm_opor;
                exch_group_no = c.exch_group_no;
                asset_acco_no = c.asset_acco_no;
                exch_no = c.exch_no;
                Contrc_name = c.ContrcName;
                // Contract multiplier used in the risk-check and confirmation amounts.
                Contract_unit = c.ContrcUnit;
                order_dir = c.comm_dir;
                if (order_dir == 1)
                {
                    DirContent = "买入";
                    okBtnForeGround = BtnBuyForeGround;
                    okBtnBackGround = BtnBuyBackGround;
                }

                else if (order_dir == 2)
                {
                    DirContent = "卖出";
                    okBtnForeGround = BtnSellForeGround;
                    okBtnBackGround = BtnSellBackGround;
                }
                //交易方向
                contrc_dir = c.contrc_dir;
                // contrc_dir 1, 2 and 3 select open, close and close-today, and in each case
                // CommandDir follows order_dir.
                if (contrc_dir == 1)
                {
                    IsSelectOpen = true;
                    IsSelectClose = false;
                    IsSelectCloseToday = false;
                    if (order_dir == 1)
                    {
                        CommandDir = "buy";
                    }
                    else if (order_dir == 2)
                    {
                        CommandDir = "sell";
                    }
                }
                else if (contrc_dir == 2)
                {
                    IsSelectOpen = false;
                    IsSelectClose = true;
                    IsSelectCloseToday = false;
                    if (order_dir == 1)
                    {
                        CommandDir = "buy";
                    }
                    else if (order_dir == 2)
                    {
                        CommandDir = "sell";
                    }
                }
                else if (contrc_dir == 3)
                {
                    IsSelectOpen = false;
                    IsSelectClose = false;
                    IsSelectCloseToday = true;
                    if (order_dir == 1)
                    {
                        CommandDir = "buy";
                    }
                    else if (order_dir == 2)
                    {
                        CommandDir = "sell";
                    }
                }
                comm_id = c.row_id;//指令序号必传
                // Summed over all entries; the field is not cleared at the start of this method.
                comm_qty = comm_qty + (long)c.comm_qty;
                // With IsAutoPrice off, Price stays at the 0 set above, and SendOrder refuses to
                // send until a price is entered.
                if (IsAutoPrice == true)
                {
                    Price = c.comm_limit_price;
                }
            }
            // Rebuilds the account list and RemainQty for the new selection, and with IsAutoQty
            // also Volume.
            CalcFutuCommandInfo();

        }
        #region 期货指令配比
        /// <summary> 
        /// 买卖方向，传指令序号时必传(1:买(只在委托回报中有效) 2:卖(只在委托回报中有效))
        /// </summary>
        private int _order_dir;
        public int order_dir
        {
            get { return _order_dir; }
            set { SetProperty(ref _order_dir, value); }
        }

        /// <summary>
        /// 发送订单
        /// </summary>
        private void SendOrder()
        {
            // The sequence is: validate inputs, get a batch number, recompute the split, build and
            // optionally confirm the rows, send each row, show the results, then reload commands.
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("SendOrder");
            // Only null is rejected here; ReceiveCommandSumInfoByArgs sets the code to an empty
            // string before filling it.
            if (CodeText == null)
            {
                Alert("请先选择一个合约！");
                return;
            }
            if (Volume <= 0)
            {
                Alert("请输入正确的数量！");
                return;
            }

            // Zero and negative prices are rejected along with anything under 0.000001.
            if (Price < 0.000001)
            {
                Alert("请输入正确的价格！");
                return;
            }
            var op = OperatorManager.Instance.GetOperatorInfo();

            //获取本次下单的批号
            int order_batch_no = op.GetOrderBatchNo();
            // A batch number of 0 from GetOrderBatchNo counts as failure; all orders of this send
            // share the number.
            if (order_batch_no == 0)
            {
                Alert("获取订单批号失败");
                return;
            }
            // Recomputes the split even when Volume is unchanged, so the rows follow the latest
            // command data.
            CalOrderQty();
            // orderInfoRsps is rebuilt inside OrderConfirm, which also shows the dialog when
            // confirmation before sending is on.
            if (OrderConfirm() != true)
                return;

            // One request per row; OrderConfirm has already split each account's quantity into
            // rows of at most the contract's MaxQty.
            foreach (HintOrderInfo hintOrderInfo in orderInfoRsps)
            {
                ReqFunctdfutuL_4_11DTO dtos = new ReqFunctdfutuL_4_11DTO(op.CommonDTO);
                dtos.order_batch_no = order_batch_no;
                dtos.exch_group_no = hintOrderInfo.Exch_Group_No;
                dtos.asset_acco_no = hintOrderInfo.Asset_Acco_No;
                dtos.exch_no = hintOrderInfo.ExchangeNo;
                dtos.contrc_code = this.CodeText;
                dtos.comm_id = hintOrderInfo.comm_id;  //原指令序号
                dtos.order_dir = hintOrderInfo.Direction;
                dtos.contrc_dir = hintOrderInfo.CombOffsetFlag;
                dtos.hedge_type = hintOrderInfo.Hedge_Type; //套保编号
                dtos.order_qty = hintOrderInfo.VolumeTotalOriginal;

                if (dtos.order_qty != 0)
                {
                    int Precision = hintOrderInfo.Precision;
                    // Every account is sent at the window's Price; with precision 2, a price of
                    // 4501.237 becomes 4501.24.
                    dtos.order_price = Math.Round((double)this.Price, Precision); //根据合约定义的精度，进行四舍五入
                    dtos.order_oper_way = "37";//期货组合下达功能
                    //发报单交易
                    LDsdkDefineEx.LDFastMessageAdapter message = new LDsdkDefineEx.LDFastMessageAdapter();
                    string errMsg = "";
                    // On failure the reason is logged and kept as the row's Remark; the loop
                    // continues with the next row.
                    if (op.TradeLogic.SyncSend(dtos, ref errMsg, ref message))
                    {
                        hintOrderInfo.Remark = "订单发送成功";
                        hintOrderInfo.ReturnFlag = true;
                        message.FreeMsg();
                    }
                    else
                    {
                        MessageManager.MessageLogCenter.Instance.AddErrorMessage(errMsg);
                        hintOrderInfo.Remark = errMsg;
                        hintOrderInfo.ReturnFlag = false;
                    }
                }
            }

            // The result dialog receives the same rows, now carrying each send's Remark and
            // ReturnFlag.
            if (IsAfterConfirm)
            {
                FutuGroupOrderHintDlgViewModel viewmodel = new FutuGroupOrderHintDlgViewModel();
                viewmodel.SerOrderResult(orderInfoRsps);
                base.ShowDialog<FutuGroupOrderHintDlgView>(viewmodel);
            }
            // Unless IsAutoSaveQty is on, Volume is cleared, which re-runs CalOrderQty when it was
            // nonzero.
            if (!IsAutoSaveQty)
            {
                Volume = 0;
            }
            // Reloads the commands so RemainQty and each account's remaining quantity reflect what
            // the data center now shows.
            CalcFutuCommandInfo();
        }

        /// <summary>
        /// Rebuilds orderInfoRsps from the current split and returns whether to send. It returns
        /// true directly, false when no rows result, or the confirmation dialog's result when
        /// IsBeforConfirm is on.
        /// </summary>
        private bool? OrderConfirm()
        {
            FutuOrderConfirmViewModel orderConfirm = new FutuOrderConfirmViewModel(false);
            orderConfirm.OrderPrice = this.Price.ToString();
            orderConfirm.ContrcCode = this.CodeText;
            orderConfirm.ContrcName = this.Contrc_name;
            orderConfirm.ExchangeName = DictSubEntryConverter.GetDictByFiled("exch_no", exch_no.ToString());
            // Totals cover all accounts; amount = total lots × Price × Contract_unit.
            var totalQty = futuCommandInfoModels.Sum(a => a.CalcelOrderQty);
            orderConfirm.OrderQty = totalQty.ToString();
            orderConfirm.OrderAmt = totalQty * Price * Contract_unit;
            orderConfirm.CallType = ConfigType.CTFUTU_QUICKORDER;
            orderInfoRsps.Clear();
            foreach (var item in futuCommandInfoModels)
            {
                // Accounts with no split quantity produce no rows.
                if (item.CalcelOrderQty != 0)
                {
                    // Contract info is looked up by the account's exchange and the window's
                    // CodeText; without it the account produces no rows.
                    var data = DataToNoMap.Instance.GetContractCodeInfo(item.exch_no, this.CodeText);
                    if (data != null)
                    {
                        int OrderQty = (int)data.MaxQty;
                        long calOrderQty = item.CalcelOrderQty;
                        // Same splitting as ExeCommandInputInfoByArgs: 7 lots with MaxQty 10 gives
                        // one row of 7, and 23 lots gives rows of 3, 10 and 10.
                        do
                        {
                            HintOrderInfo hintOrderInfo = new HintOrderInfo();
                            hintOrderInfo.comm_id = item.comm_id;
                            hintOrderInfo.Product_Name = item.Product_Name;
                            hintOrderInfo.Exch_Group_Name = item.Exch_group_name;
                            hintOrderInfo.Direction = item.comm_dir;
                            hintOrderInfo.CombOffsetFlag = item.contrc_dir;

                            if (calOrderQty != 0)
                            {
                                hintOrderInfo.VolumeTotalOriginal = calOrderQty % OrderQty == 0 ? OrderQty : calOrderQty % OrderQty;
                            }
                            else
                            {
                                hintOrderInfo.VolumeTotalOriginal = 0;
                            }

                            hintOrderInfo.LimitPrice = this.Price;
                            hintOrderInfo.Execution_amt = this.Price * item.CalcelOrderQty * Contract_unit;
                            hintOrderInfo.ContrcName = this.Contrc_name;
                            hintOrderInfo.ContrcCode = this.CodeText;
                            hintOrderInfo.ExchangeName = orderConfirm.ExchangeName;
                            // Account numbers, hedge type and precision are copied onto the row
                            // because SendOrder builds its requests from the rows alone.
                            hintOrderInfo.Product_No = item.pd_no;
                            hintOrderInfo.Exch_Group_No = item.exch_group_no;
                            hintOrderInfo.Asset_Acco_No = item.asset_acco_no;
                            hintOrderInfo.ExchangeNo = item.exch_no;
                            hintOrderInfo.Hedge_Type = item.hedge_type;
                            hintOrderInfo.Precision = item.Precision;
                            orderInfoRsps.Add(hintOrderInfo);

                            calOrderQty -= (long)hintOrderInfo.VolumeTotalOriginal;
                        } while (calOrderQty >= OrderQty);
                    }
                }
            }

            // With no rows, the send ends here with an error message.
            if (orderInfoRsps.Count == 0)
            {
                AlertError("没有符合下单操作的记录", 13);
                return false;
            }
            orderConfirm.SetHintOrderInfo(orderInfoRsps);
            // With IsBeforConfirm off, the rows are accepted without showing the dialog.
            if (!IsBeforConfirm)
            {
                return true;
            }
            WELVAVEX.Client.Commom.LogHelper.Logger.Debug("期货确认下达");
            // The dialog result is passed back as is; false and null both stop SendOrder.
            return base.ShowDialog<TradingInfo.FutuOrderConfirmView>(orderConfirm);
        }

        /// <summary>
        /// 按照配比方式计算指令
        /// </summary>
        /// <param name="AllotType">配比方式</param>
        private void CalOrderQtyByAllotType(int AllotType)
        {
            //根据AllotTypeInfo的选择情况，刷新计算后的futuCommandInfoModels内容
            if (AllotType == 3)
            {
                // Average allocation: each round gives one lot, in list order, to every account
                // that still has unfinished quantity, until volume lots are placed. For example,
                // volume 5 over accounts with room 10, 1 and 10 ends at 2, 1 and 2.
                int count = 0;
                int maxCount = 0;

                while (count < volume)
                {
                    foreach (FutuCommandAccuntInfo futuCommandInfoModel in futuCommandInfoModels)
                    {
                        if (futuCommandInfoModel.CalcelOrderQty < (futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty))
                        {
                            futuCommandInfoModel.CalcelOrderQty++;
                            count++;
                            if (count == volume)
                            {
                                break;
                            }
                        }
                    }
                    maxCount++;
                    // The rounds are limited to volume; when no account has room left, count stops
                    // growing and this limit is what ends the loop.
                    if (maxCount >= volume)
                    {
                        break;
                    }
                }
            }
            else if (AllotType == 2)
            {
                // Total-quantity allocation: shares follow commanded minus cancelled, which still
                // includes the ordered part, so a share can exceed what is left and is capped
                // below.
                double sum = futuCommandInfoModels.Sum(a => a.comm_qty - a.comm_cancel_qty);
                // With a zero sum, the accounts keep the 0 that CalOrderQty set.
                if (sum == 0)//防止除数为0
                {
                    return;
                }
                foreach (FutuCommandAccuntInfo futuCommandInfoModel in futuCommandInfoModels)
                {
                    // For example, volume 10 over accounts with 30 and 10 (none ordered): 30/40×10
                    // = 7.5 → 7 and 10/40×10 = 2.5 → 2, sum 9; the top-up then raises the first
                    // account to 8.
                    futuCommandInfoModel.CalcelOrderQty = (long)((futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty) / sum * volume);
                    if (futuCommandInfoModel.CalcelOrderQty > (futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty))
                    {
                        futuCommandInfoModel.CalcelOrderQty = (long)(futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty);
                    }
                }
                // Rounding down can leave the sum short. These passes add one lot to each
                // account, in list order, until the sum reaches volume or no account has room left.
                while (futuCommandInfoModels.Any(a => a.CalcelOrderQty < (a.comm_qty - a.comm_cancel_qty - a.order_qty)))
                foreach (FutuCommandAccuntInfo futuCommandInfoModel in futuCommandInfoModels)
                {
                    //补足差额，如若满足直接返回
                    if (futuCommandInfoModels.Sum(a => a.CalcelOrderQty) == volume)
                    {
                        return;
                    }
                    else
                    {
                        if (futuCommandInfoModel.CalcelOrderQty < (futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty))
                        {
                            futuCommandInfoModel.CalcelOrderQty++;
                        }
                    }
                }
            }
            else//AllotTypeInfo.Qty_type == 1
            {
                // Unfinished-quantity allocation: shares follow each account's remaining quantity,
                // are truncated, then capped at that remaining quantity.
                double sum = futuCommandInfoModels.Sum(a => a.comm_qty - a.comm_cancel_qty - a.order_qty);
                if (sum == 0)//防止除数为0
                {
                    return;
                }
                foreach (FutuCommandAccuntInfo futuCommandInfoModel in futuCommandInfoModels)
                {
                    // For example, volume 5 over two accounts with 3 remaining each: 2.5 → 2 each,
                    // sum 4; the pass below raises the first to 3 and then returns at 5.
                    futuCommandInfoModel.CalcelOrderQty = (long)((futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty) / sum * volume);
                    if (futuCommandInfoModel.CalcelOrderQty > (futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty))
                    {
                        futuCommandInfoModel.CalcelOrderQty = (long)(futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty);
                    }
                }
                // A single pass adds at most one lot per account. For whole lots this closes the
                // gap whenever volume does not exceed the total remaining, because each truncated
                // share loses less than one lot. When volume is larger, every account is already
                // capped full.
                foreach (FutuCommandAccuntInfo futuCommandInfoModel in futuCommandInfoModels)
                {
                    //补足差额，如若满足直接返回
                    if (futuCommandInfoModels.Sum(a => a.CalcelOrderQty) == volume)
                    {
                        return;
                    }
                    else
                    {
                        if (futuCommandInfoModel.CalcelOrderQty < (futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty))
                        {
                            futuCommandInfoModel.CalcelOrderQty++;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// 调用计算
        /// </summary>
        /// <returns></returns>
        private void CalOrderQty()
        {
            // Recomputes every account's CalcelOrderQty from Volume: through the chosen allocation
            // mode in lot mode, or per account in the two percentage modes. The account list is
            // published after myDispatachInvoke returns.
            myDispatachInvoke(() =>
            {
                // With no accounts, or no quantity mode yet, nothing is computed, though the list
                // is still published below.
                if (futuCommandInfoModels.Count == 0 || QtyTypeInfo == null)
                {
                    return;
                }
                if (QtyTypeInfo.Qty_type == 1)
                {
                    foreach (var futuCommandInfoModel in futuCommandInfoModels)
                    {
                        // Reset so the allocation starts from zero; the allocation modes that
                        // return early on a zero sum leave these zeros in place.
                        futuCommandInfoModel.CalcelOrderQty = 0;
                    }
                    CalOrderQtyByAllotType(AllotTypeInfo.Qty_type);
                }
                else if (QtyTypeInfo.Qty_type == 2)//总量比例
                {
                    foreach (var futuCommandInfoModel in futuCommandInfoModels)
                    {
                        // Percentage of each command's total, floored: 30 percent of 50 lots is
                        // 15, lowered to the remaining quantity when less is left.
                        futuCommandInfoModel.CalcelOrderQty = (long)Math.Floor((futuCommandInfoModel.comm_qty * Volume) / 100);
                        if (futuCommandInfoModel.CalcelOrderQty > (futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty))
                        {
                            futuCommandInfoModel.CalcelOrderQty = (long)(futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty);
                        }
                    }
                }
                else if (QtyTypeInfo.Qty_type == 3)
                {
                    foreach (var futuCommandInfoModel in futuCommandInfoModels)
                    {
                        // Percentage of what is left: 30 percent of 7 remaining lots is 2.1,
                        // truncated to 2.
                        double balanceQty = futuCommandInfoModel.comm_qty - futuCommandInfoModel.comm_cancel_qty - futuCommandInfoModel.order_qty;
                        futuCommandInfoModel.CalcelOrderQty = (long)((balanceQty * Volume) / 100);
                        if (futuCommandInfoModel.CalcelOrderQty > balanceQty)
                        {
                            futuCommandInfoModel.CalcelOrderQty = (long)balanceQty;
                        }
                    }
                }
            });
            // Subscribers receive the same list object with the updated split quantities.
            EventAggregator.GetEvent<PubSubEvent<List<FutuCommandAccuntInfo>>>().Publish(futuCommandInfoModels);
        }
        #endregion
        /// <summary>
        /// With no quantity mode, a shortcut does nothing. In lot mode the value is capped at
        /// RemainQty, so a 500-lot shortcut with 120 remaining sets Volume to 120. In percentage
        /// mode the percent value is used as it stands.
        /// </summary>
        private void KJCalOrderQty(int btn)
        {
            if (QtyTypeInfo == null)
            {
                return;
            }
            if (QtyTypeInfo.Qty_type == 1)
            {
                switch (btn)
                {
                    case 1:
                        Volume = KJQty1 > RemainQty ? RemainQty : KJQty1;
                        break;
                    case 2:
                        Volume = KJQty2 > RemainQty ? RemainQty : KJQty2;
                        break;
                    case 3:
                        Volume = KJQty3 > RemainQty ? RemainQty : KJQty3;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (btn)
                {
                    case 1:
                        Volume = KJQty1_p;
                        break;
                    case 2:
                        Volume = KJQty2_p;
                        break;
                    case 3:
                        Volume = KJQty3_p;
                        break;
                    default:
                        break;
                }
            }
        }

        //动态计算合约信息
        public void CalcFutuCommandInfo()
        {
            // Rebuilds the account list from the data center's current futures commands, so
            // cancelled or filled quantities are taken into account. It runs after each selection
            // and after each SendOrder.
            var futuCommandInfoModelList = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo();
            //此处重新计算，防止出现已撤单或可下单数量为0的情况
            futuCommandInfoModels.Clear();
            // RemainQty restarts at 0 and is summed over matched commands only.
            RemainQty = 0;
            WELVAVEX.Client.Commom.EventArgs.FutuCommIdListEventArg args = new FutuCommIdListEventArg();
            foreach (FutuCommandInfoModel item in futuCommandInfoModelList)
            {
                // A command matches when its batch number equals that of any selected summary, so
                // one summary can bring in several account-level commands.
                if (CommInfos.Exists(a => a.comm_batch_no == item.comm_batch_no))
                {
                    RemainQty += (long)(item.comm_qty - item.order_qty - item.comm_cancel_qty);
                    // Fresh wrappers replace the previous ones, so split quantities from before
                    // the reload are not kept on them.
                    FutuCommandAccuntInfo model = new FutuCommandAccuntInfo(item);
                    futuCommandInfoModels.Add(model);
                    args.CommIdList.Add(item.comm_id);
                }
            }
            // In percentage mode, and also when no mode is set yet, the maximum is 100.
            if (QtyTypeInfo!=null&&QtyTypeInfo.Qty_type==1)
            {
                VolumeMaxnum = RemainQty;
            }
            else
            {
            VolumeMaxnum = 100;
            }
            
            // The automatic quantity applies only when oper_type is 1: the whole remainder in lot
            // mode, or 100 percent in percentage mode unless nothing remains. A changed Volume
            // re-runs CalOrderQty.
            if (this.IsAutoQty && this.oper_type == 1 && QtyTypeInfo != null && QtyTypeInfo.Qty_type==1)
            {
                Volume = RemainQty;
            }
            else if (this.IsAutoQty && this.oper_type == 1 && QtyTypeInfo != null &&  QtyTypeInfo.Qty_type != 1)
            {
                Volume = RemainQty == 0 ? 0: 100;
            }
            // Both the account list and the matched comm_id list are published for other
            // subscribers.
            EventAggregator.GetEvent<PubSubEvent<List<FutuCommandAccuntInfo>>>().Publish(futuCommandInfoModels);
            EventAggregator.GetEvent<PubSubEvent<FutuCommIdListEventArg>>().Publish(args);
        }

        /// <summary>
        /// 交易中指令信息汇总
        /// </summary>
        List<FutuCommandAccuntInfo> futuCommandInfoModels = new List<FutuCommandAccuntInfo>();

        /// <summary>
        /// Does no setup; Init has to be called before the view model is used.
        /// </summary>
        public FutuCommandExeViewModel()
        {

        }

        public void Init()
        {
            this.DirContent = "买入";
            // ReceiveCommandSumInfoByArgs loads a selection into the window, and
            // ExeCommandInputInfoByArgs sends a whole batch at once.
            EventAggregator.GetEvent<PubSubEvent<SelectFutuCommandSumEventArg>>().Subscribe(ReceiveCommandSumInfoByArgs);
            //交易窗口指令汇总取参数带入
            EventAggregator.GetEvent<PubSubEvent<SelectFutuCommandSumExeArg>>().Subscribe(ExeCommandInputInfoByArgs);
            // FindResource throws when a key is missing, and the casts require the foregrounds to
            // be SolidColorBrush and the backgrounds LinearGradientBrush.
            BtnBuyForeGround = (SolidColorBrush)Application.Current.FindResource("BuyButton.Static.Foreground");
            BtnBuyBackGround = (LinearGradientBrush)Application.Current.FindResource("BuyButton.Static.Background");

            BtnSellForeGround = (SolidColorBrush)Application.Current.FindResource("SellButton.Static.Foreground");
            BtnSellBackGround = (LinearGradientBrush)Application.Current.FindResource("SellButton.Static.Background");


            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();
            // Settings are loaded before the mode lists exist; the captions are filled once
            // QtyTypeInfo is first set.
            GetSetParamValue();

            // The lists and defaults are queued through Dispatcher.BeginInvoke. Until that work
            // runs, QtyTypeInfo is null, and CalOrderQty and KJCalOrderQty do nothing.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                AllotTypeInfos.Add(new OrderQtyTypeInfo("未完成比例", 1));
                AllotTypeInfos.Add(new OrderQtyTypeInfo("总量比例", 2));
                AllotTypeInfos.Add(new OrderQtyTypeInfo("平均分配", 3));

                QtyTypeInfos.Add(new OrderQtyTypeInfo("绝对数量", 1));
                QtyTypeInfos.Add(new OrderQtyTypeInfo("总量比例", 2));
                QtyTypeInfos.Add(new OrderQtyTypeInfo("未完成比例", 3));
                // AllotTypeInfo is set before QtyTypeInfo, so its setter's CalOrderQty finds no
                // mode and only publishes the list. Setting QtyTypeInfo then enters lot mode
                // through SetQJIsEnabled.
                if (AllotTypeInfo == null)
                {
                    AllotTypeInfo = AllotTypeInfos.FirstOrDefault();
                }
                if (QtyTypeInfo == null)
                {
                    QtyTypeInfo = QtyTypeInfos.FirstOrDefault();

                }
            }), "Init");
        }

        /// <summary>
        /// 获取参数设置项
        /// </summary>
        private void GetSetParamValue()
        {
            // Reads every quick-order setting from ConfigCenter with the defaults shown; it is
            // called from Init and after the settings dialog is confirmed.
            KJQty1 = ConfigCenter.Instance.GetConfigInt(ConfigType.CTFUTU_QUICKORDER, "shortcut_value1", 100);
            KJQty2 = ConfigCenter.Instance.GetConfigInt(ConfigType.CTFUTU_QUICKORDER, "shortcut_value2", 200);
            KJQty3 = ConfigCenter.Instance.GetConfigInt(ConfigType.CTFUTU_QUICKORDER, "shortcut_value3", 500);
            KJQty1_p = ConfigCenter.Instance.GetConfigInt(ConfigType.CTFUTU_QUICKORDER, "shortcut_value4", 20);
            KJQty2_p = ConfigCenter.Instance.GetConfigInt(ConfigType.CTFUTU_QUICKORDER, "shortcut_value5", 30);
            KJQty3_p = ConfigCenter.Instance.GetConfigInt(ConfigType.CTFUTU_QUICKORDER, "shortcut_value6", 50);
            IsAutoPrice = ConfigCenter.Instance.GetConfigBool(ConfigType.CTFUTU_QUICKORDER, "auto_limt_price", false);
            IsAutoQty = ConfigCenter.Instance.GetConfigBool(ConfigType.CTFUTU_QUICKORDER, "auto_qty", false);
            IsAutoSaveQty = ConfigCenter.Instance.GetConfigBool(ConfigType.CTFUTU_QUICKORDER, "auto_save_qty", false);
            RefreshTime = ConfigCenter.Instance.GetConfigInt(ConfigType.CTFUTU_QUICKORDER, "refresh_time", 0);
            // The confirmations before and after sending default to on.
            IsBeforConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.CTFUTU_QUICKORDER, "befor_confirm", true);
            IsAfterConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.CTFUTU_QUICKORDER, "after_confirm", true);
            // focus_type 1 puts focus on OK, and any other value puts it on Cancel.
            IsFocusOK = ConfigCenter.Instance.GetConfigInt(ConfigType.CTFUTU_QUICKORDER, "focus_type", 1) == 1 ? true : false;
            IsFocusCancel = !IsFocusOK;

            // The cancel confirmation comes from the CTFUTU_WTHQUERY group and the multiple-order
            // flag from CTFUTU_COMMANDEXE, not from the quick-order group.
            IsBeforCancelConfirm = ConfigCenter.Instance.GetConfigBool(ConfigType.CTFUTU_WTHQUERY, "is_befor_cancel_confirm", true);

            CanExeOneCommand= ConfigCenter.Instance.GetConfigBool(ConfigType.CTFUTU_COMMANDEXE, "can_exe_one_command", false);
        }

        #region 设置项属性
        /// <summary>
        /// 是否自动获取价格
        /// </summary>
        public bool IsAutoPrice
        {
            get { return isAutoPrice; }
            set { SetProperty(ref  isAutoPrice, value); }
        }
        /// <summary>
        /// 是否自动获取数量
        /// </summary>
        public bool IsAutoQty
        {
            get { return isAutoQty; }
            set { SetProperty(ref  isAutoQty, value); }
        }
        /// <summary>
        /// 是否自动保存数量
        /// </summary>
        public bool IsAutoSaveQty
        {
            get { return isAutoSaveQty; }
            set { SetProperty(ref  isAutoSaveQty, value); }
        }
        /// <summary>
        /// 刷新时间
        /// </summary>
        public int? RefreshTime
        {
            get { return refreshTime; }
            set
            {
                // Null is stored as 0, so RefreshTime holds a value after any assignment.
                if (value == null)
                {
                    value = 0;
                }
                SetProperty(ref  refreshTime, value);
            }
        }
        /// <summary>
        /// 交易前是否确认
        /// </summary>
        public bool IsBeforConfirm
        {
            get { return isBeforConfirm; }
            set { SetProperty(ref  isBeforConfirm, value); }
        }
        /// <summary>
        /// 交易后是否弹出报单交易确认tips
        /// </summary>
        public bool IsAfterConfirm
        {
            get { return isAfterConfirm; }
            set { SetProperty(ref  isAfterConfirm, value); }
        }
        /// <summary>
        /// 交易前焦点是否在确认按钮
        /// </summary>
        public bool IsFocusOK
        {
            get { return isFocusOK; }
            set { SetProperty(ref  isFocusOK, value);  }
        }

        /// <summary>
        /// 交易前焦点是否在取消按钮上
        /// </summary>
        public bool IsFocusCancel
        {
            get { return isFocusCancel; }
            set { SetProperty(ref isFocusCancel, value); }
        }

        /// <summary>
        /// 撤单前是否需要确认
        /// </summary>
        public bool IsBeforCancelConfirm
        {
            get { return isBeforCancelConfirm; }
            set { SetProperty(ref  isBeforCancelConfirm, value); }
        }

        /// <summary>
        /// 快捷下单窗口可同时下多单
        /// </summary>
        public bool CanExeOneCommand
        {
            get { return canExeOneCommand; }
            set { SetProperty(ref  canExeOneCommand, value); }
        }
        #endregion
    }
}
