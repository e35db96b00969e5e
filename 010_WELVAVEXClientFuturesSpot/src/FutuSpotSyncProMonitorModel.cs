/*
 * Holds one hedging monitor row for live display. It carries the same settings as the editable
 * model plus traded amounts, rates, market values, premium and discount figures, and the latest
 * index and contract quotes. Each of these is a bindable property that raises PropertyChanged
 * through Prism's SetProperty only when its value actually changes. Three setters derive display
 * text: HedgingType fills HedgingTypeStr, HedgingValue fills HedgingValueStr using the HedgingType
 * current at that moment, and PriceRange fills PriceRangeStr as a percentage. After the properties
 * come plain public fields, the basket stock list and three bool flags, which raise no change
 * notification, so bindings do not see updates to them.
 */
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 期现联动Pro（数据监控）
    /// </summary>
    public class FutuSpotSyncProMonitorModel : BindableBase
    {
        /// <summary>
        /// Backing fields start at 0 or null. Because every guard skips equal values, assigning a
        /// default to a fresh instance leaves bindings unnotified.
        /// </summary>
        private ulong _ProjectMonitorNo;
        /// <summary>
        /// 项目监控编码
        /// </summary>
        public ulong ProjectMonitorNo
        {
            get { return _ProjectMonitorNo; }
            set
            {
                // Prism's SetProperty also skips equal values, so for plain properties this check
                // only saves a call. For the properties with derived strings, it keeps the string
                // from being recomputed.
                if (_ProjectMonitorNo != value)
                {
                    SetProperty(ref _ProjectMonitorNo, value);
                }
            }
        }

        private string _ProjectMonitorName;
        /// <summary>
        /// 项目监控名称
        /// </summary>
        public string ProjectMonitorName
        {
            get { return _ProjectMonitorName; }
            set
            {
                if (_ProjectMonitorName != value)
                {
                    SetProperty(ref _ProjectMonitorName, value);
                }
            }
        }

        /// <summary>
        /// CreateDate is an int stored as given. No date conversion or formatting happens in this
        /// class.
        /// </summary>
        private int _CreateDate;
        /// <summary>
        /// 建立日期
        /// </summary>
        public int CreateDate
        {
            get { return _CreateDate; }
            set
            {
                if (_CreateDate != value)
                {
                    SetProperty(ref _CreateDate, value);
                }
            }
        }

        /// <summary>
        /// The type number and MonitorTypeName are independent, and neither setter fills the other.
        /// </summary>
        private int _MonitorType;
        /// <summary>
        /// 监控类型
        /// </summary>
        public int MonitorType
        {
            get
            {
                return _MonitorType;
            }
            set
            {
                if (_MonitorType != value)
                {
                    SetProperty(ref _MonitorType, value);
                }
            }
        }

        private string _MonitorTypeName;
        /// <summary>
        /// 监控类型名
        /// </summary>
        public string MonitorTypeName
        {
            get
            {
                return _MonitorTypeName;
            }
            set
            {
                if (_MonitorTypeName != value)
                {
                    SetProperty(ref _MonitorTypeName, value);
                }
            }
        }

        /// <summary>
        /// The combination number and its name are stored separately, with no lookup between them.
        /// </summary>
        private ulong _HedgingCombination;
        /// <summary>
        /// 对冲组合
        /// </summary>
        public ulong HedgingCombination
        {
            get
            {
                return _HedgingCombination;
            }
            set
            {
                if (_HedgingCombination != value)
                {
                    SetProperty(ref _HedgingCombination, value);
                }
            }
        }

        private string _HedgingCombinationName;
        /// <summary>
        /// 对冲组合名称
        /// </summary>
        public string HedgingCombinationName
        {
            get
            {
                return _HedgingCombinationName;
            }
            set
            {
                if (_HedgingCombinationName != value)
                {
                    SetProperty(ref _HedgingCombinationName, value);
                }
            }
        }

        /// <summary>
        /// The editable settings model names this number ContractNo. Copying values between the two
        /// models needs an explicit mapping, and the code name in ContractCode is not derived from
        /// it.
        /// </summary>
        private int _ContractCodeNo;
        /// <summary>
        /// 合约编码
        /// </summary>
        public int ContractCodeNo
        {
            get
            {
                return _ContractCodeNo;
            }
            set
            {
                if (_ContractCodeNo != value)
                {
                    SetProperty(ref _ContractCodeNo, value);
                }
            }
        }

        private string _ContractCode;
        /// <summary>
        /// 合约名
        /// </summary>
        public string ContractCode
        {
            get
            {
                return _ContractCode;
            }
            set
            {
                if (_ContractCode != value)
                {
                    SetProperty(ref _ContractCode, value);
                }
            }
        }

        private int _HedgingType;
        /// <summary>
        /// 对冲类型
        /// </summary>
        public int HedgingType
        {
            get { return _HedgingType; }
            set
            {
                if (_HedgingType != value)
                {
                    SetProperty(ref _HedgingType, value);

                    // Only 2 gives the quantity-hedging label. Any other value gives the
                    // amount-hedging label. On a new instance, HedgingTypeStr stays null until
                    // HedgingType is set to a non-zero value.
                    if (HedgingType == 2)
                    {
                        HedgingTypeStr = "数量对冲";
                    }
                    else
                    {
                        HedgingTypeStr = "金额对冲";
                    }
                }
            }
        }

        private string _HedgingTypeStr;
        /// <summary>
        /// 对冲类型
        /// </summary>
        public string HedgingTypeStr
        {
            get { return _HedgingTypeStr; }
            set
            {
                if (_HedgingTypeStr != value)
                {
                    SetProperty(ref _HedgingTypeStr, value);
                }
            }
        }

        private double _HedgingValue;
        /// <summary>
        /// 对冲指
        /// </summary>
        public double HedgingValue
        {
            get { return _HedgingValue; }
            set
            {
                if (_HedgingValue != value)
                {
                    SetProperty(ref _HedgingValue, value);
                    // The format is chosen from the HedgingType held now, so HedgingType must be
                    // assigned first. A later change of HedgingType does not reformat this string.
                    // For example, 2500 with type 2 gives "2500". With any other type it gives
                    // "2,500.00" under a comma-grouping culture, because "N2" adds group
                    // separators and exactly two decimals.
                    if (HedgingType == 2)
                    {
                        HedgingValueStr = HedgingValue.ToString();
                    }
                    else
                    {
                        HedgingValueStr = HedgingValue.ToString("N2");
                    }
                }
            }
        }

        /// <summary>
        /// HedgingValueStr can be written directly, but the next real change of HedgingValue
        /// replaces it.
        /// </summary>
        private string _HedgingValueStr;
        /// <summary>
        /// 对冲指
        /// </summary>
        public string HedgingValueStr
        {
            get { return _HedgingValueStr; }
            set
            {
                if (_HedgingValueStr != value)
                {
                    SetProperty(ref _HedgingValueStr, value);
                }
            }
        }

        /// <summary>
        /// SpotBasket and SpotBasketName are set independently. This class does not load the
        /// basket's contents into SpotBasketStockList.
        /// </summary>
        private int _SpotBasket;
        /// <summary>
        /// 现货篮子
        /// </summary>
        public int SpotBasket
        {
            get
            {
                return _SpotBasket;
            }
            set
            {
                if (_SpotBasket != value)
                {
                    SetProperty(ref _SpotBasket, value);
                }
            }
        }

        private string _SpotBasketName;
        /// <summary>
        /// 现货篮子名称
        /// </summary>
        public string SpotBasketName
        {
            get
            {
                return _SpotBasketName;
            }
            set
            {
                if (_SpotBasketName != value)
                {
                    SetProperty(ref _SpotBasketName, value);
                }
            }
        }

        /// <summary>
        /// End date and time are ints kept exactly as supplied, without validation.
        /// </summary>
        private int _EndDate;
        /// <summary>
        /// 完结日期
        /// </summary>
        public int EndDate
        {
            get
            {
                return _EndDate;
            }
            set
            {
                if (_EndDate != value)
                {
                    SetProperty(ref _EndDate, value);
                }
            }
        }

        private int _EndTime;
        /// <summary>
        /// 完结时间
        /// </summary>
        public int EndTime
        {
            get
            {
                return _EndTime;
            }
            set
            {
                if (_EndTime != value)
                {
                    SetProperty(ref _EndTime, value);
                }
            }
        }

        /// <summary>
        /// The futures amount, rate and historical amount are three stored values. The rate is not
        /// computed from the amounts here, so the caller must supply it already calculated.
        /// </summary>
        private double _FutuStrikeAmt;
        /// <summary>
        /// 期货成交额
        /// </summary>
        public double FutuStrikeAmt
        {
            get
            {
                return _FutuStrikeAmt;
            }
            set
            {
                if (_FutuStrikeAmt != value)
                {
                    SetProperty(ref _FutuStrikeAmt, value);
                }
            }
        }

        private double _FutuStrikeRate;
        /// <summary>
        /// 期货成交率
        /// </summary>
        public double FutuStrikeRate
        {
            get
            {
                return _FutuStrikeRate;
            }
            set
            {
                if (_FutuStrikeRate != value)
                {
                    SetProperty(ref _FutuStrikeRate, value);
                }
            }
        }

        private double _HisFutuStrikeAmt;
        /// <summary>
        /// 期货历史成交额
        /// </summary>
        public double HisFutuStrikeAmt
        {
            get
            {
                return _HisFutuStrikeAmt;
            }
            set
            {
                if (_HisFutuStrikeAmt != value)
                {
                    SetProperty(ref _HisFutuStrikeAmt, value);
                }
            }
        }

        /// <summary>
        /// As on the futures side, the spot amount, rate and historical amount are independent.
        /// Nothing here derives the rate or adds the historical amount to the current one.
        /// </summary>
        private double _SpotStrikeAmt;
        /// <summary>
        /// 现货成交额
        /// </summary>
        public double SpotStrikeAmt
        {
            get
            {
                return _SpotStrikeAmt;
            }
            set
            {
                if (_SpotStrikeAmt != value)
                {
                    SetProperty(ref _SpotStrikeAmt, value);
                }
            }
        }

        private double _SpotStrikeRate;
        /// <summary>
        /// 现货成交率
        /// </summary>
        public double SpotStrikeRate
        {
            get
            {
                return _SpotStrikeRate;
            }
            set
            {
                if (_SpotStrikeRate != value)
                {
                    SetProperty(ref _SpotStrikeRate, value);
                }
            }
        }

        private double _HisSpotStrikeAmt;
        /// <summary>
        /// 现货历史成交额
        /// </summary>
        public double HisSpotStrikeAmt
        {
            get
            {
                return _HisSpotStrikeAmt;
            }
            set
            {
                if (_HisSpotStrikeAmt != value)
                {
                    SetProperty(ref _HisSpotStrikeAmt, value);
                }
            }
        }

        /// <summary>
        /// TradeCost and TradeCostRate are both supplied from outside. Neither setter recalculates
        /// the other.
        /// </summary>
        private double _TradeCost;
        /// <summary>
        /// 交易成本
        /// </summary>
        public double TradeCost
        {
            get
            {
                return _TradeCost;
            }
            set
            {
                if (_TradeCost != value)
                {
                    SetProperty(ref _TradeCost, value);
                }
            }
        }

        private double _TradeCostRate;
        /// <summary>
        /// 交易成本比例
        /// </summary>
        public double TradeCostRate
        {
            get
            {
                return _TradeCostRate;
            }
            set
            {
                if (_TradeCostRate != value)
                {
                    SetProperty(ref _TradeCostRate, value);
                }
            }
        }

        /// <summary>
        /// The futures and spot market values are stored as given. This class does not compute them
        /// from prices, quantities or the basket list.
        /// </summary>
        private double _FutuMarketValue;
        /// <summary>
        /// 期货市值
        /// </summary>
        public double FutuMarketValue
        {
            get
            {
                return _FutuMarketValue;
            }
            set
            {
                if (_FutuMarketValue != value)
                {
                    SetProperty(ref _FutuMarketValue, value);
                }
            }
        }

        private double _SpotMarketValue;
        /// <summary>
        /// 现货市值
        /// </summary>
        public double SpotMarketValue
        {
            get
            {
                return _SpotMarketValue;
            }
            set
            {
                if (_SpotMarketValue != value)
                {
                    SetProperty(ref _SpotMarketValue, value);
                }
            }
        }

        /// <summary>
        /// CurrentOpen is a plain stored double. Nothing here derives it from the quote properties
        /// further down.
        /// </summary>
        private double _CurrentOpen;
        /// <summary>
        /// 当前基差
        /// </summary>
        public double CurrentOpen
        {
            get
            {
                return _CurrentOpen;
            }
            set
            {
                if (_CurrentOpen != value)
                {
                    SetProperty(ref _CurrentOpen, value);
                }
            }
        }

        /// <summary>
        /// The premium and discount market value and price are independent inputs. Neither is
        /// recalculated when the other changes.
        /// </summary>
        private double _PremiumDiscountMarketValue;
        /// <summary>
        /// 升贴水市值
        /// </summary>
        public double PremiumDiscountMarketValue
        {
            get
            {
                return _PremiumDiscountMarketValue;
            }
            set
            {
                if (_PremiumDiscountMarketValue != value)
                {
                    SetProperty(ref _PremiumDiscountMarketValue, value);
                }
            }
        }

        private double _PremiumDiscountPrice;
        /// <summary>
        /// 升贴水
        /// </summary>
        public double PremiumDiscountPrice
        {
            get
            {
                return _PremiumDiscountPrice;
            }
            set
            {
                if (_PremiumDiscountPrice != value)
                {
                    SetProperty(ref _PremiumDiscountPrice, value);
                }
            }
        }

        /// <summary>
        /// The control value and its upper and lower limits are stored without any check that they
        /// are ordered or consistent.
        /// </summary>
        private double _PremiumDiscountControlValue;
        /// <summary>
        /// 升贴水控制值
        /// </summary>
        public double PremiumDiscountControlValue
        {
            get
            {
                return _PremiumDiscountControlValue;
            }
            set
            {
                if (_PremiumDiscountControlValue != value)
                {
                    SetProperty(ref _PremiumDiscountControlValue, value);
                }
            }
        }

        private double _PremiumDiscountMaxValue;
        /// <summary>
        /// 升贴水上限
        /// </summary>
        public double PremiumDiscountMaxValue
        {
            get
            {
                return _PremiumDiscountMaxValue;
            }
            set
            {
                if (_PremiumDiscountMaxValue != value)
                {
                    SetProperty(ref _PremiumDiscountMaxValue, value);
                }
            }
        }

        private double _PremiumDiscountMinValue;
        /// <summary>
        /// 升贴水下限
        /// </summary>
        public double PremiumDiscountMinValue
        {
            get
            {
                return _PremiumDiscountMinValue;
            }
            set
            {
                if (_PremiumDiscountMinValue != value)
                {
                    SetProperty(ref _PremiumDiscountMinValue, value);
                }
            }
        }

        /// <summary>
        /// The field starts at 0 in this class. A ratio of 1 exists only if whoever fills the row
        /// assigns it.
        /// </summary>
        private double _HedgingRatio;
        /// <summary>
        /// 对冲比例（默认设置1）
        /// </summary>
        public double HedgingRatio
        {
            get { return _HedgingRatio; }
            set
            {
                if (_HedgingRatio != value)
                {
                    SetProperty(ref _HedgingRatio, value);
                }
            }
        }

        /// <summary>
        /// IsTrace is an int whose values get no meaning here. The trace interval, price type,
        /// deviation and count are stored as given and are not tied to it.
        /// </summary>
        private int _IsTrace;
        /// <summary>
        /// 跟踪启停
        /// </summary>
        public int IsTrace
        {
            get
            {
                return _IsTrace;
            }
            set
            {
                if (_IsTrace != value)
                {
                    SetProperty(ref _IsTrace, value);
                }
            }
        }

        private int _TraceInterval;
        /// <summary>
        /// 跟踪间隔
        /// </summary>
        public int TraceInterval
        {
            get
            {
                return _TraceInterval;
            }
            set
            {
                if (_TraceInterval != value)
                {
                    SetProperty(ref _TraceInterval, value);
                }
            }
        }

        private int _TracePriceType;
        /// <summary>
        /// 跟踪价格类型
        /// </summary>
        public int TracePriceType
        {
            get
            {
                return _TracePriceType;
            }
            set
            {
                if (_TracePriceType != value)
                {
                    SetProperty(ref _TracePriceType, value);
                }
            }
        }

        private double _TraceDeviation;
        /// <summary>
        /// 跟踪偏离
        /// </summary>
        public double TraceDeviation
        {
            get
            {
                return _TraceDeviation;
            }
            set
            {
                if (_TraceDeviation != value)
                {
                    SetProperty(ref _TraceDeviation, value);
                }
            }
        }

        private int _TraceTimes;
        /// <summary>
        /// 跟踪次数
        /// </summary>
        public int TraceTimes
        {
            get
            {
                return _TraceTimes;
            }
            set
            {
                if (_TraceTimes != value)
                {
                    SetProperty(ref _TraceTimes, value);
                }
            }
        }

        /// <summary>
        /// The index and contract prices are stored as given. Nothing in this class computes
        /// PriceDiff or PriceRange from them, so the four agree only if the caller sets all of
        /// them.
        /// </summary>
        private double _IndexLastPrice;
        /// <summary>
        /// 指数现价
        /// </summary>
        public double IndexLastPrice
        {
            get { return _IndexLastPrice; }
            set
            {
                if (_IndexLastPrice != value)
                {
                    SetProperty(ref _IndexLastPrice, value);
                }
            }
        }

        private double _ContractLastPrice;
        /// <summary>
        /// 合约现价
        /// </summary>
        public double ContractLastPrice
        {
            get { return _ContractLastPrice; }
            set
            {
                if (_ContractLastPrice != value)
                {
                    SetProperty(ref _ContractLastPrice, value);
                }
            }
        }

        /// <summary>
        /// PriceDiff is a plain stored value. Its setter does no arithmetic on the two prices
        /// above.
        /// </summary>
        private double _PriceDiff;
        /// <summary>
        /// 价差（指数现价-合约现价）
        /// </summary>
        public double PriceDiff
        {
            get
            {
                return _PriceDiff;
            }
            set
            {
                if (_PriceDiff != value)
                {
                    SetProperty(ref _PriceDiff, value);
                }
            }
        }

        /// <summary>
        /// PriceRange is treated as a fraction: the setter multiplies it by 100 to produce the
        /// percentage text.
        /// </summary>
        private double _PriceRange;
        /// <summary>
        /// 偏离幅度
        /// </summary>
        public double PriceRange
        {
            get
            {
                return _PriceRange;
            }
            set
            {
                if (_PriceRange != value)
                {
                    SetProperty(ref _PriceRange, value);
                }
                // Unlike the other setters, this line sits outside the guard, so PriceRangeStr is
                // rebuilt on every assignment, even an unchanged one. For example, 0.012 becomes
                // Math.Round(1.2, 2) = 1.2 and then "1.2%", with no padding to two decimals.
                // Assigning 0 to a fresh instance skips SetProperty but still produces "0%". If
                // PriceRange is never assigned, PriceRangeStr stays null. The number is turned
                // into text using the current culture.
                PriceRangeStr = Math.Round(PriceRange * 100, 2) + "%";
            }
        }

        private string _PriceRangeStr;
        /// <summary>
        /// 偏离幅度
        /// </summary>
        public string PriceRangeStr
        {
            get { return _PriceRangeStr; }
            set
            {
                if (_PriceRangeStr != value)
                {
                    SetProperty(ref _PriceRangeStr, value);
                }
            }
        }

        /// <summary>
        /// Bid and ask prices and quantities are plain stored doubles, quantities included. No
        /// spread or depth is derived from them here.
        /// </summary>
        private double _ContractBuyPrice;
        /// <summary>
        /// 合约买价
        /// </summary>
        public double ContractBuyPrice
        {
            get
            {
                return _ContractBuyPrice;
            }
            set
            {
                if (_ContractBuyPrice != value)
                {
                    SetProperty(ref _ContractBuyPrice, value);
                }
            }
        }

        private double _ContractSellPrice;
        /// <summary>
        /// 合约卖价
        /// </summary>
        public double ContractSellPrice
        {
            get
            {
                return _ContractSellPrice;
            }
            set
            {
                if (_ContractSellPrice != value)
                {
                    SetProperty(ref _ContractSellPrice, value);
                }
            }
        }

        private double _ContractBuyNum;
        /// <summary>
        /// 合约买量
        /// </summary>
        public double ContractBuyNum
        {
            get
            {
                return _ContractBuyNum;
            }
            set
            {
                if (_ContractBuyNum != value)
                {
                    SetProperty(ref _ContractBuyNum, value);
                }
            }
        }

        private double _ContractSellNum;
        /// <summary>
        /// 合约卖量
        /// </summary>
        public double ContractSellNum
        {
            get
            {
                return _ContractSellNum;
            }
            set
            {
                if (_ContractSellNum != value)
                {
                    SetProperty(ref _ContractSellNum, value);
                }
            }
        }

        /// <summary>
        /// OrderBatchNoStr is a string, while the pending-order model keeps the batch as an int, so
        /// moving a batch between them needs a conversion.
        /// </summary>
        private string _OrderBatchNoStr;
        /// <summary>
        /// 委托批号
        /// </summary>
        public string OrderBatchNoStr
        {
            get { return _OrderBatchNoStr; }
            set
            {
                if (_OrderBatchNoStr != value)
                {
                    SetProperty(ref _OrderBatchNoStr, value);
                }
            }
        }

        /// <summary>
        /// 股指现货联动-现货篮子-现货股票监控列表
        /// </summary>
        public List<FutuSpotBasketStockModel> SpotBasketStockList = new List<FutuSpotBasketStockModel>();

        /// <summary>
        /// 是否是停止
        /// </summary>
        public bool IsStop = false;
        /// <summary>
        /// 是否有弹窗
        /// </summary>
        public bool IsDialog = false;
        /// <summary>
        /// 是否处理等待委托的记录
        /// </summary>
        public bool IsConfirm = false;
    }
}
