
namespace WELVAVEX.Client.DataCenter.RzrqAvailableMarginHelper
{
    public partial class ConfigField
    {
        /// <summary>The keys of the centralized order screen's settings.</summary>
        public static class CentralizedOrderConfigField
        {
            /// <summary>The custom display items (the centralized command screen reads the same key).</summary>
            public const string CustomDisplayItem = "CustomDisplayItem";
        }
    }
}
