/*
 * StopAllThread returns at once without doing anything when called.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom
{
    public partial class ClientThread
    {
        public static void StopAllThread() { }
    }
}
