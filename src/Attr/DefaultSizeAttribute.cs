/*
 * Computes a byte length for types and properties from DefaultSize attributes, with marshaled
 * sizes as the fallback. MeasureClazzDefaultSize first asks GetValue for a size declared on the
 * type itself. If that size is zero or less, it sums the public instance properties: an attribute
 * value if one is present, otherwise the size of a value type, otherwise a recursive measure of a
 * nested class. SetValue stores per-type overrides in a shared concurrent cache, and GetValue
 * reads that cache before it looks at attributes.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 预设大小，用于计算预设长度，如该特性标识的可以是类，则该特性在类上，类的属性也可以标识该特性
    /// 则执行该类的长度计算方法时，会计算类属性标识的大小，累加后的值作为该类长度
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field
        | AttributeTargets.Parameter | AttributeTargets.GenericParameter, AllowMultiple = false)]
    public class DefaultSizeAttribute : Attribute
    {
        public int Value { get; set; }

        /// <summary>
        /// Keyed by exact Type, so an override set for a base type does not apply to derived types.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, int> gAssignedValues = new ConcurrentDictionary<Type, int>();

        public DefaultSizeAttribute(int size)
        {
            Value = size;
        }

        public static int MeasureClazzDefaultSize(Type t)
        {
            int declaredSize = GetValue(t);
            // A declared size of zero or less, or a reference type with no attribute, falls
            // through to summing properties.
            if (declaredSize > 0)
            {
                return declaredSize;
            }

            PropertyInfo[] properties = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            int len = 0;
            if (properties != null && properties.Length > 0)
            {
                foreach (PropertyInfo pi in properties)
                {
                    object[] pattrobjs = pi.GetCustomAttributes(typeof(DefaultSizeAttribute), true);
                    if (pattrobjs != null && pattrobjs.Length > 0)
                    {
                        // The attribute value is added as is, so a property marked 10 and an
                        // unmarked int property give 14.
                        len += (pattrobjs[0] as DefaultSizeAttribute).Value;
                    }
                    else if (pi.PropertyType.IsValueType)
                    {
                        len += MeasureLength(pi);
                    }
                    else if (pi.PropertyType.IsClass)
                    {
                        // Strings and arrays with no attribute add nothing to the total.
                        if (!pi.PropertyType.Equals(typeof(String)) && !pi.PropertyType.IsArray)
                            len += MeasureClazzDefaultSize(pi.PropertyType);
                    }
                }
            }
            return len;
        }

        public static int MeasureLength(PropertyInfo pi)
        {
            if (pi == null)
                return 0;
            object[] attrobjs = pi.GetCustomAttributes(typeof(DefaultSizeAttribute), true);
            if (attrobjs != null && attrobjs.Length > 0)
            {
                return (attrobjs[0] as DefaultSizeAttribute).Value;
            }
            else if (pi.PropertyType.IsValueType)
            {
                return SizeOfValueType(pi.PropertyType);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 值类型的字节数, 可空类型和枚举按其基础类型计算, DateTime按其Ticks(Int64)计算
        /// </summary>
        internal static int SizeOfValueType(Type t)
        {
            // For example, int? maps to int and gives 4, DateTime gives 8, and an enum backed by
            // byte gives 1.
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(DateTime)) t = typeof(long);
            return Marshal.SizeOf(t.IsEnum ? Enum.GetUnderlyingType(t) : t);
        }

        public static int GetValue(Type obj)
        {
            if (obj == null)
                return 0;
            int assigned;
            // A cached override wins over the type's own attribute.
            if (gAssignedValues.TryGetValue(obj, out assigned))
                return assigned;
            object[] attributes = obj.GetCustomAttributes(typeof(DefaultSizeAttribute), true);

            if (attributes != null && attributes.Length > 0)
            {
                return (attributes[0] as DefaultSizeAttribute).Value;
            }
            else if (obj.IsValueType)
            {
                // Unlike SizeOfValueType, this path does not map Nullable, enum or DateTime before
                // calling Marshal.SizeOf.
                return Marshal.SizeOf(obj);
            }
            else
            {
                return 0;
            }

        }

        public static Boolean SetValue(Type obj, int value)
        {
            if (obj == null)
                return false;
            // An override is accepted only when the type, or a base type through inheritance,
            // carries the attribute; otherwise false is returned and nothing is cached.
            object[] attributes = obj.GetCustomAttributes(typeof(DefaultSizeAttribute), true);

            if (attributes != null && attributes.Length > 0)
            {
                gAssignedValues[obj] = value;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
