/*
 * Holds a plugin's saved settings: its assembly, module name and version strings, the enable and
 * auto-load flags, and a list of custom key/value pairs. Each setter raises a change notification
 * only when the value really differs. CopyFrom copies the base state and then these fields,
 * handing every custom pair this profile through CheckAndInitialize; the copy constructor and
 * Clone both go through it. The key/value helpers scan CustomValues in order with a case-sensitive
 * comparison, so the first pair with a matching key wins.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Users;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Settings
{
  /// <summary>
    /// 插件设置文件
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PluginProfileBase : AbstractProfileSettings
    {
        [DataMember]
        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.Category("StringResources.Language.Category_Plugins")]
        [System.ComponentModel.DisplayName("StringResources.Language.Assembly"), OrderIndex(100), Zenteto.CommonModelLibrary.Attr.ReadOnly(true, true)]
        public virtual string Assembly { get {
                return mAssembly;
            }
            set {
                // The comparison ignores case, so changing "Foo.dll" to "foo.dll" neither stores
                // the new text nor notifies. Arguments are evaluated left to right, so
                // NotifyPropertyChanged receives the old value first and the new value second,
                // after the assignment.
                if (string.Compare(mAssembly,value,true)!=0)
                    NotifyPropertyChanged(mAssembly, mAssembly = value);
            }
        }


        
        [DataMember]
        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.Category("StringResources.Language.Category_Plugins")]
        [System.ComponentModel.DisplayName("StringResources.Language.ModuleName"), OrderIndex(101), Zenteto.CommonModelLibrary.Attr.ReadOnly(true, true)]
        public virtual string ModuleName
        {
            get
            {
                return mModuleName;
            }
            set
            {
                if (string.Compare(mModuleName, value, true) != 0)
                    NotifyPropertyChanged(mModuleName, mModuleName = value);
            }
        }

        [DataMember]
        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.Category("StringResources.Language.Category_Plugins")]
        [System.ComponentModel.DisplayName("StringResources.Language.Version"), OrderIndex(102), Zenteto.CommonModelLibrary.Attr.ReadOnly(true, true)]
        public virtual string Version
        {
            get
            {
                return mVersion;
            }
            set
            {
                if (string.Compare(mVersion, value, true) != 0)
                    NotifyPropertyChanged(mVersion, mVersion = value);
            }
        }


        private string mAssembly = string.Empty;
        private string mModuleName = string.Empty;
        private string mVersion = string.Empty;

        /// <summary>
        /// Both flags start as true, so a new profile is enabled and auto-loaded unless a saved
        /// value says otherwise.
        /// </summary>
        private bool mEnable = true;  
        [DataMember]
        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.Category("StringResources.Language.Category_Plugins")]
        [System.ComponentModel.DisplayName("StringResources.Language.Enable"), OrderIndex(105)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual bool Enable
        {
            get
            {
                return mEnable;
            }
            set
            {
                if (mEnable != value)
                    NotifyPropertyChanged(mEnable, mEnable = value);
            }
        }

        private bool mAutoLoaded = true;    
        [DataMember]
        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.Category("StringResources.Language.Category_Plugins")]
        [System.ComponentModel.DisplayName("StringResources.Language.AutoLoaded"), OrderIndex(106)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        public virtual bool AutoLoaded
        {
            get
            {
                return mAutoLoaded;
            }
            set
            {
                if (mAutoLoaded != value)
                    NotifyPropertyChanged(mAutoLoaded, mAutoLoaded = value);
            }
        }

        /// <summary>
        /// The setter is public, so this list can become null; CheckAndInitialize replaces a null
        /// list with an empty one.
        /// </summary>
        [DataMemberAttribute]
        [System.ComponentModel.Category("StringResources.Language.Category_Plugins")]
        [System.ComponentModel.DisplayName("StringResources.Language.CustomSettings"), OrderIndex(107)]
        public List<PluginSettingsPair> CustomValues { get; set; } = new List<PluginSettingsPair>();

        public PluginProfileBase()
        {
            mEnable = true;
            mAutoLoaded = true;
            mAssembly = string.Empty;
            mModuleName = string.Empty;
            mVersion = string.Empty;
            CustomValues = new List<PluginSettingsPair>();
        }

        /// <summary>
        /// The three strings are stored as given, without the change check or notification the
        /// setters apply, and null is not replaced by an empty string.
        /// </summary>
        public PluginProfileBase(string dllname, string name,string ver)
        {
            mEnable = true;
            mAutoLoaded = true;
            mAssembly = dllname;
            mModuleName = name;
            mVersion = ver;
            CustomValues = new List<PluginSettingsPair>();
        }

        /// <summary>
        /// Chaining to this() creates CustomValues before CopyFrom clears and refills it.
        /// </summary>
        public PluginProfileBase(PluginProfileBase other):this()
        {
            CopyFrom(other, true);
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null) return;
            // The base state is copied even when obj is not a PluginProfileBase; the fields below
            // are copied only when it is.
            base.CopyFrom(obj, deepclone);
            if (obj is PluginProfileBase)
            {
                PluginProfileBase other = (obj as PluginProfileBase);
                // The fields are written directly rather than through the setters, so copying
                // raises no change notifications.
                mAutoLoaded = other.AutoLoaded;
                mEnable = other.Enable;
                mAssembly = other.Assembly;
                mModuleName = other.ModuleName;
                mVersion = other.Version;

                // Existing pairs are dropped, so after a copy the list holds only the source's
                // pairs.
                CustomValues.Clear();
                if (deepclone)
                {
                    foreach (var v in other.CustomValues)
                    {
                        // Each pair is cloned, so editing a value here leaves the source profile's
                        // pairs untouched.
                        PluginSettingsPair pair = v.Clone();
                        CustomValues.Add(pair);
                        pair.CheckAndInitialize(this);
                    }
                }
                else
                {
                    // The shallow path shares the same pair objects with the source, and each of
                    // them is then initialized with this profile as its parent.
                    CustomValues.AddRange(other.CustomValues);
                    foreach (var item in CustomValues)
                    {
                        item.CheckAndInitialize(this);
                    }
                }
            }
        }

        public override INodeCloneAble Clone()
        {
            // The copy constructor calls CopyFrom with deepclone set to true, so a clone owns its
            // own pair objects.
            return new PluginProfileBase(this);
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            // A null list is replaced and the method returns at once, because there are no pairs
            // left to initialize.
            if (CustomValues == null)
            {
                CustomValues = new System.Collections.Generic.List<PluginSettingsPair>();
                return;
            }
            foreach (var custom in CustomValues)
            {
                custom.CheckAndInitialize(this);
            }
        }

        /// <summary>
        /// 是否为私有的配置，私有的配置不会保存至全局配置文件
        /// </summary>
        /// <returns></returns>
        public virtual bool IsPrivateProfile()
        {
            return false;
        }

        /// <summary>
        /// An existing pair is updated in place and returned; otherwise a new pair is appended.
        /// Calling SetValue("Port","80") and then SetValue("Port","81") leaves one pair holding
        /// "81", while "port" would add a second pair because the comparison is case-sensitive.
        /// </summary>
        public PluginSettingsPair SetValue(String key, String value)
        {
            foreach (var v in CustomValues)
            {
                if (String.Compare(v.Key, key) == 0)
                {                    
                    v.Value = value;
                    return v;
                }
            }
            PluginSettingsPair pair = new PluginSettingsPair(key, value);
            CustomValues.Add(pair);
            return pair;
        }


        public String GetValue(String key)
        {
            foreach (var v in CustomValues)
            {
                if (String.Compare(v.Key, key) == 0)
                {
                    return v.Value;   
                }
            }
            // A missing key and a key stored with an empty value both return String.Empty, so the
            // caller cannot tell them apart.
            return String.Empty;
        }

        public int GetInteger(String key,int default_value)
        {
            foreach (var v in CustomValues)
            {
                if (String.Compare(v.Key, key) == 0)
                {
                    // Any parse failure, such as "12a", a null value or an overflow, is caught and
                    // returns default_value, the same result as a missing key.
                    try
                    {
                        return int.Parse(v.Value);
                    }
                    catch { }
                    return default_value;   
                }
            }
            return default_value;
        }

        public PluginSettingsPair RemoveValue(String key)
        {
            foreach (var v in CustomValues)
            {
                if (String.Compare(v.Key, key) == 0)
                {
                    // Removing an item inside the foreach is allowed here only because the method
                    // returns at once, before the enumerator moves on.
                    CustomValues.Remove(v);
                    return v;
                }
            }
            // Null means no pair had the key; otherwise the removed pair is returned to the
            // caller.
            return null;  
        }

        public void EnumSettings(Action<String, String> action)
        {
            // A null action does nothing. Pairs are passed in list order, and an action that adds
            // or removes pairs during the loop would make the List enumerator throw.
            if (action == null) return;
            foreach (var v in CustomValues)
            {
                action(v.Key, v.Value);
            }
        }
    }
}
