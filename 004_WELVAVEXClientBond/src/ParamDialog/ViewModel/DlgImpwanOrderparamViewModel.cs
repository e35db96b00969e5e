/*
 * Shows a confirmation list of orders. ShowOrderInfoRsps replaces the displayed list, and
 * OKCommand closes the window with true.
 */
using System.Collections.Generic;
using System.Windows.Input;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Commands;

namespace WELVAVEX.Client.Bond.ParamDialog.ViewModel
{
    public class DlgImpwanOrderparamViewModel : LDWindowViewModel
    {

        List<OrderInfoRsp> _orderConfirmInfos;
        public List<OrderInfoRsp> OrderConfirmInfos
        {
            get
            {
                // Supplies an empty list on first read, so bindings never see null before
                // ShowOrderInfoRsps runs.
                if (_orderConfirmInfos == null)
                {
                    _orderConfirmInfos = new List<OrderInfoRsp>();
                }
                return _orderConfirmInfos;
            }
            set
            {
                SetProperty(ref _orderConfirmInfos, value);
            }
        }
        /// <summary>
        /// Keeps the caller's list instance itself rather than building a new one.
        /// </summary>
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderConfirmInfos)
        {
            OrderConfirmInfos = orderConfirmInfos;
        }

        ICommand _okCmd;
        public ICommand OKCommand
        {
            get
            {
                if (_okCmd == null)
                {
                    // Created once and cached. It closes the window with true and does nothing
                    // else.
                    _okCmd = new DelegateCommand(() =>
                      {

                          Close(true);
                      });

                }
                return _okCmd;
            }
        }

    }
}
