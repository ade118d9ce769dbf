/*
 * Turns an enum value into display text by reflection. It uses the Description attribute's text
 * when present and non-empty, otherwise the member name; LampType.Hybrid gives "Hybrid".
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace GalteNo.Utils
{
    public class EnumUtils
    {

        public static string GetEnumDescription(Enum a_EnumItem)
        {
            string l_Description = string.Empty;

            FieldInfo fi = a_EnumItem.GetType().GetField(a_EnumItem.ToString());

            // A value with no matching field, such as an undefined number, yields an empty string.
            if (fi != null)
            {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

                l_Description = (attributes.Length > 0 && !string.IsNullOrEmpty(attributes[0].Description)) ? attributes[0].Description : a_EnumItem.ToString();
            }

            return l_Description;
        }
    }
}
