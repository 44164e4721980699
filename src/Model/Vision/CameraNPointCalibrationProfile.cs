/*
 * Holds the settings and results of a nine-point camera calibration. These are two tool-file
 * names, the list of generated calibration points, the move step, the rotation angle step and the
 * computed rotation center. The file-name setters keep only the file name and notify on a
 * case-insensitive change, and RotationInterval notifies on any change. The two point setters
 * instead adopt the new point and call its CheckAndInitialize with this profile as parent.
 * CheckAndInitialize restores any missing point objects and passes the profile to every point, and
 * CopyFrom repeats that parenting for each point it copies or clones.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Model.Position;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.IO;
using System.Runtime.Serialization;


/// <summary>
/// 摄像头标定（9点标定）
/// 
/// <para>NotNullableCheckerboardTypeEditor</para>
/// </summary>
namespace Zenteto.CommonModelLibrary.Model.Vision
{
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CameraNPointCalibrationProfile : AbstractCustomSerialize
    {
        /// <summary>
        /// 多点标定结果流程文件，例如：myCalibNPointToPointProcess.vpp
        /// 
        /// 输出结果为：CogCalibNPointToNPointTool
        /// </summary>
        [DataMember]
        [Attr.Description("9点标定结果工具")]
        [Category("Design")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListVisionCalibrationBlockFolderFilesUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(301)]
        public virtual string NPointCalibrationResultToolName
        {
            get { return mNPointCalibrationResultToolName; }
            set
            {
                // The path is trimmed the same way as the other name: null or empty gives an empty
                // string, and "cal/np.vpp" becomes "np.vpp".
                string temp_path = string.Empty;
                if (!string.IsNullOrEmpty(value))
                    temp_path = Path.GetFileName(value);

                // Only a different file name triggers the update and notification; a change of
                // letter case alone does not.
                if (string.Compare(mNPointCalibrationResultToolName, temp_path, true) != 0)
                {
                    String oldpath = mNPointCalibrationResultToolName;
                    mNPointCalibrationResultToolName = temp_path;
                    NotifyPropertyChanged(oldpath, value, "NPointCalibrationResultToolName");
                }
            }
        }
        private string mNPointCalibrationResultToolName = string.Empty;

        /// <summary>
        /// 图像处理工具流程文件
        /// 
        /// 输出结果为：图像转换后的图像集
        /// </summary>
        [DataMember]
        [Attr.Description("标定图像处理工具")]
        [Category("Design")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListVisionToolBlockFolderFilesUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(311)]
        public virtual string ProcessImageToolName
        {
            get { return mProcessImageToolName; }
            set
            {
                String temp_path = string.Empty;
                if (!string.IsNullOrEmpty(value))
                    temp_path = Path.GetFileName(value);

                if (string.Compare(mProcessImageToolName, temp_path, true) != 0)
                {
                    String oldpath = mProcessImageToolName;
                    mProcessImageToolName = temp_path;
                    NotifyPropertyChanged(oldpath, value, "ProcessImageToolName");
                }
            }
        }
        private string mProcessImageToolName = string.Empty;

        /// <summary>
        /// The private setter means callers edit this list in place. Only CheckAndInitialize
        /// replaces it, and only when it is null.
        /// </summary>
        [DataMember]
        [Attr.Description("生成9点校准坐标")]
        [Category("Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(321)]
        public virtual List<PointXY> CalibrationPoints { get; private set; } = new List<PointXY>();

        private PointXY mMoveInterval = new PointXY(5, 5);
        [DataMember]
        [Attr.Description("9点移动间隔")]
        [Category("Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(322)]
        public virtual PointXY MoveInterval
        {
            get { return mMoveInterval; }
            set
            {
                if (this.mMoveInterval != value)
                {
                    // A non-null value replaces the stored point and is parented to this profile.
                    // Null does not clear the field; it keeps the existing object and calls Reset
                    // on it.
                    if (value != null)
                    {
                        mMoveInterval = value;
                        value.CheckAndInitialize(this);
                    }
                    else
                        mMoveInterval?.Reset();
                }
            }
        }

        private double mRotationInterval = 15;
        [DataMember]
        [Attr.Description("旋转角度间隔")]
        [Category("Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(331)]
        public virtual double RotationInterval
        {
            get { return mRotationInterval; }
            set
            {
                // The double comparison is exact, so any differing value, even a tiny one, counts
                // as a change and notifies with the old and new values.
                if (mRotationInterval != value)
                {
                    double oldValue = mRotationInterval;
                    mRotationInterval = value;
                    NotifyPropertyChanged(oldValue, value, "RotationInterval");
                }
            }
        }


        private PointXY mRotationCenterPoint = new PointXY();
        [DataMember]
        [Attr.Description("计算出来的旋转中心坐标")]
        [Category("Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(341)]
        public virtual PointXY RotationCenterPoint
        {
            get { return mRotationCenterPoint; }
            set
            {
                // The same adopt-or-reset rule applies as for MoveInterval: null resets the
                // current center instead of removing it.
                if (this.mRotationCenterPoint != value)
                {
                    if (value != null)
                    {
                        mRotationCenterPoint = value;
                        value.CheckAndInitialize(this);
                    }
                    else
                        mRotationCenterPoint?.Reset();
                }
            }
        }


        public CameraNPointCalibrationProfile() : base()
        {
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null || !(obj is CameraNPointCalibrationProfile))
                return;

            var profile = obj as CameraNPointCalibrationProfile;
            // These plain fields are copied directly, so no change notification fires for them.
            mProcessImageToolName = profile.mProcessImageToolName;
            mNPointCalibrationResultToolName = profile.mNPointCalibrationResultToolName;
            mRotationInterval = profile.mRotationInterval;

            // A fresh clone is taken when a deep copy is asked for or when the runtime types
            // differ, for example when the source holds a subclass of PointXY. Otherwise values
            // are copied into the existing object, so anything holding a reference to it sees the
            // new values.
            if (deepclone || !mRotationCenterPoint.GetType().Equals(profile.mRotationCenterPoint.GetType()))
            {
                RotationCenterPoint = profile.mRotationCenterPoint.Clone() as PointXY;
                mRotationCenterPoint.CheckAndInitialize(this);
            }
            else
                mRotationCenterPoint.CopyFrom(profile.mRotationCenterPoint);

            // The move step follows the same clone-or-copy choice as the rotation center.
            if (deepclone || !mMoveInterval.GetType().Equals(profile.mMoveInterval.GetType()))
            {
                MoveInterval = profile.mMoveInterval.Clone() as PointXY;
                mMoveInterval.CheckAndInitialize(this);
            }
            else
                mMoveInterval.CopyFrom(profile.mMoveInterval);

            // The list is emptied first, so afterwards it holds exactly the source's points, in
            // the same order.
            CalibrationPoints.Clear();
            if (deepclone)
            {
                // Deep copy: each point is cloned and parented to this profile, so edits to these
                // points do not reach the source.
                foreach (var item in profile.CalibrationPoints)
                {
                    var d = item.Clone() as PointXY;
                    d.CheckAndInitialize(this);
                    CalibrationPoints.Add(d);
                }
            }
            else
            {
                // Shallow copy: the same PointXY objects now sit in both lists, and each one is
                // parented to this profile.
                CalibrationPoints.AddRange(profile.CalibrationPoints);
                foreach (var item in CalibrationPoints)
                    item.CheckAndInitialize(this);
            }
        }
        public override INodeCloneAble Clone()
        {
            var result = new CameraNPointCalibrationProfile();
            // Copies through CopyFrom with deepclone set, so the clone shares no point objects
            // with this profile.
            result.CopyFrom(this, true);
            return result;
        }
        public override void CheckAndInitialize(object obj_parent)
        {
            // Runs the base setup first, then repairs null members. These can occur when
            // DataContract deserialization builds the object without running field initializers.
            base.CheckAndInitialize(obj_parent);

            if (mRotationCenterPoint == null)
                mRotationCenterPoint = new PointXY();
            mRotationCenterPoint.CheckAndInitialize(this);

            if (mMoveInterval == null)
                mMoveInterval = new PointXY();
            mMoveInterval.CheckAndInitialize(this);

            // The list is replaced only when null, so existing points are kept and reparented in
            // the loop below.
            if (CalibrationPoints == null)
                CalibrationPoints = new List<PointXY>();
            foreach (var item in CalibrationPoints)
                item.CheckAndInitialize(this);
        }
    }
}
