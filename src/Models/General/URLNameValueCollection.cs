/*
 * Builds a query-style string from the stored name/value pairs, and accepts integer values by
 * converting them to text.
 */
using System;
using System.Collections.Specialized;

namespace GalteNo.Models.General
{
    public class URLNameValueCollection : NameValueCollection
    {
        public string ToURLString()
        {
            string resultsString = string.Empty;

            foreach (string key in AllKeys)
            {
                // Each key adds key=value&, so a=1 and b=2 give "a=1&b=2&" before the trim. An
                // empty collection returns an empty string.
                resultsString += $"{key}={base[key]}&";
            }

            // Strip last trailing & if exists
            resultsString = resultsString.TrimEnd(new char[] { '&' });

            return resultsString;
        }

        public void Add(string a_Name, Int32 a_Value)
        {
            this.Add(a_Name, a_Value.ToString());
        }
    }
}
