/*
 * Exposes two bool-carrying events, one for selection changes and one for distribution-ratio
 * changes.
 */
using System;

namespace TradeBase.BaseInfo
{
    public interface ISelectedProductSwitchChanged
    {
        event EventHandler<bool> SelectChangedHandler;
        event EventHandler<bool> ChangedDistributeRatioHandler;
    }
}
