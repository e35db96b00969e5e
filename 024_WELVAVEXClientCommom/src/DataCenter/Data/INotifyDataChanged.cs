using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    /// <summary>
    /// Marks a record type that a data center publishes through DataChangedHelper, so that a
    /// grid (BaseGridViewModelEx) can take it as its data type.
    /// </summary>
    public interface INotifyDataChanged
    {
    }

    public partial class CommandData : INotifyDataChanged
    {
    }

    public partial class SumStrategyData : INotifyDataChanged
    {
    }

    public partial class StrategyData : INotifyDataChanged
    {
    }

    public partial class DocumentCommandData : INotifyDataChanged
    {
    }

    public partial class SumOrderData : INotifyDataChanged
    {
    }

    public partial class StockPosiData : INotifyDataChanged
    {
    }

    public partial class ExchGroupData : INotifyDataChanged
    {
    }

    public partial class ProductSwitchCommandData : INotifyDataChanged
    {
    }

    public partial class OrderData : INotifyDataChanged
    {
    }

    public partial class SumCommandData : INotifyDataChanged
    {
    }

    public partial class FutuPosiData : INotifyDataChanged
    {
    }

    public partial class RzrqDetailPosiData : INotifyDataChanged
    {
    }

    public partial class RzrqPosiData : INotifyDataChanged
    {
    }
}

namespace WELVAVEX.Client.DataCenter.Threading
{
    public partial class StrikeData : WELVAVEX.Client.DataCenter.Data.INotifyDataChanged
    {
    }
}

namespace WELVAVEX.Client.Commom.Resources
{
    public partial class PendOrderData : WELVAVEX.Client.DataCenter.Data.INotifyDataChanged
    {
    }
}

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class PreFutuOrderData : WELVAVEX.Client.DataCenter.Data.INotifyDataChanged
    {
    }
}
