/*
 * Holds the settings and running totals of one product switch trading policy as plain public
 * fields. These cover command timing and executor, policy type and distribution mode, price and
 * volume, and the selected account group. They also cover the aggregate position, asset and
 * available-quantity totals, and the target code and baskets. ProductSwitchCenter keeps one shared
 * instance, fills the totals in GetAggregateData and hands that same object to view models through
 * GetParam, so a write through any reference is seen by every holder. Copy transfers most fields
 * from another instance, and ToString dumps every public field through reflection for logging.
 */
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.Data;

namespace TradeBase.ProductSwitchTrade.Center
{
    public class PolicyParam
    {
        public int CommandExecutor; //执行者
        public int Command_begin_date; //交易委托开始日期
        public int Command_end_date; //交易委托结束日期
        public int Command_begin_time; //交易委托开始时间
        public int Command_end_time; //交易委托结束时间
        public int Command_operator; //交易委托经办人
        /// <summary>
        /// Defaults to true, so a fresh instance, including one made by ClearParam, sums the
        /// command-side available quantities in GetAggregateData until this is set otherwise.
        /// </summary>
        public bool IsCommand = true; //是否委托
        public bool IsArithmeticTrade; //程序化标记
        public int PolicyType; //策略类型 0-用户自定义策略，1-买入赎回基金，2-买入转债策略
        public string PolicyName; //策略名称
        public int AllotType; //指定分配方式， 100-目标账户
        public int DistType; //下发比例方式 用于指定分配方式  1-等比例，2-持仓比例，3-金额比例，4-买入比例，5-卖出比例
        public string DistTypeName; //下发比例方式备注
        public int PriceType; //价格类型
        public bool FilterOTC; //过滤OTC
        public int AccountGroupType; //账户组类型
        public double Volume;    //数量
        public double Price; //价格
        public string AccountGroupName;//账户组名称
        public int TotalAccountCount; //总账户数
        public double TotalWeightRatio; //选中账户总权重
        public double TotalNAV; //选中账户总资产
        public double TotalPosiQty; //总持仓
        public double TotalSellPosiQty; //卖出总持仓
        public double TotalBeginPosiQty; //总起初持仓
        public double TotalSellBeginPosiQty; //卖出总起初持仓
        public double TotalBeginAmt;//总起初成本
        public double TotalAvailableQty;//买入总可下单量
        public double TotalSellAvailableQty;//卖出总可下单量
        public double TotalAvailableAmt; //总可用资金
        public int Dir; //方向
        public bool SellMore; //卖出
        public bool BuyLess;  //买入
        public WELVAVEX.Client.DataCenter.Data.CodeInfo Code;//指数代码
        public int AccountDimension;//账户维度
        public int SharesDimension;//股数维度
        public WELVAVEX.Client.DataCenter.Data.Basket.BasketData BasketData;//篮子
        public WELVAVEX.Client.DataCenter.Data.Basket.BasketData SellBasketData;//卖出篮子
        public WELVAVEX.Client.DataCenter.Data.Basket.BasketData BuyBasketData;//买入篮子
        public double EnableRatio;//打开率
        public string RemarkInfo;//备注信息
        public int IsOpen;//是否打开 0关闭 1打开

        /// <summary>
        /// Overwrites this instance's fields with those of baseinfo, field by field, and a null
        /// baseinfo throws NullReferenceException before anything changes. FilterOTC,
        /// AccountGroupType, AccountGroupName, EnableRatio, RemarkInfo and IsOpen are not assigned,
        /// so they keep this instance's values.
        /// </summary>
        public void Copy(PolicyParam baseinfo)
        {
            this.CommandExecutor = baseinfo.CommandExecutor; //执行者
            this.Command_begin_date = baseinfo.Command_begin_date; //交易委托开始日期
            this.Command_end_date = baseinfo.Command_end_date; //交易委托结束日期
            this.Command_begin_time = baseinfo.Command_begin_time; //交易委托开始时间
            this.Command_end_time = baseinfo.Command_end_time; //交易委托结束时间
            this.Command_operator = baseinfo.Command_operator; //交易委托经办人
            this.IsCommand = baseinfo.IsCommand; //是否委托
            this.IsArithmeticTrade = baseinfo.IsArithmeticTrade; //程序化标记
            this.PolicyType = baseinfo.PolicyType; //策略类型 0-用户自定义策略，1-买入赎回基金，2-买入转债策略
            this.PolicyName = baseinfo.PolicyName; //策略名称
            this.AllotType = baseinfo.AllotType; //指定分配方式， 100-目标账户
            this.DistType = baseinfo.DistType; //下发比例方式 用于指定分配方式  1-等比例，2-持仓比例，3-金额比例，4-买入比例，5-卖出比例
            this.DistTypeName = baseinfo.DistTypeName; //下发比例方式备注
            this.PriceType = baseinfo.PriceType; //价格类型
            this.Price = baseinfo.Price;  //价格
            this.Volume = baseinfo.Volume; //数量
            this.TotalAccountCount = baseinfo.TotalAccountCount; //总账户数
            this.TotalWeightRatio = baseinfo.TotalWeightRatio; //选中账户总权重
            this.TotalNAV = baseinfo.TotalNAV; //选中账户总资产
            this.TotalPosiQty = baseinfo.TotalPosiQty; //总持仓
            this.TotalSellPosiQty = baseinfo.TotalSellPosiQty;//卖出总持仓
            this.TotalBeginPosiQty = baseinfo.TotalBeginPosiQty; //总起初持仓
            this.TotalSellBeginPosiQty = baseinfo.TotalSellBeginPosiQty;//卖出总起初持仓
            this.TotalBeginAmt = baseinfo.TotalBeginAmt;//总起初成本
            this.TotalAvailableQty = baseinfo.TotalAvailableQty;//买入总可下单量
            this.TotalSellAvailableQty = baseinfo.TotalSellAvailableQty;//卖出总可下单量
            this.TotalAvailableAmt = baseinfo.TotalAvailableAmt; //总可用资金
            this.Dir = baseinfo.Dir; //方向
            this.SellMore = baseinfo.SellMore; //卖出
            this.BuyLess = baseinfo.BuyLess;  //买入
            // The code and the three basket values are assigned as they are, and no cloning is
            // done in this method.
            this.Code = baseinfo.Code;
            this.AccountDimension = baseinfo.AccountDimension;
            this.SharesDimension = baseinfo.SharesDimension;
            this.BasketData = baseinfo.BasketData;
            this.SellBasketData = baseinfo.SellBasketData;
            this.BuyBasketData = baseinfo.BuyBasketData;
        }

        /// <summary>
        /// Builds one string by walking GetType().GetFields(), which returns the public fields of
        /// the runtime type, and appends "Name:x Value:y" for each with no separator between
        /// entries. A null field value is formatted as an empty string. Because it uses the runtime
        /// type, public fields declared in a subclass are included too.
        /// </summary>
        public override string ToString()
        {
            string str = "";
            foreach (var param in GetType().GetFields())
            {
                str += string.Format("Name:{0} Value:{1}", param.Name, param.GetValue(this));
            }
            return str;
        }
    }
}
