using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// The settings dialog of the futures/spot open-position query: which products it hides,
    /// kept as the screen reads them (ShowProductConfig of its section: "product-flag" entries
    /// separated by '|', flag 1 hidden). OK saves, and the screen rebuilds its product list.
    /// </summary>
    public partial class FutuStockOpenInfoViewParamDlgViewModel : TraderParamDlgViewModel
    {
        public FutuStockOpenInfoViewParamDlgViewModel()
            : base(ConfigType.期现对冲_红枪查询)
        {
            string[] saved = ConfigCenter.Instance.GetConfigStr(this.ConfigType, "ShowProductConfig").Split('|');
            this.Products = AccountDataCenterManager.Instance.InStockAccountDataCenter.ProductsNav.Select(nav => new ProductShow
            {
                Pd_No = nav.Pd_No,
                Name = AccountDC.Ins.GetProductName(nav.Pd_No),
                IsHide = saved.Any(entry => entry == nav.Pd_No + "-1"),
            }).ToList();
        }

        /// <summary>
        /// One product of the list, shown or hidden.
        /// </summary>
        public class ProductShow
        {
            public int Pd_No { get; set; }
            public string Name { get; set; }
            public bool IsHide { get; set; }
        }

        public List<ProductShow> Products { get; private set; }

        protected override void Save()
        {
            string text = string.Join("|", this.Products.Select(p => p.Pd_No + "-" + (p.IsHide ? "1" : "0")));
            ConfigCenter.Instance.SetConfigStr(this.ConfigType, "ShowProductConfig", text);
            ConfigCenter.Instance.SaveConfig(this.ConfigType);
        }
    }
}
