/*
 * Message carrying a list of inner point indices together with the coordinate inherited from
 * ZentetoRobotPositionMessage. CopyFrom copies the list contents into this instance's own list and
 * then hands over to the base copy. Clone builds a fresh instance and copies into it. ToString
 * lays the fields out as command, sequence ID, point count, points, axis count and axis data.
 */
using Zenteto.CommonModelLibrary.Model;
using System;
using System.Collections.Generic;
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
    public class ZentetoRobotMoveToInnerPositionMessage : ZentetoRobotPositionMessage
    {
        #region 通讯格式
        /// <summary>
        /// 机器人运行指令，对应于 ZentetoRobotPositionMessage 的 Coordinate
        ///   Command,SEQID,PointCount,PointList,AxisCount,AxisData
        /// </summary>
        #endregion

        [DataMember]
        [Description("列表坐标值")]
        public virtual List<int> InnerPointList { set; get; } = new List<int>();

        public ZentetoRobotMoveToInnerPositionMessage():base(EnumCommandMessage.WM_ROBOT_MOVETO_INNER_POSITION)
        {
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {

            if (obj is ZentetoRobotMoveToInnerPositionMessage)
            {
                var msg = obj as ZentetoRobotMoveToInnerPositionMessage;
                // Clearing first keeps repeated copies from adding up. AddRange copies the
                // elements, so later edits to the source list do not affect this message.
                InnerPointList.Clear();
                if (msg.InnerPointList != null && msg.InnerPointList.Count > 0 )
                {
                    InnerPointList.AddRange(msg.InnerPointList);
                }
            }
            // Runs for any source type, so the base position fields are copied even when the
            // source has no point list.
            return base.CopyFrom(obj, deepclone);
        }


        public override AbstractTransferMessageBase Clone()
        {
            // A new instance gets the WM_ROBOT_MOVETO_INNER_POSITION command from its constructor;
            // CopyFrom then overwrites it with this message's values.
            var tmp = new ZentetoRobotMoveToInnerPositionMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }


        public override string ToString()
        {
            var buf = new StringBuilder();
            buf.AppendFormat("{0},{1},", this.Command, this.SequenceID);
            // Example: points [3,5] append "2,3,5,"; a null or empty list appends "0,0,", a zero
            // count followed by a 0 placeholder.
            if (this.InnerPointList != null && this.InnerPointList.Count > 0 )
            {
                buf.AppendFormat("{0},{1},",
                this.InnerPointList.Count,
                string.Join(",", this.InnerPointList));
            }
         else
            {
                buf.Append("0,0,");
            }


            // With no coordinate, a single axis count of 0 ends the message and no axis data
            // follows.
            if (Coordinate == null)
            {
                buf.AppendFormat("0");
            }
            else
            {
                buf.AppendFormat("{0},{1}", this.Coordinate.AxisCount, this.Coordinate.ToString());
            }

            return buf.ToString();
        }
    }
}
