using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.DataCenter.Info
{
    /// <summary>
    /// The capital sync of the multi-account screens (CapitSyncConfirmDlgView): the asset accounts
    /// to sync; OK asks the server to sync each one's capital (pubL.2.33), marks each reply's row
    /// (a refusal keeps the server's message, which goes to the message log too) and counts it,
    /// then closes with true; Cancel closes with false.
    /// </summary>
    public partial class CapitSyncConfirmDlgViewModel : BaseOrderHintViewModel
    {
        private ObservableCollection<CapitSyncInfo> syncInfos = new ObservableCollection<CapitSyncInfo>();

        public CapitSyncConfirmDlgViewModel()
        {
            TitilText = "资金同步确认";
        }

        public ObservableCollection<CapitSyncInfo> SyncInfos
        {
            get { return syncInfos; }
            set { SetProperty(ref syncInfos, value); }
        }

        public void ShowConfirm(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Info.CapitSyncInfo> capitSyncInfos)
        {
            SyncInfos = new ObservableCollection<CapitSyncInfo>(capitSyncInfos);
            SuccessCount = 0;
            FailCount = 0;
        }

        protected override void DoConfirm()
        {
            foreach (CapitSyncInfo info in new List<CapitSyncInfo>(SyncInfos))
            {
                var dto = new ReqFuncpubL_2_33DTO(OperatorManager.Instance.GetOperatorInfo().CommonDTO);
                dto.co_no = info.CoNo;
                dto.pd_no = info.ProductNo;
                dto.asset_acco_no = info.AssetAccoNo;
                RowRequests.Send(dto, (req, reply) =>
                {
                    info.SyncMsg = req.IsSuccess ? "资金同步成功" : "资金同步失败" + req.ErrorInfo;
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
