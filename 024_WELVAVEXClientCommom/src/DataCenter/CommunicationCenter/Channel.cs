/*
 * Named channels kept as static, settable properties. Each is built from a string equal to its
 * property name, and a Channel holds nothing but that name.
 */
using System;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    /// <summary>
    /// The channel a screen names when it sends through CommServiceHelper. Every channel
    /// sends on the operator's one trading connection; the name only tells them apart.
    /// </summary>
    public partial class Channel
    {
        /// <summary>
        /// Stores the name as given; nothing here rejects null or a name already used by another
        /// instance.
        /// </summary>
        public Channel(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Get-only, so the constructor fixes the name for the life of the instance.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Each static has a setter, so any code may replace the instance; readers get whatever was
        /// assigned last.
        /// </summary>
        public static Channel Active { get; set; } = new Channel("Active");
        public static Channel Business { get; set; } = new Channel("Business");
        public static Channel ChannelOne { get; set; } = new Channel("ChannelOne");
        public static Channel CLIENT { get; set; } = new Channel("CLIENT");
        public static Channel DB { get; set; } = new Channel("DB");
        public static Channel Default { get; set; } = new Channel("Default");
        public static Channel DefaultChannel { get; set; } = new Channel("DefaultChannel");
        public static Channel Hua { get; set; } = new Channel("Hua");
        public static Channel InTrade { get; set; } = new Channel("InTrade");
        public static Channel Main { get; set; } = new Channel("Main");
        public static Channel MsgCenter { get; set; } = new Channel("MsgCenter");
        public static Channel OL { get; set; } = new Channel("OL");
        public static Channel Primary { get; set; } = new Channel("Primary");
        public static Channel TCP { get; set; } = new Channel("TCP");
        /// <summary>
        /// trade and Trade are two separate instances whose names differ only in letter case.
        /// </summary>
        public static Channel trade { get; set; } = new Channel("trade");
        public static Channel Trade { get; set; } = new Channel("Trade");
        public static Channel TradeChannel { get; set; } = new Channel("TradeChannel");
        public static Channel TraderAPI_LD { get; set; } = new Channel("TraderAPI_LD");
        public static Channel tradesecu { get; set; } = new Channel("tradesecu");
        public static Channel 交易 { get; set; } = new Channel("交易");
    }
}
