/*
 * Keeps a grid of execution records for the currently selected external command, filtered to the
 * logged-in operator, and lets the user send a backtrack request for one record. A
 * SelectExternalCommandEventArg event sets the selected command and triggers a full rebuild from
 * the data center. The data center's receive and update events then patch the list in place,
 * matching rows on six fields. IsValidFlag decides whether records with Record_valid_flag 2 are
 * shown; it is loaded from a server-side setup template and saved back to it. UnInit must be
 * called to detach every subscription and persist the flag.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.ExternalCommand
{
    public class ExternalCommandExecutionViewModel : LDWindowViewModel
    {
        /// <summary>
        /// The command whose executions are shown. Only DoSelectCommand sets it; it is used for the
        /// data-center query, for filtering incoming records and for the requery after a backtrack.
        /// </summary>
        private ulong selectCommandID;
        private ObservableCollection<TraderInfo> traderInfos;
        private TraderInfo traderInfo;
        private bool isValidFlag;
        private RadGridView gridView;
        private System.Windows.Input.ICommand customColumnsCommand;
        private ICommand _exportDataCommand;
        private ICommand backCommand;
        /// <summary>
        /// True while no command is selected. GetTraderInfo and AddNewTraderInfo then do nothing,
        /// and DoBackCommand refuses to send.
        /// </summary>
        private bool IsNull;

        /// <summary>
        /// Setup template holding the persisted IsShowBacktracking choice. The constructor replaces
        /// it with the copy loaded from the server for configtype.
        /// </summary>
        SetupTemplateModel st = new SetupTemplateModel();
        ConfigType configtype = ConfigType.Client_ShowOwnBackTracking;

        public ExternalCommandExecutionViewModel()
        {
            // Loading happens before Init, so the IsValidFlag setter reached through IntSetConfig
            // runs while IsNull still has its default false and selectCommandID is 0. Init then
            // resets TraderInfos to an empty collection.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();

            // A stop-work event saves the flag to the server; UnInit removes this subscription.
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(this.ForceToSave);
            Init();
        }

        private void IntSetConfig()
        {
            // If the server returns no template, IsValidFlag keeps its default false, so rows with
            // Record_valid_flag 2 stay hidden.
            if (st!=null)
            {
                IsValidFlag = st.IsShowBacktracking;
            }
        }
        private void ForceToSave(StopWorkEventArg obj)
        {
            // Writes the current flag into the template and sends it to the server under the same
            // configtype used for loading.
            st.IsShowBacktracking = IsValidFlag;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return traderInfos; }
            set
            {
                this.SetProperty(ref traderInfos, value);
            }
        }

        public TraderInfo TraderInfo
        {
            get { return traderInfo; }
            set
            {
                this.SetProperty(ref traderInfo, value);
            }
        }

        private ObservableCollection<TraderInfo> _selectTraderInfos = new ObservableCollection<TraderInfo>();
        public ObservableCollection<TraderInfo> SelectTraderInfos
        {
            get { return _selectTraderInfos; }
            set
            {
                this.SetProperty(ref _selectTraderInfos, value);
            }
        }

        /// <summary>
        /// Controls whether records with Record_valid_flag 2 are shown: true keeps them, false
        /// hides them in every path that fills the list.
        /// </summary>
        public bool IsValidFlag
        {
            get { return isValidFlag; }
            set
            {
                this.SetProperty(ref isValidFlag, value);
                // Every change, including the one made from IntSetConfig, rebuilds the list so the
                // new filter applies at once.
                this.GetTraderInfo();
            }
        }

        public void SetRadGridView(RadGridView grid)
        {
            // Export, the column dialog and InitGridField all use this grid, so SetRadGridView
            // must run before those commands; the view calls it in its constructor.
            gridView = grid;
            // The key matches the one DoCustomColumn passes, so the column dialog works on the
            // layout set up here.
            GridFieldManager.InitGridField("ExternalCommandExecutionView", gridView);
        }

        public System.Windows.Input.ICommand CustomColumnsCommand
        {
            get
            {
                // Created lazily once and cached, so every binding gets the same command instance;
                // the other commands follow the same pattern.
                if (this.customColumnsCommand == null)
                {
                    this.customColumnsCommand = new DelegateCommand(this.DoCustomColumn);
                }

                return this.customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            GridParamDlgViewModel m_GridParamDlgViewModel = new GridParamDlgViewModel("ExternalCommandExecutionView", gridView);
            base.ShowDialog<GridParamDlgView>(m_GridParamDlgViewModel);
        }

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
        private void ExportData()
        {
            GridViewExportHelper m_export = new GridViewExportHelper();
            m_export.Export(gridView, this);
        }
        public void Init()
        {
            // Starts with no command selected; DoSelectCommand clears this flag when a real
            // selection arrives.
            IsNull = true;
            TraderInfos = new ObservableCollection<TraderInfo>();
            // TraderInfo starts as an empty object; only a cleared selection sets it to null.
            TraderInfo = new TraderInfo();
            this.EventAggregator.GetEvent<PubSubEvent<SelectExternalCommandEventArg>>().Subscribe(this.DoSelectCommand);
            // Three data-center events keep the list current: single records, batch updates and a
            // full load. UnInit detaches each of them.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += Instance_OnTraderInfosLoad;
        }

        public ICommand BackCommand
        {
            get
            {
                if (backCommand == null)
                {
                    backCommand = new DelegateCommand(DoBackCommand);
                }

                return backCommand;
            }
        }

        private void DoBackCommand()
        {
            // A send needs at least one row in SelectTraderInfos, a selected command and a
            // non-null TraderInfo. The request itself uses TraderInfo's command and strike IDs,
            // not the rows in SelectTraderInfos.
            if (SelectTraderInfos.Count <= 0 || IsNull || TraderInfo == null)
            {
                Alert("请选择一条成交记录");
                return;
            }
            Operator currentOperator = OperatorManager.Instance.GetOperatorInfo();

            ReqFunctdsecuL_5_53DTO req_3_4 = new ReqFunctdsecuL_5_53DTO(currentOperator.CommonDTO);
            // menu_no is looked up from the request's own func_code before sending.
            req_3_4.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req_3_4.CommonDTO.func_code);
            req_3_4.comm_id = TraderInfo.Command_id;
            req_3_4.strike_id = TraderInfo.Strike_ID;

            string msg = "";
            // The reply arrives in Req_OnReceviedCallBack; AsyncSend fills msg, but this method
            // never reads it.
            currentOperator.TradeLogic.AsyncSend(req_3_4, out msg, Req_OnReceviedCallBack);

        }

        private void Req_OnReceviedCallBack(ReqBaseDTO arg1, LDsdkDefineEx.LDFastMessageAdapter arg2)
        {
            // Detaches itself first so the handler runs once per request.
            arg1.OnReceviedCallBack -= Req_OnReceviedCallBack;
            if (arg1.IsSuccess)
            {
                // On success, re-queries the command info and the executions for the command
                // selected when the reply arrives.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockExternalCommandInfo(selectCommandID);
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryExternalExecution(selectCommandID);

                // Alerts go through Dispatcher.Invoke so they run on the UI thread, whichever
                // thread delivers the reply.
                this.Dispatcher.Invoke(()=> 
                {
                    this.Alert("回溯成功");
                });
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.Alert(arg1.ErrorInfo);
                });
            }
        }

        private int selectOperatorID = -1;
        private void DoSelectCommand(SelectExternalCommandEventArg obj)
        {
            // A cleared selection empties the list and nulls TraderInfo, which blocks
            // DoBackCommand until a new command is selected.
            if (obj.IsNull)
            {
                TraderInfos = new ObservableCollection<TraderInfo>();
                TraderInfo = null;
                IsNull = true;
                return;
            }
            IsNull = false;
            selectOperatorID = obj.OperatorID;
            // Stores the new command and rebuilds the list from the data center.
            selectCommandID = obj.Command_id;
            GetTraderInfo();
        }
        private void GetTraderInfo()
        {
            if (IsNull)
            {
                return;
            }

            // Full rebuild: takes every record the data center holds for the command and keeps
            // those FiliterInfos accepts, dropping Record_valid_flag 2 unless IsValidFlag is true.
            // For example, three records of the current operator with flags 1, 2 and 1 give two
            // rows when the flag is false and three when it is true.
            List<TraderInfoModel> infos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfoByCommandID(selectCommandID);
            List<TraderInfo> temp = new List<TraderInfo>();
            foreach (var item in infos)
            {
                if (IsValidFlag)
                {
                    if (FiliterInfos(item))
                    {
                        temp.Add(new TraderInfo(item));
                    }
                }
                else
                {
                    if (item.Record_valid_flag != 2)
                    {
                        if (FiliterInfos(item))
                        {
                            temp.Add(new TraderInfo(item));
                        }
                    }
                }
            }
            // Replaces the whole collection instead of editing it, so SetProperty notifies the
            // grid of a fresh list.
            TraderInfos = new ObservableCollection<TraderInfo>(temp);
        }

        private void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                // A row is matched on Order_no, Strike_ID, Execution_date, Strike_No, Direction
                // and Product_No together; a record that differs in any one of them counts as new.
                TraderInfo temp = TraderInfos.FirstOrDefault(o => (o.Order_no == obj.Order_no && o.Strike_ID == obj.Strike_ID && o.Execution_date == obj.Execution_date && o.Strike_No == obj.Strike_No && o.Direction == obj.Direction && o.Product_No == obj.Product_No));
                if (temp == null)
                {
                    // An unmatched record goes through AddNewTraderInfo, which applies the
                    // command, flag and operator filters.
                    AddNewTraderInfo(obj);
                }
                else
                {
                    // A known row is not updated from a single record. It is only removed when the
                    // record now has flag 2 and such rows are hidden.
                    if (obj.Record_valid_flag == 2 && !IsValidFlag)
                    {
                        TraderInfos.Remove(temp);
                    }
                }
            });
        }
        private void Instance_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            // A full load rebuilds the list from the data center and ignores the event's payload.
            GetTraderInfo();
        }
        private void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj.Item2)
                {
                    TraderInfo temp = TraderInfos.FirstOrDefault(o => (o.Order_no == item.Order_no && o.Strike_ID == item.Strike_ID && o.Execution_date == item.Execution_date && o.Strike_No == item.Strike_No && o.Direction == item.Direction && o.Product_No == item.Product_No));
                    if (temp == null)
                    {
                        AddNewTraderInfo(item);
                    }
                    else
                    {
                        // A batch update copies the new Record_valid_flag onto the existing row
                        // before deciding whether to remove it; the single-record path does not.
                        temp.Record_valid_flag = item.Record_valid_flag;
                        if (temp.Record_valid_flag == 2 && !IsValidFlag)
                        {
                            TraderInfos.Remove(temp);
                        }
                    }
                }
            });
        }
        private void AddNewTraderInfo(TraderInfoModel obj)
        {
            // Checks run in order: a command must be selected, the record must belong to it,
            // flag-2 records need IsValidFlag, and the operator must match.
            if (IsNull)
            {
                return;
            }
            if (obj.Command_id != selectCommandID)
            {
                return;
            }
            if (!IsValidFlag && obj.Record_valid_flag == 2)
            {
                return;
            }
            if (!FiliterInfos(obj))
            {
                return;
            }
            TraderInfo t = new TraderInfo(obj);
            this.Dispatcher.Invoke(() =>
            {
                // Inserted at index 0, so a newly arriving record appears at the top, while a
                // rebuild keeps the data center's order.
                TraderInfos.Insert(0, t);
            });
        }

        private bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Only records whose Operator_no equals the logged-in operator's operator_no pass; a
            // null record is rejected.
            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }
            return true;
        }

        public override void UnInit()
        {
            // Detaches every subscription made in the constructor and in Init, then saves the flag
            // once more before the base teardown.
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(this.ForceToSave);
            this.EventAggregator.GetEvent<PubSubEvent<SelectExternalCommandEventArg>>().Unsubscribe(this.DoSelectCommand);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= Instance_OnTraderInfosLoad;
            // Passing null is enough because ForceToSave never reads its argument.
            ForceToSave(null);
            base.UnInit();
        }


    }
}
