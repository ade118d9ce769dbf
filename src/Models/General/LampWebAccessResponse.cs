/*
 * Pairs a lamp's IP address with a State that tells whether its web interface can be reached.
 */
using System.Net;
using static GalteNo.Utils.TelronexTypes;

namespace GalteNo.Models.General
{
    public class LampWebAccessResponse
    {
        public IPAddress Lamp { get; set; }
        public State WebAccessible { get; set; } // Accessible, not accessible, in progress

        public LampWebAccessResponse()
        {
        }
    }
}
