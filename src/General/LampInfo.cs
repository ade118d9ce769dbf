/*
 * Holds the address and login credentials used to reach one lamp.
 */
namespace GalteNo.General
{
    public class LampInfo
    {
        public string IPAddress { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
