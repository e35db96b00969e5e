using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Core.DataModel
{
    public partial class EnumTranDirect
    {
        /// <summary>Selling collateral to repay financing (卖券还款, direction 7 as E_Operation.SRKH).</summary>
        public const int CollReturn = 7;
    }
}
