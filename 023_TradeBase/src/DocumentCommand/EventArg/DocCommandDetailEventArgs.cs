/*
 * Event arguments that carry a list of integer command batch ids. CommandBatchList starts as an
 * empty list, set by both its initializer and the constructor.
 */
using System.Collections.Generic;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract.NewRequest;

namespace TradeBase.DocumentCommand.EventArg
{
    public class DocCommandDetailEventArgs:BaseEventArgs
    {
        public List<int> CommandBatchList = new List<int>();
        public DocCommandDetailEventArgs()
        {
            this.CommandBatchList = new List<int>();
        }
    }
}
