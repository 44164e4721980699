/*
 * Holds the settings for a task flow controller whose class is given by a type name string, and
 * turns that name into a live controller. The name comes from the property, from the Type
 * constructor, or from another profile through CopyFrom and Clone. GenerateTaskFlowController
 * resolves the name by reflection and passes this profile to the new controller's constructor. An
 * empty name hands the choice back to the base class.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using Zenteto.CommonModelLibrary.Model;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Controller
{
    /// <summary>
    /// 自定义任务流程控制器配置
    /// 2015-11-16
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [System.ComponentModel.Description("自定义任务流程控制器配置")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CustomTaskFlowControllerProfile : TaskFlowControllerProfile
    {
        /// <summary>
        /// Type name in the form 'Namespace.Type,AssemblyName', as built by the Type constructor;
        /// empty means no custom controller, and GenerateTaskFlowController then returns the base
        /// result.
        /// </summary>
        private string mCustomControllerTypeName = string.Empty;

        /// <summary>
        /// 自定义任务流程类名,继承Ksat.CommonDeviceCommunicate.Machine.TaskFlow.AbstractTaskFlowControllerBase
        /// </summary>
        [DataMember(Order = 310)]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListTaskFlowControllerUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [Category("Default")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Attr.Description("任务流程类名")]
        [OrderIndex(310)]
        public virtual string CustomControllerTypeName
        {
            get { return mCustomControllerTypeName; }
            set
            {
                // The comparison ignores case, so changing only the letter case (for example
                // 'a.b,Lib' to 'A.B,Lib') keeps the stored value and raises no notification; this
                // matches the case-insensitive lookup in GenerateTaskFlowController.
                if (string.Compare(mCustomControllerTypeName, value, true) != 0)
                {
                    var oldvalue = mCustomControllerTypeName;
                    mCustomControllerTypeName = value;
                    NotifyPropertyChanged(oldvalue, value, "CustomControllerTypeName");
                }
            }
        }

        public CustomTaskFlowControllerProfile()
            : base()
        {
        }

        public CustomTaskFlowControllerProfile(Type type)
            : this()
        {
            var assembly = Assembly.GetAssembly(type);
            if (assembly == null)
                throw new ArgumentNullException("can't found the type:" + type.FullName + " assembly");

            var name = assembly.GetName();
            // Joins the type's full name with its assembly's simple name, so type A.B.Ctrl in
            // Lib.dll gives 'A.B.Ctrl,Lib'. The value goes to the field directly, so no change
            // notification fires during construction.
            mCustomControllerTypeName = string.Format("{0},{1}", type.FullName, name.Name);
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
            // Base state is copied first for any profile. The type name is copied only when the
            // source is this class or a subclass, and it is set on the field directly, so no
            // notification is raised.
            base.CopyFrom(obj, deepclone);
            if (obj is CustomTaskFlowControllerProfile)
            {
                var profile = obj as CustomTaskFlowControllerProfile;
                mCustomControllerTypeName = profile.CustomControllerTypeName;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            // Always creates this exact class, so a subclass that does not override Clone comes
            // back as this type without its extra fields.
            var newobject = new CustomTaskFlowControllerProfile();
            newobject.CopyFrom(this, true);
            return newobject;
        }

        public override AbstractTaskFlowControllerBase GenerateTaskFlowController()
        {
            // With no custom name, the base class decides which controller to produce.
            if (string.IsNullOrEmpty(CustomControllerTypeName))
                return base.GenerateTaskFlowController();

            // The lookup ignores case and returns null instead of throwing. An unresolved name
            // gives a null result, not the base controller.
            var type = Type.GetType(CustomControllerTypeName, false, true);
            if (type != null)
            {
                try
                {
                    // The target class needs a public constructor that takes this profile. If the
                    // created object is not an AbstractTaskFlowControllerBase, the 'as' cast
                    // yields null.
                    return Activator.CreateInstance(type, new object[] { this }) as AbstractTaskFlowControllerBase;
                }
                catch (Exception ex)
                {
                    // Construction failures are logged as warnings with the full exception and
                    // then swallowed, so callers only ever see a null result.
                    var logger = Logging.LoggerFactory.GetLogger(GetType());
                    logger.Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomControllerTypeName, ex.ToString());
                }
            }
            return null;
        }
    }
}
