/*
 * Keeps an integer bounded by a fixed minimum and maximum, starting at a default, and notifies
 * bindings when it changes. Min and Max are read-only after construction, so the range given to
 * the constructor is the only one CurrentValue is checked against.
 */
using System;
using System.ComponentModel;

namespace GalteNo.Models.General
{
    public class SpinnerData : INotifyPropertyChanged
    {
        #region members...
        protected int m_Min;
        protected int m_Max;
        protected int m_Default;
        protected int m_Current;
        #endregion

        #region INotifyPropertyChanged functions..

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string a_PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(a_PropertyName));
        }
        #endregion

        #region constructor
        public SpinnerData(int a_Min, int a_Max, int a_Default)
        {
            m_Min = a_Min;
            m_Max = a_Max;
            m_Default = a_Default;
            // The default is not range-checked here, so the starting value can lie outside
            // Min..Max.
            m_Current = a_Default;
        }
        #endregion

        #region properties
        public int Min
        {
            get { return m_Min; }
        }

        public int Max
        {
            get { return m_Max; }
        }

        public int CurrentValue
        {
            get
            {
                return m_Current;
            }

            set
            {
                // Both bounds are inclusive: with Min 0 and Max 10, the value 10 is accepted,
                // while 11 throws without changing the value or raising PropertyChanged.
                if (value >= Min && value <= Max)
                {
                    m_Current = value;
                    OnPropertyChanged("CurrentValue");
                }
                else
                {
                    throw new ArgumentOutOfRangeException("CurrentValue");
                }
            }
        }

        #endregion properties
    }
}
