/*
 * Turns spreadsheet "command" files placed in a configured folder into trade instructions on a
 * timer. At construction it chains three asynchronous queries, and their replies build the list of
 * strategy execution brokers the operator's company may use. Start registers a periodic task that
 * scans the folder and renames each due file to a "-finish" name. It then validates every row into
 * a DocumentCommandModel, can add sell-all rows for positions the file leaves out, sizes rows that
 * give only a net-asset ratio, and sends the result per product. Progress and failures go to two
 * bound log collections, newest entry first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.TimerTick;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using TradeBase.DocumentCommand.EventArg;
using TradeBase.DocumentCommand.Model;

namespace TradeBase.DocumentCommand.ViewModel
{

    public class DocumentCommandViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared by all instances; each instance uses it once per brush to build the three brushes
        /// that AddLog chooses from.
        /// </summary>
        private static BrushConverter brushConverter = new BrushConverter();

        /// <summary>
        /// Holds every log entry, successful or failed; AddLog inserts at index 0 on the dispatcher
        /// thread, so the newest entry is always on top.
        /// </summary>
        private ObservableCollection<DocOrderLogInfo> _ALLLogList = new ObservableCollection<DocOrderLogInfo>();
        public ObservableCollection<DocOrderLogInfo> ALLLogList
        {
            get { return _ALLLogList; }
            set { SetProperty(ref _ALLLogList, value); }
        }
        /// <summary>
        /// Receives only the entries AddLog is given with the flag false, which are also written
        /// with Logger.Error.
        /// </summary>
        private ObservableCollection<DocOrderLogInfo> _ErrorLogList = new ObservableCollection<DocOrderLogInfo>();
        public ObservableCollection<DocOrderLogInfo> ErrorLogList
        {
            get { return _ErrorLogList; }
            set { SetProperty(ref _ErrorLogList, value); }
        }
        /// <summary>
        /// Normal entries use black or white depending on whether ConfigDataCenter.SystemSkin is 0;
        /// failed entries use red.
        /// </summary>
        private System.Windows.Media.Brush BlackBrush = (System.Windows.Media.Brush)brushConverter.ConvertFromString("Black");
        private System.Windows.Media.Brush WhiteBrush = (System.Windows.Media.Brush)brushConverter.ConvertFromString("White");
        private System.Windows.Media.Brush RedBrush = (System.Windows.Media.Brush)brushConverter.ConvertFromString("Red");

        private bool isStartVisi;
        /// <summary>
        /// Controls whether Start or Stop is shown. Setting it also sets IsStopVisi to the opposite
        /// value, so a running polling task is marked by IsStartVisi being false.
        /// </summary>
        public bool IsStartVisi
        {
            get { return isStartVisi; }
            set
            {
                SetProperty(ref isStartVisi, value);
                IsStopVisi = !value;
            }
        }
        private bool isStopVisi;
        public bool IsStopVisi
        {
            get { return isStopVisi; }
            set
            {
                SetProperty(ref isStopVisi, value);
            }
        }

        /// <summary>
        /// Filled from the 305 reply with strategy codes, each carrying a strategy_exec_broker;
        /// StrategyExecBrokerInit filters this list against the authorisation rows.
        /// </summary>
        private ObservableCollection<FuncpubL_3_305Model> StrategyCodeInfo = new ObservableCollection<FuncpubL_3_305Model>();

        private ObservableCollection<FuncpubL_3_306Model> AlgorithmTypeInfo = new ObservableCollection<FuncpubL_3_306Model>();
        /// <summary>
        /// Filled from the 309 reply; only the strategy_exec_broker of each row is compared when
        /// building StrategyExecBrokers.
        /// </summary>
        private ObservableCollection<FuncpubL_3_309Model> OrganStrategyAuthInfo = new ObservableCollection<FuncpubL_3_309Model>();


        /// <summary>
        /// Brokers that rows with UseStrategy 1 may name. It stays empty until both the 305 and 306
        /// replies have succeeded and at least one code matches an authorisation. While it is
        /// empty, every algorithm row fails the permission check and rejects its file.
        /// </summary>
        private ObservableCollection<StrategyBrokerInfoModel> strategyExecBrokers = new ObservableCollection<StrategyBrokerInfoModel>();

        public ObservableCollection<StrategyBrokerInfoModel> StrategyExecBrokers
        {
            get { return strategyExecBrokers; }
            set { SetProperty(ref strategyExecBrokers, value); }
        }

        /// <summary>
        /// Holds the id LdTimer returns when DoStart registers the polling task; DoStop passes it
        /// back to remove that task.
        /// </summary>
        int taskId = 0;
        public int TaskId
        {
            get { return taskId; }
            set { SetProperty(ref taskId, value); }
        }

        /// <summary>
        /// Each command is created on first access in its getter and cached in these fields.
        /// </summary>
        ICommand _StopCommand;
        ICommand _StartCommand;
        ICommand _SetParamCommand;

        /// <summary>
        /// 构造方法
        /// </summary>
        public DocumentCommandViewModel()
            : base()
        {
            // Setting this first makes the view show only Start. The 309 query started next heads
            // the init chain, and its reply starts the 306 and 305 queries.
            IsStartVisi = true;
            OrganStrategyAuthInit();
        }

        /// <summary>
        /// Requests algorithm types with an empty broker filter; the reply is handled by
        /// Instance_OnAlgorithmTypeReceviedCallBack.
        /// </summary>
        private void AlgorithmTypeInit()
        {
            Operator opInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_3_306DTO req = new ReqFuncpubL_3_306DTO(opInfo.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.strategy_exec_broker = "";

            string errorInfo;
            opInfo.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnAlgorithmTypeReceviedCallBack, 5000);
        }

        private void Instance_OnAlgorithmTypeReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detaches itself from the request's OnReceviedCallBack event before reading the
            // reply.
            req.OnReceviedCallBack -= Instance_OnAlgorithmTypeReceviedCallBack;
            if (req.IsSuccess)
            {
                // On success the stored list is replaced and one of the two replies
                // StrategyExecBrokerInit waits for is counted. On failure only MessageLogCenter
                // gets the message, the counter is not decremented, and the broker list is never
                // built.
                List<FuncpubL_3_306Model> returnObj = Base.GetFuncpubL_3_306Models(req, unpacker);
                AlgorithmTypeInfo = new ObservableCollection<FuncpubL_3_306Model>(returnObj);
                StrategyExecBrokerInit();
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
        }

        /// <summary>
        /// Asks for strategy authorisation for the operator's own company (co_no copied from
        /// opor_co_no), with strategy_exec_kind 1 and no broker filter.
        /// </summary>
        private void OrganStrategyAuthInit()
        {
            Operator opInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_3_309DTO req = new ReqFuncpubL_3_309DTO(opInfo.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = req.CommonDTO.opor_co_no;
            req.strategy_exec_kind = 1;
            req.strategy_exec_broker = "";

            string errorInfo;
            opInfo.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnOrganStrategyAuthReceviedCallBack, 5000);
        }

        private void Instance_OnOrganStrategyAuthReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnOrganStrategyAuthReceviedCallBack;
            // Only a successful reply starts the 306 and 305 queries. If this reply fails, neither
            // query runs and StrategyExecBrokers stays empty for the life of this view model.
            if (req.IsSuccess)
            {
                List<FuncpubL_3_309Model> returnObj = Base.GetFuncpubL_3_309Models(req, unpacker);
                OrganStrategyAuthInfo = new ObservableCollection<FuncpubL_3_309Model>(returnObj);
                AlgorithmTypeInit();
                StrategyCodeInit();
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
        }

        /// <summary>
        /// Requests the strategy codes. Each successful reply counts down the shared _initCout
        /// through StrategyExecBrokerInit. If this is called again after the init chain, the
        /// counter drops below 1 and the broker list is rebuilt at once.
        /// </summary>
        public void StrategyCodeInit()
        {

            Operator opInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_3_305DTO req = new ReqFuncpubL_3_305DTO(opInfo.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.strategy_exec_broker = "";

            string errorInfo;
            opInfo.TradeLogic.AsyncSend(req, out errorInfo, Instance_OnStrategyCodeReceviedCallBack, 5000);

        }

        private void Instance_OnStrategyCodeReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnStrategyCodeReceviedCallBack;
            // Follows the same pattern as the 306 handler: it detaches, stores the list on success
            // and counts down, or only logs the error on failure.
            if (req.IsSuccess)
            {
                List<FuncpubL_3_305Model> returnObj = Base.GetFuncpubL_3_305Models(req, unpacker);
                StrategyCodeInfo = new ObservableCollection<FuncpubL_3_305Model>(returnObj);

                StrategyExecBrokerInit();
            }
            else
            {
                MessageLogCenter.Instance.AddErrorMessage(req.ErrorMessage);
            }
        }
        /// <summary>
        /// Counts the replies (305 and 306) still outstanding before the broker list can be built;
        /// it starts at 2 and is decremented with Interlocked.
        /// </summary>
        private int _initCout = 2;

        /// <summary>
        /// The first call after construction only decrements and returns; the second call builds
        /// the list. Every strategy code whose strategy_exec_broker appears in at least one
        /// authorisation row is wrapped in StrategyBrokerInfoModel, and repeated codes stay
        /// repeated. An empty authorisation list, or no matches, leaves the previous
        /// StrategyExecBrokers in place.
        /// </summary>
        public void StrategyExecBrokerInit()
        {
            Interlocked.Decrement(ref _initCout);
            if (_initCout > 0)
            {
                return;
            }

            List<StrategyBrokerInfoModel> listStrategy = new List<StrategyBrokerInfoModel>();

            if (OrganStrategyAuthInfo != null && OrganStrategyAuthInfo.Count() != 0)
            {
                foreach (FuncpubL_3_305Model item in StrategyCodeInfo)
                {
                    if (OrganStrategyAuthInfo.FirstOrDefault(p => p.strategy_exec_broker == item.strategy_exec_broker) != null)
                    {
                        StrategyBrokerInfoModel o = new StrategyBrokerInfoModel(item);
                        listStrategy.Add(o);
                    }
                }
                if (listStrategy.Count != 0)
                {
                    StrategyExecBrokers = new ObservableCollection<StrategyBrokerInfoModel>(listStrategy);
                }
            }
        }


        public ICommand StopCommand
        {
            get
            {
                if (_StopCommand == null)
                {
                    _StopCommand = new DelegateCommand(DoStop);
                }
                return _StopCommand;
            }
        }

        void DoStop()
        {
            // Shows Start again and removes the timer task recorded in TaskId. UnInit and
            // DoSetParam also call this.
            this.IsStartVisi = true;
            LdTimer.Timer.RemoveTimeingTask(TaskId);
        }
        public ICommand StartCommand
        {
            get
            {
                if (_StartCommand == null)
                {
                    _StartCommand = new DelegateCommand(DoStart);
                }
                return _StartCommand;
            }
        }

        /// <summary>
        /// A non-blank FilePath in DocumentCommandParam is required. If it is blank, the user is
        /// alerted and the parameter dialog opens once; if the path is still blank afterwards,
        /// nothing starts.
        /// </summary>
        void DoStart()
        {
            //路径为空
            if (string.IsNullOrWhiteSpace(ConfigCenter.Instance.GetConfigStr(ConfigType.DocumentCommandParam, "FilePath")))
            {
                this.Alert("未设置文件路径，请先设置！");
                DocumentCommandParamDlgViewModel vm = new DocumentCommandParamDlgViewModel();

                this.ShowDialog<DocumentCommandParamDlgView>(vm);
                if (string.IsNullOrWhiteSpace(ConfigCenter.Instance.GetConfigStr(ConfigType.DocumentCommandParam, "FilePath")))
                {
                    return;
                }
            }


            IsStartVisi = false;
            // The polling interval defaults to 5 seconds and is never below 5. For example, a
            // configured 2 becomes 5 and a configured 30 stays 30. It is read only here, so
            // changing it needs a stop and start.
            int intervalSec = ConfigCenter.Instance.GetConfigInt(ConfigType.DocumentCommandParam, "DocOrderFileQueryInterval", 5);
            if (intervalSec < 5)
            {
                intervalSec = 5;
            }

            // StartDocCommand runs every intervalSec seconds until DoStop removes the task.
            TimeingTask task = new TimeingTask(new TimeSpan(0, 0, intervalSec), StartDocCommand);
            TaskId = LdTimer.Timer.AddTimeingTask(task);
        }
        /// <summary>
        /// Runs on each timer tick. It skips names containing "finish", logs and skips names
        /// without "-" or "command", and leaves files whose time prefix is still in the future for
        /// a later tick. A due file is read and renamed before its rows are parsed, so it is
        /// handled once even if validation fails. Validation stops at the first bad row, and
        /// nothing from that file is sent unless every checked row passed.
        /// </summary>
        public void StartDocCommand(object sender, object args)
        {
            string path = ConfigCenter.Instance.GetConfigStr(ConfigType.DocumentCommandParam, "FilePath");
            // Path.Combine with a single element returns that element, so folder is the configured
            // path itself.
            string folder = Path.Combine(new string[] { path });
            DirectoryInfo TheFolder = new DirectoryInfo(folder);
            // A folder that does not exist makes the tick do nothing and writes no log entry.
            if (TheFolder.Exists)
            {
                foreach (FileInfo NextFile in TheFolder.GetFiles())
                {
                    string name = NextFile.Name;
                    // Processed files get "-finish" in their new name, and this check keeps them
                    // from being read again on later ticks.
                    if (name.Contains("finish"))
                    {
                        continue;
                    }
                    else
                    {
                        //文件格式判断
                        if (!name.Contains("-"))
                        {
                            this.AddLog("文件名称中不符合格式:" + name + "，正确的格式为：202012120900-command-10010001+10010001+10010001.xlsx"
                                , false);
                            continue;
                        }
                        else if (!name.Contains("command"))
                        {
                            this.AddLog("文件名称中不包含command:" + name + "，正确的格式为：202012120900-command-10010001+10010001+10010001.xlsx", false);
                            continue;
                        }
                        //文件名称时间判断：如果文件中description 的产品组没有填写，那么自动取文件名
                        DateTime fileExecTime = DateTime.Now;
                        string fileAccountNo = "";
                        try
                        {
                            // The text before the first '-' must be exactly yyyyMMddHHmm. If
                            // ParseExact throws, the error is logged and fileExecTime keeps
                            // DateTime.Now, so the file is still processed at once.
                            fileExecTime = DateTime.ParseExact(NextFile.Name.Split('-')[0].ToString(), "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture);
                        }
                        catch (Exception e)
                        {
                            this.AddLog("文件名称不正确:" + name + "，正确的格式为：202012120900-command-10010001+10010001+10010001.xlsx"
                                , false);
                        }
                        //10010001+10010001+10010001.xlsx
                        if (NextFile.Name.Split('-').Count() >= 3)
                        {
                            // Rejoins every part after the second '-' as the account text. For
                            // "yyyyMMddHHmm-command-P+A+G.xlsx" the split gives three parts, the
                            // loop runs once and produces "P+A+G.xlsx", and cutting at the first
                            // '.' leaves "P+A+G". With only two parts fileAccountNo stays empty
                            // and each row must fill its Account column.
                            for (int i = 0; i < NextFile.Name.Split('-').Count() - 2; i++)
                            {
                                if (i == 0)
                                {
                                    fileAccountNo += NextFile.Name.Split('-')[i + 2].ToString();
                                }
                                else
                                {
                                    fileAccountNo += "-" + NextFile.Name.Split('-')[i + 2].ToString();
                                }
                            }
                            fileAccountNo = fileAccountNo.Split('.')[0];
                        }






                        // 先判断是否到时间了，如果到时间了才进行下面的处理
                        if (fileExecTime <= DateTime.Now)
                        {

                            //第一个sheet默认读取
                            DataTable dt = CSVFileHelper.ExcelToDataTableByNPOI(NextFile.FullName);
                            // The read is logged as a success before any row is checked.
                            this.AddLog("文件读取成功" + NextFile.FullName, true);

                            // The new name is built from the parsed time and the account text, so
                            // a time prefix that failed to parse is replaced by the current
                            // minute. If the move fails, for example because the target already
                            // exists, the file keeps its name and is read and retried on every
                            // later tick.
                            string newFileName = Path.Combine(folder, fileExecTime.ToString("yyyyMMddHHmm") + "-command-" + fileAccountNo + "-finish.xlsx");
                            if (this.RenameFile(NextFile.FullName, newFileName))
                            {


                                //账户-证券代码，数量
                                Dictionary<string, Dictionary<string, int>> existAccountSecu = new Dictionary<string, Dictionary<string, int>>();
                                ObservableCollection<DocumentCommandModel> noZeroModels = new ObservableCollection<DocumentCommandModel>();

                                //业务批次号
                                var docBatchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.DocOrderBatchNo);

                                // Set to false by any rejected row; it decides at the end whether
                                // anything is sent. Every row model, including clear-position rows
                                // copied from the first row, shares the one docBatchNo taken for
                                // the file.
                                bool isCheckSuccess = true;
                                //文件内容解析
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    //去掉表头2行，从0计数，+3
                                    int rowindex = i + 3;
                                    DocumentCommandModel info = new DocumentCommandModel();
                                    info.DocBatchNo = docBatchNo;
                                    string account = dt.Rows[i]["Account"].ToString();

                                    Dictionary<string, int> existSecu;
                                    string key = "";
                                    //如果事文件名称中标注了账户号，那么就下达全部的证券代码
                                    if (string.IsNullOrEmpty(fileAccountNo))
                                    {
                                        //循环到空，认为是结束
                                        if (string.IsNullOrEmpty(account))
                                        {
                                            // Only without an account in the file name does a
                                            // blank Account end the scan, quietly and with no
                                            // error. When the name carries an account, the Account
                                            // column is ignored and every row goes to that
                                            // account.
                                            break;
                                        }
                                        key = account;
                                    }
                                    else
                                    {
                                        key = fileAccountNo;
                                    }
                                    // For a new key the existSecu out value stays null here; it is
                                    // fetched again after the security checks below.
                                    if (!existAccountSecu.TryGetValue(key, out existSecu))
                                    {
                                        existAccountSecu.Add(key, new Dictionary<string, int>());
                                    }


                                    // The key must have the form
                                    // "productCode+assetAccountCode+exchGroupCode". With fewer
                                    // than three parts, indexing throws and the catch reports a
                                    // bad account. The first matching account in AccountDC is
                                    // used.
                                    var accountSplit = key.Split('+');
                                    AccountData acctinfo = null;
                                    try
                                    {
                                        acctinfo = AccountDC.Ins.AllData().FirstOrDefault(p => p.Product.Code == accountSplit[0] && p.AssetAccount.AccoCode == accountSplit[1] && p.ExchGroup.Code == accountSplit[2]);
                                        if (acctinfo == null)
                                        {
                                            this.AddLog("第" + rowindex + "行，找不到对应账户，或者文件名中账户信息填写不对，请修改!" + newFileName, false);
                                            isCheckSuccess = false;
                                            break;
                                        }
                                        info.ProductNo = acctinfo.Product.No;
                                        info.AssetAccountNo = acctinfo.AssetAccount.No;
                                        info.ExchGroupNo = acctinfo.ExchGroup.No;
                                    }
                                    catch (Exception e)
                                    {
                                        this.AddLog("第" + rowindex + "行，账户信息填写,或者文件名中账户信息填写不对请检查!" + newFileName, false);
                                        isCheckSuccess = false;
                                        break;
                                    }

                                    //填写的代码
                                    string stock_code_in = dt.Rows[i]["Stock"].ToString();
                                    // Stock and ExchNo must both be filled, ExchNo must parse as
                                    // an int, and the pair must resolve through
                                    // CodeDC.FastFindFirst. Any failure rejects the file.
                                    if (string.IsNullOrWhiteSpace(stock_code_in))
                                    {
                                        this.AddLog("第" + rowindex + "行，证券代码未填写!" + newFileName, false);
                                        isCheckSuccess = false;
                                        break;
                                    }
                                    //市场编号
                                    if (string.IsNullOrWhiteSpace(dt.Rows[i]["ExchNo"].ToString()))
                                    {
                                        this.AddLog("第" + rowindex + "行，市场编号未填写!" + newFileName, false);
                                        isCheckSuccess = false;
                                        break;
                                    }

                                    int exch_no_in = 0;
                                    try
                                    {
                                        exch_no_in = int.Parse(dt.Rows[i]["ExchNo"].ToString());

                                    }
                                    catch (Exception e)
                                    {
                                        this.AddLog("第" + rowindex + "行，市场编号填写不对请检查!" + newFileName, false);
                                        isCheckSuccess = false;
                                        break;
                                    }
                                    CodeData code = CodeDC.Ins.FastFindFirst(exch_no_in, stock_code_in);
                                    if (code == null)
                                    {
                                        this.AddLog("第" + rowindex + "行，证券代码与市场对应不到证券代码信息，请检查！" + newFileName, false);
                                        isCheckSuccess = false;
                                        break;
                                    }

                                    // Records the security under its account, so exchange 1 with
                                    // code "ABC" becomes "1-ABC". A security repeated in the file
                                    // keeps a single entry.
                                    string checkSecu = string.Concat(exch_no_in, "-", stock_code_in);
                                    existAccountSecu.TryGetValue(key, out existSecu);
                                    int existSecuVal = 1;
                                    if (!existSecu.TryGetValue(checkSecu, out existSecuVal))
                                    {
                                        existSecu.Add(checkSecu, 1);
                                    }


                                    //判断该证券，最新价是不是为0
                                    if (QuotationDC.Instance.GetLastPrice(exch_no_in, stock_code_in) == 0)
                                    {
                                        // A zero last price rejects the whole file, because the
                                        // ratio sizing divides by and multiplies with this price.
                                        this.AddLog("第" + rowindex + "行，证券代码的最新价为0，会导致计算不正确，请检查！" + newFileName, false);

                                        //注释下面这一行，能够跳过最新价为0的证券
                                        isCheckSuccess = false;
                                        break;
                                    }

                                    info.StockCode = stock_code_in;
                                    info.ExchNo = exch_no_in;
                                    info.CodeInfo = code;

                                    //申报数量
                                    double qty = 0;
                                    // The sign of sQty picks the direction. A positive value buys
                                    // with Dir 1: it is raised to MinQty if smaller, then rounded
                                    // by QtyCheckBuy. A negative value sells with Dir 2: it is
                                    // sized by QtyCheckSell against the common available position,
                                    // or set to 0 when there is no position. buy stays true only
                                    // when sQty is blank or zero.
                                    bool buy = true;
                                    try
                                    {
                                        if (!string.IsNullOrEmpty(dt.Rows[i]["sQty"].ToString()))
                                        {
                                            qty = double.Parse(dt.Rows[i]["sQty"].ToString());

                                            //大于0是买入
                                            if (qty > 0)
                                            {
                                                info.Dir = 1;
                                                buy = false; //如果是买入股份就不等于0 
                                                             // 买入股份先判断 如果下单数量小于最小下单数量，使用最小下单数量替换 

                                                if (qty < info.CodeInfo.CodeInfo.MinQty)
                                                {
                                                    qty = info.CodeInfo.CodeInfo.MinQty;
                                                }

                                                qty = QtyCheckBuy(qty, info.CodeInfo.CodeInfo, acctinfo.Capital.AvailableCommand);
                                            }
                                            else if (qty < 0)
                                            {
                                                info.Dir = 2;
                                                buy = false; //如果不是买入股份就是卖出
                                                             //卖出通过Dir 知道是卖出
                                                StockPosiData posi = PosiDC.Ins.StockPosi.FastFindFirst(info.ProductNo, info.AssetAccountNo, info.ExchGroupNo, info.CodeInfo.CodeInfo.CodeNo);
                                                double availCommon = 0;
                                                if (posi != null)
                                                {
                                                    availCommon = posi.CommAvailableQty;
                                                    qty = QtyCheckSell(qty, info.CodeInfo.CodeInfo, availCommon);
                                                }
                                                else
                                                {
                                                    qty = 0;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        this.AddLog("第" + rowindex + "行，数量填写不对请检查!" + newFileName, false);
                                        isCheckSuccess = false;
                                        break;
                                    }

                                    // Qty 0 means the row is sized from ProductNavRatio in
                                    // CalcCommandQty, or is not sent if nothing sizes it.
                                    info.Qty = qty;

                                    //产品净值比例
                                    double pdNavRatio = 0;
                                    // The ratio is a percentage of the product's nav_asset,
                                    // divided by 100 in CalcCommandQty, so 5 means 5%. A negative
                                    // value flags the file but moves on to the next row instead of
                                    // stopping.
                                    try
                                    {
                                        if (!string.IsNullOrWhiteSpace(dt.Rows[i]["ProductNavRatio"].ToString()))
                                        {
                                            pdNavRatio = double.Parse(dt.Rows[i]["ProductNavRatio"].ToString());
                                            if (pdNavRatio < 0)
                                            {
                                                this.AddLog("第" + rowindex + "行，产品净值比例填写不正确请检查!" + newFileName, false);
                                                isCheckSuccess = false;

                                                continue;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        this.AddLog("第" + rowindex + "行，产品净值比例填写不正确请检查!" + newFileName, false);
                                        isCheckSuccess = false;
                                        break;
                                    }
                                    info.PdNavRatio = pdNavRatio;

                                    //非卖出
                                    if ((info.PdNavRatio == 0 && info.Qty == 0) && buy)
                                    {
                                        // A row with no quantity and no ratio means: sell the
                                        // whole common available position of that security. With
                                        // no position the row is dropped without a log entry. A
                                        // sell row whose position was missing has buy false and is
                                        // not turned into this sell-all.
                                        StockPosiData posi = PosiDC.Ins.StockPosi.FastFindFirst(info.ProductNo, info.AssetAccountNo, info.ExchGroupNo, info.CodeInfo.CodeInfo.CodeNo);

                                        if (posi == null)
                                        {
                                            continue;
                                        }
                                        info.Dir = 2;
                                        info.Qty = posi.CommAvailableQty;
                                    }


                                    //价格
                                    double price = 0;
                                    // A blank price stays 0; CalcCommandQty then sizes with the
                                    // last price.
                                    try
                                    {
                                        if (!string.IsNullOrWhiteSpace(dt.Rows[i]["Price"].ToString()))
                                        {
                                            price = double.Parse(dt.Rows[i]["Price"].ToString());
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        this.AddLog("第" + rowindex + "行，价格填写不正确请检查!" + newFileName, false);
                                        isCheckSuccess = false;
                                        break;
                                    }
                                    info.Price = price;

                                    //申报类型,0市价报单 
                                    int priceType = 1;
                                    // A blank PriceType becomes 0, and a filled value is used as
                                    // given.
                                    try
                                    {
                                        if (!string.IsNullOrWhiteSpace(dt.Rows[i]["PriceType"].ToString()))
                                        {
                                            priceType = int.Parse(dt.Rows[i]["PriceType"].ToString());
                                        }
                                        else
                                        {
                                            priceType = 0;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        this.AddLog("第" + rowindex + "行，申报类型不正确请检查!" + newFileName, false);
                                        isCheckSuccess = false;
                                        break;
                                    }
                                    info.PriceType = priceType;
                                    //是否使用算法
                                    int isStrategy = 0;
                                    try
                                    {
                                        if (!string.IsNullOrWhiteSpace(dt.Rows[i]["UseStrategy"].ToString()))
                                        {
                                            isStrategy = int.Parse(dt.Rows[i]["UseStrategy"].ToString());
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        this.AddLog("第" + rowindex + "行，是否使用算法不正确请检查!" + newFileName, false);
                                        isCheckSuccess = false;
                                        break;
                                    }
                                    info.IsStrategy = isStrategy;

                                    //指令为市价且使用算法指带优化
                                    if (isStrategy == 0)
                                    {
                                        // Without an algorithm, a row whose Price and PriceType
                                        // are both 0 is rejected. For example, a row with both
                                        // columns blank is rejected.
                                        if (info.Price == 0 && info.PriceType == 0)
                                        {
                                            this.AddLog("第" + rowindex + "行，市价订单时请填写申报类型！" + newFileName, false);
                                            isCheckSuccess = false;
                                            break;
                                        }
                                    }

                                    //策略执行平台
                                    string strategy_exec_broker = dt.Rows[i]["StrategyExeBroker"].ToString();
                                    // StrategyExeBroker codes "1", "2" and "3" map to three broker
                                    // strings. Any other value leaves StrategyExecBroker as the
                                    // model had it, and with UseStrategy 1 that value must still
                                    // match an authorised broker.
                                    if ("1" == strategy_exec_broker)
                                    {
                                        info.StrategyExecBroker = "jn01";
                                    }
                                    else if ("2" == strategy_exec_broker)
                                    {
                                        info.StrategyExecBroker = "huachuang01";
                                    }
                                    else if ("3" == strategy_exec_broker)
                                    {
                                        info.StrategyExecBroker = "veltebex01";
                                    }

                                    //算法交易
                                    if (isStrategy == 1)
                                    {
                                        //检查算法的权限
                                        if (StrategyExecBrokers.FirstOrDefault(p => p.strategy_exec_broker == info.StrategyExecBroker) == null)
                                        {
                                            // An algorithm row needs a broker present in
                                            // StrategyExecBrokers. "VWAPPlus" is rewritten as
                                            // "vwap+" for the first broker string and as
                                            // "VWAPPLUS" for the others. Any other strategy type,
                                            // or a blank one, is kept as written.
                                            this.AddLog("第" + rowindex + "行，没有该算法的权限,请检查!" + newFileName, false);
                                            isCheckSuccess = false;
                                            break;
                                        }
                                        //算法类型
                                        string strategy_type = dt.Rows[i]["StrategyType"].ToString();
                                        if (!string.IsNullOrEmpty(strategy_type))
                                        {
                                            if (strategy_type == "VWAPPlus")
                                            {
                                                if (info.StrategyExecBroker == "jn01")
                                                {
                                                    strategy_type = "vwap+";
                                                }
                                                else
                                                {
                                                    strategy_type = "VWAPPLUS";
                                                }
                                            }
                                        }
                                        info.StrategyType = strategy_type;

                                        StringBuilder sb = new StringBuilder();
                                        // Each parameter is appended as "Name;Value^", and the
                                        // trailing '^' is trimmed at the end, giving for example
                                        // "Style;3^RaisingLimit;B".
                                        String template = "{0};{1}^";

                                        //方案执行时间：开始时间和结束时间，格式HHmmss

                                        string starttime = "";
                                        string endtime = "";
                                        // The StartTime and EndTime columns are optional in the
                                        // sheet. Quotes and colons are stripped, so "09:30:00"
                                        // becomes "093000".
                                        if (dt.Columns.Contains("StartTime") && dt.Columns.Contains("EndTime"))
                                        {
                                            //方案执行时间
                                            try
                                            {
                                                starttime = dt.Rows[i]["StartTime"].ToString().Replace("\"", "").Replace(":", "");
                                                endtime = dt.Rows[i]["EndTime"].ToString().Replace("\"", "").Replace(":", "");
                                            }
                                            catch (Exception e)
                                            {
                                                this.AddLog("第" + rowindex + "行，方案开始结束时间不正确请检查!" + newFileName, false);
                                                isCheckSuccess = false;
                                                break;
                                            }
                                        }


                                        //开始时间和结束时间都填写时使用开始结束时间，否则使用方案执行时间 ExecutionPeriod
                                        if (!string.IsNullOrEmpty(starttime) && !string.IsNullOrEmpty(endtime))
                                        {

                                            // Explicit start and end times take priority and set
                                            // PlanTime to -1. Otherwise ExecutionPeriod must parse
                                            // as an int, and a row with neither is rejected.
                                            info.PlanTime = -1;
                                            try
                                            {
                                                string tmpDate = "";
                                                // The date comes from the operator's InitDate padded
                                                // with zeros to eight digits, so a seven-digit value
                                                // gains a leading zero. A value longer than eight
                                                // digits falls back to today's date.
                                                int tmpIntDate = OperatorManager.Instance.GetOperatorInfo().InitDate;
                                                tmpDate = tmpIntDate.ToString().PadLeft(8, '0');
                                                int year, month, day;
                                                if (tmpDate.Length != 8)
                                                {
                                                    //写死的日期今天
                                                    year = DateTime.Now.Year;
                                                    month = DateTime.Now.Month;
                                                    day = DateTime.Now.Day;
                                                }
                                                else
                                                {
                                                    year = int.Parse(tmpDate.Substring(0, 4));
                                                    month = int.Parse(tmpDate.Substring(4, 2));
                                                    day = int.Parse(tmpDate.Substring(6, 2));
                                                }
                                                // The default sessions are 9:30–11:30 and
                                                // 13:00–15:00. Exchange 2 closes at 14:57, and
                                                // exchanges 3 and 4 run the morning to 12:00 and
                                                // close at 16:10. A time exactly on a boundary
                                                // counts as inside a session.
                                                TimeSpan amStart = new TimeSpan(9, 30, 0);
                                                TimeSpan amEnd = new TimeSpan(11, 30, 0);
                                                TimeSpan pmStart = new TimeSpan(13, 0, 0);
                                                TimeSpan pmEnd = new TimeSpan(15, 0, 0);

                                                if (info.ExchNo == 2)
                                                {
                                                    pmEnd = new TimeSpan(14, 57, 0);
                                                }
                                                else if (info.ExchNo == 3 || info.ExchNo == 4)
                                                {
                                                    amEnd = new TimeSpan(12, 0, 0);
                                                    pmEnd = new TimeSpan(16, 10, 0);
                                                }

                                                //传入参数
                                                int startTimeInt = int.Parse(starttime);
                                                int endTimeInt = int.Parse(endtime);

                                                TimeSpan nowTime = new TimeSpan(DateTime.Now.TimeOfDay.Hours, DateTime.Now.TimeOfDay.Minutes, DateTime.Now.TimeOfDay.Seconds);
                                                // The HHmmss integers are split arithmetically, so
                                                // 93000 gives 9 h 30 min 0 s and 153000 gives
                                                // 15:30:00. Text that is not numeric throws and the
                                                // catch below rejects the row.
                                                TimeSpan startTime = new TimeSpan(startTimeInt / 10000, startTimeInt / 100 % 100, startTimeInt % 100);
                                                TimeSpan endTime = new TimeSpan(endTimeInt / 10000, endTimeInt / 100 % 100, endTimeInt % 100);

                                                // Checks run in this order: start must be before
                                                // end; each time must lie in a session, with
                                                // separate messages for both, end only or start only
                                                // being outside; an end already past rejects the
                                                // row. At 10:00 on exchange 1, a row 093000–113000
                                                // passes and its start moves up to 10:00:00. A row
                                                // 120000–140000 fails because its start falls in the
                                                // midday gap.
                                                if (startTime >= endTime)
                                                {
                                                    this.AddLog("第" + rowindex + "行，方案开始时间大于等于结束时间!" + newFileName, false);
                                                    isCheckSuccess = false;
                                                    break;
                                                }

                                                //开始时间，结束时间都在交易市场和时段之外，则报错
                                                bool isStartTimeValid = true; //vs 9:30-11:30, 13:0-15:00
                                                bool isEndTimeValid = true;   //vs 9:30-11:30, 13:0-15:00
                                                if ((startTime < amStart || startTime > pmEnd)
                                                    || (startTime > amEnd && startTime < pmStart)
                                                    )
                                                {
                                                    isStartTimeValid = false;
                                                }

                                                if ((endTime < amStart || endTime > pmEnd)
                                                    || (endTime > amEnd && endTime < pmStart)
                                                    )
                                                {
                                                    isEndTimeValid = false;

                                                }

                                                if (!isStartTimeValid && !isEndTimeValid)
                                                {
                                                    this.AddLog("第" + rowindex + "行，方案开始时间和结束时间均未在交易时段!" + newFileName, false);
                                                    isCheckSuccess = false;
                                                    break;
                                                }
                                                else if (!isEndTimeValid)
                                                {
                                                    this.AddLog("第" + rowindex + "行，方案结束时间未在交易时段!" + newFileName, false);
                                                    isCheckSuccess = false;
                                                    break;
                                                }
                                                else if (!isStartTimeValid)
                                                {
                                                    this.AddLog("第" + rowindex + "行，方案开始时间未在交易时段!" + newFileName, false);
                                                    isCheckSuccess = false;
                                                    break;
                                                }

                                                //开始时间早于开盘或当前时间时，顺延
                                                if (startTime < amStart)
                                                {
                                                    startTime = amStart;
                                                }
                                                // An algorithm cannot start in the past, so a start
                                                // earlier than the current time of day is moved up
                                                // to now.
                                                if (startTime < nowTime)
                                                {
                                                    startTime = nowTime;
                                                }

                                                //如果结束时间少于现在，则直接返回错误
                                                if (endTime < nowTime)
                                                {
                                                    this.AddLog("第" + rowindex + "行，方案结束时间必须大于当前时间!" + newFileName, false);
                                                    isCheckSuccess = false;
                                                    break;
                                                }

                                                //减去8小时，转为UTC时间
                                                DateTime startTimeDate = new DateTime(year, month, day, startTime.Hours, startTime.Minutes, startTime.Seconds);
                                                // Keeps the InitDate day and shifts only the clock.
                                                // For example, 10:00:00 becomes 02:00:00 on the same
                                                // day and is written as yyyyMMdd-02:00:00.
                                                DateTime startTimeTemp = startTimeDate.Subtract(new TimeSpan(8, 0, 0));
                                                //yyyyMMdd-HH\:mm\:ss
                                                string startTimestr = startTimeTemp.ToString(@"yyyyMMdd\-HH\:mm\:ss");
                                                sb.AppendFormat(template, "StartTime", startTimestr);


                                                //结束时间如果多于市场的结束时间修改为市场结束时间
                                                TimeSpan endTimeFile = endTime;
                                                if (endTime > pmEnd)
                                                {
                                                    endTimeFile = pmEnd;
                                                }

                                                //减去8小时，转为UTC时间
                                                DateTime endTimeDate = new DateTime(year, month, day, endTimeFile.Hours, endTimeFile.Minutes, endTimeFile.Seconds);
                                                DateTime endTimeTemp = endTimeDate.Subtract(new TimeSpan(8, 0, 0));
                                                //yyyyMMdd-HH\:mm\:ss
                                                string endTimestr = endTimeTemp.ToString(@"yyyyMMdd\-HH\:mm\:ss");
                                                sb.AppendFormat(template, "EndTime", endTimestr);
                                            }
                                            catch (Exception e)
                                            {
                                                this.AddLog("第" + rowindex + "行，方案开始结束时间字段不正确!" + newFileName, false);
                                                isCheckSuccess = false;
                                                break;
                                            }
                                        }
                                        else if (!string.IsNullOrEmpty(dt.Rows[i]["ExecutionPeriod"].ToString()))
                                        {
                                            try
                                            {
                                                info.PlanTime = int.Parse(dt.Rows[i]["ExecutionPeriod"].ToString());
                                            }
                                            catch (Exception e)
                                            {
                                                this.AddLog("第" + rowindex + "行，方案时间填写错误,请检查!" + newFileName, false);
                                                isCheckSuccess = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            this.AddLog("第" + rowindex + "行，方案时间填写错误,请检查!" + newFileName, false);
                                            isCheckSuccess = false;
                                            break;
                                        }

                                        //实现方式
                                        string style = dt.Rows[i]["Style"].ToString().Replace("\"", "");
                                        // A blank Style becomes "3"; any other text, with quotes
                                        // removed, is passed through without checks.
                                        if (string.IsNullOrWhiteSpace(style))
                                        {
                                            sb.AppendFormat(template, "Style", "3");
                                        }
                                        else
                                        {
                                            sb.AppendFormat(template, "Style", style);
                                        }
                                        //市场参与比率
                                        if (!string.IsNullOrEmpty(dt.Rows[i]["ParticipationRate"].ToString()))
                                        {
                                            // ParticipationRate must parse and lie within 0 to 100
                                            // inclusive. The text appended is the cell with quotes
                                            // removed, not the parsed number.
                                            try
                                            {
                                                double participationRate = double.Parse(dt.Rows[i]["ParticipationRate"].ToString());
                                                if (participationRate < 0 || participationRate > 100)
                                                {
                                                    this.AddLog("第" + rowindex + "行，市场占比非正常值,请检查!" + newFileName, false);
                                                    isCheckSuccess = false;
                                                    break;
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                this.AddLog("第" + rowindex + "行，市场占比填写不对,请检查!" + newFileName, false);
                                                isCheckSuccess = false;
                                                break;
                                            }
                                            sb.AppendFormat(template, "ParticipationRate", dt.Rows[i]["ParticipationRate"].ToString().Replace("\"", ""));
                                        }

                                        //该算法平台不需要参数项（'特殊场景设定值'）
                                        if (info.StrategyExecBroker != "veltebex01")
                                        {
                                            //特殊场景设定值
                                            string raisingLimit = dt.Rows[i]["RaisingLimitInfo"].ToString().ToUpper();
                                            // Read for every broker except the third broker
                                            // string. The upper-cased value must be A, B, C or D,
                                            // and a blank value means B.
                                            if (!string.IsNullOrWhiteSpace(raisingLimit))
                                            {
                                                if (raisingLimit != "B" && raisingLimit != "A"
                                                    && raisingLimit != "C" && raisingLimit != "D")
                                                {
                                                    this.AddLog("第" + rowindex + "行，特殊场景设定值不正确,请检查!" + newFileName, false);
                                                    isCheckSuccess = false;
                                                    break;
                                                }
                                                sb.AppendFormat(template, "RaisingLimit", raisingLimit);
                                            }
                                            else
                                            {
                                                //默认是
                                                sb.AppendFormat(template, "RaisingLimit", "B");
                                            }
                                        }

                                        //该算法平台不需要参数项（'算法相对价格','算法变动类型','算法变动量'）
                                        if (info.StrategyExecBroker != "huachuang01")
                                        {
                                            //算法相对价格
                                            int softLimitBase = -1;
                                            // Read for every broker except the second broker
                                            // string. A blank SoftLimitBase stays -1 and skips all
                                            // three values. A base of 0 or more is appended and
                                            // makes SoftLimitType mandatory, because a blank type
                                            // fails int.Parse and rejects the row. A type of 0 or
                                            // more also makes SoftLimitOffset mandatory.
                                            try
                                            {

                                                if (!string.IsNullOrWhiteSpace(dt.Rows[i]["SoftLimitBase"].ToString().Replace("\"", "")))
                                                {
                                                    softLimitBase = int.Parse(dt.Rows[i]["SoftLimitBase"].ToString().Replace("\"", ""));
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                this.AddLog("第" + rowindex + "行，算法相对价格填写不对,请检查!" + newFileName, false);
                                                isCheckSuccess = false;
                                                break;
                                            }

                                            if (dt.Rows[i]["SoftLimitBase"].ToString().Replace("\"", "") != null && softLimitBase > -1)
                                            {
                                                sb.AppendFormat(template, "SoftLimitBase", softLimitBase.ToString());
                                                //算法变动类型
                                                int softLimitType = -1;
                                                try
                                                {

                                                    softLimitType = int.Parse(dt.Rows[i]["SoftLimitType"].ToString().Replace("\"", ""));
                                                }
                                                catch (Exception e)
                                                {
                                                    this.AddLog("第" + rowindex + "行，算法变动类型填写不对,请检查!" + newFileName, false);
                                                    isCheckSuccess = false;
                                                    break;
                                                }
                                                if (dt.Rows[i]["SoftLimitType"].ToString().Replace("\"", "") != null && softLimitType > -1)
                                                {
                                                    sb.AppendFormat(template, "SoftLimitType", softLimitType.ToString());

                                                    //算法变动量
                                                    if (dt.Rows[i]["SoftLimitOffset"].ToString().Replace("\"", "") != null)
                                                    {
                                                        int softLimitOffset = 0;

                                                        try
                                                        {
                                                            softLimitOffset = int.Parse(dt.Rows[i]["SoftLimitOffset"].ToString().Replace("\"", ""));
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            this.AddLog("第" + rowindex + "行，算法变动量填写不对,请检查!" + newFileName, false);
                                                            isCheckSuccess = false;
                                                            break;
                                                        }
                                                        sb.AppendFormat(template, "SoftLimitOffset", softLimitOffset.ToString());
                                                    }
                                                }
                                            }

                                        }



                                        // Every break inside this block leaves the row loop
                                        // itself, so one bad parameter rejects the rest of the
                                        // file.
                                        info.TargetStrategyParam = sb.ToString().TrimEnd('^');
                                    }

                                    // The approval status comes from the fifth character of the
                                    // product's BusiConfigStr: "1" gives "2", "2" gives "1", and
                                    // anything else gives "4". Clear-position rows below use the
                                    // same mapping.
                                    string acct_type = acctinfo.Product.BusiConfigStr.Substring(4, 1);
                                    //按账户类型设置批复状态
                                    if (acct_type == "1")
                                    {
                                        info.ApprStatus = "2";
                                    }
                                    else if (acct_type == "2")
                                    {
                                        info.ApprStatus = "1";
                                    }
                                    else
                                    {
                                        info.ApprStatus = "4";
                                    }

                                    //先保存所有
                                    noZeroModels.Add(info);
                                }

                                //清仓设置：文件中未包含的持仓按证券类型全部卖出
                                bool isSecuClearPosi = ConfigCenter.Instance.GetConfigBool(ConfigType.DocumentCommandParam, "IsSecuClearPosi", false);
                                // Four DocumentCommandParam switches enable selling every position
                                // the file does not list, by StockType: 1–8, 44 and 45; 51–65; 21;
                                // 24.
                                bool isFundClearPosi = ConfigCenter.Instance.GetConfigBool(ConfigType.DocumentCommandParam, "IsFundClearPosi", false);
                                bool isBondClearPosi = ConfigCenter.Instance.GetConfigBool(ConfigType.DocumentCommandParam, "IsBondClearPosi", false);
                                bool isConvBondClearPosi = ConfigCenter.Instance.GetConfigBool(ConfigType.DocumentCommandParam, "IsConvBondClearPosi", false);
                                // Runs only when at least one row was accepted. It also runs when
                                // a later row failed, but then nothing is sent afterwards anyway.
                                if ((isSecuClearPosi || isFundClearPosi || isBondClearPosi || isConvBondClearPosi) && noZeroModels.Count != 0)
                                {
                                    foreach (var acct in existAccountSecu)
                                    {
                                        // Every account key from the file is resolved again; a key
                                        // with fewer than three parts, or with no matching
                                        // account, is skipped without a log entry.
                                        var accountSplit = acct.Key.Split('+');
                                        AccountData acc = accountSplit.Length >= 3 ? AccountDC.Ins.AllData().FirstOrDefault(p => p.Product.Code == accountSplit[0] && p.AssetAccount.AccoCode == accountSplit[1] && p.ExchGroup.Code == accountSplit[2]) : null;
                                        if (acc == null)
                                        {
                                            continue;
                                        }

                                        //找到账户下的所有证券代码
                                        foreach (var posi in acc.GetPosis().StockPosiList())
                                        {
                                            if (posi.Code == null || posi.Code.CodeInfo == null)
                                            {
                                                continue;
                                            }

                                            // A position is left alone when its "exchNo-stockCode"
                                            // is in that account's set. The text is built in the
                                            // same way as the row keys, so the two match.
                                            if (!acct.Value.ContainsKey(string.Concat(posi.ExchNo, "-", posi.StockCode)))
                                            {
                                                if ((isSecuClearPosi && ((posi.Code.CodeInfo.StockType >= 1 && posi.Code.CodeInfo.StockType <= 8)
                                                    || posi.Code.CodeInfo.StockType == 44 || posi.Code.CodeInfo.StockType == 45))
                                                    || (isFundClearPosi && (posi.Code.CodeInfo.StockType >= 51 && posi.Code.CodeInfo.StockType <= 65))
                                                    || (isBondClearPosi && posi.Code.CodeInfo.StockType == 21)
                                                    || (isConvBondClearPosi && posi.Code.CodeInfo.StockType == 24))
                                                {
                                                    // Starts from
                                                    // DocumentCommandModel(noZeroModels.First()), and
                                                    // any field not overwritten below, such as
                                                    // IsStrategy or PriceType, is whatever that
                                                    // constructor takes over from the first accepted
                                                    // row. The first row stays the same while rows are
                                                    // appended.
                                                    DocumentCommandModel info = new DocumentCommandModel(noZeroModels.First());
                                                    info.AssetAccountNo = acc.AssetAccount.No;
                                                    info.AssetAccoName = acc.AssetAccount.Name;
                                                    info.ExchGroupNo = acc.ExchGroup.No;
                                                    info.ExchGroupName = acc.ExchGroup.Name;
                                                    info.ProductNo = acc.Product.No;
                                                    info.ProductName = acc.Product.Name;
                                                    info.StockCode = posi.StockCode;
                                                    info.ExchNo = posi.ExchNo.Value;
                                                    info.CodeInfo = posi.Code;
                                                    //数量为持仓的可用
                                                    info.Dir = 2;
                                                    info.Qty = posi.CommAvailableQty;
                                                    info.PdNavRatio = 0.0;


                                                    // Algorithm rows send price 0. Other rows use the
                                                    // last price, with exchanges 3 and 4 set to
                                                    // OwnBestLimitPrice. Exchanges 1 and 2 switch to the
                                                    // five-level immediate-deal-rest-cancel type unless
                                                    // the inherited type is Xian.
                                                    if (info.IsStrategy == 1)
                                                    {
                                                        info.Price = 0;
                                                    }
                                                    else
                                                    {
                                                        //获取最新价，要能获取到
                                                        var price = QuotationDC.Instance.GetLastPrice(posi.ExchNo.Value, posi.StockCode);
                                                        info.Price = price;
                                                        //市场3、4使用本方最优限价
                                                        if (posi.ExchNo.Value == 3 || posi.ExchNo.Value == 4)
                                                        {
                                                            info.PriceType = (int)PriceType.OwnBestLimitPrice;
                                                        }
                                                        else if (info.PriceType != (int)PriceType.Xian)
                                                        {
                                                            if (posi.ExchNo.Value == 1 || posi.ExchNo.Value == 2)
                                                            {
                                                                //最优五档即时成交剩余转撤销
                                                                info.PriceType = (int)PriceType.FiveLevelPriceRelativelyImmediateDealRestToCancel;
                                                            }
                                                        }
                                                    }

                                                    // Uses the same BusiConfigStr mapping as for the
                                                    // file rows.
                                                    string acctType = acc.Product.BusiConfigStr.Substring(4, 1);
                                                    if (acctType == "1")
                                                    {
                                                        info.ApprStatus = "2";
                                                    }
                                                    else if (acctType == "2")
                                                    {
                                                        info.ApprStatus = "1";
                                                    }
                                                    else
                                                    {
                                                        info.ApprStatus = "4";
                                                    }

                                                    //依次加入到commands
                                                    noZeroModels.Add(info);
                                                }

                                            }
                                        }
                                    }

                                }

                                //检测账户是不是都通过
                                if (noZeroModels != null && noZeroModels.Count() != 0 && isCheckSuccess)
                                {
                                    // Sends only when the whole file passed; CalcCommandQty sizes
                                    // and sends the rows product by product.
                                    this.CalcCommandQty(noZeroModels);
                                }

                            }
                        }


                    }


                }
            }
        }

        /// <summary>
        /// 证券买专用--买数量检查
        /// </summary>
        /// <param name="qty">证券代码数量</param>
        /// <param name="availableCommand">可用资金</param>
        /// <returns></returns>
        private double QtyCheckBuy(double qty, CodeInfo codeInfo, double availableCommand)
        {
            // Rounds a buy quantity to MinUnit according to buy_zero_deal in RiskCalculateParam.
            // With MinUnit 100, a qty of 260 gives 300 in both the round and ceiling modes, and
            // 240 gives 200 when rounding and 300 with ceiling. Math.Round rounds halves to even,
            // so 250 rounds to 200. Every other mode, including the fallback 0, takes the last
            // branch.
            int buy_kind = ConfigCenter.Instance.GetConfigInt(ConfigType.RiskCalculateParam, "buy_zero_deal", 0);

            if (buy_kind == (int)BuyZeroDealType.Four_Five_Enter)                    //买四舍五入
            {
                qty = (long)Math.Round(qty / codeInfo.MinUnit, 0) * codeInfo.MinUnit;
            }
            else if (buy_kind == (int)BuyZeroDealType.One_Enter)                         //买进一委
            {
                qty = (long)Math.Ceiling(qty / codeInfo.MinUnit) * codeInfo.MinUnit;
            }
            else                          //买零股舍弃
            {
                qty = (long)qty / codeInfo.MinUnit * codeInfo.MinUnit;
            }
            return qty;
        }

        /// <summary>
        /// 证券卖专用--卖数量检查
        /// </summary>
        /// <param name="qty">证券代码数量</param>
        /// <param name="availQty">可用划转持仓</param>
        /// <returns></returns>
        private double QtyCheckSell(double qty, CodeInfo codeInfo, double availQty)
        {
            //卖出证券，统一把qty转换为正数。
            if (qty < 0)
            {
                qty = -1 * qty;
            }

            // A negative sell quantity has already become positive and is now capped at what is
            // available, so asking for 500 with 300 available gives 300 before any rounding.
            if (qty > availQty)
            {
                qty = availQty;
            }

            // Codes accepted by IsSTARMarketCode are handled in three cases. If both available and
            // requested are below MinQty, or the request is within MinQty of everything available,
            // the sell is all available rounded down by MinUnit. If available is at least MinQty
            // but the request is below it, sell_zero_deal rounds to MinQty, raises to MinQty, or
            // drops to 0; with MinQty 200, the round mode turns 150 into 200 and 80 into 0.
            // Otherwise the quantity is rounded to MinUnit.
            int sell_kind = ConfigCenter.Instance.GetConfigInt(ConfigType.RiskCalculateParam, "sell_zero_deal", 0);
            //科创板处理
            if (ContractCodeCenter.IsSTARMarketCode(codeInfo.ExchangeNo, codeInfo.StockCode))
            {
                if ((availQty < codeInfo.MinQty && qty < codeInfo.MinQty) || (Math.Abs(qty - availQty) < codeInfo.MinQty))
                {
                    qty = (((long)availQty) / codeInfo.MinUnit) * codeInfo.MinUnit;
                }
                else if (availQty >= codeInfo.MinQty && qty < codeInfo.MinQty)
                {
                    if (sell_kind == (int)SellZeroDealType.Sell_Four_Five_Enter)                        //科创板卖四舍五入
                    {
                        qty = (long)Math.Round((qty * 1.0) / codeInfo.MinQty, 0) * codeInfo.MinQty;
                    }
                    else if (sell_kind == (int)SellZeroDealType.Sell_One_Limit_Enter)                        //科创板卖一限进
                    {
                        qty = Convert.ToInt64(codeInfo.MinQty);
                    }
                    else                         //科创板卖零股舍弃
                    {
                        qty = 0;
                    }
                }
                else
                {
                    qty = Math.Round(qty / codeInfo.MinUnit, 0) * codeInfo.MinUnit;
                }
            }
            else //非科创板股票
            {
                // Selling exactly the whole available quantity, or part of an available quantity
                // below MinUnit, is allowed even when it is not a multiple of MinUnit.
                if (qty == availQty || availQty < codeInfo.MinUnit)
                {
                    return qty;
                }
                else if (sell_kind == (int)SellZeroDealType.Sell_Four_Five_Enter || sell_kind == (int)SellZeroDealType.Sell_One_Limit_Enter)                       //卖四舍五入
                {
                    qty = sell_kind == (int)SellZeroDealType.Sell_Four_Five_Enter ? (long)Math.Round(qty / codeInfo.MinUnit, 0) * codeInfo.MinUnit : (long)Math.Ceiling(qty / codeInfo.MinUnit) * codeInfo.MinUnit;
                    if (CalculateHelper.ZeroJudge(qty - availQty))
                    {
                        qty = (long)availQty;
                    }
                    else if (availQty - qty < codeInfo.MinUnit)
                    {
                        //多报
                        qty = ((((long)availQty) / codeInfo.MinUnit) * codeInfo.MinUnit) - codeInfo.MinUnit;
                    }
                }
                else
                {
                    // Every other sell mode applies the same two checks, and otherwise drops the
                    // remainder with the last line.
                    if (CalculateHelper.ZeroJudge(qty - availQty))
                    {
                        qty = (long)availQty;
                    }
                    else if (availQty - qty < codeInfo.MinUnit)
                    {
                        //多报
                        qty = ((((long)availQty) / codeInfo.MinUnit) * codeInfo.MinUnit) - codeInfo.MinUnit;
                    }
                    else
                    {
                        qty = (long)qty / codeInfo.MinUnit * codeInfo.MinUnit;
                    }
                }
            }
            return qty;
        }

        /// <summary>
        /// 计算下单数量：主要为大于0的数量，可能存在为0的数量
        /// </summary>
        /// <param name="commands"></param>
        private void CalcCommandQty(ObservableCollection<DocumentCommandModel> commands)
        {

            //计算每个产品的净值多少？= 总的净值 * 每个产品的比例
            List<int> productNos = new List<int>(commands.Select(p => p.ProductNo).Distinct());

            // Processes each distinct product separately. Rows with Qty 0 and a nonzero ratio are
            // sized first: target value = nav_asset × ratio / 100 − HoldQty × last price. The
            // remainder left after rounding to lots is collected, and Distribute picks rows to
            // receive one extra MinQty. All nonzero rows of the product are then sent together.
            if (productNos != null && productNos.Count() != 0)
            {
                foreach (var pdinfo in productNos)
                {
                    //注意为0的产品净值比例是 不处理的 ！！！ 为0 的数量可能是卖出
                    List<DocumentCommandModel> zeroQtyModel = commands.Where(p => p.Qty == 0 && p.ProductNo == pdinfo && p.PdNavRatio != 0).ToList();
                    ObservableCollection<DocumentCommandModel> noZeroModels;
                    //先计算quty为0的
                    if (zeroQtyModel != null && zeroQtyModel.Count() != 0)
                    {
                        List<DocumentCommandModel> buyCalSubitems = new List<DocumentCommandModel>();
                        List<DocumentCommandModel> sellCalSubitems = new List<DocumentCommandModel>();


                        double buyCalAmt = 0;
                        double buyNeedAmt = 0;
                        double buyTempCalAmt = 0;

                        double sellCalAmt = 0;
                        double sellNeedAmt = 0;
                        double sellTempCalAmt = 0;


                        // Example: nav_asset 1,000,000 and ratio 5 give 50,000. Holding 1000 at a
                        // last price of 20 is worth 20,000, so calAmt is 30,000, and with price 20
                        // calQty is 1500 to buy. A negative result means sell. The conversion uses
                        // CalculateHelper.ConvertToInt64.
                        foreach (var zeroM in zeroQtyModel)
                        {
                            //判断持仓
                            StockPosiData posi = PosiDC.Ins.StockPosi.FastFindFirst(zeroM.ProductNo, zeroM.AssetAccountNo, zeroM.ExchGroupNo, zeroM.CodeInfo.CodeInfo.CodeNo);

                            //1、先计算此证券的净值分配数量，是否为最小下单量的整数倍
                            double holdQty = 0;

                            // If the account is not found, calQty stays 0, neither branch runs,
                            // and the row keeps Qty 0, so it is not sent.
                            AccountData acc = AccountDC.Ins.FastFindFirst(new AccountKey(zeroM.ProductNo, zeroM.AssetAccountNo, zeroM.ExchGroupNo));

                            double calQty = 0;
                            double lastPrice = QuotationDC.Instance.GetLastPrice(zeroM.ExchNo, zeroM.StockCode);
                            double totalProdNav = 0;
                            double price = zeroM.Price;
                            double calAmt = 0;
                            if (price <= 0)
                            {
                                //以最新价计算
                                price = lastPrice;
                            }
                            // A row price of 0 or less was replaced above by the last price, so
                            // the division below uses the quote whenever no price was given.
                            if (acc != null)
                            {
                                totalProdNav = acc.Product.Nav.nav_asset;

                                if (posi != null)
                                {
                                    holdQty = posi.HoldQty;
                                }

                                if (lastPrice == 0)
                                {
                                    Logger.Warn("文件单指令：" + zeroM.StockCode + "最新价为0，请注意，计算可能不正确！");

                                }
                                Logger.Warn("文件单指令：" + zeroM.StockCode + "最新价为" + lastPrice);
                                calAmt = totalProdNav * zeroM.PdNavRatio / 100 - holdQty * lastPrice;
                                calQty = CalculateHelper.ConvertToInt64(calAmt / price);
                            }
                            // Buy with calQty below MinQty: with no holding, it is raised to
                            // MinQty; with a holding, Qty stays 0 and the row becomes a top-up
                            // candidate with DiffAmt = MinQty × price. A calQty that is an exact
                            // multiple of MinUnit is kept as is and adds nothing to the totals.
                            // Otherwise it is floored: 1550 with MinUnit 100 and last price 20
                            // gives Qty 1500, NeedAmt 1000, DiffAmt 2000.
                            if (calQty > 0)
                            {
                                zeroM.Dir = 1;
                                if (calQty < zeroM.CodeInfo.CodeInfo.MinQty)
                                {
                                    //无持仓状态
                                    if (holdQty == 0)
                                    {
                                        //修改为最小下单量即可
                                        calQty = zeroM.CodeInfo.CodeInfo.MinQty;
                                        zeroM.Qty = calQty;
                                        buyCalAmt += calAmt;
                                        //计算总的下单量
                                        buyTempCalAmt += zeroM.Qty * lastPrice;
                                    }
                                    //有持仓状态
                                    else
                                    {
                                        //需要计算差额
                                        zeroM.NeedAmt = (calQty - zeroM.Qty) * lastPrice;
                                        //计算总的分配金额
                                        buyCalAmt += calAmt;
                                        //计算总的下单量
                                        buyTempCalAmt += zeroM.Qty * lastPrice;
                                        //差额计算使用：最小下单量*价格
                                        zeroM.DiffAmt = zeroM.CodeInfo.CodeInfo.MinQty * price;
                                        buyCalSubitems.Add(zeroM);
                                    }
                                }
                                else
                                {
                                    if (calQty % zeroM.CodeInfo.CodeInfo.MinUnit == 0)
                                    {
                                        // 已是最小下单量的整数倍数
                                        zeroM.Qty = calQty;
                                    }
                                    else
                                    {
                                        // 调整为最小下单量的整数倍数(去掉余数部分，取整方式Math.Floor)
                                        zeroM.Qty = Math.Floor(calQty / zeroM.CodeInfo.CodeInfo.MinUnit) * zeroM.CodeInfo.CodeInfo.MinUnit;
                                        //需要计算差额
                                        zeroM.NeedAmt = (calQty - zeroM.Qty) * lastPrice;
                                        //计算总的分配金额
                                        buyCalAmt += calAmt;
                                        //计算总的下单量
                                        buyTempCalAmt += zeroM.Qty * lastPrice;
                                        //差额计算使用：最小下单量*价格
                                        zeroM.DiffAmt = zeroM.CodeInfo.CodeInfo.MinUnit * price;
                                        buyCalSubitems.Add(zeroM);
                                    }
                                

                                }
                            }
                            else if (calQty < 0)
                            {
                                //卖出
                                zeroM.Dir = 2;
                                // Sell sizing works on the positive quantity, and availCommon is 0
                                // when there is no position.
                                calQty = -1 * calQty;
                                double availCommon = 0;
                                if (posi != null)
                                {
                                    availCommon = posi.CommAvailableQty;
                                }

                                // If calQty equals the available quantity by ZeroJudge, everything
                                // available is sold. An exact MinUnit multiple within available,
                                // or any code accepted by IsSTARMarketCode, is handled like
                                // QtyCheckSell's three cases, where a small sell becomes a MinQty
                                // candidate. Within one MinUnit of available, the quantity is
                                // reset to one MinUnit below, never under 0. Otherwise it is
                                // floored and becomes a candidate. calAmt is negative here, so
                                // "sellCalAmt -= calAmt" adds the sold value.
                                if (CalculateHelper.ZeroJudge(calQty - availCommon))
                                {
                                    zeroM.Qty = availCommon;
                                    //需要计算差额
                                    zeroM.NeedAmt = (calQty - zeroM.Qty) * lastPrice;
                                    //计算总的分配金额
                                    sellCalAmt -= calAmt;
                                    //计算总的下单量
                                    sellTempCalAmt += zeroM.Qty * lastPrice;
                                }
                                else
                                {
                                    //科创板：持仓>=200时，卖出：如果有持仓，通过持仓卖，如果没有持仓，不下单。持仓为零不下单
                                    if (calQty % zeroM.CodeInfo.CodeInfo.MinUnit == 0 && (calQty <= availCommon || ContractCodeCenter.IsSTARMarketCode(zeroM.CodeInfo.CodeInfo.ExchangeNo, zeroM.CodeInfo.CodeInfo.StockCode)))
                                    {
                                        // 已是最小下单量的整数倍数
                                        zeroM.Qty = calQty;
                                        //科创板的情况
                                        if (ContractCodeCenter.IsSTARMarketCode(zeroM.CodeInfo.CodeInfo.ExchangeNo, zeroM.CodeInfo.CodeInfo.StockCode))
                                        {

                                            if ((availCommon < zeroM.CodeInfo.CodeInfo.MinQty && calQty < zeroM.CodeInfo.CodeInfo.MinQty)
                                                || (Math.Abs(calQty - availCommon) < zeroM.CodeInfo.CodeInfo.MinQty))
                                            {
                                                zeroM.Qty = ((long)availCommon / zeroM.CodeInfo.CodeInfo.MinUnit) * zeroM.CodeInfo.CodeInfo.MinUnit;
                                            }
                                            else if (availCommon >= zeroM.CodeInfo.CodeInfo.MinQty && calQty < zeroM.CodeInfo.CodeInfo.MinQty)
                                            {
                                                zeroM.Qty = 0;
                                                //需要计算差额
                                                zeroM.NeedAmt = (calQty - zeroM.Qty) * lastPrice;

                                                //差额计算
                                                zeroM.DiffAmt = zeroM.CodeInfo.CodeInfo.MinQty * lastPrice;
                                                sellCalSubitems.Add(zeroM);
                                            }
                                            else
                                            {
                                                zeroM.Qty = Math.Min(Math.Round(calQty / zeroM.CodeInfo.CodeInfo.MinUnit, 0) * zeroM.CodeInfo.CodeInfo.MinUnit, ((long)availCommon / zeroM.CodeInfo.CodeInfo.MinUnit) * zeroM.CodeInfo.CodeInfo.MinUnit);
                                            }
                                            //计算总的分配金额
                                            sellCalAmt -= calAmt;
                                            //计算总的下单量
                                            sellTempCalAmt += zeroM.Qty * lastPrice;
                                        }
                                    }
                                    else if (zeroM.CodeInfo != null && (availCommon - calQty) < zeroM.CodeInfo.CodeInfo.MinUnit)
                                    {
                                        //多报
                                        zeroM.Qty = Math.Max(0, ((((long)availCommon) / zeroM.CodeInfo.CodeInfo.MinUnit) * zeroM.CodeInfo.CodeInfo.MinUnit) - zeroM.CodeInfo.CodeInfo.MinUnit);
                                        //需要计算差额
                                        zeroM.NeedAmt = (calQty - zeroM.Qty) * lastPrice;
                                        //计算总的分配金额
                                        sellCalAmt -= calAmt;
                                        //计算总的下单量
                                        sellTempCalAmt += zeroM.Qty * lastPrice;
                                    }
                                    else
                                    {
                                        // 调整为最小下单量的整数倍数
                                        zeroM.Qty = Math.Floor(calQty / zeroM.CodeInfo.CodeInfo.MinUnit) * zeroM.CodeInfo.CodeInfo.MinUnit;
                                        //需要计算差额
                                        zeroM.NeedAmt = (calQty - zeroM.Qty) * lastPrice;
                                        //计算总的分配金额
                                        sellCalAmt -= calAmt;
                                        //计算总的下单量
                                        sellTempCalAmt += zeroM.Qty * lastPrice;
                                        //差额计算使用：最小下单量*价格
                                        zeroM.DiffAmt = zeroM.CodeInfo.CodeInfo.MinUnit * lastPrice;
                                        sellCalSubitems.Add(zeroM);

                                    }
                                }
                            }

                        }


                        //算出我计算的比例差额
                        buyNeedAmt = buyCalAmt - buyTempCalAmt;
                        // The value allocated but not yet ordered, kept separately for buys and
                        // sells. For example, 31,000 allocated against 30,000 ordered leaves 1000,
                        // which is less than that row's DiffAmt of 2000, so the row gets no
                        // top-up.
                        sellNeedAmt = sellCalAmt - sellTempCalAmt;
                        List<DocumentCommandModel> updatedModels = Distribute(buyCalSubitems, sellCalSubitems, buyNeedAmt, sellNeedAmt);


                        foreach (var info in zeroQtyModel)
                        {
                            if (updatedModels.Contains(info))
                            {
                                // Selected rows get one MinQty added, whatever their MinUnit. Each
                                // sized row is then logged with its final quantity.
                                info.Qty = info.Qty + info.CodeInfo.CodeInfo.MinQty;
                            }
                            this.AddLog("文件单指令，证券代码为：" + info.StockCode + "数量为：" + info.Qty, true);
                        }
                    }
                    //进行下单
                    noZeroModels = new ObservableCollection<DocumentCommandModel>(commands.Where(p => p.ProductNo == pdinfo && p.Qty != 0));
                    // Sends every row of this product with nonzero Qty, including rows that had
                    // explicit quantities, so each product is sent in a single pass.
                    this.DoSendDocCommand(noZeroModels);
                }
            }
        }
        /// <summary>
        /// Works greedily. Buy candidates are taken in descending NeedAmt, and each whose DiffAmt
        /// is strictly below the remaining buy need is selected and reduces that need. Sells are
        /// then handled the same way against their own need. For example, a need of 5000 with
        /// DiffAmts 2000, 4000 and 1000 in that order selects 2000 and 1000 and skips 4000.
        /// </summary>
        public List<DocumentCommandModel> Distribute(List<DocumentCommandModel> calcBuySubitems, List<DocumentCommandModel> calcSellSubitems, double buyNeedAmt, double sellNeedAmt)
        {
            List<DocumentCommandModel> returnObj = new List<DocumentCommandModel>();
            //优先计算买
            foreach (var item in new List<DocumentCommandModel>(calcBuySubitems.OrderByDescending(p => p.NeedAmt)))
            {
                if (item.DiffAmt < buyNeedAmt)
                {
                    buyNeedAmt -= item.DiffAmt;
                    returnObj.Add(item);
                }
            }

            //剩余的计算卖
            foreach (var item in new List<DocumentCommandModel>(calcSellSubitems.OrderByDescending(p => p.NeedAmt)))
            {
                if (item.DiffAmt < sellNeedAmt)
                {
                    sellNeedAmt -= item.DiffAmt;
                    returnObj.Add(item);
                }
            }

            return returnObj;
        }
        /// <summary>
        /// A subset search over the candidates, ordered by descending DiffAmt. Each pass starts a
        /// set with the first remaining item and adds any other item that fits under targetAmt
        /// minus the current sum. The set leaving the smallest positive remainder is kept. With
        /// target 100 and DiffAmts 60, 50, 30, the first pass builds {60, 30} with 10 left. The
        /// next pass tries {50}, which leaves 50 and loses, so {60, 30} is returned.
        /// </summary>
        public List<DocumentCommandModel> Distribute(List<DocumentCommandModel> calcSunitems, double targetAmt)
        {
            //按照差额倒序排列
            List<DocumentCommandModel> calcSunitemsSort = new List<DocumentCommandModel>(calcSunitems.OrderByDescending(p => p.DiffAmt));

            List<DocumentCommandModel> returnSunitems = new List<DocumentCommandModel>();
            double proAmt = targetAmt;
            //一:最大数之后，依次判断是否大于等于下一位
            for (int i = 0; i < calcSunitemsSort.Count; i++)
            {
                List<DocumentCommandModel> tempSumCalAmount = new List<DocumentCommandModel>();
                tempSumCalAmount.Add(calcSunitemsSort[i]);
                // Removing the item shifts the list, and i = -1 at the end of the pass restarts
                // from its head. Each pass removes at least one item, so the loop ends when the
                // list is empty.
                calcSunitemsSort.RemoveAt(i);
                //所有小于剩余的差额，全部加进去
                for (int j = 0; j < calcSunitemsSort.Count; j++)
                {
                    if (calcSunitemsSort[j].DiffAmt <= (targetAmt - tempSumCalAmount.Sum(p => p.DiffAmt)))
                    {
                        tempSumCalAmount.Add(calcSunitemsSort[j]);
                        calcSunitemsSort.RemoveAt(j);
                        // Restarts the inner scan after a removal, so items skipped earlier are
                        // checked again against the smaller remaining room.
                        j = -1;
                    }
                }

                //二：再来个逻辑，累加之后剩余的最大
                if ((targetAmt - tempSumCalAmount.Sum(p => p.DiffAmt)) < proAmt)
                {
                    // Only a positive remainder smaller than the best so far replaces the kept
                    // set; proAmt starts at targetAmt.
                    if ((targetAmt - tempSumCalAmount.Sum(p => p.DiffAmt)) > 0)
                    {
                        proAmt = targetAmt - tempSumCalAmount.Sum(p => p.DiffAmt);
                        returnSunitems = new List<DocumentCommandModel>(tempSumCalAmount);
                    }

                }

                //操作一遍
                i = -1;
            }

            return returnSunitems;
        }

        /// <summary>
        /// Hands each row to DocumentCommandModel.DoCommand, with CommandRecevied as the completion
        /// callback for every row.
        /// </summary>
        private void DoSendDocCommand(ObservableCollection<DocumentCommandModel> commands)
        {
            foreach (var item in commands)
            {
                item.DoCommand(CommandRecevied);
            }
        }

        /// <summary>
        /// Logs the result per account and stock; a success is added as a normal entry and a
        /// failure as a red entry with its error text.
        /// </summary>
        public void CommandRecevied(bool isSuccess, string account, string stockCode, string errorInfo, object obj)
        {
            if (isSuccess)
            {
                this.AddLog("文件单指令下达成功！账户" + account + "证券代码" + stockCode, true);

            }
            else
            {
                this.AddLog("文件单指令下达失败！账户" + account + "证券代码" + stockCode + "错误信息为" + errorInfo, false);

            }
        }

        private bool RenameFile(string path, string newpath)
        {
            try
            {
                // A source file that no longer exists still counts as renamed and returns true.
                // FileInfo.MoveTo throws when the target name already exists, and that case
                // returns false.
                if (File.Exists(path))
                {
                    FileInfo fileInfo = new FileInfo(path);
                    fileInfo.MoveTo(newpath);
                }
                this.AddLog("文件单重命名成功：" + newpath, true);
                return true;
            }
            catch (Exception e)
            {
                this.AddLog("文件单重命名失败：可能已经存在相同的文件，请检查，并重新命名！", false);
                Logger.Error("文件单指令文件重命名失败！" + e.ToString());
                return false;
            }

        }
        public ICommand SetParamCommand
        {
            get
            {
                if (_SetParamCommand == null)
                {
                    _SetParamCommand = new DelegateCommand(DoSetParam);
                }
                return _SetParamCommand;
            }
        }

        private void DoSetParam()
        {
            var viewModel = new DocumentCommandParamDlgViewModel();
            // Only a dialog closed with true publishes AdditionalModelEventArgs and affects a
            // running task.
            var ret = this.ShowDialog<DocumentCommandParamDlgView>(viewModel);
            if (ret.HasValue && ret == true)
            {
                this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<AdditionalModelEventArgs>>().Publish(new AdditionalModelEventArgs());
                // The interval is read only in DoStart, so a running task is stopped here and must
                // be started again.
                if (!IsStartVisi)
                {
                    this.Alert("需要重启定时任务！");
                    //重启定时任务
                    DoStop();
                }
            }
        }

        /// <summary>
        /// The flag true marks a normal entry, shown in black or white and written with
        /// Logger.Debug. False marks a failure, shown in red, added to ErrorLogList and written
        /// with Logger.Error. BeginInvoke makes the bound collections change on the dispatcher's
        /// thread whichever thread calls this.
        /// </summary>
        private void AddLog(string logText, bool isError)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ALLLogList.Insert(0, new DocOrderLogInfo()
                {
                    LogTime = DateTime.Now.ToString(),
                    LogText = logText,
                    TextColor = isError ? (ConfigDataCenter.SystemSkin==0?BlackBrush: WhiteBrush) : RedBrush
                });
                if (!isError)
                {
                    this.ErrorLogList.Insert(0, new DocOrderLogInfo()
                    {
                        LogTime = DateTime.Now.ToString(),
                        LogText = logText,
                        TextColor = RedBrush
                    });
                    Logger.Error(logText);
                }
                else
                {
                    Logger.Debug(logText);
                }
            }));
        }

        /// <summary>
        /// Replaces both log lists and stops polling before the base class cleans up.
        /// </summary>
        public override void UnInit()
        {
            ALLLogList = new ObservableCollection<DocOrderLogInfo>();
            ErrorLogList = new ObservableCollection<DocOrderLogInfo>();
            DoStop();
            base.UnInit();
        }
    }


}
