/*
 * Lists the event codes a class supports. AllowMultiple lets several such lists sit on one class,
 * each kept separately.
 */
using System;
using System.Collections.Generic;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 属性，用于描述自定义函数属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SupportEventsAttribute : Attribute
    {
        public List<Communication.Events.CommunicateEventCode> Value { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>

        public SupportEventsAttribute(params Communication.Events.CommunicateEventCode[] value)
        {
            // Copies the params array into a new list; calling with no arguments gives an empty
            // list.
            Value = new List<Communication.Events.CommunicateEventCode>(value);
        }
    }



}
