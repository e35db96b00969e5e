/*
 * Shows the bond positions that can be pledged, lets the user set a quantity on each row, and
 * sends pledge orders for the rows chosen. Init loads positions from the stock trading data center
 * and subscribes to its two position events, and UnInit detaches them; every list change runs on
 * the UI thread. Each row gets PutImpawnChange through SetExpandInfo, and that handler keeps
 * SelectedImpawnInfos in step with the row quantities. OkCommand splits each selected quantity
 * into orders no larger than the row's MaxQty and asks for confirmation. It then shuffles the
 * orders and sends them asynchronously, matching each reply to its order by SendID.
 */
using WELVAVEX.Client.ContractCode;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.Bond.Model;
using WELVAVEX.Client.Bond.ParamDialog.ViewModel;
using WELVAVEX.Client.Bond.ParamDialog.View;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.Client.Commom;


namespace WELVAVEX.Client.Bond.ViewModel
{
    public class CanImpawnBondInfoViewModel : LDWindowViewModel
    {
        private ObservableCollection<ImpawnModel> _impawninfos = new ObservableCollection<ImpawnModel>();

        /// <summary>
        /// Rows with a non-negative quantity. Only PutImpawnChange adds or removes rows here, and
        /// only rows that are also in Impawninfos.
        /// </summary>
        private readonly ObservableCollection<ImpawnModel> _selectedImpawnInfos = new ObservableCollection<ImpawnModel>();

        private RadGridView gridView;

        /// <summary>
        /// Orders built by the last DoOrder call, in the order they were created, as shown in the
        /// confirmation dialog.
        /// </summary>
        private List<OrderInfoRsp> orderConfirmInfos = new List<OrderInfoRsp>();

        /// <summary>
        /// A shuffled copy of orderConfirmInfos that Send submits and that reply callbacks search
        /// by SendID.
        /// </summary>
        private List<OrderInfoRsp> sendOrderInfos = new List<OrderInfoRsp>();

        /// <summary>
        /// Set only while the result dialog is open, so that replies arriving after it closes
        /// update nothing.
        /// </summary>
        private DlgImpwanOrderResultInfoViewModel returnVM;

        private ICommand _okCmd;

        /// <summary>
        /// Direction code written into every order and passed to the request as order_dir.
        /// </summary>
        private int nOrderDir = 21;

        private long nTotalOrderQty;

        private ICommand _refreshCmd;
        /// <summary>
        /// Loads the current positions before subscribing to updates. Call UnInit to detach the
        /// handlers added here.
        /// </summary>
        public void Init()
        {
            try
            {
                GetPositions();

                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate += Instance_OnPositionUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied += Instance_OnPositionsUpdated;
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error("提交质押(CanImpawnBondInfoViewModel.Init)" + ex);
            }
        }

        public ObservableCollection<ImpawnModel> Impawninfos
        {
            get { return _impawninfos; }
            set { SetProperty(ref _impawninfos, value); }
        }

        public ObservableCollection<ImpawnModel> SelectedImpawnInfos
        {
            get { return _selectedImpawnInfos; }
        }


        public ICommand OkCommand
        {
            get
            {
                if (_okCmd == null)
                {
                    _okCmd = new DelegateCommand(DoOrder);
                }
                return _okCmd;
            }
        }

        public ICommand RefreshCmd
        {
            get
            {
                if (_refreshCmd == null)
                {
                    _refreshCmd = new DelegateCommand(RefreshInfos);
                }
                return _refreshCmd;
            }
        }

        public void RefreshInfos()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryAllPosition();
        }
        void GetPositions()
        {
            // Keeps stock types 21 to 49 except 27, and excludes exchange 5. UpdatePosition
            // applies the same test to incoming positions.
            var newPositions = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetStockPositionInfo().FindAll(o => o.Stock_type >= 21 && o.Stock_type <= 49 && o.Stock_type != 27 && o.Exchange_no != 5);
            if (newPositions != null)
            {
                List<ImpawnModel> initlist = new List<ImpawnModel>();
                foreach (var model in newPositions)
                {
                    if (FilterAccountHelper.filterOrderAccountByPdNo(model.Product_No))
                    {
                        ImpawnModel impawnModel = new ImpawnModel(model);
                        // A position is listed only if it has a positive pledge ratio and a
                        // non-blank pledge code.
                        if (impawnModel.ImpawnRatio > 0 && impawnModel.ImpawnCode != null && impawnModel.ImpawnCode.Trim().Length > 0)
                        {
                            impawnModel.SetExpandInfo(PutImpawnChange);
                            initlist.Add(impawnModel);
                        }
                    }
                }
                myDispatachInvoke(() =>
                {
                    // Replaces the whole collection, sorted by asset account and then stock code,
                    // so the SetProperty setter raises a single change. The items are in
                    // Impawninfos before their quantities are set, so PutImpawnChange can select
                    // them if the model reports the change.
                    Impawninfos = new ObservableCollection<ImpawnModel>(initlist.OrderBy(p => p.PositionInfo.AssetAccoNo).ThenBy(p => p.PositionInfo.StockCodeNo));
                    foreach (var item in Impawninfos)
                    {
                        // Each row starts with its full order-available quantity as the amount to
                        // pledge.
                        item.PutImpawnQty = (long)item.PositionInfo.Order_available_qty;
                    }
                }, "GetPositions");                
            }
        }

        private void Instance_OnPositionsUpdated(string exchGroupNo, List<StockPositionInfoModel> newPositions)
        {
            this.myDispatachInvoke(() =>
            {
                foreach (var newPosition in newPositions)
                {
                    UpdatePosition(newPosition);
                }
            }, "Instance_OnPositionsUpdated");
        }

        private void Instance_OnPositionUpdated(StockPositionInfoModel newPosition)
        {
            this.myDispatachInvoke(() =>
            {
                UpdatePosition(newPosition);
            }, "Instance_OnPositionUpdated");
        }

        /// <summary>
        /// Updates the matching row in place, or appends a new row if the position now qualifies.
        /// New rows go at the end and are not re-sorted.
        /// </summary>
        private void UpdatePosition(StockPositionInfoModel newPosition)
        {
            if (newPosition.Stock_type >= 21 && newPosition.Stock_type <= 49 && newPosition.Stock_type != 27 && newPosition.Exchange_no != 5)
            {
                // A row is identified by exchange group, asset account and stock code together.
                ImpawnModel orderInfoUI = Impawninfos.FirstOrDefault(p => p.PositionInfo.Exch_group_No == newPosition.Exch_group_No && p.PositionInfo.AssetAccoNo == newPosition.AssetAccoNo && p.PositionInfo.StockCodeNo == newPosition.StockCodeNo);
                if (orderInfoUI != null)
                {
                    orderInfoUI.UpdateInfo(newPosition);
                    UpdateCalculateAggregates(gridView);

                }
                else
                {

                    // The product filter and the ratio and code checks apply only to rows not yet
                    // listed. Existing rows are updated whatever their product.
                    if (FilterAccountHelper.filterOrderAccountByPdNo(newPosition.Product_No))
                    {
                        ImpawnModel einfo = new ImpawnModel(newPosition);
                        if (einfo.ImpawnRatio > 0 && einfo.ImpawnCode != null && einfo.ImpawnCode.Trim().Length > 0)
                        {
                            einfo.SetExpandInfo(PutImpawnChange);
                            Dispatcher.Invoke(new Action(() =>
                            {
                                Impawninfos.Add(einfo);

                                einfo.PutImpawnQty = (long)einfo.PositionInfo.Order_available_qty;
                            }), "UpdatePosition");
                        }

                    }
                }

            }
        }


    
        /// <summary>
        /// A null quantity fails the &gt;= 0 test and removes the row, the same as a negative one.
        /// A zero quantity keeps the row selected, but DoOrder skips it.
        /// </summary>
        private void PutImpawnChange(ImpawnModel info)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (info.PutImpawnQty >= 0)
                {
                    if (!_selectedImpawnInfos.Contains(info) && Impawninfos.Contains(info))
                    {
                        _selectedImpawnInfos.Add(info);
                    }
                }
                else
                {
                    _selectedImpawnInfos.Remove(info);
                }
                UpdateCalculateAggregates(gridView);
            }));
        }
        /// <summary>
        /// Validates the selection, builds split orders under a new batch number, and asks for
        /// confirmation. If confirmed, it opens the result dialog, which sends the orders through
        /// Send.
        /// </summary>
        private void DoOrder()
        {
            if (SelectedImpawnInfos != null && SelectedImpawnInfos.Count > 0)
            {
                // Only rows with a positive quantity produce orders. Selected rows with zero or
                // null are ignored.
                var infolist = SelectedImpawnInfos.Where(o => (o.PutImpawnQty ?? 0) > 0).ToList();
                if (infolist.Count > 0)
                {
                    // A batch number of zero or less stops the whole submission before any order
                    // is built.
                    int nBatchNo = OperatorManager.Instance.GetOperatorInfo().GetOrderBatchNo();
                    if (nBatchNo <= 0)
                    {

                        Dispatcher.Invoke(new Action(() =>
                        {
                            Alert("获取批号失败！");
                        }));
                        return;
                    }
                    orderConfirmInfos.Clear();
                    // SendID restarts at 1 on each call and is unique within one submission. The
                    // reply callback matches on it.
                    int nSendID = 0;
                    foreach (var item in infolist)
                    {
                        long number = Math.Abs(item.PutImpawnQty??0);
                        var maxQty = item.MaxQty;
                        do
                        {
                            nSendID += 1;
                            // The first order takes the remainder and each later order takes a
                            // full MaxQty. For example, with quantity 2500 and MaxQty 1000, the
                            // orders are 500, 1000 and 1000, and the loop stops at 0. LimitPrice
                            // uses the row's whole quantity, so every split order of a row carries
                            // the same value.
                            OrderInfoRsp orderInfo = new OrderInfoRsp
                            {
                                SendID = nSendID,
                                Batch_no = nBatchNo,
                                Product_No = item.PositionInfo.Product_No,
                                Product_Name = item.PositionInfo.Product_Name,
                                Exchange_no = item.PositionInfo.Exchange_no,
                                ImpawnCode = item.ImpawnCode,
                                ImpawnCodeNo = item.ImpawnCodeNo,
                                StockCode = item.PositionInfo.StockCode,
                                StockCodeNo = item.PositionInfo.StockCodeNo,
                                StockName = item.PositionInfo.StockName,
                                Direction = nOrderDir,
                                Exch_group_No = item.PositionInfo.Exch_group_No,
                                Asset_account_No = item.PositionInfo.AssetAccoNo,
                                VolumeTotalOriginal = number % maxQty == 0 ? maxQty : number % maxQty,
                                LimitPrice = item.ImpawnRatio * (item.PutImpawnQty??0),
                                Exch_Group_Name = item.PositionInfo.Exch_group_name,
                                OrderMsg = "订单发送中……",
                                OperatorID = item.PositionInfo.OperatorID,
                            };
                            nTotalOrderQty += orderInfo.VolumeTotalOriginal;
                            orderConfirmInfos.Add(orderInfo);
                            number -= orderInfo.VolumeTotalOriginal;
                        } while (number >= maxQty);
                    }
                    var dlgViewModel = new DlgImpwanOrderparamViewModel();
                    dlgViewModel.ShowOrderInfoRsps(orderConfirmInfos);
                    var rlt = ShowDialog<DlgImpwanOrderparamView>(dlgViewModel);
                    // ShowDialog returns a nullable bool, so a cancel or a null result sends
                    // nothing.
                    if (rlt == true)
                    {
                        Random rm = new Random((int)DateTime.Now.Ticks);
                        sendOrderInfos.Clear();
                        foreach (OrderInfoRsp item in orderConfirmInfos)
                        {
                            // Inserting each order at a random index from 0 to Count shuffles the
                            // sending order. The list is rebuilt from scratch on each
                            // confirmation.
                            sendOrderInfos.Insert(rm.Next(sendOrderInfos.Count + 1), item);
                        }
                        returnVM = new DlgImpwanOrderResultInfoViewModel(sendOrderInfos, Send);
                        ShowDialog<DlgImpwanOrderResultInfoView>(returnVM);
                        // Runs after the modal result dialog closes. It detaches the Send handler
                        // and clears returnVM so that later replies skip the view update.
                        returnVM.OnSend -= Send;
                        returnVM = null;
                    }
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Alert("请输入数量！");
                    }));
                }
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Alert("请选择行！");
                }));

            }
        }
        /// <summary>
        /// Sends one asynchronous request per order, using the current operator's common settings.
        /// The request uses the pledge code, not the bond code, as stock_code.
        /// </summary>
        private void Send(List<OrderInfoRsp> orderinfolist)
        {
            foreach (OrderInfoRsp item in orderinfolist)
            {
                Operator oper = OperatorManager.Instance.GetOperatorInfo();
                ReqFunctdsecuL_4_11DTO dto = new ReqFunctdsecuL_4_11DTO(oper.CommonDTO);
                dto.CommonDTO.menu_no = SystemFunctionCenter.Instance.GetMenuNoByFunction(dto.CommonDTO.function_code);
                dto.exch_no = item.Exchange_no;
                dto.stock_code = item.ImpawnCode;
                dto.exch_group_no = item.Exch_group_No;
                dto.asset_acco_no = item.Asset_account_No;
                dto.order_dir = item.Direction;
                dto.order_qty = item.VolumeTotalOriginal;
                // The price sent is fixed at 1. The computed LimitPrice is not sent.
                dto.order_price = 1;
                dto.order_batch_no = item.Batch_no;
                dto.order_oper_way = "22";
                // The tag carries SendID so the reply can be matched to its order.
                dto.StrTag = item.SendID.ToString();
                string strHashKey;
                oper.TradeLogic.AsyncSend(dto, out strHashKey, Order_OnReceviedCallBack);
            }
        }
        /// <summary>
        /// Runs once per request reply. It records success or the error message on the matching
        /// order and refreshes the result dialog if it is still open.
        /// </summary>
        private void Order_OnReceviedCallBack(ReqBaseDTO req, LDsdkDefineEx.LDFastMessageAdapter unpacker)
        {
            // Detaching the handler from the request keeps it from running again for the same
            // request.
            req.OnReceviedCallBack -= Order_OnReceviedCallBack;
            // Searches sendOrderInfos, so a reply is matched only if its order belongs to the
            // submission now held there.
            OrderInfoRsp orderinfo = sendOrderInfos.Find(o => o.SendID.ToString() == req.StrTag);
            orderinfo.ReturnFlag = req.IsSuccess;
            if (req.IsSuccess)
            {
                orderinfo.OrderMsg = "订单下达成功！";
            }
            else
            {
                orderinfo.OrderMsg = req.ErrorMessage;
            }
            // A local copy is taken so the null check and the call use the same instance even if
            // returnVM is cleared in between.
            var vm = returnVM;
            if (vm != null)
            {
                vm.UpDateView(orderinfo);
            }
        }

        /// <summary>
        /// The view must call this method to supply the grid used for aggregates, column setup and
        /// export. The same layout key is passed to the column dialog in DoCustomColumn.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("CanImpawnBondInfoView", gridView);
        }

        ICommand customColumnsCommand = null;
        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            GridParamDlgViewModel dlgVM = new GridParamDlgViewModel("CanImpawnBondInfoView", gridView);
            ShowDialog<GridParamDlgView>(dlgVM);
        }

        private ICommand _exportDataCommand;

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null)
                {
                    _exportDataCommand = new DelegateCommand(ExportData);
                }
                return _exportDataCommand;
            }
        }


        private void ExportData()
        {
            GridViewExportHelper gridExportHelper = new GridViewExportHelper();
            gridExportHelper.Export(gridView, this);
        }

        /// <summary>
        /// Detaches the handlers added in Init before the base cleanup runs.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionUpdate -= Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnStockPositionRecevied -= Instance_OnPositionsUpdated;
            base.UnInit();
            
        }
    }


}
