using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

using LDsdkDefineEx;

using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.HomePage.Model;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.TradingInfo.Dialogs;
using WELVAVEX.Client.DataCenter.PubSubAggregator;

namespace WELVAVEX.Client.HomePage
{
    /// <summary>
    /// 待办事项ViewModel
    /// </summary>
    public partial class ToDoListViewModel : LDViewModelBase
    {
        /// <summary>
        /// Subscription token from Init for document-command changes.
        /// </summary>
        protected SubscriptionToken _subsriToken;

        /// <summary>
        /// Every insert, update and removal of these rows shown here runs inside a dispatcher
        /// invoke.
        /// </summary>
        private ObservableCollection<RemandModel> _ToDoList = new ObservableCollection<RemandModel>();
        public ObservableCollection<RemandModel> ToDoList
        {
            get { return _ToDoList; }
            set { SetProperty(ref _ToDoList, value, "ToDoList"); }
        }

        List<StockCommandInfo> waitCommand = new List<StockCommandInfo>();
        List<StockCommandInfo> todoCommand = new List<StockCommandInfo>();
        List<DocumentCommandData> todoDocCommand = new List<DocumentCommandData>();

        private Visibility _NotHaveToDoList;
        /// <summary>
        /// 是否有任务可操作(未查询出任务数据或者任务已处理完毕)
        /// </summary>
        public Visibility NotHaveToDoList
        {
            get { return _NotHaveToDoList; }
            set { SetProperty(ref _NotHaveToDoList, value, "NotHaveToDoList"); }
        }

        private Visibility _IsHaveToDoList = Visibility.Collapsed;
        public Visibility IsHaveToDoList
        {
            get { return _IsHaveToDoList; }
            set { SetProperty(ref _IsHaveToDoList, value, "IsHaveToDoList"); }
        }

        ICommand openMenuCmd;
        public ICommand OpenMenuCmd
        {
            get
            {
                // Created on first access and reused afterwards.
                if (openMenuCmd == null)
                {
                    openMenuCmd = new DelegateCommand<RemandModel>(DoOpenMenu);
                }

                return openMenuCmd;
            }
        }

        /// <summary>
        /// 打开菜单窗口
        /// </summary>
        /// <param name="menuinfo"></param>
        private void DoOpenMenu(RemandModel menuinfo)
        {
            // menuId starts as the row's menu number; 9997 is redirected to 13001000.
            int menuId = menuinfo.BusiMenuNo;

            //如果为公告需要显示信息
            if (menuinfo.BusiMenuNo == 9997)
            {
                menuId = 13001000;
            }

            // RowId 9899 maps back to 到账, 9898 to 除权 and anything else to 登记, the reverse of
            // ShowNewDiviInfo. The dialog lists only DiviInfo entries of that type and does not
            // open when there are none. The row then also reaches the menu-event branch below.
            if (menuinfo.BusiMenuNo == 14000000)
            {
                //处理新股分红配股
                string opor = menuinfo.RowId == 9899 ? "到账" : (menuinfo.RowId == 9898 ? "除权" : "登记");
                DiviInfo[] divilist = diviInfoDic.Where(o => o.Value.Opor == opor).Select(o => o.Value).ToArray();
                if (divilist != null && divilist.Count() > 0)
                {
                    DlgDiviInfoViewModel dlgdiviinfoviewmodel = new DlgDiviInfoViewModel(divilist);
                    new DlgDiviInfoView() { DataContext = dlgdiviinfoviewmodel }.Show();
                }

            }

            if (menuId == 99990001)
            {
                // Any exception while parsing or launching is caught and discarded, so a badly
                // formed MarkInfo simply does nothing.
                try
                {
                    string str = "关联ID:";
                    // MarkInfo is split at the last "网址:". Everything after the marker is the link
                    // part, and everything up to and including the marker is kept as the text
                    // prefix.
                    string urlstr = menuinfo.MarkInfo.Substring(menuinfo.MarkInfo.LastIndexOf("网址:") + 3, menuinfo.MarkInfo.Length - (menuinfo.MarkInfo.LastIndexOf("网址:") + 3));
                    string contenstr = menuinfo.MarkInfo.Substring(0, menuinfo.MarkInfo.LastIndexOf("网址:") + 3);
                    string taskidstr = string.Empty;
                    // A link part that starts with "关联ID:" and has more than eight characters
                    // after it carries an eight-character task id, which is cut off the link.
                    // Example: "关联ID:00000042" followed by the link yields task id 00000042 and
                    // the bare link.
                    if (urlstr.Length > str.Length + 8 && urlstr.Substring(0, 5) == str)
                    {
                        taskidstr = urlstr.Substring(str.Length, 8);
                        urlstr = urlstr.Substring(str.Length + 8);
                    }
                    Uri uri;
                    // Only absolute http or https addresses are opened; anything else ends the
                    // method before any request is sent.
                    if (!Uri.TryCreate(urlstr.Trim(), UriKind.Absolute, out uri)
                        || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    {
                        return;
                    }
                    System.Diagnostics.Process.Start(uri.AbsoluteUri);
                    // Without a task id, the row is written back through request 11_31 with
                    // "关联ID:" and the RowId padded to eight digits (42 becomes 00000042) inserted
                    // between the prefix and the link, plus today's completion date and time. The
                    // reply is ignored.
                    if (taskidstr.Length == 0)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            var findmc = ToDoList.FirstOrDefault(o => o.RowId == menuinfo.RowId);
                            if (findmc != null)
                            {
                                Operator opor = OperatorManager.Instance.GetOperatorInfo();
                                ReqFuncpubL_11_31DTO req = new ReqFuncpubL_11_31DTO(opor.CommonDTO);
                                req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                                req.busi_menu_no = findmc.BusiMenuNo;
                                req.exec_date = findmc.ExecDate;
                                req.exec_time = findmc.ExecTime;
                                req.log_level = 0;
                                req.mark_info = contenstr + str + findmc.RowId.ToString().PadLeft(8, '0') + urlstr;
                                req.comple_date = Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd"));
                                req.comple_time = Convert.ToInt32(DateTime.Now.ToString("HHmmss"));
                                string ErrorMsg = "";
                                opor.TradeLogic.AsyncSend(req, out ErrorMsg, (x, y) => { });
                            }
                        }, "DoOpenMenu");
                    }
                }
                catch (Exception ex) { }
            }
            else
            {
                // Other menus open only if the operator has that menu number; the request goes out
                // as an OpenMenuArg event.
                if (SystemFunctionCenter.Instance.IsExistMenuNo(menuId))
                {
                    EventAggregatorHelper.EventAggregator.GetEvent<PubSubEvent<OpenMenuArg>>().Publish(new OpenMenuArg() { MenuId = menuId });
                }
            }
        }

        ICommand isDoneCommand;
        public ICommand IsDoneCommand
        {
            get
            {
                if (isDoneCommand == null)
                {
                    isDoneCommand = new DelegateCommand<RemandModel>(DoConfirTaskInfo);
                }

                return isDoneCommand;
            }
        }

        /// <summary>
        /// 确认已完成该任务
        /// </summary>
        /// <param name="menuinfo"></param>
        private void DoConfirTaskInfo(RemandModel menuinfo)
        {
            // Nothing is sent unless the user answers yes.
            if (true == Confirm("是否确定已完成该任务？", CreateMessageBoxEventArg.DefaultButtonFocus.Yes))
            {
                Dispatcher.Invoke(() =>
                {
                    var findmc = ToDoList.FirstOrDefault(o => o.RowId == menuinfo.RowId);
                    if (findmc != null)
                    {
                        Operator opor = OperatorManager.Instance.GetOperatorInfo();
                        ReqFuncpubL_11_32DTO req = new ReqFuncpubL_11_32DTO(opor.CommonDTO);
                        req.row_id = (ulong)findmc.RowId;
                        req.busi_menu_no = findmc.BusiMenuNo;
                        // Completion date and time are stamped except for menus 9997 and 9998,
                        // which are sent without them.
                        if (req.busi_menu_no != 9997 && req.busi_menu_no != 9998)
                        {
                            req.comple_date = Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd"));
                            req.comple_time = Convert.ToInt32(DateTime.Now.ToString("HHmmss"));
                        }
                        req.exec_date = findmc.ExecDate;
                        req.exec_time = findmc.ExecTime;
                        req.log_level = (int)findmc.LogLevel;
                        req.mark_info = findmc.RealMakrInfo;
                        req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.func_code);
                        // StrTag carries the RowId so RequstCallBack can find the row again.
                        req.StrTag = findmc.RowId.ToString();
                        string ErrorMsg = "";
                        opor.TradeLogic.AsyncSend(req, out ErrorMsg, RequstCallBack);
                    }
                }, "DoConfirTaskInfo");
            }
        }

        private void RequstCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //移除监听
            req.OnReceviedCallBack -= RequstCallBack;
            // On success the row loses its confirm button and the tasks are queried again, so the
            // updated task returns through the normal update path. Either way, the user gets a
            // message.
            if (req.IsSuccess)
            {
                //隐藏图标
                this.Dispatcher.Invoke(() =>
                {
                    var findmc = ToDoList.FirstOrDefault(o => o.RowId.ToString() == req.StrTag);
                    if (findmc != null)
                    {
                        findmc.IsHaveConfirm = false;
                    }
                    TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOptTaskInfo();
                }, "RequstCallBack");

                this.Dispatcher.Invoke(() =>
                {
                    Alert("任务确定成功！");
                }, "RequstCallBack");
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    Alert("任务确定失败！");
                }, "RequstCallBack");
            }
        }

        /// <summary>
        /// 当前指令提示
        /// </summary>
        void UpdateShowCommandInfo()
        {
            //处理当前的批次委托数
            int todomccount = 0, todoswcount = 0, todoexcount = 0;
            int todomfutucount = 0, todofutustockcount = 0, todomarginstockcount = 0;
            int tododoccommandappr = todoDocCommand.Count();

            int waitCommandCount = waitCommand.Count;



            foreach (var item in todoCommand)
            {
                switch (item.Command_oper_way)
                {
                    case "24":
                        if (SystemFunctionCenter.Instance.IsExistMenuNo(11013010))
                        {
                            todoswcount++;
                        }
                        break;
                    case "87":
                        if (SystemFunctionCenter.Instance.IsExistMenuNo(11013010))
                        {
                            todoswcount++;
                        }
                        break;
                    case "25":
                        if (SystemFunctionCenter.Instance.IsExistMenuNo(11003030))
                        {
                            todomfutucount++;
                        }
                        break;
                    case "76":
                        if (SystemFunctionCenter.Instance.IsExistMenuNo(11003040))
                        {
                            todofutustockcount++;
                        }
                        break;
                    case "77":
                        if (SystemFunctionCenter.Instance.IsExistMenuNo(10103001))
                        {
                            todomarginstockcount++;
                        }
                        break;
                    case "88":
                        break;
                    default:
                        if (item.Exter_comm_flag == 2)
                        {
                            //体外指令
                            if (SystemFunctionCenter.Instance.IsExistMenuNo(11004000))
                            {
                                todoexcount++;
                            }
                        }
                        else
                        {
                            //正常指令
                            if (SystemFunctionCenter.Instance.IsExistMenuNo(11003010) && !CommandOperKindConstType.UnviewableExeView.Contains(item.Command_oper_way))
                            {
                                todomccount++;
                            }
                        }
                        break;
                }

            }

            //普通指令
            Dispatcher.Invoke(() =>
            {
                // Each category owns one row with a fixed negative RowId. A positive count updates
                // the row's text or inserts it at the top, and zero removes it. Categories run in
                // the order -1, -2, -3, -4, -5, -6, -9, -10 and each new row goes to index 0, so
                // rows created in the same call end up in reverse order.
                var findmc = ToDoList.FirstOrDefault(o => o.RowId == -1);
                if (todomccount > 0)
                {
                    if (findmc != null)
                    {
                        findmc.MarkInfo = "当前有待执行普通指令" + todomccount + "条";
                    }
                    else
                    {
                        findmc = new RemandModel()
                        {
                            RowId = -1,
                            MarkInfo = "当前有待执行普通指令" + todomccount + "条",
                            BusiMenuNo = 11003010,
                            BusiMenuName = MenuHelper.Instance.GetMenuName(11003010),
                            IsHaveConfirm = false
                        };
                        ToDoList.Insert(0, findmc);
                    }
                }
                else
                {
                    if (findmc != null)
                    {
                        ToDoList.Remove(findmc);
                    }
                }
            }, "UpdateShowCommandInfo");

            //体外指令
            Dispatcher.Invoke(() =>
            {
                var findmc = ToDoList.FirstOrDefault(o => o.RowId == -2);
                if (todoexcount > 0)
                {
                    if (findmc != null)
                    {
                        findmc.MarkInfo = "当前有待执行体外指令" + todoexcount + "条";
                    }
                    else
                    {
                        findmc = new RemandModel()
                        {
                            RowId = -2,
                            MarkInfo = "当前有待执行体外指令" + todoexcount + "条",
                            BusiMenuNo = 11004000,
                            BusiMenuName = MenuHelper.Instance.GetMenuName(11004000),
                            IsHaveConfirm = false
                        };
                        ToDoList.Insert(0, findmc);
                    }
                }
                else
                {
                    if (findmc != null)
                    {
                        ToDoList.Remove(findmc);
                    }
                }
            }, "UpdateShowCommandInfo");


            //SWAP调仓指令
            Dispatcher.Invoke(() =>
            {
                var findmc = ToDoList.FirstOrDefault(o => o.RowId == -3);
                if (todoswcount > 0)
                {
                    if (findmc != null)
                    {
                        findmc.MarkInfo = "当前有待执行调仓指令" + todoswcount + "条";
                    }
                    else
                    {
                        findmc = new RemandModel()
                        {
                            RowId = -3,
                            MarkInfo = "当前有待执行调仓指令" + todoswcount + "条",
                            BusiMenuNo = 11013010,
                            BusiMenuName = MenuHelper.Instance.GetMenuName(11013010),
                            IsHaveConfirm = false
                        };
                        ToDoList.Insert(0, findmc);
                    }
                }
                else
                {
                    if (findmc != null)
                    {
                        ToDoList.Remove(findmc);
                    }
                }
            }, "UpdateShowCommandInfo");

            //期货多账户指令
            Dispatcher.Invoke(() =>
            {
                var findmc = ToDoList.FirstOrDefault(o => o.RowId == -4);
                if (todomfutucount > 0)
                {
                    if (findmc != null)
                    {
                        findmc.MarkInfo = "当前有待执行期货多账户指令" + todomfutucount + "条";
                    }
                    else
                    {
                        findmc = new RemandModel()
                        {
                            RowId = -4,
                            MarkInfo = "当前有待执行期货多账户指令" + todomfutucount + "条",
                            BusiMenuNo = 11003030,
                            BusiMenuName = MenuHelper.Instance.GetMenuName(11003030),
                            IsHaveConfirm = false
                        };
                        ToDoList.Insert(0, findmc);
                    }
                }
                else
                {
                    if (findmc != null)
                    {
                        ToDoList.Remove(findmc);
                    }
                }
            }, "UpdateShowCommandInfo");

            //期现对冲指令
            Dispatcher.Invoke(() =>
            {
                var findmc = ToDoList.FirstOrDefault(o => o.RowId == -5);
                if (todofutustockcount > 0)
                {
                    if (findmc != null)
                    {
                        findmc.MarkInfo = "当前有待执行期现对冲指令" + todofutustockcount + "条";
                    }
                    else
                    {
                        findmc = new RemandModel()
                        {
                            RowId = -5,
                            MarkInfo = "当前有待执行期现对冲指令" + todofutustockcount + "条",
                            BusiMenuNo = 11003040,
                            BusiMenuName = MenuHelper.Instance.GetMenuName(11003040),
                            IsHaveConfirm = false
                        };
                        ToDoList.Insert(0, findmc);
                    }
                }
                else
                {
                    if (findmc != null)
                    {
                        ToDoList.Remove(findmc);
                    }
                }
            }, "UpdateShowCommandInfo");


            //融资融券指令
            Dispatcher.Invoke(() =>
            {
                var findmc = ToDoList.FirstOrDefault(o => o.RowId == -6);
                if (todomarginstockcount > 0)
                {
                    if (findmc != null)
                    {
                        findmc.MarkInfo = "当前有待执行融资融券指令" + todomarginstockcount + "条";
                    }
                    else
                    {
                        findmc = new RemandModel()
                        {
                            RowId = -6,
                            MarkInfo = "当前有待执行融资融券指令" + todomarginstockcount + "条",
                            BusiMenuNo = 10103001,
                            BusiMenuName = MenuHelper.Instance.GetMenuName(10103001),
                            IsHaveConfirm = false
                        };
                        ToDoList.Insert(0, findmc);
                    }
                }
                else
                {
                    if (findmc != null)
                    {
                        ToDoList.Remove(findmc);
                    }
                }
            }, "UpdateShowCommandInfo");

            //文档指令文件单
            Dispatcher.Invoke(() =>
            {
                var findmc = ToDoList.FirstOrDefault(o => o.RowId == -9);
                if (tododoccommandappr > 0)
                {
                    if (findmc != null)
                    {
                        findmc.MarkInfo = "当前有待审批的文件单指令" + tododoccommandappr + "条";
                    }
                    else
                    {
                        findmc = new RemandModel()
                        {
                            RowId = -9,
                            MarkInfo = "当前有待审批的文件单指令" + tododoccommandappr + "条",
                            BusiMenuNo = 10111002,
                            BusiMenuName = MenuHelper.Instance.GetMenuName(10111002),
                            IsHaveConfirm = false
                        };
                        ToDoList.Insert(0, findmc);
                    }
                }
                else
                {
                    if (findmc != null)
                    {
                        ToDoList.Remove(findmc);
                    }
                }
            }, "UpdateShowCommandInfo");

            //待审批指令
            Dispatcher.Invoke(() =>
            {
                var findmc = ToDoList.FirstOrDefault(o => o.RowId == -10);
                // The approval-pending row is shown without a menu permission check and with
                // BusiMenuNo 0.
                if (waitCommandCount > 0)
                {
                    string info = "当前有待审批的指令" + waitCommandCount + "条";
                    if (findmc != null)
                    {
                        findmc.MarkInfo = info;
                    }
                    else
                    {
                        findmc = new RemandModel()
                        {
                            RowId = -10,
                            MarkInfo = info,
                            BusiMenuNo = 0,
                            BusiMenuName = MenuHelper.Instance.GetMenuName(0),
                            IsHaveConfirm = false
                        };
                        ToDoList.Insert(0, findmc);
                    }
                }
                else
                {
                    if (findmc != null)
                    {
                        ToDoList.Remove(findmc);
                    }
                }
            }, "UpdateShowCommandInfo");
        }

        /// <summary>
        /// 交易/非交易日
        /// </summary>
        void UpdateIsTradeDate()
        {
            //是否沪港通日
            if (!ConfigCenter.Instance.isTradeDate(3))
            {
                // Each exchange-link check that fails inserts its own row, and both rows use RowId
                // -8. Unlike the command rows, they are never updated or removed here.
                var findmc = new RemandModel()
                {
                    RowId = -8,
                    MarkInfo = "今日非沪港通交易日",
                    BusiMenuNo = 11015010,
                    BusiMenuName = MenuHelper.Instance.GetMenuName(11015010),
                    IsHaveConfirm = false
                };
                Dispatcher.Invoke(() =>
                {
                    ToDoList.Insert(0, findmc);
                }, "UpdateIsTradeDate");
            }

            //是否深港通日
            if (!ConfigCenter.Instance.isTradeDate(4))
            {
                var findmc = new RemandModel()
                {
                    RowId = -8,
                    MarkInfo = "今日非深港通交易日",
                    BusiMenuNo = 11015010,
                    BusiMenuName = MenuHelper.Instance.GetMenuName(11015010),
                    IsHaveConfirm = false
                };
                Dispatcher.Invoke(() =>
                {
                    ToDoList.Insert(0, findmc);
                }, "UpdateIsTradeDate");
            }
        }

        /// <summary>
        /// 查询今日可申购新股
        /// </summary>
        private void GetNewStockTask()
        {
            Operator opor = OperatorManager.Instance.GetOperatorInfo();
            ReqFuncpubL_1_35DTO req = new ReqFuncpubL_1_35DTO(opor.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.CommonDTO.func_code = req.CommonDTO.function_code;
            string ErrorMsg = "";
            // Sent asynchronously; the reply arrives in Instance_OnNewStockInfoCallBack.
            opor.TradeLogic.AsyncSend(req, out ErrorMsg, Instance_OnNewStockInfoCallBack);
        }

        private void Instance_OnNewStockInfoCallBack(ReqBaseDTO req, LDFastMessageAdapter unpacker)
        {
            //移除监听
            req.OnReceviedCallBack -= Instance_OnNewStockInfoCallBack;
            // The callback detaches itself. On success with at least one record, a -7 row carrying
            // the count is inserted at the top; an existing -7 row keeps its old text.
            if (req.IsSuccess)
            {
                List<FuncpubL_1_35Model> dataList = BaseSecuData.GetFuncpubL_1_35Models(req, unpacker);
                if (dataList.Count > 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        var findmc = ToDoList.FirstOrDefault(o => o.RowId == -7);
                        if (findmc == null)
                        {
                            findmc = new RemandModel()
                            {
                                RowId = -7,
                                MarkInfo = "今日有" + dataList.Count + "条新股可申购",
                                BusiMenuNo = 11007000,
                                BusiMenuName = MenuHelper.Instance.GetMenuName(11007000),
                                IsHaveConfirm = false
                            };
                            ToDoList.Insert(0, findmc);
                        }
                    }, "Instance_OnNewStockInfoCallBack");
                }
            }
        }
    }
}
