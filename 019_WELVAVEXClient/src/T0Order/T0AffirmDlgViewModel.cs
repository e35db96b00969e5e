/*
 * Backs the buy/sell confirmation dialog. The caller fills in the stock, price, quantity,
 * direction, amount, group and leading text, and each property raises change notification for
 * binding. Assigning order_dir also picks the border brush and the OK button style, so the dialog
 * takes its buy or sell colouring from the direction alone. The OK command closes the window with
 * a true result; nothing here validates or sends the order.
 */
using WELVAVEX.Client.Component;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using WELVAVEX.Client.T0Trade;

namespace WELVAVEX.Client.T0Order
{
    /// <summary>
    ///  买卖确认框
    /// </summary>
    public class T0AffirmDlgViewModel : LDWindowViewModel
    {
        private string _stock_code;
        private string _stock_name;
        private double _order_price;
        private double _order_qty;
        private int _order_dir;
        private string _order_dir_name;
        private double _order_amount;
        private string firstText;
        private string _group_name;
        private Brush _order_dir_color;
        private Style _ButtonStyle;

        public T0AffirmDlgViewModel()
        {
        }

        public string stock_code
        {
            get { return _stock_code; }
            set
            {
                SetProperty(ref _stock_code, value);
            }
        }

        public string stock_name
        {
            get { return _stock_name; }
            set
            {
                SetProperty(ref _stock_name, value);
            }
        }

        public double order_price
        {
            get { return _order_price; }
            set
            {
                SetProperty(ref _order_price, value);
            }
        }

        public double order_qty
        {
            get { return _order_qty; }
            set
            {
                SetProperty(ref _order_qty, value);
            }
        }

        /// <summary>
        /// Values 1 and 5 get buy colouring; every other value, including 0, gets sell colouring.
        /// The brush and style are set only in this setter, so both stay null until order_dir is
        /// assigned.
        /// </summary>
        public int order_dir
        {
            get { return _order_dir; }
            set
            {
                SetProperty(ref _order_dir, value);

                if (value == 1 || value == 5)
                {
                    order_dir_color = LDColor.BuyBorderBrush;

                    // FindResource throws if the key is missing from the application resources, so
                    // BuyButtonStyle and SellButtonStyle must be defined there.
                    ButtonStyle = (Style)Application.Current.FindResource("BuyButtonStyle");
                }
                else
                {
                    order_dir_color = LDColor.SellBorderBrush;

                    ButtonStyle = (Style)Application.Current.FindResource("SellButtonStyle");
                }
            }
        }

        public string order_dir_name
        {
            get { return _order_dir_name; }
            set
            {
                SetProperty(ref _order_dir_name, value);
            }
        }

        public double order_amount
        {
            get { return _order_amount; }
            set
            {
                SetProperty(ref _order_amount, value);
            }
        }

        public string FirstText
        {
            get { return this.firstText; }
            set
            {
                SetProperty(ref this.firstText, value);
            }
        }

        public string group_name
        {
            get { return _group_name; }
            set
            {
                SetProperty(ref _group_name, value);
            }
        }

        public Brush order_dir_color
        {
            get { return _order_dir_color; }
            set
            {
                SetProperty(ref _order_dir_color, value);
            }
        }

        public Style ButtonStyle
        {
            get { return _ButtonStyle; }
            set
            {
                SetProperty(ref _ButtonStyle, value);
            }
        }


        private ICommand okCommand;
        /// <summary>
        /// The command is created on first read and reused afterwards, so bindings always see the
        /// same instance.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new Telerik.Windows.Controls.DelegateCommand(DoOK);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// The command parameter is not used. Close(true) ends the dialog with a true result.
        /// </summary>
        public void DoOK(object obj)
        {
            this.Close(true);
        }


    }
}
