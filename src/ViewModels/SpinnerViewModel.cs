/*
 * View model for a numeric spinner bound to a SpinnerData. Every change to CurrentValue, whether
 * from a command, ResetToMin or a direct set, is clamped to the data's Min and Max and then raises
 * ValueChanged. The increase and decrease commands are created on first access. Their can-execute
 * checks stop a button from working once the value sits at a bound.
 */
using GalteNo.Commands;
using GalteNo.Models.General;
using System;
using System.Linq;
using System.Windows.Input;

namespace GalteNo.ViewModels
{
    public class SpinnerViewModel
    {
        private SpinnerData m_SpinnerData;
        private RelayCommand m_IncreaseValueCmd = null;
        private RelayCommand m_DecreaseValueCmd = null;


        #region Event Handlers
        /// <summary>
        /// Raised after every CurrentValue assignment, even when clamping leaves the value
        /// unchanged.
        /// </summary>
        public event EventHandler ValueChanged;
        #endregion //Event Handlers

        #region Public Members
        /// <summary>
        /// The setter clamps instead of rejecting. With Min 0 and Max 100, setting 150 stores 100
        /// and setting -5 stores 0. The event fires in every case.
        /// </summary>
        public int CurrentValue
        {
            get
            {
                return m_SpinnerData.CurrentValue;
            }
            set
            {
                if(value < m_SpinnerData.Min)
                {
                    m_SpinnerData.CurrentValue = m_SpinnerData.Min;
                }
                else if(value > m_SpinnerData.Max)
                {
                    m_SpinnerData.CurrentValue = m_SpinnerData.Max;
                }
                else
                {
                    m_SpinnerData.CurrentValue = value;
                }

                ReportEvent();
            }
        }

        public SpinnerData Data
        {
            get
            {
                return m_SpinnerData;
            }
            set
            {
                m_SpinnerData = value;
            }
        }
        #endregion //Public Members

        //Commands
        public ICommand IncreaseValueCmd
        {
            // Created once on first access and reused afterwards. CanIncreaseValue serves as the
            // can-execute check, so the command is disabled once the value reaches Max.
            get
            {
                if(m_IncreaseValueCmd == null)
                {
                    m_IncreaseValueCmd = new RelayCommand(
                        param => this.IncreaseValue(),
                        param => this.CanIncreaseValue()
                        );
                }

                return m_IncreaseValueCmd;
            }
        }

        public ICommand DecreaseValueCmd
        {
            get
            {
                if (m_DecreaseValueCmd == null)
                {
                    m_DecreaseValueCmd = new RelayCommand(
                        param => this.DecreaseValue(),
                        param => this.CanDecreaseValue()
                        );
                }

                return m_DecreaseValueCmd;
            }
        }

        /// <summary>
        /// Builds its own SpinnerData from fixed constants when none is supplied.
        /// </summary>
        public SpinnerViewModel()
        {
            m_SpinnerData = new SpinnerData(0, 100, 90);
        }
       
        public SpinnerViewModel(SpinnerData a_SpinnerData)
        {
            m_SpinnerData = a_SpinnerData;
        }
        #region Public Methods
        /// <summary>
        /// Goes through the CurrentValue setter, so the result is clamped and ValueChanged fires.
        /// At Max the value stays at Max.
        /// </summary>
        public void IncreaseValue()
        {
            int newValue = CurrentValue + 1;
            CurrentValue = newValue;
        }

        public bool CanIncreaseValue()
        {
            return CurrentValue < m_SpinnerData.Max;
        }

        /// <summary>
        /// Also goes through the setter, so at Min the value stays at Min and the event still
        /// fires.
        /// </summary>
        public void DecreaseValue()
        {
            int newValue = CurrentValue - 1;
            CurrentValue = newValue;
        }

        public bool CanDecreaseValue()
        {
            return CurrentValue > m_SpinnerData.Min;
        }

        public void ResetToMin()
        {
            CurrentValue = m_SpinnerData.Min;
        }
        #endregion //Public Methods
        #region Private Methods
        /// <summary>
        /// Does nothing when no handler is subscribed. Otherwise it passes this view model as the
        /// sender.
        /// </summary>
        private void ReportEvent()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, new EventArgs());
            }
        }
        #endregion //Private Methods
    }
}
