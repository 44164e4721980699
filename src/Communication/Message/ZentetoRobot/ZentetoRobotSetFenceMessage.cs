/*
 * Message that carries the index of an inner fence point together with the coordinate inherited
 * from ZentetoRobotPositionMessage. CopyFrom copies the index and then the base position fields.
 * Clone builds a new instance and copies into it. ToString writes command, sequence ID, index,
 * axis count and axis data as one comma-separated line.
 */
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Position;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;

namespace Zenteto.CommonModelLibrary.Communication.Message.ZentetoRobot
{
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("机械手通讯")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ZentetoRobotSetFenceMessage : ZentetoRobotPositionMessage
    {
        #region 通讯格式
        /// <summary>
        ///  结构：为  11,SEQID,Internal_PointIndex,内部点设置
        /// </summary>
        #endregion


        [DataMember]
        [Description("围栏设置点序号")]
        public virtual int InnerPointIndex { set; get; } = 0;

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotSetFenceMessage() :base(EnumCommandMessage.WM_ROBOT_SET_INNER_POSITION_FENCE )
        {

        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {

            if (obj is ZentetoRobotSetFenceMessage)
            {
                var msg = obj as ZentetoRobotSetFenceMessage;
                this.InnerPointIndex = msg.InnerPointIndex;
            }
            // Runs even when the source is not a fence message, so only the base fields come
            // across in that case.
            return base.CopyFrom(obj, deepclone);
        }


        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new ZentetoRobotSetFenceMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }

        public override string ToString()
        {
            var buf = new StringBuilder();
            // Example: index 2 with no coordinate gives "Command,SEQID,2,0", where the final 0 is
            // the axis count.
            buf.AppendFormat("{0},{1},{2},", this.Command, this.SequenceID, this.InnerPointIndex);
            if (Coordinate == null)
            {
                buf.Append("0");
            }
            else
            {
                // The axis count comes before the coordinate's own text, so the receiver knows how
                // many axis values follow.
                buf.AppendFormat("{0},{1}", this.Coordinate.AxisCount, this.Coordinate.ToString());
            }

            return buf.ToString();
        }
    }
}
