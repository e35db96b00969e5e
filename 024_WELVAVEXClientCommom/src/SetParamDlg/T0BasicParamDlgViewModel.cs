/*
 * Loads the T0 window's settings from the TradeInfo section when built, and writes them back when
 * the dialog's OK runs Save. The base constructor runs first and loads the shared template and its
 * keys. This constructor then reads its own flags, numbers and shortcut settings with explicit
 * defaults, and fills the ParamNameValue members by reflection, one per ItemDefaults entry. Save
 * mirrors that, then publishes this instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The T0 order window's settings (section TradeInfo, where the window reads WithTheWindow):
    /// the window creates one to read them; its settings dialog edits one, and OK saves it and
    /// publishes it (PubSubEvent&lt;T0BasicParamDlgViewModel&gt;) to the T0 panels, which take it
    /// as their settings. The price types and the hot keys are ParamNameValue items whose
    /// ParamValue the panels read (a price type number, a key name).
    /// </summary>
    public partial class T0BasicParamDlgViewModel : TraderParamDlgViewModel
    {
        /// <summary>
        /// The members kept as a ParamNameValue, with their defaults.
        /// </summary>
        private static readonly Dictionary<string, string> ItemDefaults = new Dictionary<string, string>
        {
            { "BuyPriceType", "0" }, { "SellPriceType", "0" }, { "BuyPingPriceType", "0" }, { "SellPingPriceType", "0" },
            { "DefaultQtyType", "0" },
            { "QuickBuyPriceType", "" }, { "QuickBuyPriceType1", "" }, { "QuickBuyPriceType2", "" }, { "QuickBuyPriceType3", "" },
            { "QuickBuyPriceType4", "" }, { "QuickBuyPriceType5", "" }, { "QuickBuyPriceTypeB1", "" },
            { "QuickSellPriceType", "" }, { "QuickSellPriceType1", "" }, { "QuickSellPriceType2", "" }, { "QuickSellPriceType3", "" },
            { "QuickSellPriceType4", "" }, { "QuickSellPriceType5", "" }, { "QuickSellPriceTypeS1", "" },
            { "BuyQuickShortcutType1", "" }, { "BuyQuickShortcutType2", "" }, { "BuyQuickShortcutType3", "" },
            { "SellQuickShortcutType1", "" }, { "SellQuickShortcutType2", "" }, { "SellQuickShortcutType3", "" },
            { "QuickFinancingBuy", "" },
        };

        public T0BasicParamDlgViewModel()
            : base(ConfigType.TradeInfo)
        {
            // ConfigType is already TradeInfo here because the base constructor ran first, and
            // every read below takes this one section.
            ConfigCenter config = ConfigCenter.Instance;
            ConfigType section = this.ConfigType;
            // The stored key names differ from the property names (befor_confirm for
            // BeforConfirm), so renaming a property doesn't move where it is stored.
            this.BeforConfirm = config.GetConfigBool(section, "befor_confirm", true);
            this.AfterConfirm = config.GetConfigBool(section, "after_confirm", true);
            this.WithTheWindow = config.GetConfigBool(section, "WithTheWindow", true);
            this.PosiPriorit = config.GetConfigBool(section, "PosiPriorit", false);
            this.IsDobuleClickQuoDoOrder = config.GetConfigBool(section, "IsDobuleClickQuoDoOrder", false);
            this.IsDobuleClickSourceDoOrder = config.GetConfigBool(section, "IsDobuleClickSourceDoOrder", false);
            this.ChangePriceSmall = config.GetConfigDecimal(section, "ChangePriceSmall", 0.01m);
            this.OrderDefQty = config.GetConfigInt(section, "OrderDefQty", 100);
            // The three values default to 25, 50 and 100, and each is read together with the
            // matching shortcut_type key below.
            this.ShortcutValue1 = config.GetConfigDouble(section, "shortcut_value1", 25);
            this.ShortcutValue2 = config.GetConfigDouble(section, "shortcut_value2", 50);
            this.ShortcutValue3 = config.GetConfigDouble(section, "shortcut_value3", 100);
            // A shortcut is a fixed quantity when its type is set, else a ratio of the available.
            this.ShortcutType1 = config.GetConfigBool(section, "shortcut_type1", false);
            this.ShortcutType2 = config.GetConfigBool(section, "shortcut_type2", false);
            this.ShortcutType3 = config.GetConfigBool(section, "shortcut_type3", false);
            // Each dictionary key must be the exact name of a public property of this class,
            // because GetProperty returns null for any other name and SetValue then throws. A new
            // ParamNameValue member therefore needs an entry here to be loaded and saved at all.
            foreach (KeyValuePair<string, string> item in ItemDefaults)
            {
                // The defaults are "0" for the four price types and DefaultQtyType, and an empty
                // string for the quick price and shortcut keys.
                string value = config.GetConfigStr(section, item.Key, item.Value);
                // The stored string is passed as both constructor arguments.
                typeof(T0BasicParamDlgViewModel).GetProperty(item.Key).SetValue(this, new ParamNameValue(value, value), null);
            }
        }

        /// <summary>
        /// These are plain auto-properties, so setting one from code raises no change notification,
        /// unlike the base's properties that go through SetProperty.
        /// </summary>
        public bool AfterConfirm { get; set; }
        public bool BeforConfirm { get; set; }
        public ParamNameValue BuyPingPriceType { get; set; }
        public ParamNameValue BuyPriceType { get; set; }
        public ParamNameValue BuyQuickShortcutType1 { get; set; }
        public ParamNameValue BuyQuickShortcutType2 { get; set; }
        public ParamNameValue BuyQuickShortcutType3 { get; set; }
        public decimal? ChangePriceSmall { get; set; }
        public ParamNameValue DefaultQtyType { get; set; }
        public bool IsDobuleClickQuoDoOrder { get; set; }
        public bool IsDobuleClickSourceDoOrder { get; set; }
        public long? OrderDefQty { get; set; }
        public bool PosiPriorit { get; set; }
        public ParamNameValue QuickBuyPriceType { get; set; }
        public ParamNameValue QuickBuyPriceType1 { get; set; }
        public ParamNameValue QuickBuyPriceType2 { get; set; }
        public ParamNameValue QuickBuyPriceType3 { get; set; }
        public ParamNameValue QuickBuyPriceType4 { get; set; }
        public ParamNameValue QuickBuyPriceType5 { get; set; }
        public ParamNameValue QuickBuyPriceTypeB1 { get; set; }
        public ParamNameValue QuickFinancingBuy { get; set; }
        public ParamNameValue QuickSellPriceType { get; set; }
        public ParamNameValue QuickSellPriceType1 { get; set; }
        public ParamNameValue QuickSellPriceType2 { get; set; }
        public ParamNameValue QuickSellPriceType3 { get; set; }
        public ParamNameValue QuickSellPriceType4 { get; set; }
        public ParamNameValue QuickSellPriceType5 { get; set; }
        public ParamNameValue QuickSellPriceTypeS1 { get; set; }
        public ParamNameValue SellPingPriceType { get; set; }
        public ParamNameValue SellPriceType { get; set; }
        public ParamNameValue SellQuickShortcutType1 { get; set; }
        public ParamNameValue SellQuickShortcutType2 { get; set; }
        public ParamNameValue SellQuickShortcutType3 { get; set; }
        public bool ShortcutType1 { get; set; }
        public bool ShortcutType2 { get; set; }
        public bool ShortcutType3 { get; set; }
        public double? ShortcutValue1 { get; set; }
        public double? ShortcutValue2 { get; set; }
        public double? ShortcutValue3 { get; set; }
        public bool WithTheWindow { get; set; }

        /// <summary>
        /// Saves the settings and hands them to the T0 panels.
        /// </summary>
        protected override void Save()
        {
            // This override doesn't call the base's Save, so on OK only the keys below are
            // written, not the shared template or the base's keys such as price_model.
            ConfigCenter config = ConfigCenter.Instance;
            ConfigType section = this.ConfigType;
            config.SetConfigBool(section, "befor_confirm", this.BeforConfirm);
            config.SetConfigBool(section, "after_confirm", this.AfterConfirm);
            config.SetConfigBool(section, "WithTheWindow", this.WithTheWindow);
            config.SetConfigBool(section, "PosiPriorit", this.PosiPriorit);
            config.SetConfigBool(section, "IsDobuleClickQuoDoOrder", this.IsDobuleClickQuoDoOrder);
            config.SetConfigBool(section, "IsDobuleClickSourceDoOrder", this.IsDobuleClickSourceDoOrder);
            // A null ChangePriceSmall is written as 0.01, the same as its load default.
            config.SetConfigDecimal(section, "ChangePriceSmall", this.ChangePriceSmall ?? 0.01m);
            // OrderDefQty is written as text in the invariant culture, with null as "0"; for
            // example, 300 becomes "300".
            config.SetConfigStr(section, "OrderDefQty", (this.OrderDefQty ?? 0).ToString(CultureInfo.InvariantCulture));
            // A null shortcut value is written as 0, so with ShortcutValue1 cleared the next load
            // reads 0, not its default of 25.
            config.SetConfigDouble(section, "shortcut_value1", this.ShortcutValue1 ?? 0);
            config.SetConfigDouble(section, "shortcut_value2", this.ShortcutValue2 ?? 0);
            config.SetConfigDouble(section, "shortcut_value3", this.ShortcutValue3 ?? 0);
            config.SetConfigBool(section, "shortcut_type1", this.ShortcutType1);
            config.SetConfigBool(section, "shortcut_type2", this.ShortcutType2);
            config.SetConfigBool(section, "shortcut_type3", this.ShortcutType3);
            // This iterates the same dictionary as the constructor, so the saved keys and the
            // loaded keys match one for one.
            foreach (string key in ItemDefaults.Keys)
            {
                var item = (ParamNameValue)typeof(T0BasicParamDlgViewModel).GetProperty(key).GetValue(this, null);
                // A null item or a null ParamValue is stored as an empty string, and surrounding
                // spaces are trimmed, so " F5 " is stored as "F5".
                config.SetConfigStr(section, key, (item == null ? "" : item.ParamValue ?? "").Trim());
            }
            // The section is saved before publishing, so a subscriber that rereads TradeInfo finds
            // the new values.
            config.SaveConfig(section);
            // Subscribers receive this very instance rather than a copy, so later changes to it
            // reach them too.
            EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<T0BasicParamDlgViewModel>>().Publish(this);
        }
    }
}
