/*
 * Event data, based on BaseEventArgs, that reports an order direction as a plain int.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class OrderDirChangedEventArgs : global::WELVAVEX.Client.Commom.EventArgs.BaseEventArgs
    {
        /// <summary>
        /// Same numbering as Direction: 1 is buy, 2 is sell.
        /// </summary>
        public int OrderDir { get; set; }
    }
}
