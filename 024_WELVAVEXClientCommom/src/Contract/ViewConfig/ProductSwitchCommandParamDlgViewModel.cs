using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Contract.ViewConfig
{
    /// <summary>
    /// The settings dialog of the product switch screen (section ProductSwitchLocal): the order
    /// settings, and the target ratio side, which the screen keeps as its template's TargetType on
    /// the trading server (1 buy side, 2 sell side, 0 none). OK saves, and the screen reloads its
    /// settings; the screen also saves the side through DoSave when it changes it.
    /// </summary>
    public partial class ProductSwitchCommandParamDlgViewModel : TraderParamDlgViewModel
    {
        public ProductSwitchCommandParamDlgViewModel()
            : base(ConfigType.ProductSwitchLocal)
        {
            int targetType = SetupTemplateHelper.LoadViewDefualtConfig(null, this.ConfigType).TargetType;
            this.BuyLess = targetType == 1;
            this.SellMore = targetType == 2;
        }

        public bool BuyLess { get; set; }
        public bool SellMore { get; set; }

        public void DoSave()
        {
            this.Save();
        }

        protected override void Save()
        {
            base.Save();
            SetupTemplateModel view = SetupTemplateHelper.LoadViewDefualtConfig(null, this.ConfigType);
            view.TargetType = this.SellMore ? 2 : this.BuyLess ? 1 : 0;
            SetupTemplateHelper.SaveViewDefualtConfig(view, this.ConfigType);
        }
    }
}
