/*
 * Gathers the operate results of one vision algorithm run, in insertion order, together with run
 * metadata such as algorithm name, version, exposure index, caller, start ticks and duration.
 * Every read or write of the internal list happens under lock(this). ResultList hands out a
 * snapshot array, which lets the find, for-each and render methods call predicates and renderers
 * outside the lock. ResultCode and ResultRemark summarise the list by taking the first non-Pass
 * entry. There are two teardown paths: Dispose disposes and clears the results and drops the input
 * image reference, while DisposeDeep deep-disposes the results and also disposes the input image.
 */
namespace Zenteto.CommonModelLibrary.Model.Vision
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    using Zenteto.CommonModelLibrary.Attr;
    using Zenteto.CommonModelLibrary.Dapper.Rainbow;
    using Zenteto.CommonModelLibrary.Model.DataStore;
    using Zenteto.CommonModelLibrary.Plugin.Vision;
    using Zenteto.CommonModelLibrary.Utils;

    /// <summary>
    /// 视觉算法操作结果集合。
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VisionAlgorithmResultInfo : AbstractDataStoreBase, IDisposable
    {
        /// <summary>
        /// 所有结果 <see cref="mResultList"/> 
        /// </summary>
        private List<VisionAlgorithmOperateResult> mResultList = new List<VisionAlgorithmOperateResult>();

        /// <summary>
        /// 初始化实例。
        /// </summary>
        public VisionAlgorithmResultInfo()
        {
            this.mResultList = new List<VisionAlgorithmOperateResult>();
        }

        /// <summary>
        /// 初始化实例。
        /// </summary>
        public VisionAlgorithmResultInfo(IVisionAlgorithmModuleInstance algorithm, int exposure = 0)
            : this()
        {
            // A null algorithm leaves AlgorithmName and AlgorithmVersion empty, but the exposure
            // index is still stored.
            if (algorithm != null)
            {
                this.AlgorithmName = algorithm.Name;
                this.AlgorithmVersion = algorithm.VersionCode;
            }
            this.ExposureIndex = exposure;
        }

        /// <summary>
        /// 曝光序号
        /// </summary>
        public virtual int ExposureIndex { get; set; } = 0;

        /// <summary>
        /// 算法名。
        /// </summary>
        public virtual string AlgorithmName { get; set; } = string.Empty;

        /// <summary>
        /// 算法版本。
        /// </summary>
        public virtual string AlgorithmVersion { get; set; } = string.Empty;

        /// <summary>
        /// 调用的对象，如调用 UI 对象。
        /// </summary>
        public virtual string Caller { get; set; } = string.Empty;

        /// <summary>
        /// 检测开始 schedule 时间 (UTC time ticks)。
        /// </summary>
        public virtual long StartRunUtcTimeTicks { get; set; } = DateHelper.UtcNow.Ticks;

        /// <summary>
        /// 算法运行需要的时间 Milliseconds.
        /// </summary>
        public virtual long RunDurationMilliseconds { get; set; }

        /// <summary>
        /// 算法输入图像
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        [Browsable(false)]
        public virtual object InputImage { get; set; }

        /// <summary>
        /// <see cref="ResultList"/> 中的综合处理结果。
        /// 如果一个或多个结果处理错误，则 ResultCode 会是其中一个或多个 ResultCode。
        /// 如果多个不同的错误返回，则只返回第一个错误。
        /// </summary>
        public virtual ProcessResultCode ResultCode
        {
            get
            {
                // Every member that touches the list locks this same instance, so outside code
                // that also locks on this object will contend with these calls.
                lock (this)
                {
                    if (this.mResultList == null || this.mResultList.Count == 0)
                    {
                        // An empty list reports Unkown rather than Pass, which separates "nothing
                        // recorded yet" from "everything passed".
                        return ProcessResultCode.Unkown;
                    }

                    // Items are scanned in insertion order, and the first non-Pass code wins.
                    // Example: [Pass, Fail, Error] yields Fail, and [Pass, Pass] yields Pass.
                    foreach (var item in this.mResultList)
                    {
                        if (item.ResultCode != ProcessResultCode.Pass)
                        {
                            return item.ResultCode;
                        }
                    }

                    return ProcessResultCode.Pass;
                }
            }
        }

        /// <summary>
        /// <see cref="ResultList"/> 中的综合处理结果备注.
        /// 如果一个或多个结果处理错误，则 ResultCode 会是其中一个或多个 ResultCode。
        /// 如果多个不同的错误返回，则只返回第一个错误。
        /// </summary>
        public virtual string ResultRemark
        {
            get
            {
                string resultRemark = string.Empty;
                lock (this)
                {
                    if (this.mResultList == null || this.mResultList.Count == 0)
                    {
                        return string.Empty;
                    }

                    // The first non-Pass item's remark is returned immediately. Otherwise the
                    // result is the first non-empty remark among Pass items. Example: [Pass "",
                    // Pass "ok", Fail "bad"] gives "bad", and [Pass "", Pass "ok"] gives "ok".
                    foreach (var item in this.mResultList)
                    {
                        if (item.ResultCode != ProcessResultCode.Pass)
                        {
                            return item.ResultRemark;
                        }
                        else if (string.IsNullOrEmpty(resultRemark))
                        {
                            resultRemark = item.ResultRemark;
                        }
                    }

                    return resultRemark;
                }
            }
        }

        /// <summary>
        /// 获取操作结果明细.
        /// </summary>
        public virtual string ResultDetail
        {
            get
            {
                lock (this)
                {
                    if (this.mResultList == null || this.mResultList.Count == 0)
                    {
                        return string.Empty;
                    }

                    if (this.mResultList.Count > 0)
                    {
                        // Each item's ToString output is joined with commas, in insertion order.
                        return string.Join(",", this.mResultList);
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 所有结果 <see cref="mResultList"/> 
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        public virtual VisionAlgorithmOperateResult[] ResultList
        {
            get
            {
                lock (this)
                {
                    // Data-contract deserialization does not run constructors or field
                    // initializers, and the list is not a data member, so it may be null here and
                    // is recreated on demand.
                    if (this.mResultList == null)
                    {
                        this.mResultList = new List<VisionAlgorithmOperateResult>();
                    }

                    // The caller gets a new array each time. Later adds and removes do not affect
                    // it, although the result objects themselves are shared with the list.
                    return this.mResultList.ToArray();
                }
            }
        }

        /// <summary>
        /// 第一个（最早产生）的结果。
        /// <see cref="ResultList"/>.FirstOrDefault()
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        public virtual VisionAlgorithmOperateResult FirstOperateResult
        {
            get
            {
                lock (this)
                {
                    if (this.mResultList == null || this.mResultList.Count == 0)
                    {
                        return null;
                    }

                    return this.mResultList.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// 最后一个（最后产生）的结果。
        /// <see cref="ResultList"/>.LastOrDefault()
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        public virtual VisionAlgorithmOperateResult LastOperateResult
        {
            get
            {
                lock (this)
                {
                    if (this.mResultList == null || this.mResultList.Count == 0)
                    {
                        return null;
                    }

                    return this.mResultList.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// 方便直接使用，不用考虑 new VisionAlgorithmOperateResult 参数 vision instance 对象。
        /// </summary>
        /// <param name="resultcode"></param>
        /// <param name="remark"></param>
        public virtual VisionAlgorithmResultInfo AddOperateResult(ProcessResultCode resultcode, string remark)
        {
            // Only this overload rejects Unkown; the other add methods store items as given. An
            // Unkown item would otherwise be reported as the aggregate ResultCode, because that
            // property returns the first non-Pass entry.
            if (resultcode == ProcessResultCode.Unkown)
            {
                throw new InvalidOperationException("resultcode can't be ProcessResultCode.Unkown");
            }

            lock (this)
            {
                if (this.mResultList == null)
                {
                    this.mResultList = new List<VisionAlgorithmOperateResult>();
                }

                // New results go to the end of the list, so the order of calls decides which
                // failure the aggregate properties report. Returning this allows chained calls.
                this.mResultList.Add(new VisionAlgorithmOperateResult(resultcode, remark));
            }

            return this;
        }

        /// <summary>
        /// 批量添加结果
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual VisionAlgorithmResultInfo AddRangeOperateResult(List<VisionAlgorithmOperateResult> value)
        {
            // A null or empty input does nothing and still returns this, so it is safe to use in a
            // chain.
            if (value == null || value.Count == 0)
            {
                return this;
            }

            lock (this)
            {
                if (this.mResultList == null)
                {
                    this.mResultList = new List<VisionAlgorithmOperateResult>();
                }

                // The caller's item objects are stored as they are, not cloned, so the caller and
                // this instance share them.
                this.mResultList.AddRange(value);
            }

            return this;
        }

        /// <summary>
        /// 添加操作结果.
        /// </summary>
        /// <param name="value"> 操作结果对象. </param>
        public virtual VisionAlgorithmResultInfo AddOperateResult(params VisionAlgorithmOperateResult[] value)
        {
            // The params form accepts single items, several arguments or an existing array.
            // Passing nothing, or null, does nothing.
            if (value == null || value.Length == 0)
            {
                return this;
            }

            lock (this)
            {
                if (this.mResultList == null)
                {
                    this.mResultList = new List<VisionAlgorithmOperateResult>();
                }

                this.mResultList.AddRange(value);
            }

            return this;
        }

        /// <summary>
        /// 释放并清空所有操作结果.
        /// </summary>
        public virtual VisionAlgorithmResultInfo ResetOperateResult()
        {
            lock (this)
            {
                if (this.mResultList != null && this.mResultList.Count > 0)
                {
                    // Items are disposed before the list is cleared. Any snapshot previously taken
                    // from ResultList, and any other container that shares these items through a
                    // shallow CopyFrom, will now hold disposed objects.
                    foreach (var item in this.mResultList)
                    {
                        item.Dispose();
                    }

                    this.mResultList.Clear();
                }
            }

            return this;
        }

        /// <summary>
        /// Removes the all.
        /// 删除所有符合条件的对象。
        /// </summary>
        /// <param name="match">The match.</param>
        public virtual VisionAlgorithmResultInfo RemoveOperateResult(Predicate<VisionAlgorithmOperateResult> match)
        {
            if (match == null)
            {
                return this;
            }

            lock (this)
            {
                if (this.mResultList == null || this.mResultList.Count == 0)
                {
                    return this;
                }

                // Walking backwards keeps the indexes still to be visited stable after RemoveAt.
                // Example: with [a, b, c] where a and b match, i=2 keeps c, i=1 removes b and i=0
                // removes a. Removed items are not disposed.
                for (var i = this.mResultList.Count - 1; i >= 0; i--)
                {
                    var value = this.mResultList[i];
                    // The predicate runs while the lock is held. Because Monitor is reentrant, a
                    // predicate that calls back into this instance on the same thread does not
                    // deadlock.
                    if (match.Invoke(value))
                    {
                        this.mResultList.RemoveAt(i);
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Foreaches the specified action.
        /// 遍历操作结果对象集合，并执行 <paramref name="match"/>.
        /// 遍历顺序：从第一个操作结果开始，产生第一个结果对象开始。
        /// <para>返回第一个满足条件的结果对象。</para>
        /// </summary>
        /// <param name="match">要执行的第一个条件判断 <see cref="Predicate{VisionAlgorithmOperateResult}" />委托.<para>不能 null，否则返回 null.</para></param>
        /// <returns> 满足条件的结果对象。</returns>
        public virtual VisionAlgorithmOperateResult ForEachOperateResult(Predicate<VisionAlgorithmOperateResult> match)
        {
            if (match == null)
            {
                return null;
            }

            // The predicate runs over a snapshot taken under the lock, so results added
            // concurrently during the scan are not seen.
            VisionAlgorithmOperateResult[] results = this.ResultList;
            if (results == null || results.Length == 0)
            {
                return null;
            }

            // This gives the same outcome as FindOperateResult: the earliest result that matches.
            foreach (var result in results)
            {
                if (match(result))
                {
                    // 返回匹配的结果
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// 遍历查找操作结果对象集合，并执行 <paramref name="match"/>.
        /// 遍历顺序：从最后一个操作结果开始，产生最后一个结果对象开始。
        /// 返回最后一个满足条件的结果对象。
        /// </summary>
        /// <param name="match">要执行的第一个条件判断 <see cref="Predicate{VisionAlgorithmOperateResult}" />委托.<para>不能 null，否则返回 null.</para></param>
        /// <returns> 满足条件的结果对象。</returns>
        public virtual VisionAlgorithmOperateResult FindOperateResultByDesc(Predicate<VisionAlgorithmOperateResult> match)
        {
            if (match == null)
            {
                return null;
            }

            VisionAlgorithmOperateResult[] results = this.ResultList;
            if (results == null || results.Length == 0)
            {
                return null;
            }

            // Scanning newest first returns the latest match. Example: with [Pass, Fail1, Fail2]
            // and a non-Pass predicate, the result is Fail2.
            for (var i = results.Length - 1; i >= 0; i--)
            {
                var result = results[i];
                if (match(result))
                {
                    // 返回最新匹配的结果
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// 遍历查找操作结果对象集合，并执行 <paramref name="match"/>.
        /// 遍历顺序：从第一个操作结果对象开始。
        /// 返回第一个满足条件的结果对象。
        /// </summary>
        /// <param name="match">要执行的第一个条件判断 <see cref="Predicate{VisionAlgorithmOperateResult}" />委托.<para>不能 null，否则返回 null.</para></param>
        /// <returns> 满足条件的结果对象。</returns>
        public virtual VisionAlgorithmOperateResult FindOperateResult(Predicate<VisionAlgorithmOperateResult> match)
        {
            if (match == null)
            {
                return null;
            }

            VisionAlgorithmOperateResult[] results = this.ResultList;
            if (results == null || results.Length == 0)
            {
                return null;
            }

            var len = results.Length;
            for (var i = 0; i < len; i++)
            {
                var result = results[i];
                if (match(result))
                {
                    // 返回第一个匹配的结果
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// 绘制结果图像（在原图像上绘制）
        /// </summary>
        /// <param name="input_image">输入图像对象.</param>
        public virtual void RenderResultImage(object input_image)
        {
            VisionAlgorithmOperateResult[] results = this.ResultList;
            if (results == null || results.Length == 0)
            {
                return;
            }

            foreach (var result in results)
            {
                // Only results that are not successful are drawn, each onto the same input_image
                // in insertion order.
                if (!result.IsSuccess)
                {
                    result.RenderResultImage(input_image);
                }
            }
        }

        /// <summary>
        /// 释放对象.
        /// </summary>
        public void Dispose()
        {
            // Dispose does not dispose InputImage; OnDisposed only drops the reference to it. Use
            // DisposeDeep when this instance owns the image.
            this.OnDisposed();
        }

        /// <summary>
        /// 释放对象，把内部的对象也释放清空掉。
        /// </summary>
        public void DisposeDeep()
        {
            // The image is captured before Dispose runs, because OnDisposed sets InputImage to
            // null and the reference would otherwise be lost.
            IDisposable input = this.InputImage as IDisposable;
            lock (this)
            {
                if (this.mResultList != null && this.mResultList.Count > 0)
                {
                    foreach (var item in this.mResultList)
                    {
                        // The deep-disposed items are cleared here, so the later Dispose call
                        // finds an empty list and does not dispose them a second time.
                        item.DisposeDeep();
                    }

                    this.mResultList.Clear();
                }
            }

            this.Dispose();
            if (input != null)
            {
                try
                {
                    // Any exception from disposing the image is swallowed, so DisposeDeep always
                    // completes after the results are released.
                    input.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 释放对象.
        /// </summary>
        protected virtual void OnDisposed()
        {
            lock (this)
            {
                if (this.mResultList != null && this.mResultList.Count > 0)
                {
                    foreach (var item in this.mResultList)
                    {
                        item.Dispose();
                    }

                    this.mResultList.Clear();
                }

                // Only the reference is dropped, and the image object itself is left alive for
                // whoever else holds it.
                this.InputImage = null;
            }
        }

        /// <summary>
        /// <see cref="AbstractDataStoreBase.CopyFrom(AbstractDataStoreBase, bool)" />
        /// </summary>
        /// <param name="obj">doublecopy from the one <see cref="AbstractDataStoreBase" /> object.</param>
        /// <param name="deepclone">Is need to deepclone the inner referer object</param>
        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }

            // After the base state is copied, the metadata below is copied field by field.
            // InputImage is never copied, so the target keeps its own image.
            base.CopyFrom(obj, deepclone);
            if (obj is VisionAlgorithmResultInfo)
            {
                VisionAlgorithmResultInfo result = obj as VisionAlgorithmResultInfo;
                this.AlgorithmName = result.AlgorithmName;
                this.AlgorithmVersion = result.AlgorithmVersion;
                this.Caller = result.Caller;
                this.StartRunUtcTimeTicks = result.StartRunUtcTimeTicks;
                this.RunDurationMilliseconds = result.RunDurationMilliseconds;
                this.ExposureIndex = result.ExposureIndex;

                if (this.mResultList == null)
                {
                    this.mResultList = new List<VisionAlgorithmOperateResult>();
                }

                // Existing items are removed without being disposed, and are then replaced by the
                // source's items.
                this.mResultList.Clear();
                if (deepclone)
                {
                    // 深度复制
                    if (result.mResultList != null)
                    {
                        foreach (var item in result.mResultList)
                        {
                            // Deep copy: each item is cloned, so disposing results in one
                            // container does not affect the other.
                            this.mResultList.Add(item.Clone() as VisionAlgorithmOperateResult);
                        }
                    }
                }
                else
                {
                    // 浅度复制
                    if (result.mResultList != null && result.mResultList.Count > 0)
                    {
                        // Shallow copy: both containers hold the same item objects, so
                        // ResetOperateResult or Dispose on either one disposes items the other
                        // still lists. Reading through ResultList takes the source's lock.
                        this.mResultList.AddRange(result.ResultList);
                    }
                }
            }
        }

        /// <summary>
        /// Clones this instance. deep clone.
        /// </summary>
        /// <returns></returns>
        public override AbstractDataStoreBase Clone()
        {
            var task = new VisionAlgorithmResultInfo();
            // Clone always copies deeply and leaves InputImage null.
            task.CopyFrom(this, true);
            return task;
        }

        /// <summary>
        /// To the exec datetime string ("yyyy-MM-dd HH:mm:ss.fff").
        /// </summary>
        public virtual string StartExecuteDateTimeString()
        {
            // The start ticks, which default to construction time, are formatted to millisecond
            // precision through DateHelper.
            return DateHelper.ToStringFromTicksEpoch(this.StartRunUtcTimeTicks, "yyyy-MM-dd HH:mm:ss.fff");
        }

        /// <summary>
        /// Checks the and initialize.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            // The base initialization runs first. The list is then guaranteed non-null under the
            // same lock that the add and query members use.
            base.CheckAndInitialize(obj_parent);
            lock (this)
            {
                if (this.mResultList == null)
                {
                    this.mResultList = new List<VisionAlgorithmOperateResult>();
                }
            }
        }
    }
}
