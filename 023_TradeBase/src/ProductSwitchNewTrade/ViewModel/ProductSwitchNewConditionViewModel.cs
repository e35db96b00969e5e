/*
 * Drives the condition panel of a product switch screen: the user picks a dimension (product, code
 * 1, or individual stock, code 3), an account entry and a checked set of stocks. Each choice is
 * pushed into the shared ProductSwitchParamNewCenter singleton and announced through Prism
 * PubSubEvents. Construction runs Init, which selects the first dimension and so, through the
 * AccountDimension setter, fills the account list and publishes a first event. The stock list is
 * built from the StockInfos the center holds once the add-stock dialog returns true. Each item's
 * check handler keeps CheckedStockCodeInfos and the center in step, and UnInit pushes an empty
 * selection back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.Commom.LogHelper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using TradeBase.Dialogs;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.EventArg;
using TradeBase.ProductSwitchNewTrade.Model;

namespace TradeBase.ProductSwitchNewTrade.ViewModel
{
    public class ProductSwitchNewConditionViewModel : LDWindowViewModel
    {
        #region Field
        private OrderQtyTypeInfo _accountDimension;
        private bool showProductInfos = false;
        private ObservableCollection<MultiCbxBaseData> stockCodeInfos;
        /// <summary>
        /// Subset of StockCodeInfos that is currently ticked; after DoAddStockCommand it holds the
        /// same item objects, not copies.
        /// </summary>
        private ObservableCollection<MultiCbxBaseData> checkedStockCodeInfos;

        /// <summary>
        /// Account entries kept across InitAccountInfo calls and never cleared here, so entries
        /// added under one dimension stay after the user switches to another.
        /// </summary>
        private readonly List<AccountInfoViewModel> AccountsInfosList = new List<AccountInfoViewModel>();
        private readonly ConfigType ctype = ConfigType.ProductSwitch_Setup;
        #endregion

        #region 降维选项
        private ObservableCollection<OrderQtyTypeInfo> _accountDimensions = new ObservableCollection<OrderQtyTypeInfo>();
        public ObservableCollection<OrderQtyTypeInfo> AccountDimensions
        {
            get { return _accountDimensions; }
            set { SetProperty(ref _accountDimensions, value); }
        }

        public OrderQtyTypeInfo AccountDimension
        {
            get { return _accountDimension; }
            set
            {
                // The center update and the event happen only on a real change, but ShowDisplay
                // and InitAccountInfo run on every assignment, so re-selecting the same dimension
                // still re-scans the accounts.
                if (SetProperty(ref _accountDimension, value))
                {
                    ProductSwitchParamNewCenter.GetInstance().UpdateAccountDimension(value);

                    EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>().Publish(
                                    new SwitchProductNewPosiInfoEventArg()
                                    {
                                        AccountInfo = AccountInfo,
                                        AccountDimension = AccountDimension
                                    });

                }
                ShowDisplay(value);
                InitAccountInfo(value.Qty_type);

            }

        }

        public event StockCommandExeViewModel.ControlFocusHandler ControlFocusEvent;
        #endregion

        #region 账户信息
        private ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set { SetProperty(ref accountInfos, value); }
        }

        private AccountInfoViewModel accountInfo = new AccountInfoViewModel();
        public AccountInfoViewModel AccountInfo
        {
            get { return accountInfo; }
            set
            {
                SetProperty(ref accountInfo, value);

                // The center is told on every assignment, null included, while the event is
                // published only for a non-null account, so clearing the selection changes shared
                // state without an event.
                ProductSwitchParamNewCenter.GetInstance().UpdateProduct(value);
                if (value != null)
                {
                    EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>().Publish(
                                         new SwitchProductNewPosiInfoEventArg()
                                         {
                                             AccountInfo = AccountInfo,
                                             AccountDimension = AccountDimension
                                         });
                }
            }
        }

        /// <summary>
        /// ProductInfo选中
        /// </summary>
        public bool ShowProductInfos
        {
            get
            {
                return showProductInfos;
            }

            set
            {
                SetProperty(ref showProductInfos, value);
            }
        }

        public ObservableCollection<MultiCbxBaseData> StockCodeInfos
        {
            get { return stockCodeInfos; }
            set { SetProperty(ref stockCodeInfos, value); }
        }

        public ObservableCollection<MultiCbxBaseData> CheckedStockCodeInfos
        {
            get { return checkedStockCodeInfos; }
            set
            {
                SetProperty(ref checkedStockCodeInfos, value);
                // Publishes on every assignment, with IsChangeStockInfos set; ticking single items
                // does not pass through here but through TempItem_CheckChangedHandler, which
                // publishes a different event.
                EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>().Publish(
                                    new SwitchProductNewPosiInfoEventArg()
                                    {
                                        AccountInfo = AccountInfo,
                                        AccountDimension = AccountDimension,
                                        IsChangeStockInfos = true
                                    });
            }
        }

        public DelegateCommand<object> DownExpandCommand { get; private set; }
        private void OnDownExpandCommandExecuted(object obj)
        {
            // Going through the setter passes null to the center without publishing; the view is
            // then asked to focus the AccountInfo control.
            AccountInfo = null;
            ControlFocusEvent("AccountInfo");
        }

        private ICommand addStockCommand;
        public ICommand AddStockCommand
        {
            get
            {
                if (addStockCommand == null)
                {
                    addStockCommand = new DelegateCommand(DoAddStockCommand);
                }
                return addStockCommand;
            }
        }
        public void DoAddStockCommand()
        {
            DlgProductSwitchStockInfosAddViewModel viewModel = new DlgProductSwitchStockInfosAddViewModel(StockCodeInfos);

            bool? dialogRet = ShowDialog<DlgProductSwitchStockInfosAddView>(viewModel);
            // Only an explicit true continues; false or null leaves both stock lists untouched.
            // The stocks are read from the center's param, not from viewModel.
            if (dialogRet.HasValue && dialogRet == true)
            {
                var temps = ProductSwitchParamNewCenter.GetInstance().GetParam().StockInfos;

                ObservableCollection<MultiCbxBaseData> multiCbxBaseDatas = new ObservableCollection<MultiCbxBaseData>();
                foreach (var temp in temps)
                {
                    MultiCbxBaseData multiCbxBaseData = new MultiCbxBaseData();
                    // Rows without a code are skipped with a warning, so the list can be shorter
                    // than StockInfos.
                    if (temp.StockCode == null || temp.StockCode == "")
                    {
                        Logger.Warn("产品调仓个股维度存在标的没输入的票！");
                        continue;
                    }

                    // IDs packs code, exchange number and weight in that order, e.g. code "000001"
                    // on exchange 1 with weight 5 gives [1, 1, 5]; leading zeros are lost and the
                    // code must parse as an int.
                    multiCbxBaseData.IDs = new List<int>() { int.Parse(temp.StockCode), temp.ExchangeNo, temp.Weight };
                    multiCbxBaseData.ViewName = temp.StockName;
                    multiCbxBaseData.IsCheck = true;
                    // This subscription is what keeps CheckedStockCodeInfos in step when the user
                    // unticks or reticks the item later.
                    multiCbxBaseData.CheckChangedHandler += TempItem_CheckChangedHandler;
                    multiCbxBaseDatas.Add(multiCbxBaseData);
                }

                StockCodeInfos = new ObservableCollection<MultiCbxBaseData>(multiCbxBaseDatas);
                // Both collections hold the same items, so everything starts ticked; separate
                // collections let the handler remove items without shrinking StockCodeInfos. This
                // setter publishes before the center is updated below, and a second plain event
                // follows.
                CheckedStockCodeInfos = new ObservableCollection<MultiCbxBaseData>(multiCbxBaseDatas);

                ProductSwitchParamNewCenter.GetInstance().UpdateSelectStockCodes(CheckedStockCodeInfos);

                EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>().Publish(
                                     new SwitchProductNewPosiInfoEventArg()
                                     {
                                         AccountInfo = AccountInfo,
                                         AccountDimension = AccountDimension
                                     });
            }
        }

        private void TempItem_CheckChangedHandler(object sender, bool e)
        {
            MultiCbxBaseData multiCbxBaseData = sender as MultiCbxBaseData;
            // Unticking removes the item (nothing happens if absent); ticking adds it only when
            // missing, so it is never duplicated. Re-added items go to the end, so order can
            // differ from StockCodeInfos.
            if (!e)
            {
                CheckedStockCodeInfos.Remove(multiCbxBaseData);
            }
            else if (!CheckedStockCodeInfos.Contains(multiCbxBaseData))
            {
                CheckedStockCodeInfos.Add(multiCbxBaseData);
            }

            ProductSwitchParamNewCenter.GetInstance().UpdateSelectStockCodes(CheckedStockCodeInfos);

            // The event carries no data; it only signals that the ticked set changed after the
            // center was updated.
            EventAggregator.GetEvent<PubSubEvent<SwitchProductCheckCodesInfoEventArg>>().Publish(new SwitchProductCheckCodesInfoEventArg());
        }
        #endregion

        #region 初始化
        public ProductSwitchNewConditionViewModel()
        {
            Init();
        }

        public void Init()
        {
            DownExpandCommand = new DelegateCommand<object>(OnDownExpandCommandExecuted);
            // DimensionInit assigns AccountDimension, which fills the account list and publishes;
            // StockCodeInfos stays null until the next line.
            DimensionInit();
            StockCodeInfos = new ObservableCollection<MultiCbxBaseData>();

        }

        #region 维度
        private void DimensionInit()
        {
            AccountDimensions = new ObservableCollection<OrderQtyTypeInfo>();
            OrderQtyTypeInfo orderQtyTypeInfo = new OrderQtyTypeInfo("产品", 1);
            AccountDimensions.Add(orderQtyTypeInfo);
            orderQtyTypeInfo = new OrderQtyTypeInfo("个股", 3);
            AccountDimensions.Add(orderQtyTypeInfo);

            // Picks the product entry (Qty_type 1), which runs the setter: center update, event,
            // ShowProductInfos true, then InitAccountInfo(1).
            AccountDimension = AccountDimensions.FirstOrDefault();

        }
        #endregion

        public void ShowDisplay(OrderQtyTypeInfo accountDimension)
        {

            //调整信息
            ShowProductInfos = false;

            // ShowProductInfos was reset just above and becomes true only for 1; 3 and any other
            // value leave it false.
            switch (accountDimension.Qty_type)
            {
                case 1:
                    ShowProductInfos = true;
                    break;

                case 3:

                    break;
                default:
                    break;
            }
        }

        #region 账户

        public void InitAccountInfo(int level)
        {
            // Only accounts with IsShow set are listed; each becomes a candidate entry that is
            // kept only if its key is new.
            foreach (AccountData account in AccountDC.Ins.AllData().Where(p => p.IsShow))
            {
                AccountInfoViewModel accountInfo = new AccountInfoViewModel()
                {
                    Exch_group_No = account.ExchGroup.No,
                    ExchGroupName = account.ExchGroup.Name,
                    Product_Name = account.Product.Name,
                    Product_No = account.Product.No,
                    AssetAccoName = account.AssetAccount.Name,
                };

                AccountInfoViewModel tempInfo = accountInfo;
                // Levels 1 and 3 key on product number, level 2 on exchange group number, any
                // other level on group, product and asset account together. E.g. at level 1, two
                // visible accounts of product 10 in groups A and B give one entry, the first met.
                if (level == 1 || level == 3)
                {
                    accountInfo.NeedShowExch_group = false;
                    accountInfo.NeedShowProduct = true;

                    tempInfo = AccountsInfosList.FirstOrDefault(p => p.Product_No == account.Product.No);
                }
                else if (level == 2)
                {
                    accountInfo.NeedShowExch_group = true;
                    accountInfo.NeedShowProduct = false;

                    tempInfo = AccountsInfosList.FirstOrDefault(p => p.Exch_group_No == account.ExchGroup.No);
                }
                else
                {
                    accountInfo.NeedShowExch_group = true;
                    accountInfo.NeedShowProduct = false;

                    tempInfo = AccountsInfosList.FirstOrDefault(p => p.Exch_group_No == account.ExchGroup.No
                                                                  && p.Product_No == account.Product.No
                                                                  && p.AssetAccoNo == account.AssetAccount.No);
                }
                // A match from this call or an earlier one drops the candidate, so an existing
                // entry keeps the NeedShow flags it got when first added.
                if (tempInfo == null)
                {

                    AccountsInfosList.Add(accountInfo);
                }
            }

            // A fresh collection goes to the view and the center; later additions to
            // AccountsInfosList reach them only on the next call.
            AccountInfos = new ObservableCollection<AccountInfoViewModel>(AccountsInfosList);
            ProductSwitchParamNewCenter.GetInstance().UpdateAccountInfos(AccountInfos);
            #endregion


        }

        #endregion

        #region 卸载
        public override void UnInit()
        {
            base.UnInit();
            // Both assignments run their setters: the empty AccountInfo is non-null, so it is
            // published, and the empty checked list publishes with IsChangeStockInfos before the
            // center receives it.
            AccountInfo = new AccountInfoViewModel();
            CheckedStockCodeInfos = new ObservableCollection<MultiCbxBaseData>();
            ProductSwitchParamNewCenter.GetInstance().UpdateSelectStockCodes(CheckedStockCodeInfos);
        }
        #endregion
    }
}
