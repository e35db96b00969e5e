/*
 * Shows the per-account command rows for one client type and keeps the selection totals in step
 * with them. Command lists arrive as CommandExeAccountEventArgs through the event aggregator.
 * UpdateCommandInfo ignores other client types, merges rows through Filter, hooks each kept row's
 * select event to OnAccountSelected, and sorts only when something changed. OnCheckFilter rebuilds
 * the visible rows on the dispatcher thread from a given list. OnAccountSelected recomputes
 * counts, quantity and amount from the last received Price, then publishes
 * CommandSelectedChangeEventArgs. UnSubscribe detaches the row handlers before dropping the
 * subscription.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.Contract.Interface;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Helper;
using Telerik.Windows.Controls;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.BaseInfo
{
    /// <summary>
    /// Payload read by UpdateCommandInfo. Price is the unit price that OnAccountSelected uses to
    /// turn quantities into amounts, and AccountCommands is the incoming row list. NeedChange
    /// forces SortAccount even when no row was added or dropped.
    /// </summary>
    public class CommandExeAccountEventArgs : BaseEventArgs
    {
        public double Price;
        public List<AccountItem> AccountCommands;
        public bool NeedChange;
    }
    /// <summary>
    /// Carries only the base fields; NotifySelectedChange publishes it with ClientType set to
    /// signal a selection change.
    /// </summary>
    public class CommandSelectedChangeEventArgs : BaseEventArgs
    {

    }

    public class CommandExeAccountListViewModel : AccountListBaseViewModel
    {
        /// <summary>
        /// Last accepted update, kept so OnAccountSelected can read its Price, which counts as 0
        /// until the first update arrives.
        /// </summary>
        CommandExeAccountEventArgs Args;
        ICommand _allCheckCommand;

        public CommandExeAccountListViewModel(ClientType clientType)
        {
            this._clientType = clientType;
        }

        /// <summary>
        /// Decides whether a row may be shown. A row with ExterCommFlag 1 is rejected unless
        /// CommApprStatus is "2" or "4". Rows with CommandStatus "5" or "6" are rejected unless
        /// IsTradCancelCheck is set. For example, ExterCommFlag 1 with approval "3" returns false,
        /// while ExterCommFlag 0 with approval "3" passes the first check.
        /// </summary>
        bool Filter(AccountItem account)
        {
            if (account.CommApprStatus != "2" &&
              account.CommApprStatus != "4" &&
              account.ExterCommFlag == 1)
            {
                return false;
            }

            if (!IsTradCancelCheck)
            {
                if (account.CommandStatus == "5"
                 || account.CommandStatus == "6")
                {
                    return false;
                }
            }

            return true;
        }

        public override void OnCheckFilter(List<AccountItem> mList)
        {
            if (mList == null)
            {
                return;
            }
            base.OnCheckFilter(mList);
            // Dispatcher.Invoke blocks until the UI thread has run the action, so the clear
            // finishes before any of the adds below.
            Dispatcher.Invoke(() =>{
                StockCommandInfos.Clear();
            });
            if (mList == null) return;
            foreach (var item in mList)
            {
                // Same status rule as Filter, but the approval check is not applied on this path.
                if (!IsTradCancelCheck)
                {
                    if (item.CommandStatus != "5" &&
                        item.CommandStatus != "6")
                    {

                        Dispatcher.Invoke(() =>
                        {
                            StockCommandInfos.Add(item);
                        });

                    }
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        StockCommandInfos.Add(item);
                    });
                }
            }
            // Totals are recomputed once, after the whole list has been added.
            OnAccountSelected(null, null);
        }

        public override void Subscribe()
        {
            base.Subscribe();
            EventAggregator.GetEvent<PubSubEvent<CommandExeAccountEventArgs>>().Subscribe(UpdateCommandInfo);

        }

        void UpdateCommandInfo(CommandExeAccountEventArgs args)
        {
            // Updates for another client type are dropped. A null update only resets TotalOrderAmt
            // and leaves the rows and Args untouched.
            if (args != null && _clientType != args.ClientType) return;
            if (args == null)
            {
                TotalOrderAmt = 0;
                return;
            }
            Args = args;
            bool needNew = false;
            // An empty list detaches handlers from the old rows and starts a fresh collection.
            if (args.AccountCommands == null || args.AccountCommands.Count == 0 || StockCommandInfos == null)
            {
                if (StockCommandInfos != null)
                {
                    foreach (AccountItem model in StockCommandInfos)
                    {
                        model.RemoveHandler();
                    }
                }
                StockCommandInfos = new System.Collections.ObjectModel.ObservableCollection<AccountItem>();
            }
            else
            {
                // Only the first incoming command is compared. If no existing row has the same
                // StockCodeNo and Dir, the collection is replaced rather than merged.
                var newStockCommand = args.AccountCommands.FirstOrDefault();
                var isHaveCommand = StockCommandInfos.FirstOrDefault(p => p.StockCodeNo == newStockCommand.StockCodeNo && p.Dir == newStockCommand.Dir) == null;
                needNew = isHaveCommand;
            }
            if (needNew)
            {
                StockCommandInfos = new System.Collections.ObjectModel.ObservableCollection<AccountItem>();
            }

            _listStockCommandInfos = new List<AccountItem>(args.AccountCommands ?? new List<AccountItem>());
            List<AccountItem> addList = new List<AccountItem>();
            bool hasChange = false;
            foreach (var item in _listStockCommandInfos)
            {
                // Rows are matched by CommandID. A known row is kept when the existing copy passes
                // Filter, and the incoming item is what goes into addList. A known row whose
                // existing copy now fails Filter sets hasChange and is dropped. An unknown row
                // counts as a change only when it passes Filter.
                var findCommand = StockCommandInfos.FirstOrDefault(p => p.CommandID == item.CommandID);
                if (findCommand != null)
                {
                    if (!Filter(findCommand))
                    {
                        hasChange = true;
                        continue;
                    }
                    addList.Add(item);
                    item.AddEventHandler(AccountEventType.IsSelectEvent, OnAccountSelected);
                    WELVAVEX.ClientPlugin.ViewModelBase.UpdateAggregates(gridView, PluginID, this);
                }
                else
                {
                    if (Filter(item))
                    {
                        hasChange = true;
                        addList.Add(item);
                        item.AddEventHandler(AccountEventType.IsSelectEvent, OnAccountSelected);
                    }
                }
            }
            // SortAccount receives addList only when rows were added or dropped, or when the
            // sender set NeedChange; otherwise the collection keeps its current contents.
            if (hasChange || args.NeedChange)
            {
                SortAccount(addList);
            }
            OnAccountSelected(null, null);
        }

        /// <summary>
        /// Recomputes totals over all rows. TotalAccountCount counts only selected rows, but
        /// TotalOrderQty sums OrderQty over every row, and TotalOrderAmt is that sum times Price.
        /// When the first row's code is a futures contract (IsFutu), the amount becomes the sum of
        /// OrderQty × MarginRatio × MinUnit × Price, e.g. 10 × 0.12 × 300 × 4000 = 1,440,000.
        /// IsAllSelected is true when every row is selected, which includes an empty list.
        /// </summary>
        void OnAccountSelected(object sender, AccountEventArg e)
        {
            double Price = Args == null ? 0 : Args.Price;
            TotalAccountCount = StockCommandInfos.Where(p => p.IsSelect).Count();
            TotalOrderQty = System.Convert.ToInt64(StockCommandInfos.Sum(o => o.OrderQty));
            TotalOrderAmt = TotalOrderQty * Price;
            if (StockCommandInfos.Count > 0)
            {
                CodeData code = DC.CodeDC.Ins.FastFindFirst(StockCommandInfos.FirstOrDefault().StockCodeNo);
                if (code != null && code.CodeInfo != null && code.CodeInfo.IsFutu)
                {
                    TotalOrderAmt = StockCommandInfos.Sum(o => o.OrderQty.Value * o.MarginRatio * o.MinUnit * Price);
                }
            }
            if (StockCommandInfos.Count(p=>p.IsSelect) == StockCommandInfos.Count)
            {
                IsAllSelected = true;
            }
            else
            {
                IsAllSelected = false;
            }
            NotifySelectedChange();
        }

        /// <summary>
        /// 退订事件
        /// </summary>
        public override void UnSubscribe()
        {
            // Handlers are removed first so the rows stop calling back into this view model.
            if (StockCommandInfos != null)
            {
                foreach (AccountItem model in StockCommandInfos)
                {
                    model.RemoveHandler();
                }
            }
            base.UnSubscribe();
            EventAggregator.GetEvent<PubSubEvent<CommandExeAccountEventArgs>>().Unsubscribe(UpdateCommandInfo);
        }

        void NotifySelectedChange()
        {
            EventAggregator.GetEvent<PubSubEvent<CommandSelectedChangeEventArgs>>().Publish(
                new CommandSelectedChangeEventArgs()
                {
                    ClientType = _clientType
                });
        }

        /// <summary>
        /// 全选命令
        /// </summary>
        public ICommand AllCheckCommand
        {
            get
            {
                // Created once on first read and reused after that.
                if (this._allCheckCommand == null)
                {
                    this._allCheckCommand = new DelegateCommand(DoAllCheck);
                }
                return this._allCheckCommand;
            }
        }

        /// <summary>
        /// Applies the current IsAllSelected value to every row, then publishes the selection
        /// change.
        /// </summary>
        void DoAllCheck(object obj)
        {
            foreach (AccountItem model in StockCommandInfos)
            {
                model.SetIsSelect(IsAllSelected);
            }
            NotifySelectedChange();
        }
    }
}
