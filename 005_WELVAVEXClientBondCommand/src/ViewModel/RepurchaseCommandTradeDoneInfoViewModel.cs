/*
 * Keeps a grid-bound list of trade-done records for the logged-in operator in step with the
 * in-stock trading data center. Init subscribes to three data-center events and builds the first
 * list. Single-record and batch-update events merge records into the list under a shared lock,
 * while a load event rebuilds the whole list. A row is kept only while its record has OperKind
 * "19", the current operator's number and a valid flag of 1, and UnInit must remove the same three
 * subscriptions. The column-setup and export commands work on the grid passed to SetRadGridView,
 * so that call has to come first.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using Telerik.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.BondCommand.ViewModel
{
    public class RepurchaseCommandTradeDoneInfoViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Bound collection that is replaced whole by GetTradeInfos and RefreshInfos; SetProperty
        /// raises the change notice so the view rebinds to the new instance.
        /// </summary>
        public ObservableCollection<TraderInfo> TraderInfoList
        {
            get { return _infolist; }
            set { this.SetProperty(ref _infolist, value, "TraderInfoList"); }
        }

        /// <summary>
        /// 初始化窗口
        /// </summary>
        /// <returns></returns>
        public bool Init()
        {
            bool result = false;
            try
            {
                //订阅单个成交信息回报
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += InStockTradingDataCenter_OnTraderInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += InStockTradingDataCenter_OnTraderInfosUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += InStockTradingDataCenter_OnTraderInfosLoad;
                // Runs after the subscriptions, so the snapshot taken here becomes the starting
                // list and later events merge into it.
                GetTradeInfos();
            }
            catch (Exception ex)
            {
                // A failure in subscribing or loading is only shown to the user, and Init still
                // returns normally.
                Alert("初始化成交信息失败" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 每次成交号里面数据更新时执行
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            lock (_dataLock)
            {
                // Each record in the batch goes through the same merge as a single record, one
                // after another, while the lock is held.
                foreach (var data in obj.Item2)
                {
                    UpdateInfoList(data);
                }
            }
        }

        /// <summary>
        /// 当加载数据时执行
        /// </summary>
        /// <param name="obj"></param>
        private void InStockTradingDataCenter_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            // A load event discards the current rows and rebuilds the list from the data center's
            // full snapshot instead of merging.
            GetTradeInfos();
        }


        //
        // 摘要:
        //     每当数据中心有成交信息的时候触发
        //
        // 参数:
        //   obj:
        private void InStockTradingDataCenter_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            lock (_dataLock)
            {
                UpdateInfoList(obj);
            }
        }

        /// <summary>
        /// 更新列表数据
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateInfoList(TraderInfoModel obj)
        {
            // Records with any other OperKind are ignored, so they never add, update or remove a
            // row.
            if (obj.OperKind=="19")
            {
                // Rows are matched on six fields together; a record that differs from an existing
                // row in any one of them, such as Strike_No, becomes a new row.
                TraderInfo info = TraderInfoList.FirstOrDefault(o => o.Order_no == obj.Order_no && o.Strike_ID==obj.Strike_ID && o.Execution_date == obj.Execution_date && o.Strike_No==obj.Strike_No && o.Direction == obj.Direction && o.Product_No == obj.Product_No);
                if (info == null)
                {
                    // The operator and valid-flag filter is applied to new rows here; an existing
                    // row whose incoming record fails it is removed below.
                    if (FiliterInfos(obj))
                    {
                        // Invoke waits until the row has been added on the UI thread, so the
                        // caller still holds the lock while the add runs.
                        Dispatcher.Invoke(() =>
                        {
                            TraderInfoList.Add(new TraderInfo(obj));
                        });
                    }
                }
                else
                {
                    // BeginInvoke only queues the work, so the filter check and the update or
                    // removal run later on the UI thread, after the lock has been released.
                    base.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // A matched row whose new record no longer passes the filter, for example
                        // because its valid flag is no longer 1, is removed instead of updated.
                        if (FiliterInfos(obj))
                            info.Update(obj);
                        else
                            TraderInfoList.Remove(info);
                    }));
                }
            }
        }

        private void GetTradeInfos()
        {

            List<TraderInfo> tileInfoList = new List<TraderInfo>();
            var data = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfo();
            if (data != null)
            {
                foreach (var info in data)
                {
                    // Applies the same two checks as the live-update path, so the snapshot and the
                    // incoming events select the same records.
                    if (info.OperKind=="19" && FiliterInfos(info))
                    {
                        TraderInfo t = new TraderInfo(info);
                        tileInfoList.Add(t);
                    }
                }
            }
            // The newest strike numbers come first, but only at build time; rows added later by
            // UpdateInfoList go to the end of the list.
            TraderInfoList = new ObservableCollection<TraderInfo>(tileInfoList.OrderByDescending(p => p.Strike_No));
        }


        /// <summary>
        /// 过滤信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Compares against the operator number from OperatorManager, so records of other
            // operators are dropped.
            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }
            if (obj.Record_valid_flag != 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshInfos()
        {
            // The list is emptied at once; within this class it is refilled only by the load
            // handler or by incoming record events.
            TraderInfoList = new ObservableCollection<TraderInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();
        }


        /// <summary>
        /// Being static, this lock is shared by every instance of this view model.
        /// </summary>
        private static readonly object _dataLock = new object();
        private ObservableCollection<TraderInfo> _infolist = new ObservableCollection<TraderInfo>();
        private RadGridView gridView;
        private ICommand customColumnsCommand;
        private ICommand _exportDataCommand;

        /// <summary>
        /// 设置GridView
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // The grid's field layout is keyed by this name, and DoCustomColumn must use the same
            // key to edit that layout.
            GridFieldManager.InitGridField("RepurchaseTradeDoneInfoView", gridView);
        }

        /// <summary>
        /// 自定义列表格
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                // The command is created on first access, and later reads return that same
                // instance.
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        /// <summary>
        /// 自定义列表格
        /// </summary>
        private void DoCustomColumn()
        {
            GridParamDlgViewModel param = new GridParamDlgViewModel("RepurchaseTradeDoneInfoView", gridView);
            ShowDialog<GridParamDlgView>((LDViewModelBase)param);
        }


        /// <summary>
        /// 导出数据
        /// </summary>
        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void ExportData()
        {
            var helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }
        /// <summary>
        /// 取消订阅并释放
        /// </summary>
        public override void UnInit()
        {
            // Removes the same three handlers that Init added; otherwise the data center keeps a
            // reference to this view model and keeps pushing records into a closed window.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= InStockTradingDataCenter_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= InStockTradingDataCenter_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= InStockTradingDataCenter_OnTraderInfosLoad;
            base.UnInit();
        }

    }
}
