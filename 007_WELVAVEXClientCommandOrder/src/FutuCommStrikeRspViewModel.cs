/*
 * Shows the fills (executions) for a set of futures command ids as a grid collection. Init sends a
 * fill query and subscribes to the FutuCommIdListEventArg event. Each event stores a new id list
 * and queues another query. A reply goes from Instance_OnQueryReceived to ProcessQueryExecution,
 * which keeps only rows whose comm_id is in commandIds, builds display models from them and
 * replaces TraderInfos. commandIds is the state shared between the event handler and the reply
 * processing, so a query made before any event matches nothing.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.GridViewPlugin;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuCommStrikeRspViewModel : LDWindowViewModel
    {
        /// <summary>
        /// Ids whose fills are kept. It starts empty, so the first query from Init produces an
        /// empty grid until an id list arrives.
        /// </summary>
        List<ulong> commandIds = new List<ulong>();
        public FutuCommStrikeRspViewModel() : base()
        {

        }

        ObservableCollection<TradingInfo.TraderInfo> traderInfos = new ObservableCollection<TradingInfo.TraderInfo>();
        public ObservableCollection<TradingInfo.TraderInfo> TraderInfos
        {
            get { return traderInfos; }
            set
            {
                // Going through SetProperty raises the change notification for "TraderInfos", so a
                // bound grid picks up a replaced collection.
                SetProperty<ObservableCollection<TradingInfo.TraderInfo>>(ref traderInfos, value, "TraderInfos");
            }
        }

        public void Init()
        { 
           this.QueryExecution();

            // Subscribing after the first query means only later id lists trigger re-queries;
            // UnInit removes this same handler.
            this.EventAggregator.GetEvent<PubSubEvent<FutuCommIdListEventArg>>().Subscribe(this.SetCommandInputInfoByArgs);
        }

        public void SetCommandInputInfoByArgs(FutuCommIdListEventArg args)
        {
            if (args != null)
            {
                // The list is taken by reference, not copied. The re-query is queued on the
                // dispatcher rather than run inline.
                commandIds = args.CommIdList;
                base.Dispatcher.BeginInvoke(new Action(() => this.QueryExecution()), "SetCommandInputInfoByArgs", 78);
            }
        }

        private void GetTraderInfos(List<TraderInfoModel> aaa)
        {
            // The old collection is not edited in place. The whole set is rebuilt and assigned, so
            // the grid shows exactly the latest reply's matches.
            List<TraderInfo> temp = new List<TraderInfo>();
            foreach (var item in aaa)
            {
                TraderInfo tr = new TraderInfo(item);
                temp.Add(tr);
            }
            TraderInfos = new ObservableCollection<WELVAVEX.Client.TradingInfo.TraderInfo>(temp);
        }

        private bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null)
            {
                return false;
            }
            var userno = DataCenter.DC.AccountDC.Ins.OperatorSupportPdDC.GetAllowOperOporNoList();
            if (ConfigCenter.Instance.CanOrderOrther && !userno.Contains(obj.Operator_no))//可操作其他人指令
            {
                return false;
            }
            else if (!ConfigCenter.Instance.CanOrderOrther && obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)//只能操作自己指令
            {
                return false;
            }
            return true;
        }

        public void RefreshInfos()
        {
            // Clears the grid at once; rows come back through the fill query's reply.
            TraderInfos = new ObservableCollection<WELVAVEX.Client.TradingInfo.TraderInfo>();
            this.QueryExecution();
        }

        public override void UnInit()
        {
            // Unsubscribing stops later id lists from starting queries against a torn-down view
            // model.
            this.EventAggregator.GetEvent<PubSubEvent<FutuCommIdListEventArg>>().Unsubscribe(this.SetCommandInputInfoByArgs);
            base.UnInit();
        }

        #region 指令成交
        /// <summary>
        /// 查询成交返回 
        /// </summary>
        public void QueryExecution()
        {
            var op = OperatorManager.Instance.GetOperatorInfo();
            var req = new ReqFunctdfutuL_5_122DTO(op.CommonDTO);
            req.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(req.CommonDTO.function_code);
            req.co_no = req.CommonDTO.opor_co_no;//可以查操作员所在机构所有
            // Only rows in this one reply are filtered. If 500 rows come back and 3 carry a listed
            // comm_id, the grid shows 3 rows.
            req.row_count = 500;//一次取500条
            string reason;
            // The last argument, 5000, is passed through to AsyncSend. The failure text in reason
            // is not inspected here.
            op.TradeLogic.AsyncSend(req, out reason, Instance_OnQueryReceived, 5000);
        }
        void Instance_OnQueryReceived(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // The handler detaches itself from the request's callback list, so it runs only for
            // this reply.
            req.OnReceviedCallBack -= Instance_OnQueryReceived;
            ProcessQueryExecution(req, unpacker, req.OperatorID);

        }

        /// <summary>
        /// A failed reply changes nothing, and the grid keeps its current rows.
        /// </summary>
        void ProcessQueryExecution(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter packer, int operatorID)
        {
            if (req.IsSuccess)
            {
                // The rows are unpacked with a fresh request object that carries only the operator
                // id of the original request.
                var aaa = TrdFutuRpt.GetFunctdfutuL_5_122Models(new ReqBaseDTO() { OperatorID = operatorID }, packer);
                // Filtering, mapping and the final assignment of TraderInfos all happen inside
                // this dispatched delegate, so commandIds is read there rather than when the reply
                // arrived.
                this.myDispatachInvoke(() =>
                {
                    List<TraderInfoModel> tmpModels = new List<TraderInfoModel>();
                    int cmmgroupno = 0;
                    TraderInfoModel ms = null;

                    foreach (var item in aaa)
                    {
                        if (commandIds.Contains(item.comm_id))
                        {
                            cmmgroupno = item.exch_group_no;
                            int exch = item.exch_no;

                            ms = new TraderInfoModel();
                            ms.Update_times = item.update_times;
                            ms.OperatorID = operatorID;

                            ms.AssetAccoNo = item.asset_acco_no;
                            ms.Product_No = item.pd_no;
                            ms.Exch_group_No = cmmgroupno;
                            ms.Operator_no = item.query_opor_no;
                            #region DataToNo数据替换

                            // Each lookup can return null. In that case the matching name field
                            // stays unset and only the numeric codes show.
                            var pdInfo = DataToNoMap.Instance.GetProductInfoByNo(item.pd_no);
                            var exchinfo = DataToNoMap.Instance.GetExchGroupByNo(item.exch_group_no);
                            var assetinfo = DataToNoMap.Instance.GetAssetAccountByNo(item.asset_acco_no);
                            // InstrumentId and StockCode both get contrc_code, while the contract
                            // name is looked up by contrc_code_no.
                            ms.InstrumentId = item.contrc_code;

                            if (pdInfo != null)
                            {
                                ms.Product_Name = pdInfo.pd_name;
                            }
                            if (exchinfo != null)
                            {
                                ms.Exch_group_name = exchinfo.exch_group_name;
                            }
                            if (assetinfo != null)
                            {
                                ms.Asset_account_name = assetinfo.asset_acco_name;
                            }

                            ms.StockCode = item.contrc_code;
                            var sdata = DataToNoMap.Instance.GetContractCodeInfo(item.contrc_code_no);
                            if (sdata != null)
                            {
                                ms.StockName = sdata.Contract_name;
                            }

                            #endregion
                            ms.Execution_date = item.strike_date;
                            ms.Execution_time = item.strike_time;
                            ms.Report_date = item.report_date;
                            ms.Order_no = item.order_id;
                            ms.Report_no = item.report_no;
                            ms.Exchange_no = exch;
                            ms.Strike_ID = item.row_id;
                            ms.Strike_No = item.strike_no;
                            ms.CombHedgeFlag = item.hedge_type;
                            ms.CombOffsetFlag = item.contrc_dir;
                            ms.Direction = item.order_dir;
                            ms.Execution_price = item.strike_price;
                            ms.Execution_qty = item.strike_qty;
                            ms.Execution_amt = item.strike_amt;
                            ms.Strike_fare = item.strike_fee;

                            tmpModels.Add(ms);
                        }
                    }

                    GetTraderInfos(tmpModels);

                });

            }
        }
        #endregion
    }
}
