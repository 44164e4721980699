/*
 * Attribute holding one integer per property, field or parameter, used as the sort key when
 * ordering a class's members.
 */
using System;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 类中属性排序的索引值;
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field
        | AttributeTargets.Parameter | AttributeTargets.GenericParameter, AllowMultiple = false)]
    public class OrderIndexAttribute : Attribute
    {
        public int Value { get; set; }

        public OrderIndexAttribute(int value)
        {
            Value = value;
        }
    }
}
