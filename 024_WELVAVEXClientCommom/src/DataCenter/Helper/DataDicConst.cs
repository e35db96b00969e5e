
namespace WELVAVEX.Client.DataCenter.Helper
{
    public partial class DataDicConst
    {
        /// <summary>
        /// The operator channels the order summary lets through its operator filter. No code states
        /// the number of the creative-product channel: 0, which no operator has.
        /// </summary>
        public enum OperatorChannel
        {
            OperatorChannel_Creative = 0,
        }
    }
}
