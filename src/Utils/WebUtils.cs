using GalteNo.Models.General;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GalteNo.Utils
{
    /// <summary>
    /// Work runs on thread-pool threads. Results are raised through static events with a null
    /// sender on that thread, so handlers must marshal to the UI themselves.
    /// </summary>
    public class WebUtils
    {
        static EventHandler<LampWebAccessResponse> sm_lampWebAccessClients;
        public static event EventHandler<LampWebAccessResponse> LampWebAccessComplete
        {
            add { sm_lampWebAccessClients += value; }
            remove { sm_lampWebAccessClients -= value; }
        }

        static EventHandler<LampHTTPTimeResponse> sm_lampHTTPConnectTimeClients;
        public static event EventHandler<LampHTTPTimeResponse> LampHTTPConnectTimeComplete
        {
            add { sm_lampHTTPConnectTimeClients += value; }
            remove { sm_lampHTTPConnectTimeClients -= value; }
        }

        /// <summary>
        /// Check the speed to the web address 
        /// </summary>
        /// <param name="a_WebURL"></param>
        /// <returns></returns>
        public static int GetConnectionTimeMS(string a_WebURL)
        {
            // Returns 0 on any failure, including the 5 s timeout, and callers add this value to
            // their own timeouts.
            int l_Return = 0;
            try
            {
                Stopwatch l_Stopwatch;

                HttpWebRequest l_HttpRequest = (HttpWebRequest)WebRequest.Create(a_WebURL);
                l_HttpRequest.Timeout = 5000;

                l_Stopwatch = Stopwatch.StartNew();
                // GetResponse throws WebException on 4xx/5xx, yet a lamp answering 401 has still
                // answered, so that is timed too. The time covers the whole exchange up to the
                // response headers.
                try
                {
                    l_HttpRequest.GetResponse().Close();
                }
                catch (WebException l_StatusEx) when (WebExceptionStatus.ProtocolError == l_StatusEx.Status)
                {
                    l_StatusEx.Response.Close();
                }
                l_Stopwatch.Stop();

                l_Return = (int)l_Stopwatch.ElapsedMilliseconds;
            }
            catch (Exception)
            {
            }

            return l_Return;
        }

        public static void RequestLampWebAccessTest(Lamp a_Lamp)
        {
            // Returns at once. The result arrives through LampWebAccessComplete.
            ThreadPool.QueueUserWorkItem(DoLampWebAccessTest, a_Lamp);
        }

        public static void RequestLampHTTPConnectTime(Lamp a_Lamp)
        {
            ThreadPool.QueueUserWorkItem(DoLampHTTPConnectTime, a_Lamp);
        }

        #region Work Methods
        /// <summary>
        /// Older firmware gets a status.cgi credential check first, while secure firmware starts as
        /// Good. Both then fetch /protect/access.htm, and only older firmware has its
        /// masterusername compared with the stored username.
        /// </summary>
        private static void DoLampWebAccessTest(object a_Lamp)
        {
            Stopwatch l_Stopwatch = new Stopwatch();
            l_Stopwatch.Start();
            Lamp l_Lamp = a_Lamp as Lamp;
            LampWebAccessResponse l_Having = new LampWebAccessResponse
            {
                Lamp = l_Lamp.Address,
                WebAccessible = TelronexTypes.State.Good
            };

            try
            {
                if (!VarioIPSecureWebCheck.HasSecureWebInterface(l_Lamp.ModelName, l_Lamp.FirmwareVersion))
                {
                    string l_FakeSecurePW = PasswordUtils.GetSecureStringVal(l_Lamp.Password);
                    Controls.CommandExecutor l_Executor = new Controls.CommandExecutor();
                    l_Executor.Init(l_Lamp.Username, l_FakeSecurePW);
                    l_FakeSecurePW = string.Empty;
                    var l_Result = l_Executor.SendReceiveData(l_Lamp.WebAddressString + "/status.cgi?Parameter=all");
                    switch (l_Result.Code)
                    {
                        case Models.HTTPModels.Types.CmdSendStatus.OK:
                            l_Having.WebAccessible = TelronexTypes.State.Good;
                            break;
                        case Models.HTTPModels.Types.CmdSendStatus.BadCredentials:
                            l_Having.WebAccessible = TelronexTypes.State.Bad;
                            break;
                        default:
                            l_Having.WebAccessible = TelronexTypes.State.Unknown;
                            break;
                    }
                }

                if (TelronexTypes.State.Good == l_Having.WebAccessible)
                {
                    // Get the web / media sets to check the admin status - it's the only stuff that needs it on a 2.7.1 lamp
                    VarioIPHttpInfo l_Info = new VarioIPHttpInfo
                    {
                        SelectedLamp = l_Lamp,
                        RelativeURL = "/protect/access.htm",
                        TimeoutMS = 1000
                    };
                    // Blocks this pool thread on the async GET. Task.Run keeps it off any
                    // synchronisation context.
                    CodeMessageCombo<Models.HTTPModels.Types.CmdSendStatus> l_Result = Task.Run(() => VarioIPPostHelper.DoHttpGet(l_Info)).Result;
                    if (Models.HTTPModels.Types.CmdSendStatus.OK == l_Result.Code)
                    {
                        if (!VarioIPSecureWebCheck.HasSecureWebInterface(l_Lamp.ModelName, l_Lamp.FirmwareVersion))
                        {
                            // if we are page 3.6.7+, we've already check the user name as part of the credential check
                            Regex l_UserName = new Regex(@"name\=\""masterusername\"".*value\=\"".*\""");
                            MatchCollection l_matchResult = l_UserName.Matches(l_Result.Message);
                            // Zero or several matches leave the state as it is.
                            if (l_matchResult.Count == 1)
                            {
                                // E.g. name="masterusername" value="admin" is trimmed of its outer
                                // quotes and split on quotes, so the last piece is admin.
                                string[] l_Test = l_matchResult[0].Value.Trim(new[] { '"' }).Split(new[] { '"' });
                                if (l_Lamp.SecureCreds.Username != l_Test.Last())
                                {
                                    l_Having.WebAccessible = TelronexTypes.State.Bad;
                                }
                            }
                        }
                    }
                    else if (Models.HTTPModels.Types.CmdSendStatus.OK != l_Result.Code)
                    {
                        l_Having.WebAccessible = TelronexTypes.State.Bad;
                    }
                }
            }
            catch (Exception)
            {
                // Called similar - not all web access failures will be because of authentication issues, a direct test of a page where we know
                // it works might be better.  Oh well, we know we have issues after this point. 
                l_Having.WebAccessible = TelronexTypes.State.Unknown;
            }

            // Raised for every outcome, including Bad and Unknown. The local copy keeps a handler
            // removed on another thread from leaving a null between the check and the call.
            EventHandler<LampWebAccessResponse> l_Clients = sm_lampWebAccessClients;
            if (l_Clients != null)
            {
                l_Clients(null, l_Having);
            }

            l_Stopwatch.Stop();
            Logger.Instance().LogInfo(string.Format("{0} WebAccess\t {1}mS", l_Lamp.AddressString, l_Stopwatch.ElapsedMilliseconds));
        }

        private static void DoLampHTTPConnectTime(object a_Lamp)
        {
            Lamp l_Lamp = a_Lamp as Lamp;
            LampHTTPTimeResponse l_Response = new LampHTTPTimeResponse
            {
                LampIP = l_Lamp.Address,
                ConnectionTimeMS = 0
            };

            // A failed measurement gives 0 rather than an error.
            l_Response.ConnectionTimeMS = GetConnectionTimeMS("http://" + l_Lamp.AddressString + ":" + l_Lamp.HTTPPort);

            EventHandler<LampHTTPTimeResponse> l_Clients = sm_lampHTTPConnectTimeClients;
            if (l_Clients != null)
            {
                l_Clients(null, l_Response);
            }
        }
        #endregion
    }
}
