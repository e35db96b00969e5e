using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// The base of the screens' selection and parameter events: ClientType says which kind of
    /// screen raised it, so that a grid reacts only to the events of its own kind.
    /// </summary>
    public partial class BaseEventArgs
    {
        public global::WELVAVEX.Client.Commom.Enums.ClientType ClientType { get; set; }
    }
}
