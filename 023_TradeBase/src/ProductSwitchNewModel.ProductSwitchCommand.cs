/*
 * Builds product switch command requests from a list of distribution items. Each request carries
 * semicolon-joined lists of products, accounts, groups, codes, directions, prices and quantities.
 * The configured "command_batch_way" picks one of three groupings: by product and code together,
 * by product and then code, or by code and then product. The code-then-product grouping also
 * attaches a JSON parameter block to each request. Batch and switch command numbers are either
 * drawn fresh from CommomDC or, when haveCommandBatchNo is set, read from the items. Each group is
 * cut into requests of at most 30 lines, each request is logged at debug level, and the collected
 * list is returned.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Config;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.Model;

namespace TradeBase
{
    /// <summary>
    /// 新产品调仓实现类
    /// </summary>
    public partial class ProductSwitchNewModel
    {
        /// <summary>
        /// Reads the lines from distributeItems. haveCommandBatchNo chooses whether batch numbers,
        /// command model and switch command numbers are fetched fresh or copied from the items. If
        /// "command_batch_way" matches none of the three handled ways, no branch runs and the
        /// returned list is empty.
        /// </summary>
        public List<RequesttdsecuL_3_78> GetProductSwitchCommand(List<ProductSwitchDistributeModel> infos, List<ProductSwitchDistributeModel> distributeItems, bool haveCommandBatchNo)
        {
            // Collects requests across every group and chunk, in the order each chunk is flushed.
            List<RequesttdsecuL_3_78> requestList = new List<RequesttdsecuL_3_78>();
            // The operator info supplies the CommonDTO that every request is built with and the
            // opor_no written as disp_opor.
            var ioper = OperatorManager.Instance.GetOperatorInfo();
            // Read once, so every request from one call shares the same end date and time,
            // IsAddFreeMargin value and, in the match branch, the same quantity type, volume and
            // allocation type.
            ProductSwitchNewParam param = ProductSwitchParamNewCenter.GetInstance().GetParam();
            // Falls back to 1 when the setting is absent. The value is compared with
            // CommandDistributeWay members cast to int.
            int commdistway = ConfigCenter.Instance.GetConfigInt(ConfigType.TradeNew_Command, "command_batch_way", 1);//获取指令分发模式
            // Every list field uses this pattern: the value followed by ';'. Products 11, 12 and
            // 13 become "11;12;13;" with a trailing separator, and the nth entry of each list
            // describes the same item.
            string temp = "{0};";
            //新产品调仓按控盘操作员(批号更短)
            if (commdistway == (int)CommandDistributeWay.operator1)
            {
                // In this branch the batch number and command model are set once per call, so
                // every product and code group below shares them.
                int batchNo = 0;
                int commDir = 0;
                if (!haveCommandBatchNo)//逐笔调仓时，没有指令批号，直接原来获取指令批号
                {
                    // One fresh batch number for the whole call.
                    batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.commbatch_no);
                    // The command model comes from "command_distribute_way", default 1, and is
                    // written to comm_model.
                    commDir = ConfigCenter.Instance.GetConfigInt(ConfigType.TradeNew_Command, "command_distribute_way", 1);
                }
                else
                {
                    // Reads the first item of the whole list, not of a group, so every group
                    // carries that item's batch number. With the flag set, the list needs at least
                    // one item for this read.
                    batchNo = distributeItems.FirstOrDefault().Command_Batch_No;//获取批量调仓时指令下发的批号
                    // The command model is taken from the same first item.
                    commDir = distributeItems.FirstOrDefault().Command_Model;
                }

                #region 指令下达
                //按照产品和证券代码分组
                var infosGroupbyStockAndOperator = distributeItems.GroupBy(p => new { p.AccountDetailData.Product.No, p.Stock_Code_No });
                // Each group key is a product number plus Stock_Code_No. Lines for one product and
                // one code always end up in the same requests and share one switch command number.
                foreach (var itemGroup in infosGroupbyStockAndOperator)
                {
                    // These parallel builders, with commandInfos, hold one entry per accepted
                    // line. They are replaced after every full chunk of 30.
                    StringBuilder products = new StringBuilder();
                    StringBuilder accos = new StringBuilder();
                    StringBuilder groups = new StringBuilder();
                    StringBuilder switchCommExecutor = new StringBuilder();
                    StringBuilder exchNoStr = new StringBuilder();
                    StringBuilder stockCodeStr = new StringBuilder();
                    StringBuilder dirstr = new StringBuilder();
                    StringBuilder limitPriceStr = new StringBuilder();
                    StringBuilder actualLimitPriceStr = new StringBuilder();
                    StringBuilder commQtyStr = new StringBuilder();
                    StringBuilder commAmtStr = new StringBuilder();
                    StringBuilder distribQtyStr = new StringBuilder();
                    // Holds a single remark, not a list. Each accepted line overwrites it, so a
                    // request carries only the remark state of its last line.
                    string addRemarkInfos = "";
                    StringBuilder commandInfos = new StringBuilder();
                    // Counts every item taken since the last flush, including zero-quantity items
                    // that add no line.
                    int infoCount = 0;
                    int switchCommandNo = 0;
                    if(!haveCommandBatchNo)
                    {
                        // A fresh switch command number per product and code group. Every chunk of
                        // a large group repeats this same number.
                        switchCommandNo = CommomDC.Ins.GetBizBatchNo(BizNoType.switchcomm_no);//获取调仓指令号
                    }
                    else
                    {
                        // With the flag set, the first item's Switch_Command_No stands for the
                        // whole group and the other items' numbers are not read.
                        switchCommandNo = itemGroup.FirstOrDefault().Switch_Command_No;//批量调仓指令没有匹配的下单指令
                    }
                    foreach (var info in itemGroup)
                    {
                        // Counted before the quantity check, so skipped items still move the count
                        // toward 30. Trace: 29 lines, then a zero-quantity 30th item makes the
                        // count 30 without a flush. The next accepted item makes it 31 and flushes
                        // 30 lines. A chunk never exceeds 30 lines but may hold fewer.
                        infoCount++;
                        // The rate is looked up per item from the account, exchange, direction and
                        // "CNY". It runs even for items skipped on the next line. It divides both
                        // the amount and the actual price.
                        double rate = HKRateDC.Ins.GetRate(new AccountKey(info.AccountInfo.Product_No, info.AccountInfo.AssetAccoNo, info.AccountInfo.Exch_group_No), info.Exchange_No, info.Command_Dir, "CNY");
                        // Zero or negative quantities add nothing to any list, and also leave the
                        // remark unchanged.
                        if (info.Command_Qty <= 0) { continue; }
                        // Product, account and group come from AccountDetailData, while the rate
                        // key above was built from AccountInfo.
                        products.AppendFormat(temp, info.AccountDetailData.Product.No);//产品
                        accos.AppendFormat(temp, info.AccountDetailData.AssetAccount.No);//账户
                        groups.AppendFormat(temp, info.AccountDetailData.ExchGroup.No);//组
                        // Each line names its own executor, so one request can assign lines to
                        // different operators.
                        switchCommExecutor.AppendFormat(temp, info.CommandOperator.OperatorNo);//调仓指令执行人
                        exchNoStr.AppendFormat(temp, info.Exchange_No);//交易所
                        stockCodeStr.AppendFormat(temp, info.Stock_Code);//合约代码
                        dirstr.AppendFormat(temp, info.Command_Dir.ToString());//买卖方向
                        commQtyStr.AppendFormat(temp, info.Command_Qty.ToString());//调仓指令数量
                        // The amount is divided by the rate: Command_Amt 9000 with rate 0.5 gives
                        // "18000". A rate of 1 leaves it unchanged, and a zero rate would give
                        // Infinity or NaN text. ToString uses the current culture's number format.
                        commAmtStr.AppendFormat(temp, (info.Command_Amt / rate).ToString());//调仓指令金额
                        // The distributed quantity is the same Command_Qty as the command
                        // quantity, so both lists always match.
                        distribQtyStr.AppendFormat(temp, info.Command_Qty);//指令匹配交易数量
                        // Converted by the same rate as the amount.
                        actualLimitPriceStr.AppendFormat(temp, (info.Command_Price / rate).ToString());//实际成交价格
                        // Limit_Price is written unconverted, unlike the actual price on the
                        // previous line.
                        limitPriceStr.AppendFormat(temp, info.Limit_Price.ToString());//调仓指令价格
                        // Repeats the group's one switch command number per line, keeping this
                        // list as long as the others.
                        commandInfos.AppendFormat(temp, switchCommandNo);//调仓指令号
                        //添加备注信息
                        if (!string.IsNullOrWhiteSpace(info.Remark_Info))
                        {
                            //获取备注，指令下达时加入 操作员工号 日期
                            addRemarkInfos = ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + info.Remark_Info + ";" + Environment.NewLine;
                        }
                        else
                        {
                            // An item without a remark clears one set by an earlier line of the
                            // same chunk. A set remark is the user name, then the yyyyMMdd date
                            // with no separator between them, then the remark, ';' and a newline.
                            addRemarkInfos = "";
                        }
                        // A chunk is flushed as soon as the count, skipped items included, reaches
                        // 30 on an accepted line.
                        if (infoCount >= 30)
                        {
                            // Reset before building, so the next chunk counts from 1.
                            infoCount = 0;
                            // Filled from the current builder contents. Begin date and time come
                            // from the clock at build time, and end date and time from
                            // param.CommandEndDate. Parsing HHmmss as int drops a leading zero:
                            // 09:30:05 becomes "093005" and then 93005.
                            RequesttdsecuL_3_78 tdLL378Buy = new RequesttdsecuL_3_78(ioper.CommonDTO)
                            {
                                pd_no_str = products.ToString(),
                                exch_group_no_str = groups.ToString(),
                                asset_acco_no_str = accos.ToString(),
                                comm_begin_date = Int32.Parse(DateTime.Now.Date.ToString("yyyyMMdd")),
                                comm_end_date = Int32.Parse(param.CommandEndDate.Date.ToString("yyyyMMdd")),
                                comm_begin_time = Int32.Parse(DateTime.Now.ToString("HHmmss")),
                                comm_end_time = Int32.Parse(param.CommandEndDate.ToString("HHmmss")),
                                disp_opor = ioper.CommonDTO.opor_no,
                                switch_comm_executor_str = switchCommExecutor.ToString(),
                                comm_oper_way = "87",
                                exch_no_str = exchNoStr.ToString(),
                                stock_code_str = stockCodeStr.ToString(),
                                comm_dir_str = dirstr.ToString(),
                                limit_price_str = limitPriceStr.ToString(),
                                limit_actual_price_str = actualLimitPriceStr.ToString(),
                                comm_qty_str = commQtyStr.ToString(),
                                comm_amt_str = commAmtStr.ToString(),
                                distribute_qty_str = distribQtyStr.ToString(),
                                comm_model = commDir,
                                acco_concat_info = param.IsAddFreeMargin.ToString(),
                                remark_info = addRemarkInfos,
                                comm_batch_no = batchNo,//指令批号
                                switch_comm_no_str = commandInfos.ToString() //调仓指令号
                            };
                            // Added before the builders are replaced, so the request keeps the
                            // strings already taken from them.
                            requestList.Add(tdLL378Buy);
                            // The format string is prefixed with comm_oper_way. The account shows
                            // as the product, account and group lists joined by underscores, such
                            // as "11;12;_A1;A2;_G1;G2;".
                            WELVAVEX.Client.Commom.LogHelper.Logger.Debug(string.Format(tdLL378Buy.comm_oper_way + "新产品调仓指令下达,账户:{0},市场:{1},证券代码:{2},指令批号:{3},指令方向:{4},指令限价:{5},指令数量:{6},指令金额:{7},指令开始日期:{8},指令结束日期:{9},指令开始时间:{10},指令结束时间:{11},调仓指令序号:{12},分发操作员:{13},调仓指令执行人:{14},指令实际限价:{15},指令模式:{16},可用计算是否加上可用保证金:{17}",
                                 tdLL378Buy.pd_no_str + "_" + tdLL378Buy.asset_acco_no_str + "_" + tdLL378Buy.exch_group_no_str, tdLL378Buy.exch_no_str, tdLL378Buy.stock_code_str, tdLL378Buy.comm_batch_no, tdLL378Buy.comm_dir_str, tdLL378Buy.limit_price_str, tdLL378Buy.comm_qty_str, tdLL378Buy.comm_amt_str, tdLL378Buy.comm_begin_date, tdLL378Buy.comm_end_date, tdLL378Buy.comm_begin_time, tdLL378Buy.comm_end_time, tdLL378Buy.switch_comm_no_str, tdLL378Buy.disp_opor, tdLL378Buy.switch_comm_executor_str, tdLL378Buy.limit_actual_price_str, tdLL378Buy.comm_model, param.IsAddFreeMargin));
                            // New builders give the next chunk empty lists. switchCommandNo is not
                            // renewed, so later chunks of this group reuse it.
                            products = new StringBuilder();
                            accos = new StringBuilder();
                            groups = new StringBuilder();
                            switchCommExecutor = new StringBuilder();
                            exchNoStr = new StringBuilder();
                            stockCodeStr = new StringBuilder();
                            dirstr = new StringBuilder();
                            limitPriceStr = new StringBuilder();
                            actualLimitPriceStr = new StringBuilder();
                            commQtyStr = new StringBuilder();
                            commAmtStr = new StringBuilder();
                            distribQtyStr = new StringBuilder();
                            commandInfos = new StringBuilder();
                            // The remark is cleared with the lists, so a remark never carries over
                            // into the next chunk.
                            addRemarkInfos = "";
                        }
                    }
                    // The trailing request is built and logged, but added only when its lists hold
                    // at least one line. A group that emptied its lists on the last chunk, or whose
                    // items all had zero quantity, adds no trailing request. A group of exactly 30
                    // counted items yields one full request.
                    RequesttdsecuL_3_78 tdLL378Buy1 = new RequesttdsecuL_3_78(ioper.CommonDTO)
                    {
                        pd_no_str = products.ToString(),
                        exch_group_no_str = groups.ToString(),
                        asset_acco_no_str = accos.ToString(),
                        comm_begin_date = Int32.Parse(DateTime.Now.Date.ToString("yyyyMMdd")),
                        comm_end_date = Int32.Parse(param.CommandEndDate.Date.ToString("yyyyMMdd")),
                        comm_begin_time = Int32.Parse(DateTime.Now.ToString("HHmmss")),
                        comm_end_time = Int32.Parse(param.CommandEndDate.ToString("HHmmss")),
                        disp_opor = ioper.CommonDTO.opor_no,
                        switch_comm_executor_str = switchCommExecutor.ToString(),
                        comm_oper_way = "87",
                        exch_no_str = exchNoStr.ToString(),
                        stock_code_str = stockCodeStr.ToString(),
                        comm_dir_str = dirstr.ToString(),
                        limit_price_str = limitPriceStr.ToString(),
                        limit_actual_price_str = actualLimitPriceStr.ToString(),
                        comm_qty_str = commQtyStr.ToString(),
                        comm_amt_str = commAmtStr.ToString(),
                        distribute_qty_str = distribQtyStr.ToString(),
                        comm_model = commDir,
                        acco_concat_info = param.IsAddFreeMargin.ToString(),
                        remark_info = addRemarkInfos,
                        comm_batch_no = batchNo,//指令批号
                        switch_comm_no_str = commandInfos.ToString() //调仓指令号
                    };
                    // Uses the same log layout as the full chunks. An empty trailing request logs
                    // blank lists.
                    WELVAVEX.Client.Commom.LogHelper.Logger.Debug(string.Format(tdLL378Buy1.comm_oper_way + "新产品调仓指令下达,账户:{0},市场:{1},证券代码:{2},指令批号:{3},指令方向:{4},指令限价:{5},指令数量:{6},指令金额:{7},指令开始日期:{8},指令结束日期:{9},指令开始时间:{10},指令结束时间:{11},调仓指令序号:{12},分发操作员:{13},调仓指令执行人:{14},指令实际限价:{15},指令模式:{16},可用计算是否加上可用保证金:{17}",
                     tdLL378Buy1.pd_no_str + "_" + tdLL378Buy1.asset_acco_no_str + "_" + tdLL378Buy1.exch_group_no_str, tdLL378Buy1.exch_no_str, tdLL378Buy1.stock_code_str, tdLL378Buy1.comm_batch_no, tdLL378Buy1.comm_dir_str, tdLL378Buy1.limit_price_str, tdLL378Buy1.comm_qty_str, tdLL378Buy1.comm_amt_str, tdLL378Buy1.comm_begin_date, tdLL378Buy1.comm_end_date, tdLL378Buy1.comm_begin_time, tdLL378Buy1.comm_end_time, tdLL378Buy1.switch_comm_no_str, tdLL378Buy1.disp_opor, tdLL378Buy1.switch_comm_executor_str, tdLL378Buy1.limit_actual_price_str, tdLL378Buy1.comm_model, param.IsAddFreeMargin));
                    // Products stands in for all lists, since every accepted line appends to each
                    // builder together.
                    if (products.Length > 0)
                    {
                        requestList.Add(tdLL378Buy1);
                    }
                }
                #endregion
            }
            else if (commdistway == (int)CommandDistributeWay.pankoucode)//按照盘口控盘证券分发
            {
                //按照产品合并指令
                var infosGroupbyPankou = distributeItems.GroupBy(p => new { p.AccountDetailData.Product.No });
                // Groups by product only. The anonymous type has a single member, so the key
                // compares on product number alone.
                foreach (var pkcodeGroup in infosGroupbyPankou)
                {
                    // Unlike the operator branch, the batch number and command model are set per
                    // product. Without the flag, two products with three codes each give 2 batch
                    // numbers and 6 switch command numbers.
                    int batchNo = 0;
                    int commDir = 0;
                    if (!haveCommandBatchNo)//逐笔调仓时，没有指令批号，直接原来获取指令批号
                    {
                        // Runs once per product group, so each product draws its own batch number.
                        batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.commbatch_no);
                        commDir = ConfigCenter.Instance.GetConfigInt(ConfigType.TradeNew_Command, "command_distribute_way", 1);
                    }
                    else
                    {
                        // Still reads the first item of the whole list, so with the flag set every
                        // product shares one batch number.
                        batchNo = distributeItems.FirstOrDefault().Command_Batch_No;//获取批量调仓时指令下发的批号
                        commDir = distributeItems.FirstOrDefault().Command_Model;
                    }
                    //按照证券代码分组
                    var infosGroupbyStockAndOperator = pkcodeGroup.GroupBy(p => new { p.Stock_Code_No });
                    // Splits the product's items by code. The resulting product and code pairs are
                    // the same as in the operator branch; only the batch numbering differs.
                    foreach (var itemGroup in infosGroupbyStockAndOperator)
                    {
                        // Per-group builders, chunking and reset follow the operator branch line
                        // for line.
                        StringBuilder products = new StringBuilder();
                        StringBuilder accos = new StringBuilder();
                        StringBuilder groups = new StringBuilder();
                        StringBuilder switchCommExecutor = new StringBuilder();
                        StringBuilder exchNoStr = new StringBuilder();
                        StringBuilder stockCodeStr = new StringBuilder();
                        StringBuilder dirstr = new StringBuilder();
                        StringBuilder limitPriceStr = new StringBuilder();
                        StringBuilder actualLimitPriceStr = new StringBuilder();
                        StringBuilder commQtyStr = new StringBuilder();
                        StringBuilder commAmtStr = new StringBuilder();
                        StringBuilder distribQtyStr = new StringBuilder();
                        string addRemarkInfos = "";
                        StringBuilder commandInfos = new StringBuilder();
                        int infoCount = 0;
                        int switchCommandNo=0;
                        if(!haveCommandBatchNo)
                        {
                            // One fresh switch command number per product and code pair.
                            switchCommandNo = CommomDC.Ins.GetBizBatchNo(BizNoType.switchcomm_no);//获取调仓指令号
                        }
                        else
                        {
                            // With the flag set, the first item of this pair supplies the number
                            // for all its lines.
                            switchCommandNo = itemGroup.FirstOrDefault().Switch_Command_No;//批量调仓指令没有匹配的下单指令
                        }
                        foreach (var info in itemGroup)
                        {
                            // Counts skipped items too, so the 30-line cut follows the same trace
                            // as the operator branch.
                            infoCount++;
                            // The rate is fetched before the quantity check, so a skipped item
                            // still triggers a lookup.
                            double rate = HKRateDC.Ins.GetRate(new AccountKey(info.AccountInfo.Product_No, info.AccountInfo.AssetAccoNo, info.AccountInfo.Exch_group_No), info.Exchange_No, info.Command_Dir, "CNY");
                            if (info.Command_Qty <= 0) { continue; }
                            products.AppendFormat(temp, info.AccountDetailData.Product.No);//产品
                            accos.AppendFormat(temp, info.AccountDetailData.AssetAccount.No);//账户
                            groups.AppendFormat(temp, info.AccountDetailData.ExchGroup.No);//组
                            switchCommExecutor.AppendFormat(temp, info.CommandOperator.OperatorNo);//调仓指令执行人
                            exchNoStr.AppendFormat(temp, info.Exchange_No);//交易所
                            stockCodeStr.AppendFormat(temp, info.Stock_Code);//合约代码
                            dirstr.AppendFormat(temp, info.Command_Dir.ToString());//买卖方向
                            commQtyStr.AppendFormat(temp, info.Command_Qty.ToString());//调仓指令数量
                            // The amount is converted by the item's own rate, so lines in one
                            // request may use different rates.
                            commAmtStr.AppendFormat(temp, (info.Command_Amt / rate).ToString());//调仓指令金额
                            distribQtyStr.AppendFormat(temp, info.Command_Qty);//指令匹配交易数量
                            actualLimitPriceStr.AppendFormat(temp, (info.Command_Price / rate).ToString());//实际成交价格
                            limitPriceStr.AppendFormat(temp, info.Limit_Price.ToString());//调仓指令价格
                            commandInfos.AppendFormat(temp, switchCommandNo);//调仓指令号
                            //添加备注信息
                            if (!string.IsNullOrWhiteSpace(info.Remark_Info))
                            {
                                //获取备注，指令下达时加入 操作员工号 日期
                                addRemarkInfos = ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + info.Remark_Info + ";" + Environment.NewLine;
                            }
                            else
                            {
                                // Clears the remark, so the request keeps only the remark state of
                                // its last accepted line.
                                addRemarkInfos = "";
                            }
                            // Flushes at 30 counted items, as in the operator branch.
                            if (infoCount >= 30)
                            {
                                infoCount = 0;
                                // Dates and times are taken from the clock per request, so chunks
                                // built across a second or midnight boundary can differ.
                                RequesttdsecuL_3_78 tdLL378Buy = new RequesttdsecuL_3_78(ioper.CommonDTO)
                                {
                                    pd_no_str = products.ToString(),
                                    exch_group_no_str = groups.ToString(),
                                    asset_acco_no_str = accos.ToString(),
                                    comm_begin_date = Int32.Parse(DateTime.Now.Date.ToString("yyyyMMdd")),
                                    comm_end_date = Int32.Parse(param.CommandEndDate.Date.ToString("yyyyMMdd")),
                                    comm_begin_time = Int32.Parse(DateTime.Now.ToString("HHmmss")),
                                    comm_end_time = Int32.Parse(param.CommandEndDate.ToString("HHmmss")),
                                    disp_opor = ioper.CommonDTO.opor_no,
                                    switch_comm_executor_str = switchCommExecutor.ToString(),
                                    comm_oper_way = "87",
                                    exch_no_str = exchNoStr.ToString(),
                                    stock_code_str = stockCodeStr.ToString(),
                                    comm_dir_str = dirstr.ToString(),
                                    limit_price_str = limitPriceStr.ToString(),
                                    limit_actual_price_str = actualLimitPriceStr.ToString(),
                                    comm_qty_str = commQtyStr.ToString(),
                                    comm_amt_str = commAmtStr.ToString(),
                                    distribute_qty_str = distribQtyStr.ToString(),
                                    comm_model = commDir,
                                    acco_concat_info = param.IsAddFreeMargin.ToString(),
                                    remark_info = addRemarkInfos,
                                    comm_batch_no = batchNo,//指令批号
                                    switch_comm_no_str = commandInfos.ToString()//调仓指令号
                                };
                                // Logged before being added here; the order does not change the
                                // list contents.
                                WELVAVEX.Client.Commom.LogHelper.Logger.Debug(string.Format(tdLL378Buy.comm_oper_way + "新产品调仓指令下达,账户:{0},市场:{1},证券代码:{2},指令批号:{3},指令方向:{4},指令限价:{5},指令数量:{6},指令金额:{7},指令开始日期:{8},指令结束日期:{9},指令开始时间:{10},指令结束时间:{11},调仓指令序号:{12},分发操作员:{13},调仓指令执行人:{14},指令实际限价:{15},指令模式:{16},可用计算是否加上可用保证金:{17}",
                                 tdLL378Buy.pd_no_str + "_" + tdLL378Buy.asset_acco_no_str + "_" + tdLL378Buy.exch_group_no_str, tdLL378Buy.exch_no_str, tdLL378Buy.stock_code_str, tdLL378Buy.comm_batch_no, tdLL378Buy.comm_dir_str, tdLL378Buy.limit_price_str, tdLL378Buy.comm_qty_str, tdLL378Buy.comm_amt_str, tdLL378Buy.comm_begin_date, tdLL378Buy.comm_end_date, tdLL378Buy.comm_begin_time, tdLL378Buy.comm_end_time, tdLL378Buy.switch_comm_no_str, tdLL378Buy.disp_opor, tdLL378Buy.switch_comm_executor_str, tdLL378Buy.limit_actual_price_str, tdLL378Buy.comm_model, param.IsAddFreeMargin));
                                requestList.Add(tdLL378Buy);
                                // Fresh builders for the next chunk of the same pair, which keeps
                                // the same switch command number.
                                products = new StringBuilder();
                                accos = new StringBuilder();
                                groups = new StringBuilder();
                                switchCommExecutor = new StringBuilder();
                                exchNoStr = new StringBuilder();
                                stockCodeStr = new StringBuilder();
                                dirstr = new StringBuilder();
                                limitPriceStr = new StringBuilder();
                                actualLimitPriceStr = new StringBuilder();
                                commQtyStr = new StringBuilder();
                                commAmtStr = new StringBuilder();
                                distribQtyStr = new StringBuilder();
                                commandInfos = new StringBuilder();
                                addRemarkInfos = "";
                            }
                        }
                        // The trailing request holds whatever lines came after the last full
                        // chunk.
                        RequesttdsecuL_3_78 tdLL378Buy1 = new RequesttdsecuL_3_78(ioper.CommonDTO)
                        {
                            pd_no_str = products.ToString(),
                            exch_group_no_str = groups.ToString(),
                            asset_acco_no_str = accos.ToString(),
                            comm_begin_date = Int32.Parse(DateTime.Now.Date.ToString("yyyyMMdd")),
                            comm_end_date = Int32.Parse(param.CommandEndDate.Date.ToString("yyyyMMdd")),
                            comm_begin_time = Int32.Parse(DateTime.Now.ToString("HHmmss")),
                            comm_end_time = Int32.Parse(param.CommandEndDate.ToString("HHmmss")),
                            disp_opor = ioper.CommonDTO.opor_no,
                            switch_comm_executor_str = switchCommExecutor.ToString(),
                            comm_oper_way = "87",
                            exch_no_str = exchNoStr.ToString(),
                            stock_code_str = stockCodeStr.ToString(),
                            comm_dir_str = dirstr.ToString(),
                            limit_price_str = limitPriceStr.ToString(),
                            limit_actual_price_str = actualLimitPriceStr.ToString(),
                            comm_qty_str = commQtyStr.ToString(),
                            comm_amt_str = commAmtStr.ToString(),
                            distribute_qty_str = distribQtyStr.ToString(),
                            comm_model = commDir,
                            acco_concat_info = param.IsAddFreeMargin.ToString(),
                            remark_info = addRemarkInfos,
                            comm_batch_no = batchNo,//指令批号
                            switch_comm_no_str = commandInfos.ToString()//调仓指令号
                        };
                        // Logged even when no line was added since the last flush.
                        WELVAVEX.Client.Commom.LogHelper.Logger.Debug(string.Format(tdLL378Buy1.comm_oper_way + "新产品调仓指令下达,账户:{0},市场:{1},证券代码:{2},指令批号:{3},指令方向:{4},指令限价:{5},指令数量:{6},指令金额:{7},指令开始日期:{8},指令结束日期:{9},指令开始时间:{10},指令结束时间:{11},调仓指令序号:{12},分发操作员:{13},调仓指令执行人:{14},指令实际限价:{15},指令模式:{16},可用计算是否加上可用保证金:{17}",
                         tdLL378Buy1.pd_no_str + "_" + tdLL378Buy1.asset_acco_no_str + "_" + tdLL378Buy1.exch_group_no_str, tdLL378Buy1.exch_no_str, tdLL378Buy1.stock_code_str, tdLL378Buy1.comm_batch_no, tdLL378Buy1.comm_dir_str, tdLL378Buy1.limit_price_str, tdLL378Buy1.comm_qty_str, tdLL378Buy1.comm_amt_str, tdLL378Buy1.comm_begin_date, tdLL378Buy1.comm_end_date, tdLL378Buy1.comm_begin_time, tdLL378Buy1.comm_end_time, tdLL378Buy1.switch_comm_no_str, tdLL378Buy1.disp_opor, tdLL378Buy1.switch_comm_executor_str, tdLL378Buy1.limit_actual_price_str, tdLL378Buy1.comm_model, param.IsAddFreeMargin));
                        // An empty trailing request is dropped here, as in the operator branch.
                        if (products.Length > 0)
                        {
                            requestList.Add(tdLL378Buy1);
                        }
                    }
                }
            }
            else if (commdistway == (int)CommandDistributeWay.matchalgrithrm)//按照匹配算法,只能一个匹配批次
            {
                //按照证券代码合并指令
                var infosGroupbyPankou = distributeItems.GroupBy(p => new { p.Stock_Code_No });
                // Groups by code first. Without the flag, each code draws its own batch number, so
                // all products trading one code share a batch.
                foreach (var pkcodeGroup in infosGroupbyPankou)
                {
                    // Batch number and command model are set per code group.
                    int batchNo = 0;
                    int commDir = 0;
                    if (!haveCommandBatchNo)//逐笔调仓时，没有指令批号，直接原来获取指令批号
                    {
                        // One fresh batch number per code.
                        batchNo = CommomDC.Ins.GetBizBatchNo(BizNoType.commbatch_no);
                        commDir = ConfigCenter.Instance.GetConfigInt(ConfigType.TradeNew_Command, "command_distribute_way", 1);
                    }
                    else
                    {
                        // With the flag set, every code shares the first item's batch number from
                        // the whole list.
                        batchNo = distributeItems.FirstOrDefault().Command_Batch_No;//获取批量调仓时指令下发的批号
                        commDir = distributeItems.FirstOrDefault().Command_Model;
                    }
                    //按照产品分组
                    var infosGroupbyStockAndOperator = pkcodeGroup.GroupBy(p => new { p.AccountDetailData.Product.No });
                    // Splits each code's items by product. Pairs again match the other branches;
                    // three codes held by two products give 3 batch numbers and 6 switch command
                    // numbers.
                    foreach (var itemGroup in infosGroupbyStockAndOperator)
                    {
                        StringBuilder products = new StringBuilder();
                        StringBuilder accos = new StringBuilder();
                        StringBuilder groups = new StringBuilder();
                        StringBuilder switchCommExecutor = new StringBuilder();
                        StringBuilder exchNoStr = new StringBuilder();
                        StringBuilder stockCodeStr = new StringBuilder();
                        StringBuilder dirstr = new StringBuilder();
                        StringBuilder limitPriceStr = new StringBuilder();
                        StringBuilder actualLimitPriceStr = new StringBuilder();
                        StringBuilder commQtyStr = new StringBuilder();
                        StringBuilder commAmtStr = new StringBuilder();
                        StringBuilder distribQtyStr = new StringBuilder();
                        string addRemarkInfos = "";
                        StringBuilder commandInfos = new StringBuilder();
                        int infoCount = 0;
                        int switchCommandNo = 0;
                        if(!haveCommandBatchNo)
                        {
                            // One fresh switch command number per code and product pair.
                            switchCommandNo = CommomDC.Ins.GetBizBatchNo(BizNoType.switchcomm_no);//获取调仓指令号
                        }
                        else
                        {
                            // With the flag set, the pair's first item supplies the switch command
                            // number.
                            switchCommandNo = itemGroup.FirstOrDefault().Switch_Command_No;//批量调仓指令没有匹配的下单指令
                        }
                        foreach (var info in itemGroup)
                        {
                            // Zero-quantity items count here as in the other branches.
                            infoCount++;
                            // Per-item rate for converting amount and actual price.
                            double rate = HKRateDC.Ins.GetRate(new AccountKey(info.AccountInfo.Product_No, info.AccountInfo.AssetAccoNo, info.AccountInfo.Exch_group_No), info.Exchange_No, info.Command_Dir, "CNY");
                            // Items with no positive quantity are left out of every list.
                            if (info.Command_Qty <= 0) { continue; }
                            products.AppendFormat(temp, info.AccountDetailData.Product.No);//产品
                            accos.AppendFormat(temp, info.AccountDetailData.AssetAccount.No);//账户
                            groups.AppendFormat(temp, info.AccountDetailData.ExchGroup.No);//组
                            switchCommExecutor.AppendFormat(temp, info.CommandOperator.OperatorNo);//调仓指令执行人
                            exchNoStr.AppendFormat(temp, info.Exchange_No);//交易所
                            stockCodeStr.AppendFormat(temp, info.Stock_Code);//合约代码
                            dirstr.AppendFormat(temp, info.Command_Dir.ToString());//买卖方向
                            commQtyStr.AppendFormat(temp, info.Command_Qty.ToString());//调仓指令数量
                            // The same rate division as the other branches, with the same
                            // culture-dependent text.
                            commAmtStr.AppendFormat(temp, (info.Command_Amt / rate).ToString());//调仓指令金额
                            distribQtyStr.AppendFormat(temp, info.Command_Qty);//指令匹配交易数量
                            actualLimitPriceStr.AppendFormat(temp, (info.Command_Price / rate).ToString());//实际成交价格
                            limitPriceStr.AppendFormat(temp, info.Limit_Price.ToString());//调仓指令价格
                            // The pair's number is repeated once per accepted line.
                            commandInfos.AppendFormat(temp, switchCommandNo);//调仓指令号
                            //添加备注信息
                            if (!string.IsNullOrWhiteSpace(info.Remark_Info))
                            {
                                //获取备注，指令下达时加入 操作员工号 日期
                                addRemarkInfos = ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + info.Remark_Info + ";" + Environment.NewLine;
                            }
                            else
                            {
                                // Clears the remark for an item without one.
                                addRemarkInfos = "";
                            }
                            // Flushes at 30 counted items.
                            if (infoCount >= 30)
                            {
                                infoCount = 0;
                                // comm_remark_info is set after construction, so the object
                                // initializer itself matches the other branches.
                                RequesttdsecuL_3_78 tdLL378Buy = new RequesttdsecuL_3_78(ioper.CommonDTO)
                                {
                                    pd_no_str = products.ToString(),
                                    exch_group_no_str = groups.ToString(),
                                    asset_acco_no_str = accos.ToString(),
                                    comm_begin_date = Int32.Parse(DateTime.Now.Date.ToString("yyyyMMdd")),
                                    comm_end_date = Int32.Parse(param.CommandEndDate.Date.ToString("yyyyMMdd")),
                                    comm_begin_time = Int32.Parse(DateTime.Now.ToString("HHmmss")),
                                    comm_end_time = Int32.Parse(param.CommandEndDate.ToString("HHmmss")),
                                    disp_opor = ioper.CommonDTO.opor_no,
                                    switch_comm_executor_str = switchCommExecutor.ToString(),
                                    comm_oper_way = "87",
                                    exch_no_str = exchNoStr.ToString(),
                                    stock_code_str = stockCodeStr.ToString(),
                                    comm_dir_str = dirstr.ToString(),
                                    limit_price_str = limitPriceStr.ToString(),
                                    limit_actual_price_str = actualLimitPriceStr.ToString(),
                                    comm_qty_str = commQtyStr.ToString(),
                                    comm_amt_str = commAmtStr.ToString(),
                                    distribute_qty_str = distribQtyStr.ToString(),
                                    comm_model = commDir,
                                    acco_concat_info = param.IsAddFreeMargin.ToString(),
                                    remark_info = addRemarkInfos,
                                    comm_batch_no = batchNo,//指令批号
                                    switch_comm_no_str = commandInfos.ToString()//调仓指令号
                                };
                                //添加匹配算法
                                tdLL378Buy.comm_remark_info = JSONHelper.CommandParamToJSON(null, null, 0, 0, 0, 0, "混合", param.QtyTypeInfo.Name_type, param.Volume != 0 ? param.Volume.ToString() : null, "%", param.AlloTypeInfo.Name_type, 0, 0);
                                // The JSON block in comm_remark_info is set before logging but is
                                // not part of the log line. Volume is passed as null when it is
                                // zero.
                                WELVAVEX.Client.Commom.LogHelper.Logger.Debug(string.Format(tdLL378Buy.comm_oper_way + "新产品调仓指令下达,账户:{0},市场:{1},证券代码:{2},指令批号:{3},指令方向:{4},指令限价:{5},指令数量:{6},指令金额:{7},指令开始日期:{8},指令结束日期:{9},指令开始时间:{10},指令结束时间:{11},调仓指令序号:{12},分发操作员:{13},调仓指令执行人:{14},指令实际限价:{15},指令模式:{16},可用计算是否加上可用保证金:{17}",
                                 tdLL378Buy.pd_no_str + "_" + tdLL378Buy.asset_acco_no_str + "_" + tdLL378Buy.exch_group_no_str, tdLL378Buy.exch_no_str, tdLL378Buy.stock_code_str, tdLL378Buy.comm_batch_no, tdLL378Buy.comm_dir_str, tdLL378Buy.limit_price_str, tdLL378Buy.comm_qty_str, tdLL378Buy.comm_amt_str, tdLL378Buy.comm_begin_date, tdLL378Buy.comm_end_date, tdLL378Buy.comm_begin_time, tdLL378Buy.comm_end_time, tdLL378Buy.switch_comm_no_str, tdLL378Buy.disp_opor, tdLL378Buy.switch_comm_executor_str, tdLL378Buy.limit_actual_price_str, tdLL378Buy.comm_model, param.IsAddFreeMargin));
                                // Each full chunk in this branch carries the same JSON block,
                                // built from param.
                                requestList.Add(tdLL378Buy);
                                // Fresh builders; the switch command number stays the same for the
                                // pair's next chunk.
                                products = new StringBuilder();
                                accos = new StringBuilder();
                                groups = new StringBuilder();
                                switchCommExecutor = new StringBuilder();
                                exchNoStr = new StringBuilder();
                                stockCodeStr = new StringBuilder();
                                dirstr = new StringBuilder();
                                limitPriceStr = new StringBuilder();
                                actualLimitPriceStr = new StringBuilder();
                                commQtyStr = new StringBuilder();
                                commAmtStr = new StringBuilder();
                                distribQtyStr = new StringBuilder();
                                commandInfos = new StringBuilder();
                                addRemarkInfos = "";
                            }
                        }
                        // The trailing request is built even when empty, and gets the same JSON
                        // block below.
                        RequesttdsecuL_3_78 tdLL378Buy1 = new RequesttdsecuL_3_78(ioper.CommonDTO)
                        {
                            pd_no_str = products.ToString(),
                            exch_group_no_str = groups.ToString(),
                            asset_acco_no_str = accos.ToString(),
                            comm_begin_date = Int32.Parse(DateTime.Now.Date.ToString("yyyyMMdd")),
                            comm_end_date = Int32.Parse(param.CommandEndDate.Date.ToString("yyyyMMdd")),
                            comm_begin_time = Int32.Parse(DateTime.Now.ToString("HHmmss")),
                            comm_end_time = Int32.Parse(param.CommandEndDate.ToString("HHmmss")),
                            disp_opor = ioper.CommonDTO.opor_no,
                            switch_comm_executor_str = switchCommExecutor.ToString(),
                            comm_oper_way = "87",
                            exch_no_str = exchNoStr.ToString(),
                            stock_code_str = stockCodeStr.ToString(),
                            comm_dir_str = dirstr.ToString(),
                            limit_price_str = limitPriceStr.ToString(),
                            limit_actual_price_str = actualLimitPriceStr.ToString(),
                            comm_qty_str = commQtyStr.ToString(),
                            comm_amt_str = commAmtStr.ToString(),
                            distribute_qty_str = distribQtyStr.ToString(),
                            comm_model = commDir,
                            acco_concat_info = param.IsAddFreeMargin.ToString(),
                            remark_info = addRemarkInfos,
                            comm_batch_no = batchNo,//指令批号
                            switch_comm_no_str = commandInfos.ToString() //调仓指令号
                        };
                        //添加匹配算法
                        tdLL378Buy1.comm_remark_info = JSONHelper.CommandParamToJSON(null, null, 0, 0, 0, 0, "混合", param.QtyTypeInfo.Name_type, param.Volume != 0 ? param.Volume.ToString() : null, "%", param.AlloTypeInfo.Name_type, 0, 0);

                        // Logs the trailing request whether or not it will be added.
                        WELVAVEX.Client.Commom.LogHelper.Logger.Debug(string.Format(tdLL378Buy1.comm_oper_way + "新产品调仓指令下达,账户:{0},市场:{1},证券代码:{2},指令批号:{3},指令方向:{4},指令限价:{5},指令数量:{6},指令金额:{7},指令开始日期:{8},指令结束日期:{9},指令开始时间:{10},指令结束时间:{11},调仓指令序号:{12},分发操作员:{13},调仓指令执行人:{14},指令实际限价:{15},指令模式:{16},可用计算是否加上可用保证金:{17}",
                         tdLL378Buy1.pd_no_str + "_" + tdLL378Buy1.asset_acco_no_str + "_" + tdLL378Buy1.exch_group_no_str, tdLL378Buy1.exch_no_str, tdLL378Buy1.stock_code_str, tdLL378Buy1.comm_batch_no, tdLL378Buy1.comm_dir_str, tdLL378Buy1.limit_price_str, tdLL378Buy1.comm_qty_str, tdLL378Buy1.comm_amt_str, tdLL378Buy1.comm_begin_date, tdLL378Buy1.comm_end_date, tdLL378Buy1.comm_begin_time, tdLL378Buy1.comm_end_time, tdLL378Buy1.switch_comm_no_str, tdLL378Buy1.disp_opor, tdLL378Buy1.switch_comm_executor_str, tdLL378Buy1.limit_actual_price_str, tdLL378Buy1.comm_model, param.IsAddFreeMargin));
                        // Only a trailing request with at least one line is kept.
                        if (products.Length > 0)
                        {
                            requestList.Add(tdLL378Buy1);
                        }
                    }
                }
            }
            // Returns requests in group order, then chunk order within each group.
            return requestList;
        }
    }
}
