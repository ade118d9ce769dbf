/*
 * Holds what is needed to reach a lamp over HTTP: credentials, two ports and a token. The
 * constructor sets ports 80 and 443, an empty token and new credentials.
 */
using GalteNo.Utils;
using System.Security;

namespace GalteNo.Models.General
{
    public class LampAccessInfo
    {
        public SecureCredentials LampCredentials { get; set; }
        public int HTTPPort { get; set; }
        public int HTTPSPort { get; set; }
        public string AuthToken { get; set; }

        public LampAccessInfo()
        {
            LampCredentials = new SecureCredentials();
            HTTPPort = TelronexTypes.DEFAULT_HTTP_PORT;
            HTTPSPort = TelronexTypes.DEFAULT_HTTPS_PORT;
            AuthToken = string.Empty;
        }
    }
}
