using GalteNo.Utils;
using System;
using System.ComponentModel;
using System.Net;

namespace GalteNo.Models.General
{
    public class Lamp : INotifyPropertyChanged
    {
        /// <summary>
        /// Seconds the firmware countdown restarts from whenever IsUpdating is set to true.
        /// </summary>
        private int FIRMWARE_UPLOAD_TIME_SECS = 60;

        // member variables
        private IPAddress m_Address;
        private string m_Name;
        private string m_Group;
        private TelronexTypes.State m_State;
        private bool m_IsOn;
        private string m_StatusMessage;
        private TelronexTypes.State m_WebAccessible;
        private int m_FWUploadTimeRemaining;
        private bool m_IsUpdating;
        private bool m_HasValidHTTPSCert;

        private int m_ConnectionTime;

        private int m_HTTPPort;
        private int m_HTTPSPort;
        private string m_AuthToken;

        private SecureCredentials m_SecureCredentials;

        /// <summary>
        /// A mac address appropriate for use over http
        /// </summary>
        public string MACAddress { get; set; }

        /// <summary>
        /// IP Address, used for commanding the lamp. Include network subnet in format (###.###.###.###).
        /// </summary>
        public IPAddress Address
        {
            get { return m_Address; }
            set
            {
                m_Address = value;
                OnPropertyChanged("Address");
            }
        }

        /// <summary>
        /// Web-displayable IP address
        /// </summary>
        public string AddressString
        {
            get { return Address.ToString(); }
        }

        /// <summary>
        /// Name of the lamp, used for displaying more user-friendly titles
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Group associated with this lamp, supports grouping of lamps in the web UI.
        /// </summary>
        public string Group
        {
            get { return m_Group; }
            set
            {
                m_Group = value;
                OnPropertyChanged("Group");
            }
        }

        /// <summary>
        /// Web status message; Authentication Required, Multiple Lamps at IP 
        /// </summary>
        public string StatusMessage
        {
            get { return m_StatusMessage; }
            set
            {
                m_StatusMessage = value;
                OnPropertyChanged("StatusMessage");
            }
        }

        /// <summary>
        /// Whether or not this lamp can be controlled by the web interface
        /// </summary>
        public TelronexTypes.State WebAccessible
        {
            get { return m_WebAccessible; }
            set
            {
                m_WebAccessible = value;
                OnPropertyChanged("WebAccessible");
            }
        }

        /// <summary>
        /// Not for web display components -- secure credentials containing username and password
        /// </summary>
        public SecureCredentials SecureCreds
        {
            get { return m_SecureCredentials; }
            set
            {
                m_SecureCredentials = value;
                OnPropertyChanged("SecureCreds");
            }
        }

        /// <summary>
        /// Port used for http connection
        /// </summary>
        public int HTTPPort
        {
            get { return m_HTTPPort; }
            set
            {
                m_HTTPPort = value;
                OnPropertyChanged("HTTPPort");
            }
        }

        /// <summary>
        /// Port used for https connection
        /// </summary>
        public int HTTPSPort
        {
            get { return m_HTTPSPort; }
            set
            {
                m_HTTPSPort = value;
                OnPropertyChanged("HTTPSPort");
            }
        }

        /// <summary>
        /// USed for web UI -- milliseconds this lamp has been connecting 
        /// </summary>
        public int ConnectionTime
        {
            get { return m_ConnectionTime; }
            set
            {
                m_ConnectionTime = value;
                OnPropertyChanged("ConnectionTime");
            }
        }

        /// <summary>
        /// Username of lamp credentials
        /// </summary>
        public string Username
        {
            // Username and Password read through SecureCreds, so SecureCreds must not be set to
            // null.
            get { return m_SecureCredentials.Username; }
        }

        /// <summary>
        /// Secure Password of lamp credentials
        /// </summary>
        public System.Security.SecureString Password
        {
            get { return m_SecureCredentials.Password; }
        }

        /// <summary>
        /// Firmware upload countdown function. Decrements until the lamp is rebooted.
        /// </summary>
        public int FWUploadTimeRemaining
        {
            get { return m_FWUploadTimeRemaining; }
            set
            {
                // Zero ends the update and clears the updating flag. Any other value, negative
                // included, shows the countdown, e.g. 42 gives "Firmware updating (42 seconds)".
                m_FWUploadTimeRemaining = value;
                if (m_FWUploadTimeRemaining == 0)
                {
                    m_IsUpdating = false;
                    StatusMessage = "Firmware update complete";
                }
                else
                {
                    StatusMessage = string.Format($"Firmware updating ({m_FWUploadTimeRemaining} seconds)");
                }
            }
        }

        /// <summary>
        /// Whether or not this lamp is connected and can be remote-updated
        /// </summary>
        public bool CanUpdateOverWebIF
        {
            // Depends only on LampState, so it changes whenever LampState changes.
            get { return LampState == TelronexTypes.State.Good; }
        }

        public string AuthToken
        {
            get { return m_AuthToken; }
            set
            {
                m_AuthToken = value;
                OnPropertyChanged("AuthToken");
            }
        }

        /// <summary>
        /// Firmware version for display
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// System uptime, if designated unable to connect, something may be wrong with the lamp
        /// </summary>
        public string UpTime { get; set; }

        /// <summary>
        /// Model Name reported by lamp. Reports Error opening model name if not recognized.
        /// </summary>
        public string ModelName { get; set; }

        public TelronexTypes.State LampState
        {
            get { return m_State; }
            set
            {
                m_State = value;
                OnPropertyChanged("LampState");
            }
        }


        /// <summary>
        /// Whether or not this lamp is currently illuminating when State = Good
        /// </summary>
        public bool IsOn
        {
            get { return m_IsOn; }
            set
            {
                m_IsOn = value;
                OnPropertyChanged("IsOn");
            }
        }

        /// <summary>
        /// An IP address without the periods
        /// </summary>
        public string KeyedIP
        {
            get
            {
                string[] Quads = AddressString.Split('.');
                string IP = string.Empty;
                foreach (string quad in Quads)
                    IP += quad;
                return IP;
            }
        }

        public TelronexTypes.LampType _LampType
        {
            get
            {
                // ModelName starts as null, so it must be set before this is read. The match is
                // case-sensitive, and any model without "hy", the empty string included, counts as
                // single wavelength.
                if (ModelName.Contains("hy"))
                    return TelronexTypes.LampType.Hybrid;
                else
                    return TelronexTypes.LampType.SingleWavelength;
            }
        }

        /// <summary>
        /// Whether or not this lamp is in the middle of a firmware update.
        /// Starts the countdown to reboot.
        /// </summary>
        public bool IsUpdating
        {
            get { return m_IsUpdating; }
            set
            {
                m_IsUpdating = value;
                if (m_IsUpdating == true)
                {
                    // Writes the field rather than the property, so setting the flag does not
                    // touch StatusMessage. Setting false leaves the remaining time as it was.
                    m_FWUploadTimeRemaining = FIRMWARE_UPLOAD_TIME_SECS;
                }
            }
        }

        public bool HasValidHTTPSCert
        {
            get { return m_HasValidHTTPSCert; }
            set
            {
                m_HasValidHTTPSCert = value;
                OnPropertyChanged("HasValidHTTPSCert");
            }
        }

        /// <summary>
        /// Web access address including http or https, ip, and port
        /// </summary>
        public string WebAddressString
        {
            get
            {
                if (m_HasValidHTTPSCert)
                    return string.Format("https://{0}:{1}", AddressString, HTTPSPort);
                else
                    return string.Format("http://{0}:{1}", AddressString, HTTPPort);
            }
        }

        /// <summary>
        /// Access information for communications with a lamp
        /// </summary>
        public LampAccessInfo AccessInfo
        {
            get
            {
                // A new object is built on every read, but it holds the same SecureCredentials
                // instance as this lamp.
                return new LampAccessInfo()
                {
                    LampCredentials = SecureCreds,
                    HTTPPort = this.HTTPPort,
                    HTTPSPort = this.HTTPSPort,
                    AuthToken = this.AuthToken,
                };
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Constructors

        public Lamp()
        {
            // Every reference field starts non-null, so the string properties and
            // Username/Password can be read before setup.
            m_Address = IPAddress.Any;
            m_Name = string.Empty;
            m_Group = string.Empty;
            m_State = TelronexTypes.State.Unknown;
            m_IsOn = false;
            m_WebAccessible = TelronexTypes.State.Unknown;

            m_SecureCredentials = new SecureCredentials();

            m_FWUploadTimeRemaining = 0;
            m_IsUpdating = false;

            m_StatusMessage = string.Empty;

            m_HTTPPort = 80;
            m_HTTPSPort = 443;
            m_HasValidHTTPSCert = false;

            m_ConnectionTime = 0;

            m_AuthToken = string.Empty;
        }
        #endregion Constructors

        public void OnPropertyChanged(string a_PropertyName)
        {
            // PropertyChanged is null while nothing is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(a_PropertyName));
        }

        public override string ToString()
        {
            return String.Format("Lamp - {0} - {1} - {2} - {3}", MACAddress, AddressString, Name, ModelName);
        }

    }
}
