/*
 * Write request that uses the WRS command and carries the bytes to write. SetPayload stores a
 * padded copy of the caller's bytes and derives the word length from it, so PayloadLength follows
 * the last payload set. CopyFrom duplicates the payload array and then lets the request base copy
 * the command, block and sequence fields.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Attr;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Message.Keyence
{
    /// <summary>
    /// <para>
    ///     字节写入消息
    /// </para>
    /// </summary>
    [Serializable]
    [DataContract]      // 当设备端需要传输一些特性消息时,通讯层收到这个基类后，设放方应该剥离层次，只处理设备端相关部分
    [Description("基恩士PLC通讯类")]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]         // 2、运行期资讯中属性面板收集
    public class RequestWriteKeyenceMessage : RequestKeyenceMessage,
       IBinaryMessage
    {   
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public RequestWriteKeyenceMessage(int seqID = 0)
            : base(EnumCommandCode.WRS, seqID)
        {
            this.Payload = null;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RequestWriteKeyenceMessage(DataBlockInfo info, byte[] payload,int offset, int count, int seqID = 0)
            : base(EnumCommandCode.WRS, info, seqID)
        {
            this.Payload = null;
            // SetPayload runs after the base constructor, so the length derived from the byte
            // count replaces the word count taken from the block info.
            SetPayload(payload, offset, count);
        }

        /// <summary>
        /// 设置内容
        /// 硬编码,只支持HEX模式
        /// payload array should has pair numbers
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        public RequestKeyenceMessage SetPayload(byte[] payload)
        {
            if (payload == null)
                throw new ArgumentNullException("payload");
            return SetPayload(payload, 0, payload.Length);
        }

        /// <summary>
        /// 设置内容
        /// 硬编码,只支持HEX模式
        /// payload array should has pair numbers
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        public RequestKeyenceMessage SetPayload(byte[] payload, int offset, int count)
        {
            // A count of 0 is rejected with the same exception as a null array.
            if (payload == null || count == 0)
                throw new ArgumentNullException("payload");
            int arrayCount = count;
            // Odd byte counts round up to whole 16-bit words: a count of 5 gives a 6-byte array
            // and PayloadLength 3, and the extra byte stays 0 because a new array is zero-filled.
            if (count % 2 > 0)
            {
                arrayCount++;
            }
            PayloadLength = (UInt16)(arrayCount / 2);
            Payload = new byte[arrayCount];
            // Only count bytes are copied, starting at offset; Buffer.BlockCopy throws if offset
            // plus count runs past the end of the source array.
            Buffer.BlockCopy(payload, offset, Payload, 0, count);
            return this;
        }

        /// <summary>
        /// 复制内容到当前对象
        /// </summary>
        /// <param name="obj">源对象.</param>
        /// <param name="deepclone">深度复制，默认 true 深度复制.</param>
        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj == null)
                return false;

            if (obj is RequestWriteKeyenceMessage)
            {
                RequestWriteKeyenceMessage src = (obj as RequestWriteKeyenceMessage);
                // When the source payload is null, the current Payload is kept as it is; otherwise
                // a separate array is made, so the two messages do not share bytes.
                if (src.Payload != null)
                {
                    Payload = new byte[src.Payload.Length];
                    Buffer.BlockCopy(src.Payload, 0, Payload, 0, this.Payload.Length);
                }
            }

            // The base copy also brings over PayloadLength, which then matches the copied payload.
            return base.CopyFrom(obj, deepclone);
        }

        /// <summary>
        /// 深复制
        /// </summary>
        /// <returns></returns>
        public override AbstractTransferMessageBase Clone()
        {
            return new RequestWriteKeyenceMessage(this);
        }
        /// <summary>
        /// 拷贝构造函数
        /// </summary>
        public RequestWriteKeyenceMessage(RequestWriteKeyenceMessage other)
            : this(other.SequenceID)
        {
            // The sequence-only constructor leaves Payload null, so a source without a payload
            // yields a copy without one.
            CopyFrom(other, true);
        }
        #endregion ///////////////////////////////

        #region 接口实现 IBinaryMessage
        /// <summary>
        /// Payload is assigned only inside this class, by the constructors, SetPayload and
        /// CopyFrom.
        /// </summary>
        public byte[] Payload
        { get; private set; }
        #endregion /////////////////////
    }
}
