/*
 * Holds a snapshot of one motor axis's status, tied to the connection it came from. All status
 * values are settable properties, so one instance can be filled and refilled. CopyFrom takes every
 * status value from another snapshot. It keeps this instance's Connection, since that field is
 * readonly and never changes after construction.
 */
using System;

using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Communication.Transfer.MotionCard;

namespace Zenteto.CommonModelLibrary.Model.Args.Motion
{
    /// <summary>
    /// 馬達狀態發生改變時發出相關訊息
    /// 
    /// 修改為只有Forward用，透過IAbstractMotor 回報
    /// </summary>
    public class MotorStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 與馬達連線
        /// </summary>
        public readonly IConnection Connection;

        /// <summary>
        /// expander card軸數目
        /// </summary>
        public int AxisCount { get; set; }
        /// <summary>
        /// 軸號
        /// </summary>
        public ushort Axis { get; set; }
        /// <summary>
        /// 位置
        /// NaN:無資訊或發生問題
        /// </summary>
        public double Position { get; set; }
        /// <summary>
        /// 速度
        /// NaN:無資訊或發生問題
        /// </summary>
        public double Speed { get; set; }
        /// <summary>
        /// 軸狀態
        /// </summary>
        public EnumMotorAxisStatus AxisStatus { get; set; }
        /// <summary>
        /// 警報訊息
        /// </summary>
        public string AxisError { get; set; } = string.Empty;
        /// <summary>
        /// 警報狀態
        /// </summary>
        public bool AlarmStatus { get; set; }
        /// <summary>
        /// SVON狀態
        /// </summary>
        public bool SevonStatus { get; set; }
        /// <summary>
        /// 歸零狀態
        /// </summary>
        public bool HomeStatus { get; set; }
        /// <summary>
        /// 緊急停止狀態
        /// </summary>
        public bool EmgStatus { get; set; }
        /// <summary>
        /// 正向極限感測器2
        /// </summary>
        public bool FrontEndStatus { get; set; }
        /// <summary>
        /// 負向極限感測器2
        /// </summary>
        public bool BackEndStatus { get; set; }

        /// <summary>
        /// Only the connection is set here; until filled in, numeric values are 0 (Position and
        /// Speed too, not NaN), flags are false and AxisError is an empty string.
        /// </summary>
        public MotorStatusChangedEventArgs(IConnection connection)
        {
            this.Connection = connection;
        }

        public void CopyFrom(MotorStatusChangedEventArgs other)
        {
            // A null source leaves this snapshot unchanged instead of throwing.
            if(other == null)
            {
                return;
            }
            // AxisCount through AxisError are copied one by one, so a new status property needs
            // its own line here or it will not be carried over.
            this.AxisCount = other.AxisCount;
            this.Axis = other.Axis;
            this.Position = other.Position;
            this.Speed = other.Speed;
            this.AlarmStatus = other.AlarmStatus;
            this.SevonStatus = other.SevonStatus;
            this.HomeStatus = other.HomeStatus;
            this.EmgStatus = other.EmgStatus;
            this.FrontEndStatus = other.FrontEndStatus;
            this.BackEndStatus = other.BackEndStatus;
            this.AxisStatus = other.AxisStatus;
            this.AxisError = other.AxisError;
        }
    }
}
