/*
 * Builds display strings for a bond's details from either a CodeInfo record or an existing
 * FuncpubL_1_84Model, adding unit suffixes such as 年, 元, 天 and %. Dates arrive as integers in
 * yyyyMMdd form and are left-padded to eight digits before parsing, then shown as yyyy/MM/dd. Both
 * constructors derive the same display fields in much the same way; the string properties are
 * plain auto-properties.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data;
using Telerik.Windows.Controls;

namespace TradeBase.BaseInfo
{
	public class BondBaseInfo : FuncpubL_1_84Model,INotifyPropertyChanged
	{

		public BondBaseInfo()
		{
		}
		/// <summary>
		/// If codeinfo or its BondInfo is null, every display property stays null.
		/// </summary>
		public BondBaseInfo(CodeInfo codeinfo)
		{
			if (codeinfo != null)
			{

				stock_name = codeinfo.Name;
				if (codeinfo.BondInfo != null)
				{
					bond_rate_type = codeinfo.BondInfo.BondRateType;
					BondLimit = (codeinfo.BondInfo.BondLimit).ToString("N2") + "年";
					pay_inteval = (codeinfo.BondInfo.PayInteval);
					// EndDate first holds the raw integer text; the branch below reparses that
					// text and replaces it with the formatted date.
					EndDate = codeinfo.BondInfo.EndDate.ToString();
					BondAccrIntrst = codeinfo.BondInfo.BondAccrIntrst.ToString();
					net_price_flag = codeinfo.BondInfo.NetPriceFlag;
					if (codeinfo.BondInfo.EndDate > 0)
					{
						DateTime datetime = DateTime.ParseExact(EndDate.ToString().PadLeft(8, '0'), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
						EndDate = DateTime.ParseExact(EndDate.ToString().PadLeft(8, '0'), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces).ToString("yyyy/MM/dd");
						// Approximates the days remaining by treating every year as 365 days, e.g.
						// an end date of 2025/03/01 (day 60) seen on 2024/12/31 (day 366) gives
						// 365 + 60 - 366 = 59.
						LastDate = ((((datetime.Year - DateTime.Now.Year) * 365) + datetime.DayOfYear) - DateTime.Now.DayOfYear).ToString("N") + "天";
					}
					else { LastDate = "-"; }


					IssuePrice = (codeinfo.BondInfo.IssuePrice).ToString("N") + "元";
					ImpawnRatio = (codeinfo.BondInfo.ImpawnRatio).ToString("N");
					// The ratio is held as a fraction, so 0.035 becomes "3.50%" under the usual
					// two-decimal N format.
					IntrstRatio = (codeinfo.BondInfo.IntrstRatio * 100).ToString("N") + "%";
					bond_accr_intrst = codeinfo.BondInfo.BondAccrIntrst;
					// Replaces the unsuffixed text set earlier with the 元 form.
					BondAccrIntrst = (codeinfo.BondInfo.BondAccrIntrst).ToString() + "元";


					// A zero date is shown as the literal "0" rather than parsed.
					if (codeinfo.BondInfo.NextValueDate != 0)
                    {
						NextValueDate = DateTime.ParseExact(codeinfo.BondInfo.NextValueDate.ToString().PadLeft(8, '0'), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces).ToString("yyyy/MM/dd");
					}
					else
						NextValueDate = "0";

				}
			}
		}


		/// <summary>
		/// Copies each readable and writable public property of the base model from baseinfo by
		/// reflection, then derives the display strings; baseinfo must not be null.
		/// </summary>
		public BondBaseInfo(FuncpubL_1_84Model baseinfo)
		{
			foreach (PropertyInfo p in typeof(FuncpubL_1_84Model).GetProperties())
			{
				if (p.CanRead & p.CanWrite)
					p.SetValue(this, p.GetValue(baseinfo, null), null);
			}

			BondLimit = (baseinfo.bond_limit).ToString("N2") + "年";
			net_price_flag = baseinfo.net_price_flag;
			if (baseinfo.end_date > 0)
			{
				DateTime datetime = DateTime.ParseExact(baseinfo.end_date.ToString().PadLeft(8, '0'), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
				EndDate = DateTime.ParseExact(baseinfo.end_date.ToString().PadLeft(8, '0'), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces).ToString("yyyy/MM/dd");
				LastDate = ((((datetime.Year - DateTime.Now.Year) * 365) + datetime.DayOfYear) - DateTime.Now.DayOfYear).ToString("N") + "天";
			}
			else
			{ EndDate = baseinfo.end_date.ToString(); LastDate = "-"; }
			IssuePrice = (baseinfo.issue_price).ToString("N") + "元";
			ImpawnRatio = (baseinfo.impawn_ratio).ToString("N");
			IntrstRatio = (baseinfo.intrst_ratio * 100).ToString("N") + "%";
			BondAccrIntrst = (baseinfo.bond_accr_intrst).ToString() + "元";
			if (baseinfo.next_value_date != 0)
			{
				NextValueDate = DateTime.ParseExact(baseinfo.next_value_date.ToString().PadLeft(8, '0'), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces).ToString("yyyy/MM/dd");
			}
			else
				NextValueDate = "0";
		}
		public string BondLimit { get; set; }
		public String LastDate { get; set; }
		public String EndDate { get; set; }
		public String IssuePrice { get; set; }
		public String NetPriceFlag { get; set; }
		public String ImpawnRatio { get; set; }
		public String IntrstRatio { get; set; }
		public String BondAccrIntrst { get; set; }
		public String NextValueDate { get; set; }
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged for the given name only when there are subscribers.
		/// </summary>
		private void Changed(string PropertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
			}
		}




	}
}
