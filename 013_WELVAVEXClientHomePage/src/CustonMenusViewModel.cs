/*
 * Loads a user's shortcut menu groups from the shared custom-menu config entry and shows them as
 * CustonMenuModel items, followed by one placeholder item that only shows an add button. After
 * each change it writes the whole list back. The OptToCustonMenu callback of every item built here
 * points to DoOptCustonMenu, so the open, modify, delete and add buttons all land in one switch.
 * Add, modify and delete go through a dialog or a confirmation; open publishes close and open
 * events for the group's menu numbers. InitVM must run before any command, because adding inserts
 * before the placeholder it creates.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.HomePage.Dialog;
using WELVAVEX.Client.HomePage.Model;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.HomePage
{
    /// <summary>
    /// 常用菜单设置
    /// </summary>
    public class CustonMenusViewModel : LDViewModelBase
    {
        /// <summary>
        /// 菜单隔离符（菜单序号~菜单名称~菜单编号1^菜单编号2...）
        /// </summary>
        char splitValue = '~';
        /// <summary>
        /// Separates the menu numbers inside the third field. For example, index 3, name Orders and
        /// menu numbers 101 and 102 are stored as "3~Orders~101^102".
        /// </summary>
        char splitMenuNo = '^';

        /// <summary>
        /// InitVM replaces this with the ConfigModel held in ConfigCenter's list, or registers a
        /// new one there. DoOptCustonMenu then rewrites the dictionary of that same shared object
        /// before calling SaveConfig.
        /// </summary>
        ConfigModel configlist = new ConfigModel();

        ObservableCollection<CustonMenuModel> _custonMenuInfos = new ObservableCollection<CustonMenuModel>();
        public ObservableCollection<CustonMenuModel> CustonMenuInfos
        {
            get { return _custonMenuInfos; }
            set { SetProperty(ref _custonMenuInfos, value, "CustonMenuInfos"); }
        }
        /// <summary>
        /// Each call appends to CustonMenuInfos without clearing it, so a second call duplicates
        /// every entry and the placeholder.
        /// </summary>
        public void InitVM()
        {
            configlist= ConfigCenter.Instance.ConfigModels.FirstOrDefault(o => o.Config_id == (UInt64)WELVAVEX.Client.DataCenter.ConfigType.CustonMenu);
            if (configlist != null)
            {
                // An entry that has no dictionary gets an empty one, so later saves can fill it;
                // nothing is loaded from it.
                if (configlist.ConfigKeyValue == null)
                {
                    configlist.ConfigKeyValue = new Dictionary<string, string>();
                    Commom.LogHelper.Logger.Info("常用菜单配置值为空！");
                }
                else
                {                   
                    foreach (var item in configlist.ConfigKeyValue)
                    {
                        // Only the dictionary values are parsed; the key is ignored here and is
                        // rebuilt from Index on save. A name containing '~' splits into more than
                        // three parts, so that entry is logged and skipped.
                        string[] strValues = item.Value.Split(splitValue);
                        if (strValues.Count() == 3)
                        {
                            // int.Parse throws FormatException on a non-numeric index or menu
                            // number, which ends InitVM before the placeholder is added.
                            CustonMenuModel modModel = new CustonMenuModel()
                            {
                                Index = int.Parse(strValues[0]),
                                CustonMenuName = strValues[1],
                                AddCustonMenuButton = Visibility.Collapsed,
                                CustonMenuButton=Visibility.Visible
                            };
                            modModel.MenuNos = new List<int>();
                            // A group saved with no menus has an empty third field ("3~Orders~");
                            // RemoveEmptyEntries turns it into an empty list instead of parsing an
                            // empty string.
                            foreach (string menuno in strValues[2].Split(new[] { splitMenuNo }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                modModel.MenuNos.Add(int.Parse(menuno));
                            }
                            modModel.OptToCustonMenu += DoOptCustonMenu;
                            CustonMenuInfos.Add(modModel);
                        }
                        else
                        {
                            Commom.LogHelper.Logger.Info("常用菜单配置值存在问题！" + item.Value);
                        }
                    } 
                }
               

            }
            else
            {
                Commom.LogHelper.Logger.Info("常用菜单为空！");
                // When no entry exists yet, a new one is added to ConfigCenter so the first save
                // has somewhere to write.
                configlist = new ConfigModel()
                {
                    Config_id = (UInt64)WELVAVEX.Client.DataCenter.ConfigType.CustonMenu,
                    ConfigKeyValue = new Dictionary<string, string>()
                };
                ConfigCenter.Instance.ConfigModels.Add(configlist);
            }
            // The placeholder keeps Index 0 and null MenuNos. Its collapsed CustonMenuButton keeps
            // it out of saving, and its add button raises OperType.Add through the same handler.
            CustonMenuModel addModModel = new CustonMenuModel()
            {
                AddCustonMenuButton = Visibility.Visible,
                 CustonMenuButton=Visibility.Collapsed
            };
            addModModel.OptToCustonMenu += DoOptCustonMenu;
            CustonMenuInfos.Add(addModModel);
        }

        #region 菜单操作

        ICommand doAddCustonMenuCmd;
        public ICommand DoAddCustonMenuCmd
        {
            get
            {
                if (doAddCustonMenuCmd == null)
                {
                    // The command parameter is ignored, because Add needs no source item.
                    doAddCustonMenuCmd = new DelegateCommand<object>((obj) => DoOptCustonMenu(null, OperType.Add));
                }
                return doAddCustonMenuCmd;
            }
        }

        /// <summary>
        /// 操作常用菜单
        /// </summary>
        private void  DoOptCustonMenu(CustonMenuModel custonMenu, OperType opterType)
        {
            // Add, Mofidy and Del reach the save below even when the dialog or confirmation is
            // cancelled. NONE returns before saving, and Open skips the save.
            switch (opterType)
            {
                case OperType.NONE:
                    {
                        return;
                    }
                case OperType.Add:
                    {
                        SetCustonMenuDlgViewModel addVm = new SetCustonMenuDlgViewModel(null);
                        if (this.ShowDialog<SetCustonMenuDlgView>(addVm) == true)
                        {
                            // The new index is one more than the largest present, placeholder
                            // included. With entries 0 and 2 the new one gets 3; with only the
                            // placeholder (Index 0) it gets 1. After InitVM, Count is at least 1.
                            addVm.CustonMenuInfo.Index = CustonMenuInfos.Count > 0 ? CustonMenuInfos.Max(o => o.Index) + 1 : 0;
                            addVm.CustonMenuInfo.OptToCustonMenu += DoOptCustonMenu;
                            // Inserting at Count-1 keeps the placeholder last. Without InitVM,
                            // Count-1 would be -1 and Insert would throw.
                            CustonMenuInfos.Insert(CustonMenuInfos.Count-1,addVm.CustonMenuInfo);
                        }
                        break;
                    }
                case OperType.Mofidy:
                    {
                        if (custonMenu != null)
                        {
                            SetCustonMenuDlgViewModel modVM = new SetCustonMenuDlgViewModel(custonMenu);
                            if (this.ShowDialog<SetCustonMenuDlgView>(modVM) == true)
                            {
                              // The dialog's result is matched back to the list by Index, and its
                              // name and menu numbers are copied onto the item found.
                              var modModel= CustonMenuInfos.FirstOrDefault(o => o.Index == modVM.CustonMenuInfo.Index);
                                if (modModel != null)
                                {
                                    modModel.MenuNos = modVM.CustonMenuInfo.MenuNos;
                                    modModel.CustonMenuName = modVM.CustonMenuInfo.CustonMenuName;
                                }
                            }
                        }
                        break;
                    }
                case OperType.Del:
                    {
                        if (custonMenu != null)
                        {
                            if (Confirm("是否删除该常用菜单？", CreateMessageBoxEventArg.DefaultButtonFocus.cancal) == true)
                            {
                                // Entries are found by Index, not by reference, so each Index must
                                // stay unique within the list.
                                CustonMenuModel delModel = CustonMenuInfos.FirstOrDefault(o => o.Index == custonMenu.Index);
                                if (delModel != null)
                                {
                                    CustonMenuInfos.Remove(delModel);                                
                                }
                            }
                        }
                        break;
                    }
                case OperType.Open:
                    {
                        if (custonMenu != null)
                        {
                            var cModel = CustonMenuInfos.FirstOrDefault(o => o.Index == custonMenu.Index);
                            if (cModel != null)
                            {
                                // Subscribers first get one close event for the whole group,
                                // carrying a copy of MenuNos so changes to the published list
                                // leave the model alone. Then they get one open event for each
                                // menu number that SystemFunctionCenter reports as existing, in
                                // stored order.
                                EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.CloseMenuEventArg>>().Publish(new Commom.EventArgs.CloseMenuEventArg()
                                {
                                    MenuList = new List<int>(cModel.MenuNos)
                                });

                                foreach (var menuno in cModel.MenuNos)
                                {
                                    bool exist = SystemFunctionCenter.Instance.IsExistMenuNo(menuno);
                                    if (exist)
                                    {
                                        EventAggregatorHelper.EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<WELVAVEX.Client.Commom.EventArgs.OpenMenuArg>>()
                                            .Publish(new Commom.EventArgs.OpenMenuArg() { MenuId = menuno });
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
            if (opterType != OperType.Open)
            {
                if (configlist.ConfigKeyValue == null)
                {
                    configlist.ConfigKeyValue = new Dictionary<string, string>();
                }
                else
                {
                    // The dictionary is rebuilt from scratch, so deleted groups disappear and the
                    // saved order follows the list.
                    configlist.ConfigKeyValue.Clear();
                }
                foreach (CustonMenuModel refreshItm in CustonMenuInfos)
                {
                    // Only real groups are written; the placeholder's CustonMenuButton is
                    // collapsed.
                    if (refreshItm.CustonMenuButton == Visibility.Visible)
                    {
                        string strMenuNos = string.Empty;
                        foreach (int menuNo in refreshItm.MenuNos)
                        {
                            // Each number is followed by '^', then the last one is cut off: [101,
                            // 102] gives "101^102", and an empty list stays "".
                            strMenuNos += menuNo + splitMenuNo.ToString();
                        }
                        if (refreshItm.MenuNos.Count() > 0)
                        {
                            strMenuNos = strMenuNos.Substring(0, strMenuNos.Length - 1);
                        }
                        // The index string is the key, so Dictionary.Add throws if two groups
                        // share an Index.
                        configlist.ConfigKeyValue.Add(refreshItm.Index.ToString(), refreshItm.Index + splitValue.ToString() + refreshItm.CustonMenuName + splitValue.ToString() + strMenuNos);

                    }
                }
                ConfigCenter.Instance.SaveConfig(WELVAVEX.Client.DataCenter.ConfigType.CustonMenu);
            }
        }
        #endregion
    }
}
