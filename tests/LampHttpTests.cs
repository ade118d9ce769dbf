/*
 * Runs the library's HTTP jobs against the two lamp processes that LampStandIn starts, one with
 * secure-login firmware and one with older firmware. Each test builds a Lamp through MakeLamp,
 * choosing the firmware and the account, and checks the CmdSendStatus or data that comes back.
 * Jobs that report through static events run through WaitFor, which subscribes a handler, starts
 * the job, blocks until the first answer and then unsubscribes. The fixture is shared by every
 * test in the collection, so a test that counts a server's output lines first takes a count and
 * then compares against it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using GalteNo.Controls;
using GalteNo.Models.General;
using GalteNo.Utils;
using Xunit;
using static GalteNo.Models.HTTPModels.Types;

namespace GalteNo.Tests
{
    /// <summary>
    /// The lamp's HTTP jobs against stubs/lamp.py. One collection, so the process-wide certificate
    /// callback and the static result events are never shared between two tests at once.
    /// </summary>
    [Collection("Lamp")]
    public class LampHttpTests
    {
        /// <summary>
        /// Created once by xUnit for the whole "Lamp" collection and injected here, so both lamp
        /// processes outlive any single test.
        /// </summary>
        private readonly LampStandIn m_Lamps;

        public LampHttpTests(LampStandIn a_Lamps)
        {
            m_Lamps = a_Lamps;
        }

        #region Helpers

        /// <summary>
        /// Runs a_Start and waits for the one answer that the static event brings back.
        /// </summary>
        private static T WaitFor<T>(Action<EventHandler<T>> a_Add, Action<EventHandler<T>> a_Remove, Action a_Start)
        {
            // Stays default(T) only if no answer arrives, and in that case the Assert below fails
            // first.
            T l_Result = default(T);
            ManualResetEventSlim l_Done = new ManualResetEventSlim(false);
            // The handler runs on whatever thread raises the event, so the result is written
            // before Set and read only after Wait returns.
            EventHandler<T> l_Handler = (s, e) => { l_Result = e; l_Done.Set(); };
            a_Add(l_Handler);
            try
            {
                // The handler is added before the job starts, so an answer that comes back at once
                // is still caught.
                a_Start();
                // Waits at most 20 seconds; a job that never raises its event fails the test
                // instead of hanging it.
                Assert.True(l_Done.Wait(20000), "no answer came back");
            }
            finally
            {
                // Removing the handler in finally keeps a failed test from leaving a handler on
                // the static event that would catch a later test's answer.
                a_Remove(l_Handler);
            }
            return l_Result;
        }

        /// <summary>
        /// Every request made through this helper uses a 5000 ms timeout.
        /// </summary>
        private static VarioIPHttpInfo Info(Lamp a_Lamp, string a_RelativeURL)
        {
            return new VarioIPHttpInfo { SelectedLamp = a_Lamp, RelativeURL = a_RelativeURL, TimeoutMS = 5000 };
        }

        #endregion //Helpers

        #region CommandExecutor

        [Fact]
        public void StatusCommandReturnsTheLampsAnswer()
        {
            URLNameValueCollection l_Query = new URLNameValueCollection { { "Parameter", "all" } };
            CommandExecutor l_Executor = new CommandExecutor();
            l_Executor.Init(LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD);
            // Uses the older-firmware server, with the query "Parameter=all" appended after
            // status.cgi.
            string l_Url = string.Format("http://127.0.0.1:{0}/status.cgi?{1}", m_Lamps.Older.HTTPPort, l_Query.ToURLString());

            var l_Result = l_Executor.SendReceiveData(l_Url);
            Assert.Equal(CmdSendStatus.OK, l_Result.Code);
            // The answer is the lamp's raw reply text, which holds lines such as "Status=OK"
            // followed by newlines.
            Assert.Contains("Status=OK\n", l_Result.Message);
            Assert.Contains("LEDStrV8=", l_Result.Message);

            // Calling Init again on the same executor replaces its credentials, and a wrong
            // password gives BadCredentials rather than an error text.
            l_Executor.Init(LampStandIn.MASTER, "wrong");
            Assert.Equal(CmdSendStatus.BadCredentials, l_Executor.SendReceiveData(l_Url).Code);
        }

        [Fact]
        public void CommandToASilentListenerTimesOut()
        {
            // Port 0 lets the system choose a free port; a started listener accepts the connection
            // but never sends a reply, so the request has to time out.
            TcpListener l_Listener = new TcpListener(IPAddress.Loopback, 0);
            l_Listener.Start();
            try
            {
                // With CommandTimeoutMS at 500 the test ends quickly, and the result is TimedOut
                // rather than ConnectFailed because the connection itself succeeds.
                CommandExecutor l_Executor = new CommandExecutor { CommandTimeoutMS = 500 };
                l_Executor.Init(LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD);
                var l_Result = l_Executor.SendReceiveData(string.Format("http://127.0.0.1:{0}/status.cgi", ((IPEndPoint)l_Listener.LocalEndpoint).Port));
                Assert.Equal(CmdSendStatus.TimedOut, l_Result.Code);
            }
            finally
            {
                l_Listener.Stop();
            }
        }

        #endregion //CommandExecutor

        #region VarioIPPostHelper

        [Fact]
        public async Task HttpGetLogsOnOnceAndSendsTheCachedToken()
        {
            // Secure firmware, so the GET has to log on before it can read a page under /protect.
            Lamp l_Lamp = m_Lamps.MakeLamp(true, LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD);

            var l_First = await VarioIPPostHelper.DoHttpGet(Info(l_Lamp, "/protect/access.htm"));
            Assert.Equal(CmdSendStatus.OK, l_First.Code);
            // The access page lists the master account, whose name is "admin".
            Assert.Contains("value=\"admin\"", l_First.Message);
            // A successful logon leaves its token on the lamp, and the second call runs on the
            // same lamp with that token still set.
            Assert.False(string.IsNullOrEmpty(l_Lamp.AuthToken));

            var l_Second = await VarioIPPostHelper.DoHttpGet(Info(l_Lamp, "/protect/access.htm"));
            Assert.Equal(CmdSendStatus.OK, l_Second.Code);
            Assert.Contains("masterusername", l_Second.Message);
        }

        [Fact]
        public async Task HttpGetOnOlderFirmwareChecksCredentialsFirst()
        {
            // On older firmware even the guest account can read /protect/access.htm, unlike on
            // secure firmware.
            Lamp l_Lamp = m_Lamps.MakeLamp(false, LampStandIn.GUEST, LampStandIn.GUEST);
            var l_Result = await VarioIPPostHelper.DoHttpGet(Info(l_Lamp, "/protect/access.htm"));
            Assert.Equal(CmdSendStatus.OK, l_Result.Code);
            Assert.Contains("masterusername", l_Result.Message);

            // A wrong password gives BadCredentials even for the root page.
            l_Lamp = m_Lamps.MakeLamp(false, LampStandIn.GUEST, "wrong");
            Assert.Equal(CmdSendStatus.BadCredentials, (await VarioIPPostHelper.DoHttpGet(Info(l_Lamp, "/"))).Code);
        }

        [Fact]
        public async Task HttpGetRefusesAccountsWithoutRightsAndWrongPasswords()
        {
            Lamp l_Guest = m_Lamps.MakeLamp(true, LampStandIn.GUEST, LampStandIn.GUEST);
            // Secure firmware refuses the guest account with its own status, separate from a wrong
            // password.
            Assert.Equal(CmdSendStatus.InsufficientAccountPrivileges, (await VarioIPPostHelper.DoHttpGet(Info(l_Guest, "/protect/access.htm"))).Code);

            Lamp l_Wrong = m_Lamps.MakeLamp(true, LampStandIn.MASTER, "wrong");
            Assert.Equal(CmdSendStatus.BadCredentials, (await VarioIPPostHelper.DoHttpGet(Info(l_Wrong, "/protect/access.htm"))).Code);
            // A failed logon leaves AuthToken as the empty string, not null.
            Assert.Equal(string.Empty, l_Wrong.AuthToken);
        }

        [Fact]
        public async Task HttpPostThenRestartReachesReboot()
        {
            Lamp l_Lamp = m_Lamps.MakeLamp(true, LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD);
            VarioIPHttpInfo l_Info = Info(l_Lamp, "/protect/upload.cgi");
            l_Info.Content = new StringContent("settings");
            l_Info.RestartAfterPost = true;
            // The count is taken first because other tests in the collection may already have
            // restarted this server.
            int l_Restarts = m_Lamps.Secure.CountLines("lamp restarted");

            Assert.Equal(CmdSendStatus.OK, await VarioIPPostHelper.HttpPost(l_Info));

            // The restart line can appear after HttpPost returns, so the test polls for up to 5
            // seconds before checking the count.
            SpinWait.SpinUntil(() => m_Lamps.Secure.CountLines("lamp restarted") > l_Restarts, 5000);
            Assert.Equal(l_Restarts + 1, m_Lamps.Secure.CountLines("lamp restarted"));
            // "settings" is 8 ASCII characters, so the server records an upload of 8 bytes.
            Assert.Equal(1, m_Lamps.Secure.CountLines("upload received 8 bytes"));
        }

        [Fact]
        public async Task HttpPostToAMissingPathIsFileNotFound()
        {
            // Older firmware, so no logon step comes between the request and the missing path.
            Lamp l_Lamp = m_Lamps.MakeLamp(false, LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD);
            VarioIPHttpInfo l_Info = Info(l_Lamp, "/protect/missing.cgi");
            l_Info.Content = new StringContent("x");
            Assert.Equal(CmdSendStatus.FileNotFound, await VarioIPPostHelper.HttpPost(l_Info));
        }

        [Fact]
        public async Task HttpPostAndRestartToALampThatDropsTheConnectionGiveAStatus()
        {
            Lamp l_Lamp = m_Lamps.MakeLamp(true, LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD);
            // The token is set and the HTTP port is replaced with one where nothing listens, so
            // the post fails at the connection.
            l_Lamp.AuthToken = "cached";
            l_Lamp.HTTPPort = LampStandIn.ClosedPort();
            VarioIPHttpInfo l_Info = Info(l_Lamp, "/protect/upload.cgi");
            l_Info.Content = new StringContent("x");

            // A refused connection on the post gives UnknownError.
            Assert.Equal(CmdSendStatus.UnknownError, await VarioIPPostHelper.HttpPost(l_Info));
            // A lamp that drops the connection while it reboots counts as restarted.
            Assert.Equal(CmdSendStatus.OK, await VarioIPPostHelper.DoLampRestart(l_Lamp));
        }

        #endregion //VarioIPPostHelper

        #region WebUtils

        /// <summary>
        /// Only the master account with its right password gives Good, on both firmwares; the guest
        /// account and a wrong password both give Bad.
        /// </summary>
        [Theory]
        [InlineData(true, LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD, TelronexTypes.State.Good)]
        [InlineData(true, LampStandIn.GUEST, LampStandIn.GUEST, TelronexTypes.State.Bad)]
        [InlineData(true, LampStandIn.MASTER, "wrong", TelronexTypes.State.Bad)]
        [InlineData(false, LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD, TelronexTypes.State.Good)]
        [InlineData(false, LampStandIn.GUEST, LampStandIn.GUEST, TelronexTypes.State.Bad)]
        [InlineData(false, LampStandIn.MASTER, "wrong", TelronexTypes.State.Bad)]
        public void WebAccessTestGivesGoodForTheMasterAccountOnly(bool a_Secure, string a_Username, string a_Password, TelronexTypes.State a_Expected)
        {
            Lamp l_Lamp = m_Lamps.MakeLamp(a_Secure, a_Username, a_Password);
            LampWebAccessResponse l_Response = WaitFor<LampWebAccessResponse>(h => WebUtils.LampWebAccessComplete += h, h => WebUtils.LampWebAccessComplete -= h,
                () => WebUtils.RequestLampWebAccessTest(l_Lamp));
            Assert.Equal(a_Expected, l_Response.WebAccessible);
        }

        /// <summary>
        /// Older firmware answers its root page with an auth challenge, which still takes a time.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ConnectTimeIsMeasuredOnTheLampsHTTPPort(bool a_Secure)
        {
            // The answer also carries the lamp's address, so a listener can tell which lamp it
            // belongs to.
            Lamp l_Lamp = m_Lamps.MakeLamp(a_Secure, LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD);
            LampHTTPTimeResponse l_Response = WaitFor<LampHTTPTimeResponse>(h => WebUtils.LampHTTPConnectTimeComplete += h, h => WebUtils.LampHTTPConnectTimeComplete -= h,
                () => WebUtils.RequestLampHTTPConnectTime(l_Lamp));
            Assert.True(l_Response.ConnectionTimeMS > 0);
            Assert.Equal(IPAddress.Loopback, l_Response.LampIP);

            // The synchronous measurement gives 0 when nothing listens on the port.
            Assert.Equal(0, WebUtils.GetConnectionTimeMS("http://127.0.0.1:" + LampStandIn.ClosedPort()));
        }

        #endregion //WebUtils

        #region CertificateUtils

        /// <summary>
        /// Runs the expiry request through WaitFor and returns the event's answer.
        /// </summary>
        private CertificateExpiryRequestResponse CertExpiry(Lamp a_Lamp)
        {
            return WaitFor<CertificateExpiryRequestResponse>(h => CertificateUtils.CertExpiryComplete += h, h => CertificateUtils.CertExpiryComplete -= h,
                () => CertificateUtils.RequestCertExpiry(a_Lamp));
        }

        /// <summary>
        /// Older firmware answers its root page with an auth challenge, after the handshake.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CertExpiryOfATrustedLamp(bool a_Secure)
        {
            // Loads the same certificate file that the chosen server prints at startup.
            X509Certificate2 l_Known = new X509Certificate2((a_Secure ? m_Lamps.Secure : m_Lamps.Older).CertificatePath);
            // Trusts the stand-in's own certificate, as a program would for its lamps.
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => c.GetCertHashString() == l_Known.GetCertHashString();
            try
            {
                CertificateExpiryRequestResponse l_Response = CertExpiry(m_Lamps.MakeLamp(a_Secure, LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD));
                Assert.Equal(CmdSendStatus.OK, l_Response.SendStatus);
                // The expiry comes back as text in the format of GetExpirationDateString.
                Assert.Equal(l_Known.GetExpirationDateString(), l_Response.Response);
            }
            finally
            {
                // Clearing the callback in finally restores default validation for the tests that
                // follow.
                ServicePointManager.ServerCertificateValidationCallback = null;
            }
        }

        [Fact]
        public void CertExpiryReportsTrustAndConnectFailures()
        {
            // With no validation callback set, the server's certificate is not trusted, and the
            // request reports TrustFailed.
            CertificateExpiryRequestResponse l_Response = CertExpiry(m_Lamps.MakeLamp(false, LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD));
            Assert.Equal(CmdSendStatus.TrustFailed, l_Response.SendStatus);

            Lamp l_Lamp = m_Lamps.MakeLamp(false, LampStandIn.MASTER, LampStandIn.MASTER_PASSWORD);
            // Only the HTTPS port is closed here, which turns the result into ConnectFailed.
            l_Lamp.HTTPSPort = LampStandIn.ClosedPort();
            Assert.Equal(CmdSendStatus.ConnectFailed, CertExpiry(l_Lamp).SendStatus);
        }

        #endregion //CertificateUtils
    }
}
