using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;

// The grid rows of the data centers' records: each row type is a BaseSelectBindModel of the
// record it shows, with the parameterless constructor through which the grids create it.
namespace WELVAVEX.Client.DataCenter
{
    public partial class OrderInfo : BaseSelectBindModel<OrderData>
    {
        public OrderInfo()
        {
        }
    }

    public partial class StockOrderSumInfo : BaseSelectBindModel<SumOrderData>
    {
    }

    public partial class MotherOrderModel : BaseSelectBindModel<StrategyData>
    {
    }
}

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class StrategySumInfo : BaseSelectBindModel<SumStrategyData>
    {
    }
}

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class FutuPosiInfo : BaseSelectBindModel<FutuPosiData>
    {
    }

    public partial class StrikeInfo : BaseSelectBindModel<WELVAVEX.Client.DataCenter.Threading.StrikeData>
    {
    }
}

namespace WELVAVEX.Client.DataCenter.Enums
{
    public partial class RzrqPosiInfo : BaseSelectBindModel<RzrqPosiData>
    {
    }

    public partial class RzrqPosiDetailInfo : BaseSelectBindModel<RzrqDetailPosiData>
    {
    }
}

namespace WELVAVEX.Client.TradingInfo
{
    public partial class StockCommandInfo : BaseSelectBindModel<CommandData>
    {
    }

    public partial class StockCommandSumInfo : BaseSelectBindModel<SumCommandData>
    {
        public StockCommandSumInfo()
        {
        }
    }
}

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class PreFutuOrderInfo : BaseSelectBindModel<PreFutuOrderData>
    {
    }
}

namespace WELVAVEX.Client.Commom.SendOrder
{
    public partial class PendOrderInfo : BaseSelectBindModel<WELVAVEX.Client.Commom.Resources.PendOrderData>
    {
    }
}
