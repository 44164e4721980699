/*
 * Holds one network client of an automation device: its name, a callback interface and a
 * dictionary of extra client values, with equality based only on the name.
 */
using System;
using System.Collections.Generic;

namespace Zenteto.CommonModelLibrary.Machine.Data.Sync
{
    /// <summary>
    /// 自动化设备的网络客户端信息
    /// </summary>
    [Serializable]
    public class SyncMachineDataClientInfo
    {
        /// <summary>
        /// 自动化设备的网络客户端
        /// </summary>
        public virtual string Name { get; set; }
        /// <summary>
        /// 网络通讯的回调接口
        /// </summary>
        public IShareMachineCustomDataClientCallbackApi CallbackApi { get; set; }
        /// <summary>
        /// 其它需要传递的客户定义的值
        /// </summary>
        public virtual Dictionary<string, Object> CustomValue { get; set; }


        public SyncMachineDataClientInfo()
        {
        }

        public SyncMachineDataClientInfo(string client_id, IShareMachineCustomDataClientCallbackApi listener, Dictionary<string, Object> value)
        {
            this.Name = client_id;
            this.CallbackApi = listener;
            this.CustomValue = value;
        }

        /// <summary>
        /// Two instances are equal when their names match ignoring case, e.g. "Line1" and "LINE1",
        /// and two null names also count as equal; any object of another type falls back to
        /// reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SyncMachineDataClientInfo)
            {
                const bool ignoreCase = true;
                if (string.Compare(this.Name, (obj as SyncMachineDataClientInfo).Name, ignoreCase) == 0)
                {
                    return true;
                }
                return false;
            }
            return base.Equals(obj);
        }

    }
}
