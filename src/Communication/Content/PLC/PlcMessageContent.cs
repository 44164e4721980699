/*
 * Frames one PLC message as a two-byte sequence ID, a two-byte event code and a nested payload
 * content, and encodes and decodes the fields in that order. ContentByteCount is 4 plus the
 * payload size, and both directions require an EventCode other than None. Decoding compares the
 * received event code with the configured one. Only when the received sequence ID differs does it
 * store the new ID and stamp the change and decode times; encoding stamps the encode time.
 * CopyFrom, the constructors and the Value setter keep the payload present or assigned, attached
 * to this object and on the same DataFmt.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Newtonsoft.Json;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.Logging;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content.PLC {
    [Serializable]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class PlcMessageContent
        : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder {

        #region Constructor
        /// <summary>
        /// The default format is SwapOrder.
        /// </summary>
        public PlcMessageContent()
            : this (EnumCommunicateDataFormat.SwapOrder)
        {
        }

        /// <summary>
        /// Starts with a ResultCodeContent payload, sequence ID 0 and event code None. EventCode
        /// must be set before TryBinaryEncode or TryBinaryDecode, because both throw while it is
        /// None.
        /// </summary>
        protected PlcMessageContent(EnumCommunicateDataFormat data_format)
            : base(data_format) {
            this.SequenceID = 0;
            this.mEventCode = CommunicateEventCode.None;
            this.mValue = new ResultCodeContent(data_format);
            this.mValue.CheckAndInitialize(this);
            this.LastDecodeTimeTicks = 0;
            this.LastEncodeTimeTicks = 0;
        }

        /// <summary>
        /// Starts from the defaults and then deep-copies other; Clone uses this constructor.
        /// </summary>
        protected PlcMessageContent(PlcMessageContent other)
            :this()
        {
            this.CopyFrom(other, true);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Copies the sequence ID, event code and all three timestamps. For the payload there are
        /// four cases. A null payload in other gives a fresh ResultCodeContent. A deep copy clones
        /// other's payload. A shallow copy with an existing payload copies into that same instance.
        /// Otherwise this object shares other's payload object.
        /// </summary>
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone) {
            if (obj == null)
                return false;

            var result = base.CopyFrom(obj, deepclone);

            if(obj is PlcMessageContent) {
                var other = obj as PlcMessageContent;
                this.SequenceID = other.SequenceID;
                this.mEventCode = other.mEventCode;
                this.LastDecodeTimeTicks = other.LastDecodeTimeTicks;
                this.LastEncodeTimeTicks = other.LastEncodeTimeTicks;
                this.LastChangedTimeTicks = other.LastChangedTimeTicks;
                if(other.mValue == null) {
                    mValue = new ResultCodeContent(DataFmt);
                    this.mValue.CheckAndInitialize(this);
                    return result;
                }
                if(deepclone) {
                    this.mValue = other.mValue.Clone();
                    this.mValue.CheckAndInitialize(this);
                    return result;
                }
                if(this.mValue != null) {
                    this.mValue.CopyFrom(other.mValue, false);
                    return result;
                }
                this.mValue = other.mValue;
                this.mValue.CheckAndInitialize(this);
                return result;
            }
            return result;
        }

        public override AbstractMessageContentBase Clone() {
            return new PlcMessageContent(this);
        }

        /// <summary>
        /// Joins the sequence ID, the event code and the payload text with commas.
        /// </summary>
        public override string ToString() {
            return string.Format("{0},{1},{2}", this.SequenceID, this.mEventCode, this.mValue.ToString());
        }

        /// <summary>
        /// Creates a ResultCodeContent if no payload exists, then always passes this object to the
        /// payload's CheckAndInitialize.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent) {
            base.CheckAndInitialize(obj_parent);
            if (mValue == null)
                mValue = new ResultCodeContent(DataFmt);
            this.mValue.CheckAndInitialize(this);
        }

        /// <summary>
        /// Passes the new DataFmt to the payload before the base notification, so header and
        /// payload use one format.
        /// </summary>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] String propertyName = "") {
            if (string.Compare(propertyName, "DataFmt", true) == 0 && this.Value != null) {
                this.Value.DataFmt = this.DataFmt;
            }
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }
        #endregion

        #region IBinaryEncoder and IBinaryDecoder
        /// <summary>
        /// Writes the sequence ID and the event code as words, then the payload right after them.
        /// The byte counts are summed and must equal ContentByteCount, or a DataMisalignedException
        /// is raised. Example: a 10-byte payload gives 2 + 2 + 10 = 14. The encode time is stamped
        /// only after the check passes.
        /// </summary>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length) {
            if (this.EventCode == CommunicateEventCode.None) {
                throw new ArgumentException("Invalid EventCode." + this.EventCode.ToString());
            }
            int total = this.ContentByteCount;
            if (length < total) {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + total);
            }
            int fmt_ret = 0;
            fmt_ret += this.WriteWord(buffer, ref offset, this.SequenceID);
            fmt_ret += this.WriteWord(buffer, ref offset, (ushort)this.EventCode);

            if(this.mValue != null) {
                fmt_ret += (this.mValue as IBinaryEncoder).TryBinaryEncode(buffer, ref offset, length);
            }
            if (fmt_ret != total) {
                throw new DataMisalignedException("Format.length:" + fmt_ret + " not equal to ContentByteCount:" + total);
            }
            this.LastEncodeTimeTicks = DateHelper.UtcNow.Ticks;
            return total;
        }

        /// <summary>
        /// The strict form throws when the received event code does not match EventCode.
        /// </summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length) {
            return TryBinaryDecode(buffer, ref offset, length, false);
        }

        /// <summary>
        /// With ignore_event_code true, a mismatch is only logged and decoding continues into the
        /// payload.
        /// </summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length, bool ignore_event_code) {
            if (this.EventCode == CommunicateEventCode.None) {
                throw new ArgumentException("Invalid EventCode:" + this.EventCode);
            }
            int total = this.ContentByteCount;
            if (length < total) {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + total);
            }

            var tmp_sequence_id = this.ReadWord(buffer, ref offset, length);
            // Only the low byte of the second word is kept as the event code.
            var tmp_event_code = (CommunicateEventCode)(byte)(this.ReadWord(buffer, ref offset, length));
            // The payload is given its own size, which is the total minus the 4 header bytes.
            var tmp_value_length = total - 4;
            if(tmp_event_code != this.EventCode) {
                LoggerFactory.ForContext(this.GetType().Name).FormErrorf("{0} Plc's EventCode:{1} != {2}, ignore_event_code:{3}", this.Name, tmp_event_code, this.EventCode, ignore_event_code);
                if(!ignore_event_code) {
                    throw new FormatException("Plc's EventCode:" + tmp_event_code + " not equal to user configure:" + this.EventCode);
                }
            }

            if(this.mValue != null) {
                tmp_value_length = (this.mValue as IBinaryDecoder).TryBinaryDecode(buffer, ref offset, tmp_value_length);
            }
            // The payload has already been decoded at this point, so its values update even when
            // the ID is the same. Only a new sequence ID moves LastChangedTimeTicks and
            // LastDecodeTimeTicks; a repeated frame with the same ID leaves both times as they
            // were.
            if(tmp_sequence_id != this.SequenceID) {
                this.SequenceID = tmp_sequence_id;
                this.LastChangedTimeTicks = DateHelper.UtcNow.Ticks;
                this.LastDecodeTimeTicks = DateHelper.UtcNow.Ticks;
            }
            return total;
        }
        #endregion

        #region Properties
        #region Design
        [DataMember]
        [DisplayName("名称")]
        [Category("Design")]
        [XmlAttribute]
        [OrderIndex(120)]
        [DefaultSize(0)]
        [System.ComponentModel.DesignOnly(true)]
        [Required]
        [Browsable(false)]
        public override string Name {
            get {
                return base.Name;
            }
            set {
                base.Name = value;
            }
        }

        [DataMember]
        [DisplayName("备注")]
        [Category("Design")]
        [XmlAttribute]
        [OrderIndex(122)]
        [DefaultSize(0)]
        [Attr.DesignOnly(true)]
        [Browsable(false)]
        public override string Remark {
            get {
                return base.Remark;
            }

            set {
                base.Remark = value;
            }
        }

        /// <summary>
        /// The 4 header bytes plus the payload size, for example 4 + 10 = 14. With no payload it is
        /// 4.
        /// </summary>
        [DataMember]
        [Description("数据长度, 单位为字节")]
        [DisplayName("数据长度")]
        [Category("Design")]
        [XmlAttribute]        
        [OrderIndex(110)]
        [DefaultSize(0)]
        [Attr.ReadOnly(true, true)]
        [Attr.DesignOnly(true)]
        public override int ContentByteCount {
            get {
                if (this.mValue != null)
                    return 4 + this.mValue.ContentByteCount;
                return 4;
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// The last ID set, copied or decoded; decoding overwrites it only when the received ID
        /// differs.
        /// </summary>
        [DataMember]
        [Description("如果需要触发该事件，就把该值加 1, 建议最大值设为20000，达到最大值从1开始")]
        [DisplayName("自增ID")]
        [Category("Design")]
        [XmlIgnore]
        [Attr.ReadOnly(true, true)]
        [OrderIndex(204)]
        public virtual ushort SequenceID { get; set; }

        /// <summary>
        /// Backing field for EventCode; the property setter raises the change notification.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private CommunicateEventCode mEventCode;
        [DataMember]
        [DisplayName("命令编码")]
        [Category("Design")]
        [XmlAttribute]
        [DefaultSize(2)]
        [Attr.ReadOnly(true, true)]
        [OrderIndex(205)]
        public virtual CommunicateEventCode EventCode {
            get {
                return mEventCode;
            }
            // Raises a notification only when the code actually changes, passing the old and new
            // values.
            set {
                if (mEventCode != value) {
                    var tmp = mEventCode;
                    mEventCode = value;
                    NotifyPropertyChanged(tmp, value);
                }
            }
        }

        /// <summary>
        /// Backing field for Value. Write through the property so the payload stays attached to
        /// this object and on the same DataFmt.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private AbstractMessageContentBase mValue;
        [DataMember]
        [DisplayName("消息内容")]
        [Category("Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(206)]
        [Attr.ReadOnly(false, true)]
        public virtual AbstractMessageContentBase Value {
            get {
                return mValue;
            }
            // The instance is replaced when there is no payload yet, when null is assigned or when
            // the new value is of a different type. A replacement gets this object's DataFmt and
            // is passed to CheckAndInitialize with this object. For the same type, the value is
            // copied shallowly into the existing instance, so references already held to the
            // payload see the new data.
            set {
                if (mValue == null || value == null || !value.GetType().Equals(mValue.GetType())) {
                    mValue = value;
                    if (mValue != null) {
                        mValue.DataFmt = this.DataFmt;
                        mValue.CheckAndInitialize(this);
                    }
                    return;
                }
                if (mValue != null) {
                    mValue.CopyFrom(value, false);
                    mValue.DataFmt = this.DataFmt;
                }
            }
        }
        #endregion

        #region non-serialized Design
        /// <summary>
        /// The three timestamps are set only inside this class, in UTC ticks from DateHelper.UtcNow
        /// or copied by CopyFrom; 0 means not yet stamped since construction.
        /// </summary>
        [DataMember]
        [Category("Design")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        [OrderIndex(230)]
        [Ignore]
        public virtual long LastDecodeTimeTicks { get; private set; }

        [DataMember]
        [Category("Design")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        [OrderIndex(230)]
        [Ignore]
        public virtual long LastChangedTimeTicks { get; private set; }

        [DataMember]
        [Category("Design")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        [OrderIndex(230)]
        [Ignore]
        public virtual long LastEncodeTimeTicks { get; private set; }
        #endregion

        #endregion
    }
}
