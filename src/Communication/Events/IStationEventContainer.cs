using System.Collections.Generic;

namespace Zenteto.CommonModelLibrary.Communication.Events
{
    /// <summary>
    /// Area 管理一组类型相同的事件
    /// </summary>
    public interface IStationEventContainer
    {
        string Name { get; }

        /// <summary>
        /// Area的事件
        /// </summary>
        List<AbstractStationEventBase> Events { get; }

        /// <summary>
        /// 添加一个通讯事件
        /// </summary>
        /// <param name="event_code"></param>
        /// <param name="device_type"></param>
        /// <returns></returns>
        AbstractStationEventBase AddStationEvent(CommunicateEventCode event_code, EnumCommunicationDevice device_type);
        
        /// <summary>
        /// 工厂模式构造事件
        /// </summary>
        /// <param name="event_code"></param>
        /// <param name="device_type"></param>
        /// <returns></returns>
        AbstractStationEventBase CreateStationEvent(CommunicateEventCode event_code, EnumCommunicationDevice device_type);

        /// <summary>
        /// 重新对事件进行排序(根据事件ID)优化存储的效率
        /// </summary>
        /// <returns></returns>
        List<AbstractStationEventBase> ReorderStationEvents(List<AbstractStationEventBase> list);
    }
}
