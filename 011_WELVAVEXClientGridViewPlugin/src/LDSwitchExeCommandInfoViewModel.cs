/*
 * Shows approved securities commands filtered by direction, by the batches chosen in the command
 * summary and, optionally, by a switch-command selection. The view model subscribes to quotations
 * for every listed code. Two selection events replace the filter state, clear the selection
 * published to SwitchSelectedDataCenter and reload. GetInfo then rebuilds both the rows and the
 * quotation subscription list. Grid selection publishes the chosen command ids under the client
 * type and first direction. Incoming quotations set each matching row's limit flag on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using System.Windows.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using System.Windows.Controls;
using System.Windows;
using System.Data;
using Telerik.Windows.Controls.GridView;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDSwitchExeCommandInfoViewModel : BaseCommandViewModel<StockCommandInfo, CommandData>, IQuotaCallBack
    {
        /// <summary>
        /// Allowed CommDir values. _mydir is the first of them and serves as the key for the
        /// published selection.
        /// </summary>
        int[] _dir;
        int _mydir;
        List<int> _commandBatchNos = new List<int>();
        /// <summary>
        /// When non-empty, narrows rows further to commands named in the switch selection.
        /// </summary>
        List<SwitchCommandInfo> SwitchCommandInfos = new List<SwitchCommandInfo>();
        /// <summary>
        /// Codes sent for quotation subscription, kept unique by Code plus ExchangeNo.
        /// </summary>
        List<SubQuotationCode> _subList = new List<SubQuotationCode>();
        public LDSwitchExeCommandInfoViewModel(BaseGridViewModelInitParam param, int[] dir)
            : base(param)
        {
            _dir = dir;
            // dir must hold at least one element, since its first entry is read here.
            _mydir = dir[0];
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            this.Subscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
            this.Subscribe<SwitchCommandSelectionChangedEventArgs>(DoUpdateBySwitchSelected);
        }

        void DoUpdateBySwitchSelected(SwitchCommandSelectionChangedEventArgs args)
        {
            SwitchCommandInfos = args.CommandInfos;
            // Clears the published selection, because the reload replaces the rows that were
            // selected.
            SwitchSelectedDataCenter.GetInstance().SetCommandData(_clientType, _mydir, new List<ulong>());
            GetInfo();

        }
        void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)
        {
            _commandBatchNos = args.CommandBatchNos;
            SwitchSelectedDataCenter.GetInstance().SetCommandData(_clientType, _mydir, new List<ulong>());
            GetInfo();
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            this.Unsubscribe<ExeCommandSumSelectionChangedEventArgs>(DoUpdateBySelected);
            this.Unsubscribe<SwitchCommandSelectionChangedEventArgs>(DoUpdateBySwitchSelected);
                    }
        /// <summary>
        /// A row inserted after loading adds its code if it is new, and the whole list is then
        /// subscribed again.
        /// </summary>
        protected override void OnInsertedInfoEx(StockCommandInfo info, CommandData data)
        {
            if (_subList.FirstOrDefault(o => o.Code == data.Code.CodeInfo.Code && o.ExchangeNo == data.Code.CodeInfo.ExchangeNo) == null)
            {
                _subList.Add(new SubQuotationCode()
                {
                    Code = data.Code.CodeInfo.Code,
                    StockCodeNo = data.Code.CodeInfo.CodeNo,
                    ExchangeNo = data.Code.CodeInfo.ExchangeNo,
                });
                if (_subList != null && _subList.Count > 0)
                {
                    QuotationDC.Instance.SubBatchQuotation(_subList, this);
                }
            }
        }
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                // Rebuilt from scratch each time, so only codes of rows that pass Filter are
                // subscribed.
                _subList.Clear();
                var orders = CommandDC.Secu.AllData();
                List<StockCommandInfo> tempCommandInfos = new List<StockCommandInfo>();
                foreach (var order in orders)
                {
                    if (Filter(order))
                    {
                        tempCommandInfos.Add(new StockCommandInfo(order));
                        // Example: two commands on the same code and exchange add one subscription
                        // entry.
                        if (_subList.FirstOrDefault(o => o.Code == order.Code.CodeInfo.Code && o.ExchangeNo == order.Code.CodeInfo.ExchangeNo) == null)
                        {
                            _subList.Add(new SubQuotationCode()
                            {
                                Code = order.Code.CodeInfo.Code,
                                StockCodeNo = order.Code.CodeInfo.CodeNo,
                                ExchangeNo = order.Code.CodeInfo.ExchangeNo,
                            });
                        }
                    }
                }
                // Invoke waits for the UI thread, so InfoList already holds the new rows before
                // the quotation subscription below is made.
                Dispatcher.Invoke(() =>
                {
                    InfoList = new ObservableCollectionEx<StockCommandInfo>(tempCommandInfos);

                });

                if (_subList != null && _subList.Count > 0)
                {
                    QuotationDC.Instance.SubBatchQuotation(_subList, this);
                }
            });
        }

        protected override bool Filter(CommandData data)
        {
            // Example: a row passes only with a listed CommDir, ExterCommFlag not 2, ApprStatus
            // "2" or "4", and a selected batch number.
            if (!base.Filter(data))
            {
                return false;
            }
            if (_dir == null || !_dir.Contains(data.CommDir))
            {
                return false;
            }

            if (data.ExterCommFlag == 2)
            {
                return false;
            }
            if (data.ApprStatus != "2" && data.ApprStatus != "4")
            {
                return false;
            }
            if (!_commandBatchNos.Contains(data.BatchNo))
            {
                return false;
            }
            if (SwitchCommandInfos != null && SwitchCommandInfos.Count() != 0)
            {
                // Needs a switch entry with the same batch and operator whose Command_id_str text
                // contains the command id text.
                if (SwitchCommandInfos.FirstOrDefault(p => p.Comm_Batch_No == data.BatchNo && p.Command_id_str.Contains(data.CommandId.ToString()) && p.Command_operator == data.CommOpor) == null)
                {
                    return false;
                }

            }
            // Commands executed by another operator are hidden unless the config allows showing
            // them.
            if (data.CommExecutor != OperatorManager.Instance.GetOperatorInfo().CommonDTO.opor_no && !ConfigCenter.Instance.IsShowOtherCommand)
            {
                return false;
            }
            return true;
        }
        protected override void SelectionChanged(object obj)
        {
            base.SelectionChanged(obj);
            // Publishes the Command_id of every selected row under this client type and first
            // direction.
            SwitchSelectedDataCenter.GetInstance().SetCommandData(_clientType, _mydir, SelectedInfoList.Select(o => o.Command_id).ToList());
        }

        #region  实现IQuotaCallBack接口
        /// <summary>
        /// 根据行情刷新涨跌停标记
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (obj == null)
            {
                return;
            }

            // Rows with Exchange_no 3 or 4, or a StockType from 21 to 49, are never flagged.
            foreach (var item in InfoList)
            {

                if (item.Exchange_no != 3 && item.Exchange_no != 4)
                {
               

                    if (!(item.StockType >= 21 && item.StockType <= 49))
                    {
                        if (item.StockCode == obj.Code && item.Exchange_no == obj.ExchangeNo)
                        {
                            // Example: UpPrice 10.50 and NewPrice 10.50 give true, and DownPrice
                            // 8.60 and NewPrice 8.60 give false. A NewPrice of 0 always gives
                            // null.
                            if (obj.stockData.NewPrice >= obj.stockData.UpPrice && obj.stockData.NewPrice != 0)
                            {
                                // Flag changes are posted to the UI dispatcher at Background
                                // priority.
                                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    item.IslimitUp = true;
                                }));
                            }
                            else if (obj.stockData.NewPrice <= obj.stockData.DownPrice && obj.stockData.NewPrice != 0)
                            {
                                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {

                                    item.IslimitUp = false;
                                }));
                            }
                            else
                            {
                                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    item.IslimitUp = null;
                                }));
                            }
                        }
                    }
                }
            }


        }
        #endregion

    }
}
