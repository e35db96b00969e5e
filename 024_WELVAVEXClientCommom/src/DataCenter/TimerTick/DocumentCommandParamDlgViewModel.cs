using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    /// <summary>
    /// The settings of the document command task (section DocumentCommandParam): the folder of the
    /// command files, the interval the task reads it at (seconds), and which positions a file
    /// clears (securities, funds, bonds, convertible bonds). OK saves them; the task reads them
    /// when it starts.
    /// </summary>
    public partial class DocumentCommandParamDlgViewModel : TraderParamDlgViewModel
    {
        public DocumentCommandParamDlgViewModel()
            : base(ConfigType.DocumentCommandParam)
        {
            ConfigCenter config = ConfigCenter.Instance;
            this.FilePath = config.GetConfigStr(this.ConfigType, "FilePath");
            this.DocOrderFileQueryInterval = config.GetConfigInt(this.ConfigType, "DocOrderFileQueryInterval", 5);
            this.IsSecuClearPosi = config.GetConfigBool(this.ConfigType, "IsSecuClearPosi", false);
            this.IsFundClearPosi = config.GetConfigBool(this.ConfigType, "IsFundClearPosi", false);
            this.IsBondClearPosi = config.GetConfigBool(this.ConfigType, "IsBondClearPosi", false);
            this.IsConvBondClearPosi = config.GetConfigBool(this.ConfigType, "IsConvBondClearPosi", false);
        }

        public string FilePath { get; set; }
        public int DocOrderFileQueryInterval { get; set; }
        public bool IsSecuClearPosi { get; set; }
        public bool IsFundClearPosi { get; set; }
        public bool IsBondClearPosi { get; set; }
        public bool IsConvBondClearPosi { get; set; }

        protected override void Save()
        {
            ConfigCenter config = ConfigCenter.Instance;
            config.SetConfigStr(this.ConfigType, "FilePath", (this.FilePath ?? "").Trim());
            config.SetConfigInt(this.ConfigType, "DocOrderFileQueryInterval", this.DocOrderFileQueryInterval);
            config.SetConfigBool(this.ConfigType, "IsSecuClearPosi", this.IsSecuClearPosi);
            config.SetConfigBool(this.ConfigType, "IsFundClearPosi", this.IsFundClearPosi);
            config.SetConfigBool(this.ConfigType, "IsBondClearPosi", this.IsBondClearPosi);
            config.SetConfigBool(this.ConfigType, "IsConvBondClearPosi", this.IsConvBondClearPosi);
            config.SaveConfig(this.ConfigType);
        }
    }
}
