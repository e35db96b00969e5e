using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.PanKou
{
    /// <summary>
    /// The extra settings of the futures multi-account command screen, kept in its section of the
    /// user's settings (ConfigType.MultiFutuCommandInput): the price types of buy and sell
    /// commands, whether all accounts start selected, whether quantities recalculate as you type,
    /// and whether the buttons use long/short wording. OK saves them and ends the dialog with true.
    /// </summary>
    public partial class FutuMultCommandParamDlgViewModel : LDWindowViewModel
    {
        private const ConfigType Section = ConfigType.MultiFutuCommandInput;

        public FutuMultCommandParamDlgViewModel()
        {
            var config = ConfigCenter.Instance;
            this.BuyPriceType = config.GetConfigInt(Section, "buy_price_type", 2);
            this.SellPriceType = config.GetConfigInt(Section, "sell_price_type", 2);
            this.IsAllSelected = config.GetConfigBool(Section, "IsAllSelected", true);
            this.ContiIsAutoCalc = config.GetConfigBool(Section, "ContiIsAutoCalc", false);
            this.IsOrderWayBullBear = config.GetConfigBool(Section, "IsOrderWayBullBear", false);
            this.OKCommand = new DelegateCommand(this.Save);
            this.CancelCommand = new DelegateCommand(() => this.Close(false));
        }

        /// <summary>
        /// The price types a command can take, by their codes (the screen's price-type list).
        /// </summary>
        public IList<KeyValuePair<int, string>> PriceTypes { get; } = new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int, string>(2, "指定价"),
            new KeyValuePair<int, string>(1, "买一价"),
            new KeyValuePair<int, string>(3, "卖一价"),
            new KeyValuePair<int, string>(4, "最新价"),
            new KeyValuePair<int, string>(5, "跌停价"),
            new KeyValuePair<int, string>(6, "涨停价"),
            new KeyValuePair<int, string>(7, "昨结算价"),
        };

        public int BuyPriceType { get; set; }
        public int SellPriceType { get; set; }
        public bool IsAllSelected { get; set; }
        public bool ContiIsAutoCalc { get; set; }
        public bool IsOrderWayBullBear { get; set; }

        public ICommand OKCommand { get; }

        public ICommand CancelCommand { get; }

        private void Save()
        {
            var config = ConfigCenter.Instance;
            config.SetConfigInt(Section, "buy_price_type", this.BuyPriceType);
            config.SetConfigInt(Section, "sell_price_type", this.SellPriceType);
            config.SetConfigBool(Section, "IsAllSelected", this.IsAllSelected);
            config.SetConfigBool(Section, "ContiIsAutoCalc", this.ContiIsAutoCalc);
            config.SetConfigBool(Section, "IsOrderWayBullBear", this.IsOrderWayBullBear);
            config.SaveConfig(Section);
            this.Close(true);
        }
    }
}
