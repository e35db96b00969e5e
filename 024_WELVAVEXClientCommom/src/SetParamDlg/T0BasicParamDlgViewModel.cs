// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class T0BasicParamDlgViewModel
    {
        public bool AfterConfirm { get; set; }
        public bool BeforConfirm { get; set; }
        public dynamic BuyPingPriceType { get; set; }
        public dynamic BuyPriceType { get; set; }
        public dynamic BuyQuickShortcutType1 { get; set; }
        public dynamic BuyQuickShortcutType2 { get; set; }
        public dynamic BuyQuickShortcutType3 { get; set; }
        public dynamic ChangePriceSmall { get; set; }
        public dynamic DefaultQtyType { get; set; }
        public bool IsDobuleClickQuoDoOrder { get; set; }
        public bool IsDobuleClickSourceDoOrder { get; set; }
        public dynamic OrderDefQty { get; set; }
        public bool PosiPriorit { get; set; }
        public dynamic QuickBuyPriceType { get; set; }
        public dynamic QuickBuyPriceType1 { get; set; }
        public dynamic QuickBuyPriceType2 { get; set; }
        public dynamic QuickBuyPriceType3 { get; set; }
        public dynamic QuickBuyPriceType4 { get; set; }
        public dynamic QuickBuyPriceType5 { get; set; }
        public dynamic QuickBuyPriceTypeB1 { get; set; }
        public dynamic QuickFinancingBuy { get; set; }
        public dynamic QuickSellPriceType { get; set; }
        public dynamic QuickSellPriceType1 { get; set; }
        public dynamic QuickSellPriceType2 { get; set; }
        public dynamic QuickSellPriceType3 { get; set; }
        public dynamic QuickSellPriceType4 { get; set; }
        public dynamic QuickSellPriceType5 { get; set; }
        public dynamic QuickSellPriceTypeS1 { get; set; }
        public dynamic SellPingPriceType { get; set; }
        public dynamic SellPriceType { get; set; }
        public dynamic SellQuickShortcutType1 { get; set; }
        public dynamic SellQuickShortcutType2 { get; set; }
        public dynamic SellQuickShortcutType3 { get; set; }
        public bool ShortcutType1 { get; set; }
        public bool ShortcutType2 { get; set; }
        public bool ShortcutType3 { get; set; }
        public dynamic ShortcutValue1 { get; set; }
        public dynamic ShortcutValue2 { get; set; }
        public dynamic ShortcutValue3 { get; set; }
        public bool WithTheWindow { get; set; }
    }
}
