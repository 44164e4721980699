/*
 * Holds a route's mode, IP address and port as a serializable profile that can be edited in a
 * property grid. Each setter stores a new value only when it differs from the current one, then
 * raises a change notification with the property name, the old value and the new value. That
 * notification goes to local PropertyChanged subscribers first and is then passed to the parent
 * descriptor, so changes bubble up through nested profiles. CopyFrom and Clone write the fields
 * directly, so copying raises no notifications.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Timers;
using System.Xml.Serialization;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    /// <summary>
    /// 路由参数
    /// </summary>
    [Serializable]
    [ComVisible(true), DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class RouteProfile : ZentetoFieldToPropertyTypeDescriptor, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged, INetworkIpAddressProfile
    {
        public RouteProfile()
        {
        }
        /// <summary>
        /// A null source leaves this instance unchanged. Values are read through the source's
        /// getters but written straight into the fields, so no change events fire on the target.
        /// </summary>
        public virtual void CopyFrom(RouteProfile obj, bool deepclone)
        {
            if (obj == null)
                return;
            {
                RouteProfile srcobj = obj;
                mStyle = srcobj.Style;
                mIpAddress = srcobj.IpAddress;
                mRoutePort = srcobj.RoutePort;
            }
        }
        /// <summary>
        /// The clone starts with no PropertyChanged subscribers, because only the three values are
        /// copied.
        /// </summary>
        public virtual RouteProfile Clone()
        {
            RouteProfile clone = new RouteProfile();
            clone.CopyFrom(this, true);
            return clone;
        }

        /// <summary>
        /// Starts as an empty string rather than null, so a new instance formats and compares
        /// without a null address.
        /// </summary>
        private string mIpAddress = string.Empty;
        private EnumRouteModel mStyle;
        private int mRoutePort;

        [DataMember()]
        [DisplayName("StringResources.Language.RouteStyle")]
        [Category("Data")]
        [XmlAttribute]
        [OrderIndex(100)]
        public virtual EnumRouteModel Style
        {
            get { return mStyle; }
            set
            {
                if (mStyle != value)
                {
                    EnumRouteModel old = mStyle;
                    mStyle = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        [System.ComponentModel.Description("服务器ip地址")]
        [DisplayName("StringResources.Language.IpAddress")]
        [DataMember()]
        [XmlAttribute]
        [Category("Data")]
        [OrderIndex(101)]
        public virtual string IpAddress
        {
            get { return mIpAddress; }
            set
            {
                // The comparison ignores case, so changing "abc" to "ABC" keeps the old value and
                // raises no notification.
                if (string.Compare(mIpAddress, value, true) != 0)
                {
                    string old = mIpAddress;
                    mIpAddress = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        [System.ComponentModel.Description("配置路由端口")]
        [DisplayName("StringResources.Language.Port")]
        [DataMember()]
        [XmlAttribute]
        [Category("Data")]
        [OrderIndex(102)]
        public virtual int RoutePort
        {
            get { return mRoutePort; }
            set
            {
                if (mRoutePort != value)
                {
                    int old = mRoutePort;
                    mRoutePort = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        public override string ToString()
        {
            return string.Format("{0},{1}:{2}",Style,IpAddress,RoutePort);
        }


        /// <summary>
        /// The handler list is kept out of binary, XML and data-contract serialization, so
        /// subscribers are never persisted with the profile.
        /// </summary>
        [NonSerialized, XmlIgnore(), IgnoreDataMember()]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        /// <summary>
        /// CallerMemberName supplies the calling setter's property name, for example "RoutePort".
        /// </summary>
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            NotifyPropertyValueChangedEventHandler(this, new Model.Args.ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }
        /// <summary>
        /// The original sender is forwarded unchanged, so the parent's handlers see the object that
        /// actually changed. Nothing is forwarded if the parent does not implement
        /// IZentetoNotifyPropertyValueChanged.
        /// </summary>
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            _propertyChanged?.Invoke(sender, e);
            if (GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
                (GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
        }
    }

}
