/*
 * Colors a product's open status: the value equal to ProductStatus.CanNotOpen gets orange, and
 * ProductStatus.Suspension gets red. Any other integer gets black for ConfigDataCenter.SystemSkin
 * 0 and white for other skins. A value that is not a boxed int, null included, keeps the Telerik
 * Windows8 palette marker color.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.Client.Util.Converters
{
    public class ValueToBrushForFutuStockOpenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Brush brush = new SolidColorBrush(Windows8Palette.Palette.MarkerColor);

            // Statuses are compared as integers, so the bound value must arrive as a boxed int for
            // any status color to apply.
            int? stockOpen = value as int?;
            if (stockOpen.HasValue)
            {
                if (stockOpen == (int)WELVAVEX.Client.Contract.Enums.ProductStatus.CanNotOpen)
                    brush = new SolidColorBrush(Color.FromRgb(239, 131, 23));
                else if (stockOpen == (int)WELVAVEX.Client.Contract.Enums.ProductStatus.Suspension)
                    brush = Brushes.Red;
                else
                {
                    if (ConfigDataCenter.SystemSkin == 0)
                        brush = Brushes.Black;
                    else
                        brush = Brushes.White;
                }
            }
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
