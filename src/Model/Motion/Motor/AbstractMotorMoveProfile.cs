/*
 * Lets motor move profiles, which are objects built on an abstract base that holds an axis number,
 * be picked, edited, copied and stored as text. The converter attached to the base class takes its
 * drop-down entries from the manager singleton's Dump() and lets a grid expand a profile's own
 * properties. It turns a profile into "TypeName, axis" text through ConvertTypeToString, and turns
 * that text back into a profile through ConvertTypeFromString. Parsing looks the type name up by
 * short name and then by full name, creates an instance, initializes it and only then applies the
 * axis. Axis changes raise the profile's PropertyChanged and are forwarded to a parent descriptor,
 * while the constructors, CopyFrom and ResetAxis write the field without any notification.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;

using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Base;
using System.Runtime.CompilerServices;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Model.Motion.Motor
{
    /// <summary>
    /// 马达类型管理
    /// </summary>
    public sealed class MotorMoveProfileTypeConverterManager: UserClazzTypeManager<MotorMoveProfileTypeConverterManager, AbstractMotorMoveProfile>
    {
        /// <summary>
        /// The private constructor stops other code from using new, so the manager is reached
        /// through the inherited static Instance(), as the converter and ConvertTypeFromString do.
        /// </summary>
        private MotorMoveProfileTypeConverterManager() { }
    }

    /// <summary>
    /// 马达类型转换器
    /// </summary>
    public class MotorMoveProfileTypeConverter : TypeConverter
    {
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Because GetStandardValuesSupported returns true, whatever the manager's Dump()
            // yields becomes the list of choices offered for a profile-typed property.
            return new StandardValuesCollection(MotorMoveProfileTypeConverterManager.Instance().Dump());
        }

        /// <summary>
        /// 是否写入类型转换字符串
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// 是否可以转换为类型转换字符串
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Reporting InstanceDescriptor support lets designer code serialization ask ConvertTo
            // for a constructor call that recreates the profile.
            return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// 从字符串构建对象
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string config = value as string;
            // Null, empty and non-string values go to the base TypeConverter, which throws
            // NotSupportedException for them.
            if (!string.IsNullOrEmpty(config))
            {
                var profile = AbstractMotorMoveProfile.ConvertTypeFromString(config);
                // A null result means the type name was not found, so the string falls back to the
                // base converter, which rejects it.
                return profile != null ? profile : base.ConvertFrom(context, culture, value);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// 对象转换为字符串
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            AbstractMotorMoveProfile profile = value as AbstractMotorMoveProfile;
            if (profile != null)
            {
                if (destinationType == typeof(string))
                {
                    // The text form is the one ConvertTypeFromString reads back, so the two
                    // methods must stay in step.
                    return profile.ConvertTypeToString();
                }
                if (destinationType == typeof(InstanceDescriptor))
                {
                    // This describes a call to the runtime type's constructor that takes an
                    // AbstractMotorMoveProfile, with the profile itself as the argument, so the
                    // rebuilt object copies from it through CopyFrom.
                    return new InstanceDescriptor(profile.GetType().GetConstructor(new Type[] { typeof(AbstractMotorMoveProfile) }), new object[] { profile });
                }
            }
            // Values that are not profiles, and destination types other than string and
            // InstanceDescriptor, are handled by the base behaviour.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// 对象ProperyGrid显示内容
        /// </summary>
        /// <param name="context"></param>
        /// <param name="value"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Returns the properties of the profile instance itself rather than those of the
            // declared type, so a grid shows the members of the actual subclass.
            return TypeDescriptor.GetProperties(value, attributes);
        }

        /// <summary>
        /// 是否支持显示属性
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// 是否支持从对象列表显示
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }


    /// <summary>
    /// 马达运动基本参数
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(MotorMoveProfileTypeConverter))]
    [System.ComponentModel.Description("马达运动基本参数")]
    public abstract class AbstractMotorMoveProfile : ZentetoFieldToPropertyTypeDescriptor, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Axis, which is written directly (with no change event) by the
        /// constructor, CopyFrom and ResetAxis.
        /// </summary>
        private UInt16 mAxis;

        /// <summary>
        /// 马达轴序号
        /// </summary>
        [DataMember]
        [Attr.Description("马达轴序号")]
        [Category("Motor")]
        [XmlAttribute]
        [OrderIndex(10)]
        public virtual UInt16 Axis
        {
            get { return mAxis; }
            set
            {
                // Assigning the current value raises nothing, and CallerMemberName supplies "Axis"
                // as the property name.
                if (mAxis != value)
                {
                    var oldvalue = mAxis;
                    mAxis = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public AbstractMotorMoveProfile() : this(0) { }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="axis">马达轴序号</param>
        public AbstractMotorMoveProfile(UInt16 axis)
        {
            mAxis = axis;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="other">对象</param>
        public AbstractMotorMoveProfile(AbstractMotorMoveProfile other) : this() { CopyFrom(other); }

        /// <summary>
        /// 拷贝副本
        /// </summary>
        /// <param name="other">AbstractMotorMoveProfile对象</param>
        public virtual void CopyFrom(AbstractMotorMoveProfile other)
        {
            if (other == null)
                return;

            // Copies only the base field, with no notification; a null other leaves this object
            // unchanged, and subclasses add their own fields by overriding.
            mAxis = other.Axis;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public virtual AbstractMotorMoveProfile Clone()
        {
            object obj;
            // Deep copy by binary round-trip, which needs every subclass and every field it holds
            // to be serializable; the PropertyChanged field is NonSerialized, so the copy starts
            // with no subscribers.
            using (MemoryStream memStream = new MemoryStream())
            {
                BinaryFormatter binFormatter = new BinaryFormatter();
                binFormatter.Serialize(memStream, this);
                // Rewinds to the start, because after Serialize the position is at the end and
                // Deserialize would have nothing to read.
                memStream.Seek(0, SeekOrigin.Begin);
                obj = binFormatter.Deserialize(memStream);
                memStream.Close();
            }
            return (AbstractMotorMoveProfile)obj;
        }

        /// <summary>
        /// 复位
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        public AbstractMotorMoveProfile ResetAxis(UInt16 axis)
        {
            // Returns this so the call can be chained, for example on a clone.
            mAxis = axis;
            return this;
        }

        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <returns></returns>
        public virtual string ConvertTypeToString()
        {
            // For example, a subclass named Demo with Axis 3 gives "Demo, 3"; subclasses may
            // append more comma-separated parts after the axis.
            return string.Format("{0}, {1}", GetType().Name, Axis);
        }

        /// <summary>
        /// 从字符串构建对象
        /// </summary>
        /// <param name="stringValue">字符串</param>
        /// <returns></returns>
        public static AbstractMotorMoveProfile ConvertTypeFromString(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
                return null;
            var name = stringValue; // MotorMoveProfile
            // The index of the first comma; -1 means there is no axis part, and 0 means the whole
            // string is kept as the name.
            var split = stringValue.IndexOf(","); // MotorMoveProfile, 00 or MotorMoveProfile, 08 or MotorMoveProfile,24
            if (split > 0)
            {
                name = stringValue.Substring(0, split); // MotorMoveProfile
            }
            // The short name is tried first, so "Demo" and a namespace-qualified name can both be
            // resolved.
            var type = UserClazzTypeManager<MotorMoveProfileTypeConverterManager, AbstractMotorMoveProfile>.Instance().GetByName(name);
            if(type == null)
                type = UserClazzTypeManager<MotorMoveProfileTypeConverterManager, AbstractMotorMoveProfile>.Instance().GetByFullName(name);
            if (type != null)
            {
                // Needs a public parameterless constructor on the resolved type, otherwise
                // CreateInstance throws.
                var profile = Activator.CreateInstance(type) as AbstractMotorMoveProfile;
                if (profile != null)
                {
                    // Runs before Axis is assigned, so the parsed axis is applied last and
                    // whatever initialization sets is not kept for Axis.
                    profile.CheckAndInitialize(null); // 先初始化
                    // 再赋值
                    if (split > 0)
                    {
                        foreach (var property in profile.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                        {
                            // The match is case-insensitive, and the loop stops at the first
                            // property named Axis.
                            if (string.Compare(property.Name, "Axis", true) == 0)
                            {
                                // Only the first part after the comma is used. For "Demo, 3, 5"
                                // the parts are " 3" and " 5", so " 3" gives Axis 3.
                                var strs = stringValue.Substring(split + 1).Split(new char[] { ',' });
                                if (property.CanWrite && strs != null)
                                {
                                    // ChangeType parses into the property type, in this case
                                    // UInt16, and accepts surrounding spaces; text that is not
                                    // numeric or is out of range throws instead of returning null.
                                    property.SetValue(profile, Convert.ChangeType(strs[0], property.PropertyType), null);
                                }
                                break;
                            }
                        }
                    }
                }
                // When there is no comma, the profile keeps the axis its constructor and
                // initialization gave it.
                return profile; // 返回创建的 AbstractMotorMoveProfile 对象
            }
            return null;
        }

        #region INotifyPropertyChanged成员

        /// <summary>
        /// 属性值变化事件
        /// </summary>
        [field: NonSerialized]
        [field: XmlIgnore]
        [field: IgnoreDataMember]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 发生属性值改变通知
        /// 不使用PropertyChanged的变更通知事件，改用可传递ExpandableClientSideObject的NotifyPropertyValueChangedEventHandler通知机制
        /// NotifyPropertyChanged机制会导致属性值变更通知只能逐层上传，无法逐层向下传递。
        /// </summary>
        /// <param name="oldvalue"></param>
        /// <param name="newvalue"></param>
        /// <param name="propertyName"></param>
        protected virtual void NotifyPropertyChanged(Object oldvalue, Object newvalue, [CallerMemberName]String propertyName = "")
        {
            // Sends the change through the handler below, so that the object's own subscribers and
            // its parent receive the same arguments, which also carry the old value.
            NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }

        /// <summary>
        /// 由其它对象向上传递的通知机制
        /// 增补向下一级传递机制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // 本身属性值通知
            if (PropertyChanged != null)
            {
                // The original sender is passed on unchanged, and the same sender and arguments
                // are then forwarded to the parent descriptor when it implements
                // IZentetoNotifyPropertyValueChanged, so listeners higher up see where the change
                // began.
                PropertyChanged(sender, e);
            }
            // 向上传递
            if (this.GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }

        #endregion INotifyPropertyChanged成员
    }

}
