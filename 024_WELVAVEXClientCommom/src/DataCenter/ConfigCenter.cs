using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter
{
    public partial class ConfigCenter
    {
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_306Model> AlgorithmTypeInfo { get; set; }
        public static dynamic BREAK_CHAR { get; set; }
        public bool CanOrderOrther { get; set; }
        public dynamic Co_comm_appr_oper { get; set; }
        public static string CONVERTTOHIDE_CHAR { get; set; }
        public dynamic GridViewReflashTS { get; set; }
        public bool IsPriceTypeVisiable { get; set; }
        public bool IsShowOrther { get; set; }
        public bool IsShowOtherCommand { get; set; }
        public bool IsShowPriceType { get; set; }
        public bool IsShowSplitLevelsOrder { get; set; }
        public bool IsShowSplitOrder { get; set; }
        /// <summary>The index of an account that the user's account order does not list (int.MaxValue, as some screens read it as an int).</summary>
        public ulong MAX_INDEX_VALUE { get; set; } = int.MaxValue;
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_309Model> OrganStrategyAuthInfo { get; set; }
        public static string RESULT_FIRST { get; set; }
        public static string RESULT_SECOND { get; set; }
        public static global::WELVAVEX.Client.DataCenter.ConfigType StockGroupOutConfigSetting { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.Commom.Data.FuncpubL_3_323Model> StrategyAllowTypeInfos { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_305Model> StrategyCodeInfo { get; set; }
        public bool UseNewDc { get; set; }
        public event global::System.Action<bool, string> OnRecevied;
        // ---- The account order settings of the user (section User): the accounts in the order
        // they are to be sent, "/"-joined entries "product-exchange group-asset account", and the
        // broker split settings (the same entries with broker and split order after them), one for
        // every direction; the default operator of an account under "default_oper_<account>".

        private Dictionary<string, ulong> accountIndexes;

        public string GetAccountConfigStr() { return GetConfigStr(ConfigType.User, "account_config_str"); }
        public string GetAccountDiviConfigStr() { return GetConfigStr(ConfigType.User, "account_divi_config_str"); }
        public string GetAccountBuyDiviConfigStr() { return GetConfigStr(ConfigType.User, "account_buy_divi_config_str"); }
        public string GetAccountSellDiviConfigStr() { return GetConfigStr(ConfigType.User, "account_sell_divi_config_str"); }
        public string GetAccountTargetDiviConfigStr() { return GetConfigStr(ConfigType.User, "account_target_divi_config_str"); }
        public string GetAccountTargetBuyDiviConfigStr() { return GetConfigStr(ConfigType.User, "account_target_buy_divi_config_str"); }
        public string GetAccountTargetSellDiviConfigStr() { return GetConfigStr(ConfigType.User, "account_target_sell_divi_config_str"); }

        /// <summary>The operator number kept as the account's default ("" when none is).</summary>
        public string GetAccountDefaultOper(string arg0)
        {
            return GetConfigStr(ConfigType.User, "default_oper_" + arg0);
        }

        /// <summary>
        /// The account's place (from 1) in the user's account order, by "product-exchange
        /// group-asset account"; MAX_INDEX_VALUE for an account the order does not list (it goes last).
        /// </summary>
        public ulong GetAccountIndex(object acct, int arg1, string accountKey)
        {
            lock (configLock)
            {
                if (accountIndexes == null)
                {
                    accountIndexes = ReadAccountIndexes();
                }
                ulong index;
                return accountKey != null && accountIndexes.TryGetValue(accountKey, out index) ? index : MAX_INDEX_VALUE;
            }
        }

        /// <summary>Reads the user's account order again (after it changed), for GetAccountIndex.</summary>
        public void SetAccountIndex()
        {
            ReflashConfig(ConfigType.User);
            lock (configLock)
            {
                accountIndexes = ReadAccountIndexes();
            }
        }

        private Dictionary<string, ulong> ReadAccountIndexes()
        {
            var indexes = new Dictionary<string, ulong>();
            foreach (string entry in GetAccountConfigStr().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split('-');
                string key = fields.Length >= 3 ? fields[0] + "-" + fields[1] + "-" + fields[2] : entry;
                if (!indexes.ContainsKey(key))
                {
                    indexes.Add(key, (ulong)indexes.Count + 1);
                }
            }
            return indexes;
        }

        /// <summary>
        /// The last trading day before the trade date (yyyyMMdd: weekdays that no exchange list
        /// leaves out); isYesterday is set when there is one to show for "yesterday".
        /// </summary>
        public int GetLastTradingDay(ref bool isYesterday)
        {
            DateTime day = ConfigDataCenter.InitDate.Date.AddDays(-1);
            for (int i = 0; i < 30; i++, day = day.AddDays(-1))
            {
                if (IsTradeDay(day, 1))
                {
                    isYesterday = true;
                    return int.Parse(day.ToString("yyyyMMdd", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
            }
            return 0;
        }

        /// <summary>Whether the trade date is a trading day of the exchange.</summary>
        public bool isTradeDate(int arg0)
        {
            return IsTradeDay(ConfigDataCenter.InitDate.Date, arg0);
        }

        private bool IsTradeDay(DateTime day, int exchangeNo)
        {
            return day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday
                && !GetNoTradeDateInfos(exchangeNo).Any(d => d.Date == day);
        }

        /// <summary>The exchange's non-trading dates (none are configured here: an empty list).</summary>
        public global::System.Collections.Generic.List<global::System.DateTime> GetNoTradeDateInfos(int arg0) { return new global::System.Collections.Generic.List<global::System.DateTime>(); }

        /// <summary>What a buy of qty at the price takes with its fee (TradingFeeDC).</summary>
        public static double GetOrderFee(object assetAccoNo, object exchangeNo, object stockCode, int arg3, double qty, double arg5, int arg6)
        {
            return global::WELVAVEX.Client.Commom.Exceptions.TradingFeeDC.Ins.AmountWithFee(Convert.ToInt32(assetAccoNo), Convert.ToInt32(exchangeNo), Convert.ToString(stockCode), qty, arg5);
        }

        /// <summary>What an order of qty at its limit price takes with its fee (TradingFeeDC).</summary>
        public static double NewGetOrderFee(object asset_account_No, object exchange_no, object stockCode, object direction, double arg4, object limitPrice, object price_type)
        {
            return GetOrderFee(asset_account_No, exchange_no, stockCode, Convert.ToInt32(direction), arg4, Convert.ToDouble(limitPrice), Convert.ToInt32(price_type));
        }

        /// <summary>
        /// The frozen amounts (amount with fee) of a batch of orders of one code, given as
        /// ";"-joined lists in the same order (number, direction, quantity, price, asset account):
        /// one row each, its number in corrsp_id.
        /// </summary>
        public static List<global::WELVAVEX.Client.CommonPop.CommonPopParamSet.FuncprodL_1_118Model> NewBatchGetOrderFee(string arg0, string arg1, string arg2, string arg3, string arg4, string stockCode, int exchangeNo)
        {
            Func<string, string[]> split = text => (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string[] ids = split(arg0), qtys = split(arg2), prices = split(arg3), accounts = split(arg4);
            var rows = new List<global::WELVAVEX.Client.CommonPop.CommonPopParamSet.FuncprodL_1_118Model>();
            for (int i = 0; i < ids.Length && i < qtys.Length && i < prices.Length && i < accounts.Length; i++)
            {
                rows.Add(new global::WELVAVEX.Client.CommonPop.CommonPopParamSet.FuncprodL_1_118Model
                {
                    corrsp_id = ulong.Parse(ids[i], CultureInfo.InvariantCulture),
                    order_frozen_amt = GetOrderFee(int.Parse(accounts[i], CultureInfo.InvariantCulture), exchangeNo, stockCode, 1,
                        double.Parse(qtys[i], CultureInfo.InvariantCulture), double.Parse(prices[i], CultureInfo.InvariantCulture), 0),
                });
            }
            return rows;
        }

        // ---- The user's settings: sections of key=value pairs, one section per ConfigType, kept
        // in UserData\<user>\UserConfig.ini; the grid column settings in GridField.xml beside it.
        // Get* read the copy in memory (loaded on first use and by Init), Set* change it, SaveConfig
        // writes one section to the file, ReflashConfig reads one section from the file again.

        private const string ConfigFileName = "UserConfig.ini";
        private const string GridFieldFileName = "GridField.xml";
        private readonly object configLock = new object();
        private ObservableCollection<ConfigModel> configModels;
        private List<GridFieldModel> gridFieldModels;

        public static global::WELVAVEX.Client.DataCenter.ConfigCenter Instance { get; set; } = new ConfigCenter();

        public ObservableCollection<ConfigModel> ConfigModels
        {
            get
            {
                EnsureLoaded();
                return configModels;
            }
            set { configModels = value; }
        }

        public List<GridFieldModel> GridFieldModels
        {
            get
            {
                EnsureLoaded();
                return gridFieldModels;
            }
            set { gridFieldModels = value; }
        }

        /// <summary>
        /// Reads the settings of the signed-in user (ConfigDataCenter.CurrentUserName) from the
        /// files and raises OnRecevied(true, …) (the settings are the user's own: a missing file
        /// gives no settings, not a failure).
        /// </summary>
        public void Init()
        {
            Load();
            OnRecevied?.Invoke(true, "用户配置加载完成");
        }

        private void Load()
        {
            lock (configLock)
            {
                var models = new ObservableCollection<ConfigModel>();
                var ini = new IniFileHelp(ConfigFilePath);
                foreach (string section in ini.GetSectionNames())
                {
                    ConfigType type;
                    if (!global::System.Enum.TryParse(section, out type))
                    {
                        continue;
                    }
                    var values = new Dictionary<string, string>();
                    foreach (var pair in ini.GetSectionValuesAsList(section))
                    {
                        values[pair.Key] = pair.Value;
                    }
                    models.Add(new ConfigModel { Config_id = (ulong)type, ConfigKeyValue = values });
                }
                configModels = models;
                gridFieldModels = ConfigDataCenter.LoadUserXMLFiles<List<GridFieldModel>>(GridFieldFileName) ?? new List<GridFieldModel>();
            }
        }

        public string GetConfigStr(ConfigType configType, string key, string defaultValue = "")
        {
            lock (configLock)
            {
                ConfigModel model = FindModel(configType, false);
                string value;
                if (model == null || model.ConfigKeyValue == null || !model.ConfigKeyValue.TryGetValue(key, out value) || value == null)
                {
                    return defaultValue;
                }
                return value;
            }
        }

        public int GetConfigInt(ConfigType configType, string key, int defaultValue = 0)
        {
            int value;
            return int.TryParse(GetConfigStr(configType, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// "1"/"0" as written by SetConfigBool, and "true"/"false".
        /// </summary>
        public bool GetConfigBool(ConfigType configType, string key, bool defaultValue = false)
        {
            string text = GetConfigStr(configType, key, null);
            bool value;
            int number;
            if (bool.TryParse(text, out value))
            {
                return value;
            }
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            return defaultValue;
        }

        public double GetConfigDouble(ConfigType configType, string key, double defaultValue = 0)
        {
            double value;
            return double.TryParse(GetConfigStr(configType, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public decimal GetConfigDecimal(ConfigType configType, string key, decimal defaultValue = 0)
        {
            decimal value;
            return decimal.TryParse(GetConfigStr(configType, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The member's name or number, as SetConfigEnum would have stored it.
        /// </summary>
        public T GetConfigEnum<T>(ConfigType configType, string key, T defaultValue = default(T)) where T : struct
        {
            T value;
            string text = GetConfigStr(configType, key, null);
            return text != null && global::System.Enum.TryParse(text, out value) ? value : defaultValue;
        }

        public void SetConfigStr(ConfigType configType, string key, string value)
        {
            lock (configLock)
            {
                FindModel(configType, true).ConfigKeyValue[key] = value ?? "";
            }
        }

        public void SetConfigInt(ConfigType configType, string key, int value)
        {
            SetConfigStr(configType, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetConfigBool(ConfigType configType, string key, bool value)
        {
            SetConfigStr(configType, key, value ? "1" : "0");
        }

        public void SetConfigDouble(ConfigType configType, string key, double value)
        {
            SetConfigStr(configType, key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void SetConfigDecimal(ConfigType configType, string key, decimal value)
        {
            SetConfigStr(configType, key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the section of configType, as it is in memory, to the user's file.
        /// </summary>
        public void SaveConfig(ConfigType configType)
        {
            lock (configLock)
            {
                ConfigModel model = FindModel(configType, false);
                if (model == null || model.ConfigKeyValue == null)
                {
                    return;
                }
                var ini = new IniFileHelp(ConfigFilePath);
                foreach (var pair in model.ConfigKeyValue)
                {
                    ini.WriteValue(configType.ToString(), pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Drops the values of configType held in memory and reads them from the user's file again.
        /// </summary>
        public void ReflashConfig(ConfigType configType)
        {
            lock (configLock)
            {
                ConfigModel model = FindModel(configType, true);
                model.ConfigKeyValue.Clear();
                foreach (var pair in new IniFileHelp(ConfigFilePath).GetSectionValuesAsList(configType.ToString()))
                {
                    model.ConfigKeyValue[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>
        /// Writes the grid column settings to the user's file (all of them: the file holds every grid).
        /// </summary>
        public void SaveGridField(string parentPanel, string gridName)
        {
            lock (configLock)
            {
                ConfigDataCenter.SaveUserXMLFiles(GridFieldModels, GridFieldFileName);
            }
        }

        private static string ConfigFilePath
        {
            get { return Path.Combine(ConfigDataCenter.UserDir, ConfigFileName); }
        }

        private void EnsureLoaded()
        {
            if (configModels == null || gridFieldModels == null)
            {
                Load();
            }
        }

        private ConfigModel FindModel(ConfigType configType, bool create)
        {
            ulong id = (ulong)configType;
            ConfigModel model = ConfigModels.FirstOrDefault(o => o.Config_id == id);
            if (model == null && create)
            {
                model = new ConfigModel { Config_id = id };
                ConfigModels.Add(model);
            }
            if (model != null && model.ConfigKeyValue == null && create)
            {
                model.ConfigKeyValue = new Dictionary<string, string>();
            }
            return model;
        }
    }
}
