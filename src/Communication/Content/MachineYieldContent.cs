/*
 * Holds a fixed-size message body made of a change mode and four numeric fields, and converts it
 * between object form and a binary buffer. Encode and decode walk the same field order (DataModel
 * as a 16-bit word, then Input, Output, OutputPassCount and Yield), so a buffer written by one
 * instance can be read back by another. ContentByteCount gives the size that both directions check
 * before touching the buffer. The count setters raise change notifications through the base class,
 * while CopyFrom writes the backing fields directly and then hands the remaining state to the base
 * CopyFrom.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using DesignOnlyAttribute = Zenteto.CommonModelLibrary.Attr.DesignOnlyAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// 产量良率 对象类
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class MachineYieldContent : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
    {
        /// <inheritdoc />
        [System.Runtime.Serialization.DataMember]
        [Category("Design")]
        [Description("数据长度, 单位为字节")]
        [DisplayName("StringResources.Language.ContentByteCount")]
        [XmlAttribute]
        [JsonIgnore]
        [OrderIndex(110)]
        [DefaultSize(0)]
        [ReadOnly(true, true)]
        [DesignOnly(true)]
        public override int ContentByteCount
        {
            // Fixed size of 2 + 4 × 4 = 18 bytes: one UInt16 for DataModel and four 4-byte slots
            // for Input, Output, OutputPassCount and Yield, with the float counted at the size of
            // Int32.
            get { return System.Runtime.InteropServices.Marshal.SizeOf(typeof(UInt16)) + System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int32)) * 4; }
        }

        #region Properties

        /// <summary>
        /// Gets or sets 数据更新模式
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("Total:表示总量模式，Incremental:增量模式")]
        [DisplayName("变更模式")]
        [OrderIndex(200)]
        [DefaultSize(2)]
        public virtual EnumDataChangedModel DataModel { get; set; }

        /// <summary>
        /// Backing field; CopyFrom writes it directly, so copying raises no change notification.
        /// The same holds for the other backing fields below.
        /// </summary>
        private int mInput;

        /// <summary>
        /// Gets or sets the Input
        /// Int 型数据类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("投入数量, Int 型数据类型")]
        [DisplayName("投入数量")]
        [OrderIndex(201)]
        public virtual int Input
        {
            get { return mInput; }
            set
            {
                // Assigning the current value returns early, so notifications fire only on a real
                // change. The old value is kept in temp so listeners receive both the old and the
                // new value.
                if (mInput == value) return;
                var temp = mInput;
                mInput = value;
                NotifyPropertyChanged(temp, value);
            }
        }

        private int mOutput;

        /// <summary>
        /// Gets or sets the Output
        /// Int 型数据类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("产出数量, Int 型数据类型")]
        [DisplayName("产出数量")]
        [OrderIndex(202)]
        public virtual int Output
        {
            get { return mOutput; }
            set
            {
                if (mOutput == value) return;
                var temp = mOutput;
                mOutput = value;
                NotifyPropertyChanged(temp, value);
            }
        }

        private int mOutputPassCount;

        /// <summary>
        /// Gets or sets the OutputPassCount
        /// Int 型数据类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("OK品数量, Int 型数据类型")]
        [DisplayName("OK品数量")]
        [OrderIndex(203)]
        public virtual int OutputPassCount
        {
            get { return mOutputPassCount; }
            set
            {
                if (mOutputPassCount == value) return;
                var temp = mOutputPassCount;
                mOutputPassCount = value;
                NotifyPropertyChanged(temp, value);
            }
        }

        private float mYield;

        /// <summary>
        /// Gets or sets the Yield
        /// float 型数据类型
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [Category("Data")]
        [Description("良率, float 型数据类型")]
        [DisplayName("良率")]
        [OrderIndex(205)]
        public virtual float Yield
        {
            get { return mYield; }
            set
            {
                // Float equality: 0.0 and -0.0 compare equal and raise nothing, while NaN never
                // equals itself, so assigning NaN over NaN notifies each time.
                if (mYield == value) return;
                var temp = mYield;
                mYield = value;
                NotifyPropertyChanged(temp, value);
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MachineYieldContent"/> class.
        /// </summary>
        public MachineYieldContent()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MachineYieldContent"/> class.
        /// </summary>
        /// <param name="other">an <see cref="AbstractMessageContentBase"/> object.</param>
        public MachineYieldContent(AbstractMessageContentBase other)
            : this()
        {
            // Chaining to this() first gives a fully constructed object before CopyFrom overwrites
            // its fields from the source.
            this.CopyFrom(other, true);
        }

        #endregion Constructors

        /// <inheritdoc />
        public override AbstractMessageContentBase Clone()
        {
            // Goes through the copy constructor, so it copies this type's fields and whatever base
            // CopyFrom copies, with deepclone set to true.
            return new MachineYieldContent(this);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // DataModel is left out. With Input 100, Output 98, OutputPassCount 95 and Yield 0.95
            // the result is "100,98,95,0.95", and the float is formatted with the current culture.
            return $"{Input},{Output},{OutputPassCount},{Yield}";
        }

        /// <inheritdoc />
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            // A null source copies nothing and reports false without calling the base.
            if (obj == null) { return false; }
            // Only a source of this type or a subclass supplies these fields; any other content
            // type falls through to the base copy alone.
            if (obj is MachineYieldContent)
            {
                var other = obj as MachineYieldContent;
                this.DataModel = other.DataModel;
                this.mInput = other.Input;
                this.mOutput = other.Output;
                this.mOutputPassCount = other.OutputPassCount;
                this.mYield = other.Yield;
            }

            // The base copy runs for every non-null source, and its result is what the caller
            // receives.
            return base.CopyFrom(obj, deepclone);
        }

        #region Binary encode decode
        /// <inheritdoc cref="IBinaryEncoder"/>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            var bytesMaxCount = this.ContentByteCount;
            // The length is compared against the whole 18-byte record, and a shorter length throws
            // OutOfMemoryException carrying both numbers before anything is written.
            if (length < bytesMaxCount) throw new OutOfMemoryException($"Buffer.length:{length} smaller than ContentByteCount:{bytesMaxCount}");

            // The write order must match TryBinaryDecode exactly. Each helper receives offset by
            // ref, and the next field starts wherever the previous one left it.
            this.WriteWord(buffer, ref offset, (UInt16)DataModel);
            this.WriteInt(buffer, ref offset, Input);
            this.WriteInt(buffer, ref offset, Output);
            this.WriteInt(buffer, ref offset, OutputPassCount);
            this.WriteFloat(buffer, ref offset, Yield);

            // Returns the computed record size, not a count reported by the write helpers.
            return bytesMaxCount;
        }

        /// <inheritdoc cref="IBinaryDecoder"/>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            var bytesMaxCount = this.ContentByteCount;
            if (length < bytesMaxCount) throw new OutOfMemoryException($"Buffer.length:{length} smaller than ContentByteCount:{bytesMaxCount}");

            // Reads in the same order as the encoder. The enum is cast straight from the 16-bit
            // word, so an undefined number is kept as read. Input, Output, OutputPassCount and
            // Yield are set through their properties, which raises a notification for each value
            // that changed.
            DataModel = (EnumDataChangedModel)this.ReadWord(buffer, ref offset, length);
            Input = this.ReadInt(buffer, ref offset, length);
            Output = this.ReadInt(buffer, ref offset, length);
            OutputPassCount = this.ReadInt(buffer, ref offset, length);
            Yield = this.ReadFloat(buffer, ref offset, length);

            return bytesMaxCount;
        }

        #endregion Binary encode decode
    }
}
