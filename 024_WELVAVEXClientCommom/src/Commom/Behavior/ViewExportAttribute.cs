using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace WELVAVEX.Client.Commom.Behavior
{
    /// <summary>
    /// Exports a view for the region named RegionName; AutoPopulateExportedViewsBehavior puts it
    /// there when the region is made.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewExportAttribute : ExportAttribute
    {
        public const string ContractName = "WELVAVEX.Client.Commom.Behavior.RegionView";

        public ViewExportAttribute(string regionName)
            : base(ContractName, typeof(object))
        {
            this.RegionName = regionName;
        }

        public string RegionName { get; private set; }

        public static string RegionOf(IDictionary<string, object> metadata)
        {
            object name;
            return metadata != null && metadata.TryGetValue("RegionName", out name) ? name as string : null;
        }
    }
}
