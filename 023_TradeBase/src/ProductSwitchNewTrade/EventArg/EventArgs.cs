/*
 * Plain data carriers for notifications on the product switch screen. Each class has only public
 * fields, or none, and an empty constructor, so every field keeps its default (null, false or 0)
 * until the sender fills it. None of them derives from System.EventArgs. A class without fields
 * carries meaning through its type alone, so a receiver can tell what happened only from which
 * class it got.
 */
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Controls.MultiComboBox;
using WELVAVEX.Client.DataCenter;
using System.Collections.ObjectModel;
using TradeBase.BaseInfo;
using TradeBase.ProductSwitchNewTrade.Model;
using WELVAVEX.Client.DataCenter.Data.Basket;
using WELVAVEX.Client.Commom.Model;

namespace TradeBase.ProductSwitchNewTrade.EventArg
{
    /// <summary>
    /// 产品调仓弹窗事件
    /// </summary>
    public class SwitchProductNewEventArg
    {
        /// <summary>
        /// Has no fields, so a receiver learns only that this type was sent.
        /// </summary>
        public SwitchProductNewEventArg()
        {
        }
    }

    /// <summary>
    /// 产品持仓变化事件
    /// </summary>
    public class SwitchProductNewPosiInfoEventArg
    {
        /// <summary>
        /// Stays null unless the sender sets it, so receivers reading AccountInfo or
        /// AccountDimension need to handle an unset value.
        /// </summary>
        public AccountInfoViewModel AccountInfo;
        public OrderQtyTypeInfo AccountDimension;
        public bool IsChangeStockInfos;
        public SwitchProductNewPosiInfoEventArg()
        {
        }
    }

    /// <summary>
    /// 篮子切换事件
    /// </summary>
    public class SwitchProductNewBasketEventArg
    {
        public BasketData BasketInfo;
        public SwitchProductNewBasketEventArg()
        {
        }
    }

    /// <summary>
    /// 计算模式切换事件
    /// </summary>
    public class SwitchProductNewCalcEventArg
    {
        /// <summary>
        /// A plain int; the values it may take are not checked here.
        /// </summary>
        public int CalcModel;
        public SwitchProductNewCalcEventArg()
        {
        }
    }

    /// <summary>
    /// 是否清除不在篮子持仓更改事件-TradeBase.ProductSwitchNewTrade
    /// </summary>
    public class SwitchProductNewClearNotBasketPosiEventArg
    {
        public bool IsClearNotBasketPosi;
        public SwitchProductNewClearNotBasketPosiEventArg()
        {
        }
    }

    /// <summary>
    /// 调仓列表更新事件
    /// </summary>
    public class SwitchProductNewListEventArg
    {
        public ObservableCollection<ProductSwitchNewPosiInfo> ListInfos;
        public SwitchProductNewListEventArg()
        {
        }
    }

    /// <summary>
    /// 根据成交清单改变持仓信息--TradeBase.ProductSwitchNewTrade
    /// </summary>
    public class SwitchProductNewListChangePosiEventArg
    {
        /// <summary>
        /// Both lists may be null, and both flags are false when the sender does not set them.
        /// </summary>
        public bool IsAdd;
        public ObservableCollection<ProductSwitchNewListModel> BuyListInfos;
        public ObservableCollection<ProductSwitchNewListModel> SellListInfos;
        public bool IsSaveResult;
        public SwitchProductNewListChangePosiEventArg()
        {
        }
    }
    /// <summary>
    /// 修改AbsQty事件
    /// </summary>
    public class SwitchProductListAbsQtyChangeEventArg
    {
        public ProductSwitchNewListModel Info;
        public SwitchProductListAbsQtyChangeEventArg()
        {
        }
    }


    /// <summary>
    /// 方案选择证券判断交易账户是否可以交易对应证券
    /// </summary>
    public class SwitchProductCheckCodesInfoEventArg
    {
        public SwitchProductCheckCodesInfoEventArg()
        {
        }
    }

    /// <summary>
    /// 调仓证券调整
    /// </summary>
    public class SwitchProductChangeCodesInfoEventArg
    {
        public SwitchProductChangeCodesInfoEventArg()
        {
        }
    }

    /// <summary>
    /// 证券方向调整
    /// </summary>
    public class SwitchChangeDirInfoEventArg
    {
        public int StockCodeNo;
        /// <summary>
        /// Nullable, so a third, unset state can be sent besides true and false.
        /// </summary>
        public bool? IsSelect;
        public SwitchChangeDirInfoEventArg()
        {
        }
    }
}
