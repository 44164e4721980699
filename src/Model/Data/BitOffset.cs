/*
 * Defines a serializable pair of a bit position and its boolean state, plus a subclass that adds a
 * name and a remark. Both classes copy through copy constructors. Clone is virtual, so cloning
 * through a BitOffset reference keeps the runtime type and its extra fields.
 */
using System;
using System.Runtime.Serialization;

using System.Xml.Serialization;
using System.Runtime.InteropServices;
using Zenteto.CommonModelLibrary.Attr;
using System.ComponentModel;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Model.Data
{
    /// <summary>
    /// 位偏移实体
    /// </summary>
    [Serializable()]
    [Description("Bit")]
    [ComVisible(true)]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class BitOffset
    {
        /// <summary>
        /// 比特偏移位置
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [OrderIndex(10)]
        public ushort Offset { get; set; }
        /// <summary>
        /// 布尔值
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [OrderIndex(10)]
        public bool Value { get; set; }
        public BitOffset() : this(0, false)
        {

        }
        public BitOffset(ushort offset, bool value)
        {
            this.Offset = offset;
            this.Value = value;
        }
        /// <summary>
        /// Copies both values from other; a null other throws NullReferenceException.
        /// </summary>
        public BitOffset(BitOffset other)
        {
            this.Offset = other.Offset;
            this.Value = other.Value;
        }
        /// <summary>
        /// BitOffsetDescription overrides this, so a BitOffset variable holding a description
        /// clones to a BitOffsetDescription with Name and Remark intact.
        /// </summary>
        public virtual BitOffset Clone()
        {
            return new BitOffset(this);
        }
    }
    [Serializable()]
    [Description("Bit")]
    [ComVisible(true)]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class BitOffsetDescription : BitOffset
    {
        /// <summary>
        /// 名称
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [OrderIndex(10)]
        public string Name { get; set; }
        /// <summary>
        /// 备注信息
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [OrderIndex(10)]
        public string Remark { get; set; }
        public BitOffsetDescription() : this(0, false)
        {

        }
        /// <summary>
        /// Starts Name and Remark as empty strings rather than null. A fresh instance, including
        /// one from the parameterless constructor, therefore has both set.
        /// </summary>
        public BitOffsetDescription(ushort offset, bool value) : base(offset, value)
        {
            this.Name = string.Empty;
            this.Remark = string.Empty;
        }
        public BitOffsetDescription(BitOffsetDescription other):base(other)
        {
            // Strings are immutable, so sharing the references with other works the same as
            // copying them.
            this.Name = other.Name;
            this.Remark = other.Remark;
        }
        public override BitOffset Clone()
        {
            return new BitOffsetDescription(this);
        }
    }
}
