using System.ComponentModel;

namespace TradeBase
{
    /// <summary>
    /// 生成篮子的政策
    /// </summary>
    public enum CreatePolicy
    {
        /// <summary>
        /// 没有，默认以前的方式
        /// </summary>
        [Description("持仓占比")]
        Null = 0,

        /// <summary>
        /// 持仓占比
        /// </summary>
        [Description("持仓占比")]
        PositionRatio = 1,

        /// <summary>
        /// 单账户指定金额
        /// </summary>
        [Description("单账户指定金额")]
        SingleAccountAmt = 2,

        /// <summary>
        /// 指定总金额
        /// </summary>
        [Description("指定总金额")]
        TotalAmt = 3,

        /// <summary>
        /// 总的指定数量
        /// </summary>
        [Description("总的指定数量")]
        TotalQty = 4,

        /// <summary>
        /// 单投资账户指定市值比
        /// </summary>
        [Description("单投资账户指定市值比")]
        SingleAccountReservationAmtRatio = 5,

        /// <summary>
        /// nav市值占比
        /// </summary>
        [Description("nav市值占比")]
        NavRatio = 6,

        /// <summary>
        /// 目标资产占比
        /// </summary>
        [Description("目标资产市值占比")]
        TargetNavRatio = 7,

        /// <summary>
        /// 篮子总指定资产Nav占比
        /// </summary>
        [Description("篮子总指定资产nav市值占比")]
        BasketTargetNavRatio = 8,

        /// <summary>
        /// pd期初市值占比
        /// </summary>
        [Description("pd期初市值占比")]
        BeginEvaluNavRatio = 9,

        /// <summary>
        /// 目标期初资产占比
        /// </summary>
        [Description("目标期初市值占比")]
        TargetBeginEvaluNavRatio = 10,

        /// <summary>
        /// 篮子总指定资产期初市值占比
        /// </summary>
        [Description("篮子总指定资产期初市值占比")]
        BasketTargetBeginEvaluNavRatio = 11,

        /// <summary>
        /// 篮子指定总金额
        /// </summary>  
        [Description("篮子指定总金额")]
        BasketAmount = 12,

        /// <summary>
        /// 篮子指定金额
        /// </summary>
        [Description("篮子指定资产金额")]
        BasketAmt = 13,

        /// <summary>
        /// 篮子指定总金额
        /// </summary>
        [Description("篮子指定总金额")]
        BasketTotalAmt = 14,

        /// <summary>
        /// 篮子指定持仓占比
        /// </summary>
        [Description("篮子指定持仓占比")]
        BasketPosiRatio = 15,

        /// <summary>
        /// 篮子 nav市值占比
        /// </summary>
        [Description("篮子 nav市值占比")]
        BasketNavRatio = 16,

        /// <summary>
        /// 篮子期初市值占比
        /// </summary>
        [Description("篮子期初市值占比")]
        BasketBeginEvaluNavRatio = 17,

        /// <summary>
        /// pd市值占比
        /// </summary>
        [Description("pd市值占比")]
        ProdNavRatio = 18,

        /// <summary>
        /// 篮子 pd市值占比
        /// </summary>
        [Description("篮子pd市值占比")]
        BasketProdNavRatio,

        /// <summary>
        /// pd期初市值占比
        /// </summary>
        [Description("pd期初市值占比")]
        ProdBeginNavRatio,

        /// <summary>
        /// 篮子pd期初市值占比
        /// </summary>
        [Description("篮子pd期初市值占比")]
        BasketProdBeginNavRatio,

        /// <summary>
        /// 篮子市值占比
        /// </summary>
        [Description("篮子pd期初净值占比")]
        ProdBeginEvaluNavRatio,

        /// <summary>
        /// 篮子pd期初市值占比
        /// </summary>
        [Description("篮子pd期初市值占比")]
        BasketProdBeginEvaluNavRatio,

        /// <summary>
        /// 目标pd市值占比
        /// </summary>
        [Description("目标pd市值占比")]
        TargetProdNavRatio,

        /// <summary>
        /// 篮子总指定资产pd市值占比
        /// </summary>
        [Description("篮子总指定资产pd市值占比")]
        BasketTargetProdNavRatio,

        /// <summary>
        /// 目标pd期初市值占比
        /// </summary>
        [Description("目标pd期初市值占比")]
        TargetProdBeginNavRatio,

        /// <summary>
        /// 篮子总指定资产pd期初市值占比
        /// </summary>
        [Description("篮子总指定资产pd期初市值占比")]
        BasketTargetProdBeginNavRatio,

        /// <summary>
        /// 目标pd期初市值占比
        /// </summary>
        [Description("目标pd期初市值占比")]
        TargetProdBeginEvaluNavRatio,

        /// <summary>
        ///  指定成交额占比
        /// </summary>
        [Description("指定成交额占比")]
        TargetCostRatio,

        /// <summary>
        /// 篮子总指定资产pd期初市值占比
        /// </summary>
        [Description("篮子总指定资产pd期初市值占比")]
        BasketTargetProdBeginEvaluNavRatio,

        /// <summary>
        /// 目标篮子总金额
        /// </summary>
        [Description("目标篮子总金额")]
        TargetBasketAmount,

        /// <summary>
        /// 篮子单投资账户分配资产nav市值占比 
        /// </summary>
        [Description("篮子单投资账户nav市值占比")]
        BasketSingleNavRatio,

        /// <summary>
        /// 篮子单投资账户分配资产期初市值占比
        /// </summary> 
        [Description("篮子单投资账户期初市值占比")]
        BasketSingleBeginEvaluNavRatio,

        /// <summary>
        /// 篮子单投资账户分配资产nav市值占比
        /// </summary> 
        [Description("篮子单投资账户目标nav市值占比")]
        BasketSingleTargetNavRatio,

        /// <summary>
        /// 篮子单投资账户分配资产期初市值占比
        /// </summary> 
        [Description("篮子单投资账户目标期初市值占比")]
        BasketSingleTargetBeginEvaluNavRatio,

        /// <summary>
        ///  篮子单投资账户分配资产pd市值占比
        /// </summary>
        [Description("篮子单投资账户目标pd市值占比")]
        BasketSingleTargetProdNavRatio,

        /// <summary>
        /// 篮子单投资账户分配资产pd市值占比
        /// </summary>
        [Description("篮子单投资账户目标pd期初市值占比")]
        BasketSingleTargetProdBeginNavRatio,

        /// <summary>
        /// 篮子单投资账户分配资产pd期初市值占比
        /// </summary>
        [Description("篮子单投资账户目标pd期初市值占比")]
        BasketSingleTargetProdBeginEvaluNavRatio,

        /// <summary>
        /// 当前数比，指的是成交数占当前数
        /// </summary>
        [Description("成交数占当前数(%)")]
        BeginRatio,

        /// <summary>
        /// 当前数比，明细
        /// </summary>
        [Description("成交数占当前数(%)")]
        SingleBeginRatio,

        /// <summary>
        /// 篮子当前数比
        /// </summary>
        [Description("篮子成交数占当前数(%)")]
        BasketBeginRatio,

        /// <summary>
        /// 篮子当前数比，明细
        /// </summary>
        [Description("篮子成交数占当前数(%)")]
        BasketSingleBeginRatio,

        /// <summary>
        /// 单份篮子，根据产品净资产比，分配
        /// </summary>
        [Description("单份篮子，根据产品净资产比，分配")]
        ProductAssetChange,

        /// <summary>
        /// 单投资账户分配（多份篮子，根据产品净资产比，分配）
        /// </summary>
        [Description("单份篮子，根据产品净资产比，分配")]
        BasketSingleProductAssetChange
    }
}
