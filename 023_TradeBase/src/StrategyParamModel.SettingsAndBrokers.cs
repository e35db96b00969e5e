/*
 * Moves strategy parameters between the view model, the shared ConfigCenter store and LocalConfig,
 * and builds the lists of authorized execution brokers. ReLoadViewByConfigChange reads the same
 * StrategyParam keys that SaveAdvancedSettingsConfig writes, falling back to defaults when a key
 * is missing. StrategyParamInit restores locked minute and time-window values from LocalConfig.
 * StrategyExecBrokerInit copies authorization data from ConfigCenter, keeps only brokers that have
 * authorization, fills a stock list and an option list, then restores the saved selections before
 * calling SetOptionStrategy.
 */
using WELVAVEX.Client.Commom.Data;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.ClientPlugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TradeBase
{
    /// <summary>
    /// 这是策略参数。
    /// </summary>
    public partial class StrategyParamModel : LDViewModelBase
    {
        #region 监听配置文件变化逻辑

        /// <summary>
        /// Re-reads every advanced-setting value from the StrategyParam config, so changes saved
        /// elsewhere are shown here; each read carries its own default, e.g. FixedQuantity becomes
        /// 1000 when the key is absent.
        /// </summary>
        void ReLoadViewByConfigChange()
        {
            //是否可编辑委托价格
            AppendOrderPriceIsEdit = !ConfigCenter.Instance.GetConfigBool(ConfigType.StrategyParam, "FailDelegation", false);
            // DelegationQtyType stays 0 unless the advanced settings are visible and the
            // DelegationQty flag is true; either false condition resets it to 0.
            if (AdvancedSettingsVisiable)
            {
                if (ConfigCenter.Instance.GetConfigBool(ConfigType.StrategyParam, "DelegationQty", false))
                {
                    // The configured enum is stored as an int through GetHashCode, and falls back
                    // to 固定数量 when no value is configured.
                    DelegationQtyType = ConfigCenter.Instance.GetConfigEnum<DelegationQtyEnum>(ConfigType.StrategyParam, "DelegationQtySelect", DelegationQtyEnum.固定数量).GetHashCode();
                }
                else
                {
                    DelegationQtyType = 0;
                }
            }
            else
            {
                DelegationQtyType = 0;
            }
            FixedQuantity = ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyParam, "FixedQuantity", 1000);
            Depth = ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyParam, "Depth", 1);
            Proportional = ConfigCenter.Instance.GetConfigDecimal(ConfigType.StrategyParam, "Proportional", 5M);
            PastTime = ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyParam, "PastTime", 30);
            TransactionVolumeProportion = ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyParam, "TransactionVolumeProportion", 15);
            // A default of 0 applies here when no SingleMaxQty value is saved.
            SingleMaxQty = ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyParam, "SingleMaxQty", 0);
            SubOrderQryMin = ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyParam, "SubOrderQryMin", 2000);
            SubOrderQryMax = ConfigCenter.Instance.GetConfigInt(ConfigType.StrategyParam, "SubOrderQryMax", 5000);
            SubOrderAmountMin = ConfigCenter.Instance.GetConfigDecimal(ConfigType.StrategyParam, "SubOrderAmountMin", 1M);
            SubOrderAmountMax = ConfigCenter.Instance.GetConfigDecimal(ConfigType.StrategyParam, "SubOrderAmountMax", 10M);
            // An empty or missing price-type string is treated as "0". FirstOrDefault returns null
            // if no entry in SubOrderPriceTypes has that ParamValue.
            var priceType = ConfigCenter.Instance.GetConfigStr(ConfigType.StrategyParam, "SubOrderPriceType");
            SubOrderPriceType = SubOrderPriceTypes.FirstOrDefault(o => o.ParamValue == (string.IsNullOrEmpty(priceType) ? "0" : priceType));
            var priceSign = ConfigCenter.Instance.GetConfigStr(ConfigType.StrategyParam, "SubOrderPriceSign");
            // An empty or missing sign falls back to "±".
            SubOrderPriceSign = string.IsNullOrEmpty(priceSign) ? "±" : priceSign;
            SubOrderPrice = ConfigCenter.Instance.GetConfigDecimal(ConfigType.StrategyParam, "SubOrderPrice", 0M);
        }

        #endregion


        #region 高级设置逻辑

        /// <summary>
        /// 保存配置文件
        /// </summary>
        private void SaveAdvancedSettingsConfig()
        {
            // Each key written here matches a key read in ReLoadViewByConfigChange, so a reload
            // after saving returns the same values.
            ConfigCenter.Instance.SetConfigInt(ConfigType.StrategyParam, "FixedQuantity", FixedQuantity);
            ConfigCenter.Instance.SetConfigInt(ConfigType.StrategyParam, "Depth", Depth);
            ConfigCenter.Instance.SetConfigDecimal(ConfigType.StrategyParam, "Proportional", Proportional);
            ConfigCenter.Instance.SetConfigInt(ConfigType.StrategyParam, "PastTime", PastTime);
            ConfigCenter.Instance.SetConfigInt(ConfigType.StrategyParam, "TransactionVolumeProportion", TransactionVolumeProportion);
            ConfigCenter.Instance.SetConfigInt(ConfigType.StrategyParam, "SingleMaxQty", SingleMaxQty);
            ConfigCenter.Instance.SetConfigInt(ConfigType.StrategyParam, "SubOrderQryMin", SubOrderQryMin);
            ConfigCenter.Instance.SetConfigInt(ConfigType.StrategyParam, "SubOrderQryMax", SubOrderQryMax);
            ConfigCenter.Instance.SetConfigDecimal(ConfigType.StrategyParam, "SubOrderAmountMin", SubOrderAmountMin);
            ConfigCenter.Instance.SetConfigDecimal(ConfigType.StrategyParam, "SubOrderAmountMax", SubOrderAmountMax);
            // When no price type is selected, the null-conditional operator writes null for this
            // key, and a later reload turns that into "0".
            ConfigCenter.Instance.SetConfigStr(ConfigType.StrategyParam, "SubOrderPriceType", SubOrderPriceType?.ParamValue);
            ConfigCenter.Instance.SetConfigStr(ConfigType.StrategyParam, "SubOrderPriceSign", SubOrderPriceSign);
            ConfigCenter.Instance.SetConfigDecimal(ConfigType.StrategyParam, "SubOrderPrice", SubOrderPrice);
            // The Set calls above only stage values; SaveConfig is the step that persists them, so
            // it must come last.
            ConfigCenter.Instance.SaveConfig(ConfigType.StrategyParam);
        }

        #endregion

        #region 编辑策略参数逻辑

        /// <summary>
        /// 简易窗口打开参数设置窗口
        /// </summary>
        /// <param name="obj"></param>
        private void DoEasyOtherParam(object obj)
        {
            // ModelID is swapped for a fresh GUID while the dialog is open, and the saved value is
            // put back once ShowDialog returns.
            var save = ModelID;
            ModelID = Guid.NewGuid().ToString();
            ShowDialog<EasyOtherParamDlgView>(this, null);
            ModelID = save;//打开后恢复
        }

        #endregion

        #region 策略

        /// <summary>
        /// 反显图文和选择项
        /// </summary>
        private void StrategyParamInit()
        {
            //策略分布
            StrategyTypeRatioDic = JSONHelper.ReadValueFromJson(LocalConfig.StrategyParticipationRate, '&');
            // These lock flags gate the two blocks below: with a flag false, the matching values
            // are not restored from LocalConfig.
            IsLockMinute = LocalConfig.IsLockMinute;
            IsLockBANDE = LocalConfig.IsLockBANDE;
            IsLockOrdType = LocalConfig.IsLockOrdType;
            IsLockStrategyType = LocalConfig.IsLockStrategyType;
            //使用分钟下拉框，限制只能输入分钟
            if (IsLockMinute)
            {
                // A saved minute text that is not among the Minutes options is appended to the
                // list and then selected. For example, "45" missing from a 3-item list is added at
                // index 3, and SelectedIndex becomes 3.
                if (LocalConfig.MinuteText != null && LocalConfig.MinuteText != "")
                {
                    MinuteText = LocalConfig.MinuteText;
                    SelectedIndex = Minutes.IndexOf(LocalConfig.MinuteText);
                    if (SelectedIndex == -1)
                    {
                        Minutes.Add(MinuteText);
                        SelectedIndex = Minutes.IndexOf(MinuteText);
                    }
                }
                else
                {
                    // With no saved minute text, the text is cleared and SelectedIndex is left
                    // unchanged.
                    MinuteText = "";
                }
            }
            //限制报单时间段
            if (IsLockBANDE)
            {
                //报单起始时间
                if (LocalConfig.StartTimeSpan != null && LocalConfig.StartTimeSpan != "")
                {
                    // Expects "HH:mm", e.g. "09:30" gives a TimeSpan of 9:30:00. A string without
                    // a colon, or with non-numeric parts, makes the index or int.Parse throw.
                    String[] StartTimeString = LocalConfig.StartTimeSpan.Split(':');
                    int substraction_hours1 = int.Parse(StartTimeString[0]);
                    int substraction_minuutes1 = int.Parse(StartTimeString[1]);
                    StartTimeSpan = new TimeSpan(
                                       substraction_hours1,
                                       substraction_minuutes1, 0
                                );
                }
                //报单结束时间
                if (LocalConfig.EndTimeSpan != null && LocalConfig.EndTimeSpan != "")
                {
                    // Parsed the same way as the start time. The order of start and end is not
                    // checked here.
                    String[] EndTimeString = LocalConfig.EndTimeSpan.Split(':');
                    int substraction_hours = int.Parse(EndTimeString[0]);
                    int substraction_minutes = int.Parse(EndTimeString[1]);
                    EndTimeSpan = new TimeSpan(
                                       substraction_hours,
                                       substraction_minutes, 0
                                );
                }
            }
        }
        /// <summary>
        /// 初始化授权的策略
        /// </summary>
        public void StrategyExecBrokerInit(ClientType clientType)
        {
            // The broker list is built locally and published only if it ends up non-empty.
            var lstBrokerInfo = new List<StrategyBrokerInfoModel>();

            OrganStrategyAuthInfo = ConfigCenter.Instance.OrganStrategyAuthInfo;
            StrategyCodeInfo = ConfigCenter.Instance.StrategyCodeInfo;
            StrategyAllowTypeInfos = ConfigCenter.Instance.StrategyAllowTypeInfos;
            AlgorithmTypeInfo = ConfigCenter.Instance.AlgorithmTypeInfo;

            // Without any authorization records, nothing below runs, and the broker collections
            // and selections keep their earlier values.
            if (OrganStrategyAuthInfo != null && OrganStrategyAuthInfo.Count() != 0)
            {
                foreach (FuncpubL_3_305Model item in StrategyCodeInfo)
                {
                    // A broker from StrategyCodeInfo is listed only if at least one authorization
                    // record names the same strategy_exec_broker.
                    var auth = OrganStrategyAuthInfo.Where(p => p.strategy_exec_broker == item.strategy_exec_broker);
                    if (auth != null && auth.Count() != 0)
                    {
                        // The account filter is driven by the broker being iterated (item),
                        // independent of the currently selected broker.
                        if (item.strategy_exec_broker == "quanshang01" || item.strategy_exec_broker == "quanshang02")
                        {
                            //只保留本人股票账户对应的授权
                            var allAcc = AccountDC.Ins.AllStockAccount();

                            // Keeps only the authorization records whose pd_no and asset_acco_no
                            // match the Product.No and AssetAccount.No of one of the user's stock
                            // accounts; with no match, this broker is skipped.
                            var pd = auth.Where(p => allAcc.FirstOrDefault(o => o.Product.No == p.pd_no && o.AssetAccount.No == p.asset_acco_no) != null);

                            if (pd == null || pd.Count() == 0)
                            {
                                continue;
                            }
                        }

                        // Starts empty, so a broker with no allow-type data still gets a model
                        // with an empty allow list rather than null.
                        ObservableCollection<FuncpubL_3_323Model> AllowInfo = new ObservableCollection<FuncpubL_3_323Model>();
                        if (StrategyAllowTypeInfos != null && StrategyAllowTypeInfos.Count() != 0)
                        {
                            AllowInfo = new ObservableCollection<FuncpubL_3_323Model>(
                                    StrategyAllowTypeInfos.Where(p => p.strategy_exec_broker == item.strategy_exec_broker)
                                    );
                        }
                        var info = new StrategyBrokerInfoModel(item, AllowInfo);
                        lstBrokerInfo.Add(info);
                    }
                }

                if (lstBrokerInfo.Count != 0)
                {
                    // "ldpassive01" stays in the list only when the client type is AddIn.
                    if (clientType != ClientType.AddIn)
                        lstBrokerInfo = lstBrokerInfo.Where(o => o.strategy_exec_broker != "ldpassive01").ToList();

                    StrategyExecBrokers = new ObservableCollection<StrategyBrokerInfoModel>(lstBrokerInfo);

                    //期权策略下拉框增加为空选项
                    var add = new StrategyBrokerInfoModel();
                    // The option list drops the two broker codes filtered above and then appends a
                    // blank model. The fallbacks below look for an entry whose broker code is the
                    // empty string.
                    StrategyExecOptionBrokers = new ObservableCollection<StrategyBrokerInfoModel>(lstBrokerInfo.Where(p => p.strategy_exec_broker != "quanshang01" && p.strategy_exec_broker != "quanshang02"));
                    StrategyExecOptionBrokers.Add(add);

                    // A saved broker code is matched against the filtered list. A code that is no
                    // longer present yields null, which is handled below.
                    if (LocalConfig.Strategy_Exe_Broker != null && LocalConfig.Strategy_Exe_Broker != "")
                    {
                        StrategyExecBroker = StrategyExecBrokers.FirstOrDefault(p => p.strategy_exec_broker == LocalConfig.Strategy_Exe_Broker);
                    }
                    else
                    {
                        StrategyExecBroker = StrategyExecBrokers.FirstOrDefault();
                    }

                    if (LocalConfig.Option_Strategy_Exe_Broker != null && LocalConfig.Option_Strategy_Exe_Broker != "")
                    {
                        StrategyExecOptionBroker = StrategyExecOptionBrokers.FirstOrDefault(p => p.strategy_exec_broker == LocalConfig.Option_Strategy_Exe_Broker);
                    }
                    else
                    {
                        StrategyExecOptionBroker = StrategyExecOptionBrokers.FirstOrDefault(p => p.strategy_exec_broker == "");
                    }

                    // This second fallback also covers a saved option broker that was filtered out
                    // or lost its authorization.
                    if (StrategyExecOptionBroker == null)
                    {
                        StrategyExecOptionBroker = StrategyExecOptionBrokers.FirstOrDefault(p => p.strategy_exec_broker == "");
                    }

                    if (StrategyExecBroker == null)
                    {
                        // With a non-empty list, the stock broker is never left null: it defaults
                        // to the first entry.
                        StrategyExecBroker = StrategyExecBrokers.FirstOrDefault();
                    }

                    // Runs only after both selections are settled, and only when at least one
                    // broker survived the filtering.
                    SetOptionStrategy();
                }
            }
        }
        #endregion
    }
}
