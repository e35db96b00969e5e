/*
 * A bindable operator record pairing a numeric code with a name, whose ToString returns the name
 * so displays show it.
 */
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.Rzrq
{
    public class OperatorInfoModel : BindableBase
    {
        // 操作员代码
        public int OperatorNo { get; set; }
        // 操作员姓名
        public string Operator_name { get; set; }

        public override string ToString()
        {
            return this.Operator_name;
        }
    }
}
