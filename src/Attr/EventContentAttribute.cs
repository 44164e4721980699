/*
 * Pairs a request and a response content type with a target. Both are instantiated when the
 * attribute is constructed.
 */
using Zenteto.CommonModelLibrary.Communication.Content;
using System;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 静态属性，用于描述事件内容属值
    /// </summary>
    public class EventContentAttribute : Attribute
    {
        public EventContentAttribute(Type req, Type resp)
        {
            // Both types are required; a null type throws before either instance is created.
            if (req == null || resp == null)
                throw new ArgumentNullException("invalid parameters...");
            // Each type needs a public parameterless constructor and must derive from
            // AbstractMessageContentBase, or the cast throws. Every reflection read of the
            // attribute builds fresh instances.
            this.Request = (AbstractMessageContentBase)Activator.CreateInstance(req);
            this.Response = (AbstractMessageContentBase)Activator.CreateInstance(resp);
        }
        /// <summary>
        /// 请求内容
        /// </summary>
        public AbstractMessageContentBase Request { get; set; }

        /// <summary>
        /// 应答内容
        /// </summary>
        public AbstractMessageContentBase Response { get; set; }

    }

}
