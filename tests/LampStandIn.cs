/*
 * Starts stubs/lamp.py twice under python3, once with "secure" firmware and once with "older", and
 * keeps one Server record for each process. The first lines each process prints report its HTTP
 * and HTTPS ports and its certificate path. The output handler parses these into the record, and
 * "lamp ready" releases the constructor. Tests use MakeLamp to point a Lamp at either process and
 * CountLines to look for events in its output. LampCollection makes xUnit create one instance for
 * the "Lamp" collection and dispose of it at the end, and Dispose kills any process still running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using GalteNo.Models.General;
using Xunit;

namespace GalteNo.Tests
{
    /// <summary>
    /// Starts stubs/lamp.py twice, once with secure-login firmware and once with older firmware,
    /// on free ports, and ends both when the collection is done.
    /// </summary>
    public class LampStandIn : IDisposable
    {
        /// <summary>
        /// These accounts are passed to the script on its command line as user:password pairs; the
        /// guest account uses its own name as its password.
        /// </summary>
        public const string MASTER = "admin";
        public const string MASTER_PASSWORD = "secret";
        public const string GUEST = "guest";
        /// <summary>
        /// These versions are only written into the Lamp objects from MakeLamp; the script itself
        /// is told "secure" or "older".
        /// </summary>
        public const string SECURE_FW = "3.0.0";
        public const string OLDER_FW = "2.0.0";

        public class Server
        {
            public Process Process;
            /// <summary>
            /// Filled on the output-reading thread and read by tests, so every access locks the
            /// list.
            /// </summary>
            public List<string> Lines = new List<string>();
            public int HTTPPort;
            public int HTTPSPort;
            public string CertificatePath;

            /// <summary>
            /// Counts exact whole-line matches only, so a line with extra text around the phrase
            /// does not count.
            /// </summary>
            public int CountLines(string a_Text)
            {
                lock (Lines)
                {
                    return Lines.Count(x => x == a_Text);
                }
            }
        }

        public Server Secure { get; private set; }
        public Server Older { get; private set; }

        /// <summary>
        /// Each Start blocks until its process reports ready, so both ports are known once the
        /// constructor returns.
        /// </summary>
        public LampStandIn()
        {
            Secure = Start("secure");
            Older = Start("older");
        }

        #region Public Methods

        /// <summary>
        /// Every lamp made here has the model "vario12" and uses the loopback address with the
        /// chosen process's ports.
        /// </summary>
        public Lamp MakeLamp(bool a_Secure, string a_Username, string a_Password)
        {
            Server l_Server = a_Secure ? Secure : Older;
            Lamp l_Lamp = new Lamp
            {
                Address = IPAddress.Loopback,
                HTTPPort = l_Server.HTTPPort,
                HTTPSPort = l_Server.HTTPSPort,
                ModelName = "vario12",
                FirmwareVersion = a_Secure ? SECURE_FW : OLDER_FW,
            };
            l_Lamp.SecureCreds.Username = a_Username;
            foreach (char l_Char in a_Password)
            {
                l_Lamp.SecureCreds.Password.AppendChar(l_Char);
            }
            return l_Lamp;
        }

        /// <summary>
        /// A port on this machine where nothing listens.
        /// </summary>
        public static int ClosedPort()
        {
            var l_Listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l_Listener.Start();
            int l_Port = ((IPEndPoint)l_Listener.LocalEndpoint).Port;
            l_Listener.Stop();
            return l_Port;
        }

        /// <summary>
        /// Only processes that have not already exited are killed.
        /// </summary>
        public void Dispose()
        {
            foreach (Server l_Server in new[] { Secure, Older })
            {
                if (!l_Server.Process.HasExited)
                {
                    l_Server.Process.Kill();
                }
            }
        }

        #endregion //Public Methods

        #region Private Methods

        /// <summary>
        /// Both ports are given as 0, so the script picks free ports and prints them; the {4}:{4}
        /// pair passes the guest name as both user and password.
        /// </summary>
        private static Server Start(string a_Firmware)
        {
            Server l_Server = new Server();
            ManualResetEventSlim l_Ready = new ManualResetEventSlim(false);
            l_Server.Process = new Process
            {
                StartInfo = new ProcessStartInfo("python3", string.Format("\"{0}\" --http-port 0 --https-port 0 --firmware {1} {2}:{3} {4}:{4}",
                    FindStub(), a_Firmware, MASTER, MASTER_PASSWORD, GUEST))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                }
            };
            l_Server.Process.OutputDataReceived += (s, e) =>
            {
                // A null line marks the end of the output stream.
                if (e.Data == null)
                {
                    return;
                }
                lock (l_Server.Lines)
                {
                    l_Server.Lines.Add(e.Data);
                }
                // Substring(10) skips "http port ", which is 10 characters long; "https port "
                // does not start with that text, so the two branches never both match.
                if (e.Data.StartsWith("http port "))
                {
                    l_Server.HTTPPort = int.Parse(e.Data.Substring(10));
                }
                else if (e.Data.StartsWith("https port "))
                {
                    l_Server.HTTPSPort = int.Parse(e.Data.Substring(11));
                }
                else if (e.Data.StartsWith("certificate "))
                {
                    l_Server.CertificatePath = e.Data.Substring(12);
                }
                else if (e.Data.StartsWith("lamp ready"))
                {
                    l_Ready.Set();
                }
            };
            l_Server.Process.Start();
            l_Server.Process.BeginOutputReadLine();
            // Lines are handled in order on one reader, so the ports and the certificate path are
            // set when "lamp ready" arrives, as long as the script prints them first; after 30
            // seconds without it, startup fails.
            if (!l_Ready.Wait(30000))
            {
                throw new InvalidOperationException("stubs/lamp.py did not start");
            }
            return l_Server;
        }

        private static string FindStub()
        {
            // Walks up from the test binary's folder to the drive root and takes the first
            // stubs/lamp.py found.
            for (DirectoryInfo l_Dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); l_Dir != null; l_Dir = l_Dir.Parent)
            {
                string l_Path = Path.Combine(l_Dir.FullName, "stubs", "lamp.py");
                if (File.Exists(l_Path))
                {
                    return l_Path;
                }
            }
            throw new FileNotFoundException("stubs/lamp.py");
        }

        #endregion //Private Methods
    }

    /// <summary>
    /// Binds LampStandIn to the "Lamp" collection, so every test class in it shares one instance
    /// that xUnit disposes of at the end.
    /// </summary>
    [CollectionDefinition("Lamp")]
    public class LampCollection : ICollectionFixture<LampStandIn>
    {
    }
}
