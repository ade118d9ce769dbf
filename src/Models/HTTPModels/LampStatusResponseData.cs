/*
 * Holds the fields of a lamp status response as raw strings, with no conversion or checking. Only
 * GetLEDStrs combines values: it joins the eight LED string readings into one line.
 */
namespace GalteNo.Models.HTTPModels
{
    public class LampStatusResponseData
    {
        public string Status { get; set; }

        public string Photocell { get; set; }

        public string PCAdjust { get; set; }

        public string Telemetry { get; set; }

        public string MACAddress { get; set; }

        public string Model { get; set; }

        public string Name { get; set; }

        public string InputVoltage { get; set; }

        public string LED { get; set; }

        public string AuxOutput { get; set; }

        public string DeterPat { get; set; }

        public string DeterFreq { get; set; }

        public string OnTime { get; set; }

        public string PowerTime { get; set; }

        public string Group { get; set; }

        public string Volts { get; set; }

        public string LEDRefV { get; set; }

        public string LEDStrV1 { get; set; }

        public string LEDStrV2 { get; set; }

        public string LEDStrV3 { get; set; }

        public string LEDStrV4 { get; set; }

        public string LEDStrV5 { get; set; }

        public string LEDStrV6 { get; set; }

        public string LEDStrV7 { get; set; }

        public string LEDStrV8 { get; set; }

        /// <summary>
        /// Joins LEDStrV1 to LEDStrV8 with a_Sep between neighbours and none at the end. For
        /// example, values "1" to "8" with ',' give "1,2,3,4,5,6,7,8". The first Format ends with a
        /// separator after V4, which joins the two halves. A null value formats as empty text, so
        /// its place shows as two adjacent separators.
        /// </summary>
        public string GetLEDStrs(char a_Sep)
        {
            return string.Format( "{0}{1}{2}{3}{4}{5}{6}{7}"
                , LEDStrV1, a_Sep
                , LEDStrV2, a_Sep
                , LEDStrV3, a_Sep
                , LEDStrV4, a_Sep)
                + string.Format("{0}{1}{2}{3}{4}{5}{6}"
                , LEDStrV5, a_Sep
                , LEDStrV6, a_Sep
                , LEDStrV7, a_Sep
                , LEDStrV8);
        }
    }
}
