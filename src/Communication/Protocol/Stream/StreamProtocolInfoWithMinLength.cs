/*
 * Releases buffered data once at least Length bytes are available, passing the whole buffer
 * through as one frame and consuming all of it. This differs from the fixed-length variant, which
 * cuts exactly Length bytes. A Length of 0 or less falls back to the base class, which also takes
 * the whole buffer.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.Common;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Policy;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Protocol.Stream
{

    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(CommunicateProtocolTypeConverter))]
    public class StreamProtocolInfoWithMinLength : StreamProtocolInfo
    {
        /// <summary>
        /// 数据固定长度,大于0,表示最小长度
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [OrderIndex(20)]
        [Category("Design")]
        public virtual int Length
        {
            get
            {
                return mLength;
            }
            set
            {
                if (mLength != value)
                {
                    var curr = mLength;
                    mLength = value;
                    NotifyPropertyChanged(curr, value);
                }
            }
        }
        /// <summary>
        /// Defaults to 1, so any non-empty buffer passes.
        /// </summary>
        private int mLength = 1;

        public StreamProtocolInfoWithMinLength()
            : base(EnumCommunicationProtocolType.TcpClient)
        {
        }

        public StreamProtocolInfoWithMinLength(EnumCommunicationProtocolType p, int value)
            : base(p)
        {
            this.mLength = value;
        }

        public StreamProtocolInfoWithMinLength(AbstractProtocolBase other)
            : this()
        {
            this.CopyFrom(other, true);
        }

        public override void CopyFrom(AbstractProtocolBase other, bool deepclone)
        {
            if (other == null)
            {
                return;
            }
            base.CopyFrom(other, deepclone);

            if (other is StreamProtocolInfoWithMinLength)
            {
                this.mLength = (other as StreamProtocolInfoWithMinLength).Length;

            }
        }

        public override AbstractProtocolBase Clone()
        {
            return new StreamProtocolInfoWithMinLength(this);
        }
        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = 0;

            //只要数据长度大于指定的长度,即返回长度数据
            if (Length > 0)
            {
                if (length < Length)
                {
                    // With fewer bytes than Length, nothing is consumed and the caller waits.
                    return false;
                }

                // The whole buffer is consumed and length is left unchanged. Example: Length 4
                // with 9 bytes buffered gives readlength 9 and length 9.
                readlength = length;
                return true;
            }

            return base.doFilter(buffer, ref offset, ref length, out readlength);
        }
    }
}
