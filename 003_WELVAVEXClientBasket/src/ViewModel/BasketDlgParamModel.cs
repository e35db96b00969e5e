/*
 * Holds the bindable state of the basket settings dialog: a few on/off flags and three fixed pick
 * lists, each pairing a display label with an integer code and holding one selected entry. The
 * constructor fills the lists in ascending code order starting at 0. The lookup methods turn a
 * stored integer back into the matching list entry, so a saved setting can be shown as a
 * selection. The small classes at the end are those list entries; their ToString returns the
 * label.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;

namespace WELVAVEX.Client.Basket.ViewModel
{
    /// <summary>
    /// 篮子设置参数
    /// </summary>
    public class BasketDlgParamModel : ClientPlugin.LDWindowViewModel
    {
        //撤单后设置是否重新计算
        private bool _doCommandReAff;
        /// <summary>
        /// The setter raises change notification only when the new value differs from the stored
        /// one. IsFocusOK, IsFocusCancel and AffterClearCommandQuantity below use the same guard.
        /// </summary>
        public bool DoCommandReAff
        {
            set
            {
                if (value != _doCommandReAff)
                {
                    this.SetProperty(ref this._doCommandReAff, value, "DoCommandReAff");
                }
            }

            get
            {
                return _doCommandReAff;
            }
        }

        /// <summary>
        /// 确定按钮获得焦点
        /// </summary>
        private bool isFocusOK;
        public bool IsFocusOK
        {
            set
            {
                if (value != isFocusOK)
                {
                    this.SetProperty(ref this.isFocusOK, value, "IsFocusOK");
                }
            }

            get
            {
                return isFocusOK;
            }
        }

        /// <summary>
        /// 取消按钮获得焦点
        /// </summary>
        private bool isFocusCancel;

        public bool IsFocusCancel
        {
            get { return isFocusCancel; }
            set
            {
                if (value != isFocusCancel)
                {
                    this.SetProperty(ref this.isFocusCancel, value, "IsFocusCancel");
                }
            }
        }

        /// <summary>
        /// 重算委托数量
        /// </summary>
        private bool _AffterClearCommandQuantity;
        public bool AffterClearCommandQuantity
        {
            set
            {
                if (value != _AffterClearCommandQuantity)
                {
                    this.SetProperty(ref this._AffterClearCommandQuantity, value, "AffterClearCommandQuantity");
                }
            }

            get
            {
                return _AffterClearCommandQuantity;
            }
        }

        //订单总金额显示模式
        private ObservableCollection<OrderAmountDisplayMode> _OrderAmountDisplayModeInfos = new ObservableCollection<OrderAmountDisplayMode>();
        /// <summary>
        /// Replacing the whole collection raises a notification.
        /// GetOrderAmountDisplayModeInfoByValue reads through this property, so it searches
        /// whichever collection is current.
        /// </summary>
        public ObservableCollection<OrderAmountDisplayMode> OrderAmountDisplayModeInfos
        {
            get
            {
                return _OrderAmountDisplayModeInfos;
            }
            set
            {
                this.SetProperty(ref this._OrderAmountDisplayModeInfos, value, "OrderAmountDisplayModeInfos");
            }
        }

        //订单总金额显示模式
        private OrderAmountDisplayMode _OrderAmountDisplayModeInfo = new OrderAmountDisplayMode();
        public OrderAmountDisplayMode OrderAmountDisplayModeInfo
        {
            get
            {
                return this._OrderAmountDisplayModeInfo;
            }
            set
            {
                this.SetProperty(ref this._OrderAmountDisplayModeInfo, value, "OrderAmountDisplayModeInfo");
            }
        }

        List<OrderAmountDisplayMode> ListOrderAmountDisplayMode = new List<OrderAmountDisplayMode>();
        /// <summary>
        /// Linear search that returns the first entry whose Value equals the argument, or null if
        /// none does or the list is empty. For example, 1 gives the "买入金额 - 卖出金额" entry and 5 gives
        /// null.
        /// </summary>
        public OrderAmountDisplayMode GetOrderAmountDisplayModeInfoByValue(int value)
        {
            foreach (OrderAmountDisplayMode o in this.OrderAmountDisplayModeInfos)
            {
                if (o.Value == value)
                    return o;
            }
            return null;
        }

        //价格类型
        private ObservableCollection<DefPriceForCommand> _DefPriceForCommandInfos = new ObservableCollection<DefPriceForCommand>();
        public ObservableCollection<DefPriceForCommand> DefPriceForCommandInfos
        {
            get
            {
                return _DefPriceForCommandInfos;
            }
            set
            {
                this.SetProperty(ref this._DefPriceForCommandInfos, value, "DefPriceForCommandInfos");
            }
        }

        /// <summary>
        /// Has no initializer, so it stays null until something assigns it, unlike the order amount
        /// selection above.
        /// </summary>
        private DefPriceForCommand _DefPriceForCommandInfo;
        public DefPriceForCommand DefPriceForCommandInfo
        {
            get
            {
                return this._DefPriceForCommandInfo;
            }
            set
            {
                this.SetProperty(ref this._DefPriceForCommandInfo, value, "DefPriceForCommandInfo");
            }
        }

        /// <summary>
        /// Works the same way as the order amount lookup, over the price list: 0 gives "昨收盘", 1
        /// gives "最新价", and any other value gives null.
        /// </summary>
        public DefPriceForCommand GetDefPriceForCommandInfoValue(int value)
        {
            foreach (DefPriceForCommand o in this.DefPriceForCommandInfos)
            {
                if (o.Value == value)
                    return o;
            }
            return null;
        }

        //数量类型
        private ObservableCollection<DefQuantityForCommand> _DefQuantityForCommandInfos = new ObservableCollection<DefQuantityForCommand>();
        public ObservableCollection<DefQuantityForCommand> DefQuantityForCommandInfos
        {
            get
            {
                return _DefQuantityForCommandInfos;
            }
            set
            {
                this.SetProperty(ref this._DefQuantityForCommandInfos, value, "DefQuantityForCommandInfos");
            }
        }

        /// <summary>
        /// Also null until assigned.
        /// </summary>
        private DefQuantityForCommand _DefQuantityForCommandInfo;
        public DefQuantityForCommand DefQuantityForCommandInfo
        {
            get
            {
                return this._DefQuantityForCommandInfo;
            }
            set
            {
                this.SetProperty(ref this._DefQuantityForCommandInfo, value, "DefQuantityForCommandInfo");
            }
        }

        /// <summary>
        /// Searches the three quantity entries: 2 gives "单票金额", and 3 or a negative value gives
        /// null.
        /// </summary>
        public DefQuantityForCommand GetDefQuantityForCommandInfoValue(int value)
        {
            foreach (DefQuantityForCommand o in this.DefQuantityForCommandInfos)
            {
                if (o.Value == value)
                    return o;
            }
            return null;
        }

        /// <summary>
        /// Codes are assigned in list order starting at 0, so each list's index matches its code.
        /// The lookup methods do not depend on this because they compare Value.
        /// </summary>
        public BasketDlgParamModel()
        {
            this.OrderAmountDisplayModeInfos.Clear();
            this.OrderAmountDisplayModeInfos.Add(new OrderAmountDisplayMode("买入金额 + 卖出金额", 0));
            this.OrderAmountDisplayModeInfos.Add(new OrderAmountDisplayMode("买入金额 - 卖出金额", 1));

            this.DefPriceForCommandInfos.Clear();
            this.DefPriceForCommandInfos.Add(new DefPriceForCommand("昨收盘", 0));
            this.DefPriceForCommandInfos.Add(new DefPriceForCommand("最新价", 1));

            this.DefQuantityForCommandInfos.Clear();
            this.DefQuantityForCommandInfos.Add(new DefQuantityForCommand("可用比例", 0));
            this.DefQuantityForCommandInfos.Add(new DefQuantityForCommand("单票净值比例", 1));
            this.DefQuantityForCommandInfos.Add(new DefQuantityForCommand("单票金额", 2));
        }
    }

    //订单金额显示模式
    public class OrderAmountDisplayMode : BindableBase
    {
        private string _Key;
        private int _Value;

        /// <summary>
        /// Used by the field initializer of _OrderAmountDisplayModeInfo to create the blank default
        /// selection.
        /// </summary>
        public OrderAmountDisplayMode()
        {

        }
        public OrderAmountDisplayMode(string Key, int Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

        /// <summary>
        /// The plain setters raise no change notification even though the class derives from
        /// BindableBase. Key and Value are meant to be fixed at construction.
        /// </summary>
        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        public int Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Returning Key lets a list control that has no item template or display path show the
        /// label text.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }
    }

    //委托价格类型
    public class DefPriceForCommand
    {
        private string _Key;
        private int _Value;

        public DefPriceForCommand(string Key, int Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        public int Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public override string ToString()
        {
            return Key;
        }
    }

    //委托数量默认类型
    public class DefQuantityForCommand
    {
        private string _Key;
        private int _Value;

        /// <summary>
        /// Unlike OrderAmountDisplayMode, this class has no parameterless constructor, so every
        /// instance needs a label and a code.
        /// </summary>
        public DefQuantityForCommand(string Key, int Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        public int Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Returns the label, so a bound list shows it as the item text.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }
    }
}
