/*
 * Holds the result view for a batch of sent orders. The caller supplies the order list, a send
 * callback and starting counts. Each later reply goes to UpDateView, which copies the reply's
 * message and flag onto the matching list entry and raises the success or failure count.
 */
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    public class DlgImpwanOrderResultInfoViewModel : LDWindowViewModel
    {
        public Action<List<OrderInfoRsp>> OnSend;
        /// <summary>
        /// The counts default to 0, so a caller that omits them starts the tallies at zero and lets
        /// UpDateView build them up.
        /// </summary>
        public DlgImpwanOrderResultInfoViewModel(List<OrderInfoRsp> Orderinfo, Action<List<OrderInfoRsp>> action, int TotalSendCount = 0, int FailCount = 0, int SuccessCount = 0)
        {

            this.OrderinfoResul = Orderinfo;
            this.OnSend = action;
            this.TotalSendCount = TotalSendCount;
            this.FailCount = FailCount;
            this.SuccessCount = SuccessCount;
        }
        int _totalsendcount;
        public int TotalSendCount
        {
            get
            {
                return _totalsendcount;
            }

            set
            {
                SetProperty(ref _totalsendcount, value);
            }
        }
        int _FailCount;
        public int FailCount
        {
            get
            {
                return _FailCount;
            }

            set
            {
                SetProperty(ref _FailCount, value);
            }
        }
        int _SuceessCount;
        public int SuccessCount
        {
            get
            {
                return _SuceessCount;
            }

            set
            {
                SetProperty(ref _SuceessCount, value);
            }
        }
        List<OrderInfoRsp> orderinfo;
        public List<OrderInfoRsp> OrderinfoResul
        {
            get
            {
                // Never returns null: a missing list is replaced by an empty one, and this
                // replacement raises no change notification.
                if (orderinfo == null)
                {
                    orderinfo = new List<OrderInfoRsp>();
                }
                return orderinfo;
            }
            set
            {
                SetProperty(ref orderinfo, value);
            }
        }

        /// <summary>
        /// Matches the reply to its entry by SendID. For example, starting from 0/0, one successful
        /// reply and one failed reply leave SuccessCount at 1 and FailCount at 1. The counters
        /// change through their setters, so each change raises notification.
        /// </summary>
        public void UpDateView(OrderInfoRsp resultinfo)
        {

            OrderInfoRsp orderInfoRsf = OrderinfoResul.Find(o => o.SendID == resultinfo.SendID);
            orderInfoRsf.OrderMsg = resultinfo.OrderMsg;
            orderInfoRsf.ReturnFlag = resultinfo.ReturnFlag;
            if (resultinfo.ReturnFlag)
                this.SuccessCount++;
            else
                this.FailCount++;
        }
        
    }
}
