using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Communication.Events.General;
using Zenteto.CommonModelLibrary.Model.Args;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Events
{
    /// <summary>
    /// 一个设备的通讯事件容器(非PLC设备), 事件为 GeneralStationEventMessage
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class StationEventContainer : ZentetoFieldToPropertyTypeDescriptor, IStationEventContainer, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        private string mName = string.Empty;
        private EnumCommunicationDevice mDeviceType = EnumCommunicationDevice.IPC;

        /// <summary>
        /// 容器名称, 与所属设备的名称相同
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [DisplayName("StringResources.Language.NodeName")]
        [OrderIndex(10)]
        public virtual string Name
        {
            get { return mName; }
            set
            {
                if (mName != value)
                {
                    string old = mName;
                    mName = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 设备类型
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [DisplayName("StringResources.Language.DeviceType")]
        [OrderIndex(20)]
        public virtual EnumCommunicationDevice DeviceType
        {
            get { return mDeviceType; }
            set
            {
                if (mDeviceType != value)
                {
                    var old = mDeviceType;
                    mDeviceType = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 容器中的事件
        /// </summary>
        [DataMember]
        [Category("StringResources.Language.Category_Events")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(300)]
        public List<AbstractStationEventBase> Events { get; set; }

        public StationEventContainer()
        {
            Events = new List<AbstractStationEventBase>();
        }

        public StationEventContainer(StationEventContainer other)
            : this()
        {
            CopyFrom(other, true);
        }

        /// <summary>
        /// 克隆一个新的容器
        /// </summary>
        public virtual StationEventContainer Clone()
        {
            return new StationEventContainer(this);
        }

        /// <summary>
        /// 复制容器; deepclone 时复制每个事件, 否则共享事件对象
        /// </summary>
        public virtual void CopyFrom(StationEventContainer obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            mName = obj.mName;
            mDeviceType = obj.mDeviceType;
            Events = new List<AbstractStationEventBase>();
            if (obj.Events != null)
            {
                foreach (var e in obj.Events)
                {
                    var item = deepclone ? (AbstractStationEventBase)e.Clone() : e;
                    Events.Add(item);
                    if (deepclone)
                    {
                        item.EventContainer = this;
                        item.CheckAndInitialize(this);
                    }
                }
            }
            base.CopyFrom(obj);
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            if (Events == null)
            {
                Events = new List<AbstractStationEventBase>();
            }
            foreach (var e in Events)
            {
                e.EventContainer = this;
                e.CheckAndInitialize(this);
            }
        }

        /// <summary>
        /// 工厂模式构造事件, 名称为 "事件编码-序号"
        /// </summary>
        public virtual AbstractStationEventBase CreateStationEvent(CommunicateEventCode event_code, EnumCommunicationDevice device_type)
        {
            return new GeneralStationEventMessage(event_code)
            {
                Name = string.Format("{0}-{1:D02}", event_code.ToString(), Events.Count + 1),
                EventContainer = this
            };
        }

        /// <summary>
        /// 构造并添加一个事件
        /// </summary>
        public AbstractStationEventBase AddStationEvent(CommunicateEventCode event_code, EnumCommunicationDevice device_type)
        {
            var item = CreateStationEvent(event_code, device_type);
            if (item != null)
            {
                Events.Add(item);
                item.CheckAndInitialize(this);
            }
            return item;
        }

        /// <summary>
        /// 把本容器的事件接在列表后面; 非PLC设备的事件不需要重新排列数据区
        /// </summary>
        public virtual List<AbstractStationEventBase> ReorderStationEvents(List<AbstractStationEventBase> list)
        {
            var all_list = new List<AbstractStationEventBase>();
            if (list != null)
            {
                all_list.AddRange(list);
            }
            all_list.AddRange(Events);
            return all_list;
        }

        public override string ToString()
        {
            return string.Format("{0}({1})", Name, Events == null ? 0 : Events.Count);
        }

        #region INotifyPropertyChanged 成员
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }
        #endregion

        #region IZentetoNotifyPropertyValueChanged 成员
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            _propertyChanged?.Invoke(sender, e);

            if (this.GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
        #endregion
    }
}
