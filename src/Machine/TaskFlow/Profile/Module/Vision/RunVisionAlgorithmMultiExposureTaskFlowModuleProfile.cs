/*
 * Holds the editable, serializable settings for a vision step that can take up to seven exposures.
 * The step inherits the single-exposure settings from its base profile and adds light controllers
 * for slots two to four, plus per-slot exposure time, white balance and timing for slots two to
 * seven. Every property setter stores a new value only when it differs from the old one, and then
 * reports the change through NotifyPropertyChanged. CopyFrom and Clone duplicate the whole set of
 * settings. GenerateTaskFlowModule turns the profile into a runnable module, either from a custom
 * type name or from a fixed default type.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Vision;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Vision
{
    /// <summary>
    /// The attributes let a property grid show this profile as an expandable object, and let
    /// DataContract serialization read and write the members marked DataMember. Exposure slot one
    /// and its light belong to the base profile. This class only adds slots two to seven, and only
    /// slots two to four get their own light controller fields.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("视觉算法流程配置")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [DisplayName("视觉算法流程配置")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DataContract]
    public class RunVisionAlgorithmMultiExposureTaskFlowModuleProfile : RunVisionAlgorithmTaskFlowModuleProfile{
        /// <summary>
        /// Caps how many light controllers one multi-exposure step can address. Its value of four
        /// matches the four light categories that the profile can be configured with.
        /// </summary>
        [NonSerialized]
        public const int MAX_SUPPORT_LIGHTCONTROLLER_COUNT = 4; //光源控制器最大支持数量
        
        /// <summary>
        /// Upper bound for MaxExposureCount. The MaxExposureCount setter clamps any larger request
        /// down to this value, and the seven exposure slots in this class match it.
        /// </summary>
        [NonSerialized]
        public const int MAX_SUPPORT_EXPOSURE_COUNT = 7; //最大支持的曝光次数

       	/// <summary>
       	/// Device names start empty rather than null, so comparisons and string checks on an unset
       	/// profile do not have to handle null.
       	/// </summary>
       	private string mSlaveLightControlDeviceName = string.Empty;
		/// <summary>
		/// Each channel index starts at -1. The property descriptions define -1 as "no light" or
		/// "light disabled", so a fresh profile drives none of the extra lights until a channel is
		/// set.
		/// </summary>
		private int mSlaveLightControlChannelIndex = -1;
		private string mThirdLightControlDeviceName = string.Empty;
		private int mThirdLightControlChannelIndex = -1;
		
        private string mFourthLightControlDeviceName = string.Empty;
		private int mFourthLightControlChannelIndex = -1;
		
		/// <summary>
		/// The style fields start at the enum's default value, because they have no initializer.
		/// This default also holds after deserialization if the stored data does not include the
		/// member.
		/// </summary>
		private CameraExposureStyle mSlaveLightControllerStyle;
		private CameraExposureStyle mThirdLightControllerStyle;
		private CameraExposureStyle mFourthLightControllerStyle;
		
		/// <summary>
		/// The exposure time, trigger delay and close delay fields for each slot start at zero. The
		/// white balance strings start empty, so an unconfigured slot carries no values.
		/// </summary>
		private double mSlaveExposureValue;
		private string mSlaveBalanceWhiteRatio = string.Empty;
		private int mSlaveTriggerCameraDelayTime ;
		private int mSlaveLightControllerCloseDelayTime;
		
		private double mThirdExposureValue; 
		private string mThirdBalanceWhiteRatio= string.Empty;
		private int mThirdTriggerCameraDelayTime ;
		private int mThirdLightControllerCloseDelayTime ;

		private double mFourthExposureValue; 
		private string mFourthBalanceWhiteRatio= string.Empty;
		private int mFourthTriggerCameraDelayTime;
		private int mFourthLightControllerCloseDelayTime ;
		
		/// <summary>
		/// Slots five to seven have only exposure, white balance and the two delays. They have no
		/// device name, channel or style fields, so any light for these slots must come from
		/// settings outside this class.
		/// </summary>
		private double mFifthExposureValue; 
		private string mFifthBalanceWhiteRatio= string.Empty;
		private int mFifthTriggerCameraDelayTime;
		private int mFifthLightControllerCloseDelayTime; 
		
		private double mSixthExposureValue; 
		private string mSixthBalanceWhiteRatio= string.Empty;
		private int mSixthTriggerCameraDelayTime;
		private int mSixthLightControllerCloseDelayTime;
		
		private double mSeventhExposureValue; 
		private string mSeventhBalanceWhiteRatio= string.Empty;
		private int mSeventhTriggerCameraDelayTime;
		private int mSeventhLightControllerCloseDelayTime;
		
		/// <summary>
		/// Starts at 1, so a new profile asks for a single exposure until the count is raised.
		/// </summary>
		private int mMaxExposureCount = 1; //最多曝光次数

        /// <summary>
        /// Uses the device-list editor, so in the grid the name is picked from the machine's
        /// devices rather than typed freely. The setter itself accepts any string, including null.
        /// </summary>
        [DataMember]
        [Attr.Description("第二次曝光关联的光源控制器设备名称")]
        [DisplayName("光源控制器名称")]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ListMachineDeviceUITypeEditor,ZentetoCommonControlLibrary",
            typeof (System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("光源2")]
        [OrderIndex(420)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual string SlaveLightControlDeviceName
        {
            get { return mSlaveLightControlDeviceName; }
            set
            {
                // Uses ordinal string inequality. Setting the same name again therefore raises no
                // change notification, and neither does setting the same text in the same case.
                if (mSlaveLightControlDeviceName != value)
                {
                    string old = mSlaveLightControlDeviceName;
                    mSlaveLightControlDeviceName = value;
                    // The field is written before NotifyPropertyChanged runs, so a listener that
                    // reads the property back already sees the new value.
                    NotifyPropertyChanged(old, value, "SlaveLightControlDeviceName");
                }
            }
        }


        /// <summary>
        /// Selects either a channel on the named controller or an I/O line. The setter stores any
        /// integer without a range check, so -1 and other negative values pass straight through.
        /// </summary>
        [DataMember]
        [Attr.Description("第一次曝光光源控制器控制通道序号或者io控制序号, -1表示不存在或者禁止该光源")]
        [DisplayName("光源控制通道序号")]
        [Category("光源2")]
        [OrderIndex(421)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual int SlaveLightControlChannelIndex
        {
            get { return mSlaveLightControlChannelIndex; }
            set
            {
                // Only a real change triggers the notification. For example, going from -1 to 2
                // notifies, but setting 2 again does nothing.
                if (mSlaveLightControlChannelIndex != value)
                {
                    int old = mSlaveLightControlChannelIndex;
                    mSlaveLightControlChannelIndex = value;
                    NotifyPropertyChanged(old, value, "SlaveLightControlChannelIndex");
                }
            }
        }

        /// <summary>
        /// Edited with the flag-enum editor, so the grid lets several CameraExposureStyle flags be
        /// combined into one value.
        /// </summary>
        [DataMember]
        [Attr.Description("是否启用二号光源")]
        [DisplayName("二号光源控制方式")]
        [Category("光源2")]
        [OrderIndex(422)]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary",
            typeof (System.Drawing.Design.UITypeEditor))]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual CameraExposureStyle SlaveLightControllerStyle
        {
            get { return mSlaveLightControllerStyle; }
            set
            {
                if (mSlaveLightControllerStyle != value)
                {
                    CameraExposureStyle old = mSlaveLightControllerStyle;
                    mSlaveLightControllerStyle = value;
                    NotifyPropertyChanged(old, value, "SlaveLightControllerStyle");
                }
            }
        }



        /// <summary>
        /// Same pattern as the slot-two device name. It is grouped under the slot-three light
        /// category and numbered 430 to sort right after the slot-two entries.
        /// </summary>
        [DataMember]
        [Attr.Description("三号光源控制器设备名称")]
        [DisplayName("光源控制器名称")]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ListMachineDeviceUITypeEditor,ZentetoCommonControlLibrary",
            typeof (System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("光源3")]
        [OrderIndex(430)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual string ThirdLightControlDeviceName
        {
            get { return mThirdLightControlDeviceName; }
            set
            {
                if (mThirdLightControlDeviceName != value)
                {
                    string old = mThirdLightControlDeviceName;
                    mThirdLightControlDeviceName = value;
                    NotifyPropertyChanged(old, value, "ThirdLightControlDeviceName");
                }
            }
        }

        /// <summary>
        /// Slot three's channel or I/O index. Here too, -1 means the light is absent or disabled,
        /// and the setter performs no range check.
        /// </summary>
        [DataMember]
        [Attr.Description("三号光源控制器控制通道序号或者io控制序号, -1表示不存在或者禁止该光源")]
        [DisplayName("光源控制通道序号")]
        [Category("光源3")]
        [OrderIndex(431)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual int ThirdLightControlChannelIndex
        {
            get { return mThirdLightControlChannelIndex; }
            set
            {
                if (mThirdLightControlChannelIndex != value)
                {
                    int old = mThirdLightControlChannelIndex;
                    mThirdLightControlChannelIndex = value;
                    NotifyPropertyChanged(old, value, "ThirdLightControlChannelIndex");
                }
            }
        }

        /// <summary>
        /// Slot three's combinable style flags, edited through the same flag-enum editor as slot
        /// two.
        /// </summary>
        [DataMember]
        [Attr.Description("是否启用三号光源")]
        [DisplayName("三号光源控制方式")]
        [Category("光源3")]
        [OrderIndex(432)]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary",
            typeof (System.Drawing.Design.UITypeEditor))]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		public virtual CameraExposureStyle ThirdLightControllerStyle
        {
            get { return mThirdLightControllerStyle; }
            set
            {
                if (mThirdLightControllerStyle != value)
                {
                    CameraExposureStyle old = mThirdLightControllerStyle;
                    mThirdLightControllerStyle = value;
                    NotifyPropertyChanged(old, value, "ThirdLightControllerStyle");
                }
            }
        }





        /// <summary>
        /// Device name for the slot-four light, picked from the machine device list. It follows the
        /// same store-then-notify rule as the other names.
        /// </summary>
        [DataMember]
        [Attr.Description("四号光源控制器设备名称")]
        [DisplayName("光源控制器名称")]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ListMachineDeviceUITypeEditor,ZentetoCommonControlLibrary",
            typeof (System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("光源4")]
        [OrderIndex(440)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual string FourthLightControlDeviceName
        {
            get { return mFourthLightControlDeviceName; }
            set
            {
                if (mFourthLightControlDeviceName != value)
                {
                    string old = mFourthLightControlDeviceName;
                    mFourthLightControlDeviceName = value;
                    NotifyPropertyChanged(old, value, "FourthLightControlDeviceName");
                }
            }
        }

        /// <summary>
        /// Slot four's channel or I/O index. It starts at -1 and is stored exactly as given.
        /// </summary>
        [DataMember]
        [Attr.Description("四号光源控制器控制通道序号或者io控制序号, -1表示不存在或者禁止该光源")]
        [DisplayName("光源控制通道序号")]
        [Category("光源4")]
        [OrderIndex(441)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual int FourthLightControlChannelIndex
        {
            get { return mFourthLightControlChannelIndex; }
            set
            {
                if (mFourthLightControlChannelIndex != value)
                {
                    int old = mFourthLightControlChannelIndex;
                    mFourthLightControlChannelIndex = value;
                    NotifyPropertyChanged(old, value, "FourthLightControlChannelIndex");
                }
            }
        }

        /// <summary>
        /// Slot four's style flags. This is the last light-controller setting in the class, because
        /// slots five to seven have none.
        /// </summary>
        [DataMember]
        [Attr.Description("是否启用四号光源")]
        [DisplayName("四号光源控制方式")]
        [Category("光源4")]
        [OrderIndex(442)]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary",
            typeof (System.Drawing.Design.UITypeEditor))]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		public virtual CameraExposureStyle FourthLightControllerStyle
        {
            get { return mFourthLightControllerStyle; }
            set
            {
                if (mFourthLightControllerStyle != value)
                {
                    CameraExposureStyle old = mFourthLightControllerStyle;
                    mFourthLightControllerStyle = value;
                    NotifyPropertyChanged(old, value, "FourthLightControllerStyle");
                }
            }
        }
		

        /// <summary>
        /// Exposure time for slot two. It carries no Permission attribute, unlike the delay and
        /// light settings. The comparison uses exact double equality, so even a tiny difference
        /// counts as a change and raises a notification.
        /// </summary>
        [DataMember]
        [Category("曝光2")]
        [System.ComponentModel.Description("第二次曝光时间, 微秒")]
        [DisplayName("曝光时间")]
        [OrderIndex(423)]

        public virtual double SlaveExposureValue
        {
            get { return mSlaveExposureValue; }
            set
            {
                if (mSlaveExposureValue != value)
                {
                    double old = mSlaveExposureValue;
                    mSlaveExposureValue = value;
                    NotifyPropertyChanged(old, value, "SlaveExposureValue");
                }
                
            }
        }

        /// <summary>
        /// The ratio is kept as free text in the R/G/B form that its description gives. This class
        /// never parses or validates it, so any format check has to happen wherever the text is
        /// consumed.
        /// </summary>
        [DataMember]
        [Category("曝光2")]
        [System.ComponentModel.Description("第二次曝光 白平衡比， R100, G100, B100, RGB分别表示红，绿，蓝通道，后面的数字100表示平衡比")]
        [DisplayName("白平衡比")]
        [OrderIndex(424)]

        public virtual string SlaveBalanceWhiteRatio
        {
            get { return mSlaveBalanceWhiteRatio; }
            set
            {
                if (mSlaveBalanceWhiteRatio != value)
                {
                    string old = mSlaveBalanceWhiteRatio;
                    mSlaveBalanceWhiteRatio = value;
                    NotifyPropertyChanged(old, value, "SlaveBalanceWhiteRatio");
                }
                

            }
        }



        /// <summary>
        /// Delay before the camera is triggered for slot two. Negative numbers are not rejected
        /// here.
        /// </summary>
        [DataMember]
        [Attr.Description("第二次曝光延时拍照，毫秒")]
        [DisplayName("曝光延时拍照")]
        [Category("曝光2")]
        [OrderIndex(425)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		public virtual int SlaveTriggerCameraDelayTime
        {
            get { return mSlaveTriggerCameraDelayTime; }
            set
            {
                if (mSlaveTriggerCameraDelayTime != value)
                {
                    int old = mSlaveTriggerCameraDelayTime;
                    mSlaveTriggerCameraDelayTime = value;
                    NotifyPropertyChanged(old, value, "SlaveTriggerCameraDelayTime");
                }
                
            }
        }

        /// <summary>
        /// Delay before slot two's light is switched off. It is stored unchecked, like the trigger
        /// delay.
        /// </summary>
        [DataMember]
        [Attr.Description("第二次曝光延时关闭光源时间，毫秒")]
        [DisplayName("延时关闭光源")]
        [Category("曝光2")]
        [OrderIndex(426)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		public virtual int SlaveLightControllerCloseDelayTime
        {
            get { return mSlaveLightControllerCloseDelayTime; }
            set
            {
                if(mSlaveLightControllerCloseDelayTime != value)
                {
                    int old = mSlaveLightControllerCloseDelayTime;
                    mSlaveLightControllerCloseDelayTime = value;
                    NotifyPropertyChanged(old, value, "SlaveLightControllerCloseDelayTime");
                }
                
            }
        }

		
		/// <summary>
		/// Slot three's exposure time. The setter compares, stores and notifies in the same way as
		/// slot two's.
		/// </summary>
		[DataMember]
        [Category("曝光3")]
        [System.ComponentModel.Description("第三次曝光时间, 微秒")]
        [DisplayName("曝光时间")]
        [OrderIndex(433)]

        public virtual double ThirdExposureValue
        {
            get { return mThirdExposureValue; }
            set
            {
                if(mThirdExposureValue != value)
                {
                    double old = mThirdExposureValue;
                    mThirdExposureValue = value;
                    NotifyPropertyChanged(old, value, "ThirdExposureValue");
                }
                
            }
        }

        /// <summary>
        /// Slot three's white balance text, stored verbatim without parsing.
        /// </summary>
        [DataMember]
        [Category("曝光3")]
        [System.ComponentModel.Description("第三次曝光白平衡比， R100, G100, B100, RGB分别表示红，绿，蓝通道，后面的数字100表示平衡比")]
        [DisplayName("白平衡比")]
        [OrderIndex(434)]

        public virtual string ThirdBalanceWhiteRatio
        {
            get { return mThirdBalanceWhiteRatio; }
            set
            {
                if(mThirdBalanceWhiteRatio != value)
                {
                    string old = mThirdBalanceWhiteRatio;
                    mThirdBalanceWhiteRatio = value;
                    NotifyPropertyChanged(old, value, "ThirdBalanceWhiteRatio");
                }
                
            }
        }

        /// <summary>
        /// Slot three's camera trigger delay. The attribute order differs from slot two's, but the
        /// setter behaves the same.
        /// </summary>
        [DataMember]
        [Attr.Description("第三次曝光延时拍照，毫秒")]
        [DisplayName("曝光延时拍照")]
        [Category("曝光3")]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		[OrderIndex(435)]
        public virtual int ThirdTriggerCameraDelayTime
        {
            get { return mThirdTriggerCameraDelayTime; }
            set
            {
                if(mThirdTriggerCameraDelayTime != value)
                {
                    int old = mThirdTriggerCameraDelayTime;
                    mThirdTriggerCameraDelayTime = value;
                    NotifyPropertyChanged(old, value, "ThirdTriggerCameraDelayTime");
                }
                
            }
        }

        /// <summary>
        /// Slot three's light-off delay. It notifies only when the value actually changes.
        /// </summary>
        [DataMember]
        [Attr.Description("第三次曝光延时关闭光源时间，毫秒")]
        [DisplayName("延时关闭光源")]
        [Category("曝光3")]
        [OrderIndex(436)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		public virtual int ThirdLightControllerCloseDelayTime
        {
            get { return mThirdLightControllerCloseDelayTime; }
            set
            {
                if(mThirdLightControllerCloseDelayTime != value)
                {
                    int old = mThirdLightControllerCloseDelayTime;
                    mThirdLightControllerCloseDelayTime = value;
                    NotifyPropertyChanged(old, value, "ThirdLightControllerCloseDelayTime");
                }
                
            }
        }
		
		/// <summary>
		/// Slot four's exposure time. It has OrderIndex 443, so it sorts right after slot four's
		/// light settings at 440 to 442.
		/// </summary>
		[DataMember]
        [Category("曝光4")]
        [System.ComponentModel.Description("第四次曝光时间, 微秒")]
        [DisplayName("曝光时间")]
        [OrderIndex(443)]

        public virtual double FourthExposureValue
        {
            get { return mFourthExposureValue; }
            set
            {
                if(mFourthExposureValue != value)
                {
                    double old = mFourthExposureValue;
                    mFourthExposureValue = value;
                    NotifyPropertyChanged(old, value, "FourthExposureValue");
                }
                
            }
        }

        /// <summary>
        /// Slot four's white balance text. Like every other ratio in the class, it starts empty.
        /// </summary>
        [DataMember]
        [Category("曝光4")]
        [System.ComponentModel.Description("第四次曝光白平衡比， R100, G100, B100, RGB分别表示红，绿，蓝通道，后面的数字100表示平衡比")]
        [DisplayName("白平衡比")]
        [OrderIndex(444)]

        public virtual string FourthBalanceWhiteRatio
        {
            get { return mFourthBalanceWhiteRatio; }
            set
            {
                if(mFourthBalanceWhiteRatio != value)
                {
                    string old = mFourthBalanceWhiteRatio;
                    mFourthBalanceWhiteRatio = value;
                    NotifyPropertyChanged(old, value, "FourthBalanceWhiteRatio");
                }
                
            }
        }

        /// <summary>
        /// Slot four's camera trigger delay.
        /// </summary>
        [DataMember]
        [Attr.Description("第四次曝光延时拍照，毫秒")]
        [DisplayName("曝光延时拍照")]
        [Category("曝光4")]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		[OrderIndex(445)]
        public virtual int FourthTriggerCameraDelayTime
        {
            get { return mFourthTriggerCameraDelayTime; }
            set
            {
                if(mFourthTriggerCameraDelayTime != value)
                {
                    int old = mFourthTriggerCameraDelayTime;
                    mFourthTriggerCameraDelayTime = value;
                    NotifyPropertyChanged(old, value, "FourthTriggerCameraDelayTime");
                }
                
            }
        }

        /// <summary>
        /// Slot four's light-off delay.
        /// </summary>
        [DataMember]
        [Attr.Description("第四次曝光延时关闭光源时间，毫秒")]
        [DisplayName("延时关闭光源")]
        [Category("曝光4")]
        [OrderIndex(446)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		public virtual int FourthLightControllerCloseDelayTime
        {
            get { return mFourthLightControllerCloseDelayTime; }
            set
            {
                if(mFourthLightControllerCloseDelayTime != value)
                {
                    int old = mFourthLightControllerCloseDelayTime;
                    mFourthLightControllerCloseDelayTime = value;
                    NotifyPropertyChanged(old, value, "FourthLightControllerCloseDelayTime");
                }
                
            }
        }
		

		
		/// <summary>
		/// Slot five's exposure time. Its order numbers jump to 510 to 513, so slots five to seven
		/// sort after MaxExposureCount at 450.
		/// </summary>
		[DataMember]
        [Category("曝光5")]
        [System.ComponentModel.Description("第五次曝光时间, 微秒")]
        [DisplayName("曝光时间")]
        [OrderIndex(510)]
        public virtual double FifthExposureValue
        {
            get { return mFifthExposureValue; }
            set
            {
                if(mFifthExposureValue != value)
                {
                    double old = mFifthExposureValue;
                    mFifthExposureValue = value;
                    NotifyPropertyChanged(old, value, "FifthExposureValue");
                }
                
            }
        }

        /// <summary>
        /// Slot five's white balance text, stored verbatim.
        /// </summary>
        [DataMember]
        [Category("曝光5")]
        [System.ComponentModel.Description("第五次曝光白平衡比， R100, G100, B100, RGB分别表示红，绿，蓝通道，后面的数字100表示平衡比")]
        [DisplayName("白平衡比")]
        [OrderIndex(511)]
        public virtual string FifthBalanceWhiteRatio
        {
            get { return mFifthBalanceWhiteRatio; }
            set
            {
                if(mFifthBalanceWhiteRatio != value)
                {
                    string old = mFifthBalanceWhiteRatio;
                    mFifthBalanceWhiteRatio = value;
                    NotifyPropertyChanged(old, value, "FifthBalanceWhiteRatio");
                }
                
            }
        }

        /// <summary>
        /// Slot five's camera trigger delay. It has no light controller of its own in this class.
        /// </summary>
        [DataMember]
        [Attr.Description("第五次曝光延时拍照，毫秒")]
        [DisplayName("曝光延时拍照")]
        [Category("曝光5")]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		[OrderIndex(512)]
        public virtual int FifthTriggerCameraDelayTime
        {
            get { return mFifthTriggerCameraDelayTime; }
            set
            {
                if(mFifthTriggerCameraDelayTime != value)
                {
                    int old = mFifthTriggerCameraDelayTime;
                    mFifthTriggerCameraDelayTime = value;
                    NotifyPropertyChanged(old, value, "FifthTriggerCameraDelayTime");
                }
                
            }
        }

        /// <summary>
        /// Slot five's light-off delay.
        /// </summary>
        [DataMember]
        [Attr.Description("第五次曝光延时关闭光源时间，毫秒")]
        [DisplayName("延时关闭光源")]
        [Category("曝光5")]
        [OrderIndex(513)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		public virtual int FifthLightControllerCloseDelayTime
        {
            get { return mFifthLightControllerCloseDelayTime; }
            set
            {
                if(mFifthLightControllerCloseDelayTime != value)
                {
                    int old = mFifthLightControllerCloseDelayTime;
                    mFifthLightControllerCloseDelayTime = value;
                    NotifyPropertyChanged(old, value, "FifthLightControllerCloseDelayTime");
                }
                
            }
        }
		
		/// <summary>
		/// Slot six's exposure time, using order numbers 520 to 523.
		/// </summary>
		[DataMember]
        [Category("曝光6")]
        [System.ComponentModel.Description("第六次曝光时间, 微秒")]
        [DisplayName("曝光时间")]
        [OrderIndex(520)]
        public virtual double SixthExposureValue
        {
            get { return mSixthExposureValue; }
            set
            {
                if(mSixthExposureValue != value)
                {
                    double old = mSixthExposureValue;
                    mSixthExposureValue = value;
                    NotifyPropertyChanged(old, value, "SixthExposureValue");
                }
                
            }
        }

        /// <summary>
        /// Slot six's white balance text.
        /// </summary>
        [DataMember]
        [Category("曝光6")]
        [System.ComponentModel.Description("第六次曝光白平衡比， R100, G100, B100, RGB分别表示红，绿，蓝通道，后面的数字100表示平衡比")]
        [DisplayName("白平衡比")]
        [OrderIndex(521)]
        public virtual string SixthBalanceWhiteRatio
        {
            get { return mSixthBalanceWhiteRatio; }
            set
            {
                if(mSixthBalanceWhiteRatio != value)
                {
                    string old = mSixthBalanceWhiteRatio;
                    mSixthBalanceWhiteRatio = value;
                    NotifyPropertyChanged(old, value, "SixthBalanceWhiteRatio");
                }
                
            }
        }

        /// <summary>
        /// Slot six's camera trigger delay.
        /// </summary>
        [DataMember]
        [Attr.Description("第六次曝光延时拍照，毫秒")]
        [DisplayName("曝光延时拍照")]
        [Category("曝光6")]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		[OrderIndex(522)]
        public virtual int SixthTriggerCameraDelayTime
        {
            get { return mSixthTriggerCameraDelayTime; }
            set
            {
                if(mSixthTriggerCameraDelayTime != value)
                {
                    int old = mSixthTriggerCameraDelayTime;
                    mSixthTriggerCameraDelayTime = value;
                    NotifyPropertyChanged(old, value, "SixthTriggerCameraDelayTime");
                }
                
            }
        }

        /// <summary>
        /// Slot six's light-off delay.
        /// </summary>
        [DataMember]
        [Attr.Description("第六次曝光延时关闭光源时间，毫秒")]
        [DisplayName("延时关闭光源")]
        [Category("曝光6")]
        [OrderIndex(523)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		public virtual int SixthLightControllerCloseDelayTime
        {
            get { return mSixthLightControllerCloseDelayTime; }
            set
            {
                if(mSixthLightControllerCloseDelayTime != value)
                {
                    int old = mSixthLightControllerCloseDelayTime;
                    mSixthLightControllerCloseDelayTime = value;
                    NotifyPropertyChanged(old, value, "SixthLightControllerCloseDelayTime");
                }
                
            }
        }
		
		/// <summary>
		/// Slot seven's exposure time. Slot seven is the last slot, which matches
		/// MAX_SUPPORT_EXPOSURE_COUNT.
		/// </summary>
		[DataMember]
        [Category("曝光7")]
        [System.ComponentModel.Description("第七次曝光时间, 微秒")]
        [DisplayName("曝光时间")]
        [OrderIndex(530)]

        public virtual double SeventhExposureValue
        {
            get { return mSeventhExposureValue; }
            set
            {
                if(mSeventhExposureValue != value)
                {
                    double old = mSeventhExposureValue;
                    mSeventhExposureValue = value;
                    NotifyPropertyChanged(old, value, "SeventhExposureValue");
                }
                
            }
        }

        /// <summary>
        /// Slot seven's white balance text.
        /// </summary>
        [DataMember]
        [Category("曝光7")]
        [System.ComponentModel.Description("第七次曝光白平衡比， R100, G100, B100, RGB分别表示红，绿，蓝通道，后面的数字100表示平衡比")]
        [DisplayName("白平衡比")]
        [OrderIndex(531)]
        public virtual string SeventhBalanceWhiteRatio
        {
            get { return mSeventhBalanceWhiteRatio; }
            set
            {
                if(mSeventhBalanceWhiteRatio != value)
                {
                    string old = mSeventhBalanceWhiteRatio;
                    mSeventhBalanceWhiteRatio = value;
                    NotifyPropertyChanged(old, value, "SeventhBalanceWhiteRatio");
                }
                
            }
        }

        /// <summary>
        /// Slot seven's camera trigger delay.
        /// </summary>
        [DataMember]
        [Attr.Description("第七次曝光延时拍照，毫秒")]
        [DisplayName("曝光延时拍照")]
        [Category("曝光7")]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		[OrderIndex(532)]
        public virtual int SeventhTriggerCameraDelayTime
        {
            get { return mSeventhTriggerCameraDelayTime; }
            set
            {
                if(mSeventhTriggerCameraDelayTime != value)
                {
                    int old = mSeventhTriggerCameraDelayTime;
                    mSeventhTriggerCameraDelayTime = value;
                    NotifyPropertyChanged(old, value, "SeventhTriggerCameraDelayTime");
                }
                
            }
        }

        /// <summary>
        /// Slot seven's light-off delay. This is the last per-slot property.
        /// </summary>
        [DataMember]
        [Attr.Description("第七次曝光延时关闭光源时间，毫秒")]
        [DisplayName("延时关闭光源")]
        [Category("曝光7")]
        [OrderIndex(533)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		public virtual int SeventhLightControllerCloseDelayTime
        {
            get { return mSeventhLightControllerCloseDelayTime; }
            set
            {
                if(mSeventhLightControllerCloseDelayTime != value)
                {
                    int old = mSeventhLightControllerCloseDelayTime;
                    mSeventhLightControllerCloseDelayTime = value;
                    NotifyPropertyChanged(old, value, "SeventhLightControllerCloseDelayTime");
                }
            }
        }
		

        /// <summary>
        /// Number of exposures the step should take. It is the only property here whose setter
        /// filters and limits the value it is given.
        /// </summary>
        [DataMember]
        [Attr.Description("最多曝光次数")]
        [DisplayName("曝光次数")]
        [Category("Data")]
        [OrderIndex(450)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
		public virtual int MaxExposureCount
        {
            get { return mMaxExposureCount; }
            set
            {
                // A negative request is ignored, with no error and no notification. For example,
                // setting -1 while the count is 3 leaves it at 3, while setting 0 is accepted.
                if (mMaxExposureCount != value && value >= 0)
                {
                    int old = mMaxExposureCount;
                    // The value is clamped to MAX_SUPPORT_EXPOSURE_COUNT. For example, setting 9
                    // stores 7, and setting 5 stores 5.
                    mMaxExposureCount = Math.Min(MAX_SUPPORT_EXPOSURE_COUNT, value);//固定最大曝光7次
                    NotifyPropertyChanged(old, value, "MaxExposureCount");
                }
              
            }
        }

        #region cstor

        /// <summary>
        /// The parameterless constructor passes the number 3 to the base constructor. Clone relies
        /// on this constructor to create the copy before filling it in.
        /// </summary>
        public RunVisionAlgorithmMultiExposureTaskFlowModuleProfile()
            : base(3)
        {
        }

        /// <summary>
        /// Passes the given type straight to the base constructor, which lets callers choose the
        /// type used by the base profile.
        /// </summary>
        public RunVisionAlgorithmMultiExposureTaskFlowModuleProfile(Type type)
            :base(type)
        {

        }

        #endregion


        #region implement from INodeCloneAble

        /// <summary>
        /// Copies settings from another profile into this one. The base part is always copied, and
        /// the multi-exposure part is copied only when the source is this class or a subclass of
        /// it.
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source leaves this profile completely untouched, including its base settings.
            if (obj == null)
                return;

            // The base settings are copied first, and the deepclone flag is passed only to this
            // base call. Every field copied below is a value type, an enum or an immutable string.
            base.CopyFrom(obj, deepclone);

            // If the source is a plain base profile, the checks fail and every slot-two to
            // slot-seven field here keeps its current value.
            if (obj is RunVisionAlgorithmMultiExposureTaskFlowModuleProfile)
            {
                var profile = obj as RunVisionAlgorithmMultiExposureTaskFlowModuleProfile;
				
				// The backing fields are assigned directly, so none of the setters run. No change
				// notifications are raised, and the comparisons in the setters are skipped.
				mSlaveExposureValue = profile.mSlaveExposureValue;
				mSlaveLightControllerStyle = profile.mSlaveLightControllerStyle;
				mSlaveBalanceWhiteRatio = profile.mSlaveBalanceWhiteRatio;
				mSlaveLightControlChannelIndex = profile.mSlaveLightControlChannelIndex;
				mSlaveLightControlDeviceName = profile.mSlaveLightControlDeviceName;
				mSlaveLightControllerCloseDelayTime = profile.mSlaveLightControllerCloseDelayTime;
				mSlaveTriggerCameraDelayTime = profile.mSlaveTriggerCameraDelayTime;

				mThirdExposureValue = profile.mThirdExposureValue;
				mThirdBalanceWhiteRatio = profile.mThirdBalanceWhiteRatio;
				mThirdLightControllerStyle = profile.mThirdLightControllerStyle;
				mThirdLightControlChannelIndex = profile.mThirdLightControlChannelIndex;
				mThirdLightControlDeviceName = profile.mThirdLightControlDeviceName;
				mThirdLightControllerCloseDelayTime = profile.mThirdLightControllerCloseDelayTime;
				mThirdTriggerCameraDelayTime = profile.mThirdTriggerCameraDelayTime;

				mFourthExposureValue = profile.mFourthExposureValue;
				mFourthBalanceWhiteRatio = profile.mFourthBalanceWhiteRatio;
				mFourthLightControllerStyle = profile.mFourthLightControllerStyle;
				mFourthLightControlChannelIndex = profile.mFourthLightControlChannelIndex;
				mFourthLightControlDeviceName = profile.mFourthLightControlDeviceName;
				mFourthLightControllerCloseDelayTime = profile.mFourthLightControllerCloseDelayTime;
				mFourthTriggerCameraDelayTime = profile.mFourthTriggerCameraDelayTime;

				// Slots five to seven copy only exposure, white balance and the two delays,
				// because those are the only fields they have.
				mFifthBalanceWhiteRatio = profile.mFifthBalanceWhiteRatio;
				mFifthExposureValue = profile.mFifthExposureValue;
				mFifthLightControllerCloseDelayTime = profile.mFifthLightControllerCloseDelayTime;
				mFifthTriggerCameraDelayTime = profile.mFifthTriggerCameraDelayTime;

				mSixthBalanceWhiteRatio = profile.mSixthBalanceWhiteRatio;
				mSixthExposureValue = profile.mSixthExposureValue;
				mSixthLightControllerCloseDelayTime = profile.mSixthLightControllerCloseDelayTime;
				mSixthTriggerCameraDelayTime = profile.mSixthTriggerCameraDelayTime;

				mSeventhBalanceWhiteRatio = profile.mSeventhBalanceWhiteRatio;
				mSeventhExposureValue = profile.mSeventhExposureValue;
				mSeventhLightControllerCloseDelayTime = profile.mSeventhLightControllerCloseDelayTime;
				mSeventhTriggerCameraDelayTime = profile.mSeventhTriggerCameraDelayTime;
				
				// The count is copied as a raw field. This carries over the source's stored value
				// exactly, without running the negative check or the clamp in the setter.
				mMaxExposureCount = profile.mMaxExposureCount;
            }
        }

        /// <summary>
        /// Builds a full copy by creating a new instance and then calling CopyFrom with deepclone
        /// set to true. A subclass that does not override Clone will get an instance of this class
        /// rather than its own type.
        /// </summary>
        public override INodeCloneAble Clone()
        {
            // Created through the parameterless constructor, so the copy starts from the base(3)
            // defaults before CopyFrom overwrites them.
            var p = new RunVisionAlgorithmMultiExposureTaskFlowModuleProfile();
            // The copy's fields are written directly by CopyFrom, so the new object raises no
            // notifications while it is being filled.
            p.CopyFrom(this,true);

            return p;
        }

        #endregion



        /// <summary>
        /// Adds nothing of its own and only forwards to the base. None of the extra exposure or
        /// light fields are checked or adjusted here.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
        }

        /// <summary>
        /// Produces the runnable module for this profile. A custom type name takes priority, and
        /// the fixed default module type is used otherwise.
        /// </summary>
        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            // A null or empty CustomModuleTypeName skips the custom path entirely and goes
            // straight to the default.
            if (!string.IsNullOrEmpty(CustomModuleTypeName))
            {
                // The lookup does not throw, and it ignores the case of the name. A name that is
                // not assembly-qualified is only searched for in the calling assembly and the core
                // library, and when no type is found, execution falls through to the default.
                Type t = Type.GetType(CustomModuleTypeName, false,true);
                if (t != null)
                {
                    try
                    {
                        // The custom type needs a constructor that accepts this profile. If the
                        // created object is not an AbstractTaskFlowModuleBase, the as-cast yields
                        // null, and that null is returned without trying the default.
                        return Activator.CreateInstance(t, this) as AbstractTaskFlowModuleBase;
                    }
                    catch (Exception ex)
                    {
                        // Construction failures, such as a missing matching constructor, are only
                        // logged as a warning with the type name and exception text. The method
                        // then continues to the default module.
                        LoggerFactory.GetLogger(GetType()).Warnf(
                            "GenerateTaskFlowModule(5), name:'{0}', exception:{1}", CustomModuleTypeName, ex.ToString());
                    }
                }
            }

            // Falls back to the base overload, giving it the module assembly name and the full
            // name of the multi-exposure module type.
            return GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Vision.RunVisionAlgorithmMultiExposureTaskFlowModule");
        }


    }
}
