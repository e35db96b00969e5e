/*
 * Holds one futures deal as a Prism BindableBase row. It carries product, account and exchange
 * group as text, the contract code and name, direction and open/close codes, deal price, volume
 * and StrikeFare, an int execution time, the order number, the strike number and a combination
 * hedge flag. Every property stores through SetProperty behind a != check, so PropertyChanged
 * fires only when a value actually changes. None derives from another, so they can be filled in
 * any order.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotFutuDealInfoModel : BindableBase
    {
        /// <summary>
        /// Product, account and exchange group are strings here. FutuSpotFutuCommandDetailModel
        /// keeps int numbers alongside separate names, but a deal row carries only the text.
        /// </summary>
        private string _Product;
        private string _Account;
        private string _ExchangeGroup;
        private string _ContractCode;
        private string _ContractName;
        private int _Direction;
        private int _OpenClose;
        private double _DealPrice;
        private double _DealVolume;
        private double _StrikeFare;
        private int _ExecutionTime;
        /// <summary>
        /// OrderNo is an unsigned 64-bit number compared by value. Strike_No is a string compared
        /// ordinally and case-sensitively.
        /// </summary>
        private UInt64 _OrderNo;
        private string _Strike_No;
        /// <summary>
        /// The hedge flag is stored as a plain int; this class attaches no meaning to its values.
        /// </summary>
        private int _CombHedgeFlag;
        public string Product
        {
            get { return _Product; }
            set
            {
                if (_Product != value)
                {
                    SetProperty(ref _Product, value);
                }
            }
        }
        public string Account
        {
            get { return _Account; }
            set
            {
                if (_Account != value)
                {
                    SetProperty(ref _Account, value);
                }
            }
        }
        public string ExchangeGroup
        {
            get { return _ExchangeGroup; }
            set
            {
                if (_ExchangeGroup != value)
                {
                    SetProperty(ref _ExchangeGroup, value);
                }
            }
        }
        public string ContractCode
        {
            get { return _ContractCode; }
            set
            {
                if (_ContractCode != value)
                {
                    SetProperty(ref _ContractCode, value);
                }
            }
        }
        public string ContractName
        {
            get { return _ContractName; }
            set
            {
                if (_ContractName != value)
                {
                    SetProperty(ref _ContractName, value);
                }
            }
        }
        public int Direction
        {
            get { return _Direction; }
            set
            {
                if (_Direction != value)
                {
                    SetProperty(ref _Direction, value);
                }
            }
        }
        public int OpenClose
        {
            get { return _OpenClose; }
            set
            {
                if (_OpenClose != value)
                {
                    SetProperty(ref _OpenClose, value);
                }
            }
        }
        public double DealPrice
        {
            get { return _DealPrice; }
            set
            {
                if (_DealPrice != value)
                {
                    SetProperty(ref _DealPrice, value);
                }
            }
        }
        public double DealVolume
        {
            get { return _DealVolume; }
            set
            {
                if (_DealVolume != value)
                {
                    SetProperty(ref _DealVolume, value);
                }
            }
        }
        public double StrikeFare
        {
            get { return _StrikeFare; }
            set
            {
                if (_StrikeFare != value)
                {
                    SetProperty(ref _StrikeFare, value);
                }
            }
        }
        /// <summary>
        /// The execution time stays a raw int; nothing here converts or checks it.
        /// </summary>
        public int ExecutionTime
        {
            get { return _ExecutionTime; }
            set
            {
                if (_ExecutionTime != value)
                {
                    SetProperty(ref _ExecutionTime, value);
                }
            }
        }
        public UInt64 OrderNo
        {
            get { return _OrderNo; }
            set
            {
                if (_OrderNo != value)
                {
                    SetProperty(ref _OrderNo, value);
                }
            }
        }
        public string Strike_No
        {
            get { return _Strike_No; }
            set
            {
                if (_Strike_No != value)
                {
                    SetProperty(ref _Strike_No, value);
                }
            }
        }
        /// <summary>
        /// As with every setter in this class, an unchanged value returns without raising
        /// PropertyChanged.
        /// </summary>
        public int CombHedgeFlag
        {
            get { return _CombHedgeFlag; }
            set
            {
                if (_CombHedgeFlag != value)
                {
                    SetProperty(ref _CombHedgeFlag, value);
                }
            }
        }
    }
}
