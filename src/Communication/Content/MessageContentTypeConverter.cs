/*
 * Gives designers and property grids a way to handle message content objects. It can offer the
 * registered content types as a drop-down list, convert between content objects and strings,
 * expand their properties, and describe how to rebuild an instance through its copy constructor.
 * The string forms come from AbstractMessageContentBase.
 */
using Zenteto.CommonModelLibrary.Common;
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    public class MessageContentTypeConverter : TypeConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The drop-down values come from the singleton type manager's DumpObject.
            return new StandardValuesCollection(UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().DumpObject());
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Declaring InstanceDescriptor support lets designer serialization ask ConvertTo how
            // to recreate the object in code.
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Null, empty and non-string input skips the content lookup. When the lookup returns null,
        /// the call falls through to the base converter, which handles or rejects the value itself.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string source;
            object dest = null;
            source = value as string;
            if (!string.IsNullOrEmpty(source))
            {
                dest = AbstractMessageContentBase.ConvertTypeFromString(source);
            }
            return dest ?? base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            object dest = null;
            var mc = value as AbstractMessageContentBase;
            if (mc != null)
            {
                if (destinationType == typeof(string))
                {
                    dest = mc.ConvertTypeToString();
                }
                else if (destinationType == typeof(InstanceDescriptor))
                {
                    // Describes the object as a call to its constructor that takes an
                    // AbstractMessageContentBase, with the object itself as the argument, so the
                    // rebuilt instance is a copy.
                    dest = new InstanceDescriptor(mc.GetType().GetConstructor(new Type[] { typeof(AbstractMessageContentBase) }), new object[] { mc });
                }
            }
            return dest ?? base.ConvertTo(context, culture, value, destinationType);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Returns the value's own properties, filtered by the given attributes, so a grid can
            // expand nested content.
            return TypeDescriptor.GetProperties(value, attributes);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
