/*
 * Extends a running-time record with details about one application instance: station name, IP
 * list, state, version, expiry, plugin profile suffix, update location, deployment and UsbDogMode
 * flags, and a per-plugin status list. Clone builds an empty instance and hands it to CopyFrom,
 * which lets the base copy its own fields first and then copies these. Strings and flags are
 * assigned directly, while the plugin list is rebuilt from cloned entries so the copy never shares
 * that list with its source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Model.DataStore;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    [Serializable]
    public class ApplicationDetailInfo : ApplicationRunningTime
    {
        #region Constructors
        public ApplicationDetailInfo()
            : base()
        {
        }

        /// <summary>
        /// The tick count goes to the base constructor unchanged; this class adds no handling of
        /// its own.
        /// </summary>
        public ApplicationDetailInfo(long createtimeticks)
            : base(createtimeticks)
        {
        }
        #endregion

        #region Methods


        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone = true)
        {
            // The base copy runs for any source type, so a source that is not an
            // ApplicationDetailInfo still transfers base fields while the fields below keep their
            // current values.
            base.CopyFrom(obj, deepclone);

            if (obj is ApplicationDetailInfo)
            {
                ApplicationDetailInfo rhs = obj as ApplicationDetailInfo;

                StationName = rhs.StationName;
                MachineIpList = rhs.MachineIpList;
                AppState = rhs.AppState;
                AppVersion = rhs.AppVersion;
                UsbDogMode = rhs.UsbDogMode;
                ExpireDate = rhs.ExpireDate;
                PluginProfileSuffix = rhs.PluginProfileSuffix;
                IsNetworkDeployed = rhs.IsNetworkDeployed;
                UpdateLocationUrl = rhs.UpdateLocationUrl;

                // The list is replaced even when the source list is null or empty, so the target
                // ends with an empty list rather than null or its old entries.
                PluginsInfo = new List<PluginRunStatusInfo>();
                if (rhs.PluginsInfo != null && rhs.PluginsInfo.Count > 0)
                {
                    foreach (PluginRunStatusInfo info in rhs.PluginsInfo)
                    {
                        // Entries are cloned whether or not deepclone is set.
                        PluginsInfo.Add(info.Clone());
                    }
                }
            }
        }

        public override AbstractDataStoreBase Clone()
        {
            ApplicationDetailInfo info = new ApplicationDetailInfo();
            // Uses the default deepclone of true; the base decides what that flag changes for its
            // own fields.
            info.CopyFrom(this);
            return info;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Every property here shares the Design category and order index 1028.
        /// </summary>
        [DataMember]
        [DisplayName("程序版本号")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual string AppVersion { get; set; } = string.Empty;

        [DataMember]
        [DisplayName("升级路径")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual string UpdateLocationUrl { get; set; } = string.Empty;

        [DataMember]
        [DisplayName("配置文件后缀")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual string PluginProfileSuffix { get; set; } = string.Empty;

        [DataMember]
        [DisplayName("过期时间")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual string ExpireDate { get; set; } = string.Empty;

        [DataMember]
        [DisplayName("程序状态")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual string AppState { get; set; } = global::Zenteto.CommonModelLibrary.Plugin.AppState.CheckEnvironment.ToString();

        [DataMember]
        [DisplayName("StringResources.Language.StationName")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual string StationName { get; set; } = string.Empty;

        [DataMember]
        [DisplayName("机台IP地址列表")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual string MachineIpList { get; set; } = string.Empty;

        [DataMember]
        [DisplayName("插件信息")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual List<PluginRunStatusInfo> PluginsInfo { get; set; } = new List<PluginRunStatusInfo>();

        [DataMember]
        [DisplayName("是否为安装版本")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual bool IsNetworkDeployed { get; set; }

        [DataMember]
        [DisplayName("加密狗模式")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual bool UsbDogMode { get; set; }
        #endregion
    }
}
