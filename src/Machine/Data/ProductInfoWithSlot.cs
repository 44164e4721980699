/*
 * Adds a slot number to ProductInfo so a fixture can order and address its products. CopyFrom
 * copies the slot only from another ProductInfoWithSlot. ToString prefixes the slot to the product
 * text.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 带槽位的产品信息
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ProductInfoWithSlot : ProductInfo
    {
        private int mSlot;

        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual int Slot
        {
            get { return mSlot; }
            set
            {
                if (mSlot != value)
                {
                    var oldValue = mSlot;
                    mSlot = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        public ProductInfoWithSlot()
            : this(0, "")
        {
        }

        public ProductInfoWithSlot(int slot, string sn = "")
            : base(sn)
        {
            // The field is set directly, so construction raises no notification.
            mSlot = slot;
        }

        public ProductInfoWithSlot(int slot, ProductInfo other)
            : this(slot, "")
        {
            CopyFrom(other, true);
            // CopyFrom has just copied the source's slot when the source also carries one. This
            // line restores the requested slot. For example, new ProductInfoWithSlot(5,
            // itemAtSlot2) ends with Slot 5.
            mSlot = slot;
        }

        public ProductInfoWithSlot(ProductInfoWithSlot other)
            : this()
        {
            CopyFrom(other, true);
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null) return;
            base.CopyFrom(obj, deepclone);
            if (obj is ProductInfoWithSlot)
            {
                var other = obj as ProductInfoWithSlot;
                this.mSlot = other.Slot;
            }
        }

        public override INodeCloneAble Clone()
        {
            return new ProductInfoWithSlot(this);
        }

        public override string ToString()
        {
            // The output is "slot:base", for example "3:P1 : Pass - ".
            return string.Format("{0}:{1}", Slot, base.ToString());
        }
    }
}
