namespace WELVAVEX.Client.DataCenter
{
    /// <summary>The positions' invest types as the switch screens filter on them (Posi.InvestTypeData.InvestType).</summary>
    public static class Posi
    {
        public static class InvestTypeData
        {
            public enum InvestType
            {
                T1 = 1,
                XY = 10,
            }
        }
    }
}
