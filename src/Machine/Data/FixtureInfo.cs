/*
 * Models a fixture holding up to MaxSlotCount products. The products sit in a linked list kept in
 * ascending slot order by BindProduct. Lookup, binding and unbinding work by slot number or by
 * case-insensitive serial. Each of these, like Count, IsFull, Reset and the iteration helpers,
 * runs under a lock on the product list. Each stored item is re-parented to the fixture when it is
 * assigned through Products, copied in, or re-initialized, so ProductInfoWithSlot.Parent points
 * back here. The Products array property exposes the list as a copy and replaces it on assignment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Model;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 治具信息
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FixtureInfo : AbstractCollectDataBase
    {
        /// <summary>
        /// A new or reset fixture reports Pass.
        /// </summary>
        private ProcessResultCode mResultCode = ProcessResultCode.Pass;
        /// <summary>
        /// The constructor rejects values below 1. The setter writes any value it is given.
        /// </summary>
        private int mMaxSlotCount = 1;

        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual ProcessResultCode ResultCode
        {
            get { return mResultCode; }
            set
            {
                // A notification is raised only when the value actually changes.
                if (mResultCode != value)
                {
                    var oldValue = mResultCode;
                    mResultCode = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual int MaxSlotCount
        {
            get { return mMaxSlotCount; }
            set
            {
                if (mMaxSlotCount != value)
                {
                    var oldValue = mMaxSlotCount;
                    mMaxSlotCount = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// This is the backing list, kept out of binary serialization. The Products property is the
        /// public way to read and replace it. Most members lock on this instance.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private LinkedList<ProductInfoWithSlot> mProducts = new LinkedList<ProductInfoWithSlot>();

        /// <summary>
        /// CustomData is copied by reference in CopyFrom, even on a deep copy.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Attr.Ignore]
        public virtual object CustomData { get; set; }

        /// <summary>
        /// 记录当前产品处在的工站
        /// 入站和出站都记录自身
        /// </summary>
        public virtual StationIdentify LastStation
        {
            get;
            set;
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Attr.OrderIndex(50)]
        public virtual ProductInfoWithSlot[] Products
        {
            get
            {
                // The result is a copy. Editing the returned array does not change the fixture.
                return this.mProducts.ToArray();
            }
            set
            {
                // Assignment replaces the whole contents in the given order without sorting by
                // slot, and re-parents each item to this fixture. A null or empty array leaves the
                // fixture empty.
                if (this.mProducts == null) this.mProducts = new LinkedList<ProductInfoWithSlot>();
                else this.mProducts.Clear();
                if (value != null && value.Length > 0)
                {
                    foreach (var n in value)
                    {
                        this.mProducts.AddLast(n);
                        n.CheckAndInitialize(this);
                    }
                }
            }
        }

        public FixtureInfo() : this(string.Empty, 1)
        {
        }

        public FixtureInfo(string sn, int maxslot = 1) : base(sn)
        {
            // Zero or negative slot counts throw. Math.Max below therefore always yields maxslot
            // itself.
            if (maxslot <= 0) throw new ArgumentOutOfRangeException("Fixture slot count can't be 0.");
            this.mMaxSlotCount = Math.Max(1, maxslot);
        }

        /// <summary>
        /// The base constructor copies the serial and slot count. CopyFrom then deep-copies the
        /// remaining state.
        /// </summary>
        public FixtureInfo(FixtureInfo other)
            : this(other.SerialNumber, other.MaxSlotCount)
        {
            this.CopyFrom(other, true);
        }

        /// <summary>
        /// Fields are written directly, so copying raises no property-change notifications.
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null) return;
            base.CopyFrom(obj, deepclone);
            if (obj is FixtureInfo)
            {
                var other = obj as FixtureInfo;
                this.mMaxSlotCount = other.MaxSlotCount;
                this.mResultCode = other.mResultCode;

                this.CustomData = other.CustomData;

                if (other.LastStation != null)
                {
                    // LastStation is cloned when present and cleared when the source has none.
                    this.LastStation = other.LastStation.Clone();
                }
                else
                {
                    this.LastStation = null;
                }

                // The list is refilled in the source's order. A deep copy clones each item and
                // parents it to this fixture. A shallow copy shares the same item instances and
                // re-parents them here, so their Parent no longer points at the source fixture.
                this.mProducts.Clear();
                var node = other.mProducts.First;
                while (node != null)
                {
                    var cItem = node.Value;
                    if (deepclone)
                    {
                        cItem = node.Value.Clone() as ProductInfoWithSlot;
                        cItem.CheckAndInitialize(this);
                    }
                    this.mProducts.AddLast(cItem);
                    if (!deepclone) node.Value.CheckAndInitialize(this);
                    node = node.Next;
                }
            }
        }

        public override INodeCloneAble Clone()
        {
            return new FixtureInfo(this);
        }

        /// <summary>
        /// The list is re-created if null, which can happen with serializers that skip field
        /// initializers. Then every product's Parent is re-pointed at this fixture.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            if (this.mProducts == null) this.mProducts = new LinkedList<ProductInfoWithSlot>();
            var node = this.mProducts.First;
            while (node != null)
            {
                node.Value.CheckAndInitialize(this);
                node = node.Next;
            }
        }

        /// <summary>
        /// Output takes the form "SN,Result,ProductCount:n,[item;item;]". For example, fixture F1
        /// with one Pass product P1 in slot 1 gives "F1,Pass,ProductCount:1,[1:P1 : Pass - ;]".
        /// </summary>
        public override string ToString()
        {
            var sbfield = new StringBuilder();
            sbfield.Append(this.SerialNumber).Append(",").Append(this.ResultCode).Append(",");
            lock (this.mProducts)
            {
                sbfield.AppendFormat("ProductCount:{0},", this.mProducts.Count);
                sbfield.Append("[");
                var node = this.mProducts.First;
                while (node != null)
                {
                    sbfield.Append(node.Value.ToString()).Append(";");
                    node = node.Next;
                }
                sbfield.Append("]");
            }
            return sbfield.ToString();
        }

        /// <summary>
        /// 数据是否为空
        /// </summary>
        /// <returns> true emtpy,false not</returns>
        public virtual bool IsEmpty()
        {
            // The fixture counts as empty when it has no entries, or when every entry's serial is
            // invalid (empty or a tray marker). One valid serial makes it non-empty.
            lock (this.mProducts)
            {
                if (this.mProducts == null || this.mProducts.Count == 0) return true;
                var node = this.mProducts.First;
                while (node != null)
                {
                    if (node.Value.IsValidSerialNumber()) return false;
                    node = node.Next;
                }
            }
            return true;
        }

        /// <summary>
        /// 数据是否存满
        /// </summary>
        /// <returns> true full,false not</returns>
        public virtual bool IsFull()
        {
            lock (this.mProducts)
            {
                // Fullness counts entries whatever their serial. For example, MaxSlotCount 4 with
                // four marker-only entries is full even though IsEmpty also returns true.
                if (this.mProducts.Count >= this.mMaxSlotCount) return true;
            }
            return false;
        }

        [System.Runtime.Serialization.IgnoreDataMember]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Attr.Ignore]
        public int Count
        {
            get
            {
                lock (this.mProducts)
                {
                    return this.mProducts.Count;
                }
            }
        }
        /// <summary>
        /// 重置数据信息
        /// </summary>
        public virtual void Reset()
        {
            // ResultCode goes through its property, so a notification fires if it was not already
            // Pass.
            lock (this.mProducts)
            {
                this.mProducts.Clear();
                this.ResultCode = ProcessResultCode.Pass;
            }
        }

        /// <summary>
        /// 查找数据信息
        /// </summary>
        /// <param name="match"> 匹配条件</param>
        /// <returns> </returns>
        public virtual ProductInfo FindProducts(Predicate<ProductInfoWithSlot> match)
        {
            // Returns the first match in list order, which after BindProduct is ascending slot.
            // The predicate runs while the lock is held.
            lock (this.mProducts)
            {
                var node = this.mProducts.First;
                while (node != null)
                {
                    if (match(node.Value)) return node.Value;
                    node = node.Next;
                }
            }
            return null;
        }

        /// <summary>
        /// The action runs on each item in order while the lock is held.
        /// </summary>
        public virtual void ForeachProducts(Action<ProductInfoWithSlot> match)
        {
            lock (this.mProducts)
            {
                var node = this.mProducts.First;
                while (node != null)
                {
                    match(node.Value);
                    node = node.Next;
                }
            }
        }

        public virtual int RemoveProducts(Predicate<ProductInfoWithSlot> match)
        {
            var removeCount = 0;
            lock (this.mProducts)
            {
                var node = this.mProducts.First;
                while (node != null)
                {
                    if (match(node.Value))
                    {
                        removeCount++;
                        // Next is read before Remove, because LinkedList.Remove detaches the node
                        // and its Next becomes null.
                        var ntmp = node;
                        node = node.Next;
                        this.mProducts.Remove(ntmp);
                    }
                    else
                    {
                        node = node.Next;
                    }
                }
            }
            return removeCount;
        }

        /// <summary>
        /// 包含产品信息
        /// </summary>
        /// <param name="psn"> 产品序列号</param>
        /// <returns> </returns>
        public virtual bool ContainProduct(string psn)
        {
            // A null or empty serial returns false without scanning. Matching ignores case.
            if (string.IsNullOrEmpty(psn)) return false;
            lock (this.mProducts)
            {
                var node = this.mProducts.First;
                while (node != null)
                {
                    if (string.Compare(psn, node.Value.SerialNumber, true) == 0) return true;
                    node = node.Next;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取产品信息
        /// </summary>
        /// <param name="psn"> 产品序列号</param>
        /// <param name="info"> 产品信息(out)</param>
        /// <returns> </returns>
        public virtual bool GetProduct(string psn, out ProductInfo info)
        {
            // Returns the first item whose serial matches ignoring case. info stays null when
            // nothing matches.
            info = null;
            if (string.IsNullOrEmpty(psn)) return false;
            lock (this.mProducts)
            {
                var node = this.mProducts.First;
                while (node != null)
                {
                    if (string.Compare(psn, node.Value.SerialNumber, true) == 0)
                    {
                        info = node.Value;
                        return true;
                    }
                    node = node.Next;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取产品信息
        /// </summary>
        /// <param name="slot">槽位</param>
        /// <param name="info">产品信息(out)</param>
        /// <returns> </returns>
        public virtual bool GetProduct(int slot, out ProductInfo info)
        {
            lock (this.mProducts)
            {
                var node = this.mProducts.First;
                while (node != null)
                {
                    // Matching is on exact slot number. The first match wins.
                    if (slot == node.Value.Slot)
                    {
                        info = node.Value;
                        return true;
                    }
                    node = node.Next;
                }
            }
            info = null;
            return false;
        }

        /// <summary>
        /// 绑定产品信息
        /// </summary>
        /// <param name="slot">槽位</param>
        /// <param name="serialnumber">产品序列号</param>
        /// <returns> </returns>
        public virtual OperateResult BindProduct(int slot, string serialnumber)
        {
            // One scan does two things. It rejects a slot already in use, and it remembers the
            // first node with a larger slot so the new item keeps ascending order. For example,
            // with slots 1,3,5, binding 4 inserts before 5, and binding 7 appends at the end.
            lock (this.mProducts)
            {
                LinkedListNode<ProductInfoWithSlot> n = null;

                var node = this.mProducts.First;
                while (node != null)
                {
                    if (slot == node.Value.Slot)
                    {
                        LoggerFactory.GetLogger(GetType().Name).Warnf("SetProduct(4), the slot:{0} product existing. {1}",
                          slot,
                          serialnumber
                        );
                        // On a duplicate slot, a warning is logged and an MES上料盘有产品 result is
                        // returned; nothing is added.
                        return new OperateResult(ProcessResultCode.MES上料盘有产品,
                          "the slot:{0} existing in the fixture:{1}", slot, this.SerialNumber
                        );
                    }
                    if (n == null && slot < node.Value.Slot)
                    {
                        n = node;
                    }
                    node = node.Next;
                }

                // The serial is stored as given, with no IsValidSerialNumber check. Only the
                // check-in time is stamped; CheckIn is not called.
                var pi = new ProductInfoWithSlot(slot, serialnumber);
                pi.CheckInTimeTicks = ConstMachineDefine.GetTimeTicks();
                if (n != null)
                {
                    this.mProducts.AddBefore(n, pi);
                }
                else
                {
                    this.mProducts.AddLast(pi);
                }
                // The success result carries the newly created item.
                return OperateResult.CreateSuccessResult<ProductInfo>(pi);
            }
        }

        /// <summary>
        /// 绑定产品信息
        /// </summary>
        /// <param name="slot">槽位</param>
        /// <param name="info">产品信息</param>
        /// <returns> </returns>
        public virtual OperateResult BindProduct(int slot, ProductInfo info)
        {
            // Ordering and duplicate rules match the string overload. The stored item is a new
            // ProductInfoWithSlot deep-copied from info, so later changes to info are not
            // reflected. The success result carries no item.
            lock (this.mProducts)
            {
                LinkedListNode<ProductInfoWithSlot> n = null;
                var node = this.mProducts.First;
                while (node != null)
                {
                    if (slot == node.Value.Slot)
                    {
                        LoggerFactory.GetLogger(GetType().Name).Warnf("SetProduct(4), the slot:{0} product existing. {1}",
                          slot,
                          info.ToString()
                        );
                        return new OperateResult(ProcessResultCode.MES上料盘有产品,
                          string.Format("the slot:{0} existing in the fixture:{1}", slot, this.SerialNumber)
                        );
                    }
                    if (n == null && slot < node.Value.Slot)
                    {
                        n = node;
                    }
                    node = node.Next;
                }

                if (n != null)
                {
                    // The ProductInfoWithSlot constructor forces the slot to the argument even
                    // when info already has a slot of its own.
                    this.mProducts.AddBefore(n, new ProductInfoWithSlot(slot, info));
                }
                else
                {
                    this.mProducts.AddLast(new ProductInfoWithSlot(slot, info));
                }
                return OperateResult.CreateSuccessResult();
            }
        }


        /// <summary>
        /// 解绑产品信息
        /// </summary>
        /// <param name="slot">槽位</param>
        /// <param name="info">产品信息(out)</param>
        /// <returns> </returns>
        public virtual OperateResult UnbindProduct(int slot, out ProductInfo info)
        {
            lock (this.mProducts)
            {
                var node = this.mProducts.First;
                while (node != null)
                {
                    // Removes the first item in this slot and returns that instance through info.
                    // An empty slot yields MES上料盘没有产品.
                    if (slot == node.Value.Slot)
                    {
                        info = node.Value;
                        this.mProducts.Remove(node);
                        return OperateResult.CreateSuccessResult();
                    }
                    node = node.Next;
                }
            }
            info = null;
            return new OperateResult(ProcessResultCode.MES上料盘没有产品,
              string.Format("the slot:{0} is empty", slot)
            );
        }

        /// <summary>
        /// 解绑产品信息
        /// </summary>
        /// <param name="psn">产品序列号</param>
        /// <param name="info">产品信息(out)</param>
        /// <returns> </returns>
        public virtual OperateResult UnbindProduct(string psn, out ProductInfo info)
        {
            lock (this.mProducts)
            {
                var node = this.mProducts.First;
                while (node != null)
                {
                    // The comparison ignores case and skips the empty-string guard that
                    // ContainProduct has. An empty psn therefore removes the first item whose
                    // serial is empty.
                    if (string.Compare(node.Value.SerialNumber, psn, true) == 0)
                    {
                        info = node.Value;
                        this.mProducts.Remove(node);
                        return OperateResult.CreateSuccessResult();
                    }
                    node = node.Next;
                }
            }
            info = null;
            return new OperateResult(ProcessResultCode.MES上料盘没有产品,
              string.Format("no found the product:{0}", psn)
            );
        }
    }
}
