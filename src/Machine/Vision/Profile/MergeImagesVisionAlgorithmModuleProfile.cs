/*
 * Holds the settings for a step that tiles several images into one: row and column counts, which
 * direction is joined first, and the fill color behind the tiles. The defaults give one row of two
 * columns, horizontal joining first and a black background. The count setters reject zero and
 * negative values by keeping the old value without any notice. Every setter reports only real
 * changes through the base NotifyPropertyChanged. CopyFrom takes all four fields from another
 * instance after the base copy, and Clone builds a new profile and deep-copies into it.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Users;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Machine.Vision.Profile
{
    /// <summary>
    /// 图像合并算法模块
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("视觉算法图像合并模块配置信息")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [CustomImplClz("Zenteto.CommonDeviceCommunicate.Machine.Vision.MergeImagesVisionAlgorithmModule", "ZentetoCommonDeviceCommunicate")]
    public class MergeImagesVisionAlgorithmModuleProfile : VisionAlgorithmModuleProfile
    {
        /// <summary>
        /// This only forwards to the base property. It is redeclared so that the class name shows
        /// with this module's own editor, category, permission and order.
        /// </summary>
        [DataMember]
        [Attr.Description("自定义算法类名 建议继承自 Zenteto.CommonDeviceCommunicate.Machine.Vision.MergeImagesVisionAlgorithmModule")]
        [Category("Default")]
        [DisplayName("自定义算法实现类")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListMergeImageVisionAlgorithmModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(310)]
        public override string CustomModuleTypeName { get => base.CustomModuleTypeName; set => base.CustomModuleTypeName = value; }


        /// <summary>
        /// 垂直方向需要的图片数量
        /// </summary>
        private int mRowCount = 1;

        /// <summary>
        /// 垂直方向需要的图片数量
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("垂直方向需要的图片数量")]
        [DisplayName("行数")]
        [Category("Data")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(320)]
        public virtual int RowCount
        {
            get { return mRowCount; }
            set
            {
                // Values of 0 or less are dropped silently. With RowCount at 1, assigning 0 or -3
                // leaves it at 1 and raises no notification.
                if (value > 0)
                {
                    if (mRowCount != value)
                    {
                        var old = mRowCount;
                        mRowCount = value;
                        NotifyPropertyChanged(old, value);
                    }
                }
            }
        }

        /// <summary>
        /// 水平方向需要的图片数量
        /// </summary>
        private int mColumnCount = 2;

        /// <summary>
        /// 水平方向需要的图片数量
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("水平方向需要的图片数量")]
        [DisplayName("列数")]
        [Category("Data")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(321)]
        public virtual int ColumnCount
        {
            get { return mColumnCount; }
            set
            {
                // This uses the same guard as RowCount. With the defaults of 1 and 2, the grid
                // holds 1 × 2 = 2 images. Setting ColumnCount to 3 makes that 3.
                if (value > 0)
                {
                    if (mColumnCount != value)
                    {
                        var old = mColumnCount;
                        mColumnCount = value;
                        NotifyPropertyChanged(old, value);
                    }
                }
            }
        }


        /// <summary>
        /// 先横向拼接还是先纵向拼接
        /// </summary>
        private bool mHorizontalPriority = true;

        /// <summary>
        /// 先横向拼接还是先纵向拼接
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("true : 先横向拼接，再竖向拼接")]
        [DisplayName("水平方向优先")]
        [Category("Data")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(322)]
        public virtual bool HorizontalPriority
        {
            get { return mHorizontalPriority; }
            set
            {
                // Per the setting's description, true means the images are joined horizontally
                // first and then vertically.
                if (mHorizontalPriority != value)
                {
                    var old = mHorizontalPriority;
                    mHorizontalPriority = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 背景颜色
        /// </summary>
        private Color mBackgroundColor = Color.Black;
        /// <summary>
        /// 拼接的背景颜色
        /// </summary>
        [DataMember]
        [Description("背景颜色")]
        [DisplayName("背景颜色")]
        [Category("Data")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(323)]
        public virtual Color BackgroundColor
        {
            get { return mBackgroundColor; }
            set
            {
                // Color equality compares the stored name and known-color state as well as the
                // ARGB value. Switching from Color.Black to Color.FromArgb(0, 0, 0) therefore
                // counts as a change and is reported.
                if (mBackgroundColor != value)
                {
                    var old = mBackgroundColor;
                    mBackgroundColor = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }


        #region 构造函数

        public MergeImagesVisionAlgorithmModuleProfile()
        { }

        public MergeImagesVisionAlgorithmModuleProfile(string name)
            : base(name)
        {
        }
        #endregion

        #region 复制

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);
            // A source of another profile type gets only the base copy, and the grid settings here
            // stay as they were.
            if (obj is MergeImagesVisionAlgorithmModuleProfile)
            {
                var algorithmModule = obj as MergeImagesVisionAlgorithmModuleProfile;
                // Direct field writes skip both the positive-value guard and the notifications, so
                // the copy takes the source values exactly.
                mRowCount = algorithmModule.mRowCount;
                mColumnCount = algorithmModule.mColumnCount;
                mHorizontalPriority = algorithmModule.mHorizontalPriority;
                mBackgroundColor = algorithmModule.mBackgroundColor;
            }
        }

        /// <summary>
        /// The new node starts with the defaults (1, 2, true, black). CopyFrom then replaces them
        /// with this instance's values.
        /// </summary>
        public override INodeCloneAble Clone()
        {
            var node = new MergeImagesVisionAlgorithmModuleProfile();
            node.CopyFrom(this, true);
            return node;
        }
        #endregion
    }
}
