/*
 * Abstract communication profile for CNC devices, holding a custom connection type name, a
 * read-loop interval and a timeout. Setters raise NotifyPropertyChanged only on an actual change.
 * CopyFrom copies the base fields first and then sets these three through their backing fields, so
 * no notifications are raised. The constructors fix the device kind to CNC, GetCommunicationMode
 * reports Cnc, and the two text methods build their output from the base description, name, device
 * type and protocol model.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml;
using Zenteto.CommonModelLibrary.Model;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Drawing.Design;
using Zenteto.CommonModelLibrary.Attr;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Cnc
{
    /// <summary>
    /// CNC设备通讯配置类
    /// </summary>
    [Serializable]
    [DataContract]
    [Description("CNC设备通讯配置信息")]
    [ComVisible(true)]
    // 2、运行期资讯中属性面板收集
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractCncBaseCommunicateProfile : AbstractCommunicationProfile, IUserDefineCustomClzzTypeName
    {
        #region 业务属性
        private string mCustomClzzTypeName = string.Empty;
        [DataMember]
        [Attr.Description("选择自定义实现的处理类，方便客制化。")]
        [Category("Default")]
        [DisplayName("StringResources.Language.CustomClzzTypeName")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListCncDeviceConnectionUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(310)]
        public virtual string CustomClzzTypeName
        {
            get
            {
                return mCustomClzzTypeName;
            }
            set
            {
                // != on strings is an ordinal, case-sensitive comparison, so null and an empty
                // string count as different values and switching between them raises a
                // notification.
                if (mCustomClzzTypeName != value)
                {
                    string tmpOldValue = mCustomClzzTypeName;
                    mCustomClzzTypeName = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }

        //********** 设计，配置数据 属性 begin **********/
        private int mLoopReadInterval = 100;
        /// <summary>
        /// The interval is in milliseconds with a default of 100; no range is enforced, so 0 or
        /// negative values are stored as given.
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("循环读取间隔时间，默认100毫秒")]
        [DisplayName("StringResources.Language.LoopReadInterval")]
        [XmlAttribute]
        [OrderIndex(210)]
        public virtual int LoopReadInterval
        {
            get
            {
                return mLoopReadInterval;
            }
            set
            {
                if (mLoopReadInterval != value)
                {
                    int tmpOldValue = mLoopReadInterval;
                    mLoopReadInterval = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }


        private int mTimeout = 3000;
        /// <summary>
        /// The timeout is in milliseconds with a default of 3000, and like the interval it is
        /// stored without any range check.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("设置超时时间，单位毫秒，默认 3000")]
        [DisplayName("StringResources.Language.Timeout")]
        [Category("Data")]
        [OrderIndex(212)]
        public virtual int Timeout
        {
            get
            {
                return mTimeout;
            }
            set
            {
                if (mTimeout != value)
                {
                    int tmpOldValue = mTimeout;
                    mTimeout = value;
                    NotifyPropertyChanged(tmpOldValue, value);
                }
            }
        }

        #endregion

        #region 构造函数
        public AbstractCncBaseCommunicateProfile()
            : this(string.Empty)
        {

        }

        public AbstractCncBaseCommunicateProfile(string name)
            : base(name, EnumCommunicationDevice.CNC)
        {
        }

        public AbstractCncBaseCommunicateProfile(AbstractCncBaseCommunicateProfile other)
            : this()
        {
            // this() sets an empty name and the CNC device kind before CopyFrom overwrites the
            // fields from other.
            CopyFrom(other, true);
        }
        #endregion

        #region INodeCloneAble接口实现
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
                return;

            base.CopyFrom(obj, deepclone);

            // A source that is not a CNC profile still gets its base fields copied; only the three
            // CNC fields are skipped.
            if (!(obj is AbstractCncBaseCommunicateProfile))
                return;

            AbstractCncBaseCommunicateProfile sta = obj as AbstractCncBaseCommunicateProfile;
            // Direct field copies keep the copy from raising change notifications.
            this.mCustomClzzTypeName = sta.mCustomClzzTypeName;
            this.mLoopReadInterval = sta.mLoopReadInterval;
            this.mTimeout = sta.mTimeout;
        }
        #endregion

        #region 获取通讯模式
        public override EnumCommunicationMode GetCommunicationMode()
        {
            return EnumCommunicationMode.Cnc;
        }
        #endregion

        #region 显示信息
        public override string ToShortDescription()
        {
            StringBuilder sb = new StringBuilder();
            // With a base description "X" and protocol model "M", the result is "Cnc(XM,)",
            // because the base text and the model are appended with no separator between them.
            sb.Append("Cnc").Append("(").Append(base.ToShortDescription())
                .Append(this.Protocol.Model.ToString()).Append(",").Append(")");
            return sb.ToString();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // A profile named "Line1" with device type D and model "M" gives the type name
            // followed by "(Line1,D,M", and the text ends after the model.
            sb.Append(GetType().Name).Append("(").Append(this.Name).Append(",").Append(this.DeviceType.ToString()).Append(",")
                .Append(this.Protocol.Model.ToString());
            return sb.ToString();
        }
        #endregion
    }
}
