using System;
using LDsdkDefineEx;

namespace WELVAVEX.Client.Connection
{
    /// <summary>
    /// The client's connection to one kind of server of the site configuration ("trade"): the
    /// servers are those of the CConfigIAdapter that was last Init-ed. OnDisEnabled tells, with
    /// the channel's reason, that an open connection was lost.
    /// </summary>
    public class ConnectionManager
    {
        private readonly CConnectionIAdapter adapter;

        public ConnectionManager(string serverKind)
        {
            adapter = new CConnectionIAdapter(serverKind);
            adapter.OnClose += msg => OnDisEnabled?.Invoke(msg);
        }

        public event Action<string> OnDisEnabled;

        public CConnectionIAdapter Adapter
        {
            get { return adapter; }
        }

        public bool IsConnected
        {
            get { return adapter.Status != ConnectionStatus.Disconnected; }
        }

        /// <summary>
        /// Connects under the client name, unless already connected.
        /// </summary>
        public bool Connect(string clientName, int timeoutMs)
        {
            if (IsConnected)
            {
                return true;
            }
            adapter.Create(clientName);
            return adapter.Connect(timeoutMs) == 0;
        }
    }
}
