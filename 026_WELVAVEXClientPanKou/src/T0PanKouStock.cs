/*
 * Adds a tick list under the inherited quote panel. It is an ItemsControl bound to the
 * DataContext's Quotations, and each item is a horizontal row of Time, PriceText and Volume cells,
 * each 64 wide and right-aligned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WELVAVEX.Client.PanKou
{
    /// <summary>
    /// The T+0 screens' quote panel: the levels, and under them the latest ticks (the
    /// DataContext's Quotations, StockQuotationItem rows: time, price, volume).
    /// </summary>
    public class T0PanKouStock : CommandPanKouHang
    {
        public T0PanKouStock()
        {
            var row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            foreach (var path in new[] { "Time", "PriceText", "Volume" })
            {
                var cell = new FrameworkElementFactory(typeof(TextBlock));
                cell.SetBinding(TextBlock.TextProperty, new Binding(path));
                cell.SetValue(FrameworkElement.WidthProperty, 64.0);
                cell.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
                row.AppendChild(cell);
            }
            var ticks = new ItemsControl { ItemTemplate = new DataTemplate { VisualTree = row }, Margin = new Thickness(4) };
            ticks.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Quotations"));
            DockPanel.SetDock(ticks, Dock.Bottom);
            // Inserted at index 0 because a DockPanel fills its remaining space with its last
            // child. The book stays last and takes the space the bottom-docked list leaves.
            this.Layout.Children.Insert(0, ticks);
        }
    }
}
