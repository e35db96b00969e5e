using System.Windows;

namespace WELVAVEX.Client.Commom.Model
{
    /// <summary>
    /// The futures and spot command modify dialog (010's FutuSpotCommandModifyDlgViewModel): each
    /// side's commands with a new quantity and price to edit and the commands' time span; the
    /// first OK sends the changes and shows each one's outcome with the counts, the second closes.
    /// </summary>
    public partial class FutuSpotCommandModifyDlgView : Window
    {
        public FutuSpotCommandModifyDlgView()
        {
            this.InitializeComponent();
        }
    }
}
