/*
 * Models a FINS message with the Error command code, built either as a default instance or with a
 * given sequence ID. Cloning and the copy constructor both go through CopyFrom, which takes the
 * base fields and, from another ErrorFinsMessage, its Payload. The message always reports itself
 * as a response, and every address setter leaves it unchanged.
 */
using System.Net;
using Zenteto.CommonModelLibrary.Communication.Transfer.Stream.Sock;
using Zenteto.CommonModelLibrary.Model;
using System.Text;

namespace Zenteto.CommonModelLibrary.Communication.Message.Fins
{
    /// <summary>
    /// Fins的数据接收端 发送给Server的应答消息
    /// </summary>
    public class ErrorFinsMessage : AbstractFinsMessage
    {
        // 格式：
        // HEAD4B(FINS数据格式) +   Command(4B) +  ErrorCode(4B)

        public byte[] Payload { set; get; } = null;

        public ErrorFinsMessage() : base(CommandCode.Error)
        {
        }

        /// <summary>
        /// 构造缺省实例
        /// </summary>
        public ErrorFinsMessage(byte seqID) : base(CommandCode.Error, seqID)
        {
        }

        public ErrorFinsMessage(AbstractTransferMessageBase other) : this()
        {
            // Runs after this() has set the Error command, so the copied base fields are applied
            // on top of a default instance.
            CopyFrom(other, true);
        }


        public override AbstractTransferMessageBase Clone()
        {
            return new ErrorFinsMessage(this);
        }

        public override bool CopyFrom(AbstractTransferMessageBase obj, bool deepclone)
        {
            // A null source leaves this instance untouched.
            if (obj == null) return false;

            base.CopyFrom(obj, deepclone);
            // A source of another message type still returns true after the base copy, and the
            // current Payload is kept.
            if (obj is ErrorFinsMessage)
            {
                var msg = obj as ErrorFinsMessage;
                // Shares the same array object rather than copying its bytes.
                this.Payload = msg.Payload;
            }
            return true;
        }

        public override string ToString()
        {
            StringBuilder msg = new StringBuilder();
            msg.Append("FinsHandShake").Append(",");
            msg.Append(this.Command).Append(",");
            // Pads to eight hex digits, so an integer ErrorCode of 1 is written as 00000001,
            // followed by a trailing comma.
            msg.AppendFormat("{0:X8}",this.ErrorCode).Append(",");
            return msg.ToString();
        }



        /// <summary>
        /// 是否为应答消息
        /// </summary>
        /// <returns></returns>
        public override bool IsResponse()
        {
            return true;
        }

        #region Override Methods
        /// <summary>
        /// Returns this so chained calls go on; Debug.Assert only fires in DEBUG builds.
        /// </summary>
        public override AbstractFinsMessage SetLocalAddress(string ipaddress)
        {
            System.Diagnostics.Debug.Assert(false, "应答消息不设置目标地址");
            return this;
        }

        public override AbstractFinsMessage SetLocalAddress(IPEndPoint ipaddress)
        {
            System.Diagnostics.Debug.Assert(false, "应答消息不设置目标地址");
            return this;
        }

        public override AbstractFinsMessage SetLocalAddress(IPAddress ipaddress)
        {
            System.Diagnostics.Debug.Assert(false, "应答消息不设置目标地址");
            return this;
        }

        public override AbstractFinsMessage SetRemoteAddress(string ipaddress)
        {
            System.Diagnostics.Debug.Assert(false, "应答消息不设置目标地址");
            return this;
        }
        public override AbstractFinsMessage SetRemoteAddress(IPEndPoint ipaddress)
        {
            System.Diagnostics.Debug.Assert(false, "应答消息不设置目标地址");
            return this;
        }
        public override AbstractFinsMessage SetRemoteAddress(IPAddress ipaddress)
        {
            System.Diagnostics.Debug.Assert(false, "应答消息不设置目标地址");
            return this;
        }
        #endregion
    }
}
