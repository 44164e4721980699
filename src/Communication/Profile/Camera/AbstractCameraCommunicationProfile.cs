/*
 * Abstract communication profile for cameras, shown in a property grid and serialized through
 * DataContract and XmlSerializer. It keeps its camera settings in backing fields, and each setter
 * raises NotifyPropertyChanged with the old and new values only when the value actually changes.
 * CopyFrom runs the base copy first and then writes the camera fields directly, so copying raises
 * no change notifications. The constructors fix the device kind to Camera, and
 * GetCommunicationMode reports AoiCamera for every subclass that does not override it.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Attr;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Camera
{
    /// <summary>
    /// <para>
    ///     用于 AOI树控件节点的 AOI类型的通讯配置数据模型,
    /// </para>
    /// </summary>
    [Serializable]
    [DataContract]      // .NET4.0 序列化支持
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]         // 2、运行期资讯中属性面板收集
    public abstract class AbstractCameraCommunicationProfile : AbstractCommunicationProfile
    {
        #region 属性注解，解释下属性序列化
        /* 通讯树属性对话框汉字呈现 ： 属性方法上的注解 DisplayName 标示 ,
         * 注解的属性及方法 先后次序是按照代码组织的先后顺序，也不一定代表树属性对话框中的次序
         * XmlIgnore... XmlAttribute 用于 xml序列化操作
         * DataMember 用于 .NET4.0 序列化操作
         */
        #endregion

        #region 类成员属性
        // AOI相机型号 class
        private string mCameraModel = string.Empty;
        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [Description("相机型号")]
        [DisplayName("相机型号")]
        [OrderIndex(20)]
        public virtual string CameraModel
        {
            get
            {
                return mCameraModel;
            }
            set
            {
                // string.Compare without options is culture-sensitive and case-sensitive, so a
                // change in letter case alone still counts as a change and raises a notification.
                if (string.Compare(this.mCameraModel, value) != 0)
                {
                    string tmpOldValue = mCameraModel;
                    mCameraModel = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }

        /// <summary>
        /// Exposure is in microseconds, as its Description states, and stays 0 until it is set or
        /// copied.
        /// </summary>
        private double mExposure = 0;
        [DataMember]
        [Category("Design")]
        [Description("曝光时间, 微秒")]
        [DisplayName("曝光时间")]
        [XmlAttribute]
        [OrderIndex(21)]
        public virtual double Exposure
        {
            get
            {
                return mExposure;
            }
            set
            {
                // Setting the current value again is silent; only a different value updates the
                // field and notifies listeners with both the old and new values.
                if (mExposure != value)
                {
                    double tmpOldValue = mExposure;
                    mExposure = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }

        private double mBrightness = 0;
        [DataMember]
        [Category("Design")]
        [Description("亮度")]
        [DisplayName("亮度")]
        [XmlAttribute]
        [OrderIndex(22)]
        public virtual double Brightness
        {
            get
            {
                return mBrightness;
            }
            set
            {
                if (mBrightness != value)
                {
                    double tmpOldValue = mBrightness;
                    mBrightness = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }

        private double mContrast = 0;
        [DataMember]
        [Category("Design")]
        [Description("对比度")]
        [DisplayName("对比度")]
        [XmlAttribute]
        [OrderIndex(22)]
        public virtual double Contrast
        {
            get
            {
                return mContrast;
            }
            set
            {
                if (mContrast != value)
                {
                    double tmpOldValue = mContrast;
                    mContrast = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }

        private double mFrameRate = 0;
        /// <summary>
        /// Unlike the settings above, FrameRate has no XmlAttribute, so XmlSerializer writes it as
        /// a child element rather than an attribute; BalanceWhiteAuto is handled the same way.
        /// </summary>
        [DataMember]
        [Category("Design")]
        [Description("帧率")]
        [DisplayName("帧率")]
        [OrderIndex(23)]
        public virtual double FrameRate
        {
            get
            {
                return mFrameRate;
            }
            set
            {
                if (mFrameRate != value)
                {
                    double tmpOldValue = mFrameRate;
                    mFrameRate = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }

        /// <summary>
        /// 自动白平衡
        /// </summary>
        private bool mBalanceWhiteAuto = false;
        [DataMember]
        [Category("Design")]
        [Description("自动白平衡")]
        [DisplayName("自动白平衡")]
        [OrderIndex(23)]
        public virtual bool BalanceWhiteAuto
        {
            get
            {
                return mBalanceWhiteAuto;
            }
            set
            {
                if (mBalanceWhiteAuto != value)
                {
                    bool tmpOldValue = mBalanceWhiteAuto;
                    mBalanceWhiteAuto = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }
        #endregion

        #region DeviceNodeData 构造函数

        /// <summary>
        /// The default constructor chains to the named one with an empty name.
        /// </summary>
        public AbstractCameraCommunicationProfile()
            : this(string.Empty)
        {

        }

        /// <summary>
        /// 主构造函数
        /// </summary>
        public AbstractCameraCommunicationProfile(string name)
            : base(name, EnumCommunicationDevice.Camera)
        {
            // 设置默认值
            mCameraModel = string.Empty;
        }

        /// <summary>
        /// 拷贝构造函数,构造一个其他对象的副本
        /// </summary>
        /// <param name="other"></param>
        public AbstractCameraCommunicationProfile(AbstractNodeBase other)
            : this()
        {
            // CopyFrom is virtual, so a subclass override runs here, before that subclass's
            // constructor body.
            CopyFrom(other, true);
        }
        #endregion

        /// <summary>
        /// 复制内容到当前对象
        /// </summary>
        /// <param name="obj">源对象.</param>
        /// <param name="deepclone">深度复制，默认 true 深度复制.</param>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
                return;
            // The base copy runs first; the camera fields are copied only when the source is also
            // a camera profile.
            base.CopyFrom(obj, deepclone);
            if (obj is AbstractCameraCommunicationProfile)
            {
                AbstractCameraCommunicationProfile other = (obj as AbstractCameraCommunicationProfile);
                // The backing fields are set directly, so the copy raises no NotifyPropertyChanged
                // events.
                this.mCameraModel = other.CameraModel;
                this.mExposure = other.Exposure;
                this.mFrameRate = other.FrameRate;
                this.mBrightness = other.Brightness;
                this.mContrast = other.Contrast;         
                // This value is read from the source's field rather than its property, which
                // matters only if a subclass overrides BalanceWhiteAuto.
                this.mBalanceWhiteAuto = other.mBalanceWhiteAuto;
            }
        }

        /// <summary>
        /// 获取通讯模式
        /// </summary>
        public override EnumCommunicationMode GetCommunicationMode()
        {
            // All camera profiles built on this class report this fixed mode unless they override
            // the method.
            return EnumCommunicationMode.AoiCamera;
        }
    }
}
