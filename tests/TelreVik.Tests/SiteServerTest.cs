using System;
using System.IO;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.DataCenter;
using Xunit;

// The core keeps its data in static centers (stock codes, accounts) that several test classes set:
// the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelreVik.Tests
{
    /// <summary>
    /// The trading-server stand-in started in process on a free port, and the site configuration
    /// that the tests of a class write for it; both are released after each test.
    /// </summary>
    public abstract class SiteServerTest : IDisposable
    {
        protected readonly TradeServer.Server server = new TradeServer.Server();
        protected readonly string configPath = Path.GetTempFileName();
        protected readonly CConfigIAdapter config = new CConfigIAdapter();

        protected SiteServerTest()
        {
            server.Start(0);
        }

        /// <summary>Writes the site configuration and loads it as the program does.</summary>
        protected void WriteSite(string ini)
        {
            File.WriteAllText(configPath, ini);
            Assert.Equal(0, config.Load(configPath));
            Assert.Equal(0, config.Init());
        }

        /// <summary>Signs in to the stand-in as its test operator (8001), as the login window does.</summary>
        protected Operator SignIn()
        {
            return SignIn(server.Port);
        }

        /// <summary>Signs in as the test operator (8001) to the stand-in listening on the port.</summary>
        protected Operator SignIn(int port)
        {
            OperatorManager.Instance = new OperatorManager();
            WriteSite("[trade]\r\nIP=127.0.0.1\r\nport=" + port + "\r\n");
            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            operatorInfo.OperatorAccount = "8001";
            operatorInfo.OperatorPwd = PasswordEncryptHelper.EncryptAES("123456");
            Assert.True(operatorInfo.DoConnection("42", "1.0"));
            string err;
            Assert.True(operatorInfo.DoLogin(out err, "42", "1.0"), err);
            return operatorInfo;
        }

        public void Dispose()
        {
            config.Release();
            config.UnInit();
            server.Stop();
            File.Delete(configPath);
        }
    }
}
