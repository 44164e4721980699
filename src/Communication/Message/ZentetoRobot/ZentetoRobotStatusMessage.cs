/*
 * Message reporting a robot status and an accompanying integer value. It is sent as command,
 * sequence ID, numeric status and value. CopyFrom copies Status and Value before the base fields,
 * and Clone builds a new instance and copies into it. Both constructors fix the command to
 * WM_ROBOT_STATUS.
 */
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Model;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Message.ZentetoRobot
{
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("机械手通讯")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ZentetoRobotStatusMessage : ZentetoRobotMessage
    {
        #region 通讯格式
        /// <summary>
        /// 机器人坐标点通讯，指令解析：
        ///  接收：11,SEQID,Status,Value
        /// 
        /// 发送端收到时，状态处理指令总是：11，SEQID，ResultCode
        /// </summary>
        #endregion

        /// <summary>
        /// 机械手状态
        /// </summary>
        [DataMember]
        [Description("机械手状态")]
        public virtual EnumMachineStatus Status { set; get; }

        /// <summary>
        /// 修改状态值（根据状态值具体意义）
        /// </summary>
        [DataMember]
        [Description("修改状态值")]
        public virtual int Value { set; get; }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotStatusMessage():base(EnumCommandMessage.WM_ROBOT_STATUS)
        {

        }


        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotStatusMessage(EnumMachineStatus status, int value) : base(EnumCommandMessage.WM_ROBOT_STATUS)
        {
            // Neither Status nor Value is checked against a range here; both are passed through to
            // ToString as given.
            this.Status = status;
            this.Value = value;
        }


        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {

            if (obj is ZentetoRobotStatusMessage)
            {
                var msg = obj as ZentetoRobotStatusMessage;
                this.Status = msg.Status;
                this.Value = msg.Value;
            }
            // Runs for any source type, so a non-status source only updates the base fields.
            return base.CopyFrom(obj, deepclone);
        }


        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new ZentetoRobotStatusMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }


        public override string ToString()
        {
            // Status is cast to ushort, so the line carries its number instead of its name.
            // Example: a status whose value is 3 with Value 100 gives "Command,SEQID,3,100".
            return string.Format("{0},{1},{2},{3}",
                 this.Command,       //0
                 this.SequenceID,    //1
                 (ushort)this.Status,             //2
                 this.Value);           //3
        }
    }
}
