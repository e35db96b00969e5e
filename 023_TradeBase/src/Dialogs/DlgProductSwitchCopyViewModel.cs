/*
 * Backs a dialog for choosing other products to copy the current product switch setup to. The
 * constructor reads the current parameters from the ProductSwitchParamNewCenter singleton. It
 * lists each visible account's product once, leaving out the product already in those parameters,
 * as unchecked multi-combo entries in AccountInfos. OK passes CheckedAccountInfos to the same
 * center's UpdateCopyProduct and closes the dialog with a true result.
 */
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.Model;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.Dialogs
{
    public class DlgProductSwitchCopyViewModel : LDWindowViewModel
    {
        #region 属性

        private ObservableCollection<MultiCbxBaseData> accountInfos;
        public ObservableCollection<MultiCbxBaseData> AccountInfos
        {
            get { return accountInfos; }
            set { SetProperty(ref accountInfos, value, "AccountInfos"); }
        }

        /// <summary>
        /// Starts empty in AccountInit; whatever it holds when OK is pressed is what gets copied
        /// to.
        /// </summary>
        private ObservableCollection<MultiCbxBaseData> checkedAccountInfos;
        public ObservableCollection<MultiCbxBaseData> CheckedAccountInfos
        {
            get { return checkedAccountInfos; }
            set { SetProperty(ref checkedAccountInfos, value, "CheckedAccountInfos"); }
        }
        #endregion

        #region Command

        private ICommand okCmd = null;
        public ICommand OKCmd
        {
            get
            {
                if (okCmd == null)
                    okCmd = new DelegateCommand(DoOk);

                return okCmd;
            }
        }

        public void DoOk()
        {
            ProductSwitchParamNewCenter.GetInstance().UpdateCopyProduct(CheckedAccountInfos);
            // Close runs after the update, so the dialog returns true only after the copy targets
            // have been handed to the center.
            this.Close(true);
        }

        #endregion 

        #region 构造方法

        public DlgProductSwitchCopyViewModel()
        {
            AccountInit();
        }

        #endregion

        #region 方法

        private void AccountInit()
        {
            ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
            List<AccountInfoViewModel> _AccountInfoViewModelList = new List<AccountInfoViewModel>();
            foreach (var item in DC.AccountDC.Ins.AllData().Where(p => p.IsShow))
            {
                AccountInfoViewModel newAccountViewModel = new AccountInfoViewModel();
                newAccountViewModel.Exch_group_No = item.ExchGroup.No;
                newAccountViewModel.ExchGroupName = item.ExchGroup.Name;
                newAccountViewModel.Product_Name = item.Product.Name;
                newAccountViewModel.Product_No = item.Product.No;
                newAccountViewModel.AssetAccoName = item.AssetAccount.Name;
                // Keeps only the first account seen per product number and skips the current
                // product: visible accounts for products 7, 7 and 9 with current product 9 leave
                // one entry, for 7.
                if (_AccountInfoViewModelList.FirstOrDefault(p => p.Product_No == item.Product.No) == null
                   && param.ProductInfo.Product_No != item.Product.No)
                    _AccountInfoViewModelList.Add(newAccountViewModel);
            }

            List<MultiCbxBaseData> baseProductData = new List<MultiCbxBaseData>();
            foreach (var item in _AccountInfoViewModelList)
            {
                // Each entry carries just the product number in IDs and shows the product name.
                baseProductData.Add(new MultiCbxBaseData { IDs = new List<int>() { item.Product_No }, ViewName = item.Product_Name, IsCheck = false });
            }
            AccountInfos = new ObservableCollection<MultiCbxBaseData>(baseProductData);
            CheckedAccountInfos = new ObservableCollection<MultiCbxBaseData>();
        }
        #endregion
    }
}
