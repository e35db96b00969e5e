namespace LDsdkDefineEx;

/// <summary>
/// Codes of the trading server that the client compares with or sends.
/// </summary>
public static class LdsdkDefine
{
    /// <summary>Order direction: buy.</summary>
    public const int DOP_ORDER_BS_BUY = 1;
    /// <summary>Order direction: sell.</summary>
    public const int DOP_ORDER_BS_SELL = 2;
    /// <summary>Position type of a margin position: debt.</summary>
    public const int DOP_POSI_TYPE_DEBT = 2;
    /// <summary>Asset account type: simple credit (margin) account.</summary>
    public const int DOP_ASSET_ACCOUNT_SIMPLE_CREDIT = 5;
}
