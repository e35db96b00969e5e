using WELVAVEX.Client.Contract.Common;
using WELVAVEX.Client.Contract.Data;
using WELVAVEX.Client.Contract.Manager;
using WELVAVEX.Client.DataCenter.DataCache;
using WELVAVEX.Client.FuturesSpot.ViewModel;
using WELVAVEX.Client.MessageManager.CommonMessage;
using WELVAVEX.Client.MessageManager.CommonMessage.Model;
using WELVAVEX.Client.Util;
using WELVAVEX.ClientPlugin;
using WELVAVEX.sdk.common.Contract.Data;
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
            // Loads the XAML markup and assigns named elements such as commandDataGrid, so those
            // fields stay null until this call returns.
            InitializeComponent();
        }
    }
}
