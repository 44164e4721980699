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
    ///     基恩士PLC通讯消息抽象类,此通讯协议通讯使用为长连接通讯，请求与响应消息固定，可以通过扩展响应水平来表现,具体参见<see cref="ResponseKeyenceMessage"/>
    /// </para>
    /// </summary>
    [Serializable]
    [DataContract]      // 当设备端需要传输一些特性消息时,通讯层收到这个基类后，设放方应该剥离层次，只处理设备端相关部分
    [Description("基恩士PLC通讯类")]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]         // 2、运行期资讯中属性面板收集
    public abstract class AbstractKeyenceMessage : AbstractTransferMessageBase
    {   
        #region 类成员属性

        /// <summary>
        /// PLC Command codes
        /// </summary>
        public enum EnumCommandCode : byte
        {
            RDS, /* Command to read from channel as word[s].	*/
            WRS, /* Command to write to channel as word[s].	*/
        }

        /// <summary>
        /// Communication 错误码定义
        /// </summary>
        public enum EnumErrorCode : ushort
        {
            Success, // 成功
            AddressError, // 地址指定错误
            CommandError, // 命令错误
            Unauthorized, // 未经授权
            DisableWrite, // 超出限制（禁止向该区写入）
            CpuError, // CPU异常
            CpuBusy, /*CPU占用中*/
        }
        #endregion //////////////// 类成员属性

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public AbstractKeyenceMessage(int seqID = 0) : base(seqID)
        {

        }

        public AbstractKeyenceMessage(AbstractTransferMessageBase other)
            :this(0)
        {
            CopyFrom(other,true);
        }
        #endregion

        #region 方法


        #region 方法: 复制

        /// <summary>
        /// 复制内容到当前对象
        /// </summary>
        /// <param name="obj">源对象.</param>
        /// <param name="deepclone">深度复制，默认 true 深度复制.</param>
        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj == null)
                return false;
            return base.CopyFrom(obj, deepclone);
        }
        #endregion ///////////

        #region 方法: 判定成功

        /// <summary>
        /// 判定成功
        /// </summary>
        public virtual bool IsSuccess()
        {
            return false;
        }
        #endregion ///////////
        #endregion 方法 ////////////////

       

    }
}
