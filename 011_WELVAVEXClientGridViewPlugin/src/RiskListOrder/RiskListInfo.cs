/*
 * Holds one risk-authorization order row for grid binding. It is built by copying the same set of
 * fields from another RiskListInfo, a RiskOrderData or a FunctdsecuL_3_91Model, or refreshed in
 * place from RiskOrderData through Update. Rows are matched by risk_exempt_id. Many setters fill a
 * companion display-name property by looking up the new number in DataToNoMap, AccountDC, CodeDC
 * or DataDictionaryCenter, so assignment order matters wherever a lookup reads another field.
 * Setting Risk_exempt_remark calls OnRemarkChanged unless needTrigger is false, and each copy
 * routine keeps it false while it assigns fields.
 */
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Commom.Model;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace WELVAVEX.Client.GridViewPlugin.RiskListOrder
{
    public class RiskListInfo : BaseSelectBindModel<RiskOrderData>
    {
        /// <summary>
        /// A public delegate field that subscribers combine with +=. Risk_exempt_remark invokes it
        /// with the row itself as the argument.
        /// </summary>
        public Action<RiskListInfo> OnRemarkChanged;
        public Action<RiskListInfo> OnIsCheckedChanged;
        /// <summary>
        /// Leaves every field at its default value, with needTrigger true.
        /// </summary>
        public RiskListInfo()
        {
        }

        /// <summary>
        /// Copies a row field by field. The remark is read from the public risk_exempt_remark field
        /// and the approval status through its property. needTrigger stays false throughout, so the
        /// remark assignment calls no OnRemarkChanged, and it is set back to true at the end.
        /// </summary>
        public RiskListInfo(RiskListInfo model)
        {
            needTrigger = false;
            this.opor_co_no = model.opor_co_no;
            this.opor_no = model.opor_no;
            this.oper_mac = model.oper_mac;
            this.oper_ip_addr = model.oper_ip_addr;
            this.oper_info = model.oper_info;
            this.oper_way = model.oper_way;
            this.oper_func_code = model.oper_func_code;
            this.init_date = model.init_date;
            this.co_no = model.co_no;
            this.pd_no = model.pd_no;
            this.exch_group_no = model.exch_group_no;
            this.asset_acco_no = model.asset_acco_no;
            this.exch_no = model.exch_no;
            // exch_no must already be assigned at this point, because the stock_code setter looks
            // up the stock name using the current exch_no.
            this.stock_code = model.stock_code;
            this.stock_code_no = model.stock_code_no;
            this.risk_exempt_id = model.risk_exempt_id;
            this.combo_code = model.combo_code;
            this.comm_batch_no = model.comm_batch_no;
            this.comm_executor = model.comm_executor;
            this.comm_dir = model.comm_dir;
            this.price_kind = model.price_kind;
            this.ctrl_type = model.ctrl_type;
            this.comm_limit_price = model.comm_limit_price;
            this.limit_actual_price = model.limit_actual_price;
            this.comm_qty = model.comm_qty;
            this.comm_amt = model.comm_amt;
            this.comm_remark = model.comm_remark;
            this.comm_begin_date = model.comm_begin_date;
            this.comm_end_date = model.comm_end_date;
            this.comm_begin_time = model.comm_begin_time;
            this.comm_end_time = model.comm_end_time;
            this.external_no = model.external_no;
            this.basket_id = model.basket_id;
            this.comm_oper_way = model.comm_oper_way;
            this.comm_remark_info = model.comm_remark_info;
            this.acco_concat_info = model.acco_concat_info;
            this.remark_info = model.remark_info;
            this.Risk_exempt_remark = model.risk_exempt_remark;
            this.Risk_exempt_appr_status = model.Risk_exempt_appr_status;
            // Assigned after the status on purpose. The status setter reads the operator number
            // while it still holds the old value, so the operator name is recomputed here with
            // both values current.
            this.risk_exempt_appr_oper = model.risk_exempt_appr_oper;
            this.appr_remark_info = model.appr_remark_info;
            this.Is_rzrq_comm = model.Is_rzrq_comm;
            needTrigger = true;
        }
    /// <summary>
    /// Performs the same copy from RiskOrderData, whose remark, approval status and margin flag use
    /// lower-case member names.
    /// </summary>
    public RiskListInfo(RiskOrderData model)
    {
             needTrigger = false;
            this.opor_co_no = model.opor_co_no;
            this.opor_no = model.opor_no;
            this.oper_mac = model.oper_mac;
            this.oper_ip_addr = model.oper_ip_addr;
            this.oper_info = model.oper_info;
            this.oper_way = model.oper_way;
            this.oper_func_code = model.oper_func_code;
            this.init_date = model.init_date;
            this.co_no = model.co_no;
            this.pd_no = model.pd_no;
            this.exch_group_no = model.exch_group_no;
            this.asset_acco_no = model.asset_acco_no;
            this.exch_no = model.exch_no;
            this.stock_code = model.stock_code;
            this.stock_code_no = model.stock_code_no;
            this.risk_exempt_id = model.risk_exempt_id;
            this.combo_code = model.combo_code;
            this.comm_batch_no = model.comm_batch_no;
            this.comm_executor = model.comm_executor;
            this.comm_dir = model.comm_dir;
            this.price_kind = model.price_kind;
            this.ctrl_type = model.ctrl_type;
            this.comm_limit_price = model.comm_limit_price;
            this.limit_actual_price = model.limit_actual_price;
            this.comm_qty = model.comm_qty;
            this.comm_amt = model.comm_amt;
            this.comm_remark = model.comm_remark;
            this.comm_begin_date = model.comm_begin_date;
            this.comm_end_date = model.comm_end_date;
            this.comm_begin_time = model.comm_begin_time;
            this.comm_end_time = model.comm_end_time;
            this.external_no = model.external_no;
            this.basket_id = model.basket_id;
            this.comm_oper_way = model.comm_oper_way;
            this.comm_remark_info = model.comm_remark_info;
            this.acco_concat_info = model.acco_concat_info;
            this.remark_info = model.remark_info;
            this.Risk_exempt_remark = model.risk_exempt_remark;
            this.Risk_exempt_appr_status = model.risk_exempt_appr_status;
            this.risk_exempt_appr_oper = model.risk_exempt_appr_oper;
            this.appr_remark_info = model.appr_remark_info;
            this.Is_rzrq_comm = model.is_rzrq_comm;
            needTrigger = true;
        }
        /// <summary>
        /// Performs the same copy from FunctdsecuL_3_91Model. Keep this field list in step with the
        /// other constructors and Update, which copy the same fields in the same order.
        /// </summary>
        public RiskListInfo(FunctdsecuL_3_91Model model)
        {
            needTrigger = false;
            this.opor_co_no = model.opor_co_no;
            this.opor_no = model.opor_no;
            this.oper_mac = model.oper_mac;
            this.oper_ip_addr = model.oper_ip_addr;
            this.oper_info = model.oper_info;
            this.oper_way = model.oper_way;
            this.oper_func_code = model.oper_func_code;
            this.init_date = model.init_date;
            this.co_no = model.co_no;
            this.pd_no = model.pd_no;
            this.exch_group_no = model.exch_group_no;
            this.asset_acco_no = model.asset_acco_no;
            this.exch_no = model.exch_no;
            this.stock_code = model.stock_code;
            this.stock_code_no = model.stock_code_no;
            this.risk_exempt_id = model.risk_exempt_id;
            this.combo_code = model.combo_code;
            this.comm_batch_no = model.comm_batch_no;
            this.comm_executor = model.comm_executor;
            this.comm_dir = model.comm_dir;
            this.price_kind = model.price_kind;
            this.ctrl_type = model.ctrl_type;
            this.comm_limit_price = model.comm_limit_price;
            this.limit_actual_price = model.limit_actual_price;
            this.comm_qty = model.comm_qty;
            this.comm_amt = model.comm_amt;
            this.comm_remark = model.comm_remark;
            this.comm_begin_date = model.comm_begin_date;
            this.comm_end_date = model.comm_end_date;
            this.comm_begin_time = model.comm_begin_time;
            this.comm_end_time = model.comm_end_time;
            this.external_no = model.external_no;
            this.basket_id = model.basket_id;
            this.comm_oper_way = model.comm_oper_way;
            this.comm_remark_info = model.comm_remark_info;
            this.acco_concat_info = model.acco_concat_info;
            this.remark_info = model.remark_info;
            this.Risk_exempt_remark = model.risk_exempt_remark;
            this.Risk_exempt_appr_status = model.risk_exempt_appr_status;
            this.risk_exempt_appr_oper = model.risk_exempt_appr_oper;
            this.appr_remark_info = model.appr_remark_info;
            this.Is_rzrq_comm = model.is_rzrq_comm;
            needTrigger = true;
        }

        /// <summary>
        /// Refreshes an existing row in place with the same field list and order as the
        /// constructors. Because needTrigger is false, the remark write here does not call
        /// OnRemarkChanged, so a refresh is not spread to other selected rows by EditRiskViewModel.
        /// </summary>
        public override void Update(RiskOrderData model)
        {
            needTrigger = false;
            this.opor_co_no = model.opor_co_no;
            this.opor_no = model.opor_no;
            this.oper_mac = model.oper_mac;
            this.oper_ip_addr = model.oper_ip_addr;
            this.oper_info = model.oper_info;
            this.oper_way = model.oper_way;
            this.oper_func_code = model.oper_func_code;
            this.init_date = model.init_date;
            this.co_no = model.co_no;
            this.pd_no = model.pd_no;
            this.exch_group_no = model.exch_group_no;
            this.asset_acco_no = model.asset_acco_no;
            this.exch_no = model.exch_no;
            this.stock_code = model.stock_code;
            this.stock_code_no = model.stock_code_no;
            this.risk_exempt_id = model.risk_exempt_id;
            this.combo_code = model.combo_code;
            this.comm_batch_no = model.comm_batch_no;
            this.comm_executor = model.comm_executor;
            this.comm_dir = model.comm_dir;
            this.price_kind = model.price_kind;
            this.ctrl_type = model.ctrl_type;
            this.comm_limit_price = model.comm_limit_price;
            this.limit_actual_price = model.limit_actual_price;
            this.comm_qty = model.comm_qty;
            this.comm_amt = model.comm_amt;
            this.comm_remark = model.comm_remark;
            this.comm_begin_date = model.comm_begin_date;
            this.comm_end_date = model.comm_end_date;
            this.comm_begin_time = model.comm_begin_time;
            this.comm_end_time = model.comm_end_time;
            this.external_no = model.external_no;
            this.basket_id = model.basket_id;
            this.comm_oper_way = model.comm_oper_way;
            this.comm_remark_info = model.comm_remark_info;
            this.acco_concat_info = model.acco_concat_info;
            this.remark_info = model.remark_info;
            this.Risk_exempt_remark = model.risk_exempt_remark;
            this.Risk_exempt_appr_status = model.risk_exempt_appr_status;
            this.risk_exempt_appr_oper = model.risk_exempt_appr_oper;
            this.appr_remark_info = model.appr_remark_info;
            this.Is_rzrq_comm = model.is_rzrq_comm;
            needTrigger = true;
        
        }

        /// <summary>
        /// Two rows match when their risk_exempt_id values are equal. The argument must be a
        /// RiskListInfo, or the cast throws InvalidCastException; a null argument throws
        /// NullReferenceException on the member access.
        /// </summary>
        public override bool Compare(BaseBindModel<RiskOrderData> newInfo)
        {
            return ((RiskListInfo)newInfo).risk_exempt_id == this.risk_exempt_id;
        }

        /// <summary>
        /// Uses the same identity rule, applied against the raw data record.
        /// </summary>
        public override bool Compare(RiskOrderData newInfo)
        {
            return newInfo.risk_exempt_id == this.risk_exempt_id;
        }

        /// <summary>
        /// A new row gets its fields exactly the way an existing one is refreshed.
        /// </summary>
        public override void Create(RiskOrderData newInfo)
        {
            this.Update(newInfo);
        }
        /// <summary>
        /// Display label for comm_oper_way, filled by that property's setter and not by oper_way's.
        /// </summary>
        public string oper_way_name
        {
            get { return _oper_way_name; }
            set { SetProperty(ref _oper_way_name, value); }
        }
        /// <summary>
        /// Filled by opor_no's setter.
        /// </summary>
        public string opor_no_Name
        {
            get
            {
                return _opor_no_Name;
            }

            set
            {
                SetProperty(ref _opor_no_Name, value);
            }
        }
        /// <summary>
        /// Plain auto-properties like this one raise no change notification, so a bound view is not
        /// told about later writes.
        /// </summary>
        public int opor_co_no
        {
            get;
            set;
        }

        /// <summary>
        /// Each write also refreshes opor_no_Name through the operator-number lookup.
        /// </summary>
        public int opor_no
        {
            get
            {
                return _opor_no;
            }

            set
            {
                SetProperty(ref _opor_no, value);
                this.opor_no_Name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(_opor_no);
            }
        }

        public string oper_mac
        {
            get;
            set;
        }

        public string oper_ip_addr
        {
            get;
            set;
        }

        public string oper_info
        {
            get;
            set;
        }

        public string oper_way
        {
            get
            {
                return _oper_way;
            }

            set
            {
                SetProperty(ref _oper_way, value);
            }
        }

        public string oper_func_code
        {
            get;
            set;
        }

        public int init_date
        {
            get;
            set;
        }

        public int co_no
        {
            get;
            set;
        }

        /// <summary>
        /// Writing pd_no looks up the product name and stores it in pd_no_name, raising a
        /// notification for both properties.
        /// </summary>
        public int pd_no
        {
            get
            {
                return _pd_no;
            }

            set
            {
                SetProperty(ref _pd_no, value);
                this.pd_no_name = DataCenter.DC.AccountDC.Ins.GetProductName(_pd_no);
            }
        }
        public string pd_no_name
        {
            get
            {
                return _pd_no_name;
            }

            set
            {
                SetProperty(ref _pd_no_name, value);
            }
        }

        /// <summary>
        /// Follows the same pattern, storing the looked-up group name in ExchGroupName.
        /// </summary>
        public int exch_group_no
        {
            get
            {
                return _exch_group_no;
            }

            set
            {
                SetProperty(ref _exch_group_no, value);
                this.ExchGroupName = DataCenter.DC.AccountDC.Ins.GetExchGroupName(_exch_group_no);
            }
        }

        /// <summary>
        /// Follows the same pattern, storing the looked-up asset name in AssetAccountName.
        /// </summary>
        public int asset_acco_no
        {
            get
            {
                return _asset_acco_no;
            }

            set
            {
                SetProperty(ref _asset_acco_no, value);
                this.AssetAccountName = DataCenter.DC.AccountDC.Ins.GetAssetName(_asset_acco_no);
            }
        }
        public string AssetAccountName
        {
            get
            {
                return _assetAccountName;
            }

            set
            {
                SetProperty(ref _assetAccountName, value);
            }
        }

        /// <summary>
        /// Has no name lookup of its own, but the stock_code setter reads it to find the stock.
        /// </summary>
        public int exch_no
        {
            get
            {
                return _exch_no;
            }

            set
            {
                SetProperty(ref _exch_no, value);
            }
        }
        public string exch_noName
        {
            get
            {
                return _exch_noName;
            }

            set
            {
                SetProperty(ref _exch_noName, value);
            }
        }

        /// <summary>
        /// Filled by exch_group_no's setter.
        /// </summary>
        public string ExchGroupName
        {
            get
            {
                return _exchGroupName;
            }

            set
            {
                SetProperty(ref _exchGroupName, value);
            }
        }
        /// <summary>
        /// The name lookup runs only for a non-empty code, using the current exch_no. A null or
        /// empty code leaves stock_name unchanged, and a code the lookup cannot find sets
        /// stock_name to null through the null-conditional chain.
        /// </summary>
        public string stock_code
        {
            get
            {
                return _stock_code;
            }

            set
            {
                SetProperty(ref _stock_code, value);
                if (!string.IsNullOrEmpty(stock_code))
                {
                    var codeInfo = DataCenter.DC.CodeDC.Ins.FastFindFirst(exch_no, stock_code);
                    this.stock_name = codeInfo?.CodeInfo?.StockName;
                }
            }
        }

        /// <summary>
        /// Filled by stock_code's setter.
        /// </summary>
        public string stock_name
        {
            get
            {
                return _stock_name;
            }

            set
            {
                SetProperty(ref _stock_name, value);
            }
        }

        public int stock_code_no
        {
            get;
            set;
        }

        /// <summary>
        /// Identity key used by both Compare overloads and by EditRiskViewModel's selected-row
        /// lookup.
        /// </summary>
        public ulong risk_exempt_id
        {
            get;
            set;
        }

        public string combo_code
        {
            get;
            set;
        }

        public int comm_batch_no
        {
            get;
            set;
        }

        /// <summary>
        /// Uses the same operator lookup as opor_no and stores the result in comm_executor_Name.
        /// </summary>
        public int comm_executor
        {
            get
            {
                return _comm_executor;
            }

            set
            {
                SetProperty(ref _comm_executor, value);
                this.comm_executor_Name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(_comm_executor);
            }
        }

        /// <summary>
        /// Filled by comm_executor's setter.
        /// </summary>
        public string comm_executor_Name
        {
            get
            {
                return _comm_executor_Name;
            }

            set
            {
                SetProperty(ref _comm_executor_Name, value);
            }
        }

        public int comm_dir
        {
            get;
            set;
        }

        public int price_kind
        {
            get;
            set;
        }

        public int ctrl_type
        {
            get;
            set;
        }

        public double comm_limit_price
        {
            get;
            set;
        }

        public double limit_actual_price
        {
            get;
            set;
        }

        public double comm_qty
        {
            get;
            set;
        }

        public double comm_amt
        {
            get;
            set;
        }

        public string comm_remark
        {
            get;
            set;
        }

        public int comm_begin_date
        {
            get;
            set;
        }

        public int comm_end_date
        {
            get;
            set;
        }

        public int comm_begin_time
        {
            get;
            set;
        }

        public int comm_end_time
        {
            get;
            set;
        }

        public ulong external_no
        {
            get;
            set;
        }

        public ulong basket_id
        {
            get;
            set;
        }

        /// <summary>
        /// The label comes from the data dictionary entry for the "comm_oper_way" field and is
        /// stored in oper_way_name.
        /// </summary>
        public string comm_oper_way
        {
            get
            {
                return _comm_oper_way;
            }

            set
            {
                SetProperty(ref _comm_oper_way, value);
                oper_way_name = Client.DataCenter.DataDictionaryCenter.Instance.GetNameByFieldValue("comm_oper_way",value);
            }
        }

        public string comm_remark_info
        {
            get;
            set;
        }

        public string acco_concat_info
        {
            get;
            set;
        }

        public string remark_info
        {
            get;
            set;
        }

        /// <summary>
        /// Notifies through SetProperty, then calls OnRemarkChanged when a handler is attached and
        /// needTrigger is true. The SetProperty result is not checked, so the callback also runs
        /// for a write that leaves the value unchanged.
        /// </summary>
        public string Risk_exempt_remark
        {
            get
            {
                return risk_exempt_remark;
            }

            set
            {
                SetProperty(ref risk_exempt_remark, value);
                if(OnRemarkChanged!=null&&needTrigger)
                {
                    OnRemarkChanged(this);
                }
              
            }
        }

        /// <summary>
        /// Example: "2" parses to 2 and takes the Description of the RiskOrderStateEnum entry whose
        /// ID is 2, or null if no entry has that ID. An empty string or "abc" sets an empty string
        /// instead.
        /// </summary>
        public string Risk_exempt_appr_status
        {
            get
            {
                return _risk_exempt_appr_status;
            }

            set
            {
                SetProperty(ref _risk_exempt_appr_status, value);
                // status keeps the value 0 when parsing fails, but in that case the value is not
                // used.
                int status = 0;
                if (!string.IsNullOrEmpty(value) && int.TryParse(value, out status))
                {
                    var item = EnumHelper.GetListFromEnum<RiskOrderStateEnum>().FirstOrDefault(x => x.ID == status);
                    this.Risk_exempt_appr_statusStr = item?.Description;
                }
                else
                {
                    this.Risk_exempt_appr_statusStr = string.Empty;
                }
                // Any non-empty status other than "1" also refreshes the approving operator's
                // name. For "1" or an empty status, the name keeps its previous value.
                if (!string.IsNullOrEmpty(_risk_exempt_appr_status) && _risk_exempt_appr_status != "1")
                {
                    this.risk_exempt_appr_oper_Name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(_risk_exempt_appr_oper); ;
                }
            }
        }

        /// <summary>
        /// Checks the same status condition as Risk_exempt_appr_status, so whichever of the two is
        /// written last computes the name from both current values.
        /// </summary>
        public int risk_exempt_appr_oper
        {
            get
            {
                return _risk_exempt_appr_oper;
            }

            set
            {
                SetProperty(ref _risk_exempt_appr_oper, value);
                if (!string.IsNullOrEmpty(_risk_exempt_appr_status) && _risk_exempt_appr_status != "1")
                {
                    this.risk_exempt_appr_oper_Name = DataToNoMap.Instance.GetOperatorNameByOperatorNo(_risk_exempt_appr_oper); ;
                }
            }
        }
        /// <summary>
        /// Set only while the approval status is non-empty and not "1".
        /// </summary>
        public string risk_exempt_appr_oper_Name
        {
            get
            {
                return _risk_exempt_appr_oper_Name;
            }

            set
            {
                SetProperty(ref _risk_exempt_appr_oper_Name, value);
            }
        }

        /// <summary>
        /// Has no access modifier, so it is private: bindings cannot read it, though the copy
        /// constructor can still read it from another instance.
        /// </summary>
        string appr_remark_info
        {
            get;set;
        }

        /// <summary>
        /// A value of 0 shows "否" (no), and any other value, such as 1 or -1, shows "是" (yes).
        /// </summary>
        public int Is_rzrq_comm
        {
            get
            {
                return _is_rzrq_comm;
            }

            set
            {
                SetProperty(ref _is_rzrq_comm, value);
                this.Is_rzrq_commStr = _is_rzrq_comm == 0 ? "否" : "是";
            }
        }

        /// <summary>
        /// Text form of Is_rzrq_comm, kept in step by that setter. Writing it directly does not
        /// change the number.
        /// </summary>
        public string Is_rzrq_commStr
        {
            get
            {
                return _is_rzrq_commStr;
            }

            set
            {
                SetProperty(ref _is_rzrq_commStr, value);
            }
        }

        /// <summary>
        /// Filled only by the Risk_exempt_appr_status setter, with a description, null or an empty
        /// string.
        /// </summary>
        public string Risk_exempt_appr_statusStr
        {
            get
            {
                return _risk_exempt_appr_statusStr;
            }

            set
            {
                SetProperty(ref _risk_exempt_appr_statusStr, value);
            }
        }

        private string _oper_way_name;
        private string _opor_no_Name;
        private int _opor_no;
        private string _oper_way;
        private int _pd_no;
        private string _pd_no_name;
        private int _exch_group_no;
        private int _asset_acco_no;
        private string _assetAccountName;
        private int _exch_no;
        private string _exch_noName;
        private string _exchGroupName;
        private string _stock_code;
        private string _stock_name;
        private int _comm_executor;
        private string _comm_executor_Name;
        private string _comm_oper_way;
        /// <summary>
        /// Public backing field of Risk_exempt_remark that the copy constructor reads directly.
        /// Writing it directly skips both the change notification and OnRemarkChanged.
        /// </summary>
        public string risk_exempt_remark;
        private string _risk_exempt_appr_status;
        private int _risk_exempt_appr_oper;
        private string _risk_exempt_appr_oper_Name;
        private int _is_rzrq_comm;
        private string _is_rzrq_commStr;
        private string _risk_exempt_appr_statusStr;
        /// <summary>
        /// While false, Risk_exempt_remark does not call OnRemarkChanged. The copy routines and
        /// EditRiskViewModel clear it around bulk writes and then set it back to true.
        /// </summary>
        public bool needTrigger = true;
    }

}
