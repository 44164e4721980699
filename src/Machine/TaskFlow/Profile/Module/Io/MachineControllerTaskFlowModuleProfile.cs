/*
 * Holds the settings for a machine-control IO task flow, and turns them into a runnable module.
 * The settings are the IO indexes for the power, start, stop, emergency-stop and reset buttons,
 * their lamps, the red, yellow and green lights and the beeper, plus an optional custom module
 * class name. Every setter raises NotifyPropertyChanged only when the value really changes.
 * CopyFrom writes the backing fields directly, and Clone builds on it. GenerateTaskFlowModule
 * first tries the custom class named in CustomModuleTypeName, passing this profile to its
 * constructor. If that yields nothing it falls back to the built-in machine controller module
 * named by assembly and type name.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Motion;
using Zenteto.CommonModelLibrary.Model.Motion.IO;
using Zenteto.Logging;
using DescriptionAttribute = Zenteto.CommonModelLibrary.Attr.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;


namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Io
{
    /// <summary>
    /// 机台控制流程
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("机台控制流程")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DisplayName("机台控制流程")]
    public class MachineControllerTaskFlowModuleProfile : TaskFlowModuleProfile
    {
        /// <summary>
        /// 任务流程类型
        /// </summary>
        [IgnoreDataMember]
        [Description("任务流程类型")]
        [XmlIgnore]
        [Category("Design"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [OrderIndex(1 * 100 + 1)]
        public override EnumTaskFlowType TaskFlowType { get { return EnumTaskFlowType.IO; } }

        /// <summary>
        /// Starts empty, so GenerateTaskFlowModule skips the custom-type path until a name is set.
        /// </summary>
        private string mCustomModuleTypeName = string.Empty;
        /// <summary>
        ///  自定义模块类型名称
        /// </summary>
        [DataMember]
        [Description("自定义任务流程类名")]
        [Category("Default")]
        [DisplayName("自定义任务流程")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListIoInputTaskFlowModuleUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(4 * 100 + 0)]
        public virtual string CustomModuleTypeName
        {
            get { return mCustomModuleTypeName; }
            // A value equal to the current one (string equality) does nothing. Otherwise the field
            // is assigned before NotifyPropertyChanged runs, so handlers that read the property
            // already see the new value along with the old one passed in.
            set
            {
                if (mCustomModuleTypeName != value)
                {
                    var oldVal = mCustomModuleTypeName;
                    mCustomModuleTypeName = value;

                    NotifyPropertyChanged(oldVal, value, "CustomModuleTypeName");
                }
            }
        }

        /// <summary>
        /// The index starts at -1, the same marker the lamp properties below describe as undefined.
        /// </summary>
        private int mBtnPowerIndex = -1;
        /// <summary>
        /// DataMember lets the data contract serializer persist the value. XmlAttribute makes
        /// XmlSerializer write it as an attribute of the element rather than as a child element.
        /// </summary>
        [DataMember]
        [Description("电源按钮的io索引")]
        [DisplayName("电源按钮的io索引")]
        [TypeConverter(typeof(Int32Converter))]
        [Category("Design")]
        [OrderIndex(1 * 100 + 20)]
        [XmlAttribute]
        public virtual int BtnPowerIndex
        {
            get { return mBtnPowerIndex; }
            set
            {
                if (mBtnPowerIndex != value)
                {
                    var oldVal = mBtnPowerIndex;
                    mBtnPowerIndex = value;

                    NotifyPropertyChanged(oldVal, value, "BtnPowerIndex");
                }
            }
        }

        /// <summary>
        /// Start button input index; it uses the same -1 default and change-only notification as
        /// BtnPowerIndex.
        /// </summary>
        private int mBtnStartIndex = -1;
        [DataMember]
        [Description("开始按钮的io索引")]
        [DisplayName("开始按钮的io索引")]
        [TypeConverter(typeof(Int32Converter))]
        [Category("Design")]
        [OrderIndex(1 * 100 + 21)]
        [XmlAttribute]
        public virtual int BtnStartIndex
        {
            get { return mBtnStartIndex; }
            set
            {
                if (mBtnStartIndex != value)
                {
                    var oldVal = mBtnStartIndex;
                    mBtnStartIndex = value;

                    NotifyPropertyChanged(oldVal, value, "BtnStartIndex");
                }
            }
        }

        /// <summary>
        /// Stop button input index; it is shown in the Design category like the other button
        /// indexes.
        /// </summary>
        private int mBtnStopIndex = -1;
        [DataMember]
        [Description("停止按钮的io索引")]
        [DisplayName("停止按钮的io索引")]
        [TypeConverter(typeof(Int32Converter))]
        [Category("Design")]
        [OrderIndex(1 * 100 + 22)]
        [XmlAttribute]
        public virtual int BtnStopIndex
        {
            get { return mBtnStopIndex; }
            set
            {
                if (mBtnStopIndex != value)
                {
                    var oldVal = mBtnStopIndex;
                    mBtnStopIndex = value;

                    NotifyPropertyChanged(oldVal, value, "BtnStopIndex");
                }
            }
        }


        /// <summary>
        /// Emergency-stop button input index, with the -1 default.
        /// </summary>
        private int mBtnEmgIndex = -1;
        [DataMember]
        [Description("急停按钮的io索引")]
        [DisplayName("急停按钮的io索引")]
        [TypeConverter(typeof(Int32Converter))]
        [Category("Design")]
        [OrderIndex(1 * 100 + 23)]
        [XmlAttribute]
        public virtual int BtnEmgIndex
        {
            get { return mBtnEmgIndex; }
            set
            {
                if (mBtnEmgIndex != value)
                {
                    var oldVal = mBtnEmgIndex;
                    mBtnEmgIndex = value;

                    NotifyPropertyChanged(oldVal, value, "BtnEmgIndex");
                }
            }
        }

        /// <summary>
        /// Reset button input index; it is the last of the XML-attribute button indexes.
        /// </summary>
        private int mBtnResetIndex = -1;
        [DataMember]
        [Description("复位按钮的io索引")]
        [DisplayName("复位按钮的io索引")]
        [TypeConverter(typeof(Int32Converter))]
        [Category("Design")]
        [OrderIndex(1 * 100 + 24)]
        [XmlAttribute]
        public virtual int BtnResetIndex
        {
            get { return mBtnResetIndex; }
            set
            {
                if (mBtnResetIndex != value)
                {
                    var oldVal = mBtnResetIndex;
                    mBtnResetIndex = value;

                    NotifyPropertyChanged(oldVal, value, "BtnResetIndex");
                }
            }
        }

        /// <summary>
        /// The lamp and light indexes from here on carry no XmlAttribute, so XmlSerializer writes
        /// them as child elements. They appear under the Data category with -1 meaning undefined.
        /// </summary>
        int mBtnPowerLedIndex = -1;
        /// <summary>
        /// 电源按钮灯的io索引
        /// </summary>
        [Description("电源按钮灯的io索引, -1为未定义")]
        [DisplayName("电源按钮灯的io索引")]
        [DataMember]
        [Category("Data")]
        [OrderIndex(20)]
        public int BtnPowerLedIndex
        {
            get { return mBtnPowerLedIndex; }
            set
            {
                if (mBtnPowerLedIndex != value)
                {
                    var oldVal = mBtnPowerLedIndex;
                    mBtnPowerLedIndex = value;

                    NotifyPropertyChanged(oldVal, value, "BtnPowerLedIndex");
                }
            }
        }

        int mBtnStartLedIndex = -1;
        /// <summary>
        /// 开始按钮灯的io索引
        /// </summary>
        [DataMember]
        [Description("开始按钮灯的io索引, -1为未定义")]
        [DisplayName("开始按钮灯的io索引")]
        [Category("Data")]
        [OrderIndex(21)]
        public int BtnStartLedIndex
        {
            get { return mBtnStartLedIndex; }
            set
            {
                if (mBtnStartLedIndex != value)
                {
                    var oldVal = mBtnStartLedIndex;
                    mBtnStartLedIndex = value;

                    NotifyPropertyChanged(oldVal, value, "BtnStartLedIndex");
                }
            }
        }

        int mBtnStopLedIndex = -1;
        /// <summary>
        /// 停止按钮灯的io索引
        /// </summary>
        [DataMember]
        [Description("停止按钮灯的io索引, -1为未定义")]
        [DisplayName("停止按钮灯的io索引")]
        [Category("Data")]
        [OrderIndex(22)]
        public int BtnStopLedIndex
        {
            get { return mBtnStopLedIndex; }
            set
            {
                if (mBtnStopLedIndex != value)
                {
                    var oldVal = mBtnStopLedIndex;
                    mBtnStopLedIndex = value;

                    NotifyPropertyChanged(oldVal, value, "BtnStopLedIndex");
                }
            }
        }


        int mBtnResetLedIndex = -1;
        /// <summary>
        /// 复位按钮灯的io索引
        /// </summary>
        [DataMember]
        [Description("复位按钮灯的io索引, -1为未定义")]
        [DisplayName("复位按钮灯的io索引")]
        [Category("Data")]
        [OrderIndex(24)]
        public int BtnResetLedIndex
        {
            get { return mBtnResetLedIndex; }
            set
            {
                if (mBtnResetLedIndex != value)
                {
                    var oldVal = mBtnResetLedIndex;
                    mBtnResetLedIndex = value;

                    NotifyPropertyChanged(oldVal, value, "BtnResetLedIndex");
                }
            }
        }


        /// <summary>
        /// Red light index; the red, yellow and green indexes are separate outputs, each with its
        /// own -1 default.
        /// </summary>
        int mLedRedIndex = -1;
        /// <summary>
        /// 红灯的io索引
        /// </summary>
        [DataMember]
        [Description("红灯的io索引, -1为未定义")]
        [DisplayName("红灯的io索引")]
        [Category("Data")]
        [OrderIndex(21)]
        public int LedRedIndex
        {
            get { return mLedRedIndex; }
            set
            {
                if (mLedRedIndex != value)
                {
                    var oldVal = mLedRedIndex;
                    mLedRedIndex = value;

                    NotifyPropertyChanged(oldVal, value, "LedRedIndex");
                }
            }
        }

        int mLedYellowIndex = -1;
        /// <summary>
        /// 黄灯的io索引
        /// </summary>
        [DataMember]
        [Description("黄灯的io索引, -1为未定义")]
        [DisplayName("黄灯的io索引")]
        [Category("Data")]
        [OrderIndex(22)]
        public int LedYellowIndex
        {
            get { return mLedYellowIndex; }
            set
            {
                if (mLedYellowIndex != value)
                {
                    var oldVal = mLedYellowIndex;
                    mLedYellowIndex = value;

                    NotifyPropertyChanged(oldVal, value, "LedYellowIndex");
                }
            }
        }

        int mLedGreenIndex = -1;
        /// <summary>
        /// 绿灯的io索引
        /// </summary>
        [DataMember]
        [Description("绿灯的io索引, -1为未定义")]
        [DisplayName("绿灯的io索引")]
        [Category("Data")]
        [OrderIndex(24)]
        public int LedGreenIndex
        {
            get { return mLedGreenIndex; }
            set
            {
                if (mLedGreenIndex != value)
                {
                    var oldVal = mLedGreenIndex;
                    mLedGreenIndex = value;

                    NotifyPropertyChanged(oldVal, value, "LedGreenIndex");
                }
            }
        }

        /// <summary>
        /// Beeper output index, -1 until configured.
        /// </summary>
        int mBeepIndex = -1;
        /// <summary>
        /// 蜂鸣器的io索引
        /// </summary>
        [DataMember]
        [Description("蜂鸣器的io索引, -1为未定义")]
        [DisplayName("蜂鸣器的io索引")]
        [Category("Data")]
        [OrderIndex(24)]
        public int BeepIndex
        {
            get { return mBeepIndex; }
            set
            {
                if (mBeepIndex != value)
                {
                    var oldVal = mBeepIndex;
                    mBeepIndex = value;

                    NotifyPropertyChanged(oldVal, value, "BeepIndex");
                }
            }
        }

        /// <summary>
        /// Clone relies on this parameterless constructor, and XmlSerializer needs a public one as
        /// well. Every field starts from the defaults above.
        /// </summary>
        public MachineControllerTaskFlowModuleProfile() { }


        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone"></param>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source returns before the base copy runs, so this profile is left entirely
            // unchanged.
            if (obj == null) return;
            // The base state is copied first, so it is taken even when obj is a different profile
            // type that fails the check below.
            base.CopyFrom(obj, deepclone);

                                // Only a source of this class supplies the IO indexes and the
                                // custom name; any other INodeCloneAble contributes base state
                                // alone.
                                if (obj is MachineControllerTaskFlowModuleProfile)
                {
                   var target = obj as MachineControllerTaskFlowModuleProfile;

                    // Assigning backing fields skips the setters, so no NotifyPropertyChanged
                    // fires for any copied value. Listeners must re-read after a copy.
                    mBtnStartIndex = target.BtnStartIndex;
                    mBtnStopIndex = target.BtnStopIndex;
                    mBtnEmgIndex = target.BtnEmgIndex;
                    mBtnResetIndex = target.BtnResetIndex;

                    mBtnPowerIndex = target.BtnPowerIndex;
                
                
                    this.mBtnPowerLedIndex = target.mBtnPowerLedIndex;
                    this.mBtnResetLedIndex = target.mBtnResetLedIndex;
                    this.mBtnStartLedIndex= target.mBtnStartLedIndex;
                    this.mBtnStopLedIndex = target.mBtnStopLedIndex;
                    this.mLedGreenIndex = target.mLedGreenIndex;
                    // These getters just return their fields, so reading LedRedIndex gives the
                    // same value as reading the field directly.
                    this.mLedRedIndex = target.LedRedIndex;
                    this.mLedYellowIndex = target.LedYellowIndex;
                    this.mBeepIndex = target.mBeepIndex;

                    // The string reference is shared between the two profiles; strings cannot
                    // change in place, so no further copy is made.
                    mCustomModuleTypeName = target.mCustomModuleTypeName;
                }

        }



        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override INodeCloneAble Clone()
        {
            // A new default instance is filled through CopyFrom with deepclone true. Since all
            // fields here are ints and a string, the clone holds equal values.
            var newObj = new MachineControllerTaskFlowModuleProfile();
            newObj.CopyFrom(this, true);
            return newObj;
        }

        /// <summary>
        /// 生成任务流程
        /// </summary>
        /// <returns></returns>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            // A null or empty name skips straight to the built-in module at the end.
            if (!string.IsNullOrEmpty(CustomModuleTypeName))
            {
                // Type.GetType with throwOnError false returns null instead of throwing, and
                // ignoreCase true matches names regardless of case. A name without an assembly
                // part, such as "Ns.MyModule" rather than "Ns.MyModule, MyAsm", is only searched
                // in the calling assembly and mscorlib.
                var type = Type.GetType(this.CustomModuleTypeName, false, true);
                if (type != null)
                {
                    // Activator.CreateInstance(type, this) needs a public constructor that accepts
                    // this profile. If there is none, its exception is caught below. If the
                    // created object is not an AbstractTaskFlowModuleBase, the as cast yields null
                    // and that null is returned directly.
                    try
                    {                                            return Activator.CreateInstance(type, this) as AbstractTaskFlowModuleBase;
                    }
                    catch (Exception ex)
                    {
                        // The failure is only logged as a warning with the name and exception
                        // text. Control then falls through to the built-in module instead of
                        // propagating the error.
                        LoggerFactory.GetLogger(GetType()).Warnf("GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, ex.ToString());
                    }
                }
            }

            // This is the fallback when the name is empty, unresolved or throws: the base overload
            // is given the assembly name and full type name of the default machine controller
            // module.
            return GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate", "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Io.MachineControllerTaskFlowModule");
        }

    }
}
