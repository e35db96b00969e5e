/*
 * Backs a dialog that lets the user pick one sheet from a list and confirm it. Assigning Infos
 * selects the first sheet, so a non-empty list starts with a selection. OK shows an alert and
 * keeps the dialog open when nothing is selected; otherwise it closes the dialog with a true
 * result.
 */
using WELVAVEX.Client.Basket.Model;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class SheetSelectDlgViewModel : BasketDlgParamModel
    {
        private ObservableCollection<SheetModel> infos;
        private SheetModel _SelectedItem;
        private ICommand _oKCommand;

        public SheetSelectDlgViewModel()
        {
        }
        public ObservableCollection<SheetModel> Infos
        {
            get
            {
                // Created on first read so bindings never see null; this creation raises no
                // property change.
                if (infos == null)
                {
                    infos = new ObservableCollection<SheetModel>();
                }
                return infos;
            }
            set
            {
                SetProperty(ref infos, value, "Infos");
                // An empty list leaves SelectedItem null, which DoOk rejects.
                if (value != null)
                {
                    SelectedItem = value.FirstOrDefault();
                }
            }
        }

        public SheetModel SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            set
            {
                SetProperty(ref _SelectedItem, value, "SelectedItem");
            }
        }

        /// <summary>
        /// 确定命令
        /// </summary>
        public ICommand OKCommand
        {
            get 
            {
                if (_oKCommand == null)
                {
                    _oKCommand = new DelegateCommand(DoOk);
                }
                return _oKCommand;
            }
        }

        private void DoOk()
        {
            if (SelectedItem == null)
            {
                Alert("请选择一个Sheet!");
                return;
            }

            Close(true);
        }
    }
    /// <summary>
    /// Pairs a sheet's position with its name.
    /// </summary>
    public class SheetModel
    {
        public SheetModel(int index ,  string sheetname)
        {
            Index = index;
            SheetName = sheetname;
        }
        public int Index
        {
            get;
            set;
        }
        public string SheetName
        {
            get;
            set;
        }
    }
}
