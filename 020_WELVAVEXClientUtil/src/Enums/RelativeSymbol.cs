namespace WELVAVEX.Client.Util.Enums
{
    /// <summary>
    /// 逻辑关系
    /// </summary>
    public enum RelativeSymbol
    {
        /// <summary>
        /// >=
        /// </summary>
        GreaterOrEqual=0,
        /// <summary>
        /// <=
        /// </summary>
        LessOrEqual=1
    }
}
