using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Info
{
    /// <summary>
    /// The position sync of the multi-account screens (PosiSyncConfirmDlgView): the asset accounts
    /// to sync; OK asks the server to sync each one's positions (pubL.2.34), marks each reply's row
    /// (a refusal keeps the server's message, which goes to the message log too) and counts it,
    /// then closes with true; Cancel closes with false.
    /// </summary>
    public partial class PosiSyncConfirmDlgViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<PosiSyncInfo> syncInfos = new ObservableCollection<PosiSyncInfo>();

        public PosiSyncConfirmDlgViewModel()
        {
            TitilText = "持仓同步确认";
        }

        public ObservableCollection<PosiSyncInfo> SyncInfos
        {
            get { return syncInfos; }
            set { SetProperty(ref syncInfos, value); }
        }

        public void ShowConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Info.PosiSyncInfo> posiSyncInfos)
        {
            SyncInfos = new ObservableCollection<PosiSyncInfo>(posiSyncInfos);
            SuccessCount = 0;
            FailCount = 0;
        }

        protected override void DoConfirm()
        {
            foreach (PosiSyncInfo info in new List<PosiSyncInfo>(SyncInfos))
            {
                var dto = new ReqFuncpubL_2_34DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                dto.co_no = info.CoNo;
                dto.pd_no = info.ProductNo;
                dto.asset_acco_no = info.AssetAccoNo;
                RowRequests.Send(dto, (req, reply) =>
                {
                    info.SyncMsg = req.IsSuccess ? "持仓同步成功" : "持仓同步失败" + req.ErrorInfo;
                    if (!req.IsSuccess)
                    {
                        global::WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(info.AssetAccoName + info.SyncMsg);
                    }
                    CountReply(req.IsSuccess);
                });
            }
            Close(true);
        }
    }
}
