/*
 * Attaches an EventProperties value to an enum, member or parameter. AllowMultiple lets several be
 * stacked on one target, each holding a single value.
 */
using System;
using Zenteto.CommonModelLibrary.Communication.Events;
using System.Linq.Expressions;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 静态属性，用于描述事件属性值
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.GenericParameter, AllowMultiple = true)]
    public class EventAdditionalAttribute : Attribute
    {
        public EventAdditionalAttribute(EventProperties value)
        {
            this.Value = value;
        }
        public EventProperties Value { get; set; }
    }
}
