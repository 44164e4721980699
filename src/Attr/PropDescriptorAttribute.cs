/*
 * Attribute naming a custom type converter, either by class name with assembly name or by Type.
 * Unlike its sibling attributes, it can also go on enums, properties, fields and parameters.
 */
using System;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 如果类需要自定义类型转换器请使用该特性标识;
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum
        | AttributeTargets.Property | AttributeTargets.Field
        | AttributeTargets.Parameter | AttributeTargets.GenericParameter, AllowMultiple = false)]
    public class PropDescriptorAttribute : CustomClzAttribute
    {
        public PropDescriptorAttribute(string clzname, string assemblyName)
            : base(clzname, assemblyName)
        { }

        public PropDescriptorAttribute(Type type)
            : base(type)
        { }
    }
}
