/*
 * Event data holding a selected collection of compose trader detail rows plus an IsShowRatio
 * display flag.
 */
using WELVAVEX.Client.DataCenter;
using System.Collections.ObjectModel;

namespace WELVAVEX.Client.ComposeTrade
{
     public class SelectComposeStrikeEventArg
     {
          public ObservableCollection<ComposeTraderInfoModel> SelectComposeStrikeDetail
          { 
              get; set;
          }
          public bool IsShowRatio { get; set; }
     }
}
