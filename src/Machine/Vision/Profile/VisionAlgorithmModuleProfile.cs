/*
 * Holds the persisted settings of one vision algorithm module and builds the module object from
 * them. Scalar settings live in private fields whose setters raise a change notification only when
 * the value differs, while CopyFrom writes the fields directly without notifications. A keyed list
 * of custom string pairs is searched, updated and removed by methods that each lock the profile
 * itself. GenerateInstance resolves an implementation type in a fixed order: the user-named type,
 * then CustomImplClzAttribute entries, then a built-in default. It constructs that type with this
 * profile as the sole constructor argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Model.Vision;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Machine.Vision.Profile
{
    [Serializable]
    [System.ComponentModel.Description("视觉算法模块配置信息")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VisionAlgorithmModuleProfile : AbstractNodeBase
    {
        private String mCustomModuleTypeName = String.Empty;
        private String mVersionCode = String.Empty;
        /// <summary>
        /// No initializer is given, so the run parameter starts at the enum's zero value.
        /// </summary>
        private EnumVisionModuleRunParameter mRunParameter;
        private int mPriority = 0;
        /// <summary>
        /// Stays CustomResultCode until another NG code is assigned or copied in.
        /// </summary>
        private ProcessResultCode mNgResultCode = ProcessResultCode.CustomResultCode;
        private String mNgResultRemark = String.Empty;
        /// <summary>
        /// Multi-threaded running is allowed unless it is switched off.
        /// </summary>
        private bool mAllowMultiThreadRun = true;

        /// <summary>
        /// 视觉算法类型
        /// </summary>
        [Browsable(false)]
        [Attr.ReadOnly(true, true)]
        public virtual EnumVisionAlgorithmType VisionAlgorithmType
        {
            // Always Normal here. The property is virtual so a derived profile can report another
            // type, and it has neither a setter nor DataMember, so it is not stored.
            get { return EnumVisionAlgorithmType.Normal; }
        }

        /// <summary>
        /// 自定义算法类名, 由用户传入, 建议继承自 Zenteto.CommonModelLibrary.Machine.Vision.VisionAlgorithmModule 
        /// </summary>
        [DataMember]
        [Attr.Description("自定义算法类名 建议继承自 Zenteto.CommonModelLibrary.Machine.Vision.VisionAlgorithmModule")]
        [Category("Default")]
        [DisplayName("自定义算法实现类")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListVisionAlgorithmModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(310)]
        public virtual String CustomModuleTypeName
        {
            get { return mCustomModuleTypeName; }
            set
            {
                // Ordinal, case-sensitive comparison: any change, including one of case only,
                // stores the value and raises a notification carrying the old and new values.
                if (this.mCustomModuleTypeName != value)
                {
                    var old = this.mCustomModuleTypeName;
                    this.mCustomModuleTypeName = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 算法版本号
        /// </summary>
        [DataMember]
        [Attr.Description("算法版本号")]
        [DisplayName("算法版本号")]
        [Category("Design")]
        [System.Xml.Serialization.XmlAttribute]
        [OrderIndex(111)]
        public virtual String VersionCode
        {
            get { return mVersionCode; }
            set
            {
                // Unlike the other string settings, the comparison ignores case, so changing "V1"
                // to "v1" keeps the stored "V1" and raises no notification. Null and empty still
                // count as different.
                if (String.Compare(this.mVersionCode, value, true) != 0)
                {
                    var old = this.mVersionCode;
                    this.mVersionCode = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 运行参数, 即决定运行算法时进行什么操作
        /// </summary>
        [DataMember]
        [Attr.Description("算法运行参数")]
        [DisplayName("算法运行参数")]
        [Category("Design")]
        [System.Xml.Serialization.XmlAttribute]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(112)]
        public virtual EnumVisionModuleRunParameter RunParameter
        {
            get { return mRunParameter; }
            set
            {
                if (this.mRunParameter != value)
                {
                    var old = this.mRunParameter;
                    this.mRunParameter = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 算法执行优先级
        /// </summary>
        [DataMember]
        [Attr.Description("优先级, 0 ~ 100")]
        [DisplayName("优先级")]
        [Category("Design")]
        [System.Xml.Serialization.XmlAttribute]
        [OrderIndex(114)]
        public virtual int Priority
        {
            get { return mPriority; }
            set
            {
                // Stores whatever int it receives; the 0 to 100 range in the description is not
                // applied by this setter.
                if (this.mPriority != value)
                {
                    var old = this.mPriority;
                    this.mPriority = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 失败时返回的NG值 
        /// </summary>
        [DataMember]
        [Attr.Description("算法结果NG值, ProcessResultCode.NG1 ~ ProcessResultCode.NG79")]
        [DisplayName("NG值")]
        [Category("Design")]
        [System.Xml.Serialization.XmlAttribute]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(115)]
        public virtual ProcessResultCode NgResultCode
        {
            get { return mNgResultCode; }
            set
            {
                if (this.mNgResultCode != value)
                {
                    var old = this.mNgResultCode;
                    this.mNgResultCode = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 失败时返回的NG说明
        /// </summary>
        [DataMember]
        [Attr.Description("算法结果NG值说明, ProcessResultCode.NG1 ~ ProcessResultCode.NG79")]
        [DisplayName("NG值说明")]
        [Category("Design")]
        [System.Xml.Serialization.XmlAttribute]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(116)]
        public virtual String NgResultRemark
        {
            get { return mNgResultRemark; }
            set
            {
                // Compared ordinally, as with the class name; null and empty are different values
                // here.
                if (this.mNgResultRemark != value)
                {
                    var old = this.mNgResultRemark;
                    this.mNgResultRemark = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 允许多线程运行
        /// </summary>
        [DataMember]
        [Attr.Description("true : 容许多线程运行")]
        [DisplayName("多线程运行")]
        [Category("Design")]
        [System.Xml.Serialization.XmlAttribute]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(117)]
        public virtual bool AllowMultiThreadRun
        {
            get { return mAllowMultiThreadRun; }
            set
            {
                if (this.mAllowMultiThreadRun != value)
                {
                    var old = this.mAllowMultiThreadRun;
                    this.mAllowMultiThreadRun = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 自定义值列表
        /// </summary>
        [DataMember]
        [DisplayName("StringResources.Language.CustomSettings")]
        [Category("Data")]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(3190)]
        public List<StringKeyValuePair> CustomValues { get; set; } = new List<StringKeyValuePair>();


        /// <summary>
        /// default init
        /// </summary>
        public VisionAlgorithmModuleProfile()
        {
            // Builds a time-based default name; for example, construction at 14:05:09.123 gives
            // "Algorithm140509123". Profiles created in the same millisecond, or at the same clock
            // time on different days, get identical names.
            this.Name = String.Format("Algorithm{0}", DateTime.Now.ToString("HHmmssfff"));
        }

        /// <summary>
        /// name init
        /// </summary>
        /// <param name="name"></param>
        public VisionAlgorithmModuleProfile(String name)
            : base(name)
        {
        }

        public VisionAlgorithmModuleProfile(AbstractNodeBase other)
             : base(other)
        { }


        /// <summary>
        /// 数据项复制
        /// 
        /// 特别注意: 拷贝操作不要拷贝任何指向Node的关系信息, 否则会带来意想不到的BUG
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone"></param>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // The base copies its own members first. The fields below are copied only when the
            // source is a VisionAlgorithmModuleProfile; otherwise this profile keeps its current
            // values for them.
            base.CopyFrom(obj, deepclone);

            if (obj is VisionAlgorithmModuleProfile)
            {
                var p = obj as VisionAlgorithmModuleProfile;
                // Fields are assigned directly instead of through the setters, so copying raises
                // no property-change notifications and case-only version differences are copied
                // too.
                this.mCustomModuleTypeName = p.mCustomModuleTypeName;
                this.mRunParameter = p.mRunParameter;
                this.mPriority = p.mPriority;
                this.mNgResultCode = p.mNgResultCode;
                this.mNgResultRemark = p.mNgResultRemark;
                this.mVersionCode = p.mVersionCode;
                this.mAllowMultiThreadRun = p.mAllowMultiThreadRun;

                //自定义列表数据项拷贝
                this.CustomValues.Clear();
                // The list was cleared first, so copied pairs replace existing ones rather than
                // merge with them. A deep copy clones each pair and initializes the clone with
                // this profile as parent, so the two profiles share no pairs.
                if (deepclone)
                {
                    foreach (var item in p.CustomValues)
                    {
                        var it = item.Clone();
                        this.CustomValues.Add(it);
                        it.CheckAndInitialize(this);
                    }
                }
                else
                {
                    // A shallow copy puts the very same pair objects into both lists and then
                    // initializes them against this profile, so later edits to a pair through
                    // either profile show in both.
                    this.CustomValues.AddRange(p.CustomValues);
                    foreach (var item in this.CustomValues)
                    {
                        item.CheckAndInitialize(this);
                    }
                }
            }
        }

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            // Always creates a VisionAlgorithmModuleProfile and deep-copies into it, so a derived
            // profile that does not override Clone yields a copy of this base type.
            var obj = new VisionAlgorithmModuleProfile();
            obj.CopyFrom(this, true);

            return obj;
        }



        #region 实例化配置指定的相应Module

        /// <summary>
        /// 实例化任务模块
        /// </summary>
        /// <returns></returns>
        public virtual AbstractVisionAlgorithmModuleBase GenerateInstance()
        {
            //优先实例化自定义类型
            if (!String.IsNullOrEmpty(this.CustomModuleTypeName))
            {
                // With throwOnError false and ignoreCase true, an unresolvable name yields null
                // and falls through to the next source. A name without an assembly part is looked
                // up only in the calling assembly and mscorlib.
                Type clz_type = Type.GetType(this.CustomModuleTypeName, false, true);
                if (clz_type != null)
                {
                    // Once the custom type resolves, its result is returned even if construction
                    // fails and gives null; in that case no attribute or default type is tried.
                    return this.GenerateInstance(clz_type);//实例化自定义类型
                }
            }

            //获取Profile定义的 Task ,FieldDeviceBase 配置项, 优先实例化配置项指定的类型
            var temps = this.GetType().GetCustomAttributes(typeof(CustomImplClzAttribute), true);
            // Attributes are read from the runtime type, inherited ones included, and tried in the
            // order reflection returns them; entries missing a class or assembly name are skipped.
            if (temps != null && temps.Length > 0)
            {
                foreach (CustomImplClzAttribute t in temps)
                {
                    if (!String.IsNullOrEmpty(t.ClzName) && !String.IsNullOrEmpty(t.AssemblyName))
                    {
                        // Builds an assembly-qualified name of the form "Class,Assembly"; the
                        // first entry whose type resolves decides the result, even if its
                        // construction returns null.
                        Type clz_type = Type.GetType(String.Format("{0},{1}", t.ClzName, t.AssemblyName), false, true);
                        if (clz_type != null)
                        {
                            return this.GenerateInstance(clz_type);//实例化自定义attr类型
                        }
                    }
                }
            }

            // Last resort: a fixed default class in a fixed assembly; if that type cannot be
            // resolved, the method returns null.
            return this.GenerateInstance("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.Vision.VisionAlgorithmModule");//实例化默认类型
        }


        /// <summary>
        /// 实例化类型
        /// </summary>
        /// <param name="clz_type"></param>
        /// <returns></returns>
        public virtual AbstractVisionAlgorithmModuleBase GenerateInstance(Type clz_type)
        {
            if (clz_type == null)
            {
                throw new ArgumentNullException("class type can't be empty...");
            }

            try
            {
                // This profile is the single constructor argument, so an implementation needs a
                // public constructor that accepts this profile's type. An object that is not an
                // AbstractVisionAlgorithmModuleBase becomes null through the as cast, without
                // logging.
                return Activator.CreateInstance(clz_type, new object[] { this }) as AbstractVisionAlgorithmModuleBase;
            }
            catch (Exception ex)
            {
                // Construction failures, such as no matching constructor or an exception thrown
                // inside it, are logged as warnings and turned into a null return instead of being
                // rethrown.
                LoggerFactory.GetLogger(this.GetType()).Warnf("GenerateInstance(6), name:'{0}', exception:{1}",
                    clz_type.FullName, ex.ToString());
            }

            return null;
        }


        /// <summary>
        /// 实例化类型
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="clzname"></param>
        /// <returns></returns>
        public virtual AbstractVisionAlgorithmModuleBase GenerateInstance(String assemblyName, String clzname)
        {
            if (String.IsNullOrEmpty(assemblyName) || String.IsNullOrEmpty(clzname))
            {
                throw new ArgumentNullException("assemblyName and clzname can't be empty...");
            }

            // assemblyName comes first in the parameters but is placed after the class name:
            // ("MyAsm", "My.Ns.Algo") becomes "My.Ns.Algo,MyAsm". An unresolvable name returns
            // null without logging.
            Type clz_type = Type.GetType(String.Format("{0},{1}", clzname, assemblyName), false, true);
            if (clz_type != null)
            {
                return this.GenerateInstance(clz_type);
            }

            return null;
        }

        #endregion


        #region 校验与初始化

        /// <summary>
        /// 校验节点及子节点关系的正确性, 并初始化
        /// </summary>
        /// <param name="obj_parent"></param>
        public override void CheckAndInitialize(Object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            lock (this)
            {
                // The list can be null after being assigned null or after data-contract
                // deserialization, which runs no field initializers. It is then recreated empty;
                // otherwise each existing pair is initialized with this profile as parent.
                if (this.CustomValues == null)
                {
                    this.CustomValues = new List<StringKeyValuePair>();
                }
                else
                {
                    foreach (var item in this.CustomValues)
                    {
                        item.CheckAndInitialize(this);
                    }
                }
            }
        }

        #endregion 校验与初始化

        /// <summary>
        /// 设置自定义KEY,VALUE
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual StringKeyValuePair SetCustomValue(String key, String value)
        {
            lock (this)
            {
                foreach (var t in this.CustomValues)
                {
                    // String.Compare is case-sensitive, so "Gain" and "gain" are distinct keys.
                    // With [Gain=1], SetCustomValue("Gain", "5") updates that pair in place and
                    // returns it, while SetCustomValue("gain", "5") appends a second pair.
                    if (String.Compare(t.Key, key) == 0)
                    {
                        t.Value = value;
                        return t;
                    }
                }

                //添加
                var temp = new StringKeyValuePair(key, value);
                this.CustomValues.Add(temp);

                return temp;
            }
        }

        /// <summary>
        /// 获取自定义数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual String GetCustomValue(String key)
        {
            lock (this)
            {
                foreach (var t in this.CustomValues)
                {
                    if (String.Compare(t.Key, key) == 0)
                    {
                        return t.Value;
                    }
                }
            }

            // A missing key and a key whose value is empty both give String.Empty, so the result
            // alone cannot tell them apart; only the first matching pair is read.
            return String.Empty;
        }

        /// <summary>
        /// 获取自定义数据内的整数数据, 如果异常则返回Default值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="default_value"></param>
        /// <returns></returns>
        public virtual int GetCustomInteger(String key, int default_value)
        {
            lock (this)
            {
                foreach (var t in this.CustomValues)
                {
                    if (String.Compare(t.Key, key) == 0)
                    {
                        // Only the first pair with the key is parsed. "12" gives 12, while "12.5",
                        // "" or a null value give default_value, the same as a missing key.
                        if (int.TryParse(t.Value, out int value))
                        {
                            return value;
                        }

                        return default_value;
                    }
                }
            }

            return default_value;
        }

        /// <summary>
        /// 移除此自定义数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual StringKeyValuePair RemoveCustomValue(String key)
        {
            lock (this)
            {
                foreach (var t in this.CustomValues)
                {
                    if (String.Compare(t.Key, key) == 0)
                    {
                        // Returning right after Remove ends the foreach before the changed list is
                        // enumerated again, which would throw InvalidOperationException; only the
                        // first matching pair is removed.
                        this.CustomValues.Remove(t);
                        return t;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 自定义项遍历操作
        /// </summary>
        /// <param name="action"></param>
        public virtual void ForeachCustomValues(Action<String, String> action)
        {
            if (action == null) return;

            // Callbacks run while the profile lock is held. The lock is re-entrant, so a callback
            // may call SetCustomValue, but adding or removing a pair there makes the running
            // enumeration throw InvalidOperationException.
            lock (this)
            {
                foreach (var t in this.CustomValues)
                {
                    action.Invoke(t.Key, t.Value);
                }
            }
        }

        /// <summary>
        /// 自定义项遍历操作
        /// </summary>
        /// <param name="action"></param>
        public virtual StringKeyValuePair ForeachCustomValues(Predicate<StringKeyValuePair> action)
        {
            if (action == null) return null;

            lock (this)
            {
                foreach (var t in this.CustomValues)
                {
                    // Returns the first pair the predicate accepts, or null when none does or no
                    // predicate is given; the predicate receives the pair object itself, so it can
                    // also change it.
                    if (action.Invoke(t)) return t;
                }
            }

            return null;
        }
    }
}
