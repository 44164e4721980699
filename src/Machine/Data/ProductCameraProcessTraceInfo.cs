/*
 * Holds the trace record of one product at a station: a station id, a virtual number, a slot,
 * physical and feeder serials, and a concurrent map of vision results keyed by camera id.
 * ResultCode, ResultRemark and ResultDetail are computed from that map on each read. If there are
 * no cameras the result is Empty; otherwise it is taken from the first failing entry found, and
 * Pass when none fails. The NotifyPropertyChanged override makes every property change increment
 * UpdateTimeTicks, and the camera-result writers bump it too, so the value acts as a change
 * counter. CopyFrom, Clone and the two merge methods move data between records. A merge keeps, per
 * camera, whichever result has the higher UpdateTimeTicks, and reports whether anything changed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model.DataStore;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Vision;
using System.ComponentModel;
using System.Xml.Serialization;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 生产过程中最常用的数据载体信息
    /// </summary>
    [Serializable]
    public class ProductCameraProcessTraceInfo : AbstractDataStoreBase
    {
        private long mVsn = 0;
        private int mSlot = 0;
        private string mPsn = string.Empty;
        private string mFsn = string.Empty;
        /// <summary>
        /// Defaults to -1 unless a constructor or setter assigns a station id.
        /// </summary>
        private int mStationID = -1;

        /// <summary>
        /// 工序ID
        /// </summary>
        public virtual int StationID
        {
            get
            {
                return mStationID;
            }
            set
            {
                // A change here goes through the NotifyPropertyChanged override, which also
                // increments UpdateTimeTicks.
                if(mStationID != value)
                {
                    int oldvalue = mStationID;
                    mStationID = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 虚拟SerialNumber，用于虚拟产品Tracking管理
        /// </summary>
        public virtual long VSN
        {
            get
            {
                return mVsn;
            }
            set
            {
                if (mVsn != value)
                {
                    long oldvalue = mVsn;
                    mVsn = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// Physical SerialNumber
        /// </summary>
        public virtual string PSN
        {
            get
            {
                return mPsn;
            }
            set
            {
                // This comparison is ordinal and case-sensitive, unlike the base SerialNumber
                // setter.
                if(mPsn != value)
                {
                    string oldvalue = mPsn;
                    mPsn = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 对应Placement的插槽号
        /// 0:FeedSlot,1:WorkSlot,2:OutSlot
        /// 如果结果是NG，则为testdevice的插槽号
        /// </summary>
        public virtual int Slot
        {
            get
            {
                return mSlot;
            }
            set
            {
                if(mSlot != value)
                {
                    int oldvalue = mSlot;
                    mSlot = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        /// <summary>
        /// feeder serial number
        /// </summary>
        public virtual string FSN
        {
            get
            {
                return mFsn;
            }
            set
            {
                if (mFsn != value)
                {
                    string oldvalue = mFsn;
                    mFsn = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 当前过程的最终处理结果
        /// </summary>
        public virtual ProcessResultCode ResultCode
        {
            get
            {
                // An empty map gives Empty. Once ResetCameraResultList has filled it with Unkown
                // entries, the map is no longer empty.
                if (mCameraResultList.Count > 0)
                {
                    var operresult = mCameraResultList.Where((item) =>
                    {
                        if (!item.Value.IsSuccess)
                        {
                            // 筛选出不成功的结果
                            return true;
                        }
                        return false;
                    });

                    // ConcurrentDictionary does not enumerate in key order, so "first" means the
                    // first failing entry the enumeration yields, not necessarily the lowest
                    // camera id.
                    if (operresult != null && operresult.Count() > 0)
                    {
                        return operresult.First().Value.ResultCode;
                    }
                    // 假如所有相机都成功的话，就返回Pass
                    return ProcessResultCode.Pass;
                }

                return ProcessResultCode.Empty;
            }
        }
        /// <summary>
        /// 理由可以为空
        /// </summary>
        public virtual string ResultRemark
        {
            get
            {
                // Uses the same failure filter as ResultCode. An empty map, or one where every
                // entry succeeds, gives an empty string.
                var operresult = mCameraResultList.Where((item) =>
                {
                    if (!item.Value.IsSuccess)
                    {
                        // 筛选出不成功的结果
                        return true;
                    }
                    return false;
                });

                if (operresult != null && operresult.Count() > 0)
                {
                    return operresult.First().Value.ResultRemark;
                }
                return string.Empty;
            }
        }

        public virtual string ResultDetail
        {
            get
            {
                var str = new StringBuilder();
                // Any with a predicate that always returns false visits every entry. Two cameras
                // give text like "0:Pass,1:Unkown," with a trailing comma.
                mCameraResultList.Any((item) =>
                {
                    str.AppendFormat("{0}:{1},",item.Key,item.Value.ResultCode);
                    return false;
                });
                return str.ToString();
            }
        }

        /// <summary>
        /// 相机的操作结果
        /// </summary>
        [XmlIgnore]
        [Ignore]
        [Dapper.Rainbow.IgnoreProperty(true)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IList<KeyValuePair<int, VisionAlgorithmOperateResult>> CameraResultList
        {
            get
            {
                // Returns a snapshot list. Adding or removing items in it does not touch the map,
                // but the result objects in it are the same instances the map holds.
                return mCameraResultList.ToList();
            }
        }

        /// <summary>
        /// 存储每个相机的处理结果，key=0 表示中心相机，其他依次表示连接轨道进入机器走向的顺序
        /// Key：相机ID，从0开始，0：中心相机，其他相机依次增加（相对机台前端进入方向，依次增加ID，即系统工位顺序）
        /// Value：相机处理结果(<ProcessResultCode,备注信息>)
        /// </summary>
        [XmlIgnore]
        [Ignore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ConcurrentDictionary<int, VisionAlgorithmOperateResult> mCameraResultList = new ConcurrentDictionary<int, VisionAlgorithmOperateResult>();

        #region ctor
        /// <summary>
        /// default ctor
        /// </summary>
        public ProductCameraProcessTraceInfo() : base()
        {
            UpdateTimeTicks = 0; // 设置为0，避免RTrace查询列表时没有更新时间
        }

        /// <summary>
        /// This constructor does not chain explicitly, so the base default constructor runs. The
        /// fields are then assigned directly, which raises no notifications.
        /// </summary>
        public ProductCameraProcessTraceInfo(int stationid, long vsn, int slot, string psn, string fsn)
        {
            mStationID = stationid;
            mVsn = vsn;
            mSlot = slot;
            mPsn = psn;
            mFsn = fsn;

            UpdateTimeTicks = 0; // 设置为0，避免RTrace查询列表时没有更新时间
        }

        /// <summary>
        /// ctor
        /// </summary>
        public ProductCameraProcessTraceInfo(long createtimeticks) : base(createtimeticks)
        {
            UpdateTimeTicks = 0; // 设置为0，避免RTrace查询列表时没有更新时间
        }

        /// <summary>
        /// copy ctor
        /// </summary>
        /// <param name="other"></param>
        public ProductCameraProcessTraceInfo(AbstractDataStoreBase other) : base(other)
        {
            // none
        }
        #endregion
        #region Abstract Communication StoreData Members
        /// <summary>
        /// 从另外一个实例复制指定字段信息进来 
        /// </summary>
        /// <param name="obj"></param>
        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }

            // The base part is always copied, even when the source is not a
            // ProductCameraProcessTraceInfo.
            base.CopyFrom(obj, deepclone); // 复制父类的属性

            if (obj is ProductCameraProcessTraceInfo)
            {
                ProductCameraProcessTraceInfo m = obj as ProductCameraProcessTraceInfo;

                // The deep path writes the fields directly and stays silent. The shallow path uses
                // the setters, so each differing value raises a notification and increments
                // UpdateTimeTicks.
                if (deepclone)
                {
                    mPsn = m.mPsn;
                    mSlot = m.mSlot;
                    mVsn = m.mVsn;
                    mFsn = m.mFsn;
                    mStationID = m.mStationID;
                }
                else
                {
                    PSN = m.PSN;
                    Slot = m.Slot;
                    VSN = m.VSN;
                    FSN = m.FSN;
                    StationID = m.StationID;
                }

                // The camera map is replaced wholesale. A deep copy clones each result; a shallow
                // copy shares the source's result objects.
                mCameraResultList.Clear();
                foreach(var item in m.mCameraResultList)
                {
                    mCameraResultList.TryAdd(item.Key, deepclone ? item.Value.Clone() as VisionAlgorithmOperateResult : item.Value);
                }
            }
        }

        /// <summary>
        /// 复制本实例，并返回复制的新实例，采用的深表复制
        /// </summary>
        /// <returns>被复制的实例</returns>
        public override AbstractDataStoreBase Clone()
        {
            // Builds a default instance, then deep-copies this one into it.
            var clone = new ProductCameraProcessTraceInfo();
            clone.CopyFrom(this, true);
            return clone;
        }

        /// <summary>
        /// 检查两个实例是否指向一个实例
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is ProductCameraProcessTraceInfo)
            {
                ProductCameraProcessTraceInfo d1 = obj as ProductCameraProcessTraceInfo;
                // Two records are equal when both creation ticks and VSN match. Otherwise the
                // operands are object-typed, so == falls back to reference identity.
                if (CreateTimeTicks == d1.CreateTimeTicks && VSN == d1.VSN)
                {
                    return true;
                }
            }
            return this == obj;
        }
        #endregion

        /// <summary>
        /// 重置相机的结果数量
        /// </summary>
        /// <param name="max_camera_count">最大的相机数量</param>
        public virtual void ResetCameraResultList(int max_camera_count)
        {
            // Takes the same instance lock as MergeFromOther's field block.
            lock (this)
            {
                if (mCameraResultList == null)
                {
                    mCameraResultList = new System.Collections.Concurrent.ConcurrentDictionary<int, VisionAlgorithmOperateResult>();
                }
                // Ids 0 to max-1 are overwritten with fresh, separate Unkown results, and higher
                // ids are kept. Example: entries {0, 1, 5} with max 3 become 0, 1 and 2 reset,
                // with 5 untouched. A count of zero or less resets nothing.
                for (int i = 0; i < max_camera_count; i++)
                {
                    var result = VisionAlgorithmOperateResult.CreateFailedResult(ProcessResultCode.Unkown, string.Empty);
                    mCameraResultList.AddOrUpdate(i, result, (c, r) => result);
                }
                // Here the counter is zeroed after a bulk reset, whereas single-camera writes
                // increment it.
                UpdateTimeTicks = 0;
            }
        }

        /// <summary>
        /// 重置指定相机的值
        /// </summary>
        /// <param name="camera_id"></param>
        public virtual void ResetCameraResult(int camera_id)
        {
            var result = VisionAlgorithmOperateResult.CreateFailedResult(ProcessResultCode.Unkown, string.Empty);
            // Both the add and update delegates bump the counter. Under contention
            // ConcurrentDictionary may run a delegate more than once, so the counter can rise by
            // more than one.
            mCameraResultList.AddOrUpdate(camera_id, (c) => { UpdateTimeTicks++; return result; }, (c, r) => { UpdateTimeTicks++; return result; }); // 默认清空为Unknown结果
        }

        /// <summary>
        /// 将一个相机的结果保存到集合中
        /// </summary>
        /// <param name="camera_id"></param>
        /// <param name="result"></param>
        public virtual void AddOrUpdateCameraResult(int camera_id, VisionAlgorithmOperateResult result, bool force_change = false)
        {
            // A null result is silently ignored.
            if (result != null)
            {
                AddOrUpdateCameraResult(camera_id, result.ResultCode, result.ResultRemark, force_change);
            }
        }

        /// <summary>
        /// 将一个相机的结果保存到集合中
        /// </summary>
        /// <param name="camera_id"></param>
        /// <param name="resultcode"></param>
        /// <param name="resultremark"></param>
        public virtual void AddOrUpdateCameraResult(int camera_id, ProcessResultCode resultcode, string resultremark, bool force_change = false)
        {
            // This new object is stored only when the id is absent. An existing entry is modified
            // in place instead.
            var result = new VisionAlgorithmOperateResult(resultcode, resultremark);
            // The update path casts codes to ushort. Unless force_change is set, a stored code
            // above 1 is kept when the incoming code is 1 or below; for example a stored 2
            // followed by an incoming 1 keeps 2.
            mCameraResultList.AddOrUpdate(camera_id, (c) =>
            {
                UpdateTimeTicks++;
                return result;
            },
            (c, r) => {

                // 如果已经OK了，但是来的结果还是NG的话，则忽略
                if (!force_change && (ushort)r.ResultCode > 1 && (ushort)result.ResultCode <= 1)
                {
                    return r;
                }

                // 如果修改了，则修改时间ticks
                var oldticks = r.UpdateTimeTicks;
                r.ResultCode = resultcode;
                r.ResultRemark = resultremark;
                // The record's counter is bumped only if the result's own UpdateTimeTicks moved
                // during the two assignments above.
                if (oldticks != r.UpdateTimeTicks)
                {
                    UpdateTimeTicks++;
                }
                return r; 
            }); 

        }

        /// <summary>
        /// 获取指定相机的处理结果，如果没有包含指定相机值，返回false
        /// </summary>
        /// <param name="camera_id"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public virtual bool GetCameraResult(int camera_id, out VisionAlgorithmOperateResult result)
        {
            // On a missing id this returns false and the out value is null.
            return mCameraResultList.TryGetValue(camera_id, out  result);
        }

        /// <summary>
        /// 获取指定相机的处理结果，如果没有包含指定相机值，返回null
        /// </summary>
        /// <param name="camera_id"></param>
        /// <returns></returns>
        public virtual VisionAlgorithmOperateResult GetCameraResult(int camera_id)
        {
            VisionAlgorithmOperateResult result = null;

            if(mCameraResultList.TryGetValue(camera_id, out result))
            {
                return result;
            }
            

            return null;
        }

        
        /// <summary>
        /// 遍历相机处理结果集合，match返回true时终止遍历
        /// </summary>
        public virtual void ForEachCameraResult(Func<int, VisionAlgorithmOperateResult, bool> match)
        {
            // Any stops the walk at the first entry for which match returns true.
            mCameraResultList.Any(item =>
            {
                return match(item.Key, item.Value);
            });
        }

        /// <summary>
        /// 返回相机处理结果集合
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<KeyValuePair<int, VisionAlgorithmOperateResult>> WhereCameraResult(Func<KeyValuePair<int, VisionAlgorithmOperateResult>, bool> predicate)
        {
            // The filter is lazy: it runs against the live map each time the result is enumerated.
            return mCameraResultList.Where(item =>
            {
                return predicate(item);
            });
        }

        /// <summary>
        /// 合并一个相机结果集合到本实例
        /// </summary>
        /// <param name="other"></param>
        public virtual bool MergeOtherCameraResultList(IList<KeyValuePair<int, VisionAlgorithmOperateResult>> other)
        {
            // The passed list is changed: matched entries are removed from it. MergeFromOther
            // passes a fresh ToList snapshot, so the other record's map stays as it was.
            bool changed = false;
            // 先循环和本实例存在的相机结果进行合并 
            mCameraResultList.Any(item =>
            {
                foreach (var other_item in other)
                {
                    if (other_item.Key == item.Key)
                    {
                        // The newer result wins and is copied into the existing local object. With
                        // equal ticks the local result is kept.
                        if (other_item.Value.UpdateTimeTicks > item.Value.UpdateTimeTicks)
                        {
                            // 则修改了数据，因此发生了变化
                            changed = true;
                            item.Value.CopyFrom(other_item.Value, true);
                        }
                        // 然后从other集合中删除该值
                        other.Remove(other_item);
                        // Breaking right after Remove stops the foreach from advancing over the
                        // list it just changed.
                        break; // 终止查找
                    }
                }
                return false;
            });

            // 把剩余的数据合并到本实例中 
            if (other.Count > 0)
            {
                // What remains are camera ids with no local entry. Each is copied into a new
                // object. TryAdd fails if the id appeared meanwhile, and changed is then left as
                // it was.
                foreach (var item in other)
                {
                    VisionAlgorithmOperateResult result = new VisionAlgorithmOperateResult();
                    result.CopyFrom(item.Value, true);
                    if (mCameraResultList.TryAdd(item.Key, result))
                    {
                        changed = true;
                    }
                }
            }

            return changed;
        }

        public virtual bool MergeFromOther(ProductCameraProcessTraceInfo other)
        {
            bool changed = false;
            lock (this)
            {
                // Each field is compared and then overwritten, and changed is set if any of them
                // differed. The direct field writes raise no notifications.
                if (mPsn != other.PSN)
                {
                    changed = true;
                }
                mPsn = other.PSN;

                if(mSlot != other.mSlot)
                {
                    changed = true;
                }
                mSlot = other.Slot;

                if(mVsn != other.mVsn)
                {
                    changed = true;
                }
                mVsn = other.VSN;

                if (mFsn != other.mFsn)
                {
                    changed = true;
                }
                mFsn = other.FSN;

                if(mStationID != other.mStationID)
                {
                    changed = true;
                }
                mStationID = other.StationID;
            }

            // 合并一下相机集合
            if (MergeOtherCameraResultList(other.CameraResultList))
            {
                changed = true;
            }

            if (changed)
            {
                // The base part is copied shallowly, and only when a field or camera result
                // actually changed.
                base.CopyFrom(other, false); // 复制父类信息
            }

            return changed;
        }
        #region NotifyPropertyChanged
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // The name check ignores case. It skips the increment when the changing property is
            // UpdateTimeTicks itself. Example: PSN going from "A" to "B" moves UpdateTimeTicks
            // from 4 to 5, then the PSN notification goes on to the base.
            if (string.Compare("UpdateTimeTicks", propertyName, true) != 0)
            {
                UpdateTimeTicks++; // update timeticks for DataMonitorThread
            }

            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }
        #endregion
    }


}
