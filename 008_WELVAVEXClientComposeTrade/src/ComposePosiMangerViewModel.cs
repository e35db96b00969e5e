/*
 * Keeps a grid-bound list of combo positions for the combo chosen through a selection event, and
 * keeps quotation subscriptions for the stocks in that list. Init subscribes to the selection
 * event and to the trading data center's bulk and single position events, then loads a snapshot.
 * UnInit removes those subscriptions and drops the quotation subscription. Snapshots and pushed
 * updates both pass through FiliterData and are matched by row_id. Each accepted stock is added to
 * subLists, which is then handed to QuotationDataCenter. The export and column commands and the
 * aggregate updates use the grid stored by SetRadGridView.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.ComposeTrade
{
    public class ComposePosiMangerViewModel : LDWindowViewModel, IQuotaCallBack
    {
        private ObservableCollection<ComboPositionInfoModel> _PositionInfos = new ObservableCollection<ComboPositionInfoModel>();

        public ObservableCollection<ComboPositionInfoModel> PositionInfos
        {
            get { return _PositionInfos; }
            set
            {
                // SetProperty raises change notification under the name PositionInfos, which
                // GetPositions relies on when it swaps in a whole new collection.
                SetProperty(ref _PositionInfos, value, "PositionInfos");
            }
        }

        /// <summary>
        /// Stays null until the first selection event, and FiliterData rejects every position while
        /// it is blank, so the list is empty until then.
        /// </summary>
        private string ComboCode;
        private RadGridView gridView;

        public ComposePosiMangerViewModel()
        {
        }


        /// <summary>
        /// 设置 表格 （）
        /// </summary>
        /// <param name="grid"></param>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            // The grid is registered under the same key that DoCustomColumn passes to the column
            // dialog.
            GridFieldManager.InitGridField("ComposePosiMangerView", gridView);
        }

        private DelegateCommand customColumnsCommand;
        public ICommand CustomColumnsCommand
        {
            get
            {
                // Created on first access; later reads return the same command instance.
                if (customColumnsCommand == null)
                    customColumnsCommand = new DelegateCommand(DoCustomColumn);

                return customColumnsCommand;
            }
        }
        

        private void DoCustomColumn()
        {
            GridParamDlgViewModel viewModel = new GridParamDlgViewModel("ComposePosiMangerView", gridView);
            ShowDialog<GridParamDlgView>(viewModel);
        }

        private ICommand _exportDataCommand;

        public ICommand ExportDataCommand
        {
            get
            {
                if (_exportDataCommand == null) _exportDataCommand = new DelegateCommand(ExportData);
                return _exportDataCommand;
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper gridViewExportHelper = new GridViewExportHelper();
            // Exports the grid stored by SetRadGridView, not the PositionInfos collection.
            gridViewExportHelper.Export(gridView, this);
        }



        public void Init()
        {
            EventAggregator.GetEvent<PubSubEvent<SelectComposeEventArg>>().Subscribe(SelectedCompose);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionUpdate += Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionRecevied += Instance_OnPositionsUpdated;
            // ComboCode is usually still unset at this point, so this first snapshot yields an
            // empty list.
            GetPositions();
        }

        public void RefreshInfos()
        {
            // Only asks the data center for a new query and does not change PositionInfos
            // directly.
            TraderDataCenterManager.Instance.InStockTradingDataCenter.QueryComboPosition();
        }

        private void SelectedCompose(SelectComposeEventArg combo)
        {
            // A null argument is ignored and the previous combo stays selected. A new combo
            // reloads the full snapshot, because rows of other combos were filtered out and never
            // kept.
            if (combo != null)
            {
                ComboCode = combo.ComboCode;
                GetPositions();
            }
        }

        /// <summary>
        /// Holds one entry per distinct pair of stock_code_no and exch_no among accepted rows.
        /// GetPositions rebuilds it and UpdatePosition appends to it.
        /// </summary>
        List<SubQuotationCode> subLists = new List<SubQuotationCode>();
        private void Instance_OnPositionsUpdated(List<ComboPositionInfoModel> newPositions)
        {
            myDispatachInvoke(
                () =>
                {
                    foreach (var item in newPositions)
                    {
                        UpdatePosition(item);
                    }
                    // Aggregates are recomputed once after the whole batch, not once per position.
                    UpdateCalculateAggregates(gridView);
                    QuotationDataCenter.Instance.SubQuotation(subLists, this);
                }
            );

        }

        private void Instance_OnPositionUpdated(ComboPositionInfoModel newPosition)
        {
            myDispatachInvoke(
                () =>
                {
                    UpdatePosition(newPosition);
                    QuotationDataCenter.Instance.SubQuotation(subLists, this);
                    UpdateCalculateAggregates(gridView);
                }
            );

        }

        private void UpdatePosition(ComboPositionInfoModel newPosition)
        {
            // row_id is the row identity. For example, if row 7 exists and a push for row 7 has
            // curr_qty, hold_qty and available_qty all 0, FiliterData fails and row 7 is removed.
            var OldPosition = PositionInfos.FirstOrDefault(p => p.row_id == newPosition.row_id);
            if (OldPosition != null)
            {
                if (FiliterData(newPosition))
                {
                    OldPosition.Update(newPosition);
                }
                else
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PositionInfos.Remove(OldPosition);
                    }));
            }
            else if (FiliterData(newPosition))
            {
                var info = new ComboPositionInfoModel();
                // The grid row is a new instance filled by CopyTProperty, not the pushed object
                // itself.
                ClassHelper<ComboPositionInfoModel>.CopyTProperty(newPosition, ref info);
                // New rows go to the top of the grid.
                PositionInfos.Insert(0, info);

                if (subLists.FirstOrDefault(o => o.StockCodeNo == info.stock_code_no && o.ExchangeNo == info.exch_no) == null)
                {
                    subLists.Add(new SubQuotationCode() { ExchangeNo = info.exch_no, StockCodeNo = info.stock_code_no, Code = info.stock_code });
                }
            }

        }

        private void GetPositions()
        {
            myDispatachInvoke(
                () =>
                {
                    // Reset so that codes from the previous combo are not subscribed again.
                    subLists = new List<SubQuotationCode>();
                    var infos = new List<ComboPositionInfoModel>();
                    var currModels = TraderDataCenterManager.Instance.InStockTradingDataCenter.GetComboPositionInfo();
                    foreach (var newPosition in currModels)
                    {
                        // If the snapshot has the same row_id twice, only the first one that
                        // passes the filter is kept.
                        if (infos.FirstOrDefault(p => p.row_id == newPosition.row_id) == null)
                            if (FiliterData(newPosition))
                            {
                                var info = new ComboPositionInfoModel();
                                ClassHelper<ComboPositionInfoModel>.CopyTProperty(newPosition, ref info);
                                infos.Add(info);

                                if (subLists.FirstOrDefault(o => o.StockCodeNo == info.stock_code_no && o.ExchangeNo == info.exch_no) == null)
                                {
                                    subLists.Add(new SubQuotationCode() { ExchangeNo = info.exch_no, StockCodeNo = info.stock_code_no, Code = info.stock_code });
                                }
                            }
                    }
                    // The list is built separately and swapped in with one assignment on the
                    // dispatcher. Because BeginInvoke only queues the swap, the SubQuotation call
                    // below can run before it.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PositionInfos = new ObservableCollection<ComboPositionInfoModel>(infos);
                    }));

                    QuotationDataCenter.Instance.SubQuotation(subLists, this);
                });
        }

        /// <summary>
        /// Accepts a position only if it is not null, a combo is selected, its combo_code equals
        /// ComboCode exactly, and at least one quantity is nonzero. For example, curr_qty 0,
        /// hold_qty 0 and available_qty 5 is kept.
        /// </summary>
        private bool FiliterData(ComboPositionInfoModel item)
        {
            if (item == null)
                return false;
            if (string.IsNullOrWhiteSpace(ComboCode))
                return false;
            if (ComboCode != item.combo_code)
                return false;
            if (item.curr_qty == 0 && item.hold_qty == 0 && item.available_qty == 0)
                return false;

            return true;
        }

        #region 报价
        public void OnQuotationRecevied(QuotationData obj)
        {

        }

        #endregion

        public override void UnInit()
        {
            // Undoes each subscription made in Init and drops this instance's quotation
            // subscription before the base cleanup.
            EventAggregator.GetEvent<PubSubEvent<SelectComposeEventArg>>().Unsubscribe(SelectedCompose);
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionUpdate -= Instance_OnPositionUpdated;
            TraderDataCenterManager.Instance.InStockTradingDataCenter.OnComboPositionRecevied -= Instance_OnPositionsUpdated;
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }

    }
}
