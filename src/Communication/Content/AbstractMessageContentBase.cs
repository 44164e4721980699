/*
 * Base class for one field of a message's data area. It holds a name, a remark, format flags and a
 * byte length, raises change notifications that bubble up to a parent descriptor, and stamps a
 * modification time on each change. Subclasses define their payload as public properties, and
 * reflection over those properties, sorted by the field detail objects, drives the flattened
 * property list, the comma text encoding and decoding, and size measurement. A shared set of
 * static Read/Write methods converts integers, floats and fixed-width strings to and from byte
 * buffers while honouring swap and network-order flags, and protected instance wrappers pass the
 * object's own DataFmt to them. Each read or write advances a ref offset, so consecutive calls
 * walk a buffer in sequence.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// 一个数据区的内容项实体
    ///       约束:但凡继承本抽象类的非抽象类内部成员全部都为原子类型(不能存在AbstractProtocolContentClazz类型声明)
    ///            原子类型包含int,ushort,abc,short,uint;且转换方法具有对应的ReadXXX()/WriteXXX()方法
    ///            string类/array[n]数组类的类型视为特定的测量处理方法,Int/UInt/Float/Double/Long类型会自动注册原子类型对应大小的数据长度
    /// </summary>
    /// 
    [Serializable]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public abstract class AbstractMessageContentBase : ZentetoFieldToPropertyTypeDescriptor,
        Base.IZentetoNotifyPropertyValueChanged,
        System.ComponentModel.INotifyPropertyChanged,
        ICheckAndInitialize, // 自定义的初始化方法
        IJsonDecoder, IJsonEncoder,
        ICommaDecoder, ICommaEncoder
    {
        #region Property properties field

        /// <summary>
        /// Backing store for Name, empty by default. The constructor, CopyFrom and TryJsonDecode
        /// write it directly rather than through the setter, so those paths neither run the access
        /// check nor raise a notification.
        /// </summary>
        private string mName = string.Empty;
        /// <summary>
        /// 名称
        /// </summary>
        /// 
        /// 
        [DataMember]
        [DisplayName("StringResources.Language.NodeName")]
        [Category("Design")]
        [XmlAttribute]
        [OrderIndex(120)]
        [DefaultSize(0)]
        [System.ComponentModel.DesignOnly(true)]
        [JsonIgnore]
        [Attr.Required]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual string Name
        {
            get { return mName; }
            set
            {
                // The access check and the notification run only when the value really changes, so
                // assigning the same string does nothing. The check comes before the assignment,
                // so if it throws, the old value stays in place.
                if (mName != value)
                {
                    CheckThrowAccessException("Name");
                    var oldValue = mName;
                    mName = value;
                    // NotifyPropertyChanged takes its property name from CallerMemberName, so here
                    // it reports "Name" along with the old and new strings.
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Backing store for Remark. Like mName, it is written directly by the constructors,
        /// CopyFrom and TryJsonDecode.
        /// </summary>
        private string mRemark = string.Empty;
        /// <summary>
        /// 描述
        /// </summary>
        [DataMember]
        [DisplayName("StringResources.Language.NodeRemark")]
        [Category("Design")]
        [XmlAttribute]
        [OrderIndex(122)]
        [DefaultSize(0)]
        [Attr.DesignOnly(true)]
        [JsonIgnore]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual string Remark
        {
            get { return mRemark; }
            set
            {
                // Same pattern as Name: compare, check access, assign, then notify with the old
                // and new values.
                if (mRemark != value)
                {
                    CheckThrowAccessException("Remark");
                    var oldValue = mRemark;
                    mRemark = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// 数据格式
        /// </summary>
        /// 
        /// 
        [DataMember]
        [DisplayName("StringResources.Language.DataFmt")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [Category("Design")]
        [XmlAttribute]
        [OrderIndex(105)]
        [DefaultSize(0)]
        [Attr.DesignOnly(true)]
        [JsonIgnore]
        [Attr.Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual EnumCommunicateDataFormat DataFmt
        {
            get { return mDataFmt; }
            set
            {
                // The comparison is on the whole flags value, so adding or removing any single
                // flag counts as a change and triggers the access check and the notification.
                if (mDataFmt != value)
                {
                    CheckThrowAccessException("DataFmt");
                    var oldValue = mDataFmt;
                    mDataFmt = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Declared byte length of the content, 2 unless a constructor supplies another value. The
        /// four-argument constructor rejects zero or negative sizes, while the 1 to 2000 bound is
        /// carried only as metadata on the property. ToString, ConvertTypeToString and the
        /// single-value case of ToValuePropertiesList all report this number.
        /// </summary>
        private int mContentByteCount = 2;
        /// <summary>
        /// 字节数
        /// </summary>
        [DataMember]
        [Description("数据长度, 单位为字节")]
        [DisplayName("StringResources.Language.ContentByteCount")]
        [Category("Design")]
        [XmlAttribute]
        [JsonIgnore]
        [OrderIndex(110)]
        [DefaultSize(0)]
        [System.ComponentModel.DesignOnly(true)]
        [Attr.IntRange(Min = 1, Max = 2000)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual int ContentByteCount
        {
            get { return mContentByteCount; }
            set
            {
                if (mContentByteCount != value)
                {
                    CheckThrowAccessException("ContentByteCount");
                    var oldValue = mContentByteCount;
                    mContentByteCount = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// 配置修改时间戳
        /// </summary>
        [Category("Design")]
        [XmlIgnore]
        [IgnoreDataMember]
        [OrderIndex(126)]
        [DefaultSize(0)]
        [Attr.ReadOnly(true, true)]
        [Ignore]
        [JsonIgnore]
        public virtual long UpdateTimeTicks { get; private set; }



        /// <summary>
        /// Backing store for DataFmt. Every protected Read/Write wrapper passes this value as the
        /// format flags, so changing it changes the byte order and string handling of all later
        /// reads and writes made through those wrappers.
        /// </summary>
        private EnumCommunicateDataFormat mDataFmt;

        /// <summary>
        /// Subscriber list that binary serialization leaves out, so a deserialized copy starts with
        /// no handlers. That is why it is invoked with ?.Invoke. The explicit add/remove accessors
        /// below expose this field as the PropertyChanged event.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// Stamps UpdateTimeTicks before raising anything, so every handler, including those
        /// reached through the parent chain, already sees the new modification time. The args
        /// object carries the property name together with the old and new values.
        /// </summary>
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            ResetUpdateTimeTicks();
            this.NotifyPropertyValueChangedEventHandler(this,new Model.Args.ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }


        /// <summary>
        /// Delivers a change first to this object's own subscribers. It then hands the same sender
        /// and args to the parent descriptor when that parent implements the notify interface, so a
        /// change can climb the parent chain while keeping the object that actually changed as the
        /// sender.
        /// </summary>
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            _propertyChanged?.Invoke(sender, e); // 当前对象的属性变更事件.

            // 触发父对象的事件
            if (this.GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
                (this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
        }
        #endregion



        /// <summary>
        /// Constructor chain: the parameterless form uses the Default format and a size of 2 bytes.
        /// Every form ends in the four-argument constructor, which is the only one that validates
        /// the size.
        /// </summary>
        public AbstractMessageContentBase() : this(EnumCommunicateDataFormat.Default) { }
        public AbstractMessageContentBase(EnumCommunicateDataFormat data_format) : this(data_format, 2) { }
        protected AbstractMessageContentBase(EnumCommunicateDataFormat data_format, int data_size) : this(string.Empty, string.Empty, data_format, data_size) { }

        protected AbstractMessageContentBase(string name, string remark, EnumCommunicateDataFormat data_format, int data_size)
        {
            // The size is validated before any field is set. For example, data_size 0 or -4 throws
            // ArgumentOutOfRangeException, while 1 is accepted.
            if (data_size <= 0) throw new ArgumentOutOfRangeException("the data_size must be larger than zero");
            mDataFmt = data_format;
            mContentByteCount = data_size;
            mName = name;
            mRemark = remark;
        }

        /// <summary>
        /// 拷贝构造方法
        /// </summary>
        /// <param name="other"></param>
        public AbstractMessageContentBase(AbstractMessageContentBase other) : this()
        {
            // this() has already set the defaults: the Default format, 2 bytes, and an empty name
            // and remark. CopyFrom then overwrites them. A null other leaves those defaults in
            // place, because CopyFrom returns false without copying.
            this.CopyFrom(other, true); // 执行深度拷贝.
        }



        /// <summary>
        /// Adds nothing to the descriptor base's behaviour. ConvertTypeFromString calls it with a
        /// null parent on each instance it creates.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
        }

        public virtual bool CopyFrom(AbstractMessageContentBase obj,bool deepclone)
        {
            // Returns false and copies nothing for null. The fields are assigned directly rather
            // than through the properties, so no access check runs, no change event fires, and the
            // source's UpdateTimeTicks is kept instead of being restamped.
            if (obj == null) return false;
            //
            this.mDataFmt = obj.mDataFmt;
            this.mContentByteCount = obj.mContentByteCount;
            //
            this.mName = obj.mName;
            this.mRemark = obj.mRemark;

            //
            this.UpdateTimeTicks = obj.UpdateTimeTicks;

            // Only a deep clone also runs the descriptor base's CopyFrom. TryJsonDecode passes
            // false, so at this level only the fields above are copied.
            if (deepclone)
                base.CopyFrom(obj);
            return true;
        }

        public virtual AbstractMessageContentBase Clone()
        {
            // There is no generic copy here: unless a subclass overrides Clone, calling it throws
            // NotImplementedException with the runtime type's full name in the message.
            throw new NotImplementedException(GetType().FullName + " can't be clone...");
        }


        /// <summary>
        /// 重新设置最后修改时间
        /// </summary>
        public virtual void ResetUpdateTimeTicks() { UpdateTimeTicks = DateHelper.UtcNow.Ticks; }
        /// <summary>
        /// 取得最后修改日期
        /// </summary>
        /// <returns></returns>
        public virtual string UpdateDateTimeString() { return DateHelper.ToStringFromTicksEpoch(UpdateTimeTicks, "yy-MM-dd HH:mm:ss.fff"); }



        public override string ToString()
        {
            // Produces the type name, the format and the size. For example, a 4-byte subclass
            // named SomeContent with the Default format gives "SomeContent,Default,4Bytes". A
            // combination of flags prints as names joined by ", ", so the text can contain more
            // than two commas.
            return string.Format("{0},{1},{2}Bytes", this.GetType().Name, this.DataFmt.ToString(), this.ContentByteCount);
        }

        #region Property list

        /// <summary>
        /// 回原子Property属性列表(忽略BIT属性;特别是常量化属性值或容量能够直接计算情况),
        /// 一般需要下一步计算每个属性的容量值,然后获取经过计算后的属性列表,内部色会排序(order增加)
        /// </summary>
        public virtual void ToValuePropertiesList(ref List<ZentetoFieldAttributeDetail> list)
        {
            // Reads the logged-in user once from the UserManager singleton and hands it to every
            // field detail built in this call. The method appends to list and never clears it, so
            // results from several calls accumulate in the caller's list.
            IUserPermission loginuser = SingletonUtils<UserManager>.Instance().LoginUser; // 当前修改的用户

            List<ZentetoFieldAttributeDetail> tmplist = new List<ZentetoFieldAttributeDetail>();
            // Walks every public instance property of the runtime type, inherited base properties
            // included. Any property whose detail reports DesignOnly or Ignore is dropped before
            // sorting.
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                ZentetoFieldAttributeDetail pd = new ZentetoFieldAttributeDetail(this, p, null, loginuser);

                if (pd.DesignOnly || pd.Ignore)
                {
                    continue; // 配置态的属性
                }
                pd.BitOffset = -1; // 用于计算排序依据,得到BIT位后,CantLambdaMessageContent类型对同order对象会排序到一起,方便处理
                tmplist.Add(pd);
            }
            tmplist.Sort(); // 排序列表属性(SortPropertyDescriptor->CategoryAttribute,OrderIndexAttribute)

            foreach (var pd in tmplist)
            {
                if (pd.DesignOnly || pd.Ignore) continue;

                // A property whose type is itself a message content is expanded recursively. The
                // nested object's non-empty Name and Remark replace the entry's alias and remark,
                // and then the nested object's own value list decides whether this entry is kept
                // or replaced by its children.
                if (typeof(AbstractMessageContentBase).IsAssignableFrom(pd.PropertyType))
                {
                    AbstractMessageContentBase obj = pd.Value as AbstractMessageContentBase;
                    if (!string.IsNullOrEmpty(obj.Name)) pd.AliasName = obj.Name;
                    if (!string.IsNullOrEmpty(obj.Remark)) pd.Remark = obj.Remark;
                    List<ZentetoFieldAttributeDetail> templist = new List<ZentetoFieldAttributeDetail>();
                    obj.ToValuePropertiesList(ref templist);
                    if (templist.Count == 1)
                    {//只有一个属性直接使用模型获取索引,可用于IntBit类型,此时认为属性只存在一个值,可以桥接(name,remark)
                        // The single-value case keeps the outer property and sizes it from the
                        // nested object. For example, a nested content that exposes one value and
                        // has ContentByteCount 4 yields one entry with DefaultSize 4.
                        pd.DefaultSize = obj.ContentByteCount;
                        list.Add(pd);
                    }
                    else if (templist.Count > 1)
                    {
                        // With several values, the nested entries take the place of the parent
                        // entry, in their own sorted order. With none, nothing at all is added for
                        // that property.
                        list.AddRange(templist);
                    }
                }
                else
                {
                    // Plain properties are appended as they are, so the final list follows the
                    // sorted order with nested contents flattened in place.
                    list.Add(pd);
                }
            }
        }
        #endregion
        /// <summary>
        /// 序列化数据
        /// </summary>
        /// <returns></returns>
        public virtual byte[] ToBinaryBuffer()
        {
            byte[] result = null;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                // BinaryFormatter writes the whole object graph, including subclass fields, so
                // every reachable type must be marked Serializable. The event handler field is
                // skipped because of its NonSerialized attribute.
                bf.Serialize(ms, this);
                ms.Seek(0, SeekOrigin.Begin); // 重置指针.不做判断,因为此处的ms必然有东西的.
                result = ms.GetBuffer();
                ms.Close();
            }
            return result;
        }



        #region 内容类数据长度=字节数

        /// <summary>
        /// 自动计算数据对象长度
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static int MeasureClazzDataLength(Type t)
        {
            // A DefaultSize declared on the type itself wins outright. The properties are summed
            // only when that value is 0 or less.
            int size = DefaultSizeAttribute.GetValue(t);
            if (size > 0) return size;

            PropertyInfo[] pie = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            int length = 0;
            // Each property adds its attribute-derived length when that length is positive.
            // Otherwise, a class-typed property that is not a string or an array is measured
            // recursively, and anything else adds 0. For example, properties measured at 2 and 4,
            // plus a nested class whose type declares DefaultSize 8, give 14.
            foreach (PropertyInfo pi in pie)
            {
                size = DefaultSizeAttribute.MeasureLength(pi);// 优先取属性值,避免递归调用该步骤判读
                if (size > 0 && size <= Int32.MaxValue)
                    length += size;
                else if (pi.PropertyType.IsClass && !pi.PropertyType.IsEnum && !pi.PropertyType.Equals(typeof(string)) && !pi.PropertyType.IsArray)
                    length += MeasureClazzDataLength(pi.PropertyType);
            }
            // A type with no measurable properties yields 0.
            return length;
        }



        #endregion

        #region 数据包编码格式
        //1,2,3,0,1,1,AJDJSD90QRW,
        /// <summary>
        /// 逗号编码
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public virtual bool TryCommaEncode(out string buffer)
        {
            // Same user lookup as ToValuePropertiesList, but here no property is filtered out, so
            // properties marked DesignOnly or Ignore are written too.
            IUserPermission loginuser = SingletonUtils<UserManager>.Instance().LoginUser; // 当前修改的用户

            StringBuilder result = new StringBuilder();

            List<ZentetoFieldAttributeDetail> tmplist = new List<ZentetoFieldAttributeDetail>();
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                ZentetoFieldAttributeDetail pd = new ZentetoFieldAttributeDetail(this, p, null, loginuser);
                tmplist.Add(pd);
            }
            tmplist.Sort(); // 排序列表属性(SortPropertyDescriptor->CategoryAttribute,OrderIndexAttribute)
            // The output starts with the short type name, followed by ", value" for each property
            // in sorted order, and a null value leaves an empty field. For example, two properties
            // holding 1 and 2.5 give "SomeContent, 1, 2.5". Values are formatted with the current
            // culture, and a flags enum combination prints as "A, B", which TryCommaDecode
            // regroups.
            result.Append(this.GetType().Name);
            foreach (var pd in tmplist)
            {
                if (pd.Value == null)
                    result.Append(", ");
                else
                    result.AppendFormat(", {0}", pd.Value);
            }
            buffer = result.ToString();
            // Always reports success, with the text in buffer.
            return true;
        }
        public virtual bool TryCommaDecode(string buffer)
        {
            // Fields are located purely by comma position, so a value that itself contains a
            // comma, other than a flags enum combination, spreads over several items and shifts
            // every field after it.
            string[] items = buffer.Split(',');
            if (items == null || items.Length == 0) throw new ArgumentNullException("Input buffer:'" + buffer + "' have no split by comma ");
            // The first item must match the short or full type name, ignoring case and surrounding
            // spaces. Otherwise false is returned and no property is touched.
            if (string.Compare(this.GetType().Name, items[0].Trim(), true) != 0 && string.Compare(this.GetType().FullName, items[0].Trim(), true) != 0)
                return false;
            IUserPermission loginuser = SingletonUtils<UserManager>.Instance().LoginUser; // 当前修改的用户

            List<ZentetoFieldAttributeDetail> tmplist = new List<ZentetoFieldAttributeDetail>();
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                ZentetoFieldAttributeDetail pd = new ZentetoFieldAttributeDetail(this, p, null, loginuser);
                tmplist.Add(pd);
            }
            tmplist.Sort(); // 排序列表属性(SortPropertyDescriptor->CategoryAttribute,OrderIndexAttribute)

            // Items are consumed from index 1 in the same sorted property order the encoder uses.
            // When the items run out, the remaining properties keep their values, and any items
            // left over after the last property are ignored.
            int idx = 1;
            foreach (var pd in tmplist)
            {
                if (idx >= items.Length) break;
                // For an enum property, the items that follow are folded into its text while each
                // one is a defined name of that enum, matched case-sensitively, and they are
                // rejoined with ", ". For example, the items "Read" and " Write" for a flags
                // property become "Read, Write".
                string text = items[idx++].Trim();
                while (pd.PropertyType.IsEnum && idx < items.Length && Enum.IsDefined(pd.PropertyType, items[idx].Trim())) text += ", " + items[idx++].Trim(); // [Flags]枚举以", "连接各标志
                // A read-only property still consumes its items before being skipped, so later
                // fields stay aligned with their properties.
                if (!pd.GetPropertyInfo().CanWrite) continue;
                // Enum text goes through Enum.Parse, which accepts comma-joined flag names and
                // numbers. Everything else goes through Convert.ChangeType with the current
                // culture. An empty field throws FormatException for a numeric property, while for
                // a string property it sets "" rather than null.
                pd.Value = pd.PropertyType.IsEnum ? Enum.Parse(pd.PropertyType, text) : Convert.ChangeType(text, pd.PropertyType);
            }
            return true;
        }
        /// <summary>
        /// JSON 编码
        /// </summary>
        /// <returns></returns>
        public virtual bool TryJsonEncode(out string buffer)
        {
            // 默认序列化机制
            buffer = JsonConvert.SerializeObject(this, new JsonSerializerSettings(){ MissingMemberHandling= Newtonsoft.Json.MissingMemberHandling.Ignore, NullValueHandling = NullValueHandling.Ignore, TypeNameHandling= TypeNameHandling.All });
            // TypeNameHandling.All embeds $type metadata for the object and its nested objects,
            // and null members are omitted. Name, Remark, DataFmt, ContentByteCount and
            // UpdateTimeTicks carry JsonIgnore, so the JSON holds only the other public members.
            return true;
        }
        /// <summary>
        /// JSON 解释
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public virtual bool TryJsonDecode(string buffer)
        {
            // 默认序列化机制
            var item = JsonConvert.DeserializeObject(buffer, this.GetType(), new JsonSerializerSettings() { MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore, NullValueHandling = NullValueHandling.Ignore, TypeNameHandling = TypeNameHandling.None}) as AbstractMessageContentBase;
            // Deserialization builds a fresh instance of the runtime type rather than filling this
            // object. A null result, such as from the JSON literal null, returns false and leaves
            // this object untouched.
            if (item == null) return false;
            // The JSON never carries the base fields, so the fresh item first receives this
            // object's values. CopyFrom below then writes them back unchanged, which leaves Name,
            // Remark, DataFmt and ContentByteCount as they were while UpdateTimeTicks becomes the
            // current time.
            item.mDataFmt = this.mDataFmt;
            item.mContentByteCount = this.mContentByteCount;
            //
            item.mName = this.mName;
            item.mRemark = this.mRemark;

            //
            item.UpdateTimeTicks = DateHelper.UtcNow.Ticks;
            // With deepclone false, this class's CopyFrom copies only the base fields and the
            // timestamp. Any decoded subclass data reaches this instance only through overrides of
            // CopyFrom.
            this.CopyFrom(item,false);
            return true;
        }
        #endregion



        /// <summary>
        /// 转换方法
        /// </summary>
        /// <returns></returns>
        public virtual string ConvertTypeToString()
        {
            // Same text as ToString without the Bytes suffix. ConvertTypeFromString reads back
            // only the part before the first comma.
            return string.Format("{0},{1},{2}", this.GetType().Name, this.DataFmt.ToString(), this.ContentByteCount);
        }

        /// <summary>
        /// 转换方法(创建的临时对象必然要执行一下CheckAndInitialize()方法了!)
        /// </summary>
        /// <returns></returns>
        public static AbstractMessageContentBase ConvertTypeFromString(string stringValue)
        {
            // Null or empty text gives null rather than throwing.
            if (string.IsNullOrEmpty(stringValue)) return null;
            string matchClazzName = stringValue;

            // Keeps only the text before the first comma, so "SomeContent,Default,4" is looked up
            // as "SomeContent". The format and size that follow are discarded, and the new object
            // gets its constructor defaults. A comma at position 0 leaves the whole string as the
            // lookup key.
            int idx = stringValue.IndexOf(",");
            if (idx > 0)
                matchClazzName = stringValue.Substring(0, idx); // 兼容耦合的情况

            // The short-name lookup runs before the full-name lookup, so a registered short name
            // takes precedence.
            var clazzType = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().GetByName(matchClazzName);
            if (clazzType == null)
                clazzType = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().GetByFullName(matchClazzName);
            if (clazzType != null)
            {
                // Activator.CreateInstance needs a public parameterless constructor and throws
                // MissingMethodException otherwise. A created object that is not a message content
                // makes the cast yield null, which is returned without initialization.
                AbstractMessageContentBase obj = Activator.CreateInstance(clazzType) as AbstractMessageContentBase;
                if (obj != null)
                    obj.CheckAndInitialize(null);
                return obj;
            }

            return null; // 无法解释的类型,当前程序中可能未定义的这个对象类型
        }

        #region 辅助读写原子方法
        /// <summary>
        /// Instance wrappers: each one forwards to the static overload of the same name with this
        /// object's DataFmt, so a subclass reads its payload in its own configured byte order.
        /// </summary>
        protected virtual ushort ReadWord(byte[] buffer, ref int offset, int count)
        {
            return ReadWord(buffer, ref offset, count, DataFmt);
        }
        protected virtual int ReadWord(byte[] buffer, ref int offset, int count, out ushort value)
        {
            return ReadWord(buffer, ref offset, count, out value, DataFmt);
        }
        protected virtual int ReadInt(byte[] buffer, ref int offset, int count)
        {
            return ReadInt(buffer, ref offset, count, DataFmt);
        }
        protected virtual uint ReadUint(byte[] buffer, ref int offset, int count)
        {
            return ReadUint(buffer, ref offset, count, DataFmt);
        }
        protected virtual float ReadFloat(byte[] buffer, ref int offset, int count)
        {
            return ReadFloat(buffer, ref offset, count, DataFmt);
        }
        protected virtual int ReadInt(byte[] buffer, ref int offset, int count, out uint value)
        {
            return ReadInt(buffer, ref offset, count, out value, DataFmt);
        }
        protected virtual long ReadLong(byte[] buffer, ref int offset, int count)
        {
            return ReadLong(buffer, ref offset, count, DataFmt);
        }
        protected virtual double ReadDouble(byte[] buffer, ref int offset, int count)
        {
            return ReadDouble(buffer, ref offset, count, DataFmt);
        }
        protected virtual int ReadDouble(byte[] buffer, ref int offset, int count, out double value)
        {
            return ReadDouble(buffer, ref offset, count, out value, DataFmt);
        }
        protected virtual int ReadLong(byte[] buffer, ref int offset, int count, out long value)
        {
            return ReadLong(buffer, ref offset, count, out value, DataFmt);
        }

        /// <summary>
        /// The write wrappers follow the same pattern. Each returns the number of bytes written and
        /// advances offset by that amount.
        /// </summary>
        protected virtual int WriteWord(byte[] buffer, ref int offset, ushort value)
        {
            return WriteWord(buffer, ref offset, value, DataFmt);
        }
        protected virtual int WriteInt(byte[] buffer, ref int offset, int value)
        {
            return WriteInt(buffer, ref offset, value, DataFmt);
        }
        protected virtual int WriteUint(byte[] buffer, ref int offset, uint value)
        {
            return WriteUint(buffer, ref offset, value, DataFmt);
        }
        protected virtual int WriteFloat(byte[] buffer, ref int offset, float value)
        {
            return WriteFloat(buffer, ref offset, value, DataFmt);
        }
        protected virtual int WriteLong(byte[] buffer, ref int offset, long value)
        {
            return WriteLong(buffer, ref offset, value, DataFmt);
        }
        protected virtual int WriteDouble(byte[] buffer, ref int offset, double value)
        {
            return WriteDouble(buffer, ref offset, value, DataFmt);
        }



        /// <summary>
        /// The string wrappers also pass DataFmt. For strings, those flags also select trimming,
        /// space substitution and stopping at a terminator.
        /// </summary>
        protected virtual string ReadString(byte[] buffer, ref int offset, int data_size)
        {
            return ReadString(buffer, ref offset, data_size, DataFmt);
        }
        protected virtual void WriteString(string value, byte[] buffer, ref int offset, int data_size)
        {
            WriteString(value, buffer, ref offset, data_size, DataFmt);
        }

        #endregion


        #region 读取静态方法定义
        /// <summary>
        /// The swap test comes first: WordSwap or SwapOrder reverses the two bytes before
        /// conversion, NetworkOrder goes to NetworkBitConverter, and otherwise BitConverter uses
        /// the host byte order. For example, bytes 12 34 at offset with WordSwap become the array
        /// 34 12, which on a little-endian host is 0x1234. offset then moves on by 2.
        /// </summary>
        public static UInt16 ReadWord(byte[] buffer, ref int offset, int count, EnumCommunicateDataFormat fmt)
        {
            UInt16 result = 0;
            if ((fmt & EnumCommunicateDataFormat.WordSwap) == EnumCommunicateDataFormat.WordSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                result = BitConverter.ToUInt16(new byte[] { buffer[offset + 1], buffer[offset] }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                result = NetworkBitConverter.ToUInt16(buffer, offset);
            }
            else
            {
                result = BitConverter.ToUInt16(buffer, offset);
            }
            offset += sizeof(UInt16);
            return result;
        }

        /// <summary>
        /// Signed counterpart of ReadWord, with the same flag precedence and a 2-byte advance.
        /// </summary>
        public static Int16 ReadShort(byte[] buffer, ref int offset, int count, EnumCommunicateDataFormat fmt)
        {
            Int16 result = 0;
            if ((fmt & EnumCommunicateDataFormat.WordSwap) == EnumCommunicateDataFormat.WordSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                result = BitConverter.ToInt16(new byte[] { buffer[offset + 1], buffer[offset] }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                result = NetworkBitConverter.ToInt16(buffer, offset);
            }
            else
            {
                result = BitConverter.ToInt16(buffer, offset);
            }
            offset += sizeof(Int16);
            return result;
        }

        /// <summary>
        /// Out-parameter form: it rejects count below 2, stores the result in value, and returns
        /// the 2 bytes consumed instead of the value. count is the caller's remaining byte count
        /// and is compared only with 2, so if the array itself is shorter, the conversion or the
        /// indexing throws.
        /// </summary>
        public static int ReadWord(byte[] buffer, ref int offset, int count, out UInt16 value, EnumCommunicateDataFormat fmt)
        {
            if (count < 2) throw new ArgumentOutOfRangeException("ReadWord() buffer count:" + count + " < min size:" + 2);
            if ((fmt & EnumCommunicateDataFormat.WordSwap) == EnumCommunicateDataFormat.WordSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = BitConverter.ToUInt16(new byte[] { buffer[offset + 1], buffer[offset] }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = (UInt16)NetworkBitConverter.ToInt16(buffer, offset);
            }
            else
            {
                value = BitConverter.ToUInt16(buffer, offset);
            }
            offset += 2;
            return 2;
        }

        /// <summary>
        /// Requires count of at least 4. IntSwap or SwapOrder exchanges the bytes inside each
        /// 16-bit half while keeping the halves in place. For example, bytes 01 02 03 04 are
        /// converted as 02 01 04 03, which on a little-endian host is 0x03040102. Returns the value
        /// and advances offset by 4.
        /// </summary>
        public static int ReadInt(byte[] buffer, ref int offset, int count, EnumCommunicateDataFormat fmt)
        {
            if (count < 4) throw new ArgumentOutOfRangeException("ReadInt() buffer count:" + count + " < min size:" + 4);
            Int32 value = 0;
            if ((fmt & EnumCommunicateDataFormat.IntSwap) == EnumCommunicateDataFormat.IntSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = BitConverter.ToInt32(new byte[] { buffer[offset + 1], buffer[offset], buffer[offset + 3], buffer[offset + 2] }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = NetworkBitConverter.ToInt32(buffer, offset);
            }
            else
            {
                value = BitConverter.ToInt32(buffer, offset);
            }
            offset += 4;
            return value;

        }

        /// <summary>
        /// Unsigned twin of ReadInt, with the same count check and swap rules. The network branch
        /// casts the signed result to unsigned, which keeps the bit pattern unchanged.
        /// </summary>
        public static UInt32 ReadUint(byte[] buffer, ref int offset, int count, EnumCommunicateDataFormat fmt)
        {
            if (count < 4) throw new ArgumentOutOfRangeException("ReadInt() buffer count:" + count + " < min size:" + 4);
            UInt32 value = 0;
            if ((fmt & EnumCommunicateDataFormat.IntSwap) == EnumCommunicateDataFormat.IntSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = BitConverter.ToUInt32(new byte[] { buffer[offset + 1], buffer[offset], buffer[offset + 3], buffer[offset + 2] }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = (UInt32)NetworkBitConverter.ToInt32(buffer, offset);
            }
            else
            {
                value = BitConverter.ToUInt32(buffer, offset);
            }
            offset += 4;
            return value;

        }



        /// <summary>
        /// Applies the same 4-byte swap rules as ReadInt to an IEEE single. The bytes are reordered
        /// before conversion, so the float is rebuilt from the reordered bit pattern.
        /// </summary>
        public static float ReadFloat(byte[] buffer, ref int offset, int count, EnumCommunicateDataFormat fmt)
        {
            if (count < 4) throw new ArgumentOutOfRangeException("ReadFloat() buffer count:" + count + " < min size:" + 4);
            float value = 0.0f;
            if ((fmt & EnumCommunicateDataFormat.IntSwap) == EnumCommunicateDataFormat.IntSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = BitConverter.ToSingle(new byte[] { buffer[offset + 1], buffer[offset], buffer[offset + 3], buffer[offset + 2] }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = NetworkBitConverter.ToSingle(buffer, offset);
            }
            else
            {
                value = BitConverter.ToSingle(buffer, offset);
            }
            offset += 4;
            return value;
        }



        /// <summary>
        /// Out form of the 32-bit read: the value is decoded as signed and then cast, which keeps
        /// the bits, and the method returns 4, the number of bytes consumed.
        /// </summary>
        public static int ReadInt(byte[] buffer, ref int offset, int count, out UInt32 value, EnumCommunicateDataFormat fmt)
        {
            if (count < 4) throw new ArgumentOutOfRangeException("ReadInt() buffer count:" + count + " < min size:" + 4);
            if ((fmt & EnumCommunicateDataFormat.IntSwap) == EnumCommunicateDataFormat.IntSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = (UInt32)BitConverter.ToInt32(new byte[] { buffer[offset + 1], buffer[offset], buffer[offset + 3], buffer[offset + 2] }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = (UInt32)NetworkBitConverter.ToInt32(buffer, offset);
            }
            else
            {
                value = (UInt32)BitConverter.ToInt32(buffer, offset);
            }
            offset += 4;
            return 4;

        }

        /// <summary>
        /// Out form of ReadFloat, with the same checks and swap order. It returns 4.
        /// </summary>
        public static int ReadFloat(byte[] buffer, ref int offset, int count, out float value, EnumCommunicateDataFormat fmt)
        {
            if (count < 4) throw new ArgumentOutOfRangeException("ReadFloat() buffer count:" + count + " < min size:" + 4);
            if ((fmt & EnumCommunicateDataFormat.IntSwap) == EnumCommunicateDataFormat.IntSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = BitConverter.ToSingle(new byte[] { buffer[offset + 1], buffer[offset], buffer[offset + 3], buffer[offset + 2] }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = NetworkBitConverter.ToFloat(buffer, offset);
            }
            else
            {
                value = BitConverter.ToSingle(buffer, offset);
            }
            offset += 4;
            return 4;

        }



        /// <summary>
        ///  16 位= 2 个 BYTE = 2 个 WORD ， 长整型数的四个字节被按低位优先的顺序且按高位优先的顺序排列
        ///  第二个字节， 接着是第一个字节， 第四个字节， 接着是第三个字节，依此类推
        ///  例如数据 123456789用 HEX 表示为： 075BCD15 被排序如下： 5BCD 15 07
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="fmt"></param>
        /// <returns></returns>
        public static long ReadLong(byte[] buffer, ref int offset, int count, EnumCommunicateDataFormat fmt)
        {
            // Requires count of at least 8. LongSwap or SwapOrder exchanges the bytes in each of
            // the four 16-bit words, so bytes 01 02 03 04 05 06 07 08 are converted as 02 01 04 03
            // 06 05 08 07. Advances offset by 8.
            if (count < 8) throw new ArgumentOutOfRangeException("ReadLong() buffer count:" + count + " < min size:" + 8);
            Int64 value = 0;
            if ((fmt & EnumCommunicateDataFormat.LongSwap) == EnumCommunicateDataFormat.LongSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = BitConverter.ToInt64(new byte[] { buffer[offset + 1], buffer[offset],
                                                          buffer[offset+ 3], buffer[offset+ 2],
                                                          buffer[offset+ 5], buffer[offset+ 4],
                                                          buffer[offset+ 7], buffer[offset+ 6],
                }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = NetworkBitConverter.ToInt64(buffer, offset);
            }
            else
            {
                value = BitConverter.ToInt64(buffer, offset);
            }
            offset += 8;
            return value;
        }

        public static UInt64 ReadULong(byte[] buffer, ref int offset, int count, EnumCommunicateDataFormat fmt)
        {
            // Unsigned 64-bit version of ReadLong, with the same check and the same byte
            // reordering.
            if (count < 8) throw new ArgumentOutOfRangeException("ReadLong() buffer count:" + count + " < min size:" + 8);
            UInt64 value = 0;
            if ((fmt & EnumCommunicateDataFormat.LongSwap) == EnumCommunicateDataFormat.LongSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = BitConverter.ToUInt64(new byte[] { buffer[offset + 1], buffer[offset],
                                                           buffer[offset+ 3], buffer[offset+ 2],
                                                           buffer[offset+ 5], buffer[offset+ 4],
                                                           buffer[offset+ 7], buffer[offset+ 6],
                }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = NetworkBitConverter.ToUInt64(buffer, offset);
            }
            else
            {
                value = BitConverter.ToUInt64(buffer, offset);
            }
            offset += 8;
            return value;
        }


        public static double ReadDouble(byte[] buffer, ref int offset, int count, EnumCommunicateDataFormat fmt)
        {
            // Double read using the 64-bit swap rules. The reordering happens on the raw bytes
            // before BitConverter rebuilds the value.
            if (count < 8) throw new ArgumentOutOfRangeException("ReadDouble() buffer count:" + count + " < min size:" + 8);
            double value = 0.0;
            if ((fmt & EnumCommunicateDataFormat.LongSwap) == EnumCommunicateDataFormat.LongSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = BitConverter.ToDouble(new byte[] { buffer[offset + 1], buffer[offset],
                                                           buffer[offset+ 3], buffer[offset+ 2],
                                                           buffer[offset+ 5], buffer[offset+ 4],
                                                           buffer[offset+ 7], buffer[offset+ 6],
                }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = NetworkBitConverter.ToDouble(buffer, offset);
            }
            else
            {
                value = BitConverter.ToDouble(buffer, offset);
            }
            offset += 8;
            return value;
        }



        public static int ReadLong(byte[] buffer, ref int offset, int count, out Int64 value, EnumCommunicateDataFormat fmt)
        {
            // Out form of ReadLong: it stores the value and returns 8, the number of bytes
            // consumed.
            if (count < 8) throw new ArgumentOutOfRangeException("ReadLong() buffer count:" + count + " < min size:" + 8);
            if ((fmt & EnumCommunicateDataFormat.LongSwap) == EnumCommunicateDataFormat.LongSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = BitConverter.ToInt64(new byte[] { buffer[offset + 1], buffer[offset],
                                                          buffer[offset+ 3], buffer[offset+ 2],
                                                          buffer[offset+ 5], buffer[offset+ 4],
                                                          buffer[offset+ 7], buffer[offset+ 6],
                }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = NetworkBitConverter.ToInt64(buffer, offset);
            }
            else
            {
                value = BitConverter.ToInt64(buffer, offset);
            }
            offset += 8;
            return 8;
        }

        public static int ReadDouble(byte[] buffer, ref int offset, int count, out double value, EnumCommunicateDataFormat fmt)
        {
            // Out form of ReadDouble. It stores the value and returns 8.
            if (count < 8) throw new ArgumentOutOfRangeException("ReadDouble() buffer count:" + count + " < min size:" + 8);
            if ((fmt & EnumCommunicateDataFormat.LongSwap) == EnumCommunicateDataFormat.LongSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                value = BitConverter.ToDouble(new byte[] { buffer[offset + 1], buffer[offset],
                                                           buffer[offset+ 3], buffer[offset+ 2],
                                                           buffer[offset+ 5], buffer[offset+ 4],
                                                           buffer[offset+ 7], buffer[offset+ 6],
                }, 0);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
            {
                value = NetworkBitConverter.ToDouble(buffer, offset);
            }
            else
            {
                value = BitConverter.ToDouble(buffer, offset);
            }
            offset += 8;
            return 8;
        }
        #endregion

        #region 静态写入方法定义


        public static int WriteWord(byte[] buffer, ref int offset, UInt16 value, EnumCommunicateDataFormat fmt)
        {
            // Mirror of ReadWord: with WordSwap or SwapOrder, the host-order bytes from
            // BitConverter are swapped before copying, so a little-endian host writes 0x1234 as 12
            // 34. The only bounds check is Array.Copy's own, which throws when the destination is
            // too short.
            if ((fmt & EnumCommunicateDataFormat.WordSwap) == EnumCommunicateDataFormat.WordSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                var tmpbuffer = BitConverter.GetBytes(value);
                // Pairwise swap loop, repeated in every writer: for each pair (j, j+1) of the
                // converted bytes, the two are exchanged. This inverts exactly what the swapped
                // read does, so a swapped write followed by a swapped read returns the original
                // value.
                for (int i = 0; i < tmpbuffer.Length / 2; i++)
                {
                    int j = i * 2;
                    var tmp = tmpbuffer[j];
                    tmpbuffer[j] = tmpbuffer[j + 1];
                    tmpbuffer[j + 1] = tmp;
                }
                Array.Copy(tmpbuffer, 0, buffer, offset, 2);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
                Array.Copy(NetworkBitConverter.GetBytes(value), 0, buffer, offset, 2);
            else
                Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 2);
            offset += 2;
            return 2;
        }
        public static int WriteShort(byte[] buffer, ref int offset, Int16 value, EnumCommunicateDataFormat fmt)
        {
            // Signed 16-bit writer, with the same swap and network rules as WriteWord.
            if ((fmt & EnumCommunicateDataFormat.WordSwap) == EnumCommunicateDataFormat.WordSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                var tmpbuffer = BitConverter.GetBytes(value);
                for (int i = 0; i < tmpbuffer.Length / 2; i++)
                {
                    int j = i * 2;
                    var tmp = tmpbuffer[j];
                    tmpbuffer[j] = tmpbuffer[j + 1];
                    tmpbuffer[j + 1] = tmp;
                }
                Array.Copy(tmpbuffer, 0, buffer, offset, 2);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
                Array.Copy(NetworkBitConverter.GetBytes(value), 0, buffer, offset, 2);
            else
                Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 2);
            offset += 2;
            return 2;
        }

        public static int WriteUint(byte[] buffer, ref int offset, UInt32 value, EnumCommunicateDataFormat fmt)
        {
            // The 32-bit writers swap the bytes inside each 16-bit half under IntSwap or
            // SwapOrder. For example, on a little-endian host GetBytes(0x03040102) gives 02 01 04
            // 03, which is written as 01 02 03 04, matching what ReadInt expects.
            if ((fmt & EnumCommunicateDataFormat.IntSwap) == EnumCommunicateDataFormat.IntSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                var tmpbuffer = BitConverter.GetBytes(value);
                for (int i = 0; i < tmpbuffer.Length / 2; i++)
                {
                    int j = i * 2;
                    var tmp = tmpbuffer[j];
                    tmpbuffer[j] = tmpbuffer[j + 1];
                    tmpbuffer[j + 1] = tmp;
                }
                Array.Copy(tmpbuffer, 0, buffer, offset, 4);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
                Array.Copy(NetworkBitConverter.GetBytes(value), 0, buffer, offset, 4);
            else
                Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 4);
            offset += 4;
            return 4;
        }
        public static int WriteInt(byte[] buffer, ref int offset, Int32 value, EnumCommunicateDataFormat fmt)
        {
            // Signed 32-bit counterpart of WriteUint. It returns 4.
            if ((fmt & EnumCommunicateDataFormat.IntSwap) == EnumCommunicateDataFormat.IntSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                var tmpbuffer = BitConverter.GetBytes(value);
                for (int i = 0; i < tmpbuffer.Length / 2; i++)
                {
                    int j = i * 2;
                    var tmp = tmpbuffer[j];
                    tmpbuffer[j] = tmpbuffer[j + 1];
                    tmpbuffer[j + 1] = tmp;
                }
                Array.Copy(tmpbuffer, 0, buffer, offset, 4);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
                Array.Copy(NetworkBitConverter.GetBytes(value), 0, buffer, offset, 4);
            else
                Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 4);
            offset += 4;
            return 4;
        }



        public static int WriteFloat(byte[] buffer, ref int offset, float value, EnumCommunicateDataFormat fmt)
        {
            // Float writer that applies the 32-bit swap rules to the IEEE bytes. It returns 4.
            if ((fmt & EnumCommunicateDataFormat.IntSwap) == EnumCommunicateDataFormat.IntSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                var tmpbuffer = BitConverter.GetBytes(value);
                for (int i = 0; i < tmpbuffer.Length / 2; i++)
                {
                    int j = i * 2;
                    var tmp = tmpbuffer[j];
                    tmpbuffer[j] = tmpbuffer[j + 1];
                    tmpbuffer[j + 1] = tmp;
                }
                Array.Copy(tmpbuffer, 0, buffer, offset, 4);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
                Array.Copy(NetworkBitConverter.GetBytes(value), 0, buffer, offset, 4);
            else
                Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 4);
            offset += 4;
            return 4;
        }
        public static int WriteLong(byte[] buffer, ref int offset, Int64 value, EnumCommunicateDataFormat fmt)
        {
            // The 64-bit writers swap each of the four byte pairs under LongSwap or SwapOrder, the
            // inverse of ReadLong's reordering, and return 8.
            if ((fmt & EnumCommunicateDataFormat.LongSwap) == EnumCommunicateDataFormat.LongSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                var tmpbuffer = BitConverter.GetBytes(value);
                for (int i = 0; i < tmpbuffer.Length / 2; i++)
                {
                    int j = i * 2;
                    var tmp = tmpbuffer[j];
                    tmpbuffer[j] = tmpbuffer[j + 1];
                    tmpbuffer[j + 1] = tmp;
                }
                Array.Copy(tmpbuffer, 0, buffer, offset, 8);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
                Array.Copy(NetworkBitConverter.GetBytes(value), 0, buffer, offset, 8);
            else
                Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 8);
            offset += 8;
            return 8;
        }
        public static int WriteLong(byte[] buffer, ref int offset, UInt64 value, EnumCommunicateDataFormat fmt)
        {
            // Unsigned overload that shares the WriteLong name; overload resolution selects it for
            // UInt64 arguments.
            if ((fmt & EnumCommunicateDataFormat.LongSwap) == EnumCommunicateDataFormat.LongSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                var tmpbuffer = BitConverter.GetBytes(value);
                for (int i = 0; i < tmpbuffer.Length / 2; i++)
                {
                    int j = i * 2;
                    var tmp = tmpbuffer[j];
                    tmpbuffer[j] = tmpbuffer[j + 1];
                    tmpbuffer[j + 1] = tmp;
                }
                Array.Copy(tmpbuffer, 0, buffer, offset, 8);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
                Array.Copy(NetworkBitConverter.GetBytes(value), 0, buffer, offset, 8);
            else
                Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 8);
            offset += 8;
            return 8;
        }
        public static int WriteDouble(byte[] buffer, ref int offset, double value, EnumCommunicateDataFormat fmt)
        {
            // Double writer using the 64-bit swap rules. It returns 8.
            if ((fmt & EnumCommunicateDataFormat.LongSwap) == EnumCommunicateDataFormat.LongSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                var tmpbuffer = BitConverter.GetBytes(value);
                for (int i = 0; i < tmpbuffer.Length / 2; i++)
                {
                    int j = i * 2;
                    var tmp = tmpbuffer[j];
                    tmpbuffer[j] = tmpbuffer[j + 1];
                    tmpbuffer[j + 1] = tmp;
                }
                Array.Copy(tmpbuffer, 0, buffer, offset, 8);
            }
            else if ((fmt & EnumCommunicateDataFormat.NetworkOrder) == EnumCommunicateDataFormat.NetworkOrder)
                Array.Copy(NetworkBitConverter.GetBytes(value), 0, buffer, offset, 8);
            else
                Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 8);
            offset += 8;
            return 8;
        }

        #endregion

        #region 静态读取String方法定义
        /// <summary>
        /// Reads up to data_size bytes as single-byte characters starting at offset, and advances
        /// offset past the bytes actually examined. The flags in fmt choose swapped pair order,
        /// stopping at a terminator, printable-only filtering, spaces in place of zero bytes, and
        /// trimming of the result.
        /// </summary>
        public static string ReadString(byte[] buffer, ref int offset, int data_size, EnumCommunicateDataFormat fmt)
        {
            int i = 0;  // 当前data长度
            // max_size = buffer.Length  - offset,从offset开始获取值
            int max_size = buffer.Length - offset;
            // A request that runs past the end of the buffer is logged and shortened. For example,
            // with a 10-byte buffer, offset 6 and data_size 8, only 4 bytes are read.
            if (data_size > max_size)// 溢出可用读取内容,减少容量
            {
                LoggerFactory.ForContext(nameof(AbstractMessageContentBase)).Warn("ReadStringSkipEmpty(1) offset:" + offset + ", data_size:" + data_size + ", max_size:" + max_size + ", buffer.Length:" + buffer.Length);
                data_size = max_size;
            }

            StringBuilder sb = new StringBuilder();

            /**
             *  (offset) 0             Top    -  Bottom   n        buffer.Length
             *            |              |                |         |
             *            |--------------|--------------- |---------|
             *            |-->  offset   |<---  max_size->|
             *            |              |<-----data_size----->|
             */
            EnumCommunicateDataFormat tmpfmt = EnumCommunicateDataFormat.Default;
            // SpaceReplaceLineChar turns on skipEmpty, which writes a space for each zero byte
            // instead of dropping it. It has no effect when ReadContinueString is also set,
            // because that option is tested first in both branches.
            tmpfmt = EnumCommunicateDataFormat.SpaceReplaceLineChar;
            bool skipEmpty = false;
            if ((fmt & tmpfmt) == tmpfmt)
                skipEmpty = true;

            // ReadContinueString stops at the first CR, LF or zero byte instead of reading the
            // whole field.
            tmpfmt = EnumCommunicateDataFormat.ReadContinueString;
            bool readContinueString = false;
            if ((fmt & tmpfmt) == tmpfmt)
                readContinueString = true;

            //
            tmpfmt = EnumCommunicateDataFormat.StringAutoTrimTabChars;
            // StringAutoTrimTabChars keeps only printable ASCII from 32 to 126 and drops every
            // other non-zero byte, including tabs and line breaks.
            bool autoTrimTabChars = false;
            if ((fmt & tmpfmt) == tmpfmt)
                autoTrimTabChars = true;


            if ((fmt & EnumCommunicateDataFormat.ReadStringSwap) == EnumCommunicateDataFormat.ReadStringSwap ||
                (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                // Swapped mode reads byte pairs with the second byte first, so data_size is halved
                // into a pair count, and an odd size loses its last byte. For example, the bytes B
                // A D C with data_size 4 read as "ABCD".
                data_size = data_size / 2;
                while (i++ < data_size)
                {
                    byte i1 = buffer[offset + 1];
                    byte i2 = buffer[offset];
                    offset += 2;
                    if (i1 != 0)
                    {
                        if (!autoTrimTabChars || (i1 > 31 && i1 < 127))
                            sb.Append(Convert.ToChar(i1));
                    }
                    if (i2 != 0)
                    {
                        if (!autoTrimTabChars || (i2 > 31 && i2 < 127))
                            sb.Append(Convert.ToChar(i2));
                    }

                    // In swapped mode, a pair is appended before the stop test, so reading stops
                    // after the pair that holds the terminator. A CR or LF byte is itself appended
                    // unless printable filtering removes it, and offset has already moved past
                    // that whole pair.
                    if (readContinueString)
                    {
                        if (i1 == 0x0D || i1 == 0x0A || i1 == 0 || i2 == 0x0D || i2 == 0x0A)
                            break;
                        else if (i2 == 0)
                            break;
                    }
                    else if (skipEmpty)
                    {
                        if (i1 == 0) sb.Append(' ');
                        if (i2 == 0) sb.Append(' ');
                    }
                }
            }
            else
            {
                // Straight mode examines one byte at a time, and the stop test runs before
                // appending, so a terminator never enters the text, although offset still advances
                // past it.
                while (i++ < data_size)
                {
                    byte i1 = buffer[offset];
                    offset++;
                    if (readContinueString && (i1 == 0x0D || i1 == 0x0A || i1 == 0)) break;

                    if (i1 != 0)
                    {
                        if (!autoTrimTabChars || (i1 > 31 && i1 < 127))
                            sb.Append(Convert.ToChar(i1));
                    }
                    else if (skipEmpty)
                    {
                        sb.Append(' ');
                    }
                }
            }

            /**
             *  Top    -  Bottom
             *   |        | 
             *   |________| 
             *  每个字节先判断ascii码的0~31属于控制字符(10为LF=/x0A,13为CR=/x0D,剩余常见可见字符
             */
            if ((fmt & EnumCommunicateDataFormat.StringAutoTrim) == EnumCommunicateDataFormat.StringAutoTrim)
                return sb.ToString().Trim();
            else
                return sb.ToString();
        }

        public static void WriteString(string value, byte[] buffer, ref int offset, int data_size, EnumCommunicateDataFormat fmt)
        {
            // WriteStringSwap or SwapOrder selects the swapped writer, and anything else selects
            // the straight one. No other string flag in fmt affects writing.
            if ((fmt & EnumCommunicateDataFormat.WriteStringSwap) == EnumCommunicateDataFormat.WriteStringSwap ||
               (fmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder)
            {
                WriteContinueStringWithSwap(value, buffer, ref offset, data_size);
            }
            else
            {
                WriteContinueString(value, buffer, ref offset, data_size);
            }
        }

        /// <summary>
        /// Writes value as a fixed-width ASCII field of data_size bytes. Shorter text is padded
        /// with spaces, longer text is cut to data_size, and null or empty writes all spaces. For
        /// example, "AB" with data_size 4 writes A, B and two spaces. Encoding.ASCII encodes
        /// characters outside ASCII as '?'.
        /// </summary>
        public static void WriteContinueString(string value, byte[] buffer, ref int offset, int data_size)
        {
            //max_size = buffer.Length  - offset,从offset开始获取值
            int max_size = buffer.Length - offset;
            // As in ReadString, a field that would run past the end of the buffer is logged and
            // shortened to the remaining length.
            if (data_size > max_size)// 溢出可用读取内容,减少容量
            {
                LoggerFactory.ForContext(nameof(AbstractMessageContentBase)).Warn("WriteContinueString(1) offset:" + offset + ", data_size:" + data_size + ", max_size:" + max_size + ", buffer.Length:" + buffer.Length);
                data_size = max_size;
            }

            StringBuilder sb = new StringBuilder(data_size);
            if (string.IsNullOrEmpty(value))
            {
                sb.Append(' ', data_size);
            }
            else
            {
                sb.Append(value);
                if (data_size > value.Length)
                    sb.Append(' ', data_size - value.Length);
            }

            byte[] data_bytes = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
            Array.Copy(data_bytes, 0, buffer, offset, data_size);
            // offset always advances by the possibly shortened data_size, not by the length of the
            // text.
            offset += data_size;
        }

        /// <summary>
        /// Swapped writer: characters are emitted two at a time in reversed order, so ReadString's
        /// swapped mode restores them. For example, "ABC" with data_size 4 gives B A, and the odd
        /// leftover is written as a space followed by C, producing "BA C", which reads back as "ABC
        /// " before any trimming.
        /// </summary>
        public static void WriteContinueStringWithSwap(string value, byte[] buffer, ref int offset, int data_size)
        {
            //max_size = buffer.Length  - offset,从offset开始获取值
            int max_size = buffer.Length - offset;
            if (data_size > max_size)// 溢出可用读取内容,减少容量
            {
                LoggerFactory.ForContext(nameof(AbstractMessageContentBase)).Warn("WriteContinueString(1) offset:" + offset + ", data_size:" + data_size + ", max_size:" + max_size + ", buffer.Length:" + buffer.Length);
                data_size = max_size;
            }

            StringBuilder sb = new StringBuilder(data_size);
            if (string.IsNullOrEmpty(value))
            {
                sb.Append(' ', data_size);
            }
            else
            {
                var chs = value.ToCharArray();
                // validCount caps the characters taken at data_size, so longer text is truncated
                // before swapping.
                var validCount = Math.Min(chs.Length, data_size);
                for (int i = 0; i < validCount / 2; i++)
                {// 把字符串转bytes进行交换位写入buffer
                    sb.Append(chs[i * 2 + 1]).Append(chs[i * 2]);
                }
                if (validCount % 2 > 0)
                {
                    sb.Append(' ').Append(chs[validCount - 1]);
                }
                // Any remaining room is padded with spaces, and the final copy takes exactly
                // data_size bytes of the built text.
                if (data_size > sb.Length)
                    sb.Append(' ', data_size - sb.Length);
            }

            byte[] data_bytes = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
            Array.Copy(data_bytes, 0, buffer, offset, data_size);
            offset += data_size;
        }
        #endregion
    }
}
