/*
 * Holds the order responses shown in a confirmation window and closes it with true when OK is
 * invoked. Callers hand in the list through ShowOrderInfoRsps, which replaces the bound list
 * rather than adding to it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.BondCommand.ParamDialog.ViewModel
{
    public class DlgImpwanCommandConfirmViewModel : LDWindowViewModel
    {
        private List<OrderInfoRsp> _orderConfirmInfos;
        private ICommand _okCmd;

        public List<OrderInfoRsp> OrderConfirmInfos
        {
            get
            {
                // The list is created lazily, so readers get an empty list instead of null, even
                // after null has been assigned.
                if (_orderConfirmInfos == null)
                    _orderConfirmInfos = new List<OrderInfoRsp>();

                return _orderConfirmInfos;
            }
            set
            {
                SetProperty<List<OrderInfoRsp>>(ref _orderConfirmInfos, value);
            }
        }
        public void ShowOrderInfoRsps(List<OrderInfoRsp> orderConfirmInfos)
        {
            OrderConfirmInfos = orderConfirmInfos;
        }

        public ICommand OKCommand
        {
            get
            {
                if (_okCmd == null)
                {
                    // The command is built once on first access, and its only action is
                    // Close(true).
                    _okCmd = new DelegateCommand(
                        () =>
                        {
                            Close(true);
                        });

                }
                return _okCmd;
            }
        }
    }
}
