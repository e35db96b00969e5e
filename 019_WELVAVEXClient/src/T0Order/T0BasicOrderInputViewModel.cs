/*
 * Declares a view model that adds nothing to T0BasicDlgViewModel, so all of its state and
 * behaviour come from that base class.
 */
using System.Windows;
using System.Windows.Media.Animation;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Connection;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.Util;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using LDsdkDefine = LDsdkDefineEx.LdsdkDefine;
using LDsdkDefineEx;

namespace WELVAVEX.Client.T0Order
{
    public class T0BasicOrderInputViewModel:T0BasicDlgViewModel
    {
        /// <summary>
        /// The constructor body is empty, but the base class constructor still runs first, so any
        /// setup belongs there.
        /// </summary>
        public T0BasicOrderInputViewModel()
        {

        }
     
    }
}
