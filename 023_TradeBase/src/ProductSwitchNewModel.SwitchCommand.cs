/*
 * Turns a list of product-switch distribution rows into one or more instruction requests of type
 * RequesttdsecuL_3_77, packing each row's fields into parallel semicolon-terminated strings. A
 * client setting, command_batch_way, picks the split: mode 1 puts every row in one request, mode 2
 * makes one request per product number, and mode 4 makes one per Stock_Code_No. Each request gets
 * its own batch number, and each row its own sequence number, both drawn from CommomDC counters.
 * Prices and amounts are divided by the account's exchange rate from HKRateDC before packing, and
 * the current switch parameters add the end date, the margin flag and a JSON remark. Every built
 * request is logged at debug level and returned in build order.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract.NewRequest;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Model;
using WELVAVEX.Client.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.Model;

namespace TradeBase
{
    public partial class ProductSwitchNewModel
    {
        /// <summary>
        /// The infos argument is not read here; only distributeItems feeds the requests. A null
        /// distributeItems throws once the chosen branch enumerates or groups it. An empty one
        /// gives one request full of empty strings in mode 1, and an empty result in modes 2 and 4.
        /// </summary>
        public List<RequesttdsecuL_3_77> GetSwitchCommand(List<ProductSwitchDistributeModel> infos, List<ProductSwitchDistributeModel> distributeItems)
        {
            // Requests are appended in the order they are built, so callers get them in group
            // order.
            List<RequesttdsecuL_3_77> comms = new List<RequesttdsecuL_3_77>();

            // Read once and shared by every request, so all requests carry the same operator
            // context via CommonDTO.
            var operData = OperatorManager.Instance.GetOperatorInfo();
            // The same parameter snapshot serves all groups, so every request in one call shares
            // the end date, the margin flag and the allocation settings.
            ProductSwitchNewParam param1 = ProductSwitchParamNewCenter.GetInstance().GetParam();
            // Each value gets a trailing semicolon, so two rows on exchanges 1 and 2 give "1;2;".
            // The same position in every string refers to the same row.
            var distributeProduct = "{0};";

            // Only the values 1, 2 and 4 are handled. Any other value, such as 0 or 3, matches no
            // branch, and the method returns an empty list.
            var batch_way = ConfigCenter.Instance.GetConfigInt(ConfigType.客户端基础设置, "command_batch_way");

            // Mode 1 packs every distribution row into a single request.
            if (batch_way == 1)
            {
                // Declared outside the region and set from req, so the log and Add below read the
                // finished request.
                RequesttdsecuL_3_77 reqComm;
                // Drawn once before the loop, so the whole single request shares one batch number.
                int batchCommNo = CommomDC.Ins.GetBizBatchNo(BizNoType.网上委托批次);

                #region 网络层赋值
                // Each builder collects one column of the request. All of them must be appended in
                // the same loop pass, or the positions would no longer line up row by row.
                var exchangeStr = new StringBuilder();
                var stockCodeStr = new StringBuilder();
                var commDirStr = new StringBuilder();
                var limitPrice = new StringBuilder();
                var limitActualPrice = new StringBuilder();
                var commQtyStr = new StringBuilder();
                var commAmtStr = new StringBuilder();
                var distributeQty = new StringBuilder();

                StringBuilder switchSN = new StringBuilder();
                StringBuilder operNo = new StringBuilder();
                StringBuilder pdNo = new StringBuilder();

                string remark = "";
                // Rows are packed in list order, and that order fixes their position in every
                // semicolon list.
                foreach (var distributeItem in distributeItems)
                {
                    // A separate counter gives each row its own sequence number, stored at that
                    // row's position in switch_comm_no_str.
                    var comm_no = CommomDC.Ins.GetBizBatchNo(BizNoType.网上委托接口编号);
                    //获取账户货币的汇率
                    var rate = HKRateDC.Ins.GetRate(new AccountKey(distributeItem.AccountInfo.Product_No, distributeItem.AccountInfo.AssetAccoNo, distributeItem.AccountInfo.Exch_group_No),
                        distributeItem.Exchange_No, distributeItem.Command_Dir, "CNY");

                    // The rate lookup above uses the row's account key, exchange and direction
                    // with the target currency "CNY", so two rows on one exchange can still get
                    // different rates.
                    exchangeStr.AppendFormat(distributeProduct, distributeItem.Exchange_No);
                    stockCodeStr.AppendFormat(distributeProduct, distributeItem.Stock_Code);//证券代码
                    commDirStr.AppendFormat(distributeProduct, distributeItem.Command_Dir);
                    // The limit price is packed as given, not divided by the rate, unlike the
                    // actual price on the next line.
                    limitPrice.AppendFormat(distributeProduct, distributeItem.Limit_Price + "");//HK报价放大转化，计算汇率
                    // The command price is divided by the rate before packing, so a price of 10
                    // with a rate of 0.5 is packed as "20;".
                    limitActualPrice.AppendFormat(distributeProduct, (distributeItem.Command_Price / rate) + "");
                    commQtyStr.AppendFormat(distributeProduct, distributeItem.Command_Qty);//原始数量
                    // The amount is converted the same way: an amount of 1000 with a rate of 0.5
                    // is packed as "2000;".
                    commAmtStr.AppendFormat(distributeProduct, (distributeItem.Command_Amt / rate) + "");//HK转为人民币金额
                    // The same Command_Qty goes into both comm_qty_str and distribute_qty_str, so
                    // the two lists are equal when the request is built.
                    distributeQty.AppendFormat(distributeProduct, distributeItem.Command_Qty);//判断已分发参数，分2次（正在分发，已分发），

                    // A row's position in switch_comm_no_str matches its position in every other
                    // list.
                    switchSN.AppendFormat(distributeProduct, comm_no);
                    operNo.AppendFormat(distributeProduct, distributeItem.CommandOperator.OperatorNo);
                    pdNo.AppendFormat(distributeProduct, distributeItem.AccountInfo.Product_No);
                    // Each pass overwrites remark, so only the last row counts. If that row's
                    // remark is blank, remark becomes "" even when earlier rows had text. A
                    // non-blank remark becomes the user name, today's yyyyMMdd, the text, a
                    // semicolon and a newline.
                    remark = !string.IsNullOrWhiteSpace(distributeItem.Remark_Info) ? (ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + distributeItem.Remark_Info + ";") + System.Environment.NewLine : "";
                }
                #endregion
                #region 序内一个批次产生
                // The dates and times are turned into integers by int.Parse on formatted text.
                // HHmmss loses its leading zero, so 09:05:03 becomes 90503. The end values come
                // from param1.CommandEndDate, while the start values come from the clock at build
                // time.
                RequesttdsecuL_3_77 req = new RequesttdsecuL_3_77(operData.CommonDTO)//27指令下达77.OPERATOR_NO操作员号;PRODUCT_NO产品代码;ASSET_NO资金账号;APCODE内外部账户类型
                {
                    pd_no_str = pdNo.ToString(),//产品号
                    comm_batch_no = batchCommNo,//指令批号
                    comm_begin_date = int.Parse(DateTime.Now.Date.ToString("yyyyMMdd")),//指令起始日期	9
                    comm_end_date = int.Parse(param1.CommandEndDate.Date.ToString("yyyyMMdd")),//指令截止日期	9
                    comm_begin_time = int.Parse(DateTime.Now.ToString("HHmmss")),// 指令开始时间	9
                    comm_end_time = int.Parse(param1.CommandEndDate.ToString("HHmmss")),//指令截止时间	9
                    switch_comm_no_str = switchSN.ToString(),//指令序号字符串    
                    disp_opor_str = operNo.ToString(),//分发操作员字符串
                    comm_oper_way = "87",//指令下达方式	9
                    exch_no_str = exchangeStr.ToString(),//交易市场字符串
                    stock_code_str = stockCodeStr.ToString(),//证券代码字符串
                    comm_dir_str = commDirStr.ToString(),//指令方向字符串
                    limit_price_str = limitPrice.ToString(),//指令限价字符串
                    limit_actual_price_str = limitActualPrice.ToString(),
                    comm_qty_str = commQtyStr.ToString(),//指令数量字符串      
                    comm_amt_str = commAmtStr.ToString(),//指令金额字符串     
                    distribute_qty_str = distributeQty.ToString(),//已分发数量字符串
                    comm_model = ConfigCenter.Instance.GetConfigInt(ConfigType.客户端基础设置, "command_distribute_way"),//临时字段（指令模式）
                    acco_concat_info = param1.IsAddFreeMargin + "",//临时字段（可用金额计算方式）
                    remark_info = remark,//备注
                };
                // Set after the initializer because it reuses the finished direction list.
                // qtyRation is null when Volume is 0; otherwise it is Volume's text, paired with
                // rationType "%".
                req.comm_remark_info = JSONHelper.CommandParamToJSON(null, null, 0, 0, 0, 0, commDirStr.ToString(),
                        compSaveType: param1.QtyTypeInfo.Name_type,
                        qtyRation: param1.Volume != 0 ? param1.Volume.ToString() : null,
                        rationType: "%", alloType: param1.AlloTypeInfo.Name_type);

                // reqComm and req point to the same object, so the log below shows exactly what is
                // added.
                reqComm = req;
                // The format's placeholders 0 to 17 match the following arguments in order. Adding
                // or removing a field means renumbering, because an index past the argument count
                // makes string.Format throw.
                LogHelper.Logger.Debug(string.Format(reqComm.comm_oper_way + "新产品调仓指令下达77,账户:{0},市场:{1},证券代码:{2},指令批号:{3},指令方向:{4},指令限价:{5},指令数量:{6},指令金额:{7},指令开始日期:{8},指令结束日期:{9},指令开始时间:{10},指令结束时间:{11},调仓指令序号:{12},分发操作员:{13},已分发数量:{14},指令实际限价:{15},指令模式:{16},可用计算是否加上可用保证金:{17}",
                   reqComm.pd_no_str, //账户
                    reqComm.exch_no_str,//交易市场
                     reqComm.stock_code_str,//证券代码
                 reqComm.comm_batch_no,
                     reqComm.comm_dir_str,//指令方向
                  reqComm.limit_price_str,            //限价价格
                  reqComm.comm_qty_str,//原始数量
                  reqComm.comm_amt_str,
                  reqComm.comm_begin_date,//开始日期
                  reqComm.comm_end_date,//结束日期
                  reqComm.comm_begin_time,//开始时间
                  reqComm.comm_end_time,//结束时间
                  reqComm.switch_comm_no_str,//指令序号

                     reqComm.disp_opor_str,//已经下达指令操作员
                     reqComm.distribute_qty_str,//已分发
                     reqComm.limit_actual_price_str,
                     reqComm.comm_model,
                     param1.IsAddFreeMargin
                    ));
                // Mode 1 adds exactly one request, even when distributeItems is empty.
                comms.Add(reqComm);
                #endregion

            }
            else if (batch_way == 2)
            {
                // The anonymous-type key compares by value, so rows with the same Product_No share
                // a group. GroupBy keeps the order in which keys first appear, and the row order
                // within each group, so requests follow the first appearance of each product.
                var pdprops = distributeItems.GroupBy(p => new { p.AccountInfo.Product_No });
                foreach (var pdinfo in pdprops)
                {
                    // A new batch number is drawn for each product group, so each request in mode
                    // 2 has its own batch.
                    int batchCommNo = CommomDC.Ins.GetBizBatchNo(BizNoType.网上委托批次);

                    #region 网络层赋值
                    // The builders are created inside the group loop, so each request holds only
                    // its own product's rows and no text from the group before.
                    var exchangeStr = new StringBuilder();
                    var stockCodeStr = new StringBuilder();
                    var commDirStr = new StringBuilder();
                    var limitPrice = new StringBuilder();
                    var limitActualPrice = new StringBuilder();
                    var commQtyStr = new StringBuilder();
                    var commAmtStr = new StringBuilder();
                    var distributeQty = new StringBuilder();

                    StringBuilder switchSN = new StringBuilder();
                    StringBuilder operNo = new StringBuilder();
                    StringBuilder pdNo = new StringBuilder();

                    string remark = "";
                    // Rows are packed in their original order within the group, keeping the
                    // positions aligned across all lists.
                    foreach (var distributeItem in pdinfo)
                    {
                        // Sequence numbers are still drawn per row, so one group of three rows
                        // uses three numbers and one batch number.
                        var comm_no = CommomDC.Ins.GetBizBatchNo(BizNoType.网上委托接口编号);
                        //获取账户货币的汇率
                        var rate = HKRateDC.Ins.GetRate(new AccountKey(distributeItem.AccountInfo.Product_No, distributeItem.AccountInfo.AssetAccoNo, distributeItem.AccountInfo.Exch_group_No),
                            distributeItem.Exchange_No, distributeItem.Command_Dir, "CNY");

                        exchangeStr.AppendFormat(distributeProduct, distributeItem.Exchange_No);
                        stockCodeStr.AppendFormat(distributeProduct, distributeItem.Stock_Code);//证券代码
                        commDirStr.AppendFormat(distributeProduct, distributeItem.Command_Dir);
                        limitPrice.AppendFormat(distributeProduct, distributeItem.Limit_Price + "");//HK报价放大转化，计算汇率
                        // The same rate division as in mode 1 applies per row, each row with the
                        // rate for its own account key.
                        limitActualPrice.AppendFormat(distributeProduct, (distributeItem.Command_Price / rate) + "");
                        commQtyStr.AppendFormat(distributeProduct, distributeItem.Command_Qty);//原始数量
                        commAmtStr.AppendFormat(distributeProduct, (distributeItem.Command_Amt / rate) + "");//HK转为人民币金额
                        // Here too the quantity fills both the command-quantity and the
                        // distributed-quantity lists.
                        distributeQty.AppendFormat(distributeProduct, distributeItem.Command_Qty);//判断已分发参数，分2次（正在分发，已分发），

                        switchSN.AppendFormat(distributeProduct, comm_no);
                        operNo.AppendFormat(distributeProduct, distributeItem.CommandOperator.OperatorNo);
                        pdNo.AppendFormat(distributeProduct, distributeItem.AccountInfo.Product_No);
                        // Overwritten per row, so the request keeps only the last row's remark
                        // within this product group.
                        remark = !string.IsNullOrWhiteSpace(distributeItem.Remark_Info) ? (ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + distributeItem.Remark_Info + ";") + System.Environment.NewLine : "";
                    }
                    #endregion
                    #region 序内一个批次产生
                    // Apart from grouping, the request is built exactly as in mode 1. pd_no_str
                    // repeats the same product number once per row, for example "P1;P1;".
                    RequesttdsecuL_3_77 req = new RequesttdsecuL_3_77(operData.CommonDTO)//27指令下达77.OPERATOR_NO操作员号;PRODUCT_NO产品代码;ASSET_NO资金账号;APCODE内外部账户类型
                    {
                        pd_no_str = pdNo.ToString(),//产品号
                        comm_batch_no = batchCommNo,//指令批号
                        comm_begin_date = int.Parse(DateTime.Now.Date.ToString("yyyyMMdd")),//指令起始日期	9
                        comm_end_date = int.Parse(param1.CommandEndDate.Date.ToString("yyyyMMdd")),//指令截止日期	9
                        comm_begin_time = int.Parse(DateTime.Now.ToString("HHmmss")),// 指令开始时间	9
                        comm_end_time = int.Parse(param1.CommandEndDate.ToString("HHmmss")),//指令截止时间	9
                        switch_comm_no_str = switchSN.ToString(),//指令序号字符串    
                        disp_opor_str = operNo.ToString(),//分发操作员字符串
                        comm_oper_way = "87",//指令下达方式	9
                        exch_no_str = exchangeStr.ToString(),//交易市场字符串
                        stock_code_str = stockCodeStr.ToString(),//证券代码字符串
                        comm_dir_str = commDirStr.ToString(),//指令方向字符串
                        limit_price_str = limitPrice.ToString(),//指令限价字符串
                        limit_actual_price_str = limitActualPrice.ToString(),
                        comm_qty_str = commQtyStr.ToString(),//指令数量字符串      
                        comm_amt_str = commAmtStr.ToString(),//指令金额字符串     
                        distribute_qty_str = distributeQty.ToString(),//已分发数量字符串
                        comm_model = ConfigCenter.Instance.GetConfigInt(ConfigType.客户端基础设置, "command_distribute_way"),//临时字段（指令模式）
                        acco_concat_info = param1.IsAddFreeMargin + "",//临时字段（可用金额计算方式）
                        remark_info = remark,//备注
                    };
                    // The JSON direction list covers only this group's rows, because commDirStr is
                    // rebuilt for each group.
                    req.comm_remark_info = JSONHelper.CommandParamToJSON(null, null, 0, 0, 0, 0, commDirStr.ToString(),
                            compSaveType: param1.QtyTypeInfo.Name_type,
                            qtyRation: param1.Volume != 0 ? param1.Volume.ToString() : null,
                            rationType: "%", alloType: param1.AlloTypeInfo.Name_type);

                    // A new local per group, so each logged and added request is the one just
                    // built.
                    var reqComm = req;
                    // One debug entry per group, with the same 18-placeholder layout as mode 1.
                    LogHelper.Logger.Debug(string.Format(reqComm.comm_oper_way + "新产品调仓指令下达77,账户:{0},市场:{1},证券代码:{2},指令批号:{3},指令方向:{4},指令限价:{5},指令数量:{6},指令金额:{7},指令开始日期:{8},指令结束日期:{9},指令开始时间:{10},指令结束时间:{11},调仓指令序号:{12},分发操作员:{13},已分发数量:{14},指令实际限价:{15},指令模式:{16},可用计算是否加上可用保证金:{17}",
                       reqComm.pd_no_str, //账户
                        reqComm.exch_no_str,//交易市场
                         reqComm.stock_code_str,//证券代码
                     reqComm.comm_batch_no,
                         reqComm.comm_dir_str,//指令方向
                      reqComm.limit_price_str,            //限价价格
                      reqComm.comm_qty_str,//原始数量
                      reqComm.comm_amt_str,
                      reqComm.comm_begin_date,//开始日期
                      reqComm.comm_end_date,//结束日期
                      reqComm.comm_begin_time,//开始时间
                      reqComm.comm_end_time,//结束时间
                      reqComm.switch_comm_no_str,//指令序号

                         reqComm.disp_opor_str,//已经下达指令操作员
                         reqComm.distribute_qty_str,//已分发
                         reqComm.limit_actual_price_str,
                         reqComm.comm_model,
                         param1.IsAddFreeMargin
                        ));
                    #endregion
                    // One request is added per product group; an empty distributeItems adds none.
                    comms.Add(reqComm);

                }
            }
            else if (batch_way == 4)
            {
                // Mode 4 groups by Stock_Code_No, so one request may span several products, and
                // its pd_no_str can list different product numbers.
                var pdprops = distributeItems.GroupBy(p => new { p.Stock_Code_No });
                foreach (var stockInfo in pdprops)
                {
                    // Each security group gets its own batch number.
                    int batchCommNo = CommomDC.Ins.GetBizBatchNo(BizNoType.网上委托批次);

                    #region 网络层赋值
                    // Builders are rebuilt per security group, so columns never mix rows from
                    // different securities.
                    var exchangeStr = new StringBuilder();
                    var stockCodeStr = new StringBuilder();
                    var commDirStr = new StringBuilder();
                    var limitPrice = new StringBuilder();
                    var limitActualPrice = new StringBuilder();
                    var commQtyStr = new StringBuilder();
                    var commAmtStr = new StringBuilder();
                    var distributeQty = new StringBuilder();

                    StringBuilder switchSN = new StringBuilder();
                    StringBuilder operNo = new StringBuilder();
                    StringBuilder pdNo = new StringBuilder();

                    string remark = "";
                    // Rows keep their original order within the security group.
                    foreach (var distributeItem in stockInfo)
                    {
                        // Per-row sequence numbers continue from the same counter used by the
                        // other modes.
                        var comm_no = CommomDC.Ins.GetBizBatchNo(BizNoType.网上委托接口编号);
                        //获取账户货币的汇率
                        var rate = HKRateDC.Ins.GetRate(new AccountKey(distributeItem.AccountInfo.Product_No, distributeItem.AccountInfo.AssetAccoNo, distributeItem.AccountInfo.Exch_group_No),
                            distributeItem.Exchange_No, distributeItem.Command_Dir, "CNY");

                        exchangeStr.AppendFormat(distributeProduct, distributeItem.Exchange_No);
                        stockCodeStr.AppendFormat(distributeProduct, distributeItem.Stock_Code);//证券代码
                        commDirStr.AppendFormat(distributeProduct, distributeItem.Command_Dir);
                        limitPrice.AppendFormat(distributeProduct, distributeItem.Limit_Price + "");//HK报价放大转化，计算汇率
                        // Rows for the same security can sit under different accounts, so each row
                        // is divided by its own account's rate.
                        limitActualPrice.AppendFormat(distributeProduct, (distributeItem.Command_Price / rate) + "");
                        commQtyStr.AppendFormat(distributeProduct, distributeItem.Command_Qty);//原始数量
                        commAmtStr.AppendFormat(distributeProduct, (distributeItem.Command_Amt / rate) + "");//HK转为人民币金额
                        // The distributed-quantity list again copies Command_Qty.
                        distributeQty.AppendFormat(distributeProduct, distributeItem.Command_Qty);//判断已分发参数，分2次（正在分发，已分发），

                        switchSN.AppendFormat(distributeProduct, comm_no);
                        operNo.AppendFormat(distributeProduct, distributeItem.CommandOperator.OperatorNo);
                        pdNo.AppendFormat(distributeProduct, distributeItem.AccountInfo.Product_No);
                        // Only the last row of the security group decides the remark, which may
                        // come from any of the products in that group.
                        remark = !string.IsNullOrWhiteSpace(distributeItem.Remark_Info) ? (ConfigDataCenter.CurrentUserName + DateTime.Now.ToString("yyyyMMdd") + distributeItem.Remark_Info + ";") + System.Environment.NewLine : "";
                    }
                    #endregion
                    #region 序内一个批次产生
                    // Built the same way as in the other modes; only the set of rows differs.
                    RequesttdsecuL_3_77 req = new RequesttdsecuL_3_77(operData.CommonDTO)//27指令下达77.OPERATOR_NO操作员号;PRODUCT_NO产品代码;ASSET_NO资金账号;APCODE内外部账户类型
                    {
                        pd_no_str = pdNo.ToString(),//产品号
                        comm_batch_no = batchCommNo,//指令批号
                        comm_begin_date = int.Parse(DateTime.Now.Date.ToString("yyyyMMdd")),//指令起始日期	9
                        comm_end_date = int.Parse(param1.CommandEndDate.Date.ToString("yyyyMMdd")),//指令截止日期	9
                        comm_begin_time = int.Parse(DateTime.Now.ToString("HHmmss")),// 指令开始时间	9
                        comm_end_time = int.Parse(param1.CommandEndDate.ToString("HHmmss")),//指令截止时间	9
                        switch_comm_no_str = switchSN.ToString(),//指令序号字符串    
                        disp_opor_str = operNo.ToString(),//分发操作员字符串
                        comm_oper_way = "87",//指令下达方式	9
                        exch_no_str = exchangeStr.ToString(),//交易市场字符串
                        stock_code_str = stockCodeStr.ToString(),//证券代码字符串
                        comm_dir_str = commDirStr.ToString(),//指令方向字符串
                        limit_price_str = limitPrice.ToString(),//指令限价字符串
                        limit_actual_price_str = limitActualPrice.ToString(),
                        comm_qty_str = commQtyStr.ToString(),//指令数量字符串      
                        comm_amt_str = commAmtStr.ToString(),//指令金额字符串     
                        distribute_qty_str = distributeQty.ToString(),//已分发数量字符串
                        comm_model = ConfigCenter.Instance.GetConfigInt(ConfigType.客户端基础设置, "command_distribute_way"),//临时字段（指令模式）
                        acco_concat_info = param1.IsAddFreeMargin + "",//临时字段（可用金额计算方式）
                        remark_info = remark,//备注
                    };
                    // The remark JSON uses the direction list of this security group and the
                    // shared param1 settings.
                    req.comm_remark_info = JSONHelper.CommandParamToJSON(null, null, 0, 0, 0, 0, commDirStr.ToString(),
                            compSaveType: param1.QtyTypeInfo.Name_type,
                            qtyRation: param1.Volume != 0 ? param1.Volume.ToString() : null,
                            rationType: "%", alloType: param1.AlloTypeInfo.Name_type);

                    var reqComm = req;
                    // One debug entry per security group.
                    LogHelper.Logger.Debug(string.Format(reqComm.comm_oper_way + "新产品调仓指令下达77,账户:{0},市场:{1},证券代码:{2},指令批号:{3},指令方向:{4},指令限价:{5},指令数量:{6},指令金额:{7},指令开始日期:{8},指令结束日期:{9},指令开始时间:{10},指令结束时间:{11},调仓指令序号:{12},分发操作员:{13},已分发数量:{14},指令实际限价:{15},指令模式:{16},可用计算是否加上可用保证金:{17}",
                       reqComm.pd_no_str, //账户
                        reqComm.exch_no_str,//交易市场
                         reqComm.stock_code_str,//证券代码
                     reqComm.comm_batch_no,
                         reqComm.comm_dir_str,//指令方向
                      reqComm.limit_price_str,            //限价价格
                      reqComm.comm_qty_str,//原始数量
                      reqComm.comm_amt_str,
                      reqComm.comm_begin_date,//开始日期
                      reqComm.comm_end_date,//结束日期
                      reqComm.comm_begin_time,//开始时间
                      reqComm.comm_end_time,//结束时间
                      reqComm.switch_comm_no_str,//指令序号

                         reqComm.disp_opor_str,//已经下达指令操作员
                         reqComm.distribute_qty_str,//已分发
                         reqComm.limit_actual_price_str,
                         reqComm.comm_model,
                         param1.IsAddFreeMargin
                        ));
                    #endregion
                    // One request is added per distinct Stock_Code_No.
                    comms.Add(reqComm);

                }
            }
            // Empty when batch_way matched no branch, or when mode 2 or 4 received no rows.
            return comms;
        }
    }
}
