/*
 * Models an axis-aligned region as four double edges whose setters raise a change notification
 * only when a value actually changes. Each notification goes first to this object's own
 * PropertyChanged subscribers and then, with the same sender and arguments, to the parent type
 * descriptor, so an owner holding the rectangle as a property also hears about it. CopyFrom, the
 * copy constructor and Clone write the backing fields directly and raise no notifications.
 * Contains treats Top as the smaller y value, with y growing toward Bottom.
 */
namespace Zenteto.CommonModelLibrary.Model.Position
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Zenteto.CommonModelLibrary.Base;
    using Zenteto.CommonModelLibrary.Communication;
    using Zenteto.CommonModelLibrary.Components;
    using Zenteto.CommonModelLibrary.Model.Args;

    /// <summary>
    /// 坐标区域
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Rectangle : ZentetoFieldToPropertyTypeDescriptor, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// The edges are plain doubles with no ordering enforced, so a setter accepts a Left that
        /// is greater than Right, or a Top that is greater than Bottom.
        /// </summary>
        private double mLeft;

        private double mTop;

        private double mRight;

        private double mBottom;

        /// <summary>
        /// The property changed.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        [XmlIgnore]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 左边界
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public virtual double Left
        {
            get { return this.mLeft; }
            set
            {
                // Assigning the value the edge already holds is ignored, so listeners see only
                // real changes.
                if (this.mLeft != value)
                {
                    double oldvalue = this.mLeft;
                    this.mLeft = value;
                    // CallerMemberName fills in "Left" here, so listeners receive the property
                    // name together with the old and new values.
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 上边界
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public virtual double Top
        {
            get { return this.mTop; }
            set
            {
                if (this.mTop != value)
                {
                    double oldvalue = this.mTop;
                    this.mTop = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 右边界
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public virtual double Right
        {
            get { return this.mRight; }
            set
            {
                if (this.mRight != value)
                {
                    double oldvalue = this.mRight;
                    this.mRight = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 下边界
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public virtual double Bottom
        {
            get { return this.mBottom; }
            set
            {
                if (this.mBottom != value)
                {
                    double oldvalue = this.mBottom;
                    this.mBottom = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 初始化一个 <see cref="Rectangle" /> 实例.
        /// </summary>
        public Rectangle()
        {
        }

        /// <summary>
        /// 初始化一个 <see cref="Rectangle" /> 实例.
        /// </summary>
        /// <param name="other">The other.</param>
        public Rectangle(Rectangle other)
            : this()
        {
            // CopyFrom returns early on null, so new Rectangle(null) leaves all four edges at
            // zero.
            this.CopyFrom(other);
        }

        /// <summary>
        /// Copy from the other <see cref="Rectangle"/> object.
        /// </summary>
        /// <param name="other">The other.</param>
        public virtual void CopyFrom(Rectangle other)
        {
            if (other == null)
            {
                return;
            }

            // Writing the fields instead of the properties means copying raises no change
            // notifications, even when every edge differs.
            this.mLeft = other.Left;
            this.mTop = other.Top;
            this.mRight = other.Right;
            this.mBottom = other.Bottom;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public virtual Rectangle Clone()
        {
            // All state is value-type doubles, so the copy shares nothing with this instance.
            return new Rectangle(this);
        }

        /// <summary>
        /// Determines whether the specified x is contains.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>
        ///   <c>true</c> if the specified x is contains; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(double x, double y)
        {
            // All four bounds are inclusive. Example with Left=0, Top=0, Right=10, Bottom=5:
            // (10,5) is inside, (5,-1) is outside because y < Top, and (11,2) is outside because x
            // > Right. If Left > Right or Top > Bottom, no point can pass.
            if (x >= this.Left && x <= this.Right && y >= this.Top && y <= this.Bottom)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Explicit accessors over a private field let the NonSerialized, IgnoreDataMember and
            // XmlIgnore attributes sit on the delegate storage, so subscribers are never written
            // out with the rectangle.
            add
            {
                this._propertyChanged += value;
            }

            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// 通知属性值被改变，用于触发属性界面变化信息。
        /// </summary>
        /// <param name="propertyName">改变的属性名称.</param>
        /// <param name="oldvalue">旧数据.</param>
        /// <param name="newvalue">新数据.</param>
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            // Old and new values travel in ZentetoPropertyValueChangedEventArgs but are passed on
            // as PropertyChangedEventArgs, so plain INotifyPropertyChanged listeners still work.
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }

        /// <summary>
        /// Notifies the property changed event handler.
        /// </summary>
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Local subscribers run first. Forwarding to the parent then keeps the original
            // sender, so the owner's listeners see this rectangle, not the owner, as the source.
            // Without a suitable parent the chain simply stops here.
            this._propertyChanged?.Invoke(sender, e);

            // 代表此属性作为其他对象的一个属性字段存在的，需要通知给上一层父属性
            if (this.GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
    }
}
