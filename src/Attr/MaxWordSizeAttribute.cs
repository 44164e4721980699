/*
 * Holds a maximum character count and resolves one for a type. A MaxWordSizeAttribute declared on
 * the type itself wins, a value type falls back to its unmanaged size, and everything else gives
 * 0.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    ///最大字符长度，用于生成网页GRID列
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field
    | AttributeTargets.Parameter | AttributeTargets.GenericParameter, AllowMultiple = false)]
    public class MaxWordSizeAttribute : Attribute
    {
        public int Value { get; set; }

        public MaxWordSizeAttribute(int size)
        {
            Value = size;
        }

        public static int GetValue(Type obj)
        {
            if (obj == null)
                return 0;
            // Inherit is false, so an attribute on a base type is ignored; AllowMultiple is false,
            // so index 0 is the only match.
            object[] attributes = obj.GetCustomAttributes(typeof(MaxWordSizeAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                return (attributes[0] as MaxWordSizeAttribute).Value;
            }
            else if (obj.IsValueType)
            {
                // For example, typeof(int) with no attribute returns 4.
                return Marshal.SizeOf(obj);
            }
            else if (obj.IsClass)
            {
                return 0;
            }
            else
            {
                return 0;
            }
        }
    }
}
