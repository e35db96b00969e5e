/*
 * Event payload holding a list of InvestGroupInfo, which the constructor creates empty rather than
 * null.
 */
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Info;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class InvestGroupEvent
    {
        public List<InvestGroupInfo> GroupInfo;
        public InvestGroupEvent()
        {
            GroupInfo = new List<InvestGroupInfo>();
        }
    }
}
