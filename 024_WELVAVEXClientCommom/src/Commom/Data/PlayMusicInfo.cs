using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Data
{
    public partial class PlayMusicInfo
    {
    }
}
