/*
 * Reply message that carries a ProcessResultCode and prints as command, sequence ID and numeric
 * result code. Its copy and clone follow the same pattern as the other robot messages: copy this
 * type's field, then the base fields.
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
    [Description("机械手通讯自定义数据")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ZentetoRobotResponseResultMessage : ZentetoRobotMessage
    {
        #region 通讯格式
        /// <summary>
        /// 结构：为  11,SEQID,返回的返回值。
        /// </summary>
        #endregion

        [DataMember]
        [Description("返回消息处理结果")]
        public virtual ProcessResultCode ResultCode { set; get; }

        /// <summary>
        /// Uses WM_ROBOT_CUSTOM_COMMAND as its command, and its value must lie within the base
        /// constructor's 10..19 range.
        /// </summary>
        public ZentetoRobotResponseResultMessage() : base(EnumCommandMessage.WM_ROBOT_CUSTOM_COMMAND)
        {
        }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotResponseResultMessage(EnumCommandMessage cmd, ProcessResultCode value) : base(cmd)
        {
            ResultCode = value;
        }



        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {

            if (obj is ZentetoRobotResponseResultMessage)
            {
                var msg = obj as ZentetoRobotResponseResultMessage;
                this.ResultCode = msg.ResultCode;
            }
            // Runs for any source, so the command and sequence ID are copied even when the source
            // is another message type.
            return base.CopyFrom(obj, deepclone);
        }


        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new ZentetoRobotResponseResultMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }


        public override string ToString()
        {
            // The ushort cast prints the code's number instead of its enum name.
            return string.Format("{0},{1},{2}", Command, SequenceID, (ushort)ResultCode );
        }
    }
}
