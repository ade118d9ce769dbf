/*
 * Converts enum values to display strings by reading the DescriptionAttribute on the matching enum
 * field, falling back to the value's name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace GalteNo.Utils
{
    /// <summary>
    /// Used for displaying multi-word values in comboboxes and other controls bound to an Enumeration
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // The field is looked up by the value's name; an undefined value such as 3
                    // yields the name "3", which matches no field, so the result is an empty
                    // string.
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
                    }
                }

                return string.Empty;
            }

            // Non-string targets go to EnumConverter unchanged.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
