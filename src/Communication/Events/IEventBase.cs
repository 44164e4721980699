/*
 * Contract every communication event exposes: name, remark, event code, property flags and a tag,
 * plus conversion into a transfer frame for a chosen protocol type.
 */
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Protocol;

namespace Zenteto.CommonModelLibrary.Communication.Events
{
    /// <summary>
    /// 通信事件(每个业务事件都实现的) 接口
    /// </summary>
    public interface IEventBase
    {
        string Name { get; }
        string Remark { get; }

        EventProperties Props { get; }

        CommunicateEventCode EventCode { get; }

        /// <summary>
        /// 扩展数据标记位
        /// </summary>
        object Tag { get; }

		/// <summary>
		/// 根据协议类型创建对应的数据帧
		/// </summary>
		/// <param name="proto_model"></param>
		/// <returns></returns>
		AbstractTransferMessageBase ToTransferMessage(EnumCommunicationProtocolType proto_model);
	}
}
