/*
 * Holds the PLC-specific events of one station. It adds a data format and two address blocks on
 * top of the generic container: a request block that the PLC writes and a response block that it
 * reads. Both blocks default to area DM, sized 1000 bytes, starting at 5000 and 7000. Changing
 * DataFmt pushes the new format to every contained PlcStationEventMessage. CreateStationEvent
 * makes new messages linked back to this container. ReorderStationEvents joins a preceding event
 * list with this container's events and lets each event adjust itself against its predecessor.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Events.PLC
{
    /// <summary>
    /// 描述PLC协议对应的事件容器
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PlcStationEventContainer : StationEventContainer
    {
        /// <summary>
        /// 数据格式化方式
        /// </summary>
        [DataMember ,DisplayName("数据格式")
            , XmlAttribute
            , Editor("Zenteto.CommonControlLibrary.PropertyEditor.FlagEnumUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))
            , Category("Design")
            , OrderIndex(210)]
        public virtual EnumCommunicateDataFormat DataFmt
        {
            get
            {
                return mDataFmt;
            }
            set
            {
                // Reassigning the current format raises no notification and does not update the
                // events.
                if (mDataFmt != value)
                {
                    var old = mDataFmt;
                    mDataFmt = value;
                    // Goes through this class's override, which copies the format onto every
                    // event.
                    NotifyPropertyChanged(old , value, "DataFmt");
                }
            }
        }
        /// <summary>
        /// Every new container starts with SwapOrder.
        /// </summary>
        private EnumCommunicateDataFormat mDataFmt = EnumCommunicateDataFormat.SwapOrder;

        /// <summary>
        /// 请求数据块存储区域
        /// </summary>
        [DataMember,Category("Design"), System.ComponentModel.Description("PLC触发信息地址块，PLC写，DGS只读")
             , DisplayName("PLC写地址块")
             , DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
             , OrderIndex(211)]
        public virtual DataBlockInfo ReqBlock { get; set; }

        /// <summary>
        /// 响应数据块存储区域
        /// </summary>
        [DataMember, Category("Design"), System.ComponentModel.Description("DGS回复信息地址块，PLC只读，DGS写")
            , DisplayName("DGS写地址块")
            , DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
            , OrderIndex(220)]
        public virtual DataBlockInfo RespBlock { get; set; }

        public PlcStationEventContainer() : base()
        {
            // The base constructor has already run; the device type is then fixed to PLC.
            DeviceType =  EnumCommunicationDevice.PLC;
            // The default request block covers 1000 bytes of area DM from address 5000.
            ReqBlock = new DataBlockInfo { Flag = EnumPlcDataBlockArea.DM, BeginAddress = 5000, DataSize = 1000, Unit = EnumUnitType.Byte };
            // The handler is subscribed before CheckAndInitialize so that changes to the block
            // reach this container. The handler itself is empty unless overridden.
            ReqBlock.PropertyChanged += OnPropertyChangedEventHandler;
            ReqBlock.CheckAndInitialize(this);
            // The default response block uses the same area and size but starts at 7000.
            RespBlock = new DataBlockInfo { Flag = EnumPlcDataBlockArea.DM, BeginAddress = 7000, DataSize = 1000, Unit = EnumUnitType.Byte };
            RespBlock.PropertyChanged += OnPropertyChangedEventHandler;
            RespBlock.CheckAndInitialize(this);
        }

        public PlcStationEventContainer(StationEventContainer other) : this()
        {
            // this() creates the default blocks first, so CopyFrom always has blocks to copy into.
            CopyFrom(other, true);
        }
        public override StationEventContainer Clone()
        {
            return new PlcStationEventContainer(this);
        }
        public override void CopyFrom(StationEventContainer obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }
            // For a source that is not a PLC container, only the base part is copied below, and
            // the blocks keep their values.
            var t = obj as PlcStationEventContainer;
            if (t != null)
            {
                // Writing the field skips the DataFmt setter, so the contained events are not
                // given this format here.
                mDataFmt = t.mDataFmt;
                // Values are copied into the existing block objects rather than replacing them,
                // which keeps the PropertyChanged subscriptions made in the constructor.
                ReqBlock.CopyFrom(t.ReqBlock);
                RespBlock.CopyFrom(t.RespBlock);
            }
            // The base part is copied after the PLC-specific members.
            base.CopyFrom(obj, deepclone);
        }
        /// <summary>
        /// 对复合类型中成员属性的值的修改进行通知, 
        /// 当该成员为拥有对象类型时，调用当前方法， 并在该方法中创建PropertyChangedEventHandler对象进行对内部成分的属性侦听
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            // A missing block is recreated with the same defaults as in the constructor and
            // subscribed in the same way.
            if (ReqBlock == null)
            {
                ReqBlock = new DataBlockInfo { Flag = EnumPlcDataBlockArea.DM, BeginAddress = 5000, DataSize = 1000, Unit = EnumUnitType.Byte };
                ReqBlock.PropertyChanged += OnPropertyChangedEventHandler;
            }
            // Runs for an existing block as well as for a newly created one, so the block is
            // always initialized with this container as its parent.
            ReqBlock.CheckAndInitialize(this);
            if (RespBlock == null)
            {
                RespBlock = new DataBlockInfo { Flag = EnumPlcDataBlockArea.DM, BeginAddress = 7000, DataSize = 1000, Unit = EnumUnitType.Byte };
                RespBlock.PropertyChanged += OnPropertyChangedEventHandler;
            }
            RespBlock.CheckAndInitialize(this);
        }

        /// <summary>
        /// Receives change notifications from both blocks. It does nothing unless a subclass
        /// overrides it.
        /// </summary>
        public virtual void OnPropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
        }

        public override AbstractStationEventBase CreateStationEvent(CommunicateEventCode event_code, EnumCommunicationDevice device_type)
        {
            // The name is the code plus the next event number, padded to two digits. For a code
            // named X with two events already present, the name is "X-03"; with 99 events it
            // becomes "X-100".
            return new PlcStationEventMessage(event_code)
            {
                Name = string.Format("{0}-{1:D02}", event_code.ToString(), Events.Count + 1),
                EventContainer = this
            };
        }

        public override List<AbstractStationEventBase> ReorderStationEvents(List<AbstractStationEventBase> list)
        {
            // iter ends up at the last node of the incoming list. That node marks where this
            // container's events begin.
            LinkedListNode<AbstractStationEventBase> iter = null;
            var all_list = new LinkedList<AbstractStationEventBase>();
            if (list != null)
            {
                foreach (var e in list)
                {
                    all_list.AddLast(e);
                }
                // For an empty incoming list, Last is still null here, so the fallback below
                // starts from the first node instead.
                iter = all_list.Last;
            }
            if (Events.Count > 0)
            {
                foreach (var e in Events)
                {
                    all_list.AddLast(e);
                }
            }
            //从第二个事件开始重新设置数据区的偏移(与preview的接续部分)
            iter = (iter != null) ? iter : all_list.First;
            // Reordering starts one node after the boundary, because the first node has no
            // predecessor to align with. Example: with incoming [A,B] and Events [C,D], C is
            // aligned to B and then D to C. With no incoming list, only D is aligned to C.
            if (iter != null)
            {
                iter = iter.Next;
            }
            while (iter != null)
            {
                // Each event receives its own preceding node, so nodes must be processed front to
                // back to let every offset build on the one before it.
                iter.Value.ReorderStationEvents(iter.Previous);
                iter = iter.Next;
            }
            // Returns a new list; the Events collection itself is not reordered.
            return all_list.ToList<AbstractStationEventBase>();
        }
        #region Notify Free Property Member
        /// <summary>
        /// 如果属性变更，通知外部关注的Observer
        /// </summary>
        /// <param name="oldvalue"></param>
        /// <param name="newvalue"></param>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
            // The name comparison ignores case.
            if (string.Compare("DataFmt", propertyName, true) == 0)
            {
                // The loop casts each event to PlcStationEventMessage, so a DataFmt change needs
                // every event in Events to be of that type. Any other type would cause an
                // InvalidCastException.
                foreach (PlcStationEventMessage o in Events)
                {
                    o.DataFmt = DataFmt;
                }
            }
        }
        #endregion

    }
}
