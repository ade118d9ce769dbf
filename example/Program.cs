/*
 * Builds one Lamp from seven command-line arguments, runs the library's lamp jobs on it one after
 * another, and prints each result. The first three jobs start through static request methods and
 * answer through static events. One ManualResetEvent is reset before each of these jobs and set by
 * its handler, so Main waits for each answer before it starts the next. Each handler stores its
 * result on the lamp, and the later status call builds its URL from the lamp's WebAddressString.
 * The page and post jobs return tasks, and Main blocks on their Result.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using GalteNo.Controls;
using GalteNo.Models.General;
using GalteNo.Utils;
using static GalteNo.Models.HTTPModels.Types;

namespace GalteNo.Example
{
    /// <summary>
    /// Runs the library's lamp jobs on one lamp, in the order a program would, and prints what
    /// each one gives.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Returns 1 when fewer than seven arguments are given and 0 once every job has run; a
        /// malformed address or port makes the Parse calls throw instead.
        /// </summary>
        public static int Main(string[] a_Args)
        {
            if (a_Args.Length < 7)
            {
                Console.WriteLine("usage: mono GalteNo.Example.exe ADDRESS HTTP_PORT HTTPS_PORT USER PASSWORD MODEL FIRMWARE");
                return 1;
            }

            // Arguments map by position: 0 is the address, 1 the HTTP port, 2 the HTTPS port, 5
            // the model and 6 the firmware; 3 and 4 go into the credentials below.
            Lamp l_Lamp = new Lamp
            {
                Address = IPAddress.Parse(a_Args[0]),
                HTTPPort = int.Parse(a_Args[1]),
                HTTPSPort = int.Parse(a_Args[2]),
                ModelName = a_Args[5],
                FirmwareVersion = a_Args[6],
            };
            l_Lamp.SecureCreds.Username = a_Args[3];
            // The password goes into the SecureString one character at a time, because AppendChar
            // is how that type is filled.
            foreach (char l_Char in a_Args[4])
            {
                l_Lamp.SecureCreds.Password.AppendChar(l_Char);
            }

            #region Connection time, certificate and web access

            ManualResetEvent l_Done = new ManualResetEvent(false);
            // The handler stores the time on the lamp before it signals, so the print below, which
            // runs after the wait, reads the measured value.
            WebUtils.LampHTTPConnectTimeComplete += (s, e) => { l_Lamp.ConnectionTime = e.ConnectionTimeMS; l_Done.Set(); };
            WebUtils.RequestLampHTTPConnectTime(l_Lamp);
            l_Done.WaitOne();
            Console.WriteLine("Connection time: {0} ms", l_Lamp.ConnectionTime);

            // The event is still set from the previous job, so without Reset the next WaitOne
            // would return at once, before the answer arrives.
            l_Done.Reset();
            CertificateUtils.CertExpiryComplete += (s, e) =>
            {
                // HasValidHTTPSCert is true only when the expiry request came back OK; the model
                // tests show that this flag switches WebAddressString, used by the status call
                // below, from http and HTTPPort to https and HTTPSPort.
                l_Lamp.HasValidHTTPSCert = CmdSendStatus.OK == e.SendStatus;
                Console.WriteLine("Certificate: {0}, {1}", EnumUtils.GetEnumDescription(e.SendStatus), e.Response);
                l_Done.Set();
            };
            CertificateUtils.RequestCertExpiry(l_Lamp);
            l_Done.WaitOne();

            l_Done.Reset();
            WebUtils.LampWebAccessComplete += (s, e) => { l_Lamp.WebAccessible = e.WebAccessible; l_Done.Set(); };
            WebUtils.RequestLampWebAccessTest(l_Lamp);
            l_Done.WaitOne();
            Console.WriteLine("Web access: {0}", EnumUtils.GetEnumDescription(l_Lamp.WebAccessible));

            #endregion

            #region Status, page and post

            // ToURLString turns this collection into "Parameter=all", which is appended after the
            // question mark.
            URLNameValueCollection l_Query = new URLNameValueCollection { { "Parameter", "all" } };
            CommandExecutor l_Executor = new CommandExecutor();
            // The executor gets the password as the plain argument string, not the SecureString
            // filled above.
            l_Executor.Init(l_Lamp.Username, a_Args[4]);
            CodeMessageCombo<CmdSendStatus> l_Status = l_Executor.SendReceiveData(l_Lamp.WebAddressString + "/status.cgi?" + l_Query.ToURLString());
            Console.WriteLine("Status: {0}{1}{2}", EnumUtils.GetEnumDescription(l_Status.Code), Environment.NewLine, l_Status.Message);

            VarioIPHttpInfo l_Info = new VarioIPHttpInfo { SelectedLamp = l_Lamp, RelativeURL = "/protect/access.htm", TimeoutMS = 5000 };
            CodeMessageCombo<CmdSendStatus> l_Page = VarioIPPostHelper.DoHttpGet(l_Info).Result;
            // Message holds the page only on success; otherwise it may hold the logon token.
            Console.WriteLine("Page: {0}{1}{2}", EnumUtils.GetEnumDescription(l_Page.Code), Environment.NewLine, CmdSendStatus.OK == l_Page.Code ? l_Page.Message : string.Empty);

            // The same info object is reused, so SelectedLamp and the 5000 ms timeout carry over;
            // with RestartAfterPost set, the tests show that the post is followed by a lamp
            // restart.
            l_Info.RelativeURL = "/protect/upload.cgi";
            l_Info.Content = new StringContent("example settings");
            l_Info.RestartAfterPost = true;
            Console.WriteLine("Post with restart: {0}", EnumUtils.GetEnumDescription(VarioIPPostHelper.HttpPost(l_Info).Result));

            #endregion

            return 0;
        }
    }
}
