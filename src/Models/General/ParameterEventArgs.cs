/*
 * Event data carrying a parameter name, its value and a selected flag. All three are set only in
 * the constructor and exposed read-only, so handlers cannot change them.
 */
using System;

namespace GalteNo.Models.General
{
    public class ParameterEventArgs : EventArgs
    {
        private string m_Parameter;
        private string m_Value;
        private bool m_Selected;

        public ParameterEventArgs(string a_Parameter, string a_Value, bool a_Selected)
        {
            m_Parameter = a_Parameter;
            m_Value = a_Value;
            m_Selected = a_Selected;
        }

        public string Parameter { get { return m_Parameter; } }
        public string Value { get { return m_Value; } }
        public bool Selected { get { return m_Selected; } }
    }
}
