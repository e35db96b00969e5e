// Stand-in for Telerik UI for WPF (Telerik.Windows.Data, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Telerik.Windows.Data
{
    /// <summary>
    /// A function that a grid column applies to the grid's items to get one value (a footer total).
    /// </summary>
    public abstract class AggregateFunction : INotifyPropertyChanged
    {
        private string caption;
        private string functionName;
        private string resultFormatString;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; this.OnPropertyChanged("Caption"); }
        }

        public string FunctionName
        {
            get { return this.functionName ?? this.GetType().Name; }
            set { this.functionName = value; this.OnPropertyChanged("FunctionName"); }
        }

        public string ResultFormatString
        {
            get { return this.resultFormatString; }
            set { this.resultFormatString = value; this.OnPropertyChanged("ResultFormatString"); }
        }

        /// <summary>
        /// Applies the function to the items as they stand (the grid passes its filtered, sorted view).
        /// </summary>
        public abstract object Calculate(IEnumerable items);

        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// An aggregate given as an expression over the items of type TItem.
    /// </summary>
    public class AggregateFunction<TItem, TResult> : AggregateFunction
    {
        private Expression<Func<IEnumerable<TItem>, TResult>> aggregationExpression;
        private Func<IEnumerable<TItem>, TResult> compiled;

        public Expression<Func<IEnumerable<TItem>, TResult>> AggregationExpression
        {
            get { return this.aggregationExpression; }
            set
            {
                this.aggregationExpression = value;
                this.compiled = value?.Compile();
                this.OnPropertyChanged("AggregationExpression");
            }
        }

        public override object Calculate(IEnumerable items)
        {
            if (this.compiled == null)
            {
                return default(TResult);
            }
            var typed = (items ?? Enumerable.Empty<TItem>()).OfType<TItem>().ToList();
            return this.compiled(typed);
        }
    }

    /// <summary>
    /// The value of one aggregate function over the items.
    /// </summary>
    public class AggregateResult
    {
        public AggregateResult(object value, AggregateFunction function)
        {
            this.Value = value;
            this.AggregateFunction = function;
        }

        public object Value { get; }

        public AggregateFunction AggregateFunction { get; }

        public string Caption => this.AggregateFunction?.Caption;

        public string FunctionName => this.AggregateFunction?.FunctionName;

        public object FormattedValue
        {
            get
            {
                var format = this.AggregateFunction?.ResultFormatString;
                return string.IsNullOrEmpty(format) ? this.Value : string.Format(format, this.Value);
            }
        }

        public override string ToString()
        {
            return Convert.ToString(this.FormattedValue);
        }
    }
}
