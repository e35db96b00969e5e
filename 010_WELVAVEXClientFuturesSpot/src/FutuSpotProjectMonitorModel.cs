/*
 * Holds the bindable state of one monitoring row as a Prism BindableBase, so views bound to it
 * refresh when a value changes. Every property keeps a private backing field and a setter that
 * skips equal values and otherwise calls SetProperty, which stores the value and raises
 * PropertyChanged. Some setters also push a derived display string. The three spot ratios format
 * themselves with two decimals and a percent sign, PriceRange is scaled by 100 before the sign is
 * added, and NeedRemind maps true and false to two fixed remind texts. Identifiers and their
 * names, thresholds, prices and volumes are independent properties that the caller fills; the only
 * collection is a public list field.
 */
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 股指期货监控列表
    /// </summary>
    public class FutuSpotProjectMonitorModel : BindableBase
    {
        /// <summary>
        /// No constructor is declared, so this and every other backing field starts at its type's
        /// default (0, null or false) until the caller assigns it. The string fields that carry
        /// initializers further down are the exceptions.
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
                // The inequality test keeps unchanged values from reaching SetProperty.
                // SetProperty then stores the value and raises PropertyChanged with the calling
                // property's name, so a bound view refreshes once per real change. Every setter
                // below follows this pattern.
                if (_ProjectMonitorNo != value)
                {
                    this.SetProperty(ref _ProjectMonitorNo, value);
                }
            }
        }

        /// <summary>
        /// MonitorType is an int, the same type as MonitorTypeModel.MonitorTypeNo. MonitorTypeName
        /// is a separate string, and setting one never updates the other, so the caller must keep
        /// the pair consistent.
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

        /// <summary>
        /// Stored as given; nothing here derives it from MonitorType.
        /// </summary>
        private string _MonitorTypeName;
        /// <summary>
        /// 监控类型 名称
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
        /// UInt64, the same type as HedgingCombinationModel.HedgingCombinationNo, so a row can be
        /// matched to a combination by value. Its name below is stored independently.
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
        /// FuturesContract holds an int identifier and ContractCode a string code. Neither setter
        /// looks up or changes the other.
        /// </summary>
        private int _FuturesContract;
        /// <summary>
        /// 期货合约
        /// </summary>
        public int FuturesContract
        {
            get { return _FuturesContract; }
            set
            {
                if (_FuturesContract != value)
                {
                    this.SetProperty(ref _FuturesContract, value);
                }
            }
        }

        private string _ContractCode;
        /// <summary>
        /// 期货合约 合约编码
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
        /// A plain string with no link to IndexLastPrice or to any other property.
        /// </summary>
        private string _UnderlyingIndex;
        /// <summary>
        /// 标的指数
        /// </summary>
        public string UnderlyingIndex
        {
            get { return _UnderlyingIndex; }
            set
            {
                if (_UnderlyingIndex != value)
                {
                    this.SetProperty(ref _UnderlyingIndex, value);
                }
            }
        }

        /// <summary>
        /// SpotBasket pairs with SpotBasketName in the same independent way. Nothing in this class
        /// relates it to SpotBasketStockList.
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

        /// <summary>
        /// The base-difference, pan-kou, open-difference and deviation doubles are stored exactly
        /// as given; this class computes none of them.
        /// </summary>
        private double _NominalBaseDiff;
        /// <summary>
        /// 名义基差
        /// </summary>
        public double NominalBaseDiff
        {
            get { return _NominalBaseDiff; }
            set
            {
                // The exact != comparison treats even a tiny floating-point difference as a change
                // and notifies. NaN always compares unequal, so assigning NaN again enters this
                // block, but SetProperty's equality check treats NaN as equal and raises nothing.
                if (_NominalBaseDiff != value)
                {
                    this.SetProperty(ref _NominalBaseDiff, value);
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

        private double _OpenPanKou;
        /// <summary>
        /// 开仓盘口
        /// </summary>
        public double OpenPanKou
        {
            get { return _OpenPanKou; }
            set
            {
                if (_OpenPanKou != value)
                {
                    this.SetProperty(ref _OpenPanKou, value);
                }
            }
        }

        private double _ClosePanKou;
        /// <summary>
        /// 平仓盘口
        /// </summary>
        public double ClosePanKou
        {
            get { return _ClosePanKou; }
            set
            {
                if (_ClosePanKou != value)
                {
                    this.SetProperty(ref _ClosePanKou, value);
                }
            }
        }

        private double _OpenDiff;
        /// <summary>
        /// 开仓价差
        /// </summary>
        public double OpenDiff
        {
            get { return _OpenDiff; }
            set
            {
                if (_OpenDiff != value)
                {
                    this.SetProperty(ref _OpenDiff, value);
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
                // Only a real change reaches the formatting below. SpotUpRatioStr therefore keeps
                // its initial "0%" while the ratio stays at its default 0, but shows "0.00%" once
                // the ratio returns to 0 from a non-zero value.
                if (_SpotUpRatio != value)
                {
                    this.SetProperty(ref _SpotUpRatio, value);
                    // The ratio is treated as already being in percent units and is not scaled. N2
                    // uses the current culture and adds group separators: 3 gives "3.00%", and
                    // 1234.5 gives "1,234.50%" under en-US. The string is assigned after
                    // SetProperty, so a handler reacting to the SpotUpRatio notification still
                    // reads the previous text.
                    SpotUpRatioStr = SpotUpRatio.ToString("N2") + "%";
                }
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
                    // Same rule as SpotUpRatioStr, for example 2.5 gives "2.50%".
                    SpotDownRatioStr = SpotDownRatio.ToString("N2") + "%";
                }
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
                    // Same rule again; a ratio of -1 gives "-1.00%".
                    SpotStopRatioStr = SpotStopRatio.ToString("N2") + "%";
                }
            }
        }

        /// <summary>
        /// The two deviation values are stored only; this class applies them to no price.
        /// </summary>
        private double _SpotPriceDeviation;
        /// <summary>
        /// 筹码价偏插入价
        /// </summary>
        public double SpotPriceDeviation
        {
            get { return _SpotPriceDeviation; }
            set
            {
                if (_SpotPriceDeviation != value)
                {
                    this.SetProperty(ref _SpotPriceDeviation, value);
                }
            }
        }

        private double _FutuPriceDeviation;
        /// <summary>
        /// 期指价偏插入价
        /// </summary>
        public double FutuPriceDeviation
        {
            get { return _FutuPriceDeviation; }
            set
            {
                if (_FutuPriceDeviation != value)
                {
                    this.SetProperty(ref _FutuPriceDeviation, value);
                }
            }
        }

        /// <summary>
        /// A plain stored amount; nothing here checks it against other values.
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
        /// Starts as "0%" so the bound text has a value before any ratio is assigned. It is
        /// normally written by the SpotUpRatio setter, and a direct assignment here is overwritten
        /// on the ratio's next real change.
        /// </summary>
        private string _SpotUpRatioStr = "0%";
        /// <summary>
        /// 筹码涨幅比例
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
        /// Written by the SpotDownRatio setter, under the same initial-value rule as
        /// SpotUpRatioStr.
        /// </summary>
        private string _SpotDownRatioStr = "0%";
        /// <summary>
        /// 筹码跌幅比例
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
        /// Written by the SpotStopRatio setter, under the same initial-value rule.
        /// </summary>
        private string _SpotStopRatioStr = "0%";
        /// <summary>
        /// 筹码停牌比例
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
        /// The Remind values are plain stored thresholds. No code in this class compares them with
        /// the live fields or sets NeedRemind from them.
        /// </summary>
        private double _RemindPanKou;
        /// <summary>
        /// 提醒盘口
        /// </summary>
        public double RemindPanKou
        {
            get { return _RemindPanKou; }
            set
            {
                if (_RemindPanKou != value)
                {
                    this.SetProperty(ref _RemindPanKou, value);
                }
            }
        }

        private double _RemindNominalBaseDiff;
        /// <summary>
        /// 提醒名义基差
        /// </summary>
        public double RemindNominalBaseDiff
        {
            get { return _RemindNominalBaseDiff; }
            set
            {
                if (_RemindNominalBaseDiff != value)
                {
                    this.SetProperty(ref _RemindNominalBaseDiff, value);
                }
            }
        }

        private double _RemindBasketsBaseDiff;
        /// <summary>
        /// 提醒筹码基差
        /// </summary>
        public double RemindBasketsBaseDiff
        {
            get { return _RemindBasketsBaseDiff; }
            set
            {
                if (_RemindBasketsBaseDiff != value)
                {
                    this.SetProperty(ref _RemindBasketsBaseDiff, value);
                }
            }
        }

        private double _RemindSpotUpRatio;
        /// <summary>
        /// 提醒筹码涨幅比例
        /// </summary>
        public double RemindSpotUpRatio
        {
            get { return _RemindSpotUpRatio; }
            set
            {
                if (_RemindSpotUpRatio != value)
                {
                    this.SetProperty(ref _RemindSpotUpRatio, value);
                }
            }
        }

        private double _RemindSpotDownRatio;
        /// <summary>
        /// 提醒筹码跌幅比例
        /// </summary>
        public double RemindSpotDownRatio
        {
            get { return _RemindSpotDownRatio; }
            set
            {
                if (_RemindSpotDownRatio != value)
                {
                    this.SetProperty(ref _RemindSpotDownRatio, value);
                }
            }
        }

        private double _RemindSpotStopRatio;
        /// <summary>
        /// 提醒筹码停牌比例
        /// </summary>
        public double RemindSpotStopRatio
        {
            get { return _RemindSpotStopRatio; }
            set
            {
                if (_RemindSpotStopRatio != value)
                {
                    this.SetProperty(ref _RemindSpotStopRatio, value);
                }
            }
        }

        /// <summary>
        /// Latest prices are stored as given. PriceDiff is not recomputed when they change.
        /// </summary>
        private double _ContractLastPrice;
        /// <summary>
        /// 期货合约最新价
        /// </summary>
        public double ContractLastPrice
        {
            get { return _ContractLastPrice; }
            set
            {
                if (_ContractLastPrice != value)
                {
                    this.SetProperty(ref _ContractLastPrice, value);
                }
            }
        }

        private double _IndexLastPrice;
        /// <summary>
        /// 指数最新价
        /// </summary>
        public double IndexLastPrice
        {
            get { return _IndexLastPrice; }
            set
            {
                if (_IndexLastPrice != value)
                {
                    this.SetProperty(ref _IndexLastPrice, value);
                }
            }
        }

        private double _BasketLastPrice;
        /// <summary>
        /// 股票筹码最新价
        /// </summary>
        public double BasketLastPrice
        {
            get { return _BasketLastPrice; }
            set
            {
                if (_BasketLastPrice != value)
                {
                    this.SetProperty(ref _BasketLastPrice, value);
                }
            }
        }

        /// <summary>
        /// ContractNum and BasketNum are only stored; this class multiplies nothing by them.
        /// </summary>
        private double _ContractNum;
        /// <summary>
        /// 计价因子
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

        private double _BasketNum;
        /// <summary>
        /// 计价因子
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
        /// Bid and ask prices and volumes are plain doubles, so volumes accept fractional values,
        /// and no setter checks a range or sign.
        /// </summary>
        private double _ContractBuyPrice;
        /// <summary>
        /// 期货买价
        /// </summary>
        public double ContractBuyPrice
        {
            get { return _ContractBuyPrice; }
            set
            {
                if (_ContractBuyPrice != value)
                {
                    this.SetProperty(ref _ContractBuyPrice, value);
                }
            }
        }

        private double _ContractSellPrice;
        /// <summary>
        /// 期货卖价
        /// </summary>
        public double ContractSellPrice
        {
            get { return _ContractSellPrice; }
            set
            {
                if (_ContractSellPrice != value)
                {
                    this.SetProperty(ref _ContractSellPrice, value);
                }
            }
        }

        private double _ContractBuyNum;
        /// <summary>
        /// 期货买量
        /// </summary>
        public double ContractBuyNum
        {
            get { return _ContractBuyNum; }
            set
            {
                if (_ContractBuyNum != value)
                {
                    this.SetProperty(ref _ContractBuyNum, value);
                }
            }
        }

        private double _ContractSellNum;
        /// <summary>
        /// 期货卖量
        /// </summary>
        public double ContractSellNum
        {
            get { return _ContractSellNum; }
            set
            {
                if (_ContractSellNum != value)
                {
                    this.SetProperty(ref _ContractSellNum, value);
                }
            }
        }

        /// <summary>
        /// PriceDiff is not derived from ContractLastPrice, IndexLastPrice or BasketLastPrice here,
        /// so whoever updates the prices must also assign it.
        /// </summary>
        private double _PriceDiff;
        /// <summary>
        /// 实时基差
        /// </summary>
        public double PriceDiff
        {
            get { return _PriceDiff; }
            set
            {
                if (_PriceDiff != value)
                {
                    this.SetProperty(ref _PriceDiff, value);
                }
            }
        }

        private double _PriceRange;
        /// <summary>
        /// 波动幅度
        /// </summary>
        public double PriceRange
        {
            get { return _PriceRange; }
            set
            {
                if (_PriceRange != value)
                {
                    this.SetProperty(ref _PriceRange, value);
                }

                // Unlike the spot ratios, this line runs on every assignment, even an unchanged
                // one, and scales a fraction to percent. For example, 0.0123 becomes
                // Math.Round(1.23, 2) = 1.23, which gives "1.23%". Assigning 0 to a new instance
                // raises no PriceRange notification but still turns PriceRangeStr from null into
                // "0%".
                PriceRangeStr = Math.Round(PriceRange * 100, 2) + "%";
            }
        }

        /// <summary>
        /// Has no initializer, so it stays null until PriceRange is first assigned, unlike the "0%"
        /// start of the ratio strings.
        /// </summary>
        private string _PriceRangeStr;
        /// <summary>
        /// 波动幅度 字符串
        /// </summary>
        public string PriceRangeStr
        {
            get { return _PriceRangeStr; }
            set
            {
                if (_PriceRangeStr != value)
                {
                    this.SetProperty(ref _PriceRangeStr, value);
                }
            }
        }


        /// <summary>
        /// This is a public field, not a property. Replacing the list raises no PropertyChanged,
        /// and List&lt;T&gt; raises no collection-change events, so a view is not told about
        /// replacement, additions or removals.
        /// </summary>
        public List<FutuSpotBasketStockModel> SpotBasketStockList = new List<FutuSpotBasketStockModel>();


        private bool _NeedRemind;
        /// <summary>
        /// 需要提醒
        /// </summary>
        public bool NeedRemind
        {
            get { return _NeedRemind; }
            set
            {
                if (_NeedRemind != value)
                {
                    // RemindStr is written after NeedRemind has notified, and only when the flag
                    // actually flips.
                    this.SetProperty(ref _NeedRemind, value);

                    if (value)
                    {
                        // A true flag selects the reached text.
                        RemindStr = "达到";
                    }
                    else
                    {
                        // A false flag selects the not-reached text.
                        RemindStr = "未达到";
                    }
                }
            }
        }

        /// <summary>
        /// Initialised to the not-reached text so it agrees with the default false of _NeedRemind.
        /// Because the NeedRemind setter writes RemindStr only on a change, assigning false to a
        /// new row leaves this initial text in place.
        /// </summary>
        private string _RemindStr = "未达到";

        /// <summary>
        /// Can also be set directly, but the next real change of NeedRemind overwrites it.
        /// </summary>
        public string RemindStr
        {
            get { return _RemindStr; }
            set
            {
                if (_RemindStr != value)
                {
                    this.SetProperty(ref _RemindStr, value);
                }
            }
        }
    }
}
