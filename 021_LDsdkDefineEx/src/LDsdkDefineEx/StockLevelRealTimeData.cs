namespace LDsdkDefineEx;

/// <summary>
/// One stock quote of the market feed. Prices are integers scaled by PriceUnit (100500 with a
/// PriceUnit of 1000 is 100.5); Decimal is the number of price decimals to show.
/// </summary>
public class StockLevelRealTimeData
{
    /// <summary>The stock's code, as characters (the screens read it with new string(StockCode)).</summary>
    public char[] StockCode;
    public int PriceUnit;
    public int Decimal;
    public int PrevClose;
    public int NewPrice;
    public int AvgPrice;
    /// <summary>The day's highest and lowest traded prices (the quote row's HightestPrice, LowestPrice).</summary>
    public int HighPrice;
    public int LowPrice;
    public int UpPrice;
    public int DownPrice;
    public int BuyPrice1;
    public int BuyPrice2;
    public int BuyPrice3;
    public int BuyPrice4;
    public int BuyPrice5;
    public int SellPrice1;
    public int SellPrice2;
    public int SellPrice3;
    public int SellPrice4;
    public int SellPrice5;
    /// <summary>Volume at the best bid; 0 means no bid.</summary>
    public uint BuyCount1;
    /// <summary>Volume at the best offer; 0 means no offer.</summary>
    public uint SellCount1;
    public uint BuyCount2;
    public uint SellCount2;
    public uint BuyCount3;
    public uint SellCount3;
    public uint BuyCount4;
    public uint SellCount4;
    public uint BuyCount5;
    public uint SellCount5;
    /// <summary>1 when the stock is suspended from trading.</summary>
    public int StopFlag;
    /// <summary>The stock's lot size: the shares of one hand, the step of an order's quantity.</summary>
    public int HandNum;
    /// <summary>
    /// Traded volume so far; unchanged between two quotes means nothing was traded.
    /// </summary>
    public uint Total;
    /// <summary>
    /// Quote time; a smaller value than the last one is an older quote.
    /// </summary>
    public uint TimeTick;
}
