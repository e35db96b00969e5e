/*
 * Starts the to-do view model and keeps its task rows in step with the stock trading data centre.
 * Init attaches the collection-changed handler first, so the visibility flags follow every later
 * insert. It then loads commands, tasks, the new-stock and trade-day notices, subscribes to task
 * and command events, starts the dividend and placement queries, and finally subscribes to
 * document-command changes. Each task, whether loaded or pushed, goes through UpdataShowInfos,
 * which adds, refreshes or removes the row carrying the task's RowId according to FliterTaskInfo.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.HomePage.Model;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.HomePage
{
    public partial class ToDoListViewModel
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            ToDoList.CollectionChanged += ToDoList_CollectionChanged;
            GetCommandInfos();
            GetTaskInfo();
            GetNewStockTask();
            DoThreadShowInfoTask();
            UpdateIsTradeDate();

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOptTaskInfosRecevied += InStockTradingDataCenter_OnOptTaskInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOptOptTaskInfoUpdate += InStockTradingDataCenter_OnOptOptTaskInfoUpdate;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOptToDoInfoUpdate += InStockTradingDataCenter_OnOptToDoInfoUpdate;

            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += Instance_OnCommandInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += Instance_OnCommandInfosUpdated;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandInfoRecevied += InFutuTradingDataCenter_OnFutuCommandSumInfoRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandInfoUpdate += InFutuTradingDataCenter_OnFutuCommandSumInfoUpdate;
            
            // Returns only after AccountDC reports Inited, because the account checks in the
            // dividend queries read it. As a result, the document-command subscription below is
            // made only after that point.
            DoThreadNewDiviTask();
            
            // The token is kept in _subsriToken, and OnlyLatest is passed as the filter mode.
            _subsriToken = DataChangedHelper.Subscribe<DocumentCommandData>(FilterData.OnlyLatest, OnDataChanged);
        }

        private void ToDoList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Exactly one flag is Visible: the empty placeholder when the list is null or empty,
            // and the list otherwise.
            if (ToDoList == null || ToDoList.Count == 0)
            {
                NotHaveToDoList = Visibility.Visible;
                IsHaveToDoList = Visibility.Collapsed;
            }
            else
            {
                NotHaveToDoList = Visibility.Collapsed;
                IsHaveToDoList = Visibility.Visible;
            }
        }

        /// <summary>
        /// 通过查询获取任务
        /// </summary>
        private void GetTaskInfo()
        {
            var infolist = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOptTaskInfo();
            // The initial load applies the same filter and row logic as pushed updates.
            foreach (var item in infolist)
            {
                UpdataShowInfos(item);
            }
        }

        /// <summary>
        /// 更新任务
        /// </summary>
        /// <param name="newobj"></param>
        private void InStockTradingDataCenter_OnOptOptTaskInfoUpdate(OptTaskInfoModel newobj)
        {
            if (newobj != null)
            {
                // Pushed updates are marshalled through myDispatachInvoke before reaching
                // UpdataShowInfos, which invokes on the dispatcher again for the list change.
                this.myDispatachInvoke(() =>
                {
                    UpdataShowInfos(newobj);
                }, "InStockTradingDataCenter_OnOptOptTaskInfoUpdate");
            }
        }

        /// <summary>
        /// 更新任务
        /// </summary>
        /// <param name="newobj"></param>
        private void InStockTradingDataCenter_OnOptToDoInfoUpdate(OptTaskInfoModel newobj)
        {
            if (newobj != null)
            {
                this.myDispatachInvoke(() =>
                {
                    UpdataShowInfos(newobj);
                }, "InStockTradingDataCenter_OnOptToDoInfoUpdate");
            }
        }

        /// <summary>
        /// 通过查询获取任务
        /// </summary>
        private void InStockTradingDataCenter_OnOptTaskInfosRecevied(List<OptTaskInfoModel> obj)
        {
            if (obj != null)
            {
                this.myDispatachInvoke(() =>
                {
                    foreach (var item in obj)
                    {
                        UpdataShowInfos(item);
                    }
                }, "InStockTradingDataCenter_OnOptTaskInfosRecevied");
            }
        }

        private void OnDataChanged(DataChangedEventArgs<DocumentCommandData> obj)
        {
            try
            {
                // Any document-command change rebuilds the pending list with the same query as
                // GetCommandInfos and then refreshes the summary rows. A failure is logged by its
                // message only.
                todoDocCommand = new List<DocumentCommandData>(DC.DocumentCommandDC.Ins.AllData().Where(p => p.CommApprOper.ToString() == OperatorManager.Instance.GetOperatorInfo().OperatorAccount && p.ApprStatus == "1"));
                UpdateShowCommandInfo();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// 更新显示的任务
        /// </summary>
        /// <param name="item"></param>
        private void UpdataShowInfos(OptTaskInfoModel item)
        {
            if (FliterTaskInfo(item))
            {
                //满足需要按照当前时间 完成日期!=当前日期的条件
                Dispatcher.Invoke(() =>
                {
                    // Rows are matched by RowId cast to long. A new row has its text formatted;
                    // when its BusiMenuNo is 99990001 it is also created without the confirm
                    // button.
                    var findmc = ToDoList.FirstOrDefault(o => o.RowId == (long)item.RowId);
                    if (findmc == null)
                    {
                        findmc = new RemandModel(item);
                        findmc.FormatMarkInfo();
                        if (findmc.BusiMenuNo == 99990001)
                        {
                            findmc.IsHaveConfirm = false;
                        }
                        ToDoList.Add(findmc);
                    }
                    else
                    {
                        // An existing row is refreshed in place from the model, and its text is
                        // formatted again.
                        findmc.UpdataByBaseModel(item);
                        findmc.FormatMarkInfo();
                    }
                }, "UpdataShowInfos");
            }
            else
            {
                //先删除显示列表中已过期
                Dispatcher.Invoke(() =>
                {
                    // A task that fails the filter, for example one deleted or completed today,
                    // has its row removed if the row is shown.
                    var findmc = ToDoList.FirstOrDefault(o => o.RowId == (long)item.RowId);
                    if (findmc != null)
                    {
                        ToDoList.Remove(findmc);
                    }
                }, "UpdataShowInfos");
            }
        }

        private bool FliterTaskInfo(OptTaskInfoModel item)
        {
            bool flag = false;
            // Tasks with BusiMenuNo 9999 skip all other rules. They are shown only when some
            // new-stock record has apply_pay_date equal to today as a yyyyMMdd integer.
            if (item.BusiMenuNo == 9999)
            {
                //新股文档特殊处理, 试图从新股信息中查找, 查不到则视为存储脏数据, 业务要求过滤
                var newStockInfo = ContractCodeCenter.GetAllNewStockInfo().FirstOrDefault(p => p.apply_pay_date == int.Parse(DateTime.Now.ToString("yyyyMMdd")));
                if (newStockInfo != null)
                {
                    flag = true;
                }
                return flag;
            }

            //删除的不显示
            if (item.IsDelete)
            {
                return false;
            }
            //完成日期=当前日期的也不显示
            if (item.CompleDate.ToString() == DateTime.Now.ToString("yyyyMMdd"))
            {
                return false;
            }

            //是待处理任务，需要校验执行日期
            if (item.LogLevel == OptTaskType.ToDoLog)
            {
                //待处理任务，只显示当天数据
                if (item.ExecDate != Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")))
                {
                    return false;
                }
            }

            //执行日期大于当前时间的不用显示
            if (item.ExecDate > Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")))
            {
                return false;
            }
            return true;
        }

        private void DoThreadShowInfoTask()
        {
        }

        /// <summary>
        /// 除权 到账 登记查询
        /// </summary>
        private void DoThreadNewDiviTask()
        {
            // DoEvents keeps the message loop pumping while waiting, so window messages are still
            // processed when this runs on the UI thread.
            while (DC.AccountDC.Ins.Inited == false)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            //到账
            new Thread(() =>
            {
                // Each query runs on its own thread and posts its rows through the dispatcher, so
                // Init does not wait for the replies.
                GetNewDiviArriTask();
            }).Start();
            //配股
            new Thread(() =>
            {
                GetPlacementInfo();
            }).Start();
            //登记
            new Thread(() =>
            {
                GetNewDiviTask("登记");
            }).Start();
        }
    }
}
