/*
 * Holds the pass/fail outcome of a vision algorithm step as a ResultCode plus an optional remark.
 * You can build one directly or through the CreateSuccessResult and CreateFailedResult factories.
 * Every change made through the two property setters goes through the NotifyPropertyChanged
 * override, which adds one to UpdateTimeTicks, so that counter tracks edits since construction or
 * the last ResetUpdateTimeTicks. Copying and cloning both run through CopyFrom, where the
 * deepclone flag decides whether those notifications fire. Subclasses can add drawing through
 * RenderResultImage and the pen, and can release an owned image through DisposeDeep.
 */
using Zenteto.CommonModelLibrary.Model.DataStore;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Model.Vision
{
    [Serializable, ComVisible(true), DataContract, TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class VisionAlgorithmOperateResult : AbstractDataStoreBase,System.IDisposable
    {
        private ProcessResultCode mResultCode = ProcessResultCode.Pass;
        private string mResultRemark = string.Empty;

        /// <summary>
        /// 对象是否成功执行
        /// </summary>
        public virtual ProcessResultCode ResultCode
        {
            get => mResultCode;
            set
            {
                // Assigning an equal value raises no notification and leaves UpdateTimeTicks
                // unchanged.
                if (mResultCode != value)
                {
                    ProcessResultCode old = mResultCode;
                    mResultCode = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 备注或原因，主要在失败时设置该值
        /// </summary>
        public virtual string ResultRemark
        {
            get => mResultRemark;
            set
            {
                if (mResultRemark != value)
                {
                    string old = mResultRemark;
                    mResultRemark = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        public VisionAlgorithmOperateResult() : base()
        {
            // The counter is zeroed after base construction, so a fresh result starts with no
            // recorded edits.
            UpdateTimeTicks = 0;
        }

        public VisionAlgorithmOperateResult(ProcessResultCode resultcode, string remark) : base()
        {
            // Writes the fields directly and bypasses the setters, so the initial code and remark
            // are not counted as changes.
            mResultCode = resultcode;
            mResultRemark = remark;
            UpdateTimeTicks = 0;
        }

        public VisionAlgorithmOperateResult(VisionAlgorithmOperateResult other) : this()
        {
            // Runs after this() has zeroed the counter; the deep path copies code and remark
            // without raising notifications.
            CopyFrom(other, true);
        }

        ~VisionAlgorithmOperateResult()
        {
            // Calls the virtual Dispose, so an override also runs at finalization.
            this.Dispose();
        }

        public override bool Equals(object obj)
        {
            // This is an identity comparison: two results with the same code and remark are still
            // unequal.
            return ReferenceEquals(this, obj);
        }

        public bool IsSuccess { get { return ResultCode == ProcessResultCode.Pass ? true : false; } }

        public bool IsUnkown { get { return ResultCode == ProcessResultCode.Unkown ? true : false; } }

        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            if (null == obj) return;
            base.CopyFrom(obj, deepclone);
            if (obj is VisionAlgorithmOperateResult)
            {
                VisionAlgorithmOperateResult other = obj as VisionAlgorithmOperateResult;
                // With deepclone true the fields are written silently; with false the setters are
                // used, so each differing value raises a notification and adds one to
                // UpdateTimeTicks.
                if (deepclone)
                {
                    mResultCode = other.mResultCode;
                    mResultRemark = other.mResultRemark;
                }
                else
                {
                    ResultCode = other.mResultCode;
                    ResultRemark = other.mResultRemark;
                }
            }
        }

        public override AbstractDataStoreBase Clone()
        {
            VisionAlgorithmOperateResult ret = new VisionAlgorithmOperateResult();
            ret.CopyFrom(this, true);
            return ret;
        }

        public virtual void Dispose()
        {

        }

        public virtual void DisposeDeep()
        {
            System.Drawing.Image disposedimg = null;
            // The image is read before Dispose, so the reference is taken whatever an override of
            // Dispose does; any exception from disposing the image is swallowed.
            if (this is IVisionAlgorithmOperateResultImage) disposedimg = (this as IVisionAlgorithmOperateResultImage).Image;
            Dispose();
            if (null != disposedimg) try { disposedimg.Dispose(); } catch (Exception) { }
        }

        /// <summary>
        /// 创建一个操作成功的结果对象
        /// </summary>
        /// <returns></returns>
        public static VisionAlgorithmOperateResult CreateSuccessResult()
        {
            return new VisionAlgorithmOperateResult(ProcessResultCode.Pass, "");
        }

        /// <summary>
        /// 创建一个操作失败的结果对象
        /// </summary>
        public static VisionAlgorithmOperateResult CreateFailedResult(ProcessResultCode err, string remark)
        {
            return new VisionAlgorithmOperateResult(err, remark);
        }

        public override string ToString()
        {
            // Gives the code name alone when there is no remark, otherwise "code:remark"; for
            // example, Pass with remark "x" gives "Pass:x".
            if (string.IsNullOrEmpty(ResultRemark)) return ResultCode.ToString();
            return string.Format("{0}:{1}", ResultCode.ToString(), this.ResultRemark);
        }

        /// <summary>
        /// 绘制输出图对象,需要子类重写该方法
        /// </summary>
        /// <param name="input_image">输入图，一般为视觉算法的原始输入图</param>
        public virtual void RenderResultImage(object input_image)
        {
        }

        public override void ResetUpdateTimeTicks()
        {
            UpdateTimeTicks = 0;
        }

        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            // The name check is case-insensitive: a change reported for UpdateTimeTicks itself is
            // not counted, and any other property adds one before the base notification runs.
            if (string.Compare("UpdateTimeTicks", propertyName, true) != 0)
            {
                UpdateTimeTicks++;
            }
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }

        /// <summary>
        /// 渲染图像的画笔
        /// </summary>
        /// <returns>默认显示[绿色]</returns>
        public virtual Pen RenderResultImageLinePen()
        {
            // Each call returns a new Pen of width 2; the caller owns it and has to dispose it.
            return new Pen(Color.LawnGreen) { Width = 2 };
        }
    }
}
