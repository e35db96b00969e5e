/*
 * Bindable to-do row with a menu number, menu name and text, whose OpenMenuCmd hands the row
 * itself to the DoOpenMenuEvent listener.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Windows.Input;

namespace WELVAVEX.Client.HomePage.Model
{
    public class TodoListModel : BindableBase
    {
        public int MenuNo { get; set; }

        public string MenuName { get { return _menuName; } set { SetProperty(ref _menuName, value); } }

        private string _menuName;

        public string ToDoInfo { get { return _toDoInfo; } set { SetProperty(ref _toDoInfo, value); } }

        private string _toDoInfo;

        public Action<TodoListModel> DoOpenMenuEvent;

        public ICommand OpenMenuCmd
        {
            get
            {
                if (openMenuCmd == null)
                {
                    // Built once on first read and then reused; the command parameter is ignored
                    // and this row is passed instead, and with no listener set the command does
                    // nothing.
                    openMenuCmd = new DelegateCommand<TodoListModel>((obj) =>
                    {
                        if (DoOpenMenuEvent != null)
                            DoOpenMenuEvent(this);
                    });
                }
                return openMenuCmd;
            }
        }

        private ICommand openMenuCmd;

    }
}
