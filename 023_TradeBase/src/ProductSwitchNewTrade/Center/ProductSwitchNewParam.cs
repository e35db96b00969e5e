using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.DataCenter.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TradeBase.ProductSwitchNewTrade.Model;

namespace TradeBase.ProductSwitchNewTrade.Center
{
    /// <summary>
    /// 产品调仓页面参数
    /// </summary>
    public class ProductSwitchNewParam
    {
        /// <summary>
        /// 账户交易维度
        /// </summary>
        public OrderQtyTypeInfo AccountDimension;
        /// <summary>
        /// 交易产品
        /// </summary>
        public AccountInfoViewModel ProductInfo;
        /// <summary>
        /// 买卖方向
        /// </summary>
        public int Dir;
        /// <summary>
        /// 股份维度
        /// </summary>
        public int SharesDimension;
        /// <summary>
        /// 交易篮子
        /// </summary>
        public BasketData BasketInfo;
        /// <summary>
        /// 交易方式
        /// </summary>
        public OrderQtyTypeInfo QtyTypeInfo;
        /// <summary>
        /// 产品调仓备注
        /// </summary>
        public string RemarkInfo;
        /// <summary>
        /// 止盈止损
        /// </summary>
        public double Volume;
        /// <summary>
        /// 允许综合调仓方式
        /// </summary>
        public bool SellMore;
        /// <summary>
        /// 允许增持卖出
        /// </summary>
        public bool BuyLess;
        /// <summary>
        /// 可用资金比例
        /// </summary>
        public double EnableRatio;
        /// <summary>
        /// 卖出补差加上可用资金
        /// </summary>
        public bool IsAddFreeMargin;
        /// <summary>
        /// 总资产补差比例
        /// </summary>
        public bool IsAddDiffBalance;
        /// <summary>
        /// 组合比例
        /// </summary>
        public double TotalBasketRatio;
        /// <summary>
        /// 调仓比例
        /// </summary>
        public double AllDistributeRatio;
        /// <summary>
        /// 预估卖出资金
        /// </summary>
        public double SellAmt;
        /// <summary>
        /// 补充资金
        /// </summary>
        public double DiffBalance;
        /// <summary>
        /// 补差科目
        /// </summary>
        public Dictionary<AccountInfoViewModel, double> DiffList;
        /// <summary>
        /// Kept as a second dictionary alongside DiffList, keyed by the same account type.
        /// </summary>
        public Dictionary<AccountInfoViewModel, double> HKDiffList;
        /// <summary>
        /// 卖出清单
        /// </summary>
        public ObservableCollection<ProductSwitchNewListModel> SellList;
        /// <summary>
        /// 买入清单
        /// </summary>
        public ObservableCollection<ProductSwitchNewListModel> BuyList;
        /// <summary>
        /// 前端对应产品调仓下拉选项
        /// </summary>
        public OrderQtyTypeInfo AlloTypeInfo;
        /// <summary>
        /// 操作员信息
        /// </summary>
        public OperatorInfoModel OperatorInfo;
        /// <summary>
        /// 显示操作员信息
        /// </summary>
        public OperatorInfoModel DispOperatorInfo;
        /// <summary>
        /// 指令生效截至时间
        /// </summary>
        public DateTime CommandEndDate;
        /// <summary>
        /// 资金优先
        /// </summary>
        public bool MarginFirst;
        /// <summary>
        /// 复制方案配置
        /// </summary>
        public ObservableCollection<MultiCbxBaseData> CopyProductInfos;
        /// <summary>
        /// 方案页自定义证券维护界面的列表展示格式
        /// </summary>
        public ObservableCollection<ProductSwitchStockAddModel> StockInfos;

        /// <summary>
        /// 调仓的证券信息 / 替换成自定义证券信息
        /// </summary>
        public ObservableCollection<CodeInfo> CheckCodeInfos;
        /// <summary>
        /// 调仓的账户信息
        /// </summary>
        public ObservableCollection<AccountInfoViewModel> AccountInfos;
        /// <summary>
        /// 调仓的证券信息 / 替换成原证券
        /// </summary>
        public ObservableCollection<CodeInfo> ChangeCodeInfos;

        /// <summary>
        /// 调仓的证券信息 / 替换成原证券
        /// </summary>
        public ObservableCollection<MultiCbxBaseData> ChangeCodeListInfos;
        /// <summary>
        /// 比例
        /// </summary>
        public bool IsAmtRatio;
    }
}
