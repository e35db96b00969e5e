/*
 * Keeps the trader accounts available for compose trade queries and resolves the selected account
 * into the summaries shown by the query grid. A selection arrives either through the SelectAccount
 * setter or through a SelectTraderEventArg message that maps a trader id to its account. Every set
 * of SelectAccount runs Query, which finds the matching trader, reads that trader's entry in
 * _ComposeStrikeList and exposes its list as ComposeStrikeInfos. AddAndRemoveTrader brings
 * AccountList in line with the data center's available traders.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.ComposeTrade
{
    public partial class ComposeStrikeQueryViewModel : LDViewModelBase
    {
        //账号列表
        private ObservableCollection<TraderEntity> _AccountList = new ObservableCollection<TraderEntity>();

        //选择账号
        private string _SelectAccount;

        /// <summary>
        /// Keys are trader ids as strings; for example, trader 1001 is stored under "1001", which
        /// is how Query looks it up.
        /// </summary>
        private ConcurrentDictionary<string, ComposeStrikeEntity> _ComposeStrikeList
            = new ConcurrentDictionary<string, ComposeStrikeEntity>();

        public ObservableCollection<TraderEntity> AccountList
        {
            get { return _AccountList; }
            set { SetProperty(ref _AccountList, value); }
        }

        public string SelectAccount
        {
            get { return _SelectAccount; }
            set
            {
                // Query runs on every assignment, including one that repeats the current value.
                SetProperty(ref _SelectAccount, value);
                Query();
            }
        }

        public ComposeStrikeQueryViewModel()
        {
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ComposeStrikeQueryViewModel_PropertyChanged);
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectTraderEventArg>>()
                .Subscribe(DoSelectTraderEvent);
        }

        ~ComposeStrikeQueryViewModel()
        {
            try
            {
                EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectTraderEventArg>>()
                    .Unsubscribe(DoSelectTraderEvent);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 重置账户列表
        /// </summary>
        public void AddAndRemoveTrader()
        {
            var availableTraders = DataCenter.DcManager.GetInstance().GetAvailableTrader();
            // First pass: add each available trader whose Id is not already present as a TraderId.
            availableTraders.ForEach(traderInfo =>
            {
                if (AccountList.Any(t => t.TraderId == traderInfo.Id))
                {
                    return;
                }
                var entity = new TraderEntity()
                {
                    TraderAbbr = traderInfo.Name,
                    TraderId = traderInfo.Id,
                    ExId = traderInfo.ExId
                };
                AccountList.Add(entity);
            });
            // Removals are gathered first, because removing from AccountList while the foreach
            // enumerates it would throw.
            var removeTraders = new List<TraderEntity>();
            foreach (var traderInfo in AccountList)
            {
                if (availableTraders.Any(t => t.Id == traderInfo.TraderId))
                {
                    continue;
                }
                removeTraders.Add(traderInfo);
            }
            removeTraders.ForEach(traderInfo => AccountList.Remove(traderInfo));
        }

        //选择账号
        private void DoSelectTraderEvent(SelectTraderEventArg obj)
        {
            var traderId = obj.TraderId.ParseToInt();
            // If no account has this id, SelectAccount becomes null. Query then returns early, and
            // the previous ComposeStrikeInfos stays shown.
            SelectAccount = AccountList.FirstOrDefault(t => t.TraderId == traderId)?.TraderAccount;
        }

        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            if (string.IsNullOrEmpty(SelectAccount))
            {
                return;
            }

            // The selection is stored as account text, so it is mapped back to a trader here; the
            // first match wins.
            var trader = AccountList.FirstOrDefault(it=>it.TraderAccount == SelectAccount);
            if (trader == null)
            {
                return;
            }
            int traderId = trader.TraderId;
            // If the trader has no entry, TryGetValue leaves composeStrikeEntity null.
            _ComposeStrikeList.TryGetValue(traderId.ToString(), out ComposeStrikeEntity composeStrikeEntity);

            // A missing entry or a null list yields a fresh empty collection, so the grid is
            // emptied rather than bound to null.
            ComposeStrikeInfos = composeStrikeEntity?.ComposeStrikeModelList ?? new ObservableCollection<ComposeTraderInfoSumModel>();
        }
    }
}
