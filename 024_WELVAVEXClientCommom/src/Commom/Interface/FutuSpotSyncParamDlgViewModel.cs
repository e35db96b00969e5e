using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// The settings dialog of the futures and spot sync order and futures roll order screens (the
    /// screen's section: Type25, UFOTStraddle): OK saves.
    /// </summary>
    public partial class FutuSpotSyncParamDlgViewModel : TraderParamDlgViewModel
    {
        public FutuSpotSyncParamDlgViewModel(ConfigType configType)
            : base(configType)
        {
        }
    }
}
