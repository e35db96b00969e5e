/*
 * Holds the editable settings of one futures–spot hedging monitor as bindable properties, so a
 * Prism view can bind to each one and receive PropertyChanged when it changes. Each setter
 * compares the new value with its backing field and calls SetProperty only on a real change. Two
 * setters also refresh a display string: HedgingType fills HedgingTypeStr, and HedgingValue fills
 * HedgingValueStr. HedgingValueStr is formatted from whatever HedgingType holds at that moment, so
 * code filling a new instance should set HedgingType before HedgingValue.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util.Converters;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// 期现联动Pro
    /// </summary>
    public class FutuSpotSyncProModel : BindableBase
    {
        /// <summary>
        /// All backing fields start at the CLR defaults, 0 or null. The setters skip unchanged
        /// values, so assigning 0 or null to a fresh instance raises no PropertyChanged and runs no
        /// follow-up work.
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
                // Prism's SetProperty already skips equal values, so on plain properties this
                // guard changes nothing. On HedgingType and HedgingValue, the same guard also
                // keeps the derived string from being rebuilt when nothing changed.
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
        /// Only the number is stored here. HedgingCombinationName is a separate property, and
        /// nothing in this class keeps the two in step, so code that sets one has to set the other
        /// as well.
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
        /// MonitorType and MonitorTypeName are independent. Setting the number does not look up or
        /// fill the name.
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
        /// The contract number and ContractCode are stored separately, and neither setter updates
        /// the other.
        /// </summary>
        private int _ContractNo;
        /// <summary>
        /// 合约
        /// </summary>
        public int ContractNo
        {
            get { return _ContractNo; }
            set
            {
                if (_ContractNo != value)
                {
                    SetProperty(ref _ContractNo, value);
                }
            }
        }

        private string _ContractCode;
        /// <summary>
        /// 合约名称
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

                    // Only 2 maps to the quantity-hedging label. Every other value, including 0,
                    // negatives or unknown codes, gets the amount-hedging label. Because of the
                    // outer guard, HedgingTypeStr stays null on a new instance until HedgingType
                    // is set to something other than 0.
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

        /// <summary>
        /// HedgingTypeStr can be assigned directly, but the next real change of HedgingType
        /// overwrites it.
        /// </summary>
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
                    // The format depends on the HedgingType held at this moment, and the string is
                    // not rebuilt when HedgingType changes later. For example, 1234.5 with
                    // HedgingType 2 uses the general format and gives "1234.5". With any other
                    // type, "N2" gives two decimals with group separators: "1,234.50" under a
                    // culture that groups with commas. Both calls use the current culture.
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
        /// Like HedgingTypeStr, this string can be set directly, but it is replaced on the next
        /// real change of HedgingValue.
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
        /// SpotBasket and SpotBasketName are stored separately, with no lookup between them.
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
        /// This class leaves the field at 0 until a value is assigned. A ratio of 1 exists only if
        /// the code that fills the model sets it.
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
        /// The control value and the upper and lower limits are stored independently. No setter
        /// checks that the minimum stays below the maximum or that the control value lies between
        /// them.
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
        /// EndDate and EndTime are plain ints stored exactly as given. No parsing or range check
        /// happens here.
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
        /// IsTrace is an int, not a bool, and this class gives its values no meaning. The trace
        /// settings that follow are stored as given and are not checked against each other or
        /// against IsTrace.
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

        private string _RemarkInfo;
        /// <summary>
        /// 备注信息
        /// </summary>
        public string RemarkInfo
        {
            get
            {
                return _RemarkInfo;
            }
            set
            {
                if (_RemarkInfo != value)
                {
                    SetProperty(ref _RemarkInfo, value);
                }
            }
        }

        /// <summary>
        /// The string != operator compares contents ordinally. Assigning an equal string held in a
        /// different instance therefore raises no notification.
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
    }
}
