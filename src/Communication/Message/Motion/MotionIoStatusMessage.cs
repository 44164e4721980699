using System;
using System.Collections.Generic;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Attr;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Message.Motion
{
	/// <summary>
	/// 运动板卡IO数据请求消息
	/// </summary>
	[Serializable]
	[DataContract]
	public class MotionIoStatusMessage : AbstractTransferMessageBase
	{
		/// <summary>
		/// 输入，输出,默认输入
		/// </summary>
		public bool Input { get; set; }

		/// <summary>
		/// it key is io point,value is status (true on,false off)
		/// </summary>
		public Dictionary<UInt16, bool> Value
		{
			get;
			set;
		}

        /// <summary>
        /// default
        /// 默认读取IO状态
        /// </summary>
		public MotionIoStatusMessage()
		{
			Value = new Dictionary<ushort, bool>();
            Input = true;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="seqID"></param>
        public MotionIoStatusMessage(int seqID) : base(seqID)
        {
            Value = new Dictionary<ushort, bool>();
            Input = true;
        }

        /// <summary>
        /// Copy constructor. this() first sets an empty Value and Input = true, so a source of
        /// another message type leaves those defaults in place.
        /// </summary>
        public MotionIoStatusMessage(AbstractTransferMessageBase other)
            : this()
        {
            CopyFrom(other, true);
        }

        /// <summary>
        /// 复制内容到当前对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone"></param>
        /// <returns></returns>
        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj == null)
                return false;

            if (obj is MotionIoStatusMessage)
            {
                MotionIoStatusMessage src = (obj as MotionIoStatusMessage);
                this.Input = src.Input;
                // A shallow copy shares one dictionary between both messages, while a deep copy
                // builds a new one. A null source Value stays null either way.
                this.Value = (deepclone && src.Value != null) ? new Dictionary<ushort, bool>(src.Value) : src.Value;
            }
            return base.CopyFrom(obj, deepclone);
        }

        /// <summary>
        /// copy object
        /// </summary>
        public override AbstractTransferMessageBase Clone()
        {
            // Always a deep copy, made through the copy constructor.
            return new MotionIoStatusMessage(this);
        }
    }
}
