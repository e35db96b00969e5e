/*
 * Keeps a grid of the current operator's bond trades in step with the in-stock trading data
 * center. Init loads a filtered snapshot sorted by Strike_No descending, then subscribes to three
 * events: one trade, a batch of updates and a reload. Each event is marshalled through
 * myDispatachInvoke. A trade is kept when its OperKind is in BondOrderView, its Operator_no
 * matches the logged-in operator and its Record_valid_flag is 1. An incoming trade either updates
 * its matching row in place or is inserted at the top, and UnInit removes the three handlers.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.ClientPlugin;
using Telerik.Windows.Controls;
using WELVAVEX.Client.SetParamDlg;

namespace WELVAVEX.Client.Bond.ViewModel
{
    public class BondTradDoneViewModel : LDWindowViewModel
    {
        private object posilock = new object();

        /// <summary>
        /// Backing list bound to the grid. GetTradeInfos and RefreshInfos replace it whole, and
        /// UpdateInfoList changes it row by row.
        /// </summary>
        private ObservableCollection<WELVAVEX.Client.TradingInfo.TraderInfo> _infolist = new ObservableCollection<WELVAVEX.Client.TradingInfo.TraderInfo>();
        private RadGridView gridView;
        private ICommand customColumnsCommand;

        #region 属性绑定

        public ObservableCollection<WELVAVEX.Client.TradingInfo.TraderInfo> TraderInfoList
        {
            get { return _infolist; }
            set { this.SetProperty(ref this._infolist, value, "TraderInfoList"); }
        }
        #endregion

        #region 对外接口方法

        /// <summary>
        /// The snapshot is loaded before the handlers are attached. A failure in either step is
        /// shown with Alert rather than thrown.
        /// </summary>
        public bool Init()
        {
            bool ret = false;
            try
            {
                GetTradeInfos();

                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied += InStockTradingDataCenter_OnTraderInfoRecevied;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated += InStockTradingDataCenter_OnTraderInfosUpdated;
                TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad += InStockTradingDataCenter_OnTraderInfosLoad;

            }
            catch (Exception ex)
            {
                this.Alert("初始化成交信息失败" + ex.Message);
            }
            return ret;

        }

        /// <summary>
        /// A batch runs each model through UpdateInfoList inside one dispatched action, so rows
        /// change in the order the list gives.
        /// </summary>
        private void InStockTradingDataCenter_OnTraderInfosUpdated(Tuple<int, List<TraderInfoModel>> obj)
        {
            this.myDispatachInvoke(new Action(() =>
            {
                foreach (var info in obj.Item2)
                {
                    UpdateInfoList(info);
                }
            }));
        }

        /// <summary>
        /// A load notice discards the current rows and rebuilds the whole list from the data
        /// center's snapshot.
        /// </summary>
        private void InStockTradingDataCenter_OnTraderInfosLoad(Tuple<int, List<TraderInfoModel>> obj)
        {
            this.myDispatachInvoke(new Action(() =>
            {
                GetTradeInfos();
            }));
        }

        private void InStockTradingDataCenter_OnTraderInfoRecevied(TraderInfoModel obj)
        {
            this.myDispatachInvoke(new Action(() =>
            {
                UpdateInfoList(obj);
            }));
        }

        private void UpdateInfoList(TraderInfoModel obj)
        {
            // Trades of other operation kinds are ignored, whether they are new or already listed.
            if (OrderOperKindConstType.BondOrderView.Contains(obj.OperKind))
            {
                var _info = new WELVAVEX.Client.TradingInfo.TraderInfo(obj);

                // A row counts as the same trade only when all six fields match: order number,
                // strike ID, execution date, strike number, direction and product number.
                var oldinfo = TraderInfoList.FirstOrDefault(o => o.Order_no == obj.Order_no
                         && o.Strike_ID == obj.Strike_ID
                         && o.Execution_date == obj.Execution_date
                         && o.Strike_No == obj.Strike_No
                         && o.Direction == obj.Direction
                         && o.Product_No == obj.Product_No);

                if (oldinfo == null)
                {
                    // Only new trades are checked by FiliterInfos, and an existing row is updated
                    // without this check.
                    if (FiliterInfos(obj))
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            // Inserting at index 0 keeps the newest trade on top, matching the
                            // descending Strike_No order of a full load.
                            TraderInfoList.Insert(0, new WELVAVEX.Client.TradingInfo.TraderInfo(obj));
                        }));
                    }
                }
                else
                {
                    oldinfo.Update(obj);
                    // Changing a row in place does not change the collection itself, so the grid's
                    // aggregates are recalculated here.
                    UpdateCalculateAggregates(gridView);
                }
            }
        }



        private void GetTradeInfos()
        {
            List<WELVAVEX.Client.TradingInfo.TraderInfo> _tradeInfos = new List<WELVAVEX.Client.TradingInfo.TraderInfo>();
            List<TraderInfoModel> infos = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetTraderInfo();
            if (infos != null)
            {
                infos.ForEach(info =>
                {
                    if (OrderOperKindConstType.BondOrderView.Contains(info.OperKind) && FiliterInfos(info))
                    {
                        WELVAVEX.Client.TradingInfo.TraderInfo trans = new WELVAVEX.Client.TradingInfo.TraderInfo(info);
                        _tradeInfos.Add(trans);
                    }
                });
            }
            this.myDispatachInvoke(new Action(() =>
            {
                // Sorted by Strike_No descending, e.g. strike numbers 3, 1, 2 appear as 3, 2, 1.
                // The new collection replaces the old one through the property setter.
                TraderInfoList = new ObservableCollection<WELVAVEX.Client.TradingInfo.TraderInfo>(_tradeInfos.OrderByDescending(p => p.Strike_No));

            }));
        }
        private bool FiliterInfos(TraderInfoModel obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The current operator is read from OperatorManager on every call, so trades of other
            // operators never enter the list.
            if (obj.Operator_no != OperatorManager.Instance.GetOperatorInfo().CommonDTO.operator_no)
            {
                return false;
            }


            if (obj.Record_valid_flag != 1)
            {
                return false;
            }

            return true;
        }


        public void RefreshInfos()
        {
            // The list is emptied at once and a new detail query is sent. In this class only the
            // event handlers and GetTradeInfos fill it again.
            TraderInfoList = new ObservableCollection<WELVAVEX.Client.TradingInfo.TraderInfo>();
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryStockTraderDetailInfo();

        }
        #endregion
        #region 添加查看页面人性化设置


        /// <summary>
        /// Must be called before the custom-column or export commands, because both use gridView.
        /// The key "BondTradDoneView" names the field layout and is reused by DoCustomColumn.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("BondTradDoneView", gridView);
        }

        public ICommand CustomColumnsCommand
        {
            get
            {
                if (customColumnsCommand == null)
                {
                    customColumnsCommand = new DelegateCommand(this.DoCustomColumn);
                }
                return customColumnsCommand;
            }
        }

        private void DoCustomColumn()
        {
            var dialogModel = new GridParamDlgViewModel("BondTradDoneView", gridView);
            this.ShowDialog<GridParamDlgView>(dialogModel);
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
            var helper = new GridViewExportHelper();
            helper.Export(this.gridView, this);
        }
        #endregion

        /// <summary>
        /// Detaches the three handlers attached in Init before base.UnInit, so the data center no
        /// longer calls into this view model.
        /// </summary>
        public override void UnInit()
        {
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfoRecevied -= InStockTradingDataCenter_OnTraderInfoRecevied;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosUpdated -= InStockTradingDataCenter_OnTraderInfosUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnTraderInfosLoad -= InStockTradingDataCenter_OnTraderInfosLoad;
            base.UnInit();
        }

    }
}
