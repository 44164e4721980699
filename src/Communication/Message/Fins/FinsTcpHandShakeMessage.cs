using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Communication.Message.Fins
{
    /// <summary>
    /// FINS/TCP 节点地址握手消息
    /// <para>请求: 头部(16B) + 客户端节点地址(4B, 0表示由PLC自动分配)</para>
    /// <para>响应: 头部(16B) + 客户端节点地址(4B) + 服务端节点地址(4B)</para>
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("FINS.TCP握手消息")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FinsTcpHandShakeMessage : AbstractFinsMessage
    {
        /// <summary>
        /// 客户端节点地址
        /// </summary>
        public UInt32 ClientNode { get; set; }

        /// <summary>
        /// 服务端(PLC)节点地址, 只在响应中
        /// </summary>
        public UInt32 ServerNode { get; set; }

        /// <summary>
        /// 构造握手请求
        /// </summary>
        public FinsTcpHandShakeMessage(byte seqID = 0)
            : this(CommandCode.HandShake_Req, seqID)
        {
        }

        public FinsTcpHandShakeMessage(CommandCode cmd, byte seqID = 0)
            : base(cmd, seqID)
        {
        }

        /// <summary>
        /// 从握手消息的数据部分(头部之后)构造
        /// </summary>
        public FinsTcpHandShakeMessage(CommandCode cmd, byte[] buffer, int offset, int count)
            : this(cmd)
        {
            parseNodes(buffer, offset, count);
        }

        public FinsTcpHandShakeMessage(FinsTcpHandShakeMessage other)
            : this()
        {
            CopyFrom(other, true);
        }

        public override AbstractTransferMessageBase Clone()
        {
            return new FinsTcpHandShakeMessage(this);
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            if (obj == null) return false;

            if (obj is FinsTcpHandShakeMessage)
            {
                var msg = obj as FinsTcpHandShakeMessage;
                this.ClientNode = msg.ClientNode;
                this.ServerNode = msg.ServerNode;
            }
            return base.CopyFrom(obj, deepclone);
        }

        private void parseNodes(byte[] buffer, int offset, int count)
        {
            if (count >= 4)
            {
                this.ClientNode = (uint)NetworkBitConverter.ToInt32(buffer, offset);
            }
            if (count >= 8)
            {
                this.ServerNode = (uint)NetworkBitConverter.ToInt32(buffer, offset + 4);
            }
        }

        public override int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int start = offset;
            int body = IsResponse() ? 8 : 4;
            FixHeader(buffer, ref offset, 8 + body);
            Buffer.BlockCopy(NetworkBitConverter.GetBytes(this.ClientNode), 0, buffer, offset, 4);
            offset += 4;
            if (IsResponse())
            {
                Buffer.BlockCopy(NetworkBitConverter.GetBytes(this.ServerNode), 0, buffer, offset, 4);
                offset += 4;
            }
            return offset - start;
        }

        public override int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int start = offset;
            int datalength = NetworkBitConverter.ToInt32(buffer, offset + 4);
            base.TryBinaryDecode(buffer, ref offset, length);
            parseNodes(buffer, offset, datalength - 8);
            offset += Math.Max(0, datalength - 8);
            return offset - start;
        }

        /// <summary>
        /// 是否为应答消息
        /// </summary>
        public override bool IsResponse()
        {
            return this.Command == CommandCode.HandShake_Resp;
        }

        public override string ToString()
        {
            StringBuilder msg = new StringBuilder();
            msg.Append("FinsHandShake").Append(",");
            msg.Append(this.Command).Append(",");
            msg.AppendFormat("{0:X8}", this.ErrorCode).Append(",");
            msg.AppendFormat("Client:{0:X8},Server:{1:X8}", this.ClientNode, this.ServerNode);
            return msg.ToString();
        }

        #region Override Methods
        public override AbstractFinsMessage SetLocalAddress(string ipaddress)
        {
            return SetLocalAddress(IPAddress.Parse(ipaddress));
        }

        public override AbstractFinsMessage SetLocalAddress(IPEndPoint ipaddress)
        {
            return SetLocalAddress(ipaddress.Address);
        }

        /// <summary>
        /// 客户端节点地址取IP地址的最后一部分
        /// </summary>
        public override AbstractFinsMessage SetLocalAddress(IPAddress ipaddress)
        {
            this.ClientNode = IPUtility.ConvertToNumber(ipaddress) & 0xFF;
            return this;
        }

        public override AbstractFinsMessage SetRemoteAddress(string ipaddress)
        {
            return SetRemoteAddress(IPAddress.Parse(ipaddress));
        }

        public override AbstractFinsMessage SetRemoteAddress(IPEndPoint ipaddress)
        {
            return SetRemoteAddress(ipaddress.Address);
        }

        /// <summary>
        /// 服务端节点地址取IP地址的最后一部分
        /// </summary>
        public override AbstractFinsMessage SetRemoteAddress(IPAddress ipaddress)
        {
            this.ServerNode = IPUtility.ConvertToNumber(ipaddress) & 0xFF;
            return this;
        }
        #endregion
    }
}
