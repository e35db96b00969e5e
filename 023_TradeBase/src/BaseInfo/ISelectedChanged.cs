/*
 * Exposes four bool-carrying events for selection, quantity, parameter and combined
 * quantity-parameter changes.
 */
using System;

namespace TradeBase.BaseInfo
{
    public interface ISelectedChanged
    {
        event EventHandler<bool> QtyChangedHandler;
        event EventHandler<bool> SelectChangedHandler;
        event EventHandler<bool> ParamChangedHandler;
        event EventHandler<bool> QtyChangeParameterHandler;
    }
}
