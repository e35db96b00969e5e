/*
 * Code-behind for a WPF window based on LDWindowView, holding no logic beyond loading its
 * XAML-defined content.
 */
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Windows;
using System.Windows.Controls;

namespace WELVAVEX.Client.FuturesSpot
{
    /// <summary>
    /// HedgingCombinationManageDlgView.xaml 的交互逻辑
    /// </summary>
    public partial class HedgingCombinationManageDlgView : LDWindowView
    {
        public HedgingCombinationManageDlgView()
        {
            // Builds the controls declared in the matching XAML, so it must run before any of them
            // are used.
            InitializeComponent();
        }
    }
}
