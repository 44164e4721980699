using System;
using System.Runtime.InteropServices;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 静态属性，用于描述插件
    /// </summary>
    [ComVisible(true)]
    [Guid("F9851EE2-7119-43CD-B214-C69BC0E4B1A2")]
    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {

        /// <summary>
        /// The five-argument form gives DefaultEnabled true, AutoLoaded false and Priority 0.
        /// </summary>
        public PluginAttribute(string author, string contact, string name, string copyRight, string description)
        {
            Description = new PluginDescription(author, contact, name, copyRight, description);
        }

        /// <summary>
        /// Chains to the seven-argument form with defaultEnabled true, so the plugin is still not
        /// auto-loaded.
        /// </summary>
        public PluginAttribute(string author, string contact, string name, string copyRight, string description, int priority)
            : this(author, contact, name, copyRight, description, priority, true)
        {
        }

        public PluginAttribute(string author, string contact, string name, string copyRight, string description, int priority, bool defaultEnabled)
        {
            // Passes false for the auto-load flag explicitly through the eight-argument
            // PluginDescription constructor. The seven-argument PluginDescription constructor
            // would have set AutoLoaded to true instead.
            Description = new PluginDescription(author, contact, name, copyRight, description, priority, defaultEnabled, false);
        }

        public PluginAttribute(string author, string contact, string name, string copyRight, string description, int priority, bool defaultEnabled, bool startuploaded)
        {
            // The only attribute overload through which a plugin can be marked auto-loaded.
            Description = new PluginDescription(author, contact, name, copyRight, description, priority, defaultEnabled, startuploaded);
        }

        /// <summary>
        /// 描述内容
        /// </summary>
        public PluginDescription Description { get; set; }
    }

    [ComVisible(true)]
    [Guid("496626B4-CEF6-40EF-B564-3C0B1AE16091")]
    [Serializable]
    public class PluginDescription
    {
        /// <summary>
        /// Leaves the strings null, both flags false and Priority 0; a parameterless constructor
        /// lets serializers create the object.
        /// </summary>
        public PluginDescription()
        {

        }

        public PluginDescription(string author, string contact, string name, string copyRight, string description)
        {
            this.Author = author;
            this.Contact = contact;
            this.Name = name;
            this.CopyRight = copyRight;
            this.Description = description;
            // The same defaults as the five-argument attribute constructor: enabled, not
            // auto-loaded, priority 0.
            this.DefaultEnabled = true;
            this.AutoLoaded = false;
            this.Priority = 0;
        }


        /// <summary>
        /// Chains to the seven-argument constructor with defaultEnabled true.
        /// </summary>
        public PluginDescription(string author, string contact, string name, string copyRight, string description, int priority)
            : this(author, contact, name, copyRight, description, priority, true)
        {
        }

        public PluginDescription(string author, string contact, string name, string copyRight, string description, int priority, bool defaultEnabled)
        {
            this.Author = author;
            this.Contact = contact;
            this.Name = name;
            this.CopyRight = copyRight;
            this.Description = description;
            this.DefaultEnabled = defaultEnabled;
            // Unlike the other overloads that take no flag, this one sets AutoLoaded true. So new
            // PluginDescription(..., 3) is auto-loaded, while [Plugin(..., 3)] is not.
            this.AutoLoaded = true;
            this.Priority = priority;
        }

        /// <summary>
        /// Every field comes from the arguments; the attribute's seven- and eight-argument
        /// constructors use this overload.
        /// </summary>
        public PluginDescription(string author, string contact, string name, string copyRight, string description, int priority, bool defaultEnabled, bool autoload)
        {
            this.Author = author;
            this.Contact = contact;
            this.Name = name;
            this.CopyRight = copyRight;
            this.Description = description;
            this.DefaultEnabled = defaultEnabled;
            this.AutoLoaded = autoload;
            this.Priority = priority;
        }

        /// <summary>
        /// 作者
        /// </summary>
        public string Author { get; set; }
        /// <summary>
        /// 联系方式
        /// </summary>
        public string Contact { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 版权信息
        /// </summary>
        public string CopyRight { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 默认加载
        /// </summary>
        public bool DefaultEnabled { get; set; }

        /// <summary>
        /// 是否自动创建和启动
        /// </summary>
        public bool AutoLoaded { get; set; }

        /// <summary>
        /// 优先级，这个表示自动加载的时间先后顺序， 优先级大的先加载， 等于0表示和主程序同步启动
        /// </summary>
        public int Priority { get; set; }
    }

}
