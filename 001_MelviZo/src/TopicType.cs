/*
 * Defines a fixed set of string identifiers, each written as a lowercase prefix, a dot and a name.
 * The prefix groups the entries into quote, securities (secu), derivatives (futu), risk, system
 * (sys), public (pub), product (prod) and user data. Every member is a public const string on one
 * static class, so there is no state, no instance and no required call order, and code simply
 * reads the values. C# copies const values into the compiled code of whatever refers to them, so a
 * changed value reaches another assembly only after that assembly is rebuilt.
 */
namespace MelviZo
{
    /// <summary>
    /// Being static with only const members, the class cannot be instantiated and holds nothing
    /// that changes at run time. The field names follow a CATEGORY_NAME pattern, but any comparison
    /// sees only the string value, and the two do not always line up. PRE_ORDER, MODIFY_ORDER and
    /// SWITCH_COMMAND all carry the secu prefix, and PRODPUSH_PRODLIMITINFO is prod.prodlimit.
    /// SECU_RISKEXEPT's value contains an underscore, and SECU_T0OPORTSHOLD's keeps an uppercase T,
    /// so a case-sensitive match must use the exact text shown. Several entries share the same
    /// Chinese comment, for example secu.comm and secu.commtotal, so tell entries apart by value
    /// rather than by comment.
    /// </summary>
    public static class TopicType
	{
		#region "行情解析数据"

		//行情初始化
		public const string QUOTE_INIT = "quote.init";
		//实时股票更新行情
		public const string QUOTE_UPDATE = "quote.update";
		//实时订阅推送
		public const string QUOTE_REALTIME = "quote.realtime";
		//jump订阅牛牛推送
		public const string QUOTE_FUTUQUOTE = "quote.futuquote";

		//证券委托回报
		public const string SECU_ORDER = "secu.order";
		//证券委托统计
		public const string SECU_ORDERTOTAL = "secu.ordertotal";
		//证券策略统计
		public const string SECU_STRATEGYSUM = "secu.strategysum";
		//证券回报回报
		public const string SECU_RPTORDER = "secu.rptorder";
		//证券撤单回报
		public const string SECU_RPTWTDRAW = "secu.rptwtdraw";
		//证券成交回报
		public const string SECU_RPTSTRIKE = "secu.rptstrike";
		//证券成交回报统计
		public const string SECU_RPTSTRIKETOTAL = "secu.rptstriketotal";
		// 证券佣金统计
		public const string SECU_COMM = "secu.comm";
		//证券佣金统计
		public const string SECU_COMMTOTAL = "secu.commtotal";
		//证券市场资金
		public const string SECU_EXGPCAPITAL = "secu.exgpcapital";
		//证券账户资金
		public const string SECU_ASACCAPITAL = "secu.asaccapital";
		//证券市场持仓
		public const string SECU_EXGPPOSI = "secu.exgpposi";
		//证券账户持仓
		public const string SECU_ASACPOSI = "secu.asacposi";
		//衍生品委托回报
		public const string FUTU_ORDER = "futu.order";
		//衍生品委托统计
		public const string FUTU_ORDERTOTAL = "futu.ordertotal";
		//衍生品佣金统计
		public const string FUTU_COMM = "futu.comm";
		//衍生品佣金统计
		public const string FUTU_COMMTOTAL = "futu.commtotal";
		//衍生品成交回报
		public const string FUTU_REPORT = "futu.report";
		//衍生品市场资金
		public const string FUTU_EXGPCAPITAL = "futu.exgpcapital";
		//衍生品账户资金
		public const string FUTU_ASACCAPITAL = "futu.asaccapital";
		//衍生品账户优先级资金
		public const string FUTU_CAPITALPREF = "futu.capitalpref";
		//衍生品市场持仓
		public const string FUTU_EXGPPOSI = "futu.exgpposi";
		//衍生品账户持仓
		public const string FUTU_ASACPOSI = "futu.asacposi";
		//衍生品交易员持仓
		public const string FUTU_POSIDETAIL = "futu.posidetail";

		//风控规则
		public const string RISK_RULE = "risk.rule";
		//风控维度类型
		public const string RISK_DIMTYPE = "risk.dimtype";
		//风控维度编号
		public const string RISK_DIMCODE = "risk.dimcode";
		//风控维度
		public const string RISK_DIM = "risk.dim";
		//风控触发信息
		public const string RISK_TRIGINFO = "risk.triginfo";

		//证券账户资金
		public const string SECU_PDEXGPCAPITAL = "secu.pdexgpcapital";
		//证券账户资金
		public const string SECU_PDASACCAPITAL = "secu.pdasaccapital";
		//证券市场持仓
		public const string SECU_PDEXGPPOSI = "secu.pdexgpposi";
		//证券账户持仓
		public const string SECU_PDASACPOSI = "secu.pdasacposi";
		//衍生品账户资金
		public const string FUTU_PDEXGPCAPITAL = "futu.pdexgpcapital";
		//衍生品市场持仓
		public const string FUTU_PDEXGPPOSI = "futu.pdexgpposi";

		//系统配置
		public const string SYS_SYSTEMSTATUS = "sys.systemstatus";

		//策略新增
		public const string SECU_STRATEGYADD = "secu.strategyadd";
		//策略撤换单
		public const string SECU_STRATEGYCANCELORREPLACE = "secu.strategycancelorreplace";
		//策略撤回
		public const string SECU_STRATEGYWITHDRAW = "secu.strategywithdraw";
		//策略修改
		public const string SECU_STRATEGYUPDATE = "secu.strategyupdate";
		//基础服务通知
		public const string PUB_BASE = "pub.base";
		//异常证券交易市场正回购信息
		public const string SECU_EXGPBONDREPO = "secu.exgpbondrepo";
		//未完成委托订单回报
		public const string SECU_PENDORDER = "secu.pendorder";
		//产品额度信息推送
		public const string PRODPUSH_PRODLIMITINFO = "prod.prodlimit";
		//预下委托回报
		public const string PRE_ORDER = "secu.preorder";
		//衍生期货预下委托回报
		public const string FUTU_PRE_ORDER = "futu.preorder";
        //产品资产变化通知
		public const string PROD_PRODASSET = "prod.prodasset";   
        //t-0交易员参与占用交易组资金
		public const string SECU_t0OPORALLOWEXGRPCAP = "secu.t0oporallowexgrpcap";  
        //t-0交易员持股信息回报
		public const string SECU_T0OPORTSHOLD = "secu.t0oporTshold";  
        //t-0投资组合证券来源信息回报
		public const string SECU_T0STOCKSOURCE = "secu.t0stocksource";  
        //t-0投资组合证券来源信息回报(删除)
		public const string SECU_T0STOCKSOURCEDEL = "secu.t0stocksourcedel";  
        //t-0组合持仓汇总表
		public const string SECU_T0POSISUM = "secu.t0posisum";  
        //t-0组合资金汇总表
		public const string SECU_T0ACCOSUM = "secu.t0accosum";  
        //t-0组合可用资金表
		public const string SECU_T0AVAILCAPITAL = "secu.t0availcapital";  
        //t-0交易员参与占用市值回报
		public const string SECU_T0OPORPOSIWVSET = "secu.t0oporposimvset"; 
        //产品新股额度回报
		public const string SECU_PDNEWSTOCKLIMIT = "secu.pdnewstocklimit";
        //产品科创板新股额度回报
		public const string SECU_PDKCBNEWSTOCKLIMIT = "secu.pdkcbnewstocklimit"; 
        //新股试探报单回报
		public const string RISK_NEWSTMOR = "risk.newstmor";   
        //投资组合佣金比例信息回报
		public const string SECU_COMMDISPAPPER = "secu.commdispappr"; 
        //客户端配置服务发布的信息
		public const string PUB_BASEBUSICONFIGSTR = "pub.basebusiconfigstr"; 
        // 对冲篮子信息
		public const string PUB_HEDGINGBASKET = "pub.hedgingbasket";
		
		// 跨市场组合持仓汇总
		public const string SECU_COMBO = "secu.combo";

		// 基础数据用料
		//待删除跨市场组合股票持仓
		public const string SECU_COMBODEL = "secu.combodel";
		//跨市场组合股票持仓
		public const string SECU_COMBOSTOCK = "secu.combostock";
		//待删除跨市场组合股票持仓
		public const string SECU_COMBOSTOCKDEL = "secu.combostockdel";
		//跨市场组合期货持仓
		public const string SECU_COMBOPOSI = "secu.comboposi";
		//跨市场组合收益(正逆回购)
		public const string SECU_COMBOINCOME = "secu.comboincome";
		//跨市场组合交易日志
		public const string SECU_COMBOTRADELOG = "secu.combotradelog";

		//证券期货特殊行情
		public const string QUOTE_SPECIALQUOTE = "quote.specialquote";
		//证券头寸表(融资融券)
		public const string SECU_EXGPPOSIDEBT = "secu.exgpposidebt";
		//证券日初同步开始标志(融资融券)
		public const string SECU_SYNDEBTBEGINFLAG = "secu.syndebtbeginflag";
		//外部证券持仓表(融资融券)
		public const string SECU_SYNOUTPOSIDEBT = "secu.synoutposidebt";
		//外部业务持仓表(融资融券)
		public const string SECU_SYNOUTBUSIPOSIDEBT = "secu.synoutbusiposidebt";
		//外部资金表(融资融券)
		public const string SECU_SYNOUTCAPITDEBT = "secu.synoutcapitdebt";
		//市场资金表(融资融券)
		public const string SECU_EXGPCAPITALDEBT = "secu.exgpcapitaldebt";
		//头寸台账(融资融券)
		public const string SECU_EXGPPOSIDEBTJOUR = "secu.exgpposidebtjour";

		//证券期权 查询接口
		public const string SECU_RPTFUNDQRY = "secu.rptfundqry";
		/// <summary>
		/// Shares the query-interface comment above with SECU_RPTFUNDQRY, and the two form a fund
		/// and holding pair under the secu prefix. Their values differ only in fund versus hold. A
		/// slip between them therefore still gives a valid, existing identifier rather than an
		/// unknown one, and nothing here would flag it.
		/// </summary>
		public const string SECU_RPTHOLDQRY = "secu.rptholdqry";

		//跨市场组合市场持仓推送
		public const string SECU_EXGPCOMBOSTRATEGYPOSI = "secu.exgpcombostrategyposi";

		//跨市场组合市场收益_正逆回购现券推送
		public const string SECU_EXGPCOMBOINCOME = "secu.exgpcomboincome";
		//衍生品查询接口
		public const string FUTU_RPTHOLDQRY = "futu.rptholdqry";
		/// <summary>
		/// Completes the derivatives fund and holding query pair with FUTU_RPTHOLDQRY. Its value
		/// matches SECU_RPTFUNDQRY except for the futu prefix, so the prefix alone separates the
		/// derivatives query from the securities one. New entries anywhere in the region should
		/// keep the prefix.name form used throughout, so that the part before the dot still
		/// identifies the group.
		/// </summary>
		public const string FUTU_RPTFUNDQRY = "futu.rptfundqry";
		//代客户交易数据
		public const string SECU_PLUGERRORORDER = "secu.plugerrororder";
		//操作员任务池数据发布的信息
		public const string PUB_OPERATORTASK = "pub.operatortask";

		// 用户数据定义
		//父子账户任务（快速平现货）
		public const string USER_FUTUSPOTSYNCPLAN = "user.futuspotsyncplan";
		//等待递出父子账户任务（快速平现货订单）
		public const string USER_FUTUSPOTSYNCWAITORDER = "user.futuspotsyncwaitorder";
		//父子账户任务（展期套利）
		public const string USER_FUTUEXTENSIONPLAN = "user.futuextensionplan";
		//等待递出父子账户任务（展期套利订单）
		public const string USER_FUTUEXTENSIONWAITORDER = "user.futuextensionwaitorder";
		//客户端手工统计打印任务
		public const string USER_CLEINTSTATISCALPRINT = "user.clientstatiscalprint";
		
		//场外市场持仓回报
		public const string SECU_EXGPOTCPOSI = "secu.exgpotcposi";
		//场外市场资金回报
		public const string SECU_EXGPOTCCAPITAL = "secu.exgpotccapital";

		//新股监控统计
		public const string PUB_NEWSTOCKMONITOR = "pub.newstockmonitor";
		
		
		//待定、确认单修改回报
		public const string MODIFY_ORDER = "secu.modifyorder";
		//切单回报消息
		public const string SWITCH_COMMAND = "secu.switchcomm";
		//单证核对消息
		public const string DOCUMENT_COMMAND = "secu.docucomm";
		//产品资产变更任务回报
		public const string PROD_PRODASSETCHANGE = "prod.prodassetchange";

		//条件单状态推送
		public const string SECU_CONDITIONORDER = "secu.conditionorder";

		//风控审批完结消息
		public const string SECU_RISKEXEPT = "secu.risk_exempt";

        //产品资金消息
        public const string PROD_PRODCAPITAL = "prod.prodcapital";

		// 债券发行量占比风控通知
		public const string SECU_BONDPLACEMENTLIMIT = "secu.bondplacementlimit";

		// 错单
		public const string SECU_FAIL_ORDER = "secu.failorder";

		// 错单策略
		public const string SECU_FAIL_STRATEGY = "secu.failstrategy";
		#endregion
	}
}
