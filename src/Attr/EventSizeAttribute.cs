/*
 * Records the request and response packet sizes for an event, plus whether multiple responses are
 * allowed.
 */
using System;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 静态属性，用于描述事件包大小属性值
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.GenericParameter)]
    public class EventSizeAttribute : Attribute
    {
        public EventSizeAttribute(int req_size, int resp_size, bool isAllowmultiple = false)
        {
            AllowMultiple = isAllowmultiple;
            // Stores twice the values passed in: (4, 6) gives RequestSize 8 and ResponseSize 12.
            this.RequestSize = req_size * 2;
            this.ResponseSize = resp_size * 2;
        }
        /// <summary>
        /// 是否允许多个响应
        /// </summary>
        public bool AllowMultiple { get; set; }
        /// <summary>
        /// 请求长度
        /// </summary>
        public int RequestSize { get; set; }
        /// <summary>
        /// 响应长度
        /// </summary>
        public int ResponseSize { get; set; }

    }

}
