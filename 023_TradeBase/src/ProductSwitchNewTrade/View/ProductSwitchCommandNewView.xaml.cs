/*
 * Backs the product switch entry form. The constructor creates a ProductSwitchCommandNewViewModel,
 * numbers it with a counter shared by every instance of this view, and wires keyboard and click
 * handlers. Five radio buttons, rbtnKJ1 to rbtnKJ5, map to indexes 0 to 4 passed to
 * SetVolumByCheck, whether picked by mouse or by arrow keys that cycle through them. The view
 * model requests focus by control name through two events, and the view resolves the name and
 * focuses the control later on the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition;

namespace TradeBase.ProductSwitchNewTrade.View
{
    using WELVAVEX.Client.Commom.Enums;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.DataCenter.PubSubAggregator;
    using WELVAVEX.Client.MessageManager;
    using WELVAVEX.ClientPlugin;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Telerik.Windows.Controls;
    using TradeBase.ProductSwitchNewTrade.ViewModel;
    using WELVAVEX.Client.Util;

    [Export(typeof(PluginBase)), ExportMetadata("PluginName", "ProductSwitchCommandNewView"), ExportMetadata("MenuNo", 0), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductSwitchCommandNewView : PluginBase
    {
        #region Fields

        /// <summary>
        /// 产品委托模式
        /// </summary>
        private static int _modelCount = 0;
        private ProductSwitchCommandNewViewModel viewModel;

        #endregion

        #region Constructors

        public ProductSwitchCommandNewView()
            : base()
        {
            
            // Must run before any named control such as txtEntrustVolume or rbtnKJ1 is used below,
            // since those fields are filled by it.
            InitializeComponent();

            Title = "产品调仓清单生成";

            // _modelCount is static, so it counts views of this type created in the process; the
            // third view constructed gets 3, and nothing here decreases it.
            _modelCount++;

            this.viewModel = new ProductSwitchCommandNewViewModel();
            this.viewModel.modelCount = _modelCount;


            DataContext = viewModel;

            // Pushes the entered volume on each value change instead of waiting for the control to
            // lose focus.
            txtEntrustVolume.UpdateValueEvent = UpdateValueEvent.PropertyChanged;

            //设置焦点事件处理
            this.viewModel.ControlFocusEvent += View_ControlFocus;

            // Both view model focus events share one handler that takes a control name.
            this.viewModel.ProductSwitchCommandNewControlFocusEvent += View_ControlFocus;

            // PreviewKeyDown tunnels, so these handlers see the keys before the radio buttons
            // handle them.
            rbtnKJ1.PreviewKeyDown += NewRbtnKJ1_KeyDown;
            rbtnKJ2.PreviewKeyDown += NewRbtnKJ2_KeyDown;
            rbtnKJ3.PreviewKeyDown += NewRbtnKJ3_KeyDown;
            rbtnKJ4.PreviewKeyDown += NewRbtnKJ4_KeyDown;
            rbtnKJ5.PreviewKeyDown += NewRbtnKJ5_KeyDown;

            // Mouse clicks on any of the five buttons go through one handler that finds the index
            // by name.
            rbtnKJ1.Click += NewRbtnKJ_Click;
            rbtnKJ2.Click += NewRbtnKJ_Click;
            rbtnKJ3.Click += NewRbtnKJ_Click;
            rbtnKJ4.Click += NewRbtnKJ_Click;
            rbtnKJ5.Click += NewRbtnKJ_Click;
        }
        #endregion

        #region Methods


        /// <summary>
        /// Marks Return, Down, Left, Right and Up as handled so they go no further along the event
        /// route; any other key is left alone.
        /// </summary>
        private void Buy_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                e.Handled = true;
                return;
            }



            if (e.Key == Key.Left)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Right)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Up)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Same key filter as Buy_KeyDown, applied to the sell input.
        /// </summary>
        private void Sell_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                e.Handled = true;
                return;
            }



            if (e.Key == Key.Left)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Right)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Up)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Same filter again for the aim ratio input.
        /// </summary>
        private void AimRatio_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Down)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Left)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Right)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Up)
            {
                e.Handled = true;
                return;
            }
        }


        /// <summary>
        /// 退还插件
        /// </summary>
        /// <returns></returns>
        public override bool UnInit()
        {
            // The view model is set by the constructor; the check only guards the teardown call.
            if (this.viewModel != null)
            {
                this.viewModel.UnInit();
            }
            return base.UnInit();
        }

        /// <summary>
        /// Keys for the first button, whose own index is 0. Tab, Return or Down confirm that index
        /// and move on to the volume box, while Up goes back to cbxtQtyType without changing the
        /// choice.
        /// </summary>
        private void NewRbtnKJ1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck(0);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    cbxtQtyType.Focus();
                    break;
                // Left wraps around: from the first button it moves to the fifth and applies index
                // 4.
                case Key.Left:
                    rbtnKJ5.Focus();
                    viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck(4);
                    break;
                case Key.Right:
                    rbtnKJ2.Focus();
                    viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck(1);
                    break;
                default:
                    break;
            }
            // Set for every key, including ones not listed, so no key reaches the radio button's
            // own handling.
            e.Handled = true;
        }

        /// <summary>
        /// Same pattern for the second button: own index 1, Left to the first (0), Right to the
        /// third (2).
        /// </summary>
        private void NewRbtnKJ2_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck(1);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    cbxtQtyType.Focus();
                    break;
                case Key.Left:
                    rbtnKJ1.Focus();
                    viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck(0);
                    break;
                case Key.Right:
                    rbtnKJ3.Focus();
                    viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck(2);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Third button: own index 2, neighbors 1 and 3.
        /// </summary>
        private void NewRbtnKJ3_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck(2);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    cbxtQtyType.Focus();
                    break;
                case Key.Left:
                    rbtnKJ2.Focus();
                    viewModel.IsSelectKJQ2 = true;
                    viewModel.SetVolumByCheck(1);
                    break;
                case Key.Right:
                    rbtnKJ4.Focus();
                    viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck(3);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Fourth button: own index 3, neighbors 2 and 4.
        /// </summary>
        private void NewRbtnKJ4_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck(3);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    cbxtQtyType.Focus();
                    break;
                case Key.Left:
                    rbtnKJ3.Focus();
                    viewModel.IsSelectKJQ3 = true;
                    viewModel.SetVolumByCheck(2);
                    break;
                case Key.Right:
                    rbtnKJ5.Focus();
                    viewModel.IsSelectKJQ5 = true;
                    viewModel.SetVolumByCheck(4);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Fifth button: own index 4, Left goes to index 3.
        /// </summary>
        private void NewRbtnKJ5_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                case Key.Down:
                    viewModel.SetVolumByCheck(4);
                    txtEntrustVolume.Focus();
                    break;
                case Key.Up:
                    cbxtQtyType.Focus();
                    break;
                case Key.Left:
                    rbtnKJ4.Focus();
                    viewModel.IsSelectKJQ4 = true;
                    viewModel.SetVolumByCheck(3);
                    break;
                // Right wraps from the last button back to the first and applies index 0, closing
                // the ring.
                case Key.Right:
                    rbtnKJ1.Focus();
                    viewModel.IsSelectKJQ1 = true;
                    viewModel.SetVolumByCheck(0);
                    break;
                default:
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// The index is the position of the sender's name in the list, so rbtnKJ3 gives 2; a name
        /// not in the list leaves the view model unchanged.
        /// </summary>
        private void NewRbtnKJ_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;
            string[] rbtnKJNames = { "rbtnKJ1", "rbtnKJ2", "rbtnKJ3", "rbtnKJ4", "rbtnKJ5" };
            for (int i = 0; i < rbtnKJNames.Length; i++)
            {
                if (rbtn.Name == rbtnKJNames[i])
                {
                    viewModel.SetVolumByCheck(i);
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// 根据控件名称获取控件，设置到焦点
        /// </summary>
        /// <param name="controlName"></param>
        private void View_ControlFocus(string controlName)
        {
            // FindName searches this view's XAML name scope. An unknown name returns null and the
            // request is ignored, as is any element that is not a Control.
            var control = FindName(controlName);
            if (control != null && control is Control)
            {
                // Focus is deferred to a later dispatcher pass, so it runs after the code that
                // raised the event has finished rather than inside it.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    (control as Control).Focus();
                    // Keyboard focus is also requested directly, on top of Control.Focus.
                    Keyboard.Focus(control as Control);
                }));
            }
        }
        #endregion
    }
}
