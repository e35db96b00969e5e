// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Service
{
    public partial class DeviceInfo
    {
        public static string GetDeviceInfo() { return default; }
    }
}
