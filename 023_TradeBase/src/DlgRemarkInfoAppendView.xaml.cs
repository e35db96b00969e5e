/*
 * Window view whose code-behind only builds its markup-defined content through
 * InitializeComponent.
 */
using WELVAVEX.ClientPlugin;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace TradeBase
{
    public partial class DlgRemarkInfoAppendView : LDWindowView
    {
        public DlgRemarkInfoAppendView()
        {
            InitializeComponent();
        }
    }
}
