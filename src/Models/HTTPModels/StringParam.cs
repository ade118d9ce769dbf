/*
 * Extends a parameter with a fixed set of allowed string values and a current value that must be
 * one of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalteNo.Models.HTTPModels
{
    public class StringParam : Parameter
    {
        private string m_CurrentValue;
        private List<string> m_Values;

        /// <summary>
        /// The setter only accepts a value already in the options list and otherwise throws
        /// ArgumentOutOfRangeException. The current value can only change to a listed option.
        /// </summary>
        public string CurrentValue
        {
            set
            {
                if (m_Values.Contains(value))
                {
                    m_CurrentValue = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("CurrentValue");
                }
            }
            get
            {
                return m_CurrentValue;
            }
        }

        public StringParam()
        {
            m_Values = new List<string>();
            m_CurrentValue = "";
        }

        /// <summary>
        /// Appends an option, and duplicates are kept. The first non-empty option becomes the
        /// current value. For example, AddValue("on") then AddValue("off") leaves CurrentValue as
        /// "on".
        /// </summary>
        public void AddValue(string a_Value)
        {
            m_Values.Add(a_Value);

            if(string.IsNullOrEmpty(m_CurrentValue))
            {
                m_CurrentValue = a_Value;
            }
        }

        public List<string> GetValues()
        {
            return m_Values;
        }
    }
}
