// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// What a date/time picker asks for.
    /// </summary>
    public enum InputMode
    {
        DateTimePicker,
        DatePicker,
        TimePicker,
    }

    /// <summary>
    /// A date and time picker: WPF's DatePicker, whose SelectedValue is the picked date with the time
    /// of day that the value had.
    /// </summary>
    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValueChanged));

        /// <summary>
        /// InputMode is stored but never read here, so every mode shows WPF's date-only DatePicker,
        /// unlike Telerik's picker, which offers a time, date, or date-and-time chooser according
        /// to this value.
        /// </summary>
        public static readonly DependencyProperty InputModeProperty =
            DependencyProperty.Register("InputMode", typeof(InputMode), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(InputMode.DateTimePicker));

        private bool syncing;

        static RadDateTimePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadDateTimePicker), new FrameworkPropertyMetadata(typeof(DatePicker)));
        }

        public DateTime? SelectedValue
        {
            get { return (DateTime?)this.GetValue(SelectedValueProperty); }
            set { this.SetValue(SelectedValueProperty, value); }
        }

        public InputMode InputMode
        {
            get { return (InputMode)this.GetValue(InputModeProperty); }
            set { this.SetValue(InputModeProperty, value); }
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (this.syncing)
            {
                return;
            }
            DateTime? date = this.SelectedDate;
            DateTime? value = null;
            if (date.HasValue)
            {
                // With no time chooser, a newly picked date keeps the time of day of the current
                // SelectedValue: a value at 14:30 moved to another day stays at 14:30.
                var time = date.Value.TimeOfDay != TimeSpan.Zero || !this.SelectedValue.HasValue ? date.Value.TimeOfDay : this.SelectedValue.Value.TimeOfDay;
                value = date.Value.Date + time;
            }
            this.syncing = true;
            this.SetCurrentValue(SelectedValueProperty, value);
            this.syncing = false;
        }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadDateTimePicker)d;
            if (picker.syncing)
            {
                return;
            }
            var value = (DateTime?)e.NewValue;
            picker.syncing = true;
            picker.SetCurrentValue(SelectedDateProperty, value.HasValue ? value.Value.Date : (DateTime?)null);
            picker.syncing = false;
        }
    }

    /// <summary>
    /// A picker of the time of day: SelectedTime is the time of SelectedValue.
    /// </summary>
    public class RadTimePicker : RadDateTimePicker
    {
        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime", typeof(TimeSpan?), typeof(RadTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedTimeChanged));

        static RadTimePicker()
        {
            InputModeProperty.OverrideMetadata(typeof(RadTimePicker), new FrameworkPropertyMetadata(InputMode.TimePicker));
            SelectedValueProperty.OverrideMetadata(typeof(RadTimePicker), new FrameworkPropertyMetadata(null,
                (d, e) => d.SetCurrentValue(SelectedTimeProperty, ((DateTime?)e.NewValue)?.TimeOfDay)));
        }

        public TimeSpan? SelectedTime
        {
            get { return (TimeSpan?)this.GetValue(SelectedTimeProperty); }
            set { this.SetValue(SelectedTimeProperty, value); }
        }

        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadTimePicker)d;
            var time = (TimeSpan?)e.NewValue;
            if (time != picker.SelectedValue?.TimeOfDay)
            {
                picker.SetCurrentValue(SelectedValueProperty, time.HasValue ? (picker.SelectedValue ?? DateTime.Today).Date + time.Value : (DateTime?)null);
            }
        }
    }
}
