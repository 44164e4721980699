/*
 * Holds the heartbeat payload a machine sends to the server: station name, IP address, send count
 * and a remote heartbeat tick value. The reply uses the same shape. A setter stores a new value
 * and calls the base class's NotifyPropertyChanged with the old and new values only when the value
 * differs, so assigning the same value again stays silent. CopyFrom and Clone run the base class
 * copy and then move the four fields across directly, without raising notifications.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Model.DataStore;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 发送给服务器的心跳包结构内容，和返回值的结构一致
    /// </summary>
    [Serializable]
    [DataContract]
    public class MachineHeartBeatInfo : AbstractDataStoreBase
    {
        /// <summary>
        /// RemoteHeartBeatTicks starts at 0 and the two strings start empty rather than null.
        /// </summary>
        private long mSyncCount;
        private long mRemoteHeartBeatTicks = 0;
        private string mStationName = string.Empty;

        /// <summary>
        /// 站点名称
        /// </summary>
        [DataMember]
        [System.ComponentModel.DisplayName("StringResources.Language.StationName")]
        [Category("Design")]
        [OrderIndex(1027)]
        public virtual string StationName
        {
            get { return mStationName; }
            set
            {
                // Plain string inequality is case-sensitive, so "Line1" replacing "line1" counts
                // as a change and notifies, unlike IpAddress below.
                if(mStationName != value)
                {
                    var old_val = mStationName;
                    mStationName = value;
                    NotifyPropertyChanged(old_val, value);
                }
            }
        }
        private string mIpAddress = string.Empty;

        /// <summary>
        /// 机台ip地址，用于远端服务器连接
        /// </summary>
        [Description("服务器ip地址")]
        [DisplayName("StringResources.Language.IpAddress")]
        [DataMember]
        [Category("Data")]
        [OrderIndex(100)]
        public virtual string IpAddress
        {
            get { return mIpAddress; }
            set
            {
                // Case is ignored: assigning "ABC" over "abc" makes Compare return 0, so the old
                // casing is kept and no notification is raised.
                if (String.Compare(mIpAddress, value, true) != 0)
                {
                    var old_val = mIpAddress;
                    mIpAddress = value;
                    NotifyPropertyChanged(old_val, value);
                }
            }
        }

        /// <summary>
        /// 当前消息发送的次数
        /// </summary>
        [DataMember]
        [Category("Data")]
        [OrderIndex(100)]
        public virtual long SyncCount
        {
            get { return mSyncCount; }
            set
            {
                if (mSyncCount != value)
                {
                    var old_val = mSyncCount;
                    mSyncCount = value;
                    NotifyPropertyChanged(old_val, value);
                }
            }
        }

        /// <summary>
        /// 全球标准心跳时间
        /// </summary>
        [ColumnType(System.Data.DbType.Int64)]
        [XmlAttribute]
        public virtual long RemoteHeartBeatTicks
        {
            // This property has no [DataMember], so DataContract serialization leaves it out; it
            // is marked as an XML attribute and an Int64 column instead.
            get
            {
                return mRemoteHeartBeatTicks;
            }
            set
            {
                if (mRemoteHeartBeatTicks != value)
                {
                    var old_val = mRemoteHeartBeatTicks;
                    mRemoteHeartBeatTicks = value;
                    NotifyPropertyChanged(old_val, value);
                }
            }
        }

        public MachineHeartBeatInfo() : base()
        {

        }

        /// <summary>
        /// Passes the given creation time in ticks to the base store.
        /// </summary>
        public MachineHeartBeatInfo(long createtimeticks) : base(createtimeticks)
        {

        }

        /// <summary>
        /// Clone一个新心跳信息对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone"></param>
        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);
            // The type test limits the field copy to heartbeat objects; any other
            // AbstractDataStoreBase only has its base part copied, and these four fields keep
            // their values.
            if (obj is MachineHeartBeatInfo)
            {
                var other = obj as MachineHeartBeatInfo;
                // Fields are written directly rather than through the setters, so no change
                // notification fires. Strings and longs need no deeper copy, so deepclone only
                // affects the base.
                mStationName = other.mStationName;
                mIpAddress = other.mIpAddress;
                mSyncCount = other.mSyncCount;
                mRemoteHeartBeatTicks = other.mRemoteHeartBeatTicks;
            }
        }

        /// <summary>
        /// Clone一个新心跳信息对象
        /// </summary>
        /// <returns></returns>
        public override AbstractDataStoreBase Clone()
        {
            MachineHeartBeatInfo new_obj = new MachineHeartBeatInfo();
            new_obj.CopyFrom(this, true);
            return new_obj;
        }
    }
}
