using System;
using System.Collections.Generic;
using System.Media;
using System.Threading;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ToolUtils
    {
        private static long lastId = DateTime.Now.Ticks;

        /// <summary>A number not handed out before in this run (the rows' send tags, the login's id).</summary>
        public static ulong GenerateIntID()
        {
            return (ulong)Interlocked.Increment(ref lastId);
        }

        /// <summary>Plays the sound file once, without waiting for it.</summary>
        public static void MuiscPlayer(string path, object p_Beep, bool arg2)
        {
            new SoundPlayer(path).Play();
        }
    }
}
