/*
 * Builds the server-selection dialog state from two sources: a catalog of trade, quote and
 * futures-quote servers read from ServerConfig.xml, and the currently chosen servers stored in
 * config.ini. The constructor loads the catalog first. Then, for each of the three groups, it
 * looks up the ini's first IP and port in that catalog and puts the match into the group's
 * selection list. The view binds to the catalog and selection collections. When the confirm
 * command runs, each group's IP and port lists are written back to config.ini with the selected
 * servers first, followed by the other catalog entries.
 */
using WELVAVEX.ClientPlugin;
using WELVAVEX.Client.DataCenter;
using WELVAVEX.Client.Commom;
using WELVAVEX.Client.Commom.Model;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace TelreVik
{
    public class ClientServerSettingViewModel : LDWindowViewModel
    {
      
        private readonly string configName = ConfigurationManager.AppSettings["configName"];


        public IniFileHelp IniFileHelp { get; set; }
        /// <summary>
        /// The order matters: the three Load methods search the collections that ReadXMlFile fills,
        /// so running them first would leave every selection list empty.
        /// </summary>
        public ClientServerSettingViewModel()
        {
            // config.ini and ServerConfig.xml are both resolved against the application base
            // directory.
            IniFileHelp = new IniFileHelp(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini"));
            ReadXMlFile();
            LoadNewTraderServerConfig();
            LoadMarketServerConfig();
            LoadFutuMarketServerConfig();
        }
        /// <summary>
        /// Catalog of trade servers parsed from the XML; the setter goes through SetProperty so
        /// that a replaced collection reaches the bindings.
        /// </summary>
        private ObservableCollection<ServerConfig> traderServerConfigs = new ObservableCollection<ServerConfig>();
        public ObservableCollection<ServerConfig> TraderServerConfigs
        {
            get
            {
                return traderServerConfigs;
            }
            set
            {
                SetProperty(ref traderServerConfigs,value);
            }
        }

        /// <summary>
        /// Getter-only, so the instance never changes; the loader and the save routine both work on
        /// whatever the view has added to or removed from this same collection.
        /// </summary>
        private ObservableCollection<ServerConfig> selectedTraderInfos = new ObservableCollection<ServerConfig>();
        public ObservableCollection<ServerConfig> SelectedTraderInfos
        {
            get
            {
                return selectedTraderInfos;
            }
        }
        private ObservableCollection<ServerConfig> selectedMarketInfos = new ObservableCollection<ServerConfig>();
        public ObservableCollection<ServerConfig> SelectedMarketInfos
        {
            get
            {
                return selectedMarketInfos;
            }
        }
        private ObservableCollection<ServerConfig> marketServerConfigs = new ObservableCollection<ServerConfig>();
        public ObservableCollection<ServerConfig> MarketServerConfigs
        {
            get
            {
                return marketServerConfigs;
            }
            set
            {
                SetProperty(ref marketServerConfigs, value);
            }
        }
        private ObservableCollection<ServerConfig> futumarketServerConfigs = new ObservableCollection<ServerConfig>();
        public ObservableCollection<ServerConfig> FutuMarketServerConfigs
        {
            get
            {
                return futumarketServerConfigs;
            }
            set
            {
                SetProperty(ref futumarketServerConfigs, value);
            }
        }
        private ObservableCollection<ServerConfig> selectedFutuMarketInfos = new ObservableCollection<ServerConfig>();
        public ObservableCollection<ServerConfig> SelectedFutuMarketInfos
        {
            get
            {
                return selectedFutuMarketInfos;
            }
        }
        /// <summary>
        /// Single-item selections with change notification; the save routines in this class read
        /// the Selected...Infos lists, not these properties.
        /// </summary>
        private ServerConfig traderServer;
        public ServerConfig TraderServer
        {
            get
            {
                return traderServer;
            }
            set
            {
                SetProperty(ref traderServer, value);
            }
        }
        private ServerConfig marketServer;
        public ServerConfig MarketServer
        {
            get
            {
                return marketServer;
            }
            set
            {
                SetProperty(ref marketServer, value);
            }
        }
        private ServerConfig futumarketServer;
        public ServerConfig FutuMarketServer
        {
            get
            {
                return futumarketServer;
            }
            set
            {
                SetProperty(ref futumarketServer, value);
            }
        }
        /// <summary>
        /// Created on first access and cached, so every binding gets the same command instance.
        /// </summary>
        private ICommand confirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                if (confirmCommand == null)
                {
                    confirmCommand = new DelegateCommand(DoConfirm);
                }
                return confirmCommand;
            }
        }
        /// <summary>
        /// Saves before calling Close(true); if SaveConfig throws, Close is never reached and the
        /// dialog stays open.
        /// </summary>
        private void DoConfirm()
        {
            SaveConfig();
            Close(true);
        }


        #region 本地读取XML文件方式
        /// <summary>
        /// Fills the three catalogs from one XML document: each item element under a trade_server,
        /// HQ_server or FutuHQ_server element becomes a ServerConfig built from its name, ip and
        /// port attributes. GetElementsByTagName searches all descendants, and GetAttribute returns
        /// an empty string for a missing attribute, so incomplete items are still added. Entries
        /// are appended in document order and nothing is cleared first, so a second call would
        /// duplicate every entry.
        /// </summary>
        private void ReadXMlFile()
        {
            XmlDocument doc = new XmlDocument();
            // The path is fixed below the base directory; a missing or malformed file makes Load
            // throw, and that exception leaves the constructor.
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerAddressConfig\\ServerConfig.xml"));
            XmlElement root = doc.DocumentElement;

            XmlNodeList tnodes = root.GetElementsByTagName("trade_server");
            foreach (XmlElement tnode in tnodes)
            {
                string country = tnode.GetAttribute("value");
                XmlNodeList provinces = tnode.GetElementsByTagName("item");
                foreach (XmlElement pnode in provinces)
                {
                    string name = pnode.GetAttribute("name");
                    string ip = pnode.GetAttribute("ip");
                    string port = pnode.GetAttribute("port");
                    ServerConfig traderServerConfig = new ServerConfig()
                    {
                        ServerName = name,
                        ServerIP = ip,
                        ServerPort = port,
                    };
                    TraderServerConfigs.Add(traderServerConfig);

                }
            }

            // Quote servers use the same item layout as trade servers and go into
            // MarketServerConfigs.
            XmlNodeList marketServerConfig = root.GetElementsByTagName("HQ_server");
            foreach (XmlElement tnode in marketServerConfig)
            {
                string country = tnode.GetAttribute("value");
                XmlNodeList provinces = tnode.GetElementsByTagName("item");
                foreach (XmlElement pnode in provinces)
                {
                    string name = pnode.GetAttribute("name");
                    string ip = pnode.GetAttribute("ip");
                    string port = pnode.GetAttribute("port");
                    ServerConfig marketServerServerConfig = new ServerConfig()
                    {
                        ServerName = name,
                        ServerIP = ip,
                        ServerPort = port,
                    };
                    MarketServerConfigs.Add(marketServerServerConfig);
                }
            }


            // Futures-quote servers follow the same layout and go into FutuMarketServerConfigs.
            XmlNodeList marketFutuServerConfig = root.GetElementsByTagName("FutuHQ_server");
            foreach (XmlElement tnode in marketFutuServerConfig)
            {
                string country = tnode.GetAttribute("value");
                XmlNodeList provinces = tnode.GetElementsByTagName("item");
                foreach (XmlElement pnode in provinces)
                {
                    string name = pnode.GetAttribute("name");
                    string ip = pnode.GetAttribute("ip");
                    string port = pnode.GetAttribute("port");
                    ServerConfig marketServerServerConfig = new ServerConfig()
                    {
                        ServerName = name,
                        ServerIP = ip,
                        ServerPort = port,
                    };
                    FutuMarketServerConfigs.Add(marketServerServerConfig);
                }
            }
        }
        #endregion

        /// <summary>
        /// 加载当前交易配置
        /// </summary>
        private void LoadNewTraderServerConfig()
        {
            // Reads the semicolon-separated IP and port lists from the trade section; a missing
            // key returns the empty default, which Split turns into one empty element, so index 0
            // below always exists.
            string ips = IniFileHelp.GetString("trade", "IP", "");
            string ports = IniFileHelp.GetString("trade", "port", "");
            string[] ipArray = ips.Split(';');
            string[] portArray = ports.Split(';');
            // Only index 0 is examined, so only the first IP/port pair can become selected.
            // Example: IP "A;B" and port "1;2" give IP "A" and Port "1", and the catalog entry
            // with exactly that IP and port is added.
            for (int i = 0; i <1; i++)
            {
                string IP = ipArray[i];
                string Port = "";
                // A port list shorter than the IP list leaves Port empty, which then matches only
                // a catalog entry whose port attribute was also empty.
                if (portArray.Count() > i)
                {
                    Port = portArray[i];
                }
                // Both IP and port must match a catalog entry; the second lookup keeps a server
                // from being added to the selection twice, and an unmatched pair selects nothing.
                ServerConfig si = TraderServerConfigs.FirstOrDefault(p => p.ServerIP == IP && p.ServerPort == Port);
                ServerConfig sif = selectedTraderInfos.FirstOrDefault(p => p.ServerIP == IP && p.ServerPort == Port);
                if (si != null && sif == null)
                {
                    selectedTraderInfos.Add(si);
                }
            }
        }
        private void LoadMarketServerConfig()
        {
            // Same procedure as the trade loader, using the hq section and the quote catalog.
            string ips = IniFileHelp.GetString("hq", "IP", "");
            string ports = IniFileHelp.GetString("hq", "port", "");
            string[] ipArray = ips.Split(';');
            string[] portArray = ports.Split(';');
            for (int i = 0; i <1; i++)
            {
                string IP = ipArray[i];
                string Port = "";
                if (portArray.Count() > i)
                {
                    Port = portArray[i];
                }
                ServerConfig si = MarketServerConfigs.FirstOrDefault(p => p.ServerIP == IP && p.ServerPort == Port);
                ServerConfig sif = selectedMarketInfos.FirstOrDefault(p => p.ServerIP == IP && p.ServerPort == Port);
                if (si != null && sif == null)
                {
                    selectedMarketInfos.Add(si);
                }
            }
        }
        private void LoadFutuMarketServerConfig()
        {
            // Same procedure again, for the futuhq section and the futures-quote catalog.
            string ips = IniFileHelp.GetString("futuhq", "IP", "");
            string ports = IniFileHelp.GetString("futuhq", "port", "");
            string[] ipArray = ips.Split(';');
            string[] portArray = ports.Split(';');
            for (int i = 0; i <1; i++)
            {
                string IP = ipArray[i];
                string Port = "";
                if (portArray.Count() > i)
                {
                    Port = portArray[i];
                }
                ServerConfig si = FutuMarketServerConfigs.FirstOrDefault(p => p.ServerIP == IP && p.ServerPort == Port);
                ServerConfig sif = selectedFutuMarketInfos.FirstOrDefault(p => p.ServerIP == IP && p.ServerPort == Port);
                if (si != null && sif == null)
                {
                    selectedFutuMarketInfos.Add(si);
                }
            }
        }
        /// <summary>
        /// Returns each line of the file at path as one list entry, decoded with the system default
        /// encoding; the alert is shown before reading when the file does not exist.
        /// </summary>
        private List<string> Read(string path)
        {
            if (System.IO.File.Exists(path) == false)
            {
                Alert("服务配置文件不存在，程序将不能正常使用！");
            }
            List<string> ips = new List<string>();
            StreamReader streamReader = new StreamReader(path, Encoding.Default);
            string str;
            while ((str = streamReader.ReadLine()) != null)
            {
                ips.Add(str.ToString());
            }
            return ips;
        }
        /// <summary>
        /// 保存配置信息
        /// </summary>
        private void SaveConfig()
        {
            // The three groups are independent; each call rewrites only its own ini section.
            SaveNewTraderServerConfig();
            SaveMarketServerConfig();
            SaveFutuMarketServerConfig();
        }
        /// <summary>
        /// 保存当前交易配置
        /// </summary>
        private void SaveNewTraderServerConfig()
        {
            // Writes three parallel semicolon lists to the trade section. IP and port hold the
            // selected servers first, then every catalog entry that is not in the selection. Site
            // holds only the selected names. Example: catalog A, B, C with B selected gives IP
            // "B;A;C", ports in the same order, and a Site value with only B's name.
            StringBuilder sbIP = new StringBuilder();
            StringBuilder sbPORT = new StringBuilder();
            StringBuilder sbSITE = new StringBuilder();
            foreach (var s in SelectedTraderInfos)
            {
                sbIP.Append(s.ServerIP);
                sbIP.Append(";");
                sbPORT.Append(s.ServerPort);
                sbPORT.Append(";");
                sbSITE.Append(s.ServerName);
                sbSITE.Append(";");
            }
            // Contains checks against the selection list, so a selected server is not written a
            // second time.
            foreach (var i in TraderServerConfigs)
            {
                if (!SelectedTraderInfos.Contains(i))
                {
                    sbIP.Append(i.ServerIP);
                    sbIP.Append(";");
                    sbPORT.Append(i.ServerPort);
                    sbPORT.Append(";");
                }
            }
            // Each appended item left a trailing separator, and these steps drop the last one;
            // with no selection and an empty catalog the values stay empty.
            if (sbIP.Length > 0)
                sbIP.Remove(sbIP.Length - 1, 1);
            if (sbPORT.Length > 0)
                sbPORT.Remove(sbPORT.Length - 1, 1);
            if (sbSITE.Length > 0)
                sbSITE.Remove(sbSITE.Length - 1, 1);
            IniFileHelp.WriteValue("trade", "IP", sbIP.ToString().Trim());
            IniFileHelp.WriteValue("trade", "port", sbPORT.ToString().Trim());
            IniFileHelp.WriteValue("trade", "Site", sbSITE.ToString().Trim());
        }
        /// <summary>
        /// 保存行情配置
        /// </summary>
        private void SaveMarketServerConfig()
        {
            // Same ordering as the trade save, selected servers first and then the rest of the
            // catalog, but no Site value is written.
            StringBuilder sbIP = new StringBuilder();
            StringBuilder sbPORT = new StringBuilder();

            foreach (var s in SelectedMarketInfos)
            {
                sbIP.Append(s.ServerIP);
                sbIP.Append(";");
                sbPORT.Append(s.ServerPort);
                sbPORT.Append(";");
            }
            foreach (var i in MarketServerConfigs)
            {
                if (!SelectedMarketInfos.Contains(i))
                {
                    sbIP.Append(i.ServerIP);
                    sbIP.Append(";");
                    sbPORT.Append(i.ServerPort);
                    sbPORT.Append(";");
                }
            }
            if (sbIP.Length > 0)
                sbIP.Remove(sbIP.Length - 1, 1);
            if (sbPORT.Length > 0)
                sbPORT.Remove(sbPORT.Length - 1, 1);

            IniFileHelp.WriteValue("hq", "IP", sbIP.ToString().Trim());
            IniFileHelp.WriteValue("hq", "port", sbPORT.ToString().Trim());

        }
        private void SaveFutuMarketServerConfig()
        {
            // Same as the quote save, but written to the futuhq section.
            StringBuilder sbIP = new StringBuilder();
            StringBuilder sbPORT = new StringBuilder();

            foreach (var s in SelectedFutuMarketInfos)
            {
                sbIP.Append(s.ServerIP);
                sbIP.Append(";");
                sbPORT.Append(s.ServerPort);
                sbPORT.Append(";");
            }
            foreach (var i in FutuMarketServerConfigs)
            {
                if (!SelectedFutuMarketInfos.Contains(i))
                {
                    sbIP.Append(i.ServerIP);
                    sbIP.Append(";");
                    sbPORT.Append(i.ServerPort);
                    sbPORT.Append(";");
                }
            }
            if (sbIP.Length > 0)
                sbIP.Remove(sbIP.Length - 1, 1);
            if (sbPORT.Length > 0)
                sbPORT.Remove(sbPORT.Length - 1, 1);

            IniFileHelp.WriteValue("futuhq", "IP", sbIP.ToString().Trim());
            IniFileHelp.WriteValue("futuhq", "port", sbPORT.ToString().Trim());
        }
    }
}
