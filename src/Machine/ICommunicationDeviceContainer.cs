using System.Collections.Generic;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Profile;

namespace Zenteto.CommonModelLibrary.Machine
{
    /// <summary>
    /// 拥有通讯设备的容器(例如一个机台工站)的设备查询
    /// </summary>
    public interface ICommunicationDeviceContainer
    {
        /// <summary>
        /// 是否包含指定名称的设备
        /// </summary>
        bool ContainDeviceByName(string name);

        /// <summary>
        /// 获取第一个指定类型的设备配置
        /// </summary>
        AbstractCommunicationProfile GetDeviceProfile(EnumCommunicationDevice device_type);

        /// <summary>
        /// 指定类型的设备是否存在并启用
        /// </summary>
        bool ContainDevice(EnumCommunicationDevice device_type);

        /// <summary>
        /// 所有设备类型的组合值
        /// </summary>
        int GetStationSupportDevice();

        /// <summary>
        /// 获取第一个指定类型的设备名称
        /// </summary>
        string GetDeviceName(EnumCommunicationDevice device_type);

        /// <summary>
        /// 把设备配置的副本加入列表
        /// </summary>
        void ListDevices(List<AbstractCommunicationProfile> list, EnumCommunicationDevice filterdevice = EnumCommunicationDevice.Unkown);
    }
}
