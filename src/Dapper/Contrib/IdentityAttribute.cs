using System;

namespace Zenteto.CommonModelLibrary.Dapper.Contrib
{
    /// <summary>
    /// 特性标签; [key] 表示定义主键属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : System.Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public KeyAttribute()
        { }
    }

    /// <summary>
    /// 特性标签; [explicit key] 表示显式定义主键属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExplicitKeyAttribute : System.Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ExplicitKeyAttribute()
        { }
    }

    /// <summary>
    /// 特性标签; [write] 表示属性是否需要被写入
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class WriteAttribute : System.Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WriteAttribute(bool write)
        {
            Write = write;
        }

        public bool Write { get; }
    }
    
    /// <summary>
    /// 特性标签 [computed] 表示属性是计算出来的
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ComputedAttribute : System.Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ComputedAttribute()
        { }
    }
}
