using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Service
{
    public partial class DeviceInfo
    {
        /// <summary>The machine the client runs on, for the log at start: name, system, processors, runtime.</summary>
        public static string GetDeviceInfo()
        {
            return string.Format("Machine:{0},OS:{1},64bit:{2},Processors:{3},CLR:{4}",
                Environment.MachineName, Environment.OSVersion, Environment.Is64BitOperatingSystem, Environment.ProcessorCount, Environment.Version);
        }
    }
}
