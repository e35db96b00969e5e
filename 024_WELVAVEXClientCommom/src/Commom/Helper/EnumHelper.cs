using System;
using System.Collections.Generic;
using System.ComponentModel;
using WELVAVEX.Client.DataCenter.CommunicationCenter;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class EnumHelper
    {
        /// <summary>
        /// The members of the enum T in declaration order: number (ID), name (Name) and the text of
        /// its [Description] (Description; the name when it has none).
        /// </summary>
        public static List<KeyValueModel> GetListFromEnum<T>()
        {
            var list = new List<KeyValueModel>();
            Type type = typeof(T);
            foreach (string name in Enum.GetNames(type))
            {
                var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(type.GetField(name), typeof(DescriptionAttribute));
                list.Add(new KeyValueModel
                {
                    ID = Convert.ToInt32(Enum.Parse(type, name)),
                    Name = name,
                    Description = attribute != null ? attribute.Description : name,
                });
            }
            return list;
        }
    }
}
