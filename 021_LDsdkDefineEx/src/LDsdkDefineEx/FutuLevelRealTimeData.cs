namespace LDsdkDefineEx;

/// <summary>
/// One futures quote of the market feed; prices are plain prices.
/// </summary>
public class FutuLevelRealTimeData
{
    /// <summary>The contract's code (the screens drop quotes whose code is not their contract's).</summary>
    public string InstrumentID;
    public double LastPrice;
    public double PreSettlementPrice;
    public double UpperLimitPrice;
    public double LowerLimitPrice;
    public double AveragePrice;
    public double BidPrice1;
    public int BidVolume1;
    public double AskPrice1;
    public int AskVolume1;
    public int Volume;
    public double OpenInterest;
}
