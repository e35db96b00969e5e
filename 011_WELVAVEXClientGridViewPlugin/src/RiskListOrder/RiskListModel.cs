/*
 * A BindableBase subclass that declares nothing beyond an empty parameterless constructor.
 */
namespace WELVAVEX.Client.GridViewPlugin.RiskListOrder
{
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.DataCenter.Data;
    using WELVAVEX.Client.DataCenter.DC;
    using Microsoft.Practices.Prism.Mvvm;

    public class RiskListModel : BindableBase
    {
        public RiskListModel()
        {
        }
    }
}
