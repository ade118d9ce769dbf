/*
 * Checks the values that Lamp, the HTTP models, the command strings, StringParam and
 * SecureCredentials derive from what is set on them, without any network use.
 */
using System.ComponentModel;
using System.Net;
using GalteNo.Models.General;
using GalteNo.Models.HTTPModels;
using GalteNo.Utils;
using Xunit;

namespace GalteNo.Tests
{
    public class ModelTests
    {
        [Fact]
        public void WebAddressFollowsTheCertificate()
        {
            Lamp l_Lamp = new Lamp { Address = IPAddress.Loopback, HTTPPort = 8080, HTTPSPort = 8443 };
            Assert.Equal("http://127.0.0.1:8080", l_Lamp.WebAddressString);
            l_Lamp.HasValidHTTPSCert = true;
            Assert.Equal("https://127.0.0.1:8443", l_Lamp.WebAddressString);
            Assert.Equal("127001", l_Lamp.KeyedIP);
        }

        /// <summary>
        /// The lowercase "hy" model gives Hybrid while the uppercase one gives SingleWavelength, so
        /// the model match is case-sensitive.
        /// </summary>
        [Theory]
        [InlineData("vario-hy16", TelronexTypes.LampType.Hybrid)]
        [InlineData("vario-HY16", TelronexTypes.LampType.SingleWavelength)]
        public void LampTypeComesFromTheModelName(string a_Model, TelronexTypes.LampType a_Expected)
        {
            Assert.Equal(a_Expected, new Lamp { ModelName = a_Model }._LampType);
        }

        [Fact]
        public void FirmwareCountdownShowsInTheStatus()
        {
            // Setting IsUpdating starts the countdown at 60 seconds, but the status text stays
            // empty until the time is set.
            Lamp l_Lamp = new Lamp();
            l_Lamp.IsUpdating = true;
            Assert.Equal(60, l_Lamp.FWUploadTimeRemaining);
            Assert.Equal(string.Empty, l_Lamp.StatusMessage);

            l_Lamp.FWUploadTimeRemaining = 42;
            Assert.Equal("Firmware updating (42 seconds)", l_Lamp.StatusMessage);
            Assert.True(l_Lamp.IsUpdating);

            // Reaching 0 clears IsUpdating and switches the text to the completion message.
            l_Lamp.FWUploadTimeRemaining = 0;
            Assert.False(l_Lamp.IsUpdating);
            Assert.Equal("Firmware update complete", l_Lamp.StatusMessage);
        }

        [Fact]
        public void LEDStringsJoinWithTheSeparator()
        {
            LampStatusResponseData l_Data = new LampStatusResponseData
            {
                LEDStrV1 = "1", LEDStrV2 = "2", LEDStrV3 = "3", LEDStrV4 = "4",
                LEDStrV5 = "5", LEDStrV6 = "6", LEDStrV7 = "7", LEDStrV8 = "8",
            };
            // The eight strings are joined in order from V1 to V8 with the given separator.
            Assert.Equal("1,2,3,4,5,6,7,8", l_Data.GetLEDStrs(','));
        }

        [Fact]
        public void CommandStrings()
        {
            URLNameValueCollection l_Query = new URLNameValueCollection();
            // An empty collection gives an empty string, with no stray "&".
            Assert.Equal(string.Empty, l_Query.ToURLString());
            l_Query.Add("Power", "on");
            l_Query.Add("Level", 50);
            // Pairs are joined with "&" in the order they were added, and the integer 50 is
            // written as "50".
            Assert.Equal("Power=on&Level=50", l_Query.ToURLString());

            Assert.Equal("Level=50", new ParamValuePair("Level", "50").ToString());
        }

        [Fact]
        public void StringParamAcceptsOnlyAddedValues()
        {
            StringParam l_Param = new StringParam();
            l_Param.AddValue("on");
            l_Param.AddValue("off");
            // The first value added becomes the current value.
            Assert.Equal("on", l_Param.CurrentValue);

            l_Param.CurrentValue = "off";
            Assert.Equal("off", l_Param.CurrentValue);
            // Setting a value that was never added throws ArgumentOutOfRangeException and keeps
            // the previous value.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => l_Param.CurrentValue = "dim");
            Assert.Equal("off", l_Param.CurrentValue);
        }

        [Fact]
        public void CredentialsNeedBothFields()
        {
            SecureCredentials l_Creds = new SecureCredentials();
            // The IDataErrorInfo indexer gives a message for each empty field and an empty string
            // once that field is filled.
            IDataErrorInfo l_Errors = l_Creds;
            Assert.False(l_Creds.ValidCredentials());
            Assert.Equal("Username must not be empty", l_Errors["Username"]);
            Assert.Equal("Password must not be empty", l_Errors["Password"]);

            l_Creds.Username = "admin";
            Assert.False(l_Creds.ValidCredentials());
            Assert.Equal(string.Empty, l_Errors["Username"]);

            l_Creds.Password.AppendChar('x');
            // ValidCredentials is true only once both the username and the password are non-empty.
            Assert.True(l_Creds.ValidCredentials());
            Assert.Equal(string.Empty, l_Errors["Password"]);
        }
    }
}
