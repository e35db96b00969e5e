using System.Windows;

namespace WELVAVEX.Client.Commom.WinAPIs
{
    /// <summary>
    /// The margin command summary's modify dialog (015's MultiRzrqCommandModifyViewModel): the
    /// commands with a new quantity and price to edit and their time span; the first OK sends the
    /// changes and shows each one's outcome with the counts, the second closes.
    /// </summary>
    public partial class MultiRzrqCommandModifyView : Window
    {
        public MultiRzrqCommandModifyView()
        {
            this.InitializeComponent();
        }
    }
}
