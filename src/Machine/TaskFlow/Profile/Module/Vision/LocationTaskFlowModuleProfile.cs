/*
 * Holds the settings of a vision guidance module: a linked robot device name, an image-processing
 * tool name, a camera distortion profile, an N-point calibration profile and a list of
 * camera-to-robot point mappings. Each child profile is attached to this object by calling its
 * CheckAndInitialize with this profile, and this happens in the setters, in CopyFrom and in
 * CheckAndInitialize. CopyFrom either clones the children (deep) or copies into the existing ones
 * while sharing the mapping items (shallow); Clone always takes the deep path. CheckAndInitialize
 * replaces null children with defaults before initializing them, which covers members left null,
 * for example by data-contract deserialization.
 */
using System;
using System.Collections.Generic;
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
    /// 视觉引导流程配置
    /// </summary>
    [Serializable]
    [DataContract]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.ComponentModel.Description("视觉引导流程配置")]
    [DisplayName("视觉引导流程配置")]
    [Category("Data")]
    public class LocationTaskFlowModuleProfile : CustomTaskFlowModuleProfile
    {
        public LocationTaskFlowModuleProfile() : base()
        {

        }

        public LocationTaskFlowModuleProfile(Type type) : base(type)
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
            get => EnumTaskFlowType.Vision;
        }

        /// <summary>
        /// 需要关联的机械手名称
        /// </summary>
        [DataMember]
        [Attr.Description("关联机械手设备名称")]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ListMachineDeviceUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Design")]
        [OrderIndex(410)]
        public virtual string RotobDeviceName
        {
            get => mRobotDeviceName;
            set
            {
                // This is a plain ordinal comparison, so unlike ProcessImageToolName a change in
                // letter case counts as a change and raises a notification. The value is stored as
                // given, including null.
                if (mRobotDeviceName != value)
                {
                    var old = mRobotDeviceName;
                    mRobotDeviceName = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        private string mRobotDeviceName = string.Empty;

        #region 相机/机械手/视频处理
        /// <summary>
        /// 相机畸变校准
        /// </summary>
        [DataMember]
        [Attr.Description("相机畸变校准工具")]
        [Category("Design")]
        [OrderIndex(420)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual CameraDistortionCalibrationProfile CameraDistortionCalibration
        {
            get => mCameraDistortionCalibration;
            set
            {
                // This is a reference comparison, so assigning the same instance again does
                // nothing.
                if (mCameraDistortionCalibration != value)
                {
                    var old = mCameraDistortionCalibration;
                    mCameraDistortionCalibration = value;
                    // Null is accepted and stored. A non-null profile is passed this object
                    // through CheckAndInitialize before listeners are told of the change.
                    if (value != null)
                    {
                        value.CheckAndInitialize(this);
                    }
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        /// <summary>
        /// The field starts with a default instance, so the getter returns non-null until null is
        /// assigned. That default is only passed this profile once CheckAndInitialize or CopyFrom
        /// runs.
        /// </summary>
        private CameraDistortionCalibrationProfile mCameraDistortionCalibration = new CameraDistortionCalibrationProfile();

        /// <summary>
        /// 相机9点标定
        /// </summary>
        [DataMember]
        [Attr.Description("相机9点标定")]
        [Category("Design")]
        [OrderIndex(430)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual CameraNPointCalibrationProfile CameraNPointCalibration
        {
            get => mCameraNPointCalibration;
            set
            {
                // This setter follows the same steps as CameraDistortionCalibration, except that
                // it raises no change notification.
                if (mCameraNPointCalibration != value)
                {
                    var old = mCameraNPointCalibration;
                    mCameraNPointCalibration = value;
                    if (value != null)
                    {
                        value.CheckAndInitialize(this);
                    }
                }
            }
        }
        private CameraNPointCalibrationProfile mCameraNPointCalibration = new CameraNPointCalibrationProfile();

        /// <summary>
        /// 处理工具名称
        /// </summary>
        [DataMember]
        [Attr.Description("图片处理工具")]
        [Category("Design")]
        [OrderIndex(440)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ListVisionToolBlockFolderFilesUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        public virtual string ProcessImageToolName
        {
            get => mProcessImageToolName;
            set
            {
                var val = String.Empty;
                // Null or empty input becomes String.Empty and other input is reduced to its file
                // name. The case-insensitive comparison below skips case-only changes, and the
                // notification gets the raw value, not the trimmed one.
                if (!String.IsNullOrEmpty(value))
                {
                    val = Path.GetFileName(value);
                }
                if (String.Compare(mProcessImageToolName, val, true) != 0)
                {
                    var old = mProcessImageToolName;
                    mProcessImageToolName = val;
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        private string mProcessImageToolName = string.Empty;

        /// <summary>
        /// 相机标识坐标和机械手坐标映射
        /// </summary>
        [DataMember]
        [Attr.Description("坐标映射")]
        [Category("Design")]
        [OrderIndex(490)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ExpendCollectionEditor, ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        public virtual List<CameraReferenceRobotPointProfile> CameraReferenceRobot { get; private set; }
            = new List<CameraReferenceRobotPointProfile>();
        #endregion

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source returns at once, before even the base copy runs.
            if (obj == null)
            {
                return;
            }

            base.CopyFrom(obj, deepclone);

            if (obj is LocationTaskFlowModuleProfile)
            {
                var profile = obj as LocationTaskFlowModuleProfile;
                this.mProcessImageToolName = profile.mProcessImageToolName;
                this.mRobotDeviceName = profile.mRobotDeviceName;
                // The list is cleared for both branches, so the source's mappings replace this
                // list's contents instead of being appended to them.
                CameraReferenceRobot.Clear();

                if (deepclone)
                {
                    // In a deep copy, each calibration profile and every mapping item is cloned,
                    // and each clone is initialized against this profile, so the two objects share
                    // no child instances.
                    mCameraDistortionCalibration = profile.mCameraDistortionCalibration.Clone() as CameraDistortionCalibrationProfile;
                    mCameraDistortionCalibration.CheckAndInitialize(this);
                    mCameraNPointCalibration = profile.mCameraNPointCalibration.Clone() as CameraNPointCalibrationProfile;
                    mCameraNPointCalibration.CheckAndInitialize(this);
                    foreach (var sub_profile in profile.CameraReferenceRobot)
                    {
                        var sub_new_profile = sub_profile.Clone() as CameraReferenceRobotPointProfile;
                        sub_new_profile.CheckAndInitialize(this);
                        CameraReferenceRobot.Add(sub_new_profile);
                    }
                }
                else
                {
                    // A shallow copy keeps this profile's own calibration instances and copies the
                    // source's content into them with deepclone set to false.
                    mCameraDistortionCalibration.CopyFrom(profile.mCameraDistortionCalibration, false);
                    mCameraNPointCalibration.CopyFrom(profile.mCameraNPointCalibration, false);
                    // The mapping list receives the source's item instances themselves. The loop
                    // then runs CheckAndInitialize(this) on those shared items, so after the call
                    // they have been initialized against this profile, not the source.
                    CameraReferenceRobot.AddRange(profile.CameraReferenceRobot);
                    foreach (var sub_profile in CameraReferenceRobot)
                    {
                        sub_profile.CheckAndInitialize(this);
                    }
                }
            }
        }

        public override INodeCloneAble Clone()
        {
            LocationTaskFlowModuleProfile profile = new LocationTaskFlowModuleProfile();
            // Clone always goes through the deep branch of CopyFrom on a fresh default instance.
            profile.CopyFrom(this, true);
            return profile;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            // The base part is initialized first. Then a null calibration profile or a null
            // mapping list is replaced with a new empty one, and every child is passed this
            // profile.
            base.CheckAndInitialize(obj_parent);

            if (mCameraDistortionCalibration == null)
            {
                mCameraDistortionCalibration = new CameraDistortionCalibrationProfile();
            }
            mCameraDistortionCalibration.CheckAndInitialize(this);

            if (mCameraNPointCalibration == null)
            {
                mCameraNPointCalibration = new CameraNPointCalibrationProfile();
            }
            mCameraNPointCalibration.CheckAndInitialize(this);

            if (CameraReferenceRobot == null)
            {
                CameraReferenceRobot = new List<CameraReferenceRobotPointProfile>();
            }

            // Each mapping item is initialized in list order; an empty list does nothing here.
            foreach (var obj in CameraReferenceRobot)
            {
                obj.CheckAndInitialize(this);
            }
        }
    }
}
