/*
 * Collects warning items published on a Prism PubSubEvent of FutuSpotSyncConfirmDlgModel and shows
 * them newest first. Pressing OK closes the dialog, clears the data center's IsFutuSpotDialog flag
 * and stops listening. It then replays the warnings in WarnTime order into four row-id lists and
 * publishes them as a FutuSpotSyncConfirmEventArg. Only items published after construction are
 * collected, because the subscription starts in the constructor.
 */
using WELVAVEX.Client.Contract;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotSyncConfirmDlgViewModel : LDWindowViewModel
    {
        private ObservableCollection<FutuSpotSyncConfirmDlgModel> _FutuSpotSyncWarnList = new ObservableCollection<FutuSpotSyncConfirmDlgModel>();
        public ObservableCollection<FutuSpotSyncConfirmDlgModel> FutuSpotSyncWarnList
        {
            get { return _FutuSpotSyncWarnList; }
            set { SetProperty(ref _FutuSpotSyncWarnList, value); }
        }

        public FutuSpotSyncConfirmDlgViewModel() { this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<FutuSpotSyncConfirmDlgModel>>().Subscribe(GetWarnInfo); }

        private void GetWarnInfo(FutuSpotSyncConfirmDlgModel item)
        {
            // Inserting at index 0 puts the latest arrival at the top of the view; DoOK does not
            // rely on this order because it re-sorts by WarnTime.
            FutuSpotSyncWarnList.Insert(0, item);
        }

        private ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }

        private void DoOK()
        {
            this.Close(true);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.IsFutuSpotDialog = false;

            // After this, newly published warnings no longer reach this list.
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<FutuSpotSyncConfirmDlgModel>>().Unsubscribe(GetWarnInfo);
            FutuSpotSyncConfirmEventArg arg = new FutuSpotSyncConfirmEventArg();
            arg.FutuSpotSyncOrderConfirmRowIdList = new List<ulong>();
            arg.FutuSpotSyncCancelOrderConfirmRowIdList = new List<ulong>();
            arg.FutuExtensionOrderConfirmRowIdList = new List<ulong>();
            arg.FutuExtensionCancelOrderConfirmRowIdList = new List<ulong>();
            // Replaying in time order lets the latest warning for a RowId decide the outcome: type
            // 2 at t1 then type 1 at t2 leaves the id out, while the reverse order leaves it in.
            // OrderBy is stable, so items with equal WarnTime keep list order, which is newest
            // first.
            foreach (FutuSpotSyncConfirmDlgModel item in FutuSpotSyncWarnList.OrderBy(o => o.WarnTime))
            {
                // Types come in remove/add pairs: 1/2 spot sync orders, 3/4 spot sync cancels, 5/6
                // extension orders, 7/8 extension cancels. Any other value is ignored.
                switch (item.WarnType)
                {
                    case 1:
                        arg.FutuSpotSyncOrderConfirmRowIdList.RemoveAll(id => id == item.RowId);
                        break;
                    case 2:
                        // Add does not check for duplicates, so two type 2 warnings for one RowId
                        // put it in the list twice, and a later type 1 removes every copy.
                        arg.FutuSpotSyncOrderConfirmRowIdList.Add(item.RowId);
                        break;
                    case 3:
                        arg.FutuSpotSyncCancelOrderConfirmRowIdList.RemoveAll(id => id == item.RowId);
                        break;
                    case 4:
                        arg.FutuSpotSyncCancelOrderConfirmRowIdList.Add(item.RowId);
                        break;
                    case 5:
                        arg.FutuExtensionOrderConfirmRowIdList.RemoveAll(id => id == item.RowId);
                        break;
                    case 6:
                        arg.FutuExtensionOrderConfirmRowIdList.Add(item.RowId);
                        break;
                    case 7:
                        arg.FutuExtensionCancelOrderConfirmRowIdList.RemoveAll(id => id == item.RowId);
                        break;
                    case 8:
                        arg.FutuExtensionCancelOrderConfirmRowIdList.Add(item.RowId);
                        break;
                }
            }

            // All four lists are always non-null when published, even if empty.
            this.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<FutuSpotSyncConfirmEventArg>>().Publish(arg);
        }
    }
}
