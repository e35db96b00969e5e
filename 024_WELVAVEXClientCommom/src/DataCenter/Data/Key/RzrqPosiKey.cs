/*
 * Holds the six numbers that identify a margin position; the setters are private, so code outside
 * the class cannot change a key after it is built.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    /// <summary>A margin position's key: product, asset account, exchange group, code, account type and position type.</summary>
    public partial class RzrqPosiKey
    {
        /// <summary>
        /// Takes the six numbers in the order they are stored; all are int, so swapped arguments
        /// still compile, and callers must keep this order.
        /// </summary>
        public RzrqPosiKey(int pdNo, int assetAccoNo, int exchGroupNo, int codeNo, int acctType, int posiType)
        {
            PdNo = pdNo;
            AssetAccoNo = assetAccoNo;
            ExchGroupNo = exchGroupNo;
            CodeNo = codeNo;
            AcctType = acctType;
            PosiType = posiType;
        }

        public int PdNo { get; private set; }

        public int AssetAccoNo { get; private set; }

        public int ExchGroupNo { get; private set; }

        public int CodeNo { get; private set; }

        public int AcctType { get; private set; }

        public int PosiType { get; private set; }
    }
}
