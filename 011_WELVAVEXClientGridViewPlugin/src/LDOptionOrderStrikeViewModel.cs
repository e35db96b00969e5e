/*
 * Lists option fills by turning the futures fill records from StrikeDC.Futu that pass Filter into
 * StrikeInfo rows. GetInfo rebuilds the whole InfoList on the plugin's work dispatcher and assigns
 * it on the UI dispatcher. Subscription, SaveConfig and teardown only call BaseGridViewModelEx.
 * Filter keeps a record only when its OperKind is in OperWayList, its RecordValidFlag is 1, and
 * its code info reports AssetType 32.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.MessageManager;
using DC = WELVAVEX.Client.DataCenter.DC;

namespace WELVAVEX.Client.GridViewPlugin
{
    /// <summary>
    /// 期权成交
    /// </summary>
    public class LDOptionOrderStrikeViewModel : BaseGridViewModelEx<StrikeInfo, StrikeData>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="param"></param>
        public LDOptionOrderStrikeViewModel(BaseGridViewModelInitParam param)
            : base(param)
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
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                var list = new List<StrikeInfo>();
                foreach (var data in DC.StrikeDC.Futu.AllData())
                {
                    if (Filter(data))
                    {
                        // Each accepted record gets its own StrikeInfo, filled through Create
                        // rather than through a constructor.
                        var info = new StrikeInfo();
                        info.Create(data);

                        list.Add(info);
                    }
                }

                Dispatcher.Invoke(() =>
                {
                    // InfoList is replaced by a new ObservableCollectionEx on the UI thread, so
                    // the previous rows are dropped in one assignment.
                    InfoList =
                        new ObservableCollectionEx<StrikeInfo>(list);
                });
            });
        }

        protected override void Subscribe()
        {
            base.Subscribe();
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
        }


        public override void Refresh()
        {
            DC.StrikeDC.Futu.Refresh();
        }

        /// <summary>
        /// The checks run in order, and the null checks on Code and CodeInfo come before AssetType
        /// is read, so a record without code info is rejected rather than failing. For example, a
        /// record with a listed OperKind, RecordValidFlag 1 and AssetType 32 is kept, while the
        /// same record with RecordValidFlag 0 is dropped.
        /// </summary>
        protected override bool Filter(StrikeData data)
        {
            if (!OperWayList.Contains(data.OperKind))
            {
                return false;
            }

            if (data.RecordValidFlag != 1)
            {
                return false;
            }

            if (data.Code == null)
            {
                return false;
            }

            if (data.Code.CodeInfo == null)
            {
                return false;
            }

            if (data.Code.CodeInfo.AssetType != 32)
            {
                return false;
            }

            return true;
        }

        protected override void SaveConfig(object obj)
        {
            base.SaveConfig(obj);
        }

        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
