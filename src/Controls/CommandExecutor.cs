/*
 * Sends one request to a full URL with stored network credentials and returns the whole response
 * body as text, or a status code for web failures. Init must come first: until it runs,
 * SendReceiveData sends nothing and returns OK with an empty message. The timeout starts at 5000
 * ms and may be changed before any call.
 */
using System.Net;
using System.IO;
using System.Text;
using GalteNo.Models.General;
using static GalteNo.Models.HTTPModels.Types;

namespace GalteNo.Controls
{
    public class CommandExecutor
    {
        private bool m_Initialised;
        public int CommandTimeoutMS { get; set; }
        private int DEFAULT_TIMEOUT_MS = 5000;

        private NetworkCredential m_NetCred = new NetworkCredential();

        public CommandExecutor() { CommandTimeoutMS = DEFAULT_TIMEOUT_MS; }

        public void Init(string a_Username, string a_Password)
        {
            m_NetCred.UserName = a_Username;
            m_NetCred.Password = a_Password;

            m_Initialised = true;
        }

        public CodeMessageCombo<CmdSendStatus> SendReceiveData(string a_Command)
        {
            CodeMessageCombo<CmdSendStatus> l_Return = new CodeMessageCombo<CmdSendStatus>() { Code = CmdSendStatus.OK, Message = string.Empty };
            if (m_Initialised)
            {
                // WebRequest.Create sits outside the try, so a malformed or unsupported URL throws
                // to the caller instead of becoming a status code.
                WebRequest l_WebRequest = WebRequest.Create(a_Command);

                l_WebRequest.Timeout = CommandTimeoutMS;
                l_WebRequest.Credentials = m_NetCred;

                try
                {
                    WebResponse l_Result = l_WebRequest.GetResponse();
                    Stream stream = l_Result.GetResponseStream();
                    Encoding encoding = Encoding.GetEncoding("utf-8");
                    StreamReader l_StreamReader = new StreamReader(stream, encoding);

                    // The body is read 256 characters at a time and appended until Read returns 0;
                    // a 600-character reply takes three reads of 256, 256 and 88.
                    char[] buffer = new char[256];
                    int l_ReadCount = l_StreamReader.Read(buffer, 0, 256);
                    while (l_ReadCount > 0)
                    {
                        l_Return.Message += new string(buffer, 0, l_ReadCount);
                        l_ReadCount = l_StreamReader.Read(buffer, 0, 256);
                    }

                    l_Result.Close();
                }
                catch (WebException ex) // just to help the User Validation
                {
                    // ProtocolError is raised for any HTTP error status the server returns, so
                    // every such reply is reported as BadCredentials with the exception text; any
                    // other failure status falls to UnknownError.
                    switch(ex.Status)
                    {
                        case WebExceptionStatus.ProtocolError:
                            l_Return.Code = CmdSendStatus.BadCredentials;
                            l_Return.Message = ex.Message;
                            break;
                        case WebExceptionStatus.Timeout:
                            l_Return.Code = CmdSendStatus.TimedOut;
                            l_Return.Message = "Command Timed Out";
                            break;
                        case WebExceptionStatus.TrustFailure:
                            l_Return.Code = CmdSendStatus.TrustFailed;
                            l_Return.Message = "The TLS certificate of the lamp is not trusted";
                            break;
                        default:
                            l_Return.Code = CmdSendStatus.UnknownError;
                            l_Return.Message = "Something went wrong";
                            break;
                    }
                }
            }
            return l_Return;
        }
    }
}
