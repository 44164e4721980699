/*
 * Holds the settings of an HTTP request profile: target URL, timeout, request method, content
 * type, encoding and an optional custom implementation type name. These are exposed as
 * data-contract, XML-attribute and property-grid values. The setters store a value and raise
 * NotifyPropertyChanged only when it differs from the current one. The copy constructor and Clone
 * go through CopyFrom, which copies the backing fields directly. The type names a connection class
 * through CustomImplConnection and reports CustomDevice as its mode.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Web
{
    /// <summary>
    /// [Http通讯]配置信息
    /// </summary>
    [DataContract]
    [ComVisible(true)]
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("HTTP网络通讯配置信息, 参考：IHttpRequestConnection")]
    [CustomImplConnection("Zenteto.CommonDeviceCommunicate.Communicate.Stream.Web.HttpRequestConnection",
        "ZentetoCommonDeviceCommunicate")]
    
    public class HttpRequestProfile : AbstractCommunicationProfile, IUserDefineCustomClzzTypeName, INetworkUrlAddressProfile
    {


        /// <summary>
        /// 指定自动以实现类型全命令名称
        /// </summary>
        [DataMember]
        [Attr.Description("选择自定义实现的处理类，方便客制化。")]
        [Category("Default")]
        [DisplayName("StringResources.Language.CustomClzzTypeName"),
            Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListHttpDeviceConnectionUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(310)]
        public virtual string CustomClzzTypeName
        {
            get => this.mCustomClzzTypeName;
            set
            {
                // Uses ordinal string equality, so a change in case alone counts as a change and
                // is notified. The property grid edits it through the named editor type.
                if (this.mCustomClzzTypeName != value)
                {
                    var oldvalue = this.mCustomClzzTypeName;
                    this.mCustomClzzTypeName = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 自定义实现类型全名称
        /// </summary>
        private string mCustomClzzTypeName = string.Empty;


        /// <summary>
        /// GET or POST 目标地址 POST的时候 查询字符串也是URL
        /// </summary>
        private string mUrl = string.Empty;

        /// <summary>
        /// 超时时间，单位毫秒 3000
        /// </summary>
        private int mTimeout = 3000;

        /// <summary>
        /// HTTP请求 方式  POST GET
        /// </summary>
        private EnumHttpMethod mHttpMethod;

        /// <summary>
        /// 默认 Form
        /// </summary>
        private EnumHttpContentType mContentType = EnumHttpContentType.Form;


        /// <summary>
        /// 编码
        /// </summary>
        private EnumHttpEncoding mEncoding;


        /// <summary>
        /// 指定相关事件容器
        /// </summary>
        [DataMember]
        [Category("StringResources.Language.Category_Events")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(5000), Attr.ReadOnly(true, true)]
        public override Communication.Events.StationEventContainer EventContainer
        {
            // An auto-property override: setting it raises no change notification, and the
            // attributes hide it from the grid and mark it read-only there.
            get;set;
        }


        /// <summary>
        /// 网络请求的url
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("请求网络地址")]
        [DisplayName("StringResources.Language.Url"), Category("Data")]
        [OrderIndex(110)]
        public virtual string Url
        {
            get => this.mUrl;
            set
            {
                // Exact ordinal comparison, so changing only the case of the URL stores it and
                // notifies listeners.
                if (this.mUrl != value)
                {
                    var oldvalue = this.mUrl;
                    this.mUrl = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 设置超时时间，单位毫秒，默认 3000
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("设置超时时间，单位毫秒，默认 3000")]
        [DisplayName("StringResources.Language.Timeout"), Category("Data")]
        [OrderIndex(112)]
        public virtual int Timeout
        {
            get => this.mTimeout;
            set
            {
                // Default 3000 ms; any int, including 0 or negative, is stored unchecked.
                if (this.mTimeout != value)
                {
                    var oldvalue = this.mTimeout;
                    this.mTimeout = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }




        /// <summary>
        /// 请求方式
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("请求方式")]
        [DisplayName("StringResources.Language.HttpMethod"), Category("Data")]
        [OrderIndex(110)]
        public virtual EnumHttpMethod HttpMethod
        {
            // The backing field has no initializer, so until set the method is the enum's zero
            // value.
            get => this.mHttpMethod;
            set
            {
                if (this.mHttpMethod != value)
                {
                    var oldvalue = this.mHttpMethod;
                    this.mHttpMethod = value;
                    NotifyPropertyChanged(oldvalue, value);
                }

            }
        }
        /// <summary>
        /// 内容格式
        /// </summary>

        [DataMember]
        [XmlAttribute]
        [Description("内容格式")]
        [DisplayName("StringResources.Language.ContentType"), Category("Data")]
        [OrderIndex(110)]
        public virtual EnumHttpContentType ContentType
        {
            // Starts as Form from the field initializer.
            get => this.mContentType;
            set
            {
                if (this.mContentType != value)
                {
                    var oldvalue = this.mContentType;
                    this.mContentType = value;
                    NotifyPropertyChanged(oldvalue, value);
                }

            }
        }


        /// <summary>
        /// 编码
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("编码")]
        [DisplayName("StringResources.Language.Encoding"), Category("Data")]
        [OrderIndex(110)]

        public virtual EnumHttpEncoding Encoding
        {
            // Like the method, the encoding starts at its enum's zero value when no initializer is
            // given.
            get => this.mEncoding;
            set
            {
                if (this.mEncoding != value)
                {
                    var oldvalue = this.mEncoding;
                    this.mEncoding = value;
                    NotifyPropertyChanged(oldvalue, value);
                }

            }
        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public HttpRequestProfile() : this(string.Empty, "")
        {

        }

        /// <summary>
        /// 指定名称和 服务器地址
        /// </summary>
        /// <param name="name"></param>
        public HttpRequestProfile(string name, string url="") : base(name, EnumCommunicationDevice.HTTP)
        {
            // The URL is written to the field directly, so constructing with a URL raises no
            // change notification.
            this.mUrl = url;
        }

        /// <summary>
        /// Runs the parameterless constructor, giving an empty URL, then overwrites all HTTP fields
        /// from other.
        /// </summary>
        public HttpRequestProfile(HttpRequestProfile other) : this()
        {
            this.CopyFrom(other, true);
        }

        /// <summary>
        /// 复制相关数据
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone"></param>
        public override void CopyFrom(Model.INodeCloneAble obj, bool deepclone)
        {
            // A null source leaves everything unchanged, including the base part.
            if (obj == null) return;
            // The base part is copied first; a source of another profile type stops after that,
            // and the HTTP fields keep their values.
            base.CopyFrom(obj, deepclone);
            if (obj is HttpRequestProfile)
            {
                HttpRequestProfile param = obj as HttpRequestProfile;
                // Direct field copies bypass the setters, so copying never raises change
                // notifications.
                mUrl = param.mUrl;
                this.mHttpMethod = param.mHttpMethod;
                this.mEncoding = param.mEncoding;
                this.mContentType = param.mContentType;
                this.mTimeout = param.mTimeout;
                this.mCustomClzzTypeName = param.mCustomClzzTypeName;
            }
        }
        public override Model.INodeCloneAble Clone()
        {
            // A clone is a new instance from the copy constructor, with deep cloning of the base
            // part requested.
            return new HttpRequestProfile(this);
        }

        public override EnumCommunicationMode GetCommunicationMode()
        {
            // Every HTTP profile reports CustomDevice, whatever its settings.
            return EnumCommunicationMode.CustomDevice;
        }

        public override string ToShortDescription()
        {
            StringBuilder sb = new StringBuilder();
            // Example: base text B, model M and URL u give "Http(BM,u)"; the base text and model
            // are joined without a separator.
            sb.Append("Http")
                .Append("(")
                .Append(base.ToShortDescription())
                .Append(this.Protocol.Model.ToString()).Append(",")
                .Append(this.mUrl)
                .Append(")");
            return sb.ToString();
        }
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            // Runtime type name, then name, device type, protocol model and URL, comma separated,
            // e.g. "HttpRequestProfile(Api,<device type>,<model>,u)".
            s.Append(this.GetType().Name)
                .Append("(").Append(this.Name)
                .Append(",").Append(this.DeviceType.ToString())
                .Append(",").Append(this.Protocol.Model.ToString())
                .Append(",").Append(this.mUrl)
                .Append(")");
            return s.ToString();
        }
    }
}
