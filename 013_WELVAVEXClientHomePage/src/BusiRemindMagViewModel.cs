/*
 * Shows the home page list of business reminder tasks and lets the operator add, change, delete
 * and open them. Init loads a snapshot from the trading data center into OptTaskInfos. It then
 * subscribes to the data center's bulk and single-item events, and UpdataShowInfos merges what
 * they bring into the list by RowId. The add, modify and delete commands open a dialog or a
 * confirmation, check that the selected row belongs to the current operator, and send an
 * asynchronous request. Opening a task either launches a web address cut out of its mark text or
 * publishes an OpenMenuArg for its menu number.
 */
using System.Collections.Generic;
using System;
using WELVAVEX.ClientPlugin;
using System.Collections.ObjectModel;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.HomePage.Model;
using WELVAVEX.Client.HomePage.Dialog;
using LDsdkDefineEx;
using System.Windows.Input;
using System.Linq;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using System.Diagnostics;

namespace WELVAVEX.Client.HomePage
{
    /// <summary>
    /// View model behind the reminder list; Init must be called before the list shows anything or
    /// follows server changes.
    /// </summary>
    public class BusiRemindMagViewModel : LDViewModelBase
    {
        /// <summary>
        /// Bound list of visible tasks. GetTaskInfo replaces the whole collection, while
        /// UpdataShowInfos adds, edits or removes single entries, so bindings must follow the
        /// OptTaskInfos property change and not only collection events.
        /// </summary>
        private ObservableCollection<RemandModel> _OptTaskInfos = new ObservableCollection<RemandModel>();
        public ObservableCollection<RemandModel> OptTaskInfos
        {
            get { return _OptTaskInfos; }
            set
            {
                SetProperty(ref _OptTaskInfos, value, "OptTaskInfos");
            }
        }


        /// <summary>
        /// Row chosen in the list; the modify and delete commands act on this value, not on their
        /// command parameter.
        /// </summary>
        private RemandModel _SelectedOptTaskInfos;
        /// <summary>
        /// 所选的常用任务
        /// </summary>
        public RemandModel SelectedOptTaskInfos
        {
            get { return _SelectedOptTaskInfos; }
            set
            {
                SetProperty(ref _SelectedOptTaskInfos, value, "SelectedOptTaskInfos");
            }
        }


        /// <summary>
        /// Loads first and subscribes afterwards, so the snapshot is built before any event handler
        /// can touch OptTaskInfos. Each call subscribes the handlers again, so they run once per
        /// Init call.
        /// </summary>
        public void Init()
        {
            GetTaskInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOptTaskInfosRecevied += InStockTradingDataCenter_OnOptTaskInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOptOptTaskInfoUpdate += InStockTradingDataCenter_OnOptOptTaskInfoUpdate;
        }
        /// <summary>
        /// Builds the list from the data center's current task list, drops rows flagged IsDelete,
        /// and swaps in a new sorted collection on the dispatcher.
        /// </summary>
        private void GetTaskInfo()
        {
            List<OptTaskInfoModel> showInfos=TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOptTaskInfo();
            List<RemandModel> listshow = new List<RemandModel>();
            foreach (var item in showInfos)
            {
                if (item.IsDelete)
                    continue;
                RemandModel temp = new RemandModel(item);
                temp.FormatMarkInfo();
                listshow.Add(temp);
            }

            myDispatachInvoke(() =>
            {
                // Sorting happens only here: by ExecDate first, then by ExecTime. Rows (ExecDate
                // 5, ExecTime 1), (3, 9) and (3, 2) show as (3, 2), (3, 9), (5, 1). Rows added
                // later by UpdataShowInfos are appended at the end and are not re-sorted.
                OptTaskInfos = new ObservableCollection<RemandModel>(
                     listshow.OrderBy(o => o.ExecDate).ThenBy(o => o.ExecTime));
            });
        }
        /// <summary>
        /// Only asks the data center to query again and does not touch OptTaskInfos; the list
        /// changes only when the data center raises one of the events subscribed in Init.
        /// </summary>
        public void RefreshBusiData()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOptTaskInfo();
        }


        /// <summary>
        /// Handles a single-task change from the data center. MarkInfo is overwritten with
        /// RealMakrInfo on the dispatcher before merging, so the shown text comes from
        /// RealMakrInfo.
        /// </summary>
        void InStockTradingDataCenter_OnOptOptTaskInfoUpdate(WELVAVEX.Client.DataCenter.Model.OptTaskInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                obj.MarkInfo = obj.RealMakrInfo;
                UpdataShowInfos(obj);
            });
        }
        /// <summary>
        /// Handles a bulk change. A null list is ignored; otherwise each item gets the same
        /// MarkInfo copy and merge as in the single-item handler, all inside one dispatcher call.
        /// </summary>
        void InStockTradingDataCenter_OnOptTaskInfosRecevied(List<WELVAVEX.Client.DataCenter.Model.OptTaskInfoModel> obj)
        {
            if (obj != null)
            {
                myDispatachInvoke(() =>
                {
                    foreach (var item in obj)
                    {
                        item.MarkInfo = item.RealMakrInfo;
                        UpdataShowInfos(item);
                    }
                });
            }
        }

        /// <summary>
        /// Merges one data-center task into OptTaskInfos by RowId. An unknown row is added unless
        /// it is flagged deleted, in which case it is dropped with no effect. A known row is
        /// removed if flagged deleted and otherwise updated in place.
        /// </summary>
        private void UpdataShowInfos(WELVAVEX.Client.DataCenter.Model.OptTaskInfoModel item)
        {
            // The data-center RowId is unsigned and the list model's RowId is signed, hence the
            // cast before comparing.
            RemandModel find = OptTaskInfos.FirstOrDefault(o => o.RowId == (long)item.RowId);
            if (find == null)
            {
                if (!item.IsDelete)
                {
                    Dispatcher.Invoke(() =>
                    {
                        // Fills MarkInfo from RealMakrInfo only when it is still null, so a value
                        // already set by the caller is kept.
                        if (item.MarkInfo == null && item.RealMakrInfo != null)
                        {
                            item.MarkInfo = item.RealMakrInfo;
                        }
                        RemandModel model = new RemandModel(item);
                        model.FormatMarkInfo();
                        OptTaskInfos.Add(model);
                    });

                }


            }
            else
            {
                if (item.IsDelete)
                {
                    // Removal is queued with BeginInvoke rather than run at once, so the entry
                    // leaves the list after the current dispatcher work finishes.
                    Dispatcher.BeginInvoke(new Action(()=>
                    {
                        OptTaskInfos.Remove(find);
                    }));
                }
                else
                {
                    // Updates the existing RemandModel object in place, which keeps its position
                    // and any selection bound to it. FormatMarkInfo is rerun after the copy, as it
                    // is after construction.
                    find.UpdataByBaseModel(item);
                    find.FormatMarkInfo();
                }

            }

        }



        #region MyRegion
        private ICommand openMenuCmd;
        public ICommand OpenMenuCmd
        {
            get
            {
                if (openMenuCmd == null)
                {
                    // Created once on first read and reused; the command parameter is the clicked
                    // RemandModel.
                    openMenuCmd = new DelegateCommand<RemandModel>(DoOpenMenu);
                }
                return openMenuCmd;
            }
        }

        /// <summary>
        /// Menu number 99990001 marks a link task whose target address sits in the mark text. Any
        /// other number opens that menu if SystemFunctionCenter knows it; unknown numbers do
        /// nothing.
        /// </summary>
        private void DoOpenMenu(RemandModel menuinfo)
        {
            if (menuinfo.BusiMenuNo == 99990001)
            {
                try {
                   
                    // Takes everything after the last "网址:" marker in MarkInfo; the offset 3 is
                    // the marker's length. For the mark text "abc网址:xyz" the marker starts at 3,
                    // so the cut starts at 6 and yields "xyz".
                    string subcodeA = menuinfo.MarkInfo.Substring((menuinfo.MarkInfo.LastIndexOf("网址:") + 3), menuinfo.MarkInfo.Length - (menuinfo.MarkInfo.LastIndexOf("网址:") + 3));
                    // A link that the to-do list tagged with its task id ("关联ID:" and 8 digits)
                    // opens the address after the tag.
                    string str = "关联ID:";
                    // The prefix is compared as five characters, the length of str. It is stripped
                    // together with the 8 digits that follow it, but only when something remains
                    // after them.
                    if (subcodeA.Length > str.Length + 8 && subcodeA.Substring(0, 5) == str)
                    {
                        subcodeA = subcodeA.Substring(str.Length + 8);
                    }
                    Uri webUri;
                    // Only absolute http or https addresses are opened; anything else, including
                    // text that fails to parse, is ignored. The catch below swallows exceptions
                    // from the substring cutting or from starting the process.
                    if (Uri.TryCreate(subcodeA.Trim(), UriKind.Absolute, out webUri)
                        && (webUri.Scheme == Uri.UriSchemeHttp || webUri.Scheme == Uri.UriSchemeHttps))
                    {
                        // Hands the address to the system, which opens it with the default handler
                        // for that address.
                        System.Diagnostics.Process.Start(webUri.AbsoluteUri);
                    }

                }
                catch (Exception)
                {
                }
            }
            else
            {             
                // Checks that the menu number is registered before publishing, so unknown numbers
                // never reach OpenMenuArg subscribers.
                if (WELVAVEX.Client.DataCenter.SystemFunctionCenter.Instance.IsExistMenuNo(menuinfo.BusiMenuNo))
                {
                    EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<OpenMenuArg>>().Publish(new OpenMenuArg() 
                    { 
                        MenuId =menuinfo.BusiMenuNo
                    });
                }
            }
       
        }
        #endregion

        #region MyRegion
        private ICommand _AddOptTaskInfoCmd;
        public ICommand AddOptTaskInfoCmd
        {
            get
            {
                if (_AddOptTaskInfoCmd == null)
                {
                    // The add command ignores its parameter and always opens an empty dialog.
                    _AddOptTaskInfoCmd = new DelegateCommand<RemandModel>(
                        obj => DoOptTaskInfo(null, OperType.ADD));
                }
                return _AddOptTaskInfoCmd;
            }
        }
        #endregion
        #region MyRegion
        private ICommand _DelOptTaskInfoCmd;
        public ICommand DelOptTaskInfoCmd
        {
            get
            {
                if (_DelOptTaskInfoCmd == null)
                {
                    // Delete and modify ignore the command parameter and act on
                    // SelectedOptTaskInfos, so a row must be selected in the list first.
                    _DelOptTaskInfoCmd = new DelegateCommand<RemandModel>(
                        obj => DoOptTaskInfo(SelectedOptTaskInfos, OperType.DEL));
                }
                return _DelOptTaskInfoCmd;
            }
        }
        #endregion
        #region MyRegion
        private ICommand _ModOptTaskInfoCmd;
        public ICommand ModOptTaskInfoCmd
        {
            get
            {
                if (_ModOptTaskInfoCmd == null)
                {
                    _ModOptTaskInfoCmd = new DelegateCommand<RemandModel>(
                         obj => DoOptTaskInfo(SelectedOptTaskInfos, OperType.UPDATE));
                }
                return _ModOptTaskInfoCmd;
            }
        }
        #endregion

        /// <summary>
        /// Runs the user-facing part of each operation: dialogs, ownership checks and
        /// confirmations, then passes a fresh OptTaskInfoModel to OptOperTaskInfo. NONE and QUERY
        /// do nothing here, and remandinfo is read only by OPEN.
        /// </summary>
        private void DoOptTaskInfo(RemandModel remandinfo ,OperType opterType)
        {
      
            switch (opterType)
            {
                case OperType.NONE:
                    break;
                case OperType.ADD:
                    {
                        SetOptTaskInfoDlgViewModel tempModel = new SetOptTaskInfoDlgViewModel(null);
                        // The request is sent only when the dialog returns true, and a new task is
                        // sent with its completion fields set to 0.
                        if (ShowDialog<SetOptTaskInfoDlgView>(tempModel) == true)
                        {
                            OptOperTaskInfo(new OptTaskInfoModel()
                            {
                                BusiMenuNo = tempModel.RemandInfo.BusiMenuNo,
                                ExecDate = tempModel.RemandInfo.ExecDate,
                                ExecTime = tempModel.RemandInfo.ExecTime,
                                LogLevel = tempModel.RemandInfo.LogLevel,
                                MarkInfo = tempModel.RemandInfo.MarkInfo,
                                CompleDate = 0,
                                CompleTime = 0
                            }, opterType);
                        }
                    }
                    break;
                case OperType.UPDATE:
                    {
                        if (SelectedOptTaskInfos == null)
                            return;
                        // A row may be changed only by the operator whose opor_no it carries; the
                        // check compares it with the logged-in operator.
                        if (SelectedOptTaskInfos.OporNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no)
                        {
                            Alert("无法修改非当前操作员添加的记录！");
                            return;
                        }
                        SetOptTaskInfoDlgViewModel tempModel = new SetOptTaskInfoDlgViewModel(SelectedOptTaskInfos);
                        if (ShowDialog<SetOptTaskInfoDlgView>(tempModel) == true)
                        {
                            // The request is filled from SelectedOptTaskInfos after the dialog
                            // closes, not from tempModel.RemandInfo as ADD does, so only changes
                            // that land on the selected object reach the request.
                            OptOperTaskInfo(new OptTaskInfoModel()
                            {
                                RowId = (ulong)SelectedOptTaskInfos.RowId,
                                BusiMenuNo = SelectedOptTaskInfos.BusiMenuNo,
                                ExecDate = SelectedOptTaskInfos.ExecDate,
                                ExecTime = SelectedOptTaskInfos.ExecTime,
                                LogLevel = SelectedOptTaskInfos.LogLevel,
                                MarkInfo =SelectedOptTaskInfos.MarkInfo,
                            }, opterType);
                        }


                    }
                    break;

                case OperType.DEL:
                    {
                        if (SelectedOptTaskInfos != null)
                        {
                            if (SelectedOptTaskInfos.OporNo != OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no)
                            {
                                Alert("无法删除非当前操作员添加的记录！");
                                return;
                            }
                            // Delete sends only the RowId, and only after the confirmation returns
                            // true.
                            if (Confirm("是否删除该常用菜单？") == true)
                            {
                                OptOperTaskInfo(new OptTaskInfoModel()
                                {
                                    RowId = (ulong)SelectedOptTaskInfos.RowId,
                                }, opterType);
                            }


                        }
                        else
                        {
                            Alert("请选择操作的记录！");
                        }

                    }
                    break;
                case OperType.QUERY:
                    break;
                // Maps menu number 9997 to 13001000 before the existence check, then opens the
                // menu the same way as DoOpenMenu.
                case OperType.OPEN:
                     if (remandinfo != null)
                     {
                        int openmenu = remandinfo.BusiMenuNo;
                        if (remandinfo.BusiMenuNo == 9997)//后台格式是投保扫描的默认 此处兼容投保扫描菜单
                            openmenu = 13001000;
                         if (SystemFunctionCenter.Instance.IsExistMenuNo(openmenu))
                         {
                             EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<OpenMenuArg>>().Publish(new OpenMenuArg()
                             {
                                 MenuId = openmenu
                             });
                         }
                     }                      
                    break;
                default:
                    break;


            }
                
        }

        /// <summary>
        /// 操作 常用菜单
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="opertye"></param>
        private void OptOperTaskInfo(OptTaskInfoModel obj , OperType opertye)
        {
            // Turns the model into one of three request types. Each is built from the current
            // operator's CommonDTO and sent through that operator's TradeLogic, with
            // OptOperTaskInfoRequstCallBack as the reply handler. NONE and QUERY send nothing.
            Operator theop = OperatorManager.Instance.GetOperatorInfo();
            switch (opertye)
            {
                case OperType.NONE:
                    break;
                case OperType.ADD:
                    {
                        ReqFuncpubL_11_31DTO add = new ReqFuncpubL_11_31DTO(theop.CommonDTO);
                        add.busi_menu_no = obj.BusiMenuNo;
                        add.exec_date = obj.ExecDate;
                        add.exec_time = obj.ExecTime;
                        add.log_level = (int)obj.LogLevel;
                        add.mark_info = obj.MarkInfo;
                        add.comple_date = 0;
                        add.comple_time = 0;
                        // menu_no is looked up from the request's own func_code, so each request
                        // type carries the menu bound to its function.
                        add.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(add.CommonDTO.func_code);
                        add.IntTag = (int)opertye; //存储请求类型，在请求返回后使用
                        string requestno;
                        theop.TradeLogic.AsyncSend(add, out requestno, OptOperTaskInfoRequstCallBack
                            , 5000);
                    }
                    break;
                case OperType.UPDATE:
                    {
                        // UPDATE carries the row id plus all editable fields but does not set the
                        // completion fields.
                        ReqFuncpubL_11_32DTO update = new ReqFuncpubL_11_32DTO(theop.CommonDTO);                     
                        update.row_id =obj.RowId;
                        update.busi_menu_no = obj.BusiMenuNo;
                        update.exec_date = obj.ExecDate;
                        update.exec_time = obj.ExecTime;
                        update.log_level =(int)obj.LogLevel;
                        update.mark_info = obj.MarkInfo;
                        update.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(update.CommonDTO.func_code);
                        update.IntTag = (int)opertye; //存储请求类型，在请求返回后使用
                        string requestno;
                        theop.TradeLogic.AsyncSend(update, out requestno, OptOperTaskInfoRequstCallBack
                            , 5000);

                    }
                    break;
                case OperType.DEL:
                    {
                        // DEL carries only the row id.
                        ReqFuncpubL_11_33DTO del = new ReqFuncpubL_11_33DTO(theop.CommonDTO);
                        del.row_id = obj.RowId;
                        del.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(del.CommonDTO.func_code);
                        del.IntTag = (int)opertye; //存储请求类型，在请求返回后使用
                        string requestno;
                        theop.TradeLogic.AsyncSend(del, out requestno, OptOperTaskInfoRequstCallBack
                            , 5000);
                    }
                    break;
                case OperType.QUERY:
                    break;
                default:
                    break;


            }
        
        }
        /// <summary>
        /// Only detaches itself from the request, so it does not run again for that request. The
        /// reply in unpacker is not read, and nothing here reports a result to the user or touches
        /// the list.
        /// </summary>
        void OptOperTaskInfoRequstCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //移除监听
            req.OnReceviedCallBack -= OptOperTaskInfoRequstCallBack;
        }
    }
}
