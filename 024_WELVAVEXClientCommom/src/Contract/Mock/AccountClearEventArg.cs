/*
 * Adds an int ClientType to AccountClearEventArg, zero until assigned.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Mock
{
    public partial class AccountClearEventArg
    {
        public int ClientType { get; set; }
    }
}
