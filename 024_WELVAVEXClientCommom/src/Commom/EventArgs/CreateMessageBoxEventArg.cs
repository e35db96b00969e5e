/*
 * Nests the DefaultButtonFocus enum, which names the button that takes focus; its members number
 * from 0 in declared order.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class CreateMessageBoxEventArg
    {
        public enum DefaultButtonFocus
        {
            Default,
            Yes,
            No,
            Confirm,
            Cancel,
            Accept,
            ButtonOK,
            ButtonCancel,
            None,
            /// <summary>
            /// CANCEL and cancal are members apart from Cancel, each with its own value.
            /// </summary>
            CANCEL,
            cancal,
        }
    }
}
