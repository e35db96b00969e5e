/*
 * Tests the client's shared settings, ini, Excel, date, JSON, enum, grid-column, message-panel and
 * logging helpers by writing values through them and reading them back, often through a fresh
 * instance or file. The constructor points the static ConfigDataCenter.CurrentUserName at a new
 * user name, and Dispose deletes that user's directory along with every file registered through
 * RootFile. ConfigCenter tests follow the order Init, Set, SaveConfig, then a new instance's Init
 * and Get. The grid tests use the shared ConfigCenter.Instance and call Init again after saving,
 * so they read what is on disk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The shared core of 024: the user's settings (ConfigCenter, ConfigDataCenter), the ini
    /// files (IniFileHelp), the grid column settings (GridFieldManager), the message panel's
    /// messages (MessageLogCenter) and the log (Logger). Each test signs in a user of its own, so
    /// that it starts without settings files.
    /// </summary>
    public class CommomTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own user name and
        /// therefore its own, initially empty, settings directory.
        /// </summary>
        private readonly string user = "test" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Paths of files under the application's base directory that Dispose deletes after the
        /// test.
        /// </summary>
        private readonly List<string> rootFiles = new List<string>();

        public CommomTests()
        {
            // Static state: UserDir, which Dispose removes, follows this name. A test that
            // switches users must switch back before Dispose runs.
            ConfigDataCenter.CurrentUserName = user;
        }

        public void Dispose()
        {
            if (Directory.Exists(ConfigDataCenter.UserDir))
            {
                // Recursive delete, so the section files saved by SaveConfig go too.
                Directory.Delete(ConfigDataCenter.UserDir, true);
            }
            foreach (string file in rootFiles)
            {
                // File.Delete does not throw for a file that was never created, so registering a
                // path the test only reads is harmless.
                File.Delete(file);
            }
        }

        /// <summary>
        /// Registers the path before it is used, so files created by the code under test are also
        /// removed.
        /// </summary>
        private string RootFile(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            rootFiles.Add(path);
            return path;
        }

        [Fact]
        public void SettingsSavedByAScreenAreReadBackAfterInit()
        {
            // A parameter dialog stores its choices and saves its section, as the bond dialogs do.
            var screen = new ConfigCenter();
            // Init comes before any Set. The second ConfigCenter below is built only to show that
            // the values came from the saved files, not from memory.
            screen.Init();
            screen.SetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "befor_confirm", false);
            screen.SetConfigInt(ConfigType.CFG_INI_PAPAYA_REPORT, "focus_type", 0);
            screen.SetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value1", 12.5);
            screen.SetConfigStr(ConfigType.CFG_INI_PAPAYA_REPORT, "sell_price_type", "卖价1");
            // An id with no named member still gets a section of its own. The int 1 saved here is
            // read back below as the bool true.
            screen.SetConfigInt((ConfigType)1999, "IsCheckOrderPriceType", 1);
            screen.SaveConfig(ConfigType.CFG_INI_PAPAYA_REPORT);
            // Each section is saved on its own; a section that was set but not saved is not read
            // back by the next instance.
            screen.SaveConfig((ConfigType)1999);

            var next = new ConfigCenter();
            next.Init();
            Assert.False(next.GetConfigBool(ConfigType.CFG_INI_PAPAYA_REPORT, "befor_confirm", true));
            Assert.Equal(0, next.GetConfigInt(ConfigType.CFG_INI_PAPAYA_REPORT, "focus_type", 1));
            Assert.Equal(12.5, next.GetConfigDouble(ConfigType.CFG_INI_PAPAYA_REPORT, "shortcut_value1", 20));
            Assert.Equal("卖价1", next.GetConfigStr(ConfigType.CFG_INI_PAPAYA_REPORT, "sell_price_type"));
            Assert.True(next.GetConfigBool((ConfigType)1999, "IsCheckOrderPriceType", false));
        }

        [Fact]
        public void MissingSettingsGiveTheCallersDefaults()
        {
            var center = new ConfigCenter();
            center.Init();
            // Text that does not parse as a number makes GetConfigInt return the caller's default,
            // 7 below, rather than failing.
            center.SetConfigStr(ConfigType.CommandSetting, "show_type", "not a number");

            Assert.Equal(1, center.GetConfigInt(ConfigType.CFG_INI_CRYEPOTION_REPORT, "focus_type", 1));
            Assert.True(center.GetConfigBool(ConfigType.CFG_INI_CRYEPOTION_REPORT, "after_confirm", true));
            Assert.Equal(33, center.GetConfigDouble(ConfigType.CFG_INI_CRYEPOTION_REPORT, "shortcut_value3", 33));
            // Without a default argument, a missing string setting comes back as an empty string.
            Assert.Equal("", center.GetConfigStr(ConfigType.BASKET_TRADE, "buy_price_type"));
            Assert.Equal(7, center.GetConfigInt(ConfigType.CommandSetting, "show_type", 7));
        }

        [Fact]
        public void UnsavedChangesAreDroppedByReflashConfig()
        {
            var center = new ConfigCenter();
            center.Init();
            center.SetConfigInt(ConfigType.StrategyParam, "DelegationQtySelect", 2);
            center.SaveConfig(ConfigType.StrategyParam);
            // This change stays in memory only; the file still holds 2.
            center.SetConfigInt(ConfigType.StrategyParam, "DelegationQtySelect", 5);

            // Reloads the section from its saved file, so the unsaved 5 is replaced by 2.
            center.ReflashConfig(ConfigType.StrategyParam);

            Assert.Equal(2, center.GetConfigInt(ConfigType.StrategyParam, "DelegationQtySelect", 0));
        }

        [Fact]
        public void ConfigModelAddedByTheMenuScreenIsSaved()
        {
            // The custom menu screen adds its own ConfigModel and fills its dictionary.
            var center = new ConfigCenter();
            center.Init();
            // ConfigModels is matched by Config_id, so the id is the enum value cast to ulong, and
            // each dictionary entry becomes one key in the section.
            var menus = new WELVAVEX.Client.Commom.EventArgs.ConfigModel
            {
                Config_id = (ulong)ConfigType.CustonMenu,
                ConfigKeyValue = new Dictionary<string, string> { { "0", "0|常用|101,102" } },
            };
            // The model must be in ConfigModels before SaveConfig, which looks the section up by
            // its id there.
            center.ConfigModels.Add(menus);
            center.SaveConfig(ConfigType.CustonMenu);

            var next = new ConfigCenter();
            next.Init();
            var read = next.ConfigModels.FirstOrDefault(o => o.Config_id == (ulong)ConfigType.CustonMenu);
            Assert.Equal("0|常用|101,102", read.ConfigKeyValue["0"]);
        }

        [Fact]
        public void RootFileKeepsTheLastUsersAndIsNullWhenMissing()
        {
            // The user's name keeps the file apart from other tests' files in the shared base
            // directory.
            string name = "OldUsers" + user + ".txt";
            RootFile(name);
            // A missing root file gives null, not an empty string.
            Assert.Null(ConfigDataCenter.LoadRootDirFiles(name));

            ConfigDataCenter.SaveUserRootFiles("8001,8002", name, FileMode.Create);
            // FileMode.Create truncates, so this second save replaces "8001,8002" entirely.
            ConfigDataCenter.SaveUserRootFiles("8002", name, FileMode.Create);

            Assert.Equal("8002", ConfigDataCenter.LoadRootDirFiles(name));
            // A file missing from the fresh user directory also gives null from the XML loader.
            Assert.Null(ConfigDataCenter.LoadUserXMLFiles<List<string>>("T0SourceConfigInfos.xml"));
        }

        [Fact]
        public void IniFileRoundTripAsTheLoginWindowUsesIt()
        {
            string path = RootFile("config" + user + ".ini");
            // A comment line first, an empty value (Site=) and a second section, the cases the
            // assertions below check.
            File.WriteAllText(path, "; site\n[trade]\nIP=127.0.0.1\nport=9601\nAutoUpdateMode=2\nSite=\n\n[hq]\nIP=127.0.0.1\n");
            var ini = new IniFileHelp(path);

            foreach (var item in ini.GetSectionValuesAsList("trade"))
            {
                // Copies the section key by key; the list keeps the file's order, which the
                // key-order assertion relies on.
                ini.WriteValue("trade1", item.Key, item.Value);
            }
            // WriteValue also takes an int. A key new to a section is appended after the copied
            // ones.
            ini.WriteValue("trade1", "main", 1);
            // An existing key is overwritten in place, not duplicated.
            ini.WriteValue("trade", "port", 9700);

            // A second helper on the same path reads the file again, proving each WriteValue
            // reached disk.
            var reread = new IniFileHelp(path);
            Assert.Equal(new[] { "IP", "port", "AutoUpdateMode", "Site", "main" }, reread.GetSectionValuesAsList("trade1").Select(p => p.Key));
            Assert.Equal(9700, reread.GetInt32("trade", "port", 0));
            Assert.Equal(2, reread.GetInt32("trade", "AutoUpdateMode", 1));
            Assert.Equal(1, reread.GetInt32("trade1", "main", 0));
            // A key present with an empty value gives "", not the default "x".
            Assert.Equal("", reread.GetString("trade", "Site", "x"));
            Assert.Equal("127.0.0.1", reread.GetString("hq", "IP", ""));
            // Rewriting values keeps the leading comment line.
            Assert.StartsWith("; site", File.ReadAllText(path));
        }

        [Fact]
        public void IniFileMissingSectionOrKeyGivesTheDefault()
        {
            // The file is never created; constructing the helper and reading from it do not throw.
            var missing = new IniFileHelp(RootFile("none" + user + ".ini"));
            Assert.Empty(missing.GetSectionValuesAsList("futuhq"));
            Assert.Equal(1, missing.GetInt32("trade", "AutoUpdateMode", 1));
            Assert.Equal("", missing.GetString("trade", "Site", ""));
        }

        [Fact]
        public void ExcelTableIsReadBackWithTheFirstRowAsColumnNames()
        {
            // A basket is exported to Excel and imported again from its sheet "Sheet1".
            string path = RootFile("basket" + user + ".xlsx");
            var table = new DataTable();
            table.Columns.Add("证券代码");
            // A typed double column, to show that types are not kept on the way back.
            table.Columns.Add("数量", typeof(double));
            table.Rows.Add("600000", 1000.0);
            table.Rows.Add("000001", 200.5);
            using (var helper = new ExcelHelper(path))
            {
                // Returns the number of data rows written, 2 here; the header row is not counted.
                Assert.Equal(2, helper.DataTableToExcel(table, "Sheet1", true));
            }

            DataTable read;
            // A new helper reopens the saved workbook rather than reusing the writer's state.
            using (var helper = new ExcelHelper(path))
            {
                read = helper.ExcelToDataTable("Sheet1", true);
                // A sheet name that is not in the workbook throws InvalidOperationException
                // instead of returning an empty table.
                Assert.Throws<InvalidOperationException>(() => helper.ExcelToDataTable("Sheet2", true));
            }
            Assert.Equal(new[] { "证券代码", "数量" }, read.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, read.Rows.Count);
            Assert.Equal("600000", read.Rows[0]["证券代码"]);
            // Cells come back as text: the double 200.5 is read as the string "200.5".
            Assert.Equal("200.5", read.Rows[1]["数量"]);
        }

        [Fact]
        public void ServerDateAndTimeNumbersBecomeTheMoment()
        {
            // The time as an int drops its leading zero: 93015 reads as hours 9, minutes 30,
            // seconds 15.
            Assert.Equal(new DateTime(2026, 12, 13, 9, 30, 15), DateTimeTransformHelper.GetDateTimeByInt(20261213, 93015));
            // The time string carries milliseconds after the seconds: "093015500" gives
            // 9:30:15.500.
            Assert.Equal(new DateTime(2026, 12, 13, 9, 30, 15, 500), DateTimeTransformHelper.GetDateTimeByStr("20261213", "093015500"));
            Assert.Equal(new DateTime(2026, 12, 1), DateTimeTransformHelper.SetDatePicker(20261201));
            // A date number of 0 gives today's date.
            Assert.Equal(DateTime.Today, DateTimeTransformHelper.SetDatePicker(0));
        }

        [Fact]
        public void RemindParametersAndRemarksAreReadBackByKey()
        {
            // The task dialog stores a reminder's parameters and reads them back when it reopens.
            string param = JSONHelper.AddPriceRiseFallRemindInfo(2.5, 1, 10, 2);
            int raiseFall = 0;
            // Returns true when the key is found and parses it into the ref variable; the last
            // argument is the fallback.
            Assert.True(JSONHelper.TryReadValueFromJSON("RaiseFallType", param, ref raiseFall, 0));
            Assert.Equal(2, raiseFall);
            // Parsed with the invariant culture, because the stored text uses '.' as its decimal
            // point.
            Assert.Equal(2.5, double.Parse(JSONHelper.ReadValueFromJSON("FloatPercent", param), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("1", JSONHelper.ReadValueFromJSON("Dir", param));

            // A command's remark gets its hidden flag set, keeping its other keys.
            string remark = JSONHelper.ModifyJSONValue("隐藏", "1", "{\"方向\":\"目标\"}");
            Assert.Equal("1", JSONHelper.ReadValueFromJSON("隐藏", remark));
            Assert.Equal("目标", JSONHelper.ReadValueFromJSON("方向", remark));
            // A missing key gives "". So does text that is not JSON, as the next line shows.
            Assert.Equal("", JSONHelper.ReadValueFromJSON("数量参数", remark));
            Assert.Equal("", JSONHelper.ReadValueFromJSON("方向", "not json"));
        }

        [Fact]
        public void CommandRemarkAndCopyTextAreReadBackUnderTheReadersKeys()
        {
            // The single command screen's remark: the command rows read a target command's ratio.
            string remark = JSONHelper.CommandParamToJSON("NULL", "稳健一号", 1000000d, 1000d, 800d, 5000d, "目标", "持仓比例", "50", "%", "", 10.5, 10.2);
            Assert.Equal("目标", JSONHelper.ReadValueFromJSON("方向", remark));
            Assert.Equal("50", JSONHelper.ReadValueFromJSON("数量参数", remark));
            // The grids' command parameter column, with a custom list of keys.
            Assert.Equal("数量参数:50,方向:目标", JSONHelper.ReadValueFromJSON(true, new[] { "数量参数", "方向" }, remark));
            // The risk list finds the whole-account group's commands by the literal pair.
            Assert.Contains("\"账户组\":\"全部账号\"", JSONHelper.CommandAccountGroupParamToJSON("全部账号"));
            // The command summary's copy strips quotes and braces and splits on ',' and ':'.
            string copy = JSONHelper.CommandParamToJSONStringForCopyCommInfo("3", "买入", "绝对数量", 1000, "按净值", 10.5);
            // Mirrors the summary's parsing. ToDictionary needs each key once, and every value
            // must be free of ',' and ':' to split into one pair.
            var pairs = copy.Replace("\"", "").Replace("{", "").Replace("}", "").Split(',').Select(p => p.Split(':')).ToDictionary(p => p[0], p => p[1]);
            Assert.Equal("3", pairs["账户组"]);
            Assert.Equal("1000", pairs["数量参数"]);
            Assert.Equal("10.5", pairs["指令限价"]);
        }

        [Fact]
        public void StrategySummaryCopy_ReadsTheCopyTextTheOrderScreenWrote()
        {
            // The algorithm order screen keeps its inputs on the strategy batch; the summary's copy
            // hands them back to the order screen.
            var sum = new WELVAVEX.Client.DataCenter.Data.StrategySumInfo
            {
                Acco_concat_info = JSONHelper.MultiStrategyParamToJSONStringForCopyCommInfo("3", "600000", "最新价", "买入", "绝对数量", 1000, "平均", 10.5,
                    "时间段", "", "09:30:00", "14:57:00", "TWAP", "限价", "", 0.2, "", "", 0, false, null, 0, ""),
            };
            string error = null;

            // Parses Acco_concat_info back into order-screen inputs; error is passed by ref and is
            // not checked here.
            var copy = sum.NewGetCopyStrategyInfo(ref error);

            // Casting through object unboxes, so this passes only if GroupId holds exactly an int.
            Assert.Equal(3, (int)(object)copy.GroupId);
            // The direction text "买入" comes back as OrderDir 1.
            Assert.Equal(1, copy.OrderDir);
            Assert.Equal("绝对数量", (string)(object)copy.QtyType);
            Assert.Equal(1000d, copy.Volume);
            Assert.Equal("09:30:00", copy.StartTimeSpan);
        }

        /// <summary>
        /// The numbers are not consecutive, and only Waiting has a Description attribute.
        /// </summary>
        private enum RiskState
        {
            [System.ComponentModel.Description("待审批")]
            Waiting = 1,
            Approved = 3,
        }

        [Fact]
        public void EnumListCarriesNumberNameAndDescription()
        {
            var list = EnumHelper.GetListFromEnum<RiskState>();

            // IDs are the members' own values, 1 and 3, not their positions.
            Assert.Equal(new[] { 1, 3 }, list.Select(i => i.ID));
            // A member without a Description attribute falls back to its name.
            Assert.Equal(new[] { "待审批", "Approved" }, list.Select(i => i.Description));
        }

        /// <summary>
        /// The minimum column: a header to match saved fields by, and the two values the apply
        /// callback sets.
        /// </summary>
        private class Column
        {
            public string Header;
            public bool Visible = true;
            public int Place;
        }

        [Fact]
        public void SavedGridFieldsOrderAndHideTheColumns()
        {
            // ConfigCenter.Instance is shared by all tests, so it is re-initialised for this
            // test's user before saving.
            ConfigCenter.Instance.Init();
            GridFieldManager.SaveGridFields("CommandManagerInfoView", "grid1", new[]
            {
                new GridFieldModel { DBGrid_column = "指令数量", Column_order = 0, Column_width = 80 },
                new GridFieldModel { DBGrid_column = "证券代码", Column_order = 1, Column_width = 60 },
                new GridFieldModel { DBGrid_column = "成交进度", Column_order = 2, Column_width = 0 },
            });
            // Initialised again so ApplyGridField reads the saved fields back from disk.
            ConfigCenter.Instance.Init();
            var columns = new List<Column>
            {
                new Column { Header = "证券代码" }, new Column { Header = "成交进度" }, new Column { Header = "新列" }, new Column { Header = "指令数量" },
            };

            // ApplyGridField matches each column to a saved field by header and reports the result
            // through the callback as (column, visible, place).
            bool applied = GridFieldManager.ApplyGridField("CommandManagerInfoView", "grid1", columns, c => c.Header, (c, visible, place) =>
            {
                c.Visible = visible;
                c.Place = place;
            });

            Assert.True(applied);
            // Saved columns take their saved order 0, 1, 2, and the unsaved "新列" goes after them.
            Assert.Equal(new[] { "指令数量", "证券代码", "成交进度", "新列" }, columns.OrderBy(c => c.Place).Select(c => c.Header));
            // Only the zero-width column is hidden; the unsaved column stays visible.
            Assert.Equal(new[] { true, true, false, true }, columns.OrderBy(c => c.Place).Select(c => c.Visible));
        }

        [Fact]
        public void GridWithoutSavedFieldsIsLeftAsItIs()
        {
            ConfigCenter.Instance.Init();
            var columns = new List<Column> { new Column { Header = "证券代码", Place = 4 } };

            // There are no saved fields for this view, so the call returns false and never runs
            // the callback.
            Assert.False(GridFieldManager.ApplyGridField("OtherView", "grid1", columns, c => c.Header, (c, visible, place) => c.Place = place));
            Assert.Equal(4, columns[0].Place);
        }

        [Fact]
        public void AddedMessagesAreKeptForThePanelAndAnnounced()
        {
            var center = new MessageLogCenter();
            MessageLogItem announced = null;
            // The handler keeps only the most recent message announced.
            center.MessageAdded += m => announced = m;

            // The line break "\r\n" becomes a single space in Text, and the message's Code comes
            // out as 1.
            center.AddErrorMessage("下单失败\r\n资金不足", 0, 1);
            // The object overload is used for a plain message.
            center.AddErrorMessage((object)"撤单成功");

            Assert.Equal(new[] { "下单失败 资金不足", "撤单成功" }, center.GetMessages().Select(m => m.Text));
            Assert.Equal(1, center.GetMessages()[0].Code);
            // The event fired for each add, and the last one wins.
            Assert.Equal("撤单成功", announced.Text);
        }

        [Fact]
        public void LoggerWritesTheLevelAndMessageToTodaysFile()
        {
            string text = "log line " + user;
            WELVAVEX.Client.Commom.LogHelper.Logger.Warn(text);
            WELVAVEX.Client.DataCenter.LogHelper.Logger.Error(text, new InvalidOperationException("boom"));

            // The file is named for the current day, under a log folder in the base directory.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Filtering on the unique text leaves this test's lines in write order: the warning
            // first, then the error.
            string[] lines = File.ReadAllLines(file).Where(l => l.Contains(text)).ToArray();
            Assert.Contains("WARN", lines[0]);
            Assert.Contains("ERROR", lines[1]);
            // Checked against the whole file, because the exception text need not be on the same
            // line as the message.
            Assert.Contains("boom", File.ReadAllText(file));
        }
    }
}
