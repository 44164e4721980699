/*
 * Stop message with no fields of its own. Copying and cloning only move the base command and
 * sequence ID. ToString adds a fixed trailing 0, giving "Command,SEQID,0".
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
    public class ZentetoRobotStopMessage : ZentetoRobotMessage
    {
        #region 通讯格式
        /// <summary>
        /// 机器人通讯，指令解析：
        ///   接收：12,SEQID,0
        ///   这个指令总是对应于 App CommandMessage -- WM_ROBOT_STOP
        /// </summary>
        #endregion

        public ZentetoRobotStopMessage():base(EnumCommandMessage.WM_ROBOT_STOP)
        {
        }


        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            // Nothing is type-specific here, so the copy is left entirely to the base.
            return base.CopyFrom(obj, deepclone);
        }


        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new ZentetoRobotStopMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }


        public override string ToString()
        {
            // The trailing 0 is a constant and does not come from any property.
            return string.Format("{0},{1},0", this.Command, this.SequenceID);
        }
    }
}
