using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Vision;
using Zenteto.CommonModelLibrary.Users;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module.Vision
{
    /// <summary>
    /// 相机拍照(一次曝光)并运行视觉算法的流程配置: 相机、曝光和一号光源控制器
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("相机拍照视觉算法流程配置")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DisplayName("相机拍照视觉算法流程配置")]
    public class RunVisionAlgorithmTaskFlowModuleProfile : RunVisionAlgorithmTaskFlowModuleBaseProfile
    {
        private int mCameraID = 0;
        private double mExposureValue = 0;
        private string mBalanceWhiteRatio = string.Empty;
        private int mTriggerCameraDelayTime = 0;
        private string mLightControlDeviceName = string.Empty;
        private int mLightControlChannelIndex = -1;
        private CameraExposureStyle mLightControllerStyle = CameraExposureStyle.Exposure1;
        private int mLightControllerCloseDelayTime = 0;

        [DataMember]
        [Attr.Description("相机在相机设备中的序号")]
        [DisplayName("相机序号")]
        [Category("相机")]
        [OrderIndex(400)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual int CameraID
        {
            get { return mCameraID; }
            set
            {
                if (mCameraID != value)
                {
                    int old = mCameraID;
                    mCameraID = value;
                    NotifyPropertyChanged(old, value, "CameraID");
                }
            }
        }

        [DataMember]
        [Attr.Description("第一次曝光的曝光值")]
        [DisplayName("曝光值")]
        [Category("相机")]
        [OrderIndex(401)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual double ExposureValue
        {
            get { return mExposureValue; }
            set
            {
                if (mExposureValue != value)
                {
                    double old = mExposureValue;
                    mExposureValue = value;
                    NotifyPropertyChanged(old, value, "ExposureValue");
                }
            }
        }

        [DataMember]
        [Attr.Description("第一次曝光的白平衡比例")]
        [DisplayName("白平衡比例")]
        [Category("相机")]
        [OrderIndex(402)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual string BalanceWhiteRatio
        {
            get { return mBalanceWhiteRatio; }
            set
            {
                if (mBalanceWhiteRatio != value)
                {
                    string old = mBalanceWhiteRatio;
                    mBalanceWhiteRatio = value;
                    NotifyPropertyChanged(old, value, "BalanceWhiteRatio");
                }
            }
        }

        [DataMember]
        [Attr.Description("打开光源后触发相机的延时, 毫秒")]
        [DisplayName("触发相机延时")]
        [Category("相机")]
        [OrderIndex(403)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual int TriggerCameraDelayTime
        {
            get { return mTriggerCameraDelayTime; }
            set
            {
                if (mTriggerCameraDelayTime != value)
                {
                    int old = mTriggerCameraDelayTime;
                    mTriggerCameraDelayTime = value;
                    NotifyPropertyChanged(old, value, "TriggerCameraDelayTime");
                }
            }
        }

        [DataMember]
        [Attr.Description("第一次曝光关联的光源控制器设备名称")]
        [DisplayName("光源控制器名称")]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.ListMachineDeviceUITypeEditor,ZentetoCommonControlLibrary",
            typeof (System.Drawing.Design.UITypeEditor))]
        [Category("光源1")]
        [OrderIndex(410)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual string LightControlDeviceName
        {
            get { return mLightControlDeviceName; }
            set
            {
                if (mLightControlDeviceName != value)
                {
                    string old = mLightControlDeviceName;
                    mLightControlDeviceName = value;
                    NotifyPropertyChanged(old, value, "LightControlDeviceName");
                }
            }
        }

        [DataMember]
        [Attr.Description("第一次曝光光源控制器控制通道序号或者io控制序号, -1表示不存在或者禁止该光源")]
        [DisplayName("光源控制通道序号")]
        [Category("光源1")]
        [OrderIndex(411)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual int LightControlChannelIndex
        {
            get { return mLightControlChannelIndex; }
            set
            {
                if (mLightControlChannelIndex != value)
                {
                    int old = mLightControlChannelIndex;
                    mLightControlChannelIndex = value;
                    NotifyPropertyChanged(old, value, "LightControlChannelIndex");
                }
            }
        }

        [DataMember]
        [Attr.Description("一号光源在哪几次曝光时打开")]
        [DisplayName("一号光源控制方式")]
        [Editor(@"Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary",
            typeof (System.Drawing.Design.UITypeEditor))]
        [Category("光源1")]
        [OrderIndex(412)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual CameraExposureStyle LightControllerStyle
        {
            get { return mLightControllerStyle; }
            set
            {
                if (mLightControllerStyle != value)
                {
                    CameraExposureStyle old = mLightControllerStyle;
                    mLightControllerStyle = value;
                    NotifyPropertyChanged(old, value, "LightControllerStyle");
                }
            }
        }

        [DataMember]
        [Attr.Description("拍照后关闭光源的延时, 毫秒")]
        [DisplayName("关闭光源延时")]
        [Category("光源1")]
        [OrderIndex(413)]
        [Permission(UserRoleTypeEnum.Repairer | UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual int LightControllerCloseDelayTime
        {
            get { return mLightControllerCloseDelayTime; }
            set
            {
                if (mLightControllerCloseDelayTime != value)
                {
                    int old = mLightControllerCloseDelayTime;
                    mLightControllerCloseDelayTime = value;
                    NotifyPropertyChanged(old, value, "LightControllerCloseDelayTime");
                }
            }
        }

        #region cstor

        public RunVisionAlgorithmTaskFlowModuleProfile()
            : base()
        {
        }

        protected RunVisionAlgorithmTaskFlowModuleProfile(int maxtask_count)
            : base(maxtask_count)
        {
        }

        public RunVisionAlgorithmTaskFlowModuleProfile(Type type)
            : base(type)
        {
        }

        #endregion

        #region implement from INodeCloneAble

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
                return;

            base.CopyFrom(obj, deepclone);

            if (obj is RunVisionAlgorithmTaskFlowModuleProfile)
            {
                var profile = obj as RunVisionAlgorithmTaskFlowModuleProfile;
                mCameraID = profile.mCameraID;
                mExposureValue = profile.mExposureValue;
                mBalanceWhiteRatio = profile.mBalanceWhiteRatio;
                mTriggerCameraDelayTime = profile.mTriggerCameraDelayTime;
                mLightControlDeviceName = profile.mLightControlDeviceName;
                mLightControlChannelIndex = profile.mLightControlChannelIndex;
                mLightControllerStyle = profile.mLightControllerStyle;
                mLightControllerCloseDelayTime = profile.mLightControllerCloseDelayTime;
            }
        }

        public override INodeCloneAble Clone()
        {
            var p = new RunVisionAlgorithmTaskFlowModuleProfile();
            p.CopyFrom(this, true);
            return p;
        }

        #endregion

        public override AbstractTaskFlowModuleBase GenerateTaskFlowModule()
        {
            return GenerateTaskFlowModuleByCustomModule() ?? GenerateTaskFlowModule("ZentetoCommonDeviceCommunicate",
                "Zenteto.CommonDeviceCommunicate.Machine.TaskFlow.Module.Vision.RunVisionAlgorithmTaskFlowModule");
        }
    }
}
