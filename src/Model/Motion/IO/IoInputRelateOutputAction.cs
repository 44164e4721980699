/*
 * Holds one mapping from an input port index to an output port index, with a negate flag and a
 * remark, as an object that can be serialized and shown in a property grid. Each property setter
 * stores a changed value and calls NotifyPropertyChanged, which packs the property name and the
 * old and new values into event args and hands them to NotifyPropertyValueChangedEventHandler.
 * That handler raises this object's own PropertyChanged and then passes the same sender and args
 * to the parent descriptor, so a change travels up through the objects that contain this one.
 * CopyForm and Clone move all four values without raising any event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model.Args;
using System.Runtime.CompilerServices;
using Zenteto.CommonModelLibrary.Base;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Model.Motion.IO
{
    /// <summary>
    /// IO输入对应输出动作
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [System.ComponentModel.Description("IO卡输入端口对应输出端口动作")]
    public class IoInputRelateOutputAction : ZentetoFieldToPropertyTypeDescriptor, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Both indices start at -1, the unset value, when the parameterless constructor is used,
        /// and nothing here checks them against a port count.
        /// </summary>
        private int mInputIoIndex = -1; // 输入IO序号
        private int mOutputIoIndex = -1; // 输出IO序号
        private string mRemark = string.Empty; // 备注
        /// <summary>
        /// Defaults to false, and stays false unless true is passed as negate or copied from
        /// another object.
        /// </summary>
        private bool mNegate; // 是否取反

        /// <summary>
        /// 输入IO序号
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Data")]
        [DisplayName("输入端口")]
        [Attr.Description("输入Io序号, -1为未定义")]
        public virtual int InputIoIndex
        {
            get { return mInputIoIndex; }
            set
            {
                // Assigning the value already held does nothing, so a repeated assignment raises
                // no event. Every setter in this class uses the same guard.
                if (this.mInputIoIndex != value)
                {
                    int oldvalue = mInputIoIndex;
                    mInputIoIndex = value;
                    // CallerMemberName fills in propertyName with the property's name, so setting
                    // InputIoIndex from -1 to 3 raises args that carry "InputIoIndex", -1 and 3.
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 输出IO序号
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Data")]
        [DisplayName("输出端口")]
        [Attr.Description("输出Io序号, -1为未定义")]
        public virtual int OutputIoIndex
        {
            get { return mOutputIoIndex; }
            set
            {
                if (mOutputIoIndex != value)
                {
                    int oldvalue = mOutputIoIndex;
                    mOutputIoIndex = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 是否取反
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Data")]
        [DisplayName("是否取反")]
        [Attr.Description("是否取反")]
        public virtual bool Negate
        {
            get { return mNegate; }
            set
            {
                if (mNegate != value)
                {
                    bool oldvalue = mNegate;
                    mNegate = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Data")]
        [DisplayName("备注说明")]
        [Attr.Description("备注说明")]
        public virtual string Remark
        {
            get { return mRemark; }
            set
            {
                // The comparison ignores case, so changing "abc" to "ABC" counts as equal: the new
                // text is not stored and no event fires. A null on either side is compared without
                // an exception.
                if (string.Compare(mRemark, value, true) != 0)
                {
                    string oldvalue = mRemark;
                    mRemark = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// IO对应动作实例
        /// </summary>
        public IoInputRelateOutputAction() : this(-1, -1, string.Empty) { }

        /// <summary>
        /// IO对应动作实例
        /// </summary>
        /// <param name="input_index">输入IO序号</param>
        /// <param name="output_index">输出IO序号</param>
        /// <param name="remark">备注</param> 
        /// <param name="negate">是否取反</param> 
        public IoInputRelateOutputAction(int input_index, int output_index, string remark, bool negate = false)
        {
            // The fields are set directly, so construction raises no change events, and remark is
            // stored as passed, even if it is null.
            mInputIoIndex = input_index;
            mOutputIoIndex = output_index;
            mRemark = remark;
            mNegate = negate;
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="other"></param>
        public virtual void CopyForm(IoInputRelateOutputAction other)
        {
            // A null source leaves this object unchanged.
            if (other == null)
                return;

            // The fields are written directly and the setters are skipped, so copying raises no
            // PropertyChanged and nothing reaches the parent, even when the values differ.
            this.mInputIoIndex = other.InputIoIndex;
            this.mOutputIoIndex = other.OutputIoIndex;
            this.mRemark = other.Remark;
            this.mNegate = other.Negate;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public virtual IoInputRelateOutputAction Clone()
        {
            // Returns a new object built from the four values. Event subscribers of this object
            // are not carried over.
            return new IoInputRelateOutputAction(this.InputIoIndex, this.OutputIoIndex, this.Remark, this.Negate);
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
        /// 不使用PropertyChanged的变更通知事件，改用可传递的NotifyPropertyValueChangedEventHandler通知机制
        /// NotifyPropertyChanged机制会导致属性值变更通知只能逐层上传，无法逐层向下传递。
        /// </summary>
        /// <param name="oldvalue"></param>
        /// <param name="newvalue"></param>
        /// <param name="propertyName"></param>
        protected virtual void NotifyPropertyChanged(Object oldvalue, Object newvalue, [CallerMemberName]String propertyName = "")
        {
            // Sends the change through the same handler that receives notifications passed up from
            // other objects, with this object as the sender.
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
                // The sender is passed on as received rather than replaced by this, so listeners
                // here see which object actually changed. After that, the same args go to the
                // parent if it implements IZentetoNotifyPropertyValueChanged; otherwise the notice
                // goes no further.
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

    /// <summary>
    /// IO输入对应输出动作配置
    /// </summary>
    public class IoInputRelateOutputActionCollection : CollectionBase
    {
    }
}
