/*
 * Attaches a short name to enum members and reads it back by reflection. GetEnumAbbreviation finds
 * the field whose name matches the enum value's text and returns the SimpleName of its
 * AbbreviationAttribute, or an empty string when there is none.
 */
using System;
using System.Reflection;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 静态属性，用于描述枚举或属性的缩写
    /// </summary>
    public class AbbreviationAttribute : Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AbbreviationAttribute(string name)
        {
            this.SimpleName = name;
        }

        /// <summary>
        /// 简写名称
        /// </summary>
        public string SimpleName { get; set; }

        /// <summary>
        /// 静态函数，用于读取枚举值的缩写
        /// </summary>
        public static string GetEnumAbbreviation(Enum _enum)
        {
            // The lookup goes by the text of ToString, so an undefined number or a combined flags
            // value names no single field; GetField then returns null and the result is empty.
            FieldInfo fi = _enum.GetType().GetField(_enum.ToString());
            if (fi == null) return string.Empty;

            object[] attributes = fi.GetCustomAttributes(typeof(AbbreviationAttribute), false);
            string rst = string.Empty;
            if (attributes != null)
            {
                // Without an AttributeUsage that allows multiples, at most one instance is found;
                // the loop keeps the last SimpleName it sees.
                foreach (AbbreviationAttribute attribute in attributes)
                {
                    rst = attribute.SimpleName;
                }
            }
            return rst;
        }


    }

}
