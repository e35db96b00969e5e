/*
 * Puts one reminder row through two task-record updates: the newer one (UpdateTimes 2) replaces
 * its text and remaining time, and the older one (UpdateTimes 1) is ignored. RowId keeps the
 * constructor's 7 throughout.
 */
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.HomePage.Model;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The home page's reminder rows (013) as the server's task records update them.
    /// </summary>
    public class HomePageTests
    {
        [Fact]
        public void ReminderRowTakesTheNewestTaskRecordAndFlagsTheLastFiveMinutes()
        {
            var row = new RemandModel(new OptTaskInfoModel { RowId = 7, MarkInfo = "call", RemandTime = 600 });

            row.UpdataByBaseModel(new OptTaskInfoModel { RowId = 8, MarkInfo = "call back&id=1", RemandTime = 299, UpdateTimes = 2 });
            row.FormatMarkInfo();
            row.UpdataByBaseModel(new OptTaskInfoModel { MarkInfo = "older", RemandTime = 900, UpdateTimes = 1 });

            Assert.Equal(7, row.RowId);
            Assert.Equal("call back", row.MarkInfo);
            Assert.True(row.IsRemand);
            // 299 seconds is 4 min 59 s. Being under five minutes, it also sets IsRemand.
            Assert.Equal("4:59", row.RemandTimeStr);
        }
    }
}
