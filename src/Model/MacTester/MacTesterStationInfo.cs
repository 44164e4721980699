/*
 * Tracks the live state of a tester slot and, in the derived station class, running production
 * statistics for that station. A test cycle calls ReStart, which marks the slot busy and stamps
 * the start ticks, then SetResult, which stamps the finish ticks and stores the result code; these
 * stamps drive IsProcessing, IsProcessCompleted and ProcessTimeDuration. The station class adds
 * input and output counts, yield, a rolling list of recent pass durations guarded by a lock on
 * that list, and start and stop events that receive a cloned snapshot. The notifying setters fire
 * only on a real change, while CopyFrom writes some backing fields directly and fires nothing for
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Model.MacTester
{
    [Serializable]
    [ComVisible(true)]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MacTesterSlotStatusInfo : Model.DataStore.AbstractDataStoreBase
    {
        #region Properties

        private int mStage;

        private EnumMacTesterStatus mStatus;

        private EnumMacTesterResultCode mResultCode;

        /// <summary>
        /// Slot, the tick stamps, Remark and TesterID are plain auto-properties and raise no change
        /// notification.
        /// </summary>
        public virtual int Slot { get; set; }
        public virtual int Stage
        {
            get { return mStage; }
            set
            {
                if (mStage != value)
                {
                    var oldvalue = mStage;
                    mStage = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        private string mSerialNumber = string.Empty;

        public virtual string SerialNumber
        {
            get { return mSerialNumber; }
            set
            {
                // The comparison ignores case, so changing "ab12" to "AB12" neither stores the new
                // casing nor notifies, while null against the empty default counts as a change.
                if (string.Compare(mSerialNumber, value, true) != 0)
                {
                    var oldValue = mSerialNumber;
                    mSerialNumber = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        public virtual EnumMacTesterStatus Status
        {
            get { return mStatus; }
            set
            {
                if (mStatus != value)
                {
                    var oldValue = mStatus;
                    mStatus = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }
        public virtual EnumMacTesterResultCode ResultCode
        {
            get { return mResultCode; }
            set
            {
                if (mResultCode != value)
                {
                    var oldvalue = mResultCode;
                    mResultCode = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// A value of 0 means the stamp is not set; IsProcessing, IsProcessCompleted and
        /// ProcessTimeDuration all depend on that convention.
        /// </summary>
        public virtual long StartedTimeTicks { get; set; }
        public virtual long FinishedTimeTicks { get; set; }


        public virtual string Remark { get; set; } = string.Empty;


        public virtual string TesterID { get; set; } = string.Empty;
        #endregion

        #region Constructor
        public MacTesterSlotStatusInfo() { }
        public MacTesterSlotStatusInfo(int slot)
        {
            this.Slot = slot;
        }
        #endregion
        #region Override

        public override void CopyFrom(Model.DataStore.AbstractDataStoreBase obj, bool deepclone)
        {
            // A null source does nothing at all, not even the base copy; a source of another
            // AbstractDataStoreBase type skips the slot fields and only base.CopyFrom runs.
            if (obj == null) return;
            if (obj is MacTesterSlotStatusInfo)
            {
                var o = obj as MacTesterSlotStatusInfo;
                this.Slot = o.Slot;
                // Backing fields are assigned directly, so copying raises no notification for
                // serial number, stage, status or result code.
                this.mSerialNumber = o.mSerialNumber;
                this.mStage = o.mStage;
                this.mStatus = o.mStatus;
                this.mResultCode = o.mResultCode;
                this.StartedTimeTicks = o.StartedTimeTicks;
                this.FinishedTimeTicks = o.FinishedTimeTicks;
                this.Remark = o.Remark;
                this.TesterID = o.TesterID;
            }
            base.CopyFrom(obj, deepclone);

        }
        public override Model.DataStore.AbstractDataStoreBase Clone()
        {
            var o = new MacTesterSlotStatusInfo();
            // The copy is built through CopyFrom, so a derived class must override Clone to get an
            // instance of its own type, as MacTesterStationInfo does.
            o.CopyFrom(this, deepclone: true);
            return o;
        }
        #endregion
        #region Utils
        public virtual void Reset()//如果MachineTester处于空闲状态，需要变为等待开始，则需要调用这个函数
        {
            // Goes through the setters, so each field that actually changes raises a notification;
            // Slot and TesterID keep their values, and ResetCreateTime runs last.
            this.Stage = 0;
            this.Status = EnumMacTesterStatus.Unkown;
            this.ResultCode = EnumMacTesterResultCode.Unkown;
            this.Remark = "";
            this.StartedTimeTicks = 0;
            this.FinishedTimeTicks = 0;
            this.SerialNumber = "";
            this.ResetCreateTime();
        }

        public virtual string StartedDateTimeString()
        {
            // Formats the start stamp through DateHelper as a two-digit year with milliseconds;
            // the finish variant below does the same with the finish stamp.
            return Utils.DateHelper.ToStringFromTicksEpoch(this.StartedTimeTicks, "yy-MM-dd HH:mm:ss.fff");
        }
        public virtual string FinishedDateTimeString()
        {
            return Utils.DateHelper.ToStringFromTicksEpoch(this.FinishedTimeTicks, "yy-MM-dd HH:mm:ss.fff");
        }

        public virtual long ProcessTimeDuration()
        {
            if (StartedTimeTicks == 0) return 0;
            // While no finish is stamped, the current ticks are used: start 10,000,000 with
            // current ticks 35,000,000 gives (35,000,000 - 10,000,000) / 10000 = 2500.
            long endTicks = FinishedTimeTicks == 0 ? Machine.ConstMachineDefine.GetTimeTicks() : FinishedTimeTicks;
            // A span below zero, such as a finish stamp earlier than the start, is clamped to 0.
            return Math.Max(0L, (endTicks - StartedTimeTicks) / 10000);
        }

        /// <summary>
        /// 当前是否正在处理
        /// </summary>
        public virtual bool IsProcessing()
        {
            // True between ReStart and SetResult; after Reset both stamps are 0, so the slot is
            // neither processing nor completed.
            return (StartedTimeTicks != 0 && FinishedTimeTicks == 0);
        }

        public virtual bool IsProcessCompleted()
        {
            // Only the finish stamp is checked, so SetResult without a prior ReStart also counts
            // as completed.
            return FinishedTimeTicks != 0;
        }
    
        public virtual void ReStart(string sn)
        {
            // ResultCode and Remark keep their previous values until SetResult, while clearing
            // FinishedTimeTicks makes IsProcessing true.
            this.Status = EnumMacTesterStatus.Busy;
            this.SerialNumber = sn;
            this.StartedTimeTicks = Machine.ConstMachineDefine.GetTimeTicks();
            this.FinishedTimeTicks = 0;
        }

     
        public virtual void SetResult(EnumMacTesterResultCode resultcode,  string remark="")
        {
            // The short overload always leaves the slot Idle.
            SetResult(resultcode, remark, EnumMacTesterStatus.Idle);
        }

        public virtual void SetResult(EnumMacTesterResultCode resultcode, string remark, EnumMacTesterStatus status)
        {
            // Status is assigned before the finish stamp and the result code, so change
            // notifications arrive in that order.
            this.Status = status;
            this.FinishedTimeTicks = Machine.ConstMachineDefine.GetTimeTicks();
            this.ResultCode = resultcode;
            this.Remark = remark;
        }


        #endregion
    }
    [Serializable]
    [ComVisible(true)]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MacTesterStationInfo : MacTesterSlotStatusInfo
    {
        #region Event
        /// <summary>
        /// Explicit accessors over private delegate fields let those fields carry serializer-ignore
        /// attributes, so subscribers are never serialized with the station.
        /// </summary>
        [Attr.Ignore]
        public event MacTesterCompleteEvent NotifyStopped{
            add{mNotifyStopped += value;}
            remove{mNotifyStopped -= value;}
        }

        [Attr.Ignore]
        public event MacTesterStartEvent NotifyStarted
        {
            add { mNotifyStarted += value; }
            remove { mNotifyStarted -= value; }
        }
        #endregion
        #region Additional Properties
        [field: System.NonSerialized]
        [field: IgnoreDataMember]
        [field: XmlIgnore]
        private MacTesterCompleteEvent mNotifyStopped;

        [field: System.NonSerialized]
        [field: IgnoreDataMember]
        [field: XmlIgnore]
        private MacTesterStartEvent mNotifyStarted;

        public virtual string StationName { get; set; } = string.Empty;


        public virtual long RefTestTime { get; set; } = 0;

        /// <summary>
        /// Only the input count notifies on change; MachineOutputCount and MachineYield are plain
        /// auto-properties.
        /// </summary>
        private int mMachineInputCount = 0;
        public virtual int MachineInputCount
        {
            get { return mMachineInputCount; }
            set
            {
                if (mMachineInputCount != value)
                {
                    int oldValue = mMachineInputCount;
                    mMachineInputCount = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }
       
        public virtual int MachineOutputCount
        {
            get;set;
        }=0;

        public virtual float MachineYield { get; set; } = 0;

        /// <summary>
        /// SetResult, AddTestDuration, Reset and the statistics getters each lock on this list
        /// itself.
        /// </summary>
        [XmlIgnore]
        [Attr.Ignore]
        private readonly List<int> mTestTimeRecordList = new List<int>();
        #endregion
        #region Constructor
        public MacTesterStationInfo()
        {

        }
        public MacTesterStationInfo(string name, int slot)
            :base(slot)
        {
            this.StationName = name;
        }
        /// <summary>
        /// A station built from a name alone uses slot 0.
        /// </summary>
        public MacTesterStationInfo(string name)
            : base(0)
        {
            this.StationName = name;
        }
        #endregion
        #region Override
        public override void CopyFrom(Model.DataStore.AbstractDataStoreBase obj, bool deepclone)
        {
            if (obj == null) return;
            if (obj is MacTesterStationInfo)
            {
                var o = obj as MacTesterStationInfo;
                this.StationName = o.StationName;
                this.RefTestTime = o.RefTestTime;
                // Counters and durations are copied, but event subscribers are not, so the
                // snapshots handed to event handlers carry no subscribers.
                this.mMachineInputCount = o.mMachineInputCount;
                this.MachineOutputCount = o.MachineOutputCount;
                this.MachineYield = o.MachineYield;
                // Replaces the contents without taking the lock, so the target keeps its own list
                // instance.
                this.mTestTimeRecordList.Clear();
                this.mTestTimeRecordList.AddRange(o.mTestTimeRecordList);
            }
            base.CopyFrom(obj, deepclone);

        }
        public override Model.DataStore.AbstractDataStoreBase Clone()
        {
            var o = new MacTesterStationInfo();
            o.CopyFrom(this, deepclone: true);
            return o;
        }

        [OnDeserializing()]
        private void OnDeserializing(StreamingContext c)
        {

            if (mTestTimeRecordList == null)
            {
                // Serializers that skip constructors leave the readonly list null; reflection is
                // needed because a readonly field cannot be assigned outside a constructor.
                GetType().GetField("mTestTimeRecordList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(this, new List<int>());
            }
        }
        #endregion
        #region Utils
        public override void Reset()
        {
            // The base reset runs first and raises its notifications, then the counters, yield and
            // duration history are cleared.
            base.Reset();
            this.MachineInputCount = 0;
            this.MachineOutputCount = 0;
            this.MachineYield = 0;
            lock(mTestTimeRecordList)
            {
                this.mTestTimeRecordList.Clear();
            }
        }
        public override void ReStart(string sn)
        {
            base.ReStart(sn);
            // Each start counts as one input through the notifying setter before the started event
            // fires.
            this.MachineInputCount++;
            // Handlers receive a clone taken after the counter update, so changes they make do not
            // reach this instance.
            if (mNotifyStarted != null)
                mNotifyStarted(this.Clone() as MacTesterStationInfo);
        }

        public override void SetResult(EnumMacTesterResultCode resultcode, string remark, EnumMacTesterStatus status)
        {
            // The base call stamps FinishedTimeTicks first, so the duration below uses the new
            // finish time.
            base.SetResult(resultcode, remark, status);
            // Only a Pass counts as output and records a duration.
            if (this.ResultCode == EnumMacTesterResultCode.Pass)
            {
                this.MachineOutputCount += 1;
                if (StartedTimeTicks != 0)
                {
                    // Start 10,000,000 and finish 35,000,000 record 2500; a result of zero or less
                    // is not recorded.
                    long duration = (FinishedTimeTicks - StartedTimeTicks) / 10000;
                    if (duration > 0)
                    {
                        lock (mTestTimeRecordList)
                        {
                            // Convert.ToInt32 throws OverflowException if the duration exceeds
                            // int.MaxValue.
                            mTestTimeRecordList.Add(Convert.ToInt32(duration));
                            // Adding a 31st entry drops the oldest, keeping the 30 most recent
                            // pass durations.
                            if (mTestTimeRecordList.Count > 30)
                            {
                                mTestTimeRecordList.RemoveAt(0);
                            }
                        }
                    }
                }
            }
            // Yield is recomputed after every result, pass or not: 4 inputs and 3 outputs give
            // 0.75. With no inputs the yield keeps its previous value.
            if (this.MachineInputCount > 0)
            {
                this.MachineYield = this.MachineOutputCount / (float)this.MachineInputCount;
            }
            // Handlers receive a clone taken after the counters and yield are updated.
            if (mNotifyStopped != null)
                mNotifyStopped(this.Clone() as MacTesterStationInfo);
        }

        public virtual void AddTestDuration(int time)
        {
            // Durations of zero or less are ignored, and entries added here skip the 30-entry trim
            // that SetResult applies.
            if(time<=0)
            {
                return;
            }
            lock(mTestTimeRecordList)
            {
                mTestTimeRecordList.Add(time);
            }
        }
        /// <summary>
        /// 返回大于0才表示有效值
        /// </summary>
        /// <returns></returns>
        public virtual int GetMaxTestTimeMillisecond()
        {
            lock (mTestTimeRecordList)
            {
                // An empty history returns 0, and every recorded entry is above 0.
                if (mTestTimeRecordList.Count == 0) return 0;
                return mTestTimeRecordList.Max(time => time);
            }
        }
        /// <summary>
        /// 返回大于0才表示有效值
        /// </summary>
        /// <returns></returns>
        public virtual int GetMinTestTimeMillisecond()
        {
            lock (mTestTimeRecordList)
            {
                if (mTestTimeRecordList.Count == 0) return 0;
                return mTestTimeRecordList.Min(time => time);
            }
        }
        /// <summary>
        /// 返回大于0才表示有效值
        /// </summary>
        /// <returns></returns>
        public virtual int GetAverageTestTimeMillisecond()
        {
            lock (mTestTimeRecordList)
            {
                if (mTestTimeRecordList.Count == 0) return 0;
                // Convert.ToInt32 rounds the mean to the nearest integer and sends halves to the
                // even value: durations 1000 and 1001 average 1000.5 and return 1000.
                return Convert.ToInt32(mTestTimeRecordList.Average(time => time));
            }
        }
        #endregion
    }
}
