/*
 * Forwards each call unchanged to WELVAVEX.Client.Commom.LogHelper.Logger, so the message and the
 * optional exception reach the same log at the same level; nothing is filtered or formatted here.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    /// <summary>
    /// LogHelper.Logger.Info(…) for the callers that import WELVAVEX.Client.DataCenter: the same
    /// log as WELVAVEX.Client.Commom.LogHelper.Logger.
    /// </summary>
    public static partial class LogHelper
    {
        /// <summary>
        /// Nested and static, so calls read LogHelper.Logger.Info(...) exactly as they do against
        /// the Commom logger.
        /// </summary>
        public static class Logger
        {
            public static void Debug(object message, global::System.Exception ex = null)
            {
                global::WELVAVEX.Client.Commom.LogHelper.Logger.Debug(message, ex);
            }

            public static void Info(object message, global::System.Exception ex = null)
            {
                global::WELVAVEX.Client.Commom.LogHelper.Logger.Info(message, ex);
            }

            public static void Warn(object message, global::System.Exception ex = null)
            {
                global::WELVAVEX.Client.Commom.LogHelper.Logger.Warn(message, ex);
            }

            public static void Error(object message, global::System.Exception ex = null)
            {
                global::WELVAVEX.Client.Commom.LogHelper.Logger.Error(message, ex);
            }

            /// <summary>
            /// Passes straight through; the Commom logger decides which files are removed.
            /// </summary>
            public static void DeleteLogFile()
            {
                global::WELVAVEX.Client.Commom.LogHelper.Logger.DeleteLogFile();
            }
        }
    }
}
