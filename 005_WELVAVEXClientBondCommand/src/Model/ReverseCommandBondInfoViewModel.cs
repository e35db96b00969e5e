/*
 * Shows the list of bond codes that can be used in reverse commands and keeps a price on each row
 * from live quotes. Init attaches the bond-code handler and then asks ContractCodeCenter for the
 * list. The handler assigns a sorted BondInfos on the dispatcher, and that setter registers a
 * quote subscription for every code. Quote callbacks update the matching row's ReFairPrice.
 * Choosing a row publishes its code through the event aggregator. The grid passed to
 * SetRadGridView is reused by the column and export commands, and UnInit drops the quote
 * subscription and the handler.
 */
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.SetParamDlg;
using WELVAVEX.ClientPlugin;
using LDsdkDefineEx;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DelegateCommand = Microsoft.Practices.Prism.Commands.DelegateCommand;

namespace WELVAVEX.Client.BondCommand.Model
{
    public class ReverseCommandBondInfoViewModel : LDWindowViewModel, IQuotaCallBack
    {
        public ReverseCommandBondInfoViewModel()
        {

        }

        #region 属性和命令

        #region Instance

        private ObservableCollection<BondCodeInfo> bondInfos;
        /// <summary>
        /// 债券信息
        /// </summary>
        public ObservableCollection<BondCodeInfo> BondInfos
        {
            get
            {
                return bondInfos;
            }

            set
            {
                SetProperty(ref bondInfos, value);

                // A null or empty list skips ResetSubQuotation altogether. Only a non-empty list
                // sends one subscription entry per bond, carrying its code number, exchange and
                // code.
                if (bondInfos != null && bondInfos.Count() > 0)
                {
                    var list = new List<SubQuotationCode>();
                    foreach (BondCodeInfo item in bondInfos)
                    {
                        list.Add(new SubQuotationCode()
                        {
                            StockCodeNo = item.StockCodeNo,
                            ExchangeNo = item.Exchange_no,
                            Code = item.StockCode
                        });
                    }

                    QuotationDataCenter.Instance.ResetSubQuotation(list, this);
                }
            }
        }

        /// <summary>
        /// 行情数据回调
        /// </summary>
        /// <param name="obj"></param>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (BondInfos == null || BondInfos.Where(o => o.StockCode == new string(obj.stockData.StockCode)) == null) return;
            // The quote's character-array code is turned into a string and compared with each
            // row's StockCode. Only the first row with that code is updated, and the exchange is
            // not compared.
            var bondinfo = BondInfos.FirstOrDefault(o => o.StockCode == new string(obj.stockData.StockCode));
            if (bondinfo == null) return;

            UpdateQuotation(obj.stockData, bondinfo);
        }
        /// <summary>
        /// 更新行情
        /// </summary>
        /// <param name="marketData"></param>
        /// <param name="bondinfo"></param>
        private void UpdateQuotation(StockLevelRealTimeData marketData, BondCodeInfo bondinfo)
        {
            double priceUnit = marketData.PriceUnit;
            int newprice = marketData.NewPrice;

            // When the latest price is 0, the previous close is used instead. For example, a
            // NewPrice of 0, a PrevClose of 10250 and a PriceUnit of 100 store "102.5".
            if (newprice == 0)
            {
                newprice = newprice = marketData.NewPrice;
                if (newprice == 0)
                {
                    newprice = newprice = marketData.PrevClose;
                }
            }

            bondinfo.ReFairPrice = "" + newprice / priceUnit;
        }
        #endregion
        #region Commands

        private ICommand selectBondCodeCommand;
        public ICommand SelectBondCodeCommand
        {
            get
            {
                if (selectBondCodeCommand == null)
                    selectBondCodeCommand = new DelegateCommand<BondCodeInfo>(DoSelectPosition);
                return selectBondCodeCommand;
            }
        }

        /// <summary>
        /// A null row is ignored. Otherwise the code, name and exchange are published as a
        /// SelectBondCodeForCommandArg for whoever subscribes to that event.
        /// </summary>
        private void DoSelectPosition(BondCodeInfo obj)
        {
            if (obj == null)
                return;

            var args = new SelectBondCodeForCommandArg();
            args.StockCode = obj.StockCode;
            args.StockName = obj.StockName;
            args.Exchange_no = obj.Exchange_no;
            args.Exchange_name=obj.Exchange_name;
            this.EventAggregator.GetEvent<PubSubEvent<SelectBondCodeForCommandArg>>().Publish(args);
        }

        #endregion
        #region 列属性

        RadGridView gridView;
        /// <summary>
        /// Both the custom-column dialog and the export use the grid stored here, so this must be
        /// called before either command runs. The key "ReverseCommandBondInfoView" is the same one
        /// used by DoCustomColumn.
        /// </summary>
        public void SetRadGridView(RadGridView grid)
        {
            gridView = grid;
            GridFieldManager.InitGridField("ReverseCommandBondInfoView", gridView);
        }
        #endregion
        #region 自定义列

        ICommand customColumnsCommand;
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
            var GridColumnVM = new GridParamDlgViewModel("ReverseCommandBondInfoView", gridView);
            ShowDialog<GridParamDlgView>(GridColumnVM);
        }
        #endregion
        #region 导出

        ICommand _exportDataCommand;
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

        /// <summary>
        /// 导出
        /// </summary>
        private void ExportData()
        {
            GridViewExportHelper helper = new GridViewExportHelper();
            helper.Export(gridView, this);
        }
        #endregion

        #endregion

        #region 方法

        public void Init()
        {
            // The handler is attached before the query is sent, so a reply raised during
            // QueryBondCodeInfo still reaches it.
            ContractCodeCenter.OnBondCodeInfoRecevied += Instance_OnBondCodeInfoRecevied;          
            GetBondStockInfos();
        }
        /// <summary>
        /// 请求回报式债券买入 可做回购的 证券列表
        /// </summary>
        private void GetBondStockInfos()
        {
            ContractCodeCenter.QueryBondCodeInfo();         
        }
        /// <summary>
        /// 完成查询合约代码
        /// </summary>
        /// <param name="StockInfoModels"></param>
        private void Instance_OnBondCodeInfoRecevied(List<BondCodeInfo> StockInfoModels)
        {
            if (StockInfoModels == null)
                return;

            // The new collection, sorted by StockCode, is assigned through Dispatcher.BeginInvoke.
            // The BondInfos setter and its quote resubscription therefore run on the dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                BondInfos = new ObservableCollection<BondCodeInfo>(StockInfoModels.OrderBy(o => o.StockCode));
            }), "Instance_OnBondCodeInfoRecevied");
        }

        public override void UnInit()
        {
            // The quote subscription and the bond-code handler are both removed before the base
            // cleanup. After UnInit, this instance receives neither callback.
            QuotationDataCenter.Instance.RemoveSubQuotation(this);
            ContractCodeCenter.OnBondCodeInfoRecevied -= Instance_OnBondCodeInfoRecevied;
            base.UnInit();
        }
        #endregion
    }
}
