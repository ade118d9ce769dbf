/*
 * Bundles the outcome of one device request: send status, device address, response text and
 * connection time in milliseconds.
 */
using GalteNo.Models.HTTPModels;
using System;
using System.Net;

namespace GalteNo.Models.General
{
    public class CertificateExpiryRequestResponse
    {
        public Types.CmdSendStatus SendStatus { get; set; }

        public IPAddress Device { get; set; }

        public string Response { get; set; }

        public Int32 ConnectionTimeMS { get; set; }
    }
}
