/*
 * Adapts the detail order view to switch orders, adding pending-order selections keyed by external
 * number and a toggle for orders with status "8". The toggle is loaded from LocalConfig.IsAnomaly
 * in Init and written back in UnInit, so it persists between sessions. Filter requires a listed
 * operation way, then a match on batch number, strategy id or external number, then applies the
 * cancel, done and waste toggles. Modify acts on SelectedInfoListEx.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.Data;
using WELVAVEX.Client.DataCenter.DC;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.Commom.EventArgs;
using WELVAVEX.Client.Commom.LogHelper;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace WELVAVEX.Client.GridViewPlugin
{
    public class LDSwitchStockOrderInfoViewModel : LDStockOrderDetailInfoViewModel
    {
        private bool _isWasteCheck;
        public bool IsWasteCheck
        {
            get
            {
                return _isWasteCheck;
            }
            set
            {
                // SetProperty stores the value; Filter reads it on the next GetInfo.
                SetProperty(ref _isWasteCheck, value);
            }
        }

        /// <summary>
        /// External numbers of the pending orders selected in another grid.
        /// </summary>
        protected List<ulong> _externalNos = new List<ulong>();

        public LDSwitchStockOrderInfoViewModel(BaseGridViewModelInitParam param) : base(param)
        {

        }
        public override void Init()
        {
            base.Init();
            // Runs after base.Init so the stored toggle value is applied after base
            // initialisation.
            IsWasteCheck = LocalConfig.IsAnomaly;
        }

        public override void UnInit()
        {
            // Saved before base.UnInit tears down the view.
            LocalConfig.IsAnomaly = IsWasteCheck;
            base.UnInit();
        }



        protected override void Subscribe()
        {
            base.Subscribe();
            this.Subscribe<PendOrderInfoSelectionChangedEventArgs>(DoUpdateBySelected);
        }

        protected override void ClearSelection()
        {
            base.ClearSelection();
            _externalNos = new List<ulong>();
        }
        #region 订阅/取消订阅分组选中事件

        /// <summary>
        /// Pending-order selection: all earlier keys are cleared, so only orders whose ExternalNo
        /// was selected pass Filter. No ClientType check is made.
        /// </summary>
        private void DoUpdateBySelected(PendOrderInfoSelectionChangedEventArgs args)//订阅母合同选中事
        {
            ClearSelection();
            _externalNos = args.ExternalNoList;
            GetInfo();
        }


        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            this.Unsubscribe<PendOrderInfoSelectionChangedEventArgs>(DoUpdateBySelected);
        }
        #endregion

        protected override void DoCheckStatusCommand()
        {
            base.DoCheckStatusCommand();
            GetInfo();
        }

        protected override bool Filter(OrderData order)
        {
            // Here OperWayList is used without a null check, unlike the base Filter.
            if (!OperWayList.Contains(order.OrderOperWay))
                return false;
            if (!_orderBatchNos.Contains(order.BatchNo) && !_strategyids.Contains(order.StrategyId) && !_externalNos.Contains(order.ExternalNo))
                return false;

            if (!IsTradCancelCheck)
            {
                if (order.Status == "4" || order.Status == "7")
                    return false;
            }

            if (!IsTradDoneCheck)
            {
                if (order.Status == "6")
                    return false;
            }

            // Status "8" is hidden unless IsWasteCheck is set.
            if (!IsWasteCheck)
            {
                if (order.Status == "8")
                    return false;
            }

            return true;
        }



        public override void DoModify()
        {
            LogHelper.Logger.Debug("撤补订单");
            ModifyOrder(SelectedInfoListEx);
        }
    }
}
