/*
 * Code-behind for a user control whose layout is defined in XAML and built by InitializeComponent
 * in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.MultiAccountOrder
{
    /// <summary>
    /// 方向按钮的代码
    /// </summary>
    public partial class TargetButton : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TargetButton()
        {
            InitializeComponent();
        }
    }
}
