/*
 * Backs a dialog that re-prices and re-sizes a batch of futures and spot orders, then sends one
 * modify request per order and shows each order's result. The constructor takes the two order
 * lists and routes each row's price change back into this view model, where the link-price flags
 * decide whether the new price is copied to sibling rows. The confirm command works in two phases:
 * the first click can run the availability checks, switches the dialog into feedback mode and
 * sends the requests, and any later click closes the dialog. Replies arrive through callbacks that
 * find their row by the order id text and update the success and failure counters.
 */
using WELVAVEX.Client.Commom.Const;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using InputMode = Telerik.Windows.Controls.InputMode;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// The state moves one way. HaveConfirm, HaveOrdered and the visibility pair start in edit
    /// mode, and the first confirm that passes the check switches them to feedback mode. The only
    /// thing the shown code sets back is HaveConfirm, after a failed availability check.
    /// </summary>
    public class FutuSpotOrderModifyDlgViewModel : LDWindowViewModel
    {
        #region 绑定属性
        /// <summary>
        /// 抬头文本
        /// </summary>
        public string HeaderText { get { return _HeaderText; } set { SetProperty(ref _HeaderText, value); } }

        /// <summary>
        /// DoConfirm replaces this with the feedback title once the availability check has passed.
        /// </summary>
        private string _HeaderText = "订单撤补";


        /// <summary>
        /// 是否已经处理
        /// </summary>
        public Visibility IsOrdered { get { return _IsOrdered; } set { SetProperty(ref _IsOrdered, value); } }

        /// <summary>
        /// Starts collapsed. DoConfirm sets it Visible and IsNotOrdered Collapsed, so the two
        /// always hold opposite values.
        /// </summary>
        private Visibility _IsOrdered = Visibility.Collapsed;

        /// <summary>
        /// 是否已经处理取反
        /// </summary>
        public Visibility IsNotOrdered { get { return _IsNotOrdered; } set { SetProperty(ref _IsNotOrdered, value); } }

        /// <summary>
        /// Has no initializer, so it starts as Visibility.Visible, the enum's default value and the
        /// opposite of _IsOrdered.
        /// </summary>
        private Visibility _IsNotOrdered;

        /// <summary>
        /// 是否已经提交过
        /// </summary>
        public bool HaveOrdered { get { return _HaveOrdered; } set { SetProperty(ref _HaveOrdered, value); } }

        /// <summary>
        /// Set true by the first confirm that passes the availability check, together with the
        /// switch to feedback mode.
        /// </summary>
        private bool _HaveOrdered;

        /// <summary>
        /// 订单总数
        /// </summary>
        public int TotalCount { get { return _TotalCount; } set { SetProperty(ref _TotalCount, value); } }

        /// <summary>
        /// The sum of the sizes of both lists passed to the constructor. For example, 3 futures and
        /// 2 spot orders give 5.
        /// </summary>
        private int _TotalCount = 0;

        /// <summary>
        /// 失败数
        /// </summary>
        public int FailCount { get { return _FailCount; } set { SetProperty(ref _FailCount, value); } }

        /// <summary>
        /// Counts synchronous send failures in both DoModify methods and failed replies in both
        /// callbacks.
        /// </summary>
        private int _FailCount = 0;

        /// <summary>
        /// 成功数
        /// </summary>
        public int SuccessCount { get { return _SuccessCount; } set { SetProperty(ref _SuccessCount, value); } }

        /// <summary>
        /// Raised only by the reply callbacks, once per successful reply, even when no row matches
        /// the reply's tag.
        /// </summary>
        private int _SuccessCount = 0;

        /// <summary>
        /// 期货订单列表
        /// </summary>
        public ObservableCollection<FutuSpotOrderModifyModel> FutuOrderList { get { return _FutuOrderList; } set { SetProperty(ref _FutuOrderList, value); } }

        /// <summary>
        /// Starts empty so the constructor's loops and DoConfirm's Count checks work when no
        /// futures orders are passed. It is replaced only when the list passed in is non-empty.
        /// </summary>
        private ObservableCollection<FutuSpotOrderModifyModel> _FutuOrderList = new ObservableCollection<FutuSpotOrderModifyModel>();

        /// <summary>
        /// 现货订单列表
        /// </summary>
        public ObservableCollection<FutuSpotOrderModifyModel> SpotOrderList { get { return _SpotOrderList; } set { SetProperty(ref _SpotOrderList, value); } }

        /// <summary>
        /// Starts empty for the same reason as the futures list, and is replaced only by a
        /// non-empty spot list.
        /// </summary>
        private ObservableCollection<FutuSpotOrderModifyModel> _SpotOrderList = new ObservableCollection<FutuSpotOrderModifyModel>();

        /// <summary>
        /// 是否连动其他价格
        /// </summary>
        public bool IsLinkPrice { get { return isLinkPrice; } set { SetProperty(ref isLinkPrice, value); } }

        /// <summary>
        /// When this is set and IsAllLinkPrice is not, a price change is copied only to other rows
        /// of the same list that have the same Order_dir and StockCode.
        /// </summary>
        private bool isLinkPrice;

        /// <summary>
        /// 是否全部连动改价
        /// </summary>
        public bool IsAllLinkPrice { get { return _isAllLinkPrice; } set { SetProperty(ref _isAllLinkPrice, value); } }

        /// <summary>
        /// Takes precedence over IsLinkPrice: a price change is copied to every row of the same
        /// list.
        /// </summary>
        private bool _isAllLinkPrice;

        /// <summary>
        /// 终止时间输入控件的输入模式
        /// </summary>
        public InputMode TimeInputMode { get { return timeInputMode; } set { SetProperty(ref timeInputMode, value); } }

        private InputMode timeInputMode;

        /// <summary>
        /// 确定按钮文本
        /// </summary>
        public string ConfirmButtonText { get { return _ConfirmButtonText; } set { SetProperty(ref _ConfirmButtonText, value); } }

        /// <summary>
        /// Becomes the close label after the first confirm, which matches DoConfirm closing the
        /// dialog on any later click.
        /// </summary>
        private string _ConfirmButtonText = "撤补";

        /// <summary>
        /// 是否点击确定
        /// </summary>
        public bool HaveConfirm = false;
        #endregion

        #region 绑定命令


        /// <summary>
        /// Created lazily by the ConfirmCommand getter and reused after that.
        /// </summary>
        private ICommand _ConfirmCommand;

        /// <summary>
        /// Both lists must be non-null because their Count is read directly. An empty list leaves
        /// the matching collection as its empty default.
        /// </summary>
        public FutuSpotOrderModifyDlgViewModel(List<FutuSpotOrderModifyModel> futuOrders, List<FutuSpotOrderModifyModel> spotOrders)
        {
            if (futuOrders.Count > 0)
            {
                TotalCount += futuOrders.Count;
                FutuOrderList = new ObservableCollection<FutuSpotOrderModifyModel>(futuOrders);
            }
            if (spotOrders.Count > 0)
            {
                TotalCount += spotOrders.Count;
                SpotOrderList = new ObservableCollection<FutuSpotOrderModifyModel>(spotOrders);
            }

            // Each row's ChangeAction points at the handler for its own list, so a price edit on a
            // row calls back into this view model.
            foreach (var item in FutuOrderList)
            {
                item.ChangeAction = ChangeFutuPrice;
            }
            foreach (var item in SpotOrderList)
            {
                item.ChangeAction = ChangeSpotPrice;
            }
        }

        /// <summary>
        /// Copies a futures row's NewOrder_price to its sibling rows. Example: rows A (buy X), B
        /// (buy X) and C (sell X). With IsLinkPrice on, editing A copies its price to B only. With
        /// IsAllLinkPrice on, A, B and C all get it, A included.
        /// </summary>
        public void ChangeFutuPrice(FutuSpotOrderModifyModel newprice)
        {
            //改变的不是这个 则不
            if (!FutuOrderList.Contains(newprice))
            {
                // A row that is not in FutuOrderList ends here, so a spot row cannot re-price
                // futures rows.
                return;
            }
            if (IsAllLinkPrice)
            {
                foreach (var item in FutuOrderList)
                {
                    // For each row, IsChangeOthers is cleared only while the price is written and
                    // is set back to true afterwards. This includes the source row, which is
                    // written with its own value.
                    item.IsChangeOthers = false;
                    item.NewOrder_price = newprice.NewOrder_price;
                    item.IsChangeOthers = true;
                }
            }
            else if (IsLinkPrice)
            {
                foreach (var item in FutuOrderList)
                {
                    //不再改自己
                    if (item != newprice && item.Order_dir == newprice.Order_dir && item.StockCode == newprice.StockCode)
                    {
                        item.IsChangeOthers = false;
                        item.NewOrder_price = newprice.NewOrder_price;
                        item.IsChangeOthers = true;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same rules as ChangeFutuPrice, limited to SpotOrderList.
        /// </summary>
        public void ChangeSpotPrice(FutuSpotOrderModifyModel newprice)
        {
            //改变的不是这个 则不
            if (!SpotOrderList.Contains(newprice))
            {
                return;
            }
            if (IsAllLinkPrice)
            {
                foreach (var item in SpotOrderList)
                {
                    item.IsChangeOthers = false;
                    item.NewOrder_price = newprice.NewOrder_price;
                    item.IsChangeOthers = true;
                }
            }
            else if (IsLinkPrice)
            {
                foreach (var item in SpotOrderList)
                {
                    //不再改自己
                    if (item != newprice && item.Order_dir == newprice.Order_dir && item.StockCode == newprice.StockCode)
                    {
                        item.IsChangeOthers = false;
                        item.NewOrder_price = newprice.NewOrder_price;
                        item.IsChangeOthers = true;
                    }
                }
            }
        }

        #region 撤补
        /// <summary>
        /// 撤补命令
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                {
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                }
                return _ConfirmCommand;
            }
        }

        /// <summary>
        /// 撤补操作
        /// </summary>
        private void DoConfirm()
        {
            // The first click validates and sends. Any later click just closes the dialog with a
            // true result.
            if (!HaveConfirm)
            {
                // Set before the check, so the flag is already on while the check runs. It is
                // reset on failure so the user can correct prices and click again.
                HaveConfirm = true;
                string errmsg;
                // The check runs only when the system config flag is true, and it defaults to
                // false. When the flag is off, the && short-circuits and CheckAvail is never
                // called.
                if (ConfigCenter.Instance.GetConfigBool(ConfigType.SysConfig, "IsModifyOrderAvaiCheck", false) && !CheckAvail(out errmsg))
                {
                    Alert(errmsg);
                    HaveConfirm = false;
                    return;
                }
                // From here on the dialog is in feedback mode. The title, the visibility pair,
                // HaveOrdered and the button text all switch together.
                HeaderText = "订单撤补反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                // Spot orders are sent before futures orders. Each row shows the sending message
                // first; a send error or the reply overwrites it later.
                if (SpotOrderList.Count > 0)
                {
                    foreach (var item in SpotOrderList)
                    {
                        item.OrderMsg = "订单撤补发送中。。。";
                    }
                    DoModifySpotOrder();
                }
                if (FutuOrderList.Count > 0)
                {
                    foreach (var item in FutuOrderList)
                    {
                        item.OrderMsg = "订单撤补发送中。。。";
                    }
                    DoModifyFutuOrder();
                }
            }
            else
            {
                Close(true);
            }
        }

        /// <summary>
        /// 撤补期货
        /// </summary>
        private void DoModifyFutuOrder()
        {
            // One operator is fetched per batch, and its CommonDTO seeds every request.
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            foreach (var item in FutuOrderList)
            {
                ReqFunctdfutuL_4_33DTO modifyOrderDto = new ReqFunctdfutuL_4_33DTO(oper.CommonDTO);
                // menu_no is looked up from the func_code the request already carries.
                modifyOrderDto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(modifyOrderDto.CommonDTO.func_code); //界面所有菜单
                //后添加
                modifyOrderDto.order_id = item.Order_Id;
                modifyOrderDto.order_date = item.Order_Date;
                modifyOrderDto.modi_order_price = item.NewOrder_price;//修改价格是必填项，必须要填
                modifyOrderDto.modi_order_qty = item.NewOrder_qty;//修改数量是必填项，必须要填
                modifyOrderDto.modi_batch_no = item.OrderBatchNo;
                // StrTag carries the order id as text so the callback can find the row again. Two
                // rows with the same Order_Id would both map to the first of them.
                modifyOrderDto.StrTag = item.Order_Id.ToString();
                string errmsg;
                // A false return means the request was not sent: the row shows the error and
                // FailCount rises here. Requests that are sent are counted only in the callback.
                bool isSucess = oper.TradeLogic.AsyncSend(modifyOrderDto, out errmsg, req_OnFutuOrderReceviedCallBack, 5000);
                if (!isSucess)
                {
                    item.OrderMsg = errmsg;
                    FailCount++;
                }
            }
        }

        private void req_OnFutuOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            // The handler first detaches itself from the request, so this subscription handles
            // each request's reply once.
            req.OnReceviedCallBack -= req_OnFutuOrderReceviedCallBack;
            // The row is found by comparing the Order_Id text with StrTag. If no row matches, the
            // counters still change but no row is updated.
            var item = FutuOrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (item != null)
                {
                    item.ReturnFlag = req.IsSuccess;
                    item.OrderMsg = "订单撤补成功";
                }
                SuccessCount++;
            }
            else
            {
                if (item != null)
                {
                    item.ReturnFlag = req.IsSuccess;
                    item.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }

        /// <summary>
        /// 撤补现货
        /// </summary>
        private void DoModifySpotOrder()
        {
            // Mirrors DoModifyFutuOrder with the spot modify request type and the spot callback.
            // It sets the same fields and handles send failures the same way.
            Operator oper = OperatorManager.Instance.GetOperatorInfo();
            foreach (var item in SpotOrderList)
            {
                ReqFunctdsecuL_4_14DTO modifyOrderDto = new ReqFunctdsecuL_4_14DTO(oper.CommonDTO);
                modifyOrderDto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(modifyOrderDto.CommonDTO.func_code); //界面所有菜单
                //后添加
                modifyOrderDto.order_id = item.Order_Id;
                modifyOrderDto.order_date = item.Order_Date;
                modifyOrderDto.modi_order_price = item.NewOrder_price;//修改价格是必填项，必须要填
                modifyOrderDto.modi_order_qty = item.NewOrder_qty;//修改数量是必填项，必须要填
                modifyOrderDto.modi_batch_no = item.OrderBatchNo;
                modifyOrderDto.StrTag = item.Order_Id.ToString();
                string errmsg;
                bool isSucess = oper.TradeLogic.AsyncSend(modifyOrderDto, out errmsg, req_OnSpotOrderReceviedCallBack, 5000);
                if (!isSucess)
                {
                    item.OrderMsg = errmsg;
                    FailCount++;
                }
            }
        }
        /// <summary>
        /// Same as the futures callback, but searches SpotOrderList.
        /// </summary>
        private void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            var item = SpotOrderList.FirstOrDefault(o => o.Order_Id.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (item != null)
                {
                    item.ReturnFlag = req.IsSuccess;
                    item.OrderMsg = "订单撤补成功";
                }
                SuccessCount++;
            }
            else
            {
                if (item != null)
                {
                    item.ReturnFlag = req.IsSuccess;
                    item.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }
        }
        #endregion
        #region 校验

        /// <summary>
        /// 可用校验
        /// </summary>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        private bool CheckAvail(out string errmsg)
        {
            string tmpmsg = "";
            List<string> lstmsg = new List<string>();

            // The block is entered whenever the list is non-null. An empty list yields no
            // accounts, so no checks run.
            if (FutuOrderList != null || FutuOrderList.Count > 0)
            {
                //找出所有相关资金账户
                var accounts = FutuOrderList.Where(o => o != null).Select(o => AccountDataCenterManager.Instance.InAccountDataCenter.GetAccounts().FirstOrDefault(acco => acco.Product_No == o.Product_No && acco.AssetAccoNo == o.Asset_account_No && acco.Exch_group_No == o.Exch_group_No)).GroupBy(o => new { Product_No = o.Product_No, Exch_group_No = o.Exch_group_No, Asset_account_No = o.AssetAccoNo }).ToList();
                // Each order was mapped to its account in the futures account store by product,
                // asset account and exchange group, then grouped by that triple, so there is one
                // group per distinct account.
                if (accounts != null && accounts.Count() > 0)
                {
                    foreach (var item in accounts)
                    {
                        // Only the first account of each group is used. The whole list goes to
                        // every check, and each check filters it down to this account itself.
                        var lstOrders = item.First();
                        tmpmsg = CheckAvailBuyStock(FutuOrderList.ToArray(), lstOrders);
                        if (!string.IsNullOrWhiteSpace(tmpmsg))
                        {
                            lstmsg.Add(tmpmsg);
                        }
                        tmpmsg = CheckAvailBuyHK(FutuOrderList.ToArray(), lstOrders);
                        if (!string.IsNullOrWhiteSpace(tmpmsg))
                        {
                            lstmsg.Add(tmpmsg);
                        }
                        tmpmsg = CheckAvailSell(FutuOrderList.ToArray(), lstOrders);
                        if (!string.IsNullOrWhiteSpace(tmpmsg))
                        {
                            lstmsg.Add(tmpmsg);
                        }
                    }
                }
            }
            // Spot orders go through the same three checks, but their accounts come from the stock
            // account store.
            if (SpotOrderList != null || SpotOrderList.Count > 0)
            {
                //找出所有相关资金账户
                var accounts = SpotOrderList.Where(o => o != null).Select(o => AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts().FirstOrDefault(acco => acco.Product_No == o.Product_No && acco.AssetAccoNo == o.Asset_account_No && acco.Exch_group_No == o.Exch_group_No)).GroupBy(o => new { Product_No = o.Product_No, Exch_group_No = o.Exch_group_No, Asset_account_No = o.AssetAccoNo }).ToList();
                if (accounts != null && accounts.Count() > 0)
                {
                    foreach (var item in accounts)
                    {
                        var lstOrders = item.First();
                        tmpmsg = CheckAvailBuyStock(SpotOrderList.ToArray(), lstOrders);
                        if (!string.IsNullOrWhiteSpace(tmpmsg))
                        {
                            lstmsg.Add(tmpmsg);
                        }
                        tmpmsg = CheckAvailBuyHK(SpotOrderList.ToArray(), lstOrders);
                        if (!string.IsNullOrWhiteSpace(tmpmsg))
                        {
                            lstmsg.Add(tmpmsg);
                        }
                        tmpmsg = CheckAvailSell(SpotOrderList.ToArray(), lstOrders);
                        if (!string.IsNullOrWhiteSpace(tmpmsg))
                        {
                            lstmsg.Add(tmpmsg);
                        }
                    }
                }
            }
            // All messages from both lists are joined with 、. An empty result means every check
            // passed.
            errmsg = string.Join("、", lstmsg);
            return string.IsNullOrWhiteSpace(errmsg);
        }

        /// <summary>
        /// 可用校验其他证券买入
        /// </summary>
        /// <param name="list">当前账户订单List</param>
        /// <param name="acco">账户</param>
        /// <returns>检查结果描述,为空为通过</returns>
        private string CheckAvailBuyStock(FutuSpotOrderModifyModel[] list, AccountModel acco)
        {
            // Covers ordinary buy orders: Order_dir 1 on any exchange other than 3 and 4.
            // Exchanges 3 and 4 are left to CheckAvailBuyHK.
            var orders = list.Where(z => z.Product_No == acco.Product_No && z.Exch_group_No == acco.Exch_group_No && z.Asset_account_No == acco.AssetAccoNo && z.Order_dir == 1 && z.Exchange_no != 3 && z.Exchange_no != 4);
            if (orders == null && orders.Count() <= 0)
            {
                return "";
            }
            // This is the amount of the remaining quantity after executions at the new price. Example: NewOrder_qty 1000,
            // Execution_amt 5000, Order_price 10, NewOrder_price 10 gives (1000 - 500) * 10 = 5000.
            double tranfAmt = orders.Sum(o => (o.NewOrder_qty - o.Execution_amt / o.Order_price) * o.NewOrder_price);
            // When the remaining amount is zero there is nothing to fund, so the check passes.
            if (tranfAmt == 0)
            {
                return "";
            }
            // orderAmt, the original quantity times the original price, is added to Available
            // before the comparison.
            double orderAmt = orders.Sum(o => o.Order_qty * o.Order_price);
            // Example: one order of 1000 at 10 with nothing executed, re-priced to 12. tranfAmt is
            // 12000 and orderAmt is 10000. With Available 1000, outAmt = 12000 - 11000 = 1000,
            // reported as a shortfall of 1000.0000.
            double outAmt = tranfAmt - (acco.Available + orderAmt);
            // The 0.0001 margin stops floating-point rounding from being reported as a shortfall.
            if (outAmt > 0.0001)
            {
                return acco.ProductName + "-" + acco.ExchGroupName + "-" + acco.AssetAccoName + "-可用不足，差" + outAmt.ToString("f4") + "元";
            }
            return "";
        }

        /// <summary>
        /// 可用校验港股买入
        /// </summary>
        /// <param name="list">当前账户订单List</param>
        /// <param name="acco">账户</param>
        /// <returns>检查结果描述,为空为通过</returns>
        private string CheckAvailBuyHK(FutuSpotOrderModifyModel[] list, AccountModel acco)
        {
            List<string> tmpLst = new List<string>();
            // Without account data in AccountDC there is no HK available figure, so the check
            // passes.
            AccountData accountdata = AccountDC.Ins.FastFindFirst(new AccountKey(acco.Product_No, acco.AssetAccoNo, acco.Exch_group_No));
            if (accountdata == null)
            {
                return "";
            }
            // Covers buy-side directions from PositiveOMDir, minus 5 to 8, on exchanges 3 and 4
            // only.
            var orders = list.Where(z => z.Product_No == acco.Product_No && z.Exch_group_No == acco.Exch_group_No && z.Asset_account_No == acco.AssetAccoNo && DirectionConst.PositiveOMDir.Contains(z.Order_dir) && z.Order_dir != 5 && z.Order_dir != 6 && z.Order_dir != 7 && z.Order_dir != 8 && (z.Exchange_no == 3 || z.Exchange_no == 4));

            if (orders != null && orders.Count() > 0)
            {
                // Uses the same formula as CheckAvailBuyStock but measures against
                // Capital.HkAvailable, without the zero shortcut. It produces at most one message
                // per account.
                double tranfAmt = orders.Sum(o => (o.NewOrder_qty - o.Execution_amt / o.Order_price) * o.NewOrder_price);
                double orderAmt = orders.Sum(o => o.Order_qty * o.Order_price);
                double outAmt = tranfAmt - (accountdata.Capital.HkAvailable + orderAmt);
                if (outAmt > 0.0001)
                {
                    tmpLst.Add(acco.ProductName + "-" + acco.ExchGroupName + "-" + acco.AssetAccoName + "-可用不足，差" + outAmt.ToString("f4") + "元");
                }
            }
            if (tmpLst != null && tmpLst.Count > 0)
                return string.Join("、", tmpLst);
            return "";
        }

        /// <summary>
        /// 获取港币对应人民币价格
        /// </summary>
        /// <param name="acco">账户</param>
        /// <param name="price">金额</param>
        /// <param name="marketID">证券市场ID</param>
        /// <param name="dir">买卖方向</param>
        /// <returns>人民币价格</returns>
        private double? GetRMBPrice(AccountKey acco, double? price, int marketID = 3, int dir = 1)
        {
            // A null price passes through as null. Otherwise the price is multiplied by the rate
            // HKRateDC gives for the account, market and direction, which default to 3 and 1.
            if (!price.HasValue)
            {
                return null;
            }
            else
            {
                return (double)price * HKRateDC.Ins.GetRate(acco, marketID, dir);
            }
        }

        /// <summary>
        /// 可用校验可用股不足
        /// </summary>
        /// <param name="list">当前账户订单List</param>
        /// <param name="acco">账户</param>
        /// <returns>检查结果描述,为空为通过</returns>
        private string CheckAvailSell(FutuSpotOrderModifyModel[] list, AccountModel acco)
        {
            // Sell orders (Order_dir 2) on exchanges 3 and 4 are checked against position
            // quantity, not cash.
            var orders = list.Where(z => z.Product_No == acco.Product_No && z.Exch_group_No == acco.Exch_group_No && z.Asset_account_No == acco.AssetAccoNo && z.Order_dir == 2 && (z.Exchange_no == 3 || z.Exchange_no == 4));
            if (orders == null && orders.Count() <= 0)
            {
                return "";
            }
            // Orders are grouped per security so that several sells of one stock are summed
            // against one position.
            var gpOrders = orders.GroupBy(o => o.StockCodeNo);
            List<string> lstmsg = new List<string>();
            foreach (var item in gpOrders)
            {
                // The remaining quantity is the new quantity minus the executed quantity,
                // Execution_amt / Order_price. Groups with nothing left to sell are skipped.
                double tranfAmt = item.Sum(o => o.NewOrder_qty - o.Execution_amt / o.Order_price);
                if (tranfAmt <= 0)
                {
                    continue;
                }
                double orderAmt = item.Sum(o => o.Order_qty);
                int stockcodeNo = item.First().StockCodeNo;
                string stockName = item.First().StockName;
                string stockcode = item.First().StockCode;
                string qtyuum = item.First().Qty_Unit;
                // The position key takes the direction and hedge type of the group's first order
                // and uses them for the whole group.
                var posi = PosiDC.Ins.FutuPosi.FastFindFirst(new FutuPosiKey(acco.Product_No, acco.AssetAccoNo, acco.Exch_group_No, stockcodeNo, acco.AssetAccoNo, item.First().Order_dir, item.First().HedgeType));
                // With no matching position, no message is added, so the group passes.
                if (posi != null)
                {
                    // Example: original qty 1000, 300 executed (Execution_amt 3000 at price 10),
                    // new qty 1500, OrderAvailableQty 100. tranfAmt is 1200 and orderAmt is 1000,
                    // so outAmt = 1200 - 1100 = 100, reported in the order's Qty_Unit.
                    double outAmt = tranfAmt - (posi.OrderAvailableQty + orderAmt);
                    // Unlike the cash checks, any amount above zero counts as a shortfall, and the
                    // long cast truncates it to a whole number.
                    if (outAmt > 0)
                    {
                        lstmsg.Add(acco.ProductName + "-" + acco.ExchGroupName + "-" + acco.AssetAccoName + "-[" + stockcode + "]" + stockName + "可用不足，差" + (long)outAmt + qtyuum);
                    }
                }
            }
            if (lstmsg != null && lstmsg.Count > 0)
                return string.Join("、", lstmsg);
            return "";
        }
        #endregion
        #endregion
    }
}
