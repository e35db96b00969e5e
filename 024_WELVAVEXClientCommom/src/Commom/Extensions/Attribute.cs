using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class Attribute
    {
    }
}
