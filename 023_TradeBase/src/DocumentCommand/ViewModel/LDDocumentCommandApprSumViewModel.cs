/*
 * Builds a per-batch summary grid of document commands awaiting approval and sends approve or
 * refuse requests for the selected batches. GetInfo rebuilds everything on the work dispatcher: it
 * filters the document-command records, groups them by DocBatchNo into summary rows, then swaps
 * both collections on the UI thread. OnDataChanged patches only the batches that changed, and
 * UpdateCommandData recomputes ratios when command fills change; both handlers are attached in
 * Subscribe and detached in UnSubscribe. SendConfirmCommand opens an approval dialog, and the
 * dialog calls back into OnSendCommand, which sends one trade-channel request per command and
 * forwards each response to the dialog while it is open.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TradeBase.DocumentCommand.EventArg;
using TradeBase.DocumentCommand.Model;
using TradeBase.Dialogs;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.DocumentCommand.ViewModel
{
    /// <summary>
    /// InfoList holds the filtered detail rows. SumDocCommandInfos holds one row per document
    /// batch, built from the InfoList rows that share its DocBatchNo.
    /// </summary>
    public class LDDocumentCommandApprSumViewModel : BaseCommandViewModel<DocumentCommandModel, DocumentCommandData>
    {
        #region 变量
        /// <summary>
        /// Token from Subscribe, kept so UnSubscribe can detach the CommandData handler.
        /// </summary>
        private SubscriptionToken _commandSubsriToken = null;
        /// <summary>
        /// Set only while SendConfirmCommand has its dialog open; OnSendCommand's response
        /// callbacks test it for null before forwarding.
        /// </summary>
        private DlgDocCommandApprViewModel  hintApprVm;//批量审批修改弹窗
        private ObservableCollection<DocumentCommandModel> sumDocCommandInfos = new ObservableCollection<DocumentCommandModel>();
        /// <summary>
        /// When true, fully refused batches stay in the summary even when ShowCommand is true.
        /// </summary>
        private bool _isApproved;
        /// <summary>
        /// True only for the compliance-approval-summary client type; together with IsApproved it
        /// decides whether status "3" batches are hidden.
        /// </summary>
        private bool showCommand;
        private bool _commandIdEnable = true;
        #endregion

        #region 属性
        public ObservableCollection<DocumentCommandModel> SumDocCommandInfos
        {
            get
            {
                return sumDocCommandInfos;
            }

            set
            {
                SetProperty(ref sumDocCommandInfos, value);
            }
        }
        /// <summary>
        /// Every set writes the value to the DocCommandApprSum config and saves it, so the choice
        /// survives a restart.
        /// </summary>
        public bool IsApproved
        {
            get
            {
                return _isApproved;
            }

            set
            {
                SetProperty(ref _isApproved, value);
                // 保存配置
                ConfigCenter.Instance.SetConfigBool(ConfigType.DocCommandApprSum, "IsApproved", this.IsApproved);
                ConfigCenter.Instance.SaveConfig(ConfigType.DocCommandApprSum);
            }
        }
        /// <summary>
        /// Fixed once in the constructor from the client type; GetInfo and OnDataChanged read it to
        /// decide row visibility.
        /// </summary>
        public bool ShowCommand
        {
            get
            {
                return showCommand;
            }

            set
            {
                SetProperty(ref showCommand, value);
            }
        }
        /// <summary>
        /// Tracks whether any row is selected; the constructor keeps it in step with
        /// SelectedInfoList.
        /// </summary>
        public bool CommandIdEnable
        {
            get
            {
                return _commandIdEnable;
            }

            set
            {
                SetProperty(ref _commandIdEnable, value);
            }
        }
        #endregion

        /// <summary>
        /// ShowCommand must be set before GetInfo or OnDataChanged first run, because both read it
        /// to decide which summary rows to keep.
        /// </summary>
        public LDDocumentCommandApprSumViewModel(BaseGridViewModelInitParam param) : base(param)
        {
            this.CommandIdEnable = true; //初始化时设置为true
            // Re-evaluated on every add, remove or reset of the selection, so an empty selection
            // sets it to false.
            this.SelectedInfoList.CollectionChanged +=(a,b) =>
            { 
                this.CommandIdEnable = this.SelectedInfoList.Any();
            };
            if(this._clientType==ClientType.CT_DocSecuDealing_ComplianceApprSum)
            { 
                  ShowCommand =true; 
            }
            else{
                ShowCommand =false; 
            }
            // Loading goes through the property setter, so the value read (false if absent) is
            // written back and saved straight away.
            IsApproved = ConfigCenter.Instance.GetConfigBool(ConfigType.DocCommandApprSum, "IsApproved", false);
        }

        #region 选择指令
        private ICommand selectionChangedCommand;
        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                {
                    selectionChangedCommand = new DelegateCommand(OnSelectionChanged);
                }

                return selectionChangedCommand;
            }
        }
        /// <summary>
        /// Publishes the client type and the DocBatchNo of every selected row, so other views can
        /// follow the batches picked in this grid.
        /// </summary>
        private void OnSelectionChanged()
        {
            // 发布事件
            SelectDocCommandEventArgs eventArgs = new SelectDocCommandEventArgs();
            eventArgs.ClientType = this._clientType;
            foreach (var commandInfo in this.SelectedInfoList)
            {
                // With nothing selected, the event is still published with an empty batch list.
                eventArgs.CommandBatchList.Add(commandInfo.DocBatchNo);
            }
            this.EventAggregator.GetEvent<PubSubEvent<SelectDocCommandEventArgs>>().Publish(eventArgs);
        }
        #endregion
        #region 审批指令或者不通过指令

        private ICommand apprCommand;
        private ICommand refuseCommand;
        public ICommand ApprCommand
        {
            get
            {
                if (apprCommand == null)
                {
                    apprCommand = new DelegateCommand(DoApproveDocCommand);
                }
                return apprCommand;
            }
        }
        public ICommand RefuseCommand
        {
            get
            {
                if (refuseCommand == null)
                {
                    refuseCommand = new DelegateCommand(DoRefuseDocCommand);
                }
                return refuseCommand;
            }
        }

        public void DoApproveDocCommand()
        {
            SendConfirmCommand(true);
        }

        public void DoRefuseDocCommand()
        {
            SendConfirmCommand(false);
        }


        /// <summary>
        /// apprs is true for approve and false for refuse. It is passed through the dialog and back
        /// to OnSendCommand, which maps it to status "2" or "3".
        /// </summary>
        public void SendConfirmCommand(bool apprs)
        {
            //指令确认
            List<DocumentCommandModel> distinctInfos = new List<DocumentCommandModel>();
            //取当前选中批次中由本操作员审批且待审批的指令
            foreach (var info in this.SelectedInfoList)
            {
                // Reads the whole document-command store, not InfoList, and keeps only records of
                // the selected batch whose approver is the current operator and whose ApprStatus
                // is "1". Records already approved or refused in a batch are skipped.
                var datalist = DC.DocumentCommandDC.Ins.AllData().Where(p => p.DocumentCommBatchNo == info.DocBatchNo&&p.CommApprOper== WELVAVEX.Client.DataCenter.OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no
                && p.ApprStatus=="1").ToList();
                foreach (var data in datalist)
                {
                    var model = new DocumentCommandModel(data);
                    distinctInfos.Add(model);
                }
            }
            // Stops before any dialog is created when no selected batch holds a pending record for
            // this operator.
            if (distinctInfos.Count() == 0)
            {
                this.Alert("没有可以审批的指令！请检查审批状态"); return;
            }

            // A new dialog model is made on each call, and OnSendCommand is attached before the
            // dialog shows so the dialog can trigger the sends.
            hintApprVm = new DlgDocCommandApprViewModel();
            hintApprVm.OnSendCommandInfo += OnSendCommand;
            // The two zeros and the apprs flag are passed as they stand to the dialog's
            // ShowCommandInfoRsps.
            hintApprVm.ShowCommandInfoRsps(distinctInfos,0,0,apprs);
            ShowDialog<DlgDocCommandApprView>(hintApprVm);

            //取消事件订阅
            hintApprVm.OnSendCommandInfo -= OnSendCommand;
            // After ShowDialog returns, the handler is detached and the field cleared; any
            // response arriving later finds hintApprVm null and is only logged if it failed.
            hintApprVm = null;
        }

        //逐条发送指令审批请求
        void OnSendCommand(List<DocumentCommandModel> Infos,bool apprs)
        {            
                // Sends one request per command; a failure on one item is logged and the loop goes
                // on to the next.
                foreach (var newInfo in Infos) 
                { 
                    RequesttdsecuL_3_86 req = new RequesttdsecuL_3_86(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                    
                    // Date and time are sent as integers built from local clock digits; for
                    // example 09:30:05 becomes "093005", which int.Parse turns into 93005.
                    req.comm_appr_date =int.Parse(System.DateTime.Now.ToString("yyyyMMdd"));
                    // Approval sends status "2" and refusal sends "3", the same codes the summary
                    // reads back as ApprStatus.
                    req.comm_appr_status = apprs?"2":"3";
                    req.comm_appr_time =int.Parse(System.DateTime.Now.ToString("HHmmss"));
                    req.comm_batch_no = newInfo.CommBatchNo;
                    req.comm_id =newInfo.CommandId ;
                    req.comm_status =newInfo.CommandStatus;
                    req.document_comm_batch_no = newInfo.DocBatchNo;
                    req.document_comm_id =newInfo.DocCommandId;
                    req.order_batch_no = newInfo.OrderBatchNo;
                    req.order_id =newInfo.OrderId;
                    req.remark_info =newInfo.RemarkInfo;
                    req.risk_rule_action =newInfo.RiskRuleAction;
                    req.rsp_info =newInfo.RspInfo;
                    req.strategy_batch_no =newInfo.StrategyBatchNo;
                    req.strategy_id =newInfo.StrategyId;
                    // Every other request field is copied unchanged from the model, so the record
                    // is identified by its batch and command numbers. The callback runs when the
                    // response arrives, and 10000 is passed as the last argument to AsyncExecute.
                    ExecuteResult executeResult = CommServiceHelper.Ins[Channel.TradeChannel]
                       .AsyncExecute(req, (BaseResponse result) =>
                       {
                           if (!result.IsSuccess)
                           {
                               LogHelper.Logger.Error("文件单指令更新指令失败" + result.ErrorCode + result.ErrorInfo);
                           }
                           //返回确认到对应的批量审批修改弹框里
                           if (hintApprVm != null)
                           {
                               hintApprVm.Instance_OnReceviedCommandCallBack(result as BaseResponse,req);
                           }
                       }, 10000);
                    // Covers failures in handing the request to the channel; failures reported in
                    // a response are logged inside the callback instead.
                    if (!executeResult.IsSuccess)
                    {
                        LogHelper.Logger.Error("文件单指令更新指令失败" + executeResult.ErrorCode + executeResult.ErrorInfo);
                    }
                }
                
        }

        #endregion
        //计算一下指令的达成占比
        private void CalculatBatchRatio(DocumentCommandModel model)
        {
            //计算汇总的操作占比,按指令批次号计算
            //证券成交金额/（买金额+卖金额）
            double totalAmt = 0;
            // totalAmt adds each command's filled share of its amount. dealAmt adds order
            // quantities, compared later with the batch quantity.
            double dealAmt = 0;
            // Matches command records on the summary row's CommBatchNo, not its DocBatchNo.
            foreach (var item in DC.CommandDC.Secu.FindAll(o => o.BatchNo == model.CommBatchNo))
            {
                totalAmt += (item.ExecutionQty / item.CommandQty * item.CommandAmt);
                dealAmt += item.OrderQty;
            }

            // For example, one fully executed command with CommandAmt 10000 in a batch whose
            // BuyAmt + SellAmt is 40000 gives StrikeRatioAmt 0.25. BuyAmt and SellAmt must already
            // be set on the model, so callers run this last.
            model.StrikeRatioAmt = totalAmt / (model.BuyAmt + model.SellAmt);
            // Qty here is the batch total set by the caller, summed over the detail rows.
            model.DealRatio = dealAmt / model.Qty;
        }

      
        /// <summary>
        /// Runs on the work dispatcher so the read and grouping stay off the UI thread. Only the
        /// clear and the final swap go through Dispatcher.Invoke.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID,
                () =>
                {
                    // Clears the detail grid first, so the view is empty while the rebuild runs.
                    Dispatcher.Invoke(() => { InfoList.Clear(); }, "GetInfo");

                    IList<DocumentCommandData> datas = DC.DocumentCommandDC.Ins.AllData();
                    List<DocumentCommandModel> tempCommandInfos = new List<DocumentCommandModel>();
                    foreach (var data in datas)
                    {
                        if (this.Filter(data))
                        {
                            tempCommandInfos.Add(new DocumentCommandModel(data));
                        }
                    }

                    List<DocumentCommandModel> tempCommandSumInfos = new List<DocumentCommandModel>();
                    // Each distinct DocBatchNo among the filtered rows yields at most one summary
                    // row. CommBatchNo is taken from the first row in the batch.
                    foreach (int batchNo in tempCommandInfos.Select(p => p.DocBatchNo).Distinct())
                    {
                        IEnumerable<DocumentCommandModel> temp = tempCommandInfos.Where(p => p.DocBatchNo == batchNo);
                        DocumentCommandModel order = new DocumentCommandModel();
                        order.DocBatchNo = batchNo;
                        order.CommBatchNo = temp.First().CommBatchNo;
                        // Text columns show "/" when rows in the batch disagree, and numeric
                        // columns below use 0. For example, two stocks in one batch give StockCode
                        // "/", and mixed buy and sell rows give Dir 0.
                        order.ProductName = temp.Select(p => p.ProductName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().ProductName;
                        order.AssetAccoName = temp.Select(p => p.AssetAccoName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().AssetAccoName;
                        order.ExchGroupName = temp.Select(p => p.ExchGroupName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().ExchGroupName;
                        order.StockCode = temp.Select(p => p.StockCode).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().StockCode;
                        order.StockName = temp.Select(p => p.StockName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().StockName;
                        order.ExchNo = temp.Select(p => p.ExchNo).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().ExchNo;
                        order.Dir = temp.Select(p => p.Dir).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().Dir;
                        order.Qty = temp.Sum(p => p.Qty);
                        order.CommandDate = temp.Select(p => p.CommandDate).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommandDate;
                        // Status roll-up: if statuses are mixed and any is "1", the result is "2";
                        // if mixed with no "1", it is "3"; if all are "1", it is "1"; if all share
                        // another value, it is "3". For example, {"1","2"} gives "2" and {"2"}
                        // gives "3".
                        if (temp.Select(p => p.ApprStatus).Distinct().Count() > 1)
                        {
                            if (temp.Select(p => p.ApprStatus).Distinct().Contains("1"))
                            {
                                order.ApprStatus = "2";
                            }
                            else
                            {
                                order.ApprStatus = "3";
                            }
                        }
                        else if (temp.FirstOrDefault().ApprStatus == "1")
                        {
                            order.ApprStatus = "1";
                        }
                        else
                        {
                            order.ApprStatus = "3";
                        }
                       
                        // A batch whose rolled-up status is "3" is dropped only when ShowCommand
                        // is true and IsApproved is false. In every other case the row is
                        // completed and kept.
                        if (IsApproved 
                            || !ShowCommand
                            || order.ApprStatus != "3")
                        {
                            order.CommandOperator = temp.Select(p => p.CommandOperator).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommandOperator;
                            order.CommApprOper = temp.Select(p => p.CommApprOper).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommApprOper;
                            order.CommandExcutor = temp.Select(p => p.CommandExcutor).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommandExcutor;

                            // NAV is summed once per distinct product, and available capital once
                            // per distinct product, asset account and exchange-group triple. Two
                            // rows on the same account therefore count its capital once.
                            var account = temp.Select(p => new { p.ProductNo, p.AssetAccountNo, p.ExchGroupNo }).Distinct();
                            var pro = temp.Select(p => new { p.ProductNo }).Distinct();

                            // Products or accounts not found in the account store add nothing to
                            // the totals.
                            var nav = 0.0;
                            foreach (var info in pro)
                            {
                                var pd = DC.AccountDC.Ins.FindProduct(info.ProductNo);
                                if (pd != null)
                                {
                                    nav += pd.Nav.nav_asset;
                                }
                            }
                            var available = 0.0;
                            foreach (var info in account)
                            {
                                var acc = DC.AccountDC.Ins.FindAccount(info.ProductNo, info.AssetAccountNo, info.ExchGroupNo);
                                if (acc != null)
                                {
                                    available += acc.Capital.AvailableCommand;
                                }
                            }
                            order.Nav = nav;
                            order.AvailableAmt = available;

                            // Buy and sell amounts are quantity times limit price, split by Dir 1
                            // and Dir 2. For example, buys of 100 @ 10 and 200 @ 5 give BuyAmt
                            // 2000. Rows with other Dir values count in neither.
                            order.BuyAmt = temp.Where(p => p.Dir == 1).Sum(o => o.Qty * o.ActulLimitPrice);
                            order.SellAmt = temp.Where(p => p.Dir == 2).Sum(o => o.Qty * o.ActulLimitPrice);

                            CalculatBatchRatio(order);
                            tempCommandSumInfos.Add(order);
                        }
                    }

                    Dispatcher.Invoke(() =>
                    {
                        // Both collections are replaced, not edited, newest batch number first.
                        // Views bound to the old instances depend on the property-change
                        // notifications raised here.
                        SumDocCommandInfos = new ObservableCollection<DocumentCommandModel>(tempCommandSumInfos.OrderByDescending(p => p.DocBatchNo));
                        InfoList = new ObservableCollectionEx<DocumentCommandModel>(tempCommandInfos.OrderByDescending(p => p.DocBatchNo));
                
                    }, "GetInfo");
                }
            );
        }

        /// <summary>
        /// Updates only the batches named in dataList and reads their rows from the current
        /// InfoList. A batch with no rows in InfoList leaves its summary row untouched.
        /// </summary>
        protected override void OnDataChanged(List<DocumentCommandData> dataList)
        {
            var batchList = dataList.Select(p => p.DocumentCommBatchNo).Distinct();
            List<DocumentCommandModel> tempCommandSumInfos = new List<DocumentCommandModel>();
            List<DocumentCommandModel> removeCommandSumInfos = new List<DocumentCommandModel>();
          
            foreach (int batchNo in batchList)
            {
                IEnumerable<DocumentCommandModel> temp = this.InfoList.Where(p => p.DocBatchNo == batchNo);
                // temp is a deferred query over InfoList, so each later Select or Sum re-reads the
                // collection.
                if (temp != null && temp.Count() != 0)
                {
                    DocumentCommandModel existOrder = this.SumDocCommandInfos.FirstOrDefault(p => p.DocBatchNo == batchNo);
                    // A batch with no summary row yet, including one removed earlier as hidden, is
                    // rebuilt by the same rules as GetInfo and added only if it passes the same
                    // visibility test.
                    if (existOrder == null)
                    {
                        DocumentCommandModel order = new DocumentCommandModel();

                        order.DocBatchNo = batchNo;
                        order.CommBatchNo = temp.First().CommBatchNo;
                        order.ProductName = temp.Select(p => p.ProductName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().ProductName;
                        order.AssetAccoName = temp.Select(p => p.AssetAccoName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().AssetAccoName;
                        order.ExchGroupName = temp.Select(p => p.ExchGroupName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().ExchGroupName;
                        order.StockCode = temp.Select(p => p.StockCode).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().StockCode;
                        order.StockName = temp.Select(p => p.StockName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().StockName;
                        order.ExchNo = temp.Select(p => p.ExchNo).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().ExchNo;
                        order.Dir = temp.Select(p => p.Dir).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().Dir;
                        order.Qty = temp.Sum(p => p.Qty);
                        order.CommandDate = temp.Select(p => p.CommandDate).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommandDate;

                        if (temp.Select(p => p.ApprStatus).Distinct().Count() > 1)
                        {
                            if (temp.Select(p => p.ApprStatus).Distinct().Contains("1"))
                            {
                                order.ApprStatus = "2";
                            }
                            else
                            {
                                order.ApprStatus = "3";
                            }
                        }
                        else if (temp.FirstOrDefault().ApprStatus == "1")
                        {
                            order.ApprStatus = "1";
                        }
                        else
                        {
                            order.ApprStatus = "3";
                        }
                      

                        if (IsApproved ||
                            !ShowCommand ||
                            order.ApprStatus != "3")
                        {
                            order.CommandOperator = temp.Select(p => p.CommandOperator).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommandOperator;
                            order.CommApprOper = temp.Select(p => p.CommApprOper).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommApprOper;
                            order.CommandExcutor = temp.Select(p => p.CommandExcutor).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommandExcutor;

                            var account = temp.Select(p => new { p.ProductNo, p.AssetAccountNo, p.ExchGroupNo }).Distinct();
                            var pro = temp.Select(p => new { p.ProductNo }).Distinct();

                            var nav = 0.0;
                            foreach (var info in pro)
                            {
                                var pd = DC.AccountDC.Ins.FindProduct(info.ProductNo);
                                if (pd != null)
                                {
                                    nav += pd.Nav.nav_asset;
                                }
                            }
                            var available = 0.0;
                            foreach (var info in account)
                            {
                                var acc = DC.AccountDC.Ins.FindAccount(info.ProductNo, info.AssetAccountNo, info.ExchGroupNo);
                                if (acc != null)
                                {
                                    available += acc.Capital.AvailableCommand;
                                }
                            }
                            order.Nav = nav;
                            order.AvailableAmt = available;

                            order.BuyAmt = temp.Where(p => p.Dir == 1).Sum(o => o.Qty * o.ActulLimitPrice);
                            order.SellAmt = temp.Where(p => p.Dir == 2).Sum(o => o.Qty * o.ActulLimitPrice);

                            CalculatBatchRatio(order);
                            tempCommandSumInfos.Add(order);
                        }
                    }
                    else
                    {
                        // An existing row is edited in place, with the same field and status
                        // roll-up rules as a new row.
                        existOrder.DocBatchNo = batchNo;
                        existOrder.CommBatchNo = temp.First().CommBatchNo;
                        existOrder.ProductName = temp.Select(p => p.ProductName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().ProductName;
                        existOrder.AssetAccoName = temp.Select(p => p.AssetAccoName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().AssetAccoName;
                        existOrder.ExchGroupName = temp.Select(p => p.ExchGroupName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().ExchGroupName;
                        existOrder.StockCode = temp.Select(p => p.StockCode).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().StockCode;
                        existOrder.StockName = temp.Select(p => p.StockName).Distinct().Count() > 1 ? "/" : temp.FirstOrDefault().StockName;
                        existOrder.ExchNo = temp.Select(p => p.ExchNo).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().ExchNo;
                        existOrder.Dir = temp.Select(p => p.Dir).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().Dir;
                        existOrder.Qty = temp.Sum(p => p.Qty);
                        existOrder.CommandDate = temp.Select(p => p.CommandDate).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommandDate;

                        if (temp.Select(p => p.ApprStatus).Distinct().Count() > 1)
                        {
                            if (temp.Select(p => p.ApprStatus).Distinct().Contains("1"))
                            {
                                existOrder.ApprStatus = "2";
                            }
                            else
                            {
                                existOrder.ApprStatus = "3";
                            }
                        }
                        else if (temp.FirstOrDefault().ApprStatus == "1")
                        {
                            existOrder.ApprStatus = "1";
                        }
                        else
                        {
                            existOrder.ApprStatus = "3";
                        }

                        // This is the opposite of the keep test used for new rows: a row whose
                        // batch is now fully refused is queued for removal while hidden rows are
                        // not shown. Its fields are still refreshed below.
                        if (!IsApproved 
                            &&ShowCommand
                            && existOrder.ApprStatus=="3")
                        {
                            removeCommandSumInfos.Add(existOrder);
                        }
                        // The remaining fields are recomputed even for rows queued for removal.
                        // This keeps the edit path the same whether or not the row stays.
                        existOrder.CommandOperator = temp.Select(p => p.CommandOperator).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommandOperator;
                        existOrder.CommApprOper = temp.Select(p => p.CommApprOper).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommApprOper;
                        existOrder.CommandExcutor = temp.Select(p => p.CommandExcutor).Distinct().Count() > 1 ? 0 : temp.FirstOrDefault().CommandExcutor;

                        var account = temp.Select(p => new { p.ProductNo, p.AssetAccountNo, p.ExchGroupNo }).Distinct();
                        var pro = temp.Select(p => new { p.ProductNo }).Distinct();

                        var nav = 0.0;
                        foreach (var info in pro)
                        {
                            var pd = DC.AccountDC.Ins.FindProduct(info.ProductNo);
                            if (pd != null)
                            {
                                nav += pd.Nav.nav_asset;
                            }
                        }
                        var available = 0.0;
                        foreach (var info in account)
                        {
                            var acc = DC.AccountDC.Ins.FindAccount(info.ProductNo, info.AssetAccountNo, info.ExchGroupNo);
                            if (acc != null)
                            {
                                available += acc.Capital.AvailableCommand;
                            }
                        }
                        existOrder.Nav = nav;
                        existOrder.AvailableAmt = available;

                        existOrder.BuyAmt = temp.Where(p => p.Dir == 1).Sum(o => o.Qty * o.ActulLimitPrice);
                        existOrder.SellAmt = temp.Where(p => p.Dir == 2).Sum(o => o.Qty * o.ActulLimitPrice);

                        CalculatBatchRatio(existOrder);
                    }

                }
            }
           
            Dispatcher.Invoke(() =>
            {
                foreach (var info in tempCommandSumInfos)
                {
                    // Each new row is inserted at index 0 in turn, so the last batch processed
                    // ends up at the top.
                    SumDocCommandInfos.Insert(0, info);
                }
                // Removal happens after insertion and on the UI thread, because the grid is bound
                // to this collection.
                foreach(var info in removeCommandSumInfos)
                {
                    SumDocCommandInfos.Remove(info);
                }
            }, "OnDataChanged");

            // 更新汇总
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Grid aggregates are recomputed on the work dispatcher after the summary changes
                // are queued.
                ViewModelBase.UpdateAggregates(_gridView, PluginID, this);                
            });
        }

        /// <summary>
        /// Decides which document-command records reach InfoList and the summary. Returning false
        /// drops a record.
        /// </summary>
        protected override bool Filter(DocumentCommandData data)
        {
            // A blank CommOperWay passes; a non-blank one must be in OperWayList.
            if (!string.IsNullOrWhiteSpace(data.CommOperWay))
            {
                if (!OperWayList.Contains(data.CommOperWay))
                {
                    return false;
                }
            }

          
            //合规审批汇总也加一个判断切换账户查询的筛选
            if (this._clientType == ClientType.CT_DocSecuDealing_ComplianceApprSumQry)
            {
                // In the query client type, the current operator must be both the command operator
                // and the executor. A record meeting only one of the two is dropped.
                if (data.CommOpor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no
                    || data.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    return false;
                }
            }
            else
            { 
                // All other client types keep only records the current operator is set to approve.
                if (data.CommApprOper  != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
                {
                    return false;
                }
                
            }

            return true;
        }

        /// <summary>
        /// 指令达成后，需要实时更新达成占比
        /// </summary>
        void UpdateCommandData(DataChangedEventArgs<CommandData> obj)
        {
            // Fires for any CommandData change, because Subscribe uses FilterNone, so empty
            // notifications are dropped early.
            if (obj.Datas == null || obj.Datas.Count <= 0)
            {
                return;
            }

            // Records with batch number 0 or less are ignored. The remaining batch numbers are
            // de-duplicated so each summary row is recomputed at most once per call.
            var datas = obj.Datas.Where(o => o.BatchNo > 0)?.Select(o => o.BatchNo)?.Distinct();
            if (datas == null || datas.Count()<=0)
            {
                return;
            }
            // Recomputes on the work dispatcher. The query over obj.Datas is deferred, so it runs
            // there rather than here.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID,
                () => {
                    foreach (var item in datas)
                    {
                        // Matches on CommBatchNo; only the first summary row with that command
                        // batch is refreshed.
                        var order = this.SumDocCommandInfos.FirstOrDefault(o => o.CommBatchNo == item);
                        if (order != null) {
                            CalculatBatchRatio(order);
                        }
                    }
                });
        }
        protected override void Subscribe()
        {
            base.Subscribe();
            // Stores the token so UnSubscribe can detach exactly this handler.
            _commandSubsriToken = DataChangedHelper.Subscribe<CommandData>(FilterData.FilterNone, UpdateCommandData);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            // Uses the token saved in Subscribe, so Subscribe must run before this.
            DataChangedHelper.Unsubscribe<CommandData>(_commandSubsriToken);
        }
        /// <summary>
        /// Reloads the document-command store before GetInfo reads it, so the rebuild sees fresh
        /// data.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            DC.DocumentCommandDC.Ins.Refresh();
            this.GetInfo();
        }
    }
}
