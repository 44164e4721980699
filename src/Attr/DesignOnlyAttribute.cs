/*
 * Marks members as design-only and lets IsDesignOnly answer whether a given type carries that
 * mark.
 */
using System;
using System.Reflection;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 静态属性，用于描述属性是否为只读仅设计属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.GenericParameter)]
    public class DesignOnlyAttribute : Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DesignOnlyAttribute(bool value = true)
        {
            this.Value = value;
        }

        /// <summary>
        /// 描述内容
        /// </summary>
        public bool Value { get; set; }


        /// <summary>
        /// 判断对象是否为只读仅设计
        /// </summary>
        public static bool IsDesignOnly(Type obj)
        {
            // A null type counts as design-only.
            if (obj == null) return true;
            // Passing inherit false means only attributes declared on the type itself count. The
            // first one decides the answer, and no attribute means false.
            object[] attributes = obj.GetCustomAttributes(typeof(DesignOnlyAttribute), false);
            if (attributes != null)
            {
                foreach (DesignOnlyAttribute attribute in attributes)
                {
                    return attribute.Value;
                }
            }
            return false;
        }
    }
}
