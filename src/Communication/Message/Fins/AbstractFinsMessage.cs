/*
 * Builds and reads the fixed 16-byte FINS/TCP frame header: four flag bytes, a length, a command
 * and an error code, followed by content that subclasses write or read. On encoding,
 * TryBinaryEncode calls FixHeader, which calls FixHeaderFlag and then writes the length, command
 * and error code with NetworkBitConverter. Subclasses can write their content afterwards and
 * correct the length with FixDataLength. On decoding, the flag and length are skipped and only
 * Command and ErrorCode are read back. Address setting is left to subclasses; SetConnectionAddress
 * chains the local setter and then the remote setter from a socket connection.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.CommonModelLibrary.Communication.Transfer.Stream.Sock;

namespace Zenteto.CommonModelLibrary.Communication.Message.Fins
{
    /// <summary>
    /// Fins数据传输层二进制数据流
    /// 消息格式
    /// HEADER(4B) Length(4B) + Command(4B)  + ErrorCode(4B) + Content

    /// HEADER为固定的0x46494E53 (“FINS”的ASCII码)
    /// Length是命令代码(4字节)和错误代码(4字节)以后的长度字节数，正整数. Length是以4个字节表示的整数（高字节在前）。
    /// Length不包括Length字段本身的长度，包括Command、ErrorCode和Data的长度。
    /// Length最大值为0x7FFFFFF0（使用者不得将Length事先写为大于此值，若传送过来的Length大于此值时，接收端判定为发生错误）。

    /// Command 字段是4个十六进制数，在不同阶段发送方和接收方会发送不同指令，总共有：
    ///     握手请求（Hand shake request) 
    ///     握手响应（Hand shake response）
    ///     通讯数据帧（Data frame）
    ///     错误帧(Error frame)
    ///     ERROR CODE 差错代码Error code是4个字节

    /// Error code为错误代码，正常情况下为0，错误时填入对应的错误代码。

    /// Content为数据帧内容，最大1024-16=1008个字节。
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("Fins数据传输层二进制数据流消息")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractFinsMessage : AbstractTransferMessageBase , IBinaryEncoder, IBinaryDecoder
    {
        #region Constants
        ///<summary>
        /// 消息头标签 = 'FINS'
        ///</summary>
        public static readonly byte[] HEADER_FLAG = new byte[] { 0x46, 0x49, 0x4E, 0x53 };


        /// <summary>
        /// Written as a four-byte integer into bytes 8-11 of the header. TryBinaryDecode casts
        /// whatever integer it reads to this type without checking it against these members.
        /// </summary>
        public enum CommandCode : int
        {
            /// <summary>
            /// To start
            /// </summary>
            HandShake_Req = 0,          // 请求帧               
            HandShake_Resp = 1,         // 响应帧
            DataFrame = 2,              // 数据帧
            Error = 3,                  // 错误帧
        }

        /// <summary>
        /// Values are stored in the unsigned ErrorCode property. IsSuccess treats only Success (0)
        /// as success.
        /// </summary>
        public enum ERROR_CODE : int
        {
            /// <summary>
            /// 收到命令帧且处理成功。
            /// </summary>
            Success = 0,                        //0：收到命令帧且处理成功。

            /// <summary>
            /// 收到的FINS帧首标头不正确。
            /// </summary>
            HeaderError = 0x00000001,           //1：收到的FINS帧首标头不正确。

            /// <summary>
            /// datasize+length（即Length）超出数据长度。
            /// </summary>
            DataLengthError = 0x00000002,       //2：datasize+length（即l）超出数据长度。

            /// <summary>
            /// 收到的命令代码不受支持。
            /// </summary>
            CommandError = 0x00000003,          //3：接收到的命令代码不支持。

            /// <summary>
            /// 说明此连接已在使用，服务方会返回响应FINS-TCP命令帧）。这种情况下，客户端需要关闭连接。
            /// </summary>
            ConnectUnderUse = 0x00000020,       //32：说明此连接已在使用，服务方会返回响应FINS-TCP命令帧）。这种情况下，客户端需要关闭连接。

            /// <summary>
            /// 已存在有其他的客户端IP地址指定为设置了指定主机。
            /// </summary>
            RemoteConnected = 0x00000021,       //33：	已存在有其他的客户端IP地址指定为 已设置的指定节点。
            
            RemoteNotAllow= 0x00000022,         //34：客户端IP地址不合法（不允许连接）
            
            IpOutRange = 0x00000023,            //35：已设置了客户端IP地址，但是，客户端的节点地址（IP地址的最后一部分）超过已设置的FFP节点地址范围

            IpHasUsing = 0x00000024,            //36: 由于客户端节点地址（IP地址的最后一部分）与所连接的PLC中使用的值相同，可能会发生节点地址重复

            IpHasCaused = 0x00000025            //37: 由于客户端节点地址（IP地址的最后一部分）与服务方引起的节点地址相同，可能会发生节点地址重复
        }
        #endregion


        /// <summary>
        /// Defaults to HandShake_Req, so an instance built without a command encodes as a handshake
        /// request.
        /// </summary>
        public CommandCode Command { set; get; } = CommandCode.HandShake_Req;

        /// <summary>
        /// Written to bytes 12-15 by FixHeader. TryBinaryDecode reads it as Int32 and casts it to
        /// uint.
        /// </summary>
        public UInt32 ErrorCode { set; get; }

        /// <summary>
        /// 错误码的自定义文字解析描述
        /// </summary>
        public string ErrorDescription { set; get; } = string.Empty;


        /// <summary>
        /// ErrorCode keeps its default of 0 here, which equals ERROR_CODE.Success.
        /// </summary>
        public AbstractFinsMessage() { }


        public AbstractFinsMessage(byte seqID):base(seqID)
        {
        }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public AbstractFinsMessage(CommandCode cmd, byte seqID = 0) : base(seqID)
        {
            this.Command = cmd;
            ErrorCode = (uint)ERROR_CODE.Success;
        }
        /// <summary>
        /// 构造缺省实例
        /// </summary>
        /// <param name="other"></param>
        public AbstractFinsMessage(AbstractTransferMessageBase other) : this()
        {
            // CopyFrom is virtual, so a derived override runs here before the derived constructor
            // body has executed.
            CopyFrom(other, true);
        }

        /// <summary>
        /// 拷贝一个新的对象信息
        /// </summary>
        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj == null) return false;

            // For a source that is not a FINS message, only the base fields are copied, and
            // Command and ErrorCode keep their current values.
            if (obj is AbstractFinsMessage)
            {
                var msg = obj as AbstractFinsMessage;
                this.Command = msg.Command;
                this.ErrorCode = msg.ErrorCode;
                this.ErrorDescription = msg.ErrorDescription;
            }
            return base.CopyFrom(obj, deepclone);

        }

        /// <summary>
        /// 操作是否成功
        /// </summary>
        /// <returns></returns>
        public bool IsSuccess()
        {
            return (ErrorCode == (uint)ERROR_CODE.Success) ? true : false;
        }

        #region 编码和解析

        /// <summary>
        /// 头部4个字节，承载谛的FLAG信息，不包括长度域
        /// </summary>
        public virtual int FixHeaderFlag(byte[] buffer, ref int offset, int length)
        {
            // Needs at least 4 free bytes at offset; System.Buffer.BlockCopy throws
            // ArgumentException otherwise. Moves offset past the flag so the caller continues at
            // the length field.
            System.Buffer.BlockCopy(HEADER_FLAG, 0, buffer, offset, 4);
            offset += 4;
            return 4;
        }

        /// <summary>
        /// Writes 16 bytes starting at offset, advances offset by 16 and returns 16. datalength
        /// goes into bytes 4-7 unchanged, so the caller must already count Command, ErrorCode and
        /// content in it.
        /// </summary>
        public virtual int FixHeader(byte[] buffer, ref int offset, int datalength)
        {
            int start = offset;

            // 0-3 Header
            this.FixHeaderFlag(buffer, ref offset, datalength);

            // 4-7  Length
            System.Buffer.BlockCopy(NetworkBitConverter.GetBytes(datalength), 0, buffer, offset, 4);
            offset += 4;

            // 8-11  Command
            System.Buffer.BlockCopy(NetworkBitConverter.GetBytes((int)this.Command), 0, buffer, offset, 4);
            offset += 4;

            // 12-15  Error Code
            System.Buffer.BlockCopy(NetworkBitConverter.GetBytes(this.ErrorCode), 0, buffer, offset, 4);
            offset += 4;

            return offset - start;
        }

        /// <summary>
        /// 更新数据的长度
        /// </summary>
        public void FixDataLength(byte[] buffer, int datalength)
        {
            // Always writes at absolute index 4, so the result is only correct when the frame was
            // encoded from the start of buffer (offset 0).
            System.Buffer.BlockCopy(NetworkBitConverter.GetBytes(datalength), 0, buffer, 4, 4);
        }



        /// <summary>
        /// 编码: FINS/TCP 头部(无数据), 子类重载以写入数据
        /// </summary>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            // 8 counts just the Command and ErrorCode fields, since Length excludes the flag and
            // itself. Example: a header-only frame is 16 bytes long with Length = 8.
            return FixHeader(buffer, ref offset, 8);
        }

        /// <summary>
        /// 解析: FINS/TCP 头部的命令和错误代码, 子类重载以读取数据
        /// </summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int start = offset;
            // Skips the flag and length bytes without checking them; any validation of the header
            // flag or length has to happen before this call.
            offset += 8;
            this.Command = (CommandCode)NetworkBitConverter.ToInt32(buffer, offset);
            offset += 4;
            this.ErrorCode = (uint)NetworkBitConverter.ToInt32(buffer, offset);
            offset += 4;
            // Advances offset by 16 and returns 16, leaving offset at the first content byte for
            // subclass decoding.
            return offset - start;
        }

        /// <summary>
        /// conn must not be null. The remote setter is called on the message returned by the local
        /// setter, which is this instance in the subclass shown.
        /// </summary>
        public void SetConnectionAddress(ISocketConnection conn)
        {
            //客户端发送前，进行Iep的设定
            this.SetLocalAddress(conn.LocalEndPoint)
                .SetRemoteAddress(conn.RemoteEndPoint);
        }




        #endregion

        #region Abstract Methods
        /// <summary>
        /// Each setter returns the message so that calls can be chained, as SetConnectionAddress
        /// does.
        /// </summary>
        public abstract AbstractFinsMessage SetLocalAddress(string ipaddress);
        public abstract AbstractFinsMessage SetLocalAddress(IPEndPoint ipaddress);
        public abstract AbstractFinsMessage SetLocalAddress(IPAddress ipaddress);
        public abstract AbstractFinsMessage SetRemoteAddress(string ipaddress);
        public abstract AbstractFinsMessage SetRemoteAddress(IPEndPoint ipaddress);
        public abstract AbstractFinsMessage SetRemoteAddress(IPAddress ipaddress);

        /// <summary>
        /// 是否为应答消息
        /// </summary>
        /// <returns></returns>
        public abstract bool IsResponse();
        #endregion

    }
}
