using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.Agent.Message.Base
{
    /// <summary>
    /// The settings dialog of the product switch command screen (section ProductSwitchNewView): OK
    /// saves, and the screen reloads its settings.
    /// </summary>
    public partial class ProductSwitchCommandNewParamDlgViewModel : TraderParamDlgViewModel
    {
        public ProductSwitchCommandNewParamDlgViewModel()
            : base(ConfigType.ProductSwitchNewView)
        {
        }
    }
}
