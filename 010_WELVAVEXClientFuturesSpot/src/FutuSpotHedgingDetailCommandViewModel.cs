/*
 * Shows the futures and spot commands that belong to a set of batch numbers in two grids, and lets
 * the user cancel selected ones. Both lists start from a snapshot taken from the trading data
 * centers. Their received and update events then keep the lists current. Every record, from the
 * snapshot or an event, passes the same filter: operation way "76" and a batch number in BatchNos.
 * That filter decides whether a row is added, refreshed in place or removed. BatchNos arrives
 * through a Prism event, and each time it does, both snapshots are rebuilt; the view must also
 * hand over its two RadGridView instances, which aggregate recalculation, column settings and
 * export rely on.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.FuturesSpot;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// One instance serves both grids of the window: futures and spot rows are held in separate
    /// collections, but they share the BatchNos filter and the single cancel command.
    /// </summary>
    public class FutuSpotHedgingDetailCommandViewModel : ClientPlugin.LDWindowViewModel
    {
        /// <summary>
        /// Rows of the futures grid. GetFutuCommandInfos replaces the whole collection, and
        /// UpdateFutuOrderInfo edits it item by item; SetProperty raises the change notification,
        /// so the grid rebinds when the collection is swapped.
        /// </summary>
        private ObservableCollection<FutuSpotFutuCommandDetailModel> _FutuCommandList = new ObservableCollection<FutuSpotFutuCommandDetailModel>();
        public ObservableCollection<FutuSpotFutuCommandDetailModel> FutuCommandList
        {
            get { return _FutuCommandList; }
            set
            {

                SetProperty(ref _FutuCommandList, value, "FutuCommandList");

            }
        }

        /// <summary>
        /// Has no setter, so the same collection instance lives as long as the view model and the
        /// view can bind to it once; DoCancel reads it to build the futures cancel list.
        /// </summary>
        private ObservableCollection<FutuSpotFutuCommandDetailModel> _SelectedFutuCommands = new ObservableCollection<FutuSpotFutuCommandDetailModel>();
        public ObservableCollection<FutuSpotFutuCommandDetailModel> SelectedFutuCommands
        {
            get { return _SelectedFutuCommands; }
        }

        /// <summary>
        /// Spot rows, with the same lifecycle as FutuCommandList: GetSpotCommandInfos builds them
        /// and UpdateSpotOrderInfo maintains them.
        /// </summary>
        private ObservableCollection<StockCommandInfo> _SpotCommandList = new System.Collections.ObjectModel.ObservableCollection<StockCommandInfo>();
        public ObservableCollection<StockCommandInfo> SpotCommandList
        {
            get { return _SpotCommandList; }
            set { SetProperty(ref _SpotCommandList, value, "SpotCommandList"); }
        }
        /// <summary>
        /// Spot counterpart of SelectedFutuCommands, read by DoCancel.
        /// </summary>
        private ObservableCollection<StockCommandInfo> _SelectedSpotCommands = new System.Collections.ObjectModel.ObservableCollection<StockCommandInfo>();
        public ObservableCollection<StockCommandInfo> SelectedSpotCommands
        {
            get { return _SelectedSpotCommands; }
        }

        /// <summary>
        /// Batch numbers a command must belong to in order to be shown. It starts empty, so both
        /// filters reject every record until GetBatchNo supplies a list, and the snapshots taken in
        /// the constructor come out empty.
        /// </summary>
        List<int> BatchNos = new List<int>();

        /// <summary>
        /// Loads the snapshots first and subscribes afterwards; records that arrive later through
        /// the events are merged into whatever the snapshot built, matched by command id.
        /// </summary>
        public FutuSpotHedgingDetailCommandViewModel()
        {
            GetFutuCommandInfos();
            GetSpotCommandInfos();

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandInfoRecevied += Instance_OnFutuCommandInfosRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandInfoUpdate += Instance_OnFutuCommandInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied += Instance_OnSpotCommandInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += Instance_OnSpotCommandInfosUpdated;

            // This event is the only place BatchNos is filled; without this subscription the
            // window would never show any rows.
            this.EventAggregator.GetEvent<PubSubEvent<FutuSpotSumCommandClickEventArg>>().Subscribe(GetBatchNo);
        }

        /// <summary>
        /// Replaces the batch filter and rebuilds both lists from fresh snapshots, because rows
        /// already shown were filtered against the previous batch numbers. Example: moving from
        /// batches {5} to {7, 8} drops every batch 5 row and loads the rows of batches 7 and 8.
        /// </summary>
        private void GetBatchNo(FutuSpotSumCommandClickEventArg obj)
        {
            BatchNos = obj.BatchNos;
            GetFutuCommandInfos();
            GetSpotCommandInfos();
        }

        /// <summary>
        /// The data centers are singletons whose events hold references to this view model. Without
        /// these removals it would keep receiving and processing command updates after the window
        /// closes.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandInfoRecevied -= Instance_OnFutuCommandInfosRecevied;
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.OnFutuCommandInfoUpdate -= Instance_OnFutuCommandInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoRecevied -= Instance_OnSpotCommandInfosRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= Instance_OnSpotCommandInfosUpdated;


            this.EventAggregator.GetEvent<PubSubEvent<FutuSpotSumCommandClickEventArg>>().Unsubscribe(GetBatchNo);

            // Base cleanup runs last, after this class has removed its own subscriptions.
            base.UnInit();
        }

        /// <summary>
        /// Builds the futures list from the data center's full command snapshot. Each record that
        /// passes FilterFutuOrderInfo is mapped to a FutuSpotFutuCommandDetailModel, and the result
        /// is published as a new collection sorted by CommandId, highest first. A null snapshot
        /// yields an empty list rather than an error.
        /// </summary>
        private void GetFutuCommandInfos()
        {
            List<FutuSpotFutuCommandDetailModel> _orderInfos = new List<FutuSpotFutuCommandDetailModel>();
            List<FutuCommandInfoModel> tempFutuCommandInfoModels = TraderDataCenterManager.Instance.InFutuTradingDataCenter.GetFutuCommandInfo();
            if (tempFutuCommandInfoModels != null)
            {
                foreach (FutuCommandInfoModel commandInfoModel in tempFutuCommandInfoModels)
                {
                    // Example: with BatchNos {7}, a record with comm_oper_way "76" and
                    // comm_batch_no 7 is kept; the same record with batch 9, or with any other
                    // operation way, is skipped.
                    if (FilterFutuOrderInfo(commandInfoModel))
                    {
                        // The average deal price is strike_amt divided by strike_qty, or 0 when
                        // nothing has traded, which avoids a division by zero: 30000 over 10 gives
                        // 3000, and 30000 over 0 gives 0. The contract name is looked up from
                        // contrc_code_no through DataToNoMap.
                        FutuSpotFutuCommandDetailModel commandInfo = new FutuSpotFutuCommandDetailModel()
                        {
                            ProductNo = commandInfoModel.pd_no,
                            AccountNo = commandInfoModel.asset_acco_no,
                            ExchangeGroupNo = commandInfoModel.exch_group_no,
                            ProductName = commandInfoModel.Product_Name,
                            AccountName = commandInfoModel.Asset_account_name,
                            ExchangeGroupName = commandInfoModel.Exch_group_name,
                            CommandId = commandInfoModel.comm_id,
                            CommandPrice = commandInfoModel.comm_limit_price,
                            CommandNum = commandInfoModel.comm_qty,
                            ContractCode = commandInfoModel.contrc_code,
                            ExchangeNo = commandInfoModel.exch_no,
                            CommandState = commandInfoModel.comm_status,
                            Execution_status = commandInfoModel.strike_status,
                            ContractName = DataToNoMap.Instance.GetContractCodeInfo(commandInfoModel.contrc_code_no).Contract_name,
                            DealPrice = commandInfoModel.strike_qty == 0 ? 0 : commandInfoModel.strike_amt / commandInfoModel.strike_qty,
                            Cancel_qty = commandInfoModel.comm_cancel_qty,
                            Comm_appr_status = commandInfoModel.comm_appr_status,
                            Command_date = commandInfoModel.comm_date,
                            Command_time = commandInfoModel.comm_time,
                            Command_end_date = commandInfoModel.comm_end_date,
                            Command_end_time = commandInfoModel.comm_end_time,
                            Command_executor = commandInfoModel.comm_executor,
                            Command_executor_name = commandInfoModel.Command_executor_name,
                            Command_operator = commandInfoModel.comm_opor,
                            Command_operator_name = commandInfoModel.Command_operator_name,
                            Execution_amt = commandInfoModel.strike_amt,
                            HedgeType = commandInfoModel.hedge_type,
                            Frozen_amt = commandInfoModel.rece_margin,
                            DealVolume = commandInfoModel.strike_qty,
                            Direction = commandInfoModel.comm_dir,
                            OpenClose = commandInfoModel.contrc_dir,
                            OrderNum = commandInfoModel.order_qty,
                        };

                        _orderInfos.Add(commandInfo);
                    }
                }
            }

            // The whole collection is swapped in one Dispatcher.Invoke, so the grid sees a single
            // replacement instead of many inserts.
            Dispatcher.Invoke(() =>
            {
                // Sorting by descending CommandId puts the highest id at the top, the same end
                // where UpdateFutuOrderInfo inserts rows it adds later.
                FutuCommandList = new ObservableCollection<FutuSpotFutuCommandDetailModel>(_orderInfos.OrderByDescending(p => p.CommandId));
            }, "GetFutuCommandInfos");
        }

        /// <summary>
        /// Handles a batch of futures records pushed by the data center. Each record goes through
        /// UpdateFutuOrderInfo, and then the grid aggregates are recalculated once for the whole
        /// batch rather than once per record.
        /// </summary>
        private void Instance_OnFutuCommandInfosRecevied(List<FutuCommandInfoModel> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (FutuCommandInfoModel commandInfo in obj)
                {
                    UpdateFutuOrderInfo(commandInfo);
                }

                // Queued with BeginInvoke so the totals are recomputed after the row changes.
                // FutuGridView is dereferenced here, so SetFutuRadGridView must have been called
                // before updates arrive.
                Dispatcher.BeginInvoke(new Action(() => { FutuGridView.CalculateAggregates(); }), "Instance_OnFutuCommandInfosRecevied");
            }, "Instance_OnFutuCommandInfosRecevied");
        }

        /// <summary>
        /// Single-record form of the handler above, with the same merge and the same aggregate
        /// refresh.
        /// </summary>
        private void Instance_OnFutuCommandInfosUpdated(FutuCommandInfoModel obj)
        {
            myDispatachInvoke(() =>
           {
               UpdateFutuOrderInfo(obj);

               Dispatcher.BeginInvoke(new Action(() => { FutuGridView.CalculateAggregates(); }), "Instance_OnFutuCommandInfosUpdated");
           }, "Instance_OnFutuCommandInfosUpdated");
        }

        /// <summary>
        /// Merges one futures record into FutuCommandList by command id. An existing row leaves the
        /// list if the record no longer passes the filter; otherwise its changing fields are
        /// overwritten in place. An unknown id is added at the top only if it passes the filter,
        /// and is ignored otherwise.
        /// </summary>
        private void UpdateFutuOrderInfo(FutuCommandInfoModel obj)
        {
            // Linear search by CommandId; only the first matching row is touched.
            FutuSpotFutuCommandDetailModel commandInfo = FutuCommandList.FirstOrDefault(p => p.CommandId == obj.comm_id);
            if (commandInfo != null)
            {
                // A row can drop out of view on update, for example when its batch number is no
                // longer in BatchNos or its operation way is no longer "76".
                if (!FilterFutuOrderInfo(obj))
                {
                    Dispatcher.Invoke(() => { FutuCommandList.Remove(commandInfo); }, "UpdateFutuOrderInfo");
                    return;
                }

                // Only quantities, prices, amounts, statuses and dates are refreshed; identity
                // fields such as product, account, contract and direction keep the values set when
                // the row was created. The row object is edited rather than replaced, so a
                // reference to it held in SelectedFutuCommands still points at the live row.
                commandInfo.CommandNum = obj.comm_qty;
                // Same zero-safe average as in GetFutuCommandInfos: 0 when strike_qty is 0.
                commandInfo.DealPrice = obj.strike_qty == 0 ? 0 : obj.strike_amt / obj.strike_qty;
                commandInfo.Cancel_qty = obj.comm_cancel_qty;
                commandInfo.Comm_appr_status = obj.comm_appr_status;
                commandInfo.Execution_amt = obj.strike_amt;
                commandInfo.CommandPrice = obj.comm_limit_price;
                commandInfo.Frozen_amt = obj.rece_margin;
                commandInfo.DealVolume = obj.strike_qty;
                commandInfo.OrderNum = obj.order_qty;
                commandInfo.CommandState = obj.comm_status;
                commandInfo.Execution_status = obj.strike_status;
                commandInfo.Command_date = obj.comm_date;
                commandInfo.Command_time = obj.comm_time;
                commandInfo.Command_end_date = obj.comm_end_date;
                commandInfo.Command_end_time = obj.comm_end_time;
            }
            else
            {
                if (FilterFutuOrderInfo(obj))
                {
                    commandInfo = new FutuSpotFutuCommandDetailModel()
                    {
                        ProductNo = obj.pd_no,
                        AccountNo = obj.asset_acco_no,
                        ExchangeGroupNo = obj.exch_group_no,
                        ProductName = obj.Product_Name,
                        AccountName = obj.Asset_account_name,
                        ExchangeGroupName = obj.Exch_group_name,
                        CommandId = obj.comm_id,
                        CommandPrice = obj.comm_limit_price,
                        CommandNum = obj.comm_qty,
                        ExchangeNo = obj.exch_no,
                        CommandState = obj.comm_status,
                        Execution_status = obj.strike_status,
                        ContractCode = obj.contrc_code,
                        DealPrice = obj.strike_qty == 0 ? 0 : obj.strike_amt / obj.strike_qty,
                        Cancel_qty = obj.comm_cancel_qty,
                        Comm_appr_status = obj.comm_appr_status,
                        Command_date = obj.comm_date,
                        Command_time = obj.comm_time,
                        Command_end_date = obj.comm_end_date,
                        Command_end_time = obj.comm_end_time,
                        Command_executor = obj.comm_executor,
                        Command_executor_name = obj.Command_executor_name,
                        Command_operator = obj.comm_opor,
                        Command_operator_name = obj.Command_operator_name,
                        Execution_amt = obj.strike_amt,
                        HedgeType = obj.hedge_type,
                        Frozen_amt = obj.rece_margin,
                        DealVolume = obj.strike_qty,
                        Direction=obj.comm_dir,
                        OpenClose=obj.contrc_dir,
                        OrderNum=obj.order_qty,
                    };
                    // Inserting at index 0 keeps newly arrived commands at the top, in line with
                    // the descending sort of the snapshot.
                    Dispatcher.Invoke(() => { FutuCommandList.Insert(0, commandInfo); }, "UpdateFutuOrderInfo");

                }
            }
        }

        /// <summary>
        /// Decides whether a futures record belongs in this window: its operation way must equal
        /// "76" exactly, and comm_batch_no must be one of BatchNos. The snapshot and the live
        /// updates both use this test, so changing it changes what is loaded, added and removed.
        /// </summary>
        private bool FilterFutuOrderInfo(FutuCommandInfoModel commandInfo)
        {
            if (commandInfo.comm_oper_way != "76")
            {
                return false;
            }
            // With BatchNos empty, this check fails for every record.
            if (BatchNos.Contains(commandInfo.comm_batch_no) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Spot counterpart of Instance_OnFutuCommandInfosRecevied: merges each record, then queues
        /// one recalculation of the SpotGridView aggregates, which needs SetSpotRadGridView to have
        /// been called.
        /// </summary>
        private void Instance_OnSpotCommandInfosRecevied(List<StockCommandInfoModel> obj)
        {
            myDispatachInvoke(() =>
                {
                    foreach (StockCommandInfoModel commandInfo in obj)
                    {
                        UpdateSpotOrderInfo(commandInfo);
                    }

                    Dispatcher.BeginInvoke(new Action(() => { SpotGridView.CalculateAggregates(); }), "Instance_OnSpotCommandInfosRecevied");
                }, "Instance_OnSpotCommandInfosRecevied");
        }

        /// <summary>
        /// Single-record spot handler, with the same merge and aggregate refresh.
        /// </summary>
        private void Instance_OnSpotCommandInfosUpdated(StockCommandInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateSpotOrderInfo(obj);

                Dispatcher.BeginInvoke(new Action(() => { SpotGridView.CalculateAggregates(); }), "Instance_OnSpotCommandInfosUpdated");
            }, "Instance_OnSpotCommandInfosUpdated");
        }

        /// <summary>
        /// Merges one spot record into SpotCommandList by Command_id, with the same rules as
        /// UpdateFutuOrderInfo: remove the row if the record no longer passes the filter, update it
        /// in place if present, and insert it at the top if it is new and passes. Field copying is
        /// left to the constructor and the Update method of StockCommandInfo.
        /// </summary>
        private void UpdateSpotOrderInfo(StockCommandInfoModel obj)
        {
            StockCommandInfo commandInfo = SpotCommandList.FirstOrDefault(p => p.Command_id == obj.Command_id);
            if (commandInfo != null)
            {
                if (!FilterSpotOrderInfo(obj))
                {
                    Dispatcher.Invoke(() => { SpotCommandList.Remove(commandInfo); }, "UpdateSpotOrderInfo");
                    return;
                }

                commandInfo.Update(obj);
            }
            else
            {
                if (FilterSpotOrderInfo(obj))
                {
                    commandInfo = new StockCommandInfo(obj);
                    Dispatcher.Invoke(() => { SpotCommandList.Insert(0, commandInfo); }, "UpdateSpotOrderInfo");
                }
            }
        }

        /// <summary>
        /// Builds the spot snapshot in the same way as GetFutuCommandInfos: each passing
        /// StockCommandInfoModel is wrapped in a StockCommandInfo, and the list is sorted by
        /// Command_id, highest first. A null snapshot gives an empty list.
        /// </summary>
        private void GetSpotCommandInfos()
        {
            List<StockCommandInfo> _orderInfos = new List<StockCommandInfo>();
            List<StockCommandInfoModel> tempCommandInfoModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo();
            if (tempCommandInfoModels != null)
            {
                foreach (StockCommandInfoModel commandInfoModel in tempCommandInfoModels)
                {
                    if (FilterSpotOrderInfo(commandInfoModel))
                    {
                        StockCommandInfo commandInfo = new StockCommandInfo(commandInfoModel);
                        _orderInfos.Add(commandInfo);
                    }
                }
            }

            Dispatcher.Invoke(() =>
            {
                SpotCommandList = new ObservableCollection<StockCommandInfo>(_orderInfos.OrderByDescending(p => p.Command_id));
            }, "GetSpotCommandInfos");
        }

        /// <summary>
        /// Spot filter with the same two rules as FilterFutuOrderInfo, read from Command_oper_way
        /// and Batch_no.
        /// </summary>
        private bool FilterSpotOrderInfo(StockCommandInfoModel commandInfo)
        {
            if (commandInfo.Command_oper_way != "76")
            {
                return false;
            }

            // Batch_no is cast to int because BatchNos holds ints; a Batch_no of 7 matches
            // BatchNos {7}.
            if (BatchNos.Contains((int)commandInfo.Batch_no) == false)
            {
                return false;
            }

            return true;
        }

        #region 期货
        /// <summary>
        /// Futures grid handed over by the view; aggregate recalculation, the column settings
        /// dialog and export all use it.
        /// </summary>
        RadGridView FutuGridView;
        /// <summary>
        /// The view must call this before futures updates arrive and before the futures commands
        /// are used. The layout key passed here is the same one DoFutuCustomColumn passes, so both
        /// operate on the same grid field setup.
        /// </summary>
        public void SetFutuRadGridView(RadGridView grid)
        {
            this.FutuGridView = grid;
            GridFieldManager.InitGridField("FutuSpotHedgingDetailOrderViewForFutu", FutuGridView);
        }

        ICommand _FutuCustomColumnsCommand;
        /// <summary>
        /// Created on first access and then cached, so every binding receives the same command
        /// instance.
        /// </summary>
        public ICommand FutuCustomColumnsCommand
        {
            get
            {
                if (this._FutuCustomColumnsCommand == null)
                {
                    this._FutuCustomColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.DoFutuCustomColumn);
                }
                return this._FutuCustomColumnsCommand;
            }
        }

        /// <summary>
        /// Opens the column settings dialog for the futures grid, under the same key used in
        /// SetFutuRadGridView.
        /// </summary>
        private void DoFutuCustomColumn()
        {
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel("FutuSpotHedgingDetailOrderViewForFutu", this.FutuGridView, null);
            ShowDialog<GridParamDlgView>(viewModel);
        }

        ICommand _FutuExportDataCommand;
        public ICommand FutuExportDataCommand
        {
            get
            {
                if (this._FutuExportDataCommand == null)
                {
                    this._FutuExportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.DoFutuExportData);
                }
                return this._FutuExportDataCommand;
            }
        }

        /// <summary>
        /// Exports the futures grid through GridViewExportHelper, passing this view model as the
        /// second argument.
        /// </summary>
        private void DoFutuExportData()
        {
            GridViewExportHelper _helper = new ClientPlugin.GridViewExportHelper();
            _helper.Export(FutuGridView, this);
        }
        #endregion

        #region 现货

        /// <summary>
        /// Spot grid handed over by the view, used in the same ways as FutuGridView.
        /// </summary>
        RadGridView SpotGridView;
        /// <summary>
        /// Spot counterpart of SetFutuRadGridView. It uses its own layout key, so the two grids are
        /// set up under separate keys.
        /// </summary>
        public void SetSpotRadGridView(RadGridView grid)
        {
            this.SpotGridView = grid;
            GridFieldManager.InitGridField("FutuSpotHedgingDetailOrderViewForSpot", SpotGridView);
        }

        ICommand _SpotCustomColumnsCommand;
        /// <summary>
        /// Created lazily and cached, like FutuCustomColumnsCommand.
        /// </summary>
        public ICommand SpotCustomColumnsCommand
        {
            get
            {
                if (this._SpotCustomColumnsCommand == null)
                {
                    this._SpotCustomColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.DoSpotCustomColumn);
                }
                return this._SpotCustomColumnsCommand;
            }
        }

        /// <summary>
        /// Opens the column settings dialog for the spot grid, under the spot layout key.
        /// </summary>
        private void DoSpotCustomColumn()
        {
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel("FutuSpotHedgingDetailOrderViewForSpot", this.SpotGridView, null);
            ShowDialog<GridParamDlgView>(viewModel);
        }

        ICommand _SpotExportDataCommand;
        /// <summary>
        /// Created lazily and cached, like the other commands.
        /// </summary>
        public ICommand SpotExportDataCommand
        {
            get
            {
                if (this._SpotExportDataCommand == null)
                {
                    this._SpotExportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.DoSpotExportData);
                }
                return this._SpotExportDataCommand;
            }
        }

        /// <summary>
        /// Exports the spot grid through GridViewExportHelper.
        /// </summary>
        private void DoSpotExportData()
        {
            GridViewExportHelper _helper = new ClientPlugin.GridViewExportHelper();
            _helper.Export(SpotGridView, this);
        }
        #endregion

        #region 通用

        /// <summary>
        /// One command cancels the selected rows of both grids together.
        /// </summary>
        ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (this._CancelCommand == null)
                {
                    this._CancelCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.DoCancel);
                }
                return this._CancelCommand;
            }
        }

        /// <summary>
        /// Cancels the selected futures and spot commands. It alerts and stops when nothing is
        /// selected in either grid, keeps only rows whose status allows cancelling, and alerts and
        /// stops again if none remain. It then either opens a confirmation dialog with both lists
        /// or sends the cancel requests at once, depending on a configuration flag.
        /// </summary>
        private void DoCancel()
        {
            if(SelectedFutuCommands.Count == 0 && SelectedSpotCommands.Count ==0)
            {
                Alert("请选择要撤销的指令");
                return;
            }

            // The current operator supplies the common request header and the TradeLogic used to
            // send; only the direct-send branch uses it.
            Operator curOper = OperatorManager.Instance.GetOperatorInfo();

            List<FutuSpotCommandCancelModel> futuCommandCancelModelList = new List<FutuSpotCommandCancelModel>();

            List<FutuSpotCommandCancelModel> spotCommandCancelModelList = new List<FutuSpotCommandCancelModel>();

            foreach (FutuSpotFutuCommandDetailModel model in SelectedFutuCommands)
            {
                // A row is eligible when CommandState is "1" or "2", or when it is "3" and
                // Execution_status is not "3". Example: state "3" with execution status "2" is
                // included; state "3" with execution status "3" is skipped, as is any other state
                // such as "4".
                if (model.CommandState == "1" || model.CommandState == "2" || (model.CommandState == "3" && model.Execution_status != "3"))
                {
                    futuCommandCancelModelList.Add(new FutuSpotCommandCancelModel()
                    {
                        Product = model.ProductName,
                        Account = model.AccountName,
                        ExchangeGroup = model.ExchangeGroupName,
                        Command_Id =model.CommandId,
                        StockCode = model.ContractCode,
                        StockName = model.ContractName,
                        OpenClose = model.OpenClose,
                        Exchange_no = model.ExchangeNo,
                        Command_dir = model.Direction,
                        Command_qty = model.CommandNum,
                        Limit_price = model.CommandPrice,
                        OrderMsg = "待确认撤销"
                    });
                }
            }

            foreach (StockCommandInfo model in SelectedSpotCommands)
            {
                // Same eligibility rule as for futures, applied to Command_status.
                if (model.Command_status == "1" || model.Command_status == "2" || (model.Command_status == "3" && model.Execution_status != "3"))
                {
                    // The spot row carries only the asset account number, so the account name is
                    // looked up here; an unknown number gives an empty name instead of a null.
                    AssetInfoModel asset = DataToNoMap.Instance.GetAssetAccountByNo(model.AssetAccoNo);
                    spotCommandCancelModelList.Add(new FutuSpotCommandCancelModel()
                    {
                        Product = model.Product_Name,
                        Account = asset == null ? "" : asset.asset_acco_name,
                        ExchangeGroup = model.Exch_group_name,
                        Command_Id = model.Command_id,
                        StockCode = model.StockCode,
                        StockName = model.StockName,
                        Exchange_no = model.Exchange_no,
                        Exchange_name = model.Exchange_name,
                        Command_dir = model.Command_dir,
                        Command_qty = model.Command_qty,
                        Limit_price = model.Limit_price,
                        OrderMsg = "待确认撤销"
                    });
                }
            }

            // Rows were selected, but none passed the eligibility rule, so there is nothing to
            // cancel.
            if (futuCommandCancelModelList.Count <= 0 && spotCommandCancelModelList.Count <= 0)
            {
                Alert("所选记录不满足撤销条件");
                return;
            }

            // The flag is read with true as the fallback argument. When the result is true, the
            // dialog receives both lists and nothing is sent from here; otherwise the requests go
            // out directly below.
            if (ConfigCenter.Instance.GetConfigBool(ConfigType.FuturesSpot, "befor_cancel_confirm", true))
            {
                FutuSpotCommandCancelDlgViewModel viewModel = new FutuSpotCommandCancelDlgViewModel(futuCommandCancelModelList, spotCommandCancelModelList);
                ShowDialog<FutuSpotCommandCancelDlgView>(viewModel);
            }
            else
            {
                // Sends one asynchronous request per command, and logs each request after handing
                // it to AsyncSend; the reply is handled in Instance_OnFutuCancelReceviedCallBack.
                foreach (FutuSpotCommandCancelModel model in futuCommandCancelModelList)
                {
                    Contract.ReqFunctdfutuL_3_2DTO futuCancel = new Contract.ReqFunctdfutuL_3_2DTO(curOper.CommonDTO);
                    // The menu number is resolved from the request's own function code before the
                    // request is sent.
                    futuCancel.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(futuCancel.CommonDTO.function_code);
                    futuCancel.exch_no = model.Exchange_no;
                    futuCancel.comm_id = model.Command_Id;
                    // Only the exchange number and the command id from the cancel model go into
                    // the request; the model's other fields are not used in this branch.
                    futuCancel.is_withdraw = 1;
                    string err;
                    curOper.TradeLogic.AsyncSend(futuCancel, out err, Instance_OnFutuCancelReceviedCallBack);
                    LogHelper.Logger.Info("撤单:" + futuCancel.ToString());
                }
                // Spot requests follow the same pattern, with the spot request type and the spot
                // callback.
                foreach (FutuSpotCommandCancelModel model in spotCommandCancelModelList)
                {
                    Contract.ReqFunctdsecuL_3_2DTO spotCancel = new Contract.ReqFunctdsecuL_3_2DTO(curOper.CommonDTO);
                    spotCancel.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(spotCancel.CommonDTO.function_code);
                    spotCancel.exch_no = model.Exchange_no;
                    spotCancel.comm_id = model.Command_Id;
                    spotCancel.is_withdraw = 1;
                    string err;
                    curOper.TradeLogic.AsyncSend(spotCancel, out err, Instance_OnSpotCancelReceviedCallBack);
                    LogHelper.Logger.Info("撤单:" + spotCancel.ToString());
                }
            }
        }

        /// <summary>
        /// Runs when a futures cancel reply arrives. It detaches itself from the request's callback
        /// event so it handles that request once, and records any error in the message log. It then
        /// re-queries the futures command summary and detail whether or not the cancel succeeded.
        /// </summary>
        void Instance_OnFutuCancelReceviedCallBack(Contract.ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnFutuCancelReceviedCallBack;

            if (!req.IsSuccess)
            {
                MessageManager.MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            }

            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuCommandSumInfo();
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuCommandInfo();
        }

        /// <summary>
        /// Spot counterpart of the futures callback: it detaches from the request, logs any error,
        /// and re-queries the stock command summary and detail.
        /// </summary>
        void Instance_OnSpotCancelReceviedCallBack(Contract.ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            req.OnReceviedCallBack -= Instance_OnSpotCancelReceviedCallBack;

            if (!req.IsSuccess)
            {
                MessageManager.MessageLogCenter.Instance.AddErrorMessage(req.ErrorInfo);
            }

            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }


        /// <summary>
        /// Asks both data centers to query their command data again. It does not rebuild the lists
        /// itself; in this class they change only through GetBatchNo and the data centers' received
        /// and update events.
        /// </summary>
        public void DoRefurbish()
        {
            TraderDataCenterManager.Instance.InFutuTradingDataCenter.QueryFutuCommandInfo();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandInfo();
        }

        #endregion
    }

}
