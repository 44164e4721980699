using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Settings
{
    /// <summary>
    /// 设置文件的基类: 记录设置的版本, 加载后把旧版本的设置升级到最新版本
    /// (不是 AbstractNodeBase: PluginProfileBase 自己定义 Enable)
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractProfileSettings : AbstractCustomSerialize
    {
        private int mVersionCode = 0;

        /// <summary>
        /// 设置的版本
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Browsable(false)]
        [OrderIndex(50)]
        public virtual int VersionCode
        {
            get { return mVersionCode; }
            set
            {
                if (mVersionCode != value)
                {
                    NotifyPropertyChanged(mVersionCode, mVersionCode = value);
                }
            }
        }

        protected AbstractProfileSettings()
        {
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null) return;
            if (obj is AbstractProfileSettings)
            {
                var other = obj as AbstractProfileSettings;
                mVersionCode = other.mVersionCode;
                base.CopyFrom(other);
            }
        }

        /// <summary>
        /// 检查并初始化设置; 版本低于最新版本时升级
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            int last = GetLastVersionCode();
            if (mVersionCode < last)
            {
                OnVersionUpgrade(mVersionCode);
                VersionCode = last;
            }
        }

        /// <summary>
        /// 最新的设置版本
        /// </summary>
        public virtual int GetLastVersionCode()
        {
            return 0;
        }

        /// <summary>
        /// 把设置从 currentVersion 升级到最新版本, 子类重载
        /// </summary>
        protected virtual void OnVersionUpgrade(int currentVersion)
        {
            LoggerFactory.GetLogger(GetType()).Infof("{0} upgrade from version {1} to {2}", GetType().Name, currentVersion, GetLastVersionCode());
        }
    }
}
