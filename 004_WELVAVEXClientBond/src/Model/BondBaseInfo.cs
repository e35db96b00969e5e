/*
 * Builds a display model for a bond from a FuncpubL_1_84Model. The constructor first copies every
 * readable and writable property across by reflection, then fills string properties with formatted
 * values such as dates, day counts, prices and ratios with unit suffixes.
 */
using System;
using System.ComponentModel;
using WELVAVEX.Client.Contract;
using System.Windows;
using System.Reflection;
using System.Windows.Controls.Primitives;

using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Globalization;
using Telerik.Windows.Controls;


namespace WELVAVEX.Client.Bond.Model
{
    public class BondBaseInfo : FuncpubL_1_84Model, INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves all properties at their defaults; the display strings stay null.
        /// </summary>
        public BondBaseInfo()
        {
            
        }
        public BondBaseInfo(FuncpubL_1_84Model baseinfo)
        {
            // GetProperties lists the public instance properties of FuncpubL_1_84Model, including
            // inherited ones, so read-only properties are skipped by the check below.
            foreach (var p in typeof(FuncpubL_1_84Model).GetProperties())
            {
                if (p.CanRead && p.CanWrite)
                {
                    p.SetValue(this, p.GetValue(baseinfo,
                      null), null);
                }
            }

            BondLimit = baseinfo.bond_limit.ToString("N2") + "年";
            base.net_price_flag = baseinfo.net_price_flag;

            //剩余年限=（到期日期年-当前日期年）*365+到期日期天数-当前日期天数
            if (baseinfo.end_date>0)
            {
                // end_date holds a yyyyMMdd integer; PadLeft keeps it at eight digits, and
                // ParseExact throws if the digits do not form a valid date.
                DateTime t1 = DateTime.ParseExact(baseinfo.end_date.ToString().PadLeft(8, '0'), "yyyyMMdd",
                             System.Globalization.DateTimeFormatInfo.InvariantInfo,
                             System.Globalization.DateTimeStyles.AllowWhiteSpaces);

                EndDate = DateTime.ParseExact(baseinfo.end_date.ToString().PadLeft(8, '0'), "yyyyMMdd",
                            System.Globalization.DateTimeFormatInfo.InvariantInfo,
                            System.Globalization.DateTimeStyles.AllowWhiteSpaces).ToString("yyyy/MM/dd");
                // Treats every year as 365 days. For an end date of 2026/03/01 (day 60) with today
                // 2025/12/31 (day 365), (1)*365+60-365 gives 60.
                int days = (t1.Year - DateTime.Now.Year) * 365 + t1.DayOfYear - DateTime.Now.DayOfYear;
                // The "N" format uses the current culture with two decimals, so 60 becomes
                // "60.00".
                LastDate = days.ToString("N") + "天";
            }
            else
            {
                // A zero or negative end_date is shown raw, for example "0".
                EndDate = baseinfo.end_date.ToString();
                LastDate = "-";
            }
            
            IssuePrice = baseinfo.issue_price.ToString("N") + "元";
            ImpawnRatio = baseinfo.impawn_ratio.ToString("N");
            // The ratio is scaled by 100, so 0.035 becomes "3.50%".
            IntrstRatio = (baseinfo.intrst_ratio * 100).ToString("N") + "%";
            BondAccrIntrst = baseinfo.bond_accr_intrst.ToString() + "元";
            if (baseinfo.next_value_date != 0)
            {
                NextValueDate = DateTime.ParseExact(baseinfo.next_value_date.ToString().PadLeft(8, '0'), "yyyyMMdd",
                                System.Globalization.DateTimeFormatInfo.InvariantInfo,
                                System.Globalization.DateTimeStyles.AllowWhiteSpaces).ToString("yyyy/MM/dd");
            }
            else
            {
                // A zero next_value_date yields the literal "0" rather than a formatted date.
                NextValueDate = "0";
            }
            
        }
        public string BondLimit { get; set; }
        public string LastDate { get; set; }
        public string EndDate { get; set; }
        public string IssuePrice { get; set; }
        public string NetPriceFlag { get; set; }
        public string ImpawnRatio { get; set; }
        public string IntrstRatio { get; set; }
        public string BondAccrIntrst { get; set; }
        public string NextValueDate { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
