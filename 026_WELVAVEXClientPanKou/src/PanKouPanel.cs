/*
 * Builds a quote panel in code as a grid of rows: a header with the code and last price, the sell
 * levels from fifth to first, the buy levels from first to fifth, then four limit rows.
 * RealTimeData binds to the DataContext's RealTimeData, and each change of that object, or each
 * PropertyChanged it raises, leads to Refresh. Refresh reads the quote by reflection through
 * QuoteLevels, writes every cell and stores each level's price and volume in its QuoteLevel. The
 * click handlers act only on those stored values, and volume clicks go to the subclass's
 * OnVolumeClicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WELVAVEX.Client.PanKou
{
    /// <summary>
    /// The quote panel of an order screen: the five sell and five buy levels of the quote in its
    /// RealTimeData (bound to the DataContext's RealTimeData), the last price and the limit
    /// prices. Clicking a price offers it (PriceSelected); clicking a level's volume offers the
    /// level (VolumeSelected of the panel kinds); right-clicking a level, HangVolumeRightClick.
    /// </summary>
    public abstract class PanKouPanel : UserControl
    {
        /// <summary>
        /// The change callback moves the PropertyChanged subscription from the old quote to the new
        /// one and refreshes at once.
        /// </summary>
        public static readonly DependencyProperty RealTimeDataProperty =
            DependencyProperty.Register("RealTimeData", typeof(object), typeof(PanKouPanel),
                new PropertyMetadata(null, OnRealTimeDataChanged));

        private static readonly Brush UpBrush = Brushes.Red;
        private static readonly Brush DownBrush = Brushes.Green;

        /// <summary>
        /// Keyed by the QuoteLevel instances themselves, so by reference; index 0 of each array is
        /// the price cell and index 1 the volume cell.
        /// </summary>
        private readonly Dictionary<QuoteLevel, TextBlock[]> levelCells = new Dictionary<QuoteLevel, TextBlock[]>();
        /// <summary>
        /// Filled in row order, sell 5 down to sell 1, then buy 1 to buy 5. Refresh updates these
        /// same instances, so ClickVolume can sum a side from them.
        /// </summary>
        private readonly List<QuoteLevel> levels = new List<QuoteLevel>();
        private readonly TextBlock codeText = new TextBlock { FontWeight = FontWeights.Bold };
        private readonly TextBlock lastPriceText = new TextBlock { FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Right };
        private readonly Dictionary<string, TextBlock> limitTexts = new Dictionary<string, TextBlock>();

        protected PanKouPanel()
        {
            // RegisterName in AddLimit throws when the panel has no name scope, so the scope must
            // be set before BuildBook runs.
            NameScope.SetNameScope(this, new NameScope());
            this.Layout = new DockPanel();
            this.Layout.Children.Add(this.BuildBook());
            this.Content = this.Layout;
            // The binding names no source, so it follows the DataContext. Until it yields a quote,
            // every level has price 0 and clicks do nothing.
            this.SetBinding(RealTimeDataProperty, new Binding("RealTimeData"));
        }

        /// <summary>
        /// Offers a clicked price.
        /// </summary>
        public event Action<double> PriceSelected;

        /// <summary>
        /// Offers the price of a right-clicked level.
        /// </summary>
        public event Action<double> HangVolumeRightClick;

        /// <summary>
        /// The quote shown (an object with BuyPrice1..5, SellPrice1..5, LastPrice, …).
        /// </summary>
        public object RealTimeData
        {
            get { return this.GetValue(RealTimeDataProperty); }
            set { this.SetValue(RealTimeDataProperty, value); }
        }

        protected DockPanel Layout { get; }

        /// <summary>
        /// A level's volume was clicked: its side, its volume, the volume from the best level down
        /// to it, and its price.
        /// </summary>
        protected abstract void OnVolumeClicked(bool isBuy, int volume, int sumVolume, double price);

        /// <summary>
        /// Row 0 is the header. The sell levels are added fifth first, so the two sides meet at
        /// their best prices in the middle.
        /// </summary>
        private Grid BuildBook()
        {
            var grid = new Grid { Margin = new Thickness(4) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.AddRow(grid, this.codeText, null, this.lastPriceText);
            var names = new[] { "一", "二", "三", "四", "五" };
            for (int i = QuoteLevels.Depth; i >= 1; i--)
            {
                this.AddLevel(grid, new QuoteLevel { IsBuy = false, Index = i }, "卖" + names[i - 1]);
            }
            for (int i = 1; i <= QuoteLevels.Depth; i++)
            {
                this.AddLevel(grid, new QuoteLevel { IsBuy = true, Index = i }, "买" + names[i - 1]);
            }
            this.AddLimit(grid, "TitleUpperLimitPrice", "涨停", "TxtUpperLimitPrice", "UpperLimitPrice");
            this.AddLimit(grid, "TitleLowerLimitPrice", "跌停", "TxtLowerLimitPrice", "LowerLimitPrice");
            this.AddLimit(grid, "CageLimitMaxPrice", "价格笼子上限", "LimitMaxPrice", "LimitMaxPrice");
            this.AddLimit(grid, "CageLimitMinPrice", "价格笼子下限", "LimitMinPrice", "LimitMinPrice");
            return grid;
        }

        private void AddLevel(Grid grid, QuoteLevel level, string label)
        {
            var price = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, Cursor = Cursors.Hand };
            var volume = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, Cursor = Cursors.Hand };
            // The handlers capture the QuoteLevel rather than the cell text, so a click uses the
            // price and volume stored by the latest Refresh.
            price.MouseLeftButtonUp += (s, e) => this.ClickPrice(level);
            volume.MouseLeftButtonUp += (s, e) => this.ClickVolume(level);
            price.MouseRightButtonUp += (s, e) => this.RightClick(level);
            volume.MouseRightButtonUp += (s, e) => this.RightClick(level);
            this.AddRow(grid, new TextBlock { Text = label }, price, volume);
            this.levels.Add(level);
            this.levelCells[level] = new[] { price, volume };
        }

        private void AddLimit(Grid grid, string titleName, string title, string valueName, string member)
        {
            var titleText = new TextBlock { Text = title };
            var valueText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right };
            this.RegisterName(titleName, titleText);
            this.RegisterName(valueName, valueText);
            this.AddRow(grid, titleText, null, valueText);
            this.limitTexts[member] = valueText;
        }

        private void AddRow(Grid grid, UIElement first, UIElement second, UIElement third)
        {
            // The new row's index is the row count before adding it. A null cell leaves that
            // column empty, as the header and limit rows do for the price column.
            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var cells = new[] { first, second, third };
            for (int column = 0; column < cells.Length; column++)
            {
                if (cells[column] != null)
                {
                    Grid.SetRow(cells[column], row);
                    Grid.SetColumn(cells[column], column);
                    grid.Children.Add(cells[column]);
                }
            }
        }

        private static void OnRealTimeDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (PanKouPanel)d;
            // Unhooking the old quote stops a replaced quote from refreshing this panel and from
            // keeping it referenced through the handler.
            if (e.OldValue is INotifyPropertyChanged oldQuote)
            {
                oldQuote.PropertyChanged -= panel.OnQuoteChanged;
            }
            if (e.NewValue is INotifyPropertyChanged newQuote)
            {
                newQuote.PropertyChanged += panel.OnQuoteChanged;
            }
            panel.Refresh();
        }

        private void OnQuoteChanged(object sender, PropertyChangedEventArgs e)
        {
            // Refresh is queued on the panel's dispatcher, so a quote raising PropertyChanged on
            // another thread never touches the cells from that thread. Each change queues one full
            // refresh.
            this.Dispatcher.BeginInvoke(new Action(this.Refresh));
        }

        /// <summary>
        /// Shows the quote's levels, last price and limits (blank where the quote has none).
        /// </summary>
        private void Refresh()
        {
            var quote = this.RealTimeData;
            // With PriceDecimal 3 the format is F3, so 10.5 shows as 10.500. A missing or zero
            // PriceDecimal gives F2.
            int decimals = (int)QuoteLevels.Number(quote, "PriceDecimal");
            string format = "F" + (decimals > 0 ? decimals : 2);
            double prevClose = QuoteLevels.Number(quote, "PrevClose");

            // Only a property named StockCode is read, not a field. A quote without one shows an
            // empty code.
            this.codeText.Text = quote == null ? string.Empty : Convert.ToString(quote.GetType().GetProperty("StockCode")?.GetValue(quote, null));
            double last = QuoteLevels.Number(quote, "LastPrice");
            this.lastPriceText.Text = last > 0 ? last.ToString(format) : string.Empty;
            this.lastPriceText.Foreground = BrushOf(last, prevClose);

            // Read returns every index from 1 to Depth for each side, even for a null quote, so
            // Find below always matches. A missing level reads as price 0, shown as --, and a zero
            // volume shows blank.
            var read = new List<QuoteLevel>(QuoteLevels.Read(quote, false));
            read.AddRange(QuoteLevels.Read(quote, true));
            foreach (var level in this.levels)
            {
                var now = read.Find(l => l.IsBuy == level.IsBuy && l.Index == level.Index);
                level.Price = now.Price;
                level.Volume = now.Volume;
                var cells = this.levelCells[level];
                cells[0].Text = level.Price > 0 ? level.Price.ToString(format) : "--";
                cells[0].Foreground = BrushOf(level.Price, prevClose);
                cells[1].Text = level.Volume > 0 ? level.Volume.ToString() : string.Empty;
            }
            foreach (var limit in this.limitTexts)
            {
                double value = QuoteLevels.Number(quote, limit.Key);
                limit.Value.Text = value > 0 ? value.ToString(format) : "--";
            }
        }

        private static Brush BrushOf(double price, double prevClose)
        {
            // A missing price, a missing previous close, or a price equal to the close keeps the
            // normal text colour. For example, 10.20 against a close of 10.00 is red.
            if (price <= 0 || prevClose <= 0 || price == prevClose)
            {
                return SystemColors.ControlTextBrush;
            }
            return price > prevClose ? UpBrush : DownBrush;
        }

        private void ClickPrice(QuoteLevel level)
        {
            // Levels with price 0, shown as --, ignore clicks.
            if (level.Price > 0)
            {
                this.PriceSelected?.Invoke(level.Price);
            }
        }

        private void ClickVolume(QuoteLevel level)
        {
            if (level.Price > 0)
            {
                // Sums the stored volumes of the clicked side up to its index. With buy volumes
                // 100, 200 and 300 on levels 1 to 3, a click on buy 3 gives 600.
                var side = this.levels.FindAll(l => l.IsBuy == level.IsBuy);
                this.OnVolumeClicked(level.IsBuy, level.Volume, QuoteLevels.SumVolume(side, level.Index), level.Price);
            }
        }

        private void RightClick(QuoteLevel level)
        {
            if (level.Price > 0)
            {
                this.HangVolumeRightClick?.Invoke(level.Price);
            }
        }
    }
}
