/*
 * Holds the strategy-order parameters for the order panel as bindable properties, each notifying
 * the view through SetProperty. A group of boolean flags picks the algorithm: turning one on
 * passes a fixed key string to DoStrategyChange, and a few flags also call TradingStyleChange or
 * StrategyOrderTypeInit. Matching Name and Desc strings carry display text. Choosing an execution
 * broker writes its id into LocalConfig, reports it through OnLockParamChanged together with
 * MenuNo, and then calls DoAlgorithmChangeStrategy. The two price-type setters use the selected
 * broker's strategy_co_name to decide which order-type list backs PriceType and PriceTypes, and
 * both then raise OnPriceTypeChanged.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace TradeBase
{
    /// <summary>
    /// 策略下单参数
    /// </summary>
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// VWAP+策略
        /// </summary>
        public bool VWAPPlus
        {
            get { return _VWAPPlus; }
            set
            {
                // The SetProperty result is ignored, so assigning true when the flag is already
                // true still calls DoStrategyChange again. Assigning false only stores the flag
                // and starts no strategy change.
                SetProperty(ref _VWAPPlus, value);
                if(value)
                {
                    // The key sent here is "VWAPPlus". The lowercase vwapplus property below sends
                    // "vwap+" instead, so the two flags reach DoStrategyChange with different
                    // keys.
                    string strategyName = "VWAPPlus";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// STRICTTWAP策略
        /// </summary>
        public bool STRICTTWAP
        {
            get { return _STRICTTWAP; }
            set
            {
                SetProperty(ref _STRICTTWAP, value);
                if (value)
                {
                    // Only a change to true is passed on. Clearing this flag does not undo the
                    // choice in this setter; another flag's setter has to select the next
                    // strategy.
                    string strategyName = "STRICTTWAP";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// POV策略
        /// </summary>
        public bool Pov
        {
            get { return _Pov; }
            set
            {
                SetProperty(ref _Pov, value);
                if (value)
                {
                    // The key is the capitalised "POV" even though the property is named Pov, so
                    // any lookup by this key must use the upper-case form.
                    string strategyName = "POV";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// PEGGING策略
        /// </summary>
        public bool PEGGING
        {
            get { return _PEGGING; }
            set
            {
                SetProperty(ref _PEGGING, value);
                if (value)
                {
                    // This flag follows the same pattern as the others: the literal key is the
                    // only thing that sets this setter's call into DoStrategyChange apart.
                    string strategyName = "PEGGING";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// vwap+策略
        /// </summary>
        public bool vwapplus
        {
            get { return _vwapplus; }
            set
            {
                SetProperty(ref _vwapplus, value);
                if (value)
                {
                    // Sends "vwap+", with a plus sign, rather than the "VWAPPlus" key used by the
                    // VWAPPlus property.
                    string strategyName = "vwap+";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// 冰山策略
        /// </summary>
        public bool Iceberg
        {
            get { return _Iceberg; }
            set
            {
                SetProperty(ref _Iceberg, value);
                if (value)
                {
                    // The key is "Iceberg". The Iceberg3 flag further down sends its own key,
                    // "Iceberg3", so the two are separate selections.
                    string strategyName = "Iceberg";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// TWAP3策略
        /// </summary>
        public bool TWAP3
        {
            get { return _TWAP3; }
            set
            {
                SetProperty(ref _TWAP3, value);
                if (value)
                {
                    string strategyName = "TWAP3";
                    DoStrategyChange(strategyName);
                }
                // Unlike most flags, TradingStyleChange runs on every assignment, true or false.
                // It runs after DoStrategyChange, so it sees whatever that call set, and turning
                // TWAP3 off also refreshes the trading-style state.
                TradingStyleChange();
            }
        }

        /// <summary>
        /// VWAP3策略
        /// </summary>
        public bool VWAP3
        {
            get { return _VWAP3; }
            set
            {
                SetProperty(ref _VWAP3, value);
                if (value)
                {
                    string strategyName = "VWAP3";
                    DoStrategyChange(strategyName);
                }
                // As with TWAP3, TradingStyleChange is called on every assignment and after the
                // strategy change when the value is true, so clearing VWAP3 also updates the
                // trading-style state.
                TradingStyleChange();
            }
        }

        /// <summary>
        /// AutoTrade策略
        /// </summary>
        public bool AutoTrade
        {
            get { return _AutoTrade; }
            set
            {
                SetProperty(ref _AutoTrade, value);
                string strategyName = "AutoTrade";

                // This is the only flag whose false branch does work. Turning AutoTrade off calls
                // StrategyOrderTypeInit instead of DoStrategyChange, so the order-type setup is
                // rebuilt whenever the flag is set to false, even if it was already false.
                if (value == true)
                {
                    DoStrategyChange(strategyName);
                }
                else
                {
                    //AutoTrade与三方策略交替使用
                    StrategyOrderTypeInit();
                }
            }
        }

        /// <summary>
        /// TWAP+策略
        /// </summary>
        public bool TWAPPlus
        {
            get { return _TWAPPlus; }
            set
            {
                SetProperty(ref _TWAPPlus, value);
                if (value)
                {
                    // The key is the all-caps "TWAPPLUS", while TWAPPlus3 below sends the
                    // mixed-case "TWAPPlus3", so the two keys differ in case as well as suffix.
                    string strategyName = "TWAPPLUS";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// TWAP+3策略
        /// </summary>
        public bool TWAPPlus3
        {
            get { return _TWAPPlus3; }
            set
            {
                SetProperty(ref _TWAPPlus3, value);
                if (value)
                {
                    // The key keeps the property's mixed case, "TWAPPlus3". Only a true value
                    // triggers DoStrategyChange.
                    string strategyName = "TWAPPlus3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// VWAP+3策略
        /// </summary>
        public bool VWAPPlus3
        {
            get { return _VWAPPlus3; }
            set
            {
                SetProperty(ref _VWAPPlus3, value);
                if (value)
                {
                    // Sends "VWAPPlus3", which is distinct both from "VWAPPlus" and from the
                    // lowercase "vwap+" key.
                    string strategyName = "VWAPPlus3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// 成交量占比3
        /// </summary>
        public bool VolumeInline3
        {
            get { return _VolumeInline3; }
            set
            {
                SetProperty(ref _VolumeInline3, value);
                if (value)
                {
                    // The same pattern holds here: store the flag, and forward "VolumeInline3"
                    // only when it becomes or is set true.
                    string strategyName = "VolumeInline3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// 自适应快速均匀成交算法
        /// </summary>
        public bool Scaling3
        {
            get { return _Scaling3; }
            set
            {
                SetProperty(ref _Scaling3, value);
                if (value)
                {
                    // The key "Scaling3" is forwarded only on true. Setting false leaves the
                    // strategy state to whichever flag is set next.
                    string strategyName = "Scaling3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// SmartTWAP3策略
        /// </summary>
        public bool SmartTWAP3
        {
            get { return _SmartTWAP3; }
            set
            {
                SetProperty(ref _SmartTWAP3, value);
                if (value)
                {
                    // The Smart variants each send their own key, here "SmartTWAP3", which is
                    // separate from the plain "TWAP3" key; TradingStyleChange is not called here,
                    // unlike in TWAP3.
                    string strategyName = "SmartTWAP3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// SmartVWAP3策略
        /// </summary>
        public bool SmartVWAP3
        {
            get { return _SmartVWAP3; }
            set
            {
                SetProperty(ref _SmartVWAP3, value);
                if (value)
                {
                    // Sends "SmartVWAP3". Unlike the VWAP3 setter, this one does not call
                    // TradingStyleChange afterwards.
                    string strategyName = "SmartVWAP3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// SmartVolumeInline3策略
        /// </summary>
        public bool SmartVolumeInline3
        {
            get { return _SmartVolumeInline3; }
            set
            {
                SetProperty(ref _SmartVolumeInline3, value);
                if (value)
                {
                    // Sends "SmartVolumeInline3" on true, with no further side effect on false.
                    string strategyName = "SmartVolumeInline3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// Dynamic3策略
        /// </summary>
        public bool Dynamic3
        {
            get { return _Dynamic3; }
            set
            {
                SetProperty(ref _Dynamic3, value);
                if (value)
                {
                    // Sends "Dynamic3" on true, with no further side effect on false.
                    string strategyName = "Dynamic3";
                    DoStrategyChange(strategyName);
                }
            }
        }
        /// <summary>
        /// 冰山3
        /// </summary>
        public bool Iceberg3
        {
            get { return _Iceberg3; }
            set
            {
                SetProperty(ref _Iceberg3, value);
                if (value)
                {
                    // Sends "Iceberg3", separate from the "Iceberg" key of the Iceberg flag.
                    string strategyName = "Iceberg3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// sniper3
        /// </summary>
        public bool Sniper3
        {
            get { return _Sniper3; }
            set
            {
                SetProperty(ref _Sniper3, value);
                if (value)
                {
                    // Sends "Sniper3" only when the flag is set true.
                    string strategyName = "Sniper3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// QMOO3策略
        /// </summary>
        public bool QMOO3
        {
            get { return _QMOO3; }
            set
            {
                SetProperty(ref _QMOO3, value);
                if (value)
                {
                    // QMOO3 and QMOC3 below follow the same pattern and differ only in the key
                    // they pass.
                    string strategyName = "QMOO3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// QMOC3策略
        /// </summary>
        public bool QMOC3
        {
            get { return _QMOC3; }
            set
            {
                SetProperty(ref _QMOC3, value);
                if (value)
                {
                    // Sends "QMOC3" when the flag is set true.
                    string strategyName = "QMOC3";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// PegT策略
        /// </summary>
        public bool PegT
        {
            get { return _PegT; }
            set
            {
                SetProperty(ref _PegT, value);
                if (value)
                {
                    // "PegT" is a separate key from the "PEGGING" sent by the PEGGING flag.
                    string strategyName = "PegT";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// G-Smart策略
        /// </summary>
        public bool GSmart
        {
            get { return _GSmart; }
            set
            {
                SetProperty(ref _GSmart, value);
                if (value)
                {
                    // The key contains a hyphen, "G-Smart", which the property name GSmart cannot
                    // contain.
                    string strategyName = "G-Smart";
                    DoStrategyChange(strategyName);
                }
            }
        }

        /// <summary>
        /// 下单类型：快速成交算法
        /// 均匀成交算法
        /// </summary>
        public string AlgorithmPolicy
        {
            get { return _AlgorithmPolicy; }
            set
            {
                // Assigning the same text again does nothing. Only a different string, including a
                // switch between null and empty, reaches SetProperty and notifies the view.
                if (_AlgorithmPolicy != value)
                {
                    SetProperty(ref _AlgorithmPolicy, value);
                }
            }
        }


        /// <summary>
        /// TWAP名称
        /// </summary>
        public string TWAPName
        {
            // Each of the Name properties that follow is a plain bindable string: its setter only
            // stores the text and raises a change notification, and does not touch the strategy
            // flags.
            get { return _TWAPName; }
            set { SetProperty(ref _TWAPName, value); }
        }
        /// <summary>
        /// VWAP名称
        /// </summary>
        public string VWAPName
        {
            get { return _VWAPName; }
            set { SetProperty(ref _VWAPName, value); }
        }
        /// <summary>
        /// 自定义策略
        /// </summary>
        public string PxInlineName
        {
            get { return _PxInlineName; }
            set { SetProperty(ref _PxInlineName, value); }
        }

        /// <summary>
        /// Sniper策略名称
        /// </summary>
        public string SniperName
        {
            get { return _SniperName; }
            set { SetProperty(ref _SniperName, value); }
        }

        /// <summary>
        /// 快速均匀成交算法
        /// </summary>
        public string PercentName
        {
            get { return _PercentName; }
            set { SetProperty(ref _PercentName, value); }
        }

        /// <summary>
        /// VWAP+策略描述
        /// </summary>
        public string VWAPPlusName
        {
            get { return _VWAPPlusName; }
            set { SetProperty(ref _VWAPPlusName, value); }
        }

        /// <summary>
        /// 数字市场策略描述
        /// </summary>
        public string DMAName
        {
            get { return _DMAName; }
            set { SetProperty(ref _DMAName, value); }
        }

        /// <summary>
        /// STRICTTWAP策略描述
        /// </summary>
        public string STRICTTWAPName
        {
            get { return _STRICTTWAPName; }
            set { SetProperty(ref _STRICTTWAPName, value); }
        }

        /// <summary>
        /// POV策略描述
        /// </summary>
        public string PovName
        {
            get { return _PovName; }
            set { SetProperty(ref _PovName, value); }
        }

        /// <summary>
        /// PEGGING策略描述
        /// </summary>
        public string PEGGINGName
        {
            // Backed by __PEGGINGName, a field with a double leading underscore, unlike the
            // single-underscore fields used by the neighbouring properties.
            get { return __PEGGINGName; }
            set { SetProperty(ref __PEGGINGName, value); }
        }

        /// <summary>
        /// vwap+策略描述
        /// </summary>
        public string vwapplusName
        {
            get { return _vwapplusName; }
            set { SetProperty(ref _vwapplusName, value); }
        }

        /// <summary>
        /// 冰山策略描述
        /// </summary>
        public string IcebergName
        {
            get { return _IcebergName; }
            set { SetProperty(ref _IcebergName, value); }
        }

        /// <summary>
        /// TWAP3描述
        /// </summary>
        public string TWAP3Name
        {
            // The TWAP3 and VWAP3 names are stored like every other name and do not trigger
            // TradingStyleChange, even though their matching flags do.
            get { return _TWAP3Name; }
            set { SetProperty(ref _TWAP3Name, value); }
        }

        /// <summary>
        /// VWAP3描述
        /// </summary>
        public string VWAP3Name
        {
            get { return _VWAP3Name; }
            set { SetProperty(ref _VWAP3Name, value); }
        }

        /// <summary>
        /// AutoTrade描述
        /// </summary>
        public string AutoTradeName
        {
            // The text is stored only; setting it does not interact with the AutoTrade flag or
            // StrategyOrderTypeInit.
            get { return _AutoTradeName; }
            set { SetProperty(ref _AutoTradeName, value); }
        }

        /// <summary>
        /// TWAP+策略描述
        /// </summary>
        public string TWAPPlusName
        {
            get { return _TWAPPlusName; }
            set { SetProperty(ref _TWAPPlusName, value); }
        }

        /// <summary>
        /// TWAP+3策略描述
        /// </summary>
        public string TWAPPlus3Name
        {
            get { return _TWAPPlus3Name; }
            set { SetProperty(ref _TWAPPlus3Name, value); }
        }

        /// <summary>
        /// VWAP+3策略描述
        /// </summary>
        public string VWAPPlus3Name
        {
            get { return _VWAPPlus3Name; }
            set { SetProperty(ref _VWAPPlus3Name, value); }
        }

        /// <summary>
        /// 成交量占比3策略描述
        /// </summary>
        public string VolumeInline3Name
        {
            get { return _VolumeInline3Name; }
            set { SetProperty(ref _VolumeInline3Name, value); }
        }

        /// <summary>
        /// 自适应快速均匀成交算法
        /// </summary>
        public string Scaling3Name
        {
            get { return _Scaling3Name; }
            set { SetProperty(ref _Scaling3Name, value); }
        }

        /// <summary>
        /// SmartTWAP3策略描述
        /// </summary>
        public string SmartTWAP3Name
        {
            get { return _SmartTWAP3Name; }
            set { SetProperty(ref _SmartTWAP3Name, value); }
        }

        /// <summary>
        /// SmartVWAP3策略描述
        /// </summary>
        public string SmartVWAP3Name
        {
            get { return _SmartVWAP3Name; }
            set { SetProperty(ref _SmartVWAP3Name, value); }
        }

        /// <summary>
        /// SmartVolumeInline3策略描述
        /// </summary>
        public string SmartVolumeInline3Name
        {
            get { return _SmartVolumeInline3Name; }
            set { SetProperty(ref _SmartVolumeInline3Name, value); }
        }

        /// <summary>
        /// Dynamic3策略
        /// </summary>
        public string Dynamic3Name
        {
            get { return _Dynamic3Name; }
            set { SetProperty(ref _Dynamic3Name, value); }
        }

        /// <summary>
        /// 冰山3策略描述
        /// </summary>
        public string Iceberg3Name
        {
            get { return _Iceberg3Name; }
            set { SetProperty(ref _Iceberg3Name, value); }
        }
        /// <summary>
        /// Siper3策略描述
        /// </summary>
        public string Sniper3Name
        {
            get { return _Sniper3Name; }
            set { SetProperty(ref _Sniper3Name, value); }
        }

        /// <summary>
        /// QMOO3策略描述
        /// </summary>
        public string QMOO3Name
        {
            get { return _QMOO3Name; }
            set { SetProperty(ref _QMOO3Name, value); }
        }

        /// <summary>
        /// QMOC3策略描述
        /// </summary>
        public string QMOC3Name
        {
            get { return _QMOC3Name; }
            set { SetProperty(ref _QMOC3Name, value); }
        }

        /// <summary>
        /// PegT策略描述
        /// </summary>
        public string PegTName
        {
            get { return _PegTName; }
            set { SetProperty(ref _PegTName, value); }
        }

        /// <summary>
        /// G-Smart策略描述
        /// </summary>
        public string GSmartName
        {
            get { return _GSmartName; }
            set { SetProperty(ref _GSmartName, value); }
        }

        /// <summary>
        /// TWAP描述
        /// </summary>
        public string TWAPDesc
        {
            // The Desc properties mirror the Name set one for one, and their setters likewise just
            // store the text and notify.
            get { return _TWAPDesc; }
            set { SetProperty(ref _TWAPDesc, value); }
        }
        /// <summary>
        /// VWAP描述
        /// </summary>
        public string VWAPDesc
        {
            get { return _VWAPDesc; }
            set { SetProperty(ref _VWAPDesc, value); }
        }
        /// <summary>
        /// 自定义策略
        /// </summary>
        public string PxInlineDesc
        {
            get { return _PxInlineDesc; }
            set { SetProperty(ref _PxInlineDesc, value); }
        }

        /// <summary>
        /// Sniper策略描述
        /// </summary>
        public string SniperDesc
        {
            get { return _SniperDesc; }
            set { SetProperty(ref _SniperDesc, value); }
        }

        /// <summary>
        /// 快速均匀成交算法
        /// </summary>
        public string PercentDesc
        {
            get { return _PercentDesc; }
            set { SetProperty(ref _PercentDesc, value); }
        }

        /// <summary>
        /// VWAP+策略描述
        /// </summary>
        public string VWAPPlusDesc
        {
            get { return _VWAPPlusDesc; }
            set { SetProperty(ref _VWAPPlusDesc, value); }
        }

        /// <summary>
        /// 数字市场策略描述
        /// </summary>
        public string DMADesc
        {
            get { return _DMADesc; }
            set { SetProperty(ref _DMADesc, value); }
        }

        /// <summary>
        /// STRICTTWAP策略描述
        /// </summary>
        public string STRICTTWAPDesc
        {
            get { return _STRICTTWAPDesc; }
            set { SetProperty(ref _STRICTTWAPDesc, value); }
        }

        /// <summary>
        /// POV策略描述
        /// </summary>
        public string PovDesc
        {
            get { return _PovDesc; }
            set { SetProperty(ref _PovDesc, value); }
        }

        /// <summary>
        /// PEGGING策略描述
        /// </summary>
        public string PEGGINGDesc
        {
            // Backed by __PEGGINGDesc, which has the same double-underscore form as __PEGGINGName.
            get { return __PEGGINGDesc; }
            set { SetProperty(ref __PEGGINGDesc, value); }
        }

        /// <summary>
        /// vwap+策略描述
        /// </summary>
        public string vwapplusDesc
        {
            get { return _vwapplusDesc; }
            set { SetProperty(ref _vwapplusDesc, value); }
        }

        /// <summary>
        /// 冰山策略描述
        /// </summary>
        public string IcebergDesc
        {
            get { return _IcebergDesc; }
            set { SetProperty(ref _IcebergDesc, value); }
        }

        /// <summary>
        /// TWAP3描述
        /// </summary>
        public string TWAP3Desc
        {
            get { return _TWAP3Desc; }
            set { SetProperty(ref _TWAP3Desc, value); }
        }

        /// <summary>
        /// VWAP3描述
        /// </summary>
        public string VWAP3Desc
        {
            // The backing field is spelled _VWap3Desc, with "ap" in lowercase, while the property
            // is VWAP3Desc.
            get { return _VWap3Desc; }
            set { SetProperty(ref _VWap3Desc, value); }
        }

        /// <summary>
        /// AutoTrade描述
        /// </summary>
        public string AutoTradeDesc
        {
            get { return _AutoTradeDesc; }
            set { SetProperty(ref _AutoTradeDesc, value); }
        }

        /// <summary>
        /// TWAP+策略描述
        /// </summary>
        public string TWAPPlusDesc
        {
            get { return _TWAPPlusDesc; }
            set { SetProperty(ref _TWAPPlusDesc, value); }
        }

        /// <summary>
        /// TWAP+3策略描述
        /// </summary>
        public string TWAPPlus3Desc
        {
            get { return _TWAPPlus3Desc; }
            set { SetProperty(ref _TWAPPlus3Desc, value); }
        }

        /// <summary>
        /// VWAP+3策略描述
        /// </summary>
        public string VWAPPlus3Desc
        {
            get { return _VWAPPlus3Desc; }
            set { SetProperty(ref _VWAPPlus3Desc, value); }
        }

        /// <summary>
        /// 成交量占比3策略描述
        /// </summary>
        public string VolumeInline3Desc
        {
            get { return _VolumeInline3Desc; }
            set { SetProperty(ref _VolumeInline3Desc, value); }
        }

        /// <summary>
        /// 自适应快速均匀成交算法
        /// </summary>
        public string Scaling3Desc
        {
            get { return _Scaling3Desc; }
            set { SetProperty(ref _Scaling3Desc, value); }
        }

        /// <summary>
        /// SmartTWAP3策略描述
        /// </summary>
        public string SmartTWAP3Desc
        {
            get { return _SmartTWAP3Desc; }
            set { SetProperty(ref _SmartTWAP3Desc, value); }
        }

        /// <summary>
        /// SmartVWAP3策略描述
        /// </summary>
        public string SmartVWAP3Desc
        {
            get { return _SmartVWAP3Desc; }
            set { SetProperty(ref _SmartVWAP3Desc, value); }
        }

        /// <summary>
        /// SmartVolumeInline3策略描述
        /// </summary>
        public string SmartVolumeInline3Desc
        {
            get { return _SmartVolumeInline3Desc; }
            set { SetProperty(ref _SmartVolumeInline3Desc, value); }
        }

        /// <summary>
        /// Dynamic3策略
        /// </summary>
        public string Dynamic3Desc
        {
            get { return _Dynamic3Desc; }
            set { SetProperty(ref _Dynamic3Desc, value); }
        }

        /// <summary>
        /// 冰山3策略描述
        /// </summary>
        public string Iceberg3Desc
        {
            get { return _Iceberg3Desc; }
            set { SetProperty(ref _Iceberg3Desc, value); }
        }
        /// <summary>
        /// Siper3策略描述
        /// </summary>
        public string Sniper3Desc
        {
            get { return _Sniper3Desc; }
            set { SetProperty(ref _Sniper3Desc, value); }
        }

        /// <summary>
        /// QMOO3策略描述
        /// </summary>
        public string QMOO3Desc
        {
            get { return _QMOO3Desc; }
            set { SetProperty(ref _QMOO3Desc, value); }
        }

        /// <summary>
        /// QMOC3策略描述
        /// </summary>
        public string QMOC3Desc
        {
            get { return _QMOC3Desc; }
            set { SetProperty(ref _QMOC3Desc, value); }
        }

        /// <summary>
        /// PegT策略描述
        /// </summary>
        public string PegTDesc
        {
            get { return _PegTDesc; }
            set { SetProperty(ref _PegTDesc, value); }
        }
        /// <summary>
        /// G-Smart策略描述
        /// </summary>
        public string GSmartDesc
        {
            get { return _GSmartDesc; }
            set { SetProperty(ref _GSmartDesc, value); }
        }

        /// <summary>
        /// 下单面板锁定图片
        /// </summary>
        public ImageBrush ImgLocation
        {
            get
            {
                // Holds the brush for the order panel's lock image. The setter only notifies, so
                // the image shown changes only when a caller assigns a new brush.
                return imgLocation;
            }
            set
            {
                SetProperty(ref imgLocation, value);
            }
        }

        /// <summary>
        /// 下单面板期权锁定图片
        /// </summary>
        public ImageBrush ImgLocationOption
        {
            get
            {
                return imgLocationOption;
            }
            set
            {
                // This is the option-panel counterpart of ImgLocation, with its own field, so the
                // two lock images are set independently.
                SetProperty(ref imgLocationOption, value);
            }
        }

        /// <summary>
        /// 交易算法执行券商
        /// </summary>
        public string StrategyExecBrokerName
        {
            get
            {
                return strategyExecBrokerName;
            }
            set
            {
                // The name is stored and notified only. Choosing a broker through
                // StrategyExecBroker does not update this string in this setter.
                SetProperty(ref strategyExecBrokerName, value);
            }
        }

        /// <summary>
        /// This is the option-side counterpart of StrategyExecBrokerName. It is stored and notified
        /// only, and its setter has no link to StrategyExecOptionBroker.
        /// </summary>
        public string OptionStrategyExecBrokerName
        {
            get
            {
                return optionStrategyExecBrokerName;
            }
            set
            {
                SetProperty(ref optionStrategyExecBrokerName, value);
            }
        }

        /// <summary>
        /// 交易算法执行券商列表
        /// </summary>
        public ObservableCollection<StrategyBrokerInfoModel> StrategyExecBrokers
        {
            get
            {
                return strategyExecBrokers;
            }
            set
            {
                // Replacing the list notifies the view but does not reset StrategyExecBroker, so
                // the selected item is kept even if it is absent from the new list.
                SetProperty(ref strategyExecBrokers, value);
            }
        }

        /// <summary>
        /// 交易算法执行券商
        /// </summary>
        public StrategyBrokerInfoModel StrategyExecBroker
        {
            get
            {
                return strategyExecBroker;
            }
            set
            {
                // For a non-null broker the steps run in a fixed order. PriceType is reset from
                // OrdTypeInfo, the broker id is written to LocalConfig and announced, and only
                // then does DoAlgorithmChangeStrategy run, with false marking the non-option path.
                SetProperty(ref strategyExecBroker, value);
                if (value != null)
                {
                    // PriceType is assigned directly from OrdTypeInfo, so PriceTypes stays as it
                    // was. The list only switches when the OrdTypeInfo or StrategyOrdTypeInfo
                    // setter runs.
                    PriceType = OrdTypeInfo;
                    // LocalConfig.Strategy_Exe_Broker is only updated when a handler is attached,
                    // so with no subscriber the selection is never written into the config. The
                    // handler receives the whole LocalConfig and MenuNo.
                    if (this.OnLockParamChanged != null)
                    {
                        this.LocalConfig.Strategy_Exe_Broker = value.strategy_exec_broker;
                        this.OnLockParamChanged(this.LocalConfig, this.MenuNo);
                    }
                    DoAlgorithmChangeStrategy(value, false);
                }
                // Runs on every assignment, including null, so clearing the broker still rebuilds
                // the limit-price info.
                GeneralLimitPriceInfosInit();
            }
        }

        /// <summary>
        /// 交易算法执行券商列表
        /// </summary>
        public ObservableCollection<StrategyBrokerInfoModel> StrategyExecOptionBrokers
        {
            get
            {
                return strategyExecOptionBrokers;
            }
            set
            {
                SetProperty(ref strategyExecOptionBrokers, value);
            }
        }

        /// <summary>
        /// 交易算法执行券商
        /// </summary>
        public StrategyBrokerInfoModel StrategyExecOptionBroker
        {
            get
            {
                return strategyExecOptionBroker;
            }
            set
            {
                // This is the option counterpart of StrategyExecBroker. It writes
                // Option_Strategy_Exe_Broker and calls DoAlgorithmChangeStrategy with true, but it
                // neither resets PriceType nor calls GeneralLimitPriceInfosInit. A null value is
                // stored and nothing else happens.
                SetProperty(ref strategyExecOptionBroker, value);
                if (value != null)
                {
                    // As on the stock side, the config field is written only when
                    // OnLockParamChanged has a subscriber, and that subscriber receives the same
                    // LocalConfig and MenuNo.
                    if (this.OnLockParamChanged != null)
                    {
                        this.LocalConfig.Option_Strategy_Exe_Broker = value.strategy_exec_broker;
                        this.OnLockParamChanged(this.LocalConfig, this.MenuNo);

                    }
                    DoAlgorithmChangeStrategy(value, true);
                }
            }
        }

        /// <summary>
        /// 价格属性实体
        /// </summary>
        public OrderQtyTypeInfo PriceType
        {
            get { return priceType; }
            set
            {
                // This is a plain store. Which entry lands here is decided by the OrdTypeInfo and
                // StrategyOrdTypeInfo setters and by the StrategyExecBroker setter.
                SetProperty(ref priceType, value);
            }
        }
        /// <summary>
        /// 价格属性集合
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> PriceTypes
        {
            get { return priceTypes; }
            set
            {
                // Those setters replace this list with a new collection copied from either
                // OrdTypeInfos or StrategyOrdTypeInfos.
                SetProperty(ref priceTypes, value);
            }
        }
        /// <summary>
        /// 价格委托类型
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> OrdTypeInfos
        {
            get { return _OrdTypeInfos; }
            set { SetProperty(ref _OrdTypeInfos, value); }
        }
        /// <summary>
        /// 价格属性
        /// </summary>
        public OrderQtyTypeInfo OrdTypeInfo
        {
            get { return _OrdTypeInfo; }
            set
            {
                // When IsLimitPrice or _isCommandLimit is set, the caller's choice is discarded
                // and the first OrdTypeInfos entry with Qty_type 2 is used. For example, picking a
                // Qty_type 1 entry while IsLimitPrice is true stores the Qty_type 2 entry, and if
                // no such entry exists the stored value becomes null.
                if (this.IsLimitPrice || this._isCommandLimit)
                {
                    value = this.OrdTypeInfos.Where(p => p.Qty_type == 2).FirstOrDefault();
                }
                // v holds the SetProperty result, which is true only when the stored reference
                // changed, and it is what OnPriceTypeChanged receives at the end.
                var v = SetProperty(ref _OrdTypeInfo, value);

                // With no broker selected, PriceType and PriceTypes are left untouched and only
                // the notification below fires.
                if (this.StrategyExecBroker != null)
                {
                    // A broker whose strategy_co_name differs from this literal uses the regular
                    // order-type list, while the matching broker uses StrategyOrdTypeInfo and
                    // StrategyOrdTypeInfos. The StrategyOrdTypeInfo setter applies the same split,
                    // so after either setter runs, PriceType and PriceTypes match the broker.
                    if (this.StrategyExecBroker.strategy_co_name != "恒投PB算法")
                    {
                        PriceType = value;
                        // The new collection copies the current items, so later additions to
                        // OrdTypeInfos do not appear in PriceTypes until this setter runs again.
                        PriceTypes = new ObservableCollection<OrderQtyTypeInfo>(OrdTypeInfos);
                    }
                    else
                    {
                        PriceType = this.StrategyOrdTypeInfo;
                        PriceTypes = new ObservableCollection<OrderQtyTypeInfo>(StrategyOrdTypeInfos);
                    }
                }
                // Raised whether or not the value changed, so subscribers get false when the same
                // entry is set again.
                if (OnPriceTypeChanged != null)
                    OnPriceTypeChanged(v);
            }
        }
        /// <summary>
        /// 策略单类型集合
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> StrategyOrdTypeInfos
        {
            get { return strategyOrdTypeInfos; }
            set { SetProperty(ref strategyOrdTypeInfos, value); }
        }
        /// <summary>
        /// 策略单类型
        /// </summary>
        public OrderQtyTypeInfo StrategyOrdTypeInfo
        {
            get { return strategyOrdTypeInfo; }
            set
            {
                // v records whether the stored reference changed and is forwarded to
                // OnPriceTypeChanged below.
                var v = SetProperty(ref strategyOrdTypeInfo, value);
                if (value != null)
                {
                    // Only a non-null selection is saved, as its Qty_type in
                    // LocalConfig.StrategyOrderType. Assigning null keeps the previously saved
                    // type.
                    LocalConfig.StrategyOrderType = value.Qty_type;
                }

                if (this.StrategyExecBroker != null)
                {
                    // This is the same literal comparison as in OrdTypeInfo with the branches
                    // swapped: the matching broker shows this strategy entry and its list, and any
                    // other broker falls back to OrdTypeInfo and OrdTypeInfos.
                    if (this.StrategyExecBroker.strategy_co_name == "恒投PB算法")
                    {
                        PriceType = value;
                        PriceTypes = new ObservableCollection<OrderQtyTypeInfo>(StrategyOrdTypeInfos);
                    }
                    else
                    {
                        PriceType = OrdTypeInfo;
                        PriceTypes = new ObservableCollection<OrderQtyTypeInfo>(OrdTypeInfos);
                    }
                }
                // Fires even when no broker is selected and even when the value did not change.
                if (OnPriceTypeChanged != null)
                    OnPriceTypeChanged(v);
            }
        }

        /// <summary>
        /// 价格基准是否显示
        /// </summary>
        public bool BenchmarkVisiable
        {
            get { return _BenchmarkVisiable; }
            set { SetProperty(ref _BenchmarkVisiable, value); }
        }
        /// <summary>
        /// 价格基准列表
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> Benchmarks
        {
            get { return benchmarks; }
            set { SetProperty(ref benchmarks, value); }
        }
        /// <summary>
        /// 价格基准
        /// </summary>
        public OrderQtyTypeInfo Benchmark
        {
            get { return benchmark; }
            set
            {
                // Unlike TradingStyleInfo, this setter does not write the chosen benchmark to
                // LocalConfig.
                SetProperty(ref benchmark, value);
            }
        }

        /// <summary>
        /// 策略参与是否可见
        /// </summary>
        public bool MaxPartRateVisiable
        {
            get
            {
                return _MaxPartRateVisiable;
            }
            set
            {
                SetProperty(ref this._MaxPartRateVisiable, value);
            }
        }
        /// <summary>
        /// 策略参与度比率最大值
        /// </summary>
        public double MaxPartRate
        {
            get
            {
                return _MaxPartRate;
            }
            set
            {
                // This setter does no clamping and no comparison with MinPartRate, so any double
                // is stored as given.
                SetProperty(ref this._MaxPartRate, value);
            }
        }

        /// <summary>
        /// 策略参与是否可见
        /// </summary>
        public bool MinPartRateVisiable
        {
            get
            {
                return _MinPartRateVisiable;
            }
            set
            {
                SetProperty(ref this._MinPartRateVisiable, value);
            }
        }
        /// <summary>
        /// 策略参与度比率最小值
        /// </summary>
        public double MinPartRate
        {
            get
            {
                return _MinPartRate;
            }
            set
            {
                // There is no range check and no check against MaxPartRate, so a minimum above the
                // maximum is accepted here.
                SetProperty(ref this._MinPartRate, value);
            }
        }

        /// <summary>
        /// 交易风格
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> TradingStyleInfos
        {
            get
            {
                return tradingStyleInfos;
            }
            set
            {
                SetProperty(ref tradingStyleInfos, value);
            }
        }

        /// <summary>
        /// 交易风格
        /// </summary>
        public OrderQtyTypeInfo TradingStyleInfo
        {
            get
            {
                return tradingStyleInfo;
            }
            set
            {
                SetProperty(ref tradingStyleInfo, value);
                // After storing the style, its Qty_type is saved into
                // LocalConfig.TradingStyleInfo. A null selection is stored but leaves the saved
                // config value unchanged.
                if (this.TradingStyleInfo != null)
                {
                    this.LocalConfig.TradingStyleInfo = this.TradingStyleInfo.Qty_type;
                }
            }
        }

        /// <summary>
        /// 券商交易风格是否显示
        /// </summary>
        public bool CiticTradingStyleInfoVisiable
        {
            get
            {
                return _CiticTradingStyleInfoVisiable;
            }
            set
            {
                SetProperty(ref this._CiticTradingStyleInfoVisiable, value);
            }
        }

        /// <summary>
        /// 券商交易风格
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> CiticTradingStyleInfos
        {
            get
            {
                return citicTradingStyleInfos;
            }
            set
            {
                SetProperty(ref citicTradingStyleInfos, value);
            }
        }

        /// <summary>
        /// 券商交易风格
        /// </summary>
        public OrderQtyTypeInfo CiticTradingStyleInfo
        {
            get
            {
                return citicTradingStyleInfo;
            }
            set
            {
                SetProperty(ref citicTradingStyleInfo, value);
                // As with TradingStyleInfo, only a non-null choice writes its Qty_type into
                // LocalConfig.CiticTradingStyleInfo.
                if (this.CiticTradingStyleInfo != null)
                {
                    this.LocalConfig.CiticTradingStyleInfo = this.CiticTradingStyleInfo.Qty_type;
                }
            }
        }

        /// <summary>
        /// NoneFairTrade, OnceFairTrade and FairTrade are independent flags here. Setting one does
        /// not clear the others, so any exclusivity among them depends on how they are bound.
        /// </summary>
        public bool NoneFairTrade
        {
            get { return noneFairTrade; }
            set
            {
                SetProperty(ref noneFairTrade, value);

            }
        }

        public bool OnceFairTrade
        {
            get { return onceFairTrade; }
            set
            {
                SetProperty(ref onceFairTrade, value);
            }
        }

        public bool FairTrade
        {
            get { return fairTrade; }
            set
            {
                SetProperty(ref fairTrade, value);

            }
        }

        /// <summary>
        /// 最小参与度
        /// </summary>
        public double MinParticipationRate
        {
            get { return minParticipationRate; }
            set
            {
                // Stored without validation against ParticipationRate_Maximum or MinPartRate.
                SetProperty(ref minParticipationRate, value);
            }
        }

        /// <summary>
        /// This value has its own field, separate from MinParticipationRate, and the two are not
        /// kept in sync by either setter.
        /// </summary>
        public double MinParticipationStockRate
        {
            get { return minParticipationStockRate; }
            set { SetProperty(ref minParticipationStockRate, value); }
        }

        /// <summary>
        /// 最大参与度
        /// </summary>
        public double ParticipationRate_Maximum
        {
            get
            {
                return _ParticipationRate_Maximum;
            }
            set
            {
                // Not tied to MaxPartRate: the two maximum values live in different fields, and
                // neither setter updates the other.
                SetProperty(ref this._ParticipationRate_Maximum, value);
            }
        }
    }
}
