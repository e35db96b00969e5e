using System.Windows;
using Telerik.Windows.Controls;

namespace LD.BoostCore
{
    /// <summary>
    /// The password change dialog: DialogResult is true once the password is changed.
    /// </summary>
    public partial class SysSettingView : RadWindow
    {
        public SysSettingView()
        {
            InitializeComponent();
            this.DataContext = new SysSettingViewModel();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (((SysSettingViewModel)this.DataContext).ChangePassword(this.oldPwd.Password, this.newPwd.Password, this.confirmPwd.Password))
            {
                this.DialogResult = true;
            }
        }
    }
}
