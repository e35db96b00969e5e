using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Model
{
    /// <summary>
    /// The algorithm screens' advanced settings (StrategyParamAdvancedSettingsView, section given):
    /// the child orders' quantity settings (fixed quantity, depth and its share, the participation
    /// window, share and most per child order) that a strategy sends with its parameters
    /// (GetAdvancedSettingsDict); OK saves them and closes with true, Cancel with false.
    /// </summary>
    public partial class StrategyParamAdvancedSettingsViewModel : TraderParamDlgViewModel
    {
        /// <summary>The settings, sent with a strategy once set.</summary>
        private static readonly string[] SettingKeys =
        {
            "FixedQuantity", "Depth", "Proportional", "PastTime", "TransactionVolumeProportion", "SingleMaxQty",
        };

        public StrategyParamAdvancedSettingsViewModel(ConfigType arithmeticParam)
            : base(arithmeticParam)
        {
            ConfigCenter config = ConfigCenter.Instance;
            this.FixedQuantity = config.GetConfigInt(arithmeticParam, "FixedQuantity", 1000);
            this.Depth = config.GetConfigInt(arithmeticParam, "Depth", 1);
            this.Proportional = config.GetConfigDouble(arithmeticParam, "Proportional", 5);
            this.PastTime = config.GetConfigInt(arithmeticParam, "PastTime", 30);
            this.TransactionVolumeProportion = config.GetConfigInt(arithmeticParam, "TransactionVolumeProportion", 15);
            this.SingleMaxQty = config.GetConfigInt(arithmeticParam, "SingleMaxQty", 0);
        }

        public int FixedQuantity { get; set; }
        public int Depth { get; set; }
        public double Proportional { get; set; }
        public int PastTime { get; set; }
        public int TransactionVolumeProportion { get; set; }
        public int SingleMaxQty { get; set; }

        /// <summary>
        /// The settings set in the section, by name, as a strategy sends them.
        /// </summary>
        public static Dictionary<string, string> GetAdvancedSettingsDict(ConfigType strategyParamAdvancedSettings, int stockprecision)
        {
            var dict = new Dictionary<string, string>();
            foreach (string key in SettingKeys)
            {
                string value = ConfigCenter.Instance.GetConfigStr(strategyParamAdvancedSettings, key, null);
                if (!string.IsNullOrEmpty(value))
                {
                    dict[key] = value;
                }
            }
            return dict;
        }

        public void SetCheckParam(int? orderInterval) { }

        protected override void Save()
        {
            ConfigCenter config = ConfigCenter.Instance;
            ConfigType section = this.ConfigType;
            config.SetConfigInt(section, "FixedQuantity", this.FixedQuantity);
            config.SetConfigInt(section, "Depth", this.Depth);
            config.SetConfigDouble(section, "Proportional", this.Proportional);
            config.SetConfigInt(section, "PastTime", this.PastTime);
            config.SetConfigInt(section, "TransactionVolumeProportion", this.TransactionVolumeProportion);
            config.SetConfigInt(section, "SingleMaxQty", this.SingleMaxQty);
            base.Save();
        }
    }
}
