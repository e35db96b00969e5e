using System;
using System.Collections.Generic;
using System.Linq;
using MelviZo;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.Interface;
using QuotationData = WELVAVEX.Client.Commom.Extensions.QuotationData;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The last quotation of each code (by exchange and code), and the codes each screen
    /// (IQuotaCallBack) subscribed: a quotation pushed on the market feeds (TopicType.QUOTE_INIT,
    /// QUOTE_UPDATE, QUOTE_REALTIME) is kept and handed to every screen subscribed to its code.
    /// Each change of the screens' codes sends them all to the market connections
    /// (MarketConnectionManager): a futures contract's to the futures one, the others to the stock one.
    /// </summary>
    public partial class QuotationDataCenter
    {
        private readonly Dictionary<string, QuotationData> quotations = new Dictionary<string, QuotationData>();
        private readonly Dictionary<IQuotaCallBack, HashSet<string>> subscriptions = new Dictionary<IQuotaCallBack, HashSet<string>>();

        public static global::WELVAVEX.Client.DataCenter.QuotationDataCenter Instance { get; set; } = new QuotationDataCenter();

        private static string KeyOf(object exchangeNo, object code)
        {
            return Convert.ToInt32(exchangeNo) + "|" + Convert.ToString(code);
        }

        public QuotationData GetLastQuotation(object stockCodeNo, object exchange_no, object stockCode)
        {
            lock (quotations)
            {
                QuotationData data;
                return quotations.TryGetValue(KeyOf(exchange_no, stockCode), out data) ? data : null;
            }
        }

        public QuotationData GetQuotationData(object stockCodeNo, string stockCode, object exchange_no)
        {
            return GetLastQuotation(stockCodeNo, exchange_no, stockCode);
        }

        /// <summary>Forgets all quotations and subscriptions (a new sign-in).</summary>
        public void Init()
        {
            lock (quotations)
            {
                quotations.Clear();
                subscriptions.Clear();
            }
        }

        /// <summary>The screen gets no more quotations.</summary>
        public void RemoveSubQuotation(object subscriber)
        {
            var callBack = subscriber as IQuotaCallBack;
            if (callBack == null)
            {
                return;
            }
            lock (quotations)
            {
                subscriptions.Remove(callBack);
            }
            SendSubscriptions();
        }

        /// <summary>The screen's codes become exactly these.</summary>
        public void ResetSubQuotation(List<SubQuotationCode> recvUpdateSubCodes, object subscriber)
        {
            RemoveSubQuotation(subscriber);
            SubQuotation(recvUpdateSubCodes, subscriber);
        }

        /// <summary>The screen's codes become exactly this one.</summary>
        public void ResetSubQuotation(object contrc_code_no, int exchange_no, object contract_code, object subscriber)
        {
            RemoveSubQuotation(subscriber);
            Subscribe(subscriber, new[] { KeyOf(exchange_no, contract_code) });
        }

        /// <summary>Adds these codes to the screen's codes.</summary>
        public void SubQuotation(List<SubQuotationCode> listsubs, object subscriber)
        {
            if (listsubs == null)
            {
                return;
            }
            Subscribe(subscriber, listsubs.Where(s => s != null).Select(s => KeyOf(s.ExchangeNo, s.Code)));
        }

        /// <summary>Adds this code to the screen's codes.</summary>
        public void SubQuotation(int contrc_code_no, int exchange_no, string contract_code, object subscriber)
        {
            Subscribe(subscriber, new[] { KeyOf(exchange_no, contract_code) });
        }

        /// <summary>The kept quotation of the code (null before one arrived).</summary>
        public QuotationData SyncRequestStockQuotation(int exchange_no, object stockCode)
        {
            return GetLastQuotation(null, exchange_no, stockCode);
        }

        /// <summary>The kept quotations of the codes (those that arrived; the quotations are kept as they arrive).</summary>
        public List<QuotationData> SyncRequestStockQuotation(List<SubQuotationCode> tmpquotaList)
        {
            return (tmpquotaList ?? new List<SubQuotationCode>())
                .Where(s => s != null)
                .Select(s => GetLastQuotation(null, s.ExchangeNo, s.Code))
                .Where(q => q != null)
                .ToList();
        }

        /// <summary>
        /// A quotation pushed on a market feed: kept, and handed to the screens subscribed to
        /// its code. Returns false for another feed.
        /// </summary>
        public bool OnPush(string topic, QuotationData data)
        {
            if (data == null || (topic != TopicType.QUOTE_INIT && topic != TopicType.QUOTE_UPDATE && topic != TopicType.QUOTE_REALTIME))
            {
                return false;
            }
            string key = KeyOf(data.ExchangeNo, data.Code);
            List<IQuotaCallBack> receivers;
            lock (quotations)
            {
                quotations[key] = data;
                receivers = subscriptions.Where(s => s.Value.Contains(key)).Select(s => s.Key).ToList();
            }
            foreach (IQuotaCallBack receiver in receivers)
            {
                receiver.OnQuotationRecevied(data);
            }
            return true;
        }

        private void Subscribe(object subscriber, IEnumerable<string> keys)
        {
            var callBack = subscriber as IQuotaCallBack;
            if (callBack == null)
            {
                return;
            }
            lock (quotations)
            {
                HashSet<string> set;
                if (!subscriptions.TryGetValue(callBack, out set))
                {
                    set = new HashSet<string>();
                    subscriptions.Add(callBack, set);
                }
                set.UnionWith(keys);
            }
            SendSubscriptions();
        }

        private void SendSubscriptions()
        {
            List<SubQuotationCode> codes;
            lock (quotations)
            {
                codes = subscriptions.Values.SelectMany(s => s).Distinct().Select(k => k.Split(new[] { '|' }, 2))
                    .Select(k => new SubQuotationCode { ExchangeNo = int.Parse(k[0]), Code = k[1] }).ToList();
            }
            Func<SubQuotationCode, bool> isFutu = c => CodeDC.Ins.FastFindFirst(c.ExchangeNo, c.Code)?.CodeInfo.IsFutu == true;
            MarketConnectionManager.Instance.MarketConnection.Subscribe(codes.Where(c => !isFutu(c)));
            MarketConnectionManager.Instance.FutuMarketConnection.Subscribe(codes.Where(isFutu));
        }
    }
}
