// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls, not available here): only the members that TelreVik calls, written from its callers.
namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Gives the controls their texts; the program sets its own manager, which overrides
    /// GetStringOverride.
    /// </summary>
    public class LocalizationManager
    {
        public static LocalizationManager Manager { get; set; } = new LocalizationManager();

        public string GetString(string key)
        {
            return this.GetStringOverride(key) ?? key;
        }

        public virtual string GetStringOverride(string key)
        {
            return null;
        }
    }
}
