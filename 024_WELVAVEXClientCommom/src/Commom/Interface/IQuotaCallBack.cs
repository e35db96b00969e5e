using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>A screen that subscribed codes at QuotationDataCenter and gets their quotations.</summary>
    public interface IQuotaCallBack
    {
        void OnQuotationRecevied(WELVAVEX.Client.Commom.Extensions.QuotationData obj);
    }
}
