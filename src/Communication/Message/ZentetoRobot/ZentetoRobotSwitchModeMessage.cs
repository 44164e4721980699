/*
 * Message asking the robot to switch to a machine mode, with an integer value whose meaning
 * depends on the mode. It is sent as command, sequence ID, numeric mode and value. CopyFrom copies
 * Mode and Value and then the base fields, and Clone builds a fresh instance and copies into it.
 * Both constructors fix the command to WM_ROBOT_SWITCH_MODE.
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
    [Description("机械手运行状态")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ZentetoRobotSwitchModeMessage : ZentetoRobotMessage
    {
        #region 通讯格式
        /// <summary>
        /// 11,SEQID,Mode,value
        /// </summary>
        #endregion

        /// <summary>
        /// 机械手状态
        /// </summary>
        [DataMember]
        [Description("机械手状态")]
        public virtual EnumMachineMode Mode { set; get; }

        /// <summary>
        /// 修改状态值（根据状态值具体意义）
        /// </summary>
        [DataMember]
        [Description("修改状态值")]
        public virtual int Value { set; get; }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotSwitchModeMessage() : base(EnumCommandMessage.WM_ROBOT_SWITCH_MODE)
        {

        }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotSwitchModeMessage(EnumMachineMode mode, int value) : base(EnumCommandMessage.WM_ROBOT_SWITCH_MODE)
        {
            // Mode and Value are stored without checks; their range is only limited by the ushort
            // and int formatting in ToString.
            Mode = mode;
            Value = value;
        }



        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {

            if (obj is ZentetoRobotSwitchModeMessage)
            {
                var msg = obj as ZentetoRobotSwitchModeMessage;
                this.Mode = msg.Mode;
                this.Value = msg.Value;
            }
            // Runs for any source type, so the base command and sequence ID are copied even when
            // the source is a different message.
            return base.CopyFrom(obj, deepclone);
        }


        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new ZentetoRobotSwitchModeMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }


        public override string ToString()
        {
            // Mode is cast to ushort, so the number is sent instead of the enum name. Example: a
            // mode whose value is 2 with Value 5 gives "Command,SEQID,2,5".
            return string.Format("{0},{1},{2},{3}",
                Command,       //0
                SequenceID,    //1
                (ushort)Mode,             //2
                Value);           //3
        }
    }
}
