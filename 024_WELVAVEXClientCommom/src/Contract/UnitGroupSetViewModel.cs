/*
 * Exposes one shared instance, made by the static initializer and replaceable through the public
 * setter.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class UnitGroupSetViewModel
    {
        public static global::WELVAVEX.Client.Contract.UnitGroupSetViewModel Instance { get; set; } = new global::WELVAVEX.Client.Contract.UnitGroupSetViewModel();
        public void Init() { }
    }
}
