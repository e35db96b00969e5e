/*
 * Keeps a sell list and a buy list of positions for a product switch. Each list is a tree with one
 * parent row per product account and one child row per stock. Generated rows arrive through the
 * event aggregator and are merged into working copies, which are then copied into the bound
 * collections. Commands clear, delete, add and select rows, and a calculation event with model 4
 * hands both lists to a command preview. After each change, UpdateDiff recomputes the totals and
 * pushes them and the lists into the shared ProductSwitchParamNewCenter instance, and most changes
 * also publish a SwitchProductNewListChangePosiEventArg.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using TradeBase.BaseInfo;
using TradeBase.Dialogs;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.EventArg;
using TradeBase.ProductSwitchNewTrade.Model;
using TradeBase.ProductSwitchNewTrade.View;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;

using ViewModelBase = WELVAVEX.ClientPlugin.ViewModelBase;

namespace TradeBase.ProductSwitchNewTrade.ViewModel
{
    public class ProductSwitchListNewViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the user's answer to the overwrite prompt in CheckOtherList; it is reused for
        /// every later conflict while showTips is false, and a null answer counts as a refusal.
        /// </summary>
        public Boolean? getDiff = false;
        /// <summary>
        /// LoadListInfos sets this to true before each load so the overwrite prompt is shown at
        /// most once per load; CheckOtherList sets it back to false when it asks.
        /// </summary>
        public Boolean showTips;

        /// <summary>
        /// Set by SetGrid; the add commands recompute this grid's aggregates, so SetGrid must have
        /// supplied it before those commands run.
        /// </summary>
        private RadTreeListView buygridview;

        /// <summary>
        /// Working copies filled while a load runs; LoadListInfos copies them into BuyPositions and
        /// SellPositions at the end, and every reset path replaces them together with the visible
        /// lists.
        /// </summary>
        private ObservableCollection<ProductSwitchNewListModel> tempBuyList = new ObservableCollection<ProductSwitchNewListModel>();
        private ObservableCollection<ProductSwitchNewListModel> tempSellList = new ObservableCollection<ProductSwitchNewListModel>();
        private RadTreeListView sellgridview;

        /// <summary>
        /// Subscribes to the events straight away, so the instance receives list, position and
        /// calculation events from the moment it is built.
        /// </summary>
        public ProductSwitchListNewViewModel()
        {
            Init();
        }

        /// <summary>
        /// Routes three events: generated lists go to LoadListInfos, position or account changes go
        /// to ClearAllList, and calculation requests go to CommandDistribute.
        /// </summary>
        public void Init()
        {
            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListEventArg>>().Subscribe(LoadListInfos);

            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>().Subscribe(ClearAllList);
            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewCalcEventArg>>().Subscribe(CommandDistribute);
        }

        /// <summary>
        /// Removes the same three handlers that Init added before running the base teardown; any
        /// handler added in Init also needs removing here.
        /// </summary>
        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListEventArg>>().Unsubscribe(LoadListInfos);
            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewPosiInfoEventArg>>().Unsubscribe(ClearAllList);

            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewCalcEventArg>>().Unsubscribe(CommandDistribute);

            base.UnInit();
        }

        #region Properties

        private bool isSellAllSelected;
        /// <summary>
        /// 卖出清单全选
        /// </summary>
        public bool IsSellAllSelected
        {
            get { return isSellAllSelected; }
            set { SetProperty(ref isSellAllSelected, value); }
        }

        private ObservableCollection<ProductSwitchNewListModel> sellPositions;
        /// <summary>
        /// 卖出清单
        /// </summary>
        public ObservableCollection<ProductSwitchNewListModel> SellPositions
        {
            get { return sellPositions; }
            set { SetProperty(ref sellPositions, value); }
        }

        private ObservableCollection<ProductSwitchNewListModel> selectedSellPositions;
        /// <summary>
        /// 勾选的卖出清单
        /// </summary>
        public ObservableCollection<ProductSwitchNewListModel> SelectedSellPositions
        {
            get { return selectedSellPositions; }
            set { SetProperty(ref selectedSellPositions, value); }
        }

        private double sellAllAmt;
        /// <summary>
        /// 卖出清单金额合计
        /// </summary>
        public double SellAllAmt
        {
            get { return sellAllAmt; }
            set
            {
                // The new total is also written into the shared parameter center, so other
                // subscribers reading the center see the same sell total.
                SetProperty(ref sellAllAmt, value);
                ProductSwitchParamNewCenter.GetInstance().UpdatetoSellAmt(value);
            }
        }

        private double diffBanlance;
        /// <summary>
        /// 差额余额
        /// </summary>
        public double DiffBanlance
        {
            get { return diffBanlance; }
            set
            {
                // The balance goes into the parameter center as well as the bound property, so it
                // is visible outside this view model.
                SetProperty(ref diffBanlance, value);
                ProductSwitchParamNewCenter.GetInstance().UpdatetoDiffBalance(value);
            }
        }

        private bool isBuyAllSelected;
        /// <summary>
        /// 买入清单全选
        /// </summary>
        public bool IsBuyAllSelected
        {
            get { return isBuyAllSelected; }
            set { SetProperty(ref isBuyAllSelected, value); }
        }

        private ObservableCollection<ProductSwitchNewListModel> buyPositions;
        /// <summary>
        /// 买入清单
        /// </summary>
        public ObservableCollection<ProductSwitchNewListModel> BuyPositions
        {
            get { return buyPositions; }
            set { SetProperty(ref buyPositions, value); }
        }

        private double buyAllAmt;
        /// <summary>
        /// 买入清单金额合计
        /// </summary>
        public double BuyAllAmt
        {
            get { return buyAllAmt; }
            set { SetProperty(ref buyAllAmt, value); }
        }

        private ObservableCollection<ProductSwitchNewListModel> selectedBuyPositions;
        /// <summary>
        /// 勾选的买入清单
        /// </summary>
        public ObservableCollection<ProductSwitchNewListModel> SelectedBuyPositions
        {
            get { return selectedBuyPositions; }
            set { SetProperty(ref selectedBuyPositions, value); }
        }

        private AccountInfoViewModel baseAccount;
        /// <summary>
        /// 基准账户
        /// </summary>
        public AccountInfoViewModel BaseAccount
        {
            get { return baseAccount; }
            set { SetProperty(ref baseAccount, value); }
        }

        private OrderQtyTypeInfo dimension;
        /// <summary>
        /// 基准账户维度
        /// </summary>
        public OrderQtyTypeInfo Dimension
        {
            get { return dimension; }
            set { SetProperty(ref dimension, value); }
        }
        #endregion

        /// <summary>
        /// Stores the two tree grids so the add commands can queue CalculateAggregates on them once
        /// rows have been added.
        /// </summary>
        public void SetGrid(RadTreeListView buygridview, RadTreeListView sellgridview)
        {
            this.buygridview = buygridview;
            this.sellgridview = sellgridview;
        }

        #region Command

        private ICommand cleanSellCommand;

        public ICommand CleanSellCommand
        {
            get
            {
                return cleanSellCommand ??
                       (cleanSellCommand = new DelegateCommand(CleanSellList));
            }
        }

        /// <summary>
        /// Only the sell side is reset; the buy list stays as it is, and the totals and a change
        /// event with IsSaveResult true reflect the emptied sell list.
        /// </summary>
        private void CleanSellList()
        {
            // Confirm comes first and Filter second, so a missing basket or base account is only
            // reported after the user has agreed to clear.
            if (Confirm("是否要清除卖出清单？") == true && Filter())
            {
                SellPositions.Clear();
                SellPositions = new ObservableCollection<ProductSwitchNewListModel>();
                tempSellList = new ObservableCollection<ProductSwitchNewListModel>();
                UpdateDiff();
                EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListChangePosiEventArg>>().Publish(
                    new SwitchProductNewListChangePosiEventArg
                    {
                        BuyListInfos = BuyPositions,
                        SellListInfos = SellPositions,
                        IsAdd = false,
                        IsSaveResult = true
                    });
            }
        }

        private ICommand cleanBuyCommand;

        public ICommand CleanBuyCommand
        {
            get
            {
                return cleanBuyCommand ??
                       (cleanBuyCommand = new DelegateCommand(CleanBuyList));
            }
        }

        /// <summary>
        /// Mirrors CleanSellList for the buy side and leaves the sell list untouched.
        /// </summary>
        private void CleanBuyList()
        {
            if (Confirm("是否要清除买入清单？") == true && Filter())
            {
                BuyPositions.Clear();
                BuyPositions = new ObservableCollection<ProductSwitchNewListModel>();
                tempBuyList = new ObservableCollection<ProductSwitchNewListModel>();
                UpdateDiff();
                EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListChangePosiEventArg>>().Publish(
                    new SwitchProductNewListChangePosiEventArg
                    {
                        BuyListInfos = BuyPositions,
                        SellListInfos = SellPositions,
                        IsAdd = false,
                        IsSaveResult = true
                    });
            }
        }

        private ICommand deleteSellCommand;

        public ICommand DeleteSellCommand
        {
            get
            {
                return deleteSellCommand ??
                       (deleteSellCommand = new DelegateCommand(deleteSellInfos));
            }
        }

        /// <summary>
        /// Deletes whole parent rows that are fully checked and only the checked children of parent
        /// rows that are partly checked.
        /// </summary>
        private void deleteSellInfos()
        {
            // A null IsSelected marks a tri-state parent with only some children checked, so those
            // parents are collected together with the fully checked ones.
            SelectedSellPositions =
                new ObservableCollection<ProductSwitchNewListModel>(SellPositions.Where(p => p.IsSelected == true || p.IsSelected == null));
            if (SelectedSellPositions == null || SelectedSellPositions.Count() == 0)
            {
                Alert("请选择要删除的项!");
                return;
            }
            if (Confirm("是否要删除!") == true && Filter())
            {
                // The loop runs over the separate SelectedSellPositions collection, so removing
                // parents from SellPositions inside the loop does not alter the sequence being
                // enumerated.
                foreach (var item in SelectedSellPositions)
                {
                    // A fully checked parent is unchecked and then removed with all its children;
                    // a partly checked parent falls to the branch below.
                    if (item.IsSelected == true)
                    {
                        item.IsSelected = false;

                        SellPositions.Remove(item);
                    }
                    else
                    {
                        // The checked children are first copied into their own collection so that
                        // removing them from item.SubItems does not change the sequence being
                        // enumerated.
                        ObservableCollection<ProductSwitchNewListModel> subList = new
                            ObservableCollection<ProductSwitchNewListModel>(item.SubItems.Where(
                                p => p.IsSelected == true || p.IsSelected == null));
                        foreach (var subItem in subList)
                        {
                            // On the sell side the owning parent is found by AccountInfo
                            // reference; UpdateProperty then refreshes the parent after each child
                            // is removed.
                            SellPositions.FirstOrDefault(p => p.AccountInfo == subItem.AccountInfo).SubItems.Remove(subItem);
                            SellPositions.FirstOrDefault(p => p.AccountInfo == subItem.AccountInfo).UpdateProperty();
                        }
                    }
                }
                UpdateDiff();
                EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListChangePosiEventArg>>().Publish(
                    new SwitchProductNewListChangePosiEventArg
                    {
                        BuyListInfos = BuyPositions,
                        SellListInfos = SellPositions,
                        IsAdd = false,
                        IsSaveResult = true
                    });
            }
        }

        private ICommand deleteBuyCommand;

        public ICommand DeleteBuyCommand
        {
            get
            {
                return deleteBuyCommand ??
                       (deleteBuyCommand = new DelegateCommand(deleteBuyInfos));
            }
        }

        /// <summary>
        /// Same deletion rules as deleteSellInfos, applied to the buy list.
        /// </summary>
        private void deleteBuyInfos()
        {
            SelectedBuyPositions =
                new ObservableCollection<ProductSwitchNewListModel>(BuyPositions.Where(p => p.IsSelected == true || p.IsSelected == null));
            if (SelectedBuyPositions == null || SelectedBuyPositions.Count() == 0)
            {
                Alert("请选择要删除的项!");
                return;
            }
            if (Confirm("是否要删除!") == true && Filter())
            {
                foreach (var item in SelectedBuyPositions)
                {
                    if (item.IsSelected == true)
                    {
                        item.IsSelected = false;
                        BuyPositions.Remove(item);
                    }
                    else
                    {
                        ObservableCollection<ProductSwitchNewListModel> subList = new
                            ObservableCollection<ProductSwitchNewListModel>(item.SubItems.Where(
                                p => p.IsSelected == true || p.IsSelected == null));
                        foreach (var subItem in subList)
                        {
                            // On the buy side the owning parent is found by matching Product_No
                            // rather than by the AccountInfo reference.
                            BuyPositions.FirstOrDefault(p => p.AccountInfo.Product_No == subItem.AccountInfo.Product_No).SubItems.Remove(subItem);
                            BuyPositions.FirstOrDefault(p => p.AccountInfo.Product_No == subItem.AccountInfo.Product_No).UpdateProperty();
                        }
                    }
                }

                UpdateDiff();
                EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListChangePosiEventArg>>().Publish(
                    new SwitchProductNewListChangePosiEventArg
                    {
                        BuyListInfos = BuyPositions,
                        SellListInfos = SellPositions,
                        IsAdd = false,
                        IsSaveResult = true
                    });
            }
        }

        private ICommand sellAddCommand;

        public ICommand SellAddCommand
        {
            get
            {
                return sellAddCommand ??
                       (sellAddCommand = new DelegateCommand(AddSellInfos));
            }
        }

        /// <summary>
        /// Opens the add dialog for the sell side after Filter passes; the dialog receives this
        /// view model and UpdateDiff, so it can add rows and refresh the totals itself.
        /// </summary>
        private void AddSellInfos()
        {
            var pos = ProductSwitchParamNewCenter.GetInstance().GetParam();
            if (Filter())
            {
                var accountInfos = new ObservableCollection<AccountInfoViewModel>();
                // With Qty_type 3 every account from the shared parameters is offered; otherwise
                // the base account is offered along with each account that already has a parent
                // row in the sell list.
                if (pos.AccountDimension.Qty_type == 3)
                {
                    accountInfos = new ObservableCollection<AccountInfoViewModel>(pos.AccountInfos);
                }
                else
                {
                    // BaseAccount goes first, and the loop skips parent rows whose AccountInfo is
                    // that same reference, so the base account is not added twice through that
                    // check.
                    accountInfos.Add(BaseAccount);
                    foreach (var item in SellPositions)
                    {
                        if (item.AccountInfo != BaseAccount)
                        {
                            accountInfos.Add(item.AccountInfo);
                        }
                    }
                }
                // The third argument tells the dialog which side it adds to: false here for sell
                // and true in AddBuyInfos for buy.
                DlgProductSwitchAddHintViewModel dlgModel = new DlgProductSwitchAddHintViewModel(accountInfos, this, false, UpdateDiff);
                if (ShowDialog<DlgProductSwitchAddHintView>(dlgModel) == true)
                {
                    // After a confirmed add, the all-selected flag is set and a change event with
                    // IsAdd true is published; IsSaveResult is left unset.
                    IsSellAllSelected = true;
                    EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListChangePosiEventArg>>().Publish(
                        new SwitchProductNewListChangePosiEventArg
                        {
                            BuyListInfos = BuyPositions,
                            SellListInfos = SellPositions,
                            IsAdd = true
                        });
                    UpdateDiff();
                    // The aggregate recalculation is queued through Dispatcher instead of running
                    // inline, after the totals have been updated.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        sellgridview.CalculateAggregates();
                    }), "AddSellInfos");
                }
            }
        }

        private ICommand buyAddCommand;

        public ICommand BuyAddCommand
        {
            get
            {
                return buyAddCommand ??
                       (buyAddCommand = new DelegateCommand(AddBuyInfos));
            }
        }

        /// <summary>
        /// Mirrors AddSellInfos for the buy side, using the buy list, the buy grid and true as the
        /// dialog's side flag.
        /// </summary>
        private void AddBuyInfos()
        {
            var pos = ProductSwitchParamNewCenter.GetInstance().GetParam();
            if (Filter())
            {
                var accountInfos = new ObservableCollection<AccountInfoViewModel>();
                if (pos.AccountDimension.Qty_type == 3)
                {
                    accountInfos = new ObservableCollection<AccountInfoViewModel>(pos.AccountInfos);
                }
                else
                {
                    accountInfos.Add(BaseAccount);
                    foreach (var item in BuyPositions)
                    {
                        if (item.AccountInfo != BaseAccount)
                        {
                            accountInfos.Add(item.AccountInfo);
                        }
                    }
                }
                DlgProductSwitchAddHintViewModel dlgModel = new DlgProductSwitchAddHintViewModel(accountInfos, this, true, UpdateDiff);
                if (ShowDialog<DlgProductSwitchAddHintView>(dlgModel) == true)
                {
                    IsBuyAllSelected = true;
                    EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListChangePosiEventArg>>().Publish(
                        new SwitchProductNewListChangePosiEventArg
                        {
                            BuyListInfos = BuyPositions,
                            SellListInfos = SellPositions,
                            IsAdd = true
                        });
                    UpdateDiff();
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        buygridview.CalculateAggregates();
                    }), "AddBuyInfos");
                }
            }
        }

        #endregion Command

        #region inner methods

        /// <summary>
        /// Merges a generated list into the sell and buy trees: rows with a negative Posi_Qty_Diff
        /// go to sell, positive ones go to buy, and zero is skipped.
        /// </summary>
        private void LoadListInfos(SwitchProductNewListEventArg args)
        {
            // An empty or missing list returns at once, so the current lists, totals and published
            // state stay as they are.
            if (args.ListInfos == null || args.ListInfos.Count() == 0)
            {
                return;
            }
            var pos = ProductSwitchParamNewCenter.GetInstance().GetParam();

            // When SharesDimension is not 2 and Qty_type is 1, the previous lists are dropped and
            // the load starts from empty; in every other mode the current rows are copied into the
            // working lists so new rows merge with them.
            if (pos.SharesDimension != 2 && pos.AccountDimension.Qty_type == 1)
            {
                if (SellPositions == null)
                {
                    SellPositions = new ObservableCollection<ProductSwitchNewListModel>();
                }
                if (BuyPositions == null)
                {
                    BuyPositions = new ObservableCollection<ProductSwitchNewListModel>();
                }
                BuyPositions = new ObservableCollection<ProductSwitchNewListModel>();
                SellPositions = new ObservableCollection<ProductSwitchNewListModel>();
                tempSellList = new ObservableCollection<ProductSwitchNewListModel>();
                tempBuyList = new ObservableCollection<ProductSwitchNewListModel>();
            }
            else
            {
                if (SellPositions != null)
                {
                    tempSellList = new ObservableCollection<ProductSwitchNewListModel>(SellPositions);
                }

                if (BuyPositions != null)
                {
                    tempBuyList = new ObservableCollection<ProductSwitchNewListModel>(BuyPositions);
                }
            }

            // Rearms the one-time overwrite prompt, so the first conflict in this load asks the
            // user again.
            showTips = true;
            // Only the result of the last LoadSellList or LoadBuyList call survives the loop, and
            // that value is what gets published as IsSaveResult.
            Boolean isSaveResult = false;
            foreach (var item in args.ListInfos)
            {
                ObservableCollection<ProductSwitchNewPosiInfo> subList = new ObservableCollection<ProductSwitchNewPosiInfo>(item.SubItems);
                foreach (var subItem in subList)
                {
                    // The sign of the position difference picks the list: for example, a child
                    // with -300 goes to LoadSellList and one with 200 goes to LoadBuyList.
                    if (subItem.Posi_Qty_Diff < 0)
                    {
                        isSaveResult = LoadSellList(subItem);
                    }
                    if (subItem.Posi_Qty_Diff > 0)
                    {
                        isSaveResult = LoadBuyList(subItem);
                    }
                }
            }
            // The event carries the working lists, not the bound ones, because the bound lists are
            // only replaced from the working lists on the next two lines.
            EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListChangePosiEventArg>>().Publish(
                    new SwitchProductNewListChangePosiEventArg
                    {
                        BuyListInfos = tempBuyList,
                        SellListInfos = tempSellList,
                        IsAdd = false,
                        IsSaveResult = isSaveResult
                    });
            // Fresh collections are built from the working lists, so later changes to tempSellList
            // or tempBuyList do not show up in the bound lists until the next copy.
            SellPositions = new ObservableCollection<ProductSwitchNewListModel>(tempSellList);
            BuyPositions = new ObservableCollection<ProductSwitchNewListModel>(tempBuyList);
            UpdateDiff();
        }

        /// <summary>
        /// Recomputes both totals and the balance from the parent rows, then hands both lists to
        /// the parameter center; every change path calls it last.
        /// </summary>
        private void UpdateDiff()
        {
            if (SellPositions != null)
            {
                // Sell amounts are summed from their absolute values and stored as a negative, so
                // two sell parents worth 1000 and 500 give SellAllAmt -1500. When SellPositions is
                // null the previous total is kept.
                SellAllAmt = SellPositions.Sum(p => p.Abs_Amt_RMB) * -1;
            }
            if (BuyPositions != null)
            {
                BuyAllAmt = BuyPositions.Sum(p => p.Amt_RMB);
            }
            // Flipping the sell total back to positive gives sells minus buys: with SellAllAmt
            // -1500 and BuyAllAmt 1200 the balance is 1500 - 1200 = 300.
            DiffBanlance = SellAllAmt * -1 - BuyAllAmt;
            ProductSwitchParamNewCenter.GetInstance().UpdateDiff(SellPositions, BuyPositions);
        }

        /// <summary>
        /// Guards edits and dialogs: unless Qty_type is 3, it requires a basket with a status when
        /// SharesDimension is 1 and it always requires a base account, and it shows an alert before
        /// returning false.
        /// </summary>
        public Boolean Filter()
        {
            var pos = ProductSwitchParamNewCenter.GetInstance().GetParam();
            if (pos.AccountDimension.Qty_type != 3)
            {
                // With Qty_type 3 both checks are skipped and the method returns true.
                if (pos.SharesDimension == 1)
                {
                    if (pos.BasketInfo == null || pos.BasketInfo.Status == null)
                    {
                        Alert("请先选择篮子！");
                        return false;
                    }
                }
                if (BaseAccount == null)
                {
                    Alert("请先选择基准账户！");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds one generated buy child to tempBuyList under its product's parent row, creating the
        /// parent when needed, and returns the CheckOtherList result so the caller can report
        /// whether the row was kept.
        /// </summary>
        private bool LoadBuyList(ProductSwitchNewPosiInfo subItem)
        {
            var parentTemp = tempBuyList.FirstOrDefault(p => p.AccountInfo.Product_No == subItem.AccountInfo.Product_No);
            // The second constructor argument is true for the child row here and false for the
            // parent row built from the same position below.
            ProductSwitchNewListModel info = new ProductSwitchNewListModel(subItem, true);
            // If CheckOtherList returns false, the existing row was overwritten or the user
            // declined, so nothing is added to the working list.
            var isSaveResult = CheckOtherList(ref info);
            if (isSaveResult)
            {
                info.IsSelected = true;
                // A new parent starts checked and carries a SubItems list holding only this child;
                // its select handler keeps IsBuyAllSelected in sync.
                if (parentTemp == null)
                {
                    ProductSwitchNewListModel parentModel = new ProductSwitchNewListModel(subItem, false);
                    parentModel.SelectChangedHandler += BuyPosiNode_SelectChangedHandler;
                    parentModel.IsSelected = true;
                    parentModel.SubItems = new ObservableCollection<ProductSwitchNewListModel>();
                    info.ParentNode = parentModel;
                    info.ChangedHandler += Posi_ChangeHandler;
                    parentModel.SubItems.Add(info);
                    tempBuyList.Add(parentModel);
                    return isSaveResult;
                }
                // The same stock under the same product is merged rather than duplicated: when a
                // child already exists, only its Qty, Price and LimitPrice are replaced.
                var temp = parentTemp.SubItems.FirstOrDefault(p => p.Stock_Code_No == subItem.Stock_Code_No);

                if (temp == null)
                {
                    info.ParentNode = parentTemp;
                    info.ChangedHandler += Posi_ChangeHandler;
                    parentTemp.SubItems.Add(info);
                    return isSaveResult;
                }
                // The existing child keeps its handlers and parent link; only these three values
                // come from the new row.
                temp.Qty = info.Qty;
                temp.Price = info.Price;
                temp.LimitPrice = info.LimitPrice;
            }
            return isSaveResult;
        }

        /// <summary>
        /// Mirrors LoadBuyList for the sell side, using tempSellList and the sell select handler.
        /// </summary>
        private bool LoadSellList(ProductSwitchNewPosiInfo subItem)
        {
            var parentTemp = tempSellList.FirstOrDefault(p => p.AccountInfo.Product_No == subItem.AccountInfo.Product_No);
            ProductSwitchNewListModel info = new ProductSwitchNewListModel(subItem, true);
            var isSaveResult = CheckOtherList(ref info);
            if (isSaveResult)
            {
                info.IsSelected = true;
                if (parentTemp == null)
                {
                    ProductSwitchNewListModel parentModel = new ProductSwitchNewListModel(subItem, false);
                    parentModel.SelectChangedHandler += SellPosiNode_SelectChangedHandler;
                    parentModel.IsSelected = true;
                    parentModel.SubItems = new ObservableCollection<ProductSwitchNewListModel>();
                    info.ParentNode = parentModel;
                    info.ChangedHandler += Posi_ChangeHandler;
                    parentModel.SubItems.Add(info);
                    tempSellList.Add(parentModel);
                    return isSaveResult;
                }
                var temp = parentTemp.SubItems.FirstOrDefault(p => p.Stock_Code_No == subItem.Stock_Code_No);

                if (temp == null)
                {
                    info.ParentNode = parentTemp;
                    info.ChangedHandler += Posi_ChangeHandler;
                    parentTemp.SubItems.Add(info);
                    return isSaveResult;
                }
                temp.Qty = info.Qty;
                temp.Price = info.Price;
                temp.LimitPrice = info.LimitPrice;
            }
            return isSaveResult;
        }

        //检查买入清单与卖出清单中是否存在该票
        private bool CheckOtherList(ref ProductSwitchNewListModel subItem)
        {
            // Returns true when the new row should be added. It returns false when a matching row
            // in either list was overwritten in place or the user refused the overwrite. A match
            // means the same Product_No and Stock_Code_No with a different Qty.
            bool isSaveResult = true;
            var param = ProductSwitchParamNewCenter.GetInstance().GetParam();
            // In the mode where LoadListInfos empties both lists first there is nothing to collide
            // with, so every row is accepted.
            if (param.SharesDimension != 2 && param.AccountDimension.Qty_type == 1)
            {
                return isSaveResult;
            }

            var pd_no = subItem.AccountInfo.Product_No;
            var stock_code_no = subItem.Stock_Code_No;
            // The buy list is checked first; the sell check below then starts from whatever result
            // this block left.
            if (BuyPositions != null && BuyPositions.Count != 0)
            {
                var parentTemp = BuyPositions.FirstOrDefault(p => p.AccountInfo.Product_No == pd_no);
                if (parentTemp != null)
                {
                    var temp = parentTemp.SubItems.FirstOrDefault(p => p.Stock_Code_No == stock_code_no);
                    if (temp != null)
                    {
                        LogHelper.Logger.Warn("买入清单中已有该票："
                                              + temp.Stock_Name + "，买入清单数量为：" + temp.Qty + ",卖出清单数量为："+subItem.Qty);
                        // Rows whose quantity already matches need no prompt and keep the result
                        // true, so LoadBuyList or LoadSellList then merges them.
                        if (temp.Qty != subItem.Qty)
                        {
                            // Only the first conflict in a load asks the user; later conflicts
                            // reuse the stored answer in getDiff.
                            if (showTips)
                            {
                                showTips = false;
                                getDiff = Confirm("生成清单中的票已存在于清单中，点击确定直接覆盖；点击取消，则不进入当前清单，保留原先生成的清单。");
                            }
                            // With the user's consent, a new row with Command_Dir 1 overwrites the
                            // buy row's Qty, and Amt_RMB is recomputed as Qty times Price, for
                            // example 200 times 10.5 gives 2100.
                            if (getDiff == true)
                            {
                                var qty = subItem.Qty;
                                if (subItem.Command_Dir == 1)
                                {
                                    LogHelper.Logger.Warn("修改买入清单数量，产品名称：" + temp.AccountInfo.Product_Name + ",修改的票：" + temp.Stock_Name + ",修改后的数量：" + qty);
                                    temp.Qty = qty;
                                    temp.Amt_RMB = temp.Qty * temp.Price;
                                    isSaveResult = false;
                                }
                                else
                                {
                                    // For a new row in the other direction, a positive quantity
                                    // still overwrites the buy row, while a zero or negative one
                                    // removes the buy child and returns true so the new row goes
                                    // into its own list.
                                    if (qty > 0)
                                    {
                                        LogHelper.Logger.Warn("修改买入清单数量，产品名称：" + temp.AccountInfo.Product_Name + ",修改的票：" + temp.Stock_Name + ",修改后的数量：" + qty * -1);
                                        temp.Qty = qty;
                                        temp.Amt_RMB = temp.Qty * temp.Price;
                                        isSaveResult = false;
                                    }
                                    else
                                    {
                                        // When the removal leaves the parent with no children, the
                                        // parent is dropped from both the working buy list and the
                                        // bound buy list.
                                        isSaveResult = true;
                                        parentTemp.SubItems.Remove(temp);
                                        if (parentTemp.SubItems == null || parentTemp.SubItems.Count() == 0)
                                        {
                                            tempBuyList.Remove(parentTemp);
                                            BuyPositions.Remove(parentTemp);
                                        }
                                    }
                                }
                            }
                            else if (getDiff == false)
                            {
                                // Declining the overwrite, or closing the prompt so that it
                                // returns null, keeps the existing row and rejects the new one.
                                isSaveResult = false;
                            }
                            else
                            {
                                isSaveResult = false;
                            }
                        }
                    }
                }
            }
            // The same conflict rules apply to the sell list, with Command_Dir 2 as the matching
            // direction.
            if (SellPositions != null && SellPositions.Count != 0)
            {
                var parentTemp = SellPositions.FirstOrDefault(p => p.AccountInfo.Product_No == pd_no);
                if (parentTemp != null)
                {
                    var temp = parentTemp.SubItems.FirstOrDefault(p => p.Stock_Code_No == stock_code_no);
                    if (temp != null)
                    {
                        if (temp.Qty != subItem.Qty)
                        {
                            LogHelper.Logger.Warn("卖出清单中已有该票："
                                              + temp.Stock_Name + "，卖出清单数量为：" + temp.Qty + ",买入清单数量为："+subItem.Qty);
                            if (showTips)
                            {
                                showTips = false;
                                getDiff = Confirm("生成清单中的票已存在于清单中，点击确定直接覆盖；点击取消，则不进入当前清单，保留原先生成的清单。");
                            }
                            if (getDiff == true)
                            {
                                var qty = subItem.Qty;
                                // A new sell-direction row overwrites the sell row's Qty and
                                // recomputes its Amt_RMB from Qty times Price.
                                if (subItem.Command_Dir == 2)
                                {
                                    LogHelper.Logger.Warn("修改卖出清单数量，产品名称：" + temp.AccountInfo.Product_Name + ",修改的票：" + temp.Stock_Name + ",修改后的数量：" + qty * -1);
                                    temp.Qty = qty;
                                    temp.Amt_RMB = temp.Qty * temp.Price;
                                    isSaveResult = false;
                                }
                                else
                                {
                                    // For a new row in the other direction, a positive quantity
                                    // removes the sell child so the new row can be added, while a
                                    // zero or negative quantity is negated and written to the sell
                                    // row.
                                    if (qty > 0)
                                    {
                                        isSaveResult = true;
                                        parentTemp.SubItems.Remove(temp);
                                        if (parentTemp.SubItems == null || parentTemp.SubItems.Count() == 0)
                                        {
                                            tempSellList.Remove(parentTemp);
                                            SellPositions.Remove(parentTemp);
                                        }
                                    }
                                    else
                                    {
                                        LogHelper.Logger.Warn("修改卖出清单数量，产品名称：" + temp.AccountInfo.Product_Name + ",修改的票：" + temp.Stock_Name + ",修改后的数量：" + qty * -1);
                                        // For example, an incoming Qty of -300 is stored on the
                                        // sell row as 300.
                                        temp.Qty = qty * -1;
                                        temp.Amt_RMB = temp.Qty * temp.Price;
                                        isSaveResult = false;
                                    }
                                }
                            }
                            else if (getDiff == false)
                            {
                                isSaveResult = false;
                            }
                            else
                            {
                                isSaveResult = false;
                            }
                        }
                    }
                }
            }
            // This value decides whether LoadBuyList or LoadSellList adds the row.
            return isSaveResult;
        }

        /// <summary>
        /// Resets both lists when the account context changes and records the new base account and
        /// dimension.
        /// </summary>
        private void ClearAllList(SwitchProductNewPosiInfoEventArg args)
        {
            var param = ProductSwitchParamNewCenter.GetInstance().GetParam();
            // In Qty_type 3, an event caused only by a stock change keeps the current lists.
            if (param.AccountDimension.Qty_type == 3 && args.IsChangeStockInfos)
            {
                return;
            }
            if (args.AccountInfo == null)
            {
                return;
            }
            // The base account is stored before the dimension check, so an event with an account
            // but no dimension updates BaseAccount and leaves the lists in place.
            BaseAccount = args.AccountInfo;
            if (args.AccountDimension == null)
            {
                return;
            }
            Dimension = args.AccountDimension;
            // All four collections are replaced together and UpdateDiff then drops the totals to
            // zero.
            BuyPositions = new ObservableCollection<ProductSwitchNewListModel>();
            SellPositions = new ObservableCollection<ProductSwitchNewListModel>();
            tempBuyList = new ObservableCollection<ProductSwitchNewListModel>();
            tempSellList = new ObservableCollection<ProductSwitchNewListModel>();
            UpdateDiff();
        }

        /// <summary>
        /// Runs command distribution only for CalcModel 4; other calculation models are ignored
        /// here.
        /// </summary>
        private void CommandDistribute(SwitchProductNewCalcEventArg args)
        {
            //指令分配
            if (args.CalcModel != 4)
            {
                return;
            }
            // Distribution goes ahead when either list has rows and is refused only when both are
            // empty or missing.
            if (BuyPositions == null || BuyPositions.Count() == 0)
            {
                if (SellPositions == null || SellPositions.Count() == 0)
                {
                    Alert("请生成清单后再分配指令！");
                    return;
                }
            }

            //确认弹出窗口
            var viewModel = new ProductSwitchCommandPreViewModel(BuyPositions, SellPositions);
            // Filter is checked only after the preview is confirmed; both lists are emptied and a
            // change event with IsSaveResult true is published only when both succeed.
            if (ShowDialog<ProductSwitchCommandPreView>(viewModel) == true && Filter())
            {
                SellPositions.Clear();
                SellPositions = new ObservableCollection<ProductSwitchNewListModel>();
                tempSellList = new ObservableCollection<ProductSwitchNewListModel>();
                BuyPositions.Clear();
                BuyPositions = new ObservableCollection<ProductSwitchNewListModel>();
                tempBuyList = new ObservableCollection<ProductSwitchNewListModel>();
                UpdateDiff();
                EventAggregator.GetEvent<PubSubEvent<SwitchProductNewListChangePosiEventArg>>().Publish(
                    new SwitchProductNewListChangePosiEventArg
                    {
                        BuyListInfos = BuyPositions,
                        SellListInfos = SellPositions,
                        IsAdd = false,
                        IsSaveResult = true
                    });
            }
        }

        //清单数据升级
        private void Posi_ChangeHandler(object sender, ProductSwitchNewListModel e)
        {
            // Child rows raise this when they change; the changed row is republished as a
            // quantity-change event, and the totals are recomputed even when the row is null.
            if (e != null)
            {
                EventAggregator.GetEvent<PubSubEvent<SwitchProductListAbsQtyChangeEventArg>>().Publish(
                new SwitchProductListAbsQtyChangeEventArg
                {
                    Info = e
                });
            }
            UpdateDiff();
        }

        private void SellPosiNode_SelectChangedHandler(object sender, Boolean e)
        {
           
            // Unchecking any parent clears the sell all-selected flag right away.
            if (e == false)
            {
                IsSellAllSelected = false;
                return;
            }
            // The flag comes back only when every parent is fully checked; a partly checked parent
            // has IsSelected null, so three parents with two true and one null give false.
            IsSellAllSelected = SellPositions != null && SellPositions.Count == SellPositions.Where(p => p.IsSelected == true).Count();


        }

        private void BuyPosiNode_SelectChangedHandler(object sender, Boolean e)
        {
            // Same rule as the sell handler, applied to the buy parents.
            if (e == false)
            {
                IsBuyAllSelected = false;
                return;
            }
            // A null or empty-after-check buy list leaves the flag false only when the list is
            // null; an empty list counts as all selected because both counts are zero.
            IsBuyAllSelected = BuyPositions != null && BuyPositions.Count == BuyPositions.Where(p => p.IsSelected == true).Count();

        }

        private ICommand sellAllSelectCommand;

        public ICommand SellAllSelectCommand
        {
            get
            {
                return sellAllSelectCommand ??
                       (sellAllSelectCommand = new DelegateCommand(AllSellSelect));
            }
        }
        /// <summary>
        /// 卖出清单全选
        /// </summary>
        private void AllSellSelect()
        {
            // The flag is read as it stands when the command runs and applied to each parent
            // through SetIsSelect.
            var isSelect = IsSellAllSelected;
            foreach (var item in SellPositions)
            {
                item.SetIsSelect(isSelect);
            }
        }

        private ICommand buySelectCommand;
        public ICommand BuyAllSelectCommand
        {
            get { return buySelectCommand ?? (buySelectCommand = new DelegateCommand(AllBuySelect)); }
        }

        /// <summary>
        /// 买入清单全选
        /// </summary>
        private void AllBuySelect()
        {
            // Applies the buy all-selected flag to each buy parent in the same way.
            var isSelect = IsBuyAllSelected;
            foreach (var item in BuyPositions)
            {
                item.SetIsSelect(isSelect);
            }
        }
        #endregion inner methods
    }
}
