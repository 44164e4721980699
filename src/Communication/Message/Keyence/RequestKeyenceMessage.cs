/*
 * Request message for the Keyence PLC protocol, carrying the command (read or write words), the
 * data area, its start address and its length in words. The constructors fill these fields either
 * with defaults or from a DataBlockInfo. CopyFrom copies the four fields and then lets the base
 * classes copy the sequence number and version. Both the copy constructor and Clone go through
 * CopyFrom.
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
    ///     请求消息
    /// </para>
    /// </summary>
    [Serializable]
    [DataContract]      // 当设备端需要传输一些特性消息时,通讯层收到这个基类后，设放方应该剥离层次，只处理设备端相关部分
    [Description("基恩士PLC通讯类")]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]         // 2、运行期资讯中属性面板收集
    public class RequestKeyenceMessage : AbstractKeyenceMessage
    {   
        #region 类成员属性
        /// <summary>
        /// 命令类型,WRS,RDS
        /// </summary>
        public EnumCommandCode Command { get; set; }

        /// <summary>
        /// 标准数据区域地址头
        /// </summary>
        public EnumPlcDataBlockArea Flag { get; set; }

        /// <summary>
        /// 数据区域开始地址
        /// </summary>
        public UInt16 BlockAddress { get; set; }


        /// <summary>
        /// 数据区域长度，word为单位
        /// </summary>
        public UInt16 PayloadLength { get; set; }

        #endregion //////////////// 类成员属性

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public RequestKeyenceMessage() : this(EnumCommandCode.RDS)
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RequestKeyenceMessage(EnumCommandCode cmd, int seqID = 0)
            : base(seqID)
        {
            // The defaults are the DM area, address 0 and length 0, so a caller sets the block
            // before the request is meaningful.
            this.Command = cmd;
            this.Flag = EnumPlcDataBlockArea.DM;
            this.BlockAddress = 0;
            this.PayloadLength = 0;
        }

        /// <summary>
        /// 构造函数  
        /// 重载Protected,用于子类间接调用
        /// </summary>
        protected RequestKeyenceMessage(EnumCommandCode cmd, DataBlockInfo info, int seqID = 0)
            : base(seqID)
        {
            this.Command = cmd;
            this.Flag = info.Flag;
            this.BlockAddress = info.BeginAddress;
            // The length comes from the block's word count, narrowed to 16 bits.
            this.PayloadLength = (UInt16)info.WordCount();
        }

        /// <summary>
        /// 拷贝构造函数
        /// </summary>
        public RequestKeyenceMessage(RequestKeyenceMessage other)
            : this()
        {
            // this() first sets RDS and the defaults; CopyFrom then overwrites them, sequence
            // number included.
            CopyFrom(other, true);
        }
   
        #endregion

        /// <summary>
        /// 复制内容到当前对象
        /// </summary>
        /// <param name="obj">源对象</param>
        /// <param name="deepclone">深度复制，默认 true 深度复制</param>
        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj == null)
                return false;

            // Request fields are copied only from another request; any other message type
            // contributes just its sequence number and version through the base call.
            if (obj is RequestKeyenceMessage)
            {
                RequestKeyenceMessage src = (obj as RequestKeyenceMessage);
                this.Command = src.Command;
                this.Flag = src.Flag;
                this.BlockAddress = src.BlockAddress;
                this.PayloadLength = src.PayloadLength;
            }

            return base.CopyFrom(obj, deepclone);
        }

        public override AbstractTransferMessageBase Clone()
        {
            // This returns a RequestKeyenceMessage even for a derived instance, unless the derived
            // class overrides Clone, as the read and write requests do.
            return new RequestKeyenceMessage(this);
        }

    }
}
