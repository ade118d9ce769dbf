/*
 * Holds one parameter name and its value as strings and prints them as a name=value pair.
 */
namespace GalteNo.Models.HTTPModels
{
    public class ParamValuePair
    {
        private string m_Param;
        private string m_Value;

        public ParamValuePair(string a_Param, string a_Value)
        {
            m_Param = a_Param;
            m_Value = a_Value;
        }

        public string Param
        {
            set
            {
                m_Param = value;
            }
            get
            {
                return m_Param;
            }
        }

        public string Value
        {
            set
            {
                m_Value = value;
            }
            get
            {
                return m_Value;
            }
        }

        /// <summary>
        /// Formats as name=value. For example, Param "level" and Value "50" give "level=50". A null
        /// side prints as empty text, so only "=" remains.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}={1}", m_Param, m_Value);
        }
    }
}
