/*
 * Each test writes a site file that points the trade section at a local port and starts from a
 * fresh OperatorManager. Signing in is always DoConnection followed by DoLogin. A send returns at
 * once, and its reply or timeout arrives later on a callback that the test waits for with a
 * ManualResetEventSlim. The "Site configuration" collection keeps xUnit from running these tests
 * in parallel with the other classes that rewrite the same site file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LDsdkDefineEx;
using WELVAVEX.Client.Commom.Helper;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;
using Xunit;

namespace TelreVik.Tests
{
    /// <summary>
    /// The client's side of the trading connection: signing in through OperatorManager as the
    /// login window does it, and sending through the operator's TradeLogic, against the
    /// trading-server stand-in started in process (or a listener that never answers).
    /// </summary>
    [Collection("Site configuration")]
    public class ConnectionTests : SiteServerTest
    {
        public ConnectionTests()
        {
            // Written before any connection. The timeout test shows that DoConnection uses the
            // site written last.
            UseSite(server.Port);
            // A new manager, so no operator or connection is left over from an earlier test.
            OperatorManager.Instance = new OperatorManager();
        }

        private void UseSite(int port)
        {
            WriteSite("[trade]\r\nIP=127.0.0.1\r\nport=" + port + "\r\n");
        }

        /// <summary>
        /// What LoginViewModel.DoLogin does with the operator: account and kept password, connect,
        /// sign in.
        /// </summary>
        private static bool SignIn(string account, string password, out string err)
        {
            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            operatorInfo.OperatorAccount = account.Trim();
            // The operator keeps the password AES-encrypted; the plain text is never stored.
            operatorInfo.OperatorPwd = PasswordEncryptHelper.EncryptAES(password);
            Assert.True(operatorInfo.DoConnection("42", "1.0"));
            return operatorInfo.DoLogin(out err, "42", "1.0(64位)");
        }

        [Fact]
        public void Login_KnownOperatorGetsIn()
        {
            string err;
            // The trailing space in "8001 " is removed by Trim inside SignIn, so the operator is
            // still found.
            Assert.True(SignIn("8001 ", "123456", out err), err);
            Operator operatorInfo = OperatorManager.Instance.GetOperatorInfo();
            Assert.Equal(8001, operatorInfo.CommonDTO.operator_no);
            Assert.True(operatorInfo.TradeConnect);
        }

        [Fact]
        public void Login_WrongPasswordIsRefusedWithTheServersMessage()
        {
            string err;
            Assert.False(SignIn("8001", "654321", out err));
            Assert.Contains("操作员的密码与输入的密码不符", err);
        }

        [Fact]
        public void AsyncSend_ReplyComesBackToTheCallback()
        {
            string err;
            Assert.True(SignIn("8001", "123456", out err), err);
            Operator op = OperatorManager.Instance.GetOperatorInfo();
            ReqFunctdsecuL_4_138DTO req = new ReqFunctdsecuL_4_138DTO(op.CommonDTO) { stock_code = "600000", order_qty = 300 };
            ReqBaseDTO answered = null;
            long orderNo = 0;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Action<ReqBaseDTO, LDFastMessageAdapter> callback = null;
            callback = (r, unpacker) =>
            {
                // Unsubscribes first, so the handler runs once for this request even if the
                // request object is reused.
                r.OnReceviedCallBack -= callback;
                answered = r;
                // The rows are parsed with the unpacker the callback received; the first row's
                // order_id is the new order's number.
                orderNo = TrdSecuTrd.GetFunctdsecuL_4_138Models(r, unpacker)[0].order_id;
                done.Set();
            };

            // True only means the request was sent. The 5000 ms is the reply timeout, after which
            // the callback is called with an error.
            Assert.True(op.TradeLogic.AsyncSend(req, out err, callback, 5000), err);
            Assert.True(done.Wait(5000));
            // The callback receives the very request object that was sent.
            Assert.Same(req, answered);
            Assert.True(req.IsSuccess, req.ErrorMessage);
            Assert.True(orderNo > 0);
            // The function code is written on the request's own CommonDTO: ReqFunctdsecuL_4_138DTO
            // gives "tdsecuL.4.138".
            Assert.Equal("tdsecuL.4.138", req.CommonDTO.func_code);
        }

        [Fact]
        public void AsyncSend_NoReplyInTime_CallbackGetsTheTimeoutError()
        {
            // Port 0 lets the system choose a free port, read back from LocalEndpoint.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                UseSite(((IPEndPoint)silent.LocalEndpoint).Port);
                Operator op = OperatorManager.Instance.GetOperatorInfo();
                Assert.True(op.DoConnection("42", "1.0"));
                ReqFunctdsecuL_4_138DTO req = new ReqFunctdsecuL_4_138DTO(op.CommonDTO);
                ManualResetEventSlim done = new ManualResetEventSlim();
                // Starts non-null, so the later Assert.Null proves the callback was given a null
                // unpacker.
                LDFastMessageAdapter reply = new LDFastMessageAdapter();
                string err;

                // A 300 ms timeout. The listener never answers, so the callback is still called,
                // with the timeout error set on the request.
                Assert.True(op.TradeLogic.AsyncSend(req, out err, (r, unpacker) =>
                {
                    reply = unpacker;
                    done.Set();
                }, 300));
                Assert.True(done.Wait(5000));
                Assert.False(req.IsSuccess);
                Assert.Contains("应答超时", req.ErrorMessage);
                Assert.Null(reply);
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void LostConnection_RaisesOnDisEnabled()
        {
            string err;
            Assert.True(SignIn("8001", "123456", out err), err);
            string reason = null;
            ManualResetEventSlim lost = new ManualResetEventSlim();
            // TradeConnect is tested as a bool elsewhere and also raises OnDisEnabled with a
            // reason when the link drops.
            OperatorManager.Instance.GetOperatorInfo().TradeConnect.OnDisEnabled += msg =>
            {
                reason = msg;
                lost.Set();
            };

            // Stopping the server closes the connection, which raises OnDisEnabled on another
            // thread.
            server.Stop();
            Assert.True(lost.Wait(5000));
            Assert.False(string.IsNullOrEmpty(reason));
            Assert.False(OperatorManager.Instance.GetOperatorInfo().TradeConnect);
        }

        /// <summary>
        /// An order request as the screens build one: the class name gives the function id.
        /// </summary>
        private sealed class ReqFunctdsecuL_4_138DTO : ReqBaseDTO
        {
            public ReqFunctdsecuL_4_138DTO(CommonDTO commonDTO)
                : base(commonDTO)
            {
            }

            public string stock_code { get; set; }

            public double order_qty { get; set; }
        }
    }
}
