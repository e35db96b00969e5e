/*
 * Shows the trade executions recorded for the external instructions chosen elsewhere, and sends a
 * back-trace (回溯) request for a chosen execution. A SelectExternalCommandEventArg event supplies
 * the instruction IDs. GetTraderInfo then rebuilds TraderInfos from the in-stock trading data
 * center, keeping records of the logged-in operator or a system operator and, unless IsValidFlag
 * is set, dropping records flagged NoValid. Live data-center events then add matching records at
 * the top or remove records that become invalid. IsValidFlag is read from a server setup template
 * at construction and saved back on the stop-work event and in UnInit.
 */
using LDsdkDefineEx;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Utility;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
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
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Input;

namespace WELVAVEX.Client.ExternalCommand
{
    /// <summary>
    /// 交易回报视图逻辑类
    /// </summary>
    public class ExternalCommandExecutionViewModel : LDWindowViewModel
    {
        private ObservableCollection<TraderInfo> traderInfos;
        private TraderInfo traderInfo;
        private int selectOperatorID = -1;
        /// <summary>
        /// Instruction IDs whose executions are shown; each selection event replaces the whole
        /// list.
        /// </summary>
        private List<UInt64> selectCommandIDs = new List<ulong>();
        /// <summary>
        /// Setup template that persists IsValidFlag as IsShowBacktracking; the constructor replaces
        /// this instance with the one loaded from the server.
        /// </summary>
        private SetupTemplateModel st = new SetupTemplateModel();
        private ConfigType configtype = ConfigType.ExternalCommandExecutionView;
        /// <summary>
        /// When true, records flagged NoValid are shown as well as valid ones.
        /// </summary>
        private bool isValidFlag;
        private RadGridView gridView;

        /// <summary>
        /// Rows chosen in the grid, rebuilt by SelectCommand; DoBackCommand checks only that it is
        /// not empty and takes the record itself from TraderInfo.
        /// </summary>
        private ObservableCollection<TraderInfo> _selectTraderInfos = new ObservableCollection<TraderInfo>();
        public ExternalCommandExecutionViewModel()
        {
            // The template must load before IntSetConfig reads it. Setting IsValidFlag there runs
            // GetTraderInfo while IsNull is still false and the ID list is empty, so TraderInfos
            // becomes an empty collection before Init replaces it.
            st = SetupTemplateHelper.LoadFromServer(configtype);
            IntSetConfig();
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Subscribe(ForceToSave);
            Init();
        }

        private void IntSetConfig()
        {
            if (st != null)
            {
                this.IsValidFlag = st.IsShowBacktracking;
            }
        }
        /// <summary>
        /// Copies the current flag into the template and saves it. The argument is not read, which
        /// lets UnInit call this with null.
        /// </summary>
        void ForceToSave(StopWorkEventArg obj)
        {
            st.IsShowBacktracking = this.IsValidFlag;
            SetupTemplateHelper.SaveListCheckBoxToServer(st, configtype);
        }

        /// <summary>
        /// 交易记录信息
        /// </summary>
        public ObservableCollection<TraderInfo> TraderInfos
        {
            get
            {
                return traderInfos;
            }
            set
            {
                SetProperty(ref traderInfos, value);
            }
        }
        /// <summary>
        /// 绑定列表中选中项
        /// </summary>
        public TraderInfo TraderInfo
        {
            get
            {
                return traderInfo;
            }
            set
            {
                SetProperty(ref traderInfo, value);
            }
        }
        public ObservableCollection<TraderInfo> SelectTraderInfos
        {
            get
            {
                return _selectTraderInfos;
            }
            set
            {
                SetProperty(ref _selectTraderInfos, value);
            }
        }
        public bool IsValidFlag
        {
            get
            {
                return isValidFlag;
            }
            set
            {
                // The setter reruns GetTraderInfo on every assignment, changed or not, so hidden
                // invalid records appear or disappear at once.
                SetProperty(ref isValidFlag, value);
                GetTraderInfo();
            }
        }
        /// <summary>
        /// True while no instruction is selected. It starts true in Init and blocks GetTraderInfo,
        /// AddNewTraderInfo and the back-trace.
        /// </summary>
        bool IsNull;

        /// <summary>
        /// 控制表格外观的自定义类
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            this.gridView = grid;
            // Uses the same key that DoCustomColumn passes to the column dialog, so both work on
            // the same grid field setup.
            GridFieldManager.InitGridField("ExternalCommandExecutionView", gridView);
        }
        ICommand customColumnsCommand;
        /// <summary>
        /// 列自定义命令绑定，视图需要实现ICustomColumns接口
        /// </summary>
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        void DoCustomColumn()
        {
            var vm = new GridParamDlgViewModel("ExternalCommandExecutionView", gridView);
            ShowDialog<GridParamDlgView>(vm);
        }

        ICommand _exportDataCommand;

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
            GridViewExportHelper helper = new GridViewExportHelper();
            // Exports the grid stored by SetRadGridView, so that grid must be set before this
            // command runs.
            helper.Export(gridView, this);
        }

        /// <summary>
        /// 交易数据初始化
        /// </summary>

        public void Init()
        {
            // Starts with nothing selected, so no records show until a selection event arrives.
            // UnInit undoes each subscription made here.
            IsNull = true;
            TraderInfos = new ObservableCollection<TraderInfo>();
            TraderInfo = new TraderInfo();
            this.EventAggregator.GetEvent<PubSubEvent<SelectExternalCommandEventArg>>().Subscribe(DoSelectCommand);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += Instance_OnTraderInfosLoad;
        }
        ICommand backCommand;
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

        ICommand refreshCommand;
        /// <summary>
        /// 刷新: the screen's refresh button rebuilds the list for the selected instructions.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(GetTraderInfo);
                }
                return refreshCommand;
            }
        }

        ICommand selectCommand;
        /// <summary>
        /// The grid's row selection (its Selected trigger): the grid's chosen rows become
        /// SelectTraderInfos, which 回溯 needs.
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                if (selectCommand == null)
                {
                    // Copies the grid's selected TraderInfo rows into a new collection; items of
                    // other types are skipped.
                    selectCommand = new DelegateCommand<object>(obj => SelectTraderInfos = new ObservableCollection<TraderInfo>(gridView.SelectedItems.OfType<TraderInfo>()));
                }
                return selectCommand;
            }
        }

        private void DoBackCommand()
        {
            // A back-trace needs a grid selection, a current instruction selection and a bound
            // record.
            if (SelectTraderInfos.Count <= 0 || IsNull || TraderInfo == null)
            {
                Alert("请选择一条成交记录");
                return;
            }
            #region 成交回溯市场判断
            // Records from these exchange numbers are refused before any request is built.
            if (TraderInfo.Exchange_no == 22 ||
                TraderInfo.Exchange_no == 23 ||
                TraderInfo.Exchange_no == 21 ||
                TraderInfo.Exchange_no == 26 ||
                TraderInfo.Exchange_no == 27)
            {
                Alert("该市场暂不支持成交回溯");
                return;
            }
            #endregion
            Operator opt = OperatorManager.Instance.GetOperatorInfo();
            // The request is built from the logged-in operator's common data, with the menu number
            // looked up from its function code.
            ReqFunctdsecuL_5_53DTO dto = new ReqFunctdsecuL_5_53DTO(opt.CommonDTO);
            dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.func_code);
            dto.comm_id = TraderInfo.Command_id;
            dto.strike_id = TraderInfo.Strike_ID;
            // IntTag carries the instruction ID so the callback, which receives only the request,
            // can query that instruction again.
            dto.IntTag = (int)dto.comm_id;
            string msg = "";
            opt.TradeLogic.AsyncSend(dto, out msg, Req_OnReceviedCallBack, 5000);
        }

        private void Req_OnReceviedCallBack(ReqBaseDTO obj, LDFastMessageAdapter rec)
        {
            // Detaches this handler from the request's callback event, so later callbacks on the
            // same request do not reach it.
            obj.OnReceviedCallBack -= Req_OnReceviedCallBack;
            if (obj.IsSuccess)
            {
                // On success, the instruction and its executions are queried again by the ID
                // carried in IntTag.
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockExternalCommandInfo((UInt64)obj.IntTag);
                TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryExternalExecution((UInt64)obj.IntTag);

                // Alerts go through the dispatcher so the message is shown on the UI thread.
                this.Dispatcher.Invoke(() =>
                {

                    Alert("回溯成功");
                });
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    Alert(obj.ErrorInfo);
                });
            }
        }

        private void DoSelectCommand(SelectExternalCommandEventArg obj)
        {
            // An empty selection clears the grid and sets TraderInfo to null, so DoBackCommand
            // asks for a fill until a new row is bound.
            if (obj.IsNull)
            {
                TraderInfos = new ObservableCollection<TraderInfo>();
                TraderInfo = null;
                IsNull = true;
                return;
            }

            // A non-empty selection stores the IDs and rebuilds the list at once.
            IsNull = false;
            selectOperatorID = obj.OperatorID;
            selectCommandIDs = obj.CommandIdList;

            GetTraderInfo();
        }
        private void GetTraderInfo()
        {

            // With nothing selected, the current list is left untouched.
            if (IsNull || selectCommandIDs == null)
                return;
            var infos = new List<TraderInfoModel>();
            foreach (var item in selectCommandIDs)
            {
                infos.AddRange(TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfoByCommandID(item));
            }
            List<TraderInfo> _orderInfos = new List<TraderInfo>();
            foreach (var item in infos)
            {
                // With IsValidFlag false, a NoValid record is skipped; with it true, the same
                // record is kept if it passes the operator filter.
                if (IsValidFlag || item.Record_valid_flag != (int)Commom.Utility.LDValidFlag.NoValid)
                {
                    if (FiliterInfos(item))
                        _orderInfos.Add(new TraderInfo(item));
                }
            }
            // The finished list replaces TraderInfos in a single assignment on the dispatcher
            // thread, instead of changing the bound collection item by item.
            this.Dispatcher.Invoke(() =>
            {
                TraderInfos = new ObservableCollection<TraderInfo>(_orderInfos);
            });
        }
        #region 交易数据接收事件
        /// <summary>
        /// An existing row is matched on order number, strike ID, date, strike number, direction
        /// and product. An unmatched record goes through AddNewTraderInfo's filters. A matched
        /// record only causes removal, and only when it is NoValid while invalid records are
        /// hidden.
        /// </summary>
        void Instance_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            myDispatachInvoke(() =>
            {
                var info = TraderInfos.FirstOrDefault(o => o.Order_no == obj.Order_no
                    && o.Strike_ID == obj.Strike_ID
                    && o.Execution_date == obj.Execution_date
                    && o.Strike_No == obj.Strike_No
                    && o.Direction == obj.Direction
                    && o.Product_No == obj.Product_No);

                if (info == null)
                {
                    AddNewTraderInfo(obj);
                }
                else
                {
                    if (obj.Record_valid_flag == (int)Commom.Utility.LDValidFlag.NoValid && !IsValidFlag)
                    {
                        TraderInfos.Remove(info);
                    }
                }
            });

        }

        /// <summary>
        /// Any load rebuilds the whole list from the data center; the tuple's contents are not
        /// used.
        /// </summary>
        void Instance_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            GetTraderInfo();
        }

        /// <summary>
        /// Works like the single-record handler, but first copies each record's validity flag onto
        /// its matching row. With IsValidFlag true, such a row stays and shows its new flag.
        /// </summary>
        void Instance_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj.Item2)
                {
                    var selectInfo = TraderInfos.FirstOrDefault(o => o.Order_no == item.Order_no
                        && o.Strike_ID == item.Strike_ID
                        && o.Execution_date == item.Execution_date
                        && o.Strike_No == item.Strike_No
                        && o.Direction == item.Direction
                        && o.Product_No == item.Product_No);

                    if (selectInfo == null)
                    {
                        AddNewTraderInfo(item);
                    }
                    else
                    {
                        selectInfo.Record_valid_flag = item.Record_valid_flag;
                        if (selectInfo.Record_valid_flag == (int)Commom.Utility.LDValidFlag.NoValid && !IsValidFlag)
                        {
                            TraderInfos.Remove(selectInfo);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// A record is added only if an instruction is selected, its ID is among the selected IDs,
        /// it is valid or invalid records are shown, and it passes the operator filter.
        /// </summary>
        void AddNewTraderInfo(TraderInfoModel obj)
        {
            if (IsNull)
            {
                return;
            }
            if (!selectCommandIDs.Contains(obj.Command_id))
            {
                return;
            }
            if (!IsValidFlag && obj.Record_valid_flag == (int)Commom.Utility.LDValidFlag.NoValid)
            {
                return;
            }
            if (!FiliterInfos(obj))
            {
                return;
            }
            var traderInfo = new TraderInfo(obj);
            this.Dispatcher.Invoke(() =>
            {
                // Inserting at index 0 keeps the newest execution at the top of the list.
                TraderInfos.Insert(0, traderInfo);
                Commom.LogHelper.Logger.Debug("成交显示" + TraderInfos.Count() + ":" + traderInfo.Strike_ID);
            });
        }
        #endregion


        /// <summary>
        /// Rejects null, and keeps a record whose operator is either the logged-in operator or a
        /// system operator number.
        /// </summary>
        bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null) return false;
            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no
                && !SystemOperateNo.isSystemOpNo(obj.Operator_no))//如果登录操作员不等于返回成交信息的操作员
                return false;//返回
            return true;
        }
        /// <summary>
        /// Removes every subscription made by the constructor and Init, then saves the flag before
        /// the base cleanup.
        /// </summary>
        public override void UnInit()
        {
            this.EventAggregator.GetEvent<PubSubEvent<StopWorkEventArg>>().Unsubscribe(ForceToSave);
            this.EventAggregator.GetEvent<PubSubEvent<SelectExternalCommandEventArg>>().Unsubscribe(DoSelectCommand);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= Instance_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= Instance_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= Instance_OnTraderInfosLoad;
            ForceToSave(null);
            base.UnInit();
        }
    }
}
