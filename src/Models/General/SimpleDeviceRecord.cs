/*
 * A DeviceRecord with an added name.
 */
namespace GalteNo.Models.General
{
    public class SimpleDeviceRecord : DeviceRecord
    {
        public string Name { get; set; }
    }
}
