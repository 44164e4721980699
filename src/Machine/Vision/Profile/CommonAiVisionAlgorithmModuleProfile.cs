/*
 * Holds the settings for an AI detection algorithm step: the algorithm library file name, the
 * model folder and a timeout, plus the implementing class name kept by the base profile. Each
 * setter stores a changed value and passes the old and new value to the base
 * NotifyPropertyChanged. An equal value is ignored. CopyFrom fills these fields from another
 * instance of the same type after the base copy has run. Clone builds a fresh profile with the
 * parameterless constructor and deep-copies into it, so a copy carries every field without raising
 * change notifications.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Vision;
using Zenteto.CommonModelLibrary.Users;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Machine.Vision.Profile
{
    /// <summary>
    /// Ai视觉算法模块
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("通用Ai视觉算法模块配置信息")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [CustomImplClz("Zenteto.CommonDeviceCommunicate.Machine.Vision.CommonAiVisionAlgorithmModule", "ZentetoCommonDeviceCommunicate")]
    public class CommonAiVisionAlgorithmModuleProfile : VisionAlgorithmModuleProfile
    {
        /// <summary>
        /// Library file name, empty until set. No path or extension check is made on it here.
        /// </summary>
        private string mModuleFileName = string.Empty;
        private string mModelFolderPath = string.Empty;
        /// <summary>
        /// Timeout in milliseconds. It is left at the int default of 0, which the setting's
        /// description names as the default. Any int is accepted, negative values included.
        /// </summary>
        private int mTimeout;

        /// <summary>
        /// 视觉算法模块类型-自定义
        /// </summary>
        [Browsable(false)]
        [Attr.ReadOnly(true, true)]
        public override EnumVisionAlgorithmType VisionAlgorithmType
        {
            // There is no setter, so every instance reports AiDetect whatever has been loaded or
            // copied into it.
            get
            {
                return EnumVisionAlgorithmType.AiDetect;
            }
        }


        /// <summary>
        /// 自定义算法实现类
        /// </summary>
        [DataMember]
        [Attr.Description("自定义算法类名 建议继承自 Zenteto.CommonDeviceCommunicate.Machine.Vision.CommonAiVisionAlgorithmModule")]
        [Category("Default")]
        [DisplayName("自定义算法实现类")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListCommonAiVisionAlgorithmModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(310)]
        public override string CustomModuleTypeName { get => base.CustomModuleTypeName; set => base.CustomModuleTypeName = value; }


        /// <summary>
        /// 算法库文件
        /// </summary>
        [DataMember]
        [Attr.Description("算法库文件名称，dll文件名称")]
        [DisplayName("算法库文件名称")]
        [Category("Data")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.SelectFileNameUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(2010)]
        public virtual string ModuleFileName
        {
            get { return mModuleFileName; }
            set
            {
                // This is a plain, case-sensitive string inequality, so a change only in letter
                // case still counts as a change and is reported.
                if (mModuleFileName != value)
                {
                    var old = mModuleFileName;
                    mModuleFileName = value;
                    // The previous value is captured before the field is overwritten, so both
                    // values can be passed along.
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        /// <summary>
        /// 模型文件
        /// </summary>
        [DataMember]
        [Attr.Description("模型文件所在目录")]
        [DisplayName("模型文件")]
        [Category("Data")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.SelectFolderUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(2011)]
        public virtual string ModelFolderPath
        {
            get { return mModelFolderPath; }
            set
            {
                if (mModelFolderPath != value)
                {
                    var old = mModelFolderPath;
                    mModelFolderPath = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 超时时间，毫秒
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("超时时间，毫秒， 默认0")]
        [DisplayName("StringResources.Language.ReadTimeout")]
        [Category("Data")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(2012)]
        public virtual int Timeout
        {
            get { return mTimeout; }
            set
            {
                // Equal values are skipped, so setting the same timeout twice produces at most one
                // notification.
                if (mTimeout != value)
                {
                    var old = mTimeout;
                    mTimeout = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        public CommonAiVisionAlgorithmModuleProfile()
        { }
        public CommonAiVisionAlgorithmModuleProfile(string name)
            : base(name)
        {
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);
            // A source of another profile type gets only the base copy, and the three fields here
            // keep their current values.
            if (obj is CommonAiVisionAlgorithmModuleProfile)
            {
                var algorithmModule = obj as CommonAiVisionAlgorithmModuleProfile;
                // Fields are written directly rather than through the setters, so no change
                // notifications fire during a copy.
                mModelFolderPath = algorithmModule.mModelFolderPath;
                mTimeout = algorithmModule.mTimeout;
                mModuleFileName = algorithmModule.mModuleFileName;
            }
        }

        /// <summary>
        /// The new node starts with empty strings and a zero timeout. CopyFrom with deepclone true
        /// then overwrites them with this instance's values.
        /// </summary>
        public override INodeCloneAble Clone()
        {
            var node = new CommonAiVisionAlgorithmModuleProfile();
            node.CopyFrom(this, true);
            return node;
        }
    }
}
