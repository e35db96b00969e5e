/*
 * Loads historical strategy records for the dates and batches picked in a strategy summary
 * selection, shows them as MotherOrderModel rows and counts them by status. A
 * StrategySumSelectionChangedEventArgs event stores the chosen batch numbers and start date, then
 * calls GetInfo. GetInfo runs a blocking query on the work dispatcher and keeps only the records
 * that Filter accepts. It then replaces InfoList on the UI dispatcher and recomputes the
 * per-status totals. Refresh and the supplement actions then act on the rows that are loaded or
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Mvvm;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.CommunicationCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.Utility;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.TradingInfo;
using System.Windows.Threading;

using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.Contract.NewResponse;
using Microsoft.Practices.Prism.PubSubEvents;
using DC = WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom.Command;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDManageHisStrategyInfoViewModel : BaseStrategyViewModel<MotherOrderModel, StrategyData>
    {
        /// <summary>
        /// Batch numbers from the last selection; while null, Filter does not restrict records by
        /// batch.
        /// </summary>
        protected List<int> _strategyBatchNos;
        /// <summary>
        /// Start of the query date range from the last selection; 0, the default before any
        /// selection, makes GetInfo clear the list instead of querying.
        /// </summary>
        protected int _minDate;

        /// <summary>
        /// Backing fields for the Total_ properties; each holds how many loaded records carry one
        /// strategy_status value.
        /// </summary>
        int total_1or2;
        int total_3;
        int total_4;
        int total_5;
        int total_6;
        int total_7;
        int total_8;
        int total_9;
        int total_a;
        int total_b;
        int total_c;

        /// <summary>
        /// Resets every total to zero, then counts the given list, or a snapshot of InfoList when
        /// list is null. Statuses with no case, including null, are counted nowhere. Example:
        /// statuses "2", "2", "a", "x" give Total_1or2 = 2, Total_a = 1 and all others 0.
        /// </summary>
        protected  void StatusSumNum(List<MotherOrderModel> list = null)
        {
            Total_1or2 = 0;
            Total_3 = 0;
            Total_4 = 0;
            Total_5 = 0;
            Total_6 = 0;
            Total_7 = 0;
            Total_8 = 0;
            Total_9 = 0;
            Total_a = 0;
            Total_b = 0;
            Total_c = 0;
            string status = null;
            // ToList takes a copy, so the loop does not enumerate the bound collection itself.
            foreach (var info in list ?? InfoList.ToList())
            {
                status = info.strategy_status;



                switch (status)
                {

                    // Only status "2" increments Total_1or2; no other value feeds it.
                    case "2":
                        Total_1or2++;
                        break;
                    case "3":
                        Total_3++;
                        break;
                    case "4":
                        Total_4++;
                        break;
                    case "5":
                        Total_5++;
                        break;
                    case "6":
                        Total_6++;
                        break;
                    case "7":
                        Total_7++;
                        break;
                    case "8":
                        Total_8++;
                        break;
                    case "9":
                        Total_9++;
                        break;
                    case "a":
                        Total_a++;
                        break;
                    case "b":
                        Total_b++;
                        break;
                    case "c":
                        Total_c++;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Each Total_ setter goes through SetProperty with its own property name, so views bound
        /// to the counts are notified.
        /// </summary>
        public int Total_1or2
        {
            get { return total_1or2; }
            set
            {

                SetProperty(ref total_1or2, value, "Total_1or2");
            }
        }


        public int Total_3
        {
            get { return total_3; }
            set
            {
                SetProperty(ref total_3, value, "Total_3");
            }
        }


        public int Total_4
        {
            get { return total_4; }
            set
            {
                SetProperty(ref total_4, value, "Total_4");
            }
        }


        public int Total_5
        {
            get { return total_5; }
            set
            {
                SetProperty(ref total_5, value, "Total_5");
            }
        }


        public int Total_6
        {
            get { return total_6; }
            set
            {
                SetProperty(ref total_6, value, "Total_6");
            }
        }

        public int Total_7
        {
            get { return total_7; }
            set
            {
                SetProperty(ref total_7, value, "Total_7");
            }
        }
        public int Total_8
        {
            get { return total_8; }
            set
            {
                SetProperty(ref total_8, value, "Total_8");
            }
        }
        public int Total_9
        {
            get { return total_9; }
            set
            {
                SetProperty(ref total_9, value, "Total_9");
            }
        }
        public int Total_a
        {
            get { return total_a; }
            set
            {
                SetProperty(ref total_a, value, "Total_a");
            }
        }
        public int Total_b
        {
            get { return total_b; }
            set
            {
                SetProperty(ref total_b, value, "Total_b");
            }
        }
        public int Total_c
        {
            get { return total_c; }
            set
            {
                SetProperty(ref total_c, value, "Total_c");
            }
        }

        public LDManageHisStrategyInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {

        }

        /// <summary>
        /// All work is queued on the plugin's work dispatcher so that the blocking query stays off
        /// the UI thread. Only the InfoList swaps go back through Dispatcher.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                // No selection has supplied a start date yet, so the grid is emptied and no
                // request is sent; the totals are left as they were.
                if (_minDate == 0)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        InfoList = new ObservableCollectionEx<MotherOrderModel>();
                    });
                    return;
                }

                DC.StrategyDC.Ins.AllData();
                List<MotherOrderModel> templist = new List<MotherOrderModel>();

                // The range runs from the selected start date up to the operator's InitDate.
                RequesttdsecuL_11_107 request = new RequesttdsecuL_11_107(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                request.begin_date = _minDate;
                request.end_date = OperatorManager.Instance.GetOperatorInfo().InitDate;
                var response = CommServiceHelper.Ins[Channel.ChannelOne].SyncExecute(request);

                // On failure, the error is logged and posted to the message center. templist stays
                // empty, so the grid is cleared and every total drops to zero.
                if (!response.IsSuccess)
                {
                    LogHelper.Logger.Error("查询历史策略信息报错，" + response.ErrorInfo);

                    MessageLogCenter.Instance.AddErrorMessage("查询历史策略信息报错，" + response.ErrorInfo);
                }
                else
                {
                    ResponsetdsecuL_11_107 responses = response;
                    if (responses != null && responses.DataList.Count > 0)
                    {
                        foreach (FunctdsecuL_11_107Model model in responses.DataList)
                        {
                            // Uses the FunctdsecuL_11_107Model overload of Filter, which applies
                            // the operator, original-strategy and batch checks.
                            if (Filter(model))
                            {
                                MotherOrderModel moModel = new MotherOrderModel();
                                moModel.Create(model);
                                templist.Add(moModel);
                            }
                        }

                    }
                }

                // A new collection is built and assigned, rather than the existing one being
                // edited, and this happens on the UI dispatcher because views are bound to
                // InfoList.
                Dispatcher.BeginInvoke(() =>
                {
                    LogHelper.Logger.Debug("点击策略列表获取" + templist.Count);
                    InfoList = new ObservableCollectionEx<MotherOrderModel>(templist);
                });
                // Counts templist directly, because the queued InfoList replacement may not have
                // run yet.
                StatusSumNum(templist);
            });


        }

        public override void Init()
        {
            base.Init();
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        /// <summary>
        /// Refreshes the strategy data centre, then has each loaded row recompute its position
        /// values through SetPosiNav.
        /// </summary>
        public override void Refresh()
        {
            
            LogHelper.Logger.Debug("点击策略刷新");
            DC.StrategyDC.Ins.Refresh();
            foreach (var order in InfoList)
            {
                order.SetPosiNav();
            }

        }

        /// <summary>
        /// Adds the selection-change handler on top of the base subscriptions; UnSubscribe removes
        /// the same handler.
        /// </summary>
        protected override void Subscribe()
        {
            base.Subscribe();
            this.Subscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            this.Unsubscribe<StrategySumSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        /// <summary>
        /// The fields must be stored before GetInfo runs, because the queued work reads _minDate
        /// and Filter reads _strategyBatchNos.
        /// </summary>
        private void DoUpdateBySelected(StrategySumSelectionChangedEventArgs args)
        {
            _strategyBatchNos = args.StrategyBatchNos;
            _minDate = args.MinDate;
            GetInfo();
        }

        /// <summary>
        /// Rejects every StrategyData item; rows for this grid come only from the query path in
        /// GetInfo.
        /// </summary>
        protected override bool Filter(StrategyData data)
        {
            return false;
        }

        /// <summary>
        /// Keeps a record only if it passes three checks in order: operator, original strategy id,
        /// then batch. Example: with IsShowOrther off, a record from another operator number is
        /// dropped unless that number is a system operator number. A record with a nonzero
        /// orig_strategy_id is dropped.
        /// </summary>
        protected  bool Filter(FunctdsecuL_11_107Model data)
        {
            int[] allowOpnolist = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();

            // With IsShowOrther on, the record's operator must be in the allowed list. With it
            // off, the record's operator must be the logged-in operator.
            if ((ConfigCenter.Instance.IsShowOrther && !allowOpnolist.Contains(data.opor_no)) || (!ConfigCenter.Instance.IsShowOrther && data.opor_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
            {
                // Records from system operator numbers bypass the operator check and go on to the
                // remaining checks.
                if (!SystemOperateNo.isSystemOpNo(data.opor_no))
                {
                    LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + data.opor_no + "-" + String.Join(",", allowOpnolist));
                    return false;
                }
            }


            // Only records whose orig_strategy_id is 0 are shown.
            if (data.orig_strategy_id != 0)
            {

                return false;
            }
            // When a selection supplied batch numbers, records from any other batch are excluded.
            if (_strategyBatchNos != null && !_strategyBatchNos.Contains(data.strategy_batch_no))
            {

                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes the currently selected rows to the base Supplement action.
        /// </summary>
        public override void DoSupplement()
        {
            LogHelper.Logger.Debug("点击策略补单");
            Supplement(SelectedInfoList);
        }

        /// <summary>
        /// Same as DoSupplement, but also passes _clientType to OrderSupplement.
        /// </summary>
        public override void DoOrderSupplement()
        {
            LogHelper.Logger.Debug("点击策略补订单");
            OrderSupplement(SelectedInfoList, _clientType);
        }
    }
}
