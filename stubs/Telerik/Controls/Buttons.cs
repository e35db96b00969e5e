// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls, not available here): only the members that TelreVik calls, written from its callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A button: WPF's Button with the looks of the default style.
    /// </summary>
    public class RadButton : Button
    {
        static RadButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadButton), new FrameworkPropertyMetadata(typeof(Button)));
        }
    }

    /// <summary>
    /// A two-state (or three-state) button: WPF's ToggleButton.
    /// </summary>
    public class RadToggleButton : ToggleButton
    {
        static RadToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadToggleButton), new FrameworkPropertyMetadata(typeof(ToggleButton)));
        }
    }

    /// <summary>
    /// A radio button: WPF's RadioButton.
    /// </summary>
    public class RadRadioButton : RadioButton
    {
        static RadRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadRadioButton), new FrameworkPropertyMetadata(typeof(RadioButton)));
        }
    }
}
