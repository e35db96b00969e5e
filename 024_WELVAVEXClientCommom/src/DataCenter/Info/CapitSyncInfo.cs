using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.DataCenter.Info
{
    /// <summary>
    /// An asset account whose capital the multi-account screens sync (CapitSyncConfirmDlgView):
    /// its company, product and asset account, and the sync's outcome (SyncMsg).
    /// </summary>
    public partial class CapitSyncInfo : BindableBase
    {
        private string syncMsg;

        public CapitSyncInfo(global::WELVAVEX.Client.DataCenter.Info.AccountInfo accountInfo)
            : this((object)accountInfo.CoNo, accountInfo.ProductNo, accountInfo.ProductName, accountInfo.AssetAccoNo, accountInfo.AssetAccoName)
        {
        }

        public CapitSyncInfo(object opor_co_no, int product_No, string product_Name, int assetAccoNo, string assetAccoName)
        {
            CoNo = System.Convert.ToInt32(opor_co_no ?? 0);
            ProductNo = product_No;
            ProductName = product_Name;
            AssetAccoNo = assetAccoNo;
            AssetAccoName = assetAccoName;
        }

        public int CoNo { get; set; }
        public int ProductNo { get; set; }
        public string ProductName { get; set; }
        public int AssetAccoNo { get; set; }
        public string AssetAccoName { get; set; }

        /// <summary>The sync's outcome: done, or the server's message.</summary>
        public string SyncMsg
        {
            get { return syncMsg; }
            set { SetProperty(ref syncMsg, value); }
        }
    }
}
