/*
 * SendMessage accepts a stock code and returns without doing anything.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Utility
{
    public partial class SendQuoQuestUtils
    {
        public static void SendMessage(string stockCode) { }
    }
}
