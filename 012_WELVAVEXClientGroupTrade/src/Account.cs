/*
 * A group-trading view model for one account row. It holds the account, its stock position and a
 * quantity and price for the order, and keeps OrderAmt equal to quantity times price whenever
 * either changes. Changes to quantity or selection raise private events, except when they come
 * through SetOrderQty or SetIsSelect, which raise a flag around the assignment so bulk updates
 * stay silent. Attaching a position hooks the account's NAV change delegate, so the position's
 * holding ratio follows each NAV update.
 */
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.TradingInfo;
using WELVAVEX.ClientPlugin;
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace WELVAVEX.Client.GroupTrade
{
    public class Account : LDViewModelBase, IDisposable
    {
        /// <summary>
        /// Starts at 0 and the setter turns null into 0, so the casts to long below never meet a
        /// null here.
        /// </summary>
        private long? orderQty = 0;
        private string _order_dir = "1";
        private bool m_IsMultiChangeItemsOrderQty;

        /// <summary>
        /// Account构造函数
        /// </summary>
        /// <param name="newaccountInfo">账户</param>
        /// <param name="isSelect">是否选中</param>
        /// <param name="isBuy">忙碌状态</param>
        /// <param name="ugdm">单元组明细</param>
        public Account(AccountModel newaccountInfo, bool isSelect, bool isBuy, UnitGroupDetailModel ugdm)
        {
            AccountInfo = newaccountInfo;
            SetIsSelect(isSelect);
            IsBusy = isBuy;
            UnitGroupDetailInfo = ugdm;
        }
        public long? OrderQty
        {
            get { return orderQty; }
            set
            {
                // A null assignment counts as 0. For example, setting null when the quantity is 5
                // stores 0 and sets OrderAmt to 0.
                if (value == null)
                {
                    value = 0;
                }
                if (orderQty != value)
                {
                    SetProperty(ref orderQty, value);
                    // The quantity is multiplied by the current price. For example, a quantity of
                    // 300 at a price of 10.5 gives an OrderAmt of 3150.
                    OrderAmt = (long)value * OrderPrice;
                    // The change event fires only for direct assignments, not for ones made
                    // through SetOrderQty.
                    if (!m_IsMultiChangeItemsOrderQty && m_OrderQty_ChangedHandler != null
                        )
                    {
                        m_OrderQty_ChangedHandler(this, null);
                    }
                }
            }
        }

        public void SetOrderQty(long orderQty)
        {
            // The flag stays true just for this one assignment, so the setter skips the quantity
            // change event.
            m_IsMultiChangeItemsOrderQty = true;
            OrderQty = orderQty;
            m_IsMultiChangeItemsOrderQty = false;
        }

        private double orderAmt;
        public double OrderAmt
        {
            get { return orderAmt; }
            private set { SetProperty(ref orderAmt, value); }
        }

        double _OrderPrice = 0;
        public double OrderPrice
        {
            get { return _OrderPrice; }
            set
            {
                if (_OrderPrice != value)
                {
                    SetProperty(ref _OrderPrice, value);
                    // Recomputes the amount with the new price and the stored quantity, so the
                    // amount stays right whichever of the two changes last.
                    OrderAmt = (long)orderQty * value;
                }
            }
        }
        AccountModel accountInfo;
        public AccountModel AccountInfo
        {
            get { return accountInfo; }
            set { SetProperty(ref accountInfo, value); }
        }
        StockPositionInfoModel stockPositionInfo;
        public StockPositionInfoModel StockPositionInfo
        {
            get { return stockPositionInfo; }
            set {
                if (this.stockPositionInfo != value)
                {
                    // The handler is detached before the position is replaced, so NAV updates stop
                    // reaching the old position. Setting the position to null also detaches it.
                    if (stockPositionInfo != null && AccountInfo != null && AccountInfo.OnNAVChange != null)
                        AccountInfo.OnNAVChange -= Get_Hold_nav_ratio;
                    SetProperty(ref stockPositionInfo, value);
                    if (stockPositionInfo != null && AccountInfo != null)
                    {
                        // Seeds the new position's ratio with the current NAV, because the
                        // delegate only reports later changes.
                        StockPositionInfo.Set_Hold_nav_ratio(AccountInfo.NAV , 0);
                        if (AccountInfo.OnNAVChange == null) AccountInfo.OnNAVChange = Get_Hold_nav_ratio;
                        else AccountInfo.OnNAVChange += Get_Hold_nav_ratio;
                    }
                }
                
            }
        }
        private void Get_Hold_nav_ratio(AccountModel sender, double nav)
        {
            // This runs only while a position is attached, since the position setter removes the
            // handler before clearing it.
            StockPositionInfo.Set_Hold_nav_ratio(nav, 0);
        }
        UnitGroupDetailModel _UnitGroupDetailInfo;
        public UnitGroupDetailModel UnitGroupDetailInfo
        {
            get { return _UnitGroupDetailInfo; }
            set { SetProperty(ref _UnitGroupDetailInfo, value); }
        }
        private double m_QtyMinUnit = 0;
        private double m_BuyPrice = 0;

        public bool isBuy = false;
        public bool IsBuy
        {
            get { return isBuy; }
            // Keeps order_dir in step with the side: true gives "1" and false gives "2".
            set { SetProperty(ref isBuy, value);
                if (value)
                    order_dir = "1";
                else
                    order_dir = "2";
            }
        }
        public string order_dir
        {
            get { return _order_dir; }
            set { SetProperty(ref _order_dir, value); }
        }

        bool m_IsMultiChangeItemsIsSelect = false;
        bool m_isSelect = false;//是否选中账户
        /// <summary>
        /// The constructor uses this, so the first selection state raises no change event.
        /// </summary>
        public void SetIsSelect(bool isSelect)
        {
            m_IsMultiChangeItemsIsSelect = true;
            IsSelect = isSelect;
            m_IsMultiChangeItemsIsSelect = false;
        }
        public bool IsSelect
        {
            get
            {
                return this.m_isSelect;
            }
            set
            {
                if (this.m_isSelect != value)
                {
                    SetProperty(ref m_isSelect, value);
                    if (!m_IsMultiChangeItemsIsSelect && m_IsSelected_ChangedHandler != null)
                    {
                        m_IsSelected_ChangedHandler(this, null);
                    }
                }
            }
        }
        private event EventHandler<AccountEventArg> m_OrderQty_ChangedHandler;
        private event EventHandler<AccountEventArg> m_IsSelected_ChangedHandler;

        #region IDisposable接口实现
        public void Dispose()
        {
            Dispose(true);
            // 阻止GC执行finalization
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing">释放</param>
        protected virtual void Dispose(bool disposing)
        {
            // Both events are cleared only on the explicit Dispose path. The finalizer path clears
            // nothing.
            if (disposing)
            {
                m_OrderQty_ChangedHandler = null;
                m_IsSelected_ChangedHandler = null;
            }
        }
        /// <summary>
        /// 额外的保险
        /// </summary>
        ~Account()
        {
            // Passes false, so nothing is released here.
            Dispose(false);
        }
        #endregion
    }
}
