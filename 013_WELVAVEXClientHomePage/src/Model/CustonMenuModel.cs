/*
 * Holds one shortcut menu group for binding: its index, name, menu numbers and which of two
 * buttons shows. Its four commands do no work themselves. Each one calls the OptToCustonMenu
 * callback with this model and an OperType, and the owning view model decides what that means. A
 * model whose callback is unset ignores every command.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace WELVAVEX.Client.HomePage.Model
{
    /// <summary>
    /// 常用菜单
    /// </summary>
   public class CustonMenuModel : BindableBase
    {
       /// <summary>
       /// 序号
       /// </summary>
       public int Index
       {
           // The owning view model uses Index to find, update and delete the group and saves the
           // group under it, so it must be unique within a list. As an auto-property it raises no
           // change notification.
           get;
           set;
       }
       string _custonMenuName;
       /// <summary>
       /// 菜单名称
       /// </summary>
      public  string CustonMenuName
       {
           get
           {
               return _custonMenuName;
           }
           set
           {
               SetProperty(ref _custonMenuName, value, "CustonMenuName");
           }
       }
       /// <summary>
       /// The view model sets this to Visible for real groups and Collapsed for the add
       /// placeholder. It saves only groups where this is Visible.
       /// </summary>
       Visibility _CustonMenuButton;
      public Visibility CustonMenuButton
       {
           get
           {
               return _CustonMenuButton;
           }
           set
           {
               SetProperty(ref _CustonMenuButton, value, "CustonMenuButton");
           }
       }
      /// <summary>
      /// The reverse of CustonMenuButton: Visible only on the add placeholder.
      /// </summary>
      Visibility _AddCustonMenuButton;
      public Visibility AddCustonMenuButton
      {
          get
          {
              return _AddCustonMenuButton;
          }
          set
          {
              SetProperty(ref _AddCustonMenuButton, value, "AddCustonMenuButton");
          }
      }
       /// <summary>
       /// 菜单号集合
       /// </summary>      
       public List<int> MenuNos { get; set; }

       #region 菜单操作

       /// <summary>
       /// This is a public delegate field rather than an event, so plain assignment replaces the
       /// handler while += adds one. The view model attaches its handler with +=.
       /// </summary>
       public Action<CustonMenuModel, OperType> OptToCustonMenu;


        ICommand doOpenCustonMenuCmd;
        public ICommand DoOpenCustonMenuCmd
        {
            get
            {
                if (doOpenCustonMenuCmd == null)
                {
                    // The command parameter is ignored; the model always passes itself.
                    doOpenCustonMenuCmd = new DelegateCommand<object>(new Action<object>(DoOpenCustonMenu));
                }
                return doOpenCustonMenuCmd;
            }
        }
        /// <summary>
        /// The open, modify, delete and add handlers differ only in the OperType they pass.
        /// </summary>
        private void DoOpenCustonMenu(object custonMenu)
        {
            if (null != OptToCustonMenu)
            {
                OptToCustonMenu(this, WELVAVEX.Client.Commom.Enums.OperType.Open);
            }
        }

        ICommand doModCustonMenuCmd;
        public ICommand DoModCustonMenuCmd
        {
            get
            {
                if (doModCustonMenuCmd == null)
                {
                    doModCustonMenuCmd = new DelegateCommand<object>(new Action<object>(DoModCustonMenu));
                }
                return doModCustonMenuCmd;
            }
        }        
        private void DoModCustonMenu(object custonMenu)
        {
            if (null != OptToCustonMenu)
            {
                OptToCustonMenu(this, WELVAVEX.Client.Commom.Enums.OperType.Mofidy);
            }
        }

        ICommand doDelCustonMenuCmd;
        public ICommand DoDelCustonMenuCmd
        {
            get
            {
                if (doDelCustonMenuCmd == null)
                {
                    doDelCustonMenuCmd = new DelegateCommand<object>(new Action<object>(DoDelCustonMenu));
                }
                return doDelCustonMenuCmd;
            }
        }
        private void DoDelCustonMenu(object custonMenu)
        {
            if (null != OptToCustonMenu)
            {
                OptToCustonMenu(this, WELVAVEX.Client.Commom.Enums.OperType.Del);
            }
        }
        ICommand doAddCustonMenuCmd;
        public ICommand DoAddCustonMenuCmd
        {
            get
            {
                if (doAddCustonMenuCmd == null)
                {
                    doAddCustonMenuCmd = new DelegateCommand<object>(new Action<object>(DoAddCustonMenu));
                }
                return doAddCustonMenuCmd;
            }
        }
        /// <summary>
        /// Raised from the placeholder's add button. This model is passed, but the handler's Add
        /// branch does not use it.
        /// </summary>
        private void DoAddCustonMenu(object custonMenu)
        {
            if (null != OptToCustonMenu)
            {
                OptToCustonMenu(this, WELVAVEX.Client.Commom.Enums.OperType.Add);
            }
        }
        #endregion
    }
}
