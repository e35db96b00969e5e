/*
 * Drives a batch amendment window for existing orders. ShowOrderInfoRsps loads OrderList, attaches
 * price limits from quotation data and hooks each order's ChangeAction to ChangePrice. With
 * IsLinkPrice on, a new price entered on one row is then copied to other rows with the same stock
 * code and direction. ConfirmCommand runs DoConfirm, which on the first call switches to the
 * result view and calls DoModifyOrder, and on a later call closes the window. DoModifyOrder sends
 * one modify request per order, grouped by original batch number with a freshly allotted number
 * per group. req_OnSpotOrderReceviedCallBack matches replies by Order_Id and updates row messages,
 * the tallies and IsEnableChange.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.Rzrq
{
    public class MultiRzrqOrderModifyViewModel : LDWindowViewModel
    {
        public MultiRzrqOrderModifyViewModel()
        {
        }
        #region Field

        private string _HeaderText = "订单撤补";
        private Visibility _IsOrdered = Visibility.Collapsed;
        private Visibility _IsNotOrdered;
        private bool _HaveOrdered;
        private int _TotalCount;
        private int _FailCount;
        private int _SuccessCount;

        private ObservableCollection<MultiRzrqOrderModel> _OrderList = new ObservableCollection<MultiRzrqOrderModel>();
        #endregion
        #region PublicProperty

        /// <summary>
        /// A single window-wide flag rather than a per-row one. It starts true and is cleared by
        /// the first successful reply that matches a row.
        /// </summary>
        private bool isEnableChange = true;//如果下单过程的返回结果返回成功，做该单的置灰
        public bool IsEnableChange
        {
            get { return isEnableChange; }
            set { SetProperty<bool>(ref isEnableChange, value, "IsEnableChange"); }
        }
        /// <summary>
        /// 窗体标题
        /// </summary>
        public string HeaderText
        {
            get { return _HeaderText; }
            set { SetProperty(ref _HeaderText, value, "HeaderText"); }
        }
        /// <summary>
        /// 委托结果界面状态
        /// 可见性
        /// </summary>
        public Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set { SetProperty<Visibility>(ref _IsOrdered, value, "IsOrdered"); }
        }
        /// <summary>
        /// 委托结果界面状态
        /// 可见性
        /// </summary>
        public Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set { SetProperty<Visibility>(ref _IsNotOrdered, value, "IsNotOrdered"); }
        }
        /// <summary>
        /// 委托结果界面是否可见
        /// true为委托结果界面可见
        /// </summary>
        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set { SetProperty<bool>(ref _HaveOrdered, value, "HaveOrdered"); }
        }
        /// <summary>
        /// 委托总数
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _TotalCount;
            }

            set
            {
                SetProperty(ref this._TotalCount, value, "TotalCount");
            }
        }
        /// <summary>
        /// 委托失败数
        /// </summary>
        public int FailCount
        {
            get
            {
                return _FailCount;
            }

            set
            {
                SetProperty(ref this._FailCount, value, "FailCount");
            }
        }
        /// <summary>
        /// 委托成功数
        /// </summary>
        public int SuccessCount
        {
            get
            {
                return _SuccessCount;
            }

            set
            {
                SetProperty(ref this._SuccessCount, value, "SuccessCount");
            }
        }

        #endregion
        #region Properties - 成员
        /// <summary>
        /// 委托结果列表
        /// </summary>
        public ObservableCollection<MultiRzrqOrderModel> OrderList
        {
            get { return _OrderList; }
            set { SetProperty<ObservableCollection<MultiRzrqOrderModel>>(ref _OrderList, value, "OrderList"); }
        }
        #endregion
        public void ShowOrderInfoRsps(List<MultiRzrqOrderModel> Orders)
        {
            // TotalCount is added to rather than replaced, so repeated calls accumulate while
            // OrderList is swapped for the new orders each time.
            TotalCount += Orders.Count;
            OrderList = new ObservableCollection<MultiRzrqOrderModel>(Orders);
            foreach (var Order in OrderList)
            {
                QuotationData data = QuotationDataCenter.Instance.GetQuotationData(Order.StockCodeNo, Order.StockCode, Order.Exchange_no);
                // The limits come from the quote scaled by PriceUnit. DownPrice 950 and UpPrice
                // 1050 with PriceUnit 100 give a range of 9.5 to 10.5. With no quote, or either
                // bound not positive, the range falls back to 0 up to double.MaxValue.
                if (data != null && data.stockData.UpPrice > 0 && data.stockData.DownPrice > 0)
                {
                    Order.MinLimitPrice = (double)data.stockData.DownPrice / (double)data.stockData.PriceUnit;
                    Order.MaxLimitPrice = (double)data.stockData.UpPrice / (double)data.stockData.PriceUnit;
                }
                else
                {
                    Order.MaxLimitPrice = double.MaxValue;
                    Order.MinLimitPrice = 0;
                }
                // Each row's edits are routed to ChangePrice. Rows from an earlier call keep their
                // hook but are ignored by its Contains check.
                Order.ChangeAction = ChangePrice;
            }
        }

        private bool isLinkPrice = false;
        public bool IsLinkPrice
        {
            get { return isLinkPrice; }
            set { SetProperty<bool>(ref isLinkPrice, value, "IsLinkPrice"); }
        }

        //更改价格，并且联动其他订单
        public void ChangePrice(MultiRzrqOrderModel newprice)
        {
            // Rows not in the current OrderList, such as those from a replaced list, cause no
            // change.
            if (!OrderList.Contains(newprice))
            {
                return;
            }
            // With linking off nothing else changes. With it on, every other row with equal
            // Order_dir and StockCode takes this row's NewOrder_price.
            if (IsLinkPrice)
            {
                foreach (var o in OrderList)
                {
                    if (o == newprice)
                    { continue; }
                    //联动价格修改
                    if (o.Order_dir == newprice.Order_dir && o.StockCode == newprice.StockCode)
                    {
                        // The copied price is set while that row's IsChangeOthers is false, and
                        // the row is left with the flag true afterwards whatever it held before.
                        o.IsChangeOthers = false;
                        o.NewOrder_price = newprice.NewOrder_price;
                        o.IsChangeOthers = true;
                    }
                }
            }

        }

        /// <summary>
        /// Public flag that turns DoConfirm from send into close. It is set once and never cleared
        /// here.
        /// </summary>
        public bool HaveConfirm = false;
        /// <summary>
        /// 确认按钮单击命令函数变量
        /// </summary>
        private ICommand _ConfirmCommand = null;
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                    _ConfirmCommand = new DelegateCommand(DoConfirm);
                return _ConfirmCommand;
            }
        }

        private string _ConfirmButtonText = "撤补";
        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set { SetProperty<string>(ref _ConfirmButtonText, value, "ConfirmButtonText"); }
        }

        /// <summary>
        /// The first call switches every view property to the result state, marks rows as sending
        /// and calls DoModifyOrder. Later calls close the window with a true result.
        /// </summary>
        private void DoConfirm()
        {
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = "订单撤补反馈";
                IsOrdered = System.Windows.Visibility.Visible;
                IsNotOrdered = System.Windows.Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";

                foreach (var multibond in OrderList)
                {
                    multibond.OrderMsg = "订单撤补发送中。。。";
                }
                DoModifyOrder();
            }
            else
            {
                this.Close(true);
            }
        }

        private void DoModifyOrder()
        {
            Operator optInfo = OperatorManager.Instance.GetOperatorInfo();
            // Orders are grouped by their existing OrderBatchNo. Each group gets one new number
            // from GetOrderBatchNo, which all its requests share as modi_batch_no.
            foreach (var batchin in OrderList.GroupBy(p => p.OrderBatchNo))
            {
                // batchno is the group's key value, and the inner Where selects that same group's
                // orders again from OrderList.
                int batchno = batchin.FirstOrDefault().OrderBatchNo;
                int BatchAllotNo = optInfo.GetOrderBatchNo();
                // A zero batch number counts as a failed allotment. The error is logged and the
                // whole group is skipped, so its rows keep the sending text and FailCount does not
                // change.
                if (BatchAllotNo == 0)
                {
                    MessageLogCenter.Instance.AddErrorMessage("获取批号接口调用失败");
                    continue;
                }
                foreach (var item in OrderList.Where(o => o.OrderBatchNo == batchno))//发送组合式撤补
                {

                    ReqFunctdsecuL_4_14DTO reqFunctdsecuL = new ReqFunctdsecuL_4_14DTO(optInfo.CommonDTO);
                    // Here the menu number is looked up by the request's func_code field.
                    reqFunctdsecuL.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqFunctdsecuL.CommonDTO.func_code);
                    reqFunctdsecuL.order_id = item.Order_Id;
                    reqFunctdsecuL.order_date = item.Order_Date;
                    // Only the new price, quantity and price type are sent, keyed by the original
                    // Order_Id and Order_Date.
                    reqFunctdsecuL.modi_order_price = item.NewOrder_price;
                    reqFunctdsecuL.modi_order_qty = item.NewOrder_qty;
                    reqFunctdsecuL.modi_batch_no = BatchAllotNo;
                    reqFunctdsecuL.modi_price_type = item.PriceType;
                    // StrTag holds the Order_Id text, which the callback compares against each
                    // row's Order_Id.
                    reqFunctdsecuL.StrTag = item.Order_Id.ToString();
                    string errorInfo = null;
                    // A false return puts the filled errorInfo on the row and counts a failure at
                    // once. Otherwise the result comes through the callback.
                    if (!optInfo.TradeLogic.AsyncSend(reqFunctdsecuL, ref errorInfo, req_OnSpotOrderReceviedCallBack, 5000))
                    {
                        item.OrderMsg = errorInfo;
                        FailCount++;
                    }
                }


            }
        }

        /// <summary>
        /// Handles replies like the confirm window but matches rows by Order_Id and does not log
        /// failures. A matching success also clears IsEnableChange for the whole window, and the
        /// counters change even when no row matches.
        /// </summary>
        void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDFastMessageAdapter>(req_OnSpotOrderReceviedCallBack);
            var orderInfo = OrderList.FirstOrDefault(o => { return o.Order_Id.ToString() == req.StrTag; });
            if (req.IsSuccess)
            {
                if (orderInfo != null)
                {
                    IsEnableChange = false;//订单撤补下单成功后设为false 
                    orderInfo.ReturnFlag = req.IsSuccess;
                    orderInfo.OrderMsg = "订单撤补成功";
                }
                SuccessCount++;
                return;
            }
            if (orderInfo != null)
            {
                orderInfo.ReturnFlag = req.IsSuccess;
                orderInfo.OrderMsg = req.ErrorInfo;
            }
            FailCount++;
        }
    }
}
