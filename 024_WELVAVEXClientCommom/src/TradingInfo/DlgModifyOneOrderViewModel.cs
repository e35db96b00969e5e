namespace WELVAVEX.Client.TradingInfo
{
    /// <summary>
    /// The standard-basket order grid's modify of one order (DlgModifyOneOrderView): the order
    /// with its new price and quantity, starting at the order's own, which the operator edits; OK
    /// closes it with true, Cancel with false. GetReOrderInfo gives the edited order, which the
    /// screen sends.
    /// </summary>
    public partial class DlgModifyOneOrderViewModel : BaseOrderHintViewModel
    {
        public DlgModifyOneOrderViewModel(global::WELVAVEX.Client.TradingInfo.ModifyOrderInfo arg0)
        {
            this.TitilText = "改单";
            this.Info = arg0;
            if (arg0.NewOrderVolume == null)
            {
                arg0.NewOrderVolume = arg0.VolumeTotalOriginal;
            }
        }

        /// <summary>The order being modified, with its new price and quantity.</summary>
        public ModifyOrderInfo Info { get; private set; }

        public global::WELVAVEX.Client.TradingInfo.ModifyOrderInfo GetReOrderInfo()
        {
            return this.Info;
        }
    }
}
