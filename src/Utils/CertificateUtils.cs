/*
 * Fetches a lamp's HTTPS certificate expiry in the background and reports it through a static
 * event. A caller subscribes to CertExpiryComplete and then calls RequestCertExpiry, which queues
 * ReadCertificateExpiry on the thread pool. That worker connects to the lamp's HTTPS port, times
 * the exchange and reads the certificate held by the request's service point. It then raises the
 * event with a CertificateExpiryRequestResponse, so handlers run on a pool thread with a null
 * sender and must marshal to the UI themselves.
 */
using GalteNo.Models.General;
using static GalteNo.Models.HTTPModels.Types;
using System;
using System.Diagnostics;
using System.Net;
using System.Threading;

namespace GalteNo.Utils
{
    public class CertificateUtils
    {
        /// <summary>
        /// Backing delegate for the event; each added handler is combined into it, so every
        /// subscriber receives every response.
        /// </summary>
        private static EventHandler<CertificateExpiryRequestResponse> sm_certExpiryClients;
        public static event EventHandler<CertificateExpiryRequestResponse> CertExpiryComplete
        {
            add
            {
                sm_certExpiryClients += value;
            }
            remove
            {
                sm_certExpiryClients -= value;
            }
        }

        public static void RequestCertExpiry(Lamp a_Lamp)
        {
            // Returns at once; the result arrives only through CertExpiryComplete.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ReadCertificateExpiry), a_Lamp);
        }

        private static void ReadCertificateExpiry(object a_Lamp)
        {
            Lamp l_Lamp = a_Lamp as Lamp;

            // Defaults assume success. The catch below overwrites status and text, and
            // ConnectionTimeMS stays 0 when the request fails.
            CertificateExpiryRequestResponse l_Resp = new CertificateExpiryRequestResponse()
            {
                Device = l_Lamp.Address,
                SendStatus = CmdSendStatus.OK,
                ConnectionTimeMS = 0,
            };

            try
            {
                var l_HttpWebRequest = (HttpWebRequest)WebRequest.Create($"https://{l_Lamp.AddressString}:{l_Lamp.HTTPSPort}");
                // Five-second limit; when it runs out, the WebException status is Timeout and the
                // result becomes TimedOut.
                l_HttpWebRequest.Timeout = 5000;

                var l_Stopwatch = Stopwatch.StartNew();
                // The response is closed straight away; only the TLS handshake is needed to obtain
                // the server certificate, so an error status such as an auth challenge does too.
                try
                {
                    l_HttpWebRequest.GetResponse().Close();
                }
                catch (WebException l_StatusEx) when (WebExceptionStatus.ProtocolError == l_StatusEx.Status)
                {
                    l_StatusEx.Response.Close();
                }
                l_Stopwatch.Stop();

                l_Resp.ConnectionTimeMS = (int)l_Stopwatch.ElapsedMilliseconds;
                // The expiry comes from the certificate captured during the handshake, read as a
                // string, not from the response body.
                l_Resp.Response = l_HttpWebRequest.ServicePoint.Certificate.GetExpirationDateString();
            }
            catch (WebException l_Ex)
            {
                l_Resp.Response = "HTTPS Error: ";

                // Each status maps to a status code and a reason appended to the prefix. For
                // example, ConnectFailure gives ConnectFailed and "HTTPS Error: Failed to connect
                // to lamp".
                switch (l_Ex.Status)
                {
                    case WebExceptionStatus.TrustFailure:
                        l_Resp.SendStatus = CmdSendStatus.TrustFailed;
                        l_Resp.Response += "Certificate not trusted";
                        break;

                    case WebExceptionStatus.Timeout:
                        l_Resp.SendStatus = CmdSendStatus.TimedOut;
                        l_Resp.Response += "Request timed out";
                        break;

                    case WebExceptionStatus.ConnectFailure:
                        l_Resp.SendStatus = CmdSendStatus.ConnectFailed;
                        l_Resp.Response += "Failed to connect to lamp";
                        break;

                    default:
                        l_Resp.SendStatus = CmdSendStatus.UnknownError;
                        l_Resp.Response += "Unknown error";
                        break;
                }
            }

            // Invoke sub handler if required. The local copy keeps a handler removed on another
            // thread from leaving a null between the check and the call.
            EventHandler<CertificateExpiryRequestResponse> l_Clients = sm_certExpiryClients;
            if (l_Clients != null)
            {
                l_Clients.Invoke(null, l_Resp);
            }
        }
    }
}
