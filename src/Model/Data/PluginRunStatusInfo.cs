/*
 * Holds a plugin's name, version and profile strings, plus a List<T> subclass with no added
 * behaviour. Clone builds an empty instance and fills it through CopyFrom, so any field CopyFrom
 * copies is also carried into the clone.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;

using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model.Args;
using System.Runtime.CompilerServices;

namespace Zenteto.CommonModelLibrary.Model.Data
{
    /// <summary>
    /// Each constructor only forwards to the matching List&lt;T&gt; constructor, so this list
    /// behaves exactly like List&lt;T&gt;.
    /// </summary>
    [Serializable]
    public class NotifyList<T> : List<T>
    {
        public NotifyList() : base()
        {

        }
        public NotifyList(int capacity) : base(capacity)
        {

        }
        public NotifyList(IEnumerable<T> collection): base(collection)
        {

        }
    }

    [Serializable]
    public class PluginRunStatusInfo
    {
        /// <summary>
        /// All three strings start as empty rather than null, so a new instance can be formatted or
        /// compared without null checks.
        /// </summary>
        [DataMember]
        [DisplayName("StringResources.Language.StationName")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual string Name { get; set; } = string.Empty;
        [DataMember]
        [DisplayName("插件版本号")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual string Version { get; set; } = string.Empty;
        [DataMember]
        [DisplayName("配置信息")]
        [Category("Design")]
        [OrderIndex(1028)]
        public virtual string Profile { get; set; } = string.Empty;
        public PluginRunStatusInfo()
        {
        }
        /// <summary>
        /// Assigns the three string references; strings are immutable, so source and target share
        /// no mutable state afterwards.
        /// </summary>
        public virtual void CopyFrom(PluginRunStatusInfo other, bool deepclone)
        {
            Name = other.Name;
            Version = other.Version;
            Profile = other.Profile;
        }
        public virtual PluginRunStatusInfo Clone()
        {
            PluginRunStatusInfo res = new PluginRunStatusInfo();
            res.CopyFrom(this,true);
            return res;
        }
    }
}
