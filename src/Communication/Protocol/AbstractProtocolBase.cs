using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.Logging;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Attr;
using System.Xml.Serialization;
using System.Reflection;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Protocol
{
#pragma warning disable CA1416 // 验证平台兼容性
	/// <summary>
	/// Base for stream protocols. It holds the protocol model, data format and vendor. It decodes
	/// byte segments into transfer messages and encodes messages back. It also round-trips its own
	/// settings as comma text or JSON.
	/// </summary>
	[Serializable()]
    [System.Runtime.InteropServices.ComVisible(true)]
    [DataContract()]
    [System.ComponentModel.TypeConverter(typeof(CommunicateProtocolTypeConverter))]
    public abstract class AbstractProtocolBase :
        ZentetoFieldToPropertyTypeDescriptor
        , IZentetoNotifyPropertyValueChanged
        , INotifyPropertyChanged
        , Zenteto.CommonModelLibrary.Communication.Protocol.Stream.IStreamProtocol
        , ICheckAndInitialize
        , IJsonDecoder
        , IJsonEncoder
    {
        #region Property or Method/Operator

        /// <summary>
        /// Not need notify the UI refresh
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [Attr.OrderIndex(10)]
        [Attr.NotEqual(Value = EnumCommunicationProtocolType.None)]
        [System.ComponentModel.Category("Design")]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]

        public virtual EnumCommunicationProtocolType Model
        {
            get
            {
                return this.mModel ;
            }
            set
            {
                if(this.mModel!= value){
                    var oldvalue = this.mModel ;
                    this.mModel= value;
                    // Listeners are notified only on a real change and get the old and new values;
                    // CallerMemberName supplies the property name.
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// Binary is the default; the parameterless constructor assigns it again, and every other
        /// constructor runs that one first.
        /// </summary>
        private EnumCommunicationProtocolType mModel = EnumCommunicationProtocolType.Binary;

		[DataMember()]
        [DisplayName("数据格式")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary",
                    typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("Design")]
        [XmlAttribute()]
        [Attr.OrderIndex(12)]
        [Attr.DefaultSize(0)]
        [Attr.DesignOnly(true)]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual EnumCommunicateDataFormat DataFmt
        {
            get
            {
                return this.mDataFmt;
            }
            set
            {
                if(this.mDataFmt != value)
                {
                    var oldvalue = this.mDataFmt;
                    this.mDataFmt = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        private EnumCommunicateDataFormat mDataFmt;

        [DataMember()]
        [DisplayName("设备供应商")]
        [System.ComponentModel.Category("Design")]
        [XmlAttribute()]
        [Attr.OrderIndex(13)]
        [Attr.DefaultSize(0)]
        [Attr.DesignOnly(true)]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual EnumDeviceVendorType VendorID
        {
            get
            {
                return this.mVendorID;
            }
            set
            {
                if (this.mVendorID != value)
                {
                    var oldvalue = this.mVendorID;
                    this.mVendorID = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        private EnumDeviceVendorType mVendorID;

        #region INotifyPropertyChanged
        /// <summary>
        /// Subscribers are excluded from binary and XML serialization, so they are never stored
        /// with the protocol settings.
        /// </summary>
        [NonSerialized()]
        [XmlIgnore()]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }
        #endregion
        
		#region Constructor
        public AbstractProtocolBase()
            :base()
        {
            this.mModel = EnumCommunicationProtocolType.Binary;
        }

        public AbstractProtocolBase(EnumCommunicationProtocolType p)
            :this()
        {
            // Backing fields are set directly, so no change notification fires during
            // construction.
            this.mModel = p;

        }

		public AbstractProtocolBase(EnumCommunicationProtocolType p, EnumCommunicateDataFormat data_fmt)
			: this()
		{
            this.mModel = p;
            this.mDataFmt = data_fmt;
		}

        public AbstractProtocolBase(EnumCommunicationProtocolType p, EnumCommunicateDataFormat data_fmt, EnumDeviceVendorType vendor)
            : this()
        {
            this.mModel = p;
            this.mDataFmt = data_fmt;
            this.mVendorID = vendor;
        }
        
        /// <summary>
        /// A null source leaves the defaults, because CopyFrom ignores null.
        /// </summary>
        public AbstractProtocolBase(AbstractProtocolBase other)
            : this()
        {
            this.CopyFrom(other, true);
        }

        public abstract AbstractProtocolBase Clone();

        /// <summary>
        /// Copies the three settings and the base state without raising change notifications; a
        /// null source is ignored and deepclone is not read here.
        /// </summary>
        public virtual void CopyFrom(AbstractProtocolBase other, bool deepclone)
        {
            if (null == other)
            {
                return;
            }

            this.mModel = other.mModel;
            this.mDataFmt = other.mDataFmt;
            this.mVendorID = other.mVendorID;
            base.CopyFrom(other);

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj_parent"></param>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
        }

        public override string ToString()
        {
            // The format matches ConvertTypeToString; a subclass MyProtocol with Model Binary
            // gives "MyProtocol, Binary".
            return string.Format("{0}, {1}", this.GetType().Name, this.Model);
        } 
		#endregion

        /// <summary>
        /// 验证 request 和 response是否匹配
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public bool PredicateMatch(AbstractTransferMessageBase request, AbstractTransferMessageBase response)
        {
            // A null request or response never matches; overrides of
            // OnPredicateMatchTransferMessage only see non-null pairs.
            if (null == request || null == response)
            {
                return false;
            }

            return OnPredicateMatchTransferMessage(request, response);
        }

        protected virtual bool OnPredicateMatchTransferMessage(AbstractTransferMessageBase request, AbstractTransferMessageBase response)
        {
            // The default rule is that a response answers the request carrying the same
            // SequenceID.
            if (request.SequenceID == response.SequenceID)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Writes the type name, then one ", value" field per visible public property in sorted
        /// order. A null value still writes an empty field so positions line up with
        /// TryCommaDecode. This always returns true.
        /// </summary>
        public virtual bool TryCommaEncode(out string buffer)
        {
            var user_permission = Utils.SingletonUtils<Zenteto.CommonModelLibrary.Users.UserManager>.Instance().LoginUser;
            StringBuilder sb = new StringBuilder();

            var format_list = new List<ZentetoFieldAttributeDetail>();
            foreach (var pi in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var detail = new ZentetoFieldAttributeDetail(this, pi, null, user_permission);
                if (detail.Visible)
                {
                    format_list.Add(detail);
                }
            }

            // The sort order fixes each field's position. TryCommaDecode builds the same list the
            // same way, and visibility depends on the logged-in user's permission at that moment.
            format_list.Sort();

            sb.Append(this.GetType().Name);
            foreach (var detail in format_list)
            {
                if (null == detail.Value)
                {
                    sb.Append(", ");
                    continue;
                }

                sb.AppendFormat(", {0}", detail.Value);
            }

            buffer = sb.ToString();

            return true;
        }

        public virtual bool TryCommaDecode(string buffer)
        {
            // A null buffer throws from Split before any check.
            string[] items = buffer.Split(new char[] { ',' });
            if (null == items || items.Length == 0)
            {
                throw new ArgumentNullException("Input buffer:'"+ buffer + "' have no split by comma ");
            }

            // The first field must equal the type's Name or FullName, ignoring case; otherwise
            // nothing is changed and false is returned.
            if (string.Compare(this.GetType().Name, items[0].Trim(), true) != 0
                && string.Compare(this.GetType().FullName, items[0].Trim(), true) != 0)
            {
                return false;
            }

            var user_permission = Utils.SingletonUtils<Zenteto.CommonModelLibrary.Users.UserManager>.Instance().LoginUser;
            var format_list = new List<ZentetoFieldAttributeDetail>();
            foreach (var pi in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var detail = new ZentetoFieldAttributeDetail(this, pi, null, user_permission);
                if (detail.Visible)
                {
                    format_list.Add(detail);
                }
            }

            format_list.Sort();

            // Field 1 onward maps to the sorted properties. Extra fields are ignored, and
            // properties beyond the last field keep their values.
            var i = 1;
            foreach (var detail in format_list)
            {
                if (i >= items.Length) break;

                var text = items[i++].Trim();
                // The index has already advanced, so skipping a read-only property keeps later
                // fields aligned with what TryCommaEncode wrote.
                if (!detail.GetPropertyInfo().CanWrite) continue;//如 ConvertTypeFromString, 只读属性不设置
                // Enum.Parse accepts a member name or numeric text. A value that cannot be parsed
                // or converted throws out of this method and leaves earlier properties already
                // set.
                detail.Value = detail.PropertyType.IsEnum ? Enum.Parse(detail.PropertyType, text) : Convert.ChangeType(text, detail.PropertyType);
            }

            return true;
        }

        public virtual bool TryJsonEncode(out string buffer)
        {
            buffer = Utils.SerializerHelper.ObjectToJson(this);
            return true;
        }

        /// <summary>
        /// Deserializes a fresh instance of the runtime type and initializes it, then copies its
        /// settings onto this object. Returns false when the result is not an AbstractProtocolBase.
        /// </summary>
        public virtual bool TryJsonDecode(string buffer)
        {
            AbstractProtocolBase obj = Utils.SerializerHelper.FromJson(this.GetType(), buffer) as AbstractProtocolBase;
            if (obj != null)
            {
                obj.CheckAndInitialize(null);
                this.CopyFrom(obj, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the filter rejects the segment, leaves nothing to parse, or anything
        /// throws. readlength reports bytes consumed and is 0 after an exception.
        /// </summary>
        public AbstractTransferMessageBase Decode(System.ArraySegment<byte> buffer, out int readlength)
        {
            AbstractTransferMessageBase result = null;

            int length = buffer.Count;
            int offset = buffer.Offset;

            try
            {
                // doFilter may move offset and shrink length to skip bytes; doParse sees only the
                // filtered window. If the filter returns false, readlength is whatever the filter
                // set.
                if (this.doFilter(buffer.Array, ref offset, ref length, out readlength) && length > 0)
                {
                    return this.doParse(buffer.Array, offset, length, ref readlength);
                }
            }catch(Exception ex)
            {
                readlength = 0;
                Zenteto.Logging.LoggerFactory.ForContext(this.GetType().Name).Warnf("Decode message, len:{0}, offset:{1}, '{2}', exception:{3}",
                    length, offset, BinaryUtil.ByteToHex(buffer.Array, offset, Math.Min(64, length)), ex.ToString());
            }
            return result;
        }
     
        /// <summary>
        /// By default the whole segment is accepted and counted as consumed.
        /// </summary>
        protected virtual bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = length;
            return true;
        }

        protected abstract AbstractTransferMessageBase doParse(byte[] buffer, int offset, int length, ref int readlength);

        /// <summary>
        /// Returns the number of bytes written. It returns 0 and logs when msg is null or length is
        /// 0. Only messages implementing IBinaryEncoder can be encoded; any other type throws
        /// NotImplementedException.
        /// </summary>
        public virtual int Encode(AbstractTransferMessageBase msg, byte[] buffer, ref int offset, int length)
        {
            if (null == msg || length == 0)
            {
                var logger = Zenteto.Logging.LoggerFactory.GetLogger(this.GetType());
                logger.Warnf("Encode(1), msg:{0} is null or length:{1} is 0", null == msg?"null":msg.GetType().Name, length);
                return 0;
            }


            if (msg is IBinaryEncoder)
            {
                return (msg as IBinaryEncoder).TryBinaryEncode(buffer, ref offset, length);
            }
            else
            {
                throw new NotImplementedException("Encode(" + this.GetType().Name + ") not implement for Protocol:" 
                    + this.Model + ", msg:" + msg.GetType().FullName);
            }
        }
        public virtual string ConvertTypeToString()
        {
            return string.Format("{0}, {1}", this.GetType().Name, this.Model);
        }
        /// <summary>
        /// Parses "ClassName, Model", for example "MyProtocol, Binary". The class is looked up by
        /// short name, then by full name. Returns null for empty text or an unknown class.
        /// </summary>
        public static AbstractProtocolBase ConvertTypeFromString(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                return null;
            }

            string className = stringValue;
            int i = stringValue.IndexOf(",");
            // A comma at index 0 is not treated as a separator, so the whole text is used as the
            // class name.
            if (i > 0)
            {
                className = stringValue.Substring(0, i);
            }
            Type converterType = Utils.SingletonUtils<CommunicateProtocolTypeConverterManager>.Instance().GetByName(className);
            if (null == converterType)
            {
                converterType = Utils.SingletonUtils<CommunicateProtocolTypeConverterManager>.Instance().GetByFullName(className);
            }

            if (null != converterType)
            {
                // Activator needs a public parameterless constructor.
                AbstractProtocolBase instance = Activator.CreateInstance(converterType) as AbstractProtocolBase;
                if(null!= instance)
                {
                    // Model is applied after initialization, so the value from the text is the
                    // last one written.
                    instance.CheckAndInitialize(null);

                    if (i > 0)
                    {
                        foreach (PropertyInfo pi in instance.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                        {
                            if (string.Compare(pi.Name, "Model", true) != 0) continue;
                            // Only the first field after the class name is used; an unknown enum
                            // name throws from Enum.Parse.
                            var args = stringValue.Substring(i + 1).Split(new char[] { ',' });
                            if (!pi.CanWrite || null == args) break;//如果 cannot write 或者 args为null
                            pi.SetValue(instance, Enum.Parse(pi.PropertyType, args[0].Trim()), null);//设置模式
                            break;
                        }
                    }
                }
                return instance;
            }
            return null;
        }

        public virtual bool IsPlcMode()
        {
            // The PLC range runs from Omron inclusive to ReservedForCNC exclusive and depends on
            // the enum's declared order.
            if (this.Model >= EnumCommunicationProtocolType.Omron
                && this.Model < EnumCommunicationProtocolType.ReservedForCNC)
            {
                return true;
            }
            return false;
        }

        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue
            , [CallerMemberName] string propertyName = "")
        {
            this.NotifyPropertyValueChangedEventHandler(this
                , new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }
        /// <summary>
        /// Raises this object's own event first, then forwards to the parent descriptor so changes
        /// bubble up the tree.
        /// </summary>
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            this._propertyChanged?.Invoke(sender, e);

            if (this.GetParentPropertyTypeDescriptor() is Base.IZentetoNotifyPropertyValueChanged)
            {
                (this.GetParentPropertyTypeDescriptor() as Base.IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
        #endregion
    }
}
