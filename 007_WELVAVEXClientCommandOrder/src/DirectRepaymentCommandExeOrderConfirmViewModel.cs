/*
 * Backs a two-step confirmation window for a batch of MultiRzrqOrderModel orders.
 * ShowOrderInfoRsps loads the rows and the total. The first confirm switches the window into
 * feedback mode and sends every order, and the second closes it with a true result. Each request
 * is tagged with its row's SendId, so the reply callback can find the row to update, while
 * SuccessCount and FailCount tally replies and sends that fail at once.
 */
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

namespace WELVAVEX.Client.CommandOrder
{
    public class DirectRepaymentCommandExeOrderConfirmViewModel : LDWindowViewModel
    {
        private string _HeaderText = "订单二次确认框";
        public string HeaderText
        {
            get { return _HeaderText; }
            set
            {
                SetProperty<string>(ref _HeaderText, value);
            }
        }
        private Visibility _IsOrdered = Visibility.Collapsed;
        /// <summary>
        /// 是否成功下单，若下单，则窗口成功确认下单反馈结果
        /// </summary>
        public Visibility IsOrdered
        {
            get { return _IsOrdered; }
            set
            {
                SetProperty<Visibility>(ref _IsOrdered, value);
            }
        }
        /// <summary>
        /// Defaults to Visible, the zero value of Visibility, so the pre-order content shows until
        /// DoConfirm swaps it with IsOrdered.
        /// </summary>
        private Visibility _IsNotOrdered;
        /// <summary>
        /// 是否成功下单，若下单，则窗口成功确认下单反馈结果
        /// </summary>
        public Visibility IsNotOrdered
        {
            get { return _IsNotOrdered; }
            set
            {
                SetProperty<Visibility>(ref _IsNotOrdered, value);
            }
        }
        private bool _HaveOrdered;
        /// <summary>
        /// 是否做过下单
        /// </summary>
        public bool HaveOrdered
        {
            get { return _HaveOrdered; }
            set
            {
                SetProperty<bool>(ref _HaveOrdered, value);
            }
        }
        private int _TotalCount;
        /// <summary>
        /// 总计笔数
        /// </summary>
        public int TotalCount
        {
            get { return _TotalCount; }
            set
            {
                SetProperty<int>(ref _TotalCount, value);
            }
        }
        private int _FailCount;
        /// <summary>
        /// 失败笔数
        /// </summary>
        public int FailCount
        {
            get { return _FailCount; }
            set
            {
                SetProperty<int>(ref _FailCount, value);
            }
        }

        private int _SuccessCount;
        /// <summary>
        /// 成功笔数
        /// </summary>
        public int SuccessCount
        {
            get { return _SuccessCount; }
            set
            {
                SetProperty<int>(ref _SuccessCount, value);
            }
        }

        /// <summary>
        /// Public field without change notification; it makes only the first confirm send orders
        /// and any later confirm close the window.
        /// </summary>
        public bool HaveConfirm;
        private ObservableCollection<MultiRzrqOrderModel> _RzrqOrderList = new ObservableCollection<MultiRzrqOrderModel>();
        /// <summary>
        /// 订单下单信息列表
        /// </summary>
        public ObservableCollection<MultiRzrqOrderModel> RzrqOrderList
        {
            get { return _RzrqOrderList; }
            set
            {
                SetProperty<ObservableCollection<MultiRzrqOrderModel>>(ref _RzrqOrderList, value);
            }
        }
        private string _ConfirmButtonText = "下达";  //下达 确定
        /// <summary>
        /// 确认下达确定按钮文本
        /// </summary>
        public string ConfirmButtonText
        {
            get { return _ConfirmButtonText; }
            set
            {
                SetProperty<string>(ref _ConfirmButtonText, value);
            }
        }
        public DirectRepaymentCommandExeOrderConfirmViewModel()
        {
        }
        /// <summary>
        /// Copies the given list into a new collection and sets TotalCount from it; DoRzrqOrder
        /// sends whatever RzrqOrderList holds, so this must run before confirming, and a null list
        /// throws at Count.
        /// </summary>
        public void ShowOrderInfoRsps(List<MultiRzrqOrderModel> rzrqOrders)
        {
            TotalCount = rzrqOrders.Count;
            RzrqOrderList = new ObservableCollection<MultiRzrqOrderModel>(rzrqOrders);
        }


        private ICommand _ConfirmCommand;
        /// <summary>
        /// 确定指令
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
        /// HaveConfirm is set before anything is sent, so a click while orders are still going out
        /// closes the window instead of sending them again.
        /// </summary>
        private void DoConfirm()
        {
            if (!HaveConfirm)
            {
                HaveConfirm = true;
                HeaderText = "订单下达反馈";
                IsOrdered = Visibility.Visible;
                IsNotOrdered = Visibility.Collapsed;
                HaveOrdered = true;
                ConfirmButtonText = "确定";
                foreach (var item in RzrqOrderList)
                {
                    item.OrderMsg = "订单下达中。。。";
                }
                DoRzrqOrder();
            }
            else
            {
                this.Close(true);
            }
        }

        private void DoRzrqOrder()
        {
            var operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            List<MultiRzrqOrderModel> itemList = new List<MultiRzrqOrderModel>();
            //生成前乱序排序
            Random rd = new Random((int)DateTime.Now.Ticks);
            itemList.Clear();
            foreach (var item in RzrqOrderList)
            {
                // Inserting each item at a random index from 0 to the current count shuffles the
                // send order; for example, the third item lands at index 0, 1 or 2.
                itemList.Insert(rd.Next(itemList.Count + 1), item);
            }

            foreach (var item in itemList)
            {
                var req = new ReqFunctdsecuL_4_130DTO(operatorInfo.CommonDTO);
                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
                req.order_oper_way = "84";
                req.exch_group_no = item.Exch_group_No;		//交易组号	M
                req.asset_acco_no = item.AssetAccoNo;		//资产账户编号	M
                req.exch_no = item.Exchange_no;		//交易所代码	M	来源于（2-16）交易所列表查询
                req.stock_code = item.StockCode;			//证券代码	M	来源于（2-20）证券代码查询
                req.order_dir = item.Order_dir;
                // Direction 14 sends the row's quantity as order_amt; every other direction sends
                // it as order_qty.
                if (item.Order_dir == 14)	//银入
                {
                    req.order_amt = item.Order_qty;
                }
                else
                {
                    req.order_qty = item.Order_qty;			//交易量	M
                }
                // The price is fixed at 1 for every order sent from this window.
                req.order_price = 1;		//交易价格	M
                req.order_batch_no = item.OrderBatchNo;		//订单批号	O
                req.comm_id = item.Command_id;		//指令编码	O
                req.comm_opor = item.Comm_operator;
                // SendId travels as StrTag, and the callback finds the row again by string
                // comparison.
                req.StrTag = item.SendId.ToString();
                string error = null;
                // A send that fails at once takes the returned error as its row message and counts
                // as a failure.
                if (!operatorInfo.TradeLogic.AsyncSend(req, out error, req_OnSpotOrderReceviedCallBack, 5000))
                {
                    item.OrderMsg = error;
                    FailCount++;
                }
            }
        }
        /// <summary>
        /// Detaches itself from the request, then updates the matching row; a counter is
        /// incremented even when no row matches the tag, so the two counts track replies and failed
        /// sends rather than rows.
        /// </summary>
        void req_OnSpotOrderReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= req_OnSpotOrderReceviedCallBack;
            var temp = RzrqOrderList.FirstOrDefault(o => o.SendId.ToString() == req.StrTag);
            if (req.IsSuccess)
            {
                if (temp != null)
                {
                    temp.ReturnFlag = req.IsSuccess;
                    temp.OrderMsg = "订单下达成功";
                }
                SuccessCount++;
            }
            else
            {
                if (temp != null)
                {
                    temp.ReturnFlag = req.IsSuccess;
                    temp.OrderMsg = req.ErrorInfo;
                }
                FailCount++;
            }

        }
    }
}
