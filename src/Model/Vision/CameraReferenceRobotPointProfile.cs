/*
 * Holds one named pairing of a robot coordinate, a camera image coordinate and an offset, each a
 * PointXYZR owned by this profile as its parent. The point setters and CheckAndInitialize hand
 * each point this profile through CheckAndInitialize, and the Name setter raises change
 * notification. CopyFrom either clones the source's points (deep) or copies their values into the
 * existing points (shallow). Clone builds a new instance through the deep path, and
 * CheckAndInitialize recreates any null point before re-parenting all three.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Model.Position;
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Model.Vision
{
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CameraReferenceRobotPointProfile : AbstractCustomSerialize
    {
        private string mName = string.Empty;
        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [OrderIndex(200)]
        [Required]
        public virtual string Name
        {
            get { return mName; }
            set
            {
                // Assigning the current name again does nothing, so NotifyPropertyChanged fires
                // only on a real change, carrying both the old and the new value.
                if (mName != value)
                {
                    var oldValue = mName;
                    mName = value;
                    NotifyPropertyChanged(oldValue, value, "Name");
                }
            }
        }


        private PointXYZR mRobotPoint = new PointXYZR();
        [DataMember]
        [Attr.Description("机械手坐标")]
        [Category("Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(201)]
        public virtual PointXYZR RobotPoint
        {
            get { return mRobotPoint; }
            set
            {
                // Assigning null does not clear the field: the existing point, if any, is reset in
                // place and kept. A non-null point replaces the field and is told this profile is
                // its parent.
                if (this.mRobotPoint != value)
                {
                    if (value != null)
                    {
                        mRobotPoint = value;
                        value.CheckAndInitialize(this);
                    }
                    else
                        mRobotPoint?.Reset();
                }
            }
        }

        private PointXYZR mImagePoint = new PointXYZR();
        [DataMember]
        [Attr.Description("相机图片坐标")]
        [Category("Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(211)]
        public virtual PointXYZR ImagePoint
        {
            get { return mImagePoint; }
            set
            {
                // Same null handling as RobotPoint: null resets the current image point instead of
                // dropping it.
                if (this.mImagePoint != value)
                {
                    if (value != null)
                    {
                        mImagePoint = value;
                        value.CheckAndInitialize(this);
                    }
                    else
                        mImagePoint?.Reset();
                }
            }
        }

        private PointXYZR mOffsetPoint = new PointXYZR();
        [DataMember]
        [Attr.Description("坐标补偿")]
        [Category("Design")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(221)]
        public virtual PointXYZR OffsetPoint
        {
            get { return mOffsetPoint; }
            set
            {
                // Same null handling as RobotPoint: null resets the current offset point instead
                // of dropping it.
                if (this.mOffsetPoint != value)
                {
                    if (value != null)
                    {
                        mOffsetPoint = value;
                        value.CheckAndInitialize(this);
                    }
                    else
                        mOffsetPoint?.Reset();
                }
            }
        }

        public CameraReferenceRobotPointProfile() : base()
        {
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // An object of any other type, including null, leaves this profile unchanged.
            if (!(obj is CameraReferenceRobotPointProfile))
                return;

            var point = obj as CameraReferenceRobotPointProfile;

            // Writing the field directly skips the Name setter, so copying raises no change
            // notification.
            this.mName = point.mName;
            if (deepclone)
            {
                // The deep path gives this profile its own point objects, so later edits to the
                // source's points do not reach this copy.
                RobotPoint = point.mRobotPoint.Clone() as PointXYZR;
                mRobotPoint.CheckAndInitialize(this);

                ImagePoint = point.mImagePoint.Clone() as PointXYZR;
                mImagePoint.CheckAndInitialize(this);

                OffsetPoint = point.mOffsetPoint.Clone() as PointXYZR;
                mOffsetPoint.CheckAndInitialize(this);
            }
            else
            {
                // The shallow path keeps this profile's point objects and their parent link,
                // copying only values; it relies on these fields being non-null.
                mRobotPoint.CopyFrom(point.mRobotPoint);
                mImagePoint.CopyFrom(point.mImagePoint);
                mOffsetPoint.CopyFrom(point.mOffsetPoint);
            }
        }

        public override INodeCloneAble Clone()
        {
            var result = new CameraReferenceRobotPointProfile();
            // Clone always uses the deep path, so the copy shares no point objects with this
            // profile.
            result.CopyFrom(this, true);
            return result;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            // Base initialization runs first; then each point is created if missing and
            // re-parented to this profile.
            base.CheckAndInitialize(obj_parent);

            if (mRobotPoint == null)
                mRobotPoint = new PointXYZR();
            mRobotPoint.CheckAndInitialize(this);

            if (mImagePoint == null)
                mImagePoint = new PointXYZR();
            mImagePoint.CheckAndInitialize(this);

            if (mOffsetPoint == null)
                mOffsetPoint = new PointXYZR();
            mOffsetPoint.CheckAndInitialize(this);
        }
    }
}
