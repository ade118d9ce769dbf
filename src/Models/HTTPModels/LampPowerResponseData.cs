/*
 * Holds the fields of a lamp power response, each kept as raw text with no parsing or checking.
 */
namespace GalteNo.Models.HTTPModels
{
    public class LampPowerResponseData
    {
        public string Status { get; set; }

        public string Power { get; set; }

        public string Level { get; set; }

        public string Timer { get; set; }

        public string Revert { get; set; }

        public string Photocell { get; set; }

        public string Telemetry { get; set; }
    }
}
