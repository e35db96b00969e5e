// Stand-in for the native LD SDK (not available here): only the members that TelreVik calls, written from its callers.
// The trading-server stand-in reads and writes messages with the same code as the client.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("TradeServer")]
