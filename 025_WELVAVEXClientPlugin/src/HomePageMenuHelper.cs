using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.MsgDC;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// The menus the home page can link to (its custom menus and its reminders): one per menu of
    /// the signed-in operator's menu functions (SystemFunctionCenter, loaded after sign-in), with
    /// the menu's number and name, in the order they were loaded.
    /// </summary>
    public partial class HomePageMenuHelper
    {
        public static List<MenuInfo> MenuInfoList
        {
            get
            {
                List<MenuInfo> menus = new List<MenuInfo>();
                List<FuncpubL_3_1Model> functions = SystemFunctionCenter.Instance.SystemFunctionModels ?? new List<FuncpubL_3_1Model>();
                foreach (FuncpubL_3_1Model function in functions)
                {
                    if (function == null || menus.Any(m => m.MenuNo == function.Menu_no))
                    {
                        continue;
                    }
                    menus.Add(new MenuInfo { MenuNo = function.Menu_no, MenuName = function.Menu_name });
                }
                return menus;
            }
        }
    }
}
