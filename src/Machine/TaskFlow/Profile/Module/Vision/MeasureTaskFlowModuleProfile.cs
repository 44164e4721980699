/*
 * Holds the settings of a vision measurement module: a fixed Vision flow type, one camera
 * distortion calibration profile and an image-processing tool name. The calibration profile is
 * initialized against this object through its CheckAndInitialize, which is called from the setter,
 * from the deep branch of CopyFrom and from this class's own CheckAndInitialize. Clone builds a
 * fresh instance and copies into it deeply, so the copy owns its own calibration profile.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Vision;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Vision
{
    /// <summary>
    /// 视觉测量流程配置
    /// </summary>
    [Serializable]
    [DataContract]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.ComponentModel.Description("视觉测量流程配置")]
    [DisplayName("视觉测量流程配置")]
    [Category("Data")]
    public class MeasureTaskFlowModuleProfile : CustomTaskFlowModuleProfile
    {
        public MeasureTaskFlowModuleProfile() : base()
        {

        }

        public MeasureTaskFlowModuleProfile(Type type) : base(type)
        {
        }

        /// <summary>
        /// 任务流程类型
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Attr.Description("任务流程类型")]
        [Category("Design")]
        [OrderIndex(101)]
        public override EnumTaskFlowType TaskFlowType
        {
            // The value is fixed with no setter, and the attributes exclude it from serialization
            // and from the property grid.
            get => EnumTaskFlowType.Vision;
        }

        #region 相机标定
        /// <summary>
        /// 相机畸变校准
        /// </summary>
        [DataMember]
        [Category("Design")]
        [Attr.Description("相机畸变校准工具")]
        [OrderIndex(410)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual CameraDistortionCalibrationProfile CameraDistortionCalibration
        {
            get => mCameraDistortionCalibration;
            set
            {
                // This is a reference comparison. A new non-null profile is passed this object
                // through CheckAndInitialize, null is stored as is, and no change notification is
                // raised.
                if (mCameraDistortionCalibration != value)
                {
                    var old = mCameraDistortionCalibration;
                    mCameraDistortionCalibration = value;
                    if (value != null)
                    {
                        value.CheckAndInitialize(this);
                    }
                }
            }
        }
        /// <summary>
        /// The default instance keeps the getter non-null until null is assigned;
        /// CheckAndInitialize attaches it to this profile.
        /// </summary>
        private CameraDistortionCalibrationProfile mCameraDistortionCalibration = new CameraDistortionCalibrationProfile();

        /// <summary>
        /// 处理工具名称
        /// </summary>
        [DataMember]
        [Attr.Description("图片处理工具")]
        [Category("Design")]
        [OrderIndex(420)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ListVisionToolBlockFolderFilesUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        public virtual string ProcessImageToolName
        {
            get => mProcessImageToolName;
            set
            {
                // Null or empty input becomes String.Empty, and any other input is cut to its file
                // name, so "tools\gauge.vpp" becomes "gauge.vpp".
                var val = String.Empty;
                if (!String.IsNullOrEmpty(value))
                {
                    val = Path.GetFileName(value);
                }
                // The comparison ignores case, so a case-only change is skipped. The notification
                // receives the raw value, not the trimmed name.
                if (String.Compare(mProcessImageToolName, val, true) != 0)
                {
                    var old = mProcessImageToolName;
                    mProcessImageToolName = val;
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        private string mProcessImageToolName = string.Empty;
        #endregion

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source returns before the base copy runs.
            if (obj == null)
            {
                return;
            }

            base.CopyFrom(obj, deepclone);

            if (obj is MeasureTaskFlowModuleProfile)
            {
                var profile = obj as MeasureTaskFlowModuleProfile;
                // The field is copied directly, so no trimming or notification happens.
                this.mProcessImageToolName = profile.mProcessImageToolName;

                // The deep branch gives this object its own clone, initialized against this
                // profile. The shallow branch keeps the existing instance and copies the source's
                // content into it.
                if (deepclone)
                {
                    mCameraDistortionCalibration = profile.mCameraDistortionCalibration.Clone() as CameraDistortionCalibrationProfile;
                    mCameraDistortionCalibration.CheckAndInitialize(this);
                }
                else
                {
                    mCameraDistortionCalibration.CopyFrom(profile.mCameraDistortionCalibration, false);
                }
            }
        }

        public override INodeCloneAble Clone()
        {
            MeasureTaskFlowModuleProfile profile = new MeasureTaskFlowModuleProfile();
            profile.CopyFrom(this, true);
            return profile;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            // The base part is initialized first. A null calibration profile is then replaced with
            // a new one, and the profile is passed this object; a repeated call re-initializes the
            // same instance.
            base.CheckAndInitialize(obj_parent);

            if (mCameraDistortionCalibration == null)
            {
                mCameraDistortionCalibration = new CameraDistortionCalibrationProfile();
            }
            mCameraDistortionCalibration.CheckAndInitialize(this);
        }
    }
}
