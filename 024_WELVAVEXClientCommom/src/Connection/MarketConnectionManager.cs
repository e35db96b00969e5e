using LDsdkDefineEx;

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
    /// CConfigIAdapter loaded.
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
            if (connection.Connect(ConnectTimeoutMs) != 0)
            {
                connection.Close();
                return false;
            }
            this.Connection = connection;
            this.GroupId = groupId;
            return true;
        }
    }
}
