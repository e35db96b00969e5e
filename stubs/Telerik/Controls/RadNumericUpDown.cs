// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// When a typed number becomes the Value: when the box loses focus (or on Enter), or at each key.
    /// </summary>
    public enum UpdateValueEvent
    {
        LostFocus,
        PropertyChanged,
    }

    /// <summary>
    /// What happens to the text when the box gets the focus.
    /// </summary>
    public enum SelectionOnFocus
    {
        Unchanged,
        SelectAll,
    }

    /// <summary>
    /// A number box with spin buttons: WPF's RangeBase (Value between Minimum and Maximum, stepped by
    /// SmallChange), shown by a template with a text box "textbox" and repeat buttons "increase" and
    /// "decrease".
    /// </summary>
    [TemplatePart(Name = "textbox", Type = typeof(TextBox))]
    [TemplatePart(Name = "increase", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "decrease", Type = typeof(RepeatButton))]
    public class RadNumericUpDown : RangeBase
    {
        public static readonly DependencyProperty NumberDecimalDigitsProperty =
            DependencyProperty.Register("NumberDecimalDigits", typeof(int), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(-1, OnFormatChanged));

        public static readonly DependencyProperty IsIntegerProperty =
            DependencyProperty.Register("IsInteger", typeof(bool), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(false, OnFormatChanged));

        /// <summary>
        /// ShowButtons is never read in this stub, so the increase and decrease buttons stay wired
        /// and shown as the template has them, unlike Telerik, which hides the spin buttons when it
        /// is false.
        /// </summary>
        public static readonly DependencyProperty ShowButtonsProperty =
            DependencyProperty.Register("ShowButtons", typeof(bool), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty SelectionOnFocusProperty =
            DependencyProperty.Register("SelectionOnFocus", typeof(SelectionOnFocus), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(SelectionOnFocus.Unchanged));

        public static readonly DependencyProperty UpdateValueEventProperty =
            DependencyProperty.Register("UpdateValueEvent", typeof(UpdateValueEvent), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(UpdateValueEvent.LostFocus));

        private TextBox textBox;
        private RepeatButton increase;
        private RepeatButton decrease;
        private bool showingValue;

        static RadNumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadNumericUpDown), new FrameworkPropertyMetadata(typeof(RadNumericUpDown)));
            MinimumProperty.OverrideMetadata(typeof(RadNumericUpDown), new FrameworkPropertyMetadata(double.MinValue));
            MaximumProperty.OverrideMetadata(typeof(RadNumericUpDown), new FrameworkPropertyMetadata(double.MaxValue));
            SmallChangeProperty.OverrideMetadata(typeof(RadNumericUpDown), new FrameworkPropertyMetadata(1.0));
        }

        public int NumberDecimalDigits
        {
            get { return (int)this.GetValue(NumberDecimalDigitsProperty); }
            set { this.SetValue(NumberDecimalDigitsProperty, value); }
        }

        public bool IsInteger
        {
            get { return (bool)this.GetValue(IsIntegerProperty); }
            set { this.SetValue(IsIntegerProperty, value); }
        }

        public bool ShowButtons
        {
            get { return (bool)this.GetValue(ShowButtonsProperty); }
            set { this.SetValue(ShowButtonsProperty, value); }
        }

        public SelectionOnFocus SelectionOnFocus
        {
            get { return (SelectionOnFocus)this.GetValue(SelectionOnFocusProperty); }
            set { this.SetValue(SelectionOnFocusProperty, value); }
        }

        public UpdateValueEvent UpdateValueEvent
        {
            get { return (UpdateValueEvent)this.GetValue(UpdateValueEventProperty); }
            set { this.SetValue(UpdateValueEventProperty, value); }
        }

        /// <summary>
        /// The text as it stands in the box (typed, not yet taken as the Value).
        /// </summary>
        public string ContentText
        {
            get { return this.textBox != null ? this.textBox.Text : this.FormatValue(); }
        }

        public void SelectAll()
        {
            this.textBox?.SelectAll();
        }

        public override void OnApplyTemplate()
        {
            if (this.textBox != null)
            {
                this.textBox.TextChanged -= this.OnTextChanged;
                this.textBox.LostKeyboardFocus -= this.OnTextLostFocus;
                this.textBox.GotKeyboardFocus -= this.OnTextGotFocus;
            }
            if (this.increase != null)
            {
                this.increase.Click -= this.OnIncrease;
            }
            if (this.decrease != null)
            {
                this.decrease.Click -= this.OnDecrease;
            }
            base.OnApplyTemplate();
            this.textBox = this.GetTemplateChild("textbox") as TextBox;
            this.increase = this.GetTemplateChild("increase") as RepeatButton;
            this.decrease = this.GetTemplateChild("decrease") as RepeatButton;
            if (this.textBox != null)
            {
                this.textBox.TextChanged += this.OnTextChanged;
                this.textBox.LostKeyboardFocus += this.OnTextLostFocus;
                this.textBox.GotKeyboardFocus += this.OnTextGotFocus;
            }
            if (this.increase != null)
            {
                this.increase.Click += this.OnIncrease;
            }
            if (this.decrease != null)
            {
                this.decrease.Click += this.OnDecrease;
            }
            this.ShowValue();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            this.ShowValue();
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (e.OriginalSource == this && this.textBox != null)
            {
                this.textBox.Focus();
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            switch (e.Key)
            {
                case Key.Up:
                    this.TakeText();
                    this.Step(this.SmallChange);
                    e.Handled = true;
                    break;
                case Key.Down:
                    this.TakeText();
                    this.Step(-this.SmallChange);
                    e.Handled = true;
                    break;
                case Key.Enter:
                    this.TakeText();
                    break;
            }
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadNumericUpDown)d).ShowValue();
        }

        private void OnIncrease(object sender, RoutedEventArgs e)
        {
            this.TakeText();
            this.Step(this.SmallChange);
        }

        private void OnDecrease(object sender, RoutedEventArgs e)
        {
            this.TakeText();
            this.Step(-this.SmallChange);
        }

        private void Step(double change)
        {
            this.SetCurrentValue(ValueProperty, this.Round(this.Value + change));
            this.ShowValue();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.showingValue && this.UpdateValueEvent == UpdateValueEvent.PropertyChanged)
            {
                double value;
                if (this.TryParse(this.textBox.Text, out value))
                {
                    this.showingValue = true;
                    this.SetCurrentValue(ValueProperty, value);
                    this.showingValue = false;
                }
            }
        }

        private void OnTextGotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.SelectionOnFocus == SelectionOnFocus.SelectAll)
            {
                this.textBox.SelectAll();
            }
        }

        private void OnTextLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.TakeText();
        }

        /// <summary>
        /// Takes the typed text as the Value (an empty or unreadable text puts the Value back in the box).
        /// </summary>
        private void TakeText()
        {
            if (this.textBox == null)
            {
                return;
            }
            double value;
            // The Value here is RangeBase's non-nullable double, so an emptied box gets the last
            // number back, unlike Telerik, whose nullable Value becomes null when the text is
            // cleared.
            if (this.TryParse(this.textBox.Text, out value))
            {
                this.SetCurrentValue(ValueProperty, value);
            }
            this.ShowValue();
        }

        private bool TryParse(string text, out double value)
        {
            if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value))
            {
                value = this.Round(value);
                return true;
            }
            return false;
        }

        private double Round(double value)
        {
            int digits = this.IsInteger ? 0 : this.NumberDecimalDigits;
            return digits >= 0 ? Math.Round(value, Math.Min(digits, 15)) : value;
        }

        private string FormatValue()
        {
            int digits = this.IsInteger ? 0 : this.NumberDecimalDigits;
            return digits >= 0 ? this.Value.ToString("F" + digits, CultureInfo.CurrentCulture) : this.Value.ToString(CultureInfo.CurrentCulture);
        }

        private void ShowValue()
        {
            if (this.textBox == null || this.showingValue)
            {
                return;
            }
            this.showingValue = true;
            this.textBox.Text = this.FormatValue();
            this.showingValue = false;
        }
    }
}
