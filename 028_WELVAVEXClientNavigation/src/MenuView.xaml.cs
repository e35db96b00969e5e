using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Behavior;

namespace WELVAVEX.Client.Navigation
{
    /// <summary>
    /// The list of screens in the shell's menu region; a double click or Enter opens the
    /// selected one.
    /// </summary>
    [ViewExport(RegionNames.MenuRegion)]
    public partial class MenuView : UserControl
    {
        [ImportingConstructor]
        public MenuView(MenuViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }

        private void Entries_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.OpenSelected();
        }

        private void Entries_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.OpenSelected();
            }
        }

        private void OpenSelected()
        {
            ((MenuViewModel)this.DataContext).OpenCommand.Execute(this.entries.SelectedItem);
        }
    }
}
