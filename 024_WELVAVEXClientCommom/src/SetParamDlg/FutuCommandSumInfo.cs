/*
 * Binds one futures command summary row to a view, filling its properties from a
 * FutuCommandSumInfoModel through ReplyRowCopy both at construction and on each Update. The tick
 * has two write paths over one field: the IsSelect setter notifies bindings and fires
 * IsSelected_ChangedHandler only on a real change, while SetIsSelect notifies bindings alone.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// A futures command-sum row: made from and refreshed by its sum record; ticking it
    /// (IsSelect) tells the screen's handler, SetIsSelect changes the tick without telling it.
    /// </summary>
    public partial class FutuCommandSumInfo : Microsoft.Practices.Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// Backing field shared by IsSelect and SetIsSelect; SetIsSelect writes it directly to
        /// bypass the change event.
        /// </summary>
        private bool isSelect;

        public FutuCommandSumInfo(global::WELVAVEX.Client.MessageManager.FutuCommandSumInfoModel obj)
        {
            Update(obj);
        }
        public int asset_acco_no { get; set; }
        public dynamic comm_batch_no { get; set; }
        public int comm_dir { get; set; }
        public double comm_limit_price { get; set; }
        public int comm_opor { get; set; }
        public long comm_qty { get; set; }
        public string contrc_code { get; set; }
        public int contrc_dir { get; set; }
        public string ContrcName { get; set; }
        public int ContrcUnit { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public bool IsSelect
        {
            get { return isSelect; }
            set
            {
                // SetProperty returns false when the value is unchanged, so assigning the same
                // tick twice fires the handler once.
                if (SetProperty(ref isSelect, value, "IsSelect"))
                {
                    // The null-conditional call lets a row with no handler added through
                    // AddEventHandler be ticked without error.
                    IsSelected_ChangedHandler?.Invoke(this, new CheckedCommandEventArg());
                }
            }
        }
        public ulong row_id { get; set; }
        public dynamic strike_amt { get; set; }
        public event global::System.EventHandler<global::WELVAVEX.Client.SetParamDlg.CheckedCommandEventArg> IsSelected_ChangedHandler;
        public void AddEventHandler(global::System.EventHandler<global::WELVAVEX.Client.SetParamDlg.CheckedCommandEventArg> arg0)
        {
            IsSelected_ChangedHandler += arg0;
        }
        public void SetIsSelect(bool arg0)
        {
            // Skipping SetProperty means no equality check: calling SetIsSelect(true) twice raises
            // PropertyChanged both times and IsSelected_ChangedHandler neither time.
            isSelect = arg0;
            OnPropertyChanged("IsSelect");
        }
        public void Update(global::WELVAVEX.Client.MessageManager.FutuCommandSumInfoModel obj)
        {
            ReplyRowCopy.Copy(obj, this);
        }
    }
}
