/*
 * Holds settable values passed together as one argument: ContrcCodeNo of any type, IsCommand and
 * LngshtType.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.PanKou
{
    public partial class SelectedMutilFutuPositionArgs
    {
        public dynamic ContrcCodeNo { get; set; }
        public bool IsCommand { get; set; }
        public int LngshtType { get; set; }
    }
}
