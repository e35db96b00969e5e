// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Service
{
    public partial class DcService
    {
        public static global::WELVAVEX.Client.DataCenter.Service.DcService Ins { get; } = new global::WELVAVEX.Client.DataCenter.Service.DcService();
        public void Init() { }
        public void Start() { }
    }
}
