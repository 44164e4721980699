/*
 * Holds the settings for an HTTP server connection: a port (80 by default), a text encoding and
 * the type name of a user-chosen handler class. The constructors give the profile the Web device
 * type, CopyFrom copies the three fields after the base copy, and Clone goes through the copy
 * constructor. The CustomImplConnection attribute names the connection class by type and assembly
 * strings. GetCommunicationMode reports CustomDevice, not Socket.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;
using System.Xml.Serialization;
using System.ComponentModel.Design.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
namespace Zenteto.CommonModelLibrary.Communication.Profile.Web
{
    [Serializable]
    [Description("HTTP服务器通讯配置信息")]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [CustomImplConnection("Zenteto.CommonDeviceCommunicate.Communicate.Stream.Web.HttpServerConnection", "ZentetoCommonDeviceCommunicate")]
    public class HttpServerProfile : AbstractCommunicationProfile, IUserDefineCustomClzzTypeName
    {
        private string mCustomClzzTypeName = string.Empty;
        private int mPort = 80;
        /// <summary>
        /// This field has no initializer, so it starts at the default value of EnumHttpEncoding.
        /// </summary>
        private EnumHttpEncoding mEncoding;

        public HttpServerProfile()
            : this(string.Empty, "")
        {
        }

        /// <summary>
        /// Passes EnumCommunicationDevice.Web to the base, so each HttpServerProfile starts with
        /// the Web device type.
        /// </summary>
        public HttpServerProfile(string name, string url = "")
            : base(name, EnumCommunicationDevice.Web)
        {
        }

        /// <summary>
        /// Builds a default profile and then deep-copies other's base fields and its three own
        /// fields.
        /// </summary>
        public HttpServerProfile(HttpServerProfile other)
            : this()
        {
            CopyFrom(other, true);
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            base.CopyFrom(obj, deepclone);
            // A source of another type still has its base fields copied above; the three fields
            // here then keep their current values.
            if (!(obj is HttpServerProfile))
            {
                return;
            }
            var s = obj as HttpServerProfile;

            // The fields are assigned directly, so the copy raises no change notifications.
            mPort = s.mPort;
            mEncoding = s.mEncoding;
            mCustomClzzTypeName = s.mCustomClzzTypeName;
        }

        public override INodeCloneAble Clone()
        {
            return new HttpServerProfile(this);
        }

        public override EnumCommunicationMode GetCommunicationMode()
        {
            // An HTTP server is reported as a custom device rather than as a socket connection.
            return EnumCommunicationMode.CustomDevice;
        }

        public override string ToShortDescription()
        {
            var builder = new StringBuilder();
            // Appends the protocol model between the base text and the closing parenthesis; the
            // port does not appear in this text.
            builder.Append("Http").Append("(").Append(base.ToShortDescription()).Append(Protocol.Model.ToString()).Append(",")
            .Append(")");
            return builder.ToString();
        }


        public override string ToString()
        {
            var builder = new StringBuilder();
            // Uses the runtime type name, so a subclass shows its own name in the text.
            builder.Append(GetType().Name).Append("(").Append(Name).Append(",").Append(DeviceType.ToString()).Append(",")
            .Append(Protocol.Model.ToString()).Append(",")
            .Append(")");
            return builder.ToString();
        }

        /// <summary>
        /// 获取和设置配置文件中用户自定义的对象；用于XML反序列化
        /// </summary>
        /// <remarks>只保存类型名称，特别声明的类型不予保存；并且只用于XML序列化与反序列化目的</remarks>
        [DataMember]
        [Attr.Description("选择自定义实现的处理类，方便客制化。")]
        [Category("Default"), DisplayName("StringResources.Language.CustomClzzTypeName")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListHttpServerDeviceConnectionUITypeEditor," + 
            "ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(310)]
        public virtual string CustomClzzTypeName { get { return mCustomClzzTypeName; } set { if (mCustomClzzTypeName != value) { var oldvalue = mCustomClzzTypeName; mCustomClzzTypeName = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("端口号")]
        [DisplayName("StringResources.Language.Port")]
        [Category("Data")]
        [OrderIndex(110)]
        public virtual int Port { get { return mPort; } set { if (mPort != value) { var oldvalue = mPort; mPort = value; NotifyPropertyChanged(oldvalue, value); } } }

        [DataMember]
        [XmlAttribute]
        [Description("编码")]
        [DisplayName("StringResources.Language.Encoding")]
        [Category("Data")]
        [OrderIndex(110)]
        public virtual EnumHttpEncoding Encoding { get { return mEncoding; } set { if (mEncoding != value) { var oldvalue = mEncoding; mEncoding = value; NotifyPropertyChanged(oldvalue, value); } } }
    }
}
