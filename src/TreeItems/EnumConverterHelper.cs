/*
 * Converts enum values to and from strings for component-model type conversion, using a field's
 * DescriptionAttribute text when it has one and the field name otherwise. Both directions accept
 * only string as the other type. ConvertFrom tries the descriptions before it falls back to
 * Enum.Parse on the name.
 */
using Constructor.UI;
using Constructor.UIForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using static Constructor.UI.LoadCfg;
using static Constructor.UI.SaveCfg;

namespace Constructor.TreeItems
{
    class EnumConverterHelper : EnumConverter
    {
        private readonly Type enumType;
        public EnumConverterHelper(Type type) : base(type)
        {
            enumType = type;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return destType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            // The value is mapped to its field through its name, so a described field gives its
            // Description and any other field gives ToString(), which is the field name.
            if (Attribute.GetCustomAttribute(enumType.GetField(Enum.GetName(enumType, value)), typeof(DescriptionAttribute)) is DescriptionAttribute attr)
                return attr.Description;

            return value.ToString();
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A match on a Description wins over a match on a name. Text that matches neither goes
            // to Enum.Parse, which compares case-sensitively and throws when nothing matches.
            foreach (var field in enumType.GetFields())
            {
                DescriptionAttribute attr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attr != null && (string)value == attr.Description)
                    return Enum.Parse(enumType, field.Name);
            }
            return Enum.Parse(enumType, (string)value);
        }
    }
}
