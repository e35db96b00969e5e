/*
 * Splits one document command into order records for a single security, each capped at a per-code
 * maximum quantity. Account, code, direction and batch fields come from the command, and
 * zero-price orders are priced from the current quotation. The first order carries the remainder
 * and each later order carries a full cap.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.TradingInfo;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELVAVEX.Client.Util;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase
{
    public partial class TradeBaseModel
    {
        /// <summary>
        /// 生成单个证券报文
        /// </summary>
        /// <param name="docCommand"></param>
        /// <returns></returns>
        public List<OrderInfo> GenerationDocOrder(global::TradeBase.DocumentCommand.Model.DocumentCommandModel docCommand, int nOrderBatchNo)
        {
            var orderInfos = new List<OrderInfo>();

            double needOrderQty = docCommand.Qty; //需要报单委托股数
            // Fallback cap, used when the command has no code info.
            var maxQty = 100000000.0; //下单股数
            if (docCommand.CodeInfo != null)
            {
                // Price 0 selects the market-order cap, and price type 12 then replaces either cap
                // with the after-market cap.
                maxQty = docCommand.Price == 0 ? docCommand.CodeInfo.CodeInfo.MarketPriceMaxQty : docCommand.CodeInfo.CodeInfo.MaxQty;
                if (docCommand.PriceType == 12)
                {
                    maxQty = docCommand.CodeInfo.CodeInfo.AfterMarketMaxQty;
                }
            }
            do
            {
                OrderInfo orderinfo = new OrderInfo();
                orderinfo.DocCommandId = docCommand.DocCommandId;
                orderinfo.Product_No = docCommand.ProductNo;
                orderinfo.Asset_account_No = docCommand.AssetAccountNo;
                orderinfo.Exch_group_No = docCommand.ExchGroupNo;
                orderinfo.StockCode = docCommand.StockCode;
                orderinfo.Exchange_no = docCommand.ExchNo;
                // A zero quantity still produces one order with zero volume, because the do-while
                // body always runs once.
                if (needOrderQty == 0)
                {
                    orderinfo.VolumeTotalOriginal = 0;
                }
                else
                {
                    // The first pass takes the remainder so the rest divide evenly. For example,
                    // Qty 2500 with cap 1000 gives 500, then 1000, then 1000; an exact multiple
                    // starts with a full cap.
                    orderinfo.VolumeTotalOriginal = needOrderQty % maxQty == 0 ? (long)maxQty : (long)(needOrderQty % maxQty);
                }

                var quoteData = DC.QuotationDC.Instance.GetQuotationData(orderinfo.Exchange_no, orderinfo.StockCode);
                orderinfo.Command_id = docCommand.CommandId;
                orderinfo.Batch_no = nOrderBatchNo;
                orderinfo.Direction = docCommand.Dir;
                double nTmpPrice = 0;
                if (quoteData != null)
                {
                    // Quotation prices are scaled integers divided by PriceUnit. Direction 1 takes
                    // the upper limit price and other directions the lower one.
                    nTmpPrice = docCommand.Dir == 1 ? (double)quoteData.stockData.UpPrice / (double)quoteData.stockData.PriceUnit : (double)quoteData.stockData.DownPrice / (double)quoteData.stockData.PriceUnit;
                    if ((docCommand.Price == 0) && (docCommand.PriceType == 12))
                    {
                        nTmpPrice = (double)quoteData.stockData.NewPrice / (double)quoteData.stockData.PriceUnit;
                    }
                }
                // With no quotation, a zero-price command gets limit price 0 and therefore order
                // amount 0.
                orderinfo.LimitPrice = docCommand.Price == 0 ? nTmpPrice : docCommand.Price;
                orderinfo.OrderAmt = orderinfo.LimitPrice * orderinfo.VolumeTotalOriginal;
                orderinfo.Order_oper_way = "88";
                orderinfo.PriceType = (docCommand.Price == 0 || (docCommand.PriceType == 12)) ? docCommand.PriceType : 1; //报单类型
                orderinfo.Acco_concat_info = ""; //报单描述

                // After the remainder pass only whole caps are left, so the loop below repeats
                // while at least one full cap remains.
                needOrderQty -= orderinfo.VolumeTotalOriginal;
                orderInfos.Add(orderinfo);

            } while (needOrderQty >= maxQty);

            return orderInfos;
        }

    }

}
