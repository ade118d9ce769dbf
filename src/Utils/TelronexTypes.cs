/*
 * Shared constants and enums: the default HTTP and HTTPS ports used by LampAccessInfo, a lamp type
 * whose Description texts EnumUtils.GetEnumDescription can show, and a four-way state.
 */
using System;
using System.ComponentModel;

namespace GalteNo.Utils
{
    [Serializable]
    public class TelronexTypes
    {
        public const int DEFAULT_HTTP_PORT = 80;
        public const int DEFAULT_HTTPS_PORT = 443;

        public enum LampType
        {
            [Description("Single wavelength")]
            SingleWavelength,

            [Description("Hybrid")]
            Hybrid,
        }

        public enum State 
        { 
            Good, 
            Bad, 
            Unknown,
            InProgress,
        };
    }
}
