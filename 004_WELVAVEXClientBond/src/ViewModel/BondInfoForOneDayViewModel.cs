/*
 * Shows the bonds whose Repo_days is 1 and keeps a live price on each. Init attaches a handler for
 * bond-code replies and asks ContractCodeCenter for codes. The handler keeps only one-day entries,
 * sorts them by StockCode and assigns BondInfos on the dispatcher. That setter subscribes every
 * entry to quotations, with this object as the callback. Each quotation is matched back to its
 * entry by code and written to ReFairPrice, and UnInit drops both the quotation subscription and
 * the reply handler.
 */
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.ContractCode;
using WELVAVEX.Client.DataCenter;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Concurrent;

using Telerik.Windows.Controls;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;


namespace WELVAVEX.Client.Bond.ViewModel
{
    public class BondInfoForOneDayViewModel : LDWindowViewModel, IQuotaCallBack
    {
        #region

        /// <summary>
        /// Backing field for BondInfos, null until the first bond-code reply is assigned.
        /// </summary>
        ObservableCollection<BondCodeInfo> bondInfos = null;
        public BondInfoForOneDayViewModel()
        {

        }


        public ObservableCollection<BondCodeInfo> BondInfos
        {
            get
            {
                return this.bondInfos;
            }
            set
            {
                this.SetProperty(ref this.bondInfos, value, "BondInfos");
                // A null or empty collection is still stored and raised to the view, but no
                // quotation subscription is made for it.
                if (this.bondInfos == null || this.bondInfos.Count() <= 0)
                {
                    return;

                }
                // Each assignment of a non-empty collection subscribes one SubQuotationCode per
                // entry. Each carries the code, exchange number and StockCodeNo, and this instance
                // is the callback that receives OnQuotationRecevied.
                QuotationDataCenter.Instance.SubQuotation((from p in this.bondInfos
                                                           select new SubQuotationCode { Code = p.StockCode, ExchangeNo = p.Exchange_no, StockCodeNo = p.StockCodeNo, }).ToList(), this);
            }
        }


        private ICommand selectBondCodeCommand = null;
        private System.Windows.Input.ICommand _exportDataCommand;

        #region

        public void OnQuotationRecevied(WELVAVEX.Client.Commom.Extensions.QuotationData obj)
        {
            // Quotations for codes not in the current list are dropped. The code in stockData is a
            // char array, so it is turned into a string before comparing it with StockCode.
            if (this.BondInfos == null || this.BondInfos.FirstOrDefault(o => o.StockCode == new string(obj.stockData.StockCode)) == null)
            {
                return;
            }

            var info = this.BondInfos.FirstOrDefault(o => o.StockCode == new string(obj.stockData.StockCode));

            UpdateQuotation(obj.stockData, info);

        }

        /// <summary>
        /// 证券最新价
        /// </summary>
        private void UpdateQuotation(LDsdkDefineEx.StockLevelRealTimeData marketData, BondCodeInfo bondinfo)
        {
            // Prices arrive as integers scaled by PriceUnit, and the shown value is price divided
            // by that unit. A zero NewPrice falls back to PrevClose, e.g. NewPrice 0, PrevClose
            // 10050 and PriceUnit 100 give ReFairPrice "100.5".
            double unit = marketData.PriceUnit;

            int price = marketData.NewPrice;
            if (price == 0)
            {
                price = marketData.NewPrice;
                if (price == 0)
                {
                    price = marketData.PrevClose;
                }
            }

            bondinfo.ReFairPrice = (price / unit).ToString();
        } 
        #endregion

        public ICommand SelectBondCodeCommand
        {
            get
            {
                if (selectBondCodeCommand == null)
                {
                    // The command parameter is the row's BondCodeInfo, and a null parameter does
                    // nothing in DoSelectPosition.
                    selectBondCodeCommand = new DelegateCommand<BondCodeInfo>(DoSelectPosition);
                }
                return selectBondCodeCommand;
            }
        }


        private void DoSelectPosition(BondCodeInfo obj)
        {
            if (obj == null)
            {
                return;
            }
            // Copies the code, name and exchange fields into the event argument and publishes it
            // through the EventAggregator, so subscribers can react to the chosen bond.
            SelectBondCodeForOneDayEventArg arg = new SelectBondCodeForOneDayEventArg();
            arg.StockCode = obj.StockCode;
            arg.StockName = obj.StockName;
            arg.Exchange_no = obj.Exchange_no;
            arg.Exchange_name = obj.Exchange_name;

            EventAggregator.GetEvent<PubSubEvent<SelectBondCodeForOneDayEventArg>>().Publish(arg);
        }
        #endregion

        #region  界面相关

        private RadGridView gridView;
        private ICommand customColumnsCommand;

        /// <summary>
        /// Must run before the custom-column or export commands, because both use gridView. The key
        /// "BondInfoForOneDayView" names the grid's field layout and is reused by DoCustomColumn.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("BondInfoForOneDayView", gridView);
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
            var dialogModel = new GridParamDlgViewModel("BondInfoForOneDayView", gridView);
            this.ShowDialog<GridParamDlgView>(dialogModel);
        }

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
            helper.Export(gridView, this);
        }

        #endregion
        #region 初步处理
        public void Init()
        {
            // The handler is attached before the query is sent, so the reply can reach it.
            ContractCodeCenter.OnBondCodeInfoRecevied += Instance_OnBondCodeInfoRecevied;
            GetBondStockInfos();
        }

        public void GetBondStockInfos()
        {
            ContractCodeCenter.QueryBondCodeInfo();
        }

        private void Instance_OnBondCodeInfoRecevied(List<BondCodeInfo> StockInfoModels)
        {
            if (StockInfoModels == null)
            {
                return;
            }


            var temp = StockInfoModels.FindAll(o => (o.Repo_days == 1));
            if (temp == null)
            {
                return;
            }

            // BeginInvoke queues the assignment on the dispatcher thread without blocking the
            // caller, and the BondInfos setter then subscribes the quotations.
            Dispatcher.BeginInvoke((Action)(() =>
            {

                this.BondInfos = new ObservableCollection<BondCodeInfo>(temp.OrderBy(o => o.StockCode));

            }));
        }

        #endregion
        /// <summary>
        /// Quotation subscriptions and the bond-code handler are removed before base.UnInit, so the
        /// data centers stop holding this instance as a callback.
        /// </summary>
        public override void UnInit()
        {
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            ContractCodeCenter.OnBondCodeInfoRecevied -= Instance_OnBondCodeInfoRecevied;

            base.UnInit();
        }
    }
}
