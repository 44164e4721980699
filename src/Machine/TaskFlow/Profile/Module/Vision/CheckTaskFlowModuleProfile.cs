/*
 * Holds the settings of a vision inspection module in a task flow, adding to
 * CustomTaskFlowModuleProfile a fixed Vision flow type and one image-processing tool name. The
 * name setter stores only the file-name part of what it receives and raises a notification only on
 * a case-insensitive change. Clone makes a blank instance and fills it through CopyFrom, which
 * runs the base copy before taking the tool name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Vision
{
    /// <summary>
    /// 视觉检测类流程配置
    /// </summary>
    [Serializable]
    [DataContract]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.ComponentModel.Description("视觉检测类流程配置")]
    [DisplayName("视觉检测类流程配置")]
    [Category("Data")]
    public class CheckTaskFlowModuleProfile : CustomTaskFlowModuleProfile
    {
        public CheckTaskFlowModuleProfile() : base()
        {

        }

        public CheckTaskFlowModuleProfile(Type type) : base(type)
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
            // The value is fixed and has no setter; the attributes keep it out of data-contract
            // and XML output and hide it from the property grid.
            get => EnumTaskFlowType.Vision;
        }

        /// <summary>
        /// 处理工具名称
        /// </summary>
        [DataMember]
        [Attr.Description("图片处理工具")]
        [Category("Design")]
        [OrderIndex(410)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ListVisionToolBlockFolderFilesUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        public virtual string ProcessImageToolName
        {
            get => mProcessImageToolName;
            set
            {
                // Null or empty input is stored as String.Empty; any other input is cut to its
                // file name, so "tools\edge.vpp" is stored as "edge.vpp".
                var val = String.Empty;
                if (!String.IsNullOrEmpty(value))
                {
                    val = Path.GetFileName(value);
                }
                // The comparison ignores case, so setting "Edge.vpp" over "edge.vpp" keeps the old
                // text and raises no notification.
                if (String.Compare(mProcessImageToolName, val, true) != 0)
                {
                    var old = mProcessImageToolName;
                    mProcessImageToolName = val;
                    // The notification carries the value as passed in, which may still include a
                    // directory, while the field holds only the file name.
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        private string mProcessImageToolName = string.Empty;

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }

            base.CopyFrom(obj, deepclone);

            // A source of any other profile type gets only the base copy.
            if (obj is CheckTaskFlowModuleProfile)
            {
                var profile = obj as CheckTaskFlowModuleProfile;
                // This assigns the field directly, so no file-name trimming or change notification
                // happens here.
                this.mProcessImageToolName = profile.mProcessImageToolName;
            }
        }

        public override INodeCloneAble Clone()
        {
            CheckTaskFlowModuleProfile profile = new CheckTaskFlowModuleProfile();
            profile.CopyFrom(this, true);
            return profile;
        }
    }
}
