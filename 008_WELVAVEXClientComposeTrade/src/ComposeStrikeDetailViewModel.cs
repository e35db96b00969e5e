/*
 * Holds the rows shown by the compose trade detail view and whether ratio or actual quantities are
 * displayed. The constructor subscribes to SelectComposeStrikeEventArg on the shared aggregator,
 * and the finalizer unsubscribes. Each event replaces the list with the event's own collection and
 * sets complementary visibility flags on every row. UnInit empties the list and resets the ratio
 * flag.
 */
using System.Collections.ObjectModel;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.ComposeTrade
{
    public class ComposeStrikeDetailViewModel : LDViewModelBase
    {
        private ObservableCollection<ComposeTraderInfoModel> _ComposeTraderInfoList = new ObservableCollection<ComposeTraderInfoModel>();

        private bool _IsShowRatio;

        /// <summary>
        /// 组合成交明细类表
        /// </summary>
        public ObservableCollection<ComposeTraderInfoModel> ComposeTraderInfoList
        {
            get { return _ComposeTraderInfoList; }
            set { SetProperty(ref _ComposeTraderInfoList, value); }
        }
        /// <summary>
        /// 是否显示比例/实际数量
        /// </summary>
        public bool IsShowRatio
        {
            get { return _IsShowRatio; }
            set { SetProperty(ref _IsShowRatio, value); }
        }
        public ComposeStrikeDetailViewModel()
        {
            EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectComposeStrikeEventArg>>()
                .Subscribe(GetSelectComposeStrike);
        }
        ~ComposeStrikeDetailViewModel()
        {
            // Any exception thrown while unsubscribing during finalization is swallowed, so it
            // never escapes the finalizer.
            try
            {
                EventAggregator.GetEvent<Microsoft.Practices.Prism.PubSubEvents.PubSubEvent<SelectComposeStrikeEventArg>>()
                    .Unsubscribe(GetSelectComposeStrike);
            }
            catch
            {

            }
        }
        /// <summary>
        /// This is empty; the view calls it on a background task after construction.
        /// </summary>
        public void Init()
        {

        }

        //选择组合成交事件
        private void GetSelectComposeStrike(SelectComposeStrikeEventArg obj)
        {

            // This assigns the event's collection object itself. A null event sets the list to
            // null.
            ComposeTraderInfoList = obj?.SelectComposeStrikeDetail;
            // A null event counts as not showing the ratio.
            IsShowRatio = obj != null && obj.IsShowRatio;
            if (ComposeTraderInfoList != null && ComposeTraderInfoList.Count > 0)
            {
                foreach (var item in ComposeTraderInfoList)
                {
                    // The two flags are always opposite. With ratio true, navShowNormal is Visible
                    // and navShowNone is Collapsed; with false, it is the reverse.
                    item.navShowNormal = IsShowRatio ? Visibility.Visible : Visibility.Collapsed;
                    item.navShowNone = IsShowRatio ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        public override void UnInit()
        {
            if (ComposeTraderInfoList != null)
            {
                // Clear empties the collection object in place. That object may be the one a
                // publisher passed in.
                ComposeTraderInfoList.Clear();
            }
            IsShowRatio = false;
            base.UnInit();
        }

    }
}
