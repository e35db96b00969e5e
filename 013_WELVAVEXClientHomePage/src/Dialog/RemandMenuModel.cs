/*
 * Extends ParamNameValue with an IsSelected flag that notifies bindings through SetProperty and
 * calls OnIsSelectChange only when the flag turns from false to true.
 */
using WELVAVEX.Client.SetParamDlg;
using System;

namespace WELVAVEX.Client.HomePage.Dialog
{
    public class RemandMenuModel : ParamNameValue
    {
        public Action<RemandMenuModel> OnIsSelectChange;
        private bool _IsSelected = false;

        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected != value)
                {
                    SetProperty(ref _IsSelected, value);
                    // Both operands are plain bools, so this runs the callback only on selection;
                    // deselecting still notifies bindings but skips the callback.
                    if (OnIsSelectChange != null & value)
                    {
                        OnIsSelectChange(this);
                    }
                }
            }
        }
    }
}
