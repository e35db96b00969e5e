/*
 * Holds one futures deal (fill) row for the deal-information grid, and raises property-change
 * notifications through Prism's BindableBase so that bound cells refresh.
 * FutuAndStockFutuDealInfoViewModel builds these rows from TraderInfoModel records. When later
 * updates arrive for the same Strike_No, it overwrites DealPrice and DealVolume in place. Each
 * setter skips SetProperty when the new value equals the stored one, so repeated identical updates
 * raise no notification.
 */
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.CommandOrder
{
    public class FutuAndStockFutuDealInfoModel : BindableBase
    {
        private string _Product;
        public string Product
        {
            get { return _Product; }
            set { if (_Product != value) { SetProperty(ref _Product, value); } }
        }

        private string _Account;
        public string Account
        {
            get { return _Account; }
            set { if (_Account != value) { SetProperty(ref _Account, value); } }
        }

        private string _ExchangeGroup;
        public string ExchangeGroup
        {
            get { return _ExchangeGroup; }
            set { if (_ExchangeGroup != value) { SetProperty(ref _ExchangeGroup, value); } }
        }

        private string _ContractCode;
        public string ContractCode
        {
            get { return _ContractCode; }
            set { if (_ContractCode != value) { SetProperty(ref _ContractCode, value); } }
        }

        /// <summary>
        /// Only the view model's AddNewTraderInfo path fills this, from StockName; rows built by
        /// the initial load leave it null.
        /// </summary>
        private string _ContractName;
        public string ContractName
        {
            get { return _ContractName; }
            set { if (_ContractName != value) { SetProperty(ref _ContractName, value); } }
        }

        /// <summary>
        /// The direction code is copied unchanged from TraderInfoModel.Direction, with no mapping
        /// to text here.
        /// </summary>
        private int _Direction;
        public int Direction
        {
            get { return _Direction; }
            set { if (_Direction != value) { SetProperty(ref _Direction, value); } }
        }

        /// <summary>
        /// The view model fills this from TraderInfoModel.CombOffsetFlag.
        /// </summary>
        private int _OpenClose;

        public int OpenClose
        {
            get { return _OpenClose; }
            set { if (_OpenClose != value) { SetProperty(ref _OpenClose, value); } }
        }

        private double _DealPrice;

        public double DealPrice
        {
            get { return _DealPrice; }
            set { if (_DealPrice != value) { SetProperty(ref _DealPrice, value); } }
        }

        /// <summary>
        /// This is a double because Execution_qty is assigned to it directly; it is overwritten
        /// together with DealPrice on each matching update.
        /// </summary>
        private double _DealVolume;
        public double DealVolume
        {
            get { return _DealVolume; }
            set { if (_DealVolume != value) { SetProperty(ref _DealVolume, value); } }
        }

        private double _StrikeFare;
        public double StrikeFare
        {
            get { return _StrikeFare; }
            set { if (_StrikeFare != value) { SetProperty(ref _StrikeFare, value); } }
        }


        /// <summary>
        /// The integer time value is taken as-is from Execution_time, with no conversion to a
        /// DateTime.
        /// </summary>
        private int _ExecutionTime;
        public int ExecutionTime
        {
            get { return _ExecutionTime; }
            set { if (_ExecutionTime != value) { SetProperty(ref _ExecutionTime, value); } }
        }

        private ulong _OrderNo;

        public ulong OrderNo
        {
            get { return _OrderNo; }
            set { if (_OrderNo != value) { SetProperty(ref _OrderNo, value); } }
        }

        private ulong _Strike_ID;
        public ulong Strike_ID
        {
            get { return _Strike_ID; }
            set { if (_Strike_ID != value) { SetProperty(ref _Strike_ID, value); } }
        }

        /// <summary>
        /// The view model matches incoming updates on this value and sorts the initial load by it
        /// in descending order, so records sharing it update the first matching row.
        /// </summary>
        private string _Strike_No;
        public string Strike_No
        {
            get { return _Strike_No; }
            set { if (_Strike_No != value) { SetProperty(ref _Strike_No, value); } }
        }

        private int _CombHedgeFlag;
        public int CombHedgeFlag
        {
            get { return _CombHedgeFlag; }
            set { if (_CombHedgeFlag != value) { SetProperty(ref _CombHedgeFlag, value); } }
        }
    }
}
