/*
 * Names two order confirmation settings, cancelOrder and determineMargin, numbered 0 and 1 by
 * their order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Common
{
    public enum OrderConfirmCfgType
    {
        orderConfirmCfgType_cancelOrder,
        orderConfirmCfgType_determineMargin,
    }
}
