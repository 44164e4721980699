/*
 * Extends the framework DescriptionAttribute, so the same text is visible to standard
 * component-model readers. Value reads and writes the protected DescriptionValue.
 * GetEnumDescription prefers this library's attribute on an enum member and falls back to a plain
 * framework one. GetObjectDescription reads the framework attribute from a type, including
 * inherited ones.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 描述属性，用于本地化的描述文本
    /// </summary>
    public class DescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DescriptionAttribute(string value)
            : base(value)
        {
        }

        /// <summary>
        /// 描述内容
        /// </summary>
        public string Value
        {
            get
            {
                return this.DescriptionValue;
            }
            set
            {
                this.DescriptionValue = value;
            }
        }

        /// <summary>
        /// 静态函数，用于读取枚举值的描述
        /// </summary>
        public static string GetEnumDescription(Enum _enum)
        {
            FieldInfo fi = _enum.GetType().GetField(_enum.ToString());
            if (fi == null) return string.Empty;

            // This query matches only this derived attribute, so its text takes priority over a
            // plain framework description on the same member.
            object[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            string rst = string.Empty;
            if (attributes != null)
            {
                foreach (DescriptionAttribute attribute in attributes)
                {
                    // Returns on the first match, so any further attributes are ignored.
                    return attribute.Value;
                }
            } 

            // rst is still empty here, so this fallback runs whenever no attribute of this library
            // was found, and it picks up a plain framework DescriptionAttribute.
            if (string.IsNullOrEmpty(rst))
            {
                attributes = fi.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                if (attributes != null)
                {
                    foreach (System.ComponentModel.DescriptionAttribute attribute in attributes)
                    {
                        return attribute.Description;
                    }
                }
            }

            return rst;
        }

        /// <summary>
        /// 读取对象的描述信息
        /// </summary>
        public static string GetObjectDescription(Type obj)
        {
            // Passing inherit true means a description on a base class is also returned for
            // derived types. The first one found wins, and an empty string means none was found.
            object[] attributes = obj.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), true);
            if (attributes != null)
            {
                foreach (System.ComponentModel.DescriptionAttribute attribute in attributes)
                {
                    return attribute.Description;
                }
            }
            return string.Empty;
        }
    }
}
