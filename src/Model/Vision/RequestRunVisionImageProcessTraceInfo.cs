/*
 * Holds the record of one vision image-processing run: an input object, a result image and a list
 * of per-algorithm results. Once that list has entries, ResultCode, ResultRemark and ResultDetail
 * are derived from it rather than from the stored base values, while their setters still write to
 * the base. CopyFrom is the one copy path, and Clone uses it with deep copying. Dispose releases
 * the two held objects and each detail entry.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Dapper.Rainbow;
using Zenteto.CommonModelLibrary.Model.DataStore;
using System;
using System.Collections.Generic;
using System.Text;

namespace Zenteto.CommonModelLibrary.Model.Vision
{
    /// <summary>
    /// 视觉拍照流程运行记录
    /// </summary>
    [Serializable]
    public class RequestRunVisionImageProcessTraceInfo : VisionImageProcessTraceInfo
    {
        /// <summary>
        /// Untyped so any input object can be carried; Browsable(false) hides it from property
        /// grids.
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        [System.ComponentModel.Browsable(false)]
        public virtual object InputObject { get; set; }

        [Ignore]
        [IgnoreProperty(true)]
        [System.ComponentModel.Browsable(false)]
        public virtual object ResultImage { get; set; }

        /// <summary>
        /// Starts empty, so the derived getters fall back to the base values until entries are
        /// added; assigning null also makes them fall back.
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        [System.ComponentModel.Browsable(false)]
        public List<VisionAlgorithmResultInfo> ProcessResultDetail { get; set; } = new List<VisionAlgorithmResultInfo>();

        public override ProcessResultCode ResultCode
        {
            get
            {
                // The first non-Pass entry in list order decides the code: with codes Pass, then
                // A, then B, the result is A. An all-Pass list gives Pass.
                if (null != ProcessResultDetail && ProcessResultDetail.Count > 0)
                {
                    foreach (VisionAlgorithmResultInfo p in ProcessResultDetail)
                    {
                        ProcessResultCode pe = p.ResultCode;
                        if (pe != ProcessResultCode.Pass) return pe;
                    }
                    return ProcessResultCode.Pass;
                }
                return base.ResultCode;
            }
            // The stored value is ignored by the getter while the list has entries.
            set => base.ResultCode = value;
        }

        public override string ResultRemark
        {
            get
            {
                if (null != ProcessResultDetail && ProcessResultDetail.Count > 0)
                {
                    foreach (VisionAlgorithmResultInfo p in ProcessResultDetail)
                    {
                        // Takes the remark of the same entry that decides ResultCode; an all-Pass
                        // list yields an empty string, not the base remark.
                        if (p.ResultCode != ProcessResultCode.Pass) return p.ResultRemark;
                    }
                    return string.Empty;
                }
                return base.ResultRemark;
            }
            set => base.ResultRemark = value;
        }

        public override string ResultDetail
        {
            get
            {
                if(null!= ProcessResultDetail && ProcessResultDetail.Count >0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (VisionAlgorithmResultInfo p in ProcessResultDetail)
                    {
                        // Entries A (Pass) and B (code C, detail "d") give "[A:Pass], [B:C,d], ",
                        // trailing comma and space included.
                        if (string.IsNullOrEmpty(p.ResultDetail)) sb.AppendFormat("[{0}:{1}], ", p.AlgorithmName, p.ResultCode);
                        else sb.AppendFormat("[{0}:{1},{2}], ", p.AlgorithmName, p.ResultCode, p.ResultDetail);
                    }
                    return sb.ToString();
                }
                return base.ResultDetail;
            }
            set => base.ResultDetail = value;
        }

        public RequestRunVisionImageProcessTraceInfo()
        {

        }

        public RequestRunVisionImageProcessTraceInfo(long createtimeticks) : base(createtimeticks)
        {

        }

        public RequestRunVisionImageProcessTraceInfo(AbstractDataStoreBase other) : base(other)
        {

        }

        /// <summary>
        /// Base fields are copied first. The list and the two objects are copied only when the
        /// source is this type.
        /// </summary>
        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            if (null == obj) return;
            base.CopyFrom(obj, deepclone);
            if (obj is RequestRunVisionImageProcessTraceInfo)
            {
                RequestRunVisionImageProcessTraceInfo other = obj as RequestRunVisionImageProcessTraceInfo;
                if (null != other.ProcessResultDetail && other.ProcessResultDetail.Count > 0)
                {
                    // A new list keeps later adds or removes on one record from touching the
                    // other; without deep cloning the entries themselves are shared.
                    ProcessResultDetail = new List<VisionAlgorithmResultInfo>(other.ProcessResultDetail);
                    if (deepclone)
                        for (int i = 0; i < ProcessResultDetail.Count; i++)
                            ProcessResultDetail[i] = ProcessResultDetail[i].Clone() as VisionAlgorithmResultInfo;
                }
                else
                {
                    // An empty or null source list empties this one, so entries from an earlier
                    // run are not kept.
                    if (null == ProcessResultDetail) ProcessResultDetail = new List<VisionAlgorithmResultInfo>();
                    else ProcessResultDetail.Clear();
                }
                if (deepclone)
                { 
                    // Only ICloneable objects are cloned; others stay shared, so disposing one
                    // record disposes what the other still holds.
                    if (other.InputObject is System.ICloneable) InputObject = (other.InputObject as System.ICloneable).Clone();
                    else InputObject = other.InputObject;
                    if (other.ResultImage is System.ICloneable) ResultImage = (other.ResultImage as System.ICloneable).Clone();
                    else ResultImage = other.ResultImage;
                }
                else
                {
                    InputObject = other.InputObject;
                    ResultImage = other.ResultImage;
                }
            }
        }

        public override AbstractDataStoreBase Clone()
        {
            // Clone always deep-copies through CopyFrom.
            RequestRunVisionImageProcessTraceInfo ret = new RequestRunVisionImageProcessTraceInfo();
            ret.CopyFrom(this, true);
            return ret;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Each release has its own try so an exception from one Dispose does not skip the
            // other; if Dispose throws, the field stays set.
            try {
                if(null != InputObject)
                {
                    if (InputObject is System.IDisposable) (InputObject as System.IDisposable).Dispose();
                    InputObject = null;
                }
            }
            catch(Exception) { }
            try
            {
                if (null != ResultImage)
                {
                    if (ResultImage is System.IDisposable) (ResultImage as System.IDisposable).Dispose();
                    ResultImage = null;
                }
            }
            catch (Exception) { }
            if (null != ProcessResultDetail)
            {
                // Entries are copied out and the list cleared before DisposeDeep runs, so the list
                // ends empty even if a DisposeDeep call throws.
                List<VisionAlgorithmResultInfo> retDetails = new List<VisionAlgorithmResultInfo>(ProcessResultDetail);
                ProcessResultDetail.Clear();
                foreach (VisionAlgorithmResultInfo d in retDetails) 
                    d.DisposeDeep();
            }
        }
    }
}
