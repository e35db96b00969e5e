/*
 * Backs a confirmation dialog that turns DirectRepaymentVoucherAccount rows into
 * RequesttdsecuL_4_156 condition-order requests. The constructor loads a setup template, sets a
 * default end date and trigger time, and builds the selectable five-minute trigger slots.
 * LoaderPreOrderInfos must then be called to apply the validity choice, offer the amount modes and
 * supply the rows. The five validity flags and CommandEndDate drive each other: setting a flag
 * moves the date, and the date clears the other flags. OKCommand runs DoOK, which validates the
 * input, confirms overwrites, fills PreOrderList, records the validity choice in the template and
 * calls Close(true).
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Data;
using System.Reflection;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Commom.LogHelper;
namespace WELVAVEX.Client.Rzrq
{
    public class ReturnSecuConfirmDlgViewModel :WELVAVEX.ClientPlugin.LDWindowViewModel
    {
        #region 字段
        /// <summary>
        /// Rows shown in the dialog, each of which becomes one request; LoaderPreOrderInfos
        /// replaces the whole collection.
        /// </summary>
        private ObservableCollection<DirectRepaymentVoucherAccount> preOrderInfosList = new ObservableCollection<DirectRepaymentVoucherAccount>();
        /// <summary>
        /// End of the validity period. InitDateTime writes this field directly, so the
        /// flag-clearing logic in the setter does not run at startup.
        /// </summary>
        private DateTime commandEndDate;
        /// <summary>
        /// One of five validity flags. The CommandEndDate setter keeps at most one of them true.
        /// </summary>
        private bool _IsSelectToday = true;
        private bool _IsSelectFive = false;
        private bool _IsSelectFifteen = false;
        private bool _IsSelectThirty = false;
        private bool _IsSelectLongTime = false;
        private ObservableCollection<TimeSpan> _TimeSpanList = new ObservableCollection<TimeSpan>();
        /// <summary>
        /// Working list filled by TimeSpanListInit; the bindable TimeSpanList is built as a copy of
        /// it.
        /// </summary>
        private List<TimeSpan> timeSpan = new List<TimeSpan>();
        private string _Unit;
        private double _MaxAvailable;
        private OrderQtyTypeInfo _qtyTypeInfo;
        private double _avail_cash;//委托金额
        private double _SmallChange;
        DateTime _SelectedReachTime;//触发时间
        private bool _IsQtyTypeInfo = false;
        string ErrorMsg = "";
        private ObservableCollection<OrderQtyTypeInfo> _QtyTypeInfos;
        private WELVAVEX.Client.DataCenter.ConfigType configtype = WELVAVEX.Client.DataCenter.ConfigType.RZRQZJHKyujingcedtzShezhi;
        /// <summary>
        /// Replaced in the constructor by the server-loaded template. InitCommonParam reads
        /// BuySelectTermOfValidity from it and SaveParam writes it back.
        /// </summary>
        private WELVAVEX.Client.DataCenter.SetupTemplateModel st = new WELVAVEX.Client.DataCenter.SetupTemplateModel();
        #endregion

        #region 构造函数
        public ReturnSecuConfirmDlgViewModel()
        {
            // The template has to be loaded here because InitCommonParam reads it later when
            // LoaderPreOrderInfos runs.
            st = WELVAVEX.Client.DataCenter.SetupTemplateHelper.LoadFromServer(configtype);
            InitDateTime();
            TimeSpanListInit();
        }
        #endregion

        #region 公有属性
        public ObservableCollection<DirectRepaymentVoucherAccount> PreOrderInfosList
        {
            get { return preOrderInfosList; }
            set { SetProperty(ref preOrderInfosList, value, "PreOrderInfosList"); }
        }
        
        /// <summary>
        /// Stays null until DoOK runs. After a cancelled or rejected confirm it is an empty list;
        /// after success it holds one request per row.
        /// </summary>
        public List<RequesttdsecuL_4_156> PreOrderList { get; set; }

        public DateTime CommandEndDate
        {
            get { return commandEndDate; }
            set
            {
                SetProperty(ref commandEndDate, value, "CommandEndDate"); 
                // When the new date matches one of the preset offsets, the other four flags are
                // cleared but the matching flag is not set. For example, today+5 clears Today,
                // Fifteen, Thirty and LongTime. Any other date clears all five. Setting a flag to
                // false does not move the date, so this setter never re-enters itself.
                if(CommandEndDate.Date == DateTime.Today)
                {
                    IsSelectFive = false;
                    IsSelectFifteen = false;
                    IsSelectThirty = false;
                    IsSelectLongTime = false;
                }
                else if(CommandEndDate.Date == DateTime.Today.AddDays(5))
                {
                    IsSelectToday = false;
                    IsSelectFifteen = false;
                    IsSelectThirty = false;
                    IsSelectLongTime = false;
                }
                else if (CommandEndDate.Date == DateTime.Today.AddDays(15))
                {
                    IsSelectToday = false;
                    IsSelectFive = false;
                    IsSelectThirty = false;
                    IsSelectLongTime = false;
                }
                else if (CommandEndDate.Date == DateTime.Today.AddDays(30))
                {
                    IsSelectToday = false;
                    IsSelectFive = false;
                    IsSelectFifteen = false;
                    IsSelectLongTime = false;
                }
                else if (CommandEndDate.Date == DateTime.Today.AddYears(80))
                {
                    IsSelectToday = false;
                    IsSelectFive = false;
                    IsSelectFifteen = false;
                    IsSelectThirty = false;
                }
                else
                {
                    IsSelectToday = false;
                    IsSelectFive = false;
                    IsSelectFifteen = false;
                    IsSelectThirty = false;
                    IsSelectLongTime = false;
                }
            }
        }

        /// <summary>
        /// Scratch value written by each flag setter. It keeps the current end hour so that a new
        /// day can be chosen without losing the time.
        /// </summary>
        public int hour { get; set; }

        public DateTime selectTime { get; set; }

        public bool IsSelectToday
        {
            get { return _IsSelectToday; }
            set
            {
                SetProperty(ref _IsSelectToday, value, "IsSelectToday");
                // Setting true rebuilds the end date on the target day at the current hour, with
                // minutes and seconds zeroed. The CommandEndDate setter then clears the other
                // flags. Setting false only stores the value.
                if (value)
                {
                    selectTime = DateTime.Today;
                    hour = CommandEndDate.Hour;
                    CommandEndDate = new DateTime(selectTime.Year, selectTime.Month, selectTime.Day, hour, 0, 0);
                }
            }
        }
        public bool IsSelectFive
        {
            get { return _IsSelectFive; }
            set
            {
                SetProperty(ref _IsSelectFive, value, "IsSelectFive");
                // For example, an end date of today 15:00 becomes today+5 at 15:00. That date
                // matches the five-day branch of the CommandEndDate setter, which clears the other
                // flags.
                if (value)
                {
                    selectTime = DateTime.Today.AddDays(5);
                    hour = CommandEndDate.Hour;
                    CommandEndDate = new DateTime(selectTime.Year, selectTime.Month, selectTime.Day, hour, 0, 0);
                }
            }
        }
        public bool IsSelectFifteen
        {
            get { return _IsSelectFifteen; }
            set
            {
                SetProperty(ref _IsSelectFifteen, value, "IsSelectFifteen");
                // Same pattern as the other flags, using an offset of 15 days.
                if (value)
                {
                    selectTime = DateTime.Today.AddDays(15);
                    hour = CommandEndDate.Hour;
                    CommandEndDate = new DateTime(selectTime.Year, selectTime.Month, selectTime.Day, hour, 0, 0);
                }
            }
        }
        public bool IsSelectThirty
        {
            get { return _IsSelectThirty; }
            set
            {
                SetProperty(ref _IsSelectThirty, value, "IsSelectThirty");
                // Same pattern as the other flags, using an offset of 30 days.
                if (value)
                {
                    selectTime = DateTime.Today.AddDays(30);
                    hour = CommandEndDate.Hour;
                    CommandEndDate = new DateTime(selectTime.Year, selectTime.Month, selectTime.Day, hour, 0, 0);
                }
            }
        }
        public bool IsSelectLongTime
        {
            get { return _IsSelectLongTime; }
            set
            {
                SetProperty(ref _IsSelectLongTime, value, "IsSelectLongTime");
                if (value)
                {
                    // Long-term uses today plus 80 years, which is the offset the CommandEndDate
                    // setter checks to keep this flag.
                    selectTime = DateTime.Today.AddYears(80);
                    hour = CommandEndDate.Hour;
                    CommandEndDate = new DateTime(selectTime.Year, selectTime.Month, selectTime.Day, hour,0,0);
                }
            }
        }

        public DateTime SelectedReachTime
        {
            get { return _SelectedReachTime; }
            set
            {
                SetProperty(ref _SelectedReachTime, value, "SelectedReachTime");
            }
        }
        public ObservableCollection<TimeSpan> TimeSpanList
        {
            get { return _TimeSpanList; }
            set
            {
                SetProperty(ref _TimeSpanList, value, "TimeSpanList");   
            }
        }
        public string Unit
        {
            get { return _Unit; }
            set { SetProperty(ref _Unit, value, "Unit"); }
        }
        public double MaxAvailable
        {
            get { return _MaxAvailable; }
            set { SetProperty(ref _MaxAvailable, value, "MaxAvailable"); }
        }

        public OrderQtyTypeInfo QtyTypeInfo
        {
            get { return _qtyTypeInfo; }
            set
            {
                SetProperty(ref _qtyTypeInfo, value, "QtyTypeInfo");

                if (value != null)
                {
                    // Codes 3 and 5 are percentages, with a step of 1 and a maximum of 100. Codes
                    // 2 and 6 are yuan amounts, with a step of 1000 and no practical cap
                    // (double.MaxValue). Any other code, or a null value, leaves Unit, SmallChange
                    // and MaxAvailable as they were.
                    switch (value.Qty_type)
                    {
                        case 2:
                            Unit = "元";
                            SmallChange = 1000;
                            MaxAvailable = double.MaxValue;
                            break;
                        case 3:
                            Unit = "%";
                            SmallChange = 1;
                            MaxAvailable = 100;
                            break;
                        case 5:
                            Unit = "%";
                            SmallChange = 1;
                            MaxAvailable = 100;
                            break;
                        case 6:
                            Unit = "元";
                            SmallChange = 1000;
                            MaxAvailable = double.MaxValue;
                            break;
                        default: break;
                    }
                }
            }
        }

        

        public double Avail_Cash
        {
            get { return _avail_cash; }
            set { SetProperty(ref _avail_cash, value, "Avail_Cash"); }
        }

        public double SmallChange
        {
            get { return _SmallChange; }
            set
            {
                SetProperty(ref _SmallChange, value, "SmallChange");
            }
        }
        /// <summary>
        /// 是否是QtyTypeInfo类型
        /// </summary>
        public bool IsQtyTypeInfo
        {
            get { return _IsQtyTypeInfo; }
            set { SetProperty(ref _IsQtyTypeInfo, value, "IsQtyTypeInfo"); }
        }
        /// <summary>
        /// 可用比例模式
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> QtyTypeInfos
        {
            get { return _QtyTypeInfos; }
            set { SetProperty(ref _QtyTypeInfos, value, "QtyTypeInfos"); }
        }

        private ICommand okCommand;

        public ICommand OKCommand
        {
            get
            {
                // The command is created on first access and then reused on every later access.
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoOK);
                }

                return okCommand;
            }
        } 
        #endregion

        #region 私有方法
        private void DoOK()
        {
            // The list is reset before any check, so an empty or rejected confirm leaves it empty
            // rather than holding an earlier batch.
            PreOrderList = new List<RequesttdsecuL_4_156>();

            if (PreOrderInfosList == null || PreOrderInfosList.Count == 0)
                return;
            var now = DateTime.Now;
            // The current time is truncated to the minute, so a trigger time in the current minute
            // is accepted. For example, at 10:07:45 a trigger of 10:07 passes and 10:06 is
            // rejected without closing the dialog.
            if (SelectedReachTime < new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0))
            {
                Alert("触发时间小于当前时间!");
                return;
            }

            List<string> conditionOrderCodeList = new List<string>();
            foreach (var item in PreOrderInfosList)
            {
                // Looks for an existing condition order with the same product, asset account and
                // exchange group. On a match, the row takes over that order number and the product
                // name is collected for the overwrite prompt.
                ConditionOrderRecordData data = ConditionOrderRecordDC.Ins.Find(o => o.ProductNo == item.Product_No
                    && o.AssetAccoNo == item.AssetAccoNo && o.ExchGroupNo == item.Exch_group_No);
                if (data != null)
                {
                    conditionOrderCodeList.Add(data.ProductName);
                    item.OrderNo = (int)(data.OrderNo);
                }
            }

            if (conditionOrderCodeList.Any())
            {
                // Any answer other than true aborts without closing, and PreOrderList stays empty.
                if (Confirm(string.Join(", ", conditionOrderCodeList) + "条件单已存在,确认更新?") != true)
                    return;
            }

            Operator operInfo = OperatorManager.Instance.GetOperatorInfo();

            foreach (var item in PreOrderInfosList)
            {
                item.OrderMsg = "条件单下达中。。。";
                RequesttdsecuL_4_156 trd = new RequesttdsecuL_4_156(operInfo.CommonDTO);
                trd.co_no = operInfo.CommonDTO.opor_co_no;
                trd.pd_no = item.Product_No;
                trd.asset_acco_no = item.AssetAccoNo;
                trd.exch_group_no = item.Exch_group_No;
                trd.stock_code = "zjhk01";
                trd.exch_no = 1;
                // A matched order number above zero is reused; otherwise a new batch number is
                // drawn from CommomDC.
                trd.order_no = item.OrderNo > 0 ? item.OrderNo : CommomDC.Ins.GetBizBatchNo(BizNoType.RZRQAOP);
                // Falls back to 0 when the code lookup or its CodeInfo yields null.
                trd.stock_code_no = CodeDC.Ins.FastFindFirst(1, "zjhk01")?.CodeInfo?.CodeNo ?? 0;
                // The trigger time is sent as an HHmm integer. For example, 14:35 becomes 1435 and
                // 09:30 becomes 930.
                trd.exec_time = int.Parse(SelectedReachTime.ToString("HHmm"));
                trd.order_dir = item.Direction;
                trd.opera_type = "1";
                trd.task_status = "1";
                // In amount-mode input the shared Avail_Cash and the chosen Qty_type apply to
                // every row, so QtyTypeInfo must be non-null on this path.
                if (IsQtyTypeInfo == true)
                {
                    trd.avail_cash = Avail_Cash;
                    trd.mul_acco_trd_qty = QtyTypeInfo.Qty_type;
                }
                else
                {
                    // Otherwise each row's own OrderQty is rounded to 2 decimals, away from zero,
                    // through decimal, and sent as type 2. For example, 1234.565 becomes 1234.57.
                    trd.avail_cash = (double)Math.Round((decimal)item.OrderQty, 2, MidpointRounding.AwayFromZero);
                    trd.mul_acco_trd_qty = 2;
                }
                AddPreOrderLog(trd);
                PreOrderList.Add(trd);
            }
            // The validity choice is recorded only after every request has been built, just before
            // the dialog closes.
            SaveParam();
            Close(true);
        }
        private void AddPreOrderLog(RequesttdsecuL_4_156 req)
        {
            var builder = new StringBuilder();
            // Writes every public property of the request with a non-null value as ",Name:value"
            // to one debug line. Null properties are skipped, and the text starts with a comma.
            PropertyInfo[] properties = req.GetType().GetProperties();
            if (properties != null && properties.Length > 0)
            {
                foreach (var propertyInfo in properties)
                {
                    object value = propertyInfo.GetValue(req, null);

                    if (value != null)
                    {
                        builder.Append("," + propertyInfo.Name + ":" + value.ToString());
                    }
                }
            }
            Logger.Debug("条件单下达确认生成:" + builder.ToString());
        }
        private void TimeSpanListInit()
        {
            timeSpan = new List<TimeSpan>();
            // Hours 9–16, with a minute index 0–11 multiplied by 5. The skips leave 09:30–11:30
            // and 13:00–16:10, with hour 12 dropped entirely. That gives 6+12+7+12+12+12+3 = 64
            // slots.
            foreach (var hour in Enumerable.Range(9, 8))
            {
                foreach (var minute in Enumerable.Range(0, 12))
                {
                    if (hour == 9 && minute < 6) continue;
                    if (hour == 11 && minute > 6) continue;
                    if (hour == 12) continue;
                    if (hour == 16 && minute > 2) continue;

                    timeSpan.Add(new TimeSpan(hour, minute * 5, 0));
                }
            }
            TimeSpanList = new ObservableCollection<TimeSpan>(timeSpan);
        }
        private void InitDateTime()
        {
            var now = DateTime.Now;
            // The default end is today at 15:00. Because flag setters keep the hour, every preset
            // date also ends at 15:00 unless the hour changes.
            commandEndDate = now.Date.AddHours(15);
            // The default trigger time is the current minute with seconds dropped, so it passes
            // the check in DoOK unless the minute rolls over first.
            SelectedReachTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
        }
        #endregion

        #region 公有方法

        public void LoaderPreOrderInfos(List<DirectRepaymentVoucherAccount> preOrderConfirmInfos)
        {
            // The validity choice is applied first. The amount modes offered are codes 5, 2, 6 and
            // 3, and no QtyTypeInfo is preselected.
            InitCommonParam();
            List<OrderQtyTypeInfo> newInfos = new List<OrderQtyTypeInfo>();
            newInfos.Add(new OrderQtyTypeInfo("可用比例", 5));
            newInfos.Add(new OrderQtyTypeInfo("绝对金额", 2));
            newInfos.Add(new OrderQtyTypeInfo("预留金额", 6));
            newInfos.Add(new OrderQtyTypeInfo("净值比例预留", 3));
            QtyTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(newInfos);

            PreOrderInfosList = new ObservableCollection<DirectRepaymentVoucherAccount>(preOrderConfirmInfos);
        }
        #endregion

        private void InitCommonParam()
        {
            // Maps template codes 1–5 to a validity flag; any other code selects today.
            switch (st.BuySelectTermOfValidity)
            {
                case 1://当日有效
                    IsSelectToday = true;
                    break;
                case 2://5日有效
                    IsSelectFive = true;
                    break;
                case 3://15日有效
                    IsSelectFifteen = true;
                    break;
                case 4://30日有效
                    IsSelectThirty = true;
                    break;
                case 5://长期有效
                    IsSelectLongTime = true;
                    break;
                default:
                    IsSelectToday = true;
                    break;
            }
            // This runs after the switch regardless of its choice. The dialog therefore opens with
            // long-term selected, the end date at today plus 80 years at the kept hour, and the
            // other four flags cleared by the CommandEndDate setter.
            IsSelectLongTime = true;//长期有效
        }
        private void SaveParam()
        {
            // The first true flag in the order Today, Five, Fifteen, Thirty, LongTime wins. If a
            // manually entered date has cleared all five flags, 1 is stored.
            st.BuySelectTermOfValidity = IsSelectToday == true ? 1
                    : IsSelectFive == true ? 2
                    : IsSelectFifteen == true ? 3
                    : IsSelectThirty == true ? 4
                    : IsSelectLongTime == true ? 5 : 1;
        }
    }
}
