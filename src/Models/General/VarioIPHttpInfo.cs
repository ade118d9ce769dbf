/*
 * Bundles one request's lamp, relative URL, content, timeout and restart flag. As a struct it is
 * copied on assignment, but the copies share the same content object.
 */
using System.Net.Http;

namespace GalteNo.Models.General
{
    public struct VarioIPHttpInfo
    {
        public Lamp SelectedLamp { get; set; }
        public string RelativeURL { get; set; }
        public HttpContent Content { get; set; }
        public int TimeoutMS { get; set; }
        public bool RestartAfterPost { get; set; }
    }
}
