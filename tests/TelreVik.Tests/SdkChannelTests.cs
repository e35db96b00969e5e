/*
 * Exercises the LD SDK connection adapter against the in-process server that the base class
 * starts. Each test opens its own connection through Connect and disposes it with using. The tests
 * cover synchronous and asynchronous sends, reply fields and headers, value and group encoding,
 * login refusal, unknown functions and a server stop. Messages are freed after use, and the reply
 * adapter is passed by ref so SendAndReceive can fill or replace it.
 */
using System;
using System.IO;
using System.Threading;
using LDsdkDefineEx;
using MelviZo;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The LD SDK channel of 021 against the trading-server stand-in, started in process on a free
    /// port with the site configuration pointing at it.
    /// </summary>
    [Collection("Site configuration")]
    public class SdkChannelTests : SiteServerTest
    {
        /// <summary>
        /// Points the configuration's trade section at the port of the base class's server, and
        /// adds the hq group value that the configuration test reads.
        /// </summary>
        public SdkChannelTests()
        {
            WriteSite("[trade]\r\nIP=127.0.0.1\r\nport=" + server.Port + "\r\n[hq]\r\nhqgroup=3\r\n");
        }

        /// <summary>
        /// Create and Connect each return 0 on success, and Connect waits up to 5000 ms before the
        /// status must read Connected.
        /// </summary>
        private static CConnectionIAdapter Connect()
        {
            CConnectionIAdapter connection = new CConnectionIAdapter("trade");
            Assert.Equal(0, connection.Create("tests"));
            Assert.Equal(0, connection.Connect(5000));
            Assert.Equal(ConnectionStatus.Connected, connection.Status);
            return connection;
        }

        [Fact]
        public void SiteConfiguration_GivesValuesAndDefaults()
        {
            // hqgroup and port come from the written file. md5ip and md5port are absent, so the
            // given defaults come back.
            Assert.Equal("3", config.GetString("hq", "hqgroup", ""));
            Assert.Equal(server.Port, config.GetInt("trade", "port", 0));
            Assert.Equal("", config.GetString("trade", "md5ip", ""));
            Assert.Equal(0, config.GetInt("trade", "md5port", 0));
        }

        [Fact]
        public void SendAndReceive_UpdateQueryAsLoginViewSendsIt_ComesBackWithTheReply()
        {
            using (CConnectionIAdapter connection = Connect())
            {
                LDFastMessageAdapter msgSend = new LDFastMessageAdapter("pubL.3.303", 0);
                msgSend.SetInt32(1194, 0);
                msgSend.SetString(1197, "");
                msgSend.SetString(1674, "pubL.3.303");
                LDFastMessageAdapter msgReceive = null;
                // SendAndReceive returns 0 when a reply arrived and places it in msgReceive
                // through the ref.
                Assert.Equal(0, connection.SendAndReceive("pubL.3.303", msgSend, ref msgReceive, 5000));
                msgSend.FreeMsg();

                Assert.Equal("0", msgReceive.GetString(1359));
                // The head echoes the function id and marks the packet as an answer; the
                // result-set group is present but empty.
                Assert.Equal("pubL.3.303", msgReceive.GetHeadRecord().GetString(LDSdkTag.LDTAG_FUNCID));
                Assert.Equal(LDSdkTag.ANSWER, msgReceive.GetHeadRecord().GetInt32(LDSdkTag.LDTAG_PACKETTYPE));
                Assert.Equal(0, msgReceive.GetGroup(LDSdkTag.LDTAG_NO_RESULTSET).GetRecordCount());
                msgReceive.FreeMsg();
                msgReceive.FreeMsg();
            }
        }

        [Fact]
        public void SendAndReceive_OrdersAreKept_EachWithItsOwnNumber()
        {
            using (CConnectionIAdapter connection = Connect())
            {
                // One reply adapter is reused through the ref for both sends and freed once after
                // the loop.
                LDFastMessageAdapter reply = new LDFastMessageAdapter();
                long[] numbers = new long[2];
                for (int i = 0; i < 2; i++)
                {
                    LDFastMessageAdapter order = new LDFastMessageAdapter("tdsecuL.4.138", 0);
                    order.SetString(1674, "tdsecuL.4.138");
                    order.SetDouble(5000, 10.5);
                    Assert.Equal(0, connection.SendAndReceive("tdsecuL.4.138", order, ref reply, 5000));
                    order.FreeMsg();
                    Assert.Equal(0, reply.GetInt32(1359));
                    // Each reply carries the order's number in body field 1462 and echoes the
                    // price set in field 5000.
                    numbers[i] = reply.GetBizBodyRecord().GetInt64(1462);
                    Assert.Equal(10.5, reply.GetDouble(5000));
                }
                reply.FreeMsg();
                Assert.True(numbers[0] > 0);
                // Two sends of the same order must get two different positive numbers.
                Assert.NotEqual(numbers[0], numbers[1]);
            }
        }

        [Fact]
        public void Login_WrongPasswordIsRefusedWithTheServersMessage_RightOneGetsIn()
        {
            using (CConnectionIAdapter connection = Connect())
            {
                LDFastMessageAdapter reply = null;
                LDFastMessageAdapter login = new LDFastMessageAdapter("pubL.1.1", 0);
                login.SetInt32(1194, 8001);
                login.SetString(1197, "wrong");
                // The transport still returns 0. The refusal shows as a non-"0" field 1359 and the
                // server's text in field 1365.
                Assert.Equal(0, connection.SendAndReceive("pubL.1.1", login, ref reply, 5000));
                Assert.NotEqual("0", reply.GetString(1359));
                Assert.Contains("操作员的密码与输入的密码不符", reply.GetString(1365));

                // The same login message is resent with only the password changed.
                login.SetString(1197, "123456");
                Assert.Equal(0, connection.SendAndReceive("pubL.1.1", login, ref reply, 5000));
                Assert.Equal("0", reply.GetString(1359));
                // A successful login echoes the operator number sent in field 1194.
                Assert.Equal(8001, reply.GetInt32(1194));
                login.FreeMsg();
                reply.FreeMsg();
            }
        }

        [Fact]
        public void Messages_CarryEveryValueTypeAndGroups()
        {
            using (CConnectionIAdapter connection = Connect())
            {
                LDFastMessageAdapter order = new LDFastMessageAdapter("tdsecuL.4.138", 0);
                // Each value sits where a narrower or signed type would fail: 200 exceeds a signed
                // byte, 60000 a signed 16-bit, 4000000000 a signed 32-bit, and
                // 18000000000000000000 a signed 64-bit. The value −0.125 is exact in binary, so it
                // compares without tolerance.
                order.SetInt8(1, -8);
                order.SetUInt8(2, 200);
                order.SetInt16(3, -16000);
                order.SetUInt16(4, 60000);
                order.SetInt32(5, -2000000000);
                order.SetUInt32(6, 4000000000);
                order.SetInt64(7, -9000000000000000000);
                order.SetUInt64(8, 18000000000000000000);
                order.SetDouble(9, -0.125);
                order.SetString(10, "证券 order");
                order.SetRawData(12, new byte[] { 0, 1, 255 });
                // The group under tag 20 holds two records with different tags, so the reply must
                // keep nesting and record order.
                LDGroupAdapter legs = order.AddGroup(20);
                legs.AddRecord().SetString(21, "600000");
                legs.AddRecord().SetInt32(22, 7);
                LDFastMessageAdapter reply = null;
                Assert.Equal(0, connection.SendAndReceive("tdsecuL.4.138", order, ref reply, 5000));
                order.FreeMsg();

                LDRecordAdapter body = reply.GetBizBodyRecord();
                Assert.Equal(-8, body.GetInt8(1));
                Assert.Equal(200, body.GetUInt8(2));
                Assert.Equal(-16000, body.GetInt16(3));
                Assert.Equal(60000, body.GetUInt16(4));
                Assert.Equal(-2000000000, body.GetInt32(5));
                Assert.Equal(4000000000u, body.GetUInt32(6));
                Assert.Equal(-9000000000000000000, body.GetInt64(7));
                Assert.Equal(18000000000000000000, body.GetUInt64(8));
                Assert.Equal(-0.125, body.GetDouble(9));
                Assert.Equal("证券 order", body.GetString(10));
                Assert.Equal(new byte[] { 0, 1, 255 }, body.GetRawData(12));
                // An int field read as a string gives its decimal text.
                Assert.Equal("-2000000000", body.GetString(5));
                LDGroupAdapter group = body.GetGroup(20);
                Assert.Equal(2, group.GetRecordCount());
                Assert.Equal("600000", group.GetRecord(0).GetString(21));
                // A 32-bit value reads back widened through GetInt64.
                Assert.Equal(7, group.GetRecord(1).GetInt64(22));
                // Lookups give null past the last record and for tag 21, which exists only inside
                // the group's records. A missing string tag gives an empty string.
                Assert.Null(group.GetRecord(2));
                Assert.Null(body.GetGroup(21));
                Assert.Equal("", body.GetString(999));
                reply.FreeMsg();
            }
        }

        [Fact]
        public void AsyncSend_ReplyComesToTheCallback_AndAServerStopIsReportedAsClose()
        {
            using (CConnectionIAdapter connection = Connect())
            {
                int received = -1;
                string errorNo = null;
                string closed = null;
                ManualResetEventSlim gotReply = new ManualResetEventSlim();
                ManualResetEventSlim gotClose = new ManualResetEventSlim();
                // The handler records the send handle and field 1359, then frees the reply before
                // signalling.
                connection.OnReceivedEx += (hSend, msg, result) =>
                {
                    received = hSend;
                    errorNo = msg.GetString(1359);
                    msg.FreeMsg();
                    gotReply.Set();
                };
                connection.OnClose += msg =>
                {
                    closed = msg;
                    gotClose.Set();
                };

                LDFastMessageAdapter query = new LDFastMessageAdapter("pubL.3.303", 0);
                // AsyncSend returns a positive handle at once; the reply arrives later on the
                // callback with that same handle.
                int handle = connection.AsyncSend("pubL.3.303", query, 5000);
                query.FreeMsg();
                Assert.True(handle > 0);
                Assert.True(gotReply.Wait(5000));
                Assert.Equal(handle, received);
                Assert.Equal("0", errorNo);

                // Stopping the server must raise OnClose with a message and leave the status
                // Disconnected. A later SendAndReceive then returns non-zero and leaves reply
                // null.
                server.Stop();
                Assert.True(gotClose.Wait(5000));
                Assert.False(string.IsNullOrEmpty(closed));
                Assert.Equal(ConnectionStatus.Disconnected, connection.Status);
                LDFastMessageAdapter reply = null;
                Assert.NotEqual(0, connection.SendAndReceive("pubL.3.303", new LDFastMessageAdapter("pubL.3.303", 0), ref reply, 1000));
                Assert.Null(reply);
            }
        }

        [Fact]
        public void UnknownFunction_IsRefusedByTheServer()
        {
            using (CConnectionIAdapter connection = Connect())
            {
                LDFastMessageAdapter request = new LDFastMessageAdapter("noSuch.1.1", 0);
                LDFastMessageAdapter reply = null;
                // The transport still returns 0 here. The error is in the reply, whose field 1359
                // matches the head's LDTAG_ERRORNO and whose text names the function.
                Assert.Equal(0, connection.SendAndReceive("noSuch.1.1", request, ref reply, 5000));
                Assert.NotEqual(0, reply.GetInt32(1359));
                Assert.Contains("noSuch.1.1", reply.GetString(1365));
                Assert.Equal(reply.GetInt32(1359), reply.GetHeadRecord().GetInt32(LDSdkTag.LDTAG_ERRORNO));
                request.FreeMsg();
                reply.FreeMsg();
            }
        }
    }
}
