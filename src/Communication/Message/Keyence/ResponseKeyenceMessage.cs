/*
 * Response message from the PLC, made of an error code and an optional byte payload with the data
 * that was read. A response counts as a success only when its error code is Success. The payload
 * is copied on construction and in CopyFrom, so each response owns its own array, but
 * GetContentPayload hands out that array itself.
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
    ///     响应消息 ,正确响应与错误响应
    ///     错误响应参考文档 ：<see cref="AbstractKeyenceMessage.EnumErrorCode"/>
    /// </para>
    /// </summary>
    [Serializable]
    [DataContract]      // 当设备端需要传输一些特性消息时,通讯层收到这个基类后，设放方应该剥离层次，只处理设备端相关部分
    [Description("基恩士PLC通讯类")]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]         // 2、运行期资讯中属性面板收集
    public class ResponseKeyenceMessage : AbstractKeyenceMessage,
        IBinaryMessage
    {   
        #region 类成员属性
        /// <summary>
        /// 错误代码
        /// </summary>
        public EnumErrorCode ErrorCode { get; set; }
        #endregion //////////////// 类成员属性

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ResponseKeyenceMessage(int seqID = 0)
            : base(seqID)
        {
            this.Payload = null;
            this.ErrorCode = EnumErrorCode.Success;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ResponseKeyenceMessage(byte[] payload, int offset, int count, int seqID = 0)
            : base(seqID)
        {
            // Unlike the write request, the bytes are copied exactly as given, with no padding to
            // an even count; a null array or a count of 0 or less is rejected.
            if (payload == null || count <= 0)
                throw new ArgumentNullException("payload");
            Payload = new byte[count];
            Buffer.BlockCopy(payload, offset, Payload, 0, count);
            this.ErrorCode = EnumErrorCode.Success;
        }

        /// <summary>
        /// 拷贝构造函数
        /// </summary>
        public ResponseKeyenceMessage(ResponseKeyenceMessage other)
            : base((int)other.SequenceID)
        {
            // The base constructor is called directly, so Payload and ErrorCode start at their
            // type defaults (null, and Success as the first enum member) until CopyFrom fills
            // them.
            CopyFrom(other, true);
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

            // The error code and payload come only from another response; other message types
            // supply just their sequence number and version through the base.
            if (obj is ResponseKeyenceMessage)
            {
                ResponseKeyenceMessage src = (obj as ResponseKeyenceMessage);
                this.ErrorCode = src.ErrorCode;
                // A null source payload leaves the current Payload untouched.
                if (src.Payload != null)
                {
                    Payload = new byte[src.Payload.Length];
                    Buffer.BlockCopy(src.Payload, 0, Payload , 0 , this.Payload.Length);
                }
            }
            return base.CopyFrom(obj, deepclone);
        }

        /// <summary>
        /// 深复制
        /// </summary>
        /// <returns></returns>
        public override AbstractTransferMessageBase Clone()
        {
            return new ResponseKeyenceMessage(this);
        }
        #endregion

        #region 接口实现ICommandResponseMessage
        /// <summary>
        /// 获取内容的字节内部数据结构
        /// </summary>
        /// <returns></returns>
        public byte[] GetContentPayload()
        {
            // This returns the stored array, not a copy, so changes the caller makes to it show in
            // this message.
            return this.Payload;
        }
        #endregion /////////////////

        #region 接口实现 CommandResponseMessage

        /// <summary>
        /// 判定成功
        /// </summary>
        public override bool IsSuccess()
        {
            // Any other error code falls through to the base, which returns false.
            if (ErrorCode == EnumErrorCode.Success)
                return true;
            return base.IsSuccess();
        }
        #endregion ////////////////////

        #region 接口实现 IBinaryMessage
        /// <summary>
        /// Payload is assigned only within this class, by the constructors and CopyFrom.
        /// </summary>
        public byte[] Payload { get; private set; }
        #endregion /////////////////
    }
}
