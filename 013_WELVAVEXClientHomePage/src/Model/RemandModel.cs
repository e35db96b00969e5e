/*
 * Holds one task entry for binding, filled from an OptTaskInfoModel either by the constructor or
 * later by UpdataByBaseModel. Several setters derive display values: BusiMenuNo looks up
 * BusiMenuName through MenuHelper, LogLevel sets the StrLogLevel text, and RemandTime sets both
 * RemandTimeStr and the IsRemand flag. UpdataByBaseModel compares the incoming UpdateTimes counter
 * with the last one applied and ignores lower counts, so an older copy cannot overwrite newer
 * values.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;

namespace WELVAVEX.Client.HomePage.Model
{
    public class RemandModel:BindableBase
    {
        /// <summary>
        /// Last UpdateTimes value applied; the constructor leaves it at 0, so the first update with
        /// a count of 0 or more is accepted.
        /// </summary>
        private int update_times = 0;
        public long _RowId;
        private OptTaskType _logLevel;
        private string strLogLevel;
        public int _ExecDate;
        public int _ExecTime;
        private Int32 _compleDate;
        private Int32 _compleTime;
        public string _MarkInfo;
        public int _BusiMenuNo;
        private string _BusiMenuName;
        public bool _IsRemand = false;
        public int _RemandTime;
        public string _RemandTimeStr;


        public long RowId
        {
            get { return _RowId; }
            set
            {
                SetProperty(ref _RowId, value);
            }
        }
        public string CorrelationRowID { get; set; }
        public string MenuName { get; set; }
        public int OporCoNo { get; set; }
        public int OporNo { get; set; }
        public OptTaskType LogLevel
        {
            get { return _logLevel; }
            set
            {
                // Only Once and Daily have texts; any other value keeps whatever StrLogLevel held
                // before.
                switch (value)
                {
                    case OptTaskType.Once:
                        StrLogLevel = "单次";
                        break;
                    case OptTaskType.Daily:
                        StrLogLevel = "每天";
                        break;
                    default:
                        break;
                }
                // Assigned directly rather than through SetProperty, so bindings to LogLevel
                // itself get no change notice; only StrLogLevel does.
                _logLevel = value;
            }
        }
        public string StrLogLevel
        {
            get { return strLogLevel; }
            set { SetProperty(ref strLogLevel, value); }
        }
        public int ExecDate
        {
            get { return _ExecDate; }
            set
            {
                SetProperty(ref _ExecDate, value);
            }
        }
        public int ExecTime
        {
            get { return _ExecTime; }
            set
            {
                SetProperty(ref _ExecTime, value);
            }
        }
        public int CompleDate
        {
            get { return _compleDate; }
            set
            {
                SetProperty(ref _compleDate, value);
            }
        }
        public int CompleTime
        {
            get { return _compleTime; }
            set
            {
                SetProperty(ref _compleTime, value);
            }
        }
        public string MarkInfo
        {
            get { return _MarkInfo; }
            set
            {
                SetProperty(ref _MarkInfo, value);
            }
        }
        public string RealMakrInfo { get; set; }
        public int BusiMenuNo
        {
            get { return _BusiMenuNo; }
            set
            {
                // The lookup runs on every set, even when the number is unchanged, and before the
                // number itself is stored.
                BusiMenuName = WELVAVEX.Client.HomePage.MenuHelper.Instance.GetMenuName(value);
                SetProperty(ref _BusiMenuNo, value);
            }
        }
        public string BusiMenuName
        {
            get { return _BusiMenuName; }
            set
            {
                SetProperty(ref _BusiMenuName, value);
            }
        }

        public bool IsRemand
        {
            get { return _IsRemand; }
            set
            {
                SetProperty(ref _IsRemand, value);
            }
        }

        public bool _IsHaveConfirm = true;
        public bool IsHaveConfirm
        {
            get { return _IsHaveConfirm; }
            set
            {
                SetProperty(ref _IsHaveConfirm, value);
            }
        }

        public int RemandTime
        {
            get { return _RemandTime; }
            set
            {
                // The flag follows the value on each set: 299 sets IsRemand true, 300 and above
                // set it false.
                if (value < 300)
                {
                    IsRemand = true;
                }
                else
                {
                    IsRemand = false;
                }
                // Whole sixties before the colon and the rest padded to two digits: 125 gives
                // "2:05", 60 gives "1:00".
                RemandTimeStr = (value / 60) + ":" + (value % 60).ToString().PadLeft(2, '0');

                SetProperty(ref _RemandTime, value);
            }
        }

        public string RemandTimeStr
        {
            get { return _RemandTimeStr; }
            set
            {
                SetProperty(ref _RemandTimeStr, value);
            }
        }

        public RemandModel()
        {

        }

        public RemandModel(OptTaskInfoModel basemodel)
        {
            // Unlike UpdataByBaseModel, this copies RowId but does not record UpdateTimes.
            RowId = (long)basemodel.RowId;
            BusiMenuNo = basemodel.BusiMenuNo;
            ExecDate = basemodel.ExecDate;
            ExecTime = basemodel.ExecTime;
            CompleDate = basemodel.CompleDate;
            CompleTime = basemodel.CompleTime;
            LogLevel = basemodel.LogLevel;
            RealMakrInfo = basemodel.RealMakrInfo;
            MarkInfo = basemodel.MarkInfo;
            OporCoNo = basemodel.OporCoNo;
            OporNo = basemodel.OporNo;
            // Set last, but its derived IsRemand and RemandTimeStr do not depend on the other
            // fields, so the order here does not matter for them.
            RemandTime = basemodel.RemandTime;
        }

        public void UpdataByBaseModel(OptTaskInfoModel basemodel)
        {
            // Equal counts still apply, so resending the same version refreshes the fields; only
            // strictly lower counts are dropped.
            if (basemodel.UpdateTimes < this.update_times)
                return;

            update_times = basemodel.UpdateTimes;
            // RowId is not copied, so the entry keeps the id given at construction.
            BusiMenuNo = basemodel.BusiMenuNo;
            ExecDate = basemodel.ExecDate;
            ExecTime = basemodel.ExecTime;
            CompleDate = basemodel.CompleDate;
            CompleTime = basemodel.CompleTime;
            RealMakrInfo = basemodel.RealMakrInfo;
            MarkInfo = basemodel.MarkInfo;
            LogLevel = basemodel.LogLevel;
            OporCoNo = basemodel.OporCoNo;
            OporNo = basemodel.OporNo;
            RemandTime = basemodel.RemandTime;

        }

        /// <summary>
        /// Cuts MarkInfo at the first "&amp;": "abc&amp;def" becomes "abc", and text without
        /// "&amp;" is left as is. MarkInfo must not be null here, since Contains is called on it
        /// directly, and RealMakrInfo is not touched.
        /// </summary>
        public void FormatMarkInfo()
        {
            if (MarkInfo.Contains("&"))
            {
                MarkInfo = MarkInfo.Substring(0, MarkInfo.IndexOf("&"));
            }
        }
    }
}
