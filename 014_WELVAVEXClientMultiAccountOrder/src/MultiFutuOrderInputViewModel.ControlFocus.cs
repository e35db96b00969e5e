/*
 * Adds to the view model a delegate type for callbacks that take a control's name as a string.
 */
namespace WELVAVEX.Client.MultiAccountOrder
{
    using WELVAVEX.Client.Commom.Interface;
    using WELVAVEX.Client.Contract;
    using WELVAVEX.Client.DataCenter;
    using WELVAVEX.Client.DataCenter.Data;
    using WELVAVEX.Client.Util;
    using Microsoft.Practices.Prism.Commands;
    using Telerik.Windows.Controls;
    using System.Windows;

    public partial class MultiFutuOrderInputViewModel : AccountArea, IQuotaCallBack
    {
        /// <summary>
        /// The handler returns nothing and gets only the name, not the control.
        /// </summary>
        public delegate void ControlFocusHandler(string controlName);
    }
}
