namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    /// The order-book skin that the T0 order screens choose for the order dialog. It travels with
    /// the selected source (T0SourceSelectEventArg.PKSkins) into T0BasicDlgViewModel.PKSkins.
    /// Declared here because WELVAVEX.Resources.T0Uri_Type names the layout files only; within
    /// this namespace this type is the one the screens mean.
    /// </summary>
    public enum T0Uri_Type
    {
        Pop_One_Show,
        WithOutCollet,
        OrderSearchShow,
        OrderBuyOnly,
        Dialogue_Withsearch_close,
        Dialogue_withoutsearch_close,
        ShowSell3,
        NoShowPankou,
        NoShowPanke2,
        T0PanKou_Color_Surrey
    }
}
