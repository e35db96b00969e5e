/*
 * Handles a change of strategy-execution broker in StrategyParamModel. It refreshes the broker
 * logo brushes, stores the broker name on the stock or option side and decides whether option
 * strategies are open. It then trims the algorithm choices on offer. For the trimming it picks one
 * broker record, selectbroker, and for every algorithm whose visibility flag is already on it
 * looks up the matching AlgorithmTypeInfo entry for that broker: a match copies its name and
 * description into the view-model, and no match hides the algorithm. SetStrategyType runs before
 * the visibility checks, while the locked strategy type, the default time and the
 * OnStrategyExecBrokerChanged handlers run only after every flag and name is settled; all state
 * passes through the partial class's properties rather than return values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using System.Windows.Threading;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom.Event;

using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.GridViewPlugin;

namespace TradeBase
{
    public partial class StrategyParamModel : LDViewModelBase
    {
        #region 算法-策略切换
        /// <summary>
        /// 切换策略(处理存在算法存在相同名称的情况)
        /// </summary>
        private void DoAlgorithmChangeStrategy(StrategyBrokerInfoModel broker, bool isOptionStrategy)
        {
            // The broker argument is the newly chosen broker, and isOptionStrategy says whether it
            // was picked on the option side. The logo brushes are built inside the
            // Dispatcher.Invoke callback, so these WPF objects are created through the
            // view-model's dispatcher, while everything after the callback runs on the calling
            // thread.
            Dispatcher.Invoke(() =>
            {

                // Both brushes are replaced on every call, so a broker with no logo path ends up
                // with an empty brush instead of keeping the previous broker's image.
                ImgLocation = new ImageBrush();
                ImgLocationOption = new ImageBrush();
                // The stock-side logo is read from the StrategyExecBroker property, not from the
                // broker argument; a null broker or a blank path leaves ImageSource unset.
                if (StrategyExecBroker != null && !String.IsNullOrWhiteSpace(StrategyExecBroker.logo_path))
                {
                    // logo_path must be a relative URI string, because the Uri constructor with
                    // UriKind.Relative throws on an absolute one.
                    ImgLocation.ImageSource = new BitmapImage(new Uri(StrategyExecBroker.logo_path, UriKind.Relative));
                }
                // The option-side logo is handled the same way from StrategyExecOptionBroker, but
                // it is checked with IsNullOrEmpty rather than IsNullOrWhiteSpace.
                if (StrategyExecOptionBroker != null && !String.IsNullOrEmpty(StrategyExecOptionBroker.logo_path))
                {
                    ImgLocationOption.ImageSource = new BitmapImage(new Uri(StrategyExecOptionBroker.logo_path, UriKind.Relative));
                }
            }, "DoAlgorithmChangeStrategy");

            // The option path only stores the option broker name, and IsOpenOptionStrategy keeps
            // whatever value it had before this call.
            if (isOptionStrategy == true)
            {
                OptionStrategyExecBrokerName = broker.strategy_co_name;
            }
            else
            {
                // The stock path stores the name and then recomputes IsOpenOptionStrategy from
                // scratch, so switching to another stock broker can close option strategies again.
                StrategyExecBrokerName = broker.strategy_co_name;
                
                // The is_open_option_strategy setting under QuanShangCanShu defaults to false when
                // absent, and in that case option strategies stay closed for every broker.
                if (WELVAVEX.Client.DataCenter.ConfigCenter.Instance.GetConfigBool(ConfigType.QuanShangCanShu, "is_open_option_strategy", false))
                {

                    // With the setting on, only the execution-broker codes quanshang01 and
                    // quanshang02 on StrategyExecBroker open option strategies. The == comparison
                    // is exact, so any other code, including an empty one, closes them.
                    if (StrategyExecBroker.strategy_exec_broker == "quanshang01" || StrategyExecBroker.strategy_exec_broker == "quanshang02")
                    {
                        IsOpenOptionStrategy = true;
                    }
                    else
                    {
                        IsOpenOptionStrategy = false;
                    }
                }
                else
                {
                    IsOpenOptionStrategy = false;
                }
            }
            // SetStrategyType runs after the broker name and IsOpenOptionStrategy are set and
            // before the visibility flags below are read, so whatever it changes is already in
            // place for those checks.
            SetStrategyType();

            // selectbroker is the broker whose algorithm list decides what stays visible. It
            // starts as the argument and may be replaced by either of the two checks that follow.
            StrategyBrokerInfoModel selectbroker;
            selectbroker = broker;
            // Example: on the stock path with IsOpenOptionStrategy true, StrategyExecBroker code
            // quanshang01 and a non-empty option broker code, selectbroker becomes
            // StrategyExecOptionBroker. The stock side then offers the algorithms the option
            // broker has entries for. On the option path the argument is kept at this step.
            if (StrategyExecOptionBroker != null && IsOpenOptionStrategy)
            {
                if (StrategyExecBroker.strategy_exec_broker == "quanshang01" || StrategyExecBroker.strategy_exec_broker == "quanshang02")
                {
                    if (!isOptionStrategy && StrategyExecOptionBroker.strategy_exec_broker != "")
                    {
                        selectbroker = StrategyExecOptionBroker;
                    }
                }
            }

            // When there is no option broker or its code is empty, StrategyExecBroker replaces
            // whatever was chosen, on both paths. For example, with isOptionStrategy true and an
            // option broker whose code is empty, the lookup still uses the stock broker's entries.
            if (StrategyExecOptionBroker == null || StrategyExecOptionBroker.strategy_exec_broker == "")
            {
                selectbroker = StrategyExecBroker;
            }

            // Every block below follows one rule. An algorithm is checked only if its flag is
            // already true, and it stays visible only if AlgorithmTypeInfo has an entry with the
            // same strategy_exec_broker as selectbroker and the exact algorithm_type string. This
            // method only clears these flags and never sets one, so it cannot bring back a hidden
            // algorithm.
            if (TWAPVisiable)
            {
                // FirstOrDefault takes the first match, so with duplicate entries the earliest one
                // supplies the name and description. A null selectbroker makes the predicate false
                // for every entry, which hides the algorithm.
                var model = AlgorithmTypeInfo.Where(p => selectbroker != null && p.strategy_exec_broker == selectbroker.strategy_exec_broker && p.algorithm_type == "TWAP").FirstOrDefault();
                if (model ==null)
                {
                    TWAPVisiable = false;
                }
                else
                {
                    // The display name and description come from the selected broker's own entry,
                    // so two brokers can label the same algorithm type differently.
                    TWAPName = model.algorithm_name;
                    TWAPDesc = model.algorithm_desc;
                }
            }

            if (VWAPVisiable)
            {
                // The string == used on algorithm_type is ordinal and case-sensitive, so only an
                // entry typed exactly VWAP keeps this algorithm.
                var model = AlgorithmTypeInfo.Where(p => selectbroker != null && p.strategy_exec_broker == selectbroker.strategy_exec_broker && p.algorithm_type == "VWAP").FirstOrDefault();
                if (model == null )
                {
                    VWAPVisiable = false;
                }
                else
                {
                    VWAPName = model.algorithm_name;
                    VWAPDesc = model.algorithm_desc;
                }
            }

            if (PxInlineVisiable)
            {
                // From here most lookups use query syntax, which is equivalent to the Where and
                // FirstOrDefault chain above: same filter, same first-match result.
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "PxInline") select p).FirstOrDefault();
                if (model == null )
                {
                    PxInlineVisiable = false;
                }
                else
                {
                    PxInlineName = model.algorithm_name;
                    PxInlineDesc = model.algorithm_desc;
                }
            }

            if (SniperVisiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "Sniper") select p).FirstOrDefault();
                if (model == null )
                {
                    SniperVisiable = false;
                }
                else
                {
                    SniperName = model.algorithm_name;
                    SniperDesc = model.algorithm_desc;
                }
            }


            if (PercentVisiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "Percent") select p).FirstOrDefault();
                if (model == null)
                {
                    PercentVisiable = false;
                }
                else
                {
                    PercentName = model.algorithm_name;
                    PercentDesc = model.algorithm_desc;
                }
            }


            if (DMAVisiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "DMA") select p).FirstOrDefault();
                if (model == null)
                {
                    DMAVisiable = false;
                }
                else
                {
                    DMAName = model.algorithm_name;
                    DMADesc = model.algorithm_desc;
                }
            }


            if (VWAPPlusVisiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "VWAPPlus") select p).FirstOrDefault();
                // VWAPPlus has an extra gate on strategy_co_no: 1001 also needs TYPE_VWAPPlus to
                // be valid, 1002 needs TYPE_VWAPPlus2, and any other number needs only the
                // matching entry. Example: an entry exists and strategy_co_no is 1002, but
                // TYPE_VWAPPlus2 is not valid, so VWAPPlusVisiable turns false. A missing entry
                // short-circuits before selectbroker is read.
                if (model == null || (selectbroker.strategy_co_no == 1001 && !SystemFunctionCenter.Instance.StrategyTypeIsVaild(StrategyTypeEnum.TYPE_VWAPPlus)) || (selectbroker.strategy_co_no == 1002 && !SystemFunctionCenter.Instance.StrategyTypeIsVaild(StrategyTypeEnum.TYPE_VWAPPlus2)))
                {
                    VWAPPlusVisiable = false;
                }
                else
                {
                    VWAPPlusName = model.algorithm_name;
                    VWAPPlusDesc = model.algorithm_desc;
                }
            }

            if (STRICTTWAPVisiable)
            {            
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "STRICTTWAP") select p).FirstOrDefault();
                if (model == null)
                {
                    STRICTTWAPVisiable = false;
                }
                else
                {
                    STRICTTWAPName = model.algorithm_name;
                    STRICTTWAPDesc = model.algorithm_desc;
                }
            }

            if (PovVisiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "POV") select p).FirstOrDefault();
                if (model == null)
                {
                    PovVisiable = false;
                }
                else
                {
                    PovName = model.algorithm_name;
                    PovDesc = model.algorithm_desc;
                }
            }

            if (PEGGINGVisiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "PEGGING") select p).FirstOrDefault();
                if (model == null)
                {
                    PEGGINGVisiable = false;
                }
                else
                {
                    PEGGINGName = model.algorithm_name;
                    PEGGINGDesc = model.algorithm_desc;
                }
            }

            if (vwapplusVisiable)
            {
                // vwapplus matches the literal type vwap+, a key separate from VWAPPlus above,
                // with its own flag, name and description.
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "vwap+") select p).FirstOrDefault();
                if (model == null)
                {
                    vwapplusVisiable = false;
                }
                else
                {
                    vwapplusName = model.algorithm_name;
                    vwapplusDesc = model.algorithm_desc;
                }
            }
            if (IcebergVisiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "Iceberg") select p).FirstOrDefault();
                if (model == null)
                {
                    IcebergVisiable = false;
                }
                else
                {
                    IcebergName = model.algorithm_name;
                    IcebergDesc = model.algorithm_desc;
                }
            }

            if (TWAP3Visiable)
            {
                // Algorithms ending in 3 are keyed by their own type strings, so a broker can
                // offer TWAP3 without TWAP, or the reverse. Each is kept or hidden on its own.
                var model = AlgorithmTypeInfo.Where(p => selectbroker != null && p.strategy_exec_broker == selectbroker.strategy_exec_broker && p.algorithm_type == "TWAP3").FirstOrDefault();
                if (model == null)
                {
                    TWAP3Visiable = false;
                }
                else
                {
                    TWAP3Name = model.algorithm_name;
                    TWAP3Desc = model.algorithm_desc;
                }
            }

            if (VWAP3Visiable)
            {
                var model = AlgorithmTypeInfo.Where(p => selectbroker != null && p.strategy_exec_broker == selectbroker.strategy_exec_broker && p.algorithm_type == "VWAP3").FirstOrDefault();
                if (model == null)
                {
                    VWAP3Visiable = false;
                }
                else
                {
                    VWAP3Name = model.algorithm_name;
                    VWAP3Desc = model.algorithm_desc;
                }
            }

            if (AutoTradeVisiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "AutoTrade") select p).FirstOrDefault();
                if (model == null)
                {
                    AutoTradeVisiable = false;
                }
                else
                {
                    AutoTradeName = model.algorithm_name;
                    AutoTradeDesc = model.algorithm_desc;
                }
            }

            #region 20150324
            // TWAPPlus matches TWAPPLUS in upper case, while TWAPPlus3 below matches a mixed-case
            // string. Because the comparison is exact, AlgorithmTypeInfo entries must use these
            // spellings.
            if (TWAPPlusVisiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "TWAPPLUS") select p).FirstOrDefault();
                if (model == null)
                {
                    TWAPPlusVisiable = false;
                }
                else
                {
                    TWAPPlusName = model.algorithm_name;
                    TWAPPlusDesc = model.algorithm_desc;
                }
            }

            if (TWAPPlus3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "TWAPPlus3") select p).FirstOrDefault();
                if (model == null)
                {
                    TWAPPlus3Visiable = false;
                }
                else
                {
                    TWAPPlus3Name = model.algorithm_name;
                    TWAPPlus3Desc = model.algorithm_desc;
                }
            }

            if (VWAPPlus3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "VWAPPlus3") select p).FirstOrDefault();
                if (model == null)
                {
                    VWAPPlus3Visiable = false;
                }
                else
                {
                    VWAPPlus3Name = model.algorithm_name;
                    VWAPPlus3Desc = model.algorithm_desc;
                }
            }

            // VolumeInline3 and SmartVolumeInline3 are distinct keys; the Smart prefix is part of
            // the type string, just as for SmartTWAP3 and SmartVWAP3.
            if (VolumeInline3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "VolumeInline3") select p).FirstOrDefault();
                if (model == null)
                {
                    VolumeInline3Visiable = false;
                }
                else
                {
                    VolumeInline3Name = model.algorithm_name;
                    VolumeInline3Desc = model.algorithm_desc;
                }
            }

            if (Scaling3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "Scaling3") select p).FirstOrDefault();
                if (model == null)
                {
                    Scaling3Visiable = false;
                }
                else
                {
                    Scaling3Name = model.algorithm_name;
                    Scaling3Desc = model.algorithm_desc;
                }
            }

            if (SmartTWAP3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "SmartTWAP3") select p).FirstOrDefault();
                if (model == null)
                {
                    SmartTWAP3Visiable = false;
                }
                else
                {
                    SmartTWAP3Name = model.algorithm_name;
                    SmartTWAP3Desc = model.algorithm_desc;
                }
            }

            if (SmartVWAP3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "SmartVWAP3") select p).FirstOrDefault();
                if (model == null)
                {
                    SmartVWAP3Visiable = false;
                }
                else
                {
                    SmartVWAP3Name = model.algorithm_name;
                    SmartVWAP3Desc = model.algorithm_desc;
                }
            }

            if (SmartVolumeInline3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "SmartVolumeInline3") select p).FirstOrDefault();
                if (model == null)
                {
                    SmartVolumeInline3Visiable = false;
                }
                else
                {
                    SmartVolumeInline3Name = model.algorithm_name;
                    SmartVolumeInline3Desc = model.algorithm_desc;
                }
            }

            if (Dynamic3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "Dynamic3") select p).FirstOrDefault();
                if (model == null)
                {
                    Dynamic3Visiable = false;
                }
                else
                {
                    Dynamic3Name = model.algorithm_name;
                    Dynamic3Desc = model.algorithm_desc;
                }
            }

            if (Iceberg3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "Iceberg3") select p).FirstOrDefault();
                if (model == null)
                {
                    Iceberg3Visiable = false;
                }
                else
                {
                    Iceberg3Name = model.algorithm_name;
                    Iceberg3Desc = model.algorithm_desc;
                }
            }

            if (Sniper3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "Sniper3") select p).FirstOrDefault();
                if (model == null)
                {
                    Sniper3Visiable = false;
                }
                else
                {
                    Sniper3Name = model.algorithm_name;
                    Sniper3Desc = model.algorithm_desc;
                }
            }

            // QMOO3 and QMOC3 differ by one letter and are matched separately, so each needs its
            // own entry for the selected broker.
            if (QMOO3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "QMOO3") select p).FirstOrDefault();
                if (model == null)
                {
                    QMOO3Visiable = false;
                }
                else
                {
                    QMOO3Name = model.algorithm_name;
                    QMOO3Desc = model.algorithm_desc;
                }
            }

            if (QMOC3Visiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "QMOC3") select p).FirstOrDefault();
                if (model == null)
                {
                    QMOC3Visiable = false;
                }
                else
                {
                    QMOC3Name = model.algorithm_name;
                    QMOC3Desc = model.algorithm_desc;
                }
            }

            if (PegTVisiable)
            {
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "PegT") select p).FirstOrDefault();
                if (model == null)
                {
                    PegTVisiable = false;
                }
                else
                {
                    PegTName = model.algorithm_name;
                    PegTDesc = model.algorithm_desc;
                }
            }

            if (GSmartVisiable)
            {
                // The G-Smart type string contains a hyphen that the GSmart property names leave
                // out.
                var model = (from p in AlgorithmTypeInfo where selectbroker != null && (p.strategy_exec_broker == selectbroker.strategy_exec_broker) && (p.algorithm_type == "G-Smart") select p).FirstOrDefault();
                if (model == null)
                {
                    GSmartVisiable = false;
                }
                else
                {
                    GSmartName = model.algorithm_name;
                    GSmartDesc = model.algorithm_desc;
                }
            }

            #endregion

            // The locked strategy type is read using StrategyExecBrokerName as the key. The option
            // path does not update that name, so there it looks up the stock broker's entry. The
            // value goes to SelectStrategyType only after the visibility flags are final.
            var tempType = JSONHelper.ReadValueFromJSON(StrategyExecBrokerName, LocalConfig.LockedStrategyType);
            SelectStrategyType(tempType);

            // Default times are recomputed for SelectedContractCode once the broker names and the
            // selected strategy type are in place.
            SetStrategyDefaultTime(SelectedContractCode);
            // Subscribers are raised last, so they see the final names and flags. They receive
            // StrategyExecBroker, not the broker argument or selectbroker, even on the option
            // path. The null check skips the call when there are no subscribers.
            if (OnStrategyExecBrokerChanged != null)
            {
                OnStrategyExecBrokerChanged(StrategyExecBroker);
            }

        }

        

        
        #endregion
    }
}
