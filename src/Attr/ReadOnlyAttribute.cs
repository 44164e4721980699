/*
 * Marks members as read-only, with a WithChild flag stored alongside. IsReadonly answers whether a
 * given type carries the mark.
 */
using System;
using System.Reflection;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 静态属性，用于描述属性是否为只读
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.GenericParameter | AttributeTargets.Enum)]
    public class ReadOnlyAttribute : Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReadOnlyAttribute(bool value = true, bool with_child = true)
        {
            // Both flags default to true, so a bare [ReadOnly] means read-only with children.
            this.Value = value;
            this.WithChild = with_child;
        }

        /// <summary>
        /// 描述内容
        /// </summary>
        public bool Value { get; set; }

        /// <summary>
        /// Stored only; IsReadonly does not look at it.
        /// </summary>
        public bool WithChild { get; set; }

        /// <summary>
        /// 判断对象是否为只读
        /// </summary>
        public static bool IsReadonly(Type obj)
        {
            // A null type counts as read-only.
            if (obj == null) return true;
            // Passing inherit false means only attributes declared on the type itself count. The
            // first one's Value is returned, and no attribute means false.
            object[] attributes = obj.GetCustomAttributes(typeof(ReadOnlyAttribute), false);
            if (attributes != null)
            {
                foreach (ReadOnlyAttribute attribute in attributes)
                {
                    return attribute.Value;
                }
            }
            return false;
        }
    }
}
