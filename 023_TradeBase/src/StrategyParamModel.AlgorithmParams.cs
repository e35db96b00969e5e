/*
 * Holds the algorithm-order parameters of a strategy form as bindable properties, most of them a
 * visibility flag paired with a value, each stored through SetProperty so bound controls refresh.
 * Several setters have side effects that chain together. The participation rate is clamped per
 * policy name and written into a per-policy dictionary and the local config. Choosing a
 * limit-price type rebuilds and reselects the price-change type, which in turn decides whether the
 * limit price is editable. The single-quantity type switches between the fixed-value and
 * fixed-ratio inputs, and min/max amount and lock changes are pushed into LocalConfig and reported
 * through OnLockParamChanged. The private Init methods build drop-down lists and pick their first
 * selection from LocalConfig, so LocalConfig must be assigned before they run.
 */
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;


namespace TradeBase
{
    /// <summary>
    /// 策略参数配置
    /// </summary>
    public partial class StrategyParamModel : LDViewModelBase
    {
        /// <summary>
        /// 市场占比
        /// </summary>
        public double ParticipationRate
        {
            get { return _ParticipationRate; }
            // When the field is visible, the incoming value is checked against the current policy
            // name before it is stored. For "PxInline", 85 raises a warning and becomes 70. For
            // "POV", 0 raises a warning and becomes 33. Any other non-blank policy keeps its value
            // and records it. The branches are exclusive, so the two adjusted cases never reach
            // the dictionary or config write; PxInline at 50, however, falls through to the
            // recording branch.
            set
            {
                if (ParticipationRateVisiable)
                {
                    if (_policyName == "PxInline" && value > 70)
                    {
                        this.AlertWarning("PxInline策略市场最大占比不能超过70%");
                        value = 70;
                    }
                    else if (_policyName == "POV" && value == 0)
                    {
                        AlertWarning("POV市场占比不能为0%");
                        value = 33;
                    }
                    else if (!string.IsNullOrWhiteSpace(_policyName))
                    {
                        // Upsert keyed by policy name, so switching policies later can find the
                        // last rate entered for each one; a duplicate policy name overwrites
                        // rather than adding a second entry.
                        if (StrategyTypeRatioDic.ContainsKey(_policyName))
                        {
                            StrategyTypeRatioDic[_policyName] = value;
                        }
                        else
                        {
                            StrategyTypeRatioDic.Add(_policyName, value);
                        }

                        // The config keeps the rates as one serialized string; the helper receives
                        // the current string and returns a rebuilt one with this policy's value
                        // set, stored as the value's string form.
                        this.LocalConfig.StrategyParticipationRate = WELVAVEX.Client.Commom.Helper.JSONHelper.AddOrModifyStrategyParticipationRate(_policyName, value.ToString(), this.LocalConfig.StrategyParticipationRate);
                    }
                }
                else
                {
                    // A hidden participation field always stores 0, so a policy that does not show
                    // it never carries a leftover rate.
                    value = 0;
                }

                // Stored after all adjustments, so the view shows the clamped value (70 or 33)
                // rather than what was typed.
                SetProperty(ref _ParticipationRate, value);
            }
        }

        /// <summary>
        /// Copies the current rate into DefaultParticipationRate and applies the same ceiling and
        /// zero replacement as the setter, keyed on the _policyName field. It raises no alert and
        /// writes neither the dictionary nor the config. For example, POV with a current rate of 0
        /// yields a default of 33.
        /// </summary>
        private void SetDefaultParticipationRate(string policyName)
        {
            DefaultParticipationRate = ParticipationRate;
            if (_policyName == "PxInline" && DefaultParticipationRate > 70)
            {
                DefaultParticipationRate = 70;
            }
            else if (_policyName == "POV" && DefaultParticipationRate == 0)
            {
                DefaultParticipationRate = 33;
            }
        }

        /// <summary>
        /// 单子最小市值
        /// </summary>
        public bool MinSizeVisiable
        {
            // This flag and the properties down to the limit-price section follow one pattern: a
            // Visiable flag that shows or hides an input, and a value that SetProperty stores and
            // announces with no further logic.
            get { return _MinSizeVisiable; }
            set { SetProperty(ref _MinSizeVisiable, value); }
        }

        public int MinSize
        {
            get { return _MinSize; }
            set { SetProperty(ref _MinSize, value); }
        }

        /// <summary>
        /// 参考价档位：
        /// </summary>
        public bool DepthLevelVisiable
        {
            get { return _DepthLevelVisiable; }
            set { SetProperty(ref _DepthLevelVisiable, value); }
        }

        public int DepthLevel
        {
            get { return _DepthLevel; }
            set { SetProperty(ref _DepthLevel, value); }
        }

        /// <summary>
        /// 置信度：
        /// </summary>
        public bool ConfidenceVisiable
        {
            get { return _ConfidenceVisiable; }
            set { SetProperty(ref _ConfidenceVisiable, value); }
        }

        public double Confidence
        {
            // This getter and setter use the lower-case field confidence, unlike the
            // underscore-prefixed fields around it.
            get { return confidence; }
            set { SetProperty(ref confidence, value); }
        }

        /// <summary>
        /// 自动撤单时间：
        /// </summary>
        public bool AutoCancelSecVisiable
        {
            get { return _AutoCancelSecVisiable; }
            set { SetProperty(ref _AutoCancelSecVisiable, value); }
        }

        public int AutoCancelSec
        {
            // Stored as given; no range is enforced here, so 0 or negative seconds reach whatever
            // consumes AutoCancelSec.
            get { return _AutoCancelSec; }
            set { SetProperty(ref _AutoCancelSec, value); }
        }

        /// <summary>
        /// 1分钟最大发单数:
        /// </summary>
        public bool MaxOrderCntIn1MinuteVisiable
        {
            get { return _MaxOrderCntIn1MinuteVisiable; }
            set { SetProperty(ref _MaxOrderCntIn1MinuteVisiable, value); }
        }

        public int MaxOrderCntIn1Minute
        {
            get { return _MaxOrderCntIn1Minute; }
            set { SetProperty(ref _MaxOrderCntIn1Minute, value); }
        }

        /// <summary>
        /// 限价类型
        /// - 固定值
        /// - 参照某规则
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> RelativeLimitPriceInfos
        {
            // Assigning a new collection replaces the whole list and notifies the view; the
            // current RelativeLimitPriceInfo is not reselected by this setter.
            get { return relativeLimitPriceInfos; }
            set { SetProperty(ref relativeLimitPriceInfos, value); }
        }

        public OrderQtyTypeInfo RelativeLimitPriceInfo
        {
            get { return relativeLimitPriceInfo; }
            // Selecting a limit-price type also drives the price-change type, and through it
            // LimitIsEnabled. A type with Qty_type -1, or no selection at all, picks the change
            // entry with Qty_type -1, which disables editing. Any other type, such as 2, picks the
            // entry with Qty_type 0, which enables it. If the rebuilt list has no matching entry,
            // FirstOrDefault gives null and editing is disabled.
            set
            {
                SetProperty(ref relativeLimitPriceInfo, value);
                // The change-type list is rebuilt before the lookups below because they search the
                // new list; reversing the order would select from the previous list.
                ChangeTypestringInfosInit();
                if (value != null)
                {
                    if (value.Qty_type == -1)
                    {
                        ChangeTypestringInfo =
                            ChangeTypestringInfos.FirstOrDefault(p => p.Qty_type == -1); //参照策略取最新
                    }
                    else
                    {
                        ChangeTypestringInfo =
                            ChangeTypestringInfos.FirstOrDefault(p => p.Qty_type == 0); //非参照策略取买入价格
                    }
                }
                else
                {
                    ChangeTypestringInfo =
                        ChangeTypestringInfos.FirstOrDefault(p => p.Qty_type == -1); //参照策略取最新
                }
            }
        }

        /// <summary>
        /// 限价是否可修改
        /// </summary>
        public bool LimitIsEnabled
        {
            get { return _LimitIsEnabled; }
            set { SetProperty(ref _LimitIsEnabled, value); }
        }

        /// <summary>
        /// 加价方式
        /// - 参照最新
        /// - 参照买入价格
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> ChangeTypestringInfos
        {
            get { return changeTypestringInfos; }
            set { SetProperty(ref changeTypestringInfos, value); }
        }

        public OrderQtyTypeInfo ChangeTypestringInfo
        {
            get { return changeTypestringInfo; }
            set
            {
                // Editing of the limit price follows the change type. Qty_type -1 or null locks
                // the price, and any other Qty_type unlocks it, so whichever setter changes
                // ChangeTypestringInfo also decides LimitIsEnabled.
                SetProperty(ref changeTypestringInfo, value);
                if (value != null)
                {
                    if (value.Qty_type == -1)
                    {
                        LimitIsEnabled = false;
                    }
                    else
                    {
                        LimitIsEnabled = true;
                    }
                }
                else
                {
                    LimitIsEnabled = false;
                }
            }
        }

        /// <summary>
        /// 涨跌停，是否可以交易功能是否启用
        /// </summary>
        public bool RaisingLimitVisiable
        {
            get { return raisingLimitVisiable; }
            set { SetProperty(ref raisingLimitVisiable, value); }
        }

        /// <summary>
        /// 涨跌停，是否可以交易
        /// </summary>
        public ObservableCollection<RaisingLimitTypeInfo> RaisingLimitInfos
        {
            get { return raisingLimitInfos; }
            set { SetProperty(ref raisingLimitInfos, value); }
        }

        public RaisingLimitTypeInfo RaisingLimitInfo
        {
            get { return raisingLimitInfo; }
            // Holds one of the options built in RaisingLimitInfosInit; its Limit_type code is what
            // the init compares with LocalConfig.RaisingLimitType.
            set { SetProperty(ref raisingLimitInfo, value); }
        }

        /// <summary>
        /// 涨跌停限制，是否可编辑
        /// </summary>
        public bool RaisingLimitIsEnable
        {
            get { return raisingLimitIsEnable; }
            set { SetProperty(ref raisingLimitIsEnable, value); }
        }

        /// <summary>
        /// 目标显示量
        /// </summary>
        public bool TargetDisplayQtyVisiable
        {
            get { return targetDisplayQtyVisiable; }
            set { SetProperty(ref targetDisplayQtyVisiable, value); }
        }

        public int TargetDisplayQty
        {
            get { return targetDisplayQty; }
            // Stored directly; TargetDisplayQtyInit sets this to the saved config value when the
            // lock is on and to 0 otherwise.
            set { SetProperty(ref targetDisplayQty, value); }
        }

        /// <summary>
        /// 股票最小交易量
        /// </summary>
        public int CodeMinQty
        {
            get { return codeMinQty; }
            set { SetProperty(ref codeMinQty, value); }
        }

        /// <summary>
        /// 股票交易量单位
        /// </summary>
        public String CodeUnit
        {
            get { return codeUnit; }
            set { SetProperty(ref codeUnit, value); }
        }

        /// <summary>
        /// 发单间隔
        /// </summary>
        public bool OrderIntervalVisiable
        {
            get { return orderIntervalVisiable; }
            set { SetProperty(ref orderIntervalVisiable, value); }
        }

        public int? OrderInterval
        {
            get { return orderInterval; }
            set
            {
                // The quantity recalculation runs only when SetProperty reports a change and the
                // execution broker id equals "ldpassive01". Reassigning the same interval, any
                // other broker, or a null broker skips it, and the null-conditional call does
                // nothing when no handler is attached.
                if (SetProperty(ref orderInterval, value))
                {
                    if (this.StrategyExecBroker != null && this.StrategyExecBroker.strategy_exec_broker == "ldpassive01")
                    {
                        OnNeedCalcQty?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// 撤单间隔
        /// </summary>
        public bool CancleIntervalVisiable
        {
            get { return cancleIntervalVisiable; }
            set { SetProperty(ref cancleIntervalVisiable, value); }
        }

        public int CancleInterval
        {
            get { return cancleInterval; }
            set { SetProperty(ref cancleInterval, value); }
        }

        /// <summary>
        /// 改单间隔
        /// </summary>
        public bool ModifyIntervalVisiable
        {
            get { return _modifyIntervalVisiable; }
            set { SetProperty(ref _modifyIntervalVisiable, value); }
        }

        public int ModifyInterval
        {
            get { return _modifyInterval; }
            set { SetProperty(ref _modifyInterval, value); }
        }

        /// <summary>
        /// 发单量
        /// </summary>
        public bool SingleQtyVisiable
        {
            get { return singleQtyVisiable; }
            set
            {
                // Hiding the single-quantity section also hides both the fixed-value and the
                // fixed-ratio inputs. By the time FixedValueVisiable is cleared here the flag is
                // already false, so that setter does not flip the ratio input back on. Showing the
                // section again restores neither input; SingleQtyInfo or FixedValueVisiable must
                // be assigned to bring one back.
                SetProperty(ref singleQtyVisiable, value);
                if (!value)
                {
                    FixedValueVisiable = false;
                    FixedRatioVisiable = false;
                }
            }
        }

        /// <summary>
        /// 单笔最大交易量计算方式下拉列表
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> SingleQtyInfos
        {
            get { return singleQtyInfos; }
            set { SetProperty(ref singleQtyInfos, value); }
        }

        /// <summary>
        /// 当前单笔最大交易量计算方式类型
        /// </summary>
        public OrderQtyTypeInfo SingleQtyInfo
        {
            get { return singleQtyInfo; }
            set
            {
                // A null selection is stored but changes nothing else. A non-null one is written
                // back to LocalConfig only when its Qty_type differs, so re-selecting the saved
                // option costs no config write.
                SetProperty(ref singleQtyInfo, value);
                if (value != null)
                {
                    if (value.Qty_type != LocalConfig.SingleQtyInfo)
                    {
                        LocalConfig.SingleQtyInfo = value.Qty_type;
                    }

                    // Only while the section is visible: type 1 (固定值) shows the fixed-value input,
                    // and any other type, such as 2, hides it. Through FixedValueVisiable that
                    // shows the ratio input instead.
                    if (SingleQtyVisiable)
                    {
                        if (value.Qty_type == 1)
                        {
                            FixedValueVisiable = true;
                        }
                        else
                        {
                            FixedValueVisiable = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 固定值输入框是否显示
        /// </summary>
        public bool FixedValueVisiable
        {
            get { return fixedValueVisiable; }
            set
            {
                // While the single-quantity section is visible the two inputs are kept mutually
                // exclusive; setting this true hides the ratio input and setting it false shows
                // it. While the section is hidden the ratio flag is left untouched, which is why
                // the SingleQtyVisiable setter clears both flags explicitly.
                SetProperty(ref fixedValueVisiable, value);
                if (SingleQtyVisiable)
                {
                    FixedRatioVisiable = !value;
                }
            }
        }

        /// <summary>
        /// 算法委托单笔最大发送量的值
        /// </summary>
        public int? FixedValue
        {
            get { return fixedValue; }
            // Nullable, so an empty input box can be represented; no default is applied here,
            // unlike LimitPrice and the min/max amounts.
            set { SetProperty(ref fixedValue, value); }
        }

        /// <summary>
        /// 固定比例输入框是否显示
        /// </summary>
        public bool FixedRatioVisiable
        {
            get { return fixedRatioVisiable; }
            set { SetProperty(ref fixedRatioVisiable, value); }
        }

        /// <summary>
        /// 算法委托单笔最大发送量的比例
        /// </summary>
        public double? FixedRatio
        {
            get { return fixedRatio; }
            set { SetProperty(ref fixedRatio, value); }
        }

        /// <summary>
        /// 限价：
        /// </summary>
        public bool LimitPriceVisiable
        {
            get { return limitPriceVisiable; }
            set { SetProperty(ref limitPriceVisiable, value); }
        }

        public double? LimitPrice
        {
            get { return limitPrice; }
            set
            {
                // Null becomes 0 so that value.Value below cannot throw; after a set the field
                // therefore never holds null.
                if (!value.HasValue)
                {
                    value = 0;
                }

                //转换精度
                value = SetPriceDecimal(SelectedContractCode, value.Value);

                SetProperty(ref limitPrice, value);
            }
        }

        /// <summary>
        /// 价格步长
        /// </summary>
        public double PriceStepValue
        {
            get { return priceStepValue; }
            // Stored directly; nothing in this setter checks it against PriceDecimal.
            set { SetProperty(ref priceStepValue, value); }
        }

        /// <summary>
        /// 价格浮动的精确数位
        /// </summary>
        public int PriceDecimal
        {
            get { return priceDecimal; }
            set
            {
                //-- 只在传入值与原值不一致时，发生变化
                if (priceDecimal != value)
                {
                    SetProperty(ref priceDecimal, value);
                }
            }
        }

        /// <summary>
        /// 价格过滤条件,过滤掉含有这些关键字的股票
        /// </summary>
        public bool PriceThresholdsVisiable
        {
            get { return _PriceThresholdsVisiable; }
            set { SetProperty(ref _PriceThresholdsVisiable, value); }
        }

        /// <summary>
        /// 过滤条件
        /// </summary>
        public string PriceThresholds
        {
            get { return priceThresholds; }
            set { SetProperty(ref priceThresholds, value); }
        }

        /// <summary>
        /// 追价否
        /// </summary>
        public bool AppendOrderPriceVisiable
        {
            get { return _appendOrderPriceVisiable; }
            set { SetProperty(ref _appendOrderPriceVisiable, value); }
        }

        public bool AppendOrderPriceIsEdit
        {
            get { return _appendOrderPriceIsEdit; }
            set { SetProperty(ref _appendOrderPriceIsEdit, value); }
        }

        /// <summary>
        /// 副限价类型列表
        /// </summary>
        public ObservableCollection<CommonDataItem> SubOrderPriceTypes
        {
            get { return _subOrderPriceTypes; }
            set { SetProperty(ref _subOrderPriceTypes, value); }
        }

        /// <summary>
        /// 副限价类型
        /// </summary>
        public CommonDataItem SubOrderPriceType
        {
            get { return _subOrderPriceType; }
            // The chosen secondary limit-price type, drawn from SubOrderPriceTypes; nothing here
            // ties it to SubOrderPriceSign or SubOrderPrice.
            set { SetProperty(ref _subOrderPriceType, value); }
        }

        /// <summary>
        /// 副限价方向
        /// </summary>
        public string SubOrderPriceSign
        {
            get { return _subOrderPriceSign; }
            set { SetProperty(ref _subOrderPriceSign, value); }
        }

        /// <summary>
        /// 副限价方向更改
        /// </summary>
        public ICommand SubOrderPriceSignChange
        {
            get
            {
                // The command is created on first read and cached in its field, so every binding
                // shares one instance that runs DoSubOrderPriceSignChange.
                return _subOrderPriceSignChange ?? (_subOrderPriceSignChange = new Telerik.Windows.Controls.DelegateCommand(DoSubOrderPriceSignChange));
            }
        }

        /// <summary>
        /// 副限价
        /// </summary>
        public decimal SubOrderPrice
        {
            get { return _subOrderPrice; }
            // Decimal rather than double, unlike LimitPrice, and stored without the precision step
            // that LimitPrice applies.
            set { SetProperty(ref _subOrderPrice, value); }
        }

        /// <summary>
        /// 可用参与率
        /// </summary>
        public bool ParticipateRateThresholdsVisiable
        {
            get { return _ParticipateRateThresholdsVisiable; }
            set { SetProperty(ref _ParticipateRateThresholdsVisiable, value); }
        }

        /// <summary>
        /// 可用参与率
        /// </summary>
        public string ParticipateRateThresholds
        {
            // Held as a string, so any parsing or range checking happens outside this setter.
            get { return participateRateThresholds; }
            set { SetProperty(ref participateRateThresholds, value); }
        }

        #region 收盘集合竞价

        /// <summary>
        /// 开集参与比例
        /// </summary>
        public bool OpenCallPctVisiable
        {
            // The auction-participation ratios below are doubles stored as entered, each paired
            // with its own visibility flag; no clamp like the one on ParticipationRate applies to
            // them.
            get { return _OpenCallPctVisiable; }
            set { SetProperty(ref _OpenCallPctVisiable, value); }
        }

        /// <summary>
        /// 开集参与比例
        /// </summary>
        public double OpenCallPct
        {
            get { return openCallPct; }
            set { SetProperty(ref openCallPct, value); }
        }

        /// <summary>
        /// 收集参与比例
        /// </summary>
        public bool CloseCallPctVisiable
        {
            get { return _CloseCallPctVisiable; }
            set { SetProperty(ref _CloseCallPctVisiable, value); }
        }

        /// <summary>
        /// 收集参与比例
        /// </summary>
        public double CloseCallPct
        {
            get { return closeCallPct; }
            set { SetProperty(ref closeCallPct, value); }
        }

        /// <summary>
        /// MOO参与比例
        /// </summary>
        public bool MooPartRateVisiable
        {
            get { return _MooPartRateVisiable; }
            set { SetProperty(ref _MooPartRateVisiable, value); }
        }

        /// <summary>
        /// MOO参与比例
        /// </summary>
        public double MooPartRate
        {
            get { return mooPartRate; }
            set { SetProperty(ref mooPartRate, value); }
        }

        /// <summary>
        /// POST参与比例
        /// </summary>
        public bool PostPartRateVisiable
        {
            get { return _PostPartRateVisiable; }
            set { SetProperty(ref _PostPartRateVisiable, value); }
        }

        /// <summary>
        /// POST参与比例
        /// </summary>
        public double PostPartRate
        {
            get { return postPartRate; }
            set { SetProperty(ref postPartRate, value); }
        }

        /// <summary>
        /// MOC参与比例
        /// </summary>
        public bool MocPartRateVisiable
        {
            get { return _MocPartRateVisiable; }
            set { SetProperty(ref _MocPartRateVisiable, value); }
        }

        /// <summary>
        /// MOC参与比例
        /// </summary>
        public double MocPartRate
        {
            get { return mocPartRate; }
            set { SetProperty(ref mocPartRate, value); }
        }

        /// <summary>
        /// PRE参与比例
        /// </summary>
        public bool PrePartRateVisiable
        {
            get { return _PrePartRateVisiable; }
            set { SetProperty(ref _PrePartRateVisiable, value); }
        }

        /// <summary>
        /// PRE参与比例
        /// </summary>
        public double PrePartRate
        {
            get { return prePartRate; }
            set { SetProperty(ref prePartRate, value); }
        }
        #endregion


        #region 妖股通2.6更新
        /// <summary>
        /// 下单到涨停价
        /// </summary>
        public bool PegOrderAtLimitPriceVisiable
        {
            get { return _PegOrderAtLimitPriceVisiable; }
            set { SetProperty(ref _PegOrderAtLimitPriceVisiable, value); }
        }

        public bool PegOrderAtLimitPrice
        {
            get { return pegOrderAtLimitPrice; }
            // Stored as a plain flag; nothing in this setter relates it to LimitPrice or
            // RaisingLimitInfo.
            set { SetProperty(ref pegOrderAtLimitPrice, value); }
        }

        /// <summary>
        /// 开启复用模式，避免重复下单
        /// </summary>
        public bool RecycleFlagVisiable
        {
            get { return _RecycleFlagVisiable; }
            set { SetProperty(ref _RecycleFlagVisiable, value); }
        }

        public bool RecycleFlag
        {
            get { return recycleFlag; }
            set { SetProperty(ref recycleFlag, value); }
        }
        #endregion

        public bool OpenCallVisiable
        {
            get { return _OpenCallVisiable; }
            set { SetProperty(ref _OpenCallVisiable, value); }
        }

        public bool OpenCall
        {
            get { return openCall; }
            set { SetProperty(ref openCall, value); }
        }

        public bool CloseCallVisiable
        {
            get { return _CloseCallVisiable; }
            set { SetProperty(ref _CloseCallVisiable, value); }
        }

        public bool CloseCall
        {
            get { return closeCall; }
            set { SetProperty(ref closeCall, value); }
        }


        #region 高级设置显示隐藏

        /// <summary>
        /// 高级设置显示隐藏
        /// </summary>
        public bool AdvancedSettingsVisiable
        {
            get { return _advancedSettingsVisiable; }
            set { SetProperty(ref _advancedSettingsVisiable, value); }
        }

        /// <summary>
        /// 高级设置显示隐藏
        /// </summary>
        public ICommand AdvancedSettingsChange
        {
            get
            {
                // Created once on first read and cached, so the toggle bound in the view always
                // calls DoAdvancedSettingsChange through the same instance.
                return _advancedSettingsChange ?? (_advancedSettingsChange = new Telerik.Windows.Controls.DelegateCommand(DoAdvancedSettingsChange));
            }
        }

        public ICommand EasyOtherParam
        {
            get
            {
                // Same lazy, cached creation as the other commands, wired to DoEasyOtherParam.
                return _easyOtherParam ?? (_easyOtherParam = new Telerik.Windows.Controls.DelegateCommand(DoEasyOtherParam));
            }
        }
        #endregion

        #region 公用

        /// <summary>
        /// The properties in this shared section are plain stored values with no validation; ranges
        /// such as SubOrderQryMin not exceeding SubOrderQryMax are not enforced here.
        /// </summary>
        public int DelegationQtyType
        {
            get { return _delegationQtyType; }
            set { SetProperty(ref _delegationQtyType, value); }
        }

        public int FixedQuantity
        {
            get { return _fixedQuantity; }
            set { SetProperty(ref _fixedQuantity, value); }
        }

        public int Depth
        {
            get { return _depth; }
            set { SetProperty(ref _depth, value); }
        }

        /// <summary>
        /// 固定比例
        /// </summary>
        public decimal Proportional
        {
            get { return _proportional; }
            // Decimal, unlike the double-based FixedRatio above; the two are separate properties
            // and are not kept in sync here.
            set { SetProperty(ref _proportional, value); }
        }

        public int PastTime
        {
            get { return _pastTime; }
            set { SetProperty(ref _pastTime, value); }
        }

        public int TransactionVolumeProportion
        {
            get { return _transactionVolumeProportion; }
            set { SetProperty(ref _transactionVolumeProportion, value); }
        }

        public int SingleMaxQty
        {
            get { return _singleMaxQty; }
            set { SetProperty(ref _singleMaxQty, value); }
        }

        public int SubOrderQryMin
        {
            get { return _subOrderQryMin; }
            set { SetProperty(ref _subOrderQryMin, value); }
        }

        public int SubOrderQryMax
        {
            get { return _subOrderQryMax; }
            set { SetProperty(ref _subOrderQryMax, value); }
        }

        public decimal SubOrderAmountMin
        {
            get { return _subOrderAmountMin; }
            set { SetProperty(ref _subOrderAmountMin, value); }
        }

        public decimal SubOrderAmountMax
        {
            get { return _subOrderAmountMax; }
            set { SetProperty(ref _subOrderAmountMax, value); }
        }

        public bool TransactionVolumeVisiable
        {
            get { return _transactionVolumeVisiable; }
            set { SetProperty(ref _transactionVolumeVisiable, value); }
        }

        #region 挂单量入参

        /// <summary>
        /// 最小下单量
        /// </summary>
        public bool MinAmtVisiable
        {
            get { return _minAmtVisiable; }
            set { SetProperty(ref _minAmtVisiable, value); }
        }

        public double? MinAmt
        {
            get { return _minAmt; }
            set
            {
                // Null becomes 0, so the cast to double further down cannot fail.
                if (!value.HasValue)
                {
                    value = 0;
                }

                // The comparison uses the getter, which still returns the old value because
                // SetProperty runs last. For example, changing 0 to 100 writes 100 into
                // LocalConfig.MinAmt and raises the callback with the config and menu number
                // before the field updates. With no subscriber, the config is not updated either.
                if (value != MinAmt && this.OnLockParamChanged != null)
                {
                    this.LocalConfig.MinAmt = (double)value;
                    this.OnLockParamChanged(this.LocalConfig, this.MenuNo);
                }

                SetProperty(ref _minAmt, value);
            }
        }

        public bool IsLockMinAmt
        {
            get { return _isLockMinAmt; }
            set
            {
                // The enabled flag is refreshed on every set, even when the lock state does not
                // change, so the input's editability always mirrors the value just assigned.
                if (value)
                {
                    this.MinAmtEnabled = false; //锁定，则最小下单量不可编辑
                }
                else
                {
                    this.MinAmtEnabled = true; //解锁，则最小下单量可编辑
                }

                // Same pattern as MinAmt: the config and callback see the new lock state only on
                // an actual change with a subscriber attached, and the handler runs before the
                // property itself changes.
                if (value != IsLockMinAmt && this.OnLockParamChanged != null)
                {
                    this.LocalConfig.IsLockMinAmt = value;
                    this.OnLockParamChanged(this.LocalConfig, this.MenuNo);
                }

                SetProperty(ref _isLockMinAmt, value);
            }
        }

        public bool MinAmtEnabled
        {
            get { return _minAmtEnabled; }
            set { SetProperty(ref _minAmtEnabled, value); }
        }

        /// <summary>
        /// 最大下单量
        /// </summary>
        public bool MaxAmtVisiable
        {
            get { return _maxAmtVisiable; }
            set { SetProperty(ref _maxAmtVisiable, value); }
        }

        public double? MaxAmt
        {
            get { return _maxAmt; }
            set
            {
                // Mirrors MinAmt: null becomes 0, and a real change with a subscriber is written
                // to LocalConfig.MaxAmt and reported before the field updates.
                if (!value.HasValue)
                {
                    value = 0;
                }

                if (value != MaxAmt && this.OnLockParamChanged != null)
                {
                    this.LocalConfig.MaxAmt = (double)value;
                    this.OnLockParamChanged(this.LocalConfig, this.MenuNo);
                }

                SetProperty(ref _maxAmt, value);
            }
        }

        public bool IsLockMaxAmt
        {
            get { return _isLockMaxAmt; }
            set
            {
                // Mirrors IsLockMinAmt: locking disables the max-amount input, and the config and
                // callback update only when the lock state changes and a handler is attached.
                if (value)
                {
                    this.MaxAmtEnabled = false; //锁定，则最大下单量不可编辑
                }
                else
                {
                    this.MaxAmtEnabled = true; //解锁，则最大下单量可编辑
                }

                if (value != IsLockMaxAmt && this.OnLockParamChanged != null)
                {
                    this.LocalConfig.IsLockMaxAmt = value;
                    this.OnLockParamChanged(this.LocalConfig, this.MenuNo);
                }

                SetProperty(ref _isLockMaxAmt, value);
            }
        }

        public bool MaxAmtEnabled
        {
            get { return _maxAmtEnabled; }
            set { SetProperty(ref _maxAmtEnabled, value); }
        }
        #endregion

        public string InveRemarkInfo
        {
            get { return _inve_remark_info; }
            // Stored directly with no side effects.
            set { SetProperty(ref _inve_remark_info, value); }
        }

        #endregion
        /// <summary>
        /// Builds the two quantity modes, type 1 and type 2, and reselects the one saved in
        /// LocalConfig.SingleQtyInfo. Because the selection matches the saved type, the setter does
        /// not write the config back. A saved value that matches neither, such as 0, leaves the
        /// selection null, and the input visibility stays as it was.
        /// </summary>
        private void SingleQtyInfosInit()
        {
            var singleQtyInfoList = new List<OrderQtyTypeInfo>();
            singleQtyInfoList.Add(new OrderQtyTypeInfo("固定值", 1));
            singleQtyInfoList.Add(new OrderQtyTypeInfo("固定比例", 2));
            SingleQtyInfos = new ObservableCollection<OrderQtyTypeInfo>(singleQtyInfoList);
            SingleQtyInfo = SingleQtyInfos.FirstOrDefault(p => p.Qty_type == LocalConfig.SingleQtyInfo);
        }
        /// <summary>
        /// The lock flag is read from config first because it decides the quantity. If locked, the
        /// saved TargetDisplayQty is restored; if unlocked, it resets to 0, so an unlocked form
        /// never reuses the previous value.
        /// </summary>
        private void TargetDisplayQtyInit()
        {
            this.IsLockTargetDisplayQty = this.LocalConfig.IsLockTargetDisplayQty;
            if (this.IsLockTargetDisplayQty)
            {
                this.TargetDisplayQty = this.LocalConfig.TargetDisplayQty;
            }
            else
            {
                this.TargetDisplayQty = 0;
            }
        }

        /// <summary>
        /// Builds the four limit-up/limit-down choices, each with its code, and picks the initial
        /// one. Only a locked setting restores the saved choice. When unlocked, or locked with no
        /// saved code, the first option (code "B") is used. A saved code that matches none of the
        /// four leaves RaisingLimitInfo null.
        /// </summary>
        private void RaisingLimitInfosInit()
        {
            var raisingLimitInfoList = new List<RaisingLimitTypeInfo>(); // 涨跌停选项列表            
            raisingLimitInfoList.Add(new RaisingLimitTypeInfo("涨停不买跌停不卖", "B"));
            raisingLimitInfoList.Add(new RaisingLimitTypeInfo("涨跌停不委托", "A"));
            raisingLimitInfoList.Add(new RaisingLimitTypeInfo("跌停不买涨停不卖", "C"));
            raisingLimitInfoList.Add(new RaisingLimitTypeInfo("涨跌停挂剩余量", "D"));
            RaisingLimitInfos = new ObservableCollection<RaisingLimitTypeInfo>(raisingLimitInfoList);
            // The lock state is assigned before it is tested, so the branch below reflects the
            // config value rather than the flag's previous state.
            IsLockRaisingLimit = this.LocalConfig.IsLockRaisingLimit;
            if (IsLockRaisingLimit)
            {
                if (LocalConfig.RaisingLimitType == null)
                {
                    RaisingLimitInfo = RaisingLimitInfos.FirstOrDefault();
                }
                else
                {
                    RaisingLimitInfo = RaisingLimitInfos.FirstOrDefault(p => p.Limit_type == LocalConfig.RaisingLimitType);
                }
            }
            else
            {
                RaisingLimitInfo = RaisingLimitInfos.FirstOrDefault();
            }
        }
    }
}
