/*
 * Resolves maximum byte lengths from MaxSizeAttribute, following the pattern of
 * DefaultSizeAttribute but passing false for inherit and never summing class properties.
 * MeasureLength answers for a single property and falls back to
 * DefaultSizeAttribute.SizeOfValueType for value types. GetValue answers for a type, checking the
 * overrides stored by SetValue before it looks at attributes.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 最大长度，通常用于计算
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field
        | AttributeTargets.Parameter | AttributeTargets.GenericParameter, AllowMultiple = false)]
    public class MaxSizeAttribute : Attribute
    {
        public int Value { get; set; }

        /// <summary>
        /// Type-level overrides kept apart from DefaultSizeAttribute's store; GetValue reads them,
        /// but MeasureLength does not.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, int> gAssignedValues = new ConcurrentDictionary<Type, int>();

        public MaxSizeAttribute(int size)
        {
            Value = size;
        }

        public static int MeasureLength(PropertyInfo pi)
        {
            if (pi == null)
                return 0;
            // Here inherit is false, whereas DefaultSizeAttribute passes true for the same lookup.
            object[] attrobjs = pi.GetCustomAttributes(typeof(MaxSizeAttribute), false);

            if (attrobjs != null && attrobjs.Length > 0)
            {
                return (attrobjs[0] as MaxSizeAttribute).Value;
            }
            else if (pi.PropertyType.IsValueType)
            {
                return DefaultSizeAttribute.SizeOfValueType(pi.PropertyType);
            }
            else
            {
                return 0;
            }
        }

        public static int GetValue(Type obj)
        {
            if (obj == null)
                return 0;
            int assigned;
            if (gAssignedValues.TryGetValue(obj, out assigned))
                return assigned;
            object[] attributes = obj.GetCustomAttributes(typeof(MaxSizeAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                return (attributes[0] as MaxSizeAttribute).Value;
            }
            else if (obj.IsValueType)
            {
                // Value types without the attribute use their marshaled size, and classes and
                // every other type give 0.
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

        public static Boolean SetValue(Type obj, int value)
        {
            if (obj == null)
                return false;
            object[] attributes = obj.GetCustomAttributes(typeof(MaxSizeAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                (attributes[0] as MaxSizeAttribute).Value = value;
                // Both the returned attribute instance and the override store get the new value;
                // later GetValue calls return the stored value.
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
