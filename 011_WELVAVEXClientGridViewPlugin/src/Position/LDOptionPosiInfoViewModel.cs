/*
 * Lists the records in PosiDC.Ins.FutuPosi whose AssetType is 32 as FutuPosiInfo rows. GetInfo
 * walks every record on the plugin's work dispatcher and then replaces InfoList on the UI
 * dispatcher. Unlike the margin debt views, it has no account linking or event handlers of its
 * own.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.DataCenter.Info;
using WELVAVEX.Client.DataCenter.Threading;
using WELVAVEX.Client.GridViewPlugin.Position;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;

namespace WELVAVEX.Client.GridViewPlugin.Position
{
    public class LDOptionPosiInfoViewModel : BaseGridViewModelEx<FutuPosiInfo, WELVAVEX.Client.DataCenter.Data.FutuPosiData>
    {
        public LDOptionPosiInfoViewModel(BaseGridViewModelInitParam param)
            : base(param)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Subscribe()
        {
            base.Subscribe();
        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
        }

        public override void GetInfo()
        {
            WorkDispatcher.CurrWorkDispatcher.BeginInvoke(PluginID, () =>
            {
                List<FutuPosiInfo> tmpList = new List<FutuPosiInfo>();
                // Every record is read and then tested by Filter; only passing records become
                // rows.
                foreach (var items in PosiDC.Ins.FutuPosi.AllData())
                {
                    if (Filter(items))
                    {
                        FutuPosiInfo info = new FutuPosiInfo();
                        info.Create(items);
                        tmpList.Add(info);
                    }
                }
                Dispatcher.Invoke(() =>
                {
                    // The whole result replaces the previous collection in one assignment on the
                    // UI thread.
                    InfoList = new ObservableCollectionEx<FutuPosiInfo>(tmpList);
                }, "GetInfo");
            });
        }

        protected override bool Filter(WELVAVEX.Client.DataCenter.Data.FutuPosiData posi)
        {
            // Only AssetType 32 passes, and base.Filter is never consulted, so any filtering the
            // base class would add does not apply here.
            if (posi.AssetType != 32)
            {
                return false;
            }
            return true;
        }

        public override void Refresh()
        {
            base.Refresh();
            // The base refresh runs first, and then the futures position store is refreshed.
            PosiDC.Ins.FutuPosi.Refresh();
        }

        public override void UnInit()
        {
            base.UnInit();
        }
    }
}
