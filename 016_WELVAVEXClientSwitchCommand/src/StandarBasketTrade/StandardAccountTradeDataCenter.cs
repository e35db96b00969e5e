/*
 * Process-wide store for the account and position selections shared by these views. Positions come
 * from StandardAccountPositionInfoTradeViewModel and are kept current from the trading center's
 * single and batch position events. Accounts set through SelectAccountInfosChanged also rebuild
 * the operator list for their exchange groups. Each list has its own lock, and the getters hand
 * out new lists so callers can iterate without holding it.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls.GridView;


namespace WELVAVEX.Client.SwitchCommand.StandarBasketTrade
{
    public class StandardAccountTradeDataCenter : LDWindowViewModel
    {
        private static readonly object locker = new object();
        private static StandardAccountTradeDataCenter instance = null;

        private StandardAccountTradeDataCenter()
        {
            SelectedAccountInfos = new List<AccountModel>();
            SelectedStockPositionInfos = new List<StockPositionInfo>();

            // Subscribed once, in the private constructor, for as long as the singleton lives.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += new Action<StockPositionInfoModel>(Instance_OnPositionUpdated);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += new Action<string, List<StockPositionInfoModel>>(Instance_OnPositionsUpdated);
        }


        public static StandardAccountTradeDataCenter Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each building one.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new StandardAccountTradeDataCenter();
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

        #region 持仓信息

        private List<StockPositionInfo> SelectedStockPositionInfos;
        private static readonly object Positionlocker = new object();

        /// <summary>
        /// Null or empty input clears the current list in place; otherwise a new list holds the
        /// same StockPositionInfo objects, so updates made here reach the rows the caller shows.
        /// </summary>
        public void SelectPositionInfosChanged(List<StockPositionInfo> newpositions)
        {
            lock (Positionlocker)
            {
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
                // Only entries with Invest_type 1 are handed out, in a new list; the objects
                // themselves are shared, not copied.
                return new List<StockPositionInfo>(SelectedStockPositionInfos.Where(p => p.Invest_type == 1));
            }
        }

        /// <summary>
        /// The lock is taken once for the whole batch, so a reader never sees half of it applied.
        /// </summary>
        private void Instance_OnPositionsUpdated(string req, List<StockPositionInfoModel> positions)
        {
            lock (Positionlocker)
            {
                foreach (var position in positions)
                {
                    updatePostion(position);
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
        /// Callers must hold Positionlocker. An incoming position updates every selected entry that
        /// matches it on all six keys (stock code, exchange, product, exchange group, asset account
        /// and invest type); a position for an unselected holding is ignored.
        /// </summary>
        private void updatePostion(StockPositionInfoModel position)
        {
            if (SelectedStockPositionInfos == null || SelectedStockPositionInfos.Count == 0)
            {
                return;
            }

            foreach (StockPositionInfo posi in SelectedStockPositionInfos)
            {
                if (posi.StockCodeNo == position.StockCodeNo && posi.Exchange_no == position.Exchange_no
                    && posi.Product_No == position.Product_No && posi.Exch_group_No == position.Exch_group_No
                    && posi.AssetAccoNo == position.AssetAccoNo && posi.Invest_type == position.Invest_type)
                {
                    posi.Update(position);
                }
            }
        }

        #endregion



        #region 账户信息
        private List<AccountModel> SelectedAccountInfos;
        private static readonly object Infoslocker = new object();
        private ObservableCollection<WELVAVEX.Client.DataCenter.Model.OperatorInfoModel> operatorInfos = new ObservableCollection<WELVAVEX.Client.DataCenter.Model.OperatorInfoModel>();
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

                // OperatorInfos is rebuilt on every call, even when the accounts are cleared,
                // which leaves it empty.
                OperatorInfos.Clear();
                foreach (var item in SelectedAccountInfos)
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
                // A copy, so callers can enumerate it while the selection changes.
                return new List<AccountModel>(SelectedAccountInfos);
            }
        }

        private void OperatorInfosAdd(AccountModel item)
        {
            // Operators of each exchange group matching the account are added once per OperatorNo,
            // so two accounts in the same group, or groups sharing an operator, add it a single
            // time. Each entry is a new OperatorInfoModel holding only number and name.
            foreach (var m in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
            {
                if (m.exch_group_no == item.Exch_group_No)
                {
                    foreach (var itemOp in m.OperatorInfoDatas)
                    {
                        if (OperatorInfos.FirstOrDefault(p => p.OperatorNo == itemOp.OperatorNo) == null)
                        {
                            OperatorInfos.Add(new WELVAVEX.Client.DataCenter.Model.OperatorInfoModel { OperatorNo = itemOp.OperatorNo, Operator_name = itemOp.Operator_name });
                        }
                    }
                }
            }
        }

        public ObservableCollection<WELVAVEX.Client.DataCenter.Model.OperatorInfoModel> OperatorInfos
        {
            get { return operatorInfos; }
            set { SetProperty(ref operatorInfos, value); }
        }

        #endregion
    }
}
