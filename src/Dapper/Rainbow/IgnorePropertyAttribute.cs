using System;

namespace Zenteto.CommonModelLibrary.Dapper.Rainbow
{
    /// <summary>
    /// 特性标签; [IgnoreProperty(true)] 表示属性不写入数据表
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class IgnorePropertyAttribute : System.Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ignore">是否忽略</param>
        public IgnorePropertyAttribute(bool ignore)
        {
            Value = ignore;
        }

        /// <summary>
        /// 是否忽略
        /// </summary>
        public bool Value { get; set; }
    }
}
