// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class DataDictionaryCenter
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.Request.DataDictionaryModel> DataDictionarys { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.Request.DataDictionaryModel>();
        public static global::WELVAVEX.Client.DataCenter.DataDictionaryCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.DataDictionaryCenter();
        public event global::System.Action<bool, string> OnReceviedCallBack;
        public string GetNameByFieldValue(object arg0, object arg1) { return default; }
        public void Init() { }
        public void InitAfterLogin() { }
    }
}
