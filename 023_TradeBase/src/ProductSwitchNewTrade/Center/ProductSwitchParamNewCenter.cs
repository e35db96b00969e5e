/*
 * Holds one process-wide ProductSwitchNewParam that callers fill in piece by piece. GetInstance
 * builds the single center lazily under a lock, and GetParam hands out that same parameter object,
 * so a later Update call is seen by anyone who already holds it. Most Update methods copy one
 * value straight onto the object. UpdateDiff derives per-account net amounts from the sell and buy
 * lists. UpdateSelectStockCodes and UpdateChangeStockCodes turn combo-box selections into CodeInfo
 * entries looked up in CodeDC. No call order is enforced, and any field not yet set keeps what the
 * constructor's new ProductSwitchNewParam gives it.
 */
#region ¶ÔÏóÒýÓÃ
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using TradeBase.ProductSwitchNewTrade.Model;

#endregion

namespace TradeBase.ProductSwitchNewTrade.Center
{
    /// <summary>
    ///   数据中心 
    /// </summary>
    public class ProductSwitchParamNewCenter
    {
        #region 属性

        /// <summary>
        /// 唯一值
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// 单例
        /// </summary>
        private static ProductSwitchParamNewCenter instance = null;

        /// <summary>
        /// 期货期权转换箱参数
        /// </summary>
        private ProductSwitchNewParam calcParam;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ProductSwitchParamNewCenter()
        {
            //初始化参数
            calcParam = new ProductSwitchNewParam();
        }

        #endregion

        #region 单例设计模式

        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns></returns>
        public static ProductSwitchParamNewCenter GetInstance()
        {
            // The outer check skips the lock once the instance exists, so later calls cost only a
            // field read.
            if (instance == null)
            {
                lock (locker)
                {
                    // Checked again inside the lock because two threads may both pass the outer
                    // check; only the first one to enter creates the center.
                    if (instance == null)
                    {
                        instance = new ProductSwitchParamNewCenter();
                    }
                }
            }
            return instance;
        }

        #endregion

        #region GetParam 获取参数
        /// <summary>
        /// 获取参数
        /// </summary>
        /// <returns></returns>
        public ProductSwitchNewParam GetParam()
        {
            // Returns the live object, not a copy: values set by any Update method after this call
            // show through the returned reference, and changes made on it are seen by every other
            // holder.
            return this.calcParam;
        }
        #endregion

        #region UpdateAccountDimension 更新账户维度

        /// <summary>
        /// 更新账户维度
        /// </summary>
        /// <param name="accountDimension"></param>
        public void UpdateAccountDimension(OrderQtyTypeInfo accountDimension)
        {
            this.calcParam.AccountDimension = accountDimension;
        }
        #endregion

        #region UpdateProduct 更新品种
        /// <summary>
        /// 更新品种
        /// </summary>
        /// <param name="accountInfo"></param>
        public void UpdateProduct(AccountInfoViewModel accountInfo)
        {
            this.calcParam.ProductInfo = accountInfo;
        }
        #endregion

        #region UpdateDiff 更新差额
        /// <summary>
        ///  更新差额
        /// </summary>
        public void UpdateDiff(ObservableCollection<ProductSwitchNewListModel> SellList, ObservableCollection<ProductSwitchNewListModel> BuyList)
        {
            // Net amount per account for entries whose Exchange_No is neither 3 nor 4. The key is
            // AccountInfoViewModel, so lookups use that type's equality.
            Dictionary<WELVAVEX.Client.DataCenter.AccountInfoViewModel, double> dicDiff = new Dictionary<WELVAVEX.Client.DataCenter.AccountInfoViewModel, double>();
            // Same net amounts, but only for entries whose Exchange_No is 3 or 4.
            Dictionary<WELVAVEX.Client.DataCenter.AccountInfoViewModel, double> dicHKDiff = new Dictionary<WELVAVEX.Client.DataCenter.AccountInfoViewModel, double>();
            // The sell side goes first. Each sell account records its sell total minus the buy
            // total of the buy entry with the same Product_No. Example: sell sub-items of 100 and
            // 50 outside exchanges 3 and 4, with matching buy sub-items of 120, give an entry of
            // 30. A sell account with no sub-items and no match records 0.
            foreach (ProductSwitchNewListModel sellItem in SellList)
            {
                double sellTF = 0;
                double sellTF_Hk = 0;
                // Null or empty SubItems leaves both totals at 0 instead of failing.
                if (sellItem.SubItems != null && sellItem.SubItems.Count() > 0)
                {
                    sellTF = sellItem.SubItems.Where(o => o.Exchange_No != 3 && o.Exchange_No != 4).Sum(p => p.Abs_Amt_RMB);
                    sellTF_Hk = sellItem.SubItems.Where(o => o.Exchange_No == 3 || o.Exchange_No == 4).Sum(p => p.Abs_Amt_RMB);
                }
                // Matching here is by Product_No, not by AccountInfo. Only the first buy entry
                // with that number is subtracted.
                ProductSwitchNewListModel BuyItem = BuyList.FirstOrDefault(p => p.AccountInfo.Product_No == sellItem.AccountInfo.Product_No);
                if (BuyItem != null && BuyItem.SubItems != null && BuyItem.SubItems.Count() > 0)
                {
                    //正数转成负数
                    sellTF -= BuyItem.SubItems.Where(o => o.Exchange_No != 3 && o.Exchange_No != 4).Sum(p => p.Abs_Amt_RMB);
                    sellTF_Hk -= BuyItem.SubItems.Where(o => o.Exchange_No == 3 || o.Exchange_No == 4).Sum(p => p.Abs_Amt_RMB);
                }
                // Dictionary.Add throws ArgumentException if two sell entries share the same
                // AccountInfo key.
                dicDiff.Add(sellItem.AccountInfo, sellTF);
                dicHKDiff.Add(sellItem.AccountInfo, sellTF_Hk);
            }
            // Buy-only accounts are added afterwards with negated totals; for example, buy
            // sub-items of 80 give -80.
            foreach (ProductSwitchNewListModel buyItem in BuyList)
            {
                double buyTF = 0;
                double buyTF_Hk = 0;
                // Skips accounts the sell loop already keyed. The test uses AccountInfo key
                // equality rather than Product_No, and on a miss TryGetValue sets buyTF to 0.
                if (dicDiff.TryGetValue(buyItem.AccountInfo, out buyTF))
                    continue;
                if (buyItem.SubItems != null && buyItem.SubItems.Count() > 0)
                {
                    buyTF = (-1) * buyItem.SubItems.Where(o => o.Exchange_No != 3 && o.Exchange_No != 4).Sum(p => p.Abs_Amt_RMB);
                    buyTF_Hk = (-1) * buyItem.SubItems.Where(o => o.Exchange_No == 3 || o.Exchange_No == 4).Sum(p => p.Abs_Amt_RMB);
                }
                dicDiff.Add(buyItem.AccountInfo, buyTF);
                dicHKDiff.Add(buyItem.AccountInfo, buyTF_Hk);
            }

            // Both dictionaries are replaced wholesale, so entries from an earlier call do not
            // survive.
            this.calcParam.DiffList = dicDiff;
            this.calcParam.HKDiffList = dicHKDiff;
            // Copies the list membership into new collections, so later adds or removes on the
            // caller's lists do not change the stored lists; the items themselves are shared.
            this.calcParam.SellList=new ObservableCollection<ProductSwitchNewListModel>(SellList);
            this.calcParam.BuyList = new ObservableCollection<ProductSwitchNewListModel>(BuyList);
        }
        #endregion

        #region UpdateDir 更新方向
        /// <summary>
        /// 更新方向
        /// </summary>
        /// <param name="dir"></param>
        public void UpdateDir(int dir)
        {
            // Any int is accepted as the direction; nothing checks its range.
            this.calcParam.Dir = dir;
        }
        #endregion

        #region UpdateQtyTypeInfo 更新手数类型
        /// <summary>
        /// 更新手数类型
        /// </summary>
        /// <param name="qtyTypeInfo"></param>
        public void UpdateQtyTypeInfo(OrderQtyTypeInfo qtyTypeInfo)
        {
            this.calcParam.QtyTypeInfo = qtyTypeInfo;
        }
        #endregion

        #region UpdateSharesDimension 更新股数维度
        /// <summary>
        /// 更新股数维度
        /// </summary>
        /// <param name="sharesDimension"></param>
        public void UpdateSharesDimension(int sharesDimension)
        {
            this.calcParam.SharesDimension = sharesDimension;
        }
        #endregion

        #region UpdateBasketInfo 更新股票蓝
        /// <summary>
        /// 更新股票蓝
        /// </summary>
        /// <param name="basketInfo"></param>
        public void UpdateBasketInfo(BasketData basketInfo)
        {
            this.calcParam.BasketInfo = basketInfo;
        }
        #endregion

        #region UpdateVolume 更新目标量
        /// <summary>
        /// 更新目标量
        /// </summary>
        /// <param name="volume"></param>
        public void UpdateVolume(double volume)
        {
            // Volume is stored without a range check, so zero or negative values pass through
            // unchanged.
            this.calcParam.Volume = volume;
        }
        #endregion

        #region UpdateRemarkInfo 更新备注
        /// <summary>
        /// 更新备注
        /// </summary>
        /// <param name="remarkInfo"></param>
        public void UpdateRemarkInfo(string remarkInfo)
        {
            this.calcParam.RemarkInfo = remarkInfo;
        }
        #endregion

        #region UpdateEnableRatio 更新可用金额比率
        /// <summary>
        /// 更新可用金额比率
        /// </summary>
        /// <param name="enableRatio"></param>
        public void UpdateEnableRatio(double enableRatio)
        {
            this.calcParam.EnableRatio = enableRatio;
        }
        #endregion

        #region UpdateTargetType 更新当前目标
        /// <summary>
        /// 更新当前目标
        /// </summary>
        /// <param name="sellMore"></param>
        /// <param name="buyless"></param>
        public void UpdateTargetType(bool sellMore, bool buyless)
        {
            // Both target flags are set in one call, so a caller cannot change one without
            // restating the other.
            this.calcParam.SellMore = sellMore;
            this.calcParam.BuyLess = buyless;
        }
        #endregion

        #region UpdateAvailableCalcModel 更新自由保证金计算模式
        /// <summary>
        ///  更新自由保证金计算模式
        /// </summary>
        /// <param name="avaliableCalcModel"></param>
        public void UpdateAvailableCalcModel(bool avaliableCalcModel)
        {
            // The bool parameter is stored in IsAddFreeMargin.
            this.calcParam.IsAddFreeMargin = avaliableCalcModel;
        }
        #endregion

        #region UpdateDiffBalance 期初净值是否要包含差额
        /// <summary>
        /// 期初净值是否要包含差额
        /// </summary>
        /// <param name="diffBalance"></param>
        public void UpdateDiffBalance(bool diffBalance)
        {
            this.calcParam.IsAddDiffBalance = diffBalance;
        }
        #endregion

        #region UpdatetoTalBasketRatio 更新股票蓝总权重
        /// <summary>
        /// 更新股票蓝总权重
        /// </summary>
        /// <param name="totalBasketRatio"></param>
        public void UpdatetoTalBasketRatio(double totalBasketRatio)
        {
            this.calcParam.TotalBasketRatio = totalBasketRatio;
        }
        #endregion

        #region UpdatetoAllDistributeRatio 更新汇总分配比例
        /// <summary>
        /// 更新汇总分配比例
        /// </summary>
        /// <param name="allDistributeRatio"></param>
        public void UpdatetoAllDistributeRatio(double allDistributeRatio)
        {
            this.calcParam.AllDistributeRatio = allDistributeRatio;
        }
        #endregion

        #region UpdatetoSellAmt 更新汇总卖方金额，传负数
        /// <summary>
        /// 更新汇总卖方金额，传负数
        /// </summary>
        /// <param name="sellAmt"></param>
        public void UpdatetoSellAmt(double sellAmt)
        {
            // Stores the negated input: passing -500 stores 500, and passing 500 stores -500.
            this.calcParam.SellAmt = sellAmt * -1;
        }
        #endregion

        #region UpdatetoDiffBalance 更新转换箱差额-差额余额
        /// <summary>
        /// 更新转换箱差额-差额余额
        /// </summary>
        /// <param name="diffBalance">差额余额</param>
        public void UpdatetoDiffBalance(double diffBalance)
        {
            this.calcParam.DiffBalance = diffBalance;
        }
        #endregion

        #region UpdateAllotTypeInfo 更新调整类型选择框
        /// <summary>
        /// 更新调整类型选择框
        /// </summary>
        /// <param name="alloType"></param>
        public void UpdateAllotTypeInfo(OrderQtyTypeInfo alloType)
        {
            this.calcParam.AlloTypeInfo = alloType;
        }
        #endregion

        #region UpdateOperator 更新下单权限
        /// <summary>
        /// 更新下单权限
        /// </summary>
        public void UpdateOperator(OperatorInfoModel operatorInfo)
        {
            // Order permission and display permission are kept in separate fields, and setting one
            // leaves the other unchanged.
            this.calcParam.OperatorInfo = operatorInfo;
        }
        #endregion

        #region UpdateDispOperator 更新显示权限
        /// <summary>
        ///  更新 显示权限
        /// </summary>
        public void UpdateDispOperator(OperatorInfoModel operatorInfo)
        {
            this.calcParam.DispOperatorInfo = operatorInfo;
        }
        #endregion

        #region UpdateCommandEndDate 更新委托有效期
        /// <summary>
        /// 更新委托有效期
        /// </summary>
        /// <param name="commandEndDate"></param>
        public void UpdateCommandEndDate(DateTime commandEndDate)
        {
            this.calcParam.CommandEndDate = commandEndDate;
        }
        #endregion

        #region UpdateMarginAvailable 更新保证金控制
        /// <summary>
        /// 更新保证金控制
        /// </summary>
        /// <param name="marginFirst"></param>
        public void UpdateMarginAvailable(bool marginFirst)
        {
            this.calcParam.MarginFirst = marginFirst;
        }
        #endregion

        #region UpdateCopyProduct 更新复制品种
        /// <summary>
        /// 更新复制品种
        /// </summary>
        /// <param name="ProductInfos"></param>
        public void UpdateCopyProduct(ObservableCollection<MultiCbxBaseData> ProductInfos)
        {
            // Stores the caller's collection itself, so later changes to it show through
            // CopyProductInfos.
            this.calcParam.CopyProductInfos = ProductInfos;
        }
        #endregion

        #region UpdateStockCodes 更新股票数据
        public void UpdateStockCodes(ObservableCollection<ProductSwitchStockAddModel> stockInfos)
        {
            // Stores the caller's collection reference, not a copy.
            this.calcParam.StockInfos = stockInfos;
        }
        #endregion

        #region UpdateSelectStockCodes
        public void UpdateSelectStockCodes(ObservableCollection<MultiCbxBaseData> checkstockInfos)
        {
            // Built fresh on each call, so the previous CheckCodeInfos selection is replaced, not
            // merged.
            ObservableCollection<CodeInfo> codeInfos = new ObservableCollection<CodeInfo>();
            foreach (MultiCbxBaseData mbData in checkstockInfos)
            {
                // IDs is read by position: [0] is the code number, [1] the category and [2] the
                // weight.
                string code = mbData.IDs[0].ToString();
                int catagory = mbData.IDs[1];
                // The category sets the zero-padding width: categories 3 and 4 pad the code to 5
                // digits, and every other category pads to 6. Example: code 5 in category 1
                // becomes "000005", and in category 3 it becomes "00005".
                if (catagory != 3 && catagory != 4)
                {
                    code = mbData.IDs[0].ToString().PadLeft(6, '0');
                }
                else
                {
                    code = mbData.IDs[0].ToString().PadLeft(5, '0');
                }
                // Looks up by category and padded code and uses the CodeInfo of the first match.
                CodeInfo codeInfo = CodeDC.Ins.FastFindFirst(catagory, code).CodeInfo;
                // The weight from the selection is written onto the looked-up CodeInfo before it
                // is collected.
                codeInfo.Weight = mbData.IDs[2];
                codeInfos.Add(codeInfo);
            }
            this.calcParam.CheckCodeInfos = codeInfos;
        }
        #endregion

        #region UpdateChangeStockCodesInfos
        public void UpdateChangeStockCodesInfos(ObservableCollection<MultiCbxBaseData> checkstockInfos)
        {
            // Stores the raw selection list as given; UpdateChangeStockCodes stores the resolved
            // CodeInfo list separately in ChangeCodeInfos.
            this.calcParam.ChangeCodeListInfos = checkstockInfos;
        }
        #endregion

        #region UpdateChangeStockCodes
        /// <summary>
        /// Does the same conversion as UpdateSelectStockCodes, but reads only IDs[0] and IDs[1] and
        /// sets no weight. The new list replaces ChangeCodeInfos.
        /// </summary>
        public void UpdateChangeStockCodes(ObservableCollection<MultiCbxBaseData> checkstockInfos)
        {
            ObservableCollection<CodeInfo> codeInfos = new ObservableCollection<CodeInfo>();
            foreach (MultiCbxBaseData mbData in checkstockInfos)
            {
                string code = mbData.IDs[0].ToString();
                int catagory = mbData.IDs[1];
                if (catagory != 3 && catagory != 4)
                {
                    code = mbData.IDs[0].ToString().PadLeft(6, '0');
                }
                else
                {
                    code = mbData.IDs[0].ToString().PadLeft(5, '0');
                }
                CodeInfo codeInfo = CodeDC.Ins.FastFindFirst(catagory, code).CodeInfo;
                codeInfos.Add(codeInfo);
            }

            this.calcParam.ChangeCodeInfos = codeInfos;
        }
        #endregion

        #region UpdateAccountInfos 更新账户数据
        public void UpdateAccountInfos(ObservableCollection<AccountInfoViewModel> allAcccountInfos)
        {
            // Stores the caller's collection reference, not a copy.
            this.calcParam.AccountInfos = allAcccountInfos;
        }
        #endregion


        #region UpdateAmtRatio 更新为amt时为false 更新为ratio时为true
        /// <summary>
        /// 更新amt和ratio
        /// </summary>
        /// <param name="isAmtRatio"></param>
        public void UpdateAmtRatio(bool isAmtRatio)
        {
            this.calcParam.IsAmtRatio = isAmtRatio;
        }
        #endregion
    }
}
