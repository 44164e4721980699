/*
 * Base for robot messages exchanged as comma-separated text starting with a command byte and a
 * sequence ID. Command defaults to 11. Both command-taking constructors accept only values 10 to
 * 19 inclusive and throw ArgumentOutOfRangeException otherwise. Every subclass shown passes an
 * EnumCommandMessage value, so that value must fall within this range. Subclasses add their own
 * fields, copy them in CopyFrom before calling this CopyFrom, and format them in ToString.
 */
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
    public abstract class ZentetoRobotMessage : AbstractTransferMessageBase
    {
        #region 机械手通讯
        public enum EnumCommandCode : byte
        {
            NON = 0,

            /// <summary>
            /// 发送指令"11,SEQID,1" 至机械手，机械手返回：
            ///  11,SEQID,SysStatus
            /// </summary>
            RDY = 1,

            /// <summary>
            /// 发送指令"11,SEQID,2" 至机械手，机械手返回：
            ///  11,SEQID,VersionID
            /// </summary>
            VER = 2,


            /// <summary>
            /// 发送指令"11,SEQID,3,AxisCount,AxisData" 至机械手，机械手解析消息立即返回结果：
            ///   11,SEQID,ResultCode
            /// </summary>
            MMV = 3,

            /// <summary>
            /// 发送指令"11,SEQID,4" 至机械手，机械手解析消息立即返回结果：
            ///    11,SEQID,ResultCode
            ///    8
            /// </summary>
            STP = 4,

            /// <summary>
            /// 发送指令"11,SEQID,5" 至机械手，机械手解析消息返回当前位置
            ///     11,SEQID,AxisCount,AxisData
            /// </summary>
            CUR = 5,

            /// <summary>
            /// 发送指令"11,SEQID,6,AxisCount,AxisData" 至机械手，机械手解析消息返回通讯结果
            ///     11,SEQID,ResultCode
            ///     8
            /// </summary>
            POS = 6,
        }
        #endregion

        /// <summary>
        /// 消息类型
        /// </summary>
        [DataMember]
        [Description("消息类型")]
        public virtual byte Command { set; get; } = 11;



        /// <summary>
        /// 构造缺省实例
        /// </summary>
        /// <param name="seqID"></param>
        public ZentetoRobotMessage(int seqID = 0) : base(seqID)
        {

        }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotMessage(byte cmd, int seqID = 0):base(seqID)
       {
            // Example: cmd 9 or 20 throws, while 10 and 19 are accepted.
            if (cmd < 10 || cmd > 19)
            {
                throw new ArgumentOutOfRangeException("invalid command value:" + cmd);
            }
            Command = cmd;
        }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotMessage(EnumCommandMessage cmd, int seqID = 0) : base(seqID)
        {
            // Casting to uint also rejects negative enum values; for example, -1 becomes
            // 4294967295, which is above 19.
            if( (uint)cmd < 10 || (uint)cmd > 19)
            {
                throw new ArgumentOutOfRangeException("invalid command value:" + cmd);
            }
            // The range check has already limited the value to 10..19, so the narrowing to byte
            // keeps it unchanged.
            Command = (byte)cmd;
        }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotMessage(ZentetoRobotMessage other) : this(0)
        {
            // this(0) first sets the default Command 11 and sequence ID 0; CopyFrom then
            // overwrites them from other.
            this.CopyFrom(other, true);
        }




        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj == null) return false;

            // For a source that is not a robot message, Command keeps its current value and only
            // the base fields are copied.
            if (obj is ZentetoRobotMessage)
            {
                var msg = obj as ZentetoRobotMessage;
                Command = msg.Command;
            }
            return base.CopyFrom(obj, deepclone);
        }

        /// <summary>
        /// 操作是否成功
        /// </summary>
        /// <returns></returns>
        public virtual bool IsSuccess()
        {
            // Defaults to false; only a subclass override can report success.
            return false;
        }

    }
}
