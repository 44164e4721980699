namespace Zenteto.CommonModelLibrary.Model.Position
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// 位置坐标 三维(X, Y, Z)
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PointXYZ : PointXY
    {
        /// <summary>
        /// Z轴
        /// </summary>
        private double mZ = 0;

        /// <summary>
        /// Gets the axis count.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public override int AxisCount
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// 轴 Z
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Attr.OrderIndex(120)]
        public virtual double Z
        {
            get
            {
                return this.mZ;
            }

            set
            {
                if (this.mZ != value)
                {
                    double oldvalue = this.mZ;
                    this.mZ = value;
                    this.NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 初始化一个 <see cref="PointXYZ" />实例.
        /// </summary>
        public PointXYZ()
        {
        }

        /// <summary>
        /// 初始化一个 <see cref="PointXYZ" />实例.
        /// </summary>
        public PointXYZ(double x, double y, double z)
            : base(x, y)
        {
            this.mZ = z;
        }

        /// <summary>
        /// Copy from the <see cref="Point"/> object.
        /// </summary>
        /// <param name="other"></param>
        public override void CopyFrom(Point other)
        {
            base.CopyFrom(other);
            if (other is PointXYZ)
            {
                this.mZ = (other as PointXYZ).mZ;
            }
        }

        /// <summary>
        /// Clones the <see cref="Point"/> object.
        /// </summary>
        /// <returns></returns>
        public override Point Clone()
        {
            PointXYZ clone = new PointXYZ();
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// 显示字符串
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2}", this.X, this.Y, this.Z);
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.Z = 0.0;
        }
    }
}
