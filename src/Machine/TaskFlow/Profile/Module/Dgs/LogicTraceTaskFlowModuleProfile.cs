/*
 * Configures a data-gather task flow module with an optional custom module class name and a
 * comma-separated list of attached device names. GenerateTaskFlowModule first tries to create the
 * custom class by reflection, passing this profile to its constructor. Otherwise it asks the base
 * class for a default module, named by a fixed assembly name and type name. CopyFrom and Clone
 * carry both settings along with the base state, and CheckAndChangeDeviceName keeps the device
 * list in step when a device is renamed.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.Logging;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Dgs
{
    /// <summary>
    /// 数据采集流程配置
    /// 2015-11-16
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [System.ComponentModel.Description("数据采集任务流程配置")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class LogicTraceTaskFlowModuleProfile : TaskFlowModuleProfile
    {
        /// <summary>
        /// Assembly-qualified name of a custom module class; empty selects the default module class
        /// in GenerateTaskFlowModule.
        /// </summary>
        private string mCustomModuleTypeName = string.Empty;
        /// <summary>
        /// Comma-separated device names such as 'Dev1,Dev2', so messages from several devices can
        /// reach one flow object; CheckAndChangeDeviceName edits this list entry by entry.
        /// </summary>
        private string mAttachDeviceName = string.Empty;

        /// <summary>
        /// Fixed to DataGather and kept out of the property grid and out of serialization, so it is
        /// never stored and always follows the class.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Design")]
        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        [Attr.Description("任务流程类型")]
        [OrderIndex(101)]
        public override EnumTaskFlowType TaskFlowType { get { return EnumTaskFlowType.DataGather; } }

        /// <summary>
        /// 自定义任务流程类名, 为空取默认值类名'Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Dgs.LogicTraceTaskFlowModule'
        /// </summary>
        [DataMember]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListDgsTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [Category("Default")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DisplayName("自定义任务流程")]
        [Attr.Description("自定义任务流程类名 建议继承自 Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Dgs.LogicTraceTaskFlowModule")]
        [Zenteto.CommonModelLibrary.Attr.Permission(Zenteto.CommonModelLibrary.Users.UserRoleTypeEnum.Administrator | Zenteto.CommonModelLibrary.Users.UserRoleTypeEnum.Engineer)]
        [OrderIndex(480)]
        public virtual string CustomModuleTypeName
        {
            get { return mCustomModuleTypeName; }
            set
            {
                // Unlike the controller profile's name, this comparison is case-sensitive, so a
                // change of letter case alone does store the new value and raise a notification.
                if (mCustomModuleTypeName != value)
                {
                    string oldvalue = mCustomModuleTypeName;
                    mCustomModuleTypeName = value;
                    NotifyPropertyChanged(oldvalue, value, "CustomModuleTypeName");
                }
            }
        }

        /// <summary>
        ///  关联的通讯设备名称列表
        /// </summary>
        [DataMember]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.MultiSelectMachineDeviceUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [Category("Default")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DisplayName("关联的设备列表")]
        [Attr.Description("关联的通讯设备名称列表,可以让多个设备的消息都发送到同一流程对象")]
        [OrderIndex(490)]
        [Zenteto.CommonModelLibrary.Attr.Permission(Zenteto.CommonModelLibrary.Users.UserRoleTypeEnum.Administrator | Zenteto.CommonModelLibrary.Users.UserRoleTypeEnum.Engineer)]
        public virtual string AttachDeviceName
        {
            get { return mAttachDeviceName; }
            set
            {
                if (mAttachDeviceName != value)
                {
                    string oldvalue = mAttachDeviceName;
                    mAttachDeviceName = value;
                    NotifyPropertyChanged(oldvalue, value, "AttachDeviceName");
                }
            }
        }

        public LogicTraceTaskFlowModuleProfile()
            : base()
        {
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone">是否深拷贝，已知不适合深拷贝的情况：继承自UIElement的对象</param> 
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
                return;
            // Base state is copied first. Both fields here are copied only from another profile of
            // this type, and they are set directly, without change notifications.
            base.CopyFrom(obj, deepclone);
            if (obj is LogicTraceTaskFlowModuleProfile)
            {
                var profile = obj as LogicTraceTaskFlowModuleProfile;
                mCustomModuleTypeName = profile.mCustomModuleTypeName;
                mAttachDeviceName = profile.mAttachDeviceName;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            var newobject = new LogicTraceTaskFlowModuleProfile();
            newobject.CopyFrom(this, true);
            return newobject;
        }

        /// <summary>
        /// 生成任务流程组件
        /// </summary>
        /// <returns></returns>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            //如果自定义任务流程不空，产生自定义任务流程实例
            if (!string.IsNullOrEmpty(CustomModuleTypeName))
            {
                // The lookup ignores case and yields null rather than throwing. An unresolved
                // name, or a constructor that throws, falls through to the default module after
                // this block.
                var type = Type.GetType(CustomModuleTypeName, false, true);
                if (type != null)
                {
                    try
                    {
                        // The custom class needs a public constructor that takes this profile. An
                        // object of an unrelated type makes the cast return null, and that null is
                        // returned without trying the default.
                        return Activator.CreateInstance(type, new object[] { this }) as AbstractTaskFlowModuleBase;
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged as a warning and swallowed, so the default
                        // module can still be generated.
                        var logger = LoggerFactory.GetLogger(GetType());
                        logger.Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, ex.ToString());
                    }
                }
            }

            ///说明：
            ///1、建议在设备内创建设备特有的私有子TaskFlowModuleProfile对象
            ///2、且在TaskFlowCenterProfile对象外部由设备的ApplyNeedCreateComponent方法创建私有子对象和其生成的流程组件对象

            return base.GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Dgs.LogicTraceTaskFlowModule");
        }

        /// <summary>
        /// 设备名列表中替换设备名,因设备更名需要替换配置文件中的设备名
        /// </summary>
        /// <param name="old_name"></param>
        /// <param name="new_name"></param>
        public override void CheckAndChangeDeviceName(string old_name, string new_name)
        {
            // The base renames first. Then every entry exactly equal to old_name is replaced: with
            // old 'A' and new 'C', 'A,B,A' becomes 'C,B,C'.
            base.CheckAndChangeDeviceName(old_name, new_name);
            if (!string.IsNullOrEmpty(this.mAttachDeviceName))
            {
                // Entries are compared without trimming, so in 'A, B' the second entry is ' B' and
                // does not match 'B'.
                string[] names = this.mAttachDeviceName.Split(',');
                for (int i = 0; i < names.Length; i++)
                {
                    if (names[i] == old_name) names[i] = new_name;
                }
                // The list is written back to the field directly, so the rename raises no property
                // change notification; an empty or null list is left untouched.
                this.mAttachDeviceName = string.Join(",", names);
            }
        }
    }
}
