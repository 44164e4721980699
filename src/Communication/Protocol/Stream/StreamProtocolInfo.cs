/*
 * Treats whatever bytes are buffered as a single message. doFilter claims the whole buffer,
 * doParse wraps it as a binary or string message according to Model, and Encode hands the message
 * to its own IBinaryEncoder. In FIFO mode, PushOne queues request sequence IDs and PopOne takes
 * them back in arrival order. A response whose SequenceID is 0 is paired with the request being
 * tested and takes that request's ID. Subclasses override doFilter to cut frames by end marker,
 * length, or head and end markers.
 */
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.Common;
using Zenteto.Logging;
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
    public class StreamProtocolInfo : AbstractProtocolBase, ICommaEncoder, ICommaDecoder, IFifoMode
    {
        /// <summary>
        /// CopyFrom writes this field directly, bypassing the setter, so copying neither raises a
        /// change notice nor clears the queue.
        /// </summary>
        private bool mIsFifoMode = false;

        [DataMember]
        [XmlAttribute]
        [Category("Data")]
        [Attr.OrderIndex(121)]
        public virtual bool IsFifoMode
        {
            get
            {
                return mIsFifoMode;
            }
            set
            {
                if (mIsFifoMode != value)
                {
                    var curr = mIsFifoMode;
                    mIsFifoMode = value;
                    NotifyPropertyChanged(curr, value);
                    //只有队列发生变化时，才重置缓存的seqid队列，如true==>true不进行重置
                    Reset();
                }
            }
        }

        /// <summary>
        /// The default constructor uses TcpClient as the protocol type.
        /// </summary>
        public StreamProtocolInfo() : this(EnumCommunicationProtocolType.TcpClient)
        {
        }
        /// <summary>
        /// Filled only while FIFO mode is on, and drained in arrival order by PopOne or emptied by
        /// Reset.
        /// </summary>
        ConcurrentQueue<ushort> mRequestSequenceIds = new ConcurrentQueue<ushort>();

        /// <summary>
        /// 反序列化(DataContract)不执行字段初始化, 在设置 IsFifoMode 之前建立队列
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            mRequestSequenceIds = new ConcurrentQueue<ushort>();
        }
        public StreamProtocolInfo(EnumCommunicationProtocolType p) : base(p)
        {
        }

        public StreamProtocolInfo(AbstractProtocolBase other)
            : this()
        {
            this.CopyFrom(other, true);
        }
        /// <summary>
        /// A null source leaves this instance unchanged. The base fields are copied first and then
        /// the FIFO flag. The queue itself is not copied, so a clone starts with an empty queue.
        /// </summary>
        public override void CopyFrom(AbstractProtocolBase obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }

            base.CopyFrom(obj, deepclone);

            if (obj is StreamProtocolInfo)
            {
                var other = obj as StreamProtocolInfo;
                mIsFifoMode = other.mIsFifoMode;
            }
        }

        public override AbstractProtocolBase Clone()
        {
            return new StreamProtocolInfo(this);
        }


        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);


        }


        public void Reset()
        {
            ushort seqid = 0;
            // The loop dequeues until TryDequeue fails, so the queue is empty once it returns.
            while (mRequestSequenceIds.TryDequeue(out seqid))
            {
                //supply empty body
            }
        }

        public void PushOne(ushort seqid)
        {

            // While FIFO mode is off the ID is discarded.
            if (mIsFifoMode)
            {
                mRequestSequenceIds.Enqueue(seqid);
            }
        }

        public UInt16 PopOne()
        {
            UInt16 seqid = 0;
            // An empty queue returns 0, which cannot be told apart from a queued ID of 0.
            mRequestSequenceIds.TryDequeue(out seqid);

            return seqid;
        }

        protected override bool OnPredicateMatchTransferMessage(AbstractTransferMessageBase request, AbstractTransferMessageBase response)
        {
            //先进先出队列时，可以认为是匹配的
            if (mIsFifoMode)
            {
                // A response with no ID is taken to answer this request and gets the request's ID.
                // Example: request 7 turns the response into 7. A non-zero response ID goes to
                // base matching.
                if (response.SequenceID == 0)
                {
                    response.SequenceID = request.SequenceID;
                    return true;
                }

            }


            return base.OnPredicateMatchTransferMessage(request, response);
        }



        protected override AbstractTransferMessageBase doParse(byte[] buffer, int offset, int length, ref int readlength)
        {

            // Model selects the message type. Any model other than Binary or String throws
            // NotImplementedException.
            switch (this.Model)
            {
                case EnumCommunicationProtocolType.Binary:
                    return new TransferBinaryMessage(buffer, offset, length, 0);
                case EnumCommunicationProtocolType.String:
                    return new TransferStringMessage(buffer, offset, length, 0);
                default:
                    throw new NotImplementedException("doParse(" + GetType().Name + ") not implement for Protocol:" + Model);

            }


        }

        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            // The whole buffer is always claimed and true is always returned, including when
            // length is 0.
            readlength = length;

            return true;
        }

        public override int Encode(AbstractTransferMessageBase msg, byte[] buffer, ref int offset, int length)
        {
            // A null message or zero space writes nothing: a warning is logged and 0 is returned.
            if (msg == null || length == 0)
            {
                LoggerFactory.GetLogger(this.GetType()).Warnf("Encode(1), msg:{0} is null or length:{1} is 0", msg == null ? "null" : msg.GetType().Name, length);
                return 0;
            }

            if (msg is IBinaryEncoder)
            {
                return (msg as IBinaryEncoder).TryBinaryEncode(buffer, ref offset, length);
            }


            // A message that does not implement IBinaryEncoder falls back to the base encoder.
            return base.Encode(msg, buffer, ref offset, length);
        }





    }
}
