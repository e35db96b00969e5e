/*
 * Represents one selectable quantity choice that drives the basket trade view model. Checking it
 * first refuses when any preview row still lacks a price. Otherwise it records itself as the
 * selected button and, when a quantity policy exists, sets Volume from its Value and calls
 * QtyCalc. Unchecking only stores the flag. GroupName falls back to the object's string form so
 * that each button has a name.
 */
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.ClientPlugin;
using System;
using System.Linq;
namespace WELVAVEX.Client.Basket.ViewModel
{
    public class QuantityButton : LDViewModelBase
    {
        private string _Content;

        public string Content
        {
            get { return _Content; }
            set { SetProperty(ref _Content, value); }
        }

        private int _ButtonType;

        public int ButtonType
        {
            get { return _ButtonType; }
            set { SetProperty(ref _ButtonType, value); }
        }

        /// <summary>
        /// The owning view model. Checking the button reads and writes it, so it must be non-null
        /// before IsChecked is set to true.
        /// </summary>
        private TradeOfBasketCommandViewModel viewMode;

        public QuantityButton(TradeOfBasketCommandViewModel viewMode)
        { this.viewMode = viewMode; }

        private bool _IsChecked;

        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                // A price below 0.00001 counts as missing. In that case the alert is shown and the
                // setter returns before storing, so the flag stays false and the selection is not
                // changed.
                if (value == true && viewMode.OrderPreviewInfos.Count(o => o.price < 0.00001) > 0)
                {
                    Alert("还有股票没有给出的价格");
                    return;
                }
                // Setting false skips the checks and side effects below and only stores the flag.
                SetProperty(ref _IsChecked, value);

                if (value == true)
                {
                    viewMode.SelectedQuantityButtonInfo = this;
                    if (viewMode.QuantityBasedPolicyType != null)
                    {
                        viewMode.Volume = this.Value;
                        // With policy ParamValue "1", the "全部" button sends Volume 0 to QtyCalc
                        // instead of its own Value. Every other combination passes Value.
                        if (viewMode.QuantityBasedPolicyType.ParamValue == "1" && this.Content == "全部")
                        {
                            viewMode.Volume = 0;
                            viewMode.QtyCalc();
                        }
                        else
                        {
                            viewMode.Volume = this.Value;
                            viewMode.QtyCalc();
                        }
                    }
                }
            }
        }

        private bool _IsEnabled = true;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled, value); }
        }

        private double _Value;

        public double Value
        {
            get { return _Value; }
            set { SetProperty(ref _Value, value); }
        }

        private string _GroupName;

        public string GroupName
        {
            get
            {
                // Fills the name lazily from ToString on first read when it is empty or
                // whitespace, and caches it in the field without going through SetProperty.
                if (string.IsNullOrWhiteSpace(this._GroupName))
                {
                    this._GroupName = this.ToString();
                }
                return this._GroupName;
            }
            set { SetProperty(ref _GroupName, value); }
        }

        /// <summary>
        /// Returns the constant 1 regardless of the button's state.
        /// </summary>
        public double ComputingMethod()
        {
            return 1;
        }
    }
}
