/*
 * Holds a FileImportBasketCommandViewModel that arrives over the event aggregator, so a view can
 * bind to it. KickUpDownStatus also rebuilds that basket's selected rows: either only the rows
 * whose StopStatus is "1", or every row.
 */
using WELVAVEX.Client.Basket.EventArgs;
using WELVAVEX.Client.Basket.Model;
using WELVAVEX.Client.Basket.View;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Commom.Interface;
using WELVAVEX.Client.Commom.Util;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System;

namespace WELVAVEX.Client.Basket.ViewModel
{
    public class FileImportBasketCommandInfoViewMode : LDWindowViewModel
    {
        #region 定义
        /// <summary>
        /// 交易所代码
        /// </summary>
        private string _ExchGroupName;
        /// <summary>
        /// 查看用的 basket
        /// </summary>
        private FileImportBasketCommandViewModel basketCommand;
        /// <summary>
        /// Starts true, but the selection is only rebuilt when the value changes, so no filtering
        /// happens until the first toggle.
        /// </summary>
        private bool kickStopStatus = true;

        #endregion

        public FileImportBasketCommandInfoViewMode(bool isDetail = false)
            : base()
        {
            // Prism events do not replay, so only baskets published after this instance exists
            // reach GetInfos.
            EventAggregator.GetEvent<PubSubEvent<FileImportBasketCommandViewModel>>().Subscribe(GetInfos);
        }

        /// <summary>
        /// 交易所名称
        /// </summary>
        public string ExchGroupName
        {
            get { return _ExchGroupName; }
            set
            {
                SetProperty(ref _ExchGroupName, value, "ExchGroupName");
            }
        }

        private void GetInfos(FileImportBasketCommandViewModel obj)
        {
            // The same view model instance is shared, not copied, so selection changes made here
            // are visible to the publisher.
            BasketCommand = obj;
        }

        /// <summary>
        /// 查看用的 basket
        /// </summary>
        public FileImportBasketCommandViewModel BasketCommand
        {
            get { return basketCommand; }
            set { SetProperty(ref basketCommand, value, "BasketCommand"); }
        }

        /// <summary>
        ///  删除可选状态的跌停股票
        /// </summary>
        public bool KickUpDownStatus
        {
            get { return kickStopStatus; }
            set
            {
                if (kickStopStatus != value)
                {
                    // BasketCommand must already be set, or the selection code below cannot run.
                    // For example, with rows A (StopStatus "1") and B (StopStatus "0"), true
                    // leaves only A selected and false selects A and B.
                    if (value)
                    {
                        // 全选可执行的
                        BasketCommand.SelectedItems.Clear();
                        foreach (BasketComposModel model in BasketCommand.BasketComposModelInfos)
                        {
                            if (model.StopStatus == "1")
                            {
                                BasketCommand.SelectedItems.Add(model);
                            }
                        }
                    }
                    else
                    {
                        // 全选
                        BasketCommand.SelectedItems.Clear();
                        foreach (BasketComposModel model in BasketCommand.BasketComposModelInfos)
                        {
                            BasketCommand.SelectedItems.Add(model);
                        }
                    }
                }
                // Runs even when the value is unchanged; the selection is rebuilt only on a
                // change.
                SetProperty(ref kickStopStatus, value, "KickUpDownStatus");
            }
        }
    }
}
