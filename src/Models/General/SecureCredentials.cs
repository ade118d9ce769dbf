/*
 * Holds a username and a SecureString password and raises PropertyChanged on each set. It also
 * reports per-field validation through IDataErrorInfo, so bound controls can flag empty fields.
 * The constructor starts both fields empty rather than null, so ValidCredentials and the indexer
 * can read the fields straight away.
 */
using System;
using System.ComponentModel;
using System.Security;

namespace GalteNo.Models.General
{
    public class SecureCredentials : IDataErrorInfo, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string m_Username;
        private SecureString m_Password;

        public string Username
        {
            get { return m_Username; }
            set
            {
                m_Username = value;
                OnPropertyChanged("Username");
            }
        }

        public SecureString Password
        {
            get { return m_Password; }
            set
            {
                m_Password = value;
                OnPropertyChanged("Password");
            }
        }

        public SecureCredentials()
        {
            m_Username = string.Empty;
            m_Password = new SecureString();
        }

        /// <summary>
        /// Whether both a username and a password are set
        /// </summary>
        /// <returns></returns>
        public bool ValidCredentials()
        {
            // True only when both parts are present; for example, username "x" with a zero-length
            // password gives false.
            return !(String.IsNullOrEmpty(m_Username) || m_Password.Length == 0);
        }

        public string Error
        {
            get
            {
                // Null reports no object-level error; validation happens only per property, in the
                // indexer below.
                return null;
            }
        }
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // An empty string tells the binding that the field is valid; any column other than
                // Username or Password always gets an empty string.
                string result = string.Empty;
                if (columnName == "Username")
                {
                    if (String.IsNullOrEmpty(this.Username))
                        result = "Username must not be empty";
                }
                else
                {
                    if (columnName == "Password")
                    {
                        if (this.Password.Length == 0)
                            result = "Password must not be empty";
                    }
                }

                return result;
            }
        }

        public void OnPropertyChanged(string a_PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(a_PropertyName));
        }
    }
}
