using System;
using System.Runtime.InteropServices;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.Data.Events
{
    /// <summary>
    /// 机台自定义事件的类型
    /// </summary>
    public enum EnumMachineEventType
    {
        /// <summary>16位整数</summary>
        CustomShort,
        /// <summary>32位整数</summary>
        CustomInteger,
        /// <summary>64位整数</summary>
        CustomLong,
        /// <summary>字符串</summary>
        CustomString,
        /// <summary>字节数组</summary>
        CustomBytes,
    }

    /// <summary>
    /// 机台自定义事件的配置: 名称、类型、PLC地址偏移和数据格式
    /// </summary>
    [Serializable]
    public class MachineEventProfile
    {
        /// <summary>
        /// 事件名称
        /// </summary>
        public virtual string Name { get; set; } = string.Empty;

        /// <summary>
        /// 事件类型
        /// </summary>
        public virtual EnumMachineEventType EventType { get; set; }

        /// <summary>
        /// 在PLC数据块中的字节偏移
        /// </summary>
        public virtual ushort PlcAddressOffset { get; set; }

        /// <summary>
        /// 数据格式
        /// </summary>
        public virtual EnumCommunicateDataFormat DataFmt { get; set; } = EnumCommunicateDataFormat.Default;
    }

    /// <summary>
    /// 带数据长度的自定义事件配置(字符串、字节数组)
    /// </summary>
    [Serializable]
    public class MachineCustomEventDataSizeProfile : MachineEventProfile
    {
        /// <summary>
        /// 数据长度, 单位为字节
        /// </summary>
        public virtual int DataSize { get; set; }
    }

    /// <summary>
    /// 机台自定义事件: 从PLC数据块解析数值, 通过 RequestWrite 把数值写回PLC
    /// </summary>
    [Serializable]
    public abstract class AbstractMachineEventInfo
    {
        /// <summary>
        /// 事件类型
        /// </summary>
        public abstract EnumMachineEventType EventType { get; }

        /// <summary>
        /// 事件名称
        /// </summary>
        public virtual string Name { get; set; } = string.Empty;

        /// <summary>
        /// 在PLC数据块中的字节偏移
        /// </summary>
        public virtual ushort PlcAddressOffset { get; set; }

        /// <summary>
        /// 在PLC数据块中占用的字节数
        /// </summary>
        public virtual ushort PlcDataSize { get; set; }

        /// <summary>
        /// 数据格式
        /// </summary>
        public virtual EnumCommunicateDataFormat DataFmt { get; set; } = EnumCommunicateDataFormat.Default;

        /// <summary>
        /// 请求写PLC: 字地址偏移, 数据, 说明
        /// </summary>
        [field: NonSerialized]
        public Action<ushort, byte[], string> RequestWrite { get; set; }

        protected AbstractMachineEventInfo()
        {
        }

        protected AbstractMachineEventInfo(MachineEventProfile profile)
        {
            if (profile != null)
            {
                this.Name = profile.Name;
                this.PlcAddressOffset = profile.PlcAddressOffset;
                this.DataFmt = profile.DataFmt;
            }
        }

        /// <summary>
        /// 复制事件的配置和写回调
        /// </summary>
        public virtual void CopyFrom(AbstractMachineEventInfo obj)
        {
            if (obj == null)
            {
                return;
            }
            this.Name = obj.Name;
            this.PlcAddressOffset = obj.PlcAddressOffset;
            this.PlcDataSize = obj.PlcDataSize;
            this.DataFmt = obj.DataFmt;
            this.RequestWrite = obj.RequestWrite;
        }

        /// <summary>
        /// 克隆事件
        /// </summary>
        public abstract object Clone();

        /// <summary>
        /// 从PLC数据中解析数值
        /// </summary>
        /// <returns>数值改变返回true</returns>
        public abstract bool Parse(byte[] buffer, ref int offset, int length);

        /// <summary>
        /// 请求把PLC中的数值清零
        /// </summary>
        public abstract void RequestReset();
    }

    /// <summary>
    /// 带数值的机台自定义事件
    /// </summary>
    [Serializable]
    public abstract class MachineGeneralObjectEventInfo<T> : AbstractMachineEventInfo
    {
        /// <summary>
        /// 当前数值
        /// </summary>
        public virtual T Value { get; set; }

        protected MachineGeneralObjectEventInfo()
        {
            this.PlcDataSize = defaultDataSize();
        }

        protected MachineGeneralObjectEventInfo(MachineEventProfile profile)
            : base(profile)
        {
            this.PlcDataSize = defaultDataSize();
        }

        private static ushort defaultDataSize()
        {
            return typeof(T).IsPrimitive ? (ushort)Marshal.SizeOf(typeof(T)) : (ushort)0;
        }

        /// <summary>
        /// 复制事件; 数值类型和字符串的数值一起复制
        /// </summary>
        public override void CopyFrom(AbstractMachineEventInfo obj)
        {
            base.CopyFrom(obj);
            var other = obj as MachineGeneralObjectEventInfo<T>;
            if (other != null && (typeof(T).IsValueType || typeof(T) == typeof(string)))
            {
                this.Value = other.Value;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}({1}):{2}", Name, EventType, Value);
        }
    }
}
