/*
 * Shows the securities fills from StrikeDC.Secu that belong to the commands picked in a command
 * manager selection. A SelectCommandManagerEventArgs message stores the selection and calls
 * GetInfo. GetInfo rebuilds the whole list on the plugin's work dispatcher and swaps it in on the
 * UI dispatcher. After that, Secu fill change notifications update matching rows in place or
 * insert new rows at the top. Both paths go through Filter, which rejects every fill until a
 * selection with a command id list has arrived, so the grid starts empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.PubSubEvents;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class CommandManagerStrikeInfoViewModel : BaseGridViewModel
    {
        /// <summary>
        /// Holds the last selection received. It is null until the first selection event, and while
        /// it is null Filter rejects every fill.
        /// </summary>
        private SelectCommandManagerEventArgs _selectCommand;

        public ObservableCollection<TraderInfo> TraderInfos
        {
            get { return _traderInfos; }
            set { SetProperty(ref _traderInfos, value, "TraderInfos"); }
        }

        private ObservableCollection<TraderInfo> _traderInfos = new ObservableCollection<TraderInfo>();
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="param"></param>
        public CommandManagerStrikeInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// 切换
        /// </summary>
        public override void GetInfo()
        {
            // The scan runs on the plugin's work dispatcher queue. Only the final assignment goes
            // to the UI thread through Dispatcher.Invoke, so the grid sees one collection
            // replacement instead of many inserts.
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var list = new List<TraderInfo>();
                foreach (var data in DC.StrikeDC.Secu.AllData())
                {
                    if (Filter(data))
                    {
                        var info = new TraderInfo(data);
                        list.Add(info);
                    }
                }

                Dispatcher.Invoke(() =>
                {
                    TraderInfos =
                        new ObservableCollection<TraderInfo>(list);
                });
            });
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            // The returned token is kept so that UnSubscribe can remove this same handler.
            _subsriToken = DataChangedHelper.Subscribe<StrikeData>(WELVAVEX.Client.DataCenter.PubSubAggregator.FilterData.Secu, DataChanged);
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectCommandManagerEventArgs>>()
                .Subscribe(DoSelectCommand);
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            DataChangedHelper.Unsubscribe<StrikeData>(_subsriToken);
            EventAggregator.GetEvent<PubSubEvent<WELVAVEX.Client.Commom.EventArgs.SelectCommandManagerEventArgs>>()
                .Unsubscribe(DoSelectCommand);
        }

        /// <summary>
        /// Replaces the previous selection completely and then reloads. A selection whose
        /// CommandidList is null leaves the grid empty.
        /// </summary>
        private void DoSelectCommand(SelectCommandManagerEventArgs obj)
        {
            _selectCommand = obj;
            GetInfo();
        }

        /// <summary>
        /// This is the incremental path, and a null or empty batch is ignored. Each accepted fill
        /// is matched by StrikeId against the current rows. A match is updated in place and the
        /// grid aggregates are recalculated. A fill with no match is inserted at index 0 on the UI
        /// thread. For example, a batch with fills 5 and 9, where a row for 5 already exists,
        /// updates row 5 and puts 9 at the top.
        /// </summary>
        private void DataChanged(DataChangedEventArgs<StrikeData> datas)
        {
            if (datas == null || datas.Datas == null || datas.Datas.Count == 0)
            {
                return;
            }

            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                foreach (var data in datas.Datas)
                {
                    if (Filter(data))
                    {
                        // The lookup compares Strike_ID with the fill's StrikeId through a linear
                        // scan of the current collection.
                        var tmp = TraderInfos.FirstOrDefault(o => o.Strike_ID == data.StrikeId);
                        if (tmp != null)
                        {
                            tmp.Update(data);
                            ViewModelBase.UpdateAggregates(_gridView, PluginID, this);
                        }
                        else
                        {
                            var inInfo = new TraderInfo(data);
                            Dispatcher.Invoke(() => { TraderInfos.Insert(0, inInfo); });
                        }
                    }
                }
            });
        }

        public override void Refresh()
        {
            // Refresh goes to the Secu fill store. This view model does not rebuild its list here.
            DC.StrikeDC.Secu.Refresh();
        }

        /// <summary>
        /// A fill is accepted only when a selection exists, its CommandidList is not null, and that
        /// list contains the fill's CommandId. For example, the list {3, 7} accepts CommandId 7 and
        /// rejects 4.
        /// </summary>
        private bool Filter(StrikeData data)
        {
            if (data == null)
            {
                return false;
            }
            if (_selectCommand == null)
            {
                return false;
            }
            if (_selectCommand.CommandidList == null)
            {
                return false;
            }
            if (!_selectCommand.CommandidList.Contains(data.CommandId))
            {
                return false;
            }
            return true;
        }


        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
