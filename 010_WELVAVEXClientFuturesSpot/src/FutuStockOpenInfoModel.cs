/*
 * Summary row for one product's index-futures hedge. It holds the futures and stock accounts, net
 * asset value, futures long and short market values, stock market value, available funds on both
 * sides, opening counts for three contract families, and the stock and futures position lists; the
 * lists start null and raise no notification when replaced. Callers set most figures from outside.
 * The one rule inside is in the OpenValueByStockMarkitValueRadio setter, which turns the ratio
 * into a warning colour code and status text using two thresholds from the text-format config.
 */
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.Generic;


namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 开仓主信息
    /// </summary>
    public class FutuStockOpenInfoModel : BindableBase
    {
        public int InitDate { get; set; }
        public int Product_No { get; set; }
        public string Product_Name { get; set; }
        public int FutuAssetAccountNo { get; set; }

        public string FutuAssetAccountName { get; set; }

        public int StockAssetAccountNo { get; set; }

        public string StockAssetAccountName { get; set; }

        /// <summary>
        /// 产品净值(=产品总资产-产品总负债，产品总资产=现金+资产市值，产品总负债=小负债+盈亏金额)
        /// </summary>
        public double NAV { get; set; }

        /// <summary>
        /// OpenValue is not computed here; the formula in its comment must be applied by whoever
        /// sets it.
        /// </summary>
        private double _openValue;
        /// <summary>
        /// (期指合约持仓市值-股票持仓市值)*10000/净值
        /// </summary>
        public double OpenValue
        {
            get
            {
                return _openValue;
            }
            set
            {
                this.SetProperty(ref _openValue, value);
            }
        }

        /// <summary>
        /// Stored only; no division by NAV happens in this class.
        /// </summary>
        private double _openValueRadio;
        /// <summary>
        /// OpenValue/净值
        /// </summary>
        public double OpenValueRadio
        {
            get
            {
                return _openValueRadio;
            }
            set
            {
                this.SetProperty(ref _openValueRadio, value);
            }
        }

        private string _WarningStatusName;
        /// <summary>
        /// 警告点状态
        /// </summary>
        public string WarningStatusName
        {
            get
            {
                return _WarningStatusName;
            }
            set
            {
                this.SetProperty(ref _WarningStatusName, value);
            }
        }

        /// <summary>
        /// Nullable so the row can have no colour before the ratio is first set.
        /// </summary>
        private int? _openValueByStockMarkitValueRadioColor;
        /// <summary>
        /// 期指合约持仓市值/股票持仓市值颜色，为空(白色)，0(绿色)，1(黄色)，2(红色)
        /// </summary>
        public int? OpenValueByStockMarkitValueRadioColor
        {
            get
            {
                return _openValueByStockMarkitValueRadioColor;
            }
            set
            {
                this.SetProperty(ref _openValueByStockMarkitValueRadioColor, value);
            }
        }

        private double _openValueByStockMarkitValueRadio;
        /// <summary>
        /// 期指合约持仓市值/股票持仓市值
        /// </summary>
        public double OpenValueByStockMarkitValueRadio
        {
            get
            {
                return _openValueByStockMarkitValueRadio;
            }
            set
            {
                this.SetProperty(ref _openValueByStockMarkitValueRadio, value);
                // Both thresholds are read on every set, with 10 and 20 passed as defaults. They
                // are compared with the ratio times 100, so they are percentages.
                double tTipValue = ConfigCenter.Instance.GetConfigInt(ConfigType.TextFormatConfig, "TipsValue", 10);
                double tWarmingValue = ConfigCenter.Instance.GetConfigInt(ConfigType.TextFormatConfig, "WarmingValue", 20);
                // With the defaults, ratio 0.25 gives 25 ≥ 20, colour 2 and "警告"; 0.15 gives 15,
                // colour 1 and "提醒"; 0.05 gives colour 0 and "正常". The warning test comes first,
                // so if TipsValue is at or above WarmingValue there is no reminder band. A
                // negative or NaN ratio falls through to normal.
                if (value * 100 >= tWarmingValue)
                {
                    OpenValueByStockMarkitValueRadioColor = 2;
                    WarningStatusName = "警告";
                }
                else if (value * 100 >= tTipValue && value * 100 < tWarmingValue)
                {
                    OpenValueByStockMarkitValueRadioColor = 1;
                    WarningStatusName = "提醒";
                }
                else
                {
                    // Every set assigns 0, 1 or 2, so the null colour appears only before the
                    // ratio is first written.
                    OpenValueByStockMarkitValueRadioColor = 0;
                    WarningStatusName = "正常";
                }
            }
        }

        private double _futuShortPosiMarketValue;
        /// <summary>
        /// 股指空头市值
        /// </summary>
        public double FutuShortPosiMarketValue
        {
            get
            {
                return _futuShortPosiMarketValue;
            }
            set
            {
                this.SetProperty(ref _futuShortPosiMarketValue, value);
            }
        }

        private double _futuLongPosiMarketValue;
        /// <summary>
        /// 股指多头市值
        /// </summary>
        public double FutuLongPosiMarketValue
        {
            get
            {
                return _futuLongPosiMarketValue;
            }
            set
            {
                this.SetProperty(ref _futuLongPosiMarketValue, value);
            }
        }

        private double _stockPosiMarketValue;
        /// <summary>
        /// 股指对应股票市值
        /// </summary>
        public double StockPosiMarketValue
        {
            get
            {
                return _stockPosiMarketValue;
            }
            set
            {
                this.SetProperty(ref _stockPosiMarketValue, value);
            }
        }

        /// <summary>
        /// The available-fund figures and FutuRiskRadio are stored as given; this class draws no
        /// ratio from them.
        /// </summary>
        private double _futuAvailableAmt;
        /// <summary>
        /// 股指可用资金
        /// </summary>
        public double FutuAvailableAmt
        {
            get
            {
                return _futuAvailableAmt;
            }
            set
            {
                this.SetProperty(ref _futuAvailableAmt, value);
            }
        }

        private double _stockAvailableAmt;
        /// <summary>
        /// 对应股票可用资金
        /// </summary>
        public double StockAvailableAmt
        {
            get
            {
                return _stockAvailableAmt;
            }
            set
            {
                this.SetProperty(ref _stockAvailableAmt, value);
            }
        }

        private double _futuRiskRadio;
        /// <summary>
        /// 股指可用资金比例
        /// </summary>
        public double FutuRiskRadio
        {
            get
            {
                return _futuRiskRadio;
            }
            set
            {
                this.SetProperty(ref _futuRiskRadio, value);
            }
        }

        /// <summary>
        /// StockCptiAmt and FutuCptiAmt split the combined available funds into the stock side and
        /// the futures side.
        /// </summary>
        private double _stockCptiAmt;
        /// <summary>
        /// 股票股指可用资金(股票可用资金）
        /// </summary>
        public double StockCptiAmt
        {
            get
            {
                return _stockCptiAmt;
            }
            set
            {
                this.SetProperty(ref _stockCptiAmt, value);
            }
        }

        private double _futuCptiAmt;
        /// <summary>
        /// 股票股指可用资金（期货可用资金）
        /// </summary>
        public double FutuCptiAmt
        {
            get
            {
                return _futuCptiAmt;
            }
            set
            {
                this.SetProperty(ref _futuCptiAmt, value);
            }
        }

        /// <summary>
        /// 成分股持仓
        /// </summary>
        public List<FutuStockOpenAStockPositionModel> StockPosiInfos { get; set; }

        /// <summary>
        /// 股指持仓
        /// </summary>
        public List<FutuStockOpenFutuPositionModel> FutuPosiInfos { get; set; }

        /// <summary>
        /// The opening counts are doubles, stored as the caller sets them, and each notifies on
        /// change.
        /// </summary>
        private double _OpenCountIF;
        /// <summary>
        /// IF开仓合约数
        /// </summary>
        public double OpenCountIF
        {
            get
            {
                return _OpenCountIF;
            }
            set
            {
                this.SetProperty(ref _OpenCountIF, value);
            }
        }

        private double _OpenCountIH;
        /// <summary>
        /// Ih开仓合约数
        /// </summary>
        public double OpenCountIH
        {
            get
            {
                return _OpenCountIH;
            }
            set
            {
                this.SetProperty(ref _OpenCountIH, value);
            }
        }

        private double _OpenCountIC;
        /// <summary>
        /// IC开仓合约数
        /// </summary>
        public double OpenCountIC
        {
            get
            {
                return _OpenCountIC;
            }
            set
            {
                this.SetProperty(ref _OpenCountIC, value);
            }
        }
    }
}
