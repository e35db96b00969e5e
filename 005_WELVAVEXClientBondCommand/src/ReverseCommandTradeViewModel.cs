using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using TradeBase;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Exceptions;
using WELVAVEX.Client.ContractCode;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.PlugInDataCenter
{
    /// <summary>
    /// 逆回购指令 (ReverseCommandTradeView): the reverse repo order screen (TradeBase's
    /// ReverseRepoViewModel: accounts, amounts by quantity type, quote, quick quantities) issuing
    /// one command a selected account instead of an order, with the executing trader, the end
    /// time and a remark, as the repo command screen issues its own; its commands are the reverse
    /// repo command list's (operation way 18, direction 4).
    /// </summary>
    public class ReverseCommandTradeViewModel : ReverseRepoViewModel
    {
        private ObservableCollection<OperatorInfoModel> _operatorInfos = new ObservableCollection<OperatorInfoModel>();
        private OperatorInfoModel _operatorInfo;
        private DateTime _commandEndDate = DateTime.Today.AddHours(15);
        private string _remarkInfo;

        public ReverseCommandTradeViewModel()
        {
            _configType = ConfigType.ReverseRepoCommandConfirm;
            IsOperatorVisiable = ConfigDataCenter.IsCommandNeedTrader ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>交易员列表</summary>
        public ObservableCollection<OperatorInfoModel> OperatorInfos
        {
            get { return _operatorInfos; }
            set { SetProperty(ref _operatorInfos, value); }
        }

        /// <summary>指令执行交易员</summary>
        public OperatorInfoModel OperatorInfo
        {
            get { return _operatorInfo; }
            set { SetProperty(ref _operatorInfo, value); }
        }

        /// <summary>指令截止时间，默认当日15:00</summary>
        public DateTime CommandEndDate
        {
            get { return _commandEndDate; }
            set { SetProperty(ref _commandEndDate, value); }
        }

        /// <summary>备注信息</summary>
        public string RemarkInfo
        {
            get { return _remarkInfo; }
            set { SetProperty(ref _remarkInfo, value); }
        }

        /// <summary>
        /// The traders of the operator's exchange groups, each once; the one the screen's settings
        /// kept is chosen, else the first.
        /// </summary>
        public void InitOperatorInfos()
        {
            var operators = new List<OperatorInfoModel>();
            foreach (var group in ExchGroupInfoDatasCenter.Instance.ExchGroupDatas)
            {
                foreach (var op in group.OperatorInfoDatas)
                {
                    if (!operators.Any(o => o.OperatorNo == op.OperatorNo))
                    {
                        operators.Add(new OperatorInfoModel { OperatorNo = op.OperatorNo, Operator_name = op.Operator_name });
                    }
                }
            }
            OperatorInfos = new ObservableCollection<OperatorInfoModel>(operators);
            OperatorInfo = OperatorInfos.FirstOrDefault(o => o.OperatorNo == _localConfig.OperatorNo) ?? OperatorInfos.FirstOrDefault();
        }

        /// <summary>
        /// Gives the screen its account grid, then loads it (the view's last call at start, after
        /// InitOperatorInfos) with its settings, whose kept trader is then chosen.
        /// </summary>
        public new void SetRadGridView(RadGridView grid)
        {
            base.SetRadGridView(grid);
            Init();
            OperatorInfo = OperatorInfos.FirstOrDefault(o => o.OperatorNo == _localConfig.OperatorNo) ?? OperatorInfo;
        }

        /// <summary>F5: reloads the accounts' capital.</summary>
        public void QueryAccountAndPositionInfo()
        {
            QueryAccountInfo();
        }

        /// <summary>
        /// The code picker for the typed text (placed by the view beside the code box); the picked
        /// code becomes the screen's, as a reverse repo code chosen elsewhere does.
        /// </summary>
        public void OpenStockCodeSelect(double left, double top)
        {
            var picker = new StockCodeSelectViewModel(CodeText, StockCodeType.StockTrade);
            picker.OnSelectCode += OnSelectCode;
            picker.Input = CodeText;
        }

        private void OnSelectCode(StockCodeSelectViewModel picker, StockCodeInfo code)
        {
            picker.OnSelectCode -= OnSelectCode;
            if (code != null)
            {
                ChangeCodeByArgs(new SelectReverseRepoInfoEventArgs { StockCode = code.StockCode, ExchangeNo = code.Exchange_no });
            }
        }

        /// <summary>
        /// 指令下达: one command a selected, shown account whose amount its capital covers, for the
        /// amount's units of 100 yuan (in tens, at least 10), as the order screen orders them; sent
        /// through the command send (its confirmation by the screen's "befor_confirm"), after the
        /// risk trial when the settings ask for it first.
        /// </summary>
        public override void DoOK()
        {
            if (!FromRisk && ConfigCenter.Instance.GetConfigBool(_configType, "befor_order_dorisk", false))
            {
                DoRiskCalc();
                return;
            }
            if (SelectedContractCode == null)
            {
                Alert("请先选择一个代码！");
                return;
            }
            if (Price == null)
            {
                Alert("请先输入价格！");
                return;
            }

            Operator op = OperatorManager.Instance.GetOperatorInfo();
            long batchNo = op.GetMaxCommandBatchNo();
            string remark = string.IsNullOrWhiteSpace(RemarkInfo) ? "" : ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + RemarkInfo + ";" + Environment.NewLine;
            var commands = new List<StockCommandInfoRsp>();
            foreach (AccountExpand account in Accounts.Where(p => p.IsSelect).Intersect(FiliterAccounts).Where(p => p.OrderAmt > 0 && p.AvailableAmtW * 10000 >= p.FrozenAmt))
            {
                long qty = (long)(account.OrderAmt * 10000 / 1000) * 1000 / 100;
                if (qty < 10)
                {
                    continue;
                }
                commands.Add(new StockCommandInfoRsp
                {
                    Product_No = account.AccountInfo.Product_No,
                    Product_Name = account.AccountInfo.Product_Name,
                    Exch_group_No = account.AccountInfo.Exch_group_No,
                    AssetAccoNo = account.AccountInfo.AssetAccoNo,
                    Exchange_no = SelectedContractCode.ExchangeNo,
                    StockCode = SelectedContractCode.StockCode,
                    StockName = SelectedContractCode.StockName,
                    Command_dir = 4,
                    Command_qty = qty,
                    Command_amt = qty * 100,
                    Limit_price = Price.Value,
                    Batch_no = batchNo,
                    Command_executor = IsOperatorVisiable == Visibility.Visible && OperatorInfo != null ? OperatorInfo.OperatorNo : 0,
                    Command_end_date = Convert.ToInt32(CommandEndDate.ToString("yyyyMMdd")),
                    Command_end_time = Convert.ToInt32(CommandEndDate.ToString("HHmmss")),
                    Command_oper_way = "18",
                    Comm_Remark_Info = remark,
                });
            }
            if (commands.Count == 0)
            {
                Alert("没有符合下单条件的账户或订单金额为0！");
                return;
            }

            new RiskModel().CommandrConfirm(commands, Accounts, null, batchNo, FromRisk, _configType);
        }

        public override void UnInit()
        {
            if (OperatorInfo != null)
            {
                _localConfig.OperatorNo = OperatorInfo.OperatorNo;
            }
            base.UnInit();
        }
    }
}
