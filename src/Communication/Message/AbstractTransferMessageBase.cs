/*
 * Base class for transfer messages that holds a protocol version and a 16-bit sequence number. The
 * constructors set both values, and CopyFrom copies them; derived messages override CopyFrom to
 * copy their own fields and then call down to this one. A sequence number of 0 marks a message as
 * not yet numbered. The CheckAndFillSequenceID pair assigns a number later, and the number-taking
 * constructor never turns a nonzero input into 0. Derived copy constructors and Clone
 * implementations depend on the virtual CopyFrom to produce the duplicate.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Message
{
    /// <summary>
    /// 传输消息基类
    /// </summary>
    [Serializable]
    [DataContract]
    [Description("数据传输层消息基类")]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractTransferMessageBase
    {
        #region Property
        /// <summary>
        /// 协议版本号
        /// </summary>
        [NonSerialized]
        [Ignore]
        [XmlIgnore]
        public const UInt16 CONST_PROTOCOL_VERSION = 1;

        /// <summary>
        /// <para>
        ///     <see cref="VersionCode"/>
        ///     协议版本号,默认V1.0
        /// </para>
        /// </summary>
        [DataMember]
        [Category("Design")]
        [OrderIndex(100)]
        [XmlAttribute]
        public virtual UInt16 VersionCode { get; set; }

        /// <summary>
        /// <para>
        ///     <see cref="SequenceID"/>
        ///     序列号,默认0,当发送方设置了序列号,接收方返回的应答消息必须携带发送方的序列号
        /// </para>
        /// </summary>
        [DataMember]
        [Category("Design")]
        [OrderIndex(101)]
        [XmlAttribute]
        public virtual UInt16 SequenceID { get; set; }
        #endregion /////////////////////////

        #region  Ctor

        public AbstractTransferMessageBase()
            : this(0)
        {
        }

        public AbstractTransferMessageBase(int seqID)
        {
            // The modulo keeps the result in 0..65534, so 65535 itself is never produced here; for
            // example 65536 maps to 1 and 65535 maps to 0.
            this.SequenceID = (UInt16)(seqID % UInt16.MaxValue);
            // Only a nonzero input that wrapped to 0 is bumped, so seqID 65535 ends as 1, while an
            // explicit 0 stays 0 and the message stays unnumbered.
            if (seqID != 0 && this.SequenceID == 0)
            {
                // 不存在为0的情况，如果值为0的话，表明为不可确认的消息， 因此增加1,继续递增
                this.SequenceID++;
            }
            VersionCode = CONST_PROTOCOL_VERSION;
        }

        /// <summary>
        /// 拷贝构造函数
        /// </summary>
        /// <param name="other"></param>
        protected AbstractTransferMessageBase(AbstractTransferMessageBase other)
            : this()
        {
            // CopyFrom is virtual, so a derived override runs here, before the derived
            // constructor's own body.
            CopyFrom(other, true);
        }
        #endregion /////////////////////

        #region  Method
        /// <summary>
        /// 深复制
        /// </summary>
        /// <returns></returns>
        public abstract AbstractTransferMessageBase Clone();

        /// <summary>
        /// 复制内容到当前对象
        /// </summary>
        /// <param name="obj">源对象.</param>
        /// <param name="deepclone">深度复制，默认 true 深度复制.</param>
        public virtual bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj == null)
                return false;
            // Copying the sequence number keeps a duplicate tied to the same request and reply
            // pairing as its source.
            this.SequenceID = obj.SequenceID;
            this.VersionCode = obj.VersionCode;
            return true;
        }



        /// <summary>
        /// 填写序列号 
        /// </summary>
        /// <param name="handler">
        /// 填写序列号的基类
        /// </param>
        /// <returns></returns>
        public virtual UInt16 CheckAndFillSequenceID(INextShortSequenceID handler)
        {
            // The handler is consulted only for an unnumbered message; an already numbered one
            // keeps its value and NextShort is not called.
            if (SequenceID == 0)
            {
                return CheckAndFillSequenceID(handler.NextShort());
            }
            return this.SequenceID;
        }

        public virtual UInt16 CheckAndFillSequenceID(UInt16 value)
        {
            if (this.SequenceID == 0)
            {
                // A value of 0 from the handler or caller is replaced with 1, so the message is
                // numbered after this call; an existing nonzero SequenceID is never overwritten.
                if (value == 0)
                    value = 1;
                this.SequenceID = value;
            }
            return this.SequenceID;
        }
        #endregion //////////////// Method
    }
}
