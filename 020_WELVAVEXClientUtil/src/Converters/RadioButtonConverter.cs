using System;
using System.Windows.Data;
using System.Globalization;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract.ServiceContracts.MessageContracts;

namespace WELVAVEX.Client.Util.Converters
{
    /// <summary>
    /// 单选按钮转换器
    /// </summary>
    public class RadioButtonConverter : IValueConverter
    {

        /// <summary>
        /// 转换成单选按钮
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Compares by text, so an enum value matches a parameter string of the same name; null
            // on both sides counts as a match.
            return value?.ToString() == parameter?.ToString();

        }

        /// <summary>
        /// Only a checked button (value parses as true) writes its parameter back; an unchecked one
        /// leaves the source untouched.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {


            bool paraBool = false;
            if (parameter != null)
            {
                if (bool.TryParse(value?.ToString(), out paraBool))
                {
                    if (paraBool)
                    {
                        return parameter;
                    }
                }
            }
            // Reached for false, for unparsable values and when no parameter is given.
            return Binding.DoNothing;

        }
    }
}
