/*
 * Keeps one shared record of the positions and accounts chosen in the standard basket windows,
 * plus the operators linked to those accounts. The position view pushes the rows its grid lists
 * through SelectPositionInfosChanged, and the target account view pushes its chosen accounts
 * through SelectAccountInfosChanged. Other code reads copies back through GetSelectedPositionInfos
 * and GetAccountInfos. Position updates from the trading data center are applied to the chosen
 * position objects themselves, so grids showing them refresh as well. Positionlocker guards the
 * position side and Infoslocker the account side, so the two never block each other.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVAVEX.Client.SwitchCommand.StandardBasketCommand
{
    public class StandardAccountCommandDataCenter : ClientPlugin.LDWindowViewModel
    {
        private static readonly object locker = new object();

        private static readonly object Infoslocker = new object();

        private static readonly object Positionlocker = new object();

        private static StandardAccountCommandDataCenter instance;

        /// <summary>
        /// Holds a copy of the list the position view sent, but the StockPositionInfo objects in it
        /// are the ones that view shows, so updates made here appear there.
        /// </summary>
        private List<StockPositionInfo> SelectedStockPositionInfos;

        private List<AccountModel> SelectedAccountInfos;

        /// <summary>
        /// Created on first read with a double check: the outer test skips the lock once the
        /// instance exists, and the inner test stops two threads that both saw null from each
        /// building one.
        /// </summary>
        public static StandardAccountCommandDataCenter Instance
        {
            get
            {
                if (null == instance)
                {
                    lock (locker)
                    {
                        if (null == instance)
                        {
                            instance = new StandardAccountCommandDataCenter();
                        }
                    }
                }
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Operators of the exchange groups of the chosen accounts, one entry per OperatorNo,
        /// rebuilt on every account selection.
        /// </summary>
        private ObservableCollection<OperatorInfoModel> operatorInfos = new ObservableCollection<OperatorInfoModel>();

        private StandardAccountCommandDataCenter()
        {
            SelectedAccountInfos = new List<AccountModel>();
            SelectedStockPositionInfos = new List<StockPositionInfo>();
            // Handlers are attached once, when the single instance is built; nothing in this class
            // removes them.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += Instance_OnPositionsUpdated;
        }

        //选中的财产配置产品列表
        public void SelectPositionInfosChanged(List<StockPositionInfo> newpositions)
        {
            lock (Positionlocker)
            {
                // Null or empty clears the stored list, which is always this class's own copy, so
                // the caller's list is left alone. Otherwise a fresh copy replaces it, and later
                // changes to the caller's list have no effect here.
                if (newpositions == null || newpositions.Count == 0)
                {
                    SelectedStockPositionInfos.Clear();
                    return;
                }

                SelectedStockPositionInfos = new List<StockPositionInfo>(newpositions);
            }
        }
        public List<StockPositionInfo> GetSelectedPositionInfos()
        {
            lock (Positionlocker)
            {
                if (SelectedStockPositionInfos == null || SelectedStockPositionInfos.Count == 0)
                {
                    return new List<StockPositionInfo>();
                }
                // Returns a new list holding only positions whose Invest_type equals
                // EnFundEXStockType.Easy; e.g. five chosen positions of which two have that type
                // give a list of two.
                return new List<StockPositionInfo>(SelectedStockPositionInfos.Where(p => p.Invest_type == (int)Const.Define.EnFundEXStockType.Easy));
            }
        }

        /// <summary>
        /// Bulk events are applied one position at a time under the same lock as single updates, so
        /// the chosen list cannot be replaced partway through.
        /// </summary>
        private void Instance_OnPositionsUpdated(string req, List<StockPositionInfoModel> positions)
        {
            lock (Positionlocker)
            {
                foreach (var p in positions)
                {
                    updatePostion(p);
                }
            }
        }

        private void Instance_OnPositionUpdated(StockPositionInfoModel position)
        {
            lock (Positionlocker)
            {
                updatePostion(position);
            }
        }

        /// <summary>
        /// Caller must hold Positionlocker. A position matches a chosen one only when all six keys
        /// agree; each match gets its own queued update, and positions that were never chosen are
        /// ignored.
        /// </summary>
        private void updatePostion(StockPositionInfoModel position)
        {
            if (this.SelectedStockPositionInfos == null || this.SelectedStockPositionInfos.Count == 0)
                return;

            foreach (StockPositionInfo info in this.SelectedStockPositionInfos)
            {
                if (info.StockCodeNo == position.StockCodeNo
                    && info.Exchange_no == position.Exchange_no
                    && info.Product_No == position.Product_No
                    && info.Exch_group_No == position.Exch_group_No
                    && info.AssetAccoNo == position.AssetAccoNo
                    && info.Invest_type == position.Invest_type)
                {
                    // Update runs on the UI thread because these objects are bound to grids;
                    // BeginInvoke queues the update and returns at once, so this thread never
                    // waits on the UI thread while holding the lock.
                    Dispatcher.BeginInvoke(new System.Action(() => info.Update(position)));
                }
            }
        }

        //选中的财产配置账户列表
        public void SelectAccountInfosChanged(List<AccountModel> accounts)
        {
            lock (Infoslocker)
            {
                if (accounts == null || accounts.Count == 0)
                {
                    SelectedAccountInfos.Clear();
                }
                else
                {
                    SelectedAccountInfos = new List<AccountModel>(accounts);
                }
                // Operators are rebuilt from scratch, so an empty selection leaves OperatorInfos
                // empty.
                this.OperatorInfos.Clear();
                foreach (var item in this.SelectedAccountInfos)
                {
                    OperatorInfosAdd(item);
                }
            }
        }
        public List<AccountModel> GetAccountInfos()
        {
            lock (Infoslocker)
            {
                if (SelectedAccountInfos == null || SelectedAccountInfos.Count == 0)
                {
                    return new List<AccountModel>();
                }
                return new List<AccountModel>(SelectedAccountInfos);
            }
        }

        /// <summary>
        /// Adds the operators of every exchange group whose number equals the account's, skipping
        /// any OperatorNo already listed; e.g. two accounts in the same group add that group's
        /// operators only once.
        /// </summary>
        private void OperatorInfosAdd(AccountModel item)
        {
            foreach (var itemEx in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
            {
                if (itemEx.exch_group_no == item.Exch_group_No)
                {
                    foreach (var itemOp in itemEx.OperatorInfoDatas)
                    {
                        if (OperatorInfos.FirstOrDefault(p => p.OperatorNo == itemOp.OperatorNo) == null)
                        {
                            OperatorInfos.Add(new OperatorInfoModel { OperatorNo = itemOp.OperatorNo, Operator_name = itemOp.Operator_name });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changed in place inside Infoslocker, on whatever thread calls SelectAccountInfosChanged.
        /// </summary>
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get
            {
                return this.operatorInfos;
            }
            set
            {
                this.SetProperty(ref this.operatorInfos, value);
            }
        }

    }
}
