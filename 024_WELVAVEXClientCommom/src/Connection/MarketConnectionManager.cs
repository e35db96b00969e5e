using System.Collections.Generic;
using LDsdkDefineEx;
using MelviZo;
using WELVAVEX.Client.DataCenter;
using QuotationData = WELVAVEX.Client.Commom.Extensions.QuotationData;

namespace WELVAVEX.Client.Connection
{
    /// <summary>
    /// The market data connections that the login opens once per session: stock quotes (the
    /// [hq] servers of the site configuration) and futures quotes ([futuhq]).
    /// </summary>
    public class MarketConnectionManager
    {
        public static MarketConnectionManager Instance { get; } = new MarketConnectionManager();

        public MarketConnection MarketConnection { get; } = new MarketConnection("hq");

        public MarketConnection FutuMarketConnection { get; } = new MarketConnection("futuhq");
    }

    /// <summary>
    /// One market data connection, to a server of one kind of the site configuration that
    /// CConfigIAdapter loaded. Subscribe registers the quote topic for the screens' codes; each
    /// quote published back (quote.init at once, then quote.realtime) goes to
    /// QuotationDataCenter.OnPush, a stock's as StockLevelRealTimeData, on the futures
    /// connection a future's as FutuLevelRealTimeData.
    /// </summary>
    public class MarketConnection
    {
        private const int ConnectTimeoutMs = 5000;
        private readonly string serverKind;

        public MarketConnection(string serverKind)
        {
            this.serverKind = serverKind;
        }

        /// <summary>The open connection, null until Init succeeds.</summary>
        public CConnectionIAdapter Connection { get; private set; }

        /// <summary>The quote group (hqgroup of the site configuration) given to Init.</summary>
        public int GroupId { get; private set; }

        /// <summary>
        /// Connects as subName (the client's id) for the quote group; false when no server of
        /// this kind answers.
        /// </summary>
        public bool Init(string subName, int groupId)
        {
            var connection = new CConnectionIAdapter(this.serverKind);
            connection.Create(subName);
            connection.OnPublish += this.OnPublish;
            if (connection.Connect(ConnectTimeoutMs) != 0)
            {
                connection.Close();
                return false;
            }
            this.Connection = connection;
            this.GroupId = groupId;
            return true;
        }

        /// <summary>These codes' quotes, in place of the ones asked before (nothing before Init).</summary>
        public void Subscribe(IEnumerable<SubQuotationCode> codes)
        {
            CConnectionIAdapter connection = this.Connection;
            if (connection == null)
            {
                return;
            }
            var filters = new LDFastMessageAdapter();
            LDGroupAdapter group = filters.AddGroup(LDSdkTag.LDTAG_NO_FILTERS);
            foreach (SubQuotationCode code in codes)
            {
                LDRecordAdapter filter = group.AddRecord();
                filter.SetInt32(MessageMapping.TagOf("exch_no"), code.ExchangeNo);
                filter.SetString(MessageMapping.TagOf("stock_code"), code.Code);
            }
            connection.Register(TopicType.QUOTE_REALTIME, filters);
            filters.FreeMsg();
        }

        private void OnPublish(string topic, LDFastMessageAdapter message)
        {
            QuoteKey key = MessageMapping.Parse<QuoteKey>(message)[0];
            var data = new QuotationData { ExchangeNo = key.exch_no, Code = key.stock_code };
            if (this.serverKind == "futuhq")
            {
                data.futuData = MessageMapping.Parse<FutuLevelRealTimeData>(message)[0];
                data.futuData.InstrumentID = key.stock_code;
            }
            else
            {
                data.stockData = MessageMapping.Parse<StockLevelRealTimeData>(message)[0];
                data.stockData.StockCode = (key.stock_code ?? "").ToCharArray();
            }
            message.FreeMsg();
            QuotationDataCenter.Instance.OnPush(topic, data);
        }

        /// <summary>The code of a quote record.</summary>
        private sealed class QuoteKey
        {
            public int exch_no { get; set; }
            public string stock_code { get; set; }
        }
    }
}
