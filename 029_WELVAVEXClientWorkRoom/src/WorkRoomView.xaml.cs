using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Regions;
using WELVAVEX.Client.Commom.Behavior;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.WorkRoom
{
    /// <summary>
    /// The work room: one tab for each opened screen (the screen region, filled by the menu).
    /// A tab's close button takes its screen out of the region (the menu then uninitializes
    /// it); F5 refreshes the screen in front.
    /// </summary>
    [ViewExport(RegionNames.WorkRoomRegion)]
    public partial class WorkRoomView : UserControl
    {
        public WorkRoomView()
        {
            InitializeComponent();
        }

        [Import]
        public IRegionManager RegionManager { get; set; }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            object screen = ((Button)sender).Tag;
            if (screen != null)
            {
                this.RegionManager.Regions[RegionNames.ScreenRegion].Remove(screen);
            }
        }

        private void WorkRoom_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var screen = this.screens.SelectedItem as PluginBase;
            if (e.Key == Key.F5 && screen != null)
            {
                screen.F5Refresh();
                e.Handled = true;
            }
        }
    }
}
