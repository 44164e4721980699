using System;
using Zenteto.CommonModelLibrary.Dapper.Rainbow;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 静态属性，用于表示属性不用输出，使用基础的Ignore属性继续而来
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.GenericParameter | AttributeTargets.Enum | AttributeTargets.Delegate | AttributeTargets.Event, AllowMultiple = true)]
    public class IgnoreAttribute : IgnorePropertyAttribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public IgnoreAttribute() : base(true)
        {
        }

    }

    /// <summary>
    /// 静态属性，用于表示属性不用输出到配置文件中，使用基础的Ignore属性继续而来, 影响其他标记XmlIgnore 
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.GenericParameter | AttributeTargets.Enum | AttributeTargets.Delegate | AttributeTargets.Event, AllowMultiple = true)]
    public class XmlIgnoreAttribute : IgnoreAttribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public XmlIgnoreAttribute() : base()
        {
        }
    }


    /// <summary>
    /// 静态属性，用于表示属性不用输出到JSON配置文件中，使用基础的Ignore属性继续而来, 影响其他标记JsonIgnore 
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.GenericParameter | AttributeTargets.Enum | AttributeTargets.Delegate | AttributeTargets.Event, AllowMultiple = true)]
    public class JsonIgnoreAttribute : IgnoreAttribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public JsonIgnoreAttribute() : base()
        {
        }
    }

    /// <summary>
    /// 静态属性，用于表示属性不用输出到逗号配置文件中，使用基础的Ignore属性继续而来, 影响其他标记JsonIgnore 
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.GenericParameter | AttributeTargets.Enum | AttributeTargets.Delegate | AttributeTargets.Event, AllowMultiple = true)]
    public class CommaIgnoreAttribute : IgnoreAttribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CommaIgnoreAttribute() : base()
        {
        }
    }


    /// <summary>
    /// 静态属性，用于表示属性不显示
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.GenericParameter | AttributeTargets.Enum )]
    public class InvisibleAttribute : Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public InvisibleAttribute()
        {
        }
    }



}
