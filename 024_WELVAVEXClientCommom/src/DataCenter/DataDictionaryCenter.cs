using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Client.DataCenter.Data.Request;
using WELVAVEX.Client.DataCenter.Service;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// The data dictionary (pubL.3.3): for a field (e.g. "exch_no") the name of each of its
    /// values. Init loads it and raises OnReceviedCallBack(success, error text).
    /// </summary>
    public partial class DataDictionaryCenter
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.Request.DataDictionaryModel> DataDictionarys { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.Request.DataDictionaryModel>();
        public static global::WELVAVEX.Client.DataCenter.DataDictionaryCenter Instance { get; set; } = new global::WELVAVEX.Client.DataCenter.DataDictionaryCenter();
        public event global::System.Action<bool, string> OnReceviedCallBack;

        /// <summary>The name of the field's value; the value itself when the dictionary has none.</summary>
        public string GetNameByFieldValue(object arg0, object arg1)
        {
            string field = Convert.ToString(arg0) ?? "";
            string value = Convert.ToString(arg1) ?? "";
            DataDictionaryModel item = DataDictionarys.FirstOrDefault(d => d.Dictionary_Field == field && d.Item_value == value);
            return item == null ? value : item.Item_name;
        }

        public void Init()
        {
            DcService.Ins.Query<DataDictionaryModel>(new ReqFuncpubL_3_3DTO(DcService.Ins.CommonDTO), (ok, error, rows) =>
            {
                if (ok)
                {
                    DataDictionarys = rows;
                }
                OnReceviedCallBack?.Invoke(ok, ok ? "数据字典加载完成" : "数据字典加载失败：" + error);
            });
        }

        /// <summary>Nothing more to load after the sign-in: Init loaded the whole dictionary.</summary>
        public void InitAfterLogin() { }
    }
}
