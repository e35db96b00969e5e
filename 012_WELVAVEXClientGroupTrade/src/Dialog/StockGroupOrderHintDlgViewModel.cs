/*
 * Tracks a batch stock order in a progress dialog. ShowOrderInfoRsps builds display rows marked as
 * in progress, resets the counters and raises OnSendOrderInfo so a subscriber can submit them.
 * Replies are fed to Instance_OnReceviedCallBack, which finds the rows for the reply's combo code
 * and either stores the returned order ids or writes failure messages, updating SuccessCount and
 * FailCount by row count. The rows passed to the event are the same objects shown in
 * StockOrderHints, so edits made by the callback appear in the bound list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using LDsdkDefineEx;
using System.Data;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.GroupTrade.Dialog
{
    public class StockGroupOrderHintDlgViewModel : LDWindowViewModel
    {
        public StockGroupOrderHintDlgViewModel()
        {
        }


        /// <summary>
        /// 标题
        /// </summary>
        private string titilText;
        public string TitilText
        {
            get
            {
                return titilText;
            }
            set
            {
                SetProperty(ref titilText, value);
            }
        }
        /// <summary>
        /// 失败计数
        /// </summary>
        private int failCount;
        public int FailCount
        {
            get
            {
                return failCount;
            }
            set
            {
                SetProperty(ref failCount, value);
            }
        }
        /// <summary>
        /// 成功计数
        /// </summary>
        private int successCount;
        public int SuccessCount
        {
            get
            {
                return successCount;
            }
            set
            {
                SetProperty(ref successCount, value);
            }
        }

        /// <summary>
        /// 声明一个线程锁，用来保护全局的活跃票据信息，当进行添加，修改，移除操作时会禁止其它线程的访问
        /// </summary>
        private static readonly object orderLock = new object();
        /// <summary>
        /// 票据信息
        /// </summary>
        private ObservableCollection<OrderInfoRsp> newStockOrderHints = new ObservableCollection<OrderInfoRsp>();
        public ObservableCollection<OrderInfoRsp> StockOrderHints
        {
            get
            {
                return newStockOrderHints;
            }
            set
            {
                SetProperty(ref newStockOrderHints, value);
            }
                
        }

        /// <summary>
        /// Raised by ShowOrderInfoRsps with the new rows in input order, while the displayed list
        /// is sorted by OrderId.
        /// </summary>
        public event Action<List<OrderInfoRsp>> OnSendOrderInfo;

        public DelegateCommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(DoConfirm);
            }
        }

        private void DoConfirm()
        {
            this.Close(true);
        }

        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderInfoRsps)
        {

            lock (orderLock)
            {
                StockOrderHints.Clear();
                List<OrderInfoRsp> tps = new List<OrderInfoRsp>();
                foreach (OrderInfoRsp oir in orderInfoRsps)
                {
                    OrderInfoRsp tp = new OrderInfoRsp(oir);
                    tp.OrderMsg = "下单中...";
                    tps.Add(tp);
                }
                // Counters are reset before the event fires, so replies to this batch count from
                // zero.
                FailCount = 0;
                SuccessCount = 0;
                StockOrderHints = new ObservableCollection<OrderInfoRsp>(tps.OrderBy(p => p.OrderId));
                if (OnSendOrderInfo != null)
                {
                    OnSendOrderInfo(tps);
                }
            }
        }
        public void Instance_OnReceviedCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            ReqFunctdsecuL_4_44DTO reqobj = req as ReqFunctdsecuL_4_44DTO;
            // Rows are matched by combo code, so one reply updates every row of that combo.
            var orderrsps = StockOrderHints.Where(p => p.ComboCode == reqobj.combo_code);
            if (orderrsps != null)
            {
                if (req.IsSuccess == true)
                {
                    // On success the reply carries the new order ids joined with ';', and the
                    // request tag holds tags joined with ';' that are matched against each row's
                    // Str_Temp. The two lists are paired by position, so the i-th tag receives the
                    // i-th id.
                    string[] orderids = TrdSecuTrd.GetFunctdsecuL_4_44Models(reqobj, unpacker).FirstOrDefault().order_id_str.Split(';');
                    string[] listtag = reqobj.StrTag.Split(';');
                    // The count grows by all rows of the combo, not only by those whose tag is
                    // found below.
                    SuccessCount += orderrsps.Count();
                    for (int i = 0; i < listtag.Length; i++)
                    {
                        ulong orderid = 0;
                        OrderInfoRsp orderrsp = orderrsps.FirstOrDefault(o=>o.Str_Temp==listtag[i]);
                        if (orderrsp != null)
                        {
                            orderrsp.ReturnFlag = req.IsSuccess;
                            // An id that fails to parse leaves orderid at 0.
                            ulong.TryParse(orderids[i], out orderid);
                            orderrsp.OrderId = orderid;
                            orderrsp.OrderMsg="订单下达成功";
                        }
                    }
                }
                else
                {
                    FailCount += orderrsps.Count();
                    //批量下单终结开始
                    string ErrorString = "证券代码编号=";
                    string ErrorCode = string.Empty;
                    if (req.ErrorInfo.Contains(ErrorString))
                    {
                        ErrorCode = req.ErrorInfo.Substring(req.ErrorInfo.IndexOf(ErrorString));
                        int tmpa = ErrorCode.IndexOf(",");
                        if (tmpa < 0)
                            tmpa = ErrorCode.Length;
                        ErrorCode = ErrorCode.Substring(ErrorString.Length, tmpa - ErrorString.Length);
                    }
                    //批量下单终结结束

                    foreach (OrderInfoRsp ofrsp in orderrsps)
                    {
                        ofrsp.ReturnFlag = req.IsSuccess;
                        string ss = string.Empty;
                        int code=ofrsp.StockCodeNo;
                        // A row whose StockCodeNo matches the extracted code, or every row when no
                        // code was found, gets the full error text; the other rows get the
                        // termination message.
                        if (code.ToString() == ErrorCode || ErrorCode.Length == 0)
                        {
                            ss = req.ErrorInfo;
                        }
                        else
                        {
                            ss = "下单终止！";
                        }
                        ofrsp.OrderMsg = "订单下达失败！" + ss;
                    }
                }
            }
        }
    }
}
