/*
 * Per-product record holding a result code, a remark, the station being processed, and the first
 * station where the product failed. CheckIn stores the station, and CheckOut stores the result.
 * CheckOut also captures the failing station once, on the first non-Pass result, and later results
 * never change it. CopyFrom clones both stations and copies CustomData by reference.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Model;


namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 产品信息
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ProductInfo : AbstractCollectDataBase
    {
        private ProcessResultCode mResultCode = ProcessResultCode.Pass;
        /// <summary>
        /// A new product starts as Pass with an empty remark.
        /// </summary>
        private string mResultRemark = string.Empty;

        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual ProcessResultCode ResultCode
        {
            get { return mResultCode; }
            set
            {
                if (mResultCode != value)
                {
                    var oldValue = mResultCode;
                    mResultCode = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        public virtual string ResultRemark
        {
            get { return mResultRemark; }
            set
            {
                // The comparison is ordinal and case-sensitive, so a change of case alone still
                // notifies.
                if (mResultRemark != value)
                {
                    var oldValue = mResultRemark;
                    mResultRemark = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// 产品首站的
        /// </summary>
        public virtual StationIdentify FirstNgStation
        {
            get;
            set;
        }

        /// <summary>
        /// 记录当前产品处在的工站 入站设置
        /// </summary>
        public virtual StationIdentify ProcessStation
        {
            get;
            set;
        }

        [System.Runtime.Serialization.IgnoreDataMember]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Attr.Ignore]
        public virtual object CustomData { get; set; }


        public ProductInfo()
            : this(string.Empty)
        {
        }

        public ProductInfo(string sn) :
            base(sn)
        {

        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext c)
        {
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null) return;
            base.CopyFrom(obj, deepclone);
            if (obj is ProductInfo)
            {
                var other = obj as ProductInfo;
                // Fields are written directly, so copying raises no notifications. CustomData is
                // shared, not cloned.
                this.mResultCode = other.mResultCode;
                this.mResultRemark = other.mResultRemark;
                this.CustomData = other.CustomData;

                if (other.FirstNgStation != null) this.FirstNgStation = other.FirstNgStation.Clone(); else this.FirstNgStation = null;
                if (other.ProcessStation != null) this.ProcessStation = other.ProcessStation.Clone(); else this.ProcessStation = null;
            }
        }
        /// <summary>
        /// Parent is not copied, so the clone has no parent until CheckAndInitialize runs.
        /// </summary>
        public override INodeCloneAble Clone()
        {
            var target = new ProductInfo();
            target.CopyFrom(this, true);
            return target;
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
        }

        public override string ToString()
        {
            var sbfield = new StringBuilder();
            // The output is "SN : Result - ", with the first NG station in parentheses after the
            // result when one is set.
            if (this.FirstNgStation != null)
            {
                sbfield.AppendFormat("{0} : {1}({2}) - ", SerialNumber, ResultCode, this.FirstNgStation);
            }
            else
            {
                sbfield.AppendFormat("{0} : {1} - ", SerialNumber, ResultCode);
            }
            return sbfield.ToString();
        }

        public override void CheckIn(StationIdentify station)
        {
            base.CheckIn(station);
            // The given station reference is stored directly, not cloned.
            this.ProcessStation = station;
        }

        public override void CheckOut(ProcessResultCode resultcode, string resultremark)
        {
            base.CheckOut(resultcode, resultremark);
            // The first NG station is set once: on the first non-Pass check-out while a
            // ProcessStation exists. For example, failing at A and then at B leaves FirstNgStation
            // as a copy of A.
            if (resultcode != ProcessResultCode.Pass)
            {
                if (FirstNgStation == null)
                {
                    if (this.ProcessStation != null)
                    {
                        FirstNgStation = this.ProcessStation.Clone();
                    }
                }
            }
            // Setting through the properties raises notifications. A later Pass sets ResultCode
            // back to Pass, but FirstNgStation is left unchanged.
            ResultCode = resultcode;
            ResultRemark = resultremark;
        }
    }
}
