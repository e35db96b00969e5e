using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// The settings dialog of the group position trade screen (section 组合交易, the section its
    /// orders carry): OK saves, Cancel keeps nothing.
    /// </summary>
    public partial class StockGroupPosiParamSetViewModel : TraderParamDlgViewModel
    {
        public StockGroupPosiParamSetViewModel()
            : base(ConfigType.组合交易)
        {
        }
    }
}
