/*
 * Holds the result list shown after a batch of switch orders or commands is sent, and keeps its
 * success and failure counts current as replies arrive. One of the two Show methods first fills
 * NewStockOrderHints, and for commands also splits it into BuyItems and SellItems, then raises its
 * event with the batch. The two Instance_ callbacks must run after that, because they find each
 * reply's row in those collections by matching Str_Temp to the reply's StrTag. Choosing a row in
 * either side list copies its message and id into Result and Orderid for display. Every
 * collection, counter and text change goes through SetProperty so that bindings see it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Commom;
using WELVAVEX.ClientPlugin;
using System.Linq;
using LDsdkDefineEx;

namespace WELVAVEX.Client.SwitchExe.Dialog
{
    public class SwitchCommandExeHintViewModel : LDWindowViewModel
    {


        ObservableCollection<OrderInfoRsp> newStockOrderHints = new ObservableCollection<OrderInfoRsp>();

        /// <summary>
        /// Raised by ShowOrderInfoRsps with the rows it built, in input order, not with the
        /// caller's list and not in the sorted display order.
        /// </summary>
        public event Action<List<OrderInfoRsp>> OnSendOrderInfo;

        /// <param name="isbuy"></param>
        public void SetVisitiable(bool? isbuy = null)
        {
            this.IsBuyClient = isbuy;
        }
        /// <summary>
        /// Three-state flag: SetVisitiable called with no argument resets it to null.
        /// </summary>
        bool? isBuyClient;

        public bool? IsBuyClient
        {
            get { return isBuyClient; }
            set { SetProperty(ref isBuyClient, value); }
        }


        string titilText;

        public string TitilText
        {
            get { return titilText; }
            set { SetProperty(ref titilText, value); }
        }


        /// <summary>
        /// The counters start from the totals given to a Show method, and each callback then adds
        /// one to exactly one of them. For example, totals 0 and 0 followed by three replies, two
        /// of them successful, end at SuccessCount 2 and FailCount 1.
        /// </summary>
        int failCount;

        public int FailCount
        {
            get { return failCount; }
            set { SetProperty(ref failCount, value); }
        }

        int successCount;

        public int SuccessCount
        {
            get { return successCount; }
            set { SetProperty(ref successCount, value); }
        }

        /// <summary>
        /// Orderid and Result start as empty strings in the constructor and are only overwritten
        /// when a non-null row is selected.
        /// </summary>
        string orderid;
        /// <summary>
        /// 委托编号
        /// </summary>
        public string Orderid
        {
            get { return orderid; }
            set { SetProperty(ref orderid, value); }
        }

        string result;
        /// <summary>
        /// 委托结果
        /// </summary>
        public string Result
        {
            get { return result; }
            set { SetProperty(ref result, value); }
        }

        public ObservableCollection<OrderInfoRsp> NewStockOrderHints
        {
            get
            {
                return newStockOrderHints;
            }
            set
            {
                this.SetProperty(ref newStockOrderHints, value);
            }
        }

        ObservableCollection<OrderInfoRsp> sellItems = new ObservableCollection<OrderInfoRsp>();

        public ObservableCollection<OrderInfoRsp> SellItems
        {
            get
            {
                return sellItems;
            }
            set
            {
                this.SetProperty(ref sellItems, value);
            }
        }


        ObservableCollection<OrderInfoRsp> buyItems = new ObservableCollection<OrderInfoRsp>();

        public ObservableCollection<OrderInfoRsp> BuyItems
        {
            get
            {
                return buyItems;
            }
            set
            {
                this.SetProperty(ref buyItems, value);
            }
        }





        OrderInfoRsp selectedSellItmem;

        public OrderInfoRsp SelectedSellItmem
        {
            get { return selectedSellItmem; }
            set
            {
                SetProperty(ref selectedSellItmem, value);
                // Setting null, for example when the list is replaced, keeps the previous Result
                // and Orderid instead of clearing them. The values are read back through the
                // property after SetProperty has stored the new row.
                if (value != null)
                {
                    Result = SelectedSellItmem.OrderMsg;
                    Orderid = SelectedSellItmem.OrderId.ToString();
                }
            }
        }



        OrderInfoRsp selectedBuyItmem;

        public OrderInfoRsp SelectedBuyItmem
        {
            get { return selectedBuyItmem; }
            set
            {
                SetProperty(ref selectedBuyItmem, value);
                // Same rule as the sell side: a null selection leaves the shown message and id
                // unchanged.
                if (value != null)
                {
                    Result = SelectedBuyItmem.OrderMsg;
                    Orderid = SelectedBuyItmem.OrderId.ToString();
                }

            }
        }

        public SwitchCommandExeHintViewModel()
        {
            Result = "";
            Orderid = "";
        }

        public event Action<List<SwitchExeConfirmInfo>> OnSendCommandInfo;

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
        }

        /// <summary>
        /// The lock is static, so every instance of this view model shares it; only
        /// ShowCommandInfoRsps takes it.
        /// </summary>
        static readonly object orderLock = new object();

        public DelegateCommand ConfirmCommand
        {
            // A new command object is created on every read.
            get { return new DelegateCommand(DoConfirm); }
        }

        private void DoConfirm()
        {
            // Passes true to the inherited Close.
            this.Close(true);
        }

        /// <summary>
        /// Builds a new OrderInfoRsp from each input through its one-argument constructor and sorts
        /// the rows by OrderId ascending for display. It then sets both counters from the given
        /// totals and passes the unsorted rows to OnSendOrderInfo. BuyItems and SellItems are left
        /// as they were.
        /// </summary>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps, int sucessTotal, int failTotal)
        {


            NewStockOrderHints.Clear();


            List<OrderInfoRsp> infos = new List<OrderInfoRsp>();
            foreach (var tmp in orderInfoRsps)
            {
                OrderInfoRsp orderinfo = new OrderInfoRsp(tmp);
                infos.Add(orderinfo);
            }
            this.FailCount = failTotal;
            this.SuccessCount = sucessTotal;
            this.NewStockOrderHints = new ObservableCollection<OrderInfoRsp>(infos.OrderBy(p => p.OrderId));
            if (OnSendOrderInfo != null)
            {
                OnSendOrderInfo(infos);
            }

        }

        /// <summary>
        /// Converts each SwitchExeConfirmInfo into a row with ReturnFlag false, using Command_id as
        /// OrderId and AssetAccoName as Asset_Account_Name. Everything runs under orderLock,
        /// including the event, so a second call waits until the first has finished raising
        /// OnSendCommandInfo.
        /// </summary>
        public void ShowCommandInfoRsps(List<SwitchExeConfirmInfo> orderInfoRsps, int sucessTotal, int failTotal)
        {

            lock (orderLock)
            {



                NewStockOrderHints.Clear();

                List<OrderInfoRsp> infos = new List<OrderInfoRsp>();

                foreach (var tmp in orderInfoRsps)
                {
                    OrderInfoRsp info = new OrderInfoRsp();
                    info.ReturnFlag = false;
                    info.OrderId = tmp.Command_id;
                    info.OrderMsg = tmp.OrderMsg;
                    info.Product_Name = tmp.Product_Name;
                    info.Exch_Group_Name = tmp.Exch_Group_Name;
                    info.Asset_account_No = tmp.Asset_account_No;
                    info.Asset_Account_Name = tmp.AssetAccoName;
                    info.StockName = tmp.StockName;
                    info.VolumeTotalOriginal = tmp.VolumeTotalOriginal;
                    // Str_Temp is the key the command callback matches against the reply's StrTag;
                    // without it no reply can find its row.
                    info.Str_Temp = tmp.Str_Temp;
                    info.LimitPrice = tmp.LimitPrice;
                    info.OperatorID = tmp.OperatorID;
                    info.Direction = tmp.Direction;


                    infos.Add(info);
                }
                this.FailCount = failTotal;
                this.SuccessCount = sucessTotal;
                this.NewStockOrderHints = new ObservableCollection<OrderInfoRsp>(infos.OrderBy(p => p.OrderId));
                // BuyItems and SellItems hold the same row objects as NewStockOrderHints, so a
                // callback that updates a row in a side list also changes it in the full list.
                // Rows whose Direction is none of the six listed values land in neither side list.
                // Example: rows with Direction 1, 2 and 3 give one buy row, one sell row and one
                // row shown only in the full list.
                this.BuyItems = new ObservableCollection<OrderInfoRsp>(newStockOrderHints.Where(p => p.Direction == 1 || p.Direction == 5 || p.Direction == 8));
                this.SellItems = new ObservableCollection<OrderInfoRsp>(newStockOrderHints.Where(p => p.Direction == 2 || p.Direction == 6 || p.Direction == 7));

                if (OnSendCommandInfo != null)
                {
                    // Receives the caller's original list, not the converted rows.
                    OnSendCommandInfo(orderInfoRsps);
                }
            }
        }

        /// <summary>
        /// Handles one reply for rows built by ShowOrderInfoRsps. It looks up the first row in the
        /// full list whose Str_Temp equals StrTag and stores the success flag and error message on
        /// it. On success it replaces OrderId with order_id from the first parsed model and sets a
        /// fixed success text. A counter is bumped whether or not any row matched.
        /// </summary>
        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //用委托单tag做主键
            var tmpOrder = this.NewStockOrderHints.FirstOrDefault(p => p.Str_Temp == req.StrTag);
            if (tmpOrder != null)  //修改状态和委托单号
            {
                tmpOrder.ReturnFlag = req.IsSuccess;
                tmpOrder.OrderMsg = req.ErrorMessage;
                if (req.IsSuccess)
                {
                    var dmodelObj = TrdSecuTrd.GetFunctdsecuL_4_11Models(req, unpacker);
                    tmpOrder.OrderId = dmodelObj[0].order_id;
                    tmpOrder.OrderMsg = "订单下达成功";
                }
            }
            if (req.IsSuccess)
            {
                ++this.SuccessCount;
            }
            else
            {
                ++this.FailCount;
            }
        }

        /// <summary>
        /// Same flow as Instance_OnReceviedCallBack, but it searches BuyItems first and then
        /// SellItems, so a row outside both side lists is never updated. On success it takes
        /// pend_order_id from GetFunctdsecuL_4_16Models instead.
        /// </summary>
        public void Instance_OnReceviedCommandCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //用委托单tag做主键
            var tmpOrder = this.BuyItems.FirstOrDefault(p => p.Str_Temp == req.StrTag) ?? this.SellItems.FirstOrDefault(p => p.Str_Temp == req.StrTag);
            if (tmpOrder != null)  //修改状态和委托单号
            {
                tmpOrder.ReturnFlag = req.IsSuccess;
                tmpOrder.OrderMsg = req.ErrorMessage;
                if (req.IsSuccess)
                {
                    var dmodelObj = TrdSecuTrd.GetFunctdsecuL_4_16Models(req, unpacker);
                    tmpOrder.OrderId = dmodelObj[0].pend_order_id;
                    tmpOrder.OrderMsg = "待执行订单下达成功";
                }
                else
                {
                    tmpOrder.OrderMsg = req.ErrorMessage;
                }
            }
            if (req.IsSuccess)
            {
                ++this.SuccessCount;
            }
            else
            {
                ++this.FailCount;
            }
        }

    }
}
