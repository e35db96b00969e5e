/*
 * Keeps a number box's bounds, unit, step, decimal digits and nullable value. The parameterless
 * constructor gives the range 0 to double.MaxValue, no unit, value 0, step 0 and two decimals.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// The value of a number box of an order screen (its price): bounds, unit, step and decimals,
    /// and the value, whose changes OnNumericUpDownValueChanged announces.
    /// </summary>
    public partial class NumericUpDown : LDBindBase
    {
        private double? _value;

        public NumericUpDown()
            : this(double.MaxValue, 0, string.Empty, 0, 0, 2)
        {
        }

        public NumericUpDown(double maxValue, double minValue, string unit, double value, double smallChange, int numberDecimalDigits)
        {
            Maximum = maxValue;
            Minimum = minValue;
            Unit = unit;
            // Written to the field, so construction raises neither a property change nor
            // OnNumericUpDownValueChanged.
            _value = value;
            SmallChange = smallChange;
            NumberDecimalDigits = numberDecimalDigits;
        }

        public double Maximum { get; set; }
        public double Minimum { get; set; }
        public string Unit { get; set; }
        public int NumberDecimalDigits { get; set; }
        public double SmallChange { get; set; }

        public double? Value
        {
            get { return _value; }
            set
            {
                // The event fires after the property change, and only when SetProperty returns
                // true; this setter does not apply the bounds or the decimals to the new value.
                if (SetProperty(ref _value, value, "Value"))
                {
                    OnNumericUpDownValueChanged?.Invoke(value);
                }
            }
        }

        public event global::System.Action<double?> OnNumericUpDownValueChanged;
    }
}
