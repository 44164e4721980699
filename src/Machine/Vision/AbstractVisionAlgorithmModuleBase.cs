/*
 * Abstract base for a vision algorithm module that wraps a profile object, exposes its settings as
 * read-only properties, runs the subclass's algorithm through Run and keeps run statistics. Run
 * brackets the abstract doRun: it counts overlapping callers, keeps a manual-reset event
 * unsignaled while any run is in progress, and serializes calls under a lock unless multi-thread
 * running is allowed. It then stores the result, the pass/fail counters and a rolling window of
 * durations. WaitingForIdle, ReInitialize and Dispose use that event to wait for or release
 * in-flight runs. The Check and Get helpers read per-call options from the value dictionary, most
 * of them falling back to a "RunParameter" bit mask entry and then to the profile's flags. LockRun
 * overloads run delegates under a separate monitor, and a sealed manager class binds this base
 * type to a generic type-converter manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Dapper.Rainbow;
using Zenteto.CommonModelLibrary.Machine.LogicTrace;
using Zenteto.CommonModelLibrary.Machine.Vision.Profile;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Model.Vision;
using Zenteto.CommonModelLibrary.Plugin.Vision;
using Zenteto.Logging;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Machine.Vision
{
    /// <summary>
    /// 视觉算法模块配置信息
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [ComVisible(true)]
    [System.ComponentModel.Description("视觉算法模块配置信息")]
    public abstract class AbstractVisionAlgorithmModuleBase : IVisionAlgorithmModule, IUserEditorComponentObject
    {
        /// <summary>
        /// Like the other design properties below, this reads straight through to mProfile on every
        /// access and keeps no field of its own, so changes made to the profile object show up here
        /// at once.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [DisplayName("名称")]
        [Category("Design")]
        [OrderIndex(10)]
        [Required]
        public virtual string Name { get { return mProfile.Name; } }

        [DataMember]
        [XmlAttribute]
        [DisplayName("备注")]
        [Category("Design")]
        [OrderIndex(11)]
        public virtual string Remark { get { return mProfile.Remark; } }

        [DataMember]
        [XmlAttribute]
        [DisplayName("启用")]
        [Category("Design")]
        [OrderIndex(12)]
        public virtual bool Enable { get { return mProfile.Enable; } }

        [DataMember]
        [XmlAttribute]
        [DisplayName("优先级")]
        [Category("Design")]
        [OrderIndex(12)]
        public virtual int Priority { get { return mProfile.Priority; } }

        [DataMember]
        [XmlAttribute]
        [DisplayName("版本编号")]
        [Category("Design")]
        [OrderIndex(13)]
        public virtual string VersionCode { get { return mProfile.VersionCode; } }

        /// <summary>
        /// Flag mask from the profile; the Check helpers and AllowMultiThreadRun test individual
        /// bits of it, and its low seven bits are treated as per-exposure flags by
        /// CheckSupportRunByExposure.
        /// </summary>
        [OrderIndex(14)]
        public virtual EnumVisionModuleRunParameter RunParameter { get { return mProfile.RunParameter; } }

        /// <summary>
        /// Maps to the profile's NgResultCode; the name differs from the profile member.
        /// </summary>
        [OrderIndex(16)]
        public virtual ProcessResultCode DefaultNgResultCode { get { return mProfile.NgResultCode; } }

        [OrderIndex(16)]
        public virtual string DefaultNgResultRemark { get { return mProfile.NgResultRemark; } }

        /// <summary>
        /// Replaced at the end of every Run call, including runs that threw, and disposed by
        /// OnDisposed.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public VisionAlgorithmResultInfo LastRunResult { get; set; }

        /// <summary>
        /// Overwritten by each Run with that call's input, so with overlapping runs it holds
        /// whichever input was written last; OnDisposed disposes it when it implements IDisposable.
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        [Browsable(false)]
        public virtual object InputImage { get; set; }

        /// <summary>
        /// Incremented once in Run's finally block for every call, successful or not.
        /// </summary>
        public virtual Int64 TotalRunCount { get; set; }

        /// <summary>
        /// Incremented in Run's finally block whenever the result code is anything other than Pass,
        /// which includes runs converted from exceptions.
        /// </summary>
        public virtual Int64 TotalRunFailCount { get; set; }

        #region 可编辑属性 
        /// <summary>
        /// 配置信息
        /// </summary>
        /// <returns></returns>
        [IgnoreDataMember]
        [XmlIgnore]
        [Attr.Description("配置信息")]
        [DisplayName("配置信息")]
        [Category("Design")]
        [OrderIndex(100)]
        public virtual VisionAlgorithmModuleProfile Profile
        {
            // Returns the same instance passed to the constructor; the field is readonly, so it
            // cannot be swapped after construction.
            get { return mProfile; }
        }

        [Browsable(false)]
        [Attr.ReadOnly(true, true)]
        public virtual EnumVisionAlgorithmType VisionAlgorithmType { get { return mProfile.VisionAlgorithmType; } }

        /// <summary>
        /// 允许多条任务线程同时调用该算法实例的 Run 方法执行运算
        /// </summary>
        /// <remarks>
        /// 当该算法实例在运行过程当中需要保存一个全局变量用来获取算法执行的结果或者状态时，由于存在多个算法实例线程会同时访问这个变量，所以要求
        /// 该算法实例不能同时多个线程 Run，在这种情况下我们就需要把AllowMultiThreadRun设置为false，这样这个算法实例只能允许一个任务线程调用 Run 方法执行
        /// 算法，其次任务流当中的其他任务线程只能等待。
        /// </remarks>
        [Browsable(false)]
        [Attr.ReadOnly(true, true)]
        public virtual bool AllowMultiThreadRun
        {
            get
            {
                // True if the profile allows it or the ParallelMode bit is set in RunParameter.
                // For example, a profile with AllowMultiThreadRun false but ParallelMode in
                // RunParameter still yields true, and Run then calls doRun without taking the
                // lock.
                return ((mProfile.AllowMultiThreadRun) || ((mProfile.RunParameter & EnumVisionModuleRunParameter.ParallelMode) == EnumVisionModuleRunParameter.ParallelMode));
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        [OrderIndex(100)]
        public virtual object Tag { get; set; }

        [IgnoreDataMember]
        [XmlIgnore]
        [Browsable(false)]
        public virtual bool IsDisposed { get; private set; }

        /// <summary>
        /// Run resets the event on entry and sets it again only when the last overlapping run
        /// leaves, so "not set" means at least one run is in progress; Dispose also sets it, which
        /// makes this report false afterwards.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        [Ignore]
        public virtual bool IsRunning { get { return !mRunningSignalEvent.IsSet; } }
        #endregion

        /// <summary>
        /// DefaultIfEmpty makes the empty-list case return 0 instead of throwing. These getters
        /// lock the same list that serializes non-parallel runs, so reading them waits while such a
        /// run is inside doRun.
        /// </summary>
        public virtual Int64 RunElapsedTimeMax { get { lock (mRunElapsedTimeList) { return mRunElapsedTimeList.DefaultIfEmpty().Max(); } } }

        public virtual Int64 RunElapsedTimeMin { get { lock (mRunElapsedTimeList) { return mRunElapsedTimeList.DefaultIfEmpty().Min(); } } }

        /// <summary>
        /// Average yields a double and Convert.ToInt64 rounds it to the nearest even integer on
        /// ties, so durations 10 and 11 give 10.5, which becomes 10.
        /// </summary>
        public virtual Int64 RunElapsedTimeAverage { get { lock (mRunElapsedTimeList) { return Convert.ToInt64(mRunElapsedTimeList.DefaultIfEmpty().Average()); } } }

        /// <summary>
        /// Most recently recorded duration, or 0 when nothing has been recorded yet.
        /// </summary>
        public virtual Int64 RunElapsedTimeLast { get { lock (mRunElapsedTimeList) { return mRunElapsedTimeList.LastOrDefault(); } } }

        /// <summary>
        /// Monitor used only by the LockRun overloads; it is independent of the list lock that Run
        /// uses.
        /// </summary>
        [NonSerialized]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [IgnoreDataMember]
        [XmlIgnore]
        private readonly object mLocker = new object();

        /// <summary>
        /// Created signaled, meaning idle; Run resets it and sets it again when the in-flight count
        /// returns to zero.
        /// </summary>
        private readonly ManualResetEventSlim mRunningSignalEvent = new ManualResetEventSlim(true);

        /// <summary>
        /// Rolling window of at most 200 run durations in milliseconds; the list also doubles as
        /// the lock object that serializes doRun when multi-thread running is off.
        /// </summary>
        private readonly List<Int64> mRunElapsedTimeList = new List<long>();
        /// <summary>
        /// HW算法配置信息
        /// </summary>
        /// <param name="profile">HW算法配置信息对象</param>
        /// <exception cref="ArgumentNullException"></exception>
        public AbstractVisionAlgorithmModuleBase(VisionAlgorithmModuleProfile profile)
        {
            // A profile is required because nearly every property and the logger name dereference
            // it.
            if (profile == null)
            {
                throw new ArgumentNullException("AbstractTaskFlowProfile object can't be null...");
            }

            this.mProfile = profile;
            // The logger name joins the runtime subclass type name and the profile name with "-",
            // so each module instance logs under its own name.
            this.sLog = LoggerFactory.GetLogger(GetType().Name + "-" + profile.Name);
        }

        [NonSerialized]
        [IgnoreDataMember]
        [XmlIgnore]
        [Ignore]
        protected readonly ILogger sLog;

        protected internal readonly VisionAlgorithmModuleProfile mProfile;

        /// <summary>
        /// Number of Run calls currently in flight, changed only with Interlocked; Run uses it to
        /// decide when the idle event may be set again.
        /// </summary>
        int mRunCount = 0;

        /// <summary>
        /// 算法初始化
        /// </summary>
        /// <param name="prompt_action"></param>
        /// <returns></returns>
        public OperateResult Initialize(Action<object, string> prompt_action = null)
        {
            // The prompt callback, when given, is notified before the subclass initialization
            // starts.
            if (prompt_action != null)
            {
                prompt_action(this, "start initialize vision algorithm module:" + this.Name);
            }

            // The subclass result is logged at warning level whatever its outcome, and a null
            // result is logged as null and returned unchanged.
            OperateResult initialize_result = OnInitialized(prompt_action);
            this.sLog.FormWarnf("Initialized algorithm module:{0} result:{1}, VisionAlgorithmType:{2}, AllowMultiThreadRun:{3}, RunParameter:{4}, CustomModuleTypeName:{5}",
                this.Name, (initialize_result != null ? initialize_result.ToString() : null), this.mProfile.VisionAlgorithmType,
                this.mProfile.AllowMultiThreadRun, this.mProfile.RunParameter, this.mProfile.CustomModuleTypeName);

            return initialize_result;
        }

        /// <summary>
        /// 算法初始化
        /// </summary>
        /// <param name="prompt_action"></param>
        /// <returns></returns>
        protected virtual OperateResult OnInitialized(Action<object, string> prompt_action)
        {
            // Default hook reports success; subclasses override it to prepare their algorithm
            // resources.
            return OperateResult.CreateSuccessResult();
        }

        /// <summary>
        /// 重新初始化
        /// </summary>
        /// <remarks>
        /// 该方法在调用时会等待算法实例当前正在运行 Run 方法的等待完成
        /// </remarks>
        /// <returns></returns>
        public virtual OperateResult ReInitialize()
        {
            // The boolean from the wait is ignored, so after 2000 ms, or at once if the module is
            // disposed, deinitialization proceeds even if a run is still active. OnInitialized is
            // then called directly with no prompt, which skips Initialize's prompt and log line.
            WaitingForIdle(2000);
            DeInitialize();
            return OnInitialized(null);
        }

        /// <summary>
        /// 算法反初始化
        /// </summary>
        public virtual void DeInitialize()
        {

        }

        #region Dispose Member
        public void Dispose()
        {
            // IsDisposed is set before any cleanup, so a second Dispose call returns immediately
            // and cleanup runs at most once.
            if (IsDisposed) return;
            IsDisposed = true;
            sLog.FormWarnf("Start Dispose AlgorithmModule:{0}", Name);
            // Signaling the event releases any thread blocked in WaitingForIdle; after this point
            // WaitingForIdle returns false without waiting.
            mRunningSignalEvent.Set();
            // Subclass and base cleanup in OnDisposed runs before DeInitialize.
            OnDisposed();
            DeInitialize();
        }

        /// <summary>
        /// 释放
        /// </summary>
        protected virtual void OnDisposed()
        {
            // The is-check also covers null, so a non-disposable input is left untouched.
            if (InputImage != null && InputImage is IDisposable)
            {
                (InputImage as IDisposable).Dispose();
                InputImage = null;
            }

            if (LastRunResult != null)
            {
                LastRunResult.Dispose();
                LastRunResult = null;
            }
        }
        #endregion

        /// <summary>
        /// 算法是否空闲，等待算法空闲
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public virtual bool WaitingForIdle(Int32 timeout = -1)
        {
            // A disposed module reports "not idle" instead of waiting.
            if (IsDisposed)
            {
                return false;
            }

            // A timeout of -1 waits without limit; the result is false only if the timeout elapses
            // before the last run signals the event.
            return mRunningSignalEvent.Wait(timeout);
        }

        /// <summary>
        /// Subclass algorithm entry point; sender carries the caller name set on the result. A null
        /// return is allowed, and the ref overload then adds nothing.
        /// </summary>
        protected abstract VisionAlgorithmOperateResult doRun(string sender, object input_image, Dictionary<string, object> value);

        /// <summary>
        /// Run calls this overload; subclasses can override it to write directly into result_info
        /// instead of returning one operate result.
        /// </summary>
        protected virtual void doRun(ref VisionAlgorithmResultInfo result_info, object input_image, Dictionary<string, object> value)
        {
            VisionAlgorithmOperateResult operate_result = doRun(result_info.Caller, input_image, value);
            if (operate_result != null)
            {
                result_info.AddOperateResult(operate_result);
            }
        }

        /// <summary>
        /// 算法执行
        /// </summary>
        /// <returns></returns>
        public VisionAlgorithmResultInfo Run(string sender, object input_image, Dictionary<string, object> value)
        {
            Stopwatch stopwatch = new Stopwatch();
            // Created before the try so that the catch and finally blocks can always record onto
            // the same object.
            VisionAlgorithmResultInfo run_result = new VisionAlgorithmResultInfo(this, 0);
            try
            {
                // The count goes up before the event is reset. With two overlapping runs the count
                // goes 1 then 2; the first to finish decrements to 1 and leaves the event reset,
                // and the second reaches 0 and sets it.
                Interlocked.Increment(ref this.mRunCount);
                this.mRunningSignalEvent.Reset();
                this.InputImage = input_image;
                run_result.InputImage = input_image;
                stopwatch.Start();
                run_result.Caller = sender;
                // Taken from the value dictionary, 0 when the key is absent or cannot be
                // converted.
                run_result.ExposureIndex = GetExposureIndex(value);
                // Checked on every call; when false, doRun runs inside the list lock, so only one
                // run executes at a time, and the statistics getters and the finally block's list
                // update also wait.
                if (this.AllowMultiThreadRun)
                {
                    doRun(ref run_result, input_image, value);
                }
                else
                {
                    lock (this.mRunElapsedTimeList)
                    {
                        doRun(ref run_result, input_image, value);
                    }
                }

                stopwatch.Stop();
                // The finally block still runs before the caller receives this object, so counters
                // and LastRunResult are already updated.
                return run_result;
            }
            catch (Exception ex)
            {
                // Exceptions from the try steps are not rethrown; they are logged and turned into
                // a MethodInvokeFail entry, so the caller gets a failed result instead of an
                // exception.
                this.sLog.Warnf("Run Vision module:{0}, time:{1}Ms exception:{2}", this.Name, stopwatch.ElapsedMilliseconds, ex.ToString());
                run_result.AddOperateResult(ProcessResultCode.MethodInvokeFail, ex.ToString());

                return run_result;
            }
            finally
            {
                this.TotalRunCount++;
                // Any result code other than Pass counts as a failure.
                if (run_result.ResultCode != ProcessResultCode.Pass)
                {
                    this.TotalRunFailCount++;
                }

                run_result.ResetUpdateTimeTicks();
                // On the success path the stopwatch is already stopped; on the exception path it
                // is still running, so the duration includes time spent up to this line.
                run_result.RunDurationMilliseconds = stopwatch.ElapsedMilliseconds;
                this.LastRunResult = run_result;
                // The event is set only by the call that brings the in-flight count to zero, so
                // waiters wake only when every overlapping run has finished.
                if (Interlocked.Decrement(ref this.mRunCount) == 0)
                {
                    this.mRunningSignalEvent.Set();
                }

                // Runs that round to 0 ms are not recorded, so they do not pull down Min or
                // Average.
                if (run_result.RunDurationMilliseconds > 0)
                {
                    lock (this.mRunElapsedTimeList)
                    {
                        this.mRunElapsedTimeList.Add(run_result.RunDurationMilliseconds);
                        // Keeps the window at 200 entries: the 201st add removes the oldest entry
                        // at index 0.
                        if (this.mRunElapsedTimeList.Count > 200)
                        {
                            this.mRunElapsedTimeList.RemoveAt(0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取当前的曝光顺序索引，0：代表 no use, 1～7：索引值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual int GetExposureIndex(Dictionary<string, object> value)
        {
            // The key is the enum member name "Exposure". Any value Convert.ToInt32 accepts, such
            // as 3 or "3", is returned without a range check; an unconvertible value is logged and
            // yields 0.
            if (value != null)
            {
                object exposure_obj = null;
                if (value.TryGetValue(EnumVisionModuleRunParameter.Exposure.ToString(), out exposure_obj))
                {
                    try
                    {
                        return Convert.ToInt32(exposure_obj);
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("GetExposureIndex(1), Convert parameter exception:{0}", ex.ToString());
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取当前的触发顺序索引，0：代表no use, 1～7：索引值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual int GetTriggerIndex(Dictionary<string, object> value)
        {
            if (value != null)
            {
                object trigger_obj = null;
                // Uses the literal key "TriggerIndex" rather than an enum name; the conversion and
                // failure rules match GetExposureIndex.
                if (value.TryGetValue("TriggerIndex", out trigger_obj))
                {
                    try
                    {
                        return Convert.ToInt32(trigger_obj);
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("GetTriggerIndex(1), Convert parameter exception:{0}", ex.ToString());
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 检查是否按照并行模式执行算法
        /// </summary>
        /// <remarks>
        /// 在曝光模式下，在底层算法模块允许多任务线程并行的情况下，如果用户强制使用串行模式
        /// 执行算法，算法执行结果只显示最后一个执行的曝光结果，在调试或者生产模式下都不允许这样操作
        /// </remarks>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual bool CheckParallelModeRunAlgorithm(Dictionary<string, object> value)
        {
            // An explicit ParallelMode entry wins. Only if that key is missing is a "RunParameter"
            // mask entry bit-tested, and there is no fallback to the profile, so an empty or null
            // dictionary gives false. If the ParallelMode entry fails to convert, the RunParameter
            // entry is not consulted.
            if (value != null)
            {
                object parallel_mode_obj = null;
                if (value.TryGetValue(EnumVisionModuleRunParameter.ParallelMode.ToString(), out parallel_mode_obj))
                {
                    try
                    {
                        return Convert.ToBoolean(parallel_mode_obj);
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("CheckParallelModeRunAlgorithm(1), Convert parameter exception:{0}", ex.ToString());
                    }
                }
                else if (value.TryGetValue("RunParameter", out parallel_mode_obj))
                {
                    try
                    {
                        // Example: a RunParameter entry whose mask includes the ParallelMode bit
                        // returns true; a mask without that bit falls through to false.
                        if ((Convert.ToUInt64(parallel_mode_obj) & (uint)EnumVisionModuleRunParameter.ParallelMode) == (uint)EnumVisionModuleRunParameter.ParallelMode)
                        {
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("CheckParallelModeRunAlgorithm(2), Convert parameter exception:{0}", ex.ToString());
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 是否按稀疏模式执行计算
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckSimplingMode(Dictionary<string, object> value = null)
        {
            // A SimplingMode entry in the dictionary overrides the profile in both directions, so
            // an explicit false wins even when the profile flag is set; a missing or unconvertible
            // entry falls back to the profile flag.
            if (value != null)
            {
                object simpling_mode_obj = null;
                if (value.TryGetValue(EnumVisionModuleRunParameter.SimplingMode.ToString(), out simpling_mode_obj))
                {
                    try
                    {
                        return Convert.ToBoolean(simpling_mode_obj);
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("CheckSimplingMode(1), Convert parameter exception:{0}", ex.ToString());
                    }
                }
            }
            if ((this.RunParameter & EnumVisionModuleRunParameter.SimplingMode) == EnumVisionModuleRunParameter.SimplingMode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查是否支持根据不同的曝光索引执行算法
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual bool CheckSupportRunByExposure(Dictionary<string, object> value)
        {
            // This overload reads the index from the dictionary but tests it against the profile's
            // RunParameter. Its Convert.ToInt32 is not inside a try, so an unconvertible entry
            // throws to the caller instead of being logged.
            if (value != null)
            {
                object exposure_obj = null;
                if (value.TryGetValue(EnumVisionModuleRunParameter.Exposure.ToString(), out exposure_obj))
                {
                    // 0x7F, the seven low bits that this class treats as per-exposure flags.
                    var exposureMask = MaxSupportExposureValue();
                    int exposure_index = Convert.ToInt32(exposure_obj);
                    // The per-exposure check applies only to indexes 1–7 and only when the profile
                    // sets at least one exposure bit; with none set, every exposure index is
                    // accepted.
                    if (exposure_index > 0 && exposure_index <= 7 && ((ulong)this.RunParameter & (ulong)exposureMask) > 0)
                    {
                        // Index n maps to bit n-1. Example: exposure bits 0b0000101 allow indexes
                        // 1 and 3; index 2 maps to value 2, which is not set, so the method logs a
                        // warning and returns false.
                        var exposure_value = (EnumVisionModuleRunParameter)(ulong)(1 << (exposure_index - 1));
                        if ((this.RunParameter & exposure_value) == 0)
                        {
                            this.sLog.Warnf("the vision algorithm:{0} not support the exposure index:{1}, RunParameter:{2:X}",
                                this.Name, exposure_index, this.RunParameter);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 检查是否支持根据不同的曝光索引执行算法
        /// </summary>
        /// <param name="exposure_index"></param>
        /// <returns></returns>
        public virtual bool CheckSupportRunByExposure(int exposure_index)
        {
            // Same rule as the dictionary overload: 0, meaning no exposure in use, and any index
            // outside 1–7 return true.
            if (exposure_index > 0 && exposure_index <= 7)
            {
                var exposureMask = MaxSupportExposureValue();
                if (((ulong)this.RunParameter & (ulong)exposureMask) > 0)
                {
                    var exposure_value = (EnumVisionModuleRunParameter)(ulong)(1 << (exposure_index - 1));
                    if ((this.RunParameter & exposure_value) == 0)
                    {
                        this.sLog.Warnf("the vision algorithm:{0} not support the exposure index:{1}, RunParameter:{2:X}",
                            this.Name, exposure_index, this.RunParameter);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 是否将上一个视觉算法输出的图片作为本输入图片
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckSupportImageInputFromLastOutput(Dictionary<string, object> value = null)
        {
            // The precedence is: explicit ImageInputFromLastOutput entry, then the bit in a
            // "RunParameter" entry, then the profile flag. A RunParameter entry without the bit
            // does not return false; it falls through to the profile check.
            if (value != null)
            {
                object image_in_out_obj = null;
                if (value.TryGetValue(EnumVisionModuleRunParameter.ImageInputFromLastOutput.ToString(), out image_in_out_obj))
                {
                    try
                    {
                        return Convert.ToBoolean(image_in_out_obj);
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("CheckSupportImageInputFromLastOutput(1), Convert parameter exception:{0}", ex.ToString());
                    }
                }
                else if (value.TryGetValue("RunParameter", out image_in_out_obj))
                {
                    try
                    {
                        if ((Convert.ToUInt64(image_in_out_obj) & (uint)EnumVisionModuleRunParameter.ImageInputFromLastOutput) == (uint)EnumVisionModuleRunParameter.ImageInputFromLastOutput)
                        {
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("CheckSupportImageInputFromLastOutput(2), Convert parameter exception:{0}", ex.ToString());
                    }
                }
            }
            if ((this.RunParameter & EnumVisionModuleRunParameter.ImageInputFromLastOutput) == EnumVisionModuleRunParameter.ImageInputFromLastOutput)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否生成算法结果图片，比如匹配的矩形图片，或者模板图
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckSupportGenerateResultImage(Dictionary<string, object> value = null)
        {
            // The precedence is: a GenerateOutputImage entry, else a "RunParameter" entry, else a
            // GenerateOutputImageAndReplaceInputImage entry, then the profile flags. The third key
            // is read only when the first two are both absent. Either bit counts as "generate",
            // because replace mode also produces an output image.
            if (value != null)
            {
                object gen_image_obj = null;
                if (value.TryGetValue(EnumVisionModuleRunParameter.GenerateOutputImage.ToString(), out gen_image_obj))
                {
                    try
                    {
                        return Convert.ToBoolean(gen_image_obj);
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("CheckSupportGenerateResultImage(1), Convert parameter exception:{0}", ex.ToString());
                    }
                }
                else if (value.TryGetValue("RunParameter", out gen_image_obj))
                {
                    try
                    {
                        // Converted to the enum first so both flags can be tested with enum
                        // bitwise operators.
                        var run_parameter = (EnumVisionModuleRunParameter)Convert.ToUInt64(gen_image_obj);
                        if ((run_parameter & EnumVisionModuleRunParameter.GenerateOutputImage) == EnumVisionModuleRunParameter.GenerateOutputImage
                            || (run_parameter & EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage) == EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage)
                        {
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("CheckSupportGenerateResultImage(2), Convert parameter exception:{0}", ex.ToString());
                    }
                }
                else if (value.TryGetValue(EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage.ToString(), out gen_image_obj))
                {
                    try
                    {
                        return Convert.ToBoolean(gen_image_obj);
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("CheckSupportGenerateResultImage(3), Convert parameter exception:{0}", ex.ToString());
                    }
                }
            }

            // Profile fallback: either the plain generate flag or the replace flag enables image
            // generation.
            if ((this.RunParameter & EnumVisionModuleRunParameter.GenerateOutputImage) == EnumVisionModuleRunParameter.GenerateOutputImage
                || (this.RunParameter & EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage) == EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否生成图片用结果图片替换输入的图片
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual bool CheckSupportGenerateResultImageAndReplaceInputImage(Dictionary<string, object> value = null)
        {
            // The same precedence as the other helpers, but only the replace flag is considered; a
            // plain GenerateOutputImage flag does not make this true.
            if (value != null)
            {
                object gen_image_obj = null;
                if (value.TryGetValue(EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage.ToString(), out gen_image_obj))
                {
                    try
                    {
                        return Convert.ToBoolean(gen_image_obj);
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("CheckSupportGenerateResultImageAndReplaceInputImage(1), Convert parameter exception:{0}", ex.ToString());
                    }
                }
                else if (value.TryGetValue("RunParameter", out gen_image_obj))
                {
                    try
                    {
                        if ((Convert.ToUInt64(gen_image_obj) & (uint)EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage) == (uint)EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage)
                        {
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("CheckSupportGenerateResultImageAndReplaceInputImage(2), Convert parameter exception:{0}", ex.ToString());
                    }
                }
            }

            if ((this.RunParameter & EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage) == EnumVisionModuleRunParameter.GenerateOutputImageAndReplaceInputImage)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取自定义的算法运行参数 RunParameter
        /// </summary>
        /// <remarks>
        /// 在调试模式下或者流程执行过程当中，可以动态的指定 keyword 为 RunParameter 从而控制本算法的额执行方式
        /// </remarks>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual EnumVisionModuleRunParameter GetCustomVisionModuleRunParameter(Dictionary<string, object> value)
        {
            // Unlike the Check helpers, this uses a direct unboxing cast, which succeeds only if
            // the boxed value is this enum or its exact underlying integral type. Anything else,
            // for example a string, throws InvalidCastException, which is logged, and None is
            // returned.
            if (value != null)
            {
                object run_parameter_obj = null;
                if (value.TryGetValue("RunParameter", out run_parameter_obj))
                {
                    try
                    {
                        return (EnumVisionModuleRunParameter)run_parameter_obj;
                    }
                    catch (Exception ex)
                    {
                        sLog.Warnf("GetVisionModuleRunParameter(1), Convert parameter exception:{0}", ex.ToString());
                    }
                }
            }
            return EnumVisionModuleRunParameter.None;
        }

        /// <summary>
        /// Empty default hook; subclasses can override it to add their own fields to an operate
        /// result.
        /// </summary>
        protected virtual void FillCustomRunResult(VisionAlgorithmOperateResult result) { }

        /// <summary>
        /// Sets bits 0 through 6: 1+2+4+8+16+32+64 = 127 (0x7F), the mask that
        /// CheckSupportRunByExposure tests against RunParameter.
        /// </summary>
        public static EnumVisionModuleRunParameter MaxSupportExposureValue()
        {
            int exposureMask = 0;
            for (int i = 0; i < 7; i++)
            {
                exposureMask |= 1 << i;
            }
            return (EnumVisionModuleRunParameter)(ulong)exposureMask;
        }

        #region 独占锁定函数调用操作
        /// <summary>
        /// Runs the delegate while holding mLocker, so delegates passed to any LockRun overload
        /// never run at the same time; Monitor is reentrant, so the same thread can nest LockRun
        /// calls. Exceptions are logged and rethrown, and finally always releases the monitor.
        /// </summary>
        public TResult LockRun<TResult>(Func<TResult> run_func)
        {
            if (run_func == null)
                throw new ArgumentNullException("run function can't be null...");

            Monitor.Enter(mLocker);
            try
            {
                return run_func();
            }
            catch (Exception ex)
            {
                this.sLog.Warnf("call LockRun.Func exception:{0}", ex.ToString());
                throw ex;
            }
            finally
            {
                Monitor.Exit(mLocker);
            }
        }

        /// <summary>
        /// Same locking and exception handling as above, passing value through to the function.
        /// </summary>
        public TResult LockRun<TParam, TResult>(Func<TParam, TResult> run_func, TParam value)
        {
            if (run_func == null)
                throw new ArgumentNullException("run function can't be null...");

            Monitor.Enter(mLocker);
            try
            {
                return run_func(value);
            }
            catch (Exception ex)
            {
                this.sLog.Warnf("call LockRun.Func exception:{0}", ex.ToString());
                throw ex;
            }
            finally
            {
                Monitor.Exit(mLocker);
            }
        }

        /// <summary>
        /// Action form of the parameterized overload, with the same lock and the same rethrow.
        /// </summary>
        public void LockRun<TParam>(Action<TParam> run_func, TParam value)
        {
            if (run_func == null)
                throw new ArgumentNullException("run function can't be null...");

            Monitor.Enter(mLocker);
            try
            {
                run_func(value);
            }
            catch (Exception ex)
            {
                this.sLog.Warnf("call LockRun.Action exception:{0}", ex.ToString());
                throw ex;
            }
            finally
            {
                Monitor.Exit(mLocker);
            }
        }

        /// <summary>
        /// Parameterless Action form; it shares the single mLocker with the other three overloads.
        /// </summary>
        public void LockRun(Action run_func)
        {
            if (run_func == null)
                throw new ArgumentNullException("run function can't be null...");

            Monitor.Enter(mLocker);
            try
            {
                run_func();
            }
            catch (Exception ex)
            {
                this.sLog.Warnf("call LockRun.Action exception:{0}", ex.ToString());
                throw ex;
            }
            finally
            {
                Monitor.Exit(mLocker);
            }
        }
        #endregion 独占锁定函数调用操作

        #region IVisionAlgorithmModuleApi
        /// <summary>
        /// Forwards an empty name to the abstract overload; the subclass decides what an empty name
        /// selects.
        /// </summary>
        public virtual IConnection GetConnection()
        {
            return GetConnection(string.Empty);
        }

        public abstract IConnection GetConnection(string name);

        public abstract IConnection GetConnection(EnumCommunicationDevice device_type);

        /// <summary>
        /// Forwards an empty name, as GetConnection does; the subclass decides the meaning.
        /// </summary>
        public virtual IMachineDeviceTrace GetMachineDeviceTrace()
        {
            return GetMachineDeviceTrace(string.Empty);
        }

        public abstract IMachineDeviceTrace GetMachineDeviceTrace(string name);

        public abstract IMachineDeviceTrace GetMachineDeviceTrace(EnumCommunicationDevice device_type);
        #endregion IVisionAlgorithmModuleApi

        #region 事件处理接口

        /// <summary>
        /// Empty hook for subclasses; the base class never calls it itself.
        /// </summary>
        protected virtual void OnIdleHeartBeatEvent()
        {
        }

        /// <summary>
        /// No-op default; overriding modules can react to property edits made through an editor.
        /// </summary>
        public virtual void ApplyComponentPropertyValueChanged(object sender, string propertyName, object value)
        {
        }
        #endregion 事件处理接口

        #region IVisionAlgorithmModuleInstance
        /// <summary>
        /// Delegates lookups of custom values to the profile object.
        /// </summary>
        public virtual string GetProfileCustomValue(string key)
        {
            return Profile.GetCustomValue(key);
        }

        public virtual int GetProfileCustomInteger(string key, int default_value)
        {
            return Profile.GetCustomInteger(key, default_value);
        }

        public virtual void ForeachProfileCustomValues(Action<string, string> action)
        {
            Profile.ForeachCustomValues(action);
        }

        /// <summary>
        /// Returns whatever the profile's predicate-based enumeration returns.
        /// </summary>
        public virtual StringKeyValuePair ForeachProfileCustomParameters(Predicate<StringKeyValuePair> action)
        {
            return Profile.ForeachCustomValues(action);
        }
        #endregion IVisionAlgorithmModuleInstance
    }

    /// <summary>
    /// 描述视觉模块中所有的 TypeConverter 属性，用来实现属性和 xml 文件中的参数描述进行匹配编辑
    /// </summary>
    public sealed class VisionAlgorithmModuleTypeConverterManager : UserClazzTypeManager<VisionAlgorithmModuleTypeConverterManager, AbstractVisionAlgorithmModuleBase>
    {
        /// <summary>
        /// The private constructor blocks creating instances with new from outside the class.
        /// </summary>
        private VisionAlgorithmModuleTypeConverterManager() { }
    }
}
