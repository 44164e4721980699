/*
 * Defines the event-argument objects that carry a command code and a payload between senders,
 * handlers and connections. Every command message gets a process-wide sequence MsgID and a UTC
 * tick stamp. Result-bearing variants guard their callback so it is invoked at most once, using
 * the callback delegate itself as the lock. Sync variants add a pooled signal that lets one thread
 * block in Wait until another thread calls SetResult. Connection-bound messages can be turned into
 * plain sender command messages or transfer-stream packets, and the result callback and timeout
 * follow along.
 */
using System;

using System.Threading;

using Zenteto.CommonModelLibrary.Threading;
using Zenteto.CommonModelLibrary.Threading.Pools;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Communication.Transfer.Stream;

namespace Zenteto.CommonModelLibrary.Model.Args
{
    /// <summary>
    /// Base wrapper that exposes one payload value; the value is fixed at construction because the
    /// field is readonly.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("F4388714-BC4A-49F1-9DD9-0520FC997783")]
    public class GenericEventArgs<T> : EventArgs
    {
        #region attributes
        public readonly T Value;
        #endregion attributes

        #region constructors
        public GenericEventArgs(T v)
        {
            this.Value = v;
        }
        #endregion constructors
    }

    [Serializable]
    [System.Runtime.InteropServices.Guid("9B154789-BBD4-4813-A69C-78B7576279C2")]
    public class IntegerEventArgs : GenericEventArgs<int>
    {
        #region constructors
        public IntegerEventArgs(int v)
            : base(v)
        {
        }
        #endregion constructors
    }

    [Serializable]
    [System.Runtime.InteropServices.Guid("AE1B4573-1941-40E9-BE52-CB789FD51471")]
    public class BoolEventArgs : GenericEventArgs<bool>
    {
        #region constructors
        public BoolEventArgs(bool v)
            : base(v)
        {
        }
        #endregion constructors
    }

    [Serializable]
    [System.Runtime.InteropServices.Guid("E51EAAD3-0938-4356-8788-157F0FB99649")]
    public class StringEventArgs : GenericEventArgs<string>
    {
        #region constructors
        public StringEventArgs(string v)
            : base(v)
        {
        }
        #endregion constructors
    }

    [Serializable]
    [System.Runtime.InteropServices.Guid("A9A8901E-649F-4D18-9F10-44F0FB4B668B")]
    public class ObjectEventArgs : GenericEventArgs<object>
    {
        #region constructors
        public ObjectEventArgs(object v)
            : base(v)
        {
        }
        #endregion constructors
    }

    [Serializable]
    [System.Runtime.InteropServices.Guid("3762C17A-4D5C-415F-8B3A-1133D51FCACB")]
    public class CommandMessageEventArgs : ObjectEventArgs, IDisposable
    {
        #region attributes
        /// <summary>
        /// Command code compared by the Equals overrides below; enum-based constructors store it as
        /// the enum's uint value.
        /// </summary>
        public readonly uint Command = 0;
        public readonly long TimeTicks = 0;
        /// <summary>
        /// Taken from the shared SEQ_ID counter, or copied by the copy constructor, so a copy keeps
        /// the same id as its source.
        /// </summary>
        public readonly long MsgID = 0;

        /// <summary>
        /// Shared by all instances and only changed through Interlocked, so constructors running on
        /// different threads still get distinct ids.
        /// </summary>
        private static long SEQ_ID = 0;
        #endregion attributes

        #region constructors
        public CommandMessageEventArgs(uint cmd, object value)
            : base(value)
        {
            this.Command = cmd;
            this.TimeTicks = DateTime.UtcNow.Ticks;
            // Interlocked.Increment makes the counter step atomic. The mask clears the top four
            // bits, so the id stays positive. For example, the first message ever built gets 1 &
            // mask = 1, plus one, giving MsgID 2. If the counter wraps to long.MinValue, the mask
            // yields 0 and the id becomes 1.
            this.MsgID = (Interlocked.Increment(ref CommandMessageEventArgs.SEQ_ID) & 0x0FFFFFFFFFFFFFFF) + 1;
        }

        public CommandMessageEventArgs(EnumCommandMessage command, object value)
            : this((uint)command, value)
        {
        }

        /// <summary>
        /// Copies the command, payload reference and MsgID, but stamps a fresh TimeTicks, so the
        /// copy records when it was made.
        /// </summary>
        public CommandMessageEventArgs(CommandMessageEventArgs other)
            : base(other.Value)
        {
            this.Command = other.Command;
            // The time is re-read here, so TimeTicks is when this copy was made, not when the
            // original was made.
            this.TimeTicks = DateTime.UtcNow.Ticks;
            this.MsgID = other.MsgID;
        }
        #endregion constructors

        #region methods
        /// <summary>
        /// Equality is by command code only, so a message can be matched against a bare number or
        /// enum value. For example, a message with Command 7 equals (int)7 and 7.0, and it equals
        /// any other CommandMessageEventArgs with Command 7 whatever the payloads.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (BinaryUtil.IsNumeric(obj.GetType()) || obj is EnumCommandMessage)
            {
                // Both sides are compared as doubles, so an integer of any width and an enum value
                // all compare by their numeric value.
                if (this.Command == Convert.ToDouble(obj))
                {
                    return true;
                }
                return false;
            }

            if (obj is CommandMessageEventArgs)
            {
                if (this.Command == ((CommandMessageEventArgs)obj).Command)
                {
                    return true;
                }
                return false;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// No-op hook; result-carrying subclasses override it to deliver the OperateResult to their
        /// callback.
        /// </summary>
        public virtual void SetResult(object sender, OperateResult result)
        {
            // for extend
        }

        public string CreateDateTimeString()
        {
            // Formats the creation time as two-digit year through milliseconds, for example
            // 24-03-05 14:07:09.123 in that pattern's layout.
            return DateHelper.ToStringFromTicksEpoch(TimeTicks, "yy-MM-dd HH:mm:ss.fff");
        }

        /// <summary>
        /// The message owns its payload: disposing the message disposes the Value if it implements
        /// IDisposable, so callers must not keep using a disposable payload afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            IDisposable disposobj = Value as IDisposable;
            if (disposobj != null)
            {
                disposobj.Dispose();
            }
        }
        #endregion methods
    }

    [Serializable]
    [System.Runtime.InteropServices.Guid("64847D26-C0D6-45D8-9F9B-09197951EBA5")]
    public class CommandWithResultMessageEventArgs : CommandMessageEventArgs, ISetResultEventArgs
    {
        #region attributes
        /// <summary>
        /// Required non-null by the constructor. Besides being the result target, it serves as the
        /// monitor object for every lock in this class and its subclass.
        /// </summary>
        public readonly Action<object, OperateResult> ResultCallback;
        #endregion attributes

        #region constructor
        /// <summary>
        /// Zero means no result has been delivered yet. Any non-zero value marks the message as
        /// answered, and later SetResult calls then become no-ops.
        /// </summary>
        public long SetResultTimeTicks { get; protected set; }

        public CommandWithResultMessageEventArgs(uint cmd, object value, Action<object, OperateResult> callback)
            : base(cmd, value)
        {
            // The null check is needed because Monitor.Enter on ResultCallback would throw on null
            // later.
            if (callback == null)
                throw (new ArgumentNullException("CommandWithResultMessageEventArgs() ResultCallback can't be null."));

            this.ResultCallback = callback;
            this.SetResultTimeTicks = 0;
        }

        public CommandWithResultMessageEventArgs(EnumCommandMessage cmd, object value, Action<object, OperateResult> callback)
            : this((uint)cmd, value, callback)
        {
        }
        #endregion constructor

        #region method
        /// <summary>
        /// (interface API)
        /// SetResultBase 物件是否已有回應結果,對應號碼必須相同為前提。
        /// </summary>
        /// <returns></returns>
        public virtual bool IsAlreadySetResult()
        {
            bool isSet = false;

            // Takes the same lock as SetResult, so the read sees a tick value written by another
            // thread's SetResult.
            System.Threading.Monitor.Enter(this.ResultCallback);
            if (SetResultTimeTicks != 0)
            {
                isSet = true;
            }
            System.Threading.Monitor.Exit(this.ResultCallback);
            return isSet;
        }
        #endregion method

        #region inherit overrides
        /// <summary>
        /// (interface API)
        /// 設定回應結果給等待回應的執行緒用，如果不產生回應則會timeout
        /// 所以SyncRunJob, SyncRunProgram 等必須有回應才能取得結果
        /// </summary>
        /// <param name="result"></param>
        public override void SetResult(object sender, OperateResult result)
        {
            // Check-then-set under the lock means that, of several threads calling SetResult at
            // once, only the first invokes the callback. The callback runs while the lock is held,
            // so it should not block waiting on another thread that needs this message's lock.
            System.Threading.Monitor.Enter(this.ResultCallback);
            try
            {
                if (this.SetResultTimeTicks == 0)
                {
                    this.SetResultTimeTicks = DateTime.UtcNow.Ticks;
                    this.ResultCallback(sender, result);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this.ResultCallback);
            }
        }
        #endregion inherit overrides
    }

    /// <summary>
    /// Adds blocking: a caller can Wait until SetResult or Release is called from elsewhere, or
    /// until the timeout expires.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("C0565251-3E66-4514-BA83-F700DB071670")]
    public class SyncCommandMessageEventArgs : CommandWithResultMessageEventArgs, ISyncSetResultEventArgs
    {
        #region attributes
        /// <summary>
        /// Milliseconds used by the parameterless Wait; a negative value means wait indefinitely,
        /// and zero means return false at once.
        /// </summary>
        public readonly int Timeout = -1;
        /// <summary>
        /// Non-null only while a thread is inside Wait. It is borrowed from the shared
        /// SignalPoolsManager and must be handed back to it exactly once, by either Wait or
        /// Release.
        /// </summary>
        private ISignalResetEvent mSemaphoreEvent = null;
        #endregion attributes

        #region constructor
        public SyncCommandMessageEventArgs(uint cmd, object value, Action<object, OperateResult> callback, int timeout = -1)
            : base(cmd, value, callback)
        {
            this.Timeout = timeout;
            this.mSemaphoreEvent = null;
        }

        public SyncCommandMessageEventArgs(EnumCommandMessage cmd, object value, Action<object, OperateResult> callback, int timeout = -1)
            : this((uint)cmd, value, callback, timeout)
        {
        }
        #endregion constructor

        #region method
        /// <summary>
        /// 同步執行時,可以啟動 Wait，等待 ResultCallback 被呼叫則可關掉 Wait
        /// </summary>
        /// <returns></returns>
        public bool Wait()
        {
            return this.Wait(this.Timeout);
        }

        /// <summary>
        /// 同步執行時,可以啟動 Wait，等待 ResultCallback 被呼叫則可關掉 Wait
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool Wait(int timeout)
        {
            ISignalResetEvent sig = null;

            System.Threading.Monitor.Enter(this.ResultCallback);
            try
            {
                // A result that arrived before Wait was called returns true immediately without
                // borrowing a signal from the pool.
                if (this.SetResultTimeTicks != 0) return true;

                // The signal is published in mSemaphoreEvent while the lock is held, so a Release
                // racing with this call either sees it and sets it, or runs entirely before it, in
                // which case the check above returns true.
                sig = this.mSemaphoreEvent = SingletonUtils<SignalPoolsManager>.Instance().Dequeue();
            }
            finally
            {
                System.Threading.Monitor.Exit(this.ResultCallback);
            }

            bool ret = true;
            if (sig != null)
            {
                // The blocking wait happens outside the lock so that Release can acquire it and
                // set the signal. For example, timeout 500 waits up to 500 ms, -1 waits without
                // limit, and 0 returns false without waiting, even though a signal was borrowed.
                if (timeout > 0)
                {
                    ret = sig.Wait(timeout);
                }
                else if (timeout < 0)
                {
                    ret = sig.Wait(-1);
                }
                else
                {
                    ret = false;
                }

                // After waking, whichever of Wait or Release still finds mSemaphoreEvent set
                // returns it to the pool, so the signal is enqueued only once.
                System.Threading.Monitor.Enter(this.ResultCallback);

                if (this.mSemaphoreEvent != null)
                {
                    SingletonUtils<SignalPoolsManager>.Instance().Enqueue(ref this.mSemaphoreEvent);
                    this.mSemaphoreEvent = null;
                }
                // Marking the message answered here also covers a timeout. A SetResult arriving
                // after a timed-out Wait then finds non-zero ticks and skips the callback.
                this.SetResultTimeTicks = DateTime.UtcNow.Ticks;
                System.Threading.Monitor.Exit(this.ResultCallback);
            }
            return ret;
        }

        /// <summary>
        /// 在set result被呼叫時，會透過呼叫release
        /// </summary>
        public virtual void Release()
        {
            ISignalResetEvent sig = null;
            System.Threading.Monitor.Enter(this.ResultCallback);
            try
            {
                this.SetResultTimeTicks = DateTime.UtcNow.Ticks;
                sig = this.mSemaphoreEvent;
                if (this.mSemaphoreEvent != null)
                {
                    // The signal is set before it is returned to the pool; the waiting thread then
                    // finds mSemaphoreEvent already null and skips its own enqueue.
                    sig.SetSignal();
                    SingletonUtils<SignalPoolsManager>.Instance().Enqueue(ref this.mSemaphoreEvent);
                    this.mSemaphoreEvent = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this.ResultCallback);
            }
        }
        #endregion method

        #region overrides

        public override void SetResult(object sender, OperateResult result)
        {
            // Order matters: the base call must run first, because Release sets
            // SetResultTimeTicks, and the base would then see it non-zero and skip the callback.
            base.SetResult(sender, result);
            Release();
        }
        #endregion overrides
    }

    /// <summary>
    /// Pairs a command message with the object that sent it and with delivery options.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("7EAF9656-8E0D-49F1-AEBE-E81DC0C07480")]
    public sealed class SenderCommandMessageEventArgs : GenericEventArgs<CommandMessageEventArgs>, IDisposable
    {
        #region attributes
        public readonly object Sender;
        public readonly bool IsBroadcast;   // 是否為廣播訊息，主要是避免 SyncRunProgram()等要求正對回應，所以發生Response的人必須知道是廣播且不對回應。
        public readonly EnumSenderMessageOptions Options;
        #endregion attributes

        #region constructor
        public SenderCommandMessageEventArgs(object sender, CommandMessageEventArgs v, bool broadcast = false)
            : base(v)
        {
            this.Sender = sender;
            this.IsBroadcast = broadcast;
            this.Options = EnumSenderMessageOptions.Normal;
        }

        public SenderCommandMessageEventArgs(object sender, CommandMessageEventArgs v, EnumSenderMessageOptions options, bool broadcast = false)
            : base(v)
        {
            this.Sender = sender;
            this.IsBroadcast = broadcast;
            this.Options = options;
        }
        #endregion constructor

        #region inherit overrides
        /// <summary>
        /// Disposes the wrapped command message, which in turn disposes its payload if that payload
        /// is disposable.
        /// </summary>
        public void Dispose()
        {
            if (this.Value != null)
            {
                this.Value.Dispose();
            }
        }

        /// <summary>
        /// Two wrappers are equal when their commands match and either sender is null or the
        /// senders are equal, so a null sender acts as a wildcard. Any other object is compared
        /// against the inner message, which lets a wrapper match a plain command number.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (obj is SenderCommandMessageEventArgs)
            {
                SenderCommandMessageEventArgs other = (SenderCommandMessageEventArgs)obj;

                if (this.Value.Command == other.Value.Command)
                {
                    if (this.Sender == null || other.Sender == null || this.Sender.Equals(other.Sender))
                    {
                        return true;
                    }
                }
                // Reached when the commands differ or both senders are set and unequal; the base
                // comparison is object equality.
                return base.Equals(obj);
            }
            else
            {
                return this.Value.Equals(obj);
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion inherit overrides
    }

    /// <summary>
    /// Binds a command message to the connection it travels on and records whether it is a request
    /// or a response.
    /// </summary>
    [Serializable]
    public class CommunicateMessageEventArgs : CommandMessageEventArgs
    {
        #region attributes
        public readonly IConnection Connection;
        /// <summary>
        /// Defaults to true in the main constructors. The copy constructor sets it only when
        /// copying another CommunicateMessageEventArgs.
        /// </summary>
        public readonly bool IsRequest;
        #endregion attributes

        #region constructors
        public bool IsResponse
        {
            get
            {
                return (!this.IsRequest);
            }
        }

        /// <summary>
        /// A connection is mandatory here because ProcessMessage and Equals dereference it.
        /// </summary>
        public CommunicateMessageEventArgs(IConnection conn, uint command, object value, bool isrequest = true)
            : base(command, value)
        {
            if (conn == null)
                throw (new ArgumentNullException("connection can't null..."));

            this.Connection = conn;
            this.IsRequest = isrequest;
        }

        public CommunicateMessageEventArgs(IConnection conn, EnumCommandMessage command, object value, bool isrequest = true)
            : this(conn, (uint)command, value, isrequest)
        {
        }
        /// <summary>
        /// Copies MsgID and payload from any command message. Connection and IsRequest are copied
        /// only from another CommunicateMessageEventArgs; otherwise Connection stays null and
        /// IsRequest stays false, so IsResponse reports true.
        /// </summary>
        public CommunicateMessageEventArgs(CommandMessageEventArgs obj)
            : base(obj)
        {
            if (obj is CommunicateMessageEventArgs)
            {
                CommunicateMessageEventArgs commMsg = (CommunicateMessageEventArgs)obj;
                this.Connection = commMsg.Connection;
                this.IsRequest = commMsg.IsRequest;
            }
        }
        #endregion constructors

        #region inherit overrides
        /// <summary>
        /// Besides the numeric match inherited in spirit from the base, two connection messages are
        /// equal only when the command, the request/response direction and the connection all
        /// match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (BinaryUtil.IsNumeric(obj.GetType()) || obj is EnumCommandMessage)
            {
                if (this.Command == Convert.ToDouble(obj))
                {
                    return true;
                }
                return false;
            }

            if (obj is CommunicateMessageEventArgs)
            {
                CommunicateMessageEventArgs msgArgs = (CommunicateMessageEventArgs)obj;

                if (this.Command == msgArgs.Command && this.IsRequest == msgArgs.IsRequest && this.Connection.Equals(msgArgs.Connection))
                {
                    return true;
                }
                return false;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion inherit overrides

        #region methods
        /// <summary>
        /// Hands the message to its connection's handler. A null or failed result is reported
        /// through SetResult right away. A successful result is left for the handler path to report
        /// later. On this class SetResult is the inherited no-op; subclasses with callbacks use it
        /// to release waiting callers.
        /// </summary>
        public virtual OperateResult ProcessMessage()
        {
            OperateResult ret = Connection.OnConnectionMessageHandler(this);
            if (ret == null || !ret.IsSuccess)
            {
                SetResult(Connection, ret);
            }
            return ret;
        }

        public virtual SenderCommandMessageEventArgs ToCommandMessage()
        {
            // The new CommandMessageEventArgs draws a fresh MsgID, so the command message does not
            // share this message's id.
            return new SenderCommandMessageEventArgs(Connection, new CommandMessageEventArgs(Command, Value), false);
        }

        public virtual CommunicateMessageEventArgs ToRequest()
        {
            // A request returns itself unchanged. A response is rebuilt as a request on the same
            // connection, with the same command and payload and a new MsgID.
            if (this.IsRequest) return this;
            return new CommunicateMessageEventArgs(this.Connection, this.Command, this.Value, true);
        }
        #endregion methods
    }

    /// <summary>
    /// Connection message fixed to the request direction, which can also be packaged as a
    /// transfer-stream packet.
    /// </summary>
    [Serializable]
    public class CommunicateRequestMessageEventArgs : CommunicateMessageEventArgs
    {
        #region constructors

        public CommunicateRequestMessageEventArgs(IConnection conn, uint command, object value)
            : base(conn, command, value, true)
        {
        }

        public CommunicateRequestMessageEventArgs(IConnection conn, EnumCommandMessage command, object value)
            : this(conn, (uint)command, value)
        {
        }

        /// <summary>
        /// Direction and connection come from the source message, so wrapping a response here does
        /// not turn it into a request.
        /// </summary>
        public CommunicateRequestMessageEventArgs(CommunicateMessageEventArgs other)
            : base(other)
        {
        }
        #endregion constructors

        #region methods
        public virtual TransferStreamPacketInfo ToTransferStreamPacket()
        {
            // The payload is passed through an 'as' cast, so a Value that is not an
            // AbstractTransferMessageBase reaches the packet as null.
            return new TransferStreamPacketInfo((this.Value as AbstractTransferMessageBase)) { Sender = this.Connection, };
        }
        #endregion methods
    }

    /// <summary>
    /// Connection request that carries a result callback, with the same once-only delivery rule as
    /// CommandWithResultMessageEventArgs.
    /// </summary>
    [Serializable]
    public class CommunicateWithResultMessageEventArgs : CommunicateRequestMessageEventArgs, ISetResultEventArgs
    {
        #region attributes
        public readonly Action<object, OperateResult> ResultCallback;
        #endregion attributes

        #region constructor
        public long SetResultTimeTicks { get; protected set; }

        public CommunicateWithResultMessageEventArgs(IConnection conn, uint command, object value, Action<object, OperateResult> callback)
            : base(conn, command, value)
        {
            if (callback == null)
                throw (new ArgumentNullException("CommunicateWithResultMessageEventArgs() ResultCallback can't be null."));

            this.ResultCallback = callback;
            this.SetResultTimeTicks = 0;
        }

        public CommunicateWithResultMessageEventArgs(IConnection conn, EnumCommandMessage command, object value, Action<object, OperateResult> callback)
            : this(conn, (uint)command, value, callback)
        {
        }

        /// <summary>
        /// When the source already has a callback, that callback is kept and the callback argument
        /// is ignored. SetResultTimeTicks starts at zero even if the source was already answered,
        /// so this object can still deliver its own result.
        /// </summary>
        public CommunicateWithResultMessageEventArgs(CommunicateMessageEventArgs other, Action<object, OperateResult> callback)
            : base(other)
        {
            if (other is CommunicateWithResultMessageEventArgs)
            {
                this.ResultCallback = (other as CommunicateWithResultMessageEventArgs).ResultCallback;
            }
            else
            {
                this.ResultCallback = callback;
            }
            this.SetResultTimeTicks = 0;
        }
        #endregion constructor

        #region method
        /// <summary>
        /// (interface API)
        /// SetResultBase 物件是否已有回應結果,對應號碼必須相同為前提。
        /// </summary>
        /// <returns></returns>
        public virtual bool IsAlreadySetResult()
        {            
            bool isSet = false;

            // Locks on the callback delegate, matching SetResult, so the tick read is consistent
            // with a concurrent SetResult.
            System.Threading.Monitor.Enter(this.ResultCallback);
            if (SetResultTimeTicks != 0)
            {
                isSet = true;
            }
            System.Threading.Monitor.Exit(this.ResultCallback);
            return isSet;
        }
        #endregion method

        #region inherit overrides
        /// <summary>
        /// (interface API)
        /// 設定回應結果給等待回應的執行緒用，如果不產生回應則會timeout
        /// 所以SyncRunJob, SyncRunProgram 等必須有回應才能取得結果
        /// </summary>
        /// <param name="result"></param>
        public override void SetResult(object sender, OperateResult result)
        {
            // Only the first SetResult stamps the ticks and invokes the callback; later calls do
            // nothing. The callback runs inside the lock.
            System.Threading.Monitor.Enter(this.ResultCallback);
            try
            {
                if (this.SetResultTimeTicks == 0)
                {
                    this.SetResultTimeTicks = DateHelper.UtcNow.Ticks;
                    this.ResultCallback(sender, result);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this.ResultCallback);
            }
        }

        public override SenderCommandMessageEventArgs ToCommandMessage()
        {
            // The command message shares the same callback delegate but keeps its own answered
            // flag, so the once-only guard applies separately to each object.
            return new SenderCommandMessageEventArgs(Connection, 
                                                     new CommandWithResultMessageEventArgs(Command, Value, this.ResultCallback), 
                                                     false);
        }

        public override TransferStreamPacketInfo ToTransferStreamPacket()
        {
            // Passes this object's SetResult, not the raw callback, so a response arriving through
            // the packet still goes through the once-only guard.
            return new TransferStreamPacketInfoWithResultCallback(SetResult, (this.Value as AbstractTransferMessageBase)) { Sender = this.Connection, };
        }
        #endregion inherit overrides
    }

    /// <summary>
    /// Blocking form of the connection request: the caller can Wait for the response under the same
    /// pooled-signal protocol as SyncCommandMessageEventArgs.
    /// </summary>
    [Serializable]
    public class SyncCommunicateWithResultMessageEventArgs : CommunicateWithResultMessageEventArgs, ISyncSetResultEventArgs
    {
        #region attributes
        /// <summary>
        /// Milliseconds for the parameterless Wait and for the packet's response wait; a negative
        /// value means no limit and zero means do not wait.
        /// </summary>
        public readonly int Timeout = -1;
        private ISignalResetEvent mSemaphoreEvent = null;
        #endregion attributes

        #region constructor
        public SyncCommunicateWithResultMessageEventArgs(IConnection conn, uint command, object value, Action<object, OperateResult> callback, int timeout = -1)
            : base(conn, command, value, callback)
        {
            this.Timeout = timeout;
            this.mSemaphoreEvent = null;
        }

        public SyncCommunicateWithResultMessageEventArgs(IConnection conn, EnumCommandMessage command, object value, Action<object, OperateResult> callback, int timeout = -1)
            : this(conn, (uint)command, value, callback, timeout)
        {
        }

        public SyncCommunicateWithResultMessageEventArgs(CommunicateMessageEventArgs other, Action<object, OperateResult> callback, int timeout = -1)
            : base(other, callback)
        {
            // A Sync source keeps its own timeout, and the timeout argument is ignored; any other
            // source takes the argument.
            if (other is SyncCommunicateWithResultMessageEventArgs)
            {
                this.Timeout = (other as SyncCommunicateWithResultMessageEventArgs).Timeout;
            }
            else
            {
                this.Timeout = timeout;
            }
            this.mSemaphoreEvent = null;
        }
        #endregion constructor

        #region method
        /// <summary>
        /// 同步執行時,可以啟動 Wait，等待 ResultCallback 被呼叫則可關掉 Wait
        /// </summary>
        /// <returns></returns>
        public bool Wait()
        {
            return this.Wait(this.Timeout);
        }

        /// <summary>
        /// 同步執行時,可以啟動 Wait，等待 ResultCallback 被呼叫則可關掉 Wait
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool Wait(int timeout)
        {
            ISignalResetEvent sig = null;

            System.Threading.Monitor.Enter(this.ResultCallback);
            try
            {
                // Returns true at once if the response was already delivered, without borrowing a
                // pooled signal.
                if (this.SetResultTimeTicks != 0) return true;

                // The signal is stored under the lock so that a concurrent Release sees it and
                // sets it.
                sig = this.mSemaphoreEvent = SingletonUtils<SignalPoolsManager>.Instance().Dequeue();
            }
            finally
            {
                System.Threading.Monitor.Exit(this.ResultCallback);
            }

            bool ret = true;
            if (sig != null)
            {
                // The thread waits with the lock released so that Release can get in. For example,
                // 2000 waits up to two seconds, a negative value waits indefinitely, and 0 reports
                // false immediately.
                if (timeout > 0)
                {
                    ret = sig.Wait(timeout);
                }
                else if (timeout < 0)
                {
                    ret = sig.Wait(-1);
                }
                else
                {
                    ret = false;
                }

                System.Threading.Monitor.Enter(this.ResultCallback);

                // Returns the signal to the pool only if Release has not already done so, so it is
                // enqueued once.
                if (this.mSemaphoreEvent != null)
                {
                    SingletonUtils<SignalPoolsManager>.Instance().Enqueue(ref this.mSemaphoreEvent);
                    this.mSemaphoreEvent = null;
                }
                // Stamping here marks the request answered even after a timeout, so a late
                // SetResult then skips the callback.
                this.SetResultTimeTicks = DateHelper.UtcNow.Ticks;
                System.Threading.Monitor.Exit(this.ResultCallback);
            }
            return ret;
        }

        /// <summary>
        /// 在set result被呼叫時，會透過呼叫release
        /// </summary>
        public virtual void Release()
        {
            ISignalResetEvent sig = null;
            System.Threading.Monitor.Enter(this.ResultCallback);
            try
            {
                this.SetResultTimeTicks = DateHelper.UtcNow.Ticks;
                sig = this.mSemaphoreEvent;
                if (this.mSemaphoreEvent != null)
                {
                    sig.SetSignal();
                    SingletonUtils<SignalPoolsManager>.Instance().Enqueue(ref this.mSemaphoreEvent);
                    this.mSemaphoreEvent = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this.ResultCallback);
            }
        }
        #endregion method

        #region overrides

        public override void SetResult(object sender, OperateResult result)
        {
            // The base call runs first so that the callback fires before Release sets
            // SetResultTimeTicks, which would otherwise suppress it.
            base.SetResult(sender, result);
            Release();
        }

        public override TransferStreamPacketInfo ToTransferStreamPacket()
        {
            // The packet gets this object's SetResult, so a response both invokes the callback and
            // wakes Wait, and the packet also carries Timeout as its response wait.
            return new TransferStreamPacketInfoWithResultCallback(this.SetResult, (this.Value as AbstractTransferMessageBase)) { 
                Sender = this.Connection, 
                WaitResponseTimeout = this.Timeout 
            };
        }

        public override SenderCommandMessageEventArgs ToCommandMessage()
        {
            // Rebuilds the message as a SyncCommandMessageEventArgs with the same callback and
            // timeout, so a receiver of the command message can also block on it.
            return new SenderCommandMessageEventArgs(Connection, 
                                                     new SyncCommandMessageEventArgs(Command, Value, this.ResultCallback, Timeout), 
                                                     false);
        }
        #endregion overrides
    }

    /// <summary>
    /// Connection message fixed to the response direction.
    /// </summary>
    [Serializable]
    public class CommunicateResponseMessageEventArgs : CommunicateMessageEventArgs
    {
        #region constructors
        public CommunicateResponseMessageEventArgs(IConnection conn, uint command, object value)
            : base(conn, command, value, false)
        {
        }

        public CommunicateResponseMessageEventArgs(IConnection conn, EnumCommandMessage command, object value)
            : this(conn, (uint)command, value)
        {
        }
        #endregion constructors

        #region methods
        /// <summary>
        /// Always builds a new request on the same connection, with the same command and payload
        /// and a new MsgID.
        /// </summary>
        public override CommunicateMessageEventArgs ToRequest()
        {
            return new CommunicateMessageEventArgs(this.Connection, this.Command, this.Value, true);
        }
        #endregion methods
    }
}
