using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Model.Data;

namespace Zenteto.CommonModelLibrary.Settings
{
    /// <summary>
    /// 插件的自定义设置(键/值)
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PluginSettingsPair : StringKeyValuePair
    {
        public PluginSettingsPair() : this(string.Empty, string.Empty)
        {
        }

        public PluginSettingsPair(string key, string value) : base(key, value)
        {
        }

        public new virtual PluginSettingsPair Clone()
        {
            return new PluginSettingsPair(Key, Value);
        }
    }
}
