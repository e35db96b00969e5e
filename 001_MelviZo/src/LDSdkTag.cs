using System;

namespace MelviZo
{
    /// <summary>
    /// Shared integer codes for the packet protocol. Each group is a separate numbering space, so
    /// equal values in different groups are not a clash.
    /// </summary>
    public class LDSdkTag
    {

        // 值类型
        public const int TypeInt8 = 0;		// 8 bit signed integer.
        /// <summary>
        /// In these names a lowercase "u" marks unsigned. The codes 0 to 13 are sequential, and the
        /// byte widths are listed in the table below.
        /// </summary>
        public const int TypeuInt8 = 1;		// 8 bit unsigned integer.
        public const int TypeInt16 = 2;		// 16 bit signed integer.
        public const int TypeuInt16 = 3;		// 16 bit unsigned integer.
        public const int TypeInt32 = 4;		// 32 bit signed integer.
        public const int TypeuInt32 = 5;		// 32 bit unsigned integer.
        public const int TypeInt64 = 6;		// 64 bit signed integer.
        public const int TypeuInt64 = 7;		// 64 bit unsigned integer.
        public const int TypeDouble = 8;		// double.
        public const int TypeString = 9;		// String type, variable length, max length is 65535.
        public const int TypeVector = 10;		// Vector list, variable length.
        public const int TypeSequence = 11;	// Sequence, Compound Structure, Variable Length.
        public const int TypeRawData = 12;		// Unknown format data
        public const int TypeUnKnown = 13;		// Unknown

        //	type	description			length
        //
        //	Int8	8 bit signed integer.	    	1 byte
        //	uInt8	8 bit unsigned integer.		1 byte
        //	Int16	16 bit signed integer.		2 bytes
        //	uInt16	16 bit unsigned integer.	2 bytes
        //	Int32	32 bit signed integer.		4 bytes
        //	uInt32	32 bit unsigned integer.	4 bytes
        //	Int64	64 bit signed integer.		8 bytes
        //	uInt64	64 bit unsigned integer.	8 bytes
        //	Double	double.				        8 bytes
        //	string	String type, variable length.	var
        //	Vector	Vector list, variable length.	var
        //
        //
        //	sequence,raw						var
        public const int LDTAG_FUNCID = 11;		// 1    功能ID
        /// <summary>
        /// Header tag IDs run from 11 upward. The number in each trailing comment is the tag value
        /// minus 10, so LDTAG_SYSTEMNO = 12 is entry 2.
        /// </summary>
        public const int LDTAG_SYSTEMNO = 12; // 2    系统编号
        public const int LDTAG_COMPID = 13;		// 3    Gateway的App地址
        public const int LDTAG_PACKETID = 14;		// 4    包ID，唯一标示一个包
        public const int LDTAG_TTL = 15;		//	5    包存活时间
        public const int LDTAG_SENDERID = 16;		//	6    包的发送者标示
        public const int LDTAG_ERRORNO = 17;		//	7    错误号，object可能返回的错误号
        public const int LDTAG_ERRORINFO = 18;		//	8    错误信息
        public const int LDTAG_NOSENDERPATH = 19;		//	9    发送者路由信息个数
        public const int LDTAG_NOROUTEINFO = 20;		//	10   路由信息个数
        public const int LDTAG_PACKETTYPE = 21;		//	11 包类型
        /// <summary>
        /// REQUEST through INTERNAL_ANSWER are the values carried in the LDTAG_PACKETTYPE field,
        /// not tag IDs, so REQUEST = 0 and ANSWER = 1 can share numbers with the value-type codes.
        /// </summary>
        public const int REQUEST = 0;	// 有希望获取服务器返回的数据包，包类型
        public const int ANSWER = 1;	// 对请求包的应答包
        public const int INTERNAL_REQUEST = 2;	// Framework 发送的需要转发的请求包
        public const int INTERNAL_ANSWER = 3;	// Framework 发送的用于转发的应答包

        public const int LDTAG_VER = 22;	//  12 主服务器自身版本

        public const int LDTAG_NOUSERDEFINE = 23; //13	用户自定义TAG数量
        public const int LDTAG_USERDEFINEDATA = 24;	//	14	用户自定义数据块

        /// <summary>
        /// The timestamp record count is described as fixed at 5.
        /// </summary>
        public const int LDTAG_NOTIMESTAMPINFO = 25; //15	时间戳记录数，固定为5个
        /// <summary>
        /// LDTAG_TIMESTAMP and LDTAG_TIMEINFO are paired, so each timestamp entry has a matching
        /// description tag.
        /// </summary>
        public const int LDTAG_TIMESTAMP = 26;	//	16	每个时间戳的时间信息
        public const int LDTAG_TIMEINFO = 27;	//	17	对应上面时间戳信息的TAG，算是时间戳的描述

        //带有时间戳的TAG信息(验证后附加在请求的包内)
        public const int LDTAG_NODENAME = 28;	//	18	Application名称
        public const int LDTAG_SVRNAME = 29;	//	19	主服务器名称
        public const int LDTAG_MODULENAME = 30; //  20	模块名称

        public const int LDTAG_CHANNELID = 31; //  21   通道ID
        //end

        public const int LDTAG_CONNECTID = 32; // 22 数据交互ID

        public const int LDTAG_SERIALFLAG = 33; // 23 serial flag

        public const int LDTAG_BP_CHANNEL = 34;		// 24 组播端口

        // PM_Packet 的TAG定义开始
        public const int LDTAG_INSTRUMENT_ID = 35;		//	25	当前被请求的对象名称

        // PM_Packet 的TAG定义结束

        public const int LDTAG_SYN_FLAG = 36; // 26 symbol flag use in Framework
        public const int LDTAG_PRIORITY = 37; // 27 priority flag use in Framework

        /// <summary>
        /// Management tags jump to 100, 200 and 300, leaving them outside the sequential header
        /// range of 11 to 37.
        /// </summary>
        public const int LDTAG_MANAGER_NO_NAME = 100;	// 管理平台名字
        public const int LDTAG_MANAGER_NO_VALUE = 200;		// 管理平台值（数字）
        public const int LDTAG_CHANGE_FLAG = 300;		// 管理用的主从Master变更标记
        public const int LDTAG_NBR_FLAG = 301;		// proxy SA 包的tag
        public const int LDTAG_OSPFPACK = 302;		// 防止SA Heart_Beat 的TAG
        public const int LDTAG_MANAGER_FUNC_INDEX = 303;		// 管理器功能Index

        /// <summary>
        /// Publish/subscribe tags start at 400. Values 404 and 410 are not assigned here, so any
        /// new tag must not take them without checking the peers that read these tags.
        /// </summary>
        public const int LDTAG_TOPIC_NAME = 400;
        public const int LDTAG_FILTER_FIELD_ID = 401;
        public const int LDTAG_FILTER_FIELD_VALUE = 402;
        public const int LDTAG_NO_FILTERS = 403;
        public const int LDTAG_PUBLISH_DATA = 405;
        public const int LDTAG_SUBER_NAME = 406;
        public const int LDTAG_PUBLISH_INTERVAL = 407;
        public const int LDTAG_ORG_FUNCID = 408;
        public const int LDTAG_R_LEVEL = 409;
        public const int LDTAG_NO_SUBITEM = 411;
        public const int LDTAG_SUB_TYPE = 412;
        public const int LDTAG_SUB_STATUS = 413;
        public const int LDTAG_POS_DUP = 414;
        public const int LDTAG_ORG_TYPE = 415;
        /// <summary>
        /// LDTAG_NO_RESULTSET = 1000 is kept well apart from every other range.
        /// </summary>
        public const int LDTAG_NO_RESULTSET = 1000;
    }
}
