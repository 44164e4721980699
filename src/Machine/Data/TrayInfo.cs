/*
 * Tray record with a model name, a row and column count, and a linked list of TrayItemInfo
 * entries. The Products property exposes that list as a copy and replaces it on assignment.
 * CopyFrom copies the tray's fields and rebuilds the list, cloning items on a deep copy and
 * sharing them otherwise. In every case it calls CheckAndInitialize on each item so its parent is
 * this tray. CheckAndInitialize re-parents all items the same way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 料盘类型信息
    /// </summary>
    [Serializable]
    [Description("料盘类型信息")]
    [ComVisible(true)]
    [System.Runtime.Serialization.DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TrayInfo : AbstractCollectDataBase
    {
        [NonSerialized,XmlIgnore]
        public const string DEFAULT_MODE = "default";

        /// <summary>
        /// A new tray starts with model DEFAULT_MODE and a size of one row by one column.
        /// </summary>
        private string mModel = DEFAULT_MODE;
        private int mMaxRowCount = 1;
        private int mMaxCellCount = 1;

        /// <summary>
        /// This is the backing list, excluded from binary and XML serialization. Products is the
        /// public way to read and replace it.
        /// </summary>
        [NonSerialized, XmlIgnore]
        [Attr.Ignore]
        private readonly LinkedList<TrayItemInfo> mTrayItems = new LinkedList<TrayItemInfo>();


        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual string Model
        {
            get { return mModel; }
            set {
                // The comparison ignores case. For example, assigning "DEFAULT" over "default"
                // keeps the old text and raises no notification.
                if (string.Compare(mModel, value, true) != 0)
                {
                    var oldValue = mModel;
                    mModel = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// 行数
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual int MaxRowCount
        {
            get { return mMaxRowCount; }
            set
            {
                if (mMaxRowCount != value)
                {
                    var oldValue = mMaxRowCount;
                    mMaxRowCount = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }
        /// <summary>
        /// 列数
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual int MaxCellCount
        {
            get { return mMaxCellCount; }
            set
            {
                if (mMaxCellCount != value)
                {
                    var oldValue = mMaxCellCount;
                    mMaxCellCount = value;
                    NotifyPropertyChanged(oldValue, value);
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Attr.OrderIndex(50)]
        public virtual TrayItemInfo[] Products
        {
            get
            {
                // The result is a copy. Editing the returned array does not change the tray.
                return mTrayItems.ToArray();
            }
            set
            {
                // Under the lock, the list is cleared and refilled in the given order, and each
                // item is parented to this tray. A null or empty array leaves the tray empty.
                lock (mTrayItems)
                {
                    mTrayItems.Clear();
                    if (value != null && value.Length > 0)
                    {
                        foreach (var node in value)
                        {
                            mTrayItems.AddLast(node);
                            node.CheckAndInitialize(this);
                        }
                    }
                }
            }
        }

        public TrayInfo()
        {

        }

        public TrayInfo(TrayInfo other)
            : this()
        {
            CopyFrom(other, true);
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null) return;
            base.CopyFrom(obj, deepclone);
            if (obj is TrayInfo)
            {
                var other = obj as TrayInfo;
                // Fields are written directly, so copying raises no notifications.
                this.mModel = other.Model;
                this.mMaxCellCount = other.MaxCellCount;
                this.mMaxRowCount = other.MaxRowCount;

                this.mTrayItems.Clear();

                if (other.mTrayItems.Count > 0)
                {
                    var node = other.mTrayItems.First;
                    while (node != null)
                    {
                        var item = node.Value;
                        if (deepclone)
                        {
                            item = node.Value.Clone() as TrayItemInfo;
                        }
                        this.mTrayItems.AddLast(item);
                        // Unlike FixtureInfo, both deep and shallow copies re-parent each item
                        // here. Shared items therefore stop pointing at the source tray.
                        item.CheckAndInitialize(this);
                        node = node.Next;
                    }
                }
            }
        }

        public override INodeCloneAble Clone()
        {
            return new TrayInfo(this);
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            // Re-points every item's parent at this tray.
            var node = this.mTrayItems.First;
            while (node != null)
            {
                node.Value.CheckAndInitialize(this);
                node = node.Next;
            }
        }
    }
}
