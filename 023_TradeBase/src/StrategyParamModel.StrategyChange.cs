/*
 * Reconfigures the strategy order panel when a strategy is chosen. It first picks the executing
 * broker, switching to the option broker in one narrow case. It then looks up the algorithm entry
 * for that broker and strategy, and parses that entry's semicolon-separated parameter string to
 * switch each input field's visibility and some defaults. Next it reconciles the start/end-time
 * fields with the time-type fields. Finally it sets the participation rate, taking a per-strategy
 * stored value first and a computed default otherwise. All results land in properties of this
 * partial view model, so the order of assignments decides the final state.
 */
using System;
using System.Linq;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using System.Data;
using LDsdkDefineEx;
// ReSharper disable CheckNamespace

namespace TradeBase
{
    /// <summary>
    /// 策略下单
    /// </summary>
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// 改变策略
        /// </summary>
        /// <param name="policyName"></param>
        public void DoStrategyChange(string policyName)
        {
            // The name is kept in _policyName because the default participation rate at the end is
            // computed from this field rather than from the parameter. Trading styles are reloaded
            // before any broker check, so they refresh even when no broker is set and nothing else
            // in this method runs.
            _policyName = policyName;
            TradingStyleInfosInitEx(policyName);
            // The equity execution broker is the default choice. The block below replaces it only
            // when an option broker exists, option strategies are enabled, and the equity broker
            // code is one of the two listed values.
            StrategyBrokerInfoModel selectbroker = StrategyExecBroker;
            //"quanshang01","quanshang02" <=> STRA001, STRA002 是可以下期权策略的
            if (StrategyExecBroker != null && StrategyExecOptionBroker != null && IsOpenOptionStrategy)
            {
                if (StrategyExecBroker.strategy_exec_broker == "quanshang01" || StrategyExecBroker.strategy_exec_broker == "quanshang02")
                {
                    // Only an option broker whose code is exactly the empty string is skipped. In
                    // that case the equity broker stays selected even though option strategies are
                    // on.
                    if (StrategyExecOptionBroker.strategy_exec_broker != "")
                    {
                        selectbroker = StrategyExecOptionBroker;
                    }
                }
            }
            

            // With no broker there is nothing to look up. The whole rest of the method is skipped,
            // including the participation-rate assignment at the end, so every field keeps its
            // previous state.
            if (selectbroker != null)
            {
                

                // The lookup matches on both the broker code and algorithm_type equal to the
                // strategy name. With duplicates the first match wins. With no match, config is
                // null: field parsing is skipped, but the participation rate below is still set.
                var config = AlgorithmTypeInfo.Where(p => p.strategy_exec_broker == selectbroker.strategy_exec_broker
                                                          && p.algorithm_type == policyName).FirstOrDefault();
                // This flag depends only on the broker's company number. It is read only by the
                // "02" entry, where it forces the time-type field to show whatever that entry's
                // own flag says.
                bool isQs = selectbroker.strategy_co_no == 1002;    //开启时间结束时间为输入型，现需求为输出性

                if (config != null)
                {

                    // Editing is allowed by default. Only a "45" entry can turn it off, through
                    // the FailDelegation setting, so a strategy without a "45" entry always leaves
                    // it editable.
                    AppendOrderPriceIsEdit = true;

                    // The string holds entries such as "011;023;161". The first two characters of
                    // each entry are a field code and the third is its flag. In that example, code
                    // 01 gets flag 1, code 02 gets flag 3, and code 16 gets flag 1.
                    string paramList = config.display_param_str;
                    // Because of the lookup condition, AlgorithmType always ends up equal to
                    // policyName here. AlgorithmPolicy comes from the matched entry.
                    AlgorithmPolicy = config.algorithm_policy;
                    AlgorithmType = config.algorithm_type;
                    // Only this strategy name gets a fixed end time of 09:25:00. It is set before
                    // parsing, and nothing in this method overwrites it afterwards.
                    if (policyName == "QMOO3")
                    {
                        EndTimeSpanEx = new TimeSpan(9, 25, 0);
                    }

                    // These four values are reset before parsing, so they stay hidden or zero
                    // unless an entry turns them on. The other visibility flags in this method
                    // change only when their own code appears in the list.
                    AppendOrderPriceVisiable = false;
                    DelegationQtyType = 0;
                    AdvancedSettingsVisiable = false;// 高级参数
                    ModifyIntervalVisiable = false;// 改单间隔

                    char[] c = new char[] { ';' };
                    // Splitting "011;;023;" gives "011", "", "023" and "". The empty pieces from
                    // doubled or trailing semicolons are dropped by the check inside the loop.
                    String[] str = paramList.Split(c);

                    foreach (string s in str)
                    {
                        if (string.IsNullOrEmpty(s))
                            continue;
                        // Each non-empty entry must have at least three characters, otherwise
                        // Substring throws ArgumentOutOfRangeException. Codes with no case below,
                        // such as "08" or "44", are ignored. Entries run in list order, so a later
                        // entry for the same code overwrites an earlier one: "011;012" ends with
                        // the order type hidden.
                        switch (s.Substring(0, 2))
                        {
                            // Order-type field, with three behaviours. Flag 1 shows a
                            // strategy-specific or a normal order type, depending on the broker
                            // company. Flag 2 hides both kinds. Any other flag shows the normal
                            // type locked to quantity type 2.
                            case "01":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        // The company name must match this literal exactly. In
                                        // that case the strategy order-type list is shown and
                                        // filled. OrdTypeVisiable is left untouched on this path,
                                        // so it keeps its earlier value.
                                        if (selectbroker != null && selectbroker.strategy_co_name == "恒投PB算法")
                                        {
                                            StrategyOrdTypeVisiable = true;
                                            StrategyOrderTypeInit();
                                        }
                                        else
                                        {
                                            // For every other company, the normal order-type
                                            // selector is shown. Whether the user may change it
                                            // depends on the local lock setting.
                                            OrdTypeVisiable = true;
                                            // When unlocked, the selector is only enabled and its
                                            // current value is kept. When locked, it is preset to
                                            // the locally configured order type and disabled. If
                                            // no entry has that Qty_type, FirstOrDefault leaves
                                            // OrdTypeInfo null.
                                            if (!LocalConfig.IsLockOrdType)
                                                this.OrdTypeInfoIsEnabled = true;
                                            else
                                            {
                                                this.OrdTypeInfo = OrdTypeInfos.FirstOrDefault(p => p.Qty_type == LocalConfig.OrderType);
                                                this.OrdTypeInfoIsEnabled = false;

                                            }
                                        }
                                        break;
                                    // Flag 2 hides both the normal and the strategy order-type
                                    // selectors.
                                    case "2":
                                        OrdTypeVisiable = false;
                                        StrategyOrdTypeVisiable = false;
                                        break;
                                    // Any flag other than "1" or "2" (for example "010" or "013")
                                    // lands here. The selector is visible but fixed to the entry
                                    // with Qty_type 2; if none exists, OrdTypeInfo becomes null.
                                    default:
                                        OrdTypeVisiable = true;
                                        this.OrdTypeInfo = OrdTypeInfos.FirstOrDefault(o => o.Qty_type == 2);
                                        this.OrdTypeInfoIsEnabled = false;
                                        break;
                                }
                                break;
                            // Time-type field. Flag 1, or any flag when the broker company number
                            // is 1002, shows it. Flag 2 hides both the time type and IsShowBANDE.
                            // Any other flag hides the time type but shows IsShowBANDE. The
                            // post-loop block can still change IsShowBANDE.
                            case "02":
                                if (s.Substring(2, 1) == "1" || isQs)
                                {
                                    // The current time-type selection is re-applied while the
                                    // entry is parsed. It is applied again after the loop if the
                                    // field is still visible and no start/end time is shown, so it
                                    // can run twice per call. A null selection is skipped.
                                    if (TimeTypeInfo != null) TimeTypeChange(TimeTypeInfo);
                                    this.TimeTypeVisiable = true;    //时间类型
                                }
                                else if (s.Substring(2, 1) == "2")
                                {
                                    TimeTypeVisiable = false;
                                    IsShowBANDE = false;
                                }
                                else
                                {
                                    this.TimeTypeVisiable = false;
                                    IsShowBANDE = true;
                                }
                                break;
                            // From here on, most codes follow the same rule. A third character of
                            // "1" shows the field and anything else hides it. Only the codes that
                            // also call an init method or touch other settings get extra notes.
                            case "03":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.TradingStyleInfoVisiable = true;   //交易风格
                                        break;
                                    default:
                                        this.TradingStyleInfoVisiable = false;
                                        break;
                                }
                                break;
                            // Participation-rate field. It is filled only when shown.
                            case "04":  //参与率
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.ParticipationRateVisiable = true;
                                        // The ParticipationRate value itself is assigned at the
                                        // end of this method, from the stored per-strategy value
                                        // or the default, so that assignment comes after this
                                        // init.
                                        this.ParticipationRateInit();
                                        break;
                                    default:
                                        this.ParticipationRateVisiable = false;
                                        break;
                                }
                                break;
                            case "05":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.RelativeLimitPriceInfoVisiable = true; //相对限价
                                        break;
                                    default:
                                        this.RelativeLimitPriceInfoVisiable = false;
                                        break;
                                }
                                break;
                            case "06":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.ChangeTypeVisiable = true;
                                        break;
                                    default:
                                        this.ChangeTypeVisiable = false;
                                        break;
                                }
                                break;
                            case "07":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.ChangeTypeInfoVolumeVisiable = true;
                                        break;
                                    default:
                                        this.ChangeTypeInfoVolumeVisiable = false;
                                        break;
                                }
                                break;
                            // Code 16 follows the common show/hide rule.
                            case "16":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.RaisingLimitVisiable = true;//可撤买量抬价
                                        break;
                                    default:
                                        this.RaisingLimitVisiable = false;
                                        break;
                                }
                                break;
                            case "17":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.TargetDisplayQtyVisiable = true;//目标显示数量
                                        break;
                                    default:
                                        this.TargetDisplayQtyVisiable = false;
                                        break;
                                }
                                break;
                            // Case order inside a switch does not matter for matching, so 13
                            // placed after 17, and 46 after 47, behaves the same as numeric order.
                            case "13":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.SingleQtyVisiable = true;
                                        // The single-quantity choices are loaded only when the
                                        // field becomes visible. A hidden field keeps whatever
                                        // list it had.
                                        SingleQtyInfosInit();
                                        break;
                                    default:
                                        this.SingleQtyVisiable = false;
                                        break;
                                }
                                break;
                            case "18":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.CancleIntervalVisiable = true;
                                        break;
                                    default:
                                        this.CancleIntervalVisiable = false;
                                        break;
                                }
                                break;
                            case "15":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.OrderIntervalVisiable = true;
                                        break;
                                    default:
                                        this.OrderIntervalVisiable = false;
                                        break;
                                }
                                break;
                            case "19":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.LimitPriceVisiable = true;
                                        break;
                                    default:
                                        this.LimitPriceVisiable = false;
                                        break;
                                }
                                break;
                            // The start-time flag set here, together with the end-time flag from
                            // code 21, decides the first branch of the reconciliation after the
                            // loop.
                            case "20":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.IsShowStartTime = true;
                                        break;
                                    default:
                                        this.IsShowStartTime = false;
                                        break;
                                }
                                break;
                            // Code 21 controls the end-time field. Any flag other than "1" hides
                            // it.
                            case "21":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.IsShowEndTime = true;
                                        break;
                                    default:
                                        this.IsShowEndTime = false;
                                        break;
                                }
                                break;
                            case "22":
                                switch (s.Substring(2, 1))//参考交易
                                {
                                    case "1":
                                        this.BenchmarkVisiable = true;
                                        break;
                                    default:
                                        this.BenchmarkVisiable = false;
                                        break;
                                }
                                break;
                            case "23":
                                switch (s.Substring(2, 1)) //最大参与率
                                {
                                    case "1":
                                        this.MaxPartRateVisiable = true;
                                        break;
                                    default:
                                        this.MaxPartRateVisiable = false;
                                        break;
                                }
                                break;
                            case "24":
                                switch (s.Substring(2, 1)) //最小参与率
                                {
                                    case "1":
                                        this.MinPartRateVisiable = true;
                                        break;
                                    default:
                                        this.MinPartRateVisiable = false;
                                        break;
                                }
                                break;
                            case "25":
                                switch (s.Substring(2, 1)) //交易风格
                                {
                                    case "1":
                                        this.TorrorenTradingStyleInfoVisiable = true;
                                        break;
                                    default:
                                        this.TorrorenTradingStyleInfoVisiable = false;
                                        break;
                                }
                                break;
                            case "26":
                                switch (s.Substring(2, 1)) //每笔委托规模
                                {
                                    case "1":
                                        this.MinSizeVisiable = true;
                                        break;
                                    default:
                                        this.MinSizeVisiable = false;
                                        break;
                                }
                                break;
                            case "27":
                                switch (s.Substring(2, 1)) //委托簿档数
                                {
                                    case "1":
                                        this.DepthLevelVisiable = true;
                                        break;
                                    default:
                                        this.DepthLevelVisiable = false;
                                        break;
                                }
                                break;
                            case "28":
                                switch (s.Substring(2, 1)) //置信区间
                                {
                                    case "1":
                                        this.ConfidenceVisiable = true;
                                        break;
                                    default:
                                        this.ConfidenceVisiable = false;
                                        break;
                                }
                                break;
                            case "29":
                                switch (s.Substring(2, 1)) //自动取消时限
                                {
                                    case "1":
                                        this.AutoCancelSecVisiable = true;
                                        break;
                                    default:
                                        this.AutoCancelSecVisiable = false;
                                        break;
                                }
                                break;
                            case "30":
                                switch (s.Substring(2, 1)) //每分钟最大委托笔数
                                {
                                    case "1":
                                        this.MaxOrderCntIn1MinuteVisiable = true;
                                        break;
                                    default:
                                        this.MaxOrderCntIn1MinuteVisiable = false;
                                        break;
                                }
                                break;
                            case "31":
                                switch (s.Substring(2, 1)) //价格阈值
                                {
                                    case "1":
                                        this.PriceThresholdsVisiable = true;
                                        break;
                                    default:
                                        this.PriceThresholdsVisiable = false;
                                        break;
                                }
                                break;
                            case "32":
                                switch (s.Substring(2, 1)) //参与率阈值
                                {
                                    case "1":
                                        this.ParticipateRateThresholdsVisiable = true;
                                        break;
                                    default:
                                        this.ParticipateRateThresholdsVisiable = false;
                                        break;
                                }
                                break;
                            case "33":
                                switch (s.Substring(2, 1)) //开盘集合竞价(%)
                                {
                                    case "1":
                                        this.OpenCallPctVisiable = true;
                                        break;
                                    default:
                                        this.OpenCallPctVisiable = false;
                                        break;
                                }
                                break;
                            case "34":
                                switch (s.Substring(2, 1)) //收盘集合竞价(%)
                                {
                                    case "1":
                                        this.CloseCallPctVisiable = true;
                                        break;
                                    default:
                                        this.CloseCallPctVisiable = false;
                                        break;
                                }
                                break;
                            case "35":
                                switch (s.Substring(2, 1)) //开盘参与率
                                {
                                    case "1":
                                        this.MooPartRateVisiable = true;
                                        break;
                                    default:
                                        this.MooPartRateVisiable = false;
                                        break;
                                }
                                break;
                            case "36":
                                switch (s.Substring(2, 1)) //盘中参与率
                                {
                                    case "1":
                                        this.PostPartRateVisiable = true;
                                        break;
                                    default:
                                        this.PostPartRateVisiable = false;
                                        break;
                                }
                                break;
                            case "37":
                                switch (s.Substring(2, 1)) //收盘参与率
                                {
                                    case "1":
                                        this.MocPartRateVisiable = true;
                                        break;
                                    default:
                                        this.MocPartRateVisiable = false;
                                        break;
                                }
                                break;
                            case "38":
                                switch (s.Substring(2, 1)) //盘前参与率
                                {
                                    case "1":
                                        this.PrePartRateVisiable = true;
                                        break;
                                    default:
                                        this.PrePartRateVisiable = false;
                                        break;
                                }
                                break;
                            case "39":
                                switch (s.Substring(2, 1)) //对手限价委托
                                {
                                    case "1":
                                        this.PegOrderAtLimitPriceVisiable = true;
                                        break;
                                    default:
                                        this.PegOrderAtLimitPriceVisiable = false;
                                        break;
                                }
                                break;
                            case "40":
                                switch (s.Substring(2, 1)) //回收时间
                                {
                                    case "1":
                                        this.RecycleFlagVisiable = true;
                                        break;
                                    default:
                                        this.RecycleFlagVisiable = false;
                                        break;
                                }
                                break;
                            case "41":
                                switch (s.Substring(2, 1)) //开盘集合竞价时间
                                {
                                    case "1":
                                        this.OpenCallVisiable = true;
                                        break;
                                    default:
                                        this.OpenCallVisiable = false;
                                        break;
                                }
                                break;
                            case "42":
                                switch (s.Substring(2, 1)) //收盘集合竞价时间
                                {
                                    case "1":
                                        this.CloseCallVisiable = true;
                                        break;
                                    default:
                                        this.CloseCallVisiable = false;
                                        break;
                                }
                                break;
                            // AppendOrderPriceVisiable was reset to false before the loop, so only
                            // a "431" entry shows it.
                            case "43":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        this.AppendOrderPriceVisiable = true;
                                        break;
                                    default:
                                        this.AppendOrderPriceVisiable = false;
                                        break;
                                }
                                break;
                            // Both branches read the same two plugin settings. The flag here
                            // changes only whether the advanced settings are visible.
                            case "45":
                                switch (s.Substring(2, 1))
                                {
                                    // Advanced settings are shown. Delegation quantity type and
                                    // price editability are then taken from the plugin
                                    // configuration.
                                    case "1":
                                        //高级参数
                                        AdvancedSettingsVisiable = true;
                                        //有委托数量才有配置
                                        if (ConfigCenter.Instance.GetConfigBool(ConfigType.Plugin, "DelegationQty"))
                                        {
                                            //策略专用委托数量参数配置获取
                                            DelegationQtyType = ConfigCenter.Instance.GetConfigEnum<DelegationQtyEnum>(ConfigType.Plugin, "DelegationQtySelect").GetHashCode();
                                        }

                                        // Editability is the inverse of the FailDelegation
                                        // setting. When that setting is true, the append-order
                                        // price becomes read-only for this strategy.
                                        AppendOrderPriceIsEdit = !ConfigCenter.Instance.GetConfigBool(ConfigType.Plugin, "FailDelegation");

                                        break;
                                    // Any flag other than "1" hides the advanced settings but
                                    // still reads the same two settings. If the DelegationQty
                                    // setting is false, DelegationQtyType stays at the 0 set
                                    // before the loop.
                                    default:
                                        AdvancedSettingsVisiable = false;// 高级参数
                                        if (ConfigCenter.Instance.GetConfigBool(ConfigType.Plugin, "DelegationQty"))
                                        {
                                            // GetHashCode turns the enum into an int; for an
                                            // int-based enum this equals its numeric value.
                                            DelegationQtyType = ConfigCenter.Instance.GetConfigEnum<DelegationQtyEnum>(ConfigType.Plugin, "DelegationQtySelect").GetHashCode();
                                        }
                                        AppendOrderPriceIsEdit = !ConfigCenter.Instance.GetConfigBool(ConfigType.Plugin, "FailDelegation");
                                        break;
                                }
                                break;
                            // Modify-interval visibility was reset to false before the loop, so
                            // only a "471" entry shows it.
                            case "47":
                                switch (s.Substring(2, 1))
                                {
                                    case "1":
                                        //改单间隔
                                        ModifyIntervalVisiable = true;
                                        break;
                                    default:
                                        ModifyIntervalVisiable = false;// 改单间隔
                                        break;
                                }
                                break;
                            // Code 46 follows the common show/hide rule.
                            case "46":
                                switch (s.Substring(2, 1)) //通用相对价格限制
                                {
                                    case "1":
                                        this.GeneralRelativePriceLimitVisiablity = true;
                                        break;
                                    default:
                                        this.GeneralRelativePriceLimitVisiablity = false;
                                        break;
                                }
                                break;
                            // Code 48 follows the common show/hide rule.
                            case "48":
                                switch (s.Substring(2, 1)) //恒投影子算法编号
                                {
                                    case "1":
                                        this.JnStrategyNoVisiablity = true;
                                        break;
                                    default:
                                        this.JnStrategyNoVisiablity = false;
                                        break;
                                }
                                break;
                            //交易金额
                            case "49":
                                // Minimum-amount field. Its init runs only when the field becomes
                                // visible.
                                switch (s.Substring(2, 1)) //交易额阈值
                                {
                                    case "1":
                                        this.MinAmtVisiable = true;
                                        this.MinAmtInit();
                                        break;
                                    default:
                                        this.MinAmtVisiable = false;
                                        break;
                                }
                                break;
                            case "50":
                                // Maximum-amount field. Like code 49, its init runs only when it
                                // is shown.
                                switch (s.Substring(2, 1)) //交易额阈值
                                {
                                    case "1":
                                        this.MaxAmtVisiable = true;
                                        this.MaxAmtInit();
                                        break;
                                    default:
                                        this.MaxAmtVisiable = false;
                                        break;
                                }
                                break;
                            // Code 51 controls the transaction-volume field and has no init
                            // method.
                            case "51":
                                switch (s.Substring(2, 1)) //交易量阈值
                                {
                                    case "1":
                                        this.TransactionVolumeVisiable = true;
                                        break;
                                    default:
                                        this.TransactionVolumeVisiable = false;
                                        break;
                                }
                                break;
                        }
                    }
                    // After parsing, the time fields are reconciled in priority order. Shown start
                    // or end fields hide both IsShowBANDE and IsShowTimes. Otherwise a visible
                    // time type with a selection re-applies that selection. Otherwise IsShowBANDE
                    // is forced on. Example with start and end flags false: "022" alone sets
                    // IsShowBANDE false in the loop, but the else branch turns it back on. With
                    // "022;201" it stays false.
                    if (IsShowStartTime || IsShowEndTime)//开启结束时间
                    {
                        IsShowBANDE = false;
                        IsShowTimes = false;
                    }
                    else if (TimeTypeVisiable && TimeTypeInfo != null)
                    {
                        // The time-type handler runs again here, after every entry has been
                        // parsed, so its effect is based on the final field state.
                        TimeTypeChange(TimeTypeInfo);
                    }
                    else
                    {
                        // This branch also runs when the time type is hidden by an "023" entry,
                        // which had already raised IsShowBANDE.
                        IsShowBANDE = true;
                    }
                }
                // This runs whenever a broker was selected, even if no algorithm entry matched. A
                // stored rate for this strategy name takes priority over the computed default.
                if (StrategyTypeRatioDic.ContainsKey(policyName))
                {
                    ParticipationRate = StrategyTypeRatioDic[policyName];
                }
                else
                {
                    // The default must be computed before DefaultParticipationRate is read on the
                    // next line. Swapping the two lines would assign the previous strategy's
                    // default.
                    SetDefaultParticipationRate(_policyName);
                    ParticipationRate = DefaultParticipationRate;
                   
                }
            }
        }
    }
}
