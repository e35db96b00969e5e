/*
 * Tracks the outcome of a batch of sent orders for a result window. The constructor takes the sent
 * order list, a callback and starting counts. UpDateView then applies each reply to the entry with
 * the same SendID and tallies it as a success or a failure. All list and counter changes made by
 * UpDateView run on the view model's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgImpwanCommandResultInfoViewModel : LDWindowViewModel
    {
        private Int32 _totalsendcount;
        private Int32 _FailCount;
        private Int32 _SuceessCount;
        private List<OrderInfoRsp> orderinfo;
        public Action<List<OrderInfoRsp>> OnSend;

        /// <summary>
        /// The counts default to 0, so a caller that passes only the list and the callback starts
        /// with empty tallies, which UpDateView then raises.
        /// </summary>
        public DlgImpwanCommandResultInfoViewModel(List<OrderInfoRsp> Orderinfo, Action<List<OrderInfoRsp>> action, Int32 TotalSendCount = 0, Int32 FailCount = 0, Int32 SuccessCount = 0)
        {
            OrderinfoResul = Orderinfo;
            OnSend = action;
            this.TotalSendCount = TotalSendCount;
            this.FailCount = FailCount;
            this.SuccessCount = SuccessCount;
        }


        /// <summary>
        /// 总委托笔数
        /// </summary>
        public Int32 TotalSendCount
        {
            get
            {
                return _totalsendcount;
            }
            set
            {
                SetProperty<int>(ref _totalsendcount, value);
            }
        }

        /// <summary>
        /// 失败笔数
        /// </summary>
        public Int32 FailCount
        {
            get
            {
                return _FailCount;
            }
            set
            {
                SetProperty<int>(ref _FailCount, value);
            }
        }

        /// <summary>
        /// 成功笔数
        /// </summary>
        public Int32 SuccessCount
        {
            get
            {
                return _SuceessCount;
            }
            set
            {
                SetProperty<int>(ref _SuceessCount, value);
            }
        }

        /// <summary>
        /// 回报结果集
        /// </summary>
        public List<OrderInfoRsp> OrderinfoResul
        {
            get
            {
                // An empty list is created lazily, so UpDateView's Find has a list to search even
                // when the constructor was given null.
                if (orderinfo == null)
                    orderinfo = new List<OrderInfoRsp>();
                return orderinfo;
            }
            set
            {
                SetProperty(ref orderinfo, value);
            }
        }

        public void UpDateView(OrderInfoRsp resultinfo)
        {
            // BeginInvoke queues the work on the dispatcher and returns at once, so replies can be
            // reported from other threads. Queued updates run one at a time on the dispatcher's
            // thread.
            Dispatcher.BeginInvoke(new Action(
               () =>
               {
                   // Find returns the first entry with the reply's SendID. A reply with no
                   // matching SendID is dropped and counted nowhere.
                   var v = OrderinfoResul.Find(o => o.SendID == resultinfo.SendID);
                   if (v == null)
                       return;
                   v.OrderMsg = resultinfo.OrderMsg;
                   v.ReturnFlag = resultinfo.ReturnFlag;
                   // Each matched call adds exactly one to either SuccessCount or FailCount. For example,
                   // 10 orders with 7 true and 3 false replies end at 7 and 3, and a repeated
                   // reply is counted again.
                   if (v.ReturnFlag)
                       SuccessCount++;
                   else
                       FailCount++;
               }));
        }




    }
}
