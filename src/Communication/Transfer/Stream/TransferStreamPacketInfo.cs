/*
 * Tracks one outgoing message through a stream transfer: it holds the message, its encoded bytes,
 * retry counters, timestamps and a send status, and answers whether the packet is sent, may be
 * retried, or has waited too long for a reply. TryFormatMessage encodes Value into Payload once
 * and caches it; assigning SentStatus stamps the send or receive time; SetResult stores the reply
 * and records the result. The derived class adds a result callback that fires at most once,
 * guarded by a lock on the callback delegate, and an event that SentStatusCallback signals so a
 * caller blocked in WaitForSentStatus can resume. Copies made by CopyFrom, the copy constructors
 * and Clone share references to the message, payload bytes, sender, reply and, in the derived
 * class, the event.
 */
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Threading;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;


namespace Zenteto.CommonModelLibrary.Communication.Transfer.Stream
{
    using TransferMessageBase = AbstractTransferMessageBase;


    /// <summary>
    /// •数据传输层数据包
    /// 只要在数据传输层调用具有传输行为的方法，则都会有个本类作为该次操作的结果对象
    /// 如果基于IStartConnection的 Start/Stop/Reset/IsOpen ，那么他们的调用状态与本对象无关
    /// </summary>
    [Serializable()]
    [System.ComponentModel.Description("数据传输层数据包")]
#pragma warning disable CA1416
#pragma warning disable SYSLIB0011
    [System.Runtime.InteropServices.ComVisible(true)]
    [DataContract()]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class TransferStreamPacketInfo
    {
        #region Property or Method/Operator
        /// <summary>
        /// Zero means no sequence number yet: TryFormatMessage and CheckAndFillSequenceID fill it
        /// only while it is 0.
        /// </summary>
        [DataMember()]
        [System.ComponentModel.Category("Design")]
        [Attr.OrderIndex(101)]
        [XmlAttribute]
        public virtual UInt16 SequenceID { get; set; }

        /// <summary>
        /// 允许发送的最大
        /// </summary>
        [DataMember()]
        [XmlAttribute]
        [System.ComponentModel.Category("Design")]
        [Attr.OrderIndex(200)]
        public virtual int AllowRetryCount { get; set; }
        /// <summary>
        /// Compared with AllowRetryCount by IsAllowSendRetry and IsSendDone; nothing in this class
        /// increments it, so the sending code must.
        /// </summary>
        [DataMember()]
        [Attr.ReadOnly(true, true)]
        [XmlAttribute]
        [System.ComponentModel.Category("Data")]
        public virtual int SentCount { get; set; }
        /// <summary>
        /// Written only when SentStatus changes to Sending, or by the constructor and CopyFrom.
        /// </summary>
        [DataMember()]
        [Attr.ReadOnly(true, true)]
        [XmlAttribute]
        [System.ComponentModel.Category("Data")]
        public virtual long SentTimeTicks { get; private set; }
        /// <summary>
        /// 发送后，等待接收的超时时间，0表示不需要等待接收回复；-1 表示无限期等待
        /// 
        /// </summary>
        [DataMember()]
        [Attr.ReadOnly(true, true)]
        [XmlAttribute]
        [System.ComponentModel.Category("Data")]
        public virtual long WaitResponseTimeout { get; set; }

        /// <summary>
        /// Stamped when SentStatus moves to ReceivedMessage or later, and again by every
        /// SetResult(object, OperateResult).
        /// </summary>
        [DataMember()]
        [Attr.ReadOnly(true, true)]
        [XmlAttribute]
        [System.ComponentModel.Category("Data")]
        public virtual long ReceivedTimeTicks { get; set; }
        /// <summary>
        /// IsSent counts the packet as sent once this reaches Payload.Length.
        /// </summary>
        [DataMember()]
        [Attr.ReadOnly(true, true)]
        [XmlAttribute]
        [System.ComponentModel.Category("Data")]
        public virtual int SentSize { get; set; }

        /// <summary>
        /// Also the start point for IsResponseTimeout, so the reply timeout runs from creation, not
        /// from sending.
        /// </summary>
        [DataMember()]
        [Attr.ReadOnly(true, true)]
        [XmlAttribute]
        [System.ComponentModel.Category("Data")]
        public virtual long CreateTimeTicks { get; set; }

        [DataMember()]
        [Attr.ReadOnly(true, true)]
        [XmlAttribute]
        [System.ComponentModel.Category("Data")]
        public virtual Model.EnumPacketStatus SentStatus
        {
            get
            {
                return this.mSentStatus;
            }
            set
            {
                // Assigning the current status again does nothing, so repeated updates do not move
                // the timestamps.
                if(this.mSentStatus!= value)
                {
                    this.mSentStatus = value;

                    if(value == EnumPacketStatus.Sending)
                    {
                        SentTimeTicks = DateHelper.UtcNow.Ticks;
                    }
                    else if(value >= EnumPacketStatus.ReceivedMessage)
                    {
                        ReceivedTimeTicks = DateHelper.UtcNow.Ticks;
                    }
                }
            }
        }
        /// <summary>
        /// CopyFrom writes this field directly, bypassing the setter, so copied timestamps are kept
        /// rather than restamped.
        /// </summary>
        private Model.EnumPacketStatus mSentStatus = EnumPacketStatus.PendingSend;

        /// <summary>
        /// Passed as the sender argument when SetResult(TransferMessageBase) forwards the result.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlAttribute]
        [System.ComponentModel.Category("Data")]
        [XmlIgnore()]
        [Attr.Ignore()]
        public virtual IConnection Sender { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlAttribute]
        [XmlIgnore()]
        [Attr.Ignore()]
        public virtual TransferMessageBase Value { get; set; }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlAttribute]
        [XmlIgnore()]
        [Attr.Ignore()]
        public virtual TransferMessageBase RespValue { get; set; }

        /// <summary>
        /// Filled by the first successful TryFormatMessage; once non-empty it is returned as is, so
        /// changing Value afterwards does not change what gets sent.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore()]
        [Attr.Ignore()]
        public byte[] Payload { get; private set; }

        public TransferStreamPacketInfo(int seqID = 0)
        {
            // The modulo is by 65535, so 65535 becomes 0 and 70000 becomes 4465.
            this.SequenceID = (ushort)(seqID % UInt16.MaxValue);
            this.mSentStatus = EnumPacketStatus.PendingSend;
            this.Value = null;
            this.CreateTimeTicks = DateHelper.UtcNow.Ticks;
            this.Sender = null;
            this.SentCount = 0;
            this.AllowRetryCount = 0;
            this.Payload = null;
            this.SentSize = 0;
            this.SentTimeTicks = 0;
            this.WaitResponseTimeout = 0;
            this.ReceivedTimeTicks = 0;
            this.RespValue = null;
        }
        /// <summary>
        /// The sequence number is taken from the message, replacing the value the chained
        /// constructor set.
        /// </summary>
        public TransferStreamPacketInfo(TransferMessageBase value)
            : this(0)
        {            
            if(null!= value)
                this.SequenceID = value.SequenceID;
            else
            {
                throw new ArgumentNullException("AbstractTransferMessageBase object can't be null...");
            }

            this.Value = value;
        }
        /// <summary>
        /// These three helpers format the stored tick values through DateHelper as two-digit year
        /// down to milliseconds.
        /// </summary>
        public string CreateDateTimeString()
        {
            return DateHelper.ToStringFromTicksEpoch(this.CreateTimeTicks, "yy-MM-dd HH:mm:ss.fff");
        }
        public string SentDateTimeString()
        {
            return DateHelper.ToStringFromTicksEpoch(this.SentTimeTicks, "yy-MM-dd HH:mm:ss.fff");
        }
        public string ReceivedDateTimeString()
        {
            return DateHelper.ToStringFromTicksEpoch(this.ReceivedTimeTicks, "yy-MM-dd HH:mm:ss.fff");
        }
        /// <summary>
        /// other must not be null, since its SequenceID is read before CopyFrom's null check; the
        /// creation time stamped by this(...) is then overwritten by the copied one.
        /// </summary>
        public TransferStreamPacketInfo(TransferStreamPacketInfo other) : this(other.SequenceID)
        {
			this.CopyFrom(other);
        }

        /// <summary>
        /// Returns false and changes nothing on null; otherwise copies every field, sharing the
        /// referenced objects with other.
        /// </summary>
        public virtual bool CopyFrom(TransferStreamPacketInfo other)
        {
            if(null == other)
            { return false; }

            this.SequenceID = other.SequenceID;
            this.CreateTimeTicks = other.CreateTimeTicks;
            this.Value = other.Value;
            this.Payload = other.Payload;
            this.Sender = other.Sender;
            this.mSentStatus = other.mSentStatus;
            this.SentCount = other.SentCount;
            this.AllowRetryCount = other.AllowRetryCount;
            this.SentTimeTicks = other.SentTimeTicks;
            this.ReceivedTimeTicks = other.ReceivedTimeTicks;
            this.WaitResponseTimeout = other.WaitResponseTimeout;
            this.SentSize = other.SentSize;
            this.RespValue = other.RespValue;

            return true;
        }

        public virtual TransferStreamPacketInfo Clone()
        {
            return new TransferStreamPacketInfo(this);
        }

        /// <summary>
        /// 把 Value 进行序列化，生成 byte[] Payload，才可以发送
        /// </summary>
        /// <param name="msg_encoder"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns>0：TransferStreamPacketInfo.Value is null
        ///          -1:序列化错误
        ///          >0：Payload.Length</returns>
        public virtual int TryFormatMessage(IStreamProtocol msg_encoder, byte[] buffer, int offset, int length)
        {
            // A cached payload short-circuits encoding, so calling this repeatedly is cheap and
            // keeps the same bytes.
            if(null != this.Payload
                && this.Payload.Length > 0)
            {
                return this.Payload.Length;
            }

            if (null == this.Value)
            {
                return 0;
            }

            // A packet made without a sequence number adopts the message's own.
            if(this.SequenceID ==0)
            {
                this.SequenceID = this.Value.SequenceID;
            }

            // The encoder receives endOffset by ref and may move it, but the copy starts at the
            // original offset and takes result bytes: with offset 10 and result 25, Payload is
            // buffer[10..35).
            int endOffset = offset;
            int result = msg_encoder.Encode(this.Value, buffer, ref endOffset, length);
            // A zero or negative result leaves Payload null, so a later call encodes again.
            if (result > 0)
            {
                this.Payload = new byte[result];
                Buffer.BlockCopy(buffer, offset, this.Payload, 0, result);
            }

            return result;
        }


        public virtual bool IsSent()
        {
            // Sending already counts as sent, so a packet in flight is never offered for retry.
            if (this.SentStatus >= EnumPacketStatus.Sending
                || this.SentStatus == EnumPacketStatus.SentSuccess)
            {
                return true;
            }
            else if (this.Payload != null
                && this.SentSize >= this.Payload.Length)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only for an unsent packet with retries left: AllowRetryCount 3 and SentCount 2
        /// gives true, SentCount 3 gives false; with both at their default of 0 it is false.
        /// </summary>
        public virtual bool IsAllowSendRetry()
        {
            // we don't arrow multiple SentSuccess, multiple sent it.
            if (this.IsSent() == true) return false;
            
            if (this.AllowRetryCount > this.SentCount) return true;

            return false;
        }


        /// <summary>
        /// Always the exact negation of IsAllowSendRetry: done when sent or when retries are used
        /// up.
        /// </summary>
        public virtual bool IsSendDone()
        {
            if (this.IsSent() == true)
            {
                return true;
            }
            if (this.AllowRetryCount > this.SentCount)
            {
                return false;
            }
            return true;
        }
        public virtual bool IsResponseTimeout()
        {
            // WaitResponseTimeout is in milliseconds; 0 and -1 never time out here. For 500 the
            // limit is 500 × 10,000 = 5,000,000 ticks after creation.
            if (this.WaitResponseTimeout > 0)
            {
                if ((DateHelper.UtcNow.Ticks - this.CreateTimeTicks) >= (this.WaitResponseTimeout*TimeSpan.TicksPerMillisecond))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The base class keeps no result flag, so it always reports true; the callback subclass
        /// tracks the real state.
        /// </summary>
        public virtual bool IsAlreadySetResult()
        {
            return true;
        }
        /// <summary>
        /// The base only stamps the receive time; the override adds the once-only callback.
        /// </summary>
        public virtual void SetResult(object sender, OperateResult result)
        {
            this.ReceivedTimeTicks = DateHelper.UtcNow.Ticks;
        }
        public virtual void SetResult(TransferMessageBase result)
        {
            // Order matters: the status change stamps ReceivedTimeTicks, the reply is stored, then
            // the virtual SetResult runs, which in the subclass invokes the callback with a
            // success result wrapping the reply.
            this.SentStatus = EnumPacketStatus.ReceivedMessage;
            this.RespValue = result;
            this.SetResult(this.Sender, OperateResult.CreateSuccessResult(result));
        }
        /// <summary>
        /// The subclass override also wakes threads waiting in WaitForSentStatus.
        /// </summary>
        public virtual void SentStatusCallback(EnumPacketStatus result)
        {
            this.SentStatus = result;
        }

        /// <summary>
        /// The handler's NextShort is called only when no number is set, so no number is used up
        /// for a packet that already has one.
        /// </summary>
        public virtual UInt16 CheckAndFillSequenceID(INextShortSequenceID handler)
        {
            if (this.SequenceID == 0)
            {
                return this.CheckAndFillSequenceID(handler.NextShort());
            }
            return this.SequenceID;
        }
        public virtual UInt16 CheckAndFillSequenceID(UInt16 value)
        {
            if (this.SequenceID == 0)
            {
                // A 0 from the source is turned into 1 so the ID never stays unassigned; an
                // existing non-zero ID is kept and value is ignored.
                if (value == 0) value = 0x0001;
                this.SequenceID = value;
            }
            return this.SequenceID;
        }
        #endregion
    }


    /// <summary>
    /// 带回调的命令
    /// 通常都是高优先级的命令需要实时处理
    /// </summary>
    public class TransferStreamPacketInfoWithResultCallback
        : TransferStreamPacketInfo, Model.Args.ISetResultEventArgs
    {
        #region Property or Method/Operator
        /// <summary>
        /// 回调函数必须设定，否则丢失回调状态
        /// </summary>
        public readonly Action<object, OperateResult> ResultCallback;
        /// <summary>
        /// Zero means no result yet; set by the first SetResult and read and written only while
        /// holding the monitor on ResultCallback.
        /// </summary>
        public long SetResultTimeTicks { get; protected set; }

        /// <summary>
        /// Created unsignalled; the copy constructor hands the same event to the copy, so
        /// signalling either one releases waiters on both.
        /// </summary>
        private readonly Threading.ISignalResetEvent mSemaphoreEvent = new Threading.Pools.ZentetoManualResetEvent(false);

        public TransferStreamPacketInfoWithResultCallback(Action<object, OperateResult> callback
            , int seqID = 0)
            : base(seqID)
        {
            // The null check is what lets SetResult and IsAlreadySetResult lock on and invoke the
            // delegate without further checks.
            if (callback == null)
                throw new ArgumentNullException("TransferStreamPacketInfoWithResultCallback() ResultCallback can't be null."); 
            this.ResultCallback = callback;
            this.SetResultTimeTicks = 0;
        }

        public TransferStreamPacketInfoWithResultCallback(Action<object, OperateResult> callback,
            TransferMessageBase value)
            : base(value)
        {
            if (callback == null)
                throw new ArgumentNullException("TransferStreamPacketInfoWithResultCallback() ResultCallback can't be null.");
            this.ResultCallback = callback;
            this.SetResultTimeTicks = 0;
        }

        /// <summary>
        /// SetResultTimeTicks is not copied, so the copy starts with no result recorded and its own
        /// first SetResult invokes the shared callback again.
        /// </summary>
        public TransferStreamPacketInfoWithResultCallback(TransferStreamPacketInfoWithResultCallback other) 
            : this(other.ResultCallback, other.SequenceID)
        {
            this.CopyFrom(other);
            this.mSemaphoreEvent = other.mSemaphoreEvent;
        }
        public override bool IsAlreadySetResult()
        {
            bool hasSet = false;
            // Copies share the same delegate object, so they also share this lock.
            System.Threading.Monitor.Enter(this.ResultCallback);
            if(this.SetResultTimeTicks !=0)
            {
                hasSet = true;
            }
            System.Threading.Monitor.Exit(this.ResultCallback);
            return hasSet;
        }
        public override void SetResult(object sender, OperateResult result)
        {
            bool needcallback = false;
            System.Threading.Monitor.Enter(this.ResultCallback);
            // Only the first caller finds 0 and is chosen to invoke the callback; later calls
            // still update the receive time through the base.
            if (this.SetResultTimeTicks == 0)
            {
                needcallback = true;
                this.SetResultTimeTicks = DateHelper.UtcNow.Ticks;
            }
            System.Threading.Monitor.Exit(this.ResultCallback);
            base.SetResult(sender, result);
            //this.ResultCallback的判定在构造时强制进行，不会为空
            if (needcallback)
            {
                // Invoked after the monitor is released, so other threads calling SetResult or
                // IsAlreadySetResult are not held up while the callback runs.
                this.ResultCallback.Invoke(sender, result);
            }
        }

        public override TransferStreamPacketInfo Clone()
        {
            return new TransferStreamPacketInfoWithResultCallback(this);
        }

        /// <summary>
        /// 一定会等到结果
        /// </summary>
        /// <returns>true：等到信号</returns>
        public bool WaitForSentStatus()
        {
            return this.WaitForSentStatus(-1);
        }

        public bool WaitForSentStatus(int timeout)
        {
            var event1 = this.mSemaphoreEvent;
            bool result = true;
            if (event1 != null)
            {
                // A positive timeout waits that many milliseconds, a negative one waits without
                // limit, and 0 returns false at once without checking the event.
                if (timeout > 0)
                {
                    result = event1.Wait(timeout);
                }
                else if (timeout < 0)
                {
                    result = event1.Wait(-1);
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        public virtual void ReleaseSentResult()
        {
            // Releases threads blocked in WaitForSentStatus.
            this.mSemaphoreEvent.SetSignal();
        }


        public override void SentStatusCallback(EnumPacketStatus result)
        {
            // The status is stored before signalling, so a thread woken by the event already sees
            // the new status.
            base.SentStatusCallback(result);

            //当完数据成后退 释放信号量
            this.ReleaseSentResult();
        }

        #endregion
    }
}
