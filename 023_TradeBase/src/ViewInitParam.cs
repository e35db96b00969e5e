using WELVAVEX.Client.Commom.Enums;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.DataCenter.PubSubAggregator;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace TradeBase
{
    //账户控件初始化时候应该给与的参数
    public class ViewInitParam
    {
        /// <summary>
        /// 持久化控件的XML
        /// </summary>
        public ConfigType Config;
        /// <summary>
        /// 客户端类型：订单薄、查询、下单界面
        /// </summary>
        public ClientType ClientType;
        /// <summary>
        /// 买卖方向
        /// </summary>
        public int Dir;
        /// <summary>
        /// 控件是否属于委托单界面
        /// </summary>
        public bool IsCommand;
    }

    /// <summary>
    /// Plain public fields with no validation. FilterData defaults to FilterData.Empty, while
    /// GridView, Config, the type lists and the strings start as null unless the caller sets them.
    /// Consumers must handle a null AccountGroupTypeList or AccountTypeList. The subscription flags
    /// all default to false, so nothing is subscribed unless a flag is set.
    /// </summary>
    public class AccountViewParam
    {
        #region 根据这两个参数订阅与取消订阅账户与账户组
        /// <summary>
        /// 是否订阅账户组
        /// </summary>
        public bool SubPosi;
        /// <summary>
        /// 是否订阅账户
        /// </summary>
        public bool SubCapital;
        #endregion

        #region 根据下面的参数进行订阅
        /// <summary>
        /// 是否订阅账户信息
        /// </summary>
        public bool SubAccount;
        /// <summary>
        /// 是否订阅盈亏信息
        /// </summary>
        public bool SubPd;
        /// <summary>
        /// 是否订阅交易所分组信息
        /// </summary>
        public bool SubExchGroup;
        #endregion

        /// <summary>
        /// 账户控件的毛玻璃表格名称
        /// </summary>
        public string GridName;

        /// <summary>
        /// 承载账户数据的表格
        /// </summary>
        public RadGridView GridView;

        /// <summary>
        /// 数据过滤器
        /// </summary>
        public FilterData FilterData = FilterData.Empty;

        /// <summary>
        /// 顺装模板(总模板中的一个节点)
        /// </summary>
        public SetupTemplateModel Config;

        /// <summary>
        /// 客户端的类型(订单薄、下单界面等等)
        /// </summary>
        public ClientType ClientType;

        /// <summary>
        /// 持久化路径枚举的类型(用于获取控件的持久化路径)
        /// </summary>
        public ConfigType ConfigType;

        /// <summary>
        ///资金(Capital => PdAccount1)持久化使用的方向
        /// </summary>
        public int Direction;

        /// <summary>
        /// 需要接收数据的账户组类型(账户组完成初始化是否就需要显示数据)
        /// </summary>
        public List<int> AccountGroupTypeList;

        /// <summary>
        /// 用于登陆后的账户初始化接收数据的账户的类型
        /// </summary>
        public List<int> AccountTypeList;

        /// <summary>
        /// 默认的组名称
        /// </summary>
        public string DefualtGroupName;

        /// <summary>
        /// 是否是委托单界面中账户界面
        /// </summary>
        public bool IsCommand;
        
        /// <summary>
        /// 是否是H股界面
        /// </summary>
        public bool IsHK;
        
    }
}
