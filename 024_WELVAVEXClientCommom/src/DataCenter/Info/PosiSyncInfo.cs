using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.DataCenter.Info
{
    /// <summary>
    /// An asset account whose positions the multi-account screens sync (PosiSyncConfirmDlgView):
    /// its company, product and asset account, and the sync's outcome (SyncMsg).
    /// </summary>
    public partial class PosiSyncInfo : BindableBase
    {
        private string syncMsg;

        public PosiSyncInfo(global::WELVAVEX.Client.DataCenter.Info.AccountInfo accountInfo)
        {
            CoNo = System.Convert.ToInt32((object)accountInfo.CoNo ?? 0);
            ProductNo = accountInfo.ProductNo;
            ProductName = accountInfo.ProductName;
            AssetAccoNo = accountInfo.AssetAccoNo;
            AssetAccoName = accountInfo.AssetAccoName;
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
