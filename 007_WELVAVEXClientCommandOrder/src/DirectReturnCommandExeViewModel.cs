using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.PubSubEvents;
using TradeBase.BaseInfo;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.CommandOrder
{
    /// <summary>
    /// View model of the direct repayment command execution screen. The command batches selected
    /// in the command summary become the commands (StockCommandInfos), handed to the account list
    /// as this view model; pushed changes of those commands go to the account list row by row. On
    /// OK the selected commands' quantities (the entered quantity split by the allotment, or a
    /// percentage of each command) go out as repayment orders through the repayment order
    /// confirmation.
    /// </summary>
    public class DirectReturnCommandExeViewModel : LDViewModelBase
    {
        /// <summary>One entry of the quantity type and allotment lists (shown by Name).</summary>
        public class NameItem
        {
            public NameItem(string name)
            {
                Name = name;
            }

            public string Name { get; set; }
        }

        /// <summary>The OK button's caption.</summary>
        public class TradeEntrustInfo
        {
            public string TradeName { get; set; }
        }

        private const string QtyAbsolute = "绝对数量";
        private const string QtyOfCommand = "总量比例";
        private const string QtyOfRemaining = "未完成比例";
        private const string AllotByRemaining = "未完成比例";
        private const string AllotByCommand = "总量比例";
        private const string AllotEven = "平均分配";

        private List<int> _batchNos = new List<int>();

        /// <summary>True when no batch is selected: the account list then shows no rows.</summary>
        public bool isclear { get; set; } = true;

        /// <summary>The direction of the selected commands (the first one's).</summary>
        public int CommandDir { get; set; }

        private List<StockCommandAccountInfo> _stockCommandInfos = new List<StockCommandAccountInfo>();
        /// <summary>The commands of the selected batches.</summary>
        public List<StockCommandAccountInfo> StockCommandInfos
        {
            get { return _stockCommandInfos; }
            set { SetProperty(ref _stockCommandInfos, value, "StockCommandInfos"); }
        }

        public ObservableCollection<NameItem> ApplyQtys { get; } = new ObservableCollection<NameItem>();

        private string _applyQtyType = QtyAbsolute;
        /// <summary>How AppointQty is read: an absolute total, or a percentage of each command or of its remainder.</summary>
        public string ApplyQtyType
        {
            get { return _applyQtyType; }
            set
            {
                SetProperty(ref _applyQtyType, value, "ApplyQtyType");
                // The allotment only splits an absolute total.
                IsPeieAbled = value == QtyAbsolute;
            }
        }

        public ObservableCollection<NameItem> AllotTypes { get; } = new ObservableCollection<NameItem>();

        private string _allotType = AllotByRemaining;
        /// <summary>How an absolute total is split over the commands.</summary>
        public string AllotType
        {
            get { return _allotType; }
            set { SetProperty(ref _allotType, value, "AllotType"); }
        }

        private double? _appointQty;
        public double? AppointQty
        {
            get { return _appointQty; }
            set { SetProperty(ref _appointQty, value, "AppointQty"); }
        }

        private bool _isPeieAbled = true;
        public bool IsPeieAbled
        {
            get { return _isPeieAbled; }
            set { SetProperty(ref _isPeieAbled, value, "IsPeieAbled"); }
        }

        private bool _isQuantityQiehuan = true;
        public bool IsQuantityQiehuan
        {
            get { return _isQuantityQiehuan; }
            set { SetProperty(ref _isQuantityQiehuan, value, "IsQuantityQiehuan"); }
        }

        private bool _isLockQtyType;
        public bool IsLockQtyType
        {
            get { return _isLockQtyType; }
            set { SetProperty(ref _isLockQtyType, value, "IsLockQtyType"); }
        }

        private bool _isCancelValid;
        public bool IsCancelValid
        {
            get { return _isCancelValid; }
            set { SetProperty(ref _isCancelValid, value, "IsCancelValid"); }
        }

        private bool _isCommissionPriorityNo;
        public bool IsCommissionPriorityNo
        {
            get { return _isCommissionPriorityNo; }
            set { SetProperty(ref _isCommissionPriorityNo, value, "IsCommissionPriorityNo"); }
        }

        private Visibility _isCancelValidVisibility = Visibility.Collapsed;
        public Visibility IsCancelValidVisibility
        {
            get { return _isCancelValidVisibility; }
            set { SetProperty(ref _isCancelValidVisibility, value, "IsCancelValidVisibility"); }
        }

        private bool _isIndividualBond = true;
        public bool IsIndividualBond
        {
            get { return _isIndividualBond; }
            set { SetProperty(ref _isIndividualBond, value, "IsIndividualBond"); }
        }

        private bool _isConvertibleBonds;
        public bool IsConvertibleBonds
        {
            get { return _isConvertibleBonds; }
            set { SetProperty(ref _isConvertibleBonds, value, "IsConvertibleBonds"); }
        }

        private Visibility _isOperateObjVisibility = Visibility.Collapsed;
        public Visibility IsOperateObjVisibility
        {
            get { return _isOperateObjVisibility; }
            set { SetProperty(ref _isOperateObjVisibility, value, "IsOperateObjVisibility"); }
        }

        private Visibility _isPriceBalance = Visibility.Collapsed;
        public Visibility IsPriceBalance
        {
            get { return _isPriceBalance; }
            set { SetProperty(ref _isPriceBalance, value, "IsPriceBalance"); }
        }

        private bool _isTest = true;
        /// <summary>Shows the OK button row.</summary>
        public bool IsTest
        {
            get { return _isTest; }
            set { SetProperty(ref _isTest, value, "IsTest"); }
        }

        private TradeEntrustInfo _tradeEntrust = new TradeEntrustInfo { TradeName = "直接还款" };
        public TradeEntrustInfo TradeEntrust
        {
            get { return _tradeEntrust; }
            set { SetProperty(ref _tradeEntrust, value, "TradeEntrust"); }
        }

        private string _waringMessage;
        public string WaringMessage
        {
            get { return _waringMessage; }
            set { SetProperty(ref _waringMessage, value, "WaringMessage"); }
        }

        /// <summary>Fills the choice lists and starts listening to the batch selection and to command changes.</summary>
        public void Init()
        {
            myDispatachInvoke(() =>
            {
                ApplyQtys.Clear();
                ApplyQtys.Add(new NameItem(QtyAbsolute));
                ApplyQtys.Add(new NameItem(QtyOfCommand));
                ApplyQtys.Add(new NameItem(QtyOfRemaining));
                AllotTypes.Clear();
                AllotTypes.Add(new NameItem(AllotByRemaining));
                AllotTypes.Add(new NameItem(AllotByCommand));
                AllotTypes.Add(new NameItem(AllotEven));
            });
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandBatchNoListEventArg>>().Subscribe(OnBatchNosSelected);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate += OnCommandUpdated;
        }

        public override void UnInit()
        {
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandBatchNoListEventArg>>().Unsubscribe(OnBatchNosSelected);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockCommandInfoUpdate -= OnCommandUpdated;
            base.UnInit();
        }

        /// <summary>
        /// A new batch selection: the commands of those batches become StockCommandInfos, and this
        /// view model goes to the account list (which keeps the approved external ones).
        /// </summary>
        private void OnBatchNosSelected(DirectReturnCommandBatchNoListEventArg arg)
        {
            _batchNos = arg == null || arg.BatchNoList == null ? new List<int>() : new List<int>(arg.BatchNoList);
            List<StockCommandAccountInfo> commands = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetCommandInfo()
                .Where(c => _batchNos.Contains((int)c.Batch_no))
                .OrderBy(c => c.Command_id)
                .Select(c => new StockCommandAccountInfo(c, 0, c.Command_status != "7"))
                .ToList();
            StockCommandInfos = commands;
            isclear = commands.Count == 0;
            CommandDir = commands.Count == 0 ? 0 : commands[0].Command_dir;
            WaringMessage = string.Empty;
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandExeViewModel>>().Publish(this);
        }

        /// <summary>A pushed change of a command of the selected batches goes to the account list.</summary>
        private void OnCommandUpdated(StockCommandInfoModel model)
        {
            if (model == null || !_batchNos.Contains((int)model.Batch_no))
            {
                return;
            }
            StockCommandAccountInfo row = StockCommandInfos.FirstOrDefault(p => p.Command_id == model.Command_id);
            if (row == null)
            {
                row = new StockCommandAccountInfo(model, 0, model.Command_status != "7");
                StockCommandInfos = new List<StockCommandAccountInfo>(StockCommandInfos) { row };
                EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandAccountEventArg>>().Publish(new DirectReturnCommandAccountEventArg(row));
                return;
            }
            StockCommandAccountInfo changed = new StockCommandAccountInfo(model, 0, row.IsSelected);
            EventAggregator.GetEvent<PubSubEvent<DirectReturnCommandAccountEventArg>>().Publish(new DirectReturnCommandAccountEventArg(changed));
        }

        /// <summary>
        /// Sends the selected commands' repayment quantities through the repayment order
        /// confirmation (4_130, one order per command, in one order batch).
        /// </summary>
        public void DoOK()
        {
            WaringMessage = string.Empty;
            List<StockCommandAccountInfo> rows = StockCommandInfos
                .Where(p => p.IsSelected && p.Command_status != "7" && p.RealRemainingQty > 0)
                .ToList();
            if (rows.Count == 0)
            {
                WaringMessage = "没有可执行的指令！";
                return;
            }
            if (AppointQty == null || AppointQty <= 0)
            {
                WaringMessage = "请输入数量！";
                return;
            }
            long[] qtys = CalcOrderQtys(rows);
            int batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.ORDER);
            List<MultiRzrqOrderModel> orders = new List<MultiRzrqOrderModel>();
            for (int i = 0; i < rows.Count; i++)
            {
                if (qtys[i] <= 0)
                {
                    continue;
                }
                StockCommandAccountInfo c = rows[i];
                orders.Add(new MultiRzrqOrderModel
                {
                    SendId = orders.Count + 1,
                    Product_No = c.Product_No,
                    Product_Name = c.Product_Name,
                    Exch_group_No = c.Exch_group_No,
                    Exch_group_name = c.Exch_group_name,
                    AssetAccoNo = c.AssetAccoNo,
                    Exchange_no = c.Exchange_no,
                    StockCode = c.StockCode,
                    StockName = c.StockName,
                    Order_dir = c.Command_dir,
                    Order_qty = qtys[i],
                    OrderBatchNo = batchNo,
                    Command_id = c.Command_id,
                    Comm_operator = c.Command_operator,
                });
            }
            if (orders.Count == 0)
            {
                WaringMessage = "计算数量为0！";
                return;
            }
            DirectRepaymentCommandExeOrderConfirmViewModel confirm = new DirectRepaymentCommandExeOrderConfirmViewModel();
            confirm.ShowOrderInfoRsps(orders);
            ShowDialog<DirectRepaymentCommandExeOrderConfirmView>(confirm);
        }

        /// <summary>
        /// The quantity of each row, never above its remainder: a percentage of the command or of
        /// its remainder, or the entered total split in proportion to the remainders or the
        /// commands, or evenly, with what rounding down leaves handed out a unit at a time.
        /// </summary>
        private long[] CalcOrderQtys(List<StockCommandAccountInfo> rows)
        {
            double volume = AppointQty ?? 0;
            long[] qtys = new long[rows.Count];
            long[] remains = rows.Select(r => r.RealRemainingQty).ToArray();
            if (ApplyQtyType == QtyOfCommand || ApplyQtyType == QtyOfRemaining)
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    double basis = ApplyQtyType == QtyOfCommand ? rows[i].Command_qty : remains[i];
                    qtys[i] = Math.Min(remains[i], (long)Math.Floor(basis * volume / 100));
                }
                return qtys;
            }
            long total = (long)Math.Min(volume, remains.Sum());
            if (AllotType != AllotEven)
            {
                double[] weights = rows.Select((r, i) => AllotType == AllotByCommand ? (double)r.Command_qty : remains[i]).ToArray();
                double sum = weights.Sum();
                if (sum <= 0)
                {
                    return qtys;
                }
                for (int i = 0; i < rows.Count; i++)
                {
                    qtys[i] = Math.Min(remains[i], (long)Math.Floor(weights[i] / sum * total));
                }
            }
            // Rounds over the rows still open, each giving an equal share (at least one unit);
            // the total never exceeds the remainders, so it is always reached.
            long left = total - qtys.Sum();
            while (left > 0)
            {
                int open = Enumerable.Range(0, rows.Count).Count(i => qtys[i] < remains[i]);
                long share = Math.Max(1, left / open);
                for (int i = 0; i < rows.Count && left > 0; i++)
                {
                    long add = Math.Min(Math.Min(share, remains[i] - qtys[i]), left);
                    if (add > 0)
                    {
                        qtys[i] += add;
                        left -= add;
                    }
                }
            }
            return qtys;
        }
    }
}
