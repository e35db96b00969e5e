using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Regions;

namespace WELVAVEX.Client.Commom.Behavior
{
    /// <summary>
    /// Region behaviour (registered by the bootstrapper for every region): when a region is made,
    /// the views exported with [ViewExport] for that region's name are created by the container
    /// and added to it, so the shell's regions fill themselves from the catalog.
    /// </summary>
    public class AutoPopulateExportedViewsBehavior : RegionBehavior
    {
        [ImportMany(ViewExportAttribute.ContractName, typeof(object))]
        public IEnumerable<Lazy<object, IDictionary<string, object>>> RegisteredViews { get; set; }

        protected override void OnAttach()
        {
            if (this.RegisteredViews == null)
            {
                return;
            }
            foreach (var view in this.RegisteredViews.Where(v => ViewExportAttribute.RegionOf(v.Metadata) == this.Region.Name))
            {
                if (!this.Region.Views.Contains(view.Value))
                {
                    this.Region.Add(view.Value);
                }
            }
        }
    }
}
