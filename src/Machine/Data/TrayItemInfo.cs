/*
 * Describes one slot of a tray: its slot number, its centre position relative to the calibration
 * point, its width and height, and the product it holds. Each geometric setter raises a
 * notification only on a real change, passing the old and new values. The notification goes first
 * to this object's PropertyChanged and is then forwarded to the parent type descriptor when that
 * parent also implements IZentetoNotifyPropertyValueChanged, so edits bubble up a tree of
 * descriptors. CopyFrom and the copy constructor duplicate a slot, either deeply or by copying
 * into the existing Product. ToProductInfoWithSlot pairs the slot number with its product.
 */
using Zenteto.CommonModelLibrary.Model;
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;
using Zenteto.CommonModelLibrary.Utils;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Model.Args;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 料盘格子信息
    /// 
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("料盘格子信息")]
    [ComVisible(true)]
    public class TrayItemInfo
        : Zenteto.CommonModelLibrary.Components.ZentetoFieldToPropertyTypeDescriptor, INodeCloneAble
        , Communication.ICheckAndInitialize
        , IZentetoNotifyPropertyValueChanged
        , INotifyPropertyChanged
    {

        #region Member declaration

        /// <summary>
        /// CopyFrom writes these backing fields directly, which skips the change notifications that
        /// the property setters raise.
        /// </summary>
        private int mSlot = 0;
    
        private double mCenterX = 0;

        private double mCenterY = 0;

        private double mWidth = 0;

        private double mHeight = 0;

        #endregion

        #region Properties definition

        [DataMember]
        [Attr.Description("穴位号"), XmlAttribute]
        public virtual int Slot
        {
            get { return mSlot; }
            set
            {
                // Notifies only when the value differs, so assigning the same slot number raises
                // nothing.
                if (mSlot != value)
                {
                    int oldv = mSlot;
                    mSlot = value;
                    this.NotifyPropertyChanged(oldv, value, "Slot");
                }
            }
        }



        [DataMember]
        [Attr.Description("中心点X坐标,相对于标定点的距离, 相对坐标"), XmlAttribute]
        public virtual double CenterX 
        {
            get { return mCenterX; }
            set
            {
                // NaN never equals itself, so assigning NaN again still counts as a change and
                // notifies each time.
                if (mCenterX != value)
                {
                    double oldv = mCenterX;
                    mCenterX = value;
                    this.NotifyPropertyChanged(oldv, value, "CenterX");
                }
            }
        }

        
        [DataMember]
        [Attr.Description("中心点Y坐标,相对于标定点的距离, 相对坐标"), XmlAttribute]
        public virtual double CenterY
        {
            get { return mCenterY; }
            set
            {
                if (mCenterY != value)
                {
                    double oldv = mCenterY;
                    mCenterY = value;
                    this.NotifyPropertyChanged(oldv, value, "CenterY");
                }
            }
        }



        [DataMember]
        [Attr.Description("格子宽度"), XmlAttribute]
        public virtual double Width
        {
            get { return mWidth; }
            set
            {
                if (mWidth != value)
                {
                    double oldv = mWidth;
                    mWidth = value;
                    this.NotifyPropertyChanged(oldv, value, "Width");
                }
            }
        }


        [DataMember]
        [Attr.Description("格子高度"), XmlAttribute]
        public virtual double Height
        {
            get { return mHeight; }
            set
            {
                if (mHeight != value)
                {
                    double oldv = mHeight;
                    mHeight = value;
                    this.NotifyPropertyChanged(oldv, value, "Height");
                }
            }
        }


        /// <summary>
        /// Starts as an empty ProductInfo so the shallow path of CopyFrom has an instance to copy
        /// into; this setter raises no notification.
        /// </summary>
        [DataMember]
        [Attr.Description("产品数据")]
        public virtual ProductInfo Product { get; set; } = new ProductInfo();
        #endregion



        #region Constructor

        public TrayItemInfo()
          : base()
        {
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="other"></param>
        public TrayItemInfo(TrayItemInfo other)
            : this()
        {
            // this() runs first, so Product already holds a fresh ProductInfo; the deep copy then
            // replaces it with a clone of the other slot's product.
            this.CopyFrom(other, true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone"></param>
        public virtual void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null argument, or one that is not a TrayItemInfo, leaves this slot unchanged
            // without an error.
            if (obj == null)
            {
                return;
            }

            if (obj is TrayItemInfo)
            {

                TrayItemInfo other = (TrayItemInfo)obj;
                this.mSlot = other.Slot;
                this.mWidth = other.Width;
                this.mHeight = other.Height;
                this.mCenterX = other.CenterX;
                this.mCenterY = other.CenterY;

                // A deep copy gives this slot its own cloned product; otherwise the other
                // product's data is copied into this slot's existing Product object, so references
                // already held to it stay valid.
                if (deepclone)
                {
                    this.Product = other.Product.Clone() as ProductInfo;
                }
                else
                {
                    this.Product.CopyFrom(other.Product, false);
                }

                // The base descriptor's state is copied last, after the slot fields and the
                // product.
                base.CopyFrom(other);

            }
        }

        public virtual INodeCloneAble Clone()
        {
            // Goes through the copy constructor, which passes deepclone as true, so the result
            // never shares its Product with this slot.
            return new TrayItemInfo(this);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="obj_parent"></param>
        public override void CheckAndInitialize(object obj_parent)
        {
        }

        public virtual ProductInfoWithSlot ToProductInfoWithSlot()
        {
            // Returns null when Product has been set to null.
            if (this.Product != null)
            {
                return new ProductInfoWithSlot(this.Slot, this.Product);
            }

            return null;
        }

        #endregion
        #region INotifyPropertyChanged 成员
        /// <summary>
        /// The handler is kept in an explicit field so the non-serialization attributes can sit on
        /// it, which leaves subscribers out of binary, data-contract and XML serialization.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        [XmlIgnore]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        /// <summary>
        /// The setters pass the property name explicitly; CallerMemberName fills it in only for
        /// calls that leave it out.
        /// </summary>
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }

        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Local subscribers are notified first, then the same sender and arguments are passed
            // to the parent, so a parent handler sees this slot, not itself, as the sender.
            this._propertyChanged?.Invoke(sender, e);
            if (this.GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }

        #endregion
    }
}
