using System.Windows;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.Common
{
    /// <summary>
    /// A toggle button that switches one choice on or off (bound through IsChecked).
    /// </summary>
    public class RadToggleChangeButton : RadToggleButton
    {
        static RadToggleChangeButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadToggleChangeButton), new FrameworkPropertyMetadata(typeof(ToggleButton)));
        }
    }
}
