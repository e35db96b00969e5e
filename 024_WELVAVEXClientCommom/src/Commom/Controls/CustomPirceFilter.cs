/*
 * Builds the price filter bar in code as one horizontal row: a label, a comparison combo box, a
 * percent ratio box and two command buttons. Each of these is bound by path to whatever view model
 * becomes the DataContext, so the control keeps no state of its own and only works through those
 * properties and commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace WELVAVEX.Client.Commom.Controls
{
    /// <summary>
    /// The price filter bar of the order and strategy summary screens. Its DataContext is the
    /// screen's price filter view model: a comparison (DirTypeInfos/DirTypeInfo, shown by
    /// Name_type), a ratio to the current price (Ratio), and FilterCommand/ClearFilterCommand.
    /// </summary>
    public class CustomPirceFilter : UserControl
    {
        public CustomPirceFilter()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };

            panel.Children.Add(new TextBlock { Text = "委托价与当前价", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) });

            var dirBox = new ComboBox { Width = 80, DisplayMemberPath = "Name_type" };
            dirBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("DirTypeInfos"));
            // TwoWay, so picking an item writes the chosen comparison back to DirTypeInfo, while
            // the items themselves come from DirTypeInfos.
            dirBox.SetBinding(Selector.SelectedItemProperty, new Binding("DirTypeInfo") { Mode = BindingMode.TwoWay });
            panel.Children.Add(dirBox);

            var ratioBox = new TextBox { Width = 60, Margin = new Thickness(4, 0, 0, 0) };
            // PropertyChanged pushes each keystroke to Ratio at once, so pressing the filter
            // button uses the typed value even while the box still has focus.
            ratioBox.SetBinding(TextBox.TextProperty, new Binding("Ratio") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            panel.Children.Add(ratioBox);
            panel.Children.Add(new TextBlock { Text = "%", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 4, 0) });

            var filterButton = new Button { Content = "过滤", Margin = new Thickness(4, 0, 0, 0) };
            filterButton.SetBinding(Button.CommandProperty, new Binding("FilterCommand"));
            panel.Children.Add(filterButton);

            var clearButton = new Button { Content = "清除", Margin = new Thickness(4, 0, 0, 0) };
            clearButton.SetBinding(Button.CommandProperty, new Binding("ClearFilterCommand"));
            panel.Children.Add(clearButton);

            // The panel becomes the whole content; with no DataContext set, the bindings stay
            // empty and the buttons have no command.
            Content = panel;
        }
    }
}
