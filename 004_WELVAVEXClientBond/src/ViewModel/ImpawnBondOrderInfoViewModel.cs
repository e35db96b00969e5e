/*
 * Shows a filtered list of orders from the stock trading data center and keeps it current from
 * pushed order events. Only orders with Oper_Kind "22" and Direction 21 or 22 are kept, and they
 * are also filtered by operator visibility. GetOrderInfos rebuilds the list newest-first, and
 * UpdateOldOrderInfo handles single or batch pushes by inserting unseen orders at the top.
 * IsSumShow and OkCommand switch between the summary and detail panels. Refresh rebuilds the list
 * from the local cache and then asks the server for fresh orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using System.Collections.ObjectModel;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.Bond.ViewModel
{
	public class ImpawnBondOrderInfoViewModel : LDWindowViewModel
	{
        private ObservableCollection<OrderInfo> _orderInfos = new ObservableCollection<OrderInfo>();
        private ObservableCollection<StockOrderSumInfo> _sumorderInfos = new ObservableCollection<StockOrderSumInfo>();
        public ObservableCollection<OrderInfo> OrderInfos
        {
            get { return _orderInfos; }
            set
            {
                SetProperty(ref _orderInfos, value, "OrderInfos");
            }
        }
        public ObservableCollection<StockOrderSumInfo> SumOrderInfos
        {
            get { return _sumorderInfos; }
            set
            {
                SetProperty(ref _sumorderInfos, value, "SumOrderInfos");
            }
        }
        private bool _isSumShow = false;
        public bool IsSumShow
        {
            get { return _isSumShow; }
            set
            {
                SetProperty(ref _isSumShow, value, "IsSumShow");
            }
        }
        /// <summary>
        /// The summary panel starts collapsed. DetShow keeps the default Visibility value, Visible,
        /// so the detail grid is shown first.
        /// </summary>
        private System.Windows.Visibility sumShow = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility SumShow
        {
            get { return sumShow; }
            set
            {
                SetProperty(ref sumShow, value, "SumShow");
            }
        }
        private System.Windows.Visibility detShow;
        public System.Windows.Visibility DetShow
        {
            get { return detShow; }
            set
            {
                SetProperty(ref detShow, value, "DetShow");
            }
        }
        private System.Windows.Input.ICommand _doubleClickCmd;
        public System.Windows.Input.ICommand DoubleClickCmd
        {
            get
            {
                if (_doubleClickCmd == null)
                    _doubleClickCmd = new Microsoft.Practices.Prism.Commands.DelegateCommand<OrderInfo>(CancelOrder);
                return _doubleClickCmd;
            }
        }
        private System.Windows.Input.ICommand _okCommand;
        /// <summary>
        /// IsSumShow is only read when this command runs, so changing the checkbox alone does not
        /// switch the panels.
        /// </summary>
        public System.Windows.Input.ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                    _okCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(() => {
                        if (IsSumShow)
                        {
                            SumShow = System.Windows.Visibility.Visible; DetShow = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            SumShow = System.Windows.Visibility.Collapsed; DetShow = System.Windows.Visibility.Visible;
                        }
                    });
                return _okCommand;
            }
        }

        private System.Windows.Input.ICommand _refreshCommand;
        /// <summary>
        /// 刷新
        /// </summary>
        public System.Windows.Input.ICommand RefreshCmd
        {
            get
            {
                if (_refreshCommand == null)
                    _refreshCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(() => Refresh());
                return _refreshCommand;
            }
        }
        /// <summary>
        /// The view is rebuilt from the current cache first. QueryOrder's results then arrive later
        /// through the order events and are merged in by UpdateOldOrderInfo.
        /// </summary>
        public void Refresh()
        {
            GetOrderInfos();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryOrder();
        }

        private void CancelOrder(OrderInfo orderinfo)
        {
        }
        /// <summary>
        /// Both order events are attached before the first load, so pushes that arrive while
        /// loading are not lost. Any exception is shown to the user through Alert instead of being
        /// only logged.
        /// </summary>
        public bool Init()
        {
            bool res = false;
            try
            {
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied += InStockTradingDataCenter_OnOrderInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated += InStockTradingDataCenter_OnOrderInfosUpdated;
                GetOrderInfos();
            }
            catch (Exception ex)
            {
                Alert("初始化界面数据出错：" + ex.Message);
            }
            return res;
        }

        private void InStockTradingDataCenter_OnOrderInfosUpdated(List<OrderInfo> obj)
        {
            myDispatachInvoke(() =>
            {
                foreach (var item in obj)
                {
                    UpdateOldOrderInfo(item);
                }
            });
        }
        private void InStockTradingDataCenter_OnOrderInfoRecevied(OrderInfo obj)
        {
            myDispatachInvoke(() =>
            {
                UpdateOldOrderInfo(obj);
            });
        }
        /// <summary>
        /// Callers run this inside myDispatachInvoke. Exceptions are caught and logged here, so one
        /// bad order does not stop the rest of a batch.
        /// </summary>
        private void UpdateOldOrderInfo(OrderInfo obj)
        {
            try
            {
                // Only Oper_Kind "22" with Direction 21 or 22 belongs on this screen, as in the
                // initial load.
                if (obj.Oper_Kind != "22" || (obj.Direction != 21 && obj.Direction != 22))
                    return;
                int[] Oporlist = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                // If IsShowOrther is true, the operator must be in the allowed list. If it is
                // false, the operator must be the logged-in one. For example, with IsShowOrther
                // false, logged-in operator 5 and an order from operator 7, the order is dropped,
                // unless its operator is 99990001, which passes both tests.
                if ((ConfigCenter.Instance.IsShowOrther && !Oporlist.Contains(obj.Operator_no)) ||
                    (!ConfigCenter.Instance.IsShowOrther && obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
                {
                    if (obj.Operator_no != 99990001)//现在显示全部客户端下的单子
                    {
                        LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + obj.Operator_no + "-" + string.Join<int>(",",Oporlist));
                        return;
                    }
                }

                // A known order is matched by OrderId plus Exchange_no. Its row is not replaced
                // here; only NeedUpdate is raised so the view refreshes.
                var tmp = OrderInfos.FirstOrDefault(p => p.OrderId == obj.OrderId && p.Exchange_no == obj.Exchange_no);
                if (tmp != null)
                {
                    NeedUpdate = true;
                }
                else
                {
                    // Index 0 keeps new orders at the top, which matches the newest-first sort
                    // used when loading.
                    Dispatcher.Invoke(() => { OrderInfos.Insert(0, obj); });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("界面主推处理异常：" + ex.Message);
            }
        }
        /// <summary>
        /// The order filter and operator filter here must stay in step with UpdateOldOrderInfo.
        /// Otherwise a refresh would show different rows from live pushes.
        /// </summary>
        private void GetOrderInfos()
        {
            myDispatachInvoke(() =>
            {
                OrderInfos.Clear();
                List<OrderInfo> infos = new List<OrderInfo>();
                var orderinfos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetOrderInfos().Where(p => p.Oper_Kind == "22" && (p.Direction == 21 || p.Direction == 22));
                if (orderinfos != null)
                {
                    foreach (var info in orderinfos)
                    {
                        // The allowed-operator list is fetched again for each order inside the
                        // loop.
                        int[] Oporlist = DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
                        if ((ConfigCenter.Instance.IsShowOrther && !Oporlist.Contains(info.Operator_no)) || 
                            (!ConfigCenter.Instance.IsShowOrther && info.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no))
                        {
                            if (info.Operator_no != 99990001)//现在显示全部客户端下的单子
                            {
                                LogHelper.Logger.Debug("过滤非本地操作员下达的订单:" + info.Operator_no + "-" + string.Join<int>(",", Oporlist));
                                continue;
                            }
                        }
                        infos.Add(info);
                    }
                }
                // The list is replaced with one sorted by OrderId descending, so the highest
                // OrderId appears first.
                OrderInfos = new ObservableCollection<OrderInfo>(infos.OrderByDescending(p => p.OrderId));
            });

        }

        private Telerik.Windows.Controls.RadGridView gridView;
        /// <summary>
        /// The layout key "ImpawnBondOrderInfoView" must match the one in DoCustomColumn, so that
        /// saved columns and the column dialog act on the same layout.
        /// </summary>
        public void SetRadGridView(Telerik.Windows.Controls.RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("ImpawnBondOrderInfoView", gridView);
        }

        private System.Windows.Input.ICommand customColumnsCommand;
        public System.Windows.Input.ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }
        private void DoCustomColumn()
        {
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel("ImpawnBondOrderInfoView", gridView, null);
            ShowDialog<SetParamDlg.GridParamDlgView>(viewModel);
        }

        private System.Windows.Input.ICommand _exportDataCommand;
        public System.Windows.Input.ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }

        private void ExportData()
        {
            var helper =new ClientPlugin.GridViewExportHelper();
            helper.Export(gridView, this);
        }
        /// <summary>
        /// Both order events are detached so the data center stops calling into this view model
        /// after it closes.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfoRecevied -= InStockTradingDataCenter_OnOrderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnOrderInfosUpdated -= InStockTradingDataCenter_OnOrderInfosUpdated;
            base.UnInit();
        }
    }
}
