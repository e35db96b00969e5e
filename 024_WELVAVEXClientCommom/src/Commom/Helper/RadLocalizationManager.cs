using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// The program's texts for the Telerik controls (set as LocalizationManager.Manager before
    /// any window is built). The controls' texts are set in the program's XAML, and no control
    /// asks the manager for one, so every key stays as it is.
    /// </summary>
    public class RadLocalizationManager : LocalizationManager
    {
    }
}
