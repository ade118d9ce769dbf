namespace GalteNo.Utils
{
    using GalteNo.Models.General;
    using static GalteNo.Models.HTTPModels.Types;
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// Static helpers for lamp HTTP traffic. Lamps with the secure web login use an authtoken
    /// cookie cached on the Lamp; older firmware gets a blocking credential check through
    /// CommandExecutor before each request.
    /// </summary>
    public class VarioIPPostHelper
    {
        private const int RESTART_TIMEOUT_MS = 1000;
        private const string RESTRICTED_URI = "/restricted.htm";

        /// <summary>
        /// Post a file to the lamp asynchronously 
        /// </summary>
        /// <param name="a_Info"></param>
        /// <returns></returns>
        public static async Task<CmdSendStatus> HttpPost(VarioIPHttpInfo a_Info)
        {
            CmdSendStatus l_Return = CmdSendStatus.OK;

            // A restart is only attempted when the post returned OK and RestartAfterPost is set,
            // and its status then replaces the post status.
            l_Return = await DoHttpPost(a_Info);

            if (CmdSendStatus.OK == l_Return && a_Info.RestartAfterPost)
            {
                // This should always be success but should it be otherwise, it has no impact on what the user has done to the
                // lamp.  Therefore this status is meaningless.
                l_Return = await DoLampRestart(a_Info.SelectedLamp);
            }


            return l_Return;
        }

        /// <summary>
        /// Asynchronously restart the lamp
        /// There is no validation on this. It either works or it doesn't.
        /// </summary>
        /// <param name="a_Lamp"></param>
        /// <returns></returns>
        public static async Task<CmdSendStatus> DoLampRestart(Lamp a_Lamp)
        {
            VarioIPHttpInfo l_Info = new VarioIPHttpInfo
            {
                SelectedLamp = a_Lamp,
                RelativeURL = "/protect/reboot.cgi",
                Content = null,
                TimeoutMS = RESTART_TIMEOUT_MS,
                RestartAfterPost = false // prevent infinite recursion :-)
            };

            CmdSendStatus result = await DoHttpPost(l_Info);
            // Anything but BadCredentials counts as OK, so a timeout or dropped connection while
            // the lamp reboots is still reported as success.
            return CmdSendStatus.BadCredentials != result ? CmdSendStatus.OK : CmdSendStatus.BadCredentials;
        }

        public static async Task<CodeMessageCombo<CmdSendStatus>> DoHttpGet(VarioIPHttpInfo a_Info)
        {
            CodeMessageCombo<CmdSendStatus> l_Return = new CodeMessageCombo<CmdSendStatus>
            {
                Code = CmdSendStatus.OK
            };

            try
            {
                // Budget is the request's own timeout plus the lamp's measured connection time,
                // e.g. TimeoutMS 1000 and ConnectionTime 250 gives 1.25 s. The same budget covers
                // the logon request.
                TimeSpan l_ConnectTimeout = new TimeSpan(0, 0, 0, 0, a_Info.TimeoutMS + a_Info.SelectedLamp.ConnectionTime);

                // Figure out if we have higher security 3.6.7+ and therefore need to get the auth token first
                if (VarioIPSecureWebCheck.HasSecureWebInterface(a_Info.SelectedLamp.ModelName, a_Info.SelectedLamp.FirmwareVersion))
                {
                    // A logon happens only when no token is cached on the lamp. Otherwise the
                    // cached token is sent.
                    if (string.IsNullOrEmpty(a_Info.SelectedLamp.AuthToken))
                    {
                        l_Return = await GetAuthCookie(a_Info.SelectedLamp.WebAddressString + "/logon.htm", a_Info.SelectedLamp, l_ConnectTimeout);
                        if (!string.IsNullOrEmpty(l_Return.Message) && l_Return.Message != "invalid")
                        {
                            a_Info.SelectedLamp.AuthToken = l_Return.Message;
                        }
                    }
                    else
                    {
                        l_Return.Message = a_Info.SelectedLamp.AuthToken;
                    }
                }
                else
                {
                    // Check the credentials - doing it as we do it for Post is a lot slower, so as we're already getting
                    // a redirect with an access code error when we're sending to a resticted path, we don't let the user
                    // get away with it here either - we rely on this to check that the credential are OK.
                    // This is a 4.1 hit originally because if a lamp is updated to the Vario-IP wordset lamps will still
                    // have no credentials until they're downloaded or the user has set them up beforehand.
                    l_Return.Code = CheckCredentials(a_Info.SelectedLamp);
                }

                // A BadCredentials or ConnectFailed from the token or credential step is returned
                // without sending the request.
                if (CmdSendStatus.OK == l_Return.Code)
                {
                    Uri target = new Uri(a_Info.SelectedLamp.WebAddressString + a_Info.RelativeURL);

                    // UseCookies is off so the manually added Cookie header is the one sent.
                    // Redirects are followed so a bounce to restricted.htm shows in the final
                    // RequestUri.
                    using (var handler = new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true })
                    using (var client = new HttpClient(handler) { BaseAddress = target })
                    {
                        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, a_Info.RelativeURL);

                        if (null != l_Return.Message)
                        {
                            request.Headers.Add("Cookie", "authtoken=" + l_Return.Message);
                        }

                        client.Timeout = l_ConnectTimeout;

                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);

                        // Throws HttpRequestException for any non-2xx status, which the catch
                        // below turns into UnknownError.
                        response.EnsureSuccessStatusCode(); // Secondary check for status success - not sure which has priority

                        // The message can also be redirected to the restricted.htm page, in which case the command has failed.
                        // And the lamp is running a bit slow we think.
                        if (response.RequestMessage.RequestUri.LocalPath.Contains(RESTRICTED_URI))
                        {
                            l_Return.Code = CmdSendStatus.InsufficientAccountPrivileges;
                        }
                        else if (response.StatusCode == HttpStatusCode.OK)
                        {
                            l_Return.Code = CmdSendStatus.OK;
                            // The page body goes back in Message for callers to parse.
                            l_Return.Message = await response.Content.ReadAsStringAsync();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Timeouts, error statuses and malformed addresses all end up as UnknownError.
                l_Return.Code = CmdSendStatus.UnknownError;
            }

            return l_Return;
        }

        /// <summary>
        /// Queries status.cgi with the lamp's credentials and blocks for up to CommandExecutor's
        /// 5000 ms default. Any HTTP error status comes back as BadCredentials.
        /// </summary>
        private static CmdSendStatus CheckCredentials(Lamp a_Lamp)
        {
            Controls.CommandExecutor l_Executor = new Controls.CommandExecutor();
            string l_FakeSecurePW = PasswordUtils.GetSecureStringVal(a_Lamp.Password);
            l_Executor.Init(a_Lamp.Username, l_FakeSecurePW);
            CodeMessageCombo<CmdSendStatus> l_StatusResult = l_Executor.SendReceiveData(a_Lamp.WebAddressString + "/status.cgi?Parameter=all");

            return l_StatusResult.Code;
        }
        /// <summary>
        /// Generic HTTP command with authentication.
        /// </summary>
        /// <param name="a_Info"></param>
        /// <returns></returns>
        private static async Task<CmdSendStatus> DoHttpPost(VarioIPHttpInfo a_Info)
        {
            CodeMessageCombo<CmdSendStatus> l_Return = new CodeMessageCombo<CmdSendStatus>
            {
                Code = CmdSendStatus.OK
            };

            try
            {
                TimeSpan l_ConnectTimeout = new TimeSpan(0, 0, 0, 0, a_Info.TimeoutMS + a_Info.SelectedLamp.ConnectionTime);

                // Figure out if we have higher security 3.6.7+ and therefore need to get the auth token first
                if (VarioIPSecureWebCheck.HasSecureWebInterface(a_Info.SelectedLamp.ModelName, a_Info.SelectedLamp.FirmwareVersion))
                {
                    if (string.IsNullOrEmpty(a_Info.SelectedLamp.AuthToken))
                    {
                        // This branch only runs with an empty token.
                        Logger.Instance().LogInfo(a_Info.SelectedLamp.AddressString + " auth token\t" + a_Info.SelectedLamp.AuthToken);
                        l_Return = await GetAuthCookie(a_Info.SelectedLamp.WebAddressString + "/logon.htm", a_Info.SelectedLamp, l_ConnectTimeout);
                        // Unlike DoHttpGet, the token is only stored when the logon returned OK.
                        if (CmdSendStatus.OK == l_Return.Code && l_Return.Message != "invalid")
                        {
                            a_Info.SelectedLamp.AuthToken = l_Return.Message;
                        }
                    }
                    else
                    {
                        l_Return.Message = a_Info.SelectedLamp.AuthToken;
                    }
                }
                else
                {
                    // We're going to have credentials already because we've ask the user for them.
                    l_Return.Code = CheckCredentials(a_Info.SelectedLamp);
                }

                if (CmdSendStatus.OK == l_Return.Code)
                {  // we didn't bail out early because of a credential issue
                    Uri target = new Uri(a_Info.SelectedLamp.WebAddressString + a_Info.RelativeURL);

                    using (var handler = new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true })
                    using (var client = new HttpClient(handler) { BaseAddress = target })
                    {
                        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, a_Info.RelativeURL);

                        if (null != l_Return.Message)
                        {
                            request.Headers.Add("Cookie", "authtoken=" + l_Return.Message);
                        }

                        if (null != a_Info.Content)
                        {
                            request.Content = a_Info.Content;
                        }

                        client.Timeout = l_ConnectTimeout;

                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);

                        // Throws HttpRequestException on non-2xx other than 404, which is reported
                        // as FileNotFound below. The catch below turns it into UnknownError.
                        if (HttpStatusCode.NotFound != response.StatusCode)
                        {
                            response.EnsureSuccessStatusCode(); // Secondary check for status success - not sure which has priority
                        }

                        // The message can also be redirected to the restricted.htm page, in which case the command has failed.
                        // And the lamp is running a bit slow we think.
                        if (response.RequestMessage.RequestUri.LocalPath.Contains(RESTRICTED_URI))
                        {
                            l_Return.Code = CmdSendStatus.InsufficientAccountPrivileges;
                        }
                        else if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            l_Return.Code = CmdSendStatus.FileNotFound;
                        }
                        else if (response.StatusCode == HttpStatusCode.OK)
                        {
                            l_Return.Code = CmdSendStatus.OK;
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is HttpRequestException)
            {
                // HttpClient reports its timeout as a TaskCanceledException, and an error status
                // or a dropped connection as an HttpRequestException.
                System.Console.WriteLine(ex.ToString());
                l_Return.Code = CmdSendStatus.UnknownError;
            }

            return l_Return.Code;
        }

        /// <summary>
        /// Get an authentication token for accessing the lamp in the latest security configuration
        /// </summary>
        /// <param name="url"></param>
        /// <param name="lamp"></param>
        /// <param name="a_Timeout"></param>
        /// <returns></returns>
        public static async Task<CodeMessageCombo<CmdSendStatus>> GetAuthCookie(string url, Lamp lamp, TimeSpan a_Timeout)
        {
            // Posts user and pass as a form and as a Basic header. The lamp answers with a cookie
            // holding either the token or "invalid". If no cookie comes back, Code stays OK and
            // Message stays null.
            CodeMessageCombo<CmdSendStatus> l_Return = new CodeMessageCombo<CmdSendStatus>
            {
                Code = CmdSendStatus.OK
            };

            // A dedicated CookieContainer captures the Set-Cookie from the logon response.
            var handler = new HttpClientHandler();
            handler.CookieContainer = new CookieContainer();
            var client = new HttpClient(handler);
            client.Timeout = a_Timeout;
            // PostAsync uses the absolute path "/logon.htm", so only the scheme and host of url
            // matter.
            client.BaseAddress = new Uri(url);
            string pw = PasswordUtils.GetSecureStringVal(lamp.Password);
            // Basic value is Base64 of UTF-8 "user:password", e.g. "u:p" gives "dTpw".
            var byteArray = new System.Text.UTF8Encoding().GetBytes(lamp.Username + ":" + pw);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

            var values = new System.Collections.Generic.Dictionary<string, string>
            {
                {"user", lamp.Username},
                {"pass", pw}
            };
            // Only clears this local. The dictionary and the form content still hold the password.
            pw = string.Empty;
            var contentLogin = new FormUrlEncodedContent(values);

            try
            {
                HttpResponseMessage response = await client.PostAsync("/logon.htm", contentLogin).ConfigureAwait(false);
                Cookie tokenCookie = null;
                if (response.IsSuccessStatusCode)
                {
                    // The first cookie for the url's host is taken as the token, whatever its
                    // name.
                    var cookieCollection = handler.CookieContainer.GetCookies(new Uri(url)).Cast<Cookie>();
                    if (cookieCollection.Any())
                    {
                        tokenCookie = cookieCollection.FirstOrDefault();
                        if (tokenCookie.Value != "invalid")
                        {
                            l_Return.Message = tokenCookie.Value;
                        }
                        else
                        {
                            l_Return.Code = CmdSendStatus.BadCredentials;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including a timeout, is reported as ConnectFailed.
                l_Return.Code = CmdSendStatus.ConnectFailed;
            }

            return l_Return;
        }
    }
}
