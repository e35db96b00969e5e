using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;

namespace WELVAVEX.Client.Commom.Realize
{
    /// <summary>
    /// The confirmation of the futures roll screen's order (FutuExtensionOrderConfirmDlgView): the
    /// two legs (close the near contract, open the far one), the account and the current spread;
    /// OK sends the roll order the screen built (pubL.19.423), as the screen sends it without
    /// confirmation, and closes with true; the reply marks the legs (the server's message when
    /// refused, which goes to the message log too). Cancel closes with false and sends nothing.
    /// </summary>
    public partial class FutuExtensionOrderConfirmDlgViewModel : BaseOrderHintViewModel
    {
        private readonly ReqFuncpubL_19_423DTO order;

        public FutuExtensionOrderConfirmDlgViewModel(object ol, object product_Name, object assetAccoName, object exchGroupName, global::WELVAVEX.Client.Commom.Realize.ReqFuncpubL_19_423DTO order, object configtype, double nowBaseDiff)
        {
            this.TitilText = "期货展期下单确认";
            this.IsStock = false;
            this.Orders = ((IEnumerable)ol ?? new object[0]).Cast<object>().ToList();
            this.ProductName = global::System.Convert.ToString(product_Name);
            this.AssetAccoName = global::System.Convert.ToString(assetAccoName);
            this.ExchGroupName = global::System.Convert.ToString(exchGroupName);
            this.order = order;
            this.CallType = configtype;
            this.NowBaseDiff = nowBaseDiff;
        }

        /// <summary>The legs of the roll (the screen's order rows).</summary>
        public List<object> Orders { get; private set; }
        public string ProductName { get; private set; }
        public string AssetAccoName { get; private set; }
        public string ExchGroupName { get; private set; }

        /// <summary>The screen's settings (ConfigType).</summary>
        public object CallType { get; private set; }

        /// <summary>The spread of the two contracts when the order was made.</summary>
        public double NowBaseDiff { get; private set; }

        protected override void DoConfirm()
        {
            RowRequests.Send(this.order, (req, reply) =>
            {
                string msg = req.IsSuccess ? "新增期货展期执行订单成功" : "新增期货展期执行订单失败" + req.ErrorInfo;
                foreach (dynamic leg in this.Orders)
                {
                    leg.OrderMsg = msg;
                }
                if (!req.IsSuccess)
                {
                    global::WELVAVEX.Client.MessageManager.MessageLogCenter.Instance.AddErrorMessage(msg);
                }
                this.CountReply(req.IsSuccess);
            });
            this.Close(true);
        }
    }
}
