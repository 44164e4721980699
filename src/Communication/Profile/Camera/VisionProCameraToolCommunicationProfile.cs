/*
 * Camera profile that names an acquisition tool file to run for image capture. It derives from the
 * general communication profile, not from the abstract camera profile, so it has none of the
 * exposure or brightness settings. Its only setting of its own stores a bare file name. CopyFrom
 * and the copy constructor carry that name over, and Clone builds its copy through them.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Attr;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Drawing.Design;
using System.IO;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Camera
{
    /// <summary>
    /// <para>
    ///     专用于通过缓存工程 运行保存方式取相 通过保存的图像
    /// </para>
    /// </summary>
    [Serializable]
    [DataContract]      // .NET4.0 序列化支持
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]         // 2、运行期资讯中属性面板收集
    [CustomImplConnection("Zenteto.VisionProControlLibrary.Communicate.Camera.VisionProCameraConnection", "ZentetoVisionProControlLibrary")]
    public class VisionProCameraToolCommunicationProfile : AbstractCommunicationProfile
    {
        /* 通讯树属性对话框汉字呈现 ： 属性方法上的注解 DisplayName 标示 ,
         * 注解的属性及方法 先后次序是按照代码组织的先后顺序，也不一定代表树属性对话框中的次序
         * XmlIgnore... XmlAttribute 用于 xml序列化操作
         * DataMember 用于 .NET4.0 序列化操作
         */
        #region 类成员属性
        
        /// <summary>
        /// 取相工具
        /// </summary>
        private string mAcqImageVpp = string.Empty;
        [DataMember]
        [Attr.Description("取相工具")]
        [Category("Design")]
        [Editor("Zenteto.VisionProControlLibrary.PropertyEditor.VisionProAcqCameraToolUITypeEditor,ZentetoVisionProControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(211)]
        public virtual string AcqImageVpp
        {
            get
            {
                return mAcqImageVpp;
            }
            set
            {
                string tmpFileName = string.Empty;
                // Null and empty values are stored as an empty string; any other value loses its
                // directory part, so "tools\Acq.vpp" is kept as "Acq.vpp" and the file is looked
                // up by name alone.
                if (!string.IsNullOrEmpty(value))
                {
                    // 过滤掉路劲，只留下文件名
                    // 如果不这样操作，会导致软件中相对目录 变更后无法找到取像文件的问题
                    tmpFileName = System.IO.Path.GetFileName(value);
                }
                // The comparison ignores case: setting "ACQ.VPP" while "Acq.vpp" is stored changes
                // nothing and raises no notification.
                if (string.Compare(this.mAcqImageVpp, tmpFileName, true) != 0)
                {
                    string tmpOldValue = mAcqImageVpp;
                    mAcqImageVpp = tmpFileName;
                    // The notification reports the value as given, path included, while the field
                    // keeps only the file name.
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }
        #endregion /////////////// 成员属性 END

        #region 构造函数

        public VisionProCameraToolCommunicationProfile()
            : this(string.Empty)
        {

        }

        /// <summary>
        /// 主构造函数
        /// </summary>
        /// <param name="name"></param>
        public VisionProCameraToolCommunicationProfile(string name)
            : base(name, EnumCommunicationDevice.Camera)
        {
        }

        /// <summary>
        /// 拷贝构造函数,构造一个其他对象的副本
        /// </summary>
        /// <param name="other"></param>
        public VisionProCameraToolCommunicationProfile(AbstractNodeBase other)
            : this()
        {
            // this() sets an empty name and the Camera device kind; CopyFrom then copies from
            // other through the base and through this class.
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
            base.CopyFrom(obj, deepclone);
            if (obj is VisionProCameraToolCommunicationProfile)
            {
                VisionProCameraToolCommunicationProfile other = (obj as VisionProCameraToolCommunicationProfile);
                // The field is copied directly, so no change notification is raised, and the
                // source's name has already been stripped of its path.
                this.mAcqImageVpp = other.mAcqImageVpp;
            }
        }

        public override INodeCloneAble Clone()
        {
            // The copy constructor keeps the clone's concrete type the same as this profile's.
            return new VisionProCameraToolCommunicationProfile(this);
        }

        /// <summary>
        /// 获取通讯模式
        /// </summary>
        public override EnumCommunicationMode GetCommunicationMode()
        {
            // Reports the same AoiCamera mode as the abstract camera profile.
            return EnumCommunicationMode.AoiCamera;
        }
    }
}
