/*
 * Exposes a single bool-carrying event that signals a selection change.
 */
using System;

namespace TradeBase.ProductSwitchNewTrade.Model
{
    public interface ISelectedProductSwitchChanged
    {
        event EventHandler<bool> SelectChangedHandler;
    }
}
