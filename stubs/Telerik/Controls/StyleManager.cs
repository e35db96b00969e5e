// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A named look for the controls. XAML names one by a string ("Office_Black").
    /// </summary>
    [TypeConverter(typeof(ThemeConverter))]
    public class Theme
    {
        public Theme(string name)
        {
            this.Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return this.Name;
        }
    }

    /// <summary>
    /// The Windows 8 look.
    /// </summary>
    public class Windows8Theme : Theme
    {
        public Windows8Theme()
            : base("Windows8")
        {
        }
    }

    /// <summary>
    /// Reads a theme from its name.
    /// </summary>
    public class ThemeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var name = value as string;
            if (name == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            return name == "Windows8" ? new Windows8Theme() : new Theme(name);
        }
    }

    /// <summary>
    /// The colours of the Windows 8 look.
    /// </summary>
    public class Windows8Palette
    {
        public static Windows8Palette Palette { get; } = new Windows8Palette();

        /// <summary>
        /// The colour of marks and text on the main background.
        /// </summary>
        public Color MarkerColor { get; set; } = Colors.Black;
    }

    /// <summary>
    /// The theme of the whole program, and of single controls.
    /// </summary>
    public static class StyleManager
    {
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(StyleManager),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static Theme ApplicationTheme { get; set; }

        public static Theme GetTheme(DependencyObject element)
        {
            return (Theme)element.GetValue(ThemeProperty) ?? ApplicationTheme;
        }

        public static void SetTheme(DependencyObject element, Theme value)
        {
            element.SetValue(ThemeProperty, value);
        }
    }
}
