using System.Linq;
using WELVAVEX.Client.DataCenter.MsgDC;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.HomePage
{
    /// <summary>
    /// The names of the menus that the home page's rows link to, from the menu list of the home
    /// page (HomePageMenuHelper.MenuInfoList).
    /// </summary>
    public class MenuHelper
    {
        public static MenuHelper Instance { get; } = new MenuHelper();

        /// <summary>
        /// The name of menu menuNo; empty for a number that no menu has.
        /// </summary>
        public string GetMenuName(int menuNo)
        {
            MenuInfo menu = HomePageMenuHelper.MenuInfoList?.FirstOrDefault(o => o != null && o.MenuNo == menuNo);
            return menu == null ? string.Empty : menu.MenuName;
        }
    }
}
