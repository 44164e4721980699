/*
 * Cuts a byte stream into frames of exactly Length bytes. doFilter waits until that many bytes are
 * buffered, then reports exactly Length bytes as both the frame and the amount consumed, and
 * leaves the rest for the next call. A Length of 0 or less falls back to the base class, which
 * takes the whole buffer.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.Common;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Protocol.Stream
{

    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(CommunicateProtocolTypeConverter))]
    public class StreamProtocolInfoWithFixLength : StreamProtocolInfo
    {

        /// <summary>
		/// 数据固定长度,大于0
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
        /// Defaults to 0, so a new instance behaves like the base class until Length is set.
        /// </summary>
        private int mLength;



        public StreamProtocolInfoWithFixLength()
            : base(EnumCommunicationProtocolType.TcpClient)
        {
        }

        public StreamProtocolInfoWithFixLength(EnumCommunicationProtocolType p, int value)
            : base(p)
        {
            this.mLength = value;
        }

        public StreamProtocolInfoWithFixLength(AbstractProtocolBase other)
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

            if (other is StreamProtocolInfoWithFixLength)
            {
                this.mLength = (other as StreamProtocolInfoWithFixLength).Length;

            }
        }

        public override AbstractProtocolBase Clone()
        {
            return new StreamProtocolInfoWithFixLength(this);
        }

        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = 0;
            //只能是定长读取


            if (Length > 0)
            {
                if (length < Length)
                {
                    // Returning false with readlength 0 consumes nothing and waits for a full
                    // frame.
                    return false;
                }

                // Example: 25 bytes buffered with Length 10 gives both length and readlength 10,
                // leaving 15 bytes. offset is not changed.
                readlength = length = Length;
                return true;
            }

            return base.doFilter(buffer, ref offset, ref length, out readlength);




        }



    }
}
