using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Model.Position
{
    /// <summary>
    /// 位置对象，包括XYR轴
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Obsolete("not support", true)]
    public class PointXYR: PointXY
    {
        private double mR = 0;

        /// <summary>
        /// 取得位置对象轴数量
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public override int AxisCount { get { return 3; } }

        /// <summary>
        /// R位置
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [OrderIndex(130)]
        public virtual double R
        {
            get { return mR; }
            set
            {
                if (mR != value)
                {
                    double oldvalue = mR;
                    mR = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public PointXYR() : base() { mR = 0; }

        /// <summary>
        /// 构造,XY两参数
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        public PointXYR(double x, double y) : this(x, y, 0) { }

        /// <summary>
        /// 构造,XYR参数
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="r">R</param>
        public PointXYR(double x, double y, double r) : base(x, y)
        {
            mR = r;
        }

        /// <summary>
        /// 拷贝
        /// </summary>
        /// <param name="other">对象</param>
        public override void CopyFrom(Point other)
        {
            base.CopyFrom(other); // 基类拷贝
            if(other is PointXYR)
            {
                mR = (other as PointXYR).mR;
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override Point Clone()
        {
            PointXYR pt = new PointXYR();
            pt.CopyFrom(this);
            return pt;
        }

        /// <summary>
        /// 相加
        /// </summary>
        /// <param name="posi1"></param>
        /// <param name="posi2"></param>
        /// <returns></returns>
        public static PointXYR operator +(PointXYR posi1, PointXYR posi2)
        {
            return new PointXYR(posi1.X + posi2.X,
                posi1.Y + posi2.Y, posi1.R + posi2.R);
        }

        /// <summary>
        /// 相减
        /// </summary>
        /// <param name="posi1"></param>
        /// <param name="posi2"></param>
        /// <returns></returns>
        public static PointXYR operator -(PointXYR posi1, PointXYR posi2)
        {
            return new PointXYR(posi1.X - posi2.X,
                posi1.Y - posi2.Y, posi1.R - posi2.R);
        }

        /// <summary>
        /// 取得字符串
        /// </summary>
        /// <returns>位置字符串</returns>
        public override string ToString()
        {
            return string.Format("{0},{1},{2}", X, Y, R);
        }

        /// <summary>
        /// 偏移
        /// </summary>
        /// <param name="dx">偏移X坐标的数值</param>
        /// <param name="dy">偏移Y坐标的数值</param>
        /// <param name="dr">偏移R坐标的数值</param>
        public virtual void Offset(int dx, int dy, double dr)
        {
            X += dx;
            Y += dy;
            R += dr;
        }

        /// <summary>
        /// 复位
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            R = 0;

        }
    }
}
