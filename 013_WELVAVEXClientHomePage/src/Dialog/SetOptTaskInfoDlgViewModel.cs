/*
 * Backs a dialog that creates or edits one reminder task held in a RemandModel. The constructor
 * decodes the incoming model in three parts. It turns the integer ExecDate and ExecTime into
 * DateTime properties. It maps the sentinel menu numbers 9993 to 9999 onto a task type. It splits
 * RealMakrInfo at '&' into the user's text and a JSON parameter string, which AnalysisParam reads
 * back into the editable properties. Setting TaskTypeInfo switches the visibility flags and fills
 * the comparison list when it is empty. DoSave checks the input, writes type-specific fields back
 * into the same RemandModel instance and closes the dialog with true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.HomePage.Model;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.MsgDC;

namespace WELVAVEX.Client.HomePage.Dialog
{
    /// <summary>
    /// Each bindable property passes its own name to SetProperty from LDWindowViewModel. RemandInfo
    /// is the object the dialog edits, and DoSave writes the result straight into it.
    /// </summary>
    public class SetOptTaskInfoDlgViewModel : LDWindowViewModel
    {
        private RemandModel remandInfo = new RemandModel();//提醒信息

        /// <summary>
        /// Holds the JSON part found after the first '&amp;' of RealMakrInfo. Only the constructor
        /// writes it, and it hands the value to AnalysisParam.
        /// </summary>
        private string contrlParam;

        private bool isProfitVisility;

        private bool isDateVisility;

        private bool isNavFloatVisility;

        private bool isTimeVisility;

        private bool isStrategyRemindVisility;

        private bool isSpanRemindVisility;

        private bool isTaskTypeVisility;

        private bool isSingleStockRemindVisility;

        private bool isRiseFallTypeVisility;

        /// <summary>
        /// Holds the fixed list of eight task types built in the constructor. Their Qty_type codes
        /// run from 1 to 8.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> taskTypeInfos;

        private OrderQtyTypeInfo taskTypeInfo;

        /// <summary>
        /// Only the constructor sets these three date fields. DoSave reads EndDate and EndTime only
        /// for scheduled tasks, meaning types 1 and 2 or no type at all.
        /// </summary>
        private DateTime _MinStartDate;
        private DateTime _EndDate;
        private DateTime _EndTime;

        
        /// <summary>
        /// IsEvery and IsSingle start as opposites. IsRise, IsFall and IsRiseFall encode the
        /// direction filter of the price-change task as 1, 2 and 0.
        /// </summary>
        private bool _isevery;
        private bool _isSingle;
        private bool _isRise;
        private bool _isFall;
        private bool _isRiseFall;

        private CodeInfo selectedContractCode;//选择的合约相关代码

        /// <summary>
        /// Shared by several task types: a percentage for types 3, 4, 6 and 7, and for type 5 the
        /// value stored under the JSON key "TimeSpan".
        /// </summary>
        private double floatPercent;

        /// <summary>
        /// Stays null until a comparison is chosen or parsed. The DirTypeInfo getter then returns
        /// _defualtType, whose Qty_type is 0.
        /// </summary>
        private OrderQtyTypeInfo _dirTypeInfo;

        private readonly OrderQtyTypeInfo _defualtType = new OrderQtyTypeInfo("不比较", 0);//默认

        /// <summary>
        /// Starts empty. The TaskTypeInfo setter fills it the first time it selects a type that
        /// needs a comparison.
        /// </summary>
        private ObservableCollection<OrderQtyTypeInfo> _dirTypeInfos = new ObservableCollection<OrderQtyTypeInfo>();//比较方式

        /// <summary>
        /// Built by InitMenu, so it holds only the permitted menus plus a leading entry whose tag
        /// is 0.
        /// </summary>
        private ObservableCollection<RemandMenuModel> showColumnInfos = new ObservableCollection<RemandMenuModel>();

        private RemandMenuModel selectedShowColumnInfo;

        private bool isRemindLimitPriceType;

        private double singleStockRemind;

        public SetOptTaskInfoDlgViewModel(RemandModel remandinfo)
        {
            ClearSelectionCommand = new DelegateCommand<object>(OnClearSelectionCommandExecuted);//选择框

            // Now is read once, so the default date and time in the new model both come from the
            // same moment.
            DateTime n = DateTime.Now;
            // A null argument becomes a new daily task at the current date and time with menu 0.
            // Menu 0 matches no sentinel value, so the task falls through to the regular type.
            if (remandinfo == null)
            {
                remandinfo = new RemandModel
                {
                    LogLevel = OptTaskType.EveryDay,//日志级别（0＝一次；1＝天天）
                    ExecDate = int.Parse(n.ToString("yyyyMMdd")),//执行日期
                    ExecTime = int.Parse(n.ToString("HHmmss")),//执行时间
                    BusiMenuNo = 0  //菜单编号
                };
            }
            // These menu numbers mark typed tasks, whose ExecDate is not used on load. The date
            // fields default to today, and only the time of day is decoded from ExecTime. DoSave
            // stores ExecTime 0 for types 3 to 8, which decodes to midnight.
            if (remandinfo.BusiMenuNo == 9999 || remandinfo.BusiMenuNo == 9998 || remandinfo.BusiMenuNo == 9997 || remandinfo.BusiMenuNo == 9996 || remandinfo.BusiMenuNo == 9995 || remandinfo.BusiMenuNo == 9994 || remandinfo.BusiMenuNo == 9993)//周期提醒$缴款提醒$涨跌幅提醒$策略执行提醒
            {
                EndDate = DateTime.Now;
                MinStartDate = DateTime.Now;
                // ExecTime is an HHmmss integer that loses its leading zero. For example, 93005 is
                // padded to "093005" and splits into 09, 30 and 05, giving 09:30:05 today.
                EndTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, int.Parse(remandinfo.ExecTime.ToString().PadLeft(6, '0').Substring(0, 2)), int.Parse(remandinfo.ExecTime.ToString().PadLeft(6, '0').Substring(2, 2)), int.Parse(remandinfo.ExecTime.ToString().PadLeft(6, '0').Substring(4, 2)));//加上时间
            }
            else
            {
                // ExecDate must be an eight-digit yyyyMMdd integer with no padding. Digits 0 to 3
                // give the year, 4 to 5 the month and 6 to 7 the day, so a shorter value makes
                // Substring or the DateTime constructor throw.
                EndDate = new DateTime(int.Parse(remandinfo.ExecDate.ToString().Substring(0, 4)), int.Parse(remandinfo.ExecDate.ToString().Substring(4, 2)), int.Parse(remandinfo.ExecDate.ToString().Substring(6, 2)));//加上时间
                MinStartDate = DateTime.Now;
                // Combines the date decoded above with the padded HHmmss time, using the same rule
                // as the sentinel branch.
                EndTime = new DateTime(int.Parse(remandinfo.ExecDate.ToString().Substring(0, 4)), int.Parse(remandinfo.ExecDate.ToString().Substring(4, 2)), int.Parse(remandinfo.ExecDate.ToString().Substring(6, 2)), int.Parse(remandinfo.ExecTime.ToString().PadLeft(6, '0').Substring(0, 2)), int.Parse(remandinfo.ExecTime.ToString().PadLeft(6, '0').Substring(2, 2)), int.Parse(remandinfo.ExecTime.ToString().PadLeft(6, '0').Substring(4, 2)));//加上时间
            }
            // The two repetition flags are set as opposites here. DoSave reads only IsEvery.
            IsEvery = remandinfo.LogLevel == OptTaskType.EveryDay;//日志级别（0＝一次；1＝天天）
            IsSingle = !IsEvery;
            // Sets the default of reporting both rise and fall. AnalysisParam overwrites all three
            // direction flags when a price-change task is loaded.
            IsRiseFall = true;


            // RemandInfo must be set before InitMenu, because InitMenu preselects the menu whose
            // tag equals RemandInfo.BusiMenuNo.
            RemandInfo = remandinfo;//提醒款信息赋值
            InitMenu();

            // These Qty_type codes pair with the sentinel menu numbers DoSave writes: 1 with 9999,
            // 3 with 9998, 4 with 9997, 5 with 9996, 6 with 9995, 7 with 9994 and 8 with 9993.
            // Code 2 keeps a real menu number.
            TaskTypeInfos=new ObservableCollection<OrderQtyTypeInfo>();
            var model2 = new OrderQtyTypeInfo("缴款提醒",1);
            TaskTypeInfos.Add(model2);
            var model = new OrderQtyTypeInfo("常规任务", 2);
            TaskTypeInfos.Add(model);
            model = new OrderQtyTypeInfo("盈亏提醒", 3);
            TaskTypeInfos.Add(model);
            var model3 = new OrderQtyTypeInfo("净值波动预警", 4);
            TaskTypeInfos.Add(model3);
            var model4 = new OrderQtyTypeInfo("策略执行提醒", 5);
            TaskTypeInfos.Add(model4);
            var model5 = new OrderQtyTypeInfo("涨跌幅提醒", 6);
            TaskTypeInfos.Add(model5);
            var model6 = new OrderQtyTypeInfo("手工执行条件单提醒", 7);
            TaskTypeInfos.Add(model6);
            var model7 = new OrderQtyTypeInfo("资金变动提醒", 8);
            TaskTypeInfos.Add(model7);
            if (remandinfo != null && remandInfo.BusiMenuNo == 9999)//缴款提醒
            {
                // Assigning TaskTypeInfo runs its setter, which sets the visibility flags for this
                // type.
                TaskTypeInfo = TaskTypeInfos.FirstOrDefault(p => p.Qty_type == 1);
                
            }
            else if (remandinfo != null && remandInfo.BusiMenuNo == 9998) //盈亏提醒
            {
                // The type is set before AnalysisParam for two reasons. AnalysisParam branches on
                // TaskTypeInfo.Qty_type, and the setter fills DirTypeInfos, which the Dir lookup
                // searches.
                TaskTypeInfo = TaskTypeInfos.FirstOrDefault(p => p.Qty_type == 3);
                
                // RealMakrInfo holds "text&json". For example, "check&{...}" puts "check" into
                // MarkInfo for editing and passes "{...}" to AnalysisParam.
                if (!string.IsNullOrWhiteSpace(remandinfo.RealMakrInfo) &&
                    remandinfo.RealMakrInfo.Contains('&'))
                {
                    var spilsts = remandinfo.RealMakrInfo.Split('&');
                    remandinfo.MarkInfo = spilsts[0];
                    if (spilsts.Length > 1)
                    {
                        contrlParam = spilsts[1];
                        //解析
                        AnalysisParam(contrlParam);
                    }
                    else
                    {
                        DirTypeInfo = DirTypeInfos.FirstOrDefault(p => p.Qty_type == 1);
                    }
                }
            }
            else if (remandinfo != null && remandInfo.BusiMenuNo == 9997) //净值预警
            {
                // Net-value warning: decoded the same way as the profit branch, but the type-4
                // parameters carry only Dir and FloatPercent.
                TaskTypeInfo = TaskTypeInfos.FirstOrDefault(p => p.Qty_type == 4);
                
                if (!string.IsNullOrWhiteSpace(remandinfo.RealMakrInfo) &&
                    remandinfo.RealMakrInfo.Contains('&'))
                {
                    var spilsts = remandinfo.RealMakrInfo.Split('&');
                    remandinfo.MarkInfo = spilsts[0];
                    if (spilsts.Length > 1)
                    {
                        contrlParam = spilsts[1];
                        //解析
                        AnalysisParam(contrlParam);
                    }
                    else
                    {
                        DirTypeInfo = DirTypeInfos.FirstOrDefault(p => p.Qty_type == 1);
                    }
                }
            }
            else if (remandinfo != null && remandInfo.BusiMenuNo == 9996) //策略执行
            {
                // For the strategy, price-change, manual-order and fund-change branches,
                // RealMakrInfo is split with no empty check. When there is no '&', the whole
                // string becomes MarkInfo and nothing is parsed.
                TaskTypeInfo = TaskTypeInfos.FirstOrDefault(p => p.Qty_type == 5);
                var spilsts = remandinfo.RealMakrInfo.Split('&');
                remandinfo.MarkInfo = spilsts[0];
                if (spilsts.Length > 1)
                {
                    contrlParam = spilsts[1];
                    //解析
                    AnalysisParam(contrlParam);
                }
            }
            else if (remandinfo != null && remandinfo.BusiMenuNo == 9995) //涨跌幅
            {
                TaskTypeInfo = TaskTypeInfos.FirstOrDefault(p => p.Qty_type == 6);
                // This branch and the two after it use the RemandInfo property instead of the
                // parameter. Both refer to the same object after the assignment above.
                var spilsts = RemandInfo.RealMakrInfo.Split('&');
                RemandInfo.MarkInfo = spilsts[0];
                if (spilsts.Length > 1)
                {
                    contrlParam = spilsts[1];
                    //解析
                    AnalysisParam(contrlParam);
                }
            }
            else if (remandinfo != null && remandinfo.BusiMenuNo == 9994) //手工执行条件单提醒
            {
                TaskTypeInfo = TaskTypeInfos.FirstOrDefault(p => p.Qty_type == 7);
                var spilsts = RemandInfo.RealMakrInfo.Split('&');
                RemandInfo.MarkInfo = spilsts[0];
                if (spilsts.Length > 1)
                {
                    contrlParam = spilsts[1];
                    //解析
                    AnalysisParam(contrlParam);
                }
            }
            else if (remandinfo != null && remandinfo.BusiMenuNo == 9993) //资金变动提醒
            {
                TaskTypeInfo = TaskTypeInfos.FirstOrDefault(p => p.Qty_type == 8);
                var spilsts = RemandInfo.RealMakrInfo.Split('&');
                RemandInfo.MarkInfo = spilsts[0];
                if (spilsts.Length > 1)
                {
                    contrlParam = spilsts[1];
                    //解析
                    AnalysisParam(contrlParam);
                }
            }
            //默认常规提醒
            else
            {
                // Any other menu number, including 0 from the default model, selects the regular
                // task.
                TaskTypeInfo = TaskTypeInfos.FirstOrDefault(p => p.Qty_type == 2);
            }
        }

        /// <summary>
        /// Reads the JSON keys that belong to the current task type back into the editable
        /// properties. Type 8, type 1 and type 2 have no branch, so their parameters are ignored.
        /// </summary>
        private void AnalysisParam(string param)
        {
            if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 7)
            {
                // Type 7 stores only a percentage.
                FloatPercent = Double.Parse(JSONHelper.ReadValueFromJSON("FloatPercent",param));
            }
            else if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 6)
            {
                var Dir = JSONHelper.ReadValueFromJSON("Dir", param);
                // Dir is compared as text against each comparison code. If no entry matches, the
                // first entry of the list is used.
                DirTypeInfo = DirTypeInfos.FirstOrDefault(p => p.Qty_type.ToString() == Dir);
                if (DirTypeInfo == null)
                {
                    DirTypeInfo = DirTypeInfos.FirstOrDefault();
                }
                FloatPercent = Double.Parse(JSONHelper.ReadValueFromJSON("FloatPercent", param));
                //单只股票提醒幅度
                SingleStockRemind = double.Parse(JSONHelper.ReadValueFromJSON("SingleStockRemind",param));
                // sb starts at 0, the code for both directions. With 1 only IsRise is true and
                // with 2 only IsFall, which is the inverse of the encoding in DoSave.
                int sb = 0;
                JSONHelper.TryReadValueFromJSON("RaiseFallType", param, ref sb, 0);
                IsFall = (sb == 2);
                IsRise = (sb == 1);
                IsRiseFall = (sb == 0);
            }
            else if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 5)
            {
                // Type 5 keeps its "TimeSpan" value in FloatPercent, which is the same property
                // DoSave encodes for this type.
                FloatPercent = Double.Parse(JSONHelper.ReadValueFromJSON("TimeSpan", param));
                
            }
            else if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 4)
            {
                var Dir = JSONHelper.ReadValueFromJSON("Dir", param);
                DirTypeInfo = DirTypeInfos.FirstOrDefault(p => p.Qty_type.ToString() == Dir);
                if (DirTypeInfo == null)
                {
                    DirTypeInfo = DirTypeInfos.FirstOrDefault();
                }
                FloatPercent = Double.Parse(JSONHelper.ReadValueFromJSON("FloatPercent", param));
            }
            else if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 3)
            {
                //合约
                var ctrid = JSONHelper.ReadValueFromJSON("StockCode", param);

                // The contract is looked up by exchange number and code. If nothing is found,
                // SelectedContractCode becomes null, and DoSave then refuses to save until a
                // contract is chosen.
                var exchNo = int.Parse(JSONHelper.ReadValueFromJSON("ExchNo", param));

                var item = CodeDC.Ins.FastFindFirst(exchNo, ctrid);
                SelectedContractCode = item != null ? item.CodeInfo : null;

                var Dir = JSONHelper.ReadValueFromJSON("Dir", param);
                DirTypeInfo = DirTypeInfos.FirstOrDefault(p => p.Qty_type.ToString() == Dir);
                if (DirTypeInfo == null)
                {
                    DirTypeInfo = DirTypeInfos.FirstOrDefault();
                }
                // An empty or whitespace FloatPercent is read as "0", so the parse sees a number
                // in that case.
                FloatPercent = Double.Parse(string.IsNullOrWhiteSpace(JSONHelper.ReadValueFromJSON("FloatPercent", param)) ? "0" : JSONHelper.ReadValueFromJSON("FloatPercent", param));
            }
        }

        #region 属性
        /// <summary>
        /// 盈亏预警
        /// </summary>
        public Boolean IsProfitVisility
        {
            get
            {
                // In this class, the nine Is...Visility flags are written only by the TaskTypeInfo
                // setter, which sets all of them on each type change.
                return isProfitVisility;
            }
            set
            {
                this.SetProperty<bool>(ref isProfitVisility, value, "IsProfitVisility");
            }
        }

        /// <summary>
        /// 日期
        /// </summary>
        public Boolean IsDateVisility
        {
            get
            {
                return isDateVisility;
            }
            set
            {
                this.SetProperty<bool>(ref isDateVisility, value, "IsDateVisility");
            }
        }

        /// <summary>
        /// 净值浮动
        /// </summary>
        public Boolean IsNavFloatVisility
        {
            get
            {
                return isNavFloatVisility;
            }
            set
            {
                this.SetProperty<bool>(ref isNavFloatVisility, value, "IsNavFloatVisility");
            }
        }

        /// <summary>
        /// 时间
        /// </summary>
        public Boolean IsTimeVisility
        {
            get
            {
                return isTimeVisility;
            }
            set
            {
                this.SetProperty<bool>(ref isTimeVisility, value, "IsTimeVisility");
            }
        }

        /// <summary>
        /// 策略执行标记
        /// </summary>
        public Boolean IsStrategyRemindVisility
        {
            get
            {
                return isStrategyRemindVisility;
            }
            set
            {
                this.SetProperty<bool>(ref isStrategyRemindVisility, value, "IsStrategyRemindVisility");
            }
        }

        /// <summary>
        /// 时间间隔标记
        /// </summary>
        public Boolean IsSpanRemindVisility
        {
            get
            {
                return isSpanRemindVisility;
            }
            set
            {
                this.SetProperty<bool>(ref isSpanRemindVisility, value, "IsSpanRemindVisility");
            }
        }

        /// <summary>
        /// 提醒类型是否可见
        /// </summary>
        public Boolean IsTaskTypeVisility
        {
            get
            {
                return isTaskTypeVisility;
            }
            set
            {
                this.SetProperty<bool>(ref isTaskTypeVisility, value, "IsTaskTypeVisility");
            }
        }
        /// <summary>
        /// 单只股票涨跌幅相关是否可见
        /// </summary>
        public Boolean IsSingleStockRemindVisility
        {
            get
            {
                return isSingleStockRemindVisility;
            }
            set
            {
                this.SetProperty<bool>(ref isSingleStockRemindVisility, value, "IsSingleStockRemindVisility");
            }
        }

        /// <summary>
        /// 涨跌方向
        /// 用来做UI专用的
        /// </summary>
        public Boolean IsRiseFallTypeVisility
        {
            get
            {
                return isRiseFallTypeVisility;
            }
            set
            {
                this.SetProperty<bool>(ref isRiseFallTypeVisility, value, "IsRiseFallTypeVisility");
            }
        }

        /// <summary>
        /// 任务类型
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> TaskTypeInfos
        {
            get
            {
                return taskTypeInfos;
            }
            set
            {
                this.SetProperty<ObservableCollection<OrderQtyTypeInfo>>(ref taskTypeInfos, value, "TaskTypeInfos");
            }
        }

        /// <summary>
        /// 当前选定的任务类型
        /// </summary>
        public OrderQtyTypeInfo TaskTypeInfo
        {
            get
            {
                return taskTypeInfo;
            }
            // Each branch sets all nine visibility flags, so no flag from the previous type stays
            // on after a switch. Code 3, and any code not listed, takes the final branch that
            // shows the profit fields.
            set
            {
                this.SetProperty<OrderQtyTypeInfo>(ref taskTypeInfo, value, "TaskTypeInfo");
                if(value != null)
                {
                    if (value.Qty_type == 1)//缴款提醒
                    {
                        IsNavFloatVisility = false;
                        IsDateVisility = false;
                        IsTimeVisility = true;
                        IsTaskTypeVisility =true;
                        IsProfitVisility = false;
                        IsStrategyRemindVisility = false;
                        IsSpanRemindVisility = false;
                        IsSingleStockRemindVisility= false;
                        IsRiseFallTypeVisility = false;
                    }
                    else if (value.Qty_type == 2)//常规提醒
                    {
                        IsNavFloatVisility = false;
                        IsDateVisility = true;
                        IsTimeVisility = true;
                        IsTaskTypeVisility = true;
                        IsProfitVisility = false;
                        IsStrategyRemindVisility = false;
                        IsSpanRemindVisility = false;
                        IsSingleStockRemindVisility = false;
                        IsRiseFallTypeVisility = false;
                    }
                    else if (value.Qty_type == 4)//净值波动预警
                    {
                        // The comparison list is built only while it is empty. Whichever builder
                        // runs first keeps its entries when the type changes later: five entries
                        // from CreatDirTypes or two from CreatDirTypesOver.
                        if (DirTypeInfos.Count == 0)
                        {
                            CreatDirTypes();
                        }
                        IsNavFloatVisility = true;
                        IsDateVisility = false;
                        IsTimeVisility = false;
                        IsProfitVisility = false;
                        IsTaskTypeVisility = false;
                        IsStrategyRemindVisility = false;
                        IsSpanRemindVisility = false;
                        IsSingleStockRemindVisility = false;
                        IsRiseFallTypeVisility = false;

                    }
                    else if (value.Qty_type == 5)//策略执行提醒
                    {
                        IsStrategyRemindVisility = true;
                        IsSpanRemindVisility = true;
                        IsNavFloatVisility = false;
                        IsDateVisility = false;
                        IsTimeVisility = false;
                        IsProfitVisility = false;
                        IsTaskTypeVisility = false;
                        IsSingleStockRemindVisility = false;
                        IsRiseFallTypeVisility = false;
                    }
                    else if (value.Qty_type == 6)//涨跌幅
                    {
                        if (DirTypeInfos.Count == 0)
                        {
                            CreatDirTypesOver();
                        }
                        IsStrategyRemindVisility = false;
                        IsSpanRemindVisility = false;
                        IsNavFloatVisility = true;
                        IsDateVisility = false;
                        IsTimeVisility = false;
                        IsProfitVisility = false;
                        IsTaskTypeVisility = false;
                        IsSingleStockRemindVisility = true;
                        IsRiseFallTypeVisility = true;
                    }
                    else if (value.Qty_type == 7)//手工执行条件单提醒
                    {
                        if (DirTypeInfos.Count == 0)
                        {
                            CreatDirTypesOver();
                        }
                        IsStrategyRemindVisility = false;
                        IsSpanRemindVisility = true;
                        IsNavFloatVisility = false;
                        IsDateVisility = false;
                        IsTimeVisility = false;
                        IsProfitVisility = false;
                        IsTaskTypeVisility = true;
                        IsSingleStockRemindVisility = false;
                        // The manual-order and fund-change types also clear the limit-price flag.
                        // DoSave writes that flag to the configuration only when saving a strategy
                        // task.
                        IsRemindLimitPriceType = false;
                        IsRiseFallTypeVisility = false;
                    }
                    else if (value.Qty_type == 8)//资金变动提醒
                    {
                        if (DirTypeInfos.Count == 0)
                        {
                            CreatDirTypesOver();
                        }
                        IsStrategyRemindVisility = false;
                        IsSpanRemindVisility = false;
                        IsNavFloatVisility = false;
                        IsDateVisility = false;
                        IsTimeVisility = false;
                        IsProfitVisility = false;
                        IsTaskTypeVisility = false;
                        IsSingleStockRemindVisility = false;
                        IsRemindLimitPriceType = false;
                        IsRiseFallTypeVisility = false;
                    }
                    else
                    {
                        if (DirTypeInfos.Count == 0)
                        {
                            CreatDirTypes();
                        }
                        IsNavFloatVisility = false;
                        IsDateVisility = false;
                        IsTaskTypeVisility = false;
                        IsTimeVisility = false;
                        IsProfitVisility = true;
                        IsStrategyRemindVisility = false;
                        IsSpanRemindVisility = false;
                        IsSingleStockRemindVisility = false;
                        IsRiseFallTypeVisility = false;
                    }
                }
            }
        }

        /// <summary>
        /// 提醒信息
        /// </summary>
        public RemandModel RemandInfo
        {
            get
            {
                return remandInfo;
            }
            set
            {
                this.SetProperty<RemandModel>(ref remandInfo, value, "RemandInfo");
            }
        }

        /// <summary>
        /// 最小开始时间
        /// </summary>
        public DateTime MinStartDate
        {
            get
            {
                return _MinStartDate;
            }
            set
            {
                this.SetProperty<DateTime>(ref _MinStartDate, value, "MinStartDate");
            }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return _EndDate;
            }
            set
            {
                this.SetProperty<DateTime>(ref _EndDate, value, "EndDate");
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return _EndTime;
            }
            set
            {
                this.SetProperty<DateTime>(ref _EndTime, value, "EndTime");
            }
        }

        /// <summary>
        /// 是否每天
        /// </summary>
        public bool IsEvery
        {
            get
            {
                return _isevery;
            }
            set
            {
                this.SetProperty<bool>(ref _isevery, value, "IsEvery");
            }
        }

        /// <summary>
        /// 是否仅一次
        /// </summary>
        public bool IsSingle
        {
            get
            {
                return _isSingle;
            }
            set
            {
                this.SetProperty<bool>(ref _isSingle, value, "IsSingle");
            }
        }

        /// <summary>
        /// 是否只报上涨
        /// </summary>
        public bool IsRise
        {
            get
            {
                return _isRise;
            }
            set
            {
                this.SetProperty<bool>(ref _isRise, value, "IsRise");
            }
        }


        /// <summary>
        /// 是否只报下跌
        /// </summary>
        public bool IsFall
        {
            get
            {
                return _isFall;
            }
            set
            {
                this.SetProperty<bool>(ref _isFall, value, "IsFall");
            }
        }

        /// <summary>
        /// 上涨和下跌都报
        /// </summary>
        public bool IsRiseFall
        {
            get
            {
                return _isRiseFall;
            }
            set
            {
                this.SetProperty<bool>(ref _isRiseFall, value, "IsRiseFall");
            }
        }

        /// <summary>
        /// 当前选中的合约
        /// </summary>
        public CodeInfo SelectedContractCode
        {
            get
            {
                return selectedContractCode;
            }
            set
            {
                this.SetProperty<CodeInfo>(ref selectedContractCode, value, "SelectedContractCode");
            }
        }

        /// <summary>
        /// 价格指标浮动百分比
        /// </summary>
        public double FloatPercent
        {
            get
            {
                return floatPercent;
            }
            set
            {
                this.SetProperty<double>(ref floatPercent, value, "FloatPercent");
            }
        }

        /// <summary>
        /// 比较方式的选择
        /// </summary>
        public OrderQtyTypeInfo DirTypeInfo
        {
            get
            {
                // Falls back to the Qty_type 0 entry, so DoSave can always read
                // DirTypeInfo.Qty_type. When nothing was chosen, it encodes 0.
                if (_dirTypeInfo != null)
                    return _dirTypeInfo;
                return _defualtType;
            }
            set
            {
                this.SetProperty<OrderQtyTypeInfo>(ref _dirTypeInfo, value, "DirTypeInfo");
            }
        }

        /// <summary>
        /// 比较类型列表
        /// </summary>
        public ObservableCollection<OrderQtyTypeInfo> DirTypeInfos
        {
            get
            {
                return _dirTypeInfos;
            }
            set
            {
                this.SetProperty<ObservableCollection<OrderQtyTypeInfo>>(ref _dirTypeInfos, value, "DirTypeInfos");
            }
        }
        /// <summary>
        /// Builds the five comparison codes 1 to 5, from greater-than down to less-than. The list
        /// is replaced as a whole, so the DirTypeInfos setter reports the change.
        /// </summary>
        private void CreatDirTypes()
        {
            List<OrderQtyTypeInfo> ls = new List<OrderQtyTypeInfo>();
            ls.Add(new OrderQtyTypeInfo("大于", 1));
            ls.Add(new OrderQtyTypeInfo("大于等于", 2));
            ls.Add(new OrderQtyTypeInfo("等于", 3));
            ls.Add(new OrderQtyTypeInfo("小于等于", 4));
            ls.Add(new OrderQtyTypeInfo("小于", 5));
            DirTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(ls);
        }

        /// <summary>
        /// Holds only the two greater-than codes, 1 and 2. These are the comparisons offered for
        /// types 6, 7 and 8.
        /// </summary>
        private void CreatDirTypesOver()
        {
            List<OrderQtyTypeInfo> ls = new List<OrderQtyTypeInfo>();
            ls.Add(new OrderQtyTypeInfo("大于", 1));
            ls.Add(new OrderQtyTypeInfo("大于等于", 2));
            DirTypeInfos = new ObservableCollection<OrderQtyTypeInfo>(ls);
        }


        /// <summary>
        /// 菜单信息
        /// </summary>
        public ObservableCollection<RemandMenuModel> ShowColumnInfos
        {
            get { return showColumnInfos; }
            set
            {
                this.SetProperty<ObservableCollection<RemandMenuModel>>(ref showColumnInfos, value, "ShowColumnInfos");
            }
        }

        /// <summary>
        /// 当前选中的菜单
        /// </summary>
        public RemandMenuModel SelectedShowColumnInfo
        {
            get { return selectedShowColumnInfo; }
            // The item is marked selected before it is stored. When the lookup in InitMenu finds
            // nothing, value is null, equal to the current null, so the block is skipped.
            set
            { 
                if (value != selectedShowColumnInfo)
                {
                    value.IsSelected = true;
                    this.SetProperty<RemandMenuModel>(ref selectedShowColumnInfo, value, "SelectedShowColumnInfo");
                }
            }
        }

        /// <summary>
        /// 是否只要限价
        /// </summary>
        public bool IsRemindLimitPriceType
        {
            get
            {
                return isRemindLimitPriceType;
            }
            set
            {
                // The value is written only when it differs from the current one. InitMenu sets it
                // from configuration, and the manual-order and fund-change types reset it.
                if (value != isRemindLimitPriceType)
                {
                    this.SetProperty<bool>(ref isRemindLimitPriceType, value, "IsRemindLimitPriceType");
                }

            }
        }

        /// <summary>
        /// 单只股票提醒幅度
        /// </summary>
        public double SingleStockRemind
        {
            get
            {
                return singleStockRemind;
            }
            set
            {
                // The value is set only when it differs from the current one. It is read from
                // "SingleStockRemind" for type 6 and saved by DoSave for the same type.
                if (value != singleStockRemind)
                {
                    this.SetProperty<double>(ref singleStockRemind, value, "SingleStockRemind");
                }
            }
        }


        /// <summary>
        /// 查询选中特定功能
        /// </summary>
        private void InitMenu()
        {
            // Builds the menu choices. The entry with tag 0 comes first, then every entry from
            // HomePageMenuHelper.MenuInfoList.
            List<RemandMenuModel> ls = new List<RemandMenuModel>();
            ls.Add(new RemandMenuModel() { ParamName = "无关联", ParamTag = 0 });
            foreach (MenuInfo info in HomePageMenuHelper.MenuInfoList)
            {
                ls.Add(new RemandMenuModel() { ParamTag = info.MenuNo, ParamName = info.MenuName });
            }

            // The loop walks backwards, so removing an item does not shift the indices still to be
            // visited. Entries whose menu number SystemFunctionCenter does not report are dropped,
            // while the tag-0 entry is always kept.
            for (int i = ls.Count - 1; i >= 0; i--)
            {
                if (ls[i].ParamTag != 0 && !SystemFunctionCenter.Instance.IsExistMenuNo(ls[i].ParamTag))
                {
                    ls.Remove(ls[i]);
                }
                else
                {
                    // Only the entries that are kept get the handler. It lets an item that marks
                    // itself selected become SelectedShowColumnInfo.
                    ls[i].OnIsSelectChange += new Action<RemandMenuModel>(OnSelectedChange);
                }
            }
            ShowColumnInfos = new ObservableCollection<RemandMenuModel>(ls);
            // Preselects the menu matching the stored BusiMenuNo. For a new task, this is the
            // tag-0 entry, because the default model uses 0.
            SelectedShowColumnInfo = ShowColumnInfos.FirstOrDefault(o => (o.ParamTag == RemandInfo.BusiMenuNo));
            //配置文件读取只要限价标记
            IsRemindLimitPriceType = ConfigCenter.Instance.GetConfigBool(ConfigType.另外设置,
                "is_remind_limit_price_type", false);
        }

        #endregion

        /// <summary>
        /// 菜单选择变化
        /// </summary>
        /// <param name="newselected"></param>
        private void OnSelectedChange(RemandMenuModel newselected)
        {
            // Receives the item that raised OnIsSelectChange and makes it the current selection
            // through the setter.
            SelectedShowColumnInfo = newselected;
        }

        #region 合约选择器

        private void OnClearSelectionCommandExecuted(object obj)
        {
            // Clears the contract. For a profit task, the next save then stops with the "select
            // contract" alert.
            SelectedContractCode = null;
        }

        public DelegateCommand<object> ClearSelectionCommand { get; private set; }

        #endregion

        #region  保存

        private ICommand okCommand;

        public ICommand OKCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoSave);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// Runs the checks in order: the reminder text must not be blank, a regular task needs a
        /// menu, and a profit task needs a contract. Each failed check shows an alert and returns
        /// before any field of RemandInfo changes. After the checks, it writes the type's
        /// parameters into RemandInfo.
        /// </summary>
        private void DoSave()
        {
            if (RemandInfo.MarkInfo == null || RemandInfo.MarkInfo.Trim().Length == 0)
            {
                Alert("请输入提示信息！");
                return;
            }


            if (SelectedShowColumnInfo == null && TaskTypeInfo != null && TaskTypeInfo.Qty_type == 2)
            {
                Alert("至少需要关联一个菜单！");
                return;
            }

            if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 3)
            {
               
                    if (SelectedContractCode == null)
                    {
                        Alert("请选择合约！");
                        return;
                    }
                    // This value is overwritten with 9998 below. A profit task cannot be saved
                    // without a selected contract.
                    RemandInfo.BusiMenuNo = SelectedContractCode != null ? selectedContractCode.CodeNo : 0;

                    // Appends '&', the JSON parameters and a trailing space to the user text. For
                    // example, "check" becomes "check&<json> ". This is the layout the constructor
                    // splits when the task is reopened.
                    RemandInfo.MarkInfo = string.Format("{0}&{1} ", RemandInfo.MarkInfo,
                        JSONHelper.AddStockRemindInfo(
                            SelectedContractCode.Code, 
                            SelectedContractCode.ExchangeNo,
                            FloatPercent, 
                            DirTypeInfo.Qty_type));

                    // Typed tasks keep no schedule. On reload, the sentinel branch ignores
                    // ExecDate, and an ExecTime of 0 becomes midnight.
                    RemandInfo.ExecDate = 0;
                    RemandInfo.ExecTime = 0;
                    
                // The repetition choice is honoured for types 3, 4 and 7. Types 5, 6 and 8 are
                // always saved as EveryDay.
                RemandInfo.LogLevel = IsEvery ? OptTaskType.EveryDay : OptTaskType.Once;//日志级别（0＝一次；1＝天天）

                RemandInfo.BusiMenuNo = 9998;
            }
            else if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 4)
            {
                RemandInfo.BusiMenuNo = 9997;
                RemandInfo.LogLevel = IsEvery ? OptTaskType.EveryDay : OptTaskType.Once;//日志级别（0＝一次；1＝天天）
                RemandInfo.MarkInfo = string.Format("{0}&{1} ", RemandInfo.MarkInfo,
                        JSONHelper.AddStockRemindInfo(
                        FloatPercent,
                        DirTypeInfo.Qty_type));
                RemandInfo.ExecDate = 0;
                RemandInfo.ExecTime = 0;
            }
            else if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 5)//策略执行提醒
            {
                // A zero or negative interval is replaced before encoding. The corrected value is
                // also written back to FloatPercent, so the property matches what is saved.
                if (FloatPercent <= 0)
                {
                    //默认1分钟
                    FloatPercent = 1;
                }
                RemandInfo.BusiMenuNo = 9996;
                RemandInfo.LogLevel = OptTaskType.EveryDay;//日志级别（0＝一次；1＝天天）
                RemandInfo.MarkInfo = string.Format("{0}&{1} ", RemandInfo.MarkInfo,
                        JSONHelper.AddStrategyRemindInfo(FloatPercent));
                RemandInfo.ExecDate = 0;
                RemandInfo.ExecTime = 0;
                // The limit-price flag is stored in the configuration and saved at once, and this
                // happens only when a strategy task is saved. InitMenu reads the flag back the
                // next time the dialog opens.
                ConfigCenter.Instance.SetConfigBool(ConfigType.另外设置,
                 "is_remind_limit_price_type", IsRemindLimitPriceType);
                ConfigCenter.Instance.SaveConfig(ConfigType.另外设置);
            }
            else if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 6)//涨跌幅
            {
                int sb = 0;
                // The encoding mirrors AnalysisParam. IsRiseFall gives 0, otherwise IsRise gives
                // 1, otherwise 2. For example, IsRise true with IsRiseFall false saves 1.
                sb = IsRiseFall ? 0 : IsRise ? 1 : 2;
                RemandInfo.BusiMenuNo = 9995;
                RemandInfo.LogLevel = OptTaskType.EveryDay;
                RemandInfo.MarkInfo = string.Format("{0}&{1} ", RemandInfo.MarkInfo,
                        JSONHelper.AddPriceRiseFallRemindInfo(FloatPercent, DirTypeInfo.Qty_type, SingleStockRemind, sb));
                RemandInfo.ExecDate = 0;
                RemandInfo.ExecTime = 0;
            }
            else if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 7)//手工执行条件单
            {
                RemandInfo.BusiMenuNo = 9994;
                RemandInfo.LogLevel = IsEvery ? OptTaskType.EveryDay : OptTaskType.Once;//日志级别（0＝一次；1＝天天）
                // Type 7 has no comparison, so -1 is passed as the direction and only FloatPercent
                // carries data.
                RemandInfo.MarkInfo = string.Format("{0}&{1} ", RemandInfo.MarkInfo,
                        JSONHelper.AddStockRemindInfo(
                        FloatPercent,-1));
                RemandInfo.ExecDate = 0;
                RemandInfo.ExecTime = 0;
            }
            else if (TaskTypeInfo != null && TaskTypeInfo.Qty_type == 8)//资金变动提醒
            {
                RemandInfo.BusiMenuNo = 9993;
                RemandInfo.LogLevel = OptTaskType.EveryDay;//日志级别（0＝一次；1＝天天）
                // Fund-change tasks store only the text plus a trailing space, with no '&'. On
                // reload, the constructor's split yields one part, and AnalysisParam is not
                // called.
                RemandInfo.MarkInfo = string.Format("{0} ", RemandInfo.MarkInfo);
                RemandInfo.ExecDate = 0;
                RemandInfo.ExecTime = 0;
            }
            else
            {
                // Type 1 stores ExecDate 0, because its reload branch ignores the date, while
                // other scheduled tasks keep EndDate as yyyyMMdd. ExecTime drops leading zeros:
                // 09:30:05 becomes 93005, which the constructor pads back to six digits.
                RemandInfo.ExecDate = TaskTypeInfo == null ? Convert.ToInt32(EndDate.ToString("yyyyMMdd")) : (TaskTypeInfo.Qty_type == 1 ? 0 : Convert.ToInt32(EndDate.ToString("yyyyMMdd")));//执行日期
                RemandInfo.ExecTime = Convert.ToInt32(EndTime.ToString("HHmmss"));//执行时间
                RemandInfo.LogLevel = IsEvery ? OptTaskType.EveryDay : OptTaskType.Once;//日志级别（0＝一次；1＝天天）

                RemandInfo.BusiMenuNo = TaskTypeInfo == null ? SelectedShowColumnInfo.ParamTag : (TaskTypeInfo.Qty_type == 1 ? 9999 : SelectedShowColumnInfo.ParamTag);//菜单编号
            }
            // This is reached only after one branch has written its fields. Every failed check
            // returned earlier without calling Close, so the dialog stays open in that case.
            Close(true);
        }

        #endregion    
    }
}
