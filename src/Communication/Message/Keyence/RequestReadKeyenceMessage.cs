/*
 * Read request that always uses the RDS command. It adds no fields of its own and relies on the
 * request base for the block settings and for copying. It overrides Clone so that a copy keeps the
 * read type.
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
    ///     字节读取请求消息
    /// </para>
    /// </summary>
    [Serializable]
    [DataContract]      // 当设备端需要传输一些特性消息时,通讯层收到这个基类后，设放方应该剥离层次，只处理设备端相关部分
    [Description("基恩士PLC通讯类")]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]         // 2、运行期资讯中属性面板收集
    public class RequestReadKeyenceMessage : RequestKeyenceMessage
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public RequestReadKeyenceMessage(int seqID = 0)
            : base(EnumCommandCode.RDS,seqID)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RequestReadKeyenceMessage(DataBlockInfo info, int seqID = 0)
            : base(EnumCommandCode.RDS, info, seqID)
        {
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
            // Nothing is added here; the request base copies the command, block fields, sequence
            // number and version.
            return base.CopyFrom(obj,deepclone);
        }

        /// <summary>
        /// 深复制
        /// </summary>
        /// <returns></returns>
        public override AbstractTransferMessageBase Clone()
        {
            // Clone goes through the copy constructor below, so the clone has this concrete type.
            return new RequestReadKeyenceMessage(this);
        }

        /// <summary>
        /// 拷贝构造函数
        /// </summary>
        public RequestReadKeyenceMessage(RequestReadKeyenceMessage other)
            : this(other.SequenceID)
        {
            // The sequence number is passed to the constructor and then copied again by CopyFrom,
            // together with the block fields.
            CopyFrom(other, true);
        }
        #endregion
    }
}
