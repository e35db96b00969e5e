/*
 * Condition-order detail view model that adds nothing to FutuPreOrderViewModelBase. Its behaviour
 * comes from that base and from the init parameters the view passes in.
 */
using WELVAVEX.Client.Commom.Models;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class FutuPreOrderInfoViewModel : FutuPreOrderViewModelBase
    {
        public FutuPreOrderInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }



    }
}
