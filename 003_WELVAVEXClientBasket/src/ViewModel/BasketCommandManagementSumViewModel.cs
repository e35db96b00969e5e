/*
 * Keeps a live, filtered list of the current operator's basket command summaries and lets the user
 * refresh, modify or cancel the selected one through dialogs. The constructor fills the account
 * list, subscribes to the trading data center's single and batch summary events, and starts an
 * asynchronous basket query. That query's callback fills BasketInfos, sets isload and asks for the
 * summaries. Until isload is set, pushed summaries are dropped and account or basket changes do
 * not refilter. Every refilter clears CommandSumInfoList and queries again, and only the push
 * handlers put rows back, each passing the operator, basket, account and status filters first.
 */
using WELVAVEX.Client.Basket.Model;
using AccountInfoViewModel = WELVAVEX.Client.Basket.Model.AccountInfoViewModel;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class BasketCommandManagementSumViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Set once the basket query callback has run, whether or not it succeeded; before that the
        /// push handlers ignore summaries and the account and basket setters skip refiltering.
        /// </summary>
        bool isload;
        /// <summary>
        /// Batch_no of the last non-null row assigned to CommandSumInfo; it is not cleared when the
        /// selection becomes null, and it lets a newly inserted row restore the selection by batch.
        /// </summary>
        long batch_no;
        public BasketCommandManagementSumViewModel() 
        {
            RefreshCommand = new DelegateCommand(Refresh);
            ModifyCommand = new DelegateCommand(Modify);
            CancelCommand = new DelegateCommand(Cancel);
            // The first handler takes one pushed summary and the second a list; both route each
            // summary through UpdateOldOrderInfo under orderLock.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoUpdate += Instance_OnCommandSumInfoUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandSumInfoRecevied += Instance_OnCommandSumInfosUpdated;

            // A placeholder entry named "全部" goes first, so FirstOrDefault below selects it; that
            // assignment runs while isload is still false, so nothing is filtered or published
            // here.
            AccountInfoViewModel account = new AccountInfoViewModel();
            account.ExchGroupName = "全部";
            AccountInfos.Add(account);
            //获取帐户列表
            var accounts = AccountDataCenterManager.Instance.InStockAccountDataCenter.GetAccounts();
            foreach (AccountModel data in accounts )
            {
                account = new AccountInfoViewModel();
                account.CopyFromAccountModel(data);
                AccountInfos.Add(account);
            }

            AccountInfo = AccountInfos.FirstOrDefault();
            //加载篮子
            BasketInit();
        }


        #region  Command
        private void Refresh()
        {
            Filterdata();
        }
        /// <summary>
        /// Modify and Cancel both need a selected row; they open a dialog bound to it and requery
        /// only when the dialog returns true, so a closed or cancelled dialog leaves the list as it
        /// is.
        /// </summary>
        private void Modify()
        {
            if (CommandSumInfo == null)
            {
                Alert("请选择一条数据!");
                return;
            }
            BasketCommandManagementModifyDlgViewModel dlg = new BasketCommandManagementModifyDlgViewModel();
            dlg.CommandSumInfo = CommandSumInfo;
            var ret = ShowDialog<BasketCommandManagementModifyDlgView>(dlg);
            if (ret == true)
            {
                Filterdata();
            }

        }
        private void Cancel()
        {
            if (CommandSumInfo == null)
            {
                Alert("请选择一条数据!");
                return;
            }

            BasketCommandManagementCancelDlgViewModel dlg = new BasketCommandManagementCancelDlgViewModel();
            dlg.SelectedStockCommandSum = CommandSumInfo;
            var ret = ShowDialog<BasketCommandManagementCancelDlgView>(dlg);
            if (ret == true)
            {
                Filterdata();
            }
        }

        //刷新command
        public ICommand RefreshCommand
        {
            get { return refreshCommand; }
            set { SetProperty(ref refreshCommand, value, "RefreshCommand"); }
        }
        //修改Command
        public ICommand ModifyCommand
        {
            get { return modifyCommand; }
            set { SetProperty(ref modifyCommand, value, "ModifyCommand"); }
        }
        //撤销Command
        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            set { SetProperty(ref cancelCommand, value, "CancelCommand"); }
        }
        ICommand refreshCommand;
        ICommand modifyCommand;
        ICommand cancelCommand;
        #endregion
        #region  AccountInfo
        public ObservableCollection<AccountInfoViewModel> AccountInfos
        {
            get { return accountInfos; }
            set { SetProperty(ref accountInfos, value, "AccountInfos"); }
        }
        /// <summary>
        /// After loading, choosing a different account rebuilds the list and republishes this view
        /// model; assigning the same instance does nothing.
        /// </summary>
        public AccountInfoViewModel AccountInfo
        {
            get { return accountInfo; }
            set
            {
                if (accountInfo != value)
                {
                    SetProperty(ref accountInfo, value, "AccountInfo");
                    if (isload)
                    {
                        Filterdata();
                        Publish();
                    }
                }
            }
        }
        #endregion
        #region 委托区
        public ObservableCollection<StockCommandSumInfo> CommandSumInfoList
        {
            get { return commandSumInfoList; }
            set { SetProperty(ref commandSumInfoList, value, "CommandSumInfoList"); }
        }

        public StockCommandSumInfo CommandSumInfo
        {
            get { return commandSuminfo; }
            set {
                SetProperty(ref commandSuminfo, value, "CommandSumInfo");
                // Only a non-null selection is remembered and published; setting null raises the
                // property change but keeps the previous batch_no.
                if (value != null)
                {
                    batch_no = value.Batch_no;
                    Publish();
                
                }
            }
        }

        private void Publish()
        {
            // Subscribers receive this instance itself and read its current selection and account
            // from it; the event type is keyed by this view model class.
            EventAggregator.GetEvent<PubSubEvent<BasketCommandManagementSumViewModel>>().Publish(this);
        }

        #region 委托推送与刷新
        /// <summary>
        /// Static, so it is shared by every instance of this view model; it serializes pushed
        /// updates against the clear in Filterdata.
        /// </summary>
        private static readonly object orderLock = new object();
        void Instance_OnCommandSumInfoUpdated(StockCommandSumInfoModel obj)
        {
            if (!isload)
            {
                return;
            }
            lock (orderLock)
            {
                UpdateOldOrderInfo(obj);
            }
        }
        void Instance_OnCommandSumInfosUpdated(List<StockCommandSumInfoModel> obj)
        {
            if (!isload)
            {
                return;
            }
            lock (orderLock)
            {
                foreach (var info in obj)
                {
                    UpdateOldOrderInfo(info);
                }
            }
        }
        /// <summary>
        /// Merges one pushed summary: rows of other operators are ignored, an existing row with the
        /// same Batch_no is updated in place without re-checking any filter, and a new row is added
        /// only when it passes the basket, account and status filters.
        /// </summary>
        void UpdateOldOrderInfo(StockCommandSumInfoModel obj)
        {
            Operator opt = OperatorManager.Instance.GetOperatorInfo();
            // With no operator logged in, opt_no stays 0, so only summaries whose Command_operator
            // is 0 pass.
            int opt_no = 0;
            if (opt != null)
            {
                opt_no = opt.CommonDTO.operator_no;
            }
            if (obj.Command_operator != opt_no)
            {
                return;
            }
            var commandInfo = CommandSumInfoList.FirstOrDefault(p => p.Batch_no == obj.Batch_no);
            if (commandInfo != null)
            {
                commandInfo.Update(obj);
            }
            else
            {

                // New rows need a positive BasketId and Command_oper_way "12"; any other summary
                // without an existing row is dropped.
                if (obj.BasketId > 0 && obj.Command_oper_way == "12")
                {
                    commandInfo = new StockCommandSumInfo(obj);
                    // The two fixed ids are the position and import pseudo-baskets created in
                    // req_OnReceviedCallBack; other ids take their name from BasketInfos, or fall
                    // back to "篮子" plus the id, so BasketId 42 becomes "篮子42".
                    if (commandInfo.BasketId == 10000000000000000000)
                    {
                        commandInfo.BasketName = "持仓买卖";
                    }
                    else if (commandInfo.BasketId == 10000000000000000001)
                    {
                        commandInfo.BasketName = "外部导入";
                    }
                    else
                    {
                        var basket = BasketInfos.FirstOrDefault(b => b.BasketId == commandInfo.BasketId);
                        if (basket != null)
                        {
                            commandInfo.BasketName = basket.BasketName;
                        }
                        else
                        {
                            commandInfo.BasketName = "篮子" + commandInfo.BasketId;
                        }
                    }


                    // A BasketId of 0 turns the basket filter off; the "全部" entry built in the
                    // callback never has BasketId assigned.
                    if (BasketInfo.BasketId != 0 && commandInfo.BasketId != BasketInfo.BasketId)
                    {
                        return;
                    }
                    //account filter
                    if (AccountInfo.ToString() != "全部")
                    {
                        // Applied only when the selected account's string form is not "全部"; the
                        // row must then match the asset account, product and exchange group
                        // numbers.
                        if (commandInfo.AssetAccoNo != AccountInfo.AssetAccoNo ||
                           commandInfo.Product_No != AccountInfo.Product_No || commandInfo.Exch_group_No != AccountInfo.Exch_group_No)
                        {
                            return;
                        }
                    }

                    //Filter
                    if (!IsUndone)
                    {
                        // Unless IsUndone is on, rows with Command_status "6" are hidden; IsFFL
                        // below does the same for rows with Execution_status "3".
                        if (commandInfo.Command_status == "6")
                        {
                            return;
                        }
                    }

                    if (!IsFFL)
                    {
                        if (commandInfo.Execution_status == "3")
                        {
                            return;
                        }
                    }
                    // The insert runs on the UI thread because the collection is bound to the
                    // view; Invoke is synchronous, so it finishes before orderLock is released.
                    Dispatcher.Invoke(() =>
                                                  {
                                                      CommandSumInfoList.Insert(0, commandInfo);
                                                      // Newest rows go to the top; finding the row with
                                                      // the remembered batch_no again re-assigns
                                                      // CommandSumInfo, which publishes once more.
                                                      if (batch_no != 0)
                                                      {
                                                          var temp = CommandSumInfoList.FirstOrDefault(o => o.Batch_no == batch_no);
                                                          if (temp != null)
                                                          {
                                                              CommandSumInfo = temp;
                                                          }
                                                      }
                                                  });
                }
            }
        }
        #endregion

        private ObservableCollection<AccountInfoViewModel> accountInfos = new ObservableCollection<AccountInfoViewModel>();
        private ObservableCollection<StockCommandSumInfo> commandSumInfoList = new ObservableCollection<StockCommandSumInfo>();

        AccountInfoViewModel accountInfo;
        StockCommandSumInfo commandSuminfo;
        #endregion

        #region 筛选区
        /// <summary>
        /// Unlike the account and basket setters, IsUndone and IsFFL refilter on every assignment,
        /// even before loading and even when the value is unchanged.
        /// </summary>
        public bool IsUndone
        {
            get { return isUndone; }
            set
            {
                SetProperty(ref isUndone, value, "IsUndone");
                Filterdata();
            }
        }
        public bool IsFFL
        {
            get { return isFFL; }
            set
            {
                SetProperty(ref isFFL, value, "IsFFL");
                Filterdata();
            }
        }

        /// <summary>
        /// Requests all baskets (row_count -1) with a 5000 timeout; the menu number comes from the
        /// request's function code, and req_OnReceviedCallBack handles the reply.
        /// </summary>
        public void BasketInit()
        {
            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_1_14DTO reqQuoteTradeFundL_2_135 = new ReqFunctdsecuL_1_14DTO(operatorInfo.CommonDTO);
            reqQuoteTradeFundL_2_135.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(reqQuoteTradeFundL_2_135.CommonDTO.func_code);
            reqQuoteTradeFundL_2_135.row_count = -1;
            string error = "";
            operatorInfo.TradeLogic.AsyncSend(reqQuoteTradeFundL_2_135, out error, req_OnReceviedCallBack, 5000);
        }

        /// <summary>
        /// 功能篮子回调处理
        /// </summary>
        /// <param name="req"></param>
        /// <param name="unpacker"></param>
        private void req_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detaches itself, so a later reply on the same request does not run this handler
            // again.
            req.OnReceviedCallBack -= new Action<ReqBaseDTO, LDsdkDefineEx.LDFastMessageAdapter>(req_OnReceviedCallBack);

            if (req.IsSuccess)
            {
                var models = Contract.TrdSecuPublic.GetFunctdsecuL_1_14Models(req, unpacker);
                BasketModel bm = new BasketModel();

                // Each change to BasketInfos is queued to the UI thread in order, so the clear
                // runs before the "全部", position, import and per-basket adds.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BasketInfos.Clear(); //先清除 再添加
                }));
                bm.BasketName = "全部";
                var allBasket = bm;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BasketInfos.Add(allBasket);
                }));
                // Set directly while isload is still false, so selecting "全部" here does not call
                // Filterdata.
                this.BasketInfo = bm;
                bm = new BasketModel();
                bm.BasketId = 10000000000000000000; //持仓篮子
                bm.BasketName = "持仓买卖";
                var positionBasket = bm;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BasketInfos.Add(positionBasket);
                }));

                bm = new BasketModel();
                bm.BasketId = 10000000000000000001; //外部导入篮子
                bm.BasketName = "外部导入";
                var importBasket = bm;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BasketInfos.Add(importBasket);
                }));
                // A fresh local per iteration keeps each queued lambda bound to its own model
                // rather than the reused bm.
                foreach (Contract.FunctdsecuL_1_14Model model in models)
                {
                    bm = new BasketModel();
                    bm.BasketName = model.basket_name;
                    bm.BasketId = model.basket_id;
                    bm.BasketStatus = model.basket_status;
                    bm.CompoCount = model.compos_count;
                    bm.Ispublic = model.is_public;
                    bm.OporNo = model.opor_no;
                    bm.WeightType = model.weight_type;
                    var item = bm;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BasketInfos.Add(item);
                    }));
                }

            }
            // Reached on failure too: the handlers start accepting pushes and the summaries are
            // queried even though BasketInfos was not rebuilt.
            isload = true;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();
        }
        public ObservableCollection<BasketModel> BasketInfos
        {
            get { return basketInfos; }
            set { SetProperty(ref basketInfos, value, "BasketInfos"); }
        }
        /// <summary>
        /// After loading, choosing a different basket rebuilds the list; the field starts as a new
        /// BasketModel, so it is never null.
        /// </summary>
        public BasketModel BasketInfo
        {
            get { return basketInfo; }
            set
            {
                if (basketInfo != value)
                {
                    SetProperty(ref basketInfo, value, "BasketInfo");
                    if (isload)
                    {
                        Filterdata();
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Empties the list and requests the summaries again; nothing here inserts rows, so the
        /// list is refilled only through the push handlers and their filters.
        /// </summary>
        private void Filterdata()
        {
            //filter
            if (CommandSumInfoList != null)
            {
                // The update handlers look rows up under this lock.
                lock (orderLock)
                {
                    CommandSumInfoList.Clear();
                }
            }

            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockCommandSumInfo();

        }

        ObservableCollection<BasketModel> basketInfos = new ObservableCollection<BasketModel>();
        BasketModel basketInfo = new BasketModel();

        bool isUndone;
        bool isFFL;
    }

}
