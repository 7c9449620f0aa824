/*
 * Maps enum values to the text of their DescriptionAttribute and maps that text back to the value.
 * Anything it cannot match goes to the EnumConverter base. ConvertTo reads the attribute from the
 * field named after the value. ConvertFrom scans the enum's public fields for a description equal
 * to the given string, compared with ordinary case-sensitive string equality.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Enums
{
    /// <summary>
    /// EnumToStringTypeConverter - converts an enum value to its [Description] text and back.
    /// </summary>
    public class EnumToStringTypeConverter : EnumConverter
    {
        public EnumToStringTypeConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                // Enum.GetName returns null for a value that matches no named member, so such
                // values skip the attribute lookup and go to the base converter.
                string name = Enum.GetName(EnumType, value);
                if (name != null)
                {
                    var attributes = (DescriptionAttribute[])EnumType.GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), false);
                    // A member without the attribute converts to its plain name, so every named
                    // member gets some text.
                    return (attributes.Length > 0) ? attributes[0].Description : name;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (var field in EnumType.GetFields())
                {
                    var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    // Only fields that carry a description are compared here. A plain member name
                    // falls through to the base converter, which parses enum names.
                    if (attributes.Length > 0 && attributes[0].Description == text)
                    {
                        return field.GetValue(null);
                    }
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
