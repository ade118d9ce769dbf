/*
 * Pairs a lamp's IP address with a connection time in milliseconds.
 */
using System.Net;

namespace GalteNo.Models.General
{
    public class LampHTTPTimeResponse
    {
        public IPAddress LampIP { get; set; }
        public int ConnectionTimeMS { get; set; }
    }
}
