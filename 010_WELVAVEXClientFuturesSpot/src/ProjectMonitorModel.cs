/*
 * Holds one configured monitoring project as a bindable object. It carries contract and spot
 * basket identifiers with their names and quantities, the monitor type, the hedging combination,
 * two price offsets, CashReplaceAmt, PanKou, two base differences, three spot ratios and a
 * free-form Flag. Each property goes through SetProperty only when the value differs, so views see
 * one PropertyChanged per change. The three ratio setters also rebuild a percent string, and they
 * do so on every assignment, even an unchanged one. Apart from those strings, nothing in the class
 * derives one value from another.
 */
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace WELVAVEX.Client.FuturesSpot
{
    public class ProjectMonitorModel : BindableBase
    {
        /// <summary>
        /// UInt64, like FutuSpotProjectMonitorModel.ProjectMonitorNo, so rows of the two models can
        /// be matched by this number.
        /// </summary>
        private UInt64 _ProjectMonitorNo;
        /// <summary>
        /// 项目监控序号
        /// </summary>
        public UInt64 ProjectMonitorNo
        {
            get { return _ProjectMonitorNo; }
            set
            {
                // The inequality test keeps unchanged values from notifying. SetProperty stores
                // the value and raises PropertyChanged for this property, and every setter below
                // follows the same pattern.
                if (_ProjectMonitorNo != value)
                {
                    this.SetProperty(ref _ProjectMonitorNo, value);
                }
            }
        }

        /// <summary>
        /// ContractNo is an int and ContractCode a separate string; FutuSpotProjectMonitorModel
        /// keeps the same pair as FuturesContract and ContractCode.
        /// </summary>
        private int _ContractNo;
        /// <summary>
        /// 合约编号
        /// </summary>
        public int ContractNo
        {
            get { return _ContractNo; }
            set
            {
                if (_ContractNo != value)
                {
                    this.SetProperty(ref _ContractNo, value);
                }
            }
        }


        private string _ContractCode;
        /// <summary>
        /// 合约代码
        /// </summary>
        public string ContractCode
        {
            get { return _ContractCode; }
            set
            {
                if (_ContractCode != value)
                {
                    this.SetProperty(ref _ContractCode, value);
                }
            }
        }


        /// <summary>
        /// ContractNum and BasketNum are doubles, so fractional quantities are accepted, and no
        /// setter checks a range.
        /// </summary>
        private double _ContractNum;
        /// <summary>
        /// 期货合约数量
        /// </summary>
        public double ContractNum
        {
            get { return _ContractNum; }
            set
            {
                if (_ContractNum != value)
                {
                    this.SetProperty(ref _ContractNum, value);
                }
            }
        }

        /// <summary>
        /// Matches MonitorTypeModel.MonitorTypeNo in type; MonitorTypeName is not looked up from
        /// it.
        /// </summary>
        private int _MonitorType;
        /// <summary>
        /// 监控类型
        /// </summary>
        public int MonitorType
        {
            get { return _MonitorType; }
            set
            {
                if (_MonitorType != value)
                {
                    this.SetProperty(ref _MonitorType, value);
                }
            }
        }

        private string _MonitorTypeName;
        /// <summary>
        /// 监控类型名称
        /// </summary>
        public string MonitorTypeName
        {
            get { return _MonitorTypeName; }
            set
            {
                if (_MonitorTypeName != value)
                {
                    this.SetProperty(ref _MonitorTypeName, value);
                }
            }
        }

        /// <summary>
        /// UInt64 like HedgingCombinationModel.HedgingCombinationNo, with the name kept separately
        /// below.
        /// </summary>
        private UInt64 _HedgingCombination;
        /// <summary>
        /// 对冲组合
        /// </summary>
        public UInt64 HedgingCombination
        {
            get { return _HedgingCombination; }
            set
            {
                if (_HedgingCombination != value)
                {
                    this.SetProperty(ref _HedgingCombination, value);
                }
            }
        }

        private string _HedgingCombinationName;
        /// <summary>
        /// 对冲组合 名称
        /// </summary>
        public string HedgingCombinationName
        {
            get { return _HedgingCombinationName; }
            set
            {
                if (_HedgingCombinationName != value)
                {
                    this.SetProperty(ref _HedgingCombinationName, value);
                }
            }
        }

        /// <summary>
        /// SpotBasket and SpotBasketName form another independent identifier-and-name pair.
        /// </summary>
        private UInt64 _SpotBasket;
        /// <summary>
        /// 股票筹码
        /// </summary>
        public UInt64 SpotBasket
        {
            get { return _SpotBasket; }
            set
            {
                if (_SpotBasket != value)
                {
                    this.SetProperty(ref _SpotBasket, value);
                }
            }
        }

        private string _SpotBasketName;
        /// <summary>
        /// 股票筹码 名称
        /// </summary>
        public string SpotBasketName
        {
            get { return _SpotBasketName; }
            set
            {
                if (_SpotBasketName != value)
                {
                    this.SetProperty(ref _SpotBasketName, value);
                }
            }
        }

        private double _BasketNum;
        /// <summary>
        /// 股票筹码数量 
        /// </summary>
        public double BasketNum
        {
            get { return _BasketNum; }
            set
            {
                if (_BasketNum != value)
                {
                    this.SetProperty(ref _BasketNum, value);
                }
            }
        }

        /// <summary>
        /// FutuPriceMigration and SpotPriceMigration are stored as given; this class applies them
        /// to no price.
        /// </summary>
        private double _FutuPriceMigration;
        /// <summary>
        /// 期指挂价偏移
        /// </summary>
        public double FutuPriceMigration
        {
            get { return _FutuPriceMigration; }
            set
            {
                if (_FutuPriceMigration != value)
                {
                    this.SetProperty(ref _FutuPriceMigration, value);
                }
            }
        }

        private double _SpotPriceMigration;
        /// <summary>
        /// 现货挂价偏移
        /// </summary>
        public double SpotPriceMigration
        {
            get { return _SpotPriceMigration; }
            set
            {
                if (_SpotPriceMigration != value)
                {
                    this.SetProperty(ref _SpotPriceMigration, value);
                }
            }
        }

        /// <summary>
        /// A plain stored amount with no checks.
        /// </summary>
        private double _CashReplaceAmt;
        /// <summary>
        /// 应急替代资金
        /// </summary>
        public double CashReplaceAmt
        {
            get { return _CashReplaceAmt; }
            set
            {
                if (_CashReplaceAmt != value)
                {
                    this.SetProperty(ref _CashReplaceAmt, value);
                }
            }
        }

        /// <summary>
        /// A single PanKou value here, where FutuSpotProjectMonitorModel holds separate open and
        /// close values. This class copies nothing between the two models.
        /// </summary>
        private double _PanKou;
        /// <summary>
        /// 盘口
        /// </summary>
        public double PanKou
        {
            get { return _PanKou; }
            set
            {
                if (_PanKou != value)
                {
                    this.SetProperty(ref _PanKou, value);
                }
            }
        }

        /// <summary>
        /// StandardBaseDiff and BasketsBaseDiff are assigned by the caller; nothing here computes
        /// them from prices.
        /// </summary>
        private double _StandardBaseDiff;
        /// <summary>
        /// 标准基差
        /// </summary>
        public double StandardBaseDiff
        {
            get { return _StandardBaseDiff; }
            set
            {
                if (_StandardBaseDiff != value)
                {
                    this.SetProperty(ref _StandardBaseDiff, value);
                }
            }
        }

        private double _BasketsBaseDiff;
        /// <summary>
        /// 筹码基差
        /// </summary>
        public double BasketsBaseDiff
        {
            get { return _BasketsBaseDiff; }
            set
            {
                if (_BasketsBaseDiff != value)
                {
                    this.SetProperty(ref _BasketsBaseDiff, value);
                }
            }
        }

        private double _SpotUpRatio;
        /// <summary>
        /// 筹码涨幅比例
        /// </summary>
        public double SpotUpRatio
        {
            get { return _SpotUpRatio; }
            set
            {
                if (_SpotUpRatio != value)
                {
                    this.SetProperty(ref _SpotUpRatio, value);
                }
                // This line sits outside the change check, so every assignment rewrites
                // SpotUpRatioStr, even with the same value. It uses the default format with no
                // scaling and no fixed decimals: 5 gives "5%" and 12.5 gives "12.5%" under en-US,
                // where FutuSpotProjectMonitorModel would show "5.00%" and "12.50%".
                SpotUpRatioStr = SpotUpRatio.ToString() + "%";
            }
        }

        private double _SpotDownRatio;
        /// <summary>
        /// 筹码跌幅比例
        /// </summary>
        public double SpotDownRatio
        {
            get { return _SpotDownRatio; }
            set
            {
                if (_SpotDownRatio != value)
                {
                    this.SetProperty(ref _SpotDownRatio, value);
                }
                // Same rule as SpotUpRatioStr. Assigning 0 to a new instance raises no
                // SpotDownRatio notification, yet it still turns the null string into "0%".
                SpotDownRatioStr = SpotDownRatio.ToString() + "%";
            }
        }

        private double _SpotStopRatio;
        /// <summary>
        /// 筹码停牌比例
        /// </summary>
        public double SpotStopRatio
        {
            get { return _SpotStopRatio; }
            set
            {
                if (_SpotStopRatio != value)
                {
                    this.SetProperty(ref _SpotStopRatio, value);
                }
                // Same rule again; -2 gives "-2%".
                SpotStopRatioStr = SpotStopRatio.ToString() + "%";
            }
        }

        /// <summary>
        /// Has no initializer, so the string is null until SpotUpRatio is first assigned, unlike
        /// the "0%" start value in FutuSpotProjectMonitorModel.
        /// </summary>
        private string _SpotUpRatioStr;
        /// <summary>
        /// 筹码涨幅比例字符串
        /// </summary>
        public string SpotUpRatioStr
        {
            get { return _SpotUpRatioStr; }
            set
            {
                if (_SpotUpRatioStr != value)
                {
                    this.SetProperty(ref _SpotUpRatioStr, value);
                }
            }
        }

        /// <summary>
        /// Written by every assignment to SpotDownRatio, and null before the first one.
        /// </summary>
        private string _SpotDownRatioStr;
        /// <summary>
        /// 筹码跌幅比例字符串
        /// </summary>
        public string SpotDownRatioStr
        {
            get { return _SpotDownRatioStr; }
            set
            {
                if (_SpotDownRatioStr != value)
                {
                    this.SetProperty(ref _SpotDownRatioStr, value);
                }
            }
        }

        /// <summary>
        /// Writing these strings directly works, but the next assignment to the matching ratio
        /// replaces the text, even if the ratio itself does not change.
        /// </summary>
        private string _SpotStopRatioStr;
        /// <summary>
        /// 筹码停牌比例字符串
        /// </summary>
        public string SpotStopRatioStr
        {
            get { return _SpotStopRatioStr; }
            set
            {
                if (_SpotStopRatioStr != value)
                {
                    this.SetProperty(ref _SpotStopRatioStr, value);
                }
            }
        }


        /// <summary>
        /// An unconstrained string; no code in this class reads or interprets it.
        /// </summary>
        private string _Flag;
        /// <summary>
        /// 标记
        /// </summary>
        public string Flag
        {
            get { return _Flag; }
            set
            {
                if (_Flag != value)
                {
                    this.SetProperty(ref _Flag, value);
                }
            }
        }

    }
}
