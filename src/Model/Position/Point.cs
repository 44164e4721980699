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
    /// 位置坐标
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class Point : ZentetoFieldToPropertyTypeDescriptor, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// The property changed.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        [XmlIgnore]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 初始化一个 <see cref="Point" />实例.
        /// </summary>
        public Point()
        {
        }

        /// <summary>
        /// Gets the axis count.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public virtual int AxisCount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Copy from the one <see cref="Point"/> object. shadow copy or deep copy ?
        /// </summary>
        /// <param name="other"></param>
        public abstract void CopyFrom(Point other);

        /// <summary>
        /// Clones the <see cref="Point"/> object.
        /// </summary>
        /// <returns></returns>
        public abstract Point Clone();

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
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

        /// <summary>
        /// 通知属性值被改变，用于触发属性界面变化信息。
        /// </summary>
        /// <param name="propertyName">改变的属性名称.</param>
        /// <param name="oldvalue">旧数据.</param>
        /// <param name="newvalue">新数据.</param>
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }

        /// <summary>
        /// Notifies the property changed event handler.
        /// </summary>
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            this._propertyChanged?.Invoke(sender, e);

            // 代表此属性作为其他对象的一个属性字段存在的，需要通知给上一层父属性
            if (this.GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
    }

    /// <summary>
    /// 位置坐标 二维
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PointXY : Point
    {
        /// <summary>
        /// X轴
        /// </summary>
        private double mX = 0;

        /// <summary>
        /// Y轴
        /// </summary>
        private double mY = 0;

        /// <summary>
        /// Gets the axis count.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public override int AxisCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// 轴 X
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.OrderIndex(100)]
        public virtual double X
        {
            get
            {
                return this.mX;
            }

            set
            {
                if (this.mX != value)
                {
                    double oldvalue = this.mX;
                    this.mX = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 轴 Y
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.OrderIndex(110)]
        public virtual double Y
        {
            get
            {
                return this.mY;
            }

            set
            {
                if (this.mY != value)
                {
                    double oldvalue = this.mY;
                    this.mY = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 初始化一个 <see cref="PointXY" />实例.
        /// </summary>
        public PointXY()
        {
        }

        /// <summary>
        /// 初始化一个 <see cref="PointXY" />实例.
        /// </summary>
        public PointXY(double x, double y)
        {
            this.mX = x;
            this.mY = y;
        }

        /// <summary>
        /// Copy from the <see cref="Point"/> object.
        /// </summary>
        /// <param name="obj"></param>
        public override void CopyFrom(Point obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj is PointXY)
            {
                PointXY other = obj as PointXY;
                this.mX = other.mX;
                this.mY = other.mY;
            }
        }

        /// <summary>
        /// Clones the <see cref="Point"/> object.
        /// </summary>
        /// <returns></returns>
        public override Point Clone()
        {
            PointXY clone = new PointXY();
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// 显示字符串
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1}", this.X, this.Y);
        }

        /// <summary>
        /// 相加重载。
        /// </summary>
        /// <param name="posi1">The x POSI.</param>
        /// <param name="posi2">The y POSI.</param>
        /// <returns></returns>
        public static PointXY operator +(PointXY posi1, PointXY posi2)
        {
            return new PointXY
            {
                mX = posi1.X + posi2.X,
                mY = posi1.Y + posi2.Y
            };
        }

        /// <summary>
        /// 相减重载。
        /// </summary>
        /// <param name="posi1">The x POSI.</param>
        /// <param name="posi2">The y POSI.</param>
        /// <returns></returns>
        public static PointXY operator -(PointXY posi1, PointXY posi2)
        {
            return new PointXY
            {
                mX = posi1.X - posi2.X,
                mY = posi1.Y - posi2.Y
            };
        }

        /// <summary>
        /// Offsets the specified dx.
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public virtual void Offset(int dx, int dy)
        {
            this.X = this.X + dx;
            this.Y = this.Y + dy;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            this.X = 0L;
            this.Y = 0L;
        }
    }

    /// <summary>
    /// 位置坐标 三维
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PointXYZABC : PointXYZ
    {
        /// <summary>
        /// X轴 旋转轴
        /// </summary>
        private double mRX = 0;

        /// <summary>
        /// Y轴 旋转轴
        /// </summary>
        private double mRY = 0;

        /// <summary>
        /// Z轴 旋转轴
        /// </summary>
        private double mRZ = 0;

        /// <summary>
        /// Gets the axis count.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public override int AxisCount
        {
            get
            {
                return 6;
            }
        }

        /// <summary>
        /// X轴 旋转轴
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.OrderIndex(140)]
        public virtual double RX
        {
            get
            {
                return this.mRX;
            }

            set
            {
                if (this.mRX != value)
                {
                    double oldvalue = this.mRX;
                    this.mRX = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// Y轴 旋转轴
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.OrderIndex(141)]
        public virtual double RY
        {
            get
            {
                return this.mRY;
            }

            set
            {
                if (this.mRY != value)
                {
                    double oldvalue = this.mRY;
                    this.mRY = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        /// <summary>
        /// The r z
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.OrderIndex(142)]
        public virtual double RZ
        {
            get
            {
                return this.mRZ;
            }

            set
            {
                if (this.mRZ != value)
                {
                    double oldvalue = this.mRZ;
                    this.mRZ = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 初始化一个 <see cref="PointXYZABC" />实例.
        /// </summary>
        public PointXYZABC()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PointXYZABC" /> class.
        /// </summary>
        public PointXYZABC(double x, double y, double z)
            : base(x, y, z)
        {
        }

        /// <summary>
        /// Copy from the <see cref="Point"/> object.
        /// </summary>
        /// <param name="other"></param>
        public override void CopyFrom(Point other)
        {
            base.CopyFrom(other);
            if (other is PointXYZABC)
            {
                this.mRX = (other as PointXYZABC).RX;
                this.mRY = (other as PointXYZABC).RY;
                this.mRZ = (other as PointXYZABC).RZ;
            }
        }

        /// <summary>
        /// Clones the <see cref="Point"/> object.
        /// </summary>
        /// <returns></returns>
        public override Point Clone()
        {
            PointXYZABC clone = new PointXYZABC();
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// output the  string.
        /// </summary>
        /// <returns> The string of detail info.</returns>
        public override string ToString()
        {
            return this.X + "," + this.Y + "," + this.Z + "," + this.RX + "," + this.RY + "," + this.RZ;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.RX = 0;
            this.RY = 0;
            this.RZ = 0;
        }
    }

    /// <summary>
    /// 位置坐标 四维 (这里的D轴是计量单位有些类型的仪器可能有)
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PointXYZABCD : PointXYZABC
    {
        /// <summary>
        /// D轴
        /// </summary>
        private double mD = 0;

        /// <summary>
        /// Gets the axis count.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public override int AxisCount
        {
            get
            {
                return 7;
            }
        }

        /// <summary>
        /// D轴
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.OrderIndex(140)]
        public virtual double D
        {
            get
            {
                return this.mD;
            }

            set
            {
                if (this.mD != value)
                {
                    double oldvalue = this.mD;
                    this.mD = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        /// <summary>
        /// 初始化一个 <see cref="PointXYZABCD" />实例.
        /// </summary>
        public PointXYZABCD()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PointXYZABCD" /> class.
        /// </summary>
        public PointXYZABCD(double x, double y, double z)
            : base(x, y, z)
        {
        }

        /// <summary>
        /// Copy from the <see cref="Point"/> object.
        /// </summary>
        /// <param name="other"></param>
        public override void CopyFrom(Point other)
        {
            base.CopyFrom(other);
            if (other is PointXYZABCD)
            {
                this.mD = (other as PointXYZABCD).D;
            }
        }
        /// <summary>
        /// Clones the <see cref="Point"/> object.
        /// </summary>
        /// <returns></returns>
        public override Point Clone()
        {
            PointXYZABCD clone = new PointXYZABCD();
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// output the  string.
        /// </summary>
        /// <returns> The string of detail info.</returns>
        public override string ToString()
        {
            return this.X + "," + this.Y + "," + this.Z + "," + this.RX + "," + this.RY + "," + this.RZ + "," + this.D;
        }
        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.D = 0;
        }
    }

    /// <summary>
    /// 位置坐标 三位 新增中轴
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PointXYZR : PointXYZ
    {
        /// <summary>
        /// R轴
        /// </summary>
        private double mR = 0;

        /// <summary>
        /// Gets the axis count.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public override int AxisCount
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// R轴
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.OrderIndex(140)]
        public virtual double R
        {
            get
            {
                return this.mR;
            }

            set
            {
                if (this.mR != value)
                {
                    double oldvalue = this.mR;
                    this.mR = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 初始化一个 <see cref="PointXYZR" />实例.
        /// </summary>
        public PointXYZR()
        {
            this.mR = 0.0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PointXYZR" /> class.
        /// </summary>
        public PointXYZR(double x, double y, double z)
            : this(x, y, z, 0.0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PointXYZR" /> class.
        /// </summary>
        public PointXYZR(double x, double y, double z, double r)
            : base(x, y, z)
        {
            this.mR = r;
        }

        /// <summary>
        /// Copy from the <see cref="Point"/> object.
        /// </summary>
        /// <param name="other"></param>
        public override void CopyFrom(Point other)
        {
            base.CopyFrom(other);
            if (other is PointXYZR)
            {
                this.mR = (other as PointXYZR).R;
            }
        }

        /// <summary>
        /// Clones the <see cref="Point"/> object.
        /// </summary>
        /// <returns></returns>
        public override Point Clone()
        {
            PointXYZR clone = new PointXYZR();
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// 显示字符串
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}", this.X, this.Y, this.Z, this.R);
        }

        /// <summary>
        /// 相加重载。
        /// </summary>
        /// <param name="posi1">The x POSI.</param>
        /// <param name="posi2">The y POSI.</param>
        /// <returns></returns>
        public static PointXYZR operator +(PointXYZR posi1, PointXYZR posi2)
        {
            return new PointXYZR(posi1.X + posi2.X, posi1.Y + posi2.Y, posi1.Z + posi2.Z, posi1.R + posi2.R);
        }

        /// <summary>
        /// 相减重载。
        /// </summary>
        /// <param name="posi1">The x POSI.</param>
        /// <param name="posi2">The y POSI.</param>
        /// <returns></returns>
        public static PointXYZR operator -(PointXYZR posi1, PointXYZR posi2)
        {
            return new PointXYZR(posi1.X - posi2.X, posi1.Y - posi2.Y, posi1.Z - posi2.Z, posi1.R - posi2.R);
        }

        /// <summary>
        /// Offsets the specified dx.
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="dz"></param>
        /// <param name="dr"></param>
        public virtual void Offset(int dx, int dy, int dz, double dr)
        {
            this.X = this.X + dx;
            this.Y = this.Y + dy;
            this.Z = this.Z + dz;
            this.R = this.R + dr;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.R = 0.0;
        }
    }
}
