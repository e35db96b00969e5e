using System;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A row of the trading server's reply to tdsecuL.3.8, as Connection.MessageMapping.Parse reads it.
    /// No caller reads a field of it: the callers only parse the reply.
    /// </summary>
    public class FunctdsecuL_3_8Model
    {
    }
}
