/*
 * Keeps the process-wide state of a product switch trade: one PolicyParam, the selected accounts,
 * the chosen account group and the current product switch infos. View models reach the shared
 * instance through GetInstance, push user choices in through the Update methods and read them back
 * through GetParam and the getters. GetAggregateData then writes totals summed over a list of
 * ProductSwitchInfo rows into that same PolicyParam. ClearParam swaps in a fresh PolicyParam, so
 * any caller holding the old reference must call GetParam again to see later updates.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using System.Collections.Generic;
using System.Linq;
using TradeBase.BaseInfo;
using System.ComponentModel.Composition;

namespace TradeBase.ProductSwitchTrade.Center
{
    /// <summary>
    /// 产品切换中心
    /// </summary>
    public class ProductSwitchCenter
    {
        /// <summary>
        /// Lazily created by GetInstance; the constructor is public as well, and an instance made
        /// with new does not share state with this one.
        /// </summary>
        private static ProductSwitchCenter instance;
        private static readonly object locker = new object();

        /// <summary>
        /// 当前策略参数
        /// </summary>
        private PolicyParam policyParam;
        /// <summary>
        /// 当前选中的账户
        /// </summary>
        private List<AccountItem> selectAccounts;
        /// <summary>
        /// 账户组
        /// </summary>
        private LDAccountGroupInfoModel accountGroup;

        private List<ProductSwitchInfo> productSwitchInfos;

        public ProductSwitchCenter()
        {
            // Starts with an empty PolicyParam, so the Update methods and GetAggregateData work on
            // an object right away.
            policyParam = new PolicyParam();
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static ProductSwitchCenter GetInstance()
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test under the lock stops two threads that both saw null from creating two
            // instances.
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new ProductSwitchCenter();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// 更新策略参数
        /// </summary>
        /// <param name="policyType"></param>
        /// <param name="policyName"></param>
        public void UpdatePolicy(int policyType, string policyName)
        {
            policyParam.PolicyType = policyType;
            policyParam.PolicyName = policyName;
        }
        /// <summary>
        /// 备注信息
        /// </summary>
        /// <param name="info"></param>
        public void UpdateReMarkInfo(string info)
        {
            policyParam.RemarkInfo = info;
        }

        public void UpdateOpenInfo(int value)
        {
            policyParam.IsOpen = value;
        }

        public void UpdateEnableRatio(double enableRatio)
        {
            policyParam.EnableRatio = enableRatio;
        }

        public void UpdateAllotType(int allotType)
        {
            policyParam.AllotType = allotType;
        }

        /// <summary>
        /// 更新目标数量
        /// </summary>
        /// <param name="volume"></param>
        public void UpdateVolume(double volume)
        {
            policyParam.Volume = volume;
        }

        /// <summary>
        /// 更新方向
        /// </summary>
        /// <param name="dir"></param>
        public void UpdateDir(int dir)
        {
            policyParam.Dir = dir;
        }

        /// <summary>
        /// 价格类型
        /// </summary>
        /// <param name="priceType"></param>
        public void UpdatePriceType(int priceType)
        {
            policyParam.PriceType = priceType;
        }

        /// <summary>
        /// 买目标
        /// </summary>
        /// <param name="sellMore"></param>
        /// <param name="buyless"></param>
        public void UpdateTargetType(bool sellMore, bool buyless)
        {
            policyParam.SellMore = sellMore;
            policyParam.BuyLess = buyless;
        }

        /// <summary>
        /// 选中的账户
        /// </summary>
        /// <param name="accounts"></param>
        public void UpdateSelectedAccounts(IList<AccountItem> accounts)
        {
            // A null input stores an empty list rather than null. Otherwise the caller's items are
            // copied into a new list, so later edits to the caller's collection do not change the
            // stored selection.
            if (accounts == null)
            {
                selectAccounts = new List<AccountItem>();
                return;
            }
            selectAccounts = new List<AccountItem>(accounts);
        }

        /// <summary>
        /// 账户组类型
        /// </summary>
        public void UpdateAccountGroupType(int groupType)
        {
            policyParam.AccountGroupType = groupType;
        }

        /// <summary>
        /// 更新账户组
        /// </summary>
        /// <param name="group"></param>
        public void UpdateAccoutGroup(LDAccountGroupInfoModel group)
        {
            accountGroup = group;
            // A null group clears the stored group but leaves AccountGroupName in the parameters
            // at its previous value.
            if (group != null)
            {
                policyParam.AccountGroupName = group.AccountGroupName;
            }
        }

        /// <summary>
        /// 价格
        /// </summary>
        /// <param name="price"></param>
        public void UpdatePrice(double price)
        {
            policyParam.Price = price;
        }
        /// <summary>
        /// 账户维度
        /// </summary>
        public void UpdateAccountDimension(int dimension)
        {
            policyParam.AccountDimension = dimension;
        }
        /// <summary>
        /// 股数维度
        /// </summary>
        public void UpdateSharesDimension(int dimension)
        {
            policyParam.SharesDimension = dimension;
        }
        /// <summary>
        /// 篮子
        /// </summary>
        public void UpdateBasket(BasketData data, int dir)
        {
            // Routes the basket by direction: Direction.BUY fills BuyBasketData, Direction.SELL
            // fills SellBasketData, and any other value fills the general BasketData. A null data
            // clears that slot.
            if (dir == Direction.BUY)
            {
                policyParam.BuyBasketData = data;
            }
            else if (dir == Direction.SELL)
            {
                policyParam.SellBasketData = data;
            }
            else
            {
                policyParam.BasketData = data;
            }

        }

        public void UpdateCode(CodeInfo code)
        {
            policyParam.Code = code;
        }

        public void UpdateProductSwitchInfos(List<ProductSwitchInfo> infos)
        {
            productSwitchInfos = infos;
        }

        /// <summary>
        /// 清理参数
        /// </summary>
        public void ClearParam()
        {
            // Replaces the parameter object instead of resetting it, so every field returns to its
            // default (IsCommand true), while references handed out earlier by GetParam keep their
            // old values.
            policyParam = new PolicyParam();
        }

        DataState _state;

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <returns></returns>
        public PolicyParam GetParam()
        {
            _state = DataState.Changed;
            // Returns the live shared object, not a copy, so changes made by the caller are seen
            // by every other reader.
            return policyParam;
        }

        /// <summary>
        /// 获取合计数据
        /// </summary>
        /// <param name="calcAccounts"></param>
        public void GetAggregateData(List<ProductSwitchInfo> calcAccounts)
        {
            if (policyParam == null)
            {
                return;
            }
            // Every total falls back to 0 when calcAccounts is null, and an empty list also yields
            // 0 through Count and Sum.
            policyParam.TotalAccountCount = calcAccounts == null ? 0 : calcAccounts.Count;
            policyParam.TotalWeightRatio = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.WeightRatio);
            policyParam.TotalAvailableAmt = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.ReferAvailable);
            policyParam.TotalBeginAmt = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.BeginAmt);
            //这里多产品账户，需要使用产品统计
            if (policyParam.AccountDimension == 2)
            {
                // With AccountDimension 2 the net asset total sums each row's ProdNav; any other
                // value sums Nav.
                policyParam.TotalNAV = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.ProdNav);
            }
            else
            {
                policyParam.TotalNAV = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.Nav);
            }

            // SharesDimension 3 keeps the buy and sell sides apart: sell totals come from the
            // Sell* columns and buy totals from the Buy* columns. IsCommand then picks
            // command-side (Comm*) or order-side (Order*) available quantities.
            if (policyParam.SharesDimension == 3)
            {
                policyParam.TotalSellBeginPosiQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.SellBeginQty);
                policyParam.TotalSellPosiQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.SellCurrQty);
                policyParam.TotalBeginPosiQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.BuyBeginQty);
                policyParam.TotalPosiQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.BuyCurrQty);
                if (policyParam.IsCommand)
                {
                    policyParam.TotalAvailableQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.CommBuyAvailableQty);
                    policyParam.TotalSellAvailableQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.CommSellAvailableQty);
                }
                else
                {
                    policyParam.TotalAvailableQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.OrderBuyAvailableQty);
                    policyParam.TotalSellAvailableQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.OrderSellAvailableQty);
                }
            }
            else
            {
                // Any other SharesDimension uses single-sided columns and mirrors the results into
                // the sell totals. Example: two rows with CurrQty 100 and 300 and CommAvailableQty
                // 50 and 70, with IsCommand true, give TotalPosiQty = TotalSellPosiQty = 400 and
                // TotalAvailableQty = TotalSellAvailableQty = 120.
                policyParam.TotalBeginAmt = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.BeginAmt);
                policyParam.TotalBeginPosiQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.BeginQty);
                policyParam.TotalPosiQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.CurrQty);
                policyParam.TotalSellPosiQty = policyParam.TotalPosiQty;
                policyParam.TotalSellBeginPosiQty = policyParam.TotalBeginPosiQty;
                if (policyParam.IsCommand)
                {
                    policyParam.TotalAvailableQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.CommAvailableQty);
                }
                else
                {
                    policyParam.TotalAvailableQty = calcAccounts == null ? 0 : calcAccounts.Sum(p => p.OrderAvailableQty);
                }
                policyParam.TotalSellAvailableQty = policyParam.TotalAvailableQty;

            }
        }


        public List<AccountItem> GetAccounitems()
        {
            // A null selection yields a new empty list on each call, and that list is not stored,
            // so adding to it does not change the selection. Otherwise the stored list itself is
            // returned.
            if (selectAccounts == null)
                return new List<AccountItem>();
            return selectAccounts;
        }

        public LDAccountGroupInfoModel GetAccountGroup()
        {
            return accountGroup;
        }

        public List<ProductSwitchInfo> GetProductSwitchInfos()
        {
            // May be null until UpdateProductSwitchInfos has been called; the list is stored and
            // returned by reference.
            return productSwitchInfos;
        }

    }
}
