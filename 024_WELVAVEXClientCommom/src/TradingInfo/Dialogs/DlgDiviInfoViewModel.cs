using System.Collections.ObjectModel;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    /// <summary>
    /// The home page's dividend notice (DlgDiviInfoView, shown from a to-do row): the rows of one
    /// notice type, each account's bonus shares and cash dividend of a stock; OK closes it.
    /// </summary>
    public partial class DlgDiviInfoViewModel : BaseOrderHintViewModel
    {
        public DlgDiviInfoViewModel(global::WELVAVEX.Client.TradingInfo.Dialogs.DiviInfo[] divilist)
        {
            this.TitilText = divilist.Length > 0 ? "分红送股(" + divilist[0].Opor + ")" : "分红送股";
            this.DiviInfos = new ObservableCollection<DiviInfo>(divilist);
        }

        public ObservableCollection<DiviInfo> DiviInfos { get; private set; }
    }
}
