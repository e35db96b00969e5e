/*
 * Lets a grid call ViewModelBase.UpdateAggregates as its own method, passing itself along with the
 * plugin id and owner unchanged.
 */
using Telerik.Windows.Controls;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// ViewModelBase.UpdateAggregates called on the grid.
    /// </summary>
    public static class GridViewExtensions
    {
        public static void UpdateAggregates(this RadGridView gridView, object pluginID, object owner)
        {
            ViewModelBase.UpdateAggregates(gridView, pluginID, owner);
        }
    }
}
