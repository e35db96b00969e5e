/*
 * Keeps a bindable copy of a futures command. Each property stores into its backing field through
 * Prism's SetProperty, which raises PropertyChanged only when the new value differs, so calling
 * Update with a fresher model notifies the grid only for the columns that changed. The
 * model-taking constructor and Update share one copy path.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.DataCenter.Util
{
    /// <summary>
    /// A futures command as a grid row: the fields of its FutuCommandInfoModel, copied on
    /// construction and again on each Update, each change told to the binding.
    /// </summary>
    public partial class FutuCommandInfo : BindableBase
    {
        private int _asset_acco_no;
        private string _comm_appr_status;
        private double _comm_cancel_qty;
        private int _comm_dir;
        private ulong _comm_id;
        private double _comm_qty;
        private string _comm_status;
        private int _contrc_dir;
        private string _Exch_group_name;
        private int _exch_group_no;
        private int _exch_no;
        private int _hedge_type;
        private int _OperatorID;
        private double _order_qty;
        private int _pd_no;
        private int _Precision;
        private string _Product_Name;

        /// <summary>
        /// Leaves every field at its default and raises no notifications; a later Update fills it.
        /// </summary>
        public FutuCommandInfo()
        {
        }

        /// <summary>
        /// Runs the same copy as Update. No handler can be attached yet, so the notifications
        /// raised here reach nobody.
        /// </summary>
        public FutuCommandInfo(FutuCommandInfoModel newInfo)
        {
            Update(newInfo);
        }

        /// <summary>
        /// With comm_qty at 100, setting 100 again raises nothing; setting 120 stores it and raises
        /// PropertyChanged for comm_qty.
        /// </summary>
        public int asset_acco_no { get { return _asset_acco_no; } set { SetProperty(ref _asset_acco_no, value); } }
        public string comm_appr_status { get { return _comm_appr_status; } set { SetProperty(ref _comm_appr_status, value); } }
        public double comm_cancel_qty { get { return _comm_cancel_qty; } set { SetProperty(ref _comm_cancel_qty, value); } }
        public int comm_dir { get { return _comm_dir; } set { SetProperty(ref _comm_dir, value); } }
        public ulong comm_id { get { return _comm_id; } set { SetProperty(ref _comm_id, value); } }
        public double comm_qty { get { return _comm_qty; } set { SetProperty(ref _comm_qty, value); } }
        public string comm_status { get { return _comm_status; } set { SetProperty(ref _comm_status, value); } }
        public int contrc_dir { get { return _contrc_dir; } set { SetProperty(ref _contrc_dir, value); } }
        public string Exch_group_name { get { return _Exch_group_name; } set { SetProperty(ref _Exch_group_name, value); } }
        public int exch_group_no { get { return _exch_group_no; } set { SetProperty(ref _exch_group_no, value); } }
        public int exch_no { get { return _exch_no; } set { SetProperty(ref _exch_no, value); } }
        public int hedge_type { get { return _hedge_type; } set { SetProperty(ref _hedge_type, value); } }
        /// <summary>
        /// The command's operator (comm_opor).
        /// </summary>
        public int OperatorID { get { return _OperatorID; } set { SetProperty(ref _OperatorID, value); } }
        public double order_qty { get { return _order_qty; } set { SetProperty(ref _order_qty, value); } }
        public int pd_no { get { return _pd_no; } set { SetProperty(ref _pd_no, value); } }
        public int Precision { get { return _Precision; } set { SetProperty(ref _Precision, value); } }
        public string Product_Name { get { return _Product_Name; } set { SetProperty(ref _Product_Name, value); } }

        /// <summary>
        /// Virtual, so a subclass can copy further fields; an override that skips base.Update loses
        /// the copy of these.
        /// </summary>
        public virtual void Update(FutuCommandInfoModel newInfo)
        {
            // A null model is ignored rather than clearing the row, so the previous values stay
            // shown.
            if (newInfo == null)
            {
                return;
            }
            // Each assignment fires its own PropertyChanged in this order, so a listener can see a
            // row that mixes old and new values until the last one.
            asset_acco_no = newInfo.asset_acco_no;
            comm_appr_status = newInfo.comm_appr_status;
            comm_cancel_qty = newInfo.comm_cancel_qty;
            comm_dir = newInfo.comm_dir;
            comm_id = newInfo.comm_id;
            comm_qty = newInfo.comm_qty;
            comm_status = newInfo.comm_status;
            contrc_dir = newInfo.contrc_dir;
            Exch_group_name = newInfo.Exch_group_name;
            exch_group_no = newInfo.exch_group_no;
            exch_no = newInfo.exch_no;
            hedge_type = newInfo.hedge_type;
            // This is the only property whose name differs from the model's field.
            OperatorID = newInfo.comm_opor;
            order_qty = newInfo.order_qty;
            pd_no = newInfo.pd_no;
            Precision = newInfo.Precision;
            Product_Name = newInfo.Product_Name;
        }
    }
}
