/*
 * Holds shared selection state for switch execution in a lazily created singleton. It keeps
 * selected buy and sell command lists, buy and sell info lists for normal and basket modes, and
 * selected accounts per client type. Setters copy the incoming collection into a new
 * ObservableCollection, so adding or removing items in the caller's collection later does not
 * change what is stored. The client type values 55, 56 and 57 choose which slot is read or
 * written.
 */
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.TradingInfo;
using TradeBase;

namespace WELVAVEX.Client.SwitchExe
{
    public class SwitchExeSelectedCommandDataCenter
    {
        /// <summary>
        /// Guards only the first creation of the instance.
        /// </summary>
        private static readonly object locker = new object();
        private static readonly object Infoslocker = new object();

        private static SwitchExeSelectedCommandDataCenter instance;
        /// <summary>
        /// Stored as copies; null means never set, and GetSelectedCommandInfos treats null as
        /// empty.
        /// </summary>
        private ObservableCollection<StockCommandInfo> SelectedBuyCommandInfos;
        private ObservableCollection<StockCommandInfo> SelectedSellCommandInfos;

        /// <summary>
        /// Private, so instances come only from GetInstance; the three account lists start empty,
        /// so GetSelectAccounts does not return null for 55, 56 or 57.
        /// </summary>
        private SwitchExeSelectedCommandDataCenter()
        {
            AccountInfos = new ObservableCollection<AccountItem>();
            SellAccountInfos = new ObservableCollection<AccountItem>();
            BuyAccountInfos = new ObservableCollection<AccountItem>();
        }

        public static SwitchExeSelectedCommandDataCenter GetInstance()
        {
            // Double-checked creation: the outer test skips the lock once the instance exists, and
            // the inner test stops two threads that both saw null from each building one.
            if (instance == null)
                lock (locker)
                {
                    if (instance == null)
                        instance = new SwitchExeSelectedCommandDataCenter();
                }
            return instance;
        }

        /// <summary>
        ///     合并前使用
        /// </summary>
        public bool SetSelectedCommandInfos(ObservableCollection<StockCommandInfo> CommandInfos, bool IsBuy,
            int ClientType)
        {
            lock (Infoslocker)
            {
                // A null argument stores an empty collection rather than null; IsBuy chooses the
                // slot, ClientType is not read, and the method always returns true.
                if (IsBuy)
                {
                    if (CommandInfos == null)
                        SelectedBuyCommandInfos = new ObservableCollection<StockCommandInfo>();
                    else SelectedBuyCommandInfos = new ObservableCollection<StockCommandInfo>(CommandInfos);
                }
                else
                {
                    if (CommandInfos == null)
                    {
                        SelectedSellCommandInfos = new ObservableCollection<StockCommandInfo>();
                    }
                    else
                        SelectedSellCommandInfos = new ObservableCollection<StockCommandInfo>(CommandInfos);
                }
            }
            return true;
        }

        public ObservableCollection<StockCommandInfo> GetSelectedCommandInfos()
        {
            // Starts from a copy of the buy list, and Union then adds sell items not already
            // present by default equality. For example, buy {A, B} and sell {B, C} give {A, B, C};
            // if neither list is set, the result is empty.
            var result = new ObservableCollection<StockCommandInfo>();
            if (SelectedBuyCommandInfos != null)
                result = new ObservableCollection<StockCommandInfo>(SelectedBuyCommandInfos);
            if (SelectedSellCommandInfos != null)
                result = new ObservableCollection<StockCommandInfo>(result.Union(SelectedSellCommandInfos));

            return result;
        }

        #region Add

        /// <summary>
        /// These four lists are null until the matching SetSelectedListInfos or
        /// ReSetSeletedListInfos call.
        /// </summary>
        public ObservableCollection<BuyCommandInfo> SelectedBuyInfos { get; private set; }
        public ObservableCollection<SellCommandInfo> SelectedSellInfos { get; private set; }

        public ObservableCollection<SellCommandInfo> BasketSelectedSellInfos { get; private set; }

        public ObservableCollection<BuyCommandInfo> BasketSelectedBuyInfos { get; private set; }


        public void SetSelectedListInfos(ObservableCollection<SellCommandInfo> CommandInfos, int ClientType)
        {
            lock (Infoslocker)
            {
                // 57 writes the basket sell list and any other value writes the normal one; a null
                // argument returns without changing either list.
                if (ClientType == 57)
                {
                    if (CommandInfos == null)
                        return;
                    BasketSelectedSellInfos = new ObservableCollection<SellCommandInfo>(CommandInfos);
                }
                else
                {
                    if (CommandInfos == null)
                        return;
                    SelectedSellInfos = new ObservableCollection<SellCommandInfo>(CommandInfos);
                }
            }
        }

        public void SetSelectedListInfos(ObservableCollection<BuyCommandInfo> CommandInfos, int ClientType)
        {
            lock (Infoslocker)
            {
                // 56 writes the basket buy list and any other value writes the normal one; a null
                // argument leaves both lists untouched.
                if (ClientType == 56)
                {
                    if (CommandInfos == null)
                        return;
                    BasketSelectedBuyInfos = new ObservableCollection<BuyCommandInfo>(CommandInfos);
                }
                else
                {
                    if (CommandInfos == null)
                        return;
                    SelectedBuyInfos = new ObservableCollection<BuyCommandInfo>(CommandInfos);
                }
            }
        }

        /// <summary>
        /// Replaces the chosen list with a new empty collection rather than clearing it, so a
        /// collection a caller already holds keeps its items.
        /// </summary>
        public void ReSetSeletedListInfos(bool IsBuy, int ClientType)
        {
            lock (Infoslocker)
            {
                if (IsBuy)
                {
                    if (ClientType == 56)
                        BasketSelectedBuyInfos = new ObservableCollection<BuyCommandInfo>();
                    else SelectedBuyInfos = new ObservableCollection<BuyCommandInfo>();
                }
                else
                {
                    if (ClientType == 57)
                        BasketSelectedSellInfos = new ObservableCollection<SellCommandInfo>();
                    else SelectedSellInfos = new ObservableCollection<SellCommandInfo>();
                }
            }
        }

        #endregion

        #region 账户信息

        private ObservableCollection<AccountItem> AccountInfos { get; set; }

        private ObservableCollection<AccountItem> SellAccountInfos { get; set; }

        private ObservableCollection<AccountItem> BuyAccountInfos { get; set; }

        /// <summary>
        /// Returns the stored collection itself rather than a copy, so callers share it until
        /// SetSelectAccounts replaces it; other values get a fresh empty collection.
        /// </summary>
        public ObservableCollection<AccountItem> GetSelectAccounts(int clientType)
        {
            switch (clientType)
            {
                case 56:
                    return BuyAccountInfos;
                case 57:
                    return SellAccountInfos;
                case 55:
                    return AccountInfos;
                default:
                    return new ObservableCollection<AccountItem>();
            }
        }

        /// <summary>
        /// Copies accountInfos into the slot for 55, 56 or 57; any other value stores nothing.
        /// </summary>
        public void SetSelectAccounts(ObservableCollection<AccountItem> accountInfos, int clientType)
        {
            switch (clientType)
            {
                case 56:
                    BuyAccountInfos = new ObservableCollection<AccountItem>(accountInfos);
                    break;
                case 57:
                    SellAccountInfos = new ObservableCollection<AccountItem>(accountInfos);
                    break;
                case 55:
                    AccountInfos = new ObservableCollection<AccountItem>(accountInfos);
                    break;
            }
        }

        #endregion
    }
}
