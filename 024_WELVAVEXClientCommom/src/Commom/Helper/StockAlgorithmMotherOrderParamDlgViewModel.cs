using System.Collections.Generic;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The settings dialog of the algorithm (mother order) screen (section IntelligenceStrategy):
    /// the order settings and the child orders' parameters the screen reads back after OK
    /// (ModifyTime, SubOrderPriceType, SubOrderPriceSign, SubOrderPrice, SingleMaxQty,
    /// SubOrderQryMin, SubOrderQryMax, FailDelegation), which a strategy sends with its
    /// parameters (GetOrderParamSettingsDict).
    /// </summary>
    public partial class StockAlgorithmMotherOrderParamDlgViewModel : TraderParamDlgViewModel
    {
        /// <summary>
        /// The child orders' parameters, sent with a strategy once set.
        /// </summary>
        private static readonly string[] OrderParamKeys =
        {
            "ModifyTime", "SubOrderPriceType", "SubOrderPriceSign", "SubOrderPrice", "SingleMaxQty", "SubOrderQryMin", "SubOrderQryMax",
        };

        public StockAlgorithmMotherOrderParamDlgViewModel()
            : base(ConfigType.IntelligenceStrategy)
        {
            ConfigCenter config = ConfigCenter.Instance;
            ConfigType section = this.ConfigType;
            this.ModifyTime = config.GetConfigInt(section, "ModifyTime", 10);
            this.SubOrderPriceType = config.GetConfigStr(section, "SubOrderPriceType", "lastprice");
            this.SubOrderPriceSign = config.GetConfigStr(section, "SubOrderPriceSign", "±");
            this.SubOrderPrice = config.GetConfigDouble(section, "SubOrderPrice", 0);
            this.SingleMaxQty = config.GetConfigInt(section, "SingleMaxQty", 0);
            this.SubOrderQryMin = config.GetConfigInt(section, "SubOrderQryMin", 0);
            this.SubOrderQryMax = config.GetConfigInt(section, "SubOrderQryMax", 0);
            this.FailDelegation = config.GetConfigBool(section, "FailDelegation", false);
        }

        public int ModifyTime { get; set; }
        public string SubOrderPriceType { get; set; }
        public string SubOrderPriceSign { get; set; }
        public double SubOrderPrice { get; set; }
        public int SingleMaxQty { get; set; }
        public int SubOrderQryMin { get; set; }
        public int SubOrderQryMax { get; set; }
        public bool FailDelegation { get; set; }

        /// <summary>
        /// The child orders' parameters set in the section, by name, as a strategy sends them.
        /// </summary>
        public static Dictionary<string, string> GetOrderParamSettingsDict(ConfigType configType)
        {
            var dict = new Dictionary<string, string>();
            foreach (string key in OrderParamKeys)
            {
                string value = ConfigCenter.Instance.GetConfigStr(configType, key, null);
                if (!string.IsNullOrEmpty(value))
                {
                    dict[key] = value;
                }
            }
            return dict;
        }

        protected override void Save()
        {
            ConfigCenter config = ConfigCenter.Instance;
            ConfigType section = this.ConfigType;
            config.SetConfigInt(section, "ModifyTime", this.ModifyTime);
            config.SetConfigStr(section, "SubOrderPriceType", (this.SubOrderPriceType ?? "").Trim());
            config.SetConfigStr(section, "SubOrderPriceSign", (this.SubOrderPriceSign ?? "").Trim());
            config.SetConfigDouble(section, "SubOrderPrice", this.SubOrderPrice);
            config.SetConfigInt(section, "SingleMaxQty", this.SingleMaxQty);
            config.SetConfigInt(section, "SubOrderQryMin", this.SubOrderQryMin);
            config.SetConfigInt(section, "SubOrderQryMax", this.SubOrderQryMax);
            config.SetConfigBool(section, "FailDelegation", this.FailDelegation);
            base.Save();
        }
    }
}
