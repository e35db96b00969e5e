/*
 * Holds one stock position for data binding: quantities, prices, market values and several
 * holding-to-NAV ratios, each set through SetProperty so listeners hear of changes. Constructors
 * fill it from the code table and its latest quote and, when given, a StockPosiData record and its
 * account; UpdateStockPosiData, UpdateStockMarketData, SetLastPrice and UpdateLastPrice refresh it
 * later. Setting RMBHoldingAmt or ProductNAV recomputes Hold_PD_nav_ratio. Set_Hold_nav_ratio
 * copies HoldNavRatio to its own exchange's ratio, reads the same code's position on the other
 * exchange and sums both, so HoldNavRatio, Exchange_no and the account numbers should be set
 * before it runs.
 */
using System;
using LDsdkDefineEx;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter;
using Microsoft.Practices.Prism.Mvvm;
using DC = WELVAVEX.Client.DataCenter.DC;
namespace TradeBase.BaseInfo
{
    public class StockPosiInfo : BindableBase
    {

        #region 成员变量

        private int _StockCodeNo;

        private string _StockCode;

        private string _StockName;

        ///投资类型
        private int _InvestType;

        /// <summary>
        /// Backs Total_Hold_nav_ratio; despite the field name, Set_Hold_nav_ratio stores the sum of
        /// both exchange ratios here.
        /// </summary>
        private double _Total_SZHold_nav_ratio;

        ///期初数量
        private double _BeginQty;

        ///当前持仓数量
        private double _CurrentQty;

        ///可委托数量（蓝银）
        private double _OrderAvailableQty;

        ///可申报数量（蓝银）
        private double _CommandAvailableQty;

        ///可委托数量（期初）
        private double _OrderBeginAvailableQty;

        ///可申报数量（期初）
        private double _CommandBeginAvailableQty;

        ///持仓数量 
        private double _HoldingAmt;

        ///持仓市值占净值的比例
        private double _HoldNavRatio;
        ///HoldingAmt占净值比
        private double _Hold_PD_nav_ratio;

        ///上次价
        private double _LastPrice;

        ///持仓均价
        private double _CostPrice;
        ///原币
        private double _CostPriceOriginal;

        /// 上海股票资产
        private double _SHStockAsset;

        /// 持仓市值
        private double _RMBHoldingAmt;

        /// 单位  
        private string _Unit;

        /// pd期初占净值比
        private double _PdBeginNavRatio;

        /// <summary>
        /// Backs ProductNAV, the divisor for Hold_PD_nav_ratio.
        /// </summary>
        private double _ProductNAV;

        /// <summary>
        /// Account numbers and exchange number form the key for the rate lookups in CalcHolding_amt
        /// and CostPrice and for the position lookup in Set_Hold_nav_ratio.
        /// </summary>
        private int _Exch_group_No;
        private int _AssetAccoNo;
        private int _Product_No;
        private int _Exchange_no;
        /// <summary>
        /// Ratios for the same stock code on exchange 3 and exchange 4: Set_Hold_nav_ratio copies
        /// one from HoldNavRatio and reads the other from the matching position.
        /// </summary>
        private double _SHHold_nav_ratio;
        private double _SZHold_nav_ratio;
        private double holding_amt_RMB;
        #endregion


        /// <summary>
        /// Optional hook; when it is assigned, UpdateStockPosiData passes it the record's code
        /// number and leaves HoldNavRatio to it instead of computing the ratio itself.
        /// </summary>
        public System.Action<int> CalcHoldNavRatio;
        #region 属性
        public double LastPrice
        {
            get { return _LastPrice; }
            set { SetProperty<double>(ref _LastPrice, value, "LastPrice"); }
        }
        public double Total_Hold_nav_ratio
        {
            get { return _Total_SZHold_nav_ratio; }
            set { SetProperty<double>(ref _Total_SZHold_nav_ratio, value, "Total_Hold_nav_ratio"); }
        }
        public int StockCodeNo
        {
            get { return _StockCodeNo; }
            set { SetProperty<int>(ref _StockCodeNo, value, "StockCodeNo"); }
        }

        public string StockCode
        {
            get { return _StockCode; }
            set { SetProperty<string>(ref _StockCode, value, "StockCode"); }
        }

        public string StockName
        {
            get { return _StockName; }
            set { SetProperty<string>(ref _StockName, value, "StockName"); }
        }
        public int InvsetType
        {
            get { return _InvestType; }
            set { SetProperty<int>(ref _InvestType, value, "InvsetType"); }
        }

        public double BeginQty
        {
            get { return _BeginQty; }
            set { SetProperty<double>(ref _BeginQty, value, "BeginQty"); }
        }

        public double CurrentQty
        {
            get { return _CurrentQty; }
            set { SetProperty<double>(ref _CurrentQty, value, "CurrentQty"); }
        }

        public double OrderAvailableQty
        {
            get { return _OrderAvailableQty; }
            set { SetProperty<double>(ref _OrderAvailableQty, value, "OrderAvailableQty"); }
        }

        public double CommandAvailableQty
        {
            get { return _CommandAvailableQty; }
            set { SetProperty<double>(ref _CommandAvailableQty, value, "CommandAvailableQty"); }
        }

        public double OrderBeginAvailableQty
        {
            get { return _OrderBeginAvailableQty; }
            set { SetProperty<double>(ref _OrderBeginAvailableQty, value, "OrderBeginAvailableQty"); }
        }

        public double CommandBeginAvailableQty
        {
            get { return _CommandBeginAvailableQty; }
            set { SetProperty<double>(ref _CommandBeginAvailableQty, value, "CommandBeginAvailableQty"); }
        }

        public double HoldingAmt
        {
            get { return _HoldingAmt; }
            set { SetProperty<double>(ref _HoldingAmt, value, "HoldingAmt"); }
        }
        public double RMBHoldingAmt
        {
            get { return _RMBHoldingAmt; }
            // Each assignment also recomputes Hold_PD_nav_ratio, so RMBHoldingAmt = 50000 with
            // ProductNAV = 1000000 gives 0.05.
            set { SetProperty<double>(ref _RMBHoldingAmt, value, "RMBHoldingAmt"); Calculate_HoldingNavRatio(); }
        }
        public double ProductNAV
        {
            get { return _ProductNAV; }
            // Also recomputes Hold_PD_nav_ratio; the constructors and UpdateStockPosiData assign
            // ProductNAV after RMBHoldingAmt, so the ratio uses the final holding amount.
            set { SetProperty<double>(ref _ProductNAV, value, "ProductNAV"); Calculate_HoldingNavRatio(); }
        }

        /// <summary>
        /// 计算持仓占净值比
        /// </summary>
        private void Calculate_HoldingNavRatio()
        {
            // With a zero NAV the division is skipped and Hold_PD_nav_ratio keeps whatever value
            // it had before.
            if (ProductNAV != 0)
            {
                Hold_PD_nav_ratio = RMBHoldingAmt / ProductNAV;
            }
        }
        public int Exch_group_No
        {
            get { return _Exch_group_No; }
            set { if (_Exch_group_No != value) { SetProperty<int>(ref _Exch_group_No, value, "Exch_group_No"); } }
        }
        public int AssetAccoNo
        {
            get { return _AssetAccoNo; }
            set { if (_AssetAccoNo != value) { SetProperty<int>(ref _AssetAccoNo, value, "AssetAccoNo"); } }
        }
        public int Product_No
        {
            get { return _Product_No; }
            set { if (_Product_No != value) { SetProperty<int>(ref _Product_No, value, "Product_No"); } }
        }
        public int Exchange_no
        {
            get { return _Exchange_no; }
            set { if (_Exchange_no != value) { SetProperty<int>(ref _Exchange_no, value, "Exchange_no"); } }
        }

        public double SHHold_nav_ratio
        {
            get { return _SHHold_nav_ratio; }
            set { SetProperty<double>(ref _SHHold_nav_ratio, value, "SHHold_nav_ratio"); }

        }
        public double SZHold_nav_ratio
        {
            get { return _SZHold_nav_ratio; }
            set { if (_SZHold_nav_ratio != value) SetProperty<double>(ref _SZHold_nav_ratio, value, "SZHold_nav_ratio"); }

        }

        public double Holding_amt_RMB
        {
            get { return holding_amt_RMB; }
            set { SetProperty<double>(ref holding_amt_RMB, value, "Holding_amt_RMB"); }

        }

        public double CalcHolding_amt
        {
            get
            {
                // Computed on every read: it fetches the rate for this account key, exchange and
                // CurrencyType and multiplies HoldingAmt by it, e.g. 1000 at rate 0.9 gives 900.
                double k = DC.HKRateDC.Ins.GetRate(new AccountKey(Product_No, AssetAccoNo, Exch_group_No), Exchange_no, 0, CurrencyType);
                return HoldingAmt * k;
            }
        }
        double _Rate = 1;
        /// <summary>
        /// Defaults to "CNY"; the constructors overwrite it with the code's currency when the code
        /// is found, and CalcHolding_amt and CostPrice pass it to the rate lookup.
        /// </summary>
        public string CurrencyType = "CNY";
        double _RMB_Rate = 1;
        public double RMB_Rate
        {
            get
            {
                return _RMB_Rate;
            }
            set
            {
                // Only a real change reruns the ratio calculation: Set_RMB_Rate calls
                // Set_Hold_nav_ratio with the stored TotalNAV and this rate, which assigns
                // RMB_Rate again, but the now-equal value stops the re-entry at this check.
                if (_RMB_Rate != value)
                {
                    SetProperty<double>(ref _RMB_Rate, value, "RMB_Rate");
                    Set_RMB_Rate(_RMB_Rate);
                }
            }
        }

        /// <summary>
        /// Ratio of RMBHoldingAmt to a NAV chosen by the caller through GetNavRatio;
        /// Set_Hold_nav_ratio copies it into the ratio of its own exchange.
        /// </summary>
        public double HoldNavRatio
        {
            get { return _HoldNavRatio; }
            set { SetProperty<double>(ref _HoldNavRatio, value, "HoldNavRatio"); }
        }
        /// <summary>
        /// pd资产
        /// </summary>
        public double Hold_PD_nav_ratio
        {
            get { return _Hold_PD_nav_ratio; }
            set { SetProperty<double>(ref _Hold_PD_nav_ratio, value, "Hold_PD_nav_ratio"); }
        }

        /// <summary>
        /// Filled through GetNavRatio with the product's FirstAsset as the divisor.
        /// </summary>
        public double PdBeginNavRatio
        {
            set
            {
                SetProperty<double>(ref _PdBeginNavRatio, value, "PdBeginNavRatio");
            }
            get
            {
                return _PdBeginNavRatio;
            }
        }

        public double CostPrice
        {
            get { return _CostPrice; }
            set
            {
                SetProperty<double>(ref _CostPrice, value, "CostPrice");
                // CostPriceOriginal divides by the same rate that CalcHolding_amt multiplies by,
                // e.g. CostPrice 12 at rate 0.8 gives 15; the lookup uses the account numbers,
                // exchange and CurrencyType stored at the moment of assignment.
                double k = DC.HKRateDC.Ins.GetRate(new AccountKey(Product_No, AssetAccoNo, Exch_group_No), Exchange_no, 0, CurrencyType);
                CostPriceOriginal = CostPrice / k;
            }
        }
        public double CostPriceOriginal
        {
            get { return _CostPriceOriginal; }
            set
            {
                SetProperty<double>(ref _CostPriceOriginal, value, "CostPriceOriginal");
            }
        }

        public string Unit
        {
            get { return _Unit; }
            set { SetProperty<string>(ref _Unit, value, "Unit"); }
        }

        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public StockPosiInfo()
        {
            // Only this constructor sets StockName to empty; the others leave it null when no code
            // is found.
            StockName = string.Empty;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="codeNo"></param>
        public StockPosiInfo(int codeNo)
        {
            // When the code number is unknown only StockCodeNo is kept and every other field stays
            // at its default.
            var code = CodeDC.Ins.FastFindFirst(codeNo);
            if (code != null)
            {
                StockCode = code.CodeInfo.Code;
                StockCodeNo = code.CodeInfo.CodeNo;
                StockName = code.CodeInfo.Name;
                Unit = code.CodeInfo.StockUnit;
                HoldNavRatio = 0;
                Hold_PD_nav_ratio = 0;
                if (code.Maket != null && code.Maket.HaveMarket && code.Maket.Quot != null)
                {
                    var quot = code.Maket.Quot.stockData;
                    if (quot != null)
                    {
                        // The quote price is an integer scaled by PriceUnit, so NewPrice 12340
                        // with PriceUnit 1000 gives LastPrice 12.34; without a market or quote
                        // LastPrice stays 0.
                        LastPrice = (double)quot.NewPrice / (double)quot.PriceUnit;
                    }
                }
                CurrencyType = code.CodeInfo.CurrencyType;
            }
            else
            {
                StockCodeNo = codeNo;
            }
        }

        /// <summary>
        /// Builds a position without holding data: account numbers come from accountItem, and nav
        /// only feeds the exchange-ratio calculation.
        /// </summary>
        public StockPosiInfo(int codeNo, double nav, AccountInfo accountItem)
        {
            var code = CodeDC.Ins.FastFindFirst(codeNo);
            if (code != null)
            {
                StockCode = code.CodeInfo.Code;
                StockCodeNo = code.CodeInfo.CodeNo;
                StockName = code.CodeInfo.Name;
                Unit = code.CodeInfo.StockUnit;
                HoldNavRatio = 0;
                Exchange_no = code.CodeInfo.ExchangeNo;
                Product_No = accountItem.ProductNo;
                Exch_group_No = accountItem.ExchGroupNo;
                AssetAccoNo = accountItem.AssetAccoNo;
                // HoldNavRatio was zeroed above, so this sets this exchange's ratio to 0 and fills
                // only the other exchange's ratio; Exchange_no and the account numbers are
                // assigned just before because that lookup needs them.
                Set_Hold_nav_ratio(nav);
                ProductNAV = accountItem.ProductNAV;




                if (code.Maket != null && code.Maket.HaveMarket && code.Maket.Quot != null)
                {
                    var quot = code.Maket.Quot.stockData;
                    if (quot != null)
                    {
                        LastPrice = (double)quot.NewPrice / (double)quot.PriceUnit;
                    }
                }
                CurrencyType = code.CodeInfo.CurrencyType;
            }
            else
            {
                StockCodeNo = codeNo;
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="stockPosiData">股票持仓数据</param>
        public StockPosiInfo(StockPosiData stockPosiData)
        {
            // A null record yields an object with every property at its default.
            if (stockPosiData == null)
            {
                return;
            }
            // Code details and quote come from the record's code; when it is missing, the
            // quantities and values below are still copied.
            var stockCode = stockPosiData.GetCode();
            if (stockCode != null)
            {
                StockCode = stockCode.CodeInfo.Code;
                StockCodeNo = stockCode.CodeInfo.CodeNo;
                StockName = stockCode.CodeInfo.Name;
                Unit = stockCode.CodeInfo.StockUnit;
                if (stockCode.Maket != null && stockCode.Maket.HaveMarket && stockCode.Maket.Quot != null)
                {
                    var quot = stockCode.Maket.Quot.stockData;
                    if (quot != null)
                    {
                        LastPrice = (double)quot.NewPrice / (double)quot.PriceUnit;
                    }
                }
                CurrencyType = stockCode.CodeInfo.CurrencyType;
            }
            InvsetType = stockPosiData.InvestType;
            BeginQty = stockPosiData.BeginQty;
            CurrentQty = stockPosiData.HoldQty;
            OrderAvailableQty = stockPosiData.OrderAvailableQty;
            CommandAvailableQty = stockPosiData.CommAvailableQty;
            CommandBeginAvailableQty = stockPosiData.CommBeginAvailableQty;
            OrderBeginAvailableQty = stockPosiData.OrderBeginAvailableQty;
            Exchange_no = stockPosiData.Code.CodeInfo.ExchangeNo;
            if (stockPosiData.HoldQty > 0)
            {
                // Cost price is total cost over held quantity, e.g. (1000 + 200) / 100 = 12; with
                // no holding it is not assigned and keeps its previous value.
                CostPrice = (stockPosiData.CostAmt + stockPosiData.TodayCostAmt) / stockPosiData.HoldQty;
            }
            // RMBHoldingAmt is assigned before the ratio calls because GetNavRatio divides the
            // stored _RMBHoldingAmt.
            RMBHoldingAmt = stockPosiData.RMBMarketValue;
            HoldingAmt = stockPosiData.MarketValue;
            // Without an account, the account numbers and all NAV ratios stay at 0.
            if (stockPosiData.Account != null)
            {
                Product_No = stockPosiData.Account.Product.No;
                Exch_group_No = stockPosiData.Account.ExchGroup.No;
                AssetAccoNo = stockPosiData.Account.AssetAccount.No;
                // HoldNavRatio uses the exchange group's NavAsset and PdBeginNavRatio the
                // product's FirstAsset; HoldNavRatio must be set before Set_Hold_nav_ratio, which
                // copies it.
                HoldNavRatio = GetNavRatio(stockPosiData.Account.ExchGroup.NavAsset);
                PdBeginNavRatio = GetNavRatio(stockPosiData.Account.Product.FirstAsset);
                Set_Hold_nav_ratio(stockPosiData.Account.ExchGroup.NavAsset);
                ProductNAV = stockPosiData.Account.Product.Nav.nav_asset;

            }



        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="stockPosiData">股票持仓数据</param>
        public StockPosiInfo(StockPosiData stockPosiData, double nav)
        {
            if (stockPosiData == null)
            {
                return;
            }
            var stockCode = stockPosiData.GetCode();
            if (stockCode != null)
            {
                StockCode = stockCode.CodeInfo.Code;
                StockCodeNo = stockCode.CodeInfo.CodeNo;
                StockName = stockCode.CodeInfo.Name;
                Unit = stockCode.CodeInfo.StockUnit;
                if (stockCode.Maket != null && stockCode.Maket.HaveMarket && stockCode.Maket.Quot != null)
                {
                    var quot = stockCode.Maket.Quot.stockData;
                    if (quot != null)
                    {
                        LastPrice = (double)quot.NewPrice / (double)quot.PriceUnit;
                    }
                }
                CurrencyType = stockCode.CodeInfo.CurrencyType;
            }
            InvsetType = stockPosiData.InvestType;
            BeginQty = stockPosiData.BeginQty;
            CurrentQty = stockPosiData.HoldQty;
            OrderAvailableQty = stockPosiData.OrderAvailableQty;
            CommandAvailableQty = stockPosiData.CommAvailableQty;
            CommandBeginAvailableQty = stockPosiData.CommBeginAvailableQty;
            OrderBeginAvailableQty = stockPosiData.OrderBeginAvailableQty;
            Exchange_no = stockPosiData.Code.CodeInfo.ExchangeNo;
            if (stockPosiData.HoldQty > 0)
            {
                CostPrice = (stockPosiData.CostAmt + stockPosiData.TodayCostAmt) / stockPosiData.HoldQty;
            }
            RMBHoldingAmt = stockPosiData.RMBMarketValue;
            HoldingAmt = stockPosiData.MarketValue;
            if (stockPosiData.Account != null)
            {
                Product_No = stockPosiData.Account.Product.No;
                Exch_group_No = stockPosiData.Account.ExchGroup.No;
                AssetAccoNo = stockPosiData.Account.AssetAccount.No;
                // Same steps as the single-argument constructor, except that the caller's nav
                // replaces the exchange group's NavAsset both for HoldNavRatio and as TotalNAV.
                HoldNavRatio = GetNavRatio(nav);
                PdBeginNavRatio = GetNavRatio(stockPosiData.Account.Product.FirstAsset);
                Set_Hold_nav_ratio(nav);
                ProductNAV = stockPosiData.Account.Product.Nav.nav_asset;

            }



        }


        /// <summary>
        /// 更新行情数据
        /// </summary>
        /// <param name="marketData"></param>
        public void UpdateStockMarketData(StockMarketData marketData)
        {
            // Without a market nothing changes; otherwise the current price is used, or the
            // previous close when the current price is 0, and HoldingAmt becomes LastPrice ×
            // CurrentQty while RMBHoldingAmt and the ratios are left as they are.
            if (marketData.HaveMarket)
            {
                if (marketData.Quot.stockData.NewPrice != 0)
                {
                    LastPrice = (double)marketData.Quot.stockData.NewPrice / marketData.Quot.stockData.PriceUnit;
                }
                else
                {
                    LastPrice = (double)marketData.Quot.stockData.PrevClose / marketData.Quot.stockData.PriceUnit;
                }
                HoldingAmt = LastPrice * CurrentQty;
            }
        }

        /// <summary>
        /// 更新持仓数据
        /// </summary>
        /// <param name="stockPosiData">股票持仓类</param>
        public void UpdateStockPosiData(StockPosiData stockPosiData)
        {
            // Refreshes quantities, cost, values, ratios and account numbers; code name, quote,
            // LastPrice and CurrencyType are not touched.
            BeginQty = stockPosiData.BeginQty;
            CurrentQty = stockPosiData.HoldQty;
            OrderAvailableQty = stockPosiData.OrderAvailableQty;
            CommandAvailableQty = stockPosiData.CommAvailableQty;
            CommandBeginAvailableQty = stockPosiData.CommBeginAvailableQty;
            OrderBeginAvailableQty = stockPosiData.OrderBeginAvailableQty;
            if (stockPosiData.HoldQty > 0)
            {
                CostPrice = (stockPosiData.CostAmt + stockPosiData.TodayCostAmt) / stockPosiData.HoldQty;
            }

            RMBHoldingAmt = stockPosiData.RMBMarketValue;
            HoldingAmt = stockPosiData.MarketValue;
            // With no hook attached, HoldNavRatio is computed from the exchange group's NavAsset.
            if (CalcHoldNavRatio == null)
            {
                HoldNavRatio = GetNavRatio(stockPosiData.Account.ExchGroup.NavAsset);
            }
            else
            {
                CalcHoldNavRatio(stockPosiData.codeNo);
            }
            // Runs before Exchange_no and the account numbers are refreshed below, so its
            // cross-exchange lookup uses the values already stored.
            Set_Hold_nav_ratio(stockPosiData.Account.ExchGroup.NavAsset);




            PdBeginNavRatio = GetNavRatio(stockPosiData.Account.Product.FirstAsset);
            Exchange_no = stockPosiData.Code.CodeInfo.ExchangeNo;

            Product_No = stockPosiData.Account.Product.No;
            Exch_group_No = stockPosiData.Account.ExchGroup.No;
            AssetAccoNo = stockPosiData.Account.AssetAccount.No;
            // ProductNAV is assigned last, so Hold_PD_nav_ratio is recomputed with both the new
            // RMBHoldingAmt and the new NAV.
            ProductNAV = stockPosiData.Account.Product.Nav.nav_asset;
        }


        /// <summary>
        /// 设置持仓市值
        /// </summary>
        /// <param name="lastPrice">上一次价格</param>
        public void SetLastPrice(double lastPrice)
        {
            LastPrice = lastPrice;
            // HoldingAmt becomes price times current quantity, e.g. 12.34 × 1000 = 12340.
            HoldingAmt = _LastPrice * CurrentQty;
        }

        /// <summary>
        /// 更新最新价格: the code's latest quote as the last price (and the holding's value), as
        /// the constructors take it; without a quote nothing changes.
        /// </summary>
        public void UpdateLastPrice()
        {
            var code = CodeDC.Ins.FastFindFirst(StockCodeNo);
            if (code != null && code.Maket != null && code.Maket.HaveMarket && code.Maket.Quot != null)
            {
                var quot = code.Maket.Quot.stockData;
                // A zero PriceUnit is treated like a missing quote and leaves the price unchanged.
                if (quot != null && quot.PriceUnit != 0)
                {
                    SetLastPrice((double)quot.NewPrice / (double)quot.PriceUnit);
                }
            }
        }

        public void Set_RMB_Rate(double _Rate)
        {
            // Reruns the exchange-ratio calculation against the last NAV given to
            // Set_Hold_nav_ratio.
            Set_Hold_nav_ratio(TotalNAV, _Rate);

        }


        /// <summary>
        /// Last NAV passed to Set_Hold_nav_ratio; while it is 0, the other exchange's ratio is set
        /// to 0.
        /// </summary>
        double TotalNAV;

        public double Set_Hold_nav_ratio(double NAV, double rate = 0)
        {
            TotalNAV = NAV;


            // With the default rate of 0, or any rate up to 1e-6, RMB_Rate is left unchanged.
            if (rate > 1e-6)
            {
                RMB_Rate = rate;
            }

            // For exchange 3 the own ratio is HoldNavRatio; the other side is the same StockCode
            // on exchange 4, found in the position store under the same product, asset account and
            // exchange group, and its RMBMarketValue over TotalNAV gives that ratio, e.g. 30000 /
            // 1000000 = 0.03, with 0 when there is no such position or TotalNAV is 0.
            if (Exchange_no == 3)
            {
                SHHold_nav_ratio = HoldNavRatio;
                var code = CodeDC.Ins.FastFindFirst(4, StockCode);
                // If the code is not listed on the other exchange, that exchange's ratio keeps its
                // previous value.
                if (code != null)
                {
                    StockPosiData stockposiData = PosiDC.Ins.StockPosi.FastFindFirst(Product_No, AssetAccoNo, Exch_group_No, code.CodeInfo.CodeNo);

                    SZHold_nav_ratio = stockposiData != null ? stockposiData.RMBMarketValue / TotalNAV : 0;
                    if (TotalNAV == 0)
                    {
                        SZHold_nav_ratio = 0;
                    }
                }
            }
            else if (Exchange_no == 4)
            {
                // Mirrors the branch above with exchanges 4 and 3 swapped.
                SZHold_nav_ratio = HoldNavRatio;
                var code = CodeDC.Ins.FastFindFirst(3, StockCode);
                if (code != null)
                {
                    StockPosiData stockposiData = PosiDC.Ins.StockPosi.FastFindFirst(Product_No, AssetAccoNo, Exch_group_No, code.CodeInfo.CodeNo);

                    SHHold_nav_ratio = stockposiData != null ? stockposiData.RMBMarketValue / TotalNAV : 0;
                    if (TotalNAV == 0)
                    {
                        SHHold_nav_ratio = 0;
                    }
                }
            }

            // For an exchange other than 3 or 4 neither ratio was updated, so the sum reflects
            // their earlier values; the method then returns HoldNavRatio unchanged.
            Total_Hold_nav_ratio = SZHold_nav_ratio + SHHold_nav_ratio;
            return HoldNavRatio;

        }

        public double GetNavRatio(double nav)
        {
            // Any nav below 0.000001, zero and negatives included, gives 0; otherwise the stored
            // RMB holding amount is divided by nav, e.g. 50000 / 2000000 = 0.025.
            if (nav < 0.000001)
            {
                return 0;
            }
            return _RMBHoldingAmt / nav;
        }
    }
}
