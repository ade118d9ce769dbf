/*
 * Base for command parameters: a name, a description and the list of command interfaces the
 * parameter applies to, with entries added one at a time.
 */
using System.Collections.Generic;

namespace GalteNo.Models.HTTPModels
{
    public class Parameter
    {
        private List<string> m_Interfaces;
        public Parameter()
        {
            m_Interfaces = new List<string>();
        }

        #region Public Members
        public string Name { get; set; }

        public string Description { get; set; }
        #endregion //Public Members

        #region Public Methods
        /// <summary>
        /// Returns the stored list itself, not a copy, so changes a caller makes show up in the
        /// parameter.
        /// </summary>
        public List<string> GetCmdInterfaces()
        {
            return m_Interfaces;
        }

        public void AddCmdInterface(string a_CmdInterface)
        {
            m_Interfaces.Add(a_CmdInterface);
        }
        #endregion //Public Methods
    }
}
