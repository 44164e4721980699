/*
 * Carries a robot coordinate over a comma-separated text protocol. TryParse reads an axis count
 * and then the axis values from a split string array, choosing a point subtype by that count.
 * ToString writes the command, sequence ID, axis count and the point's own text back out. Clone
 * builds a default instance and hands it to CopyFrom, which replaces the coordinate with its Clone
 * result and then lets the base class copy its own fields.
 */
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Position;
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
    public class ZentetoRobotPositionMessage : ZentetoRobotMessage
    {
        #region 通讯格式
        /// <summary>
        /// 机器人坐标点通讯，指令解析：
        ///  接收：11,SEQID,0
        /// 
        ///  发送：11,SEQID,AxisCount,axis..
        /// </summary>
        #endregion

        /// <summary>
        /// 当前位置
        /// </summary>
        [DataMember]
        [Description("当前坐标")]
        public virtual Point Coordinate { set; get; }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotPositionMessage() :base(EnumCommandMessage.WM_ROBOT_GET_CURRENT_POSITION)
        {

        }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ZentetoRobotPositionMessage(EnumCommandMessage cmd) : base(cmd)
        {

        }

        /// <summary>
        /// The coordinate is cloned whatever deepclone says. It is replaced only when the source is
        /// this type and has a non-null coordinate; otherwise the current value stays. The base
        /// copy always runs, and its result is what gets returned.
        /// </summary>
        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {

            if (obj is ZentetoRobotPositionMessage)
            {
                var msg = obj as ZentetoRobotPositionMessage;
                if (msg.Coordinate != null)
                {
                    this.Coordinate = msg.Coordinate.Clone();
                }
            }
            return base.CopyFrom(obj, deepclone);
        }


        /// <summary>
        /// Starts from the parameterless constructor and relies on CopyFrom with deepclone true to
        /// bring over the coordinate and the base fields.
        /// </summary>
        public override AbstractTransferMessageBase Clone()
        {
            var tmp = new ZentetoRobotPositionMessage();
            tmp.CopyFrom(this, true);
            return tmp;
        }


        /// <summary>
        /// The offset must point at the axis-count field, and at least X and Y must follow it. For
        /// example, {"11","5","3","1.5","2","7"} with offset 2 gives a PointXYZ of (1.5, 2, 7). A
        /// count of zero or less returns success and leaves Coordinate as it was, possibly null.
        /// </summary>
        public virtual OperateResult TryParse(string[] data_array, int offset)
        {

            int axis_count = 0;
            if (!int.TryParse(data_array[offset++], out axis_count))
            {
                return new OperateResult(ProcessResultCode.MSG_PARSE_DATA_INVALID, $"invalid Axis count value:'{data_array[offset - 1]}'");
            }
            if (axis_count <= 0)
            {
                return OperateResult.CreateSuccessResult();
            }
            // Only counts of 2, 3, 4 and 6 are accepted. The subtype created here decides which of
            // the casts below succeed.
            switch (axis_count)
            {
                case 2:     this.Coordinate = new PointXY(); break;
                case 3:     this.Coordinate = new PointXYZ(); break;
                case 4:     this.Coordinate = new PointXYZR(); break;
                case 6:     this.Coordinate = new PointXYZABC(); break;
                default:
                    return new OperateResult(ProcessResultCode.MSG_INVALID_AXIS_COUNT, "Not support axis count:" + axis_count);
            }

            double axisValue = 0;
            // Each read advances offset first, so the error text uses offset - 1 to quote the
            // field that failed.
            if (!Double.TryParse(data_array[offset++], out axisValue))
            {
                return new OperateResult(ProcessResultCode.MSG_PARSE_DATA_INVALID, $"invalid Axis X value:'{data_array[offset - 1]}'");
            }
            (this.Coordinate as PointXY).X = axisValue;

            axisValue = 0;
            if (!Double.TryParse(data_array[offset++], out axisValue))
            {
                return new OperateResult(ProcessResultCode.MSG_PARSE_DATA_INVALID, $"invalid Axis Y value:'{data_array[offset - 1]}'");
            }
            (this.Coordinate as PointXY).Y = axisValue;

            // Z is read only when another field remains. If the count is 3 but only X and Y are
            // present, Z keeps its default and parsing still succeeds.
            if (data_array.Length > offset && axis_count >= 3)
            {
                axisValue = 0;
                if (!Double.TryParse(data_array[offset++], out axisValue))
                {
                    return new OperateResult(ProcessResultCode.MSG_PARSE_DATA_INVALID, $"invalid Axis Z value:'{data_array[offset - 1]}'");
                }
                (this.Coordinate as PointXYZ).Z = axisValue;
            }

            // R is read only for four-axis points, as the field after Z.
            if (data_array.Length > offset && axis_count == 4)
            {
                axisValue = 0;
                if (!Double.TryParse(data_array[offset++], out axisValue))
                {
                    return new OperateResult(ProcessResultCode.MSG_PARSE_DATA_INVALID, $"invalid Axis R value:'{data_array[offset - 1]}'");
                }
                (this.Coordinate as PointXYZR).R = axisValue;
            }

            // The remaining-length check covers only RX; RY and RZ are read directly after it in
            // that order.
            if (data_array.Length > offset && axis_count == 6)
            {
                axisValue = 0;
                if (!Double.TryParse(data_array[offset++], out axisValue))
                {
                    return new OperateResult(ProcessResultCode.MSG_PARSE_DATA_INVALID, $"invalid Axis RX value:'{data_array[offset - 1]}'");
                }
                (this.Coordinate as PointXYZABC).RX = axisValue;

                axisValue = 0;
                if (!Double.TryParse(data_array[offset++], out axisValue))
                {
                    return new OperateResult(ProcessResultCode.MSG_PARSE_DATA_INVALID, $"invalid Axis RY value:'{data_array[offset - 1]}'");
                }
                (this.Coordinate as PointXYZABC).RY = axisValue;

                axisValue = 0;
                if (!Double.TryParse(data_array[offset++], out axisValue))
                {
                    return new OperateResult(ProcessResultCode.MSG_PARSE_DATA_INVALID, $"invalid Axis RZ value:'{data_array[offset - 1]}'");
                }
                (this.Coordinate as PointXYZABC).RZ = axisValue;
            }
            return OperateResult.CreateSuccessResult();
        }

        /// <summary>
        /// A null coordinate is written with an axis count of 0, matching TryParse's path that
        /// leaves the coordinate unset. Otherwise the axis fields come from Coordinate.ToString().
        /// </summary>
        public override string ToString()
        {
            if (Coordinate == null)
                return string.Format("{0},{1},{2}", this.Command, this.SequenceID, 0);
            else
                return string.Format("{0},{1},{2},{3}", this.Command, this.SequenceID, Coordinate.AxisCount, Coordinate.ToString());

        }
    }
}
