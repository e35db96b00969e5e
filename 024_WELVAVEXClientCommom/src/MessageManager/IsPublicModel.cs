using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// A basket's is_public choice as the basket screens send it (EditBasketDlgViewModel): 1 shown
    /// to all, 2 only to its operator.
    /// </summary>
    public partial class IsPublicModel
    {
        public int Value { get; set; }
        public string Name { get; set; }

        public static List<IsPublicModel> GetList()
        {
            return new List<IsPublicModel>
            {
                new IsPublicModel { Value = 1, Name = "是" },
                new IsPublicModel { Value = 2, Name = "否" },
            };
        }
    }
}
