/*
 * Backs a dialog that edits one custom menu: its name and an ordered list of menu numbers. The
 * constructor loads the menu and InitMenu splits the available menus into a shown list, ordered by
 * the saved MenuNos, and a hidden list holding the rest. The left, right, select and up/down
 * commands move items between the two lists or reorder the shown list. DoSave checks the name and
 * the shown list, writes the shown order back into MenuNos on the same model instance, and closes
 * the dialog.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.HomePage.Model;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.HomePage.Dialog
{
    /// <summary>
    /// 自定义菜单设置窗体的ViewModel
    /// </summary>
    public class SetCustonMenuDlgViewModel : LDWindowViewModel
    {
        /// <summary>
        /// The model being edited; DoSave rewrites its MenuNos list in place, so the caller's
        /// instance carries the result.
        /// </summary>
        CustonMenuModel custonmenuInfo = new CustonMenuModel();

        /// <summary>
        /// Available menus not in the custom menu; InitMenu fills it and the move commands add to
        /// and remove from it.
        /// </summary>
        ObservableCollection<ParamNameValue> hideColumnInfos = new ObservableCollection<ParamNameValue>();

        /// <summary>
        /// Menus in the custom menu, in display order; DoSave copies this order into MenuNos.
        /// </summary>
        ObservableCollection<ParamNameValue> showColumnInfos = new ObservableCollection<ParamNameValue>();
        ObservableCollection<ParamNameValue> donothingColumnInfos = new ObservableCollection<ParamNameValue>();

        /// <summary>
        /// Current selection in the hidden list, read by DoLeft.
        /// </summary>
        ParamNameValue selectedHideColumnInfo;

        /// <summary>
        /// Current selection in the shown list, read by DoRight, DoUp and DoDown.
        /// </summary>
        ParamNameValue selectedShowColumnInfo;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="custonMenu"></param>
        public SetCustonMenuDlgViewModel(CustonMenuModel custonMenu)
        {
            if (custonMenu == null)
            {
                // A null argument becomes a new model with an empty name, so the later null checks
                // on the model pass and DoSave asks for a name.
                custonMenu = new CustonMenuModel() { CustonMenuName = "" };
            }
            this.CustonMenuInfo = custonMenu;
            // Must run after the model is assigned, because it reads CustonMenuInfo.MenuNos to
            // decide which items are shown.
            InitMenu();
        }

        /// <summary>
        /// 自定义菜单基本信息
        /// </summary>
        public CustonMenuModel CustonMenuInfo
        {
            get { return custonmenuInfo; }
            set
            {
                SetProperty(ref custonmenuInfo, value, "CustonMenuInfo");
            }
        }

        /// <summary>
        /// 隐藏的菜单项
        /// </summary>
        public ObservableCollection<ParamNameValue> HideColumnInfos
        {
            get { return hideColumnInfos; }
            set
            {
                SetProperty(ref hideColumnInfos, value, "HideColumnInfos");
            }
        }

        /// <summary>
        /// 选中隐藏的菜单项
        /// </summary>
        public ParamNameValue SelectedHideColumnInfo
        {
            get { return selectedHideColumnInfo; }
            set
            {
                SetProperty(ref selectedHideColumnInfo, value, "SelectedHideColumnInfo");
            }
        }
        /// <summary>
        /// 显示的菜单项
        /// </summary>
        public ObservableCollection<ParamNameValue> ShowColumnInfos
        {
            get { return showColumnInfos; }
            set
            {
                SetProperty(ref showColumnInfos, value, "ShowColumnInfos");
            }
        }
        /// <summary>
        /// 无变化的菜单项
        /// </summary>
        public ObservableCollection<ParamNameValue> DoNothingColumnInfos
        {
            get { return donothingColumnInfos; }
            set
            {
                SetProperty(ref donothingColumnInfos, value, "DoNothingColumnInfos");
            }
        }
        /// <summary>
        /// 选中显示的菜单项
        /// </summary>
        public ParamNameValue SelectedShowColumnInfo
        {
            get { return selectedShowColumnInfo; }
            set
            {
                SetProperty(ref selectedShowColumnInfo, value, "SelectedShowColumnInfo");
            }
        }

        /// <summary>
        /// 初始化列表
        /// </summary>
        void InitMenu()
        {
            var tempColum = new List<ParamNameValue>();

            // Each menu from HomePageMenuHelper becomes a RemandMenuModel, with its MenuNo as
            // ParamTag and its MenuName as ParamName.
            foreach (var item in HomePageMenuHelper.MenuInfoList)
            {
                tempColum.Add(new RemandMenuModel()
                {
                    ParamTag = item.MenuNo,
                    ParamName = item.MenuName
                });
            }
            //根据所有菜单过滤一次tempColum。

            for (int i = tempColum.Count - 1; i >= 0; i--)
            {
                // Drops menu numbers that SystemFunctionCenter does not report as existing. The
                // loop runs backwards, so a removal never shifts an index that has not been
                // visited yet.
                if (!SystemFunctionCenter.Instance.IsExistMenuNo(tempColum[i].ParamTag))
                {
                    tempColum.Remove(tempColum[i]);
                }
            }

            //分类条件类别
            var show = new List<ParamNameValue>();// 显示的

            if (CustonMenuInfo.MenuNos == null)
            {
                // A model with no list gets an empty one, so the loop below runs zero times and
                // every item ends up hidden.
                CustonMenuInfo.MenuNos = new List<int>();
            }
            // Walks the saved numbers in order, so the shown list keeps the saved order. With
            // MenuNos [5, 2, 9] and available items 2, 5 and 7, the shown list is [5, 2] and the
            // hidden list is [7]. 9 is skipped because it matches nothing, and a repeated number
            // finds nothing the second time because its item was already removed.
            foreach (var menuno in CustonMenuInfo.MenuNos)
            {
                var selectedcolum = tempColum.FirstOrDefault(o => o.ParamTag == menuno);
                if (selectedcolum != null)
                {
                    show.Add(selectedcolum);
                    tempColum.Remove(selectedcolum);
                }
            }
            ShowColumnInfos = new ObservableCollection<ParamNameValue>(show);
            // Preselects the first item, or null when the list is empty.
            SelectedShowColumnInfo = ShowColumnInfos.FirstOrDefault();

            HideColumnInfos = new ObservableCollection<ParamNameValue>(tempColum);
            SelectedHideColumnInfo = HideColumnInfos.FirstOrDefault();
        }

        ICommand rightCommand;

        public ICommand RightCommand
        {
            get
            {
                // The command is created on the first get and cached, so every later read returns
                // the same instance.
                if (rightCommand == null)
                {
                    rightCommand = new DelegateCommand(DoRight);
                }
                return rightCommand;
            }
        }
        /// <summary>
        /// 删除显示
        /// </summary>
        private void DoRight()
        {
            if (SelectedShowColumnInfo != null)
            {
                // The item is appended to the end of the hidden list and then removed from the
                // shown list. It does nothing when no shown item is selected.
                HideColumnInfos.Add(SelectedShowColumnInfo);
                ShowColumnInfos.Remove(SelectedShowColumnInfo);
            }
        }

        ICommand leftCommand;

        public ICommand LeftCommand
        {
            get
            {
                if (leftCommand == null)
                {
                    leftCommand = new DelegateCommand(DoLeft);
                }
                return leftCommand;
            }
        }
        /// <summary>
        /// 添加显示
        /// </summary>
        private void DoLeft()
        {
            if (SelectedHideColumnInfo != null)
            {
                // Mirror of DoRight: the selected hidden item is appended to the end of the shown
                // list, so newly added menus come last.
                ShowColumnInfos.Add(SelectedHideColumnInfo);
                HideColumnInfos.Remove(SelectedHideColumnInfo);
            }
        }

        ICommand upCommand;

        public ICommand UpCommand
        {
            get
            {
                if (upCommand == null)
                {
                    upCommand = new DelegateCommand(DoUp);
                }
                return upCommand;
            }
        }

        /// <summary>
        /// 向上
        /// </summary>
        private void DoUp()
        {
            if (SelectedShowColumnInfo != null)
            {
                var index = ShowColumnInfos.IndexOf(SelectedShowColumnInfo);
                // Index 0 is already at the top and -1 means the item is not in the list, so both
                // are left alone.
                if (index > 0)
                {
                    ShowColumnInfos.Move(index, index - 1);
                    // Selects the moved item again at its new position. For example, the item at
                    // index 2 moves to 1, and element 1 is that same item.
                    SelectedShowColumnInfo = ShowColumnInfos.ElementAt(index - 1);
                }
            }
        }

        ICommand downCommand;

        public ICommand DownCommand
        {
            get
            {
                if (downCommand == null)
                {
                    downCommand = new DelegateCommand(DoDown);
                }
                return downCommand;
            }
        }

        /// <summary>
        /// 向下
        /// </summary>
        private void DoDown()
        {
            if (SelectedShowColumnInfo != null)
            {
                var index = ShowColumnInfos.IndexOf(SelectedShowColumnInfo);
                // The upper bound stops the last item from moving. With 3 items, index 2 stays put
                // and index 1 moves to 2.
                if (index >= 0 && index < ShowColumnInfos.Count - 1)
                {
                    ShowColumnInfos.Move(index, index + 1);
                    SelectedShowColumnInfo = ShowColumnInfos.ElementAt(index + 1);
                }
            }
        }

        ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(DoSave);
                }
                return okCommand;
            }
        }

        ICommand selectHideCommand;
        public ICommand SelectHideCommand
        {
            get
            {
                if (selectHideCommand == null)
                {
                    // The generic command takes the item from the command parameter rather than
                    // from SelectedHideColumnInfo; a null parameter is ignored.
                    selectHideCommand = new DelegateCommand<ParamNameValue>(DoSelectHide);
                }
                return selectHideCommand;
            }
        }
        void DoSelectHide(ParamNameValue obj)
        {
            if (obj != null)
            {
                ShowColumnInfos.Add(obj);
                HideColumnInfos.Remove(obj);
            }
        }

        ICommand selectShowCommand;
        public ICommand SelectShowCommand
        {
            get
            {
                if (selectShowCommand == null)
                {
                    // Same as SelectHideCommand in the other direction: the parameter item goes
                    // from the shown list to the hidden list.
                    selectShowCommand = new DelegateCommand<ParamNameValue>(DoSelectShow);
                }
                return selectShowCommand;
            }
        }
        void DoSelectShow(ParamNameValue obj)
        {
            if (obj != null)
            {
                HideColumnInfos.Add(obj);
                ShowColumnInfos.Remove(obj);
            }
        }
        /// <summary>
        /// 保存并退出
        /// </summary>
        private void DoSave()
        {
            // The name is checked first, then the shown list, and the first failure shows an alert
            // and returns without closing.
            if (CustonMenuInfo.CustonMenuName.Length == 0)
            {
                Alert("请输入组合菜单名！");
                return;
            }
            // A custom menu must contain at least one menu.
            if (ShowColumnInfos.Count == 0)
            {
                Alert("至少需要关联一个菜单！");
                return;
            }
            if (CustonMenuInfo != null && CustonMenuInfo.MenuNos != null)
            {
                if (CustonMenuInfo.MenuNos == null)
                {
                    CustonMenuInfo.MenuNos = new List<int>();
                }
                else
                {
                    // The existing list is cleared and refilled rather than replaced, so anything
                    // holding that list reference sees the new order.
                    CustonMenuInfo.MenuNos.Clear();
                }
                foreach (var item in ShowColumnInfos)
                {
                    // The stored numbers follow the current order of ShowColumnInfos, including
                    // any moves made with Up and Down.
                    CustonMenuInfo.MenuNos.Add(item.ParamTag);
                }
            }

            // Reached only after both checks pass, and closes the dialog with true.
            this.Close(true);
        }
    }
}
