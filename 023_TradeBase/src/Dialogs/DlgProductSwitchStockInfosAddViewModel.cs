/*
 * View model for the dialog that edits the list of stocks for a product switch. The constructor
 * turns incoming multi-combo entries into ProductSwitchStockAddModel rows by looking each code up
 * in the code data center. It also decides from the center's current parameters whether the weight
 * column is shown. OK drops rows whose exchange is not trading today, warning once, then hands the
 * remaining rows to ProductSwitchParamNewCenter.UpdateStockCodes and closes the dialog.
 */
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TradeBase.ProductSwitchNewTrade.Center;
using TradeBase.ProductSwitchNewTrade.Model;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace TradeBase.Dialogs
{
    public class DlgProductSwitchStockInfosAddViewModel : LDWindowViewModel
    {

        #region 属性

        private ObservableCollection<ProductSwitchStockAddModel> stockInfos;
        public ObservableCollection<ProductSwitchStockAddModel> StockInfos
        {
            get
            {
                return stockInfos;
            }
            set
            {
                this.SetProperty(ref stockInfos, value, "StockInfos");

            }
        }

        private ProductSwitchStockAddModel selectStock;
        public ProductSwitchStockAddModel SelectStock
        {
            get
            {
                return selectStock;

            }
            set
            {
                this.SetProperty(ref selectStock, value, "SelectStock");
            }
        }

        private bool isShowWeight;
        public bool IsShowWeight
        {
            get
            {
                return isShowWeight;
            }
            set
            {
                this.SetProperty(ref isShowWeight, value, "IsShowWeight");
            }
        }

        #endregion

        #region 构造方法

        public DlgProductSwitchStockInfosAddViewModel(ObservableCollection<MultiCbxBaseData> codeinfos)
        {
            this.StockInfos = new ObservableCollection<ProductSwitchStockAddModel>();
            this.StockInfos.CollectionChanged += StockInfos_CollectionChanged;
            // Null or empty input leaves StockInfos empty; each entry's IDs must hold at least
            // three values: code, exchange number and weight.
            if (codeinfos != null && codeinfos.Count() != 0)
            {
                foreach (var inItem in codeinfos)
                {
                    var inInfo = new ProductSwitchStockAddModel();
                    string inCode = inItem.IDs[0].ToString();
                    // Exchanges 3 and 4 use five-digit codes, others six: code 700 on exchange 3
                    // becomes "00700", code 1 on exchange 1 becomes "000001".
                    if (inItem.IDs[1] != 3 && inItem.IDs[1] != 4)
                    {
                        inCode = inCode.PadLeft(6, '0');
                    }
                    else
                    {
                        inCode = inCode.PadLeft(5, '0');
                    }
                    // Codes the lookup cannot find are dropped without notice.
                    var inInfoResult= DC.CodeDC.Ins.FastFindFirst(inItem.IDs[1], inCode);
                    if (inInfoResult != null)
                    {
                        inInfo.SelectedContractCode = inInfoResult.CodeInfo;
                        inInfo.Weight = inItem.IDs[2];
                        this.StockInfos.Add(inInfo);
                    }
                }
            }
            ProductSwitchNewParam paramInfo = ProductSwitchParamNewCenter.GetInstance().GetParam();
            // The weight is hidden only for quantity type 1 combined with shares dimension 2;
            // every other combination shows it.
            if (paramInfo.AccountDimension.Qty_type == 1
             && paramInfo.SharesDimension == 2)
            {
                this.IsShowWeight = false;
            }
            else
            {
                this.IsShowWeight = true;
            }
        }

        #endregion

        #region 方法

        private void StockInfos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
           
        }
        #endregion

        #region Command

        private ICommand oKCmd = null;
        public ICommand OKCmd
        {
            get
            {
                if (oKCmd == null)
                    oKCmd = new DelegateCommand(DoOk);

                return oKCmd;
            }
        }

        /// <summary>
        /// The trade-date branches below are exclusive: the first handles exchanges 3 and 4 both
        /// closed, the next two handle exactly one of them closed, and if both trade nothing is
        /// removed.
        /// </summary>
        public void DoOk()
        {
            //是否下达港股通调仓指令对交易日得判断，因此需要在此进行交易日筛选
            if (ConfigCenter.Instance.isTradeDate(3) == false
                && ConfigCenter.Instance.isTradeDate(4) == false)
            {
                // The matches are copied into a new collection first, so removing from StockInfos
                // does not disturb the enumeration of the filter. Example: rows on exchanges 1, 3
                // and 4 with both closed leave only the exchange 1 row.
                ObservableCollection<ProductSwitchStockAddModel> hkEXcResult = new ObservableCollection<ProductSwitchStockAddModel>(StockInfos.Where(p => { return (p.ExchangeNo == 3 || p.ExchangeNo == 4); }));
                if (hkEXcResult != null && hkEXcResult.Count() != 0)
                {
                    Alert("非港股通交易日，无法下达港股通调仓指令！");
                    //删除不是当前交易日的指令
                    foreach (var item in hkEXcResult)
                    {
                        StockInfos.Remove(item);
                    }
                }
            }
            else if (ConfigCenter.Instance.isTradeDate(3) == false)
            {
                ObservableCollection<ProductSwitchStockAddModel> SHcResult = new ObservableCollection<ProductSwitchStockAddModel>(StockInfos.Where(p => { return (p.ExchangeNo == 3); }));
                if (SHcResult != null && SHcResult.Count() != 0)
                {
                    Alert("非沪股通交易日，无法下达港股通调仓指令！");
                    //删除不是当前交易日的指令
                    foreach (var item in SHcResult)
                    {
                        StockInfos.Remove(item);
                    }
                }
            }
            else if (ConfigCenter.Instance.isTradeDate(4) == false)
            {
                // Reached only when exchange 3 trades but 4 does not, so exchange 3 rows are kept.
                ObservableCollection<ProductSwitchStockAddModel> SZcResult = new ObservableCollection<ProductSwitchStockAddModel>(StockInfos.Where(p => { return (p.ExchangeNo == 4); }));
                if (SZcResult != null && SZcResult.Count() != 0)
                {
                    Alert("非深股通交易日，无法下达港股通调仓指令！");
                    //删除不是当前交易日的指令
                    foreach (var item in SZcResult)
                    {
                        StockInfos.Remove(item);
                    }
                }
            }
            // Runs whether or not rows were removed, so the dialog still closes with a true result
            // after the alert.
            ProductSwitchParamNewCenter.GetInstance().UpdateStockCodes(StockInfos);
            this.Close(true);
        }

        #endregion
    }
}
