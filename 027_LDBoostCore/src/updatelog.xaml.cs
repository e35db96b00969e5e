using System;
using System.Windows;
using System.Xml;

namespace LD.BoostCore
{
    /// <summary>
    /// Shown once after the login when the client's version (SysVersion of LiveUpdate.xml) is
    /// not the one of the last run (LastLiveUpdate.xml): tells the version now installed.
    /// </summary>
    public partial class updatelog : Window
    {
        public updatelog()
        {
            InitializeComponent();
            this.versionText.Text = "客户端已更新至版本：" + ReadVersion("LiveUpdate.xml");
        }

        private static string ReadVersion(string file)
        {
            try
            {
                var doc = new XmlDocument();
                doc.Load(file);
                var files = doc.DocumentElement.GetElementsByTagName("Files");
                return files.Count > 0 ? ((XmlElement)files[0]).GetAttribute("SysVersion") : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
