using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.DataCenter.Info
{
    public partial class AccountInfo
    {
        /// <summary>The contract number of the account's futures or option holdings.</summary>
        public string ContractNo { get; set; }
        /// <summary>
        /// The account row of a kept account (AccountData, as AccountDC keeps it; null gives an empty
        /// row): its numbers and names, its product and exchange group, and its capital as loaded
        /// (CapitalDC.Futu for a futures asset account, type 2, else CapitalDC.Secu).
        /// </summary>
        public AccountInfo(object arg0)
        {
            AccountData account = arg0 as AccountData;
            if (account == null)
            {
                return;
            }
            ProductData product = account.Product;
            ExchGroupData exchGroup = account.ExchGroup;
            ProductNo = product.No;
            CoNo = product.CoNo;
            AssetAccoNo = (int)account.AssetAccount.No;
            AssetAccoType = (int)account.AssetAccount.Type;
            AssetAccoName = account.AssetAccount.Name;
            ExchGroupNo = exchGroup.No;
            ExchGroupName = AccountDC.Ins.GetExchGroupName(exchGroup.No);
            UpdatePorduct(product);
            UpdateExchGroup(exchGroup);
            CapitalDC store = AssetAccoType == 2 ? CapitalDC.Futu : CapitalDC.Secu;
            CapitalData capital = store.GetCapital(ProductNo, AssetAccoNo, ExchGroupNo);
            if (capital != null)
            {
                UpdateCapital(capital);
            }
        }

        public double AllAsset { get; set; }
        public string AssetAccoName { get; set; }
        public int AssetAccoNo { get; set; }
        public int AssetAccoType { get; set; }
        public double Available { get; set; }
        public double BeginAmt { get; set; }
        public double BeginEvaluNAVAsset { get; set; }
        public double BeginNAV { get; set; }
        public double CommandAvailable { get; set; }
        public double CommNoLimitPriceRatio { get; set; }
        public dynamic CoNo { get; set; }
        public string CustomDisplayValue { get; set; }
        public string ExchGroupName { get; set; }
        public int ExchGroupNo { get; set; }
        public int ExterCommFlag { get; set; }
        public double FirstAsset { get; set; }
        public double HKAvailable { get; set; }
        public double HKCommandAvailable { get; set; }
        public double LoanReturnAvailable { get; set; }
        public double NAV { get; set; }
        public double PdAllAsset { get; set; }
        public double ProductBeginEvaluNAVAsset { get; set; }
        public double ProductEvaluNAVAsset { get; set; }
        public double ProductFirstAsset { get; set; }
        public string ProductName { get; set; }
        public double ProductNAV { get; set; }
        public int ProductNo { get; set; }
        public double ReferAvailable { get; set; }
        public double ReferHKAvailable { get; set; }
        public string StringName { get; set; }
        public double TodayPandl { get; set; }
        public double TotalPayabAmt { get; set; }
        public double TotalReceAmt { get; set; }
        public double TradeCaptAmt { get; set; }

        /// <summary>Takes the pushed capital of this account: its available, order-available and command-available amounts.</summary>
        public void UpdateCapital(global::WELVAVEX.Client.DataCenter.Data.CapitalData capital)
        {
            Available = capital.Available;
            CommandAvailable = capital.AvailableCommand;
            HKAvailable = capital.HkAvailable;
            HKCommandAvailable = capital.HkAvailableCommand;
            BeginAmt = capital.BeginAmt;
            // What an order may spend (the order screens' available funds, as CommandAvailable is a command's).
            ReferAvailable = Available;
            ReferHKAvailable = HKAvailable;
        }

        /// <summary>Takes the pushed exchange group: its net asset.</summary>
        public void UpdateExchGroup(global::WELVAVEX.Client.DataCenter.Data.ExchGroupData exchGroup)
        {
            NAV = exchGroup.NavAsset;
        }

        /// <summary>Takes the pushed account: its capital, when it carries one.</summary>
        public void UpdateAccount(global::WELVAVEX.Client.DataCenter.Data.AccountData account)
        {
            if (account.Capital != null)
            {
                UpdateCapital((global::WELVAVEX.Client.DataCenter.Data.CapitalData)account.Capital);
            }
        }

        /// <summary>Takes the pushed product: its name and net asset.</summary>
        public void UpdatePorduct(global::WELVAVEX.Client.DataCenter.Data.ProductData product)
        {
            ProductName = product.Name;
            ProductNAV = product.NavAsset;
        }
    }
}
