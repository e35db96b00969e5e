/*
 * Holds one futures command as a Prism BindableBase row. It carries identifying numbers and names,
 * state strings, direction and open/close codes, price and quantity figures, frozen and executed
 * amounts, operator and executor, and int dates and times. Most properties store through
 * SetProperty behind a != check, so PropertyChanged fires only on a real change. The six product,
 * account and exchange-group members at the top are plain auto-properties that raise nothing. No
 * property derives from another, so they can be filled in any order.
 */
using System;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.FuturesSpot
{
    public class FutuSpotFutuCommandDetailModel : BindableBase
    {
        /// <summary>
        /// These auto-properties raise no PropertyChanged. A binding shows the value present when
        /// it reads them and does not follow later assignments.
        /// </summary>
        public int ProductNo { get; set; }
        public int AccountNo { get; set; }
        public int ExchangeGroupNo { get; set; }
        public string ProductName { get; set; }
        public string AccountName { get; set; }
        public string ExchangeGroupName { get; set; }

        /// <summary>
        /// The id is an unsigned 64-bit number, so it cannot be negative, and the setter compares
        /// it by value.
        /// </summary>
        private UInt64 _CommandId;
        public UInt64 CommandId
        {
            get { return _CommandId; }
            set
            {
                if (_CommandId != value)
                {
                    SetProperty(ref _CommandId, value);
                }
            }
        }
        private string _ContractCode;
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
        private string _ContractName;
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
        private Int32 _ExchangeNo;
        public Int32 ExchangeNo
        {
            get { return _ExchangeNo; }
            set
            {
                if (_ExchangeNo != value)
                {
                    SetProperty(ref _ExchangeNo, value);
                }
            }
        }
        /// <summary>
        /// CommandState and Execution_status are separate strings with no link between them.
        /// Comparison is ordinal and case-sensitive, so text differing only in case still raises
        /// PropertyChanged.
        /// </summary>
        private string _CommandState;
        public string CommandState
        {
            get { return _CommandState; }
            set
            {
                if (_CommandState != value)
                {
                    SetProperty(ref _CommandState, value);
                }
            }
        }
        private string execution_status;
        public string Execution_status
        {
            get { return execution_status; }
            set
            {
                if (execution_status != value)
                {
                    SetProperty(ref execution_status, value);
                }
            }
        }
        private int _Direction;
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
        private int _OpenClose;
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
        /// <summary>
        /// CommandPrice and DealPrice are stored independently; nothing here averages deals into
        /// DealPrice or checks it against CommandPrice.
        /// </summary>
        private double _CommandPrice;
        public double CommandPrice
        {
            get { return _CommandPrice; }
            set
            {
                if (_CommandPrice != value)
                {
                    SetProperty(ref _CommandPrice, value);
                }
            }
        }
        private double _CommandNum;
        public double CommandNum
        {
            get { return _CommandNum; }
            set
            {
                if (_CommandNum != value)
                {
                    SetProperty(ref _CommandNum, value);
                }
            }
        }
        /// <summary>
        /// OrderNum, DealVolume and Cancel_qty are independent doubles. Nothing in this class keeps
        /// them consistent with CommandNum or with each other.
        /// </summary>
        private double _OrderNum;
        public double OrderNum
        {
            get { return _OrderNum; }
            set
            {
                if (_OrderNum != value)
                {
                    SetProperty(ref _OrderNum, value);
                }
            }
        }

        private double _DealVolume;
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

        private double _DealPrice;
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
        private double cancel_qty;
        /// <summary>
        /// 已撤数量
        /// </summary>
        public double Cancel_qty
        {
            get { return cancel_qty; }
            set
            {
                if (cancel_qty != value)
                {
                    SetProperty(ref cancel_qty, value);
                }
            }
        }
        /// <summary>
        /// Frozen_amt and Execution_amt are plain stored amounts that no other property here reads
        /// or recomputes.
        /// </summary>
        private double _Frozen_amt;
        /// <summary>
        /// 已保证金
        /// </summary>
        public double Frozen_amt
        {
            get { return _Frozen_amt; }
            set
            {
                if (_Frozen_amt != value)
                {
                    SetProperty(ref _Frozen_amt, value);
                }
            }
        }
        private double execution_amt;//最新执行金额
        /// <summary>
        /// 已执行金额
        /// </summary>
        public double Execution_amt
        {
            get { return execution_amt; }
            set
            {
                if (execution_amt != value)
                {
                    SetProperty(ref execution_amt, value);
                }
            }
        }
        private int _HedgeType;
        public int HedgeType
        {
            get { return _HedgeType; }
            set
            {
                if (_HedgeType != value)
                {
                    SetProperty(ref _HedgeType, value);
                }
            }
        }
        private String comm_appr_status;
        public String Comm_appr_status
        {
            get { return comm_appr_status; }
            set
            {
                if (comm_appr_status != value)
                {
                    SetProperty(ref comm_appr_status, value);
                }
            }
        }
        /// <summary>
        /// The operator and executor setters skip the outer != check. SetProperty's own equality
        /// test still suppresses PropertyChanged for an unchanged value.
        /// </summary>
        private int _Command_operator;
        public int Command_operator
        {
            get { return _Command_operator; }
            set { SetProperty(ref _Command_operator, value); }
        }
        private String _Command_operator_name;
        public String Command_operator_name
        {
            get { return _Command_operator_name; }
            set { SetProperty(ref _Command_operator_name, value); }
        }
        private int _Command_executor;
        public int Command_executor
        {
            get { return _Command_executor; }
            set { SetProperty(ref _Command_executor, value); }
        }
        private String _command_executor_name;
        public String Command_executor_name
        {
            get { return _command_executor_name; }
            set { SetProperty(ref _command_executor_name, value); }
        }
        /// <summary>
        /// Dates and times are kept as raw ints; this class neither parses nor validates them.
        /// </summary>
        private int _Command_end_date;
        public int Command_end_date
        {
            get { return _Command_end_date; }
            set
            {
                if (_Command_end_date != value)
                {
                    SetProperty(ref _Command_end_date, value);
                }
            }
        }
        private int _Command_end_time;
        public int Command_end_time
        {
            get { return _Command_end_time; }
            set
            {
                if (_Command_end_time != value)
                {
                    SetProperty(ref _Command_end_time, value);
                }
            }
        }
        private int _Command_date;
        public int Command_date
        {
            get { return _Command_date; }
            set
            {
                if (_Command_date != value)
                {
                    SetProperty(ref _Command_date, value);
                }
            }
        }
        private int _Command_time;
        public int Command_time
        {
            get { return _Command_time; }
            set
            {
                if (_Command_time != value)
                {
                    SetProperty(ref _Command_time, value);
                }
            }
        }
    }
}
