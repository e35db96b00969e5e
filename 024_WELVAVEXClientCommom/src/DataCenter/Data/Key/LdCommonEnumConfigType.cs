/*
 * Exposes five ConfigType values under their own names as constants that settings code can compare
 * a ConfigType against.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Key
{
    /// <summary>
    /// The settings sections of the product switch screens, compared with their ConfigType.
    /// </summary>
    public static class LdCommonEnumConfigType
    {
        /// <summary>
        /// Each constant equals the same-named ConfigType member; being const, its value is copied
        /// into calling assemblies when they compile.
        /// </summary>
        public const ConfigType ProductSwitchAndSimuCommandInfo = ConfigType.ProductSwitchAndSimuCommandInfo;
        public const ConfigType ProductSwitchCommandInfo = ConfigType.ProductSwitchCommandInfo;
        public const ConfigType ProductSwitchCommandSumInfo = ConfigType.ProductSwitchCommandSumInfo;
        public const ConfigType ProductSwitchOTCCommandInfo = ConfigType.ProductSwitchOTCCommandInfo;
        public const ConfigType ProductSwitchOTCCommandSumInfo = ConfigType.ProductSwitchOTCCommandSumInfo;
    }
}
