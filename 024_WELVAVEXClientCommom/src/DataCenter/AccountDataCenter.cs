using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter.Model;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The accounts (capital) of one desk, kept by product, asset account and exchange group:
    /// look-ups for the screens, loads through AccountLoader, and pushed capital changes on the
    /// desk's capital feeds, each of which replaces the kept account and raises OnAccountUpdated.
    /// </summary>
    public partial class AccountDataCenter
    {
        private readonly Dictionary<string, AccountModel> accounts = new Dictionary<string, AccountModel>();
        private readonly List<string> accountOrder = new List<string>();
        private readonly string[] capitalTopics;

        public AccountDataCenter(params string[] capitalTopics)
        {
            this.capitalTopics = capitalTopics;
        }

        public event Action<AccountModel> OnAccountUpdated;
        public event Action<List<AccountModel>> OnAccountsUpdated;
        public event Action<ClientType, AccountModel, bool, string> OnAccountForQueryUpdated;
        public event Action<ClientType, List<AccountModel>, bool, string> OnCalcAccountForQueryUpdated;
        public event Action<List<ProductNavDataModel>> OnAccountProductNAVUpdated;

        /// <summary>Reads the desk's accounts from the server; null keeps the kept ones.</summary>
        public Func<List<AccountModel>> AccountLoader { get; set; }

        public List<ProductNavDataModel> ProductsNav { get; set; } = new List<ProductNavDataModel>();

        private static string KeyOf(AccountModel a)
        {
            return KeyOf(a.Product_No, a.AssetAccoNo, a.Exch_group_No);
        }

        private static string KeyOf(int productNo, double assetAccoNo, int exchGroupNo)
        {
            return productNo + "|" + assetAccoNo + "|" + exchGroupNo;
        }

        public List<AccountModel> GetAccounts()
        {
            lock (accounts)
            {
                return accountOrder.Select(k => accounts[k]).ToList();
            }
        }

        public List<AccountModel> GetAllAccounts()
        {
            return GetAccounts();
        }

        /// <summary>The first kept account of this asset account.</summary>
        public AccountModel GetAccount(double assetAccoNo)
        {
            return GetAccounts().FirstOrDefault(a => a.AssetAccoNo == assetAccoNo);
        }

        /// <summary>The reverse repo fee terms of the desk's asset accounts, as loaded.</summary>
        public List<global::WELVAVEX.Client.Commom.Helper.ReverseFeeFactor> ReverseFeeFactors { get; set; } = new List<global::WELVAVEX.Client.Commom.Helper.ReverseFeeFactor>();

        public List<global::WELVAVEX.Client.Commom.Helper.ReverseFeeFactor> GetReverseFeeFactor() { return ReverseFeeFactors; }

        /// <summary>Keeps the loaded accounts in place of those with the same key; OnAccountsUpdated.</summary>
        public void ReceiveAccounts(List<AccountModel> received)
        {
            received = received ?? new List<AccountModel>();
            lock (accounts)
            {
                foreach (AccountModel a in received)
                {
                    Keep(a);
                }
            }
            OnAccountsUpdated?.Invoke(received);
        }

        /// <summary>One changed account (pushed): kept in place of the one with its key; OnAccountUpdated.</summary>
        public void UpdateAccount(AccountModel account)
        {
            if (account == null)
            {
                return;
            }
            lock (accounts)
            {
                Keep(account);
            }
            OnAccountUpdated?.Invoke(account);
        }

        /// <summary>The products' net values; OnAccountProductNAVUpdated.</summary>
        public void UpdateProductsNav(List<ProductNavDataModel> navs)
        {
            ProductsNav = navs ?? new List<ProductNavDataModel>();
            OnAccountProductNAVUpdated?.Invoke(ProductsNav);
        }

        /// <summary>A record pushed on a feed; false for a feed or record this center does not keep.</summary>
        public bool OnPush(string topic, object record)
        {
            var account = record as AccountModel;
            if (account == null || !capitalTopics.Contains(topic))
            {
                return false;
            }
            UpdateAccount(account);
            return true;
        }

        /// <summary>Reloads all accounts (through AccountLoader).</summary>
        public void ReqSecuCash()
        {
            Func<List<AccountModel>> loader = AccountLoader;
            if (loader != null)
            {
                ReceiveAccounts(loader());
            }
        }

        /// <summary>Reloads the accounts and hands on this one as changed.</summary>
        public void ReqSecuCash(int exchGroupNo, int productNo, double assetAccoNo)
        {
            ReqSecuCash();
            AccountModel account = Find(exchGroupNo, productNo, assetAccoNo);
            if (account != null)
            {
                OnAccountUpdated?.Invoke(account);
            }
        }

        /// <summary>Reloads the accounts and answers the screen of this client type (a ClientType number) with this one.</summary>
        public void ReqSecuCash(int exchGroupNo, int productNo, double assetAccoNo, int clientType)
        {
            QueryCash((ClientType)clientType, exchGroupNo, productNo, assetAccoNo);
        }

        /// <summary>Reloads the accounts and answers the screen with all of them.</summary>
        public void ReqMulitSecuCash(ClientType clientType)
        {
            ReqSecuCash();
            OnCalcAccountForQueryUpdated?.Invoke(clientType, GetAccounts(), true, "");
        }

        /// <summary>Reloads the accounts and answers the screen with this one (or a failure).</summary>
        public void QueryCash(ClientType clientType, int exchGroupNo, int productNo, double assetAccoNo)
        {
            ReqSecuCash();
            AccountModel account = Find(exchGroupNo, productNo, assetAccoNo);
            OnAccountForQueryUpdated?.Invoke(clientType, account, account != null, account != null ? "" : "未找到账户资金");
        }

        private AccountModel Find(int exchGroupNo, int productNo, double assetAccoNo)
        {
            lock (accounts)
            {
                AccountModel account;
                return accounts.TryGetValue(KeyOf(productNo, assetAccoNo, exchGroupNo), out account) ? account : null;
            }
        }

        private void Keep(AccountModel a)
        {
            string key = KeyOf(a);
            if (!accounts.ContainsKey(key))
            {
                accountOrder.Add(key);
            }
            accounts[key] = a;
        }
    }
}
