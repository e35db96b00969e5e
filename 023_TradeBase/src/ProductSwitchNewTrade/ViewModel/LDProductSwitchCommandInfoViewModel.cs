/*
 * Shows the individual product-switch commands that belong to the summary commands selected in
 * another grid, and passes its own selection on. A selection event fills CommInfos, the batch list
 * that Filter matches against, and GetInfo then rebuilds InfoList from the data center's product
 * switch command set. ConfigType decides which selection event is heard and which operator rules
 * Filter applies. Selection changes and status-check toggles publish a
 * SwitchCommandSelectionChangedEventArgs holding each selected row's batch number, id string and
 * operator.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Key;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.ProductSwitchNewTrade.ViewModel
{
    public class LDProductSwitchCommandInfoViewModel : BaseCommandViewModel<ProductSwitchCommandInfo, ProductSwitchCommandData>
    {
        /// <summary>
        /// Stays null until the first selection event arrives, and goes back to null when the
        /// summary grid publishes an empty selection; Filter rejects every row while it is null, so
        /// the grid stays empty.
        /// </summary>
        private List<CommInfo> CommInfos;

        public LDProductSwitchCommandInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {
        }

        /// <summary>
        /// Takes the summary grid's list as it is, null included, so deselecting every summary row
        /// empties this grid on the next GetInfo.
        /// </summary>
        private void DoUpdateBySelected(CommandSumSelectionChangedEventArgs args)
        {
            this.CommInfos = args.CommandInfos;
            this.GetInfo();
        }

        private void PubSelectedInfo()
        {
            SwitchCommandSelectionChangedEventArgs args = new SwitchCommandSelectionChangedEventArgs();
            args.ClientType = this._clientType;
            // An empty selection is published as a null CommandInfos rather than as an empty list.
            if ((this.SelectedInfoList == null) || (this.SelectedInfoList.Count == 0))
            {
                args.CommandInfos = null;
            }
            else
            {
                foreach (ProductSwitchCommandInfo comm in this.SelectedInfoList)
                {
                    args.CommandInfos.Add(new SwitchCommandInfo { Comm_Batch_No = comm.Batch_no, Command_id_str = comm.Command_id_str, Command_operator = comm.Command_operator });
                }
            }
            base.EventAggregator.GetEvent<PubSubEvent<SwitchCommandSelectionChangedEventArgs>>().Publish(args);
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            // The OTC configuration listens to execution-summary selections, which carry only
            // batch numbers; every other configuration listens to ordinary summary selections.
            if (this.ConfigType == LdCommonEnumConfigType.ProductSwitchOTCCommandInfo)
            {
                base.Subscribe<ExeCommandSumSelectionChangedEventArgs>(new Action<ExeCommandSumSelectionChangedEventArgs>(this.DoUpdateBySelected));
            }
            else
            {
                base.Subscribe<CommandSumSelectionChangedEventArgs>(new Action<CommandSumSelectionChangedEventArgs>(this.DoUpdateBySelected));
            }
        }

        /// <summary>
        /// Builds entries holding only the batch number, which is all that Filter compares; batch
        /// numbers 101 and 102 give two entries and show the commands of both batches.
        /// </summary>
        private void DoUpdateBySelected(ExeCommandSumSelectionChangedEventArgs args)
        {
            this.CommInfos = new List<CommInfo>();
            foreach (int batchnoss in args.CommandBatchNos)
            {
                this.CommInfos.Add(new CommInfo { Comm_Batch_No = batchnoss });
            }
            this.GetInfo();
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            // Repeats the Subscribe branch so that the handler removed is the same one that was
            // added for this ConfigType.
            if (this.ConfigType == LdCommonEnumConfigType.ProductSwitchOTCCommandInfo)
            {
                base.Unsubscribe<ExeCommandSumSelectionChangedEventArgs>(new Action<ExeCommandSumSelectionChangedEventArgs>(this.DoUpdateBySelected));
            }
            else
            {
                base.Unsubscribe<CommandSumSelectionChangedEventArgs>(new Action<CommandSumSelectionChangedEventArgs>(this.DoUpdateBySelected));
            }
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();
            // Reloads the product switch command set after the base refresh.
            DC.ProductSwitchCommandDC.Secu.Refresh();
        }

        protected override void SelectionChanged(object obj)
        {
            base.SelectionChanged(obj);
            this.PubSelectedInfo();
        }

        /// <summary>
        /// A status-check toggle changes what Filter lets through, so the rows are rebuilt and the
        /// selection is republished.
        /// </summary>
        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            this.GetInfo();
            this.PubSelectedInfo();
        }

        /// <summary>
        /// Works in three steps: the first dispatcher call clears InfoList, the data set is read
        /// and filtered on the work dispatcher, and the second dispatcher call replaces InfoList
        /// with a new collection.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(base.PluginID, delegate {
                List<ProductSwitchCommandInfo> tempCommandInfos = new List<ProductSwitchCommandInfo>();
                base.Dispatcher.Invoke(delegate {
                    base.InfoList.Clear();
                }, "GetInfo", 0x81);
                IList<ProductSwitchCommandData> datas = DC.ProductSwitchCommandDC.Secu.AllData();
                foreach (ProductSwitchCommandData data in datas)
                {
                    if (this.Filter(data))
                    {
                        tempCommandInfos.Add(new ProductSwitchCommandInfo(data));
                    }
                }
                base.Dispatcher.Invoke(delegate {
                    base.InfoList = new ObservableCollectionEx<ProductSwitchCommandInfo>(tempCommandInfos);
                }, "GetInfo", 0x8e);
            });
        }

        /// <summary>
        /// Each check rejects on its own, in this order: no selection, the base filter, a batch not
        /// in CommInfos, and an operating way not in OperWayList.
        /// </summary>
        protected override bool Filter(ProductSwitchCommandData data)
        {
            if (this.CommInfos == null)
            {
                return false;
            }
            if (!base.Filter(data))
            {
                return false;
            }
            if (this.CommInfos.FirstOrDefault<CommInfo>(p => p.Comm_Batch_No == data.BatchNo) == null)
            {
                return false;
            }
            if (!base.OperWayList.Contains<string>(data.CommOperWay))
            {
                return false;
            }
            // Unless IsTradCancelCheck is set, this hides status 5, and status 6 when cancelled
            // plus executed equals the command quantity; CommandQty 1000 with CancelQty 400 and
            // ExecutionQty 600 is hidden, but ExecutionQty 500 stays visible.
            if (!this.IsTradCancelCheck && ((data.SwitchCommStatus == 5L) || ((data.SwitchCommStatus == 6L) && (((data.CancelQty + data.ExecutionQty) == data.CommandQty)))))
            {
                return false;
            }
            // Shows only rows whose CommOpor is the current operator's account.
            if (this.ConfigType == LdCommonEnumConfigType.ProductSwitchCommandInfo)
            {
                if (data.CommOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                {
                    return false;
                }
                return true;
            }
            // Lets a row through when either CommOpor or DispOpor matches the current account.
            if (this.ConfigType == LdCommonEnumConfigType.ProductSwitchAndSimuCommandInfo)
            {
                if (((data.CommOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)) && ((data.DispOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)))
                {
                    return false;
                }
                return true;
            }
            // Configurations other than the three named here skip the operator check.
            if (this.ConfigType != LdCommonEnumConfigType.ProductSwitchOTCCommandInfo)
            {
                return true;
            }
            // For OTC, rows with CommModel 3 need DispOpor to match; other rows pass when the
            // account appears anywhere in CommExecutorStr, because the test is a plain substring
            // match.
            if (data.CommModel == 3L)
            {
                if (data.DispOpor.ToString() != OperatorManager.Instance.GetOperatorInfo().OperatorAccount)
                {
                    return false;
                }
                return true;
            }
            if (!data.CommExecutorStr.Contains(OperatorManager.Instance.GetOperatorInfo().OperatorAccount))
            {
                return false;
            }
            return true;
        }

        protected override void DoubleClickSelected(object obj)
        {
            // Double-clicking cancels the selected rows, just as DoCancel does.
            base.DoubleClickSelected(obj);
            base.Cancel(base.SelectedInfoList);
        }

        public override void DoCancel()
        {
            base.DoCancel();
            base.Cancel(base.SelectedInfoList);
        }

        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
