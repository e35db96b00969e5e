/*
 * Loads the futures command execution settings from three configuration sections when it is built,
 * and writes them back when Save runs. The constructor reads each key with the fallback passed to
 * GetConfigInt or GetConfigBool. Save sets the same keys from the properties. It saves the
 * quick-order section first, then the order-list section, then the command-execution section, each
 * with its own SaveConfig call after that section's values are set.
 */
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Commom.Config
{
    /// <summary>
    /// The settings dialog of the futures command execution screen, under the keys the screen
    /// reads back after OK: its quick-order section (CTFUTU_QUICKORDER: quick lots 1–3 and
    /// percentages 4–6, automatic price and quantity, kept quantity, refresh interval,
    /// confirmations, the default button), the cancel confirmation of its order list
    /// (CTFUTU_WTHQUERY) and executing one command at a time (CTFUTU_COMMANDEXE).
    /// </summary>
    public partial class FutuCommandExeParamDlgViewModel : TraderParamDlgViewModel
    {
        public FutuCommandExeParamDlgViewModel()
            : base(ConfigType.CTFUTU_QUICKORDER)
        {
            ConfigCenter config = ConfigCenter.Instance;
            // Every key from here down to refresh_time is read from the dialog's own section; only
            // the last two reads name another section.
            ConfigType section = this.ConfigType;
            // The quick lots default to 100, 200 and 500.
            this.ShortcutValue1 = config.GetConfigInt(section, "shortcut_value1", 100);
            this.ShortcutValue2 = config.GetConfigInt(section, "shortcut_value2", 200);
            this.ShortcutValue3 = config.GetConfigInt(section, "shortcut_value3", 500);
            // The percentages default to 20, 30 and 50.
            this.ShortcutValue4 = config.GetConfigInt(section, "shortcut_value4", 20);
            this.ShortcutValue5 = config.GetConfigInt(section, "shortcut_value5", 30);
            this.ShortcutValue6 = config.GetConfigInt(section, "shortcut_value6", 50);
            this.IsAutoPrice = config.GetConfigBool(section, "auto_limt_price", false);
            this.IsAutoQty = config.GetConfigBool(section, "auto_qty", false);
            this.IsAutoSaveQty = config.GetConfigBool(section, "auto_save_qty", false);
            // The refresh interval defaults to 0 when nothing is stored.
            this.RefreshTime = config.GetConfigInt(section, "refresh_time", 0);
            this.IsBeforConfirm = config.GetConfigBool(section, "befor_confirm", true);
            this.IsAfterConfirm = config.GetConfigBool(section, "after_confirm", true);
            // focus_type is stored as a number: only 1 sets IsFocusOK, so a stored 0 or 2 gives
            // false, and the default 1 gives true.
            this.IsFocusOK = config.GetConfigInt(section, "focus_type", 1) == 1;
            // This value belongs to the order-list section (CTFUTU_WTHQUERY), not the dialog's
            // own, so it is read and saved there.
            this.IsBeforCancelConfirm = config.GetConfigBool(ConfigType.CTFUTU_WTHQUERY, "is_befor_cancel_confirm", true);
            // This value belongs to the command-execution section, and it defaults to false when
            // unset.
            this.CanExeOneCommand = config.GetConfigBool(ConfigType.CTFUTU_COMMANDEXE, "can_exe_one_command", false);
        }

        public int ShortcutValue1 { get; set; }
        public int ShortcutValue2 { get; set; }
        public int ShortcutValue3 { get; set; }
        public int ShortcutValue4 { get; set; }
        public int ShortcutValue5 { get; set; }
        public int ShortcutValue6 { get; set; }
        public bool IsAutoPrice { get; set; }
        public bool IsAutoQty { get; set; }
        public bool IsAutoSaveQty { get; set; }
        public int RefreshTime { get; set; }
        public bool IsBeforConfirm { get; set; }
        public bool IsAfterConfirm { get; set; }
        public bool IsFocusOK { get; set; }
        public bool IsBeforCancelConfirm { get; set; }
        public bool CanExeOneCommand { get; set; }

        /// <summary>
        /// Writes back every value the constructor read, under the same key strings. A key spelled
        /// differently here than in the constructor, such as auto_limt_price or befor_confirm,
        /// would be saved but never read back.
        /// </summary>
        protected override void Save()
        {
            ConfigCenter config = ConfigCenter.Instance;
            ConfigType section = this.ConfigType;
            config.SetConfigInt(section, "shortcut_value1", this.ShortcutValue1);
            config.SetConfigInt(section, "shortcut_value2", this.ShortcutValue2);
            config.SetConfigInt(section, "shortcut_value3", this.ShortcutValue3);
            config.SetConfigInt(section, "shortcut_value4", this.ShortcutValue4);
            config.SetConfigInt(section, "shortcut_value5", this.ShortcutValue5);
            config.SetConfigInt(section, "shortcut_value6", this.ShortcutValue6);
            config.SetConfigBool(section, "auto_limt_price", this.IsAutoPrice);
            config.SetConfigBool(section, "auto_qty", this.IsAutoQty);
            config.SetConfigBool(section, "auto_save_qty", this.IsAutoSaveQty);
            config.SetConfigInt(section, "refresh_time", this.RefreshTime);
            config.SetConfigBool(section, "befor_confirm", this.IsBeforConfirm);
            config.SetConfigBool(section, "after_confirm", this.IsAfterConfirm);
            // Writes 1 or 0 so that the constructor's == 1 test gives back the same IsFocusOK.
            config.SetConfigInt(section, "focus_type", this.IsFocusOK ? 1 : 0);
            // Saves the quick-order section before the other two sections are set, so that each
            // section is saved after its own values and before the next section starts.
            config.SaveConfig(section);
            // Only the cancel confirmation goes to CTFUTU_WTHQUERY, and it is saved on its own.
            config.SetConfigBool(ConfigType.CTFUTU_WTHQUERY, "is_befor_cancel_confirm", this.IsBeforCancelConfirm);
            config.SaveConfig(ConfigType.CTFUTU_WTHQUERY);
            // Only the one-command-at-a-time flag goes to CTFUTU_COMMANDEXE, and it is saved last.
            config.SetConfigBool(ConfigType.CTFUTU_COMMANDEXE, "can_exe_one_command", this.CanExeOneCommand);
            config.SaveConfig(ConfigType.CTFUTU_COMMANDEXE);
        }
    }
}
