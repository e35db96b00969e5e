using System;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// Holds the operator of this client: the login window fills it in and signs it in, the
    /// screens read it and send through it.
    /// </summary>
    public partial class OperatorManager
    {
        private readonly Operator operatorInfo = new Operator();

        public static OperatorManager Instance { get; set; } = new OperatorManager();

        public Operator GetOperatorInfo()
        {
            return operatorInfo;
        }

        public void LoadTheme() { }
    }
}
