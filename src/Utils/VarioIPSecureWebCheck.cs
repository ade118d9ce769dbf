/*
 * Decides whether a lamp's firmware is new enough for the token-based web interface by picking a
 * minimum version from the model name and comparing.
 */
using System;

namespace GalteNo.Utils
{
    public class VarioIPSecureWebCheck
    {
        static private string MinSingleFW = "2.7.1";
        static private string MinSingle16FW = "6.2.0";

        static private string MinHybFW = "3.6.9";
        static private string MinHyb16FW = "7.2.0";


        public static bool HasSecureWebInterface(string a_Model, string a_FW)
        {
            string l_MinVersion = string.Empty;

            // Checks are case-sensitive and "16" is tested first: a model containing both "16" and
            // "hy" needs 7.2.0, one with neither needs 2.7.1.
            if (a_Model.Contains("16"))
            { // Hybrid / single 16 lamps
                if (a_Model.Contains("hy"))
                {
                    l_MinVersion = MinHyb16FW;
                }
                else
                {
                    l_MinVersion = MinSingle16FW;
                }
            }
            else
            {   // Hybrid / single 12 lamps
                if (a_Model.Contains("hy"))
                {
                    l_MinVersion = MinHybFW;
                }
                else
                {
                    l_MinVersion = MinSingleFW;
                }
            }

            // True when a_FW equals or exceeds the minimum; firmware not made of three
            // dot-separated numbers throws ArgumentException.
            return VersionUtils.VersionBMatchesAOrNewer(ref l_MinVersion, ref a_FW);
        }
    }
}
