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
    [Description("机械手通讯自定义指令")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ZentetoRobotCustomMessage : ZentetoRobotMessage
    {
        #region 通讯格式
        /// <summary>
        /// 机器人通讯，自定义指令：
        ///   19,SEQID,Text
        ///   这个指令总是对应于 App CommandMessage -- WM_ROBOT_CUSTOM_COMMAND
        /// </summary>
        #endregion

        /// <summary>
        /// 自定义指令文本
        /// </summary>
        [DataMember]
        [Description("自定义指令文本")]
        public virtual string Text { set; get; }

        public ZentetoRobotCustomMessage() : this(string.Empty)
        {
        }

        public ZentetoRobotCustomMessage(string text) : base(EnumCommandMessage.WM_ROBOT_CUSTOM_COMMAND)
        {
            this.Text = text;
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj is ZentetoRobotCustomMessage)
            {
                this.Text = (obj as ZentetoRobotCustomMessage).Text;
            }
            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new ZentetoRobotCustomMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }

        public override string ToString()
        {
            return string.Format("{0},{1},{2}", this.Command, this.SequenceID, this.Text);
        }
    }
}
