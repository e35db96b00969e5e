/*
 * Describes the order that closes one held T0 position, as a bindable row for the confirmation
 * dialog. The constructor copies the identifiers from a T0PositionInfo and sets the direction
 * opposite to the sign of the holding. It takes the order quantity and its maximum from the
 * absolute holding and the price from the close cost price. It looks up the tick price, minimum
 * quantity and minimum unit in ContractCodeCenter.StockCodeInfos by contract number. When no
 * contract matches, those three stay 0.
 */
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Linq;

namespace WELVAVEX.Client.T0Trade
{
    public class T0AlgorithmPosiOrderModel : BindableBase
    {
        private int _Product_No = 0;
        /// <summary>
        /// 产品编号
        /// </summary>
        public int Product_No
        {
            get { return _Product_No; }
            set { SetProperty(ref _Product_No, value); }
        }

        private string _Product_name = string.Empty;
        /// <summary>
        /// 产品名称
        /// </summary>
        public string Product_Name
        {
            get { return _Product_name; }
            set { SetProperty(ref _Product_name, value); }
        }

        private int _Exch_group_No = 0;
        /// <summary>
        /// 交易通道组编号
        /// </summary>
        public int Exch_group_No
        {
            get { return _Exch_group_No; }
            set { SetProperty(ref _Exch_group_No, value); }
        }

        private string _Exch_group_name = string.Empty;
        /// <summary>
        /// 交易通道组名称
        /// </summary>
        public string Exch_group_name
        {
            get { return _Exch_group_name; }
            set { SetProperty(ref _Exch_group_name, value); }
        }

        private int _Asset_account_No = 0;
        /// <summary>
        /// 资金账户编号
        /// </summary>
        public int Asset_account_No
        {
            get { return _Asset_account_No; }
            set { SetProperty(ref _Asset_account_No, value); }
        }

        private string _Asset_account_Name = string.Empty;
        /// <summary>
        /// 资金账户名称
        /// </summary>
        public string Asset_account_Name
        {
            get { return _Asset_account_Name; }
            set { SetProperty(ref _Asset_account_Name, value); }
        }

        private int _StockCodeNo = 0;
        /// <summary>
        /// 品种编号
        /// </summary>
        public int StockCodeNo
        {
            get { return _StockCodeNo; }
            set { SetProperty(ref _StockCodeNo, value); }
        }

        private string _StockCode = string.Empty;
        /// <summary>
        /// 合约代码
        /// </summary>
        public string StockCode
        {
            get { return _StockCode; }
            set { SetProperty(ref _StockCode, value); }
        }

        private string _StockName = string.Empty;
        /// <summary>
        /// 合约名称
        /// </summary>
        public string StockName
        {
            get { return _StockName; }
            set { SetProperty(ref _StockName, value); }
        }

        private int _ExchNo = 0;
        /// <summary>
        /// 交易所编号
        /// </summary>
        public int ExchNo
        {
            get { return _ExchNo; }
            set { SetProperty(ref _ExchNo, value); }
        }
        /// <summary>
        /// 买卖方向买=1;卖=2
        /// </summary>
        private int _Direction = 0;
        public int Direction //买卖方向
        {
            get { return _Direction; }
            set { SetProperty(ref _Direction, value); }
        }

        /// <summary>
        /// Keeps the signed holding as received; OrderQty and MaxQty hold its absolute value.
        /// </summary>
        private double _CurrQty = 0;
        /// <summary>
        /// 仓位
        /// </summary>
        public double CurrQty
        {
            get { return _CurrQty; }
            set { SetProperty(ref _CurrQty, value); }
        }

        /// <summary>
        /// Initialised from the position's close cost price; the setter stores the value without
        /// rounding it to UnitPrice.
        /// </summary>
        private double _OrderPrice = 0;
        /// <summary>
        /// 订单价格
        /// </summary>
        public double OrderPrice
        {
            get { return _OrderPrice; }
            set
            {
                SetProperty(ref _OrderPrice, value);
            }
        }

        /// <summary>
        /// Filled from the contract's Step_price; stays 0 when the contract number is not in
        /// StockCodeInfos.
        /// </summary>
        private double _UnitPrice = 0;
        /// <summary>
        /// 每跳单价
        /// </summary>
        public double UnitPrice
        {
            get { return _UnitPrice; }
            set { SetProperty(ref _UnitPrice, value); }
        }

        /// <summary>
        /// 订单手数
        /// </summary>
        private double _OrderQty = 0;
        public double OrderQty
        {
            get { return _OrderQty; }
            set { SetProperty(ref _OrderQty, value); }
        }

        private double _MinQty = 0;
        /// <summary>
        /// Filled from the matching contract's MinQty, otherwise 0.
        /// </summary>
        public double MinQty
        {
            get { return _MinQty; }
            set { SetProperty(ref _MinQty, value); }
        }

        private double _MaxQty = 0;
        /// <summary>
        /// Set to the absolute holding, so the order cannot by default exceed what is held.
        /// </summary>
        public double MaxQty
        {
            get { return _MaxQty; }
            set { SetProperty(ref _MaxQty, value); }
        }

        private int _MinUnit = 0;
        /// <summary>
        /// Filled from the matching contract's MinUnit, otherwise 0.
        /// </summary>
        public int MinUnit
        {
            get { return _MinUnit; }
            set { SetProperty(ref _MinUnit, value); }
        }

        public T0AlgorithmPosiOrderModel(T0PositionInfo item)
        {
            Product_No = item.Product_No;
            Product_Name = item.Product_Name;
            Asset_account_No = item.AssetAccoNo;
            Asset_account_Name = item.Asset_account_name;
            Exch_group_No = item.Exch_group_No;
            Exch_group_name = item.Exch_group_name;
            StockCodeNo = item.StockCodeNo;
            StockCode = item.StockCode;
            StockName = item.StockName;
            ExchNo = item.Exchange_no;
            // The order direction is opposite to the holding. Holding_qty 300 gives SELL and -200
            // gives BUY. Exactly 0 is not > 0, so it also gives BUY.
            Direction = item.Holding_qty > 0 ? (int)ENUM_TS_BUYSELL.ENUM_TS_SELL : (int)ENUM_TS_BUYSELL.ENUM_TS_BUY;
            CurrQty = item.Holding_qty;
            OrderPrice = item.Close_cost_price;
            // Example: Holding_qty -200 gives OrderQty 200 and MaxQty 200, while CurrQty keeps
            // -200.
            OrderQty = Math.Abs(item.Holding_qty);
            MaxQty = Math.Abs(item.Holding_qty);
            // Linear search of the shared contract list; the first entry with the same StockCodeNo
            // wins.
            var stockInfo = ContractCodeCenter.StockCodeInfos.FirstOrDefault(p => p.StockCodeNo == item.StockCodeNo);
            if (stockInfo != null)
            {
                UnitPrice = stockInfo.Step_price;
                MinQty = stockInfo.MinQty;
                MinUnit = stockInfo.MinUnit;
            }
        }
    }
}
