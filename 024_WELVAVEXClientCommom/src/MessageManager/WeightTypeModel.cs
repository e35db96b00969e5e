using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// A basket's weight_type as the basket screens read it: 1 constituent quantities, 2 weight
    /// ratios (ManagementOfBasketComposViewModel's 成份数量 / 权重比例).
    /// </summary>
    public partial class WeightTypeModel
    {
        public int Value { get; set; }
        public string Name { get; set; }

        public static List<WeightTypeModel> GetList()
        {
            return new List<WeightTypeModel>
            {
                new WeightTypeModel { Value = 1, Name = "成份数量" },
                new WeightTypeModel { Value = 2, Name = "权重比例" },
            };
        }
    }
}
