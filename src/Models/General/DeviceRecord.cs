/*
 * Records whether a device is available. New records start out available because the constructor
 * sets the flag to true.
 */
namespace GalteNo.Models.General
{
    public class DeviceRecord
    {
        #region Public

        #region Constructor
        public DeviceRecord()
        {
            Available = true;
        }
        #endregion //Constructor

        #region Public Members
        public bool Available { get; set; }

        #endregion //Public Members

        #endregion //Public
    }
}
