/*
 * Picks a style by converting the item with ConditionConverter and returning the Style of the
 * first rule whose Value equals the result, falling back to the base selector when no rule
 * matches. Rules are checked in list order, so an earlier rule wins over a later one with an equal
 * Value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Data;

namespace WELVAVEX.Client.GroupTrade.Utils
{
    public class ConditionalStyleSelector : StyleSelector
    {
        private List<ConditionalStyleRule> _Rules;
        public List<ConditionalStyleRule> Rules
        {
            get
            {
                if (this._Rules == null)
                    this._Rules = new List<ConditionalStyleRule>();
                return this._Rules;
            }
        }

        private IValueConverter _ConditionConverter;
        public IValueConverter ConditionConverter
        {
            get
            {
                return this._ConditionConverter;
            }
            set
            {
                this._ConditionConverter = value;
            }
        }

        /// <summary>
        /// Convert receives only the item, with null target type, parameter and culture, so the
        /// converter has to work from the item alone. The comparison uses Object.Equals, so a boxed
        /// 1 does not match a Value of the string "1".
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            object obj = this.ConditionConverter.Convert(item, null, null, null);
            foreach (ConditionalStyleRule rule in this.Rules)
            {
                if (Object.Equals(rule.Value, obj))
                    return rule.Style;
            }
            return base.SelectStyle(item, container);
        }
    }

    /// <summary>
    /// Pairs a value produced by the selector's converter with the Style to use when it matches; a
    /// null Value matches a null conversion result.
    /// </summary>
    public class ConditionalStyleRule
    {
        private Object _Value;
        public Object Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                this._Value = value;
            }
        }

        private Style _Style;
        public Style Style
        {
            get
            {
                return this._Style;
            }
            set
            {
                this._Style = value;
            }
        }
    }
}
