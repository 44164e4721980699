/*
 * Serves as the base for message contents that hold one typed value of type T, leaving name,
 * format and size to AbstractMessageContentBase. Writes through the Value property record the
 * previous value and raise NotifyPropertyChanged. The constructors and CopyFrom set the backing
 * field directly and raise nothing. CopyFrom takes the value only from a source of the same closed
 * type T, then passes the rest to the base class.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content.Common
{
    /// <summary>通用的协议内容对象实现</summary>
    [Serializable, DataContract, JsonObject(MemberSerialization.OptOut), TypeConverter(typeof(MessageContentTypeConverter))]
    public abstract class GenericMessageContent<T> : AbstractMessageContentBase
    {
        /// <summary>内容值</summary>
        [DataMember, Category("Data"), DisplayName("StringResources.Language.ContentValue"), XmlAttribute, XmlIgnore, Attr.ReadOnly(true, true), OrderIndex(1000)]
        public virtual T Value
        {
            get { return this.mValue; }
            set
            {
                // Captures the old value before the store, so the notification can report both the
                // old and the new value.
                T old = this.mValue;
                this.mValue = value;
                this.NotifyPropertyChanged(old, value);
            }
        }
        /// <summary>
        /// Backing field for Value; writing to it directly skips change notification.
        /// </summary>
        private T mValue;

        /// <summary></summary>
        public GenericMessageContent()
        {
            this.mValue = default(T);
        }
        /// <summary></summary>
        /// <param name="value"></param>
        public GenericMessageContent(T value)
        {
            this.mValue = value;
        }
        /// <summary></summary>
        public GenericMessageContent(EnumCommunicateDataFormat data_format) : base(data_format)
        {
            this.mValue = default(T);
        }
        /// <summary></summary>
        /// <param name="max_data_size"></param>
        public GenericMessageContent(EnumCommunicateDataFormat data_format, int max_data_size) : base(data_format, max_data_size)
        {
            this.mValue = default(T);
        }
        /// <summary></summary>
        public GenericMessageContent(string name, string remark, EnumCommunicateDataFormat data_format, int max_data_size) : base(name, remark, data_format, max_data_size)
        {
            this.mValue = default(T);
        }
        /// <summary></summary>
        public GenericMessageContent(T value, string name, string remark, EnumCommunicateDataFormat data_format, int max_data_size) : base(name, remark, data_format, max_data_size)
        {
            this.mValue = value;
        }
        /// <summary></summary>
        public GenericMessageContent(AbstractMessageContentBase other) : this()
        {
            // Runs the parameterless constructor first, so the value stays default(T) when other
            // is not a GenericMessageContent<T>.
            this.CopyFrom(other, true);
        }

        /// <summary></summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool CopyFrom(AbstractMessageContentBase other, bool deepclone)
        {
            if (null == other)
            {
                return false;
            }
            // Matches only the same T. For example, a WordMessageContent source leaves a
            // ByteMessageContent's value unchanged.
            if (other is GenericMessageContent<T>)
            {
                this.mValue = (other as GenericMessageContent<T>).mValue;
            }
            // Unlike ByteArrayMessageContent, this copies the value before the base state. The
            // returned flag comes only from the base call.
            return base.CopyFrom(other, deepclone);
        }

        /// <summary></summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Formats the value with string.Format; a null reference value gives an empty string,
            // and a ushort of 258 gives "258".
            return string.Format("{0}", this.mValue);
        }
    }
}
