/*
 * Models a fixed-size machine command of three 16-bit words (machine mode, machine status and a
 * free ushort value) and moves it to and from a byte buffer. ContentByteCount is a constant 6, and
 * encode and decode both check the buffer length against it before touching the buffer. There is
 * no nested content to create or attach, so the constructor does no setup. Decoding goes through
 * the property setters, so each field that changes raises a change notification.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Model;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Drawing.Design;
using Zenteto.CommonModelLibrary.Machine;
using Newtonsoft.Json;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using DesignOnlyAttribute = Zenteto.CommonModelLibrary.Attr.DesignOnlyAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// 机器指令结构体
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(Zenteto.CommonModelLibrary.Communication.Content.MessageContentTypeConverter))]
    [JsonObject(MemberSerialization.OptOut)]
    public class MachineCommandContent
        : AbstractMessageContentBase
        , IBinaryEncoder
        , IBinaryDecoder
    {
        #region Property
        /// <summary>
        /// 按字节为单位，计算数据帧的长度
        /// </summary>
        /// <returns>按字节为单位，返回数据帧的长度</returns>
        [DataMember]
        [Category("Design")]
        [Description("数据长度, 单位为字节")]
        [DisplayName("StringResources.Language.ContentByteCount")]
        [XmlAttribute]
        [JsonIgnore]
        [OrderIndex(110)]
        [DefaultSize(0)]
        [ReadOnly(true,true)]
        [DesignOnly(true)]
        public override
            int ContentByteCount 
        { 
            get
            {
                // Three ushort words at 2 bytes each give a fixed 6 bytes, whatever values are
                // held.
                return Marshal.SizeOf(typeof(ushort)) * 3;
            } 
        }


        /// <summary>
        /// 机器工作模式
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("数值参考附录中的 MachineMode ")]
        [DisplayName("运行模式")]
        [OrderIndex(200)]
        [DefaultSize(2)]
		public virtual
			EnumMachineMode MachineMode
		{
			get { return mMachineMode; }
			set {
				// Notifies only on a real change, and CallerMemberName supplies "MachineMode" as
				// the name.
				if (mMachineMode != value) {
					EnumMachineMode oldvalue = mMachineMode;
					mMachineMode = value;
					NotifyPropertyChanged(oldvalue, value) ;
				}
			}
		}
		/// <summary>
		/// Mode starts as Normal, while status and value start at their zero defaults.
		/// </summary>
		private EnumMachineMode mMachineMode = EnumMachineMode.Normal;


        /// <summary>
        /// 机器工作状态
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("数值参考附录中的 MachineStatus ")]
        [DisplayName("运行状态")]
        [OrderIndex(201)]
        [DefaultSize(2)]
		public virtual
			EnumMachineStatus MachineStatus
		{
			get { return mMachineStatus; }
			set {
				if (mMachineStatus != value) {
					EnumMachineStatus oldvalue = mMachineStatus;
					mMachineStatus = value;
					NotifyPropertyChanged(oldvalue, value) ;
				}
			}
		}
		private EnumMachineStatus mMachineStatus;


		
        /// <summary>
        /// 自定义参数, ushort 型数据类型
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("自定义参数, ushort 型数据类型")]
        [DisplayName("自定义参数")]
        [OrderIndex(202)]
		public virtual
			ushort MachineStatusValue
		{
			get { return mMachineStatusValue; }
			set {
				if (mMachineStatusValue != value) {
					ushort oldvalue = mMachineStatusValue;
					mMachineStatusValue = value;
					NotifyPropertyChanged(oldvalue, value) ;
				}
			}
		}
		private ushort mMachineStatusValue;
        #endregion Property

        #region Functions
        /// <summary>
        /// Initializes a new instance of the <see cref="MachineCommandContent"/> class.
        /// </summary>
        public MachineCommandContent()

        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MachineCommandContent"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public MachineCommandContent(AbstractMessageContentBase other)
            :this()
        {
            // Makes a deep copy of the given content; a source of another type only has its base
            // part copied.
            this.CopyFrom(other, true);
        }


        /// <summary>
        /// 深层克隆对象
        /// </summary>
        /// <returns>克隆副本</returns>
        public override AbstractMessageContentBase Clone()
        {
            // Clone builds a new instance through the copy constructor with deepclone true.
            return new MachineCommandContent(this);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // Enum values print by name when defined and as their number otherwise.
            return string.Format("{0},{1},{2}", MachineMode, MachineStatus, MachineStatusValue);
        }

        /// <summary>
        /// Copies from.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="deepclone">if set to <c>true</c> [deepclone].</param>
        public override bool CopyFrom( AbstractMessageContentBase obj, bool deepclone)
        {
            // A null source returns false without copying anything.
            if (obj == null) { return false; }
			if(obj is MachineCommandContent )
			{
                MachineCommandContent tObj = obj as MachineCommandContent;
			    // These fields are set directly before the base copy, so no notifications fire.
			    // The base copy's result is what the method returns.
			    mMachineMode = tObj.MachineMode;
			    mMachineStatus = tObj.MachineStatus;
			    mMachineStatusValue = tObj.MachineStatusValue;
			}

            return base.CopyFrom(obj, deepclone);
        }
        #endregion Functions

        #region IBinary
        /// <summary>
        /// <see cref="IBinaryEncoder.TryBinaryEncode(byte[], ref int, int)"/>
        /// </summary>
        public virtual
            int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int contentByteCount = ContentByteCount;
            // For example, a length of 5 is below the 6 required and throws OutOfMemoryException
            // before anything is written.
            if (length < contentByteCount)
                throw new System.OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + contentByteCount);

            // Enums are cast to ushort and written in a fixed order: mode, then status, then
            // value. Each WriteWord advances offset by one word.
            WriteWord(buffer, ref offset, (ushort)MachineMode);
            WriteWord(buffer, ref offset, (ushort)MachineStatus);
            WriteWord(buffer, ref offset, MachineStatusValue);
            return contentByteCount;
        }

        /// <summary>
        /// <see cref="IBinaryDecoder.TryBinaryDecode(byte[], ref int, int)"/>
        /// </summary>
        public virtual
            int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int contentByteCount = ContentByteCount;
            if (length < contentByteCount)
                throw new System.OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + contentByteCount);

            // The setters are used here, so changed values notify. The enum casts do not check for
            // defined members, so an unknown code is kept as its raw number.
            MachineMode = (EnumMachineMode)ReadWord(buffer, ref offset, length);
            MachineStatus = (EnumMachineStatus)ReadWord(buffer, ref offset, length);
            MachineStatusValue = ReadWord(buffer, ref offset, length);
            // Always returns the fixed 6, however much of length remains.
            return contentByteCount;
        } 
        #endregion IBinary
    }
}
