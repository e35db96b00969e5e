/*
 * Drives the product switch grid: it builds a tree of account nodes with position or basket child
 * rows, recalculates their quantities when calculation events arrive, and keeps rows current from
 * capital, position and quotation pushes. The constructor subscribes to SwitchCalcEventArg and to
 * three data-change feeds. CreateView stores each event and, by CalcModel, rebuilds the tree with
 * GenerateSwitchTree, recalculates it with CalcSwitchTree, or does both. When SharesDimension is
 * 4, a separate SwitchCreateChangeListViewModel is used instead of the tree. SetGrid must be
 * called before SetGridCollectionChanged and before the tree is read back, and UnInit removes the
 * handlers and subscriptions the constructor and SetGridCollectionChanged add.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Contract.Message;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Helper;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using Spire.Xls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchTrade.Center;
using TradeBase.ProductSwitchTrade.EventArg;
using Worksheet = Spire.Xls.Worksheet;

using ViewModelBase = WELVAVEX.ClientPlugin.ViewModelBase;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.ProductSwitchTrade.ViewModel
{
    /// <summary>
    ///产品调仓界面vm，对应的gridview为treeListView
    /// </summary>
    public class ProductSwitchListViewModel : ViewModelBase, IQuotaCallBack
    {
        /// <summary>
        /// 界面对应的gridview控件
        /// </summary>
        RadTreeListView gridview;
        /// <summary>
        /// Last calculation event received by CreateView. Grid collection changes and account
        /// selection changes reuse it to rerun CalcSwitchTree. It is null until the first event, so
        /// those triggers do nothing before then.
        /// </summary>
        SwitchCalcEventArg current_arg;
        /// <summary>
        /// The three tokens come from the constructor's DataChangedHelper.Subscribe calls and are
        /// kept only so UnInit can unsubscribe them.
        /// </summary>
        SubscriptionToken _posiToken;
        SubscriptionToken _prodPosiToken;
        SubscriptionToken _capitalToken;
        /// <summary>
        /// Shared calculator, used both for whole-tree recalculation in CalcSwitchTree and for
        /// single-node recalculation in Node_ParamChangedHandler.
        /// </summary>
        PdSwitchModel Model = new PdSwitchModel();
        /// <summary>
        /// Starts as true so the tree list is shown before any event arrives. GenerateSwitchTree
        /// sets it together with ShowChange.
        /// </summary>
        bool _showTree = true;
        /// <summary>
        /// 这个属性表示显示的东西是不是树列表
        /// </summary>
        public bool ShowTree
        {
            get { return _showTree; }
            set
            { 
                this.SetProperty(ref _showTree, value);
            }
        }

        /// <summary>
        /// GenerateSwitchTree sets this to true, and ShowTree to false, only when SharesDimension
        /// is 4. Otherwise the two flags are set the other way round.
        /// </summary>
        bool _showChange;
        /// <summary>
        /// 这个属性表示修改的东西是不是换仓列表
        /// </summary>
        public bool ShowChange
        {
            get { return _showChange; }
            set
            {
                this.SetProperty(ref _showChange, value);
            }
        }
        /// <summary>
        /// Created on first use by GenerateChangeView, so it stays null until a SharesDimension 4
        /// build. CreateView with CalcModel 5 reads its switch list.
        /// </summary>
        SwitchCreateChangeListViewModel _changeViewModel;
        public SwitchCreateChangeListViewModel ChangeViewModel
        {
            get { return _changeViewModel; }
            set
            {
                this.SetProperty(ref _changeViewModel, value);
            }
        }

        /// <summary>
        /// Written by GenerateSwitchTree and AccountNode_SelectChangedHandler. AllSelect reads it
        /// and pushes the value to every node, so the bound checkbox must update it before the
        /// command runs.
        /// </summary>
        bool _isAllSelected;
        /// <summary>
        /// 表示列表中的所有成员是否选中，和列表上面的全选按钮绑定
        /// </summary>
        public bool IsAllSelected
        {
            get { return _isAllSelected; }
            set
            {
                this.SetProperty(ref _isAllSelected, value);
            }
        }

        /// <summary>
        /// Top-level account nodes. GenerateSwitchTree replaces the whole collection on each
        /// rebuild instead of editing it. Capital updates and AllSelect return early while it is
        /// null.
        /// </summary>
        ObservableCollection<ProductSwitchInfo> _infos;
        /// <summary>
        /// 表示列表中的所有成员
        /// </summary>
        public ObservableCollection<ProductSwitchInfo> Infos
        {
            get { return _infos; }
            set
            {
                this.SetProperty(ref _infos, value);
            }
        }
        /// <summary>
        /// 表示tree中的所有成员
        /// </summary>
        public List<ProductSwitchInfo> ViewingInfos
        {
            get
            {
                // Built from the grid's current items rather than from Infos. Only items whose
                // _parentNode is null, that is root nodes, are kept, so child position rows are
                // dropped. The result is an empty list when no grid is set or the grid has no
                // items.
                List<ProductSwitchInfo> infos = new List<ProductSwitchInfo>();
                if (gridview != null && gridview.Items != null && gridview.Items.Count>0)
                {
                    foreach (ProductSwitchInfo info in gridview.Items)
                    {
                        if (info._parentNode == null)
                        {
                            infos.Add(info);
                        }
                    }
                }
                return infos;
            }
        }
        /// <summary>
        /// 表示选中的成员
        /// </summary>
        public List<ProductSwitchInfo> SelectedInfos
        {
            // Walks the grid items again on every read. CalcSwitchTree copies the result into its
            // own list before working on it.
            get { return this.ViewingInfos.Where(o => o.IsSelected == true).ToList(); }
        }

        /// <summary>
        /// BasketWight and BaksketQty are set together by GenerateSwitchTree from the basket
        /// WeightType values.
        /// </summary>
        bool _basketWight;
        /// <summary>
        /// 和权重显示控制绑定
        /// </summary>
        public bool BasketWight
        {
            get { return _basketWight; }
            set
            {
                this.SetProperty(ref _basketWight, value);
            }
        }
        public bool _baksetQty;
        /// <summary>
        /// 和手数显示控制绑定
        /// </summary>
        public bool BaksketQty
        {
            get { return _baksetQty; }
            set
            {
                this.SetProperty(ref _baksetQty, value);
            }
        }
        /// <summary>
        /// 构造
        /// </summary>
        public ProductSwitchListViewModel()
        {

            //设置事件
            EventAggregator.GetEvent<PubSubEvent<SwitchCalcEventArg>>().Subscribe(CreateView);
            // All three feeds use the PUBLIC_PRIVATE filter. Each handler queues its work on the
            // WorkDispatcher under this PluginID, the same path the tree build and the calculation
            // use.
            _posiToken = DataChangedHelper.Subscribe<StockPosiData>(FilterData.PUBLIC_PRIVATE, PosiDataChanged);
            _prodPosiToken = DataChangedHelper.Subscribe<ProductPosiData>(FilterData.PUBLIC_PRIVATE, ProdPosiDataChanged);
            _capitalToken = DataChangedHelper.Subscribe<CapitalData>(FilterData.PUBLIC_PRIVATE, CapitalDataChanged);
        }

        /// <summary>
        /// 资金数据监听
        /// </summary>
        /// <param name="datas"></param>
        private void CapitalDataChanged(DataChangedEventArgs<CapitalData> datas)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                // Capital pushes that arrive before the first tree build are dropped.
                if (Infos == null)
                {
                    return;
                }
                foreach (var data in datas.Datas)
                {

                    ProductSwitchInfo info = null;
                    // The matching key depends on AccountDimension. At 2 (product dimension) only
                    // the product number is compared, so capital rows for two asset accounts of
                    // one product both refresh the same product node. Otherwise product, asset
                    // account and exchange group must all match.
                    if (ProductSwitchCenter.GetInstance().GetParam().AccountDimension == 2)
                    {
                        info = Infos.FirstOrDefault(p => p.ProductNo == data.Account.Product.No);
                    }
                    else
                    {
                        info = Infos.FirstOrDefault(p => p.ProductNo == data.Account.Product.No && p.AssetAccoNo == data.Account.AssetAccount.No && p.ExchGroupNo == data.Account.ExchGroup.No);
                    }

                    // Capital rows for accounts that are not in the tree are ignored.
                    // UpdateCapital takes no data, so the node refreshes its capital figures by
                    // itself.
                    if (info != null)
                    {
                        info.UpdateCapital();
                    }
                }
            });
        }


        /// <summary>
        /// 产品持仓数据监听
        /// </summary>
        /// <param name="datas"></param>
        private void ProdPosiDataChanged(DataChangedEventArgs<ProductPosiData> datas)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                // Product-level positions are applied only in the product dimension, and
                // PosiDataChanged handles dimension 1. Under any other AccountDimension, neither
                // handler updates the rows.
                if (ProductSwitchCenter.GetInstance().GetParam().AccountDimension == 2)//按“产品”维度
                {
                    foreach (var data in datas.Datas)
                    {
                        // An empty or missing PosiList ends the whole queued action, not just this
                        // iteration, so the rest of the batch is skipped.
                        if (PosiList == null || PosiList.Count == 0)
                        {
                            return;
                        }
                        // Matches on product and code number only. FirstOrDefault means only the
                        // first row with that pair receives the update.
                        var info = PosiList.FirstOrDefault(p => p.ProductNo == data.ProductNo && p.CodeNo == data.codeNo);

                        if (info != null)
                        {
                            info.UpdatePosition(data);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Flat list of every child position row across all account nodes. GenerateSwitchTree fills
        /// it from each node's GetPosi. It is the target of position pushes and quotation prices
        /// and the source for quote subscriptions, and it is null until the first build.
        /// </summary>
        List<ProductSwitchInfo> PosiList;
        /// <summary>
        /// 股票持仓数据监听
        /// </summary>
        /// <param name="datas"></param> 
        private void PosiDataChanged(DataChangedEventArgs<StockPosiData> datas)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                if (ProductSwitchCenter.GetInstance().GetParam().AccountDimension == 1)//按“下单单元”维度
                {
                    foreach (var data in datas.Datas)
                    {
                        if (PosiList == null || PosiList.Count == 0)
                        {
                            return;
                        }
                        // In the order-unit dimension, a stock position must match the row on
                        // product, asset account, exchange group and code number.
                        var info = PosiList.FirstOrDefault(p => p.ProductNo == data.Account.Product.No && p.AssetAccoNo == data.Account.AssetAccount.No && p.ExchGroupNo == data.Account.ExchGroup.No && p.CodeNo == data.codeNo);

                        if (info != null)
                        {
                            info.UpdatePosition(data);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 全选命令
        /// </summary>
        public System.Windows.Input.ICommand AllSelectCommand
        {
            get
            {
                // The command is created lazily on first access and then reused.
                if (_allSelectCommand == null)
                {
                    _allSelectCommand = new DelegateCommand(AllSelect);
                }
                return _allSelectCommand;
            }
        }

        ICommand _allSelectCommand;

        void AllSelect()
        {
            // Sets every account node in Infos to the current IsAllSelected value, then publishes
            // the resulting selection as read back from the grid.
            if (Infos == null)
            {
                return;
            }
            foreach (var info in Infos)
            {
                info.SetIsSelect(this.IsAllSelected);
            }
            ProductSwitchCenter.GetInstance().UpdateProductSwitchInfos(SelectedInfos);
        }

        /// <summary>
        /// 设置gridview
        /// </summary>
        /// <param name="gridview"></param>
        public void SetGrid(RadTreeListView gridview)
        {
            // Must run before SetGridCollectionChanged, which dereferences gridview.Items. Until
            // it runs, ViewingInfos and SelectedInfos are always empty.
            this.gridview = gridview;
        }

        /// <summary>
        /// 设置treelist集合变化监控
        /// </summary>
        public void SetGridCollectionChanged()
        {
            // Any add, remove or reset of grid items reruns CalcSwitchTree with the last event.
            // UnInit detaches this handler.
            gridview.Items.CollectionChanged += Items_CollectionChanged;
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (current_arg == null)
            {
                return;
            }
            CalcSwitchTree(current_arg);
        }
        /// <summary>
        /// 触发 产品调仓代码计算完成，生成界面
        /// </summary>
        /// <param name="arg"></param>
        void CreateView(SwitchCalcEventArg arg)
        {
            // The event is stored before branching, so even a CalcModel 5 event becomes the
            // argument for later recalculations.
            current_arg = arg;
            if (arg.CalcModel == 5)
            //又回到了编辑模式
            {
                // CalcModel 5 (back to edit mode) runs synchronously on the UI dispatcher. It
                // publishes the change list's switch list to the center instead of the tree's
                // selection and recalculates nothing.
                Dispatcher.Invoke(() =>
                {
                    if (ChangeViewModel != null)
                    {
                        ProductSwitchCenter.GetInstance().UpdateProductSwitchInfos(ChangeViewModel.GetSwitchList());
                    }
                });
                return;//换仓界面单独处理
            }

            //调调仓方式
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
               
                // CalcModel 1 recalculates the existing tree, 2 rebuilds it without calculating,
                // and 3 rebuilds and then calculates. Any other value only toggles IsBusy.
                IsBusy = true;
                if (arg.CalcModel == 1)//代码设置
                {
                    CalcSwitchTree(arg);
                }
                else if (arg.CalcModel == 2)//数量设置
                {
                    GenerateSwitchTree();
                }
                else if (arg.CalcModel == 3)//数量比例
                {
                    GenerateSwitchTree();
                    CalcSwitchTree(arg);
                }
                IsBusy = false;
            });
           
        }

        /// <summary>
        /// 产品调仓树形成方法
        /// </summary>
        void GenerateSwitchTree()
        {
            PolicyParam param = ProductSwitchCenter.GetInstance().GetParam();
            // Switching positions hands off to the change view. The basket flags and PosiList are
            // left as they were.
            if (param.SharesDimension == 4)//换仓
            {
                ShowChange = true;
                ShowTree = false;
                GenerateChangeView();
                return;
            }
            ShowChange = false;
            ShowTree = true;
            // With a single basket, WeightType 1 shows the quantity column and any other type
            // shows the weight column. With separate buy and sell baskets, each flag is true if
            // either basket has that type; for example, buy type 1 and sell type 2 turn both on.
            // Otherwise both are off.
            if (param.SharesDimension == 2 && param.BasketData != null)//篮子，权重或手数
            {
                BaksketQty = param.BasketData.WeightType == 1;
                BasketWight = !BaksketQty;
            }
            else if (param.SharesDimension == 3)
            {
                BaksketQty = (param.BuyBasketData != null && param.BuyBasketData.WeightType == 1) || (param.SellBasketData != null && param.SellBasketData.WeightType == 1);
                BasketWight = (param.BuyBasketData != null && param.BuyBasketData.WeightType == 2) || (param.SellBasketData != null && param.SellBasketData.WeightType == 2);
            }
            else
            {
                BaksketQty = BasketWight = false;
            }
            var accounts = ProductSwitchCenter.GetInstance().GetAccounitems();
            ObservableCollection<ProductSwitchInfo> infos = new ObservableCollection<ProductSwitchInfo>();
            //accounts 账户
            //Infos   生成最后展示的信息
            if (param == null || accounts == null)
            {
                return;
            }
            // PosiList is recreated on every build, so position pushes and quotes only reach the
            // current rows.
            PosiList = new List<ProductSwitchInfo>();
            foreach (var account in accounts)
            {
                // Each account becomes one root node. Its selection and parameter handlers are
                // attached, it is selected by default and labelled with the policy name, and its
                // position rows are gathered into PosiList.
                var temp = GetAccountNode(account, param);
                infos.Add(temp);
                temp.SelectChangedHandler += AccountNode_SelectChangedHandler;
                temp.ParamChangedHandler += Node_ParamChangedHandler;
                temp.SetIsSelect(true);
                temp.StrQtyTypeInfo = param.PolicyName;
                List<ProductSwitchInfo> posi=temp.GetPosi();
                PosiList.AddRange(posi);
            }
            // Infos is assigned once, after all nodes are built, so the grid receives a single
            // replacement. AllSelect then selects everything and publishes the selection.
            Infos = new ObservableCollection<ProductSwitchInfo>(infos);
            IsAllSelected = true;
            AllSelect();
            // Quotes are subscribed for every gathered row so that OnQuotationRecevied can fill in
            // LastPrice.
            SubCodeQuto(PosiList);
        }
        /// <summary>
        /// 更新换仓界面
        /// </summary>
        private void GenerateChangeView()
        {
            if (ChangeViewModel == null)
            {
                // On the first build it is created synchronously on the UI dispatcher in command
                // mode without buttons, with the current accounts and dimension. Later builds
                // reload the accounts into the existing instance.
                Dispatcher.Invoke(() =>
                              {
                                  ChangeViewModel = new SwitchCreateChangeListViewModel(new SwitchInitParam
                                  {
                                      Accounts = ProductSwitchCenter.GetInstance().GetAccounitems(),
                                      ClientType = this._clientType,
                                      ConfigType = _configType,
                                      Dimension = ProductSwitchCenter.GetInstance().GetParam().AccountDimension,
                                      IsCommand = true,
                                      IsShowBtn = false
                                  });
                              });
            }
            else
            {
                ChangeViewModel.LoadAccount(ProductSwitchCenter.GetInstance().GetAccounitems(), ProductSwitchCenter.GetInstance().GetParam().AccountDimension);
            }
        }

        private void UpdateChangeView()
        {
            // Pushes the current policy type and volume into the change list without reloading its
            // accounts.
            ChangeViewModel.UpdateQtyType(ProductSwitchCenter.GetInstance().GetParam().PolicyType, ProductSwitchCenter.GetInstance().GetParam().Volume);

        }

        /// <summary>
        /// 手动改变选中股票的合并数量方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Node_ParamChangedHandler(object sender, bool e)
        {
            var taretInfo = sender as ProductSwitchInfo;
            if (taretInfo == null)
            {
                return;
            }
            // Works on a new PolicyParam filled from the center's parameters, so overriding Dir
            // and Volume for this node leaves the shared parameters unchanged.
            PolicyParam param = new PolicyParam();
            param.Copy(ProductSwitchCenter.GetInstance().GetParam());
            if (ProductSwitchCenter.GetInstance().GetParam().SharesDimension == 3)//篮子数量
            {
                // In basket-quantity mode the node's own direction drives the calculation.
                param.Dir = taretInfo.Dir;
            }
            // An account-level node (viewLevel 1) with children copies its QtyParameter to every
            // child and recomputes each child's Qty. For example, a value of 100 on a node with
            // three children gives each child QtyParameter 100 and its own CalcOneQty result. Any
            // other node recomputes only itself.
            if (taretInfo.viewLevel == 1 && taretInfo.SubItems != null)
            {
                foreach (var subItem in taretInfo.SubItems)
                {
                    param.Volume = taretInfo.QtyParameter.Value;
                    subItem.QtyParameter = param.Volume;
                    subItem.Qty = Model.CalcOneQty(subItem, param);
                }
            }
            else
            {
                param.Volume = taretInfo.QtyParameter.Value;
                taretInfo.Qty = Model.CalcOneQty(taretInfo, param);
            }

            // Change notifications are raised on the sender node so its quantity, amount and
            // holding amount refresh.
            taretInfo.NotifyPropertyChanged("Qty");
            taretInfo.NotifyPropertyChanged("Amt");
            taretInfo.NotifyPropertyChanged("HoldingAmt");



        }

        /// <summary>
        /// 批量订阅持仓代码的行情
        /// </summary>
        /// <param name="infos"></param>
        void SubCodeQuto(IList<ProductSwitchInfo> infos)
        {
            var subcodes = new List<SubQuotationCode>(infos.Count);
            foreach (var info in infos)
            {

                // Only rows with ExchangeNo at most 4 are subscribed. Other rows never receive
                // LastPrice updates.
                if (info.ExchangeNo <= 4)
                {
                    var scode = new SubQuotationCode()
                    {
                        Code = info.StockCode,
                        StockCodeNo = info.CodeNo,
                        ExchangeNo = info.ExchangeNo,
                    };
                    subcodes.Add(scode);
                }

            }
            // This object is passed as the callback, so quotes arrive through OnQuotationRecevied.
            DC.QuotationDC.Instance.SubBatchQuotation(subcodes, this);
        }
        #region 合并模式 产品调仓账户明细的选项切换
        /// <summary>
        /// 账户节点选中状态改变外理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AccountNode_SelectChangedHandler(object sender, bool e)
        {
            // Clearing one node always clears select-all. Checking one recomputes it by comparing
            // root rows with selected root rows: with 3 root rows, 3 selected gives true and 2
            // gives false. The selection is then published and recalculated.
            if (!e)
            {
                IsAllSelected = false;
            }
            else
            {
                IsAllSelected = Infos == null ? false : (ViewingInfos.Count == this.SelectedInfos.Count());
            }
            ProductSwitchCenter.GetInstance().UpdateProductSwitchInfos(SelectedInfos);
            if (current_arg != null)
            {
                CalcSwitchTree(current_arg);
            }
        }


        /// <summary>
        /// 获取账户明细节点。
        /// </summary>
        /// <param name="account"></param> //账户
        /// <param name="param"></param>  //方式
        /// <returns></returns>
        private ProductSwitchInfo GetAccountNode(AccountItem account, PolicyParam param)
        {
            // The root node takes its account fields according to AccountDimension, and its Dir
            // comes from the parameters so that in product dimension output, target and input can
            // be told apart.
            ProductSwitchInfo info = new ProductSwitchInfo(iscommand: true);
            info.UpdateAccountInfo(account, param.AccountDimension);

            //增加此属性，以使用产品维度的时候,区分output、target,input
            info.Dir = param.Dir;

            info.SubItems = GetSubNodes(info, param);
            foreach (var item in info.SubItems)
            {
                // Children also get the parameter handler, so editing a child's quantity parameter
                // recomputes that child alone.
                item.ParamChangedHandler += Node_ParamChangedHandler;

            }

            return info;
        }

        /// <summary>
        /// 获取账户明细子项
        /// </summary>
        /// <param name="Info"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private ObservableCollection<ProductSwitchInfo> GetSubNodes(ProductSwitchInfo Info, PolicyParam param)
        {
            ObservableCollection<ProductSwitchInfo> observeInfos = new ObservableCollection<ProductSwitchInfo>();

            // When SharesDimension is 1, children come from positions. Without a switch code,
            // every shown position of the account becomes a row. With a code, exactly one row is
            // made: from the position if it exists, otherwise from the code alone, so the code
            // still appears with no holding.
            if (param.SharesDimension == 1) //以股票持仓代码来获取子节点
            {
                if (param.AccountDimension == (int)AccountDimension.Product)//按产品维度，取出存在表中的叶子结点（产品，股票）
                {
                    //根据产品查找产品持仓中的数据
                    if (param.Code == null)//没有调仓代码
                    {
                        // In the product dimension, positions come from ProductPosiDC filtered by
                        // product number and IsShow.
                        foreach (var stockPosiData in ProductPosiDC.Ins.FindAll(p => p.ProductNo == Info.ProductNo && p.IsShow))
                        {
                            ProductSwitchInfo tempSubInfo = new ProductSwitchInfo(iscommand: true);
                            tempSubInfo.Dir = Info.Dir;
                            tempSubInfo.UpdatePosition(stockPosiData, Info);
                            observeInfos.Add(tempSubInfo);
                        }
                    }
                    else//有调仓代码
                    {
                        // Only product positions with InvestType 1 or 10 are considered for the
                        // given code.
                        var stockPosiData = ProductPosiDC.Ins.Find(p => p.ProductNo == Info.ProductNo && p.codeNo == param.Code.CodeNo && (p.InvestType == 1 || p.InvestType == 10));
                        ProductSwitchInfo tempSubInfo = new ProductSwitchInfo(iscommand: true);
                        tempSubInfo.Dir = Info.Dir;
                        if (stockPosiData == null)
                        {
                            tempSubInfo.UpdateAccountCodeInfo(param.Code, Info);
                            observeInfos.Add(tempSubInfo);
                        }
                        else
                        {
                            tempSubInfo.UpdatePosition(stockPosiData, Info);
                            observeInfos.Add(tempSubInfo);
                        }

                    }
                }
                else //按下单单元(账户)维度，取出存在表中的叶子结点（交易组，账户，股票）
                {
                    //根据账户查找股票持仓中的数据
                    if (param.Code == null)//如果调整代码是空，
                    {
                        // Stock positions must match all three account keys, be shown and have
                        // InvestType 1 or 10. Rows without a Code are skipped.
                        foreach (var data in PosiDC.Ins.StockPosi.FindAll(p => p.Account.ExchGroup.No == Info.ExchGroupNo && p.Account.Product.No == Info.ProductNo && p.Account.AssetAccount.No == Info.AssetAccoNo && p.IsShow && (p.InvestType == 1 || p.InvestType == 10)))
                        {
                            if (data.Code != null)
                            {
                                ProductSwitchInfo tempSubInfo = new ProductSwitchInfo(iscommand: true);
                                tempSubInfo.Dir = Info.Dir;
                                tempSubInfo.UpdatePosition(data, Info);
                                observeInfos.Add(tempSubInfo);
                            }
                        }
                    }
                    else
                    {//如果调整代码不为空
                        // This lookup requires IsShow and the code number and applies no
                        // InvestType filter.
                        var stockPosiData = PosiDC.Ins.StockPosi.Find(p => p.Account.ExchGroup.No == Info.ExchGroupNo && p.Account.Product.No == Info.ProductNo && p.Account.AssetAccount.No == Info.AssetAccoNo && p.IsShow && p.codeNo == param.Code.CodeNo);

                        ProductSwitchInfo tempSubInfo = new ProductSwitchInfo(iscommand: true);
                        tempSubInfo.Dir = Info.Dir;
                        if (stockPosiData == null)
                        {
                            tempSubInfo.UpdateAccountCodeInfo(param.Code, Info);
                            observeInfos.Add(tempSubInfo);
                        }
                        else
                        {
                            tempSubInfo.UpdatePosition(stockPosiData, Info);
                            observeInfos.Add(tempSubInfo);
                        }
                    }
                }
            }
            else if (param.SharesDimension == 2)
            {
                // A single basket gives one child that takes its direction from the parent, with 0
                // as the last argument.
                ProductSwitchInfo tempSubInfo = new ProductSwitchInfo(iscommand: true);
                tempSubInfo.Dir = Info.Dir;
                tempSubInfo.UpdateBasket(param.BasketData, Info, param, 0);
                observeInfos.Add(tempSubInfo);
            }
            else if (param.SharesDimension == 3)
            {
                // Buy and sell baskets give two children with BUY and SELL directions. Their Dir
                // is not copied from the parent, which is forced to TARGET.
                Info.Dir = Direction.TARGET; //设置为目标、但界面不显示、只用于计算

                ProductSwitchInfo tempSubInfo = new ProductSwitchInfo(iscommand: true);
                tempSubInfo.UpdateBasket(param.BuyBasketData, Info, param, Direction.BUY);
                observeInfos.Add(tempSubInfo);

                ProductSwitchInfo tempSubInfo2 = new ProductSwitchInfo(iscommand: true);
                tempSubInfo2.UpdateBasket(param.SellBasketData, Info, param, Direction.SELL);
                observeInfos.Add(tempSubInfo2);

            }
            return observeInfos;
        }

        #endregion
        /// <summary>
        /// 按调仓参数计算选中账户的数量
        /// </summary>
        /// <param name="arg"></param>
        private void CalcSwitchTree(SwitchCalcEventArg arg)
        {
            if (ProductSwitchCenter.GetInstance().GetParam().SharesDimension == 4)
            {
                // The two checks are independent: a Switch change, or a missing view, rebuilds the
                // change view, and a Change change updates its quantity type.
                if (ChangeViewModel == null || arg.ChangeType == SwitchChangeType.Switch)
                {
                    GenerateChangeView();
                }

                if (arg.ChangeType == SwitchChangeType.Change)
                {
                    UpdateChangeView();
                }
                return;
            }
            // The queued work publishes the selection, copies it, fills quantities and totals with
            // GetAggregateData, runs CalcQty over the list and then CalculateParam on each node.
            // It stops if no tree has been built.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                if (Infos == null)
                {
                    return;
                }
                ProductSwitchCenter.GetInstance().UpdateProductSwitchInfos(SelectedInfos);
                List<ProductSwitchInfo> infos = new List<ProductSwitchInfo>(this.SelectedInfos);
                LogHelper.Logger.Debug("产品调仓计算 获取产品调仓计算记录:" + infos.Count);
                ProductSwitchCenter.GetInstance().GetAggregateData(infos);//获得数量和合计数量
                PolicyParam param = ProductSwitchCenter.GetInstance().GetParam();//获得Param
                // CalcQty takes the list by ref, so the loop below walks whatever list it leaves
                // in infos.
                Model.CalcQty(ref infos, param);//调了计算核心CalcQty
                foreach (var info in infos)
                {
                    Model.CalculateParam(info, param);
                }//计算核心CalcOneQty等
                // Aggregates are recomputed on the UI dispatcher because gridview is a control.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    gridview.CalculateAggregates();
                }));
            });
        }

        public override void UnInit()
        {
            if (gridview != null)
            {
                gridview.Items.CollectionChanged -= Items_CollectionChanged;
            }
            // Passing null clears the center's selected accounts, and the rest of this method
            // undoes the constructor's subscriptions.
            ProductSwitchCenter.GetInstance().UpdateSelectedAccounts(null);
            EventAggregator.GetEvent<PubSubEvent<SwitchCalcEventArg>>().Unsubscribe(CreateView);
            DataChangedHelper.Unsubscribe<StockPosiData>(_posiToken);
            DataChangedHelper.Unsubscribe<ProductPosiData>(_prodPosiToken);
            DataChangedHelper.Unsubscribe<CapitalData>(_capitalToken);
            base.UnInit();
        }

        public void OnQuotationRecevied(QuotationData data)
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(this.PluginID, () =>
            {
                if (data != null)
                {
                    foreach (var childInfo in PosiList)
                    {
                        //下面的信息当最后一级来处理
                        if ((childInfo.CodeNo == data.stockCodeNo) && (childInfo.ExchangeNo == data.ExchangeNo))
                        {
                            // Every row with the same code number and exchange is updated, so a
                            // code held in several accounts changes everywhere. The price is cast
                            // to double before dividing: NewPrice 123400 with PriceUnit 10000
                            // gives 12.34.
                            childInfo.LastPrice = (double)data.stockData.NewPrice / data.stockData.PriceUnit;
                        }
                    }
                }
            });
        }

    }
}
