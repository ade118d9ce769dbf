/*
 * Tracks a list of device records and hands them out and back by setting each record's Available
 * flag. TakeDevice succeeds only for a listed record that is free, while ReturnDevice frees any
 * listed record, even one already free.
 */
using GalteNo.Models.General;
using System.Collections.Generic;
using System.Linq;

namespace GalteNo.Utils
{
    public class DeviceLibrarian<T> where T : DeviceRecord
    {
        private List<T> m_DeviceRecords;
        public DeviceLibrarian()
        {
            m_DeviceRecords = new List<T>();
        }

        public List<T> Devices { get { return m_DeviceRecords; } set { m_DeviceRecords = value; } }

        /// <summary>
        /// Builds a new list on each read; it holds the same record objects, not copies.
        /// </summary>
        public List<T> AvailableDevices { get { return m_DeviceRecords.Where(x => x.Available).ToList(); } }

        public bool TakeDevice(T a_Device)
        {
            bool l_Result = false;

            // Casting both sides to object forces a reference comparison, so only the very
            // instance in the list matches, not an equal copy.
            T l_Device = m_DeviceRecords.Find(x => (object)x == (object)a_Device);

            if (l_Device != null)
            {
                if (l_Device.Available)
                {
                    l_Result = true;
                    l_Device.Available = false;
                }
            }

            return l_Result;
        }

        public bool ReturnDevice(T a_Device)
        {
            bool l_Result = false;

            T l_Device = m_DeviceRecords.Find(x => (object)x == (object)a_Device);

            if (l_Device != null)
            {
                l_Result = true;
                l_Device.Available = true;
            }

            return l_Result;
        }
    }
}
