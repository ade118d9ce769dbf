/*
 * Checks three utilities: DeviceLibrarian's lending of one device at a time, enum display text
 * through EnumUtils and EnumDescriptionTypeConverter, and the tab-separated, time-stamped lines
 * that Logger writes to discoman_log.txt.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GalteNo.Models.General;
using GalteNo.Utils;
using Xunit;
using static GalteNo.Models.HTTPModels.Types;

namespace GalteNo.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void DeviceIsLentToOneTakerAtATime()
        {
            SimpleDeviceRecord l_First = new SimpleDeviceRecord { Name = "first" };
            SimpleDeviceRecord l_Second = new SimpleDeviceRecord { Name = "second" };
            DeviceLibrarian<SimpleDeviceRecord> l_Librarian = new DeviceLibrarian<SimpleDeviceRecord>();
            l_Librarian.Devices.Add(l_First);
            l_Librarian.Devices.Add(l_Second);

            // A device can be taken once; a second take fails until it is returned, and taken
            // devices drop out of AvailableDevices.
            Assert.True(l_Librarian.TakeDevice(l_First));
            Assert.False(l_Librarian.TakeDevice(l_First));
            Assert.Equal(new[] { l_Second }, l_Librarian.AvailableDevices);
            // A new record with the same Name is refused, so the match is not made on the name
            // alone.
            Assert.False(l_Librarian.TakeDevice(new SimpleDeviceRecord { Name = "first" }));

            Assert.True(l_Librarian.ReturnDevice(l_First));
            Assert.Equal(2, l_Librarian.AvailableDevices.Count);
        }

        [Fact]
        public void DisplayTextIsTheDescriptionOrTheName()
        {
            // The display text comes from the value's description where one is shown, such as
            // "Timed Out", and an undefined value such as 99 gives an empty string.
            Assert.Equal("Timed Out", EnumUtils.GetEnumDescription(CmdSendStatus.TimedOut));
            Assert.Equal("Good", EnumUtils.GetEnumDescription(TelronexTypes.State.Good));
            Assert.Equal(string.Empty, EnumUtils.GetEnumDescription((TelronexTypes.State)99));

            EnumDescriptionTypeConverter l_Converter = new EnumDescriptionTypeConverter(typeof(TelronexTypes.LampType));
            Assert.Equal("Single wavelength", l_Converter.ConvertTo(null, CultureInfo.InvariantCulture, TelronexTypes.LampType.SingleWavelength, typeof(string)));
            // InProgress comes back as its own name, so the converter falls back to the name.
            Assert.Equal("InProgress", new EnumDescriptionTypeConverter(typeof(TelronexTypes.State)).ConvertTo(null, CultureInfo.InvariantCulture, TelronexTypes.State.InProgress, typeof(string)));
        }

        [Fact]
        public void LogLinesCarryA24HourTime()
        {
            // A fresh GUID makes this test's line the only one that ends with the marker, which
            // Single below requires.
            string l_Marker = Guid.NewGuid().ToString();
            Logger.Instance().LogInfo(l_Marker);

            string l_Log;
            // Other tests may be appending to the log at the same time.
            using (StreamReader l_Reader = new StreamReader(new FileStream(Path.Combine(Environment.CurrentDirectory, "discoman_log.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                l_Log = l_Reader.ReadToEnd();
            }
            string l_Line = l_Log.Split('\r', '\n').Single(x => x.EndsWith(l_Marker));
            Assert.Equal(l_Marker, l_Line.Split('\t')[1]);
            // The line is the time stamp, a tab and then the message; the stamp parses as
            // day/month/year with a 24-hour clock.
            DateTime l_Stamp = DateTime.ParseExact(l_Line.Split('\t')[0], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            // The stamp is compared with UtcNow and must be within 5 minutes of it.
            Assert.True(Math.Abs((DateTime.UtcNow - l_Stamp).TotalMinutes) < 5);
        }
    }
}
