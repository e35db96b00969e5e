/*
 * Loads every reverse repo record on a worker, wraps each one as a ReverseRepoInfo, and publishes
 * the list sorted by stock code on the UI dispatcher. Assigning InfoList subscribes live quotes
 * for all listed codes with this object as the callback. Each incoming quote updates LastPrice on
 * the matching row. Selecting a row publishes its code, name and exchange. UnInit removes the
 * quote subscriptions, and Refresh asks the data center to reload.
 */
using WELVAVEX.Client.Commom.EventArgs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using WELVAVEX.Client.Commom.Models;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Extensions;
using LDsdkDefineEx;
using WELVAVEX.Client.DataCenter.Threading;
using DC = WELVAVEX.Client.DataCenter.DC;


namespace WELVAVEX.Client.GridViewPlugin
{
    public class ReverseRepoInfoViewModel : BaseGridViewModel, IQuotaCallBack
    {
        public ReverseRepoInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        /// <summary>
        /// Building the list runs through the work dispatcher; only the final assignment is
        /// marshalled to the UI thread.
        /// </summary>
        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var list = DC.ReverseRepoDC.Ins.AllData();

                List<ReverseRepoInfo> tempList = new List<ReverseRepoInfo>();
                foreach (var model in list)
                {
                    var info = new ReverseRepoInfo(model);
                    tempList.Add(info);
                }

                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Assigning through the property, rather than the field, is what triggers the
                    // quote subscription in the setter.
                    InfoList = new ObservableCollectionEx<ReverseRepoInfo>(tempList.OrderBy(o => o.StockCode));
                }), "GetInfo", 61);
            });
        }

        #region 行情

        /// <summary>
        /// The quote's stock code is turned into a string for comparison. Quotes arriving while
        /// InfoList is null, or matching no row, are dropped.
        /// </summary>
        public void OnQuotationRecevied(QuotationData obj)
        {
            if (InfoList == null ||
                InfoList.FirstOrDefault(o => o.StockCode == new string(obj.stockData.StockCode)) == null)
                return;

            var info = InfoList.FirstOrDefault(o => o.StockCode == new string(obj.stockData.StockCode));

            UpdateQuotation(obj.stockData, info);
        }

        /// <summary>
        /// Takes the latest price and falls back to the previous close when it is zero, then
        /// divides by the price unit. For example, NewPrice 0, PrevClose 2100 and PriceUnit 1000
        /// give a LastPrice of 2.1.
        /// </summary>
        private void UpdateQuotation(StockLevelRealTimeData marketData, ReverseRepoInfo info)
        {
            double lblUnitOfPrice = marketData.PriceUnit; //基准单位
            int mayMatch = (int)marketData.NewPrice; //最新价
            if (mayMatch == 0)
            {
                mayMatch = marketData.NewPrice;
                if (mayMatch == 0)
                    mayMatch = marketData.PrevClose;
            }

            info.LastPrice = mayMatch / lblUnitOfPrice;


        }
        #endregion

        #region 订阅代码

        /// <summary>
        /// After raising the change, a non-empty list is subscribed for quotes in one batch, with
        /// one entry per row holding code, exchange and code number. A null or empty list
        /// subscribes nothing, and the setter removes no earlier subscriptions.
        /// </summary>
        public ObservableCollectionEx<ReverseRepoInfo> InfoList
        {
            get { return _infoList; }
            set
            {
                base.SetProperty(ref _infoList, value, "InfoList");
                if (InfoList != null && InfoList.Count() > 0)
                {
                    List<SubQuotationCode> stockCodes = new List<SubQuotationCode>();
                    foreach (ReverseRepoInfo data in InfoList)
                    {
                        SubQuotationCode s = new SubQuotationCode()
                        {
                            Code = data.StockCode,
                            ExchangeNo = data.ExchNo,
                            StockCodeNo = data.StockCodeNo,
                        };
                        stockCodes.Add(s);
                    }
                    DC.QuotationDC.Instance.SubBatchQuotation(stockCodes, this);
                }
            }
        }
        /// <summary>
        /// Starts as an empty collection rather than null.
        /// </summary>
        private ObservableCollectionEx<ReverseRepoInfo> _infoList = new ObservableCollectionEx<ReverseRepoInfo>();

        #endregion
        private ICommand _selectCodeCommand;
        /// <summary>
        /// The command is created on first access and then reused.
        /// </summary>
        public ICommand SelectCodeCommand
        {
            get
            {
                if (_selectCodeCommand == null)
                {
                    _selectCodeCommand = new DelegateCommand<ReverseRepoInfo>(DoSelectInfo);
                }
                return _selectCodeCommand;
            }
        }
        /// <summary>
        /// A null selection is ignored; otherwise the row's code, name and exchange are published
        /// for this client type.
        /// </summary>
        private void DoSelectInfo(ReverseRepoInfo obj)
        {
            if (obj == null)
                return;

            SelectReverseRepoInfoEventArgs args = new SelectReverseRepoInfoEventArgs();
            args.ClientType = this._clientType;
            args.StockCode = obj.StockCode;
            args.StockName = obj.StockName;
            args.ExchangeNo = obj.ExchNo;
            base.EventAggregator.GetEvent<PubSubEvent<SelectReverseRepoInfoEventArgs>>().Publish(args);
        }

        /// <summary>
        /// Quote subscriptions are removed before the base UnInit runs.
        /// </summary>
        public override void UnInit()
        {
            DC.QuotationDC.Instance.RemoveSubQuotation(this);
            base.UnInit();
        }

        /// <summary>
        /// Only asks the data center to refresh; this method does not call GetInfo itself.
        /// </summary>
        public override void Refresh()
        {
            DC.ReverseRepoDC.Ins.Refresh();
        }
    }
}
