using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Telerik.Windows.Controls;
using WELVAVEX.Client.Commom;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// Base of the screens' view models: the UI-thread Dispatcher, the busy flag, the message
    /// boxes (Alert, Confirm, Retry), modal dialogs over the active window, and the hooks that
    /// the order screens override.
    /// </summary>
    public partial class ViewModelBase : BindableBase
    {
        private bool isBusy;
        private bool isOrderEnable = true;
        private bool needUpdate;

        /// <summary>The core's order confirmation (RiskModel.ConfirmOrders) asks with this base's message box.</summary>
        static ViewModelBase()
        {
            global::WELVAVEX.Client.DataCenter.RiskModel.ConfirmOrders = text => MessageDialog.Show(text, "订单二次确认", new[] { "确定", "取消" }, 0, 13);
        }

        public ViewModelBase()
        {
            this.Dispatcher = new UIDispatcher();
        }

        public global::WELVAVEX.Client.Commom.Enums.ClientType _clientType { get; set; }
        public global::WELVAVEX.Client.DataCenter.ConfigType _configType { get; set; }

        /// <summary>
        /// Runs actions on the thread that created the view model (the UI thread).
        /// </summary>
        public UIDispatcher Dispatcher { get; set; }

        /// <summary>
        /// The program's one event aggregator, through which screens and data centers talk.
        /// </summary>
        public IEventAggregator EventAggregator { get; set; } = EventAggregatorHelper.EventAggregator;

        /// <summary>
        /// The filter the view model subscribes to data changes with (DataChangedHelper.Subscribe).
        /// </summary>
        public global::WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData filterData { get; set; }

        /// <summary>
        /// The view model's number, keying its background work (WorkDispatcher).
        /// </summary>
        public int PluginID { get; set; } = global::WELVAVEX.Client.Commom.Helper.CalculateHelper.GetPluginId();

        /// <summary>
        /// True while the view model waits for the server (the view shows a busy indicator).
        /// </summary>
        public bool IsBusy
        {
            get { return this.isBusy; }
            set { this.SetProperty(ref this.isBusy, value); }
        }

        /// <summary>
        /// Whether the order button is enabled (off while an order is on its way).
        /// </summary>
        public bool IsOrderEnable
        {
            get { return this.isOrderEnable; }
            set { this.SetProperty(ref this.isOrderEnable, value); }
        }

        /// <summary>
        /// Set when data arrived while the view could not show it; the view refreshes when it can.
        /// </summary>
        public bool NeedUpdate
        {
            get { return this.needUpdate; }
            set { this.SetProperty(ref this.needUpdate, value); }
        }

        /// <summary>
        /// SetProperty naming the property by an expression, () => Property.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> property)
        {
            var member = property.Body as MemberExpression;
            return this.SetProperty(ref storage, value, member?.Member.Name);
        }

        #region Message boxes

        public void Alert(object message)
        {
            this.Alert(message, "提示", 13);
        }

        public void Alert(object message, object title)
        {
            this.Alert(message, title, 13);
        }

        /// <summary>
        /// Shows the message with an OK button; width is the size of its text.
        /// </summary>
        public void Alert(object message, object title, double width)
        {
            MessageDialog.Show(message, Convert.ToString(title ?? "提示"), new[] { "确定" }, 0, width);
        }

        public void AlertError(object message)
        {
            this.AlertError(message, 13);
        }

        public void AlertError(object message, double width)
        {
            MessageDialog.Show(message, "错误", new[] { "确定" }, 0, width);
        }

        public void AlertSucceed(object message)
        {
            this.AlertSucceed(message, 13);
        }

        public void AlertSucceed(object message, double width)
        {
            MessageDialog.Show(message, "成功", new[] { "确定" }, 0, width);
        }

        public void AlertWarning(object message)
        {
            this.AlertWarning(message, "警告", 13);
        }

        public void AlertWarning(object message, double width)
        {
            this.AlertWarning(message, "警告", width);
        }

        public void AlertWarning(object message, object title, double width)
        {
            MessageDialog.Show(message, Convert.ToString(title ?? "警告"), new[] { "确定" }, 0, width);
        }

        /// <summary>
        /// Asks a yes/no question: true for yes, false for no, null when the box is closed.
        /// </summary>
        public bool? Confirm(object message)
        {
            return this.Confirm(message, "确认", null);
        }

        /// <summary>
        /// Confirm with a title, or (given a CreateMessageBoxEventArg.DefaultButtonFocus) with the
        /// focus on the button it names.
        /// </summary>
        public bool? Confirm(object message, object titleOrFocus)
        {
            return titleOrFocus is string || titleOrFocus == null
                ? this.Confirm(message, titleOrFocus, null)
                : this.Confirm(message, "确认", titleOrFocus);
        }

        public bool? Confirm(object message, object title, object buttonFocus)
        {
            var buttons = new[] { "确定", "取消" };
            return MessageDialog.Show(message, Convert.ToString(title ?? "确认"), buttons, MessageDialog.FocusOf(buttonFocus, buttons.Length), 13);
        }

        /// <summary>
        /// Confirm with the texts of its yes and no buttons.
        /// </summary>
        public bool? Confirm(string message, string title, string yesText, string noText)
        {
            return MessageDialog.Show(message, title, new[] { yesText, noText }, 0, 13);
        }

        /// <summary>
        /// Confirm over an element (as CreateStackPanel makes) rather than a text.
        /// </summary>
        public bool? ConfirmObject(object content)
        {
            return this.Confirm(content, "确认", null);
        }

        public bool? ConfirmObject(object content, object title)
        {
            return this.Confirm(content, title, null);
        }

        public bool? ConfirmObject(object content, object title, object buttonFocus)
        {
            return this.Confirm(content, title, buttonFocus);
        }

        /// <summary>
        /// ConfirmObject; with scroll set, the content scrolls when it is taller than the screen allows.
        /// </summary>
        public bool? ConfirmObject(object content, object title, object buttonFocus, bool scroll)
        {
            if (scroll && content is UIElement element)
            {
                content = new ScrollViewer { Content = element, MaxHeight = 480, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            }
            return this.Confirm(content, title, buttonFocus);
        }

        /// <summary>
        /// A message of a caption line (bold, left out when empty) over the text's lines.
        /// </summary>
        public StackPanel CreateStackPanel(string caption, string text)
        {
            var panel = new StackPanel();
            if (!string.IsNullOrEmpty(caption))
            {
                panel.Children.Add(new TextBlock { Text = caption, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 6), TextWrapping = TextWrapping.Wrap });
            }
            panel.Children.Add(new TextBlock { Text = text ?? string.Empty, TextWrapping = TextWrapping.Wrap });
            return panel;
        }

        /// <summary>
        /// Offers to retry what failed: true for retry, false for cancel.
        /// </summary>
        public bool? Retry(string message, string title)
        {
            return MessageDialog.Show(message, title, new[] { "重试", "取消" }, 0, 13);
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Shows a T (a window, or a control put in one) over the active window, with the view
        /// model as its DataContext; returns the dialog's result.
        /// </summary>
        public bool? ShowDialog<T>(object dataContext) where T : new()
        {
            return this.ShowDialog<T>(dataContext, null);
        }

        public bool? ShowDialog<T>(object dataContext, string title) where T : new()
        {
            return ShowView<T>(title, dataContext, null, true);
        }

        /// <summary>
        /// ShowDialog with the window's title and the key of its style resource.
        /// </summary>
        public bool? ShowDialog<T>(string title, object dataContext, string styleKey) where T : new()
        {
            return ShowView<T>(title, dataContext, styleKey, true);
        }

        /// <summary>
        /// Shows a T with the view model as its DataContext, modally or not.
        /// </summary>
        public void ShowWindow<T>(string title, object dataContext, bool modal) where T : new()
        {
            ShowView<T>(title, dataContext, null, modal);
        }

        internal static bool? ShowView<T>(string title, object dataContext, string styleKey, bool modal) where T : new()
        {
            bool? result = null;
            WindowShower.Instance.OnUIThread(() =>
            {
                var view = new T() as FrameworkElement;
                if (view == null)
                {
                    throw new InvalidOperationException(typeof(T).Name + " is not a window or a control");
                }
                var window = view as Window ?? new LDWindowView { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
                if (dataContext != null)
                {
                    view.DataContext = dataContext;
                    window.DataContext = dataContext;
                }
                if (title != null)
                {
                    window.Title = title;
                }
                if (styleKey != null && Application.Current?.TryFindResource(styleKey) is Style style)
                {
                    window.Style = style;
                }
                if (dataContext is LDWindowViewModel owner)
                {
                    owner.View = window;
                }
                if (modal)
                {
                    result = WindowShower.Instance.ShowDialog(window);
                }
                else
                {
                    WindowShower.Instance.Show(window);
                }
            });
            return result;
        }

        #endregion

        /// <summary>
        /// Recomputes the grid's aggregates (its footers) on the grid's thread.
        /// </summary>
        public static void UpdateAggregates(RadGridView gridView, object pluginID, object owner)
        {
            if (gridView == null)
            {
                return;
            }
            if (gridView.Dispatcher.CheckAccess())
            {
                gridView.CalculateAggregates();
            }
            else
            {
                gridView.Dispatcher.BeginInvoke(new Action(gridView.CalculateAggregates));
            }
        }

        /// <summary>
        /// Releases what the view model took (subscriptions); the view's UnInit calls it.
        /// </summary>
        public virtual void UnInit()
        {
        }

        // Hooks of the order screens: the base does nothing.
        protected virtual void LoadConfig(global::WELVAVEX.Client.DataCenter.ConfigType configType) { }
        protected virtual void LoadViewConfig(global::WELVAVEX.Client.DataCenter.ConfigType viewConfigType) { }
        protected virtual void SaveConfig(global::WELVAVEX.Client.DataCenter.ConfigType configType) { }
        protected virtual void SaveViewConfig(global::WELVAVEX.Client.DataCenter.ConfigType viewConfigType) { }
        protected virtual void OnAllotTypeChanged(bool isChanged, global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo value) { }
        protected virtual void OnQtyTypeChanged(bool isChanged, global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo qtytype) { }
        public virtual void OnSelectComboInfoChanged(bool isChanged, global::WELVAVEX.Client.Commom.StockGroupUnitModel value) { }
        protected virtual void UpdateQuotation(global::WELVAVEX.Client.Commom.Extensions.QuotationData obj, string StockCode, int ExchangeNo) { }
    }
}
